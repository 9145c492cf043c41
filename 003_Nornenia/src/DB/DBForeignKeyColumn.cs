/*
 * Describes a foreign-key column: it copies foreignColumn's owner, table and column names into its
 * base, and adds the constraint name, referenced column and cascade-delete flag.
 */
using System;

namespace Nornenia.DB
{
    [Serializable]
    public class DBForeignKeyColumn : DBColumnBase
    {
        /// <summary>
        /// foreignColumn must be non-null because its names are read for the base call.
        /// </summary>
        public DBForeignKeyColumn(
            string foreignKeyName, 
            DBColumnBase foreignColumn, 
            DBColumnBase referencedColumn, 
            bool deleteCascade) : 
            base(foreignColumn.Owner, foreignColumn.TableName, foreignColumn.ColumnName)
        {
            ForeignKeyName = foreignKeyName;
            ReferencedColumn = referencedColumn;
            DeleteCascade = deleteCascade;
        }
        
        public string ForeignKeyName { get; }
        public DBColumnBase ReferencedColumn { get; }
        public bool DeleteCascade { get; }
    }
}
