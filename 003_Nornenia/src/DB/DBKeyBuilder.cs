/*
 * Marks primary-key and foreign-key columns on the builder's table, with each method returning the
 * builder for chaining.
 */
using System;
using Nornenia.Common;

namespace Nornenia.DB
{
	public class DBKeyBuilder : DBTableBuilder
	{
		public DBKeyBuilder(DBTable table)
		{
			this.table = table;
		}

		public DBKeyBuilder SetPrimaryKey(params string[] columnNames)
		{
			// All flags are cleared first, so each call replaces the whole key rather than adding
			// to it, and an empty name list leaves the table with no primary key.
			table.Columns?.ForEach(c=> c.IsPrimaryKey = false);

			foreach (var columnName in columnNames)
			{
				var column = GetColumn(columnName);
				if (column == null)
					throw new NorneniaArgumentException(Res.Exception004_Argument, LangString.CreateOwnRes(Res.Exception004_ColumnNotFoundInTable, columnName, table.FullName));
				column.IsPrimaryKey = true;
			}

			return this;
		}
		public DBKeyBuilder SetPrimaryKeyWithName(string primaryKeyName, params string[] columnNames)
		{
			table.PrimaryKeyName = primaryKeyName;
			DBKeyBuilder result = SetPrimaryKey(columnNames);
			return this;
		}

		public DBKeyBuilder SetForeignKey(string foreignKeyName, string foreignColumn, DBColumnBase referencedColumn)
		{
			return SetForeignKey(foreignKeyName, foreignColumn, referencedColumn, false);
		}
		public DBKeyBuilder SetForeignKey(string foreignKeyName, string foreignColumn, DBColumnBase referencedColumn, bool deleteCascade)
		{
			var fcol = GetColumn(foreignColumn);
			// A missing column throws in GetColumn, and a null referenced column throws before
			// ForeignKey is replaced.
			fcol.ForeignKey = new DBForeignKeyColumn(foreignKeyName, fcol, referencedColumn ?? throw new ArgumentNullException(nameof(referencedColumn)), deleteCascade);
			return this;
		}
	}
}
