/*
 * Describes table indexes and adds them to a table. DBIndex pairs an owner and table name, checked
 * by its base class, with an index name, a uniqueness flag and an ordered list of SortByColumn
 * entries, each a column name and a direction. DBIndexBuilder works on the table held by
 * DBTableBuilder and adds DBIndex objects to that table's Indexes list, returning itself so calls
 * can be chained.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Nornenia.Common;

namespace Nornenia.DB
{
	public class DBIndex : DBTableBase
	{
		private readonly bool _isUnique;
		private readonly string _indexName;
		private readonly List<SortByColumn> _sortColumns;

		public DBIndex(string fullTableName, string indexName, bool isUnique, List<SortByColumn> sortColumns):base(fullTableName)
		{
			if (indexName == null)
				throw new ArgumentNullException("indexName");
			_indexName = indexName;
			_isUnique = isUnique;
			if (sortColumns == null)
				throw new ArgumentNullException("sortColumns");
			// The caller's list is kept as is, so later changes to it show up in SortColumns.
			_sortColumns = sortColumns;
		}

		public DBIndex(string owner, string name, string indexName, bool isUnique, List<SortByColumn> sortColumns)
			: base(owner, name)
		{
			if (indexName == null)
				throw new ArgumentNullException("indexName");
			_indexName = indexName;
			_isUnique = isUnique;

			if (sortColumns == null)
				throw new ArgumentNullException("sortColumns");
			_sortColumns = sortColumns;
		}

		public bool IsUnique
		{
			get { return _isUnique; }
		}

		public string IndexName
		{
			get { return _indexName; }
		}

		public List<SortByColumn> SortColumns
		{
			get { return _sortColumns; }
		}


	}

	public class SortByColumn
	{
		private readonly string _columnName;
		private readonly ListSortDirection _sortOrder;

		public SortByColumn(string columnName)
			: this(columnName, ListSortDirection.Ascending)
		{ }

		public SortByColumn(string columnName, ListSortDirection sortOrder)
		{
			if (columnName == null)
				throw new ArgumentNullException("columnName");
			_columnName = columnName;
			_sortOrder = sortOrder;
		}
		/// <summary>
		/// Takes the column's Name, which is the database column name, such as MCE_DOCID for
		/// CHECKOUTTABLE.DOCID.
		/// </summary>
		public SortByColumn(ColumnInfo columnInfo, ListSortDirection sortOrder = ListSortDirection.Ascending)
		{
			if (columnInfo == null)
				throw new ArgumentNullException("columnInfo");

			_columnName = columnInfo.Name;
			_sortOrder = sortOrder;
		}

		public string ColumnName
		{
			get { return _columnName; }
		}

		public ListSortDirection SortOrder
		{
			get { return _sortOrder; }
		}
	}

	public class DBIndexBuilder : DBTableBuilder
	{
		public DBIndexBuilder(DBTable table)
		{
			this.table = table;
		}

		public DBIndexBuilder NewIndex(DBAccess.DBConnectionLogger connectionLogger, bool isUnique, SortByColumn sortColumn, string indexName = null)
		{
			var result = NewIndex(connectionLogger, isUnique, new List<SortByColumn>() { sortColumn }, indexName);
			return result;
		}
		public DBIndexBuilder NewIndex(DBAccess.DBConnectionLogger connectionLogger, bool isUnique, List<SortByColumn> sortColumns, string indexName = null)

		{
			bool indexAlreadyExistant = false;
			// Without a name, an index counts as existing when one already has a sort list equal
			// to this one element by element in the same order; otherwise a name is made from the
			// table name and the column names joined by underscores, e.g. columns A and B give
			// A_B.
			if(indexName == null)
			{
				indexAlreadyExistant = table.Indexes?.Any(p => p.SortColumns.SequenceEqual(sortColumns)) == true;
				if(!indexAlreadyExistant)
					indexName = connectionLogger.MakeUniqueName(table.TableName, string.Join("_", sortColumns.Select(p => p.ColumnName)));
			}
			else
				indexAlreadyExistant = GetIndex(indexName) != null;

			if(!indexAlreadyExistant)
			{
				table.Indexes.Add(new DBIndex(table.Owner, table.TableName, indexName, isUnique, sortColumns));
			}
			return this;
		}
	}
}
