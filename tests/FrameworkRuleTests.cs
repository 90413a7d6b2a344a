/*
 * Pins down shared framework helpers the game relies on: the typed player-prefs store, weighted
 * random picks and countdown formatting, each run against the game's own instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaDex.GarroNor;
using FendaDex.Persistence;
using I2.Loc;
using Xunit;

namespace Tests
{
    // Rules of the framework's shared classes that later jobs rest on.
    public class FrameworkRuleTests
    {
        [Fact]
        public void PlayerPrefsStoreRoundTripsTypedValuesAndForgetsDeletedOnes()
        {
            var prefs = TPPlayerPrefs.Instance;
            var when = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            prefs.Set("test_int", 7);
            prefs.Set("test_flag", true);
            prefs.Set("test_date", when);
            prefs.Set("test_map", new Dictionary<string, double> { { "a", 1.5 } });

            Assert.Equal(7, prefs.Get("test_int", 0));
            Assert.True(prefs.Get("test_flag", false));
            Assert.Equal(when, prefs.Get<DateTime>("test_date"));
            Assert.Equal(1.5, prefs.Get<Dictionary<string, double>>("test_map")["a"]);
            Assert.Contains(prefs.GetAllUserPrefs(), p => p.id == "test_int");

            prefs.DeleteValue("test_int");
            Assert.False(prefs.HasKey("test_int"));
            Assert.Equal(-1, prefs.Get("test_int", -1));
            // test_flag still exists but was stored as a bool, so asking for it as an int must
            // fail.
            Assert.False(prefs.TryGet("test_flag", out int _));
        }

        [Fact]
        public void WeightedRandomPicksByWeightAndNeverAZeroWeight()
        {
            var pick = new WeightedRandom<string>(new Dictionary<string, int> { { "a", 3 }, { "none", 0 }, { "b", 1 } });
            // Seeding Unity's random makes the 4000 draws repeat on every run; weights 3 and 1
            // give about 3000 for a, checked within 2800–3200.
            UnityEngine.Random.InitState(42);
            var draws = Enumerable.Range(0, 4000).Select(_ => pick.GetItem()).ToList();

            Assert.DoesNotContain("none", draws);
            Assert.InRange(draws.Count(d => d == "a"), 2800, 3200);
            // A given argument must yield the same item on each call, and a table holding only
            // zero weights yields null.
            Assert.Equal(pick.GetItem(5), pick.GetItem(5));
            Assert.Null(new WeightedRandom<string>(new Dictionary<string, int> { { "a", 0 } }).GetItem());
        }

        [Fact]
        public void CountdownTextFoldsDaysIntoHoursOrNamesTheTwoLargestUnits()
        {
            // Clock format folds days into hours, so 1 day 2 hours gives 26:05:09, and a span
            // under an hour drops the hour field.
            Assert.Equal("26:05:09", TimerFormater.FormatTimer(new TimeSpan(1, 2, 5, 9), "clock", 3));
            Assert.Equal("05:09", TimerFormater.FormatTimer(new TimeSpan(0, 0, 5, 9), "clock", 3));

            // The dynamic format reads its unit labels from these terms; with two units it names
            // the two largest non-zero ones and drops the rest.
            LocalizationManager.GlobalSource.AddTerm("time_label_day", "English", "d");
            LocalizationManager.GlobalSource.AddTerm("time_label_hour", "English", "h");
            LocalizationManager.GlobalSource.AddTerm("time_label_minute", "English", "m");
            LocalizationManager.GlobalSource.AddTerm("time_label_seconds", "English", "s");
            Assert.Equal("1d 2h", TimerFormater.FormatTimer(new TimeSpan(1, 2, 5, 9), TimerFormater.DYNAMIC_DELIMITER, 2));
            Assert.Equal("5m 9s", TimerFormater.FormatTimer(new TimeSpan(0, 0, 5, 9), TimerFormater.DYNAMIC_DELIMITER, 2));
        }
    }
}
