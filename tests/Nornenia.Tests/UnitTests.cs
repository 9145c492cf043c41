/*
 * Exercises archive unit administration against a MariaDB schema. Each test writes a temporary
 * configuration file naming archive 1, opens a UnitConfigurator on it, and creates, edits, extends
 * or deletes units through IUnitConfig. Results are checked directly in the database through
 * Columns and Scalar, which open their own connections on the shared schema, so the tests see
 * actual table layouts and registry rows rather than the configurator's view. The ArchiveServer
 * collection keeps these tests from running in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nornenia.Archive;
using Nornenia.Archive.Config;
using Nornenia.DB;
using Xunit;

namespace Nornenia.Tests
{
	/// <summary>
	/// Archive units on the MariaDB stand-in: UnitConfigurator opened on a configuration file (the way an admin tool
	/// opens it), creating, editing and deleting units.
	/// </summary>
	[Collection("ArchiveServer")]
	public class UnitTests
	{
		/// <summary>
		/// Created once on first access through MariaDb.NewSchema and reused by every test in the
		/// class, so tables and registry rows made by one test remain in place for the others.
		/// </summary>
		private static readonly Lazy<string> schema = new Lazy<string>(MariaDb.NewSchema);

		/// <summary>A configuration file with archive 1 on a database of its own; the configurator opened on it.</summary>
		internal static UnitConfigurator OpenConfigurator(string database, out string configFile, string dbScheme = "")
		{
			// A fresh GUID in the name gives each call its own file, so tests never overwrite each
			// other's configuration.
			configFile = Path.Combine(Path.GetTempPath(), "units-" + Guid.NewGuid().ToString("N") + ".config");
			// The XML registers the archive section and declares archive 1 as the default, with
			// dbType ORACLE but a MariaDB connection string; dbScheme is written verbatim into the
			// attribute.
			File.WriteAllText(configFile, "<?xml version=\"1.0\"?><configuration><configSections>" +
				"<section name=\"archive\" type=\"Nornenia.Archive.NorneniaConfigSection, Nornenia.Archive\"/></configSections>" +
				"<archive defaultArchive=\"1\"><archives><add id=\"1\" name=\"test\" dbType=\"ORACLE\" connectionString=\"" +
				MariaDb.ConnectionString(database) + "\" dbScheme=\"" + dbScheme + "\"/></archives></archive></configuration>");
			return new UnitConfigurator(configFile, 1);
		}

		/// <summary>
		/// Reads a table's column names; the table string may carry a schema prefix, as
		/// GetTableNames returns when dbScheme is set.
		/// </summary>
		private static List<string> Columns(string table)
		{
			using (var db = MariaDb.Connect(schema.Value))
				return db.ReadTableColums(null, table).Select(c => c.Name).ToList();
		}

		/// <summary>
		/// Runs one SQL statement on a new connection and returns the first column of the first
		/// row; the Drafts case also uses it for a DELETE and ignores the result.
		/// </summary>
		private static object Scalar(string sql)
		{
			using (var db = MariaDb.Connect(schema.Value))
			using (var cmd = db.CreateCommand(null, sql))
				return cmd.ExecuteScalar();
		}

		[Fact]
		public void CreateUnit_MakesItsTablesAndRegistryRows_AndSavesTheConfiguration()
		{
			// The schema is passed both as the database and as dbScheme, which makes every
			// returned table name schema-qualified, as the next assertion checks.
			UnitConfigurator configurator = OpenConfigurator(schema.Value, out string configFile, schema.Value);
			IUnitConfig unit = configurator.Create("Invoices", null);
			unit.Save();

			TableNames tables = unit.GetTableNames();
			Assert.Equal(schema.Value + ".data0_INVOICES_DESC", tables.Desc);
			foreach (string table in new[] { tables.Desc, tables.Cont, tables.Ext, tables.Info, tables.DescV, tables.ContV, tables.ExtV })
				Assert.NotEmpty(Columns(table));
			Assert.Contains("DOCID", Columns(tables.Desc));
			Assert.Contains("FILE_ID", Columns(tables.ContV));
			Assert.Equal("Invoices", Scalar($"SELECT UNIT_NAME FROM ARCHIVE_UNITS WHERE UNIT_ID = {unit.ID}"));
			Assert.Equal(tables.ExtV, Scalar($"SELECT EXTENSION_V FROM ARCHIVE_UNITS_TYPES WHERE UNIT_ID = {unit.ID}"));
			// A plain new unit's info table holds two rows; with SAP chosen at creation the count
			// is 14.
			Assert.Equal(2m, Convert.ToDecimal(Scalar($"SELECT COUNT(*) FROM {tables.Info}")));

			// The saved file holds the unit; a second unit gets the next id, a free id is taken, one the registry
			// holds is refused.
			UnitConfigurator reopened = new UnitConfigurator(configFile, 1);
			Assert.Equal("Invoices", reopened.Edit(unit.ID).Name);
			// The next id is one past Invoices; 40 is free and is taken as given, while the id
			// Invoices already holds raises ArgumentException.
			Assert.Equal(unit.ID + 1, reopened.Create("Orders", null).ID);
			Assert.Equal(40, reopened.Create(40, "Archived", null).ID);
			Assert.Throws<ArgumentException>(() => reopened.Create(unit.ID, "Other", null));
		}

		[Fact]
		public void Columns_AreAddedAlteredAndDeleted_AndRefusedWhereDataWouldBeLost()
		{
			UnitConfigurator configurator = OpenConfigurator(schema.Value, out _);
			IUnitConfig unit = configurator.Create("Letters", null);
			string desc = unit.GetTableName(TableType.Description);

			unit.AddNorneniaColumn(TableType.Description, "SUBJECT", "VARCHAR2(20)", true);
			Assert.Contains("SUBJECT", Columns(unit.GetTableName(TableType.Description, true)));
			// With false, ListColumns yields only the column added here and not DOCID, and len1
			// carries the 20 from VARCHAR2(20).
			Column added = Assert.Single(unit.ListColumns(TableType.Description, false));
			Assert.Equal(20, added.len1);

			unit.AlterColumn(TableType.Description, "SUBJECT", "VARCHAR2(80)", true);
			Assert.Equal(80, unit.ListColumns(TableType.Description, false).Single().len1);

			unit.AddColumn(TableType.Content, configurator.GetValidColumTypes().First(t => t.type == System.Data.DbType.Int32), "PAGES", 0, 0, true);
			Assert.Contains("PAGES", Columns(unit.GetTableName(TableType.Content)));

			using (var db = MariaDb.Connect(schema.Value))
				db.ExecuteNonQuery(null, $"INSERT INTO {desc} (DOCID, SUBJECT) VALUES ('D1', 'hello')");
			// Once a row holds a value, deleting SUBJECT is refused, and adding a column with
			// nulls disallowed is refused because the table has rows.
			Assert.Throws<NorneniaColumnNotEmptyException>(() => unit.DelColumn(TableType.Description, "SUBJECT"));
			Assert.Throws<NorneniaTableNotEmpty>(() => unit.AddNorneniaColumn(TableType.Description, "MUST", "VARCHAR2(5)", false));

			using (var db = MariaDb.Connect(schema.Value))
				db.ExecuteNonQuery(null, $"UPDATE {desc} SET SUBJECT = NULL");
			// After the values are cleared, the delete succeeds and removes the column from both
			// description tables.
			unit.DelColumn(TableType.Description, "SUBJECT");
			Assert.DoesNotContain("SUBJECT", Columns(desc));
			Assert.DoesNotContain("SUBJECT", Columns(unit.GetTableName(TableType.Description, true)));

			// a unit without its registry row lists the columns of the tables its name gives by default
			IUnitConfig drafts = configurator.Create(0, "Drafts", new UnitCreationSettings(), null, null, null);
			// Removing the registry row forces ListColumns to fall back to the table names derived
			// from the unit.
			Scalar($"DELETE FROM ARCHIVE_UNITS_TYPES WHERE UNIT_ID = {drafts.ID}");
			Assert.Contains(drafts.ListColumns(TableType.Description, true), c => c.colName == "DOCID");
		}

		[Fact]
		public void SapFeature_AddsTheSapColumns_OnCreationAndLater()
		{
			UnitConfigurator configurator = OpenConfigurator(schema.Value, out _);
			IUnitConfig later = configurator.Create("Receipts", null);
			later.AddFeature(UnitCreationOptions.SAP);
			// A second AddFeature call with the same option must not throw.
			later.AddFeature(UnitCreationOptions.SAP);
			List<string> desc = Columns(later.GetTableName(TableType.Description));
			foreach (string column in new[] { "SAPMANDANT", "SAPDOCTYPE", "SAPOBJECT", "SAPDOCID", "SAPOBJECTID", "SAPTECHTYPE", "SAP_P2E_STAT", "CONTEXTSTATUS", "GUID" })
				Assert.Contains(column, desc);
			Assert.Contains("ELD_CNTNT_REP", Columns(later.GetTableName(TableType.Content, true)));

			IUnitConfig created = configurator.Create(0, "Bills", UnitCreationOptions.SAP, null);
			Assert.Contains("SAP_P2E_STAT", Columns(created.GetTableName(TableType.Description)));
			Assert.Contains("SAPDOCUMENTDATE", Columns(created.GetTableName(TableType.Content)));
			Assert.Equal(14m, Convert.ToDecimal(Scalar($"SELECT COUNT(*) FROM {created.GetTableName(TableType.Info)}")));
		}

		[Fact]
		public void DeleteUnit_OnlyWithTheConfirmationGuid()
		{
			UnitConfigurator configurator = OpenConfigurator(schema.Value, out _);
			IUnitConfig unit = configurator.Create("Drafts", null);
			string info = unit.GetTableName(TableType.Info);

			// A random upper-case GUID is rejected: Delete returns false and the unit can still be
			// opened.
			Assert.False(configurator.Delete(unit.ID, Guid.NewGuid().ToString().ToUpper(), null, null));
			Assert.Equal("Drafts", configurator.Edit(unit.ID).Name);

			configurator.EnsureUnitTables(null, null);
			// This fixed confirmation string deletes the unit; afterwards Edit cannot find it and
			// its info table has no rows.
			Assert.True(configurator.Delete(unit.ID, "100784BB-1BD0-4D94-B5EF-1E4A98542582", null, null));
			Assert.Throws<NorneniaKeyNotFoundException>(() => configurator.Edit(unit.ID));
			Assert.Equal(0m, Convert.ToDecimal(Scalar($"SELECT COUNT(*) FROM {info}")));
		}
	}
}
