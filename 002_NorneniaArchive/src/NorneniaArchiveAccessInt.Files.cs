/*
 * Handles the file side of an archive connection: it retires or replaces the files behind content
 * rows, and it reads blobs from several storage backends. Every public method takes a
 * SpinReadLock, directly or through its Purge overload, and most also open a NorneniaStopWatch
 * scope. The write paths resolve the archive and unit definitions through
 * m_eid.NorneniaArchiveSQLDBWriteContext, open a ReadDBScope and change the unit's j{Ext}_conMap
 * table. When the unit's DBConfiguration has EID_TO_VERSION, they also refresh the reverse map,
 * and only then call CommitContext. The read paths send HSM ids to ArchiveAccess and pick a
 * backend for other ids from the runtime type of FileID.OtherID, with GetFile wrapped by before
 * and after hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;

using Nornenia.DB;
using Nornenia.Plugins;

using NorneniaDBCommand = Nornenia.DB.DBAccess.NorneniaDBCommand;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt : Nornenia.Archive.API.NorneniaArchiveAccessServer
    {
        #region NorneniaArchiveConnection

        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {
            #region PutContent

            /// <summary>
            /// Marks conMap rows as deleted and moves the files they reference to the removed list.
            /// With an empty con_id it targets the rev 1 rows of eid.DocID; otherwise it targets
            /// every row with that conId, whatever its rev. Only rows that have extension changes
            /// or a hybrid blob id are touched, and the unit's flags decide which of those two
            /// checks apply.
            /// </summary>
            private void PutContent(EID eid,
                                    short archive_id,
                                    short unit_id,
                                    string con_id)
            {
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                using (Nornenia.NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "PutContent(archive:{0}, unit:{1}, conID:{2})", archive_id, unit_id, con_id))
                {
                    NorneniaArchiveEID.DocDefinition archive_info;
                    NorneniaArchiveEID.DocDefinition.InternalDocumentType unit_info;
                    m_eid.NorneniaArchiveSQLDBWriteContext(archive_id, unit_id, out archive_info, out unit_info);

                    using (ReadDBScope readDBScope = ReadDBScope.Create(archive_info, unit_info, this, RawMode))
                    {
                        // "1 = 0" is a false seed, so each appended " OR ..." clause still gives
                        // valid SQL. With both flags set the filter is "1 = 0 OR j.dbExt_changes
                        // <> 0 OR j.blobId IS NOT NULL". With neither flag set it stays "1 = 0",
                        // so no row matches and nothing is marked deleted.
                        string dbExt_changes = "1 = 0";
                        if (readDBScope.unit_info.DatabaseModified)
                        {
                            dbExt_changes += " OR j.dbExt_changes <> 0";
                        }
                        if (readDBScope.unit_info.HybridStoreEnabled)
                        {
                            dbExt_changes += " OR j.blobId IS NOT NULL";
                        }
                        using (NorneniaDBCommand delete = readDBScope.CreateDBCommand())
                        using (NorneniaDBCommand setModified = readDBScope.CreateDBCommand())
                        {
                            // remove entry from the map
                            if (string.IsNullOrEmpty(con_id))
                            {
                                // Format slots are {0} the extension table suffix, {1} Cont (not
                                // used in this text), {2} the parameter placeholder returned by
                                // AddParameterIn, {3} the literal 1 written to deleted, and {4}
                                // the change filter built above.
                                delete.CommandText = string.Format(
                                    "UPDATE j{0}_conMap SET deleted = {3} WHERE docId = {2} AND rev = 1 AND ({4})",
                                    readDBScope.unit_info.extensionTable.Ext,
                                    readDBScope.unit_info.extensionTable.Cont,
                                    delete.AddParameterIn("docId", DbType.AnsiString, eid.DocID),
                                    1,
                                    dbExt_changes);
                                // Applies {Cont}_join_trim with 1 to the {Cont}_changes column of
                                // every row of the document, with no rev or change filter, so
                                // those rows are also recorded as modified.
                                setModified.CommandText = string.Format(
                                    "UPDATE j{0}_conMap SET " +
                                    "{1}_changes = {1}_join_trim({1}_changes, {3}) " +
                                    "WHERE docId = {2}",
                                    readDBScope.unit_info.extensionTable.Ext,
                                    readDBScope.unit_info.extensionTable.Cont,
                                    setModified.AddParameterIn("docId", DbType.AnsiString, eid.DocID),
                                    1);
                            }
                            else
                            {
                                // Here the deletion is keyed by conId alone, so rows of every rev
                                // for that content are marked, subject to the same change filter.
                                delete.CommandText = string.Format(
                                    "UPDATE j{0}_conMap SET deleted = {2} WHERE conId = {1} AND ({3})",
                                    readDBScope.unit_info.extensionTable.Ext,
                                    delete.AddParameterIn("conId", DbType.AnsiString, con_id),
                                    1,
                                    dbExt_changes);
                                // This branch rewrites dbExt_changes through dbExt_join_trim
                                // instead of the Cont-prefixed column used in the docId branch.
                                setModified.CommandText = string.Format(
                                    "UPDATE j{0}_conMap SET " +
                                    "dbExt_changes = dbExt_join_trim(dbExt_changes, {2}) " +
                                    @"WHERE conId = {1}",
                                    readDBScope.unit_info.extensionTable.Ext,
                                    setModified.AddParameterIn("conId", DbType.AnsiString, con_id),
                                    1);
                            }

                            // File ids are collected while the delete reader is open and are only
                            // acted on after it is disposed. setModified and PutFileID therefore
                            // run with no open reader on the scope.
                            List<FileID> fileids = new List<FileID>();
                            using (IDataReader reader = delete.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Each returned row is read as a content id in column 0 and a
                                    // blob id in column 1.
                                    string dbExt_conId = reader.GetString(0);
                                    long blobId = DBAccess.ConvertValue<long>(reader, 1, 0);
                                    // A non-zero blob id names a hybrid store file directly. Zero,
                                    // which is also the value used for NULL, falls back to
                                    // resolving the file from the archive row, and empty results
                                    // are dropped.
                                    if (blobId != 0)
                                    {
                                        fileids.Add(new FileID(blobId));
                                    }
                                    else
                                    {
                                        FileID file_id = GetFileIDFromArchive(unit_info, eid, dbExt_conId, reader, 1);
                                        if (!file_id.IsEmpty()) fileids.Add(file_id);
                                    }
                                }
                            }
                            // Runs after the delete pass, so the modified marking is applied to
                            // the same rows that were just flagged as deleted.
                            setModified.ExecuteNonQuery();

                            // these will be just moved to the removed list
                            foreach (FileID file_id in fileids)
                            {
                                // Each file is moved on its own. A failure is logged as a warning
                                // with the EID and the file id, and neither the other files nor
                                // the commit are skipped.
                                try
                                {
                                    PutFileID(readDBScope, file_id, true);
                                }
                                catch (System.Exception e)
                                {
                                    c97b7c7fd22f323b66c62cfa0180ce662.WarnFormat(
                                        "cannot put file {1} due to '{2}' for {0}",
                                        eid, file_id, e.Message);
                                }
                            }

                            // update the reverse map
                            if (unit_info.DBConfiguration.ContainsKey("EID_TO_VERSION"))
                            {
                                // Passes con_id unchanged, so an empty con_id reaches
                                // PutContentReverse as it is.
                                PutContentReverse(readDBScope, eid, con_id);
                            }

                            // Commited is set only after CommitContext returns, so an exception at
                            // any earlier step leaves it false when readDBScope is disposed.
                            readDBScope.CommitContext();
                            readDBScope.Commited = true;
                        }
                    }
                }
            }

            #endregion

            #region PutContentEx

            /// <summary>
            /// Stores a new file for one extension of a content and then removes the file it
            /// replaces. A null extension falls back to PutContent, which removes the content's
            /// files instead. Extensions of type Document are rejected.
            /// </summary>
            private void PutContentEx(EID eid,
                                      short archive_id,
                                      short unit_id,
                                      string con_id,
                                      IExtension extension)
            {
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                using (Nornenia.NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "PutContent(archive:{0}, unit:{1}, conID:{2})", archive_id, unit_id, con_id))
                {
                    if (extension == null)
                    {
                        PutContent(eid, archive_id, unit_id, con_id);
                        return;
                    }

                    // A Document extension is refused here. Every other type is stored as a conMap
                    // row whose rev holds the numeric extension type.
                    InternalExtension internalExtension = extension as InternalExtension;
                    if (internalExtension != null &&
                        internalExtension.ExType == ExtensionType.Document)
                    {
                        throw new NorneniaArgumentException(
                            "E_ARCHIVE_EXT_TYPE_UNRECOGNIZED",
                            LangString.CreateOwnRes("Extension type '{0}' is not recognized.", internalExtension.ExType.ToString()));
                    }

                    NorneniaArchiveEID.DocDefinition archive_info;
                    NorneniaArchiveEID.DocDefinition.InternalDocumentType unit_info;
                    m_eid.NorneniaArchiveSQLDBWriteContext(archive_id, unit_id, out archive_info, out unit_info);

                    using (ReadDBScope readDBScope = ReadDBScope.Create(archive_info, unit_info, this, RawMode))
                    {
                        long localFileId = 0;
                        int treeVersion = 0;
                        string folderId = null;
                        string fileName = null;
                        long oldBlobId = 0;

                        using (NorneniaDBCommand cmd1 = readDBScope.CreateDBCommand())
                        {
                            // Column order is fixed: extId, extVer, treeVer and fileId, then path
                            // and fileName when DatabaseModified is set, then blobId when
                            // HybridStoreEnabled is set. The reading code below relies on that
                            // order.
                            cmd1.CommandText = string.Format(
                                                "SELECT extId,extVer,treeVer,fileId{3}{4} FROM j{0}_conMap WHERE conId={1} and rev={2}",
                                                unit_info.extensionTable.Ext,
                                                cmd1.AddParameterIn("conId", DbType.AnsiString, con_id),
                                                cmd1.AddParameterIn("rev", DbType.Int32, Convert.ToInt32(internalExtension.ExType)),
                                                unit_info.DatabaseModified ? ",path,fileName" : "",
                                                unit_info.HybridStoreEnabled ? ",blobId" : ""
                            );

                            using (IDataReader reader = cmd1.ExecuteReader())
                            {
                                // An existing row means the extension is updated in place: its id
                                // is kept, IsNew is false and any old file locations are captured
                                // for removal.
                                if (reader.Read())
                                {
                                    internalExtension.ExtId = reader.GetString(0);
                                    internalExtension.IsNew = false;
                                    // NULL extVer and treeVer read as 1, and a NULL fileId reads
                                    // as 0, meaning there is no local file to delete.
                                    internalExtension.ExtVer = DBAccess.ConvertValue<int>(reader, 1, 1);
                                    treeVersion = DBAccess.ConvertValue<int>(reader, 2, 1);
                                    localFileId = DBAccess.ConvertValue<long>(reader, 3, 0);
                                    // nextCol starts at fileId's index and is pre-incremented for
                                    // each optional column. With both flags set, path is 4,
                                    // fileName is 5 and blobId is 6. With only HybridStoreEnabled
                                    // set, blobId is 4.
                                    int nextCol = 3;
                                    if (unit_info.DatabaseModified)
                                    {
                                        folderId = DBAccess.ConvertValue<string>(reader, ++nextCol, (string)null);
                                        fileName = DBAccess.ConvertValue<string>(reader, ++nextCol, (string)null);
                                    }
                                    if (unit_info.HybridStoreEnabled)
                                    {
                                        oldBlobId = DBAccess.ConvertValue<long>(reader, ++nextCol, 0);
                                    }
                                }
                                else
                                {
                                    // There is no row for this extension yet, so a fresh id is
                                    // created and treeVersion stays 0, which forces the document
                                    // lookup below.
                                    internalExtension.ExtId = CreateID();
                                    internalExtension.IsNew = true;
                                }
                            }
                        } // using(IDbCommand cmd1...

                        // The tree version, and the EID when none was given, come from the
                        // document table when the conMap row had none. A conId missing from that
                        // table stops the call with E_ARCHIVE_NOT_IN_DB before any file is
                        // created.
                        if (treeVersion == 0 || eid == null)
                        {
                            using (IDataReader reader = readDBScope.documentTable.ExecuteSelect(
                                readDBScope.documentColumns, "conId=@conId" + unit_info.extensionTable.Cont, "conId", con_id))
                            {
                                if (reader.Read())
                                {
                                    string docId = DBAccess.ConvertValue<string>(reader, 0, "");
                                    treeVersion = DBAccess.ConvertValue<int>(reader, 1, 0);
                                    // The EID is built from this connection's Location with the
                                    // requested archive and unit and the document's docId.
                                    if (eid == null)
                                        eid = new EID(Location, archive_id, unit_id, docId);
                                }
                                else
                                {
                                    throw new NorneniaArgumentException(
                                        "E_ARCHIVE_NOT_IN_DB",
                                        LangString.CreateOwnRes("Content '{0}' is not in the database.", con_id));
                                }
                            } // using(IDataReader reader = documentTable.ExecuteSelect(...
                        }

                        // create the new file
                        DateTime now = DateTime.UtcNow;
                        // The file record is created with the UTC time, while UpdateDBContent
                        // receives the same moment converted to local time.
                        DateTime local_now = now.ToLocalTime();

                        // The new file is created and the database row is updated before any old
                        // file is deleted. If those steps throw, the old files are still in place.
                        FileID file_id = CreateNewFileID(readDBScope,
                            eid, internalExtension.ExtId, internalExtension.File, unit_info.Compressed, 0, now);

                        UpdateDBContent(readDBScope, con_id, treeVersion, local_now, internalExtension, null);

                        // remove the old file
                        if (localFileId != 0)
                        {
                            // remove the local file
                            ArchiveAccess.DeleteFile(localFileId);
                        }
                        // folderId is only filled when the unit is DatabaseModified and a row
                        // already existed, so new extensions skip this step.
                        if (!string.IsNullOrEmpty(folderId))
                        {
                            // remove local file outside the database
                            NorneniaLocalStorage oldLocalFile = NorneniaLocalStorage.CreateFromSaved(eid, internalExtension.ExtId, folderId, fileName, "");
                            NorneniaLocalAccess.DeleteFile(oldLocalFile);
                        }
                        // The old hybrid store blob is deleted through the archive's
                        // HybridStoreInterface, using the id read before the update.
                        if (oldBlobId != 0)
                        {
                            bool b = archive_info.HybridStoreInterface.DeleteFile(oldBlobId);
                        }

                        // update the reverse map
                        if (unit_info.DBConfiguration.ContainsKey("EID_TO_VERSION"))
                        {
                            // Unlike PutContent, the reverse map is refreshed with a null content
                            // id here.
                            PutContentReverse(readDBScope, eid, null);
                        }

                        readDBScope.CommitContext();
                        readDBScope.Commited = true;
                        return;
                    }
                }
            }

            #endregion

            #region GetFileByConID

            /// <summary>
            /// Resolves the content through RetrieveContent and then fetches its file's Id through
            /// GetFile, so the GetFile hooks apply to it.
            /// </summary>
            public FileOut GetFileByConID(short archive, short unit, string conId)
            {
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                using (Nornenia.NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "GetFileByConID({0})", conId))
                {
                    return GetFile(RetrieveContent(archive, unit, conId).File.Id);
                }
            }

            #endregion

            #region GetFileRetention

            /// <summary>
            /// Returns a retention date only for HSM files and for ids whose OtherID is exactly
            /// HybridStoreFile; every other id gives null. The exact type test means a subclass of
            /// HybridStoreFile does not match here.
            /// </summary>
            public DateTime? GetFileRetention(FileID fileID)
            {
                DateTime? result = null;
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                using (Nornenia.NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "GetFileRetention(hsm:{0})", fileID.IsHsm()))
                {
                    if (fileID.IsHsm())
                    {
                        result = ArchiveFileAccess.HsmFileAccess.TryGetRetentionDate(ArchiveAccess.GetFileInfo(fileID.HsmID));
                    }
                    else if (fileID.OtherID.GetType() == typeof(HybridStoreFile))
                    {
                        var t = (HybridStoreFile)fileID.OtherID;
                        result = m_eid.GetDocDefinition(t.ArchiveId).HybridStoreInterface.GetFileRetentionDate(t.HsFileId);
                    }
                    return result;
                }
            }

            #endregion

            #region GetFileInfo
            /// <summary>
            /// Gets the information about the blob.
            /// </summary>
            /// <param name="fileID">The file ID of the blob.</param>
            /// <returns>Some additional information for the debugging and performance optimization purposes.</returns>
            public IDictionary<string, string> GetFileInfo(FileID fileID)
            {
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                using (Nornenia.NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "GetFileInfo(hsm:{0})", fileID.IsHsm()))
                {
                    // The checks run in order: HSM, then exact HybridStoreFile, then exact
                    // NorneniaLocalStorage. Any other id gets a dictionary built from its OtherID.
                    if (fileID.IsHsm())
                    {
                        return ArchiveAccess.GetFileInfo(fileID.HsmID);
                    }
                    else if (fileID.OtherID.GetType() == typeof(HybridStoreFile))
                    {
                        var file = (HybridStoreFile)fileID.OtherID;
                        return m_eid.GetDocDefinition(file.ArchiveId).HybridStoreInterface.GetFileInfo(file.HsFileId);
                    }
                    else if (fileID.OtherID.GetType() == typeof(NorneniaLocalStorage))
                    {
                        var file = (NorneniaLocalStorage)fileID.OtherID;
                        return NorneniaLocalAccess.GetFileInfo(file);
                    }
                    else
                    {
                        // The fallback lists the OtherID's full type name and its ToString text as
                        // blobId. A null OtherID gives an empty dictionary.
                        var fileInfo = new Dictionary<string, string>();
                        if (fileID.OtherID != null)
                        {
                            fileInfo["type"] = fileID.OtherID.GetType().FullName;
                            fileInfo["blobId"] = fileID.OtherID.ToString();
                        }
                        return fileInfo;
                    }
                }
            }

            #endregion

            #region GetFileHelper
            /// <summary>
            /// Fills result from the backend chosen by fileID. Some branches pass result by ref to
            /// the backend, and others replace it with a newly built FileOut. The type tests use
            /// "is", so the first branch whose type matches wins, and an OtherID of any unlisted
            /// type throws FileIdTypeInvalidException.
            /// </summary>
            private void GetFileHelper(FileID fileID, ref FileOut result)
            {
                if (fileID.IsHsm())
                {
                    ArchiveAccess.GetFile(fileID.HsmID, ref result);
                }
                else if (fileID.OtherID is HybridStoreFile)
                {
                    HybridStoreFile hsf = (HybridStoreFile)fileID.OtherID;
                    m_eid.GetDocDefinition(hsf.ArchiveId).HybridStoreInterface.GetFile(hsf.HsFileId, ref result);
                }
                else if (fileID.OtherID is NorneniaLocalStorage)
                {
                    NorneniaLocalStorage localFile = (NorneniaLocalStorage)fileID.OtherID;
                    result = NorneniaLocalAccess.GetFile(localFile);
                }
                else if (fileID.OtherID is Nornenia3File)
                {
                    Nornenia3File file = (Nornenia3File)fileID.OtherID;
                    // A Nornenia3File needs either a CenteraID or a Path. With neither, it cannot
                    // be located.
                    if (string.IsNullOrEmpty(file.CenteraID) && string.IsNullOrEmpty(file.Path))
                    {
                        // A file with neither a CenteraID nor a Path is rejected before the file
                        // access layer is called.
                        throw new ArgumentOutOfRangeException("CenteraID can't be null");
                    }
                    GetFileAccess().GetFile(file, ref result);
                }
                else if (fileID.OtherID is RetrieveActionFile)
                {
                    GetActionFile((RetrieveActionFile)fileID.OtherID, ref result);
                }
                else if (fileID.OtherID is FileIdDuplicate)
                {
                    FileIdDuplicate dup = (FileIdDuplicate)fileID.OtherID;
                    // A duplicate is followed through the public GetFile, so the lock, the
                    // stopwatch and both hooks run again for the target id. A chain of duplicates
                    // recurses once per link.
                    result = GetFile(dup.FileID);
                }
                else if (fileID.OtherID is FileIdSheleved)
                {
                    FileIdSheleved sheleved = (FileIdSheleved)fileID.OtherID;

                    // The stream opens the file under the shelve location. FileShare.Read |
                    // FileShare.Delete lets others read the file, or delete it, while this stream
                    // is open. The stream goes back to the caller inside the FileOut.
                    FileStream fStream = new FileStream(
                        System.IO.Path.Combine(c8b49656df0b7f64cc38ae56c504b17f8.mShelveLocation, sheleved.FilePath),
                        FileMode.Open, System.IO.FileAccess.Read, FileShare.Read | FileShare.Delete);
                    result = new FileOut(fStream, sheleved.Md5, fStream.Length);
                }
                else if (fileID.OtherID is FileIdGZip)
                {
                    FileIdGZip gzip = (FileIdGZip)fileID.OtherID;
                    result = GetFileInt_GZip(gzip);
                }
                else if (fileID.OtherID is FileIdAttachments)
                {
                    FileIdAttachments attachments = (FileIdAttachments)fileID.OtherID;
                    result = GetFileMerged(attachments);
                }
                else if (fileID.OtherID is FileIdEmpty)
                {
                    FileIdEmpty empty = (FileIdEmpty)fileID.OtherID;
                    result = empty.GetFileInternal();
                }
                else
                {
                    throw new FileIdTypeInvalidException(this, fileID.OtherID.GetType().ToString());
                }
            }
            #endregion

            #region GetFile

            /// <summary>
            /// When OnGetFileBefore returns true, its result is returned at once, and both the
            /// backend lookup and OnGetFileAfter are skipped.
            /// </summary>
            public FileOut GetFile(FileID fileID)
            {
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                using (Nornenia.NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "GetFile(hsm:{0})", fileID.IsHsm()))
                {
                    FileOut result = default(FileOut);
                    if (c5c8690082be1a7616736cbb34cfaa3c7.OnGetFileBefore(this, null, fileID, ref result)) return result;

                    GetFileHelper(fileID, ref result);

                    c5c8690082be1a7616736cbb34cfaa3c7.OnGetFileAfter(this, null, fileID, ref result);
                    return result;
                }
            }

            #endregion

            #region GetFileRange

            /// <summary>
            /// Gets a part of the blob file.
            /// </summary>
            /// <param name="fileID">The file ID of the blob</param>
            /// <param name="position">The begging position for the read - zero based</param>
            /// <param name="length">The desired length for the read - if more available - it will return the range up to the blob file size</param>
            /// <returns>The blob file range.</returns>
            public FileOut GetFileRange(FileID fileID, long position, long length)
            {
                // The same before hook can short-circuit here as well. Hybrid store files are
                // asked for the range directly, while every other backend returns the whole file,
                // which is then wrapped in a ReadStreamRange.
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                using (Nornenia.NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "GetFileRange(hsm:{0})", fileID.IsHsm()))
                {
                    FileOut result = default(FileOut);
                    if (c5c8690082be1a7616736cbb34cfaa3c7.OnGetFileBefore(this, null, fileID, ref result)) return result;

                    if (fileID.OtherID is HybridStoreFile)
                    {
                        HybridStoreFile hsf = (HybridStoreFile)fileID.OtherID;
                        m_eid.GetDocDefinition(hsf.ArchiveId).HybridStoreInterface.GetFileRange(hsf.HsFileId, position, length, ref result);
                    }
                    else
                    {
                        GetFileHelper(fileID, ref result);
                        // The length is clipped to the bytes left after position. For a 1000-byte
                        // file read at position 900 with length 500, the range is 100 bytes and
                        // FileSize becomes 100.
                        long newLength = Math.Min(length, result.FileSize - position);
                        ArchiveFileAccess.ReadStreamRange newStream = new ArchiveFileAccess.ReadStreamRange(result.File, position, newLength);
                        result.File = newStream;
                        result.FileSize = newLength;
                    }

                    c5c8690082be1a7616736cbb34cfaa3c7.OnGetFileAfter(this, null, fileID, ref result);
                    return result;
                }
            }

            #endregion

            #region GetFiles

            /// <summary>
            /// Each element goes through the single-file GetFile, with its own hooks and stopwatch,
            /// inside one outer SpinReadLock. res[i] matches fileID[i], and an empty input gives an
            /// empty array.
            /// </summary>
            public FileOut[] GetFile(FileID[] fileID)
            {
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                {
                    FileOut[] res = new FileOut[fileID.Length];
                    for (int i = 0; i < res.Length; ++i)
                    {
                        res[i] = GetFile(fileID[i]);
                    }
                    return res;
                }
            }

            #endregion

            #region Purge

            /// <summary>
            /// Purges with no callback and no lastModified argument, and drops the count of removed
            /// items.
            /// </summary>
            public void Purge(EID eid)
            {
                Purge(eid, null, null);
            }
            #endregion

            /// <summary>
            /// Runs DocumentPurge inside a scope built for the EID, commits that scope and returns
            /// DocumentPurge's count. The callback and lastModified are passed through to
            /// DocumentPurge unchanged.
            /// </summary>
            public int Purge(EID eid, Func<PurgeFileInfo, bool> callback, DateTime? lastModified)
            {
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                using (Nornenia.NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "Purge({0})", eid.Prefix()))
                {
                    using (NorneniaArchiveAccessInt.ReadDBScope scope = CreateReadDBScope(eid))
                    {
                        int removed = DocumentPurge(eid, callback, lastModified, scope);
                        scope.CommitContext();
                        return removed;
                    }
                }
            }
        }
        #endregion
    }
}
