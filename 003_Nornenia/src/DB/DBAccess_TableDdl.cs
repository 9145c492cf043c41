/*
 * Generates and runs DDL for the connection, branching on IsMSSQL or IsOracle for sequence
 * reseeding text, primary keys, plain and unique indexes, foreign keys, adding and dropping
 * columns, and creating or extending whole tables. Most public methods first call
 * CheckConnectionState, build SQL by formatting caller-supplied names into text, and then run it
 * under the caller's transaction through ExecuteNonQuery or a NorneniaDBCommand. EnsureTable is
 * the main entry point. It either emits one CREATE TABLE from a ColumnInfo list or adds only the
 * columns the live table lacks, then adds the primary key and, for an auto-numbered key on Oracle,
 * a sequence. GetNameForIndex derives index names and trims them on Oracle to its 30-character
 * identifier limit, and ListValidColumnTypes supplies a per-engine catalogue of column types with
 * default sizes.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using log4net;
using System.Data.OracleClient;
using System.Xml.Serialization;

namespace Nornenia.DB
{
    public partial class DBAccess
    {
        public partial class NorneniaDBConnection : MarshalByRefObject, IDbConnection
        {
            /// <summary>
            /// Only returns SQL text and runs nothing. Every connection that is not MSSQL gets the
            /// PL/SQL block. startWithId is passed twice, but the MSSQL template reads {1} and {2}
            /// and the Oracle one reads only {1}.
            /// </summary>
            public static string BuildSequenceStartingWithId(NorneniaDBConnection connection, string fullSequenceName, int startWithId)
            {
                if (connection.IsMSSQL)
                {
                    // The start value is inserted only when the table already has rows. The batch
                    // then returns the ids, empties the table, and uses DBCC CHECKIDENT RESEED to
                    // set the identity seed to startWithId, for example 100.
                    return String.Format(@"INSERT INTO {0}(id) SELECT {1} WHERE 0 < (SELECT COUNT(*) FROM {0}); 
                    SELECT id FROM {0};
                    DELETE FROM {0};
                    DBCC CHECKIDENT('{0}', RESEED, {2});",
                        fullSequenceName, startWithId, startWithId);
                }
                else
                {
                    // The local max receives startWithId only when the table has rows. When max is
                    // positive, the block reads the stored value, empties the table and drops
                    // id_seq. Reaching the end raises application error -20000, whose message
                    // carries the value.
                    return String.Format(@"DECLARE max FLOAT(126);
                    BEGIN
                        SELECT {1} INTO max FROM dual WHERE 0 < (SELECT COUNT(*) FROM {0});
                        IF max > 0 THEN
                            SELECT max INTO max FROM {0};
                            DELETE FROM {0};
                            DROP SEQUENCE id_seq;
                        END IF;
                        RAISE_APPLICATION_ERROR(-20000, 'Start with ID: ' || TO_CHAR(max));
                    END;",
                        fullSequenceName, startWithId, startWithId);
                }
            }

            #region primary key methods

            /// <summary>
            /// Adds the primary key at the table's level.
            /// </summary>
            public virtual void AddTablePrimaryKey(IDbTransaction dbTrans, string fullTableName, string primaryKeyColumn) {
                // Checked before any SQL is built, the same as in the other public entry points.
                CheckConnectionState();

                string schemaName, tableName;
                // Only the table part feeds the constraint name, so if SplitObjectName yields
                // PressMetric for Users.PressMetric with column Id, the result is
                // PK_PressMetric_Id.
                bool schemaNameExist = SplitObjectName(fullTableName, out schemaName, out tableName);
                // The same primaryKeyColumn value fills both the constraint name and the key
                // column list.
                string sql = string.Format(@"ALTER TABLE {0} ADD CONSTRAINT PK_{1}_{2} PRIMARY KEY ({2})"
                    , fullTableName, tableName, primaryKeyColumn);
                ExecuteNonQuery(dbTrans, sql);
            }

            /// <summary>
            /// Adds the index.
            /// </summary>
            /// <remarks>
            /// Format of the fields must be
            ///  [schamaName].[objectName]
            /// Example:
            /// fullTableName = Users.PressMetric
            /// indexColumns = UserId,GroupId
            /// </remarks>
            /// <param name="dbTrans">The transaction.</param>
            /// <param name="fullTableName">Full name of the table.</param>
            /// <param name="indexColumns">The index columns.</param>
            public void AddTableIndex(IDbTransaction dbTrans, string fullTableName, string indexColumns, string indexName = null)
            {
                // Non-unique variant. When indexName is null or empty, the name is derived from
                // the table and column names.
                DoAddTableIndex(dbTrans, fullTableName, indexColumns, false, indexName);
            }

            /// <summary>
            /// Same as AddTableIndex, but it emits CREATE UNIQUE INDEX.
            /// </summary>
            public void AddTableIndexUnique(IDbTransaction dbTrans, string fullTableName, string indexColumns, string indexName = null)
            {
                DoAddTableIndex(dbTrans, fullTableName, indexColumns, true, indexName);
            }

            /// <summary>
            /// Shared worker for both index methods. A caller-supplied indexName is used verbatim,
            /// with no trimming or schema prefix added.
            /// </summary>
            void DoAddTableIndex(IDbTransaction dbTrans, string fullTableName, string indexColumns, bool isUnique = false, string indexName = null)
            {
                CheckConnectionState();

                string schemaName, tableName;
                bool schemaNameExist = SplitObjectName(fullTableName, out schemaName, out tableName);
                // On Oracle with a schema part, the derived name is prefixed with that schema.
                // Users.PressMetric with UserId,GroupId becomes Users.idx_PressMetric_UserIGroup.
                if (string.IsNullOrEmpty(indexName))
                    indexName = (IsOracle && schemaNameExist ? schemaName + "." : "") + GetNameForIndex(tableName, indexColumns);   // MSSQL Doesn't need schema name to be added to index name

                // indexColumns goes into the parentheses unchanged. The only place it is split on
                // commas is the name derivation.
                string sql = string.Format(
@"CREATE{0} INDEX {1} ON {2} (
    {3}
)
", isUnique ? " UNIQUE" : "", indexName, fullTableName, indexColumns);
                int count = ExecuteNonQuery(dbTrans, sql);
            }

            /// <summary>
            /// Builds idx_&lt;table&gt;_&lt;columns&gt; with the column names joined without a
            /// separator. Empty entries from doubled commas are dropped. Whitespace is kept, so
            /// "UserId, GroupId" on Oracle gives the prefixes "UserI" and " Grou".
            /// </summary>
            internal string GetNameForIndex(string tableName, string indexColumns)
            {
                string[] cols = indexColumns.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string indexName;
                if (IsOracle)
                {
                    //max len for oracle is 30 chars for identifiers
                    IEnumerable<string> myCols = cols.Select(myCol => myCol.Substring(0, Math.Min(5, myCol.Length)));
                    // On Oracle the table name keeps at most 20 characters and each column its
                    // first 5. The prefix idx_, the table part and the underscore can fill 25
                    // characters, so after the final cut to 30 only 5 column characters may
                    // remain.
                    indexName = "idx_" + cut(tableName, 20) + "_" + string.Join("", myCols);
                    indexName = cut(indexName, 30);
                }
                else
                {
                    IEnumerable<string> myCols = cols.Select( myCol => myCol );
                    // MSSQL keeps full table and column names with no length cap, for example
                    // idx_PressMetric_UserIdGroupId.
                    indexName = "idx_" + tableName + "_" + string.Join("", cols);
                }
                return indexName;
            }

            /// <summary>
            /// Truncates to maxLen characters. Null, empty and shorter strings are returned
            /// unchanged.
            /// </summary>
            private static string cut(string str, int maxLen)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    if (str.Length > maxLen)
                    {
                        return str.Substring(0, maxLen);
                    }
                }
                return str;
            }

            /// <summary>
            /// Pure text builder with no existence or name checks. deleteCascade appends ON DELETE
            /// CASCADE.
            /// </summary>
            internal string CreateAddForeignKeyStatement(string fkName, string fullTableNameFK, string fkColumns, string fullTableNamePK, string pkColumns, bool deleteCascade) {
                string statement = string.Format(
@"ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3} ({4}){5}"
                    , fullTableNameFK, fkName, fkColumns, fullTableNamePK, pkColumns, deleteCascade ? " ON DELETE CASCADE" : "");
                return statement;
            }

            /// <summary>
            /// Returns null when a constraint named fkName already exists on the foreign-key table,
            /// otherwise the ALTER statement, so callers must handle null.
            /// </summary>
            internal string CreateCheckForeignKeyStatement(IDbTransaction transaction, string fkName, string fullTableNameFK, string fkColumns, string fullTableNamePK, string pkColumns, bool deleteCascade)
            {
                string schemaNameFK, tableNameFK;
                bool schemaNameExistFK = SplitObjectName(fullTableNameFK, out schemaNameFK, out tableNameFK);
                if (ConstraintExists(schemaNameFK, tableNameFK, fkName, transaction))
                    return null;

                return CreateAddForeignKeyStatement(fkName, fullTableNameFK, fkColumns, fullTableNamePK, pkColumns, deleteCascade);
            }

            /// <summary>
            /// Runs the ALTER without checking whether the constraint exists. EnsureForeignKey is
            /// the idempotent form.
            /// </summary>
            public void AddForeignKey(IDbTransaction tr, string fkName, string fullTableNameFK, string fkColumns, string fullTableNamePK, string pkColumns, bool deleteCascade)
            {
                CheckConnectionState();

                string statement = CreateAddForeignKeyStatement(fkName, fullTableNameFK, fkColumns, fullTableNamePK, pkColumns, deleteCascade);
                int affectedRows = ExecuteNonQuery(tr, statement);
            }

            /// <summary>
            /// Returns true when the constraint was added and false when one with that name exists.
            /// Only the name is compared, not the columns or the referenced table.
            /// </summary>
            public bool EnsureForeignKey(IDbTransaction tr, string fkName, string fullTableNameFK, string fkColumns, string fullTableNamePK, string pkColumns, bool deleteCascade)
            {
                CheckConnectionState();

                string schemaName, tableName;
                DBAccess.SplitObjectName(fullTableNameFK, out schemaName, out tableName);
                if (!ConstraintExists(schemaName, tableName, fkName, tr))
                {
                    AddForeignKey(tr, fkName, fullTableNameFK, fkColumns, fullTableNamePK, pkColumns, deleteCascade);
                    return true;
                }

                return false;
            }
            #endregion 

            #region table methods

            /// <summary>
            /// Ensures the database table gets all the columns as per columnInfos.
            /// </summary>
            public bool EnsureTable(IDbTransaction tr, string fullTableName, List<ColumnInfo> columnInfos, string primaryKeyColumn, bool pkIsAutoField)
            {
                // Returns true when the table was created or at least one column was added. It
                // returns false when every listed column already exists.
                CheckConnectionState();

                // We check if the QUOTE_IDENTIFIER should be added to every column or if using raw column names is just fine.
                bool addQuotesToAllColumns = false;
                // Sets UseQuotesOverride to false on every item of the caller's list before
                // ToSqlDefinition reads it. This changes the caller's objects.
                columnInfos.ForEach(i => i.UseQuotesOverride = addQuotesToAllColumns);

                bool createdNewTable = false;
                if (TableExists(fullTableName, tr))
                {
                    // The live columns are read once and matched by name ignoring case. Extra
                    // database columns are left alone, and the type or size of an existing column
                    // is never altered.
                    List<ColumnInfo> currentColumnInfos = ReadTableColums(tr, fullTableName);
                    foreach (ColumnInfo ci in columnInfos)
                    {
                        // Names are compared ignoring case, as the dictionary holds them in upper case.
                        if (currentColumnInfos.Find(delegate (ColumnInfo dbColInfo) { return string.Equals(ci.Name, dbColInfo.Name, StringComparison.InvariantCultureIgnoreCase); }) == null)
                        {
                            createdNewTable = true; // even if we add just one column.
                            // A missing column that is the primary key is added on its own, with
                            // IDENTITY(1,1) on MSSQL when pkIsAutoField is set. The key constraint
                            // and, on Oracle, the sequence follow.
                            if (String.Equals(primaryKeyColumn, ci.Name, StringComparison.InvariantCultureIgnoreCase))
                            {
                                String sql = string.Format(
 @"ALTER TABLE {0} ADD {1} {2} 
"
                                , fullTableName, ci.ToSqlDefinition(this), pkIsAutoField ? (IsMSSQL ? "IDENTITY(1,1)" : "") : "");        // MSSQL identity field

                                ExecuteNonQuery(tr, sql);
                                // primaryKeyColumn contains column name only
                                if (!string.IsNullOrEmpty(primaryKeyColumn))
                                {
                                    AddTablePrimaryKey(tr, fullTableName, primaryKeyColumn);
                                    if (pkIsAutoField && IsOracle)
                                    {
                                        // The sequence name is the full table name plus _SEQ, so
                                        // Users.PressMetric gives Users.PressMetric_SEQ in the
                                        // same schema.
                                        string sequenceFullName = fullTableName + "_SEQ";

                                        bool ensuredSequence = this.OracleEnsureSequence(sequenceFullName, tr);

                                        // make sure future INSERTs are on-correct-sequence
                                        string sqlInitNextId = OracleCreateSequenceStatement(fullTableName, primaryKeyColumn, sequenceFullName);
                                        // Runs only after OracleEnsureSequence, so the statement
                                        // from OracleCreateSequenceStatement acts on a sequence
                                        // that has already been ensured.
                                        int count = ExecuteNonQuery(tr, sqlInitNextId);
                                    }
                                }
                            }
                            else
                            {
                                // Any other missing column goes through AddTableColum with no
                                // extra default, so a non-empty ColumnInfo.DefaultValue still
                                // applies.
                                AddTableColum(tr, fullTableName, ci, null);
                            }
                        }
                    }
                }
                else
                {
                    // Builds a single CREATE TABLE with the columns in list order, putting a comma
                    // line before each column after the first. An empty columnInfos leaves sql
                    // null, and the closing AppendLine then throws NullReferenceException.
                    StringBuilder sql = null;
                    foreach (ColumnInfo ci in columnInfos)
                    {
                        if (sql == null)
                        {
                            sql = new StringBuilder("CREATE TABLE ");
                            sql
                                .Append(fullTableName)
                                .AppendLine(" (");
                        }
                        else
                        {
                            sql
                                .AppendLine(",");
                        }
                        
                        // The key column is matched by name ignoring case, the same rule used on
                        // the existing-table path.
                        bool isPrimaryKey = string.Equals(primaryKeyColumn, ci.Name, StringComparison.InvariantCultureIgnoreCase);

                        // The key column gets " IDENTITY(1,1) NOT NULL" only on MSSQL with
                        // pkIsAutoField. The non-short-circuit & gives the same result as &&.
                        sql
                            .AppendFormat(@"    {0} {1}"
                              , ci.ToSqlDefinition(this)
                              , isPrimaryKey & pkIsAutoField ? (IsMSSQL ? " IDENTITY(1,1) NOT NULL" : "") : "")        // MSSQL identity field
                            ;
                    }

                    sql
                        .AppendLine(")")
                        ;

                    // The table is created first and the key is added by a separate ALTER, so the
                    // constraint follows AddTablePrimaryKey's PK_<table>_<column> naming.
                    ExecuteNonQuery(tr, sql.ToString());
                    // primaryKeyColumn contains column name only
                    if (!string.IsNullOrEmpty(primaryKeyColumn))
                    {
                        AddTablePrimaryKey(tr, fullTableName, primaryKeyColumn);
                        if (pkIsAutoField)
                        {
                            if (IsOracle)
                            {
                                string sequenceFullName = fullTableName + "_SEQ";

                                this.OracleEnsureSequence(sequenceFullName, tr);

                                // make sure future INSERTs are on-correct-sequence
                                string sqlInitNextId = OracleCreateSequenceStatement(fullTableName, primaryKeyColumn, sequenceFullName);
                                int count = ExecuteNonQuery(tr, sqlInitNextId);
                            }
                        }
                    }
                    // The creation path always reports true.
                    createdNewTable = true;
                }

                return createdNewTable;
            }

            /// <summary>
            /// A non-empty ColumnInfo.DefaultValue replaces the defaultValueDefinition argument.
            /// Both names are validated before any SQL is built, and a rejected name throws
            /// ArgumentException.
            /// </summary>
            public void AddTableColum(IDbTransaction tr, string fullTableName, ColumnInfo columnInfo, string defaultValueDefinition)
            {
                CheckConnectionState();
                if(!string.IsNullOrEmpty(columnInfo.DefaultValue))
                {
                    // if possible use colum's default value
                    defaultValueDefinition = columnInfo.DefaultValue;
                }

                // The table name is checked with IsValidDbObjectName, while the column name below
                // uses CheckDbOjectName.
                if (!IsValidDbObjectName(fullTableName, m_dbType))
                    throw new ArgumentException("TableName=" + fullTableName + " is not allowed", "tableName");
                if (!CheckDbOjectName(columnInfo.Name, m_dbType))
                    throw new ArgumentException("ColumnName=" + columnInfo.Name + " is not allowed", "columnName");

                using (NorneniaDBCommand cmd = CreateCommand(tr))
                {
                    // The column definition and any default come entirely from ToSqlDefinition,
                    // with the resolved default passed in.
                    cmd.CommandText = string.Format(
@"ALTER TABLE {0} ADD {1}"
, fullTableName, columnInfo.ToSqlDefinition(this, defaultValueDefinition));
                    cmd.ExecuteNonQuery();
                }
            }

            public bool EnsureTableColum(IDbTransaction tr, string fullTableName, ColumnInfo columnInfo)
            {
                // Delegates to the four-argument overload with a null default-value definition.
                return this.EnsureTableColum(tr, fullTableName, columnInfo, null);
            }

            /// <summary>
            /// Validates both names, then drops the column. On MSSQL it first removes any default
            /// constraint bound to the column, because SQL Server refuses to drop a column that
            /// still has one.
            /// </summary>
            public virtual void RemoveTableColumn(IDbTransaction tr, string fullTableName, string columnName)
            {
                CheckConnectionState();

                if (!IsValidDbObjectName(fullTableName, m_dbType))
                    throw new ArgumentException("TableName=" + fullTableName + " is not allowed", "tableName");
                if (!CheckDbOjectName(columnName, m_dbType))
                    throw new ArgumentException("ColumnName=" + columnName + " is not allowed", "columnName");


                string sql;
                // One command is reused, first for the scalar lookup and then for the DDL.
                using (NorneniaDBCommand dropDefaultValueCmd = CreateCommand(tr, null))
                {
                    if (IsMSSQL)
                    {
                        // Joins sys.tables, sys.default_constraints and sys.columns to find the
                        // name of the default constraint on the column, leaving @var0 null when
                        // there is none.
                        StringBuilder text = new StringBuilder(@"
-- find default value constraint
DECLARE @var0 nvarchar (128)
select @var0  = name from (SELECT  d.name
FROM sys.tables t
JOIN sys.default_constraints d	ON  d.parent_object_id = t.object_id
JOIN sys.columns c				ON c.object_id = t.object_id
AND c.column_id = d.parent_column_id");

                        // The table's object id is resolved by MsSqlObjectId and written into the
                        // query text as a literal.
                        text.AppendFormat(@"
WHERE t.object_id = {0}", MsSqlObjectId(dropDefaultValueCmd, fullTableName));

                        // The column name is bound as the @columnName parameter, and
                        // AddParameterInValue supplies the placeholder text inserted here.
                        text.AppendFormat(@"
AND c.name = {0}
) as xyz
SELECT @var0", dropDefaultValueCmd.AddParameterInValue("@columnName", columnName));

                        dropDefaultValueCmd.CommandText = text.ToString();

                        // A missing row or a null value converts to null, which selects the
                        // column-only drop.
                        string defaultValueConstraintName = ConvertValue<string>(dropDefaultValueCmd.ExecuteScalar(), null);

                        // Drop default value constraint and column separately
                        if (!string.IsNullOrEmpty(defaultValueConstraintName))
                        {
                            // Both statements go in one batch, and the constraint is dropped
                            // before the column. Here the column name is written unquoted.
                            sql = string.Format(
@"ALTER TABLE {0} DROP CONSTRAINT {2};
ALTER TABLE {0} DROP COLUMN {1};
", fullTableName, columnName, defaultValueConstraintName);
                        }
                        else
                        {
                            sql = string.Format(
@"
ALTER TABLE {0} DROP COLUMN {1};
", fullTableName, columnName);
                        }

                        // Clears @columnName so the DDL batch runs with no leftover parameters.
                        dropDefaultValueCmd.Parameters.Clear();
                    }
                    else
                    {
                        // Every connection that is not MSSQL drops the column in one statement,
                        // with its name passed through QuoteName.
                        sql = string.Format(
@"ALTER TABLE {0} DROP COLUMN {1}
", fullTableName, dropDefaultValueCmd.QuoteName(columnName));
                    }

                    dropDefaultValueCmd.CommandText = sql;
                    dropDefaultValueCmd.ExecuteNonQuery();
                }
            }
            #endregion // table methods

            #region method utilities
            public ColumnInfo GetColumnInfo(string name, SimpleDbType type, int len, bool nullable)
            {
                // Delegates to the five-argument overload with null as the last argument.
                return GetColumnInfo(name, type, len, nullable, null);
            }

            /// <summary>
            /// Builds a new list on each call. Every entry has an empty name and nullable true.
            /// Variable-length types default to 250, fixed-length types to 50, and numeric types to
            /// precision 10, scale 0.
            /// </summary>
            public List<ColumnInfo> ListValidColumnTypes()
            {
                List<ColumnInfo> colInfos = new List<ColumnInfo>();

                if (IsMSSQL)
                {
                    colInfos.Add(new ColumnInfo("", DbType.Boolean, "bit", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.AnsiString, "varchar", LenType.len, 250, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.AnsiStringFixedLength, "char", LenType.len, 50, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.StringFixedLength, "nchar", LenType.len, 50, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.String, "nvarchar", LenType.len, 250, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.DateTime, "smalldatetime", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.DateTime, "datetime", LenType.none, 0, 0, true));
                    // DbType.DateTime appears three times on MSSQL, so a search by DbType alone
                    // would return smalldatetime first.
                    colInfos.Add(new ColumnInfo("", DbType.DateTime, "timestamp", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Decimal, "numeric", LenType.precAndScale, 10, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Decimal, "decimal", LenType.precAndScale, 10, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Byte, "tinyint", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Int16, "smallint", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Int32, "int", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Int64, "bigint", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Currency, "money", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Single, "real", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Double, "float", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.AnsiString, "text", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.String, "ntext", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Binary, "image", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Binary, "varbinary", LenType.len, 250, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Guid, "uniqueidentifier", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Xml, "xml", LenType.none, 0, 0, true));
                }
                else
                {
                    colInfos.Add(new ColumnInfo("", DbType.AnsiString, "VARCHAR2", LenType.len, 250, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.AnsiStringFixedLength, "CHAR", LenType.len, 50, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.StringFixedLength, "NCHAR", LenType.len, 50, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.String, "NVARCHAR2", LenType.len, 250, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Date, "DATE", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Decimal, "NUMBER", LenType.precAndScale, 10, 0, true));
                    // Oracle FLOAT takes a precision only (LenType.prec), defaulting to 10.
                    colInfos.Add(new ColumnInfo("", DbType.Double, "FLOAT", LenType.prec, 10, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.AnsiString, "CLOB", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.String, "NCLOB", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Binary, "BFILE", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Binary, "BLOB", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Binary, "RAW", LenType.len, 250, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.Xml, "XMLTYPE", LenType.none, 0, 0, true));
                    colInfos.Add(new ColumnInfo("", DbType.DateTime, "TIMESTAMP", LenType.none, 0, 0, true));
                    // Every connection that is not MSSQL receives this Oracle list.
                    colInfos.Add(new ColumnInfo("", DbType.AnsiString, "ROWID", LenType.none, 0, 0, true));

                }
                return colInfos;
            }       
            #endregion 

        }
    }
}
