/*
 * Creates a DBTable either from owner and table names or from a table-info object's public fields,
 * then hands that same table to column, key and index builders that change it in place. The
 * finished table is read through DBTable or the implicit conversion. GetColumn and GetIndex give
 * those builders case-insensitive lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Nornenia.Common;

namespace Nornenia.DB
{
	/// <summary>
	/// Holds a single table. Columns, Keys and Indexes return new builders over that same object,
	/// so their changes land here. Until NewDBTable or FromNorneniaDBTableInfo runs, the table is
	/// null.
	/// </summary>
	public class DBTableBuilder
	{
		protected DBTable table;

		public DBTableBuilder()
		{ }

		public DBColumnBuilder Columns
		{
			get { return new DBColumnBuilder(table); }
		}

		public DBKeyBuilder Keys
		{
			get { return new DBKeyBuilder(table); }
		}

		public DBIndexBuilder Indexes
		{
			get { return new DBIndexBuilder(table); }
		}

		public DBTableBuilder FromNorneniaDBTableInfo(NorneniaDBTableInfo tableInfo)
		{
			// tableInfo.TableName must hold owner and table together, since DBTable splits it.
			table = new DBTable(tableInfo.TableName, DDLStatementType.NotSet, ObjectCreationFlag.NotSet);


			Type t = tableInfo.GetType();
			BindingFlags f = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy;
			FieldInfo[] fi = t.GetFields(f);
			foreach (var fieldInfo in fi)
			{
				// The list is created on the first public field of any type, so a class without
				// public instance fields leaves Columns null; only fields declared exactly as
				// ColumnInfo become columns, in the order GetFields returns them.
				if (table.Columns == null)
					table.Columns = new List<DBColumn>();

				if (fieldInfo.FieldType == typeof(ColumnInfo))
					table.Columns.Add(DBColumn.FromColumnInfo(tableInfo.TableName, (ColumnInfo)fieldInfo.GetValue(tableInfo)));
			}

			return this;
		}




		public DBTableBuilder NewDBTable(string owner, string tableName)
		{
			table = new DBTable(owner, tableName, DDLStatementType.NotSet, ObjectCreationFlag.NotSet);
			return this;
		}


		public DBTableBuilder NewDBTable(string fullTableName)
		{
			table = new DBTable(fullTableName, DDLStatementType.NotSet, ObjectCreationFlag.NotSet);
			return this;
		}

		public DBTable DBTable => table;

		public static implicit operator DBTable(DBTableBuilder tableBuilder)
		{
			return tableBuilder.table;
		}

		protected DBColumn GetColumn(string columnName)
		{
			// Throws rather than returning null, also when Columns is still null.
			var result = table.Columns?.FirstOrDefault(p => string.Equals(p.ColumnName, columnName, StringComparison.InvariantCultureIgnoreCase));
			if (result == null)
				throw new NorneniaArgumentException(nameof(columnName), LangString.CreateOwnRes(Res.Exception004_ColumnNotFoundInTable, columnName, table.FullName));
			return result;
		}

		protected DBIndex GetIndex(string indexName)
		{
			// Returns null when no index has the name, which DBIndexBuilder takes to mean the
			// index does not exist yet.
			return table.Indexes?.FirstOrDefault(p => string.Equals(p.IndexName, indexName, StringComparison.InvariantCultureIgnoreCase));
		}
	}
}
