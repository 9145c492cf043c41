/*
 * Tests the audit rule engine through RecordingAction. The config written when the class loads
 * defines three rule books whose actions all use that type, and each test feeds entries to Manager
 * or Worker and checks which action names received which object ids in which batches. Every batch
 * is recorded in one static queue shared by all tests and never cleared, so each test uses its own
 * object ids and Received filters by them. WaitFor polls because entries added to a Manager reach
 * the actions later.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nornenia.Audit;
using Nornenia.Audit.Config;
using Nornenia.Audit.Rules;
using Xunit;

namespace Nornenia.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so the config swap in
    /// Manager_WithoutAuditSectionFails can't overlap another test in this collection.
    /// </summary>
    [Collection("ArchiveServer")]
    public class AuditTests
    {
        /// <summary>
        /// Handle fails only for the description "fail". HandleBatch records "action name:object
        /// id" for every entry before calling the base class, so a batch is recorded whatever its
        /// result.
        /// </summary>
        public class RecordingAction : RuleActionBase
        {
            public static readonly ConcurrentQueue<string[]> Batches = new ConcurrentQueue<string[]>();

            public override bool Handle(AuditLogEntry logEntry, RuleActionConfiguration actionConfig)
            {
                return logEntry.Description != "fail";
            }

            public override bool HandleBatch(AuditLogEntry[] logEntries, RuleActionConfiguration actionConfig)
            {
                Batches.Enqueue(logEntries.Select(e => actionConfig.Name + ":" + e.ObjectId).ToArray());
                return base.HandleBatch(logEntries, actionConfig);
            }
        }

        /// <summary>
        /// Assembly-qualified type name, with '+' as the CLR separator for a nested type.
        /// </summary>
        private const string Action = "Nornenia.Tests.AuditTests+RecordingAction, Nornenia.Tests";

        /// <summary>
        /// The tests rely on these values: batchSize 3 splits six entries into two batches,
        /// flushTimer 2 delivers a batch smaller than that, and book "all" has no match, so it
        /// takes every action the tests use.
        /// </summary>
        internal static readonly string ConfigFile = WriteConfig("audit.config",
            "<configSections><section name=\"Nornenia.Audit\" type=\"Nornenia.Audit.Config.NorneniaAuditConfiguration, Nornenia.AuditRules\"/></configSections>" +
            "<Nornenia.Audit numberOfWorkerThreads=\"2\" batchSize=\"3\" flushTimer=\"2\"><ruleBooks>" +
            "<add name=\"all\"><actions><add name=\"first\" type=\"" + Action + "\"/><add name=\"second\" type=\"" + Action + "\"/></actions></add>" +
            "<add name=\"print\" match=\"Print, Save\"><actions><add name=\"printed\" type=\"" + Action + "\"/></actions></add>" +
            "<add name=\"read\" match=\"DocumentRead\"><actions><add name=\"read\" type=\"" + Action + "\"/></actions></add>" +
            "</ruleBooks></Nornenia.Audit>");

        static AuditTests()
        {
            Manager.LoadConfiguration(ConfigFile);
        }

        private static string WriteConfig(string name, string body)
        {
            // The Guid keeps the two config files of a run, and of parallel runs, apart.
            string path = Path.Combine(Path.GetTempPath(), "nornenia-" + Guid.NewGuid().ToString("N") + "-" + name);
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration>" + body + "</configuration>");
            return path;
        }

        private static AuditLogEntry Entry(string objectId, string action = "Store", string description = "ok")
        {
            return new AuditLogEntry { UserId = "u", Source = 4, Action = action, ObjectId = objectId, Description = description };
        }

        /// <summary>Batches handed to the named action that hold one of the given object ids.</summary>
        internal static List<string[]> Received(string action, params string[] objectIds)
        {
            // Example: Received("first", "b1") returns each whole batch holding "first:b1",
            // together with any other ids in that batch.
            var wanted = new HashSet<string>(objectIds.Select(id => action + ":" + id));
            return RecordingAction.Batches.Where(b => b.Any(wanted.Contains)).ToList();
        }

        internal static void WaitFor(Func<bool> condition)
        {
            // Waits at most 500 × 20 ms, about 10 s, and then returns without failing; the assert
            // that follows reports the timeout.
            for (int i = 0; i < 500 && !condition(); i++)
                Thread.Sleep(20);
        }

        [Fact]
        public void Manager_HandsEntriesToActionsInBatchesAndFlushesPartialBatchOnTimer()
        {
            // One entry is fewer than batchSize, so it can only arrive through the flush timer, as
            // a batch of one.
            Manager.Instance.AddLogEntry(Entry("b1"));
            WaitFor(() => Received("first", "b1").Count > 0);
            Assert.Equal(new[] { "first:b1" }, Received("first", "b1").Single());

            string[] ids = { "b2", "b3", "b4", "b5", "b6", "b7" };
            foreach (string id in ids)
                Manager.Instance.AddLogEntry(Entry(id));
            WaitFor(() => Received("first", ids).Sum(b => b.Length) == 6);

            List<string[]> batches = Received("first", ids);
            // Entries within the batches are in no fixed order, so 687 compares the sorted ids.
            Assert.Equal(new[] { 3, 3 }, batches.Select(b => b.Length));
            Assert.Equal(ids.Select(id => "first:" + id).OrderBy(s => s), batches.SelectMany(b => b).OrderBy(s => s));
            // Book "all" has two actions, so "second" gets its own two batches of the same six
            // entries.
            Assert.Equal(2, Received("second", ids).Count);
        }

        [Fact]
        public void Worker_MatchesRuleBooksAndEndsBookOnFailedAction()
        {
            var warmUp = new AuditLogEntry { Source = -1, Action = "BATCH_INIT", ObjectId = "w1" };
            // The assertion on the next line expects the BATCH_INIT entry to reach no action: the
            // only batch holding r1 or w1 holds r1 alone.
            Assert.True(new Worker().Process(new List<AuditLogEntry> { warmUp, Entry("r1", "Print") }));
            Assert.Equal(new[] { "first:r1" }, Received("first", "r1", "w1").Single());
            // A Print entry matches both book "all" and book "print".
            Assert.Single(Received("second", "r1"));
            Assert.Single(Received("printed", "r1"));

            // r3 fails in Handle, so Process returns false. The batch still reaches "first" whole,
            // but "second", the next action of book "all", receives nothing. "printed" would not
            // match Store entries anyway.
            Assert.False(new Worker().Process(new List<AuditLogEntry> { Entry("r2"), Entry("r3", "Store", "fail") }));
            Assert.Equal(new[] { "first:r2", "first:r3" }, Received("first", "r2").Single());
            Assert.Empty(Received("second", "r2", "r3"));
            Assert.Empty(Received("printed", "r2", "r3"));
        }

        [Fact]
        public async Task Manager_DisposeStopsWorkersAndFlushes()
        {
            var manager = new Manager();
            foreach (string id in new[] { "d1", "d2", "d3", "d4" })
                manager.AddLogEntry(Entry(id));

            Task dispose = Task.Run(() => manager.Dispose());
            // WhenAny returns the dispose task only if it finishes within 10 s, so a hanging
            // Dispose fails the test instead of blocking it.
            Assert.Same(dispose, await Task.WhenAny(dispose, Task.Delay(TimeSpan.FromSeconds(10))));
            WaitFor(() => Received("first", "d1", "d2", "d3", "d4").Sum(b => b.Length) == 4);
            Assert.Equal(4, Received("first", "d1", "d2", "d3", "d4").Sum(b => b.Length));
        }

        [Fact]
        public void Manager_WithoutAuditSectionFails()
        {
            // A configuration with no Nornenia.Audit section; finally reloads ConfigFile so later
            // tests find the section again.
            Manager.LoadConfiguration(WriteConfig("empty.config", ""));
            try
            {
                var ex = Assert.Throws<ArgumentException>(() => new Manager());
                Assert.Equal("The \"Nornenia.Audit\" section not defined.", ex.Message);
            }
            finally
            {
                Manager.LoadConfiguration(ConfigFile);
            }
        }
    }
}
