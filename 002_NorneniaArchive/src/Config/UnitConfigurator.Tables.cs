using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive.Config
{
	/// <summary>
	/// The table scripts of UnitConfigurator: the registry tables, the seven tables of a unit with the columns of
	/// its features, and the dialect of the archive's database.
	/// </summary>
	public partial class UnitConfigurator
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(UnitConfigurator));

		private const int c_CommandTimeout = 900;

		// Column definitions that a feature adds to a unit's table when the unit is created (", NAME TYPE").
		private const string _indexDescComplete = "";
		private const string _indexThumbnails = ", THUMBNAIL_FILE_ID NUMBER(19)";
		private const string _indexEforms = ", EFORM_DATA CLOB, EFORM_TYPE VARCHAR2(100)";
		private static readonly string _indexDescSAP = ", " + string.Join(", ", Constant.Sap_ArchLinkColumns);
		private static readonly string _indexForSapCleanup = ", " + string.Join(", ", Constant.Sap_ContColumns);
		private const string _indexDescSAP_ERPatNORNENIA = ", ERPMANDANT VARCHAR2(3), ERPOBJECTTYPE VARCHAR2(20), ERPOBJECTID VARCHAR2(50), ERPDOCTYPE VARCHAR2(20), ERPDOCID VARCHAR2(40), ERPLINKDATE DATE";
		private const string _indexNorneniaLocalStorage = ", __LOCFILEID VARCHAR2(400)";
		private const string _indexNorneniaLocalStorageExtra = ", __LOCFILEPATH VARCHAR2(400)";
		private const string _indexVariablesNornenia4 = ", CREATIONTIME DATE, MIMETYPE VARCHAR2(100)";
		private const string _indexCyroRelFlatAU = ", IPOBJECTID VARCHAR2(50)";
		private const string _indexesDocHashes = ", DOCHASHALGO VARCHAR2(254), DOCHASH VARCHAR2(254), DOCHASH0 VARCHAR2(254)";
		private const string _indexesDocHashesVerificationRequired = ", DOCHASHVERIFY NUMBER(1)";
		private const string _indexesDocHashesRepetitionOriginal = "CREATE INDEX {1}_DHO ON {0} (DOCHASH)";
		private const string _indexesDocHashesRepetitionExtra = "CREATE INDEX {1}_DH0 ON {0} (DOCHASH0)";
		private const string _indexHybridStore = ", HSM_STORE_TIME DATE";
		private const string _indexAttachmentSplit = ", ATTACHMENT_INDEX VARCHAR2(254)";

		// The indexes of each table kind: name suffix -> columns.
		private static readonly Dictionary<string, string> _commandNameMapDesc = new Dictionary<string, string> { { "CRD", "DOCCREATIONDATE" } };
		private static readonly Dictionary<string, string> _commandNameMapCont = new Dictionary<string, string> { { "DOC", "DOCID, DOCVER" } };
		private static readonly Dictionary<string, string> _commandNameMapExt = new Dictionary<string, string> { { "CON", "CON_ID" } };
		private static readonly Dictionary<string, string> _commandNameMapInfo = new Dictionary<string, string>();

		// A unit's table is one table (no hash partitions): the index script runs once on the table's own name.
		private static readonly string[] _hash0TablesDesc = { "" }, _hash0TablesCont = { "" }, _hash0TablesExt = { "" },
			_hash0TablesDescV = { "" }, _hash0TablesContV = { "" }, _hash0TablesExtV = { "" };

		// The info rows of every unit, and those kept for Nornenia 3 clients.
		private static readonly CollationItem[] _collationItems = { CollationItem.CreateDefaultDesc("DOCID", true), CollationItem.CreateDefaultCont("CON_ID", true) };
		private static readonly CollationItem[] _collationItemsNornenia3 = { CollationItem.CreateDefaultDesc("DOCVER", false) };

		private DBAccessRegistry m_DBAccessRegistry;

		internal bool IsOracle => m_ArchiveConfig.dbType.IsOracle();

		/// <summary>Oracle keeps an empty string as NULL.</summary>
		internal bool EmptyStringIsNull => IsOracle;

		/// <summary>The Oracle text of a script in the dialect of the archive's database.</summary>
		internal string ReplaceSQL(string sql) => ReplaceOptionalScheme(sql, !IsOracle);

		internal string ReplaceOptionalScheme(string sql) => ReplaceOptionalScheme(sql, !IsOracle);

		/// <summary>"[SCHEMA.]TABLE" gives "SCHEMA.TABLE", "[.]TABLE" gives "TABLE"; SQL Server gets its own types.</summary>
		internal static string ReplaceOptionalScheme(string sql, bool isMsSql)
		{
			sql = Regex.Replace(sql, @"\[(\w*)\.\]", m => m.Groups[1].Length == 0 ? "" : m.Groups[1].Value + ".");
			if (!isMsSql)
				return sql;
			sql = Regex.Replace(sql, @"\bVARCHAR2\(", "VARCHAR(");
			sql = Regex.Replace(sql, @"\bNUMBER\(", "NUMERIC(");
			sql = Regex.Replace(sql, @"\bDATE\b", "DATETIME");
			sql = Regex.Replace(sql, @"\bCLOB\b", "VARCHAR(MAX)");
			sql = Regex.Replace(sql, @"\bBLOB\b", "VARBINARY(MAX)");
			sql = Regex.Replace(sql, @"\bSYSDATE\b", "GETDATE()");
			return Regex.Replace(sql, @"\bMODIFY\b", "ALTER COLUMN");
		}

		internal string PrepareCreateTabStatement(string createScript) => ReplaceSQL(createScript);

		/// <summary>Writes a generated statement to the log before it runs.</summary>
		internal static string LogAddQueryOrgSQL(string sql)
		{
			log.Info(sql);
			return sql;
		}

		internal static bool ColumnMissing(List<ColumnInfo> columns, string name) =>
			!columns.Any(c => c.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));

		/// <summary>
		/// Creates a registry table (Constant.TableScripts) when it is missing, with the index "table_indexName" on
		/// the key columns. True when the table was created.
		/// </summary>
		internal bool CreateTable(NorneniaDBConnection connection, IDbTransaction transaction, string dbScheme, string tableName, string indexName, string[] keyColumns, ICreateTable createTableCallback)
		{
			string fullName = BuildObjectName(dbScheme, tableName);
			if (connection.TableExists(fullName, transaction))
				return false;
			string sql = ReplaceSQL(string.Format(Constant.TableScripts[tableName], fullName));
			string extraSql = "";
			if (createTableCallback != null && !createTableCallback.CreateTable(0, tableName, RES.s_conf_AddCreateSql, ref sql, ref extraSql))
				throw new ApplicationException(RES.s_err_CreateTabParamFailed);
			var statements = new List<string> { sql, $"CREATE INDEX {tableName}_{indexName} ON {fullName} ({string.Join(", ", keyColumns)})" };
			if (!string.IsNullOrEmpty(extraSql))
				statements.Add(extraSql);
			using (NorneniaDBCommand cmd = connection.CreateCommand(transaction))
			{
				cmd.CommandTimeout = c_CommandTimeout;
				foreach (string statement in statements)
				{
					cmd.CommandText = statement;
					cmd.ExecuteNonQuery();
				}
			}
			return true;
		}

		/// <summary>
		/// Checks that none of the unit's tables exists yet (the name is free). An existing table is dropped when
		/// dropExisting is set, else refused. Returns the statements to run after the unit's tables are made.
		/// </summary>
		internal List<string> CreateTables(string name, TableNames tn, NorneniaDBConnection connection, IDbTransaction transaction, bool dropExisting)
		{
			foreach (string table in new[] { tn.Desc, tn.Cont, tn.Ext, tn.Info, tn.DescV, tn.ContV, tn.ExtV })
			{
				if (!connection.TableExists(table, transaction))
					continue;
				if (!dropExisting)
					throw new NorneniaArgumentException(null, LangString.CreateOwnRes(RES.UnitId_Already_Used, table, name));
				connection.ExecuteNonQuery(transaction, "DROP TABLE " + table);
			}
			return new List<string>();
		}

		/// <summary>
		/// Adds the create statement of a unit table (template {0} table, {1} the features' columns) to cmds, as the
		/// callback leaves it, and gives the index statements of the table kind (';' between them).
		/// </summary>
		internal void CreateTableInfo(List<string> cmds, string table, Dictionary<string, string> indexes, string columns, string template, out string indexScript, ICreateTable createTableCallback)
		{
			string sql = string.Format(template, table, columns);
			string extraSql = "";
			if (createTableCallback != null && !createTableCallback.CreateTable(0, table, RES.s_conf_AddCreateSql, ref sql, ref extraSql))
				throw new ApplicationException(RES.s_err_CreateTabParamFailed);
			cmds.Add(sql);
			if (!string.IsNullOrEmpty(extraSql))
				cmds.Add(extraSql);
			indexScript = string.Join(";", indexes.Select(i => $"CREATE INDEX {{1}}_{i.Key} ON {{0}} ({i.Value})"));
		}

		/// <summary>Adds the index statements (placeholders {0} table, {1} table without schema) once per hash table.</summary>
		internal static void CreateExtraTableIndices(List<string> cmds, string table, string[] hashTables, string indexScript)
		{
			foreach (string hash in hashTables)
			{
				SplitObjectName(table + hash, out string schema, out string name);
				foreach (string statement in indexScript.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
					cmds.Add(string.Format(statement, table + hash, name));
			}
		}

		/// <summary>The SAP ArchiveLink columns of the description table, added where missing.</summary>
		internal static string Create_DescTable_AU_SITE(DatabaseType dbType, string descTable, string eidPrefix) =>
			AddMissingColumns(dbType, descTable, Constant.Sap_ArchLinkColumns);

		/// <summary>The SAP columns of the content table, added where missing.</summary>
		internal static IEnumerable<string> Create_Content_Tables_Indexes_SITE(DatabaseType dbType, string contTable) =>
			new[] { AddMissingColumns(dbType, contTable, Constant.Sap_ContColumns) };

		/// <summary>One statement that adds each column definition ("NAME TYPE") the table lacks.</summary>
		private static string AddMissingColumns(DatabaseType dbType, string table, string[] definitions)
		{
			bool hasSchema = SplitObjectName(table, out string schema, out string name);
			var sb = new StringBuilder(dbType.IsMSSQL() ? "" : "DECLARE n NUMBER; BEGIN ");
			foreach (string definition in definitions)
			{
				string column = definition.Split(' ')[0];
				if (dbType.IsMSSQL())
					sb.Append($"IF COL_LENGTH('{table}', '{column}') IS NULL ALTER TABLE {table} ADD {definition}; ");
				else
					sb.Append($"SELECT COUNT(*) INTO n FROM {(hasSchema ? "ALL" : "USER")}_TAB_COLUMNS WHERE TABLE_NAME = '{name.ToUpper()}' AND COLUMN_NAME = '{column}'" +
						(hasSchema ? $" AND OWNER = '{schema.ToUpper()}'" : "") + $"; IF n = 0 THEN EXECUTE IMMEDIATE 'ALTER TABLE {table} ADD {definition}'; END IF; ");
			}
			return ReplaceOptionalScheme(sb.Append(dbType.IsMSSQL() ? "" : "END;").ToString(), dbType.IsMSSQL());
		}
	}
}
