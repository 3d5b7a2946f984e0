using System;
using System.Globalization;
using Dalmeren.Base.Adapters;

namespace Dalmeren.Base.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// ISO 8601 week number, 1 to 53; the week belongs to the year of its Thursday.
        /// </summary>
        public static int GetWeekOfYearIso8601(DateTime source)
        {
            // Monday to Wednesday fall in the same week as the Thursday after them.
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(source);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
                source = source.AddDays(3);
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(source, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// Monday = 1 through Sunday = 7.
        /// </summary>
        public static int DayOfWeekIso8601(this DateTime source)
        {
            return source.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)source.DayOfWeek;
        }

        public static DateTime GetMinutesStripped(this DateTime source)
        {
            return TimeAdapter.GetMinutesStripped(source);
        }
    }
}
