/*
 * Inspects and changes the database tables behind one archive unit, and exposes that unit's stored
 * settings. Table names come from GetTableNames. It uses the names registered for the unit's id in
 * the shared DBAccessFactory and otherwise derives default names from the unit name and schema, so
 * almost every method depends on it, directly or through GetTableName. Schema changes are mostly
 * built as SQL string arrays by *Sql helpers and run through SqlExecuteNonQuery. Guard checks for
 * an empty table or an empty column run before execution, so a refused change runs nothing.
 * Settings properties read and write the c6bf45a5da191a4393bc1490719e14aeb object, and Save copies
 * the retention definition into it before persisting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;
using log4net;

namespace Nornenia.Archive.Config
{
    public partial class UnitConfigurator : MarshalByRefObject
    {
        internal partial class
            cd896da54cbbcd510c2c0416213e2605f : IUnitConfig
        {
            /// <summary>
            /// Adds the NORNENIA_TS column to the unversioned and versioned content and extension
            /// tables where it is missing. Each of the four tables is checked independently, so a
            /// change to one does not skip the others. Returns true if at least one column was
            /// added, for example false, true, false, false gives true.
            /// </summary>
            public bool EnsureNorneniaArchiveColumns(DBContextLogger dbContextLogger)
            {
                TableNames names = GetTableNames();
                DBAccessRegistry.DBAccessFactory c = c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory;
                // This is the length passed for the added NORNENIA_TS columns. SQL Server gets its
                // own value, and every other database type gets "8000".
                string size7 = (c.DbType == DatabaseType.SQLSERVER ?  I.en("50") : "8000" );
                bool columnData = false;
                bool columnDataV = false;
                bool columnExt = false;
                bool columnExtv = false;
                // Each call looks up the live column list first, so running this method again
                // after success issues no SQL and returns false.
                columnData |= EnsureTableColumn( c, names.Cont, "NORNENIA_TS", size7, dbContextLogger );
                columnDataV |= EnsureTableColumn(c, names.ContV, "NORNENIA_TS", size7, dbContextLogger );
                columnExt |= EnsureTableColumn(c, names.Ext, "NORNENIA_TS", size7, dbContextLogger);
                columnExtv |= EnsureTableColumn(c, names.ExtV, "NORNENIA_TS", size7, dbContextLogger);
                return (columnData || columnDataV || columnExt || columnExtv);
            }

            /// <summary>
            /// Sicherstellen Primary Key Tabellenstruktur
            /// 
            /// Prüft, ob die Tabelle einen Primary Key hat.
            /// falls nicht, wird er für die Schlüsselspalte der Tabelle gesetzt
            /// </summary>
            /// <param name="tab"></param>
            /// <returns></returns>
            public bool EnsurePrimaryKey(TableType tab)
            {
                // Runs without a logging context; the two-argument overload does the work.
                return EnsurePrimaryKey(tab, null);
            }
            /// <summary>
            /// Builds the primary-key statements and runs them in one batch. The result is true
            /// only when statements were generated, which happens only when the table had no
            /// primary key.
            /// </summary>
            public bool EnsurePrimaryKey(TableType tab, DBContextLogger dbContextLogger)
            {
                TableNames names = GetTableNames();
                DBAccessRegistry.DBAccessFactory c = c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory;
                string[] sqls = EnsurePrimaryKeySql( tab );
                c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery( sqls, dbContextLogger );
                return ( sqls != null && sqls.Length > 0 );
            }

            /// <summary>
            /// Returns the statements that give the unversioned table for the type a primary key,
            /// or null when the database already reports key columns for it.
            /// </summary>
            public string[] EnsurePrimaryKeySql(TableType tab)
            {
                TableNames names = GetTableNames();
                using (NorneniaDBConnection db = c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory.OpenNorneniaConnection())
                {

                    string owner;
                    string tabName ;
                    // Splits a possibly schema-qualified name so the key lookup gets owner and
                    // bare table name separately; tabName is also reused for the constraint name
                    // "PK_" + tabName.
                    bool splitted = Nornenia.DB.DBAccess.SplitObjectName(GetTableName(tab), out owner, out tabName);
                    // An empty array here is the only case that produces SQL; any existing key
                    // column, even one that differs from the expected one, returns null.
                    string[] singlKeysList = db.TablePrimaryKeyColumnsEx(null,owner, tabName);
                    if (singlKeysList.Length == 0)
                    {
                        string primaryKeyColName =  I.en("SECTION");
                        // Extension and Content have their own key column. Description, and any
                        // other type including Info and None, keep the default chosen just above.
                        switch (tab)
                        {
                            case TableType.Extension:
                                primaryKeyColName = (I.en ("TAB_INDEX") );
                                break;
                            case TableType.Content:
                                primaryKeyColName = (I.en ("DOCUMENT_ID") );
                                break;
                            case TableType.Description:
                                primaryKeyColName = (I.en ("SECTION") );
                                break;
                        }
                        // Targets the unversioned table, because GetTableName(tab) passes
                        // versioned = false.
                        string alterString = string.Format(I.en("ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY ({2})"), GetTableName(tab), "PK_" + tabName, primaryKeyColName);
                        // SQL Server needs two extra steps before the key can be added. A
                        // primary-key column must be NOT NULL, so the column is altered to
                        // VARCHAR(50) NOT NULL. The first unique constraint found on the table is
                        // dropped first. Statement order matters, because the ALTER ... ADD
                        // CONSTRAINT runs last.
                        if (db.TypeOfDb == DatabaseType.SQLSERVER)
                        {
                            string removeConstraint = string.Format(I.en("declare @NAME  SYSNAME;\nselect @NAME = (SELECT TOP 1 NAME FROM SYS.SYSOBJECTS WHERE XTYPE = 'uq' AND PARENT_OBJ= OBJECT_ID('{1}'));\nIF EXISTS (SELECT NAME FROM SYS.SYSOBJECTS WHERE name = @NAME) \nbegin ALTER TABLE {1} DROP CONSTRAINT [{2}] end;\nALTER TABLE {1} ALTER COLUMN {3} VARCHAR({4}) NOT NULL"), owner, GetTableName(tab), primaryKeyColName, primaryKeyColName, 50);
                        return new string[] { removeConstraint, alterString };

                        }
                        else
                        {
                            return  new string[] { alterString };
                        }
                    }
                    return null;
                }
            }

      
            #region "column data"

            /// <summary>
            /// Lists columns of the unversioned Description table, or of the unversioned Content
            /// table for every other type, including Extension and Info.
            /// </summary>
            public Column[] ListColumns(
              TableType tabType,
              Boolean includeSystem)
            {
                TableNames names = GetTableNames();
                DBAccessRegistry.DBAccessFactory c = c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory;
                String tabName = (TableType.Description == tabType) ? names.Desc : names.Cont;
                return ListNorneniaColumns(c,tabName, includeSystem).ToArray();
            }

            /// <summary>
            /// Reads the column list of a table through a fresh connection and converts each entry
            /// into a Column. An unqualified table name is resolved against the factory's default
            /// schema.
            /// </summary>
            public List<Column> ListNorneniaColumns(
            DBAccessRegistry.DBAccessFactory c,
              String tableName,
              Boolean includeSystem)
            {
                String owner;
                String objName;

                bool splitted = Nornenia.DB.DBAccess.SplitObjectName(tableName, out owner, out objName);
                if (string.IsNullOrEmpty(owner))
                {
                    owner = c.Schema;
                }

                using (NorneniaDBConnection db = c.OpenNorneniaConnection())
                {
                    List<ColumnInfo> colsInfo = db.ReadTableColums(null, Nornenia.DB.DBAccess.BuildObjectName(owner, objName));
                    List<Column> ret = new List<Column>();
                    foreach (ColumnInfo col in colsInfo)
                    {
                        // With includeSystem false, columns whose upper-cased name is a key in the
                        // c0e5765854d99e8d97caa4bc4834520d8 map are left out; the comparison is
                        // case-insensitive only on the column side.
                        if (!includeSystem)
                        {
                            //ignoriere Archiv Spalten
                            if (c0e5765854d99e8d97caa4bc4834520d8.ContainsKey(col.Name.ToUpper()))
                                continue;
                        }
                        // A column is left out of the result, and the loop continues, if mapping
                        // its type or building the Column throws.
                        try
                        {
                            System.Data.DbType dbType = DBAccess.GetColumnDbType(db.TypeOfDb, col.Type);
                            ret.Add(new Column(dbType, col.Type, col.LenType, col.Name, col.Len1, col.Len2, col.Nullable));
                        }
                        catch (Exception)
                        {
                        }

                    }
                    return ret;
                }
            }

            #endregion

            #region "add columns"

            /// <summary>
            /// Overloads without a logger pass an external DB context created with null arguments;
            /// behaviour is otherwise identical.
            /// </summary>
            public void AddNorneniaColumn(
              TableType tabType,
              ColumnType colType,
              String name,
              int len1,
              int len2,
              Boolean nullable)
            {
                AddNorneniaColumn(tabType, colType, name, len1, len2, nullable, DBContextLogger.CreateExternalDBContext(null, null));
            }
            public void AddNorneniaColumn(
              TableType tabType,
              ColumnType colType,
              String name,
              int len1,
              int len2,
              Boolean nullable,
              DBContextLogger dbContextLogger)
            {
                // The SQL is built before the emptiness check, so errors from building it surface
                // before a NorneniaTableNotEmpty refusal.
                string[] sql = AddColumnSql(tabType, colType, name, len1, len2, nullable, true);
                EnsureNullableOrEmpty(tabType, nullable);
                c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(sql, dbContextLogger);
            }


            public void AddNorneniaColumn(
              TableType tabType,
              String name,
              String typeDefinition,
              Boolean nullable)
            {
                AddNorneniaColumn(tabType, name, typeDefinition, nullable, DBContextLogger.CreateExternalDBContext(null, null));
            }
            /// <summary>
            /// Same flow as the typed overload, but the column type comes as a ready-made
            /// definition string.
            /// </summary>
            public void AddNorneniaColumn(
              TableType tabType,
              String name,
              String typeDefinition,
              Boolean nullable,
              DBContextLogger dbContextLogger)
            {
                string[] sql = AddColumnSql(tabType, name, typeDefinition, nullable, true);
                EnsureNullableOrEmpty(tabType, nullable);
                c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(sql, dbContextLogger);
            }

            public void AlterColumn(
              TableType tabType,
              String name,
              String typeDefinition,
              Boolean nullable)
            {
                AlterColumn(tabType, name, typeDefinition, nullable, DBContextLogger.CreateExternalDBContext(null, null));
            }
            /// <summary>
            /// Changes an existing column's definition. A non-nullable result is allowed only on an
            /// empty table, just as for adding a column.
            /// </summary>
            public void AlterColumn(
              TableType tabType,
              String name,
              String typeDefinition,
              Boolean nullable,
              DBContextLogger dbContextLogger)
            {
                string[] sql = AlterColumnSql(tabType, name, typeDefinition, nullable);
                EnsureNullableOrEmpty(tabType, nullable);
                c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(sql, dbContextLogger);
            }

            public void AddColumn(TableType tabType, ColumnType newColumn, string name, int len1, int len2, bool nullable)
            {
                AddColumn(tabType, newColumn, name, len1, len2, nullable, DBContextLogger.CreateExternalDBContext(null, null));
            }
            /// <summary>
            /// Differs from AddNorneniaColumn only in calling AddColumnSql without its trailing
            /// true argument.
            /// </summary>
            public void AddColumn(TableType tabType, ColumnType newColumn, string name, int len1, int len2, bool nullable, DBContextLogger dbContextLogger)
            {
                string[] sql = AddColumnSql(tabType, newColumn, name, len1, len2, nullable);
                EnsureNullableOrEmpty(tabType, nullable);
                c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(sql, dbContextLogger);
            }
            /// <summary>
            /// Nullable columns are always allowed. A non-nullable change is refused with
            /// NorneniaTableNotEmpty as soon as the unversioned table for the type has any row.
            /// Nothing is executed in that case, because callers run their SQL only after this
            /// check passes.
            /// </summary>
            private void EnsureNullableOrEmpty(
              TableType tabType,
              Boolean nullable)
            {
                if (!nullable)
                {
                    // The check always uses the unversioned table, even though the generated SQL
                    // may also touch versioned tables.
                    String tname = GetTableName(tabType, false);
                    if (!c456c4f2986e2f333f39a9d92f5dd750a.TableIsEmptyEx(tname))
                    {
                        throw new NorneniaTableNotEmpty(this, tname);
                    }
                }
            }

            #endregion

            #region "delete columns"

            /// <summary>
            /// Drops a column only when no row holds a value in it; the overload with a logger does
            /// the work.
            /// </summary>
            public void DelColumn(
              TableType tabType,
              String name)
            {
                DelColumn(tabType, name, DBContextLogger.CreateExternalDBContext(null, null));
            }

            public void DelColumn(
             TableType tabType,
             String name,
             DBContextLogger dbContextLogger)
            {
                string tabName = GetTableName(tabType, false);
                // Both branches produce the value that the WHERE clause treats as "no value", and
                // COUNT(column) also ignores NULLs. The query therefore counts rows that really
                // hold data.
                string notZero = !c456c4f2986e2f333f39a9d92f5dd750a.EmptyStringIsNull ? I.en("")
                   : "";
                string cnt = string.Format(I.en("SELECT COUNT({3}) FROM {0} WHERE {1} <> '{2}'"),
                  tabName, name, notZero, name);
                // A column is dropped only when the count query returns 0, meaning no row holds a
                // value in it. Otherwise NorneniaColumnNotEmptyException is thrown and no SQL runs.
                if (Convert.ToInt32(c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteScalar(cnt)) != 0)
                {
                    throw new NorneniaColumnNotEmptyException(this, name);
                }
                // Only reached when the count is 0; the count and the drop are separate calls with
                // no transaction shown around them.
                string[] sql = DelColumnSql(tabType, name);
                c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(sql, dbContextLogger);
            }

            /// <summary>
            /// Converts the in-memory retention definition to its stored form first, so changes
            /// made through RetentionTime are persisted together with the other settings.
            /// </summary>
            public void Save()
            {
                this.c6bf45a5da191a4393bc1490719e14aeb.RetentionTimes = RetentionDefinition.ToConf(cdffe6fb53a73d384a562a3a7dc353828);
                c456c4f2986e2f333f39a9d92f5dd750a.Save();
            }
            #endregion

            #region "unit settings"

            /// <summary>
            /// These settings properties read and write the fields of
            /// c6bf45a5da191a4393bc1490719e14aeb directly; nothing is stored until Save runs.
            /// </summary>
            public int HsmSchemeContent
            {
                get { return c6bf45a5da191a4393bc1490719e14aeb.hsmSchemeForCont; }
                set { c6bf45a5da191a4393bc1490719e14aeb.hsmSchemeForCont = value; }
            }

            public int HsmSchemeExtension
            {
                get { return c6bf45a5da191a4393bc1490719e14aeb.hsmSchemeForExt; }
                set { c6bf45a5da191a4393bc1490719e14aeb.hsmSchemeForExt = value; }
            }

            public int HsmSchemeTemporary
            {
                get { return c6bf45a5da191a4393bc1490719e14aeb.hsmSchemeForTemp; }
                set { c6bf45a5da191a4393bc1490719e14aeb.hsmSchemeForTemp = value; }
            }

            public NorneniaConfigSection.Archive.StorageType FileStorageType
            {
                get { return c6bf45a5da191a4393bc1490719e14aeb.FileStorageType; }
                set { c6bf45a5da191a4393bc1490719e14aeb.FileStorageType = value; }
            }

            public ComponentStatus Status
            {
                get { return c6bf45a5da191a4393bc1490719e14aeb.Status; }
                set { c6bf45a5da191a4393bc1490719e14aeb.Status = value; }
            }

            /// <summary>
            /// ID and Name are read-only here; ID also selects the unit's entry in the factory's
            /// Units map.
            /// </summary>
            public short ID
            {
                get { return c6bf45a5da191a4393bc1490719e14aeb.id; }
            }

            public string Name
            {
                get { return c6bf45a5da191a4393bc1490719e14aeb.name; }
            }

            /// <summary>
            /// Lazily creates an empty RetentionDefinition on first read. Save reads the backing
            /// field, not this property, so a default created here reaches Save only after the
            /// getter has run.
            /// </summary>
            public RetentionDefinition RetentionTime
            {
                get
                {
                    if (cdffe6fb53a73d384a562a3a7dc353828 == null)
                    {
                        cdffe6fb53a73d384a562a3a7dc353828 = new RetentionDefinition();
                    }
                    return cdffe6fb53a73d384a562a3a7dc353828;
                }
                set { cdffe6fb53a73d384a562a3a7dc353828 = value; }
            }

            #endregion

            #region "table meta data" 
            /// <summary>
            /// Matches the column name case-insensitively against the full column list, with system
            /// columns included, so archive columns are found as well.
            /// </summary>
            private Boolean ColumnExists(
              DBAccessRegistry.DBAccessFactory connection,
              String tabName,
              string columnName)
            {
                foreach (Column col in this.ListNorneniaColumns(connection, tabName, true))
                {
                    if (col.colName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// When the column is missing, a single CALL statement is formatted from the table
            /// name, column size and the VARCHAR type and then executed. True reports that a
            /// statement was issued; an existing column returns false and nothing runs.
            /// </summary>
            private bool EnsureTableColumn(
              DBAccessRegistry.DBAccessFactory connection,
              String tabName,
              String columnName,
              String columnSize,
              DBContextLogger dbContextLogger)
            {
                if (!(this.ColumnExists(connection, tabName, columnName)))
                {
                    
                    string cv = string.Format(I.en("CALL {1}.ADD_COLUMN('{0}', '{2}', '{3}');"),
                      tabName, columnName, columnSize, I.en("VARCHAR"));
                    c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(cv, dbContextLogger);
                    return true;
                }
                return false;
            }

            public string GetTableName(TableType tab)
            {
                return GetTableName(tab, false);
            }
            /// <summary>
            /// Maps a table type to its physical name. Info has only one table and ignores
            /// versioned. None, Description and any unlisted value fall back to the description
            /// table; for example, (Content, true) returns names.ContV.
            /// </summary>
            public string GetTableName(
              TableType tab,
              Boolean versioned)
            {
                TableNames names = GetTableNames();
                switch (tab)
                {
                    case TableType.Content:
                        return (!versioned) ? names.Cont : names.ContV;
                    case TableType.Extension:
                        return (!versioned) ? names.Ext : names.ExtV;
                    case TableType.Info:
                        return names.Info;
                    case TableType.None:
                    case TableType.Description:
                    default:
                        return (!versioned) ? names.Desc : names.DescV;
                }
            }
            /// <summary>
            /// Prefers the names registered in the factory for this unit's id. Otherwise it returns
            /// a new default set derived from the upper-cased unit name and the factory schema.
            /// That default object is rebuilt on each call, so changes to it are not kept.
            /// </summary>
            public TableNames GetTableNames()
            {
                if (HasTableNames)
                    return
                        c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory.Units[
                            (int)c6bf45a5da191a4393bc1490719e14aeb.id].TableNames;
                else
                {
                    TableNames names = new TableNames();
                    names.SetToDefault(c6bf45a5da191a4393bc1490719e14aeb.name.ToUpper(), c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory.Schema);
                    return names;
                }
            }
            /// <summary>
            /// True when the factory's Units map has an entry keyed by this unit's id;
            /// GetTableNames relies on this to index Units safely.
            /// </summary>
            internal bool HasTableNames
            {
                get { return c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory.Units.ContainsKey((int)c6bf45a5da191a4393bc1490719e14aeb.id); }
            }
            #endregion

            #region Create or Update Arvchive
            private bool HasColumn(string name, Column[] columns)
            {
                foreach (Column col in columns)
                {
                    if (string.Equals(col.colName, name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns the given flag when the named column exists and UnitCreationOptions.normal
            /// otherwise, so results can be OR-ed together.
            /// </summary>
            private UnitCreationOptions HasColumn(string name, Column[] columns, UnitCreationOptions feature)
            {
                if (HasColumn(name, columns))
                {
                    return feature;
                }
                return UnitCreationOptions.normal;
            }

            /// <summary>
            /// Returns the flag only when every listed name is present; one missing name yields
            /// UnitCreationOptions.normal.
            /// </summary>
            private UnitCreationOptions HasAllColumns(Column[] columns, UnitCreationOptions feature, params string[] names)
            {
                foreach (string col in names)
                {
                    if (!HasColumn(col, columns))
                    {
                        return UnitCreationOptions.normal;
                    }
                }
                return feature;
            }

            /// <summary>
            /// Derives the unit's feature flags from which marker columns exist, reading the
            /// description and content column lists once each, with system columns included. For
            /// example, a content table with THUMBNAIL and a description table with ERPCODE gives
            /// Thumbnails | SAP, plus whatever the other checks contribute.
            /// </summary>
            public UnitCreationOptions Features
            {
                get
                {
                    UnitCreationOptions features = 0;
                    Column[] descColumns = ListColumns(TableType.Description, true);
                    Column[] contColumns = ListColumns(TableType.Content, true);
                    return features |
                      HasColumn(I.en("THUMBNAIL"), contColumns, UnitCreationOptions.Thumbnails) |
                      HasColumn(I.en("EFORMS"), contColumns, UnitCreationOptions.EForms) |
                      HasColumn(I.en("ERPCODE"), descColumns, UnitCreationOptions.SAP) |
                      HasColumn(I.en("PROOFINFO"), descColumns, UnitCreationOptions.SAP_ERPatNORNENIA_Only) |
                      HasColumn(I.en("MIMETYPE"), descColumns, UnitCreationOptions.NORNENIA4_Basic) |
                      HasColumn(I.en("NORNENIA_FILENAME"), contColumns, UnitCreationOptions.NorneniaLocalStorage) |
                      HasColumn(I.en("DOCHASH"), descColumns, UnitCreationOptions.DocHash) |
                      HasColumn(I.en("NORNENIA_FILESTORE_TIME"), contColumns, UnitCreationOptions.HybridStore) |
                      HasColumn(I.en("STORE_AS_BLOB_IDX"), contColumns, UnitCreationOptions.AttachmentSplit) |

                      HasAllColumns(descColumns, UnitCreationOptions.cyroRelFlatAU,
                      I.en("445374FC98C143E8A1CC6B620C061AC3"))
                      ;
                }
            }
            /// <summary>
            /// Adds a feature without a caller-supplied logging context; the overload taking a
            /// DBContextLogger does the work.
            /// </summary>
            public void AddFeature(UnitCreationOptions feature)
            {
                AddFeature(feature, DBContextLogger.CreateExternalDBContext(null, null));
            }
            #endregion
        }
    }
}
