/*
 * Runs the real EventLogWriter through the Bridge.Common replacement into Mono's local event log
 * and reads the entries back by their source. Each test writes under a new type, so a rerun on
 * the same event log folder finds only its own entries; the tests of this one class run one after
 * another, as parallel writers can collide in the local event log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace lorrevia.com.UCS.Test.Tests
{
    /// <summary>
    /// Writes entries through EventLogWriter with a per-test source and checks them three ways: the
    /// entries read back from the Application log, the CreateCount property, and the order of
    /// callback calls recorded in m_Calls. NewWriter builds each writer so that every create, wait,
    /// error and end callback appends a line to m_Calls, and Entries filters the log down to this
    /// instance's source. xUnit makes a new instance for each test, so m_Calls and m_Type are never
    /// shared between tests.
    /// </summary>
    public class EventLogWriterTests
    {
        /// <summary>
        /// 呼ばれたコールバックの記録
        /// </summary>
        private readonly List<string> m_Calls = new List<string>();
        /// <summary>
        /// 今回のテストのイベント種類(ソース名は "UCSTestBase-" + これ)
        /// </summary>
        private readonly string m_Type = Guid.NewGuid().ToString("N");

        static EventLogWriterTests()
        {
            // An event log type already set outside the tests is kept; the local folder under the
            // test output is only the default, and the static constructor sets it before any
            // EventLog is touched.
            if (Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE") == null)
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "eventlog"));
            }
        }

        /// <summary>
        /// コールバックを m_Calls に記録する EventLogWriter を作る
        /// </summary>
        private EventLogWriter NewWriter(EventLogWriter.CheckCancel inCheckCancel, bool inHandleErrors = true)
        {
            // The cast on null gives the conditional expression a delegate type, since a lambda
            // and a bare null have no common type.
            return new EventLogWriter(inCheckCancel,
                inLoopCount => m_Calls.Add("create " + inLoopCount),
                inLoopCount => m_Calls.Add("wait " + inLoopCount),
                inHandleErrors ? inException => m_Calls.Add(inException.GetType().Name) : (EventLogWriter.ThrowException)null,
                () => m_Calls.Add("end"));
        }

        /// <summary>
        /// このテストのソースで書かれたエントリ
        /// </summary>
        private List<EventLogEntry> Entries()
        {
            // The whole Application log is read and filtered by source, so the entries come back
            // in the order they were written.
            return new EventLog("Application").Entries.Cast<EventLogEntry>().Where(v_Entry => v_Entry.Source == "UCSTestBase-" + m_Type).ToList();
        }

        [Fact]
        public void WritesTheBatchWithCyclingIDs()
        {
            EventLogWriter v_Writer = NewWriter(null);
            v_Writer.doIT(10, 12, m_Type, WriteEntryTypeCode.Warning, "batch", false, 5, 0);

            List<EventLogEntry> v_Entries = Entries();
            // IDs run from 10 to 12 and then wrap back to 10, so five entries give 10, 11, 12, 10,
            // 11.
            Assert.Equal(new long[] { 10, 11, 12, 10, 11 }, v_Entries.Select(v_Entry => v_Entry.InstanceId));
            Assert.All(v_Entries, v_Entry => Assert.Equal(EventLogEntryType.Warning, v_Entry.EntryType));
            Assert.All(v_Entries, v_Entry => Assert.Equal("batch", v_Entry.Message));
            Assert.Equal(5, v_Writer.CreateCount);
            Assert.Equal("end", m_Calls.Last());
        }

        [Fact]
        public void NumbersEachMessageWithTheHeader()
        {
            NewWriter(null).doIT(1, 1, m_Type, WriteEntryTypeCode.Information, "body", true, 2, 0);

            // With the header on, each message is prefixed by "【loop / count】" and a newline.
            Assert.Equal(new[] { "【1 / 2】" + Environment.NewLine + "body", "【2 / 2】" + Environment.NewLine + "body" }, Entries().Select(v_Entry => v_Entry.Message));
        }

        [Fact]
        public void WaitsBetweenEntriesButNotAfterTheLast()
        {
            Stopwatch v_Watch = Stopwatch.StartNew();
            NewWriter(null).doIT(1, 9, m_Type, WriteEntryTypeCode.Information, "paced", false, 3, 150);

            // Three entries with 150 ms waits only before entries 2 and 3 take at least 300 ms; no
            // wait comes before the first entry or after the last.
            Assert.True(v_Watch.ElapsedMilliseconds >= 300);
            Assert.Equal(new[] { "create 1", "wait 2", "create 2", "wait 3", "create 3", "end" }, m_Calls);
            Assert.Equal(3, Entries().Count);
        }

        [Fact]
        public void StopsWhenCancelled()
        {
            // The cancel check gets the loop count and is true from 3 on, so only entries 1 and 2
            // are written. With an interval of 0 no wait callback is recorded.
            EventLogWriter v_Writer = NewWriter(inLoopCount => inLoopCount > 2);
            v_Writer.doIT(1, 9, m_Type, WriteEntryTypeCode.Information, "cancel", false, 5, 0);

            Assert.Equal(2, Entries().Count);
            Assert.Equal(2, v_Writer.CreateCount);
            Assert.Equal(new[] { "create 1", "create 2", "end" }, m_Calls);
        }

        [Fact]
        public void CancelTakesEffectDuringAWait()
        {
            Stopwatch v_Watch = Stopwatch.StartNew();
            EventLogWriter v_Writer = NewWriter(inLoopCount => m_Calls.Contains("wait 2"));
            v_Writer.doIT(1, 9, m_Type, WriteEntryTypeCode.Information, "cancel", false, 3, 5000);

            // The check turns true once "wait 2" is recorded. Finishing well under the 5000 ms
            // interval shows that cancellation is picked up during the wait and not only after it.
            Assert.True(v_Watch.ElapsedMilliseconds < 2500);
            Assert.Equal(1, v_Writer.CreateCount);
            Assert.Single(Entries());
        }

        [Fact]
        public void HandsAnErrorToTheHandler()
        {
            EventLogWriter v_Writer = NewWriter(null);
            // An event ID of 70000 is above the 65535 that EventLog accepts, so the write fails
            // with ArgumentException. The create callback has already run for loop 1, and
            // CreateCount stays 0.
            v_Writer.doIT(70000, 70000, m_Type, WriteEntryTypeCode.Information, "too high", false, 1, 0);

            Assert.Equal(new[] { "create 1", "ArgumentException", "end" }, m_Calls);
            Assert.Equal(0, v_Writer.CreateCount);
        }

        [Fact]
        public void RethrowsAnErrorWithNoHandler()
        {
            EventLogWriter v_Writer = NewWriter(null, false);

            Assert.Throws<ArgumentException>(() => v_Writer.doIT(70000, 70000, m_Type, WriteEntryTypeCode.Information, "too high", false, 1, 0));
            // Without a handler the exception reaches the caller, yet the end callback still runs.
            Assert.Equal(new[] { "create 1", "end" }, m_Calls);
        }

        [Theory]
        [InlineData(WriteEntryTypeCode.Information, EventLogEntryType.Information)]
        [InlineData(WriteEntryTypeCode.SuccessAudit, EventLogEntryType.Error)]
        public void WritesEachLevelAsItsEntryType(WriteEntryTypeCode inLevel, EventLogEntryType inExpected)
        {
            NewWriter(null).doIT(1, 1, m_Type, inLevel, "level", false, 1, 0);

            Assert.Equal(inExpected, Entries().Single().EntryType);
        }

        [Fact]
        public void UsesFromForEveryEntryWhenFromIsAboveTo()
        {
            NewWriter(null).doIT(20, 10, m_Type, WriteEntryTypeCode.Information, "from", false, 3, 0);

            // When from is above to, no cycling happens and every entry gets the from ID.
            Assert.Equal(new long[] { 20, 20, 20 }, Entries().Select(v_Entry => v_Entry.InstanceId));
        }

        [Fact]
        public void CountBelowOneWritesNothingAndKeepsTheLastCreateCount()
        {
            EventLogWriter v_Writer = NewWriter(null);
            v_Writer.doIT(1, 9, m_Type, WriteEntryTypeCode.Information, "first", false, 2, 0);
            // A count of 0 writes nothing but still calls end, and CreateCount keeps the 2 from
            // the previous call.
            v_Writer.doIT(1, 9, m_Type, WriteEntryTypeCode.Information, "second", false, 0, 0);

            Assert.Equal(2, Entries().Count);
            Assert.Equal(2, v_Writer.CreateCount);
            Assert.Equal(new[] { "create 1", "create 2", "end", "end" }, m_Calls);
        }

        [Fact]
        public void FillsPlaceholdersWithoutTheHeaderAndGroupsDigits()
        {
            // The invariant culture fixes the group separator, so 1234 is formatted as "1,234".
            // Cancelling after loop 1 writes a single entry, and the %CreateCount% placeholder is
            // filled with the requested count, not with the number of entries written.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            NewWriter(inLoopCount => inLoopCount > 1).doIT(1, 9, m_Type, WriteEntryTypeCode.Information, "%LoopCount% of %CreateCount%", false, 1234, 0);

            Assert.Equal("1 of 1,234", Entries().Single().Message);
        }
    }
}
