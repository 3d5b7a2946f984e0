using System;

namespace Dalmeren.Base.Models
{
    /// <summary>
    /// One rule of a recurring model; it carries one or more of the sub-rules below. With Exclude
    /// it removes occurrences, with ExcludeException it puts excluded ones back.
    /// </summary>
    public class RecurringRule
    {
        public RecurringSingleRule SingleRule { get; set; }
        public RecurringWeeklyRule WeeklyRule { get; set; }
        public RecurringBiWeeklyRule BiWeeklyRule { get; set; }
        public RecurringIntervalRule IntervalRule { get; set; }

        public bool Exclude { get; set; }
        public bool ExcludeException { get; set; }

        /// <summary>
        /// Seconds after midnight, 0 to 86399.
        /// </summary>
        public int TimeOfDaySecs { get; set; }
    }

    public class RecurringSingleRule
    {
        public DateTime Day { get; set; }
    }

    /// <summary>
    /// DayFlags: Sunday = 0x1 through Saturday = 0x40.
    /// </summary>
    public class RecurringWeeklyRule
    {
        public int DayFlags { get; set; }
    }

    /// <summary>
    /// DayFlags as the weekly rule; Even chooses the even or the odd ISO 8601 weeks.
    /// </summary>
    public class RecurringBiWeeklyRule
    {
        public int DayFlags { get; set; }
        public bool Even { get; set; }
    }

    /// <summary>
    /// The half-open period [From, Till).
    /// </summary>
    public class RecurringIntervalRule
    {
        public DateTime From { get; set; }
        public DateTime Till { get; set; }
    }
}
