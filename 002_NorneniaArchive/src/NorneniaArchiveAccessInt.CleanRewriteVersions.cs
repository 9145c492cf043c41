/*
 * Deletes chosen versions of an archived document and rebuilds a document from chosen versions.
 * Both public methods take the same spin read lock, start a stopwatch and work through one
 * execution context from GetIt, and only the success path sets it.Success. CleanVersion loads
 * every version and splits them into kept and deleted lists. It takes a write lock, removes
 * unshared hybrid-store files and version rows from the oldest deleted version upward, and when
 * the newest version is removed it promotes the highest kept version into the top-layer rows.
 * RewriteDocument moves all rows of the document to a fresh ID and then writes each kept version
 * back under the original ID as a new version. GetDocVersionsString builds debug output, and
 * DeleteHSFile turns protected-file failures into DocumentIsProtectedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Serialization;
using static Nornenia.DB.DBAccess;
using Nornenia.DB;
using log4net;
using Nornenia.Archive.API;
using Nornenia.Plugins;
using Nornenia.Archive.HybridStore;

namespace Nornenia.Archive
{
// ReSharper disable once InconsistentNaming
    public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
    {
        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {
            /// <summary>
            /// Keeps only the versions listed in keepVersions and deletes the rest. A null or empty
            /// list means keep only the newest version, and a 0 entry stands for the newest
            /// version. A non-empty list is the caller's own object and is changed in place: its
            /// zero is replaced and it is sorted. Throws NotSupportedException when any version has
            /// an explicit retention or a touched container has extensions. Throws
            /// ArgumentException when no existing version would be kept.
            /// </summary>
            public void CleanVersion(EID eid, List<int> keepVersions)
            {
                // Stays at its default until LockForWriting runs, so the finally block releases a
                // lock only when one was taken and reported TemporarilyLocked.
                WriteLockResult writeLock = default(WriteLockResult);

                TableNames tableNames = GetTableName(eid.Archive, eid.ArchiveUnit);

                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                {
                    using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, Nornenia.NorneniaArchiveLog.StopWatchFormat620, eid.Prefix()))
                    {
                        using (var it = GetIt(eid))
                        {
                            // The four helpers share the context it and are bound to the DescV,
                            // Desc, ContV and Cont tables. The two description helpers key on the
                            // same pair of column names, and the two content helpers key on DOCID
                            // and CONVER.
                            using (var updateDescValFile1 = UpdateDescValFile.Create(it, eid, tableNames.DescV, "DELETEUPDATEDESCV", "DELETEUPDATEDESC"))
                            {
                                using (var updateDescFile1 = UpdateDescValFile.Create(it, eid, tableNames.Desc, "DELETEUPDATEDESCV", "DELETEUPDATEDESC"))
                                {
                                    using (var updateContValFile1 = UpdateDescValFile.Create(it, eid, tableNames.ContV, "DOCID", "CONVER"))
                                    {
                                        using (var updateContFile2 = UpdateDescValFile.Create(it, eid, tableNames.Cont, "DOCID", "CONVER"))
                                        {
                                            {
                                                // Insert builder for the top-layer Cont table on the
                                                // context's connection and transaction. Only
                                                // InsertCont uses it, when the highest kept version
                                                // holds a container that the top layer lacks.
                                                using (var insert = new NorneniaDBCommandBuilder.Insert(it.Connection, it.Transaction, tableNames.Cont))
                                                {
                                                    // create command object
                                                    using (var cmd = it.CreateCommand())
                                                    {
                                                        it.cmdCacheOn = true;

                                                        // Prepared once against the ContV table with the
                                                        // statement text from StopWatchFormat9874. The
                                                        // values 1 are placeholders that are overwritten
                                                        // through SetParamValue before each ExecuteNonQuery
                                                        // in the deletion loop.
                                                        cmd.FormatCommandText(Nornenia.NorneniaArchiveLog.StopWatchFormat9874, tableNames.ContV, cmd.AddParameterIn("DOCID",   DbType.AnsiString, eid.DocID, 30),
                                                                                                                                        cmd.AddParameterIn("CONVER",  DbType.Int32, 1),
                                                                                                                                        cmd.AddParameterIn("DOCVER",  DbType.Int32, 1));

                                                        // Used only in the error log. It stays -1 when the
                                                        // failure happens before the deletion loop, and
                                                        // otherwise names the version being deleted when the
                                                        // exception was thrown.
                                                        int lastValidVersion = -1;

                                                        try
                                                        {
                                                            using (var fetchInternalDocHelper2 = new FetchInternalDocHelper(eid, this, it))
                                                            {
                                                                // Returns all versions of the document. The list
                                                                // must not be empty: Max below throws
                                                                // InvalidOperationException on an empty sequence,
                                                                // and the catch block logs that and rethrows it.
                                                                List<InternalDoc> existingVersions = fetchInternalDocHelper2.Fetch(true);
                                                            
                                                                // The default list {0} becomes {latest} just below,
                                                                // so calling with null or an empty list keeps only
                                                                // the newest version.
                                                                if (keepVersions == null || keepVersions.Count == 0)
                                                                {
                                                                    keepVersions = new List<int> { 0 };
                                                                }

                                                                // replace zero with the latest version
                                                                int iIndex = keepVersions.IndexOf(0);
                                                                // Only the first 0 is replaced. With versions 1 to
                                                                // 5, {0,3} becomes {5,3}, while {0,0} becomes {5,0}
                                                                // and the remaining 0 matches no version.
                                                                if (iIndex >= 0)
                                                                {
                                                                    keepVersions[iIndex] = existingVersions.Max(doc => doc.Version);
                                                                }

                                                                // Any version whose explicit retention is 0 or more
                                                                // blocks the whole clean. The check runs before any
                                                                // row is touched or any lock is taken.
                                                                if (existingVersions.Any(doc => doc.ExplicitRetentionTimeMonths >= 0))
                                                                {
                                                                    throw new NotSupportedException(Nornenia.NorneniaArchiveLog.StopWatchFormat259525);
                                                                }

                                                                // The versions are ordered newest first, so docsToKeep
                                                                // and docsToDelete below come out newest first
                                                                // too.
                                                                keepVersions.Sort();
                                                                // Swapping x and y in CompareTo sorts in descending
                                                                // order, so 2,5,3 becomes 5,3,2 and
                                                                // existingVersions[0] is the newest version.
                                                                existingVersions.Sort((x, y) => y.Version.CompareTo(x.Version));

                                                                List<InternalDoc> docsToKeep = new List<InternalDoc>();
                                                                List<InternalDoc> docsToDelete = new List<InternalDoc>();

                                                                if (c97b7c7fd22f323b66c62cfa0180ce662.IsDebugEnabled)
                                                                {
                                                                    string existingVersionsString = GetDocVersionsString(existingVersions);
                                                                    c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("Existing versions: \r\n{0}", existingVersionsString);
                                                                }

                                                                foreach (var doc in existingVersions)
                                                                {
                                                                    // Membership is a plain Contains test, so duplicate
                                                                    // numbers in keepVersions do no harm and numbers
                                                                    // matching no version are ignored. Example: versions
                                                                    // 5,4,3,2,1 with keep {2,5} give docsToKeep 5,2 and
                                                                    // docsToDelete 4,3,1.
                                                                    bool keep = keepVersions.Contains(doc.Version);
                                                                    if (c97b7c7fd22f323b66c62cfa0180ce662.IsDebugEnabled)
                                                                    {
                                                                        c97b7c7fd22f323b66c62cfa0180ce662.Debug(string.Format("Document {0}: version {1}: {2}", eid, doc.Version, keep ? "keep version" : "will be deleted"));
                                                                    }

                                                                    if (keep)
                                                                    {
                                                                        docsToKeep.Add(doc);
                                                                    }
                                                                    else
                                                                    {
                                                                        docsToDelete.Add(doc);
                                                                    }
                                                                }

                                                                // Returns before any lock is taken. The finally
                                                                // block still runs DisableContent, and it.Success is
                                                                // never set on this path.
                                                                if (docsToDelete.Count == 0)
                                                                {
                                                                    c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("Document {0}: CleanVersion has no versions to delete.", eid);
                                                                    return;
                                                                }

                                                                // If every version landed in docsToDelete the
                                                                // document would be left empty, so the request is
                                                                // rejected. Example: keep {9} against versions 1 to
                                                                // 5.
                                                                if (docsToKeep.Count == 0)
                                                                {
                                                                    string message = string.Format("Document {0}: all {1} versions are marked for delete and could not be kept.", eid, string.Join(", ", docsToKeep));
                                                                    c97b7c7fd22f323b66c62cfa0180ce662.ErrorFormat("File NorneniaArchive_Int.dll; " + message);
                                                                    throw new ArgumentException(message);
                                                                }

                                                                // get hold of a write lock.
                                                                // during the next operations other threads can't us (for the same doc) as it's locked.
                                                                writeLock = LockForWriting(it, eid, true);

                                                                // sanitize the top level container and contents attached to it for all versions.
                                                                // for dead documents it's not needed, but it does no harm either.
                                                                InternalDoc latestDocVersion    = existingVersions[0];
                                                                // docsToKeep is newest first, so this is the highest
                                                                // kept version.
                                                                InternalDoc firstDocVersionToKeep = docsToKeep[0];

                                                                // existingVersions[0] is the latest version after the
                                                                // sort. When it is also the highest kept version,
                                                                // the top-layer rework below is skipped.
                                                                bool topLayerIsAffectedByVersionClean = latestDocVersion.Version != firstDocVersionToKeep.Version;
                                                                // Example with versions 5 down to 1: keep {2,5}
                                                                // keeps the newest version, so the flag is false and
                                                                // the top layer is left alone. Keep {2,3} sets it,
                                                                // and the newest version's referenced files are
                                                                // removed first.
                                                                if (topLayerIsAffectedByVersionClean)
                                                                {
                                                                    // Runs once, before the per-version loop, and only
                                                                    // for the newest version.
                                                                    DeleteOneOldVersionDescUserProps(it, latestDocVersion);
                                                                }

                                                                {
                                                                    // Runs from the lowest version to delete up to
                                                                    // the highest. lastValidVersion records each version
                                                                    // for the error log.
                                                                    for (int index = docsToDelete.Count - 1; index >= 0; index--)
                                                                    {
                                                                        // Walking back from the end of the newest-first list
                                                                        // handles docsToDelete 4,3,1 as 1, then 3, then 4.
                                                                        // The newest version, when deleted, therefore comes
                                                                        // last, and its promotion step runs after all older
                                                                        // rows are gone.
                                                                        InternalDoc doc = docsToDelete[index];
                                                                        lastValidVersion = doc.Version;

                                                                        foreach (var content in doc.Contents)
                                                                        {
                                                                            // if this container has extensions we can't re-write it!
                                                                            InternalCont internalCont = (InternalCont) content;
                                                                            InternalCont existingCont;
                                                                            // The returned flags decide below whether the
                                                                            // hybrid-store file and the content row may be
                                                                            // removed, judged against all kept versions.
                                                                            // existingCont is the kept counterpart of this
                                                                            // container when one is found, and null otherwise.
                                                                            FileFlags deleteAction = FindFileIndex(docsToKeep, -1, internalCont, out existingCont);

                                                                            // Both the container being deleted and its kept
                                                                            // counterpart must have no extensions; otherwise the
                                                                            // whole clean stops with NotSupportedException and
                                                                            // reaches the catch block.
                                                                            if (internalCont.Extensions != null && internalCont.Extensions.Count > 0)
                                                                            {
                                                                                throw new NotSupportedException(Nornenia.NorneniaArchiveLog.StopWatchFormat259525);
                                                                            }

                                                                            // When no kept counterpart exists, existingCont is
                                                                            // null and this check is skipped.
                                                                            if (existingCont != null && existingCont.Extensions != null && existingCont.Extensions.Count > 0)
                                                                            {
                                                                                throw new NotSupportedException(Nornenia.NorneniaArchiveLog.StopWatchFormat259525);
                                                                            }

                                                                            // delete HSFile
                                                                            if (!deleteAction.HasFlag(FileFlags.SameFile))
                                                                            {
                                                                                // The file is removed only when no kept version uses
                                                                                // the same file. A protected file surfaces as
                                                                                // DocumentIsProtectedException through the
                                                                                // three-argument overload below.
                                                                                DeleteHSFile(it, doc, internalCont.File);
                                                                            }

                                                                            // Unshared content loses exactly one row: the
                                                                            // top-layer Cont row if the top layer points at this
                                                                            // very container version, otherwise its ContV row.
                                                                            if (!deleteAction.HasFlag(FileFlags.SameContent))
                                                                            {
                                                                                // Null when the newest version does not contain this
                                                                                // container ID, which sends the case to the ContV
                                                                                // branch.
                                                                                InternalCont topLayerContainer = latestDocVersion.GetInternalContentByID(internalCont.ConId);
                                                                                // The container is also the one the top layer
                                                                                // currently points at. Its top-layer row is dropped
                                                                                // only if the highest kept version does not hold this
                                                                                // container at all.
                                                                                if (topLayerContainer != null && topLayerContainer.Version == internalCont.Version)
                                                                                {
                                                                                    // top layer version is same as a version that we delete.
                                                                                    // is it the oldest one, too?
                                                                                    InternalCont oldestVersionCont = firstDocVersionToKeep.GetInternalContentByID(internalCont.ConId);

                                                                                    // If the highest kept version still holds this
                                                                                    // container, its top-layer row is not deleted here
                                                                                    // but overwritten by UpdateContent after the loop.
                                                                                    if (oldestVersionCont == null)
                                                                                    {
                                                                                        int keepVersion = updateContFile2.DeleteOneOldVersionDesc(internalCont.ConId, internalCont.Version);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Every other version of the container has only a
                                                                                    // ContV row, which is removed by container ID and
                                                                                    // container version.
                                                                                    int keepVersion = updateContValFile1.DeleteOneOldVersionDesc(internalCont.ConId, internalCont.Version);
                                                                                }
                                                                            }

                                                                            // Runs the prepared ContV command for the lowest
                                                                            // kept version that still holds the container.
                                                                            // docsToKeep is newest first, so FindLast returns
                                                                            // the lowest-numbered match: if kept versions 5 and
                                                                            // 2 both hold it, version 2 is chosen.
                                                                            if (internalCont.LastValidDocverBeforeDel > 0)
                                                                            {
                                                                                // Find last kept doc ver with the cont id
                                                                                InternalDoc lastKeptDoc = docsToKeep.FindLast(idoc => idoc.Contents.Any(icont => icont.ConId == internalCont.ConId));
                                                                                // When no kept version holds the container, nothing
                                                                                // is executed.
                                                                                if (lastKeptDoc != null)
                                                                                {
                                                                                    // Gives the container version as held by that kept
                                                                                    // version; DOCID is taken from the document rather
                                                                                    // than from eid.
                                                                                    IContent veryLatestCon = lastKeptDoc.GetContentByID(internalCont.ConId);
                                                                                    cmd.SetParamValue("DOCID",      lastKeptDoc.DocID);
                                                                                    cmd.SetParamValue("CONVER",     veryLatestCon.Version);
                                                                                    cmd.SetParamValue("DOCVER",     lastKeptDoc.Version);
                                                                                    cmd.ExecuteNonQuery();
                                                                                }
                                                                            }
                                                                        }

                                                                        // Removing the top-layer version moves the highest
                                                                        // kept version's description into the top layer, and
                                                                        // that version's value row is deleted first.
                                                                        if (doc.Version == latestDocVersion.Version)
                                                                        {
                                                                            // Because the newest version is processed last, this
                                                                            // branch runs at most once and only on the final
                                                                            // pass. The highest kept version's DescV row is
                                                                            // removed before PromoteVersionToTopLayer moves that
                                                                            // version into the top layer.
                                                                            updateDescValFile1.DeleteOneOldVersionDesc(docsToKeep[0].Version);
                                                                            PromoteVersionToTopLayer(it, docsToKeep[0]);
                                                                        }
                                                                        else
                                                                        {
                                                                            // Older deleted versions just lose their own DescV
                                                                            // row; the returned value is not used.
                                                                            int keepVersion = updateDescValFile1.DeleteOneOldVersionDesc(doc.Version);
                                                                        }
                                                                    }

                                                                    // The highest kept version's containers are rewritten
                                                                    // under the top layer. Containers missing from the
                                                                    // top layer are inserted fresh, and the rest are
                                                                    // updated in place.
                                                                    if (topLayerIsAffectedByVersionClean)
                                                                    {
                                                                        // the top level version will have all conts under a new version, that is, the highest doc version that we keep.
                                                                        // this means that we must either delete the whole old stuff, or update it. Hence the dual way below.
                                                                        foreach (var content in firstDocVersionToKeep.Contents)
                                                                        {
                                                                            InternalCont cont = (InternalCont) content;

                                                                            // A container that the old top layer never had has
                                                                            // no Cont row to update. Its ContV row is deleted
                                                                            // and a fresh Cont row is inserted through the
                                                                            // prepared builder.
                                                                            if (latestDocVersion.GetInternalContentByID(cont.ConId) == null)
                                                                            {
                                                                                int keepVersion = updateContValFile1.DeleteOneOldVersionDesc(cont.ConId, cont.Version);

                                                                                // The container is attributed to the kept version
                                                                                // that first holds it at its highest version. If
                                                                                // none is found, the highest kept version is used.
                                                                                InternalDoc originDoc = FindInternalDoc(docsToKeep, cont) ?? firstDocVersionToKeep;
                                                                                InsertCont(insert, it, originDoc, cont);
                                                                            }
                                                                            else
                                                                            {
                                                                                // Inside the outer topLayerIsAffectedByVersionClean
                                                                                // block this test always holds, because the flag
                                                                                // came from the same comparison. So an existing
                                                                                // top-layer row is always overwritten after its
                                                                                // ContV row is deleted.
                                                                                if (latestDocVersion.Version != firstDocVersionToKeep.Version)
                                                                                {
                                                                                    InternalDoc originDoc = FindInternalDoc(docsToKeep, cont) ?? firstDocVersionToKeep;
                                                                                    updateContValFile1.DeleteOneOldVersionDesc(cont.ConId, cont.Version);
                                                                                    UpdateContent(it, originDoc, cont, false,true);
                                                                                }
                                                                            }
                                                                        }
                                                                    }

                                                                    if (c97b7c7fd22f323b66c62cfa0180ce662.IsDebugEnabled)
                                                                    {
                                                                        // Re-fetches the whole document only when debug
                                                                        // logging is on, so the after-state can be compared
                                                                        // with the "Existing versions" log line.
                                                                        string updatedExistingVersions = GetDocVersionsString(fetchInternalDocHelper2.Fetch(true));
                                                                        c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("Doc Versions after pruning:\r\n{0}", updatedExistingVersions);
                                                                    }
                                                                    // Set only after every delete, promote, insert and
                                                                    // update has run. The early return and every
                                                                    // exception leave it unset.
                                                                    it.Success = true;
                                                                }
                                                            }
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            // The log line carries lastValidVersion so a failure
                                                            // can be tied to the version in progress; the bare
                                                            // throw keeps the original exception and stack
                                                            // trace.
                                                            c97b7c7fd22f323b66c62cfa0180ce662.Error($"Document {eid}: Version={lastValidVersion}: {e}");
                                                            throw;
                                                        }
                                                        finally
                                                        {
                                                            // Releases the write lock only when LockForWriting
                                                            // reported TemporarilyLocked. DisableContent runs on
                                                            // every exit path, including the early return and
                                                            // exceptions.
                                                            if (writeLock.CheckOutStatus == CheckOutStatus.TemporarilyLocked)
                                                            {
                                                                bool result = LockForWriting(it, eid.DocID, false, null, true, false);
                                                            }

                                                            it.DisableContent();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Deletes, with the flag true, each hybrid-store file that
            /// CollectReferencedDotNetHSFiles reports for the given version. CleanVersion calls it
            /// for the newest version when that version is not kept.
            /// </summary>
            private void DeleteOneOldVersionDescUserProps(DbExecutionContext cxt, InternalDoc doc)
            {
                foreach (FileID dotNetFileID in CollectReferencedDotNetHSFiles(cxt, doc))
                {
                    DeleteHSFile(cxt, dotNetFileID, true);
                }
            }

            /// <summary>
            /// Deletes one hybrid-store file and maps two protected-file failures, a specific HSM
            /// error code and a FileIsProtected service fault, to DocumentIsProtectedException for
            /// the document's EID. Any other exception passes through unchanged.
            /// </summary>
            private void DeleteHSFile(DbExecutionContext cxt, InternalDoc doc, INorneniaFileInfo file)
            {   
                try
                {
                    DeleteHSFile(cxt, file.Id, true);
                }
                catch (Nornenia.Archive.HybridStore.HsmException e) when (e.HsmErrorCode == -2147217110)
                {
                    EID eid = doc.Eid;

                    // GetFileRetention may return null; the exception then carries
                    // HybridStoreAccess.DateForever, so it always has a date.
                    DateTime? dtmDocDeleteAllowedFrom = GetFileRetention(file.Id);

                    throw new DocumentIsProtectedException(null, eid, dtmDocDeleteAllowedFrom.HasValue ? dtmDocDeleteAllowedFrom.Value : Nornenia.Archive.HybridStore.HybridStoreAccess.DateForever);
                }
                catch (FaultException<HybridStoreFault> fe) when (fe.Detail.ErrorCode == Nornenia.Archive.HybridStore.HybridStoreStatus.FileIsProtected)
                {
                    // Same mapping as above for the WCF fault whose detail reports
                    // FileIsProtected.
                    EID eid = doc.Eid;

                    DateTime? dtmDocDeleteAllowedFrom = GetFileRetention(file.Id);

                    throw new DocumentIsProtectedException(null, eid, dtmDocDeleteAllowedFrom.HasValue ? dtmDocDeleteAllowedFrom.Value : Nornenia.Archive.HybridStore.HybridStoreAccess.DateForever);
                }
            }

            /// <summary>
            /// Builds the debug text that CleanVersion logs before and after pruning. A null or
            /// empty list gives "". Otherwise the DocID of the first entry comes first, then a
            /// tab-indented Doc Ver entry for each version, with each container and extension on
            /// its own, more deeply indented line. Example: version 3 with container A at version 1
            /// on file F gives the DocID, a newline, "\tDoc Ver = 3", then "\r\n\t\tContainer ID =
            /// A; Ver = 1; HSFile = F".
            /// </summary>
            private string GetDocVersionsString(List<InternalDoc> existingVersions)
            {
                if (existingVersions == null  || existingVersions.Count == 0)
                {
                    return "";
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendLine(existingVersions[0].DocID);
                foreach (var doc in existingVersions)
                {
                    sb.AppendFormat("\tDoc Ver = {0}", doc.Version);
                    foreach (var cont in doc.Contents)
                    {
                        sb.AppendFormat("\r\n\t\tContainer ID = {0}; Ver = {1}; HSFile = {2}", cont.ConId, cont.Version, cont.File.Id);

                        foreach (var extension in cont.Extensions)
                        {
                            var b = sb.AppendFormat("\r\n\t\t\tExtension ID = {0}; Ver = {1}; HSFile = {2}", extension.ExtId, extension.ExtVer, extension.File.Id);
                        }                       
                    }
                }
                return sb.ToString();
            }

            /// <summary>
            /// Moves every row of the document to a new ID and returns that new EID, then rebuilds
            /// the original DocID from the versions in keepVersions, in list order, with each
            /// stored as a new version. explicitRetention 0 leaves retention untouched, and any
            /// other value, null included, is assigned to every rebuilt version. explicitScheme is
            /// always assigned. A non-empty additionalDesc adds one final version carrying those
            /// user properties.
            /// </summary>
            public EID RewriteDocument(EID eid, List<int> keepVersions, int? explicitRetention, int explicitScheme, IList<DescValue> additionalDesc)
            {
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                {
                    using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, Nornenia.NorneniaArchiveLog.StopWatchFormat261002, eid.Prefix()))
                    {
                        using (var it = GetIt(eid))
                        {
                            using (var fetchInternalDocHelper1 = new FetchInternalDocHelper(eid, this, it))
                            {
                                using (var fetchInternalDocHelper2 = new FetchInternalDocHelper(eid, this, it))
                                {
                                    try
                                    {
                                        it.cmdCacheOn = true;

                                        // The existing rows move to newDocId, and the original
                                        // DocID is refilled below; newEid is built from eid and
                                        // the new ID and is the return value.
                                        string newDocId = CreateID();
                                        EID newEid = new EID(eid, newDocId);

                                        // Takes the write lock on the original DocID before any
                                        // row is changed; the returned value is not used.
                                        bool result = LockForWriting(it, eid.DocID, true, null, false, false);

                                        using (NorneniaDBCommand cmd = it.CreateCommand())
                                        {
                                            TableNames tableNames = GetTableName(eid.Archive, eid.ArchiveUnit);
                                            // {0} and {1} receive the parameter placeholders
                                            // returned by AddParameterIn, each used in all four
                                            // statements, and {2} to {5} receive the table names.
                                            // The batch re-keys every Desc, Cont, DescV and ContV
                                            // row of the document from the original ID to the new
                                            // ID.
                                            string txt = string.Format("UPDATE {2} SET DOCID = {0} WHERE DOCID = {1}; " +
                                                                       "UPDATE {3} SET DOCID = {0} WHERE DOCID = {1}; " +
                                                                       "UPDATE {4} SET DOCID = {0} WHERE DOCID = {1}; " +
                                                                       "UPDATE {5} SET DOCID = {0} WHERE DOCID = {1}",
                                                                       cmd.AddParameterIn("NEWDOCID", DbType.AnsiString, newDocId, 30),
                                                                       cmd.AddParameterIn("ORIGID", DbType.AnsiString, eid.DocID, 30),
                                                                       tableNames.Desc, tableNames.Cont, tableNames.DescV, tableNames.ContV);
                                            // Oracle does not run several semicolon-separated
                                            // statements as one command text, so the batch is
                                            // wrapped in an anonymous BEGIN ... END; block.
                                            if (cmd.IsOracle)
                                            {
                                                txt = "BEGIN " + txt + "; END;";
                                            }
                                            cmd.CommandText = txt;
                                            cmd.ExecuteNonQuery();

                                            // write new document into DB
                                            DeleteDocumentMetaData(newEid, it, false);
                                            // After the move, newEid's metadata is cleared and
                                            // fetchInternalDocHelper1, created for the original
                                            // eid, writes the document under newEid. origPart
                                            // below is read through the same helper.
                                            fetchInternalDocHelper1.WriteDocumentToDB(newEid);

                                            // Holds the document being rebuilt under the original
                                            // ID. It is non-null after the loop, because
                                            // keepVersions has at least one entry by then.
                                            InternalDoc firstOfParts = null;

                                            // Unlike CleanVersion, 0 is not replaced by the newest
                                            // version here. It goes straight to CreateEmptyDoc,
                                            // and the list is neither sorted nor deduplicated.
                                            if (keepVersions == null || keepVersions.Count == 0)
                                            {
                                                keepVersions = new List<int> { 0 };
                                            }

                                           // Maps an original container ID to the fresh ID its
                                           // first copy received, so the same container in a later
                                           // kept version updates that copy instead of adding
                                           // another. Example: versions 2 and 5 both hold A.
                                           // Version 2 adds copy A' and sets dict[A]=A'; version 5
                                           // finds A' and only refreshes its metadata and file.
                                           Dictionary<string, string> dict=  new Dictionary<string, string>();
                                            foreach (var v in keepVersions)
                                            {
                                                // The first pass starts from a template for the
                                                // archive and unit. Later passes continue from
                                                // fetchInternalDocHelper2.CreateEmptyDoc(true),
                                                // built for the original eid, so each kept version
                                                // is applied to the result of the previous one.
                                                if (firstOfParts == null)
                                                {
                                                    firstOfParts = (InternalDoc)DocTemplate(eid.Archive, eid.ArchiveUnit);
                                                }
                                                else
                                                {
                                                    // Before moving to the next part, the lock is taken
                                                    // again unless the previous part is already
                                                    // self-checked-out.
                                                    if (!Extensions.IsSelfCheckOut(firstOfParts.CheckOutStatus))
                                                    {
                                                        bool result2 = LockForWriting(it, eid.DocID, true, null, true, false);
                                                        firstOfParts.CheckOutStatus = CheckOutStatus.SelfBlocked;
                                                    }
                                                    firstOfParts = fetchInternalDocHelper2.CreateEmptyDoc(true);
                                                }

                                                // Version v of the moved document. Its document
                                                // metadata is carried onto the target by
                                                // CheckMetadataForChangesDoc before the containers
                                                // are matched.
                                                InternalDoc origPart = fetchInternalDocHelper1.CreateEmptyDoc(v, true);
                                                CheckMetadataForChangesDoc(origPart, firstOfParts);
                                                firstOfParts.CheckOutStatus = CheckOutStatus.SelfBlocked;
                                                // Starts with every container ID of the target. IDs
                                                // matched by version v are removed, and whatever
                                                // remains is deleted after the loop, so the target
                                                // ends up with exactly the containers of version v.
                                                HashSet<string> remainedCons = new HashSet<string>(firstOfParts.Contents.Select(x => x.ConId));

                                                foreach (IContent origCont in origPart.Contents)
                                                {
                                                    string newConId;
                                                    if (!dict.TryGetValue(origCont.ConId, out newConId))
                                                    {
                                                        newConId = origCont.ConId;
                                                    }

                                                    var removed = remainedCons.Remove(newConId);

                                                    InternalCont resultCont = (InternalCont)firstOfParts.Contents.FirstOrDefault(cont => cont.ConId == newConId);

                                                    // No counterpart yet: the container is copied with a
                                                    // new ID, marked Changed so UpdateDocument stores
                                                    // it, and its mapping is recorded in dict.
                                                    if (resultCont == null)
                                                    {
                                                        resultCont = (InternalCont)CopyContent(origCont, eid.Archive, eid.ArchiveUnit, true);
                                                        resultCont.ConId = CreateID();
                                                        resultCont.Changed = true;
                                                        firstOfParts.Contents.Add(resultCont);
                                                        dict[origCont.ConId] = resultCont.ConId;
                                                    }
                                                    else
                                                    {
                                                        // The counterpart exists: its metadata is checked
                                                        // against the original and the original's file is
                                                        // copied into it.
                                                        CheckMetadataForChangesContent((InternalCont)origCont, resultCont);
                                                        CopyFile(origCont.File, resultCont.File);
                                                    }
                                                }


                                                // Containers present in the previous part but absent
                                                // from version v are dropped from the target.
                                                foreach (var remain in remainedCons)
                                                {
                                                    firstOfParts.DeleteContentByID(remain);
                                                }

                                                // For int? the lifted != treats null as different
                                                // from 0, so a null argument clears the retention
                                                // instead of skipping.
                                                if (explicitRetention != 0)
                                                {
                                                    firstOfParts.ExplicitRetentionTimeMonths = explicitRetention;
                                                }

                                                firstOfParts.ExplicitStorageSchemeId = explicitScheme;

                                                // The last argument is the original DocID, so each
                                                // part is stored under the original ID as one more
                                                // version.
                                                UpdateDocument(firstOfParts, it, true, eid.DocID);
                                            }

                                            // Runs only when extra values are given, producing one
                                            // more version. Modified date, machine and user are
                                            // set, Version is raised by one, each named user
                                            // property takes its new value, and the document is
                                            // stored with null as the last argument.
                                            if (additionalDesc != null && additionalDesc.Count > 0)
                                            {
                                                firstOfParts.LastModifiedDate    = DateTime.Now;
                                                firstOfParts.LastModifiedMachine = AccessMachine;
                                                firstOfParts.LastModifiedUser    = UserName;
                                                firstOfParts.Version++;

                                                foreach (var dv in additionalDesc)
                                                {
                                                    firstOfParts.UserProps[dv.Name].Value  = dv.Value;
                                                }

                                                UpdateDocument(firstOfParts, it, true, null);
                                            }

                                            // Runs with the original DocID and reuses the same
                                            // command object after the re-keying batch.
                                            MoveUnitObjectCatalogEntries(it, eid.DocID, cmd);
                                        }
                                        // Success and DisableContent are reached only on the
                                        // success path. On an exception the catch block logs and
                                        // rethrows without calling DisableContent.
                                        it.Success = true;
                                        it.DisableContent();
                                        return newEid;
                                    }
                                    catch (Exception ex)
                                    {
                                        // Logs only the exception message, not the stack trace;
                                        // the bare throw passes the original exception to the
                                        // caller.
                                        c97b7c7fd22f323b66c62cfa0180ce662.ErrorFormat("Rewrite of document {0} failed: {1}", eid, ex.Message);
                                        throw;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


    }
}
