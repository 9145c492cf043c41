/*
 * Writes documents: it assigns ids and versions, stores changed client files, writes the rows and
 * then resets change tracking. SaveDoc, SaveDocForModify and CheckInAndCommit all route to
 * checked_write_hsm, which opens, commits and disposes its own ArchiveContext whenever the caller
 * passes none. AutoCheckOut wraps a change, so a document this session has not checked out is
 * checked out first and checked in again on Dispose. Clone gives callers a separate copy through a
 * serialization round trip. Shelf names, path encoding, stopwatch texts and copy options are
 * defined here as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Nornenia.Match
{
    /// <summary>Names of the shelf: a shelved document is a folder named by its EID path holding the object file.</summary>
    internal static class Constant
    {
        public const string ObjPrefixSearch = "*";
        public const string ObjFileName = "packet.xml";
    }
}

namespace Nornenia.Archive
{
    /// <summary>Makes any text (a user name) usable as a folder name, and back.</summary>
    internal static class PathEncoder
    {
        public static string Encode(string text) => Uri.EscapeDataString(text ?? "");
        /// <summary>
        /// Decode(Encode(x)) gives x back for any non-null x.
        /// </summary>
        public static string Decode(string text) => Uri.UnescapeDataString(text);
    }

    /// <summary>Stopwatch texts of the document operations.</summary>
    internal static class Messages
    {
        /// <summary>
        /// {0} and {1} are filled in by the callers.
        /// </summary>
        public const string Archive_RetrieveDoc = "Retrieve({0})", Archive_RetrieveDoc2 = "Retrieve({0}, version {1})", Archive_RetrieveDocByDesc = "RetrieveByDesc(archive {0}, unit {1})",
            Archive_RetrieveDocVers = "Versions({0})", Archive_Search = "Search(archive {0}, unit {1})", Archive_SearchDoc = "SearchEids(archive {0}, unit {1})",
            Archive_SearchShelf = "SearchShelf(archive {0}, unit {1})", Archive_MoveContent = "MoveContent({0})";
    }

    /// <summary>Archive options of a copied document: properties set on it after the copy.</summary>
    [Serializable]
    public class DocumentArchiveOptions
    {
        /// <summary>
        /// Starts as an empty list, so SetToDocument on a new instance changes nothing.
        /// </summary>
        public IList<DescValue> Properties { get; set; } = new List<DescValue>();

        public void SetToDocument(IDocument doc)
        {
            foreach (var p in Properties)
                doc.UserProps[p.Name].Value = p.Value;
        }
    }

    public sealed partial class NorneniaArchiveAccessInt
    {
        public partial class NorneniaArchiveConnection
        {
            /// <summary>Checks a document out for the time of a change and checks it in again when it checked it out.</summary>
            internal sealed class AutoCheckOut : IDisposable
            {
                readonly NorneniaArchiveConnection _session;
                readonly EID _eid;
                public bool AlreadyCheckedOut { get; }

                public AutoCheckOut(EID eid, IDocument doc, NorneniaArchiveConnection session)
                {
                    _session = session;
                    _eid = eid;
                    // If the status is one that IsSelfCheckOut accepts, nothing is checked out
                    // here and Dispose does nothing.
                    AlreadyCheckedOut = doc.CheckOutStatus.IsSelfCheckOut();
                    if (!AlreadyCheckedOut)
                    {
                        // Any other status, such as CheckedOutByOtherUser or TemporarilyLocked,
                        // throws and reports the holder's user and machine.
                        if (doc.CheckOutStatus != CheckOutStatus.CheckedIn && doc.CheckOutStatus != CheckOutStatus.Available)
                            throw new DocumentNotCheckedOutException(session, doc.CheckOutStatus, ((InternalDoc)doc).CheckOutUser, ((InternalDoc)doc).CheckOutMachine);
                        session.CheckOut(eid, true);
                    }
                    // The in-memory document is marked as checked out by this session and machine,
                    // also when it already was, so the code that follows sees the check-out
                    // without reading it again.
                    var internalDoc = (InternalDoc)doc;
                    internalDoc.CheckOutUser = session.UserName;
                    internalDoc.CheckOutMachine = session.AccessMachine;
                    internalDoc.CheckOutStatus = CheckOutStatus.CheckedOut;
                }

                public void Dispose()
                {
                    // Only a check-out made by this object is checked in; one that existed before
                    // stays.
                    if (!AlreadyCheckedOut)
                        _session.CheckIn(_eid);
                }
            }

            /// <summary>A copy of the document for the caller, so the one read stays with the read.</summary>
            InternalDoc Clone(EID eid, InternalDoc doc, bool withContents)
            {
                // The serialize and deserialize round trip makes a deep copy, so every object the
                // document refers to must be serializable.
                var formatter = new BinaryFormatter();
                using (var buffer = new MemoryStream())
                {
                    formatter.Serialize(buffer, doc);
                    buffer.Position = 0;
                    var copy = (InternalDoc)formatter.Deserialize(buffer);
                    // The copy's location is taken from the EID the caller asked for.
                    copy.LocationID = eid.Location;
                    if (!withContents)
                        copy.ContentsEx = new ListWithDelete<IContent>();
                    copy.Changed = false;
                    return copy;
                }
            }

            bool CheckEidFound(EID eid, List<InternalDoc> docs)
            {
                // Never returns false; an empty list throws.
                if (docs.Count == 0)
                    throw new DocumentNotFoundException(this, eid.ToString());
                return true;
            }

            /// <summary>
            /// Each call makes a new context, which the caller must dispose.
            /// </summary>
            ArchiveContext CreateConnectionHandler(EID eid) => new ArchiveContext(this, eid);
            ArchiveContext check_prefix(EID eid) => new ArchiveContext(this, eid);
            /// <summary>
            /// The EID has the session's location and no document id.
            /// </summary>
            ArchiveContext check_prefix(short archive, short unit) => new ArchiveContext(this, new EID(Location, archive, unit));

            IDocument RetrieveForUpdate(EID eid, ArchiveContext handler)
            {
                // Loads version 0 with its contents; a null result throws.
                return handler.LoadDocument(eid.DocID, 0, true) ?? throw new DocumentNotFoundException(this, eid.ToString());
            }

            InternalDoc GetContainingDocument(ArchiveContext handler, string docId, bool withContents)
            {
                return handler.LoadDocument(docId, 0, withContents) ?? throw new DocumentNotFoundException(this, docId);
            }

            IDocument CopyDocument(EID old, ArchiveContext context)
            {
                return context.LoadDocument(old.DocID, 0, true) ?? throw new DocumentNotFoundException(this, old.ToString());
            }

            void LogUnchangedDocument(EID eid)
            {
                c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("Archive: document {0} is unchanged and not written again", eid);
            }

            void SaveDoc(InternalDoc doc, ArchiveContext handler, bool keepVersion, object unused) => checked_write_hsm(doc, handler, keepVersion, null);

            /// <summary>
            /// With no context, checked_write_hsm opens, commits and disposes one of its own.
            /// </summary>
            void SaveDocForModify(IDocument doc, AutoCheckOut checkOut, bool forceShelf) => checked_write_hsm((InternalDoc)doc, null, false, null);

            EID CheckInAndCommit(IDocument doc, AutoCheckOut checkOut, bool forceShelf)
            {
                checked_write_hsm((InternalDoc)doc, null, false, null);
                // Returns the document's EID after the write, so a new document comes back with
                // its new id.
                return doc.Eid;
            }

            /// <summary>
            /// Writes a document as its next version: new ids for a new document and new contents, the
            /// new client files into the store, then the rows. Without a context it writes and commits on
            /// its own connection.
            /// </summary>
            void checked_write_hsm(InternalDoc doc, ArchiveContext context, bool keepVersion, object unused)
            {
                // A context of our own is made only when none is given; for a new document its EID
                // uses an empty id.
                ArchiveContext own = context == null ? new ArchiveContext(this, new EID(Location, doc.Archive, doc.ArchiveUnit, doc.DocID ?? "")) : null;
                var ctx = context ?? own;
                try
                {
                    // One timestamp for the whole write, so the document, its contents and its
                    // extensions all share it.
                    DateTime now = DateTime.Now;
                    if (doc.DocID == null)
                    {
                        doc.DocID = CreateID();
                        // A new document starts at version 0, which the increment below makes 1;
                        // with keepVersion it stays 0.
                        doc.Version = 0;
                        doc.Creator = UserName;
                        doc.DocCreatorId = UserIdOrNull;
                        doc.CreationDate = now;
                        doc.LocationID = Location;
                    }
                    else if (!keepVersion)
                        doc.Version = ctx.LoadVersions(doc.DocID, false).Select(v => v.Version).DefaultIfEmpty(doc.Version).Max();
                    if (!keepVersion)
                        doc.Version++;
                    doc.LastModifiedDate = now;
                    doc.LastModifiedUser = UserName;
                    doc.LastModifiedMachine = AccessMachine;
                    doc.LastModifiedId = UserIdOrNull;
                    for (int i = 0; i < doc.ContentsEx.Count; i++)
                    {
                        var cont = (InternalCont)doc.ContentsEx[i];
                        // Order is renumbered by list position, so removed contents leave no gaps.
                        cont.Order = i;
                        if (cont.ConId == null)
                        {
                            cont.ConId = CreateID();
                            cont.Creator = UserName;
                            cont.CreatorId = UserIdOrNull;
                            cont.CreationDate = now;
                        }
                        // Version 0 means the content was never written, so new content goes from
                        // 0 to 1.
                        if (cont.Version == 0 || cont.Changed)
                        {
                            cont.Version++;
                            cont.LastModifiedDate = now;
                            cont.LastModifiedUser = UserName;
                            cont.LastModifiedMachine = AccessMachine;
                            cont.LastModifiedId = UserIdOrNull;
                        }
                        if (cont.File.Changed || cont.File.Id.OtherID is FileIdDuplicate)
                        {
                            // The file is stored under the content id and version, for example
                            // "abc_2", when it changed or its id is a FileIdDuplicate.
                            FileID id = StoreFile(doc.Eid, cont.ConId + "_" + cont.Version, cont.File);
                            if (id.OtherID is NorneniaLocalStorage local)
                            {
                                // For local storage, the saved id and path are kept as the
                                // content's user properties.
                                cont.UserProps[NorneniaArchiveEID.LocalFileId] = new DescValue(NorneniaArchiveEID.LocalFileId, local.SavedId);
                                cont.UserProps[NorneniaArchiveEID.LocalFilePath] = new DescValue(NorneniaArchiveEID.LocalFilePath, local.SavedPath);
                            }
                        }
                        foreach (InternalExtension ext in cont.Extensions)
                        {
                            if (ext.ExtId == null)
                            {
                                ext.ExtId = CreateID();
                                ext.CreationDate = now;
                            }
                            // Only changed extensions get a new version and have their file
                            // stored; IsNew is cleared only here.
                            if (ext.Changed)
                            {
                                ext.ExtVer++;
                                ext.LastModifiedDate = now;
                                ext.LastModifiedUser = UserName;
                                ext.LastModifiedMachine = AccessMachine;
                                ext.LastModifiedId = UserIdOrNull;
                                if (ext.File.Changed || ext.File.Id.OtherID is FileIdDuplicate)
                                    StoreFile(doc.Eid, ext.ExtId + "_" + ext.ExtVer, ext.File);
                                ext.IsNew = false;
                            }
                        }
                        cont.Changed = false;
                    }
                    // If this throws, our own context is not committed and AcceptChanges is
                    // skipped, so the change flags stay set while the ids and versions already
                    // given remain on the document.
                    ctx.WriteDocument(doc);
                    // Only a context made here is committed; the caller's context is left for the
                    // caller to commit.
                    if (own != null)
                        own.Commit();
                    AcceptChanges(doc);
                }
                finally
                {
                    // Disposed on success and on failure alike.
                    own?.Dispose();
                }
            }

            /// <summary>After a write the document counts as unchanged again.</summary>
            static void AcceptChanges(InternalDoc doc)
            {
                // The cast throws if a content is not an InternalCont.
                foreach (var cont in doc.ContentsEx.Cast<InternalCont>())
                {
                    // Null values are skipped; each other value is set again to itself with the
                    // false flag.
                    foreach (var v in cont.UserProps.Values.Where(v => v != null))
                        v.SetValue(v.Value, false);
                    // The removed entries of the extension list are cleared, as the removed
                    // contents are below.
                    cont.ExtensionsEx.ClearRemoved();
                    cont.Changed = false;
                }
                foreach (var v in doc.UserProps.Values.Where(v => v != null))
                    v.SetValue(v.Value, false);
                doc.ContentsEx.ClearRemoved();
                doc.Changed = false;
            }

            /// <summary>The NorneniaInfo server, which can take over check-out and check-in of documents.</summary>
            readonly NorneniaInfoClient _lastUpdate = new NorneniaInfoClient();

            void AbortNorneniaInfoDocumentUpdateSession(EID eid) => _lastUpdate.AbortDocumentUpdateSession(this, eid);

            /// <summary>
            /// The folder name of this user's shelf; a session with no user encodes as empty text.
            /// </summary>
            string GetShelfDirName() => PathEncoder.Encode(UserName);
        }
    }
}
