/*
 * Names one column by adding a column name to the table identity kept by DBTableBase, which takes
 * either separate owner and table names or a full table name.
 */
using System;

namespace Nornenia.DB
{
    [Serializable]
    public class DBColumnBase : DBTableBase
    {
        public DBColumnBase(string owner, string tableName, string columnName) : base(owner, tableName)
        {
            ColumnName = columnName;
        }
        
        public DBColumnBase(string fullTableName, string columnName) : base(fullTableName)
        {
            ColumnName = columnName;
        }
        
        public string ColumnName { get; }
        
        /// <summary>
        /// Reads only column.Name, so the result carries the table and column names alone; a null
        /// column throws.
        /// </summary>
        public static DBColumnBase FromColumnInfo(string fullTableName, ColumnInfo column)
        {
            return new DBColumnBase(fullTableName, column.Name);
        }
    }
}
