/*
 * Prepares per-reference table metadata after an archive import. EditAttachmentInfo goes through
 * each master table in a query's table map and runs the post-import step. For each document
 * reference, it finds the super-document table that the master table names and reads the
 * description, content and extension table names from it. It then probes those tables' columns
 * with TryFilterExistingColumns and GetAllColumnType, and turns the results into comma-separated
 * select lists and feature flags on the reference. FillDesc later uses such type maps to give
 * untyped description values a CLR type. All work for one master table shares one connection and
 * transaction and, on the logging path, one script record that is committed or marked failed.
 */
using Nornenia.Archive.API;
using System.ServiceModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel.Channels;
using Nornenia.DB.DBAccess;
using System.Data;
using PAMSERVUTILLib;
using Nornenia.Utils;
using System.Web.Services.Protocols;
using Nornenia.Production.PipeMethodCalls;
using System.Runtime.Remoting;
using log4net;

namespace Nornenia.Archive
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Nornenia.Locking;
    using Nornenia.Audit;
    using Nornenia.DB;
    using Nornenia.DB.DBAccess;
    using System.Data;
    using Nornenia.Archive.API;
    using Nornenia.Archive;
    using System.IO.Compression;
    using Nornenia.Utils;

    using System.ServiceModel.Channels;

    using System.Web.Services.Protocols;
    using Nornenia.Match;
    using Nornenia.Production.PipeMethodCalls;

    using System.Runtime.Remoting.Lifetime;
    using System.Runtime.Remoting.Services;
    using log4net;

    public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
    {
        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {
            /// <summary>
            /// Returns the DbType of each table column whose upper-cased name equals a name of enum
            /// T, keyed by the parsed enum value. Columns not in T are left out, and members of T
            /// that the table lacks are simply absent from the result. T must be an enum because
            /// Enum.GetNames and Enum.Parse are called on it. Two columns that upper-case to the
            /// same name would make Dictionary.Add throw.
            /// </summary>
            static internal Dictionary<T, DbType> GetAllColumnType<T>(string schemaQualifiedTableName, NorneniaDBConnection conn, IDbTransaction trans)
            {
                _log.InfoFormat("GetAllColumnType: {0}", schemaQualifiedTableName);
                var result = new Dictionary<T, DbType>();
                var allColumns = Enum.GetNames(typeof(T));
                using (var schemaCmd = conn.CreateCommand(trans))
                using (var cmd = conn.CreateCommand(trans))
                {
                    // Splits the qualified name into schema and table parts, which are upper-cased
                    // below before being bound as parameters.
                    bool hasSchemaObject = DBAccess.SplitObjectName(schemaQualifiedTableName, out string schemaName, out string tableName);
                    // The schema lookup differs by provider: SQL Server checks sys.schemas by
                    // schema name, and Oracle checks ALL_TAB_COLUMNS by owner and table. Both bind
                    // two parameters, though the SQL Server text refers only to the first.
                    if (conn.IsMSSQL)
                    {
                        cmd.FormatCommandText(
                               @"SELECT name FROM sys.schemas WHERE name = {0}",
                               cmd.AddParameterIn("missing_schema", DbType.String, schemaName.ToUpper()),
                               cmd.AddParameterIn("NEW_SCHEMA_NAME", DbType.String, tableName.ToUpper()));
                    }
                    else if (conn.IsOracle)
                    {
                        cmd.FormatCommandText(
                                 @"SELECT DISTINCT OWNER FROM ALL_TAB_COLUMNS WHERE OWNER = {0} AND TABLE_NAME = {1}",
                                 cmd.AddParameterIn("missing_schema", DbType.String, schemaName.ToUpper()),
                                 cmd.AddParameterIn("NEW_SCHEMA_NAME", DbType.String, tableName.ToUpper()));
                    }

                    // Collects the schema or owner names returned by the lookup; because Oracle
                    // filters on a single owner with DISTINCT, at most one row comes back there.
                    List<string> schemaList = new List<string>();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            schemaList.Add(reader.GetString(0));
                        }
                    }

                    string schemaListSql;
                    // An empty lookup is logged and recorded as the literal NULL; otherwise the
                    // names are joined with ", ", so a single owner gives just that name.
                    if (schemaList.Count == 0)
                    {
                        _log.InfoFormat("All table schemas does not exists: {0}", schemaQualifiedTableName);
                        schemaListSql = "NULL";
                    }
                    else
                    {
                        schemaListSql = string.Join(", ", schemaList);
                    }

                    // The qualified name is used as given, and this statement is still sent when
                    // no schema rows were found; its failure propagates to the caller. The
                    // predicate "where 1= 0" returns no rows, and with SchemaOnly only column
                    // metadata is read.
                    schemaCmd.CommandText = @"select * from " + schemaQualifiedTableName + @" where 1= 0";

                    using (var reader = schemaCmd.ExecuteReader(CommandBehavior.SchemaOnly))
                    {
                        var schema = reader.GetSchemaTable();
                        var transToIndex = new NameCollection<QueryInfo.TableInfo.ColumnInfoData>(reader.FieldCount);
                        // Walks the result columns by ordinal; row i of the schema table describes
                        // column i, which is why the same index serves both.
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            var name = reader.GetName(i).ToUpper();
                            // Array.IndexOf compares exactly and the reader name was upper-cased,
                            // so a column named docpage becomes DOCPAGE and matches only an enum
                            // member spelled DOCPAGE.
                            var index = Array.IndexOf(allColumns, name);
                            if (index >= 0)
                            {
                                // The provider type code is read from the schema table's
                                // ProviderType column for the same ordinal and mapped through
                                // the command's provider to a DbType.
                                var dbType = schemaCmd.DBTypeFromProvider(Convert.ToInt32(schema.Rows[i]["ProviderType"]));
                                result.Add((T)Enum.Parse(typeof(T), allColumns[index]), dbType);
                                // The CLR field type is read only for the log line that follows,
                                // which prints it beside the mapped DbType.
                                var type = reader.GetFieldType(i).ToString();

                                _log.InfoFormat("TableColumn: {0}\\{1} - {2}: \"{3}\" \"{4}\"", schemaQualifiedTableName, name, "found different type from provider", dbType.ToString(), type);
                            }
                        }
                        _log.InfoFormat("GetAllColumnType: [{0}] EXIT", schemaQualifiedTableName);
                        return result;
                    }
                }
            }
            /// <summary>
            /// Runs the full attachment setup with value updates enabled; connection and
            /// transaction default to null.
            /// </summary>
            static internal void EditAttachmentInfo(QueryInfo data, NorneniaDBConnection conn = null, IDbTransaction trans = null)
            {
                EditAttachmentInfo(data, false, conn, trans);
            }
            /// <summary>
            /// For each master table, runs the post-import step and then resolves each document
            /// reference's table names and the columns those tables carry. With ignoreValueUpdate,
            /// processing stops once the names are set, and the column maps, type maps, select
            /// lists and flags are left untouched. Failures in the per-reference name lookup are
            /// logged and replaced by defaults, while failures in the later column probing abort
            /// the whole call.
            /// </summary>
            static internal void EditAttachmentInfo(QueryInfo data, bool ignoreValueUpdate, NorneniaDBConnection conn=null, IDbTransaction trans=null)
            {
                var tables = data.TableMap;
                bool isTest = data.IsTest;
                // One query scope is created per call and handed to every logger context, so all
                // master tables share it.
                var queryScope = data.CreateNewQueryScope();
                // Candidate column names for the description and content tables, passed to
                // TryFilterExistingColumns below.
                var allDocField = Enum.GetNames(typeof(ValidColumnNames.DocField.Exclude));
                var allContField = Enum.GetNames(typeof(ValidColumnNames.ContField.Exclude));

                foreach (var masterTable in tables.Values)
                {
                    var conn_ = conn as DBConnectionLogger;
                    // A null connection or a logging connection selects the logger context with
                    // its script record; any other connection uses a plain context. Exactly one of
                    // masterContext and context is non-null, which every later
                    // "masterContext?.Connection ?? context.Connection" relies on.
                    var useMultipleScriptLogger = conn == null || conn_ != null;

                    using (var masterContext = useMultipleScriptLogger ? ArchiveDBContexts.CreateLoggerContext(conn_, trans, false, masterTable, queryScope) : null)
                    using (var context = !useMultipleScriptLogger ? ArchiveDBContexts.CreateContext(conn, trans, false, masterTable) : null)
                    using (var scripLogger = masterContext?.Connection.Factory.BeginScript(ScriptType.Other))
                    {
                        try
                        {
                            // The post-import step runs before any reference is inspected, on the
                            // same connection and transaction.
                            if (useMultipleScriptLogger)
                                PostImportArchiveTable(masterTable, masterContext);
                            else
                                PostImportArchiveTable(masterTable, context.Connection, context.Transaction);

                            foreach (var tableRef in masterTable.DocIdToInfo.Values)
                            {
                                _log.InfoFormat("Update Attachment information: {0}.{1}", masterTable.name, tableRef.name);
                                // Each reference gets its own command, and the using block
                                // disposes it even when the loop continues early.
                                var command = masterContext?.Connection.CreateCommand(masterContext.Transaction) ?? context.Connection.CreateCommand(context.Transaction);
                                using (command)
                                {
                                    try
                                    {
                                        // One docid parameter is bound once and reused by both
                                        // statements on this command.
                                        var docUID = command.CreateParameter(command.BuildParamName("docid"), DbType.Int32, ParameterDirection.Input, tableRef.docUID);
                                        command.CommandText = string.Format(
                                            "SELECT SuperDocumentID FROM {0} WHERE DocUID = {1}",
                                            masterTable.docidName,
                                            command.BuildParamName("docid"));
                                        command.AddParameter(docUID);

                                        // A null scalar means the master table gave nothing for
                                        // this DocUID, so the reference falls back to default
                                        // names built from its own name and the master table's doc
                                        // id table.
                                        object superDocidObject = command.ExecuteScalar();
                                        if (superDocidObject == null)
                                        {
                                            _log.Info($"Table: [{masterTable.ToString()}] Record: [{tableRef.ToString()}] Message: [No data. SuperDocidObject is null.]");
                                            tableRef.docField.SetToDefault(tableRef.name, masterTable.docidName);
                                        }
                                        else
                                        {
                                            // The returned value is placed directly into the next
                                            // statement as its table name. The description,
                                            // content and extension names read from that row, plus
                                            // the description _V name, are used below as table
                                            // names themselves.
                                            var quertClause = superDocidObject.ToString();
                                            command.CommandText = string.Format(@"SELECT DESCRIPTION, CONTENT, EXTENSION, DESCRIPTION_V, CONTENT_V, EXTENSION_V, INFO FROM {0} WHERE DocUID = {1}", quertClause, command.BuildParamName("docid"));
                                            // Reassigning the value keeps the parameter bound to
                                            // the same DocUID for the second statement.
                                            docUID.Value = tableRef.docUID;
                                            using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
                                            {
                                                // Only the first row is read; a NULL in any of the
                                                // seven columns makes GetString throw, which lands
                                                // in the catch below and resets the defaults.
                                                if (reader.Read())
                                                {
                                                    tableRef.docField.Desc = reader.GetString(0);
                                                    tableRef.docField.Cont = reader.GetString(1);
                                                    tableRef.docField.Ext = reader.GetString(2);
                                                    tableRef.docField.DescV = reader.GetString(3);
                                                    tableRef.docField.ContV = reader.GetString(4);
                                                    tableRef.docField.ExtV = reader.GetString(5);
                                                    tableRef.docField.Info = reader.GetString(6);
                                                }
                                                else
                                                {
                                                    _log.InfoFormat("Table: [{0}] Record: [{1}] Failed to perform post import tasks.", masterTable.ToString(), tableRef.ToString());
                                                    tableRef.docField.SetToDefault(tableRef.name, masterTable.docidName);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The failure is logged at Info level and swallowed, so
                                        // the remaining references of this master table are still
                                        // processed.
                                        _log.Info($"Table: [{masterTable.ToString()}] Record: [{tableRef.ToString()}] Failed to perform post import tasks.", ex);
                                        tableRef.docField.SetToDefault(tableRef.name, masterTable.docidName);
                                    }
                                    // With ignoreValueUpdate the loop moves to the next reference
                                    // here, after the table names are set but before any column is
                                    // probed.
                                    if (ignoreValueUpdate)
                                        continue;

                                    // Fills docMap and docNameToType from the DocField Exclude
                                    // names found on the description table; the left output is
                                    // checked below for FILENAME.
                                    TryFilterExistingColumns(tableRef.docField.Desc, masterContext?.Connection ?? context.Connection, useMultipleScriptLogger ? masterContext.Transaction : context.Transaction, allDocField, out tableRef.docMap, out tableRef.docNameToType, out var left);
                                    // When FILENAME is in left, a string FILENAME column is
                                    // ensured on both the description table and its _V table. The
                                    // follow-up UPDATE runs only when the description table
                                    // actually gained the column.
                                    if (left.Contains("FILENAME"))
                                    {
                                        var fileNameConn = masterContext?.Connection ?? context.Connection;
                                        var varcharType = fileNameConn.GetColumnInfo("FILENAME", SimpleDbType.String, 0, true);
                                            bool descAdded = fileNameConn.EnsureTableColum(null, tableRef.docField.Desc, varcharType);
                                            bool descvAdded = fileNameConn.EnsureTableColum(null, tableRef.docField.DescV, varcharType);
                                        if (descAdded)
                                        {
                                            string sql;
                                            // The Oracle form quotes the whole description name as
                                            // one identifier. The SQL Server form takes the part
                                            // after the first dot, so the name must contain a dot
                                            // or Split(...)[1] throws.
                                            if (fileNameConn.IsOracle)
                                                sql = string.Format(@"UPDATE ""{0}"" d SET FILENAME = (select FILENAME from ""{0}"" dd where d.DOCUMENTID = dd.DOCUMENTID AND d.DOCPAGE = dd.DOCPAGE)", tableRef.docField.Desc);
                                            else
                                                sql = string.Format(@"UPDATE d SET FILENAME = (select FILENAME from [{0}] dd where d.DOCUMENTID = dd.DOCUMENTID AND d.DOCPAGE = dd.DOCPAGE)", tableRef.docField.Desc.Split('.')[1], tableRef.docField.Desc);
                                            var query = fileNameConn.ExecuteNonQuery(null, sql);
                                        }
                                    }

                                    // Type maps for the description, content and extension tables
                                    // come from GetAllColumnType, and the feature checks below key
                                    // on them.
                                    tableRef.docFieldType = GetAllColumnType<ValidColumnNames.DocField.Exclude>(tableRef.docField.Desc, masterContext?.Connection ?? context.Connection, useMultipleScriptLogger ? masterContext.Transaction : context.Transaction);
                                    TryFilterExistingColumns(tableRef.docField.Cont, masterContext?.Connection ?? context.Connection, useMultipleScriptLogger ? masterContext.Transaction : context.Transaction, allContField, out tableRef.contMap, out tableRef.contNameToType, out left);
                                    tableRef.contFieldType = GetAllColumnType<ValidColumnNames.ContField.Exclude>(tableRef.docField.Cont, masterContext?.Connection ?? context.Connection, useMultipleScriptLogger ? masterContext.Transaction : context.Transaction);
                                    tableRef.extFieldType = GetAllColumnType<ValidColumnNames.ExtensionField.Exclude>(tableRef.docField.Ext, masterContext?.Connection ?? context.Connection, useMultipleScriptLogger ? masterContext.Transaction : context.Transaction);
                                    // Hybrid storage needs HSFILEID in both the content and the
                                    // extension type maps; one alone leaves it off.
                                    tableRef.HybridStoreEnabled = tableRef.contFieldType.ContainsKey(ValidColumnNames.ContField.Exclude.HSFILEID)
                                        && tableRef.extFieldType.ContainsKey(ValidColumnNames.ExtensionField.Exclude.HSFILEID);
                                    // The split and gzip flags come from the filtered content
                                    // column map rather than from the type map.
                                    tableRef.AttachmentSplitEnabled = tableRef.contMap.ContainsKey("DOCPAGE");
                                    tableRef.AttachmentGZip = tableRef.contMap.ContainsKey("ISGZIPPED");
                                    StringBuilder docFieldMap = new StringBuilder();
                                    StringBuilder contFieldMap = new StringBuilder();
                                    // The physical-path column is appended before the content map
                                    // columns, so it directly follows the fixed Query names in the
                                    // content list.
                                    if (tableRef.HybridStoreEnabled)
                                        contFieldMap.Append(@",v3.HSFILEPATH AS FILE_PHYSICAL_PATH");
                                    foreach (var key in tableRef.docMap.Values)
                                    {
                                        docFieldMap.Append("," + key.name);
                                    }
                                    foreach (var key in tableRef.contMap.Values)
                                    {
                                        contFieldMap.Append("," + key.name);
                                    }

                                    // Each list is the fixed Query enum names followed by the
                                    // mapped columns, each added with a leading comma; for
                                    // example, Query names A,B and one mapped column C give A,B,C.
                                    tableRef.docFieldList = string.Join(",", Enum.GetNames(typeof(ValidColumnNames.DocField.Query))) + docFieldMap;
                                    tableRef.contFieldList = string.Join(",", Enum.GetNames(typeof(ValidColumnNames.ContField.Query))) + contFieldMap;
                                    tableRef.extFieldList = string.Join(",", Enum.GetNames(typeof(ValidColumnNames.ExtensionField.Query)));
                                    // The set clause is the extension list with every "DOCID,"
                                    // removed; a DOCID placed last has no trailing comma and so
                                    // would remain.
                                    tableRef.extSetClause = tableRef.extFieldList.Replace("DOCID,", "");
                                    // Optional extension columns are appended to both the list and
                                    // the set clause so the two stay aligned.
                                    if (tableRef.isGZipped)
                                    {
                                        tableRef.extSetClause += ",ISGZIPPED";
                                        tableRef.extFieldList += ",ISGZIPPED";
                                    }
                                    if (tableRef.HybridStoreEnabled)
                                    {
                                        tableRef.extSetClause += ",FILE_PHYSICAL_PATH";
                                        tableRef.extFieldList += ",FILE_PHYSICAL_PATH";
                                    }
                                    // Test queries add ALLAVAILABLETOSS, add VERSION when the
                                    // content map has it, and add a computed DOCSOURCE column.
                                    // DOCSOURCE is the SQL constant 999999999 + 1, i.e.
                                    // 1000000000, and is registered in contMap as Int32.
                                    if (isTest)
                                    {
                                        _log.InfoFormat("Query Span [{0}] Experimental FragmentField for Desc: {1}", masterTable.name, tableRef.name);
                                        tableRef.extFieldList += ",ALLAVAILABLETOSS";
                                        tableRef.extSetClause += ",ALLAVAILABLETOSS";

                                        if (tableRef.contMap.ContainsKey("VERSION"))
                                        {
                                            tableRef.extFieldList += ",VERSION";
                                            tableRef.extSetClause += ",VERSION";
                                        }
                                        tableRef.contFieldList += ",999999999 + 1 AS DOCSOURCE";
                                        tableRef.contMap.Add("DOCSOURCE", new QueryInfo.TableInfo.ColumnInfoData("DOCSOURCE", typeof(int), DbType.Int32));
                                    }
                                }
                            }
                            // The script record is committed only after every reference of this
                            // master table has been handled.
                            if(scripLogger != null)
                            {
                                scripLogger.CommitScript();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure marks the script as failed with the full exception text
                            // and is rethrown, so later master tables are not processed.
                            if (scripLogger != null)
                            {
                                scripLogger.SetAsFailed(ex.ToString());
                            }
                            throw;
                        }
                    }
                }
            }
            /// <summary>
            /// Gives each untyped description value a CLR type, trying in order: an existing type,
            /// the runtime type of a non-null value, a matching document column, then the mapped
            /// DbType of a DocField or ContField Exclude name. When a name parses as both, the
            /// content type is applied last and wins. Values matching nothing keep a null type, and
            /// every entry must be a DescValue or the cast throws.
            /// </summary>
            static internal void FillDesc(IDictionary<string, IDescValue> map, NameCollection<QueryInfo.TableInfo.ColumnInfoData> allDocColumns, Dictionary<ValidColumnNames.DocField.Exclude, DbType> docFieldType, Dictionary<ValidColumnNames.ContField.Exclude, DbType> contFieldType)
            {
                if (map == null) return;
                foreach (var kv in map.Values)
                {
                    DescValue value = (DescValue)kv;
                    if (value.Type != null)
                        continue;
                    if (value.Value != null)
                    {
                        value.Type = value.Value.GetType();
                        continue;
                    }
                    QueryInfo.TableInfo.ColumnInfoData info;
                    if (allDocColumns.TryGetValue(value.Name, out info))
                    {
                        value.Type = info.type;
                        continue;
                    }
                    ValidColumnNames.DocField.Exclude enumvalue;
                    // Enum.TryParse without the ignoreCase flag is case-sensitive, so the value
                    // name must match the member's spelling exactly.
                    if (docFieldType != null && Enum.TryParse<ValidColumnNames.DocField.Exclude>(value.Name, out enumvalue))
                    {
                        DbType tempType;
                        if (docFieldType.TryGetValue(enumvalue, out tempType))
                        {
                            // No continue follows here, so a ContField match below can replace
                            // this type.
                            value.Type = DBAccess.TypeFromDBType(tempType);
                        }
                    }
                    ValidColumnNames.ContField.Exclude contvalue;
                    if (contFieldType != null && Enum.TryParse<ValidColumnNames.ContField.Exclude>(value.Name, out contvalue))
                    {
                        DbType tempType;
                        if (contFieldType.TryGetValue(contvalue, out tempType))
                        {
                            value.Type = DBAccess.TypeFromDBType(tempType);
                            continue;
                        }
                    }
                }
            }
            /// <summary>
            /// Pairs a plain database connection with the transaction to be used on it.
            /// </summary>
            internal class ConnectionHolder
            {
                public NorneniaDBConnection Connection;
                public IDbTransaction Transaction;
            }
            /// <summary>
            /// Same pairing as ConnectionHolder, but for a logging connection.
            /// </summary>
            internal class LoggerConnectionHolder
            {
                public DBConnectionLogger Connection;
                public IDbTransaction Transaction;
            }
            private partial struct TableRef
            {
                public CheckOutStatus Checkout;
                public string DocName;
                public string DocKeyUsed;
                public short DocSource;
            }
        }
    }
}
