/*
 * Unit tests of small helper classes, with no phone or backend. They cover e-mail and IMEI checks,
 * parsing of database array literals, line wrapping and integer-range strings, bit-flag masks,
 * time windows, a task status wrapper and a fixed-size observable collection. Each assertion pins
 * one input to one output, which makes them worked examples of the helpers' edge cases.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dalmeren.Base.Collections;
using Dalmeren.Base.Adapters;
using Dalmeren.Base.Extensions;
using Xunit;

namespace TaxiApp.Tests.Libraries
{
    public class AdapterTests
    {
        [Theory]
        [InlineData("kunde@taxa.dk", true)]
        [InlineData("kunde@bøf.dk", true)]
        [InlineData("kunde.taxa.dk", false)]
        [InlineData("kunde@taxa", false)]
        [InlineData(" ", false)]
        public void EmailAdapterValidates(string email, bool valid)
        {
            Assert.Equal(valid, EmailAdapter.IsValid(email));
        }

        [Fact]
        public void DbArrayAdapterParsesArrayLiterals()
        {
            // The literal is wrapped in braces and separated by commas; an empty string gives null
            // rather than an empty array.
            Assert.Equal(new[] { "a", "b" }, DbArrayAdapter.GetStringArray1d("{a,b}"));
            Assert.Null(DbArrayAdapter.GetStringArray1d(""));
            Assert.Equal(new[] { 1, 2, 3 }, DbArrayAdapter.GetIntArray1d("{1,2,3}"));
            // One bad element gives the default, never a partial array.
            Assert.Equal(new[] { 9 }, DbArrayAdapter.GetIntArray1d("{1,x}", new[] { 9 }));
        }

        [Fact]
        public void StringAdapterBreaksLinesAtTheWidth()
        {
            // At width 3, seven characters become lines of 3, 3 and 1 joined by CRLF, and six
            // characters leave no empty last line. Breaks already in the text, CRLF or LF, are
            // kept and written out as CRLF.
            Assert.Equal("abc\r\ndef\r\ng", StringAdapter.MaxLineWidth("abcdefg", 3));
            Assert.Equal("abc\r\ndef", StringAdapter.MaxLineWidth("abcdef", 3));
            Assert.Equal("ab\r\nc\r\nde", StringAdapter.MaxLineWidth("ab\r\nc\nde", 3));
            // CopyToInt gives the fallback 7 when the text is not a number.
            Assert.Equal(7, StringAdapter.CopyToInt("x", 7));
        }

        [Theory]
        [InlineData("490154203237518", true)]
        [InlineData("490154203237519", false)]
        [InlineData("49015420323751", false)]
        [InlineData("49015420323751x", false)]
        public void ImeiLuhnCheck(string imei, bool valid)
        {
            Assert.Equal(valid, imei.IsImeiValid());
        }

        [Fact]
        public void StringExtensionsRangesAndChunks()
        {
            // 1,3-5 expands to 1, 3, 4 and 5, and the spaces and semicolon in the second text are
            // rewritten to give 1-3,5.
            Assert.Equal(new[] { 1, 3, 4, 5 }, "1,3-5".ExpandIntRange().ToArray());
            Assert.Equal("1-3,5", "1 - 3; 5".ReformatIntRange());
            Assert.Equal(new[] { "ab", "cd", "e" }, "abcde".SplitIntoChunks(2).ToArray());
            // A start past the end gives an empty string rather than an exception, and TrimEnd
            // with a string removes only one trailing .b.
            Assert.Equal("", "abc".SafeSubString(5, 2));
            Assert.Equal("a.b", "a.b.b".TrimEnd(".b"));
        }

        [Fact]
        public void FlagAdapters()
        {
            // Clearing 010 from 111 leaves 101, and setting it on 101 gives 111. 100 and 110 share
            // a bit, so IsFlagSet is true, but not all of 110 is in 100, so IsAllFlagsSet is
            // false.
            Assert.Equal(0b101, FlagAdapter.GetMaskedFlags(0b111, 0b010, false));
            Assert.Equal(0b111, FlagAdapter.GetMaskedFlags(0b101, 0b010, true));
            Assert.True(FlagAdapter.IsFlagSet(0b100, 0b110));
            Assert.False(FlagAdapter.IsAllFlagsSet(0b100, 0b110));

            // Each name gets the bit of its index (Stor bil 1, Dyr 2, Kombi 4), so Stor bil with
            // Kombi gives 101; an unknown name gives bit 62.
            var items = new StringItemFlagAdapter(new[] { "Stor bil", "Dyr", "Kombi" });
            Assert.Equal(0b101, items.GetFlag(new[] { "Stor bil", "Kombi" }));
            Assert.Equal(1L << 62, items.GetFlag("Ukendt"));
        }

        [Fact]
        public void TimeAdapterWindows()
        {
            var a1 = new DateTime(2026, 12, 14, 8, 0, 0);
            var a2 = new DateTime(2026, 12, 14, 10, 0, 0);
            // A window includes its own start. Two windows that touch at one instant overlap, yet
            // the first does not lie inside the second.
            Assert.True(TimeAdapter.IsInTimeWindow(a1, a2, a1));
            Assert.True(TimeAdapter.IsTimeWindowAOverlapping(a1, a2, a2, a2.AddHours(1)));
            Assert.False(TimeAdapter.IsTimeWindowAInside(a1, a2, a2, a2.AddHours(1)));
            // Only the seconds are dropped, and an unknown zone id gives an unsuccessful result
            // instead of throwing.
            Assert.Equal(new DateTime(2026, 12, 14, 8, 5, 0), TimeAdapter.GetSecondsStripped(a1.AddMinutes(5).AddSeconds(7)));
            Assert.False(TimeAdapter.ConvertTimeZone(a1, "Nowhere/Zone", "UTC").Success);
        }

        [Fact]
        public void TaskAdapterAnswersWithSuccess()
        {
            // The result carries Success next to the value, and a completed task is reported
            // successfully as not running.
            var running = TaskAdapter.IsRunning(Task.CompletedTask);
            Assert.True(running.Success);
            Assert.False(running.Value);
        }

        [Fact]
        public void SlidingWindowKeepsItsSize()
        {
            // With size 3, appending four items drops the oldest, leaving 2, 3 and 4.
            var window = new SlidingWindowObservableCollection<int>(3);
            foreach (var item in new[] { 1, 2, 3, 4 })
                window.Append(item);
            Assert.Equal(new[] { 2, 3, 4 }, window);
        }
    }
}
