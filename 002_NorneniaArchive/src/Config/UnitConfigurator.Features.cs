/*
 * Adds optional features to an archive unit whose tables already exist, by turning each feature
 * value into schema changes on its description, content and related tables. AddFeature checks the
 * value against each feature case in turn. Some cases hand the work to Create_DescTable_AU or
 * AddNewColumn, while others collect SQL strings into a list and pass them as one batch to
 * SqlExecuteNonQuery on c456c4f2986e2f333f39a9d92f5dd750a. Several cases first read a table's
 * current columns and queue a column only when ColumnMissing reports it absent, so applying a
 * feature again skips columns already present. OptionalTokenReplacer is a small helper that swaps
 * one token in a text for one of two strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;
using Nornenia.Archive.Config;

namespace Nornenia.Archive.Config
{
    public partial class UnitConfigurator : MarshalByRefObject
    {
        internal partial class cd896da54cbbcd510c2c0416213e2605f : IUnitConfig
        {
            /// <summary>
            /// Applies one optional feature to the unit's existing tables. Each branch compares
            /// against the single value passed in, and SAP_ERPatNORNENIA and SAP_ERPatNORNENIA_Only
            /// share one branch. A value that matches no branch changes nothing.
            /// </summary>
            public void AddFeature(UnitCreationOptions feature, DBContextLogger dbContextLogger)
            {
                // Each of the three cases below passes a table type, two statement templates from
                // DBAccess.TableNameSQL, true and the logger to Create_DescTable_AU; nothing is
                // queued in this method for them.
                if (feature == UnitCreationOptions.NORNENIA4_Basic)
                    Create_DescTable_AU(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_NORNENIA4, true, dbContextLogger);
                // The same template constant fills both template slots for this feature.
                if (feature == UnitCreationOptions.cyroRelFlatAU)
                    Create_DescTable_AU(TableType.Description, DBAccess.TableNameSQL.cyroRelFlat_DescrATable_UAU, DBAccess.TableNameSQL.cyroRelFlat_DescrATable_UAU, true, dbContextLogger);
                // Of these three cases, only Thumbnails targets TableType.Content rather than
                // TableType.Description.
                if (feature == UnitCreationOptions.Thumbnails)
                    Create_DescTable_AU(TableType.Content, DBAccess.TableNameSQL.CONTROLCTABLE_UAU_NORNENIA4Thumbnails, DBAccess.TableNameSQL.CONTROLCTABLE_UAU_NORNENIA4Thumbnails_Index, true, dbContextLogger);

                if (feature == UnitCreationOptions.EForms)
                {
                    // Both calls return statements rather than run them, and the two true flags
                    // are passed through unchanged.
                    var execEformsCt = Create_Content_Tables_Indexes(TableType.Content, DBAccess.TableNameSQL.CONTROLCTABLE_UAU, DBAccess.TableNameSQL.CONTROLCTABLE_UAU_NORNENIA4eforms, true, true);
                    var execEformCaCt = Create_Content_Tables_Indexes(TableType.Content, DBAccess.TableNameSQL.CONTROLCACTABLE_UAU, DBAccess.TableNameSQL.CONTROLCACTABLE_UAU_NORNENIA4eforms, true, true);
                    // The content table's statements go first and the CA table's follow, and the
                    // merged list goes to SqlExecuteNonQuery in one call.
                    var executeSql = new List<string>();
                    executeSql.AddRange(execEformsCt);
                    executeSql.AddRange(execEformCaCt);

                    c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(executeSql.ToArray(), dbContextLogger);
                }

                if (feature == UnitCreationOptions.SAP)
                {
                    // GetTableNames supplies the unit's concrete table names; this case uses Desc
                    // and Cont.
                    TableNames tn = GetTableNames();

                    string schema;
                    string tabname;

                    // The split result is not checked. Schema and tabname become the {0} and {1}
                    // arguments of the string.Format calls below.
                    bool rs = DBAccess.SplitObjectName(tn.Desc, out schema, out tabname);

                    string contTab;
                    // This second split writes into the same schema variable. From here on, schema
                    // comes from the content table name while tabname stays the description
                    // table's.
                    bool cs = DBAccess.SplitObjectName(tn.Cont, out schema, out contTab);

                    List<string> sql = new List<string>();

                    // Both column lists are read once, before anything is queued. Every
                    // ColumnMissing test below therefore sees the tables as they were when the
                    // feature was requested, and nothing runs until the single batch at the end.
                    List<ColumnInfo> ctCols = Create_Indexes_Columns(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.Desc, true);
                    List<ColumnInfo> contCols = Create_Indexes_Columns(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.Cont, true);

                    // Each check appends the statements from Create_Tables_Indexes_Columns only
                    // when the column is absent. For example, if the description table already has
                    // ContextStatus but lacks Flags, the ContextStatus block is skipped and the
                    // Flags statements are queued.
                    if (UnitConfigurator.ColumnMissing(ctCols, "ContextStatus"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "ContextStatus", true));

                        // The extra ContextStatus statement depends on the database: Oracle uses
                        // the T template and every other database the U template. Both are
                        // formatted with schema and tabname and passed through
                        // ReplaceOptionalScheme.
                        if (c456c4f2986e2f333f39a9d92f5dd750a.IsOracle)
                            sql.Add(c456c4f2986e2f333f39a9d92f5dd750a.ReplaceOptionalScheme(string.Format(DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatusT, schema, tabname)));
                        else
                            sql.Add(c456c4f2986e2f333f39a9d92f5dd750a.ReplaceOptionalScheme(string.Format(DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatusU, schema, tabname)));
                    }

                    if (UnitConfigurator.ColumnMissing(ctCols, "DocumentStatus"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "DocumentStatus", true));
                    }

                    if (UnitConfigurator.ColumnMissing(ctCols, "DocumentLocation"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "DocumentLocation", true));
                    }

                    if (UnitConfigurator.ColumnMissing(ctCols, "Flags"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "Flags", true));
                    }

                    if (UnitConfigurator.ColumnMissing(ctCols, "ObjectType"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "ObjectType", true));
                        // Some columns get one extra formatted statement, queued right after that
                        // column's own statements.
                        sql.Add(c456c4f2986e2f333f39a9d92f5dd750a.ReplaceOptionalScheme(string.Format(DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPObjectType1, schema, tabname)));
                    }

                    if (UnitConfigurator.ColumnMissing(ctCols, "GUID"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU, "GUID", true));
                        sql.Add(c456c4f2986e2f333f39a9d92f5dd750a.ReplaceOptionalScheme(string.Format(DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPGUID1, schema, tabname)));
                    }

                    if (UnitConfigurator.ColumnMissing(ctCols, "ApplicationDocumentType"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU, "ApplicationDocumentType", true));
                        sql.Add(c456c4f2986e2f333f39a9d92f5dd750a.ReplaceOptionalScheme(string.Format(DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPADocumentType1, schema, tabname)));
                    }

                    // From here the checks use contCols and TableType.Content, so they cover the
                    // content table's columns.
                    if (UnitConfigurator.ColumnMissing(contCols, "ELD_CNTNT_REP"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Content, DBAccess.TableNameSQL.CONTROLCTABLE_UAU_SAPELD_CNTNT_REP, "ELD_CNTNT_REP", true));
                    }

                    if (UnitConfigurator.ColumnMissing(contCols, "ELD_CNTNT_FIELD"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Content, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "ELD_CNTNT_FIELD", true));
                    }

                    if (UnitConfigurator.ColumnMissing(contCols, "ELD_CNTNT_XML"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Content, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "ELD_CNTNT_XML", true));
                    }

                    if (UnitConfigurator.ColumnMissing(contCols, "ELD_CNTNT_RAW"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Content, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "ELD_CNTNT_RAW", true));
                    }

                    if (UnitConfigurator.ColumnMissing(contCols, "ELD_CNTNT_WFL"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Content, DBAccess.TableNameSQL.CONTROLCTABLE_UAU_SAPELD_CNTNT_REP, "ELD_CNTNT_WFL", true));
                    }

                    // The EID combines the global location ID, the archive config id and the id of
                    // c6bf45a5da191a4393bc1490719e14aeb. Only its Prefix() is used, as input to
                    // the site statement for the description table.
                    EID PAMEID = new EID(c456c4f2986e2f333f39a9d92f5dd750a.m_GlobalConfig.LocationID, c456c4f2986e2f333f39a9d92f5dd750a.m_ArchiveConfig.id, c6bf45a5da191a4393bc1490719e14aeb.id);

                    // The site statements are queued on every call, whether or not any column was
                    // missing, so they are sent even when the column checks queue nothing.
                    sql.Add(UnitConfigurator.Create_DescTable_AU_SITE(c456c4f2986e2f333f39a9d92f5dd750a.m_ArchiveConfig.dbType, tn.Desc, PAMEID.Prefix()));

                    sql.AddRange(UnitConfigurator.Create_Content_Tables_Indexes_SITE(c456c4f2986e2f333f39a9d92f5dd750a.m_ArchiveConfig.dbType, tn.Cont));

                    // The whole list is handed over at once, with column statements first and site
                    // statements last.
                    c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(sql.ToArray(), dbContextLogger);
                }

                // Both ERP values take this path. It touches only the description table and,
                // unlike the SAP case, adds no site statements.
                if (feature == UnitCreationOptions.SAP_ERPatNORNENIA || feature == UnitCreationOptions.SAP_ERPatNORNENIA_Only)
                {
                    // GetTableName resolves only the description table name; this case never reads
                    // the content table.
                    string descTable = GetTableName(TableType.Description);

                    string schema;
                    string tabname;

                    bool rs = DBAccess.SplitObjectName(descTable, out schema, out tabname);

                    List<string> sql = new List<string>();

                    // As in the SAP case, the column list is read once before anything is queued.
                    List<ColumnInfo> ctCols = Create_Indexes_Columns(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, descTable, true);

                    if (UnitConfigurator.ColumnMissing(ctCols, "GUID"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "GUID", true));
                    }
                    if (UnitConfigurator.ColumnMissing(ctCols, "ObjectType"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "ObjectType", true));
                    }

                    if (UnitConfigurator.ColumnMissing(ctCols, "Flags"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "Flags", true));
                    }

                    if (UnitConfigurator.ColumnMissing(ctCols, "SAPContextStatus"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "SAPContextStatus", true));
                    }

                    if (UnitConfigurator.ColumnMissing(ctCols, "SAPDocumentStatus"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus, "SAPDocumentStatus", true));
                    }

                    // ApplicationDocumentType is the only column in this case with an extra
                    // statement. It is formatted with the description table's schema and name,
                    // passed through ReplaceOptionalScheme and queued after the column statements.
                    if (UnitConfigurator.ColumnMissing(ctCols, "ApplicationDocumentType"))
                    {
                        sql.AddRange(Create_Tables_Indexes_Columns(TableType.Description, DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPDocumentLocation, "ApplicationDocumentType", true));

                        string appDocType = string.Format(DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPADocumentType, schema, tabname);

                        appDocType = c456c4f2986e2f333f39a9d92f5dd750a.ReplaceOptionalScheme(appDocType);

                        sql.Add(appDocType);
                    }

                    // The batch is passed on even when no column was missing; in that case the
                    // array is empty.
                    c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(sql.ToArray(), dbContextLogger);
                }

                // Unlike the batch cases, each AddNewColumn call below receives the table name,
                // the column template, m_ls_func and the logger on its own. Columns are therefore
                // handled table by table rather than in one collected batch.
                if (feature == UnitCreationOptions.NorneniaLocalStorage)
                {
                    TableNames tn = GetTableNames();

                    // m_ls_func is the ADDFUNC template after ReplaceSQL. The same value is passed
                    // to all eight AddNewColumn calls in this case.
                    string m_ls_func = c456c4f2986e2f333f39a9d92f5dd750a.ReplaceSQL(DBAccess.TableNameSQL.CONTROLCTABLE_LS_ADDFUNC);
                    c456c4f2986e2f333f39a9d92f5dd750a.ReplaceSQL(DBAccess.TableNameSQL.CONTROLDESCRTABLE_UAU_SAPContextStatus);
                    // The field column is added to Cont, ContV, Ext and ExtV, in that order.
                    bool m1 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.Cont, DBAccess.TableNameSQL.CONTROLCTABLE_LS_FIELD, m_ls_func, dbContextLogger);
                    bool m2 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.ContV, DBAccess.TableNameSQL.CONTROLCTABLE_LS_FIELD, m_ls_func, dbContextLogger);
                    bool m3 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.Ext, DBAccess.TableNameSQL.CONTROLCTABLE_LS_FIELD, m_ls_func, dbContextLogger);
                    bool m4 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.ExtV, DBAccess.TableNameSQL.CONTROLCTABLE_LS_FIELD, m_ls_func, dbContextLogger);

                    // The ACTIV column then goes to the same four tables, in the same order.
                    bool a1 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.Cont, DBAccess.TableNameSQL.CONTROLCTABLE_LS_ACTIV, m_ls_func, dbContextLogger);
                    bool a2 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.ContV, DBAccess.TableNameSQL.CONTROLCTABLE_LS_ACTIV, m_ls_func, dbContextLogger);
                    AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.Ext, DBAccess.TableNameSQL.CONTROLCTABLE_LS_ACTIV, m_ls_func, dbContextLogger);
                    AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.ExtV, DBAccess.TableNameSQL.CONTROLCTABLE_LS_ACTIV, m_ls_func, dbContextLogger);
                }
                if (feature == UnitCreationOptions.DocHash)
                {
                    TableNames tn = GetTableNames();

                    // Here m_ls_func is the CA table template after ReplaceSQL, and each
                    // AddNewColumn call in this case receives it.
                    string m_ls_func = c456c4f2986e2f333f39a9d92f5dd750a.ReplaceSQL(DBAccess.TableNameSQL.CONTROLCACTABLE_UAU);

                    c456c4f2986e2f333f39a9d92f5dd750a.ReplaceSQL(DBAccess.TableNameSQL.CONTROLCACTABLE_UAU);

                    string schema;
                    string tabname;

                    // The description table is split so that its schema and name can fill the
                    // follow-up enum statements.
                    bool rs = DBAccess.SplitObjectName(tn.Desc, out schema, out tabname);

                    // The ALGO enum statement is sent only when AddNewColumn returns true for the
                    // description table; on false, no enum statement is sent.
                    if (AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.Desc, DBAccess.TableNameSQL.CONTROLDESCRTABLE_DH_ALGO, m_ls_func, dbContextLogger))
                    {
                        string sql = string.Format(DBAccess.TableNameSQL.CONTROLDESCRTABLE_DH_ALGOENUM, schema, tabname);

                        sql = c456c4f2986e2f333f39a9d92f5dd750a.ReplaceOptionalScheme(sql);

                        c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(sql, dbContextLogger);
                    }

                    // The V description table gets the same column but no follow-up statement.
                    AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.DescV, DBAccess.TableNameSQL.CONTROLDESCRTABLE_DH_ALGO, m_ls_func, dbContextLogger);

                    // The HASH column follows the ALGO pattern: its enum statement is sent only
                    // after a true result on Desc, and then the bare column is added to DescV.
                    if (AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.Desc, DBAccess.TableNameSQL.CONTROLDESCRTABLE_DH_HASH, m_ls_func, dbContextLogger))
                    {
                        string sql = string.Format(DBAccess.TableNameSQL.CONTROLDESCRTABLE_DH_HASHENUM, schema, tabname);

                        sql = c456c4f2986e2f333f39a9d92f5dd750a.ReplaceOptionalScheme(sql);

                        c456c4f2986e2f333f39a9d92f5dd750a.SqlExecuteNonQuery(sql, dbContextLogger);
                    }

                    AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.DescV, DBAccess.TableNameSQL.CONTROLDESCRTABLE_DH_HASH, m_ls_func, dbContextLogger);
                }
                // HybridStore adds the THSTX column to Cont, ContV, Ext and ExtV, passing the THS
                // template after ReplaceSQL as the third argument.
                if (feature == UnitCreationOptions.HybridStore)
                {
                    TableNames tn = GetTableNames();

                    string sql = c456c4f2986e2f333f39a9d92f5dd750a.ReplaceSQL(DBAccess.TableNameSQL.CONTROLCTABLE_UAU_NORNENIA4THS);

                    bool m1 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.Cont, DBAccess.TableNameSQL.CONTROLCTABLE_UAU_NORNENIA4THSTX, sql, dbContextLogger);
                    bool m2 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.ContV, DBAccess.TableNameSQL.CONTROLCTABLE_UAU_NORNENIA4THSTX, sql, dbContextLogger);
                    bool m3 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.Ext, DBAccess.TableNameSQL.CONTROLCTABLE_UAU_NORNENIA4THSTX, sql, dbContextLogger);
                    bool m4 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.ExtV, DBAccess.TableNameSQL.CONTROLCTABLE_UAU_NORNENIA4THSTX, sql, dbContextLogger);
                }
                // AttachmentSplit touches only Cont and ContV, not the Ext tables. It adds the
                // QXML column with the content table template after ReplaceSQL.
                if (feature == UnitCreationOptions.AttachmentSplit)
                {
                    TableNames tn = GetTableNames();

                    string sql = c456c4f2986e2f333f39a9d92f5dd750a.ReplaceSQL(DBAccess.TableNameSQL.CONTROLCTABLE_UAU);

                    bool m1 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.Cont, DBAccess.TableNameSQL.CONTROLCTABLE_UAU_NORNENIA4QXML, sql, dbContextLogger);
                    bool m2 = AddNewColumn(c456c4f2986e2f333f39a9d92f5dd750a.DBAccessFactory, tn.ContV, DBAccess.TableNameSQL.CONTROLCTABLE_UAU_NORNENIA4QXML, sql, dbContextLogger);
                }
            }
        }

        /// <summary>
        /// Holds one token and two replacement strings, and Apply swaps every occurrence of the
        /// token for one of them. For example, with token "X", falseValue "N" and trueValue "Y",
        /// Apply("aXb", true) gives "aYb" and Apply("aXb", false) gives "aNb".
        /// </summary>
        private class OptionalTokenReplacer
        {
            /// <summary>
            /// The text Apply searches for. string.Replace throws if it is null or empty, and the
            /// constructor does not check it.
            /// </summary>
            private string token;

            /// <summary>
            /// Inserted in place of the token when Apply is called with false.
            /// </summary>
            private string falseValue;

            /// <summary>
            /// Inserted in place of the token when Apply is called with true.
            /// </summary>
            private string trueValue;

            /// <summary>
            /// Stores the three values as given, with no checks.
            /// </summary>
            public OptionalTokenReplacer(string token, string falseValue, string trueValue)
            {
                this.token = token;
                this.falseValue = falseValue;
                this.trueValue = trueValue;
            }

            public string Apply(string text, bool useTrueValue)
            {
                // string.Replace replaces every occurrence and returns a new string. A null text
                // throws NullReferenceException, and a null replacement value removes the token.
                return text.Replace(token, useTrueValue ? trueValue : falseValue);
            }
        }
    }
}
