/*
 * Integration tests for the database access layer. Each test opens connections with
 * MariaDb.Connect on the schema that MariaDb.NewSchema returns and creates its own tables with
 * EnsureTable. It then checks the statement builders, DML helpers, schema queries, parameter
 * naming, exception mapping, DBContext transactions and the script logger against the rows the
 * server actually holds. Columns() supplies the shared column layout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Nornenia.DB;
using Xunit;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Tests
{
    public class DbTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets a fresh schema. That
        /// lets table names repeat across tests without clashing, and it lets a test assume its
        /// table does not exist yet.
        /// </summary>
        private readonly string schema = MariaDb.NewSchema();

        /// <summary>
        /// Builds a new list on every call, so a test may append columns (as the UNITS test does
        /// with Size) without changing the layout other tests see.
        /// </summary>
        private static List<ColumnInfo> Columns() => new List<ColumnInfo>
        {
            new ColumnInfo("ID", DbType.Int32, "NUMBER", LenType.prec, 10, 0, false),
            new ColumnInfo("Name", DbType.AnsiString, "VARCHAR2", LenType.len, 50),
            new ColumnInfo("Created", DbType.DateTime, ColumnInfo.GenericType, LenType.none, 0),
        };

        [Fact]
        public void BuildersAndDmlHelpers_InsertSelectUpdateDeleteRows()
        {
            string table = schema + ".DOCS";
            using (var db = MariaDb.Connect(schema))
            {
                // With "ID" as key and true, ID is filled by the database. Below, the two inserted
                // rows therefore become ID 1 and ID 2 without the insert ever naming ID.
                db.EnsureTable(null, table, Columns(), "ID", true);
                // The insert runs inside this transaction, and the commit further down makes both
                // rows visible to the later statements, which pass a null transaction.
                var tr = db.BeginTransaction();
                using (var insert = db.CreateInsert(tr, table))
                {
                    insert.AddValue("Name", DbType.AnsiString, "first", 50);
                    insert.AddValue("Created", DbType.DateTime, new DateTime(2024, 5, 1));
                    // The statement is prepared once and executed twice. SetParamValue changes
                    // only Name, so the second row reuses the Created value bound before the first
                    // Execute.
                    insert.Prepare();
                    Assert.Equal(1, insert.Execute());
                    insert.SetParamValue("Name", "second");
                    Assert.Equal(1, insert.Execute());
                }
                tr.Commit();

                // The update matches Name = 'second', which is only the row with ID 2, so exactly
                // one row is reported.
                using (var update = db.CreateUpdate(null, table))
                {
                    update.AddSet("Name", DbType.AnsiString, "renamed");
                    update.AddConditionEqual("Name", DbType.AnsiString, "second");
                    Assert.Equal(1, update.Execute());
                }
                // Updates by key in schema, table and column form: row ID 1 gets Name 'one', and
                // the call returns the affected row count.
                Assert.Equal(1, db.ExecuteUpdate(null, schema, "DOCS", "ID", 1, "Name", "one"));

                // The name/value pair filters on Name = 'renamed', so exactly one row is read
                // back.
                using (var cmd = db.CreateSelect(null, 1, "ID, Name, Created", table, "Name", "renamed"))
                using (var r = cmd.ExecuteReader())
                {
                    Assert.True(r.Read());
                    // The renamed row came from the second insert, so its ID is 2. Its Created is
                    // the value the first Execute bound.
                    Assert.Equal(2, ConvertValue(r, 0, 0));
                    Assert.Equal(new DateTime(2024, 5, 1), GetValue<DateTime>(r, 2));
                    Assert.False(r.Read());
                }
                // The ID/1 pair makes the scalar come from row 1, which ExecuteUpdate set to
                // 'one'.
                Assert.Equal("one", db.ExecuteScalar(null, "SELECT Name FROM " + table, "ID", 1));
                // Two rows exist here, yet exactly one is read, so the numeric argument 1 caps the
                // number of rows returned.
                using (var cmd = db.CreateSelect(null, 1, "ID", table))
                using (var r = cmd.ExecuteReader())
                    Assert.True(r.Read() && !r.Read());

                // One row goes by key (ID 2) and the other by raw SQL on its name. After that the
                // table must report empty.
                Assert.Equal(1, db.ExecuteDelete(null, schema, "DOCS", "ID", 2));
                Assert.Equal(1, db.ExecuteNonQuery(null, "DELETE " + table + " WHERE Name = 'one'"));
                Assert.True(db.TableIsEmptyEx(null, table));
            }
        }

        [Fact]
        public void EnsureTable_CreatesThenCompletesTable_WithAutoKeyAndIndex()
        {
            string table = schema + ".UNITS";
            using (var db = MariaDb.Connect(schema))
            {
                // The schema is new for this test, so the table cannot exist before EnsureTable
                // runs.
                Assert.False(db.TableExists(table, null));
                // EnsureTable returns true when it had to create or change something. The call
                // with the unchanged column list further down returns false.
                Assert.True(db.EnsureTable(null, table, Columns(), "ID", true));
                Assert.True(db.TableExists(table, null));
                // The lookup still finds the table when the schema is passed as a "schema." prefix
                // and the name is in lower case.
                Assert.True(db.TableExists(schema + ".", "units", null));
                Assert.True(db.TableExists(table, "the units", null));
                // The primary key reads back the same whether the schema is given or null.
                Assert.Equal(new[] { "ID" }, db.TablePrimaryKeyColumnsEx(null, schema, "UNITS"));
                Assert.Equal(new[] { "ID" }, db.TablePrimaryKeyColumnsEx(null, null, "UNITS"));

                var more = Columns();
                more.Add(new ColumnInfo("Size", DbType.Int64, "NUMBER", LenType.prec, 19));
                // Adding Size to an existing table alters it (true). Repeating the same list finds
                // nothing left to do (false).
                Assert.True(db.EnsureTable(null, table, more, "ID", true));
                Assert.False(db.EnsureTable(null, table, more, "ID", true));
                // Columns read back have upper-case names. A NUMBER(19) declared as Int64 is
                // reported as DbType.Decimal with Len1 19, so the DbType is not preserved on the
                // round trip.
                Assert.Contains(db.ReadTableColums(null, table), c => c.Name == "SIZE" && c.DataType == DbType.Decimal && c.Len1 == 19);

                // DefaultValue is SQL text, which is why the literal carries its own quotes.
                var extra = new ColumnInfo("Extra", DbType.AnsiString, "VARCHAR2", LenType.len, 10) { DefaultValue = "'x'" };
                // The first call adds the column and the second finds it present. After removal,
                // the check uses the upper-case name.
                Assert.True(db.EnsureTableColum(null, table, extra));
                Assert.False(db.EnsureTableColum(null, table, extra));
                db.RemoveTableColumn(null, table, "Extra");
                Assert.False(db.CheckTableColumn(null, table, "EXTRA"));

                // The index name is built as idx_<table>_<column>, which IndexExists then looks
                // up.
                db.AddTableIndex(null, table, "Name");
                Assert.True(db.IndexExists(schema, "UNITS", "idx_UNITS_Name", null));

                // The insert omits ID, and the auto key gives the first row ID 1.
                db.ExecuteNonQuery(null, "INSERT INTO " + table + " (Name) VALUES ('x')");
                Assert.Equal(1, ConvertValue(db.ExecuteScalar(null, "SELECT ID FROM " + table), 0));
            }
        }

        [Fact]
        public void EnsureTable_FromTableModel_KeyDefaultAndIndex()
        {
            using (var db = MariaDb.Connect(schema))
            {
                var checkout = new CHECKOUTTABLE(schema + ".CHECKOUT");
                // The builder copies the CHECKOUTTABLE model, replaces its primary key with AUNIT
                // and DOCID, gives CODATE the dialect's current-date default and adds an index on
                // COUSERID.
                DBTable table = new DBTableBuilder().FromNorneniaDBTableInfo(checkout)
                    .Keys.SetPrimaryKey(checkout.AUNIT.Name, checkout.DOCID.Name)
                    .Columns.SetDefaultValue(checkout.CODATE.Name, db.SqlSnippetCurrentDate())
                    .Indexes.NewIndex(new DBConnectionLogger("t", MariaDb.ConnectionString(schema), DatabaseType.ORACLE, schema), false, new SortByColumn(checkout.COUSERID));
                Assert.True(db.EnsureTable(null, table));
                // The key columns read back under their MCE_ prefixed database names, in the order
                // given to SetPrimaryKey.
                Assert.Equal(new[] { "MCE_AUNIT", "MCE_DOCID" }, db.TablePrimaryKeyColumnsEx(null, schema, "CHECKOUT"));
                // MCE_CODATE is left out of the insert, so the non-null read on the next line can
                // only come from the column default.
                db.ExecuteNonQuery(null, "INSERT INTO " + schema + ".CHECKOUT (MCE_AUNIT, MCE_DOCID, MCE_COUSERID) VALUES (1, 'D', 7)");
                Assert.NotNull(db.ExecuteScalar(null, "SELECT MCE_CODATE FROM " + schema + ".CHECKOUT"));
                // This index name comes out in upper case with the prefixed column name, unlike
                // the idx_UNITS_Name form from AddTableIndex.
                Assert.True(db.IndexExists(schema, "CHECKOUT", "IDX_CHECKOUT_MCE_COUSERID", null));
            }
        }

        [Fact]
        public void SelectCommand_SearchConditionsAndPaging()
        {
            string table = schema + ".SEARCH";
            using (var db = MariaDb.Connect(schema))
            {
                // false means no auto key here, so every insert supplies ID itself.
                db.EnsureTable(null, table, Columns(), "ID", false);
                // Rows 1 to 6 are named odd1, even2, odd3, even4, odd5, even6.
                for (int i = 1; i <= 6; i++)
                    db.ExecuteNonQuery(null, $"INSERT INTO {table} (ID, Name) VALUES ({i}, '{(i % 2 == 0 ? "even" : "odd")}{i}')");
                // All conditions must hold. Name like 'even%' gives 2, 4, 6; Between 2 and 6 keeps
                // them all; the In {4} entry flagged true removes 4, leaving 2 and 6.
                var conditions = new[]
                {
                    new Nornenia.Archive.SearchParam("Name", false, Nornenia.Archive.SearchOperator.Auto, "even%"),
                    new Nornenia.Archive.SearchParam("ID", false, Nornenia.Archive.SearchOperator.Between, new[] { 2, 6 }),
                    new Nornenia.Archive.SearchParam("ID", true, Nornenia.Archive.SearchOperator.In, new[] { 4 }),
                };
                var ids = new List<int>();
                // Offset 0 with count -1 returns every match. The next call's 0, 2 returns only
                // the first two.
                using (var cmd = NorneniaDBCommandBuilder.SelectCommand(db, null, new[] { "ID" }, "ID", table, conditions, 0, -1))
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) ids.Add(ConvertValue(r, 0, 0));
                Assert.Equal(new[] { 2, 6 }, ids);

                ids.Clear();
                // No row ever set Created, so Equal with a null value matches all six rows. With
                // ID DESC and count 2, the result is 6 then 5.
                using (var cmd = NorneniaDBCommandBuilder.SelectCommand(db, null, new[] { "ID" }, "ID DESC", table,
                    new[] { new Nornenia.Archive.SearchParam("Created", false, Nornenia.Archive.SearchOperator.Equal, null) }, 0, 2))
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) ids.Add(ConvertValue(r, 0, 0));
                Assert.Equal(new[] { 6, 5 }, ids);
            }
        }

        [Fact]
        public void DBTypeFromProvider_ReadsTheSchemaTablesProviderType()
        {
            using (var db = MariaDb.Connect(schema))
            {
                db.EnsureTable(null, schema + ".TYPED", Columns(), null, false);
                // WHERE 1=2 with SchemaOnly yields column metadata and no rows.
                using (var cmd = db.CreateCommand(null, "SELECT ID, Name, Created FROM " + schema + ".TYPED WHERE 1=2"))
                using (var r = cmd.ExecuteReader(CommandBehavior.SchemaOnly))
                {
                    // ProviderType is the provider's numeric type code. ID, declared NUMBER(10,0)
                    // as Int32, maps back as Decimal.
                    var types = r.GetSchemaTable().Rows.Cast<DataRow>().Select(row => cmd.DBTypeFromProvider(Convert.ToInt32(row["ProviderType"]))).ToArray();
                    Assert.Equal(new[] { DbType.Decimal, DbType.AnsiString, DbType.DateTime }, types);
                }
            }
        }

        [Fact]
        public void Placeholder_FollowsTheDialect()
        {
            // The connection is only used for naming and is never opened. SQL Server names get an
            // @ prefix, and dots become underscores.
            Assert.Equal("@DOBID0_BETWEEN_0", new NorneniaDBConnection("Server=none", DatabaseType.SQLSERVER).BuildParamName("DOBID0.BETWEEN.0"));
            // The static overload rewrites an @ prefix into the colon form for ORA_ORACLE.
            Assert.Equal(":a", DBAccess.BuildParamName("@a", false, DatabaseType.ORA_ORACLE));
            using (var db = MariaDb.Connect(schema))
            using (var cmd = db.CreateCommand(null))
            {
                Assert.Equal(":DOBID0_BETWEEN_0", db.BuildParamName("DOBID0.BETWEEN.0"));
                // AddParameterInValue returns the placeholder text that fills {0}. The statement
                // then runs and concatenates to 'ab'.
                cmd.FormatCommandText("SELECT {0} || 'b' FROM DUAL", cmd.AddParameterInValue(":a", "a"));
                Assert.Equal("SELECT :a || 'b' FROM DUAL", cmd.CommandText);
                Assert.Equal("ab", cmd.ExecuteScalar());
            }
        }

        [Fact]
        public void FailingStatement_SurfacesAsNorneniaDBException()
        {
            using (var db = MariaDb.Connect(schema))
            using (var cmd = db.CreateCommand(null, "SELECT * FROM " + schema + ".MISSING"))
            {
                // A missing table is classified as object-not-found, and the server's error code
                // stays in the message.
                var ex = Assert.Throws<NorneniaDBException>(() => cmd.ExecuteScalar());
                Assert.True(ex.IsObjectNotFoundException());
                Assert.Contains("ORA-00942", ex.Message);
                // A BinaryFormatter round trip keeps the classification on the copy.
                var stream = new MemoryStream();
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(stream, ex);
                stream.Position = 0;
                Assert.True(((NorneniaDBException)formatter.Deserialize(stream)).IsObjectNotFoundException());
                // The same failing statement returns null instead of throwing when missing objects
                // are ignored.
                Assert.Null(cmd.ExecuteScalarIgnoreNoObject());
                // A syntax error still throws, but it is not treated as a missing object.
                Assert.False(Assert.Throws<NorneniaDBException>(() => db.ExecuteNonQuery(null, "CREATE TABLE " + schema + ".X (")).IsObjectNotFoundException());
            }
        }

        [Fact]
        public void DBContext_OwnContextCommits_DisposeRollsBackTheRest()
        {
            string table = schema + ".CTX";
            // The table is created on its own connection, which is closed before either context
            // starts.
            using (var db = MariaDb.Connect(schema)) db.EnsureTable(null, table, Columns(), "ID", false);
            // The context owns the connection and its transaction. Commit makes row 1 permanent.
            using (var ctx = DBContext.CreateOwnDBContext(MariaDb.Connect(schema), true))
            {
                ctx.Connection.ExecuteNonQuery(ctx.Transaction, "INSERT INTO " + table + " (ID) VALUES (1)");
                ctx.Commit();
            }
            // There is no Commit here, so disposal rolls back row 2. The count read from a fresh
            // connection is 1.
            using (var ctx = DBContext.CreateOwnDBContext(MariaDb.Connect(schema), true))
                ctx.Connection.ExecuteNonQuery(ctx.Transaction, "INSERT INTO " + table + " (ID) VALUES (2)");
            using (var db = MariaDb.Connect(schema))
                Assert.Equal(1, ConvertValue(db.ExecuteScalar(null, "SELECT COUNT(*) FROM " + table), 0));
        }

        [Fact]
        public void ScriptLogger_WritesTheRecordedChanges_WhenCommitted()
        {
            // A unique directory per run, so the file search below finds only this test's script.
            string root = Path.Combine(Path.GetTempPath(), "nornenia-scripts-" + Guid.NewGuid().ToString("N"));
            using (var logger = ConnectDBLogger("Logger", MariaDb.ConnectionString(schema), DatabaseType.ORACLE, schema))
            {
                // Must be set before BeginScript, because the script file is written under this
                // root.
                logger.ScriptRootPath = root;
                // Only work between BeginScript and CommitScript is recorded: the CREATE TABLE
                // from EnsureTable and the logged insert.
                using (var script = logger.Factory.BeginScript(ScriptType.ExplizitStatement))
                {
                    logger.EnsureTable(null, schema + ".LOGGED", Columns(), null, false);
                    using (var cmd = logger.CreateCommandLogger(null))
                    {
                        // The parameter placeholder lands in {1}. The bound value shows up in the
                        // script as the comment line "-- ID = 5".
                        cmd.FormatCommandText("INSERT INTO {0}.LOGGED (ID) VALUES ({1})", schema, cmd.AddParameterIn("ID", DbType.Int32, 5));
                        cmd.ExecuteNonQuery();
                    }
                    script.CommitScript("unit test");
                }
                // This runs after the script is committed, so the DELETE must not appear in the
                // file.
                logger.ExecuteNonQuery(null, "DELETE FROM " + schema + ".LOGGED");
            }
            // Single() fails unless exactly one script file matches the pattern.
            string text = File.ReadAllText(Directory.GetFiles(root, "InitialScript.*.ExplizitStatement.sql").Single());
            Assert.Contains("CREATE TABLE " + schema + ".LOGGED", text);
            Assert.Contains("-- ID = 5", text);
            Assert.DoesNotContain("DELETE", text);
            Directory.Delete(root, true);
        }
    }
}
