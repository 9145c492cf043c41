/*
 * Lets callers pick a column on a table-info object by lambda, such as t => t.DOCID, and turn it
 * into a column description or sort entries. Each method compiles the expression on every call and
 * runs it against the given instance, so the ColumnInfo used is that instance's field value.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Nornenia.Common;
using System.ComponentModel;

namespace Nornenia.DB
{
	public static class DBExtensions
	{
		

		public static DBColumnBase ToDBColumnBase<TabInfo>(this TabInfo tab, Expression<Func<TabInfo, ColumnInfo>> col) where TabInfo:NorneniaDBTableInfo
		{
			var col2 = col.Compile().Invoke(tab);
			return DBColumnBase.FromColumnInfo(tab.TableName, col2);
		}

        public static SortByColumn ToSortBy<TabInfo>(this TabInfo tab, Expression<Func<TabInfo, ColumnInfo>> col, ListSortDirection sortOrder = ListSortDirection.Ascending) where TabInfo:NorneniaDBTableInfo
        {
            var col2 = col.Compile().Invoke(tab);
			return new SortByColumn(col2.Name, sortOrder);
        }

        /// <summary>
        /// Every entry built here sorts ascending; use the single-column overload to choose a
        /// direction.
        /// </summary>
        public static List<SortByColumn> ToSortBy<TabInfo>(this TabInfo tab, params Expression<Func<TabInfo, ColumnInfo>>[] columns) where TabInfo : NorneniaDBTableInfo
        {
            List<SortByColumn> ret = new List<SortByColumn>();
            foreach (var col in columns)
            {
                var col2 = col.Compile().Invoke(tab);
                ret.Add(new SortByColumn(col2.Name));
			}
            return ret;
        }


	}
}
