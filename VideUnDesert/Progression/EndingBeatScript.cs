/*
 * Serializable script for one beat of an ending. It has an id, title, duration, an interactive
 * flag with prompt and objective, and a list of lines looked up by cue name.
 */
using System;

namespace VideUnDesert.Progression
{
    [Serializable]
    public sealed class EndingLine
    {
        public string cue;
        public bool worker;
        public string text;
        public float wait;
    }

    [Serializable]
    public sealed class EndingBeatScript
    {
        public string id;
        public string title;
        public float seconds;
        public bool interactive;
        public string prompt;
        public string objective;
        public EndingLine[] lines;

        /// <summary>
        /// Searches linearly and returns the first line whose cue matches, so with duplicate cues
        /// the earlier one wins. It returns null when there are no lines or no match.
        /// </summary>
        public EndingLine Line(string cue)
        {
            if (lines == null) return null;
            for (int i = 0; i < lines.Length; i++)
                if (lines[i].cue == cue) return lines[i];
            return null;
        }

        /// <summary>
        /// A missing cue gives an empty string rather than null, so callers can show the result
        /// directly.
        /// </summary>
        public string Text(string cue)
        {
            EndingLine line = Line(cue);
            return line == null ? string.Empty : line.text;
        }
    }
}
