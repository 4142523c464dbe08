/*
 * Turns doubles into UI strings by formatting with the invariant culture, swapping the point for a
 * comma, and joining number and unit with a narrow no-break space. Short falls back to Full below
 * 100 000 and otherwise steps up one unit per factor of 1000.
 */
using System;
using System.Globalization;
using System.Text;

namespace VideUnDesert.Core
{
    // French number writing the whole UI uses: narrow no-break spaces, decimal comma,
    // and short scale from one hundred thousand up.
    public static class NumberFormat
    {
        public const char Separator = '\u202F';

        private static readonly string[] Units = { "", "k", "M", "Md", "Bn", "Bd" };
        private static readonly StringBuilder Builder = new StringBuilder(32);

        public static string Full(double value)
        {
            // Negatives become zero, then the value is rounded and cast to ulong, so 1234567.6
            // becomes 1234568.
            if (value < 0d)
            {
                value = 0d;
            }

            string digits = ((ulong)Math.Round(value)).ToString(CultureInfo.InvariantCulture);
            Builder.Clear();
            // first is the size of the leading group; 1234567 has 7 digits, first = 1, so spaces
            // go before indexes 1 and 4, giving 1 234 567.
            int first = digits.Length % 3;
            for (int i = 0; i < digits.Length; i++)
            {
                if (i > 0 && (i - first) % 3 == 0)
                {
                    Builder.Append(Separator);
                }

                Builder.Append(digits[i]);
            }

            return Builder.ToString();
        }

        public static string Short(double value)
        {
            if (value < 100000d)
            {
                return Full(value);
            }

            int unit = 0;
            double scaled = value;
            // Each pass divides by 1000 and advances one unit, stopping at the last unit so larger
            // values just gain digits.
            while (scaled >= 1000d && unit < Units.Length - 1)
            {
                scaled /= 1000d;
                unit++;
            }

            // Decimals shrink as the integer part grows, keeping about three significant digits:
            // 1234567 scales to 1.234567, format 0.##, giving 1,23 M.
            string digits = scaled >= 100d ? "0" : scaled >= 10d ? "0.#" : "0.##";
            string text = scaled.ToString(digits, CultureInfo.InvariantCulture).Replace('.', ',');
            return text + Separator + Units[unit];
        }

        public static string Percent(double ratio)
        {
            double pct = ratio * 100d;
            // Precision widens as the percentage shrinks: ratio 0.00042 gives 0.042, shown as
            // 0,042 %.
            string digits = pct >= 10d ? "0.0" : pct >= 0.01 ? "0.000" : "0.000000";
            return pct.ToString(digits, CultureInfo.InvariantCulture).Replace('.', ',') + Separator + "%";
        }

        // Applies the French punctuation guard to a sentence; idempotent on already-tied text.
        public static string Tie(string text)
        {
            // Each replacement binds a sign to its neighbour with a no-break space; tied text has
            // no plain-space pairs left, so a second pass changes nothing, and null or empty
            // returns unchanged.
            return string.IsNullOrEmpty(text) ? text : text.Replace(" %", "\u00A0%").Replace(" :", "\u00A0:").Replace(" ?", "\u00A0?").Replace(" !", "\u00A0!").Replace(" x ", " x\u00A0").Replace("+ ", "+\u00A0").Replace("« ", "«\u00A0").Replace(" »", "\u00A0»");
        }

        public static string Liters(double liters)
        {
            // Picks the unit by size: 2500 gives 2,5 m³, 12.34 gives 12,3 L, and 0.25 gives 250
            // mL.
            if (liters >= 1000d)
            {
                return (liters / 1000d).ToString("0.#", CultureInfo.InvariantCulture).Replace('.', ',') + Separator + "m³";
            }

            if (liters >= 1d)
            {
                return liters.ToString("0.#", CultureInfo.InvariantCulture).Replace('.', ',') + Separator + "L";
            }

            return (liters * 1000d).ToString("0", CultureInfo.InvariantCulture) + Separator + "mL";
        }
    }
}
