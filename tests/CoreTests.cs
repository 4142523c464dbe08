/*
 * The shared helpers as the game uses them: French number writing, the easing curves and their
 * tween, the save folder's two-step writes, and the settings file with its defaults.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VideUnDesert.Audio;
using VideUnDesert.Core;
using VideUnDesert.Save;
using Xunit;

namespace VideUnDesert.Tests
{
    public class CoreTests
    {
        [Fact]
        public void NumbersAreWrittenTheFrenchWay()
        {
            // Full rounds to whole units (1234567.6 gives 1 234 568) and shows -5 as 0, while
            // Short keeps 99999 whole and shortens 1234567 to 1,23 M and 8e12 to 8 Bn. The
            // separator is swapped for a plain space so the expected strings stay readable
            // whatever character NumberFormat.Separator holds.
            Assert.Equal(new[] { "1 234 568", "0", "99 999", "1,23 M", "8 Bn", "0,042 %", "50,0 %", "2,5 m³", "12,3 L", "250 mL" },
                new[] { NumberFormat.Full(1234567.6), NumberFormat.Full(-5), NumberFormat.Short(99999), NumberFormat.Short(1234567),
                        NumberFormat.Short(8e12), NumberFormat.Percent(0.00042), NumberFormat.Percent(0.5),
                        NumberFormat.Liters(2500), NumberFormat.Liters(12.34), NumberFormat.Liters(0.25) }
                    .Select(text => text.Replace(NumberFormat.Separator, ' ')));
            // Tie puts a no-break space (U+00A0) before the colon, percent sign, closing guillemet
            // and exclamation mark, and after the opening guillemet, so none of them can start a
            // new line.
            string tied = NumberFormat.Tie("Prix : « 5 % » !");
            Assert.Equal("Prix\u00A0: «\u00A05\u00A0%\u00A0»\u00A0!", tied);
            // Running Tie on text it has already tied must change nothing, so callers can apply it
            // more than once.
            Assert.Equal(tied, NumberFormat.Tie(tied));
        }

        [Fact]
        public void EaseCurvesAndTheirTweenRunFromZeroToOne()
        {
            // The expected values are the cubic curves at chosen points, for example InCubic(0.5)
            // = 0.5³ = 0.125. OutCubic(2) still gives 1, so inputs past the end are held at the
            // end, and Punch returns 0 at both ends.
            Assert.Equal(new[] { 0f, 1f, 1f, 0.125f, 0.0625f, 0.5f, 0.9375f, 1f, 0f, 0f },
                new[] { Ease.OutCubic(0f), Ease.OutCubic(1f), Ease.OutCubic(2f), Ease.InCubic(0.5f), Ease.InOutCubic(0.25f),
                        Ease.InOutCubic(0.5f), Ease.InOutCubic(0.75f), Ease.OutBack(1f), Ease.Punch(0f), Ease.Punch(1f) });
            // OutBack overshoots past 1 before it settles, and Punch is stronger early than late.
            Assert.True(Ease.OutBack(0.6f) > 1f && Ease.Punch(0.3f) > Ease.Punch(0.7f));
            // One Smooth step of 0.5 must match two chained steps of 0.25 to four decimals, so the
            // result does not depend on how a span of time is split into frames.
            Assert.Equal(Ease.Smooth(0f, 10f, 4f, 0.5f), Ease.Smooth(Ease.Smooth(0f, 10f, 4f, 0.25f), 10f, 4f, 0.25f), 4);
            Play.Boot();
            var eased = new List<float>();
            var instant = new List<float>();
            AudioManager.Instance.StartCoroutine(Ease.Tween(0.1f, eased.Add, Ease.OutCubic));
            AudioManager.Instance.StartCoroutine(Ease.Tween(0f, instant.Add, Ease.OutCubic));
            // Engine.Run advances 0.2 simulated seconds, which is twice the longer tween's length,
            // so both coroutines finish.
            Engine.Run(0.2f);
            // A zero-length tween still reports its start and its end, 0 and then 1, and nothing
            // in between.
            Assert.Equal(new[] { 0f, 1f }, instant);
            // Over 0.1 s the eased tween must report at least six values, starting exactly at 0,
            // ending exactly at 1, and rising strictly at every step.
            Assert.True(eased.Count >= 6 && eased[0] == 0f && eased[^1] == 1f);
            for (int i = 1; i < eased.Count; i++)
                Assert.True(eased[i] > eased[i - 1]);
        }

        [Fact]
        public void SaveStorageWritesInTwoStepsAndReadsBack()
        {
            Play.Boot();
            SaveStorage.WriteText("partie.txt", "un");
            // Each file is written twice, so the read-back shows that the second write replaced
            // the first.
            SaveStorage.WriteText("partie.txt", "deux");
            SaveStorage.WriteCompressed("sable.bin", new byte[] { 1, 2, 3 });
            SaveStorage.WriteCompressed("sable.bin", new byte[] { 4, 5 });
            Assert.Equal("deux", SaveStorage.ReadText("partie.txt"));
            Assert.Equal(new byte[] { 4, 5 }, SaveStorage.ReadCompressed("sable.bin"));
            // Both writes go through a .tmp file, and no temporary file may be left behind once a
            // write completes.
            Assert.False(File.Exists(SaveStorage.PathFor("sable.bin.tmp")) || File.Exists(SaveStorage.PathFor("partie.txt.tmp")));
            // Text that was never compressed must be refused with InvalidDataException, not
            // returned as bytes.
            Assert.Throws<InvalidDataException>(() => SaveStorage.ReadCompressed("partie.txt"));
            SaveStorage.Delete("partie.txt");
            // A second Delete on a file that is already gone must not throw.
            SaveStorage.Delete("partie.txt");
            Assert.False(SaveStorage.Exists("partie.txt"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("{ pas du json")]
        [InlineData("")]
        public void SettingsFallBackToDefaultsAndSaveTheirChanges(string file)
        {
            // Play.Boot returns the data folder. A null case writes no settings file, while the
            // other two cases leave a malformed file and an empty one.
            string data = Play.Boot();
            string path = Path.Combine(data, "settings.json");
            if (file != null)
                File.WriteAllText(path, file);
            SettingsData settings = SettingsStore.Data;
            // In all three cases Data falls back to the same defaults.
            Assert.Equal((0.55f, 0.9f, 72f, -1, true), (settings.music, settings.effects, settings.fieldOfView, settings.quality, settings.fullscreen));
            int changed = 0;
            SettingsStore.Changed += () => changed++;
            settings.music = 0.3f;
            SettingsStore.Save();
            SettingsStore.Load();
            // The changed music level survives a Save and Load round trip, and exactly one Changed
            // event is raised across that pair.
            Assert.Equal((0.3f, 1), (SettingsStore.Data.music, changed));
        }
    }
}
