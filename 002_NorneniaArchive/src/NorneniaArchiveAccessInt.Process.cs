/*
 * Writes one document into the archive and then clears its shelved working folder. Process picks
 * the database access info (the caller's, or one it opens itself), decides between insert and
 * update, and completes and checks the document's properties. It then writes an audit entry and
 * lets a plugin take over. If no plugin does, it works out retention, stores contents, writes the
 * document row and deletes replaced separated files. Last come the post-plugins, a commit when it
 * owns the connection, and removal of the shelved folder through Content_ReleaseAll and
 * Try_RemoveDirRecusive. Other helpers rewrite the document row with its check-out status, copy
 * shelved content into the working directory, choose between shelving and archiving, and point a
 * file info at its shelved copy.
 */
using Nornenia;

using Nornenia.Archive.API;

using Nornenia.Audit;
using Nornenia.Debug;

using Nornenia.Utils;

using Nornenia.DB.DBAccess;

using Nornenia.Match;

using Nornenia.Match.Tokens;

using Nornenia.Plugins;

using Nornenia.Archive.HybridStore;

using Nornenia.Match.Evaluation;

using Nornenia.Archive.Audit;

using FileID = Nornenia.Archive.API.FileID;
using ContentSegment = Nornenia.Archive.API.ContentSegment;
using Content = Nornenia.Archive.API.Content;
using InternalDoc = Nornenia.Archive.InternalDocument;
using System;
using System.Collections.Generic;
using System.IO;
using FileList = System.Collections.Generic.List<System.IO.FileInfo>;
using System.Collections.Concurrent;
using System.Linq;

using System.Collections;


using static Nornenia.Archive.API.NorneniaArchiveAccessServer;

using static Nornenia.Archive.Utils;

using NorneniaFileInfo = Nornenia.NorneniaFileInfo;
using System.Diagnostics.Contracts;
using System.Runtime.Remoting;
using System.Data.SqlClient;
using Nornenia.DB;
using ForeignKey = System.Tuple<string, string>;
using DbTableCollection = System.Collections.Generic.List<Nornenia.DB.DBTable>;
using ColumnValidatorList = System.Collections.Generic.List<Nornenia.Archive.Properties.Resources.ColumnValidator>;

using NorneniaColumn = Nornenia.Archive.API.NorneniaColumn;
using ReferenceFilterList = System.Collections.Generic.List<Nornenia.Archive.API.ReferenceFilter>;
using UserValuesList = System.Collections.Generic.List<Nornenia.Archive.API.UserValue>;
using IArchiveTableSchema = System.Collections.Generic.IEnumerable<Nornenia.Archive.API.ArchiveColumn>;
using Nornenia.Match.Service;
using Nornenia.Security;
using Nornenia.Match.CachingIndex;
using Nornenia.Match.CacheIndex.NonPersistant;
using Nornenia.Match.DocIndexPurge;
using Nornenia.Plugins.Runtime;
using Nornenia.Archive.Admin;
using NorneniaArchiveAccessInt = Nornenia.Archive.NorneniaArchiveAccessInt;
using NorneniaArchiveInterface = Nornenia.Archive.API.NorneniaArchiveInterface;
using NorneniaArchiveAccessServer = Nornenia.Archive.API.NorneniaArchiveAccessServer;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Nornenia.Audit.ObjectBase;
using Nornenia.Archive.FileCopy;
using Nornenia.Utils.ProgessPool;
using System.Diagnostics;
using System.Diagnostics.Eventing;
using TableCollection = System.Collections.Generic.List<Nornenia.DB.DBTable>;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
    {
        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {
            /// <param name="forceNewDocIdIsl2archiveDoc">Processing document from the level2 archive, therefore force a new version</param>
            private void Process(InternalDoc internalDocument, SaveDBAccessInfo dbInfoIn = null, bool forceNewDocIdIsl2archiveDoc = false, string docIdIsl2archiveDoc = null)
            {
                // The stopwatch times the whole method. contentStreams disposes every stream added
                // to it during processing. dbInfoOwn is opened only when no dbInfoIn was passed,
                // so this method disposes only access info it created itself and leaves a caller's
                // info open.
                using (NorneniaStopWatch.Create(_swlog, Localize.Get(56281), internalDocument.Eid.Archive, internalDocument.Eid.ArchiveUnit))
                using (Nornenia.Utils.DisposableStreamList contentStreams = new Nornenia.Utils.DisposableStreamList())
                using (SaveDBAccessInfo dbInfoOwn = dbInfoIn != null ? null : DB_GetDBAccessInfo(internalDocument.Eid))
                {
                    // Uses the caller's access info when given, otherwise the one opened above;
                    // every database step below goes through this single value.
                    SaveDBAccessInfo dbInfo = dbInfoIn ?? dbInfoOwn;

                    #region var decl.
                    // The mapping info supplies column definitions, audit flags and the retention
                    // mapping for all later steps, so it is read once here.
                    SimpleConfig.UnitConfig.TableInfoRow objMappingInfo = dbInfo.GetTableInfo;
                    SimpleConfig.UnitConfig dbCurrentInternalDocInfo = dbInfo.CurrentDocInfo;
                    //collect added files
                    List<FileID> filesAdded = new List<FileID>();
                    #endregion

                    #region insert/update Dcument (get ids and set InternalDoc.DocID)
                    // A null or empty DocID marks a new document; an existing DocID can still
                    // become an insert further down when Version is 1.
                    bool insert = String.IsNullOrEmpty(internalDocument.DocID);
                    if (insert)
                    {
                        // A given level2 archive id is taken over as the DocID; only when it is
                        // null is a fresh id created.
                        internalDocument.DocID = docIdIsl2archiveDoc ?? CreateID();
                    } else if (!internalDocument.IsShelvedVersion && !forceNewDocIdIsl2archiveDoc)
                    {
                        // Prüfe ob ex. Doc eine Version ist (und dementsprechend nicht in der Kopfzeile steht)
                        DB_PrepareDocVersioning(dbInfo, internalDocument.Eid, raiseException: true);
                    }

                    // Ergänze Userprops bzw. Prüfe auf dessenVollständigkeit
                    DB_CompleteUserProps(internalDocument, contentStreams);
                    // Documents forced in from the level2 archive skip the completeness and auto
                    // check-out checks. These two checks receive insert before the Version 1 rule
                    // below can change it.
                    if (!forceNewDocIdIsl2archiveDoc)
                    {
                        DB_CheckCompleteStatus(internalDocument, insert, dbInfo);
                        Db_CheckAutocheckOutStatus(objMappingInfo, internalDocument);
                    }

                    // An existing DocID with Version 1 is treated like a new document from here
                    // on: it gets an INSERT, an add audit entry and the insert plugins instead of
                    // the update ones.
                    if (!insert && internalDocument.Version == 1)
                        insert = true;

                    if (insert)
                    {
                        // Audit entries are written only when the machine info flags enable them;
                        // the final value of insert chooses between the add and change events.
                        if (objMappingInfo.MachineInfo.LogDocAdds)
                            DbLog_DocEntry(dbInfo, ArchiveAuditEvents.DocumentAdd, internalDocument, null);
                    }
                    else if (objMappingInfo.MachineInfo.LogDocChanges)
                        DbLog_DocEntry(dbInfo, ArchiveAuditEvents.DocumentChange, internalDocument, null);
                    #endregion

                    #region call Preprocessing/archiveupdateplugin
                    // When the chosen plugin returns true, processing ends here. No content is
                    // stored, no row is written, an own connection is disposed without
                    // DBCloseAndCommit, and Content_ReleaseAll, which sits after the using blocks,
                    // is not reached.
                    if (insert ? NorneniaArchiveAccess.Plugin_InsertDocument(this, dbInfo, internalDocument) :
                        NorneniaArchiveAccess.Plugin_UpdateDocument(this, dbInfo, internalDocument))
                    {
                        return;
                    }

                    #endregion
                    #region Retention Time Handling

                    // The starting month count is the explicit value, or 0 when none is set; the
                    // retention plugin may replace it through ref.
                    int months = internalDocument.ExplicitRetentionTimeMonths.HasValue ? internalDocument.ExplicitRetentionTimeMonths.Value : 0;

                    DateTime? retDate = null;
                    // When the plugin handles retention, its months value is used and retDate
                    // stays null. Otherwise an explicit date wins over explicit months, and both
                    // win over the value derived from the mapping.
                    if (!NorneniaArchiveAccess.Plugin_RetentionTime(this, dbInfo, internalDocument, ref months))
                    {
                        if (internalDocument.ExplicitRetentionDate.HasValue)
                        {
                            retDate = internalDocument.ExplicitRetentionDate.Value;
                            // The explicit date is turned into a month count relative to now, and
                            // the date itself is also kept in retDate for StoreContents.
                            months = HybridStoreAccess.RetMonthsFromNow(retDate.Value, DateTime.Now);

                            // When a retention date column is mapped, the user property is set so
                            // the stored row shows the same date used for the contents.
                            if (objMappingInfo.MappedRetentionDate != null)
                            {
                                if (!string.IsNullOrEmpty(objMappingInfo.MappedRetentionDate.Column))
                                    internalDocument.UserProps[objMappingInfo.MappedRetentionDate.Column].Value = retDate.Value;
                            }
                        } else if (internalDocument.ExplicitRetentionTimeMonths.HasValue)
                        {
                            months = internalDocument.ExplicitRetentionTimeMonths.Value;

                            if (objMappingInfo.MappedRetentionDate != null)
                            {
                                if (!string.IsNullOrEmpty(objMappingInfo.MappedRetentionDate.Column))
                                    internalDocument.UserProps[objMappingInfo.MappedRetentionDate.Column].Value = DateTime.Now.AddMonths(months);
                            }
                        }
                        else {
                            // With neither explicit value, the month count comes from the
                            // retention mapping and the current unit config, and retDate stays
                            // null.
                            months = objMappingInfo.MappedRetentionDate.GetRetentionMonths(dbCurrentInternalDocInfo, internalDocument);
                        }
                    }

                    #endregion

                    #region insert/update Content + StorageSchemes
                    // Contents are stored before the document row is written; the ids of newly
                    // added files are collected into filesAdded.
                    StoreContents(
                        dbInfo,
                        internalDocument.Eid,
                        internalDocument.Contents,

                        months, /// required for RETENTION_DATE

                        retDate,

                        internalDocument.ExplicitStorageSchemeId,
                        filesAdded);
                    #endregion


                    #region collect separated Files

                    // The separated files being replaced are collected here but deleted only after
                    // the document row and content relations are written.
                    List<FileID> deletedFilesSeparated = Rec_getOldIDs_SeparatedFiles(
                        dbInfo,
                        internalDocument);

                    #endregion

                    #region Write Document to Database
                    Db_RegisterDocIDFile(internalDocument);
                    if (insert)
                    {
                        // The insert writes every system column. Columns with a fixed type give an
                        // explicit DbType, while name and machine columns take their definition
                        // from the mapping through GetCol. CheckOutStatus is stored as int and
                        // ExtensionExists as 0 or 1 in an Int16.
                        using (var insertCmd = (Nornenia.DB.DBAccess.NorneniaDBCommandBuilder.Insert)(
                            dbInfo.DocTableConnection
                                .CreateInsert(dbInfo.DocTableName, objMappingInfo.DocColDefinitions.Desc)
                            .AddValue(Localize.Get(9418), System.Data.DbType.AnsiString, internalDocument.DocID)
                            .AddValue(Localize.Get(35870), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCCREATORID), internalDocument.DocCreatorId)
                            .AddValue(Localize.Get(36616), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCCREATORNAME), internalDocument.Creator) 
                            .AddValue(Localize.Get(36290), System.Data.DbType.Date, internalDocument.CreationDate)
                            .AddValue(Localize.Get(36321), System.Data.DbType.Int32, (int)internalDocument.CheckOutStatus)
                            .AddValue(Localize.Get(36356), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCCHECKOUTNAME), internalDocument.CheckOutUser)
                            .AddValue(Localize.Get(36387), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCCHECKOUTMACHINE), internalDocument.CheckOutMachine)
                            .AddValue(Localize.Get(36424), System.Data.DbType.Int32, internalDocument.Version)
                            .AddValue(Localize.Get(36437), System.Data.DbType.Date, internalDocument.LastModifiedDate)
                            .AddValue(Localize.Get(35900), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCLASTMODIFIEDID), internalDocument.LastModifiedId)
                            .AddValue(Localize.Get(36501), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCLASTMODIFIEDNAME), internalDocument.LastModifiedUser)
                            .AddValue(Localize.Get(36540), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCLASTMODIFIEDMACHINE), internalDocument.LastModifiedMachine)
                            .AddValue(Localize.Get(36585), System.Data.DbType.Int32, internalDocument.ContentCount)
                            .AddValue(Localize.Get(36666), System.Data.DbType.Int16, (short)(internalDocument.ExtensionExists ? 1 : 0))


                            ))
                        {
                            // User property values are added to the same insert command, so system
                            // and user columns are written in one statement.
                            DocumentPost(insertCmd, internalDocument.UserProps.Values, objMappingInfo.DocCols);

                            insertCmd.Execute();
                        }
                    }
                    else
                    {
                        // The update leaves the creator and creation date untouched. Unlike
                        // Db_UpdateDocumentEntry, it sets no check-out status column itself;
                        // UpdateDocumentDbEntryCheckOut is called separately first.
                        using (var updateCmd = (Nornenia.DB.DBAccess.NorneniaDBCommandBuilder.Update)(dbInfo.DocTableConnection
                            .CreateUpdate(dbInfo.DocTableName, objMappingInfo.DocColDefinitions.Desc)))
                        {
                            UpdateDocumentDbEntryCheckOut(dbInfo, internalDocument);
                            updateCmd.AddSet(Localize.Get(36356), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCCHECKOUTNAME), internalDocument.CheckOutUser, 150);
                            updateCmd.AddSet(Localize.Get(36387), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCCHECKOUTMACHINE), internalDocument.CheckOutMachine, 150);
                            updateCmd.AddSet(Localize.Get(36424), System.Data.DbType.Int32, internalDocument.Version)
                                .AddSet(Localize.Get(36437), System.Data.DbType.Date, internalDocument.LastModifiedDate)
                                .AddSet(Localize.Get(35900), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCLASTMODIFIEDID), internalDocument.LastModifiedId)
                                .AddSet(Localize.Get(36501), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCLASTMODIFIEDNAME), internalDocument.LastModifiedUser, 150)
                                .AddSet(Localize.Get(36540), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCLASTMODIFIEDMACHINE), internalDocument.LastModifiedMachine, 150)
                                .AddSet(Localize.Get(36585), System.Data.DbType.Int32, internalDocument.ContentCount)
                                .AddSet(Localize.Get(36666), System.Data.DbType.Int16, (short)(internalDocument.ExtensionExists ? 1 : 0));
                            // User property columns are added through DocumentPostUpdate before
                            // the DocID condition is attached.
                            DocumentPostUpdate(updateCmd, internalDocument.UserProps.Values, objMappingInfo.DocCols);

                            // The DocID condition limits the update to this document's row.
                            updateCmd.AddConditionEqual(Localize.Get(9418), System.Data.DbType.AnsiString, internalDocument.DocID, 50)
                                .Execute();
                        }
                    }


                    // Content relations are updated only after the document row exists or has been
                    // updated.
                    Db_StatTable_UpdateContentRelations(
                        dbInfo,
                        internalDocument);

                    #endregion

                    #region delete separated Files

                    // Replaced separated files are deleted only after the new row and contents
                    // have been written.
                    foreach (var id in deletedFilesSeparated)
                        DB_deleteOneFile(dbInfo, id, true);

                    #endregion

                    #region call postproccesing plugin interface

                    // Post-plugins run after all database writes but before an own connection is
                    // committed.
                    if (insert) {
                        NorneniaArchiveAccess.Plugin_PostInsertDocument(this, dbInfo, internalDocument);
                    }
                    else
                    {
                        NorneniaArchiveAccess.Plugin_PostUpdateDocument(this, dbInfo, internalDocument);
                    }

                    #endregion

                    #region Commit/Close Hybrid Store Connection
                    // Only access info opened by this method is committed and closed here; a
                    // caller's dbInfoIn is left for that caller to commit.
                    if (dbInfoOwn != null)
                    {
                        dbInfoOwn.DBCloseAndCommit(); //commit provider tables and close connection
                        dbInfoOwn.IsCommitted = true;
                    }
                    #endregion

                    // The initial delete trigger is registered after the commit, while still
                    // inside the using blocks.
                    Rec_RegisterInitialDeleteTrigger(internalDocument);
                }
                // This runs after the using blocks have closed contentStreams and the own access
                // info, so streams opened on shelved files are closed before their folder is
                // deleted.
                Content_ReleaseAll(internalDocument.Eid);
            }

            /// <summary>
            /// Writes the complete document entry including the check out status to the document table
            /// </summary>
            private void Db_UpdateDocumentEntry(SaveDBAccessInfo dbInfo, InternalDoc internalDocument)
            {
                // Rewrites the row's system columns, including CheckOutStatus, which the update
                // path in Process does not set directly; user columns go through
                // DocumentPostCheckOut.
                SimpleConfig.UnitConfig.TableInfoRow objMappingInfo = dbInfo.GetTableInfo;
                using (var updateCmd = dbInfo.DocTableConnection.CreateUpdate(dbInfo.DocTableName, objMappingInfo.DocColDefinitions.Desc))
                {
                    updateCmd.AddSet(Localize.Get(36321), System.Data.DbType.Int32, (int)internalDocument.CheckOutStatus);
                    updateCmd.AddSet(Localize.Get(36356), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCCHECKOUTNAME), internalDocument.CheckOutUser, 150);
                    updateCmd.AddSet(Localize.Get(36387), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCCHECKOUTMACHINE), internalDocument.CheckOutMachine, 150);
                    updateCmd.AddSet(Localize.Get(36424), System.Data.DbType.Int32, internalDocument.Version);
                    updateCmd.AddSet(Localize.Get(36437), System.Data.DbType.Date, internalDocument.LastModifiedDate);
                    updateCmd.AddSet(Localize.Get(35900), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCLASTMODIFIEDID), internalDocument.LastModifiedId);
                    updateCmd.AddSet(Localize.Get(36501), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCLASTMODIFIEDNAME), internalDocument.LastModifiedUser, 150);
                    updateCmd.AddSet(Localize.Get(36540), objMappingInfo.GetCol(ValidColumnNames.DocField.Exclude.DOCLASTMODIFIEDMACHINE), internalDocument.LastModifiedMachine, 150);
                    updateCmd.AddSet(Localize.Get(36585), System.Data.DbType.Int32, internalDocument.ContentCount);
                    updateCmd.AddSet(Localize.Get(36666), System.Data.DbType.Int16, (short)(internalDocument.ExtensionExists ? 1 : 0));
                    DocumentPostCheckOut(updateCmd, internalDocument.UserProps.Values, objMappingInfo.DocCols);

                    // The DocID condition limits the update to this one document's row.
                    updateCmd.AddConditionEqual(Localize.Get(9418), System.Data.DbType.AnsiString, internalDocument.DocID, 50);
                    updateCmd.Execute();
                }
            }

            /// <summary>
            /// Writes the shelved content into the working directory and registers it as the server file.
            /// </summary>
            private void Content_Shelved(INorneniaFileInfo fi, string fn)
            {
                // FileMode.Create creates the file in the working directory, replacing any file of
                // the same name.
                using (var fsIn = new System.IO.FileStream(
                    System.IO.Path.Combine(Config.WorkingDir, fn),
                    System.IO.FileMode.Create))
                {
                    // Copies the client file stream into the new working-directory file.
                    Md5Value md5 = Nornenia.Utils.Helper.CopyWithMD5(fi.ClientFile, fsIn);

                    // The cast requires the concrete NorneniaFileInfo; any other INorneniaFileInfo
                    // throws InvalidCastException. The server file becomes a shelved id that holds
                    // the relative name fn and the client MD5.
                    NorneniaFileInfo f = (NorneniaFileInfo)fi;
                    f.SetServerFile(new FileIdSheleved(fn, f.ClientMd5));
                }

            }

            private string Content_GetDestinationPath(EID eid)
            {
                // The first EID argument is replaced with 0 and archive, unit and DocID are kept,
                // so EIDs that differ only in that value map to the same folder under the encoded
                // Name.
                EID eidTmp = new EID(0, eid.Archive, eid.ArchiveUnit, eid.DocID);
                return System.IO.Path.Combine(Nornenia.Utils.PathEncoder.Encode(Name), eidTmp.PathFormat());
            }
            private string Content_GetDestinationPath()
            {
                // The root folder for this archive, the encoded Name with no per-document part.
                return  Nornenia.Utils.PathEncoder.Encode(Name);
            }


            private EID Archive_Flow(IDocument internalDocument, AutoCheckOut archiveRule, bool shelveContinue)
            {


                #region Write to Server
                // A document is shelved only when it is already checked out and is either a
                // shelved version or shelveContinue is set; every other combination is archived.
                if (archiveRule.AlreadyCheckedOut)
                {
                    if (((IDocumentDescription)internalDocument).IsShelvedVersion || shelveContinue)
                    {
                        return Shelve(internalDocument);
                    }
                    else
                    {
                        return Archive(internalDocument);

                    }


                }
                else
                {
                    return Archive(internalDocument);

                }
                #endregion            
            }

            /// <summary>
            /// clean the shelved folder of <paramref name="eid"/>
            /// </summary>
            private void Content_ReleaseAll(EID eid)
            {

                #region clean ServerSeparateDir Shelved Folder        
                string path = null;

                // Server connections take their path from Content_GetServerDestinationPath;
                // otherwise the per-document path is combined with the working directory.
                if (IsServerConnection)
                {
                    path = Content_GetServerDestinationPath(eid);
                }
                else
                {
                    path = System.IO.Path.Combine(Config.WorkingDir,
                        Content_GetDestinationPath(eid));
                }

                // A missing folder means nothing was shelved, so the method does nothing.
                if (path != null && System.IO.Directory.Exists(path))
                {
                    // Removes all files and subfolders and then the document folder itself.
                    var t = Try_RemoveDirRecusive(eid, path, true);


                    // After the document folder is removed, its parent is deleted too when it is
                    // now empty, one level up only.
                    string dir = System.IO.Path.GetDirectoryName(path);

                    if (System.IO.Directory.GetFileSystemEntries(dir).Length == 0)
                        System.IO.Directory.Delete(dir);

                }
                #endregion


            }

            /// <summary>
            /// Deletes the content of a directory recursively; returns false if the directory itself could not be removed
            /// </summary>
            /// <param name="eid"></param>
            /// <param name="path"></param>
            /// <param name="removeDir"></param>
            /// <returns></returns>
            private bool Try_RemoveDirRecusive(EID eid,
                string path,
                bool removeDir = false)
            {
                // Works depth-first: each subfolder is emptied and removed, then the files at this
                // level are deleted, then this folder if removeDir is set. File.Delete errors are
                // not caught and leave the method.
                var dirs = System.IO.Directory.GetDirectories(path);
                foreach (var d in dirs)
                {
                    // The result of the nested call is not checked. A subfolder that stays behind
                    // makes this folder's own Delete fail, and that failure is logged and returns
                    // false.
                    Try_RemoveDirRecusive(eid,
                        d,
                        true);
                }

                var files = System.IO.Directory.GetFiles(path);
                foreach (var fr in files)
                {
                    System.IO.File.Delete(fr);
                }

                if (removeDir)
                {
                    try
                    {
                        System.IO.Directory.Delete(path);
                    }
                    catch (Exception e) when (e.HResult == -2147024751)
                    {
                        _log.Info(string.Format(Localize.Get(56306), eid, path), e);

                        return false;

                    }
                    catch (Exception e)
                    {
                        _log.Warn(string.Format(Localize.Get(56306), eid, path), e);

                        return false;
                    }
                }
                // Returns true when removeDir is false or the folder was deleted.
                return true;

            }

            #region Overriding Nonversioning informations
            /// <summary>
            /// When write files sequentially - the content ID comes from a shelved state and need to be restored!
            /// </summary>
            /// <param name="nornenia"></param>
            /// <param name="clearDownStreams"></param>
            private void Content_DownStreamFileRestoring(INorneniaFileInfo nornenia, Nornenia.Utils.DisposableStreamList clearDownStreams)
            {
                // Only NorneniaFileInfo with a shelved other id is redirected. Other files keep
                // their client stream.
                var fi = nornenia as NorneniaFileInfo;
               
                // Only a NorneniaFileInfo whose id carries another id is redirected; any other
                // input keeps its client stream unchanged.
                if (fi != null)
                    if (FileIdHelper.HasOtherId(fi.Id))
                    {
                        // The cast requires the other id to be a FileIdSheleved and throws
                        // otherwise.
                        FileIdSheleved fiShel = (FileIdSheleved)fi.Id.OtherID;

                        // Opens the shelved copy read-only, relative to the working directory, as
                        // written by Content_Shelved.
                        var fs = new System.IO.FileStream(System.IO.Path.Combine(Config.WorkingDir,  fiShel.FilePath), System.IO.FileMode.Open, System.IO.FileAccess.Read);
                        // The shelved stream replaces the client file, together with its length
                        // and the MD5 recorded at shelving time.
                        fi.ChangeClientFile(fs, fs.Length, fiShel.Md5);
                        // The stream is added to the caller's list so that it is disposed with the
                        // list and not left open here.
                        clearDownStreams.Add(fs);
                    }
            }

            #endregion
        }
    }
}
