using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Nornenia.DB.DBAccess;

namespace Nornenia
{
    /// <summary>Texts of the version clean-up (CleanVersion, RewriteDocument).</summary>
    internal static class NorneniaArchiveLog
    {
        public const string StopWatchFormat620 = "CleanVersion({0})";
        public const string StopWatchFormat261002 = "RewriteDocument({0})";
        /// <summary>Ends a content version's row at a kept document version: {0} table, {1} document, {2} content version, {3} document version.</summary>
        public const string StopWatchFormat9874 = "UPDATE {0} SET LASTDOCVER = {3} WHERE DOCID = {1} AND CONVER = {2} AND LASTDOCVER IS NOT NULL";
        public const string StopWatchFormat259525 = "Versions with extensions or an explicit retention can't be cleaned";
    }
}

namespace Nornenia.Archive.HybridStore
{
    /// <summary>An error of the HSM; -2147217110 means the file is under retention.</summary>
    public class HsmException : Exception
    {
        public const int FileIsProtected = -2147217110;
        public int HsmErrorCode { get; }
        public HsmException(int code, string message) : base(message) { HsmErrorCode = code; }
    }

    public enum HybridStoreStatus { OK, FileIsProtected }

    [Serializable]
    public class HybridStoreFault
    {
        public HybridStoreStatus ErrorCode { get; set; }
    }

    public static class HybridStoreAccess
    {
        /// <summary>The retention date of files kept for ever.</summary>
        public static readonly DateTime DateForever = new DateTime(9999, 12, 31);
    }
}

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt
    {
        public partial class NorneniaArchiveConnection
        {
            /// <summary>The unit of work of a version clean-up: one context, committed when the work is done.</summary>
            internal sealed class DbExecutionContext : IDisposable
            {
                internal ArchiveContext Context;
                public bool cmdCacheOn, Success;
                public NorneniaDBConnection Connection => Context.Connection;
                public IDbTransaction Transaction => Context.Transaction;
                public NorneniaDBCommand CreateCommand() => Context.CreateCommand();
                /// <summary>Ends the work: what was done is committed.</summary>
                public void DisableContent() => Context.Commit();
                public void Dispose() => Context.Dispose();
            }

            DbExecutionContext GetIt(EID eid) => new DbExecutionContext { Context = new ArchiveContext(this, eid) };

            /// <summary>Deletes one version row of a document (by version) or of a content (by content and version) in one table.</summary>
            internal sealed class UpdateDescValFile : IDisposable
            {
                DbExecutionContext _it;
                EID _eid;
                string _table;

                public static UpdateDescValFile Create(DbExecutionContext it, EID eid, string table, string key1, string key2) => new UpdateDescValFile { _it = it, _eid = eid, _table = table };

                public int DeleteOneOldVersionDesc(int version) => Delete("DOCID", _eid.DocID, "DOCVER", version);
                public int DeleteOneOldVersionDesc(string conId, int version) => Delete("CON_ID", conId, "CONVER", version);

                int Delete(string idColumn, string id, string versionColumn, int version)
                {
                    using (var cmd = _it.CreateCommand())
                    {
                        cmd.CommandText = $"DELETE FROM {_table} WHERE {idColumn} = {cmd.AddParameterIn("ID", DbType.AnsiString, id)} AND {versionColumn} = {cmd.AddParameterIn("VER", DbType.Int32, version)}";
                        return cmd.ExecuteNonQuery();
                    }
                }

                public void Dispose() { }
            }

            /// <summary>Reads the versions of a document for the version clean-up and rewrite.</summary>
            internal sealed class FetchInternalDocHelper : IDisposable
            {
                EID _eid;
                readonly DbExecutionContext _it;

                public FetchInternalDocHelper(EID eid, NorneniaArchiveConnection session, DbExecutionContext it) { _eid = eid; _it = it; }

                public List<InternalDoc> Fetch(bool withContents) => _it.Context.LoadVersions(_eid.DocID, withContents);

                public InternalDoc CreateEmptyDoc(bool withContents) => CreateEmptyDoc(0, withContents);

                public InternalDoc CreateEmptyDoc(int version, bool withContents)
                {
                    var doc = _it.Context.LoadDocument(_eid.DocID, version, withContents) ?? throw new DocumentNotFoundException(this, _eid + "/" + version);
                    doc.LocationID = _eid.Location;
                    return doc;
                }

                /// <summary>Makes the newest version of the (moved) document its current one and reads from there on.</summary>
                public void WriteDocumentToDB(EID eid)
                {
                    _eid = eid;
                    var versions = Fetch(true);
                    if (versions.Count > 0)
                        _it.Context.WriteTopLayer(versions.OrderBy(d => d.Version).Last());
                }

                public void Dispose() { }
            }

            internal struct WriteLockResult
            {
                public CheckOutStatus CheckOutStatus;
            }

            /// <summary>Locks the document for a write of this session (a check-out of its own counts as the lock).</summary>
            WriteLockResult LockForWriting(DbExecutionContext it, EID eid, bool lockIt)
            {
                var status = GetCheckOutStatus(it.Context, eid.DocID, true).Area;
                if (status.IsSelfCheckOut())
                    return new WriteLockResult { CheckOutStatus = status };
                if (status != CheckOutStatus.CheckedIn)
                    throw new DocumentNotCheckedOutException(this, status, null, null);
                LockForWriting(it, eid.DocID, lockIt, null, true, false);
                return new WriteLockResult { CheckOutStatus = CheckOutStatus.TemporarilyLocked };
            }

            /// <summary>Sets (lockIt) or releases the temporary write lock of the document row.</summary>
            bool LockForWriting(DbExecutionContext it, string docId, bool lockIt, string machine, bool temporary, bool refresh)
            {
                using (var cmd = it.CreateCommand())
                {
                    string id = cmd.AddParameterIn("DOCID", DbType.AnsiString, docId);
                    cmd.CommandText = lockIt
                        ? $"UPDATE {it.Context.Tables.Desc} SET DOCCHECKOUT = 3, DOCCHECKOUTNAME = {cmd.AddParameterInValue("NAME", UserName)}, DOCCHECKOUTMACHINE = {cmd.AddParameterInValue("MACHINE", machine ?? AccessMachine)} WHERE DOCID = {id} AND (DOCCHECKOUT IS NULL OR DOCCHECKOUT <> 1)"
                        : $"UPDATE {it.Context.Tables.Desc} SET DOCCHECKOUT = 2, DOCCHECKOUTNAME = NULL, DOCCHECKOUTMACHINE = NULL WHERE DOCID = {id} AND DOCCHECKOUT = 3";
                    return cmd.ExecuteNonQuery() > 0;
                }
            }

            void DeleteHSFile(DbExecutionContext cxt, FileID id, bool removeNow) => DeleteStoredFile(id);

            /// <summary>Stored files that a version's user properties refer to.</summary>
            IEnumerable<FileID> CollectReferencedDotNetHSFiles(DbExecutionContext cxt, InternalDoc doc) => doc.UserProps.Values.Select(v => v?.Value).OfType<FileID>().ToList();

            /// <summary>A kept version becomes the current one: the versions above it are gone, its rows are the current rows.</summary>
            void PromoteVersionToTopLayer(DbExecutionContext it, InternalDoc version)
            {
                var tables = it.Context.Tables;
                foreach (string table in new[] { tables.DescV, tables.ContV, tables.ExtV })
                    Execute(it, $"DELETE FROM {table} WHERE DOCID = {{0}} AND DOCVER > {{1}}", version.DocID, version.Version);
                foreach (string table in new[] { tables.ContV, tables.ExtV })
                    Execute(it, $"UPDATE {table} SET LASTDOCVER = NULL WHERE DOCID = {{0}} AND LASTDOCVER >= {{1}}", version.DocID, version.Version);
                Execute(it, $"DELETE FROM {tables.DescV} WHERE DOCID = {{0}} AND DOCVER = {{1}}", version.DocID, version.Version);
                it.Context.InsertDocRow(version, tables.DescV);
                it.Context.WriteTopLayer(version);
            }

            static void Execute(DbExecutionContext it, string format, string docId, int version)
            {
                using (var cmd = it.CreateCommand())
                {
                    cmd.CommandText = string.Format(format, cmd.AddParameterIn("DOCID", DbType.AnsiString, docId), cmd.AddParameterIn("DOCVER", DbType.Int32, version));
                    cmd.ExecuteNonQuery();
                }
            }

            /// <summary>Writes a kept content version as current row and as version row from the version that first holds it.</summary>
            void InsertCont(NorneniaDBCommandBuilder.Insert insert, DbExecutionContext it, InternalDoc origin, InternalCont cont) => UpdateContent(it, origin, cont, true, true);

            void UpdateContent(DbExecutionContext it, InternalDoc origin, InternalCont cont, bool isNew, bool withVersion)
            {
                var tables = it.Context.Tables;
                foreach (string table in withVersion ? new[] { tables.Cont, tables.ContV } : new[] { tables.Cont })
                {
                    using (var cmd = it.CreateCommand())
                    {
                        cmd.CommandText = $"DELETE FROM {table} WHERE CON_ID = {cmd.AddParameterIn("CON_ID", DbType.AnsiString, cont.ConId)}" + (table == tables.ContV ? $" AND CONVER = {cmd.AddParameterIn("CONVER", DbType.Int32, cont.Version)}" : "");
                        cmd.ExecuteNonQuery();
                    }
                    it.Context.InsertContRow(origin, cont, table);
                }
            }

            /// <summary>Removes the current rows of a document (Desc, Cont, Ext).</summary>
            void DeleteDocumentMetaData(EID eid, DbExecutionContext it, bool withVersions)
            {
                var tables = it.Context.Tables;
                foreach (string table in withVersions ? new[] { tables.Ext, tables.Cont, tables.Desc, tables.ExtV, tables.ContV, tables.DescV } : new[] { tables.Ext, tables.Cont, tables.Desc })
                    it.Context.DeleteRows(table, eid.DocID);
            }

            /// <summary>Writes a rebuilt part as the next version of the document docId (or of its own id).</summary>
            void UpdateDocument(InternalDoc doc, DbExecutionContext it, bool newVersion, string docId)
            {
                if (docId != null)
                    doc.DocID = docId;
                checked_write_hsm(doc, it.Context, !newVersion, null);
            }

            /// <summary>Units here keep no object catalog beside their tables, so there are no entries to move.</summary>
            void MoveUnitObjectCatalogEntries(DbExecutionContext it, string docId, NorneniaDBCommand cmd) { }
        }
    }
}
