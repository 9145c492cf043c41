/*
 * Reads and writes the documents of one document type in an archive unit. All commands share one
 * connection and transaction, which open on first use. LoadDocument, LoadVersions and
 * FindDocuments query the description tables, and LoadContents adds contents and extensions. The
 * session turns rows into document objects. WriteDocument replaces a document's current rows and
 * keeps the version tables in step: content and extension version rows carry the range of document
 * versions they are valid in, DOCVER to LASTDOCVER, and a null LASTDOCVER marks a row still open.
 * Commit ends the running transaction and starts the next one. Dispose releases the transaction
 * and connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt
    {
        public partial class NorneniaArchiveConnection
        {
            /// <summary>
            /// One archive unit's tables on one database connection and transaction: reads and writes
            /// documents (Desc/Cont/Ext hold the current version, DescV/ContV/ExtV every version).
            /// </summary>
            internal sealed class ArchiveContext : IDisposable
            {
                /// <summary>
                /// The owning session: it builds documents, contents and extensions from rows and
                /// resolves the archive for an EID.
                /// </summary>
                readonly NorneniaArchiveConnection _session;
                /// <summary>
                /// Set on first access to Connection, together with _transaction; both are null
                /// before that and after Dispose.
                /// </summary>
                NorneniaDBConnection _connection;
                IDbTransaction _transaction;

                /// <summary>
                /// Archive opens connections; DocumentType gives the table names and the user
                /// properties that every query uses.
                /// </summary>
                public NorneniaArchiveEID.DocDefinition Archive;
                public NorneniaArchiveEID.DocDefinition.InternalDocumentType DocumentType;
                public EID Eid;
                /// <summary>
                /// FileAttachmentSplit starts true; the other flags start false.
                /// </summary>
                public bool ForUpdate, Succeeded, CommitMatchChanges, RevokeDocCheckOut, FileAttachmentSplit = true;

                internal ArchiveContext(NorneniaArchiveConnection session, EID eid)
                {
                    _session = session;
                    Eid = eid;
                    // Archive and document type are looked up for the EID through the session.
                    session.m_eid.NorneniaArchiveSQLDBWriteContext(eid, out Archive, out DocumentType);
                }

                internal ArchiveContext(NorneniaArchiveConnection session, NorneniaArchiveEID.DocDefinition archive, NorneniaArchiveEID.DocDefinition.InternalDocumentType documentType)
                {
                    _session = session;
                    Archive = archive;
                    DocumentType = documentType;
                    // Without a document type the EID gets type id 0.
                    Eid = new EID(session.Location, archive.Id, documentType?.Id ?? 0);
                }

                /// <summary>
                /// Builds the context the same way as the constructor that takes archive and
                /// document type.
                /// </summary>
                internal static ArchiveContext CreateForObjectView(NorneniaArchiveEID.DocDefinition archive, NorneniaArchiveEID.DocDefinition.InternalDocumentType documentType, NorneniaArchiveConnection session, bool rawMode)
                    => new ArchiveContext(session, archive, documentType);

                public NorneniaArchiveEID.DocDefinition.InternalDocumentType Settings => DocumentType;
                /// <summary>
                /// UnitInfo and mydocdescList return the context itself, so code written against
                /// those names uses these same tables and this same transaction.
                /// </summary>
                public ArchiveContext UnitInfo => this;
                /// <summary>
                /// A description table "UNIT_D" gives the check-out table "UNIT_D_CO".
                /// </summary>
                public string CheckOutTableName => Tables.Desc + "_CO";
                public ArchiveContext mydocdescList => this;
                public NorneniaDBConnection DbProvider => Connection;
                public bool AttachmentSplitEnabled => false;
                public FileFilterSet FileFilter => null;

                /// <summary>A connection of its own, for a check outside this context's transaction.</summary>
                public NorneniaDBConnection OpenConnection()
                {
                    // This connection joins none of the context's transaction, and the caller
                    // disposes it.
                    var connection = Archive.Info.NorneniaDBConnection();
                    connection.Open();
                    return connection;
                }

                /// <summary>Conditions that narrow a combined lookup of contents or extensions to the current rows.</summary>
                public string ContentCondition => "DOCVER = (SELECT MAX(DOCVER) FROM " + Tables.DescV + ")";
                /// <summary>
                /// Extensions use the same condition as contents.
                /// </summary>
                public string ExtensionCondition => ContentCondition;

                internal sealed class FileFilterSet
                {
                    /// <summary>
                    /// Accepts every file, whatever its name or size.
                    /// </summary>
                    public bool IsAllowed(string name, long size) => true;
                }
                /// <summary>
                /// Needs DocumentType; on a context without one, every table access throws
                /// NullReferenceException.
                /// </summary>
                public TableNames Tables => DocumentType.Tables;

                public NorneniaDBConnection Connection
                {
                    get
                    {
                        // The first access opens the connection and begins a transaction right
                        // away, so every command created after that runs inside it.
                        if (_connection == null)
                        {
                            _connection = Archive.Info.NorneniaDBConnection();
                            _connection.Open();
                            _transaction = _connection.BeginTransaction();
                        }
                        return _connection;
                    }
                }

                /// <summary>
                /// Reading Connection first makes sure the transaction exists before it is
                /// returned.
                /// </summary>
                public IDbTransaction Transaction { get { _ = Connection; return _transaction; } }

                public NorneniaDBCommand CreateCommand() => Connection.CreateCommand(Transaction);
                public NorneniaDBCommand CreateDBCommand(string sql = null) => Connection.CreateCommand(Transaction, sql);

                public void Commit()
                {
                    // If nothing has opened a connection yet, there is nothing to commit and the
                    // call does nothing.
                    if (_transaction == null) return;
                    _transaction.Commit();
                    // A new transaction starts at once, so later commands still have one to join.
                    _transaction = _connection.BeginTransaction();
                }

                /// <summary>
                /// Another name for Commit.
                /// </summary>
                public void TransactionCommitAndReset() => Commit();

                /// <summary>Hands an audit entry of this archive to the audit manager.</summary>
                public void WriteLogEntry(Nornenia.Audit.AuditLogEntry log) => Nornenia.Audit.Rules.Manager.Instance.AddLogEntry(log);

                public void Dispose()
                {
                    // What was not committed is rolled back.
                    _transaction?.Dispose();
                    _connection?.Dispose();
                    _transaction = null;
                    // With both fields null, a later access to Connection would open a new
                    // connection and transaction.
                    _connection = null;
                }

                #region reading

                /// <summary>The document (version 0: the current one), or null when it does not exist.</summary>
                internal InternalDoc LoadDocument(string docId, int version, bool withContents)
                {
                    // Version 0 reads the Desc table by DOCID alone; any other version reads DescV
                    // and also filters on DOCVER.
                    bool current = version == 0;
                    using (var cmd = CreateCommand())
                    {
                        // AddParameterIn returns the placeholder text that goes into the
                        // statement.
                        string p = cmd.AddParameterIn("DOCID", DbType.AnsiString, docId);
                        cmd.CommandText = "SELECT " + NorneniaArchiveEID.DocSelect(DocumentType) + " FROM " + (current ? Tables.Desc : Tables.DescV) + " WHERE DOCID = " + p
                            + (current ? "" : " AND DOCVER = " + cmd.AddParameterIn("DOCVER", DbType.Int32, version));
                        InternalDoc doc;
                        using (var reader = cmd.ExecuteReader())
                        {
                            // No matching row gives null, and the reader is still disposed by the
                            // using block.
                            if (!reader.Read())
                                return null;
                            // Only the first row is read.
                            doc = ReadDocRow(reader);
                        }
                        // Contents are loaded after the reader is closed, because LoadContents
                        // runs further commands on this same connection.
                        if (withContents)
                            LoadContents(doc, current);
                        // The returned document counts as unchanged, even after its contents were
                        // attached.
                        doc.Changed = false;
                        return doc;
                    }
                }

                internal InternalDoc ReadDocRow(IDataReader reader)
                {
                    var doc = _session.LoadDoc(this, _session.Location, reader);
                    // The fixed columns take indexes 0 to 14, then come the user properties, then
                    // the check-out status and then the explicit retention months. With 3 user
                    // properties these last two are at indexes 18 and 19, so DocSelect must list
                    // its columns in this order.
                    int tail = 15 + DocumentType.UserProperties.Count;
                    doc.CheckOutStatus = _session.CheckOutStatusOf(ConvertValue<int>(reader, tail, 0), doc.CheckOutUser, doc.CheckOutMachine);
                    doc.ExplicitRetentionTimeMonths = ConvertValue<int?>(reader, tail + 1, null);
                    doc.Changed = false;
                    return doc;
                }

                internal void LoadContents(InternalDoc doc, bool current)
                {
                    Dictionary<string, List<IExtension>> extensions;
                    using (var cmd = CreateCommand())
                    {
                        // Extensions are read first because LoadConts takes them to attach to the
                        // contents. They are ordered by EXTVER.
                        cmd.CommandText = "SELECT " + NorneniaArchiveEID.ExtSelect(DocumentType) + " FROM " + (current ? Tables.Ext : Tables.ExtV) + " WHERE DOCID = " + cmd.AddParameterIn("DOCID", DbType.AnsiString, doc.DocID)
                            + (current ? "" : ValidIn(cmd, doc.Version)) + " ORDER BY EXTVER";
                        using (var reader = cmd.ExecuteReader())
                            extensions = _session.loadExt(this, doc.Eid, reader);
                    }
                    using (var cmd = CreateCommand())
                    {
                        // Contents are ordered by CONORDER. The check-out status is passed as a
                        // function, so it is read from the document each time it is needed.
                        cmd.CommandText = "SELECT " + NorneniaArchiveEID.ContSelect(DocumentType) + " FROM " + (current ? Tables.Cont : Tables.ContV) + " WHERE DOCID = " + cmd.AddParameterIn("DOCID", DbType.AnsiString, doc.DocID)
                            + (current ? "" : ValidIn(cmd, doc.Version)) + " ORDER BY CONORDER";
                        using (var reader = cmd.ExecuteReader())
                            doc.ContentsEx = new ListWithDelete<IContent>(_session.LoadConts(this, doc.Eid, doc.ContentCount, reader, extensions, () => doc.CheckOutStatus, false));
                    }
                    // Order is renumbered from 0 in list order, so stored orders 1, 4 and 7 become
                    // 0, 1 and 2.
                    for (int i = 0; i < doc.ContentsEx.Count; i++)
                        doc.ContentsEx[i].Order = i;
                    doc.ContentsEx.ClearRemoved();
                }

                /// <summary>Version rows of contents and extensions hold the document versions they are valid in: DOCVER to LASTDOCVER (open while current).</summary>
                static string ValidIn(NorneniaDBCommand cmd, int version)
                {
                    string v = cmd.AddParameterIn("DOCVER", DbType.Int32, version);
                    // With version 3, a row with DOCVER 2 and no LASTDOCVER matches, and so does a
                    // row with DOCVER 1 and LASTDOCVER 3. A row with DOCVER 1 and LASTDOCVER 2
                    // does not match, nor does one with DOCVER 4.
                    return " AND DOCVER <= " + v + " AND (LASTDOCVER IS NULL OR LASTDOCVER >= " + v + ")";
                }

                /// <summary>Every stored version of the document, oldest first.</summary>
                internal List<InternalDoc> LoadVersions(string docId, bool withContents)
                {
                    var docs = new List<InternalDoc>();
                    using (var cmd = CreateCommand())
                    {
                        // All version rows are read, with the lowest DOCVER first.
                        cmd.CommandText = "SELECT " + NorneniaArchiveEID.DocSelect(DocumentType) + " FROM " + Tables.DescV + " WHERE DOCID = " + cmd.AddParameterIn("DOCID", DbType.AnsiString, docId) + " ORDER BY DOCVER";
                        using (var reader = cmd.ExecuteReader())
                            while (reader.Read())
                                docs.Add(ReadDocRow(reader));
                    }
                    // Each version's contents come from the version tables, limited to the rows
                    // valid in that version.
                    if (withContents)
                        foreach (var doc in docs)
                            LoadContents(doc, false);
                    return docs;
                }

                /// <summary>Ids of the documents whose properties match all conditions (current versions, or every version).</summary>
                internal List<(string DocId, int Version)> FindDocuments(IEnumerable<SearchParam> conditions, int maxItems, List<string> allowedDocIds, bool versions, out bool moreData)
                {
                    var found = new List<(string, int)>();
                    using (var cmd = CreateCommand())
                    {
                        var where = new StringBuilder();
                        int n = 0;
                        foreach (var c in conditions)
                        {
                            // A name that is not a defined user property throws before any query
                            // runs, so only defined property names are put into the statement
                            // text.
                            if (!DocumentType.UserProperties.ContainsKey(c.Name))
                                throw new NorneniaArgumentException(c.Name, LangString.CreateOwnRes("The description {0} does not exist", c.Name));
                            where.Append(where.Length == 0 ? " WHERE " : " AND ").Append(c.Not ? "NOT (" : "(").Append(c.Name.ToUpperInvariant());
                            // IsNull and NotNull take no parameter.
                            if (c.SearchOp == SearchOperator.IsNull || c.SearchOp == SearchOperator.NotNull)
                                where.Append(c.SearchOp == SearchOperator.IsNull ? " IS NULL" : " IS NOT NULL");
                            else if (c.SearchOp == SearchOperator.Between && c.Value is Array range)
                                where.Append(" BETWEEN ").Append(cmd.AddParameterInValue("P" + n++, range.GetValue(0))).Append(" AND ").Append(cmd.AddParameterInValue("P" + n++, range.GetValue(1)));
                            else if (c.SearchOp == SearchOperator.In && c.Value is Array list)
                                where.Append(" IN (").Append(string.Join(", ", list.Cast<object>().Select(v => cmd.AddParameterInValue("P" + n++, v)))).Append(")");
                            else
                                where.Append(' ').Append(SearchParam.QueryOperator(c.SearchOp)).Append(' ').Append(cmd.AddParameterInValue("P" + n++, c.Value is Array one ? one.GetValue(0) : c.Value));
                            where.Append(')');
                        }
                        // Null sets no limit on DOCID. An empty list gives DOCID IN (NULL), which
                        // no row matches, so the result is empty.
                        if (allowedDocIds != null)
                            where.Append(where.Length == 0 ? " WHERE " : " AND ").Append("DOCID IN (").Append(allowedDocIds.Count == 0 ? "NULL" : string.Join(", ", allowedDocIds.Select(id => cmd.AddParameterInValue("P" + n++, id)))).Append(")");
                        // Sorted by DOCID and DOCVER, so with versions set, one document's
                        // versions come in a row, oldest first.
                        cmd.CommandText = "SELECT DOCID, DOCVER FROM " + (versions ? Tables.DescV : Tables.Desc) + where + " ORDER BY DOCID, DOCVER";
                        moreData = false;
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A row read after maxItems entries were found sets moreData and
                                // stops the reading. With maxItems 2 and three matching rows, two
                                // are returned and moreData is true; with exactly two rows it
                                // stays false. A maxItems of 0 or less sets no limit.
                                if (maxItems > 0 && found.Count == maxItems) { moreData = true; break; }
                                found.Add((ConvertValue<string>(reader, 0), ConvertValue<int>(reader, 1)));
                            }
                        }
                    }
                    return found;
                }

                #endregion

                #region writing

                /// <summary>
                /// Writes the document as its current version (Desc, Cont, Ext) and adds the version rows
                /// (DescV, ContV, ExtV). A new version number must already be set on doc.
                /// </summary>
                internal void WriteDocument(InternalDoc doc)
                {
                    // The steps run in this order: replace the current rows, add the DescV row,
                    // close the version rows the new version drops, then add version rows for what
                    // is not yet open.
                    WriteTopLayer(doc);
                    InsertDocRow(doc, Tables.DescV);
                    // Take version 5, with open content rows A ver 1 and B ver 2, and a document
                    // that now holds A ver 1 and C ver 1. B's row gets LASTDOCVER 4, A's row stays
                    // open as it is, and C is inserted with DOCVER 5.
                    var contVersions = CloseVersionRows(Tables.ContV, "CON_ID", "CONVER", doc, doc.Contents.Select(c => (c.ConId, c.Version)));
                    var extVersions = CloseVersionRows(Tables.ExtV, "EXTID", "EXTVER", doc, doc.Contents.SelectMany(c => c.Extensions).Select(e => (e.ExtId, e.ExtVer)));
                    foreach (InternalCont cont in doc.Contents)
                    {
                        // Only content versions without an open row get a new version row; the
                        // same rule holds for extensions below.
                        if (!contVersions.Contains((cont.ConId, cont.Version)))
                            InsertContRow(doc, cont, Tables.ContV);
                        foreach (InternalExtension ext in cont.Extensions)
                            if (!extVersions.Contains((ext.ExtId, ext.ExtVer)))
                                InsertExtRow(doc, cont, ext, Tables.ExtV);
                    }
                }

                /// <summary>Replaces the current rows of the document (Desc, Cont, Ext) with the given version.</summary>
                internal void WriteTopLayer(InternalDoc doc)
                {
                    // Every current row of the document is deleted, children before the
                    // description row. The new rows then hold exactly the given version.
                    foreach (string table in new[] { Tables.Ext, Tables.Cont, Tables.Desc })
                        DeleteRows(table, doc.DocID);
                    InsertDocRow(doc, Tables.Desc);
                    foreach (InternalCont cont in doc.Contents)
                    {
                        InsertContRow(doc, cont, Tables.Cont);
                        foreach (InternalExtension ext in cont.Extensions)
                            InsertExtRow(doc, cont, ext, Tables.Ext);
                    }
                }

                internal void DeleteRows(string table, string docId)
                {
                    using (var cmd = CreateCommand())
                    {
                        // Deletes every row of the document in the given table, whatever its
                        // version.
                        cmd.CommandText = "DELETE FROM " + table + " WHERE DOCID = " + cmd.AddParameterIn("DOCID", DbType.AnsiString, docId);
                        cmd.ExecuteNonQuery();
                    }
                }

                /// <summary>
                /// Ends the open version rows that the new document version no longer holds (their last version is
                /// the one before) and returns the open rows it still holds, which stay as they are.
                /// </summary>
                HashSet<(string, int)> CloseVersionRows(string table, string idColumn, string versionColumn, InternalDoc doc, IEnumerable<(string, int)> current)
                {
                    // keep starts as the (id, version) pairs that the new document version holds.
                    var keep = new HashSet<(string, int)>(current);
                    var open = new List<(string, int)>();
                    using (var cmd = CreateCommand())
                    {
                        // Open rows are those with no LASTDOCVER, meaning they are still valid in
                        // the newest version.
                        cmd.CommandText = $"SELECT {idColumn}, {versionColumn} FROM {table} WHERE DOCID = {cmd.AddParameterIn("DOCID", DbType.AnsiString, doc.DocID)} AND LASTDOCVER IS NULL";
                        using (var reader = cmd.ExecuteReader())
                            while (reader.Read())
                                open.Add((ConvertValue<string>(reader, 0), ConvertValue<int>(reader, 1)));
                    }
                    foreach (var row in open.Where(r => !keep.Contains(r)))
                        using (var cmd = CreateCommand())
                        {
                            // A closed row's last valid version is the one before the new version.
                            cmd.CommandText = $"UPDATE {table} SET LASTDOCVER = {cmd.AddParameterIn("LAST", DbType.Int32, doc.Version - 1)} WHERE {idColumn} = {cmd.AddParameterIn("ID", DbType.AnsiString, row.Item1)} AND {versionColumn} = {cmd.AddParameterIn("VER", DbType.Int32, row.Item2)}";
                            cmd.ExecuteNonQuery();
                        }
                    // The result is what is both held and already open. Held {A1, C1} and open
                    // {A1, B2} give {A1}.
                    keep.IntersectWith(open);
                    return keep;
                }

                /// <summary>
                /// A null value becomes the literal NULL without a parameter, and parameters are
                /// numbered only for non-null values. For (A, 1), (B, null), (C, "x"), column B
                /// gets NULL and column C gets parameter P1.
                /// </summary>
                void Insert(string table, IEnumerable<(string Column, object Value)> values)
                {
                    using (var cmd = CreateCommand())
                    {
                        // The values are listed once, so the column names and the value
                        // placeholders come from the same sequence in the same order.
                        var list = values.ToList();
                        int n = 0;
                        var names = string.Join(", ", list.Select(v => v.Column));
                        var holders = string.Join(", ", list.Select(v => v.Value == null ? "NULL" : cmd.AddParameterInValue("P" + n++, v.Value)));
                        cmd.CommandText = "INSERT INTO " + table + " (" + names + ") VALUES (" + holders + ")";
                        cmd.ExecuteNonQuery();
                    }
                }

                static IEnumerable<(string, object)> Props(IDictionary<string, IDescValue> props, NameCollection<NorneniaArchiveEID.DocDefinition.UserProperty> defs)
                {
                    // Only defined properties are written, in the order they are defined. A
                    // property that is missing, null or has no value is left out of the insert.
                    foreach (var def in defs.Keys)
                        if (props.TryGetValue(def, out var value) && value != null && value.HasValue)
                            yield return (def, value.Value);
                }

                internal void InsertDocRow(InternalDoc doc, string table)
                {
                    // DOCCHECKOUT is 2 without a check-out user and 1 with one. DOCEXTEXISTS is 1
                    // when any content has an extension.
                    var values = new List<(string, object)>
                    {
                        ("DOCID", doc.DocID), ("DOCVER", doc.Version), ("DOCCREATORID", doc.DocCreatorId), ("DOCCREATORNAME", doc.Creator), ("DOCCREATIONDATE", doc.CreationDate),
                        ("DOCRETENTIONDATE", doc.ExplicitRetentionDate), ("DOCRETENTIONMONTHS", doc.ExplicitRetentionTimeMonths),
                        ("DOCLASTMODIFIEDDATE", doc.LastModifiedDate), ("DOCLASTMODIFIEDID", doc.LastModifiedId), ("DOCLASTMODIFIEDNAME", doc.LastModifiedUser), ("DOCLASTMODIFIEDMACHINE", doc.LastModifiedMachine),
                        ("DOCCONTENTCOUNT", doc.Contents.Count), ("DOCDELETED", doc.DeletedState), ("DOCEXTEXISTS", doc.Contents.Any(c => c.Extensions.Count > 0) ? 1 : 0),
                        ("DOCCHECKOUT", doc.CheckOutUser == null ? 2 : 1), ("DOCCHECKOUTNAME", doc.CheckOutUser), ("DOCCHECKOUTMACHINE", doc.CheckOutMachine),
                    };
                    // The user property columns follow the fixed columns.
                    Insert(table, values.Concat(Props(doc.UserProps, DocumentType.UserProperties)));
                }

                internal void InsertContRow(InternalDoc doc, InternalCont cont, string table)
                {
                    var values = new List<(string, object)>
                    {
                        ("CON_ID", cont.ConId), ("DOCID", doc.DocID), ("DOCVER", doc.Version), ("CONVER", cont.Version), ("CONORDER", cont.Order), ("COLDFORM", cont.ColdformFile),
                        ("FILE_ID", cont.File.Id.HsmID), ("FILE_NAME", cont.File.Name), ("FILE_SIZE", cont.File.Size),
                        ("CONCREATORID", cont.CreatorId), ("CONCREATORNAME", cont.Creator), ("CONCREATIONDATE", cont.CreationDate),
                        ("CONLASTMODIFIEDDATE", cont.LastModifiedDate), ("CONLASTMODIFIEDID", cont.LastModifiedId), ("CONLASTMODIFIEDNAME", cont.LastModifiedUser), ("CONLASTMODIFIEDMACHINE", cont.LastModifiedMachine),
                    };
                    // Content properties are filtered by DocumentType.UserProps, not by the
                    // UserProperties list used for the description row.
                    Insert(table, values.Concat(Props(cont.UserProps, DocumentType.UserProps)));
                }

                void InsertExtRow(InternalDoc doc, InternalCont cont, InternalExtension ext, string table)
                {
                    var values = new List<(string, object)>
                    {
                        ("EXTID", ext.ExtId), ("CON_ID", cont.ConId), ("DOCID", doc.DocID), ("DOCVER", doc.Version), ("EXTVER", ext.ExtVer), ("EXTTYPE", (int)ext.ExType),
                        ("FILE_ID", ext.File.Id.HsmID), ("FILE_NAME", ext.File.Name), ("EXTSIZE", ext.File.Size), ("EXTCREATEDATE", ext.CreationDate),
                        ("EXTLASTMODIFIEDDATE", ext.LastModifiedDate), ("EXTLASTMODIFIEDID", ext.LastModifiedId), ("EXTLASTMODIFIEDNAME", ext.LastModifiedUser), ("EXTLASTMODIFIEDMACHINE", ext.LastModifiedMachine),
                    };
                    // The local storage id and path are written only when the file's other id is a
                    // NorneniaLocalStorage and the document type has local storage enabled.
                    if (ext.File.Id.OtherID is NorneniaLocalStorage local && DocumentType.LocalStorageEnabled)
                        values.AddRange(new (string, object)[] { (NorneniaArchiveEID.LocalFileId, local.SavedId), (NorneniaArchiveEID.LocalFilePath, local.SavedPath) });
                    Insert(table, values);
                }

                #endregion
            }
        }
    }
}
