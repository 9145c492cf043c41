/*
 * Builds and runs the column changes of one unit's tables for the unit editor. Each change becomes
 * an ALTER TABLE statement for the unit's table, and for every table kind but Info also for its
 * version table. Statements are passed through the owner's ReplaceSQL for the database's dialect
 * and run through the owner's SqlExecuteNonQuery. Where only missing columns should be added, the
 * current columns are read through a connection of their own first. The constructor records the
 * owner, the unit's configuration and its retention, and which table each system column belongs
 * to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive.Config
{
	public partial class UnitConfigurator
	{
		/// <summary>The editor of one unit (UnitConfigurator.Edit): its columns, features and settings.</summary>
		internal partial class cd896da54cbbcd510c2c0416213e2605f
		{
			/// <summary>
			/// The UnitConfigurator that supplies database type, connection factory, dialect
			/// conversion and statement execution.
			/// </summary>
			private readonly UnitConfigurator c456c4f2986e2f333f39a9d92f5dd750a;
			private readonly NorneniaConfigSection.Archive.Unit c6bf45a5da191a4393bc1490719e14aeb;
			/// <summary>
			/// Read from the unit's configuration once, when the editor is built.
			/// </summary>
			private RetentionDefinition cdffe6fb53a73d384a562a3a7dc353828;

			/// <summary>The columns every unit table has (ListColumns leaves them out unless asked).</summary>
			private readonly Dictionary<string, TableType> c0e5765854d99e8d97caa4bc4834520d8 = new Dictionary<string, TableType>();

			internal cd896da54cbbcd510c2c0416213e2605f(UnitConfigurator owner, NorneniaConfigSection.Archive.Unit unit)
			{
				c456c4f2986e2f333f39a9d92f5dd750a = owner;
				c6bf45a5da191a4393bc1490719e14aeb = unit;
				cdffe6fb53a73d384a562a3a7dc353828 = RetentionDefinition.FromConf(unit.RetentionTimes);
				// Each list is split at commas, and the column name is the first word of the
				// trimmed entry: " DOCID VARCHAR2(40)" gives the key DOCID. A name found in two
				// lists keeps the table type of the later list.
				foreach (var (columns, tab) in new[] { (Constant.DescColumns, TableType.Description), (Constant.ContColumns, TableType.Content), (Constant.ExtColumns, TableType.Extension) })
					foreach (string column in columns.Split(','))
						c0e5765854d99e8d97caa4bc4834520d8[column.Trim().Split(' ')[0]] = tab;
			}

			/// <summary>The columns of a table as the database reports them.</summary>
			private static List<ColumnInfo> Create_Indexes_Columns(DBAccessRegistry.DBAccessFactory access, string table, bool withSystem)
			{
				// Each lookup opens its own connection from the factory and disposes it when done.
				using (NorneniaDBConnection db = access.OpenNorneniaConnection())
					return db.ReadTableColums(null, table);
			}

			/// <summary>"ALTER TABLE ... ADD" for the table of the type and, when withVersion, its version table.</summary>
			private List<string> Create_Tables_Indexes_Columns(TableType tab, string template, string column, bool withVersion)
			{
				var sql = new List<string>();
				// With withVersion there are two statements, the plain table's first and then the
				// version table's.
				foreach (bool versioned in withVersion ? new[] { false, true } : new[] { false })
					sql.Add(c456c4f2986e2f333f39a9d92f5dd750a.ReplaceSQL($"ALTER TABLE {GetTableName(tab, versioned)} ADD {string.Format(template, column)}"));
				return sql;
			}

			/// <summary>
			/// The statements that add the columns (';' between them; a bare name takes the template's type, "NAME
			/// TYPE" stands as it is) to the table of the type, skipping those it has when onlyMissing.
			/// </summary>
			private List<string> Create_Content_Tables_Indexes(TableType tab, string template, string columns, bool withVersion, bool onlyMissing)
			{
				// When onlyMissing is false the list stays empty, so ColumnMissing is true for
				// every entry and each one gets a statement.
				List<ColumnInfo> existing = onlyMissing ? Create_Indexes_Columns(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, GetTableName(tab), true) : new List<ColumnInfo>();
				var sql = new List<string>();
				foreach (string entry in columns.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					// With template "{0} VARCHAR2(254)" and columns "A; B NUMBER(1)", this gives
					// "A VARCHAR2(254)" and "B NUMBER(1)". Each definition is then passed on with
					// the template "{0}", so it is used as it stands.
					string definition = entry.Trim().Contains(" ") ? entry.Trim() : string.Format(template, entry.Trim());
					string column = definition.Split(' ')[0];
					// Only the plain table's columns are read; the version table's statement
					// follows from the same result.
					if (ColumnMissing(existing, column))
						sql.AddRange(Create_Tables_Indexes_Columns(tab, "{0}", definition, withVersion));
				}
				return sql;
			}

			private void Create_DescTable_AU(TableType tab, string template, string columns, bool withVersion, DBContextLogger dbContextLogger)
			{
				// All statements are handed over in one call, in the order they were built.
				c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(Create_Content_Tables_Indexes(tab, template, columns, withVersion, true).ToArray(), dbContextLogger);
			}

			/// <summary>Adds the column (type from template) to the table unless it has it; true when added.</summary>
			private bool AddNewColumn(DBAccessRegistry.DBAccessFactory access, string table, string column, string template, DBContextLogger dbContextLogger)
			{
				// ColumnMissing compares names ignoring case, so "Col" and "COL" count as the same
				// column.
				if (!ColumnMissing(Create_Indexes_Columns(access, table, true), column))
					return false;
				c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(c456c4f2986e2f333f39a9d92f5dd750a.ReplaceSQL($"ALTER TABLE {table} ADD {string.Format(template, column)}"), dbContextLogger);
				return true;
			}

			private string[] AddColumnSql(TableType tabType, ColumnType colType, string name, int len1, int len2, bool nullable, bool withVersion = true)
			{
				string type = DBTypeName(c456c4f2986e2f333f39a9d92f5dd750a.TypeOfDb, colType.type);
				// With len1 10 and len2 2, a length type "len" gives "(10)", and any other length
				// type but none gives "(10,2)". With len2 0 the result is "(10)", and none adds no
				// length.
				if (colType.lenType == LenType.len || (colType.lenType != LenType.none && len2 <= 0))
					type += $"({len1})";
				else if (colType.lenType != LenType.none)
					type += $"({len1},{len2})";
				return AddColumnSql(tabType, name, type, nullable, withVersion);
			}

			/// <summary>
			/// A column that is not nullable gets " NOT NULL": X with "NUMBER(5)" becomes "X
			/// NUMBER(5) NOT NULL". An Info table never gets a version statement.
			/// </summary>
			private string[] AddColumnSql(TableType tabType, string name, string typeDefinition, bool nullable, bool withVersion = true) =>
				Create_Tables_Indexes_Columns(tabType, "{0}", $"{name} {typeDefinition}{(nullable ? "" : " NOT NULL")}", withVersion && tabType != TableType.Info).ToArray();

			/// <summary>
			/// Nullability is always stated, as NULL or NOT NULL. On SQL Server, ReplaceSQL turns
			/// MODIFY into ALTER COLUMN.
			/// </summary>
			private string[] AlterColumnSql(TableType tabType, string name, string typeDefinition, bool nullable) =>
				VersionTables(tabType).Select(t => c456c4f2986e2f333f39a9d92f5dd750a.ReplaceSQL($"ALTER TABLE {t} MODIFY {name} {typeDefinition} {(nullable ? "NULL" : "NOT NULL")}")).ToArray();

			private string[] DelColumnSql(TableType tabType, string name) =>
				VersionTables(tabType).Select(t => $"ALTER TABLE {t} DROP COLUMN {name}").ToArray();

			/// <summary>
			/// Info has a single table; every other kind gives the plain and the version table, in
			/// that order.
			/// </summary>
			private IEnumerable<string> VersionTables(TableType tabType) =>
				tabType == TableType.Info ? new[] { GetTableName(tabType) } : new[] { GetTableName(tabType, false), GetTableName(tabType, true) };
		}
	}
}
