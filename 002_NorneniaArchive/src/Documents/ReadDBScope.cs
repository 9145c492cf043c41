/*
 * Gives a session's purge and content-file code a scope over one archive unit's tables, together
 * with the file-store helpers that code calls. A ReadDBScope wraps one ArchiveContext, built from
 * the session and the unit's EID, and every command it hands out comes from that context. Nothing
 * is committed until CommitContext is called, and Dispose releases the context either way. The
 * connection methods resolve the unit through m_eid. They store and delete files in the HSM, local
 * storage or HybridStore according to the kind of FileID, and they build purge SQL from the
 * InternalCommands templates. The plugin hooks at the end return fixed answers, so they never
 * supply a file or stop a purge.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using Nornenia.ArchiveFileAccess;
using Nornenia.Archive.HybridStore;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt
    {
        /// <summary>A write scope on one unit's tables (content files, purge): commits only when told.</summary>
        internal sealed class ReadDBScope : IDisposable
        {
            /// <summary>
            /// The one context behind every command of the scope. All members below read through
            /// it, so it must be set before any of them is used; Create sets it.
            /// </summary>
            internal NorneniaArchiveConnection.ArchiveContext Context;
            /// <summary>
            /// The unit's definition as the context holds it. HybridStoreEnabled, the audit flag
            /// and ParseFilePath's local-storage check all read from here.
            /// </summary>
            public NorneniaArchiveConnection.NorneniaArchiveEID.DocDefinition.InternalDocumentType unit_info => Context.DocumentType;
            public bool Commited;
            /// <summary>
            /// Server and DB both return the scope itself, so calls made through either of them
            /// reach the same context.
            /// </summary>
            public ReadDBScope Server => this;
            public ReadDBScope DB => this;
            public NorneniaDBConnection Cnn => Context.Connection;
            public TableNames Tables => Context.Tables;
            public bool HybridStoreEnabled => unit_info.HybridStoreEnabled;
            /// <summary>
            /// Fixed at false, whatever the unit's settings are.
            /// </summary>
            public bool m_HybridStoreDbInterop => false;
            /// <summary>
            /// Only the first item carries data: whether the unit logs document reads. The second
            /// item is always 0.
            /// </summary>
            public (bool ArchiveLogAuditing, int _) m_Options => (unit_info.AuditLogParameters.LogDocumentRead, 0);
            /// <summary>
            /// Always null, so the scope offers no protection column.
            /// </summary>
            public (string Column, int _)? m_Protect => null;
            /// <summary>
            /// Each read creates a new DocumentTable. It holds nothing but the scope, so any
            /// instance behaves like any other.
            /// </summary>
            public DocumentTable documentTable => new DocumentTable(this);
            public string documentColumns => "DOCID, DOCVER";

            /// <summary>
            /// The context is opened for the EID made of the session's location, the archive id and
            /// the unit id.
            /// </summary>
            internal static ReadDBScope Create(NorneniaArchiveConnection.NorneniaArchiveEID.DocDefinition archive, NorneniaArchiveConnection.NorneniaArchiveEID.DocDefinition.InternalDocumentType unit, NorneniaArchiveConnection session, bool rawMode)
            {
                return new ReadDBScope { Context = new NorneniaArchiveConnection.ArchiveContext(session, new EID(session.Location, archive.Id, unit.Id)) };
            }

            /// <summary>
            /// All three hand out commands of the one context, so they run within that context's
            /// connection and transaction.
            /// </summary>
            public NorneniaDBCommand CreateDBCommand() => Context.CreateCommand();
            public NorneniaDBCommand CreateCmd() => Context.CreateCommand();
            public NorneniaDBCommand CreateCommand(NorneniaDBConnection connection) => Context.CreateCommand();
            public string BuildParamName(string name) => Cnn.BuildParamName(name);
            /// <summary>
            /// Nothing in the scope commits except this call.
            /// </summary>
            public void CommitContext() => Context.Commit();
            public void Dispose() => Context.Dispose();

            internal sealed class DocumentTable
            {
                readonly ReadDBScope _scope;
                internal DocumentTable(ReadDBScope scope) { _scope = scope; }

                /// <summary>
                /// Selects from the unit's Cont table only. The where text has to refer to the
                /// added parameter by its placeholder, because the name that AddParameterInValue
                /// returns is not inserted here. The reader is returned open, and the caller must
                /// close it.
                /// </summary>
                public IDataReader ExecuteSelect(string columns, string where, string parameter, object value)
                {
                    var cmd = _scope.CreateDBCommand();
                    cmd.AddParameterInValue(parameter, value);
                    cmd.CommandText = "SELECT " + columns + " FROM " + _scope.Tables.Cont + " WHERE " + where;
                    return cmd.ExecuteReader();
                }
            }
        }

        /// <summary>SQL of the purge (DocumentPurge) on the unit tables.</summary>
        internal static class InternalCommands
        {
            public const string FileDocInfo = "SELECT DOCLASTMODIFIEDDATE FROM {0} WHERE DOCID = {1}";
            /// <summary>
            /// {0} is the date column, {1} the table and {2} the DOCID parameter. MAX over all of
            /// the document's rows gives its latest date, or NULL when it has no rows.
            /// </summary>
            public const string SelectProtectTime = "SELECT MAX({0}) FROM {1} WHERE DOCID = {2}";
            /// <summary>
            /// {0} and {1} are the content and extension tables, {2} and {3} their DOCID
            /// parameters, and {4} an optional extra condition such as CondHybridStore. Each row
            /// holds file id, item id, kind (0 content, 2 extension), file name, size,
            /// last-modified date and version; ParseFilePath reads columns 2, 3 and 6 in this
            /// order. UNION drops rows that come out identical.
            /// </summary>
            public const string DocumentFileToDelete =
                "SELECT FILE_ID, CON_ID, 0, FILE_NAME, FILE_SIZE, CONLASTMODIFIEDDATE, CONVER FROM {0} WHERE DOCID = {2}{4} " +
                "UNION SELECT FILE_ID, EXTID, 2, FILE_NAME, EXTSIZE, EXTLASTMODIFIEDDATE, EXTVER FROM {1} WHERE DOCID = {3}{4}";
            /// <summary>
            /// Appended as {4} so that only rows pointing at a stored file (FILE_ID other than 0)
            /// are kept.
            /// </summary>
            public const string CondHybridStore = " AND FILE_ID <> 0";
            /// <summary>
            /// {0} is the table to clear and {1} the table that maps CON_ID to DOCID. This has to
            /// run while the mapping rows in {1} still exist, or the subquery finds nothing.
            /// </summary>
            public const string DeleteFromCont = "DELETE FROM {0} WHERE CON_ID IN (SELECT CON_ID FROM {1} WHERE DOCID = {2})";
            /// <summary>
            /// {0} is the table and {1} the DOCID parameter. PurgeMetadata uses it for the Ext,
            /// Cont and Desc tables in turn.
            /// </summary>
            public const string DeleteFromFile = "DELETE FROM {0} WHERE DOCID = {1}";

            public static class Arg
            {
                public const string DocId = "DOCID", ContDocId = "CONTDOCID", ExtDocId = "EXTDOCID";
            }
        }

        public partial class NorneniaArchiveConnection
        {
            NorneniaArchiveEID _m_eid;
            /// <summary>
            /// Built on first use and then reused for the rest of the session.
            /// </summary>
            internal NorneniaArchiveEID m_eid => _m_eid ?? (_m_eid = new NorneniaArchiveEID(this));

            ReadDBScope CreateReadDBScope(EID eid)
            {
                // Resolves the EID into its archive and unit definitions first, because
                // ReadDBScope.Create needs both.
                m_eid.NorneniaArchiveSQLDBWriteContext(eid, out var archive, out var unit);
                return ReadDBScope.Create(archive, unit, this, RawMode);
            }

            /// <summary>
            /// Created on first use, rooted at the configured local root, and kept in
            /// Nornenia3Access after that.
            /// </summary>
            Nornenia3FileAccess GetFileAccess() => Nornenia3Access ?? (Nornenia3Access = new Nornenia3FileAccess(_config.LocalRoot));

            /// <summary>Stores a client file (local storage when the unit has it, else the HSM) and gives the file its new id.</summary>
            internal FileID StoreFile(EID eid, string fileKey, INorneniaFileInfo file)
            {
                // A duplicate points at a file that is already stored. Its bytes are read in full
                // into memory and become the client file, with a freshly computed MD5 and length,
                // so the store below writes a copy of its own.
                if (file.Id.OtherID is FileIdDuplicate duplicate)
                {
                    using (FileOut source = GetFile(duplicate.FileID))
                    {
                        var copy = new MemoryStream();
                        source.File.CopyTo(copy);
                        // Rewound after the copy so that the store reads from the first byte.
                        // ToArray hashes the whole buffer whatever the position is.
                        copy.Position = 0;
                        file.ChangeClientFile(copy, copy.Length, Md5Value.CreateMD5(copy.ToArray()));
                    }
                }
                // Local storage is used only when the session has local access and the unit is set
                // up for it. On this path the new id is also written back into the file info.
                if (NorneniaLocalAccess != null && m_eid.LocalStorage(eid))
                {
                    FileID id = NorneniaLocalAccess.SaveFile(eid, fileKey, file);
                    file.SetServerFile(id);
                    return id;
                }
                // Otherwise the HSM stores the file.
                return ArchiveAccess.SaveFile(file, 0, 0);
            }

            /// <summary>Removes a stored file from whichever store holds it.</summary>
            internal void DeleteStoredFile(FileID id)
            {
                // The kind of id picks the store: an HSM id, a local-storage id, or a HybridStore
                // file, whose archive definition supplies the interface to delete through. An id
                // of any other kind is left alone.
                if (id.IsHsm())
                    ArchiveAccess.DeleteFile(id.HsmID);
                else if (id.OtherID is NorneniaLocalStorage local)
                    NorneniaLocalAccess.DeleteFile(local);
                else if (id.OtherID is HybridStoreFile hs)
                    m_eid.GetDocDefinition(hs.ArchiveId).HybridStoreInterface.DeleteFile(hs.HsFileId);
            }

            FileID GetFileIDFromArchive(NorneniaArchiveEID.DocDefinition.InternalDocumentType unit, EID eid, string conId, IDataReader reader, int column)
            {
                // A 0 in the column, which is also the default handed to ConvertValue, means there
                // is no HSM file. In that case an empty FileID naming the document and the content
                // is returned.
                long hsm = ConvertValue<long>(reader, column, 0);
                return hsm != 0 ? new FileID(hsm) : new FileID(new FileIdEmpty(eid, conId, null));
            }

            void PutFileID(ReadDBScope scope, FileID id, bool removed) => DeleteStoredFile(id);

            /// <summary>Marks the document as modified now (the reverse map from contents to versions).</summary>
            void PutContentReverse(ReadDBScope scope, EID eid, string conId)
            {
                using (var cmd = scope.CreateDBCommand())
                {
                    // The timestamp is the server's local time (DateTime.Now), not UTC. Only the
                    // Desc row of the document changes.
                    cmd.CommandText = "UPDATE " + scope.Tables.Desc + " SET DOCLASTMODIFIEDDATE = " + cmd.AddParameterIn("NOW", DbType.DateTime, DateTime.Now) + " WHERE DOCID = " + cmd.AddParameterIn("DOCID", DbType.AnsiString, eid.DocID);
                    cmd.ExecuteNonQuery();
                }
            }

            FileID CreateNewFileID(ReadDBScope scope, EID eid, string fileKey, INorneniaFileInfo file, bool compressed, int from, DateTime now) => StoreFile(eid, fileKey, file);

            /// <summary>Writes an extension's new file into its row, or adds the row.</summary>
            void UpdateDBContent(ReadDBScope scope, string conId, int docVersion, DateTime now, InternalExtension ext, object unused)
            {
                using (var cmd = scope.CreateDBCommand())
                {
                    // The parameters are added once and serve both statements. A null file name is
                    // stored as an empty string.
                    string file = cmd.AddParameterIn("FILE_ID", DbType.Int64, ext.File.Id.HsmID), name = cmd.AddParameterInValue("FILE_NAME", ext.File.Name ?? ""),
                        size = cmd.AddParameterIn("EXTSIZE", DbType.Int64, ext.File.Size), date = cmd.AddParameterIn("NOW", DbType.DateTime, now), id = cmd.AddParameterInValue("EXTID", ext.ExtId);
                    // A new extension copies CON_ID, DOCID and DOCVER from the content's current
                    // row and starts at version 1. If the content has no row, INSERT … SELECT adds
                    // nothing and raises no error. An existing extension gets the new file, and
                    // its EXTVER goes up by one, for example from 3 to 4.
                    cmd.CommandText = ext.IsNew
                        ? $"INSERT INTO {scope.Tables.Ext} (EXTID, CON_ID, DOCID, DOCVER, EXTVER, EXTTYPE, FILE_ID, FILE_NAME, EXTSIZE, EXTCREATEDATE, EXTLASTMODIFIEDDATE) SELECT {id}, CON_ID, DOCID, DOCVER, 1, {(int)ext.ExType}, {file}, {name}, {size}, {date}, {date} FROM {scope.Tables.Cont} WHERE CON_ID = {cmd.AddParameterInValue("CON_ID", conId)}"
                        : $"UPDATE {scope.Tables.Ext} SET FILE_ID = {file}, FILE_NAME = {name}, EXTSIZE = {size}, EXTLASTMODIFIEDDATE = {date}, EXTVER = EXTVER + 1 WHERE EXTID = {id}";
                    cmd.ExecuteNonQuery();
                }
            }

            /// <summary>
            /// Decompresses the primary file completely into memory, then rewinds the result and
            /// hashes the unpacked bytes. The FileOut therefore carries their MD5 and length, not
            /// the packed ones. The packed stream closes when the using ends, while the result
            /// stream stays open for the caller.
            /// </summary>
            FileOut GetFileInt_GZip(FileIdGZip gzip)
            {
                var ret = new MemoryStream();
                using (FileOut packed = GetFile(gzip.PrimaryFile))
                using (var unzip = new GZipStream(packed.File, CompressionMode.Decompress))
                    unzip.CopyTo(ret);
                ret.Position = 0;
                return new FileOut(ret, Md5Value.CreateMD5(ret.ToArray()), ret.Length);
            }

            /// <summary>Putting e-mail attachments back needs the e-mail code (NorneniaArchiveAccessInt.Attachments.cs), which is not in the build.</summary>
            FileOut GetFileMerged(FileIdAttachments attachments) => throw new NotSupportedException("E-mail attachment merging is not available");

            /// <summary>Server-side transforms of a file need the transform code (NorneniaArchiveAccessInt.FileActions.cs), which is not in the build.</summary>
            void GetActionFile(RetrieveActionFile file, ref FileOut result) => throw new NotSupportedException("Retrieve action " + file.Action + " is not available");

            /// <summary>Deletes the document's current rows (Desc, Cont, Ext); the version rows follow in DocumentPurge.</summary>
            void PurgeMetadata(EID document, ReadDBScope args)
            {
                // Deletes by DOCID in the order Ext, Cont, Desc, all through the scope's context.
                foreach (string table in new[] { args.Tables.Ext, args.Tables.Cont, args.Tables.Desc })
                    using (var cmd = args.CreateCmd())
                    {
                        cmd.CommandText = string.Format(InternalCommands.DeleteFromFile, table, cmd.AddParameterIn(InternalCommands.Arg.DocId, DbType.AnsiString, document.DocID));
                        cmd.ExecuteNonQuery();
                    }
            }

            /// <summary>Deletes one stored file of the purged document if the caller accepts it.</summary>
            bool PurgeFile(EID document, ReadDBScope args, PurgeFileInfo file, Func<PurgeFileInfo, bool> accept)
            {
                // A null accept takes every file. A file the caller rejects stays in its store,
                // and false reports this.
                if (accept != null && !accept(file))
                    return false;
                DeleteStoredFile(file.File);
                return true;
            }

            /// <summary>
            /// The local storage id of a content or extension version (id in column 1, kind in column 2: 0 content,
            /// else extension, version in column 6), read on a connection of its own while the purge reader is open.
            /// </summary>
            FileID ParseFilePath(ReadDBScope server, EID document, string id, IDataReader reader, int column)
            {
                // When the unit has no local storage, an empty HSM id (0) is returned and no query
                // runs.
                if (!server.unit_info.LocalStorageEnabled)
                    return new FileID(0L);
                // Column 2 holds the kind from DocumentFileToDelete. 0 reads ContV by CON_ID and
                // CONVER; any other value reads ExtV by EXTID and EXTVER. Both take the version
                // from column 6.
                bool content = ConvertValue<int>(reader, 2, 0) == 0;
                using (var connection = server.Context.OpenConnection())
                using (var cmd = connection.CreateCommand(null))
                {
                    cmd.CommandText = $"SELECT {NorneniaArchiveEID.LocalFileId}, {NorneniaArchiveEID.LocalFilePath} FROM {(content ? server.Tables.ContV : server.Tables.ExtV)} WHERE {(content ? "CON_ID" : "EXTID")} = {cmd.AddParameterInValue("ID", id)} AND {(content ? "CONVER" : "EXTVER")} = {cmd.AddParameterIn("VER", DbType.Int32, ConvertValue<int>(reader, 6, 0))}";
                    using (var local = cmd.ExecuteReader())
                    {
                        // No row, or a NULL local id, gives the empty id 0. Otherwise the saved
                        // id, the path (which may be null) and the file name from column 3 of the
                        // purge row rebuild the local-storage id.
                        if (!local.Read() || local.IsDBNull(0))
                            return new FileID(0L);
                        return new FileID(NorneniaLocalStorage.CreateFromSaved(document, id, local.GetString(0), ConvertValue<string>(local, 1, null), ConvertValue<string>(reader, 3, null)));
                    }
                }
            }

            void AddAuditLogRecord(ReadDBScope args, Nornenia.Archive.Audit.ArchiveAuditEvents auditEvent, EID eid)
            {
                // The entry names the audit user and the EID's text form; the last two arguments
                // are null.
                args.Context.WriteLogEntry(CreateLogEntry(UserForAudit, auditEvent, eid.TextEid, null, null));
            }

            internal static partial class c5c8690082be1a7616736cbb34cfaa3c7
            {
                /// <summary>True when a plugin supplied the file itself; no plugin interface offers a file hook.</summary>
                internal static bool OnGetFileBefore(NorneniaArchiveConnection session, EID eid, FileID fileID, ref FileOut result) => false;
                /// <summary>
                /// Leaves result as it is.
                /// </summary>
                internal static void OnGetFileAfter(NorneniaArchiveConnection session, EID eid, FileID fileID, ref FileOut result) { }
                /// <summary>True stops a purge after its metadata; no plugin interface offers a purge veto.</summary>
                internal static bool AccessProtect(NorneniaArchiveConnection session, ReadDBScope args, EID eid) => false;
                /// <summary>
                /// Only writes a debug line naming the EID and the session's user.
                /// </summary>
                internal static void ConfirmUpdate(NorneniaArchiveConnection session, ReadDBScope args, EID eid)
                {
                    c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("{0} purged by '{1}'", eid, session.UserName);
                }
            }
        }
    }
}
