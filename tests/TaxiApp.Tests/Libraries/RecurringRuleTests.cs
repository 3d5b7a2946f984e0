/*
 * Checks the recurring-schedule extensions against a small in-memory model. Each test builds a
 * Schedule, adds weekly, bi-weekly, single-day or interval rules, and asks GetNext for the first
 * occurrence from a fixed Monday 09:00. It reads back the success flag, the time and the exception
 * rule. Rules are added and changed between calls, so each assertion sees the list as it stands at
 * that point. The remaining tests pin down rule descriptions and the ISO 8601 week and weekday
 * helpers.
 */
using System;
using System.Collections.Generic;
using Dalmeren.Base.Extensions;
using Dalmeren.Base.Models;
using Xunit;

namespace TaxiApp.Tests.Libraries
{
    public class RecurringRuleTests
    {
        /// <summary>
        /// A minimal IRecurringModel with settable validity bounds; the rule list starts empty so
        /// tests can add to it directly.
        /// </summary>
        private class Schedule : IRecurringModel<RecurringRule>
        {
            public DateTime? ValidFrom { get; set; }
            public DateTime? ValidTill { get; set; }
            public IList<RecurringRule> Rules { get; set; } = new List<RecurringRule>();
        }

        // Monday 14 December 2026, ISO week 51.
        private static readonly DateTime Monday = new DateTime(2026, 12, 14, 9, 0, 0);

        [Fact]
        public void WeeklyRuleSkipsAnExcludedOccurrence()
        {
            var schedule = new Schedule();
            // DayFlags 0x22 selects Monday (0x2) and Friday (0x20), the bits the description test
            // confirms, and 8*3600+1800 is 30600 seconds, 08:30. Monday's 08:30 is already past at
            // 09:00, so the first hit is Friday 18 December.
            schedule.Rules.Add(new RecurringRule { WeeklyRule = new RecurringWeeklyRule { DayFlags = 0x22 }, TimeOfDaySecs = 8 * 3600 + 1800 });
            Assert.Equal(new DateTime(2026, 12, 18, 8, 30, 0), schedule.GetNext(Monday).dt);

            // A single-day rule with Exclude removes only that Friday, so the search moves on to
            // the following Monday.
            schedule.Rules.Add(new RecurringRule { SingleRule = new RecurringSingleRule { Day = new DateTime(2026, 12, 18) }, TimeOfDaySecs = 8 * 3600 + 1800, Exclude = true });
            var next = schedule.GetNext(Monday);
            Assert.True(next.success);
            Assert.Equal(new DateTime(2026, 12, 21, 8, 30, 0), next.dt);
        }

        [Fact]
        public void BiWeeklyRuleKeepsToTheIsoWeekParity()
        {
            var schedule = new Schedule();
            // Sundays of even weeks: Sunday 20 December is in week 51, so the next is 27 December (week 52).
            schedule.Rules.Add(new RecurringRule { BiWeeklyRule = new RecurringBiWeeklyRule { DayFlags = 0x1, Even = true }, TimeOfDaySecs = 8 * 3600 });
            Assert.Equal(new DateTime(2026, 12, 27, 8, 0, 0), schedule.GetNext(Monday).dt);

            // With odd parity, Sunday 20 December, in week 51, qualifies and comes first.
            schedule.Rules[0].BiWeeklyRule.Even = false;
            Assert.Equal(new DateTime(2026, 12, 20, 8, 0, 0), schedule.GetNext(Monday).dt);

            // Tuesdays of odd weeks, excluded until Tuesday 22 December (week 52): the next is 29 December (week 53).
            schedule.Rules[0].BiWeeklyRule.DayFlags = 0x4;
            // The interval covers Tuesday 15 December, the only odd-week Tuesday before the 29th,
            // so excluding it pushes the result into week 53.
            schedule.Rules.Add(new RecurringRule { IntervalRule = new RecurringIntervalRule { From = Monday.Date, Till = new DateTime(2026, 12, 22) }, Exclude = true });
            Assert.Equal(new DateTime(2026, 12, 29, 8, 0, 0), schedule.GetNext(Monday).dt);
        }

        [Fact]
        public void SingleRuleInsideAnExcludedIntervalComesBackOnlyThroughAnException()
        {
            var schedule = new Schedule();
            schedule.Rules.Add(new RecurringRule { SingleRule = new RecurringSingleRule { Day = new DateTime(2026, 12, 24) }, TimeOfDaySecs = 10 * 3600 });
            schedule.Rules.Add(new RecurringRule { IntervalRule = new RecurringIntervalRule { From = new DateTime(2026, 12, 24), Till = new DateTime(2026, 12, 25) }, Exclude = true });
            // The only positive occurrence lies inside the excluded interval, so nothing is found.
            Assert.False(schedule.GetNext(Monday).success);

            // An ExcludeException rule for the same day and time restores the occurrence and is
            // reported back in exclEx.
            schedule.Rules.Add(new RecurringRule { SingleRule = new RecurringSingleRule { Day = new DateTime(2026, 12, 24) }, TimeOfDaySecs = 10 * 3600, ExcludeException = true });
            var next = schedule.GetNext(Monday);
            Assert.Equal(new DateTime(2026, 12, 24, 10, 0, 0), next.dt);
            Assert.NotNull(next.exclEx);
        }

        [Fact]
        public void InvalidRulesAndModelsGiveNoOccurrence()
        {
            var schedule = new Schedule();
            Assert.False(schedule.GetNext(Monday).success);
            // A weekly rule may not exclude, and ValidFrom after ValidTill is invalid.
            schedule.Rules.Add(new RecurringRule { WeeklyRule = new RecurringWeeklyRule { DayFlags = 0x2 }, Exclude = true });
            // GetDescription reports an excluding weekly rule as invalid instead of describing its
            // days.
            Assert.Equal("Ugyldig", schedule.Rules[0].GetDescription());
            schedule.Rules[0].Exclude = false;
            schedule.ValidFrom = Monday.AddDays(10);
            schedule.ValidTill = Monday;
            Assert.False(schedule.GetNext(Monday).success);
            // Past ValidTill nothing comes.
            schedule.ValidFrom = null;
            // ValidTill is Monday 09:00 and the search starts a day later.
            Assert.False(schedule.GetNext(Monday.AddDays(1)).success);
        }

        [Fact]
        public void DescriptionsListWeekdaysMondayFirst()
        {
            // 0x23 adds Sunday (0x1) to Monday and Friday, yet the description lists Monday first
            // and Sunday last.
            var weekly = new RecurringRule { WeeklyRule = new RecurringWeeklyRule { DayFlags = 0x23 }, TimeOfDaySecs = 8 * 3600 + 1800 };
            Assert.Equal("Ma,Fr,Sø 08:30", weekly.GetDescription());
            // No TimeOfDaySecs is set, so the time shows as 00:00, and odd parity appends a
            // suffix.
            var biWeekly = new RecurringRule { BiWeeklyRule = new RecurringBiWeeklyRule { DayFlags = 0x4, Even = false } };
            Assert.Equal("Ti 00:00 ulige", biWeekly.GetDescription());
        }

        /// <summary>
        /// 2026 begins on a Thursday, so it has 53 ISO weeks and 1 January 2027 still falls in week
        /// 53, with week 1 of 2027 starting Monday 4 January. Sunday 3 January 2021 belongs to week
        /// 53 of 2020.
        /// </summary>
        [Theory]
        [InlineData("2026-12-14", 51)]
        [InlineData("2026-12-31", 53)]
        [InlineData("2027-01-01", 53)]
        [InlineData("2027-01-04", 1)]
        [InlineData("2021-01-03", 53)]
        public void IsoWeekNumbers(string day, int week)
        {
            Assert.Equal(week, DateTimeExtensions.GetWeekOfYearIso8601(DateTime.Parse(day)));
        }

        [Fact]
        public void IsoWeekdaysAndMinutesStripped()
        {
            Assert.Equal(1, Monday.DayOfWeekIso8601());
            Assert.Equal(7, new DateTime(2026, 12, 20).DayOfWeekIso8601());
            // GetMinutesStripped drops both minutes and seconds and keeps the hour.
            Assert.Equal(new DateTime(2026, 12, 14, 9, 0, 0), new DateTime(2026, 12, 14, 9, 47, 12).GetMinutesStripped());
        }
    }
}
