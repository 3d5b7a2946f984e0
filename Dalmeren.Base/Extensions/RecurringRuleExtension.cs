/*
 * Validates, describes and schedules recurring rules held by a model with a Rules list and an
 * optional ValidFrom/ValidTill window. A rule's kind comes from whichever of SingleRule,
 * WeeklyRule, BiWeeklyRule or IntervalRule is non-null, and its Exclude and ExcludeException flags
 * decide whether it produces occurrences or only masks them. The model-level GetNext validates the
 * model, moves the start to ValidFrom, asks each rule for its next occurrence and keeps the
 * earliest. Each rule's search calls the model's IsExcluded, which checks the validity window,
 * then exclude-exception rules, then exclude rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalmeren.Base.Models;

namespace Dalmeren.Base.Extensions
{
    public static class RecurringRuleExtension
    {
        /// <summary>
        /// Each kind test is true when its sub-rule object is present; a null rule yields false
        /// rather than throwing.
        /// </summary>
        public static bool IsSingleRule(this RecurringRule rule) => rule?.SingleRule != null;
        public static bool IsWeeklyRule(this RecurringRule rule) => rule?.WeeklyRule != null;
        public static bool IsBiWeeklyRule(this RecurringRule rule) => rule?.BiWeeklyRule != null;
        public static bool IsIntervalRule(this RecurringRule rule) => rule?.IntervalRule != null;

        /// <summary>
        /// A null model, a null Rules list and an empty list all count as empty.
        /// </summary>
        public static bool IsEmpty<T>(this IRecurringModel<T> model) where T : RecurringRule {
            if (model == null)
                return true;
            if ((model.Rules?.Count ?? 0) == 0)
                return true;
            return false;
        }
        /// <summary>
        /// An empty or null model counts as valid. ValidFrom equal to ValidTill is accepted; only
        /// From after Till fails. Otherwise every rule must pass the per-rule IsValid.
        /// </summary>
        public static bool IsValid<T>(this IRecurringModel<T> model) where T : RecurringRule {
            if (model.IsEmpty())
                return true;
            if (model.ValidFrom.HasValue && model.ValidTill.HasValue) {
                if (model.ValidFrom > model.ValidTill)
                    return false;
            }
            return model.Rules.All(r => r.IsValid());
        }

        /// <summary>
        /// A rule may not be both an exclusion and an exclusion exception. TimeOfDaySecs must lie
        /// in 0..86399, the seconds of one day. Single-rule years must be 2020..2999, and interval
        /// years 2020..3000 inclusive.
        /// </summary>
        public static bool IsValid(this RecurringRule rule) {
            if (rule == null)
                return false;
            if (rule.Exclude && rule.ExcludeException)
                return false;
            if (rule.TimeOfDaySecs < 0 || rule.TimeOfDaySecs >= 86400)
                return false;
            int typeCount = 0;
            if (IsSingleRule(rule)) {
                typeCount++;
                if (rule.SingleRule.Day.Year < 2020 || rule.SingleRule.Day.Year >= 3000)
                    return false;
            }
            if (IsWeeklyRule(rule)) {
                typeCount++;
                // DayFlags uses bit n for DayOfWeek n, so Sunday is 0x1 and Saturday is 0x40. The
                // valid range is 1..127: 0 selects no day and 128 or more sets bits past Saturday.
                // For example, Monday plus Friday is 0x2 | 0x20 = 34.
                if (rule.WeeklyRule.DayFlags <= 0 || rule.WeeklyRule.DayFlags >= 128) // no weekdays or invalid flags
                    return false;
                // Only the Exclude flag is rejected here; a weekly rule marked ExcludeException
                // still passes.
                if (rule.Exclude) // illegal combination
                    return false;
            }
            if (IsBiWeeklyRule(rule)) {
                typeCount++;
                if (rule.BiWeeklyRule.DayFlags <= 0 || rule.BiWeeklyRule.DayFlags >= 128) // no weekdays or invalid flags
                    return false;
                if (rule.Exclude) // illegal combination
                    return false;
            }
            if (IsIntervalRule(rule)) {
                typeCount++;
                // An interval rule only masks or unmasks time, so it needs one of the exclusion
                // flags and a zero time of day. Its From must be strictly before Till.
                if (!rule.Exclude && !rule.ExcludeException) // must be exclude for interval-rules
                    return false;
                if (rule.TimeOfDaySecs != 0) // illegal combination
                    return false;
                if (rule.IntervalRule.From.Year < 2020 || rule.IntervalRule.From.Year > 3000)
                    return false;
                if (rule.IntervalRule.Till.Year < 2020 || rule.IntervalRule.Till.Year > 3000)
                    return false;
                if (rule.IntervalRule.From >= rule.IntervalRule.Till)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// These bits match the DayOfWeek enum values, so GetNext's 1 &lt;&lt; (int)DayOfWeek tests
        /// the same flags. A null rule reads as flags 0, which is no day.
        /// </summary>
        public static bool IsSunday(this RecurringWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x1) != 0;
        public static bool IsMonday(this RecurringWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x2) != 0;
        public static bool IsTuesday(this RecurringWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x4) != 0;
        public static bool IsWednesday(this RecurringWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x8) != 0;
        public static bool IsThursday(this RecurringWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x10) != 0;
        public static bool IsFriday(this RecurringWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x20) != 0;
        public static bool IsSaturday(this RecurringWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x40) != 0;

        public static bool IsSunday(this RecurringBiWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x1) != 0;
        public static bool IsMonday(this RecurringBiWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x2) != 0;
        public static bool IsTuesday(this RecurringBiWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x4) != 0;
        public static bool IsWednesday(this RecurringBiWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x8) != 0;
        public static bool IsThursday(this RecurringBiWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x10) != 0;
        public static bool IsFriday(this RecurringBiWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x20) != 0;
        public static bool IsSaturday(this RecurringBiWeeklyRule rule) => ((rule?.DayFlags ?? 0) & 0x40) != 0;

        /// <summary>
        /// A null rule gives a zero TimeSpan, which is midnight.
        /// </summary>
        public static TimeSpan GetTimeOfDay(this RecurringRule rule) => TimeSpan.FromSeconds(rule?.TimeOfDaySecs ?? 0);
        /// <summary>
        /// The rule must be non-null. The result is the single rule's date plus its time of day.
        /// DateTime.MinValue stands for a rule with no single part.
        /// </summary>
        public static DateTime GetSingleRuleDateTime(this RecurringRule rule) {
            if (rule.SingleRule != null)
                return rule.SingleRule.Day.Date + GetTimeOfDay(rule);
            else
                return DateTime.MinValue;
        }

        /// <summary>
        /// Builds a Danish display text and returns "Ugyldig" for a null, invalid or kindless rule.
        /// Kinds are tried in the order single, weekly, bi-weekly, interval. For example, a single
        /// rule on 5 March 2024 with 30600 seconds gives "05/03-24 08:30". The '/' in the format
        /// becomes the current culture's date separator, and the colon in "hh\\:mm" must be escaped
        /// for TimeSpan formatting.
        /// </summary>
        public static string GetDescription(this RecurringRule rule) {
            if (rule == null)
                return "Ugyldig"; // Invalid
            if (!rule.IsValid())
                return "Ugyldig"; // Invalid
            if (rule.IsSingleRule())
                return rule.SingleRule.Day.ToString("dd/MM-yy") + " " + rule.GetTimeOfDay().ToString("hh\\:mm");
            if (rule.IsWeeklyRule()) {
                // Days are listed from Monday, although Sunday is bit 0. Flags 0x23 at 08:30 give
                // "Ma,Fr,Sø 08:30".
                List<string> weekdays = new List<string>();
                // Ugedage:
                if (rule.WeeklyRule.IsMonday())
                    weekdays.Add("Ma"); // Mandag
                if (rule.WeeklyRule.IsTuesday())
                    weekdays.Add("Ti"); // Tirsdag
                if (rule.WeeklyRule.IsWednesday())
                    weekdays.Add("On"); // Onsdag
                if (rule.WeeklyRule.IsThursday())
                    weekdays.Add("To"); // Torsdag
                if (rule.WeeklyRule.IsFriday())
                    weekdays.Add("Fr"); // Fredag
                if (rule.WeeklyRule.IsSaturday())
                    weekdays.Add("Lø"); // Lørdag
                if (rule.WeeklyRule.IsSunday())
                    weekdays.Add("Sø"); // Søndag
                return string.Join(",", weekdays) + " " + rule.GetTimeOfDay().ToString("hh\\:mm");
            }
            if (rule.IsBiWeeklyRule()) {
                List<string> weekdays = new List<string>();
                // Ugedage:
                if (rule.BiWeeklyRule.IsMonday())
                    weekdays.Add("Ma"); // Mandag
                if (rule.BiWeeklyRule.IsTuesday())
                    weekdays.Add("Ti"); // Tirsdag
                if (rule.BiWeeklyRule.IsWednesday())
                    weekdays.Add("On"); // Onsdag
                if (rule.BiWeeklyRule.IsThursday())
                    weekdays.Add("To"); // Torsdag
                if (rule.BiWeeklyRule.IsFriday())
                    weekdays.Add("Fr"); // Fredag
                if (rule.BiWeeklyRule.IsSaturday())
                    weekdays.Add("Lø"); // Lørdag
                if (rule.BiWeeklyRule.IsSunday())
                    weekdays.Add("Sø"); // Søndag
                // Even selects weeks whose ISO 8601 week number is even.
                string qualifier = rule.BiWeeklyRule.Even ? "lige" : "ulige"; // "even" or "odd" (even or odd week numbers)
                return string.Join(",", weekdays) + " " + rule.GetTimeOfDay().ToString("hh\\:mm") + " " + qualifier;
            }
            // Interval ends use DateTime's 24-hour "HH", joined by "til".
            if (rule.IsIntervalRule())
                return rule.IntervalRule.From.ToString("dd/MM-yy HH\\:mm") + " til " + rule.IntervalRule.Till.ToString("dd/MM-yy HH\\:mm");
            return "Ugyldig"; // Invalid
        }

        /// <summary>
        /// The model must be non-empty and valid, or the result is a failure tuple. If nothing
        /// succeeds, FirstOrDefault returns the default tuple, which has success false and every
        /// other field null. OrderBy is stable, so when two occurrences fall at the same time the
        /// rule earlier in the list wins.
        /// </summary>
        public static (bool success, DateTime? dt, T rule, T excl, T exclEx) GetNext<T>(this IRecurringModel<T> model, DateTime dtLast, bool includeExcludeException = false) where T : RecurringRule {
            if (model.IsEmpty())
                return (false, null, null, null, null);
            if (!model.IsValid())
                return (false, null, null, null, null);
            if (model.ValidFrom.HasValue && dtLast < model.ValidFrom.Value)
                dtLast = model.ValidFrom.Value;
            if (model.ValidTill.HasValue && dtLast > model.ValidTill.Value)
                return (false, null, null, null, null);
            return model.Rules.Select(r => GetNext(r, model, dtLast, includeExcludeException)).Where(tp => tp.success).OrderBy(tp => tp.dt).FirstOrDefault();
        }
        /// <summary>
        /// Only positive rules produce occurrences, and each result is strictly later than dtLast.
        /// The excl and exclEx fields are filled only for single rules.
        /// </summary>
        public static (bool success, DateTime? dt, T rule, T excl, T exclEx) GetNext<T>(this T rule, IRecurringModel<T> model, DateTime dtLast, bool includeExcludeException = false) where T : RecurringRule {
            if (rule == null)
                return (false, null, null, null, null);
            if (!rule.IsValid())
                return (false, null, null, null, null);
            if (rule.Exclude || rule.ExcludeException)
                return (false, null, null, null, null);

            if (rule.IsSingleRule()) {
                // When an exclude-exception rule matches, IsExcluded reports the time as not
                // excluded and hands back the exception rule as exclEx.
                var (excluded, excl, exclEx) = model.IsExcluded(rule.GetSingleRuleDateTime());
                if (rule.GetSingleRuleDateTime() > dtLast) {
                    if (excluded == false || (exclEx != null && includeExcludeException))
                        return (true, rule.GetSingleRuleDateTime(), rule, excl, exclEx);
                }
                return (false, null, null, null, null);
            }
            if (rule.IsWeeklyRule()) {
                // The search steps one day at a time. Each candidate is dtLast.Date plus safety
                // days at the rule's time of day. The days counter allows 8 candidates, enough for
                // a full week, and safety caps the total days walked at 55555.
                for (int days = 0, safety = 0; days < 8 && safety < 55555; days++, safety++) {
                    DateTime dt = dtLast.Date + TimeSpan.FromDays(safety);
                    dt = dt.Date + rule.GetTimeOfDay();
                    if (safety == 0) {
                        // Results must be strictly later than dtLast. With dtLast Monday 09:00 and
                        // a time of 08:30, the first candidate becomes Tuesday 08:30.
                        if (dtLast >= dt) { // bump to action next day
                            dt = dt + TimeSpan.FromDays(1);
                            dt = dt.Date + rule.GetTimeOfDay();
                        }
                    }
                    int trap = 0;
                    // Excluded days are skipped one at a time, and safety advances with them so
                    // the next iteration resumes after the gap. Resetting days lets a full week be
                    // searched after a long exclusion. Every time past ValidTill counts as
                    // excluded, so a search running past it ends at the 50000 cap.
                    while (model.IsExcluded(dt).excluded) {
                        if (++trap == 50000)
                            return (false, null, null, null, null); // safety-lock
                        dt = dt + TimeSpan.FromDays(1);
                        dt = dt.Date + rule.GetTimeOfDay();
                        days = 0;
                        safety++;
                    }
                    // Shift binds tighter than &, so this tests the candidate weekday's bit in
                    // DayFlags.
                    if ((1 << (int)dt.DayOfWeek & rule.WeeklyRule.DayFlags) != 0) {
                        return (true, dt, rule, null, null);
                    }
                }
                return (false, null, null, null, null);
            }
            if (rule.IsBiWeeklyRule()) {
                // Each iteration still advances one day. The 15 iterations of weeks span more than
                // the two weeks a bi-weekly cycle needs.
                for (int weeks = 0, safety = 0; weeks < 15 && safety < 55555; weeks++, safety++) {
                    DateTime dt = dtLast.Date + TimeSpan.FromDays(safety);
                    dt = dt.Date + rule.GetTimeOfDay();
                    if (safety == 0) {
                        if (dtLast >= dt) { // bump to action next day
                            dt = dt + TimeSpan.FromDays(1);
                            dt = dt.Date + rule.GetTimeOfDay();
                        }
                    }
                    if (DateTimeExtensions.GetWeekOfYearIso8601(dt) % 2 != (rule.BiWeeklyRule.Even ? 0 : 1)) {
                        // DayOfWeekIso8601 runs 1..7 from Monday, so this moves to the next
                        // Monday; e.g. Wednesday (3) advances 5 days.
                        dt = dt + TimeSpan.FromDays(8 - dt.DayOfWeekIso8601());
                        // The jump affects only this iteration's candidate; the next iteration
                        // recomputes dt from dtLast.Date plus safety.
                        dt = dt.Date + rule.GetTimeOfDay();
                    }
                    int trap = 0;
                    while (model.IsExcluded(dt).excluded) {
                        if (++trap == 50000)
                            return (false, null, null, null, null); // safety-lock
                        dt = dt + TimeSpan.FromDays(1);
                        dt = dt.Date + rule.GetTimeOfDay();
                        weeks = 0;
                        safety++;
                    }
                    // The exclusion skip may have left the week, so its parity is checked again.
                    if ((1 << (int)dt.DayOfWeek & rule.BiWeeklyRule.DayFlags) != 0 && DateTimeExtensions.GetWeekOfYearIso8601(dt) % 2 == (rule.BiWeeklyRule.Even ? 0 : 1)) {
                        return (true, dt, rule, null, null);
                    }
                }
                return (false, null, null, null, null);
            }
            // Interval rules never produce occurrences. Validation forces them to be exclusions or
            // exceptions, so they already return at the flag check above and only act through
            // IsExcluded.
            if (rule.IsIntervalRule()) {
                return (false, null, null, null, null);
            }
            return (false, null, null, null, null);
        }

        /// <summary>
        /// A null model or a null Rules list means nothing is excluded. Times outside the validity
        /// window are excluded without naming a rule, and the bounds themselves are inside. An
        /// exception rule takes precedence over an exclude rule. Within each group, the first match
        /// in list order is reported.
        /// </summary>
        public static (bool excluded, T excl, T exclEx) IsExcluded<T>(this IRecurringModel<T> model, DateTime dtProbe) where T : RecurringRule {
            if (model?.Rules == null)
                return (false, null, null);
            if (model.ValidFrom.HasValue) {
                if (dtProbe < model.ValidFrom.Value)
                    return (true, null, null);
            }
            if (model.ValidTill.HasValue) {
                if (dtProbe > model.ValidTill.Value)
                    return (true, null, null);
            }
            if (model.Rules.Where(r => r.IsExcludeException(dtProbe)).FirstOrDefault() is T exclEx)
                return (false, null, exclEx);
            if (model.Rules.Where(r => r.IsExcluded(dtProbe)).FirstOrDefault() is T excl)
                return (true, excl, null);
            return (false, null, null);
        }

        /// <summary>
        /// A single exclusion matches only its exact date and time. An interval covers From up to
        /// but not including Till. For example, From 1 June 00:00 to Till 3 June 00:00 masks 2 June
        /// 08:30 but not 3 June 08:30. Weekly and bi-weekly rules never match here.
        /// </summary>
        static bool IsExcluded(this RecurringRule rule, DateTime dtProbe) {
            if (rule?.Exclude != true)
                return false;
            if (rule.IsSingleRule()) {
                return rule.GetSingleRuleDateTime() == dtProbe;
            } else if (rule.IsIntervalRule()) {
                return dtProbe >= rule.IntervalRule.From && dtProbe < rule.IntervalRule.Till;
            }
            return false;
        }

        /// <summary>
        /// This matches in the same way as IsExcluded, but for rules marked ExcludeException.
        /// </summary>
        static bool IsExcludeException(this RecurringRule rule, DateTime dtProbe) {
            if (rule?.ExcludeException != true)
                return false;
            if (rule.IsSingleRule()) {
                return rule.GetSingleRuleDateTime() == dtProbe;
            } else if (rule.IsIntervalRule()) {
                return dtProbe >= rule.IntervalRule.From && dtProbe < rule.IntervalRule.Till;
            }
            return false;
        }

        /// <summary>
        /// True for a non-null rule that produces occurrences rather than masking them.
        /// </summary>
        public static bool IsRule(this RecurringRule rule) => rule != null && !rule.Exclude && !rule.ExcludeException;
    }
}
