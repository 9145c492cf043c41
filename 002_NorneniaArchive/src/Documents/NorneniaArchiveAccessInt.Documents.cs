/*
 * Holds the archive's audit event flags, a read-only window over another stream, check-out SQL
 * templates and the connection members that read document rows and check-out state.
 * GetCheckOutStatus reads a document's three check-out columns, and CheckOutStatusOf turns them
 * into a status relative to this session's user and machine. The CheckOutMeta it returns keeps the
 * context and document id, so its later updates hit the same row. Audit entries go through one
 * shared AuditLogger, which marks failures in the description before handing each entry to the
 * audit rules manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Nornenia.Archive.HybridStore;
using Nornenia.Audit;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive.Audit
{
    /// <summary>
    /// A flag set where each specific event also carries its category bit, so (e &amp;
    /// DocumentEvent) != 0 matches every document event; DocumentRead, for example, is 0x10 | 0x1 =
    /// 0x11.
    /// </summary>
    [Flags]
    public enum ArchiveAuditEvents
    {
        /// <summary>
        /// Categories use the lowest bits and specific events start at 0x10, so the two never
        /// overlap.
        /// </summary>
        DocumentEvent = 0x1, ContentEvent = 0x2,
        DocumentRead = 0x10 | DocumentEvent, DocumentDelete = 0x20 | DocumentEvent, DocumentDeleteLogical = 0x40 | DocumentEvent, DocumentRestoreLogical = 0x80 | DocumentEvent,
        DocumentCheckout = 0x100 | DocumentEvent, DocumentCheckin = 0x200 | DocumentEvent, DocumentSendByEmail = 0x400 | DocumentEvent, DocumentSaveLocal = 0x800 | DocumentEvent,
        DocumentInsertToItem = 0x1000 | DocumentEvent, DocumentRemoveFromItem = 0x2000 | DocumentEvent, DocumentRemoveFromTask = 0x4000 | DocumentEvent, DocumentPrint = 0x8000 | DocumentEvent,
        DocumentAdd = 0x10000 | DocumentEvent, DocumentChange = 0x20000 | DocumentEvent, DocumentPurge = 0x40000 | DocumentEvent,
        /// <summary>
        /// Content events start at 0x100000 and carry ContentEvent (0x2), so ContentAdd is
        /// 0x100002.
        /// </summary>
        ContentAdd = 0x100000 | ContentEvent, ContentChange = 0x200000 | ContentEvent, ContentDelete = 0x400000 | ContentEvent,
    }
}

namespace Nornenia.ArchiveFileAccess
{
    /// <summary>A read-only window of another stream, from position for length bytes.</summary>
    public class ReadStreamRange : Stream
    {
        readonly Stream _inner;
        /// <summary>
        /// _start is kept, but Read counts only against _position, which is relative to the
        /// window's start.
        /// </summary>
        readonly long _start, _length;
        long _position;

        public ReadStreamRange(Stream inner, long position, long length)
        {
            // A negative length is clamped to 0, which gives an empty window. A seekable inner
            // stream is moved to the absolute position; otherwise bytes are read and dropped one
            // at a time until position bytes are skipped or the inner stream ends.
            _inner = inner; _start = position; _length = Math.Max(0, length);
            if (inner.CanSeek) inner.Seek(position, SeekOrigin.Begin);
            else for (long skip = position; skip > 0 && inner.ReadByte() >= 0; skip--) { }
        }

        public override int Read([In, Out] byte[] buffer, int offset, int count)
        {
            // The request is capped at the bytes left in the window. With length 100, position 90
            // and count 50, at most 10 bytes are asked for; at the end 0 is asked for, so 0 is
            // returned. The inner stream may return fewer bytes than asked.
            int n = _inner.Read(buffer, offset, (int)Math.Min(count, _length - _position));
            _position += n;
            return n;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => _length;
        /// <summary>
        /// The position can be read, but only the window moves it.
        /// </summary>
        public override long Position { get => _position; set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        /// <summary>
        /// Disposing the window disposes the inner stream too, so the window owns the stream it is
        /// given.
        /// </summary>
        protected override void Dispose(bool disposing) { if (disposing) _inner.Dispose(); base.Dispose(disposing); }
    }
}

namespace Nornenia.Archive
{
    /// <summary>Names of the archive's own columns in the unit tables.</summary>
    internal static class ValidColumnNames
    {
        internal static class DocField
        {
            internal static class Exclude
            {
                public const string DOCCHECKOUTNAME = "DOCCHECKOUTNAME", DOCCHECKOUTMACHINE = "DOCCHECKOUTMACHINE";
            }
        }
    }

    public sealed partial class NorneniaArchiveAccessInt
    {
        // Check-out SQL on the unit's document table: {0} table, {1} state (1 out, 2 in), {2} user, {3} machine,
        // {4} document id, {5} user that must hold it (or none), then archive, user id and the id column.
        internal const string CheckOutDocumentSql = "UPDATE {0} SET DOCCHECKOUT = {1}, DOCCHECKOUTNAME = {2}, DOCCHECKOUTMACHINE = {3} WHERE {8} = {4} AND (DOCCHECKOUTNAME IS NULL OR DOCCHECKOUTNAME = {5});";
        /// <summary>
        /// The holder is compared with LOWER, so {5} must be passed in lower case; only the
        /// holder's row matches. The id column here is placeholder {7}.
        /// </summary>
        internal const string CheckInDocumentSql = "UPDATE {0} SET DOCCHECKOUT = {1}, DOCCHECKOUTNAME = {2}, DOCCHECKOUTMACHINE = {3} WHERE {7} = {4} AND LOWER(DOCCHECKOUTNAME) = {5};";
        /// <summary>
        /// No holder condition: the row is released whoever holds it.
        /// </summary>
        internal const string ServerCheckInDocumentSql = "UPDATE {0} SET DOCCHECKOUT = {1}, DOCCHECKOUTNAME = {2}, DOCCHECKOUTMACHINE = {3} WHERE {6} = {4};";
        /// <summary>
        /// Counts the rows in state 3 (locked) for one DOCID.
        /// </summary>
        internal const string CheckDocumentLockedSql = "SELECT COUNT(*) FROM {0} WHERE DOCID = {1} AND DOCCHECKOUT = 3";

        public partial class NorneniaArchiveConnection
        {
            /// <summary>
            /// Static, so one logger serves every connection.
            /// </summary>
            static readonly AuditLogger m_auditLog = new AuditLogger();
            /// <summary>
            /// The initializer also publishes the same array as NorneniaArchiveAccess.KnownTypes
            /// when this class is first initialized.
            /// </summary>
            static readonly Type[] s_knownTypes = NorneniaArchiveAccess.KnownTypes = new[] { typeof(InternalDoc), typeof(InternalCont), typeof(InternalExtension), typeof(NorneniaFileInfo), typeof(NameCollection<IDescValue>), typeof(ListWithDelete<IContent>), typeof(ListWithDelete<IExtension>), typeof(DescValue), typeof(NorneniaLocalStorage), typeof(FileIdEmpty), typeof(FileIdSheleved) };

            /// <summary>The folder of a document below the shelf or data folder.</summary>
            static string GetRelativeEIDPath(EID eid) => new EID(0, eid.Archive, eid.ArchiveUnit, eid.DocID).PathFormat();

            /// <summary>Sets the values of the given retrieve fields on properties read from a shelved copy.</summary>
            void FillUserProps(IDictionary<string, IDescValue> props, NameCollection<NorneniaArchiveEID.DocDefinition.UserProperty> definitions, IEnumerable<string> docFields, IEnumerable<string> contFields)
            {
                // Only missing keys are added, each as an empty DescValue of its definition's
                // type; values already present are kept.
                foreach (var key in definitions.Keys)
                    if (!props.ContainsKey(key))
                        props[key] = new DescValue(key, definitions[key].Type);
            }

            internal static class DocumentAccess
            {
                /// <summary>
                /// The object file inside a shelved document's folder, the same name as
                /// Constant.ObjFileName.
                /// </summary>
                public const string shelvedDataFile = "packet.xml";
            }

            /// <summary>Resolves the types of shelved documents by name within this server.</summary>
            sealed class NorneniaCoreSerializationBinder : System.Runtime.Serialization.SerializationBinder, IDisposable
            {
                /// <summary>
                /// Tries the assembly-qualified name first. Passing false makes GetType return null
                /// instead of throwing, so the fallback then searches for the bare type name in the
                /// assembly that defines InternalDoc.
                /// </summary>
                public override Type BindToType(string assemblyName, string typeName) => Type.GetType(typeName + ", " + assemblyName, false) ?? typeof(InternalDoc).Assembly.GetType(typeName);
                /// <summary>
                /// There is nothing to release.
                /// </summary>
                public void Dispose() { }
            }

            /// <summary>A session of the server itself (no user), which has no area to check documents out to.</summary>
            bool IsServerConnection => UserName == null;

            /// <summary>
            /// Audit entries name the machine when the session has no user.
            /// </summary>
            string UserForAudit => UserName ?? AccessMachine;

            /// <summary>An opened connection to the database of an archive.</summary>
            public NorneniaDBConnection GetDbConnection(short archive)
            {
                // The connection is opened before it is returned, and the caller must dispose it.
                var connection = m_eid.GetDocDefinition(archive).Info.NorneniaDBConnection();
                connection.Open();
                return connection;
            }

            public TableNames GetTableName(short archive, short archiveUnit)
            {
                // Only the unit result is used; the first out value is discarded.
                m_eid.NorneniaArchiveSQLDBWriteContext(archive, archiveUnit, out _, out var unit);
                return unit.Tables;
            }

            public short DefaultArchive => c8b49656df0b7f64cc38ae56c504b17f8.DefaultArchive;
            public string DefaultArchiveDBScheme => c8b49656df0b7f64cc38ae56c504b17f8.DefaultArchiveDBScheme;

            /// <summary>A raw session hands out the stored files without retrieve actions.</summary>
            bool c57f7f97f9f05bae566cdc69adb28fc71 => RawMode;

            /// <summary>The user properties of a row, starting at column first, in the order of the definitions.</summary>
            NameCollection<IDescValue> _ReadUserProps(IDataReader reader, int first, NameCollection<NorneniaArchiveEID.DocDefinition.UserProperty> definitions)
            {
                var props = new NameCollection<IDescValue>();
                // Definition i is read from column first + i. With first = 7 and three
                // definitions, columns 7, 8 and 9 are read.
                for (int i = 0; i < definitions.Count; i++)
                {
                    var value = new DescValue(definitions.Key(i), definitions[i].Type);
                    object raw = reader.GetValue(first + i);
                    // DBNull becomes null. The false flag is the one AcceptChanges passes when it
                    // resets values after a write.
                    value.SetValue(raw is DBNull ? null : raw, false);
                    props.Add(definitions.Key(i), value);
                }
                return props;
            }

            /// <summary>Columns 4..6 of a document row: retention date, check-out user and machine.</summary>
            void m_ProcessStorageInfo(object retentionDate, string checkOutUser, string checkOutMachine, ref InternalDoc doc)
            {
                // The retention column is converted to a nullable date, with null as the fallback.
                doc.ExplicitRetentionDate = ConvertValue<DateTime?>(retentionDate, null);
                doc.CheckOutUser = checkOutUser;
                doc.CheckOutMachine = checkOutMachine;
            }

            internal static partial class c5c8690082be1a7616736cbb34cfaa3c7
            {
                /// <summary>True when a plugin supplied the metadata itself; no plugin interface offers that hook.</summary>
                internal static bool RaiseBeforeRetrieveMetaData(NorneniaArchiveConnection session, ArchiveContext archive, IDocument doc, IContent con, ref Dictionary<string, object> values) => false;
                internal static void RaiseAfterRetrieveMetaData(NorneniaArchiveConnection session, ArchiveContext archive, IDocument doc, IContent con, Dictionary<string, object> values) { }

                /// <summary>Properties read for a unit that audits reads are written to the audit log.</summary>
                internal static void _ProcessForcedAudit(NorneniaArchiveConnection session, IDictionary<string, IDescValue> props, bool content)
                {
                    // Only the number of properties and the kind of object are formatted, never
                    // their values.
                    c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("read {0} properties of a {1} for '{2}'", props.Count, content ? "content" : "document", session.UserName);
                }
            }

            /// <summary>Hands the archive's audit entries to the audit manager.</summary>
            sealed class AuditLogger
            {
                public void WriteLogEntry(AuditLogEntry entry, bool success)
                {
                    // The entry is changed in place. An empty description becomes "failed", and
                    // "Read" becomes "Read (failed)".
                    if (!success)
                        entry.Description = string.IsNullOrEmpty(entry.Description) ? "failed" : entry.Description + " (failed)";
                    Nornenia.Audit.Rules.Manager.Instance.AddLogEntry(entry);
                }

                public void TestWriteLogEntry(IEnumerable<AuditLogEntry> entries, bool success)
                {
                    // Every entry is written with the same success flag.
                    foreach (var entry in entries)
                        WriteLogEntry(entry, success);
                }
            }

            /// <summary>The check-out state of a document row: 1 checked out (by whom), 3 locked, else checked in.</summary>
            internal CheckOutStatus CheckOutStatusOf(int area, string user, string machine)
            {
                // State 3 wins whoever holds the row.
                if (area == 3)
                    return CheckOutStatus.TemporarilyLocked;
                // Any state but 1, or state 1 with no holder, counts as checked in; states 0 and 2
                // both land here.
                if (area != 1 || user == null)
                    return CheckOutStatus.CheckedIn;
                // The holder is compared without case. A server connection has no UserName, so any
                // holder counts as another user.
                if (!string.Equals(user, UserName, StringComparison.OrdinalIgnoreCase))
                    return CheckOutStatus.CheckedOutByOtherUser;
                // Same user: the machine decides the result. The same user working on another
                // computer gets CheckedOutDiffMachine.
                return string.Equals(machine, AccessMachine, StringComparison.OrdinalIgnoreCase) ? CheckOutStatus.CheckedOut : CheckOutStatus.CheckedOutDiffMachine;
            }

            /// <summary>The check-out state of a document as the check-out code reads it.</summary>
            internal sealed class CheckOutMeta
            {
                /// <summary>
                /// Set by GetCheckOutStatus, so Update writes through the same context to the same
                /// row.
                /// </summary>
                internal ArchiveContext Context;
                internal string DocId;
                public CheckOutStatus Area;
                public bool IsLocked => Area == CheckOutStatus.TemporarilyLocked;

                /// <summary>
                /// Moves state 3 to 2; the condition makes it do nothing unless the row is locked.
                /// </summary>
                public void RemoveLockRequest(EID eid) => Update("DOCCHECKOUT = 2", "DOCCHECKOUT = 3");

                /// <summary>A check-out held under another account of this user is taken over by this session.</summary>
                public void CompleteLockForClient() => Update("DOCCHECKOUTNAME = NULL, DOCCHECKOUT = 2", "DOCCHECKOUT = 1");

                void Update(string set, string condition)
                {
                    using (var cmd = Context.CreateCommand())
                    {
                        // Only the document id is bound as a parameter; the table name, the set
                        // part and the condition are joined in as text from the constants above.
                        cmd.CommandText = "UPDATE " + Context.Tables.Desc + " SET " + set + " WHERE DOCID = " + cmd.AddParameterIn("DOCID", DbType.AnsiString, DocId) + " AND " + condition;
                        // The number of rows changed is ignored, so a row that does not match
                        // raises no error.
                        cmd.ExecuteNonQuery();
                    }
                }
            }

            CheckOutMeta GetCheckOutStatus(ArchiveContext cx, string docId, bool forUpdate)
            {
                using (var cmd = cx.CreateCommand())
                {
                    // The columns are read in the order CheckOutStatusOf takes them.
                    cmd.CommandText = "SELECT DOCCHECKOUT, DOCCHECKOUTNAME, DOCCHECKOUTMACHINE FROM " + cx.Tables.Desc + " WHERE DOCID = " + cmd.AddParameterIn("DOCID", DbType.AnsiString, docId);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (!reader.Read())
                            throw new DocumentNotFoundException(this, docId);
                        // A null state converts to 0 and so reads as checked in.
                        var status = CheckOutStatusOf(ConvertValue<int>(reader, 0, 0), ConvertValue<string>(reader, 1, null), ConvertValue<string>(reader, 2, null));
                        return new CheckOutMeta { Context = cx, DocId = docId, Area = status };
                    }
                }
            }
        }
    }
}

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt
    {
        internal partial class AdditionalHeaderParameter
        {
            /// <summary>Shelved documents are kept in the shelve location, when one is configured.</summary>
            internal bool UseShelf => !string.IsNullOrEmpty(mShelveLocation);
            internal string ShelfDir => mShelveLocation;
            internal short DefaultArchive => _section.defaultArchive;
            /// <summary>
            /// Null when the default archive id is missing from the archive list.
            /// </summary>
            internal string DefaultArchiveDBScheme => _section.archives.FindById(_section.defaultArchive)?.dbScheme;
        }
    }
}
