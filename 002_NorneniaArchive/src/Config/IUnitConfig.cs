/*
 * Declares what a caller can do with one archive unit, plus a hook into table creation. The
 * properties expose the unit's ID and Name and let the caller read and set its HSM schemes, file
 * storage type, status and retention. The methods change the columns and primary keys of the
 * unit's tables, add features and give the table names. Most table-changing methods come in pairs,
 * one of which also takes a DBContextLogger. ICreateTable lets a caller rewrite a create statement
 * before it runs and add SQL of its own.
 */
using System;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive.Config
{
	/// <summary>The editor of one archive unit, as UnitConfigurator.Create and Edit hand it out.</summary>
	public interface IUnitConfig
	{
		short ID { get; }
		string Name { get; }
		int HsmSchemeContent { get; set; }
		int HsmSchemeExtension { get; set; }
		int HsmSchemeTemporary { get; set; }
		NorneniaConfigSection.Archive.StorageType FileStorageType { get; set; }
		ComponentStatus Status { get; set; }
		RetentionDefinition RetentionTime { get; set; }
		UnitCreationOptions Features { get; }
		bool EnsureNorneniaArchiveColumns(DBContextLogger dbContextLogger);
		bool EnsurePrimaryKey(TableType tab);
		bool EnsurePrimaryKey(TableType tab, DBContextLogger dbContextLogger);
		string[] EnsurePrimaryKeySql(TableType tab);
		Column[] ListColumns(TableType tabType, Boolean includeSystem);
		void AddNorneniaColumn(TableType tabType, ColumnType colType, String name, int len1, int len2, Boolean nullable);
		void AddNorneniaColumn(TableType tabType, ColumnType colType, String name, int len1, int len2, Boolean nullable, DBContextLogger dbContextLogger);
		void AddNorneniaColumn(TableType tabType, String name, String typeDefinition, Boolean nullable);
		void AddNorneniaColumn(TableType tabType, String name, String typeDefinition, Boolean nullable, DBContextLogger dbContextLogger);
		void AlterColumn(TableType tabType, String name, String typeDefinition, Boolean nullable);
		void AlterColumn(TableType tabType, String name, String typeDefinition, Boolean nullable, DBContextLogger dbContextLogger);
		void AddColumn(TableType tabType, ColumnType newColumn, string name, int len1, int len2, bool nullable);
		void AddColumn(TableType tabType, ColumnType newColumn, string name, int len1, int len2, bool nullable, DBContextLogger dbContextLogger);
		void DelColumn(TableType tabType, String name);
		void DelColumn(TableType tabType, String name, DBContextLogger dbContextLogger);
		void Save();
		string GetTableName(TableType tab);
		/// <summary>
		/// versioned picks the table that keeps every version. The editor asks for both names of a
		/// Description, Content or Extension table, but only one for an Info table.
		/// </summary>
		string GetTableName(TableType tab, Boolean versioned);
		TableNames GetTableNames();
		void AddFeature(UnitCreationOptions feature);
		void AddFeature(UnitCreationOptions feature, DBContextLogger dbContextLogger);
	}

	/// <summary>
	/// The caller's hook into table creation: it may change the create statement and add SQL of its own; false
	/// stops the creation.
	/// </summary>
	public interface ICreateTable
	{
		/// <summary>
		/// UnitConfigurator's table creation passes 0 as unit and the table name as desc. It runs
		/// createSql, then its index statements, then extraSql if that is not empty. A false return
		/// makes it throw ApplicationException, and nothing is created.
		/// </summary>
		bool CreateTable(short unit, string desc, string text, ref string createSql, ref string extraSql);
	}
}
