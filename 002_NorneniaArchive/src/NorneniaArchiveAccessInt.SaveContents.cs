/*
 * Handles the content side of saving an archive document on a connection. It feeds each content's
 * and extension's file to a stream list, gathers the file IDs of extensions that are deleted or
 * dropped, inserts content rows through a reusable parameterised insert, and then clears change
 * tracking. GetDeletedFileIds changes the document itself: it removes matching stored extensions
 * from their contents' extension lists while collecting their IDs. It also reads more file IDs
 * from the extension table, so its column list and ReadStoredFileId's column walk must stay in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Nornenia.DB;
using Nornenia.Archive.API;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt: NorneniaArchiveAccessServer
    {
        // Connection:
        // In order to have information about the authentikating process, we provide a class
        // instance that holds this information for a single connection.
        public partial class NorneniaArchiveConnection : System.MarshalByRefObject, INorneniaArchive
        {
            /// <summary>
            /// Visits files in document order: each content's own file, then the files of that
            /// content's extensions. Annotation extensions are included here, unlike in
            /// GetDeletedFileIds.
            /// </summary>
            private void AddContentStreams(InternalDoc doc, Nornenia.Utils.DisposableStreamList streams)
            {
                foreach (InternalCont content in doc.ContentsEx)
                {
                    cb9de6a71a70c879773374ae2a529921c(content.File, streams);
                    foreach (InternalExtension extension in content.ExtensionsEx)
                    {
                        cb9de6a71a70c879773374ae2a529921c(extension.File, streams);
                    }
                }
            }

            /// <summary>
            /// Only NorneniaFileInfo instances are reset. Any other INorneniaFileInfo, or a null
            /// file, fails the pattern match and is left unchanged.
            /// </summary>
            private void ResetFileInfo(INorneniaFileInfo file)
            {
                if (file is NorneniaFileInfo norneniaFileInfo)
                {
                    norneniaFileInfo.ced9ab4ab4e71bf9301b30031865bab73(false);
                }
            }

            /// <summary>
            /// Marks the document, every content and every extension file as unchanged. Removed
            /// items are cleared before the loops, so later change checks start from the current
            /// lists only.
            /// </summary>
            private void AcceptChanges(InternalDoc doc)
            {
                doc.Changed = false;
                // ClearRemoved runs before the loop over contents, and again per content before
                // its extensions are visited.
                doc.ContentsEx.ClearRemoved();
                foreach (InternalCont content in doc.ContentsEx)
                {
                    content.Changed = false;
                    content.ExtensionsEx.ClearRemoved();
                    ResetFileInfo(content.File);
                    foreach (InternalExtension extension in content.ExtensionsEx)
                    {
                        ResetFileInfo(extension.File);
                    }
                }
            }

            /// <summary>
            /// Annotations are the one extension type treated as not stored; every other type
            /// counts.
            /// </summary>
            private static bool IsStoredExtension(ExtensionType extensionType)
            {
                return extensionType != ExtensionType.Annotation;
            }

            /// <summary>
            /// Builds the list in two passes. The first takes the non-annotation extension files of
            /// contents deleted from the document. The second goes through the remaining contents,
            /// adding their deleted non-annotation extensions. It also pulls out stored extensions
            /// already saved with an ID, then looks up their file IDs in the extension table.
            /// </summary>
            private static List<FileID> GetDeletedFileIds(NorneniaArchiveAccessInt.ce0643784b7cc7f01cc6eeae249194203 session, InternalDoc doc)
            {
                List<FileID> fileIds = new List<FileID>();
                List<string> extIds = null;
                foreach (IContent deletedContent in doc.ContentsEx.Deleted)
                {
                    foreach (IExtension deletedExtension in deletedContent.Extensions)
                    {
                        if (deletedExtension.ExType != ExtensionType.Annotation)
                        {
                            fileIds.Add(deletedExtension.File.Id);
                        }
                    }
                }
                // The column order here is the order ReadStoredFileId reads in. FILE_SYSTEM and
                // FILE_PATH come only when the first session flag is set, and HS_FILE_ID is always
                // last when present.
                string columns = "FILE_ID, EX_ID";
                if (session.c782a0e8ac603fee8621d06c7793b0f73.c94ccde824a1d5b9305ba06317f59beb7)
                    columns += ", FILE_SYSTEM, FILE_PATH";
                if (session.c782a0e8ac603fee8621d06c7793b0f73.HybridStoreEnabled)
                    columns += ", HS_FILE_ID";
                foreach (InternalCont content in doc.ContentsEx)
                {
                    // extIds is reset per content, so each content gets its own query and contents
                    // with nothing to look up run none.
                    extIds = null;
                    foreach (IExtension deletedExtension in content.ExtensionsEx.Deleted)
                    {
                        if (deletedExtension.ExType != ExtensionType.Annotation)
                        {
                            fileIds.Add(deletedExtension.File.Id);
                        }
                    }
                    // Walks backwards so RemoveAt does not shift the indices of extensions not yet
                    // visited.
                    for (int index = content.ExtensionsEx.Count - 1; index >= 0; index--)
                    {
                        IExtension extension = content.ExtensionsEx[index];
                        if (IsStoredExtension(extension.ExType))
                        {
                            // Only extensions that already exist (not new) and have a non-empty
                            // ExtId are taken. The content must also be changed, or the
                            // document-level check must pass.
                            if (!string.IsNullOrEmpty(extension.ExtId) && (!extension.IsNew && (doc.c4f46058a611d180635b8f707bdc822a5() || content.Changed)))
                            {
                                if (extIds == null)
                                {
                                    extIds = new List<string>();
                                }
                                extIds.Add(extension.ExtId);
                                // The list's Changed flag is saved and restored around RemoveAt,
                                // so this removal does not itself mark the extension list as
                                // changed.
                                bool changed = content.ExtensionsEx.Changed;
                                content.ExtensionsEx.RemoveAt(index);
                                content.ExtensionsEx.Changed = changed;
                            }
                        }
                    }
                    // Builds one IN query per content. For IDs a and O'Neil the text ends WHERE
                    // EX_ID IN ('a', 'O''Neil'), because single quotes are doubled before each ID
                    // is wrapped in quotes.
                    if (extIds != null)
                    {
                        StringBuilder stringBuilder = null;
                        foreach (string item in extIds)
                        {
                            bool isFirst = stringBuilder == null;
                            if (isFirst)
                            {
                                stringBuilder = new StringBuilder("SELECT " + columns + " FROM " + session.c782a0e8ac603fee8621d06c7793b0f73.c8f4fd063d7c3f01a41f764228b40ef48.Ext + " WHERE EX_ID IN (");
                            }
                            else
                            {
                                stringBuilder.Append(", ");
                            }
                            stringBuilder.AppendFormat("'{0}'", item.Replace("'", "''"));
                        }
                        stringBuilder.AppendFormat(")", new object[0]);
                        using (DBAccess.NorneniaDBCommand norneniaDBCommand = session.ccb96e4e42ced326c79ed3c31650e2136(stringBuilder.ToString()))
                        {
                            using (IDataReader dataReader = norneniaDBCommand.ExecuteReader())
                            {
                                while (dataReader.Read())
                                {
                                    // A non-zero FILE_ID is taken directly. A zero value means the
                                    // file is found from the optional storage columns instead.
                                    long fileId = DBAccess.ConvertValue<long>(dataReader, 0);
                                    if (fileId != 0L)
                                    {
                                        fileIds.Add(new FileID(fileId));
                                    }
                                    else
                                    {
                                        // Column 1 is EX_ID. It is passed as the starting index,
                                        // and ReadStoredFileId moves forward from it.
                                        string extId = DBAccess.ConvertValue<string>(dataReader, 1, null);
                                        FileID storedId = ReadStoredFileId(session.c782a0e8ac603fee8621d06c7793b0f73, doc.Eid, extId, dataReader, 1);
                                        // Rows that give an empty FileID are skipped, so they add
                                        // nothing to the result.
                                        if (!storedId.IsEmpty())
                                        {
                                            fileIds.Add(storedId);
                                        }
                                    }
                                }
                                continue;
                            }
                        }
                    }
                }
                return fileIds;
            }

            /// <summary>
            /// column is the index of the last column already read, and each read pre-increments
            /// it. With both flags set, FILE_SYSTEM is 2, FILE_PATH is 3 and HS_FILE_ID is 4. With
            /// only the hybrid flag, HS_FILE_ID is 2.
            /// </summary>
            private static FileID ReadStoredFileId(A.c5a797b628ed18a064b58fea3e33ce57a.c28c667ba620207e67271b8f80ba3b587.c03caa467233c453495193768fd149b20 archiveInfo, EID eid, string extId, IDataReader reader, int column)
            {
                if (archiveInfo.c94ccde824a1d5b9305ba06317f59beb7)
                {
                    string savedLocation = DBAccess.ConvertValue<string>(reader, ++column, null);
                    string savedName = DBAccess.ConvertValue<string>(reader, ++column, null);
                    // Both path columns are read before the location is checked. So when the
                    // location is empty, column has already passed them and the hybrid read below
                    // lands on HS_FILE_ID.
                    bool hasLocation = !string.IsNullOrEmpty(savedLocation);
                    if (hasLocation)
                    {
                        return new FileID(NorneniaLocalStorage.CreateFromSaved(eid, extId, savedLocation, savedName, ""));
                    }
                }
                if (archiveInfo.HybridStoreEnabled)
                {
                    // The hybrid file ID is built from the HS_FILE_ID value, with 0 when it is
                    // missing, plus the archive of the document's EID.
                    return HybridStoreFile.CreateFileId(DBAccess.ConvertValue<long>(reader, ++column, 0L), eid.Archive);
                }
                // Returned when no storage path applies. The caller tests it with IsEmpty.
                return default(FileID);
            }

            /// <summary>
            /// Inserts one content row. The first call on an insert that is not yet prepared
            /// defines every column with its type and size, then prepares it. Later calls on the
            /// same insert only set new parameter values. Each call executes the insert once.
            /// </summary>
            private void InsertContent(DBAccess.NorneniaDBCommandBuilder.Insert insert, NorneniaArchiveAccessInt.ce0643784b7cc7f01cc6eeae249194203 session, InternalDoc doc, InternalCont content)
            {
                // Every content row takes its last-modified date from the document, not from the
                // content.
                DateTime lastModifiedDate = doc.LastModifiedDate;
                // Both branches must name the same parameters under the same conditions. A column
                // added only to the first branch would get no fresh value on later calls, and one
                // set only in the second would not exist in the prepared statement.
                if (!insert.IsPrepared())
                {
                    insert.AddValue("IMP_ID", DbType.AnsiString, doc.DocID, 28);
                    insert.AddValue("CON_ID", DbType.AnsiString, content.ConId, 28);
                    insert.AddValue("CON_BYTE_SIZE", DbType.Int64, content.File.Size, 19);
                    insert.AddValue("CON_IMPORT_NAME", session.c782a0e8ac603fee8621d06c7793b0f73.caaecc0e8498592ea0b5b75d9b1e060bb(ValidColumnNames.ContField.Exclude.CONIMPORTNAME), content.File.Name, 260);
                    insert.AddValue("CON_CREATION_DATE", DbType.Date, content.CreationDate);
                    insert.AddValue("CON_CREATOR_ID", DbType.Int32, content.CreatorId);
                    insert.AddValue("CON_CREATOR_NAME", session.c782a0e8ac603fee8621d06c7793b0f73.caaecc0e8498592ea0b5b75d9b1e060bb(ValidColumnNames.ContField.Exclude.CONCREATORNAME), content.Creator, 260);
                    insert.AddValue("IMP_VERSION", DbType.Int32, doc.Version);
                    insert.AddValue("CON_VERSION", DbType.Int32, content.Version);
                    insert.AddValue("CON_LAST_MODIFIED", DbType.Date, lastModifiedDate);
                    insert.AddValue("CON_LAST_MODIFIED_ID", session.c782a0e8ac603fee8621d06c7793b0f73.caaecc0e8498592ea0b5b75d9b1e060bb(ValidColumnNames.ContField.Exclude.CONLASTMODIFIEDID), (object)UserIdOrNull);
                    insert.AddValue("CON_LAST_MODIFIED_NAME", session.c782a0e8ac603fee8621d06c7793b0f73.caaecc0e8498592ea0b5b75d9b1e060bb(ValidColumnNames.ContField.Exclude.CONLASTMODIFIEDNAME), cb432a89bb7bacf79d28e95ec85165acd, 260);
                    insert.AddValue("CON_LAST_MODIFIED_MACHINE", session.c782a0e8ac603fee8621d06c7793b0f73.caaecc0e8498592ea0b5b75d9b1e060bb(ValidColumnNames.ContField.Exclude.CONLASTMODIFIEDMACHINE), ca4ca075f446a6ad6e60ea1060e391597, 260);
                    insert.AddValue("COLDFORM_FILE", DbType.Int32, NorneniaArchiveAccessInt.cc4722e8eb9cecc23a03d51d4f82401b9(content.ColdformFile));
                    insert.AddValue("CON_NO_EXTENSIONS", DbType.Int32, content.ExtensionCount);
                    insert.AddValue("HSM_ID", DbType.Int64, content.File.Id.HsmID, 19);
                    // HS_FILE_ID is added only when hybrid storage is on. The same check guards it
                    // when values are set again below.
                    if (session.c782a0e8ac603fee8621d06c7793b0f73.HybridStoreEnabled)
                    {
                        insert.AddValue("HS_FILE_ID", DbType.Int64, HybridStoreFile.GetHsFileIdForDB(content.File.Id), 19);
                    }
                    FileIdEmpty.c2f7bef536c18acfa407e91eade5256bf(content.File.Id);
                    cb0b68587948b7bfb17baaa4a499e12a1(insert, content.UserProps.Values, session.c782a0e8ac603fee8621d06c7793b0f73.c88d34ef540d7731c00e4f6a790fbe9c9);
                    insert.Prepare();
                }
                else
                {
                    // Reuse path: the command is already prepared, so only values change. Names
                    // must match the ones added when it was prepared.
                    insert.SetParamValue("IMP_ID", doc.DocID);
                    insert.SetParamValue("CON_ID", content.ConId);
                    insert.SetParamValue("CON_BYTE_SIZE", content.File.Size);
                    insert.SetParamValue("CON_IMPORT_NAME", content.File.Name);
                    insert.SetParamValue("CON_CREATION_DATE", content.CreationDate);
                    insert.SetParamValue("CON_CREATOR_ID", content.CreatorId);
                    insert.SetParamValue("CON_CREATOR_NAME", content.Creator);
                    insert.SetParamValue("IMP_VERSION", doc.Version);
                    insert.SetParamValue("CON_VERSION", content.Version);
                    insert.SetParamValue("CON_LAST_MODIFIED", lastModifiedDate);
                    insert.SetParamValue("CON_LAST_MODIFIED_ID", (object)UserIdOrNull);
                    insert.SetParamValue("CON_LAST_MODIFIED_NAME", cb432a89bb7bacf79d28e95ec85165acd);
                    insert.SetParamValue("CON_LAST_MODIFIED_MACHINE", ca4ca075f446a6ad6e60ea1060e391597);
                    insert.SetParamValue("COLDFORM_FILE", NorneniaArchiveAccessInt.cc4722e8eb9cecc23a03d51d4f82401b9(content.ColdformFile));
                    insert.SetParamValue("CON_NO_EXTENSIONS", content.ExtensionCount);
                    insert.SetParamValue("HSM_ID", content.File.Id.HsmID);
                    if (session.c782a0e8ac603fee8621d06c7793b0f73.HybridStoreEnabled)
                    {
                        insert.SetParamValue("HS_FILE_ID", HybridStoreFile.GetHsFileIdForDB(content.File.Id));
                    }
                    FileIdEmpty.c2f7bef536c18acfa407e91eade5256bf(content.File.Id);
                    c1782b0ba7836d46c044c60e7617c1684(insert, content.UserProps.Values, session.c782a0e8ac603fee8621d06c7793b0f73.cf92668669982e8e0ee3bbe7599cfb24a);
                }
                // Runs for both branches, so the first content is inserted right after the insert
                // is prepared.
                insert.Execute();
            }
        }
    }
}
