/*
 * Tests how RetentionDefinition works out the months a document is kept against a RETENTION table
 * created in each test's own schema, and how JobScheduler hands out job ids in a cycle. Estimate
 * calls the internal method by reflection and rethrows the inner exception, so assertions see the
 * real exception type. The tests expect the estimate both to return the months and to write the
 * resulting date, or null, into the document's EXPIRES property.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Nornenia.Archive;
using Nornenia.DB;
using Xunit;

namespace Nornenia.Tests
{
    public class RetentionTests
    {
        private readonly string schema = MariaDb.NewSchema();

        /// <summary>
        /// Runs before each test. INVOICE keeps 120 months and NEVER gives -1. LETTER has no row,
        /// which the tests use to reach the default or the not-found error.
        /// </summary>
        public RetentionTests()
        {
            using (var db = MariaDb.Connect(schema))
            {
                db.CreateCommand(null, "CREATE TABLE RETENTION (DOCTYPE VARCHAR2(20), MONTHS NUMBER(10))").ExecuteNonQuery();
                db.CreateCommand(null, "INSERT INTO RETENTION VALUES ('INVOICE', 120)").ExecuteNonQuery();
                db.CreateCommand(null, "INSERT INTO RETENTION VALUES ('NEVER', -1)").ExecuteNonQuery();
            }
        }

        private static InternalDoc Document(string docType)
        {
            var doc = new InternalDoc();
            doc.UserProps["DOCTYPE"] = new DescValue("DOCTYPE", docType);
            // EXPIRES starts typed as DateTime with no value, so only the estimate can fill it.
            doc.UserProps["EXPIRES"] = new DescValue("EXPIRES", typeof(DateTime));
            return doc;
        }

        /// <summary>RetentionDefinition.EstimateExpirationMonths (internal) on the test schema.</summary>
        private int Estimate(RetentionDefinition definition, IDocument doc)
        {
            var session = new DbSession(MariaDb.ConnectionString(schema), DatabaseType.ORACLE);
            try
            {
                return (int)typeof(RetentionDefinition).GetMethod("EstimateExpirationMonths", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(definition, new object[] { session, doc });
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the inner exception with its original stack. The plain throw after it
                // is never reached, but the language needs it to end the catch block.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private static void AssertExpiresIn(IDocument doc, int months)
        {
            var expires = (DateTime)doc.UserProps["EXPIRES"].Value;
            // The date was set a moment earlier, so it must fall in the minute before now plus the
            // months; for 120 that is ten years from now, minus up to a minute.
            Assert.InRange(expires, DateTime.Now.AddMonths(months).AddMinutes(-1), DateTime.Now.AddMonths(months));
        }

        private static RetentionDefinition ByDocType(bool mustBeFound)
        {
            // The question mark takes the DOCTYPE property as its parameter. Default 6 applies
            // when the query returns no row and MustBeFound is false.
            var definition = new RetentionDefinition { Column = "EXPIRES", Command = "SELECT MONTHS FROM RETENTION WHERE DOCTYPE = ?", Parameters = new[] { "DOCTYPE" }, Default = 6, MustBeFound = mustBeFound };
            definition.PrepareForExecute(DatabaseType.ORACLE);
            return definition;
        }

        [Fact]
        public void RetentionDefinition_FixedMonthsOrQuerySetTheExpiryDate()
        {
            var doc = Document("INVOICE");
            // Without a Command, the Default of 24 months is used as is.
            Assert.Equal(24, Estimate(new RetentionDefinition { Column = "EXPIRES", Default = 24 }, doc));
            AssertExpiresIn(doc, 24);

            Assert.Equal(120, Estimate(ByDocType(false), doc));
            AssertExpiresIn(doc, 120);

            var letter = Document("LETTER");
            Assert.Equal(6, Estimate(ByDocType(false), letter));
            AssertExpiresIn(letter, 6);

            var never = Document("NEVER");
            // EXPIRES is set first, so the test can prove that a result of -1 clears it to null.
            never.UserProps["EXPIRES"].Value = DateTime.Now;
            Assert.Equal(-1, Estimate(ByDocType(false), never));
            Assert.Null(never.UserProps["EXPIRES"].Value);
        }

        [Fact]
        public void RetentionDefinition_QueryWithoutRowFailsWhenItMustBeFound()
        {
            Assert.Throws<RetentionDefinitionNotFound>(() => Estimate(ByDocType(true), Document("LETTER")));
        }

        [Fact]
        public void JobScheduler_CyclesItsIdsAndRestartsOnReset()
        {
            // JobScheduler is static, so its ids are shared by the whole test process. After 3, 5,
            // 7 the next calls wrap round to 3 and 5.
            JobScheduler.SetJobId(new[] { 3, 5, 7 });
            Assert.Equal(new[] { 3, 5, 7, 3, 5 }, new[] { JobScheduler.GetNextId(), JobScheduler.GetNextId(), JobScheduler.GetNextId(), JobScheduler.GetNextId(), JobScheduler.GetNextId() });

            // A reset starts again from the first id but keeps the list that was set.
            JobScheduler.ResetCurrentJobId();
            Assert.Equal(3, JobScheduler.GetNextId());
            Assert.Equal(new[] { 3, 5, 7 }, JobScheduler.GetAllJobIds());
        }
    }
}
