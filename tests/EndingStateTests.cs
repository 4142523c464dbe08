/*
 * The ending's rules on the shipped data: the stages from the sweep to the end seen and back, the
 * last grain's price, and the ending config's clock, durations, greetings, day cycle and sunset
 * curve.
 */
using System.Collections.Generic;
using VideUnDesert.Progression;
using Xunit;

namespace VideUnDesert.Tests
{
    public class EndingStateTests
    {
        [Fact]
        public void SweepLastGrainSeenAndRewindMoveTheStages()
        {
            // Play.Fresh gives a new GameState with nothing sold and no money.
            GameState s = Play.Fresh();
            var stages = new List<int>();
            EndingState.StageChanged += stages.Add;
            s.soldGrains = 7.9e12;
            s.playSeconds = 500f;
            // Selling from 7.9e12 to 8e12 − 1 grains means the sweep takes 1e11 − 1 grains and
            // leaves exactly one, and it also grants the broom (balai).
            Assert.Equal(1e11 - 1, EndingState.ApplySwept());
            Assert.Equal((1d, 8e12 - 1, true), (Game.RemainingGrains, s.soldGrains, s.ownedTools.Contains("balai")));
            Assert.True(EndingState.ApplyLastGrain());
            // Taking the last grain pays a single sou.
            Assert.Equal((0d, 1d), (Game.RemainingGrains, s.money));
            Assert.True(EndingState.UndoLastGrain());
            Assert.Equal((1d, 0d, EndingState.OneGrain), (Game.RemainingGrains, s.money, EndingState.Stage));
            EndingState.ApplySeen();
            // Marking the end as seen takes the grain again, and it records the 500 s of play as
            // the work time.
            Assert.Equal((0d, 1d, 500f), (Game.RemainingGrains, s.money, EndingState.WorkSeconds));
            EndingState.Rewind();
            Assert.Equal(0f, s.endSeconds);
            // Only three stage changes are raised across these calls, and the last one is the
            // return to 0 made by the rewind.
            Assert.Equal(new[] { 1, 2, 0 }, stages);
        }

        [Fact]
        public void LastGrainIsPaidOnceAndTakenBackOnlyWhenPaid()
        {
            GameState s = Play.Fresh();
            // Undo fails when no grain has been paid, and Refund does nothing then.
            Assert.False(EndingState.UndoLastGrain());
            EndingState.RefundLastGrain();
            EndingState.ApplySwept();
            Assert.True(EndingState.PayLastGrain());
            Assert.False(EndingState.PayLastGrain());
            EndingState.RefundLastGrain();
            // A second refund cannot take back more than was paid, so the money stays at 0.
            EndingState.RefundLastGrain();
            Assert.Equal(0d, s.money);
            Assert.True(EndingState.PayLastGrain());
            Assert.True(EndingState.ApplyLastGrain());
            Assert.False(EndingState.ApplyLastGrain());
            // Once the grain has been applied, it can be neither applied nor paid again, and the
            // money stays at one sou.
            Assert.False(EndingState.PayLastGrain());
            Assert.Equal(1d, s.money);
            // The broom dropped hands back the best tool still owned.
            s.ownedTools.Add("pelle");
            EndingState.DropBroom(s);
            // Dropping the broom removes balai from the owned tools, and the tool in hand stays at
            // pince.
            Assert.Equal(("pince", false), (s.toolId, s.ownedTools.Contains("balai")));
            s.toolId = "balai";
            EndingState.DropBroom(s);
            // When the broom is in hand, dropping it moves the tool to pelle.
            Assert.Equal("pelle", s.toolId);
        }

        [Fact]
        public void EndingConfigTellsTheClockDurationsAndGreetings()
        {
            EndingConfig e = Game.Config.ending;
            // The clock writes hours as H h MM, and 23.9999 rounds over into 0 h 00 rather than 24
            // h 00.
            Assert.Equal(new[] { "13 h 40", "13 h 41", "0 h 00" },
                         new[] { e.Clock(e.stuckHour), e.Clock(e.dayCycle.flowStartHour), e.Clock(23.9999f) });
            // 45 s shows as one minute and 150 s as two minutes; 3725 s gives 1 h 02 with the
            // seconds dropped, and 36000 s shows as plain hours.
            Assert.Equal(new[] { "1 minute", "2 minutes", "1 h 02", "10 heures" },
                         new[] { EndingConfig.Duration(45), EndingConfig.Duration(150), EndingConfig.Duration(3725), EndingConfig.Duration(36000) });
            // Greetings fall into four bands by hour, and an hour below 0 gets the night lines.
            Assert.Equal(new[] { e.morningLines, e.afternoonLines, e.eveningLines, e.nightLines, e.nightLines },
                         new[] { e.Greeting(7), e.Greeting(13), e.Greeting(19), e.Greeting(23), e.Greeting(-1) });
            // Night music plays at both 20 h and 3 h but not at noon, so night wraps across
            // midnight.
            Assert.Equal((true, true, false), (e.NightMusic(20), e.NightMusic(3), e.NightMusic(12)));
        }

        [Fact]
        public void DayCycleTurnsHoursIntoSecondsAndBack()
        {
            EndingConfig e = Game.Config.ending;
            DayCycleConfig day = e.dayCycle;
            float minutes = e.dayMinutes, share = e.nightShare;
            // A 1200 s day, 35 % of it over the ten night hours: 42 s an hour by night, 55.7 by day.
            Assert.Equal(252f, day.SecondsAt(6f, minutes, share), 3);
            // 252 s plus 14 day hours × 55.71 s ≈ 780 s gives 1032 s, so night runs from 20 h to 6
            // h.
            Assert.Equal(1032f, day.SecondsAt(20f, minutes, share), 3);
            foreach (float hour in new[] { 3f, 8f, 22f })
                Assert.Equal(hour, day.HourAtSeconds(day.SecondsAt(hour, minutes, share), minutes, share), 3);
            // A clock reading below zero is treated as the flow's start hour.
            Assert.Equal(day.flowStartHour, day.HourAtClock(-5f, minutes, share));
            // The span from 22 h to 2 h wraps past midnight: 4 night hours × 42 s = 168 s.
            Assert.Equal(168f, day.ClockSpan(22f, 2f, minutes, share), 3);
            Assert.Equal(2400f, day.ClockAtHour(day.flowStartHour, 1500f, minutes, share));
            Assert.Equal((true, true, false), (day.Stuck(37.6667f), day.Evening(3f), day.Evening(12f)));
        }

        [Fact]
        public void SunsetRunsThroughItsNodes()
        {
            HourLook look = Game.Config.ending.hour;
            for (int i = 0; i < look.sunsetTimes.Length; i++)
                Assert.Equal(look.sunsetShares[i], look.Sunset(look.sunsetTimes[i]), 4);
            // Inputs before 0 give 0 and inputs past 1 give 1.
            Assert.Equal((0f, 1f), (look.Sunset(-1f), look.Sunset(2f)));
            float last = 0f;
            for (float t = 0.01f; t <= 1f; t += 0.01f)
            {
                // In steps of 0.01 the curve never falls.
                Assert.True(look.Sunset(t) >= last);
                last = look.Sunset(t);
            }
        }
    }
}
