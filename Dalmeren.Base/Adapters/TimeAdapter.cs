/*
 * Date and time helpers: time zone conversion by system zone id, Unix-second conversions,
 * truncation of seconds or minutes, and checks of whether a time or a window falls within another
 * window. The conversion and Unix helpers return a Result with Value and Success. Only the zone
 * conversion can report failure, which it does through ErrorDescription. The window checks accept
 * their bounds in either order and treat both ends as inclusive.
 */
using System;

namespace Dalmeren.Base.Adapters
{
    public class TimeAdapter
    {
        public static Result<DateTime> ConvertTimeZone(
            DateTime source,
            string sourceTimeZoneName,
            string destinationTimeZoneName)
        {
            // Value starts as the input, so a failed conversion still returns the original time,
            // with Success never set to true.
            var result = new Result<DateTime>
            {
                Value = source
            };

            try
            {
                // Marking the kind as Unspecified lets ConvertTime read the value as a time in the
                // source zone, instead of rejecting a Utc or Local kind that does not match that
                // zone.
                DateTime sourceTime = DateTime.SpecifyKind(
                    source,
                    DateTimeKind.Unspecified);

                TimeZoneInfo sourceTimeZone = TimeZoneInfo.FindSystemTimeZoneById(
                    sourceTimeZoneName);

                TimeZoneInfo destinationTimeZone = TimeZoneInfo.FindSystemTimeZoneById(
                    destinationTimeZoneName);
                
                result.Value = TimeZoneInfo.ConvertTime(sourceTime, sourceTimeZone, destinationTimeZone);

                // When the destination id is "UTC" in any letter case, the kind is forced to Utc,
                // so later conversions read the value as universal time.
                if (destinationTimeZoneName.ToUpper() == "UTC")
                    result.Value = DateTime.SpecifyKind(result.Value, DateTimeKind.Utc);

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.ErrorDescription = ex.Message;
            }

            return result;
        }


        public static Result<long> GetUnixTimeSeconds(DateTime source)
        {
            // DateTimeOffset reads a Local or Unspecified source as local time and a Utc source as
            // UTC.
            return new Result<long>
            {
                Value = new DateTimeOffset(source).ToUnixTimeSeconds(),
                Success = true
            };
        }

        public static Result<DateTime> GetLocalTimeFromUnixSeconds(long source)
        {
            // The DateTime of the offset holds the UTC time with an Unspecified kind, which
            // ToLocalTime treats as UTC before shifting it to the local zone.
            return new Result<DateTime>
            {
                Value = DateTimeOffset.FromUnixTimeSeconds(source).DateTime.ToLocalTime(),
                Success = true
            };
        }

        public static Result<TimeSpan> GetTimeSpanNow(DateTime source)
        {
            // The result is positive when source lies in the past; it is measured against local
            // Now whatever the kind of source.
            return new Result<TimeSpan>
            {
                Value = DateTime.Now - source,
                Success = true
            };
        }

        public static DateTime GetSecondsStripped(DateTime source)
        {
            // Milliseconds and smaller ticks are dropped too, and the kind becomes Unspecified.
            return new DateTime(
                        source.Year,
                        source.Month,
                        source.Day,
                        source.Hour,
                        source.Minute,
                        0);
        }

        public static DateTime GetMinutesStripped(DateTime source)
        {
            return new DateTime(
                        source.Year,
                        source.Month,
                        source.Day,
                        source.Hour,
                        0,
                        0);
        }


        public static bool IsInTimeWindow(DateTime compareTime, DateTime timeWindowA1, DateTime timeWindowA2)
        {
            var timeWindowStart = timeWindowA1 < timeWindowA2 ? timeWindowA1 : timeWindowA2;
            var timeWindowEnd = timeWindowA1 > timeWindowA2 ? timeWindowA1 : timeWindowA2;

            return compareTime >= timeWindowStart && compareTime <= timeWindowEnd;
        }

        public static bool IsTimeWindowAOverlapping(DateTime timeWindowA1, DateTime timeWindowA2, DateTime timeWindowB1, DateTime timeWindowB2)
        {
            var timeWindowBStart = timeWindowB1 < timeWindowB2 ? timeWindowB1 : timeWindowB2;
            var timeWindowBEnd = timeWindowB1 > timeWindowB2 ? timeWindowB1 : timeWindowB2;

            return (TimeAdapter.IsInTimeWindow(timeWindowBStart, timeWindowA1, timeWindowA2) ||
                    TimeAdapter.IsInTimeWindow(timeWindowBEnd, timeWindowA1, timeWindowA2));
        }

        public static bool IsTimeWindowAInside(DateTime timeWindowA1, DateTime timeWindowA2, DateTime timeWindowB1, DateTime timeWindowB2)
        {
            var timeWindowBStart = timeWindowB1 < timeWindowB2 ? timeWindowB1 : timeWindowB2;
            var timeWindowBEnd = timeWindowB1 > timeWindowB2 ? timeWindowB1 : timeWindowB2;

            return (TimeAdapter.IsInTimeWindow(timeWindowBStart, timeWindowA1, timeWindowA2) &&
                    TimeAdapter.IsInTimeWindow(timeWindowBEnd, timeWindowA1, timeWindowA2));
        }

        public static DateTime GetMinUnixTime()
        {
            return new DateTime(1970, 1, 1);
        }

        public static DateTime Combine(DateTime date, DateTime time)
        {
            return new DateTime(
                date.Year,
                date.Month,
                date.Day,
                time.Hour,
                time.Minute,
                time.Second,
                time.Millisecond);
        }
    }
}
