/*
 * Saves, duplicates and retrieves archive document files, and answers which extension types a
 * document has. Saving first asks the shared instance whether the file is locked for the given
 * archive file and storage positions. If it is not, the file is written to local storage, the
 * hybrid store or the HSM file access, chosen from hsmFrom and the archive configuration, and the
 * lock is then recorded. Duplication reuses an existing stored copy where the storage type allows
 * it; otherwise it reads the source file and sends it back through the same save path. Retrieval
 * runs stored XML through a cached XSLT stylesheet, while the extension queries check an in-index
 * copy before querying the database under a read lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using Nornenia.ArchiveFileAccess;
using Nornenia.DB;
using Nornenia.Utils;
using Nornenia.Archive.API;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
    {
        public partial class NorneniaArchiveConnection : MarshalByRefObject, Nornenia.Archive.API.Http.INorneniaArchive
        {
            #region Save Methods
            /// <summary>
            /// The save runs only when IsFileLocked returns false, and the lock is recorded only
            /// after SaveFileInternal returns, so an exception while saving leaves no lock behind.
            /// The returned id is read from fileInfo in both cases. When the file is already
            /// locked, that id is whatever fileInfo held on entry.
            /// </summary>
            private FileID SaveDocumentFile(
                ArchiveFileImplementation archiveFile,
                EID eid,
                string docFileSuffix,
                INorneniaFileInfo fileInfo,
                int hsmFrom,
                int lsFrom,
                DateTime? doc_date)
            {
                if (!instance.IsFileLocked(this, archiveFile, fileInfo, hsmFrom, lsFrom, doc_date))
                {
                    SaveFileInternal(archiveFile, eid, docFileSuffix, fileInfo, hsmFrom, lsFrom, doc_date);
                    instance.SetFileLocked(this, archiveFile, fileInfo, hsmFrom, lsFrom, doc_date);
                }

                return fileInfo.Id;
            }

            /// <summary>
            /// The target is chosen in this order: an hsmFrom of -1 selects local storage.
            /// Otherwise the hybrid store is used when it is enabled and is also the configured
            /// storage type. Any other case, including hsmFrom of 0, goes to the HSM file access.
            /// </summary>
            private void SaveFileInternal(
                ArchiveFileImplementation archiveFile,
                EID eid,
                string docFileSuffix,
                INorneniaFileInfo fileInfo,
                int hsmFrom,
                int lsFrom,
                DateTime? doc_date)
            {
                if (hsmFrom == -1)
                {
                    // Local storage needs both a short document folder and local storage enabled
                    // on the archive. If either is missing, an exception is thrown before anything
                    // is written.
                    if (string.IsNullOrEmpty(fileSettings.DocumentFolderShort))
                    {
                        throw new ArgumentException(
                            ": (hsmFrom == " +
                            (-1).ToString() + ") !String.IsNullOrEmpty(fileSettings.DocumentFolderShort) = false",
                            "fileSettings.DocumentFolderShort");
                    }
                    if (!archiveFile.ArchiveAccess.LocalStorageEnabled)
                    {
                        throw new ArgumentException(
                            ": (hsmFrom == " +
                            (-1).ToString() + ") archiveAccess.ArchiveConfig.HybridStoreEnabled = false",
                            "fileSettings.DocumentFolderShort");
                    }
                    var storedFileId = norneniaLocalStorageAccess.SaveFile(eid, docFileSuffix, fileInfo);
                    // The local storage id's otherID becomes fileInfo's server file, so the
                    // fileInfo.Id returned by SaveDocumentFile refers to the local copy.
                    fileInfo.SetServerFile((object)storedFileId.otherID);
                    return;
                }

                if (archiveFile.ArchiveAccess.HybridStoreEnabled &&
                    archiveFile.ArchiveAccess.Storage == NorneniaConfigSection.Archive.StorageType.HybridStore)
                {
                    // When a document date is supplied, the hybrid store overload takes that date
                    // instead of lsFrom.
                    if (doc_date != null)
                    {
                        archiveFile.ArchiveHybridStore.HybridStoreAccess.SaveFile(
                            fileInfo, hsmFrom, doc_date.Value);
                    }
                    else
                    {
                        archiveFile.ArchiveHybridStore.HybridStoreAccess.SaveFile(
                            fileInfo, hsmFrom, lsFrom);
                    }
                    return;
                }

                // HSM file access is the fallback for every hsmFrom other than -1 whenever the
                // hybrid store is not the active storage.
                var fileId = hsmFileAccess.SaveFile(fileInfo, hsmFrom, lsFrom);
            }

            /// <summary>
            /// The duplicate is made by the first strategy that applies. First, the CAS store
            /// duplicates by HsmID. Next, the hybrid store duplicates by its own file id. Otherwise
            /// the source is read and saved in full through SaveDocumentFile. Every strategy shares
            /// the same lock check beforehand and the same lock record afterwards.
            /// </summary>
            private FileID DuplicateDocumentFile(
                ArchiveFileImplementation archiveFile,
                EID eid,
                string docFileSuffix,
                FileIdDuplicate duplicateFileIDs,
                INorneniaFileInfo fileInfo,
                int hsmFrom,
                int lsFrom,
                DateTime? doc_date)
            {
                if (!instance.IsFileLocked(this, archiveFile, fileInfo, hsmFrom, lsFrom, doc_date))
                {
                    // The CAS path needs a nonzero HsmID on the source, a positive hsmFrom and
                    // CasStore as the storage type. The new HsmID is written straight into
                    // fileInfo.
                    if (duplicateFileIDs.FileID.HsmID != 0 && hsmFrom > 0
                        && archiveFile.ArchiveAccess.Storage == NorneniaConfigSection.Archive.StorageType.CasStore)
                    {
                        fileInfo.SetServerFile(
                            hsmFileAccess.DuplicateFile(
                            duplicateFileIDs.FileID.HsmID,
                            fileInfo, hsmFrom, lsFrom).HsmID);
                    }
                    else
                    {
                        // A hybrid store id of 0 sends control to the full-copy branch, as does a
                        // non-positive hsmFrom or a non-hybrid configuration.
                        var duplicateId = HybridStoreFile.GetHsFileId(duplicateFileIDs.FileID);
                        if (duplicateId != 0 && hsmFrom > 0 &&
                            archiveFile.ArchiveAccess.HybridStoreEnabled &&
                            archiveFile.ArchiveAccess.Storage ==
                            NorneniaConfigSection.Archive.StorageType.HybridStore)
                        {
                            var fileId = doc_date != null ?
                                archiveFile.ArchiveHybridStore.HybridStoreAccess.DuplicateFile(
                                duplicateId, fileInfo, hsmFrom, doc_date.Value)
                                : archiveFile.ArchiveHybridStore.HybridStoreAccess.DuplicateFile(
                                duplicateId, fileInfo, hsmFrom, lsFrom);
                            fileInfo.SetServerFile(fileId.OtherID);
                        }
                        else
                        {
                            // The source stream is opened here and stays open until the nested
                            // save has finished reading it. The using block then disposes it.
                            using (var file = GetFile(duplicateFileIDs.FileID))
                            {
                                // The copy is saved through a separate NorneniaFileInfo that
                                // carries the source stream and MD5 under fileInfo's name.
                                // fileInfo only receives the resulting id afterwards.
                                var x = new NorneniaFileInfo();
                                // A Size of -1 means unknown. The size is then taken from the
                                // source file and also written back to fileInfo, which assumes
                                // fileInfo is a NorneniaFileInfo.
                                var size = fileInfo.Size >= 0
                                    ? fileInfo.Size
                                    : file.GetSize();
                                if (fileInfo.Size == (long)-1)
                                {
                                    ((NorneniaFileInfo)fileInfo).Size = size;
                                }
                                x.file = file.File;
                                x.SetClientFile(file.File, fileInfo.Name, size, file.Md5);

                                // This nested call makes its own lock check and lock record for x,
                                // separate from the one for fileInfo.
                                var fId = SaveDocumentFile(
                                    archiveFile, eid, docFileSuffix,
                                    x, hsmFrom, lsFrom, doc_date);
                                // The id x received, whether in HSM form or as another id, is
                                // copied into fileInfo so that callers see the new copy.
                                if (x.Id.IsHsm())
                                {
                                    fileInfo.SetServerFile(x.Id.HsmID);
                                }
                                else
                                {
                                    fileInfo.SetServerFile(x.Id.OtherID);
                                }
                            }
                        }
                    }

                    // The lock for fileInfo is recorded after any of the three strategies
                    // completes without throwing.
                    instance.SetFileLocked(
                        this,
                        archiveFile,
                        fileInfo, hsmFrom, lsFrom, doc_date);
                }

                return fileInfo.Id;
            }

            #endregion

            #region Retrieve Methods

            /// <summary>
            /// Compiled stylesheets are cached in transforms, keyed by the name as passed, and an
            /// empty name falls back to OcrPageToHtml.xslt. Lookup and compilation both happen
            /// inside transformsLock, so concurrent callers asking for the same uncached name wait
            /// rather than compiling it twice.
            /// </summary>
            private XslCompiledTransform LoadTransform(string processFilename)
            {
                if (string.IsNullOrEmpty(processFilename))
                {
                    processFilename = "OcrPageToHtml.xslt";
                }
                if (log.IsInfoEnabled)
                {
                    log.InfoFormat("LoadTransform: processFilename = \"{0}\"", processFilename);
                }
                XslCompiledTransform ret;
                lock (transformsLock)
                {
                    if (!transforms.TryGetValue(processFilename, out ret))
                    {

                        using (NorneniaStopWatch.Create(swLog, "LoadTransform: {0}", new object[] { processFilename }))
                        {
                            if (log.IsInfoEnabled)
                            {
                                log.InfoFormat("LoadTransform: {0} not in cache. Loading...", processFilename);
                            }
                            ret = new XslCompiledTransform();
                            XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                            // DTD parsing, the XSLT document() function and embedded script are
                            // enabled. XmlUrlResolver resolves external references relative to the
                            // stylesheet location.
                            xmlReaderSettings.DtdProcessing = DtdProcessing.Parse;

                            XsltSettings xsltSettings = new XsltSettings();
                            xsltSettings.EnableDocumentFunction = true;
                            xsltSettings.EnableScript = true;
                            // styleFolder ends with a separator, so the prefix test compares
                            // against a whole folder name. For example, "..\\a.xslt" resolves to
                            // DocumentFolderFull\\a.xslt, which does not start with the Style
                            // folder path, so an exception is thrown before anything is read.
                            string styleFolder = Path.GetFullPath(fileSettings.DocumentFolderFull + "\\Style\\");
                            string stylePath = Path.GetFullPath(Path.Combine(styleFolder, processFilename));
                            if (!stylePath.StartsWith(styleFolder, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new ArgumentException(
                                    "LoadTransform: stylesheet is outside of the style folder",
                                    "processFilename");
                            }
                            using (
                                XmlReader reader =
                                    XmlReader.Create(stylePath,
                                        xmlReaderSettings))
                            {
                                ret.Load(reader, xsltSettings, new XmlUrlResolver());
                            }

                            // A stylesheet is cached only after it loads without error, so a
                            // failed load leaves the cache unchanged and the next call tries
                            // again.
                            transforms.Add(processFilename, ret);
                        }
                    }
                }
                return ret;
            }

            /// <summary>
            /// The document is fetched by FileID. On PostgreSQL its content is passed through
            /// unchanged. Otherwise it is transformed with the stylesheet named by Param, and
            /// oFileOut's File, Md5 and FileSize are overwritten with the in-memory result.
            /// </summary>
            private void ProcessDocument(RetrieveActionFile retrieveActionFile, ref FileOut oFileOut)
            {
                FileOut localFileOut
                    = GetFile(retrieveActionFile.FileID);
                if (isPostgreSql)
                {
                    // The fetched stream is handed to the caller through oFileOut and is not
                    // disposed here.
                    oFileOut.File = localFileOut.File;
                    oFileOut.Md5 = localFileOut.Md5;
                    oFileOut.FileSize = localFileOut.FileSize;
                    return;
                }

                using (NorneniaStopWatch.Create(swLog, "ProcessDocument", new object[] { retrieveActionFile }))
                {
                    if (log.IsInfoEnabled)
                    {
                        log.InfoFormat("ProcessDocument: \"{0}\" started", retrieveActionFile);
                    }
                    XslCompiledTransform xslCompiledTransform = LoadTransform(retrieveActionFile.Param);

                    // The output is buffered in memory and not disposed here, because it becomes
                    // oFileOut.File and from then on belongs to the caller.
                    Stream tmpOutStream = new MemoryStream();
                    using (XmlReader reader = XmlReader.Create(localFileOut.File))
                    {
                        using (
                            XmlWriter writerFinal = XmlWriter.Create(tmpOutStream,
                                xslCompiledTransform.OutputSettings))
                        {
                            if (log.IsInfoEnabled)
                            {
                                log.InfoFormat("ProcessDocument: \"{0}\" started", retrieveActionFile);
                            }
                            XsltArgumentList xsltArgumentList = new XsltArgumentList();
                            // The parameters are passed with an empty namespace under the names
                            // RetreiveID and NMAX. The stylesheet can only use them if it declares
                            // xsl:param elements with exactly those names.
                            xsltArgumentList.AddParam("RetreiveID", "", retrieveActionFile.FileID.hsmID);
                            xsltArgumentList.AddParam("NMAX", "", fileSettings.STYLESHEETNMAX);
                            xslCompiledTransform.Transform(reader, xsltArgumentList, writerFinal);
                            // Flushing ensures all output is in the stream before it is hashed.
                            // The position is reset to 0 before hashing and again afterwards, so
                            // the caller reads from the start.
                            writerFinal.Flush();
                            tmpOutStream.Position = 0;
                            oFileOut.File = tmpOutStream;
                            oFileOut.Md5 = Helper.CreateMD5(tmpOutStream);
                            oFileOut.FileSize = tmpOutStream.Length;
                            tmpOutStream.Position = 0;
                        }
                    }

                    // The source file is released after the transformed copy has been built and
                    // its hash and size recorded.
                    localFileOut.Dispose();
                }
            }
            #endregion
            #region IContentAccess

            /// <summary>
            /// Both overloads delegate to SetExtensionPri. This one passes the EID together with
            /// its archive and unit. The overload below passes null for the EID, so only the
            /// archive, unit and conId are given.
            /// </summary>
            public void SetExtension(EID eid, string conId, IExtension extIn)
            {
                SetExtensionPri(eid, eid.Archive, eid.ArchiveUnit, conId, extIn);
            }

            public void SetExtension(short archive, short unit, string conId, IExtension extIn)
            {
                SetExtensionPri(null, archive, unit, conId, extIn);
            }

            /// <summary>
            /// Runs under a read lock acquired with LOCK_TIMEOUT. When an in-index entry exists,
            /// the answer is true if any of its contents has an extension of the requested type,
            /// and the database is not queried. Otherwise the check falls back to
            /// HasExtensionByEid.
            /// </summary>
            public bool HasExtension(EID eid, ExtensionType extensionType)
            {
                var timeout = LOCK_TIMEOUT;
                using (var c = new ReadLock(rwl, timeout))
                {
                    using (NorneniaStopWatch.Create(swLog, "HasExtension", new object[] { eid.Archive, eid.ArchiveUnit, eid.DocID }))
                    {
                        NorneniaFileSettings.ArchiveAccess archiveAccess;
                        NorneniaFileSettings.ArchiveAccess.NorneniaAParams norneniaAParams;
                        // Table names and connection parameters for the document's archive are
                        // resolved here, because they are needed if the index has no entry.
                        fileSettings.GetArchiveParameters(eid, out archiveAccess, out norneniaAParams);

                        var inIndex = GetInIndex(eid);
                        if (inIndex != null)
                        {
                            return inIndex.Contents.Any(
                                extIn => extIn.Extensions.Any(e => e.ExType == extensionType)
                                );
                        }
                        using (var archiveFile = ArchiveFileImplementation.CreateArchiveFileInstance(
                            archiveAccess, norneniaAParams, this, RawMode))
                        {
                            return HasExtensionByEid(archiveFile, eid, extensionType);
                        }
                    }
                }
            }

            #region Private Methods

            /// <summary>
            /// Builds one UPDATE on the table named by TNames.Desc and executes it once. The filter
            /// uses a doc_id parameter when eid is given and a conID parameter otherwise, and the
            /// command text differs between SQL Server and other databases.
            /// </summary>
            private void UpdateExtSearch(
                ArchiveFileImplementation archiveFile,
                EID eid, string conID)
            {
                var t = archiveFile.ArchiveAccess.TNames;
                using (var c = archiveFile.CreateDBCommand())
                {
                    string whereDocId;
                    if (eid != null)
                    {
                        whereDocId = String.Format("doc_id = {0}", c.AddParameterIn("p0", System.Data.DbType.AnsiString, eid.DocID, 30));
                    }
                    else
                    {
                        whereDocId = String.Format("cont = {0}", t.Cont, c.AddParameterIn("@p1", System.Data.DbType.AnsiString, conID, 30));
                    }

                    if (c.IsMSSQL)
                    {
                        c.FormatCommandText(
                            "UPDATE {0} SET ext = {1} WHERE {2} AND desc_id = {3}",
                            new object[] { t.Desc, t.Ext, t.Cont, whereDocId });
                    }
                    else
                    {
                        c.FormatCommandText(
                            "UPDATE {0} SET {1} = @p WHERE {2} AND {3} = @p0",
                            new object[] { t.Desc, t.Ext, t.Cont, whereDocId });
                    }

                    c.ExecuteNonQuery();
                }
            }

            /// <summary>
            /// Runs GetExtensionTextSql with the document id and the extension type as an Int32. It
            /// returns true only when the scalar result is neither null nor DBNull, so a query that
            /// matches no row yields false.
            /// </summary>
            private bool HasExtensionByEid(ArchiveFileImplementation archiveFile, EID eid, ExtensionType extensionType)
            {
                using (DBAccess.NorneniaDBCommand c = archiveFile.CreateDBCommand())
                {
                    c.FormatCommandText(
                        ArchiveExtensionAccess.GetExtensionTextSql,
                        archiveFile.ArchiveAccess.TNames.Ext,
                        archiveFile.ArchiveAccess.TNames.Cont,
                        c.AddParameterIn("p0", System.Data.DbType.AnsiString, eid.DocID),
                        c.AddParameterIn("p1", System.Data.DbType.Int32, (int)extensionType)
                        );
                    var result = c.ExecuteScalar();
                    if (result == null ||
                        result == DBNull.Value)
                    {
                        return false;
                    }

                    return true;
                }
            }

            #endregion

            /// <summary>
            /// Uses the same read lock and the same order of index first, then database, as
            /// HasExtension. The two paths build their lists differently, as noted on each.
            /// </summary>
            public List<ExtensionType> GetExtensionTypes(EID eid)
            {
                var timeout = LOCK_TIMEOUT;
                using (var c = new ReadLock(rwl, timeout))
                {
                    using (NorneniaStopWatch.Create(swLog, "GetExtensionTypes", new object[] { eid.Archive, eid.ArchiveUnit, eid.DocID }))
                    {
                        NorneniaFileSettings.ArchiveAccess archiveAccess;
                        NorneniaFileSettings.ArchiveAccess.NorneniaAParams norneniaAParams;
                        fileSettings.GetArchiveParameters(eid, out archiveAccess, out norneniaAParams);

                        var inIndex = GetInIndex(eid);
                        var ret = new List<ExtensionType>();
                        if (inIndex != null)
                        {
                            foreach (var extIn in inIndex.Contents)
                            {
                                foreach (var ex in extIn.Extensions)
                                {
                                    ret.Add(ex.ExType);
                                }
                            }
                            // Types are deduplicated on the index path. For example, two contents
                            // that both carry the same type produce one entry.
                            return ret.Distinct().ToList();
                        }
                        using (var archiveFile = ArchiveFileImplementation.CreateArchiveFileInstance(
                            archiveAccess, norneniaAParams, this, RawMode))
                        {
                            using (var dbc = archiveFile.CreateDBCommand())
                            {
                                dbc.FormatCommandText(
                                    ArchiveExtensionAccess.GetExtensionsSql,
                                    norneniaAParams.TNames.Ext,
                                    norneniaAParams.TNames.Cont,
                                    dbc.AddParameterIn("p0", System.Data.DbType.AnsiString, eid.DocID)
                                    );
                                using (var reader = dbc.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        // Each row's first column is read as a number. Rows whose
                                        // value reads as 0 or less are skipped, and this path does
                                        // not remove duplicates.
                                        int type = DBAccess.ReadNumeric(reader, 0, 0);
                                        if (type > 0)
                                        {
                                            ret.Add((ExtensionType)type);
                                        }
                                    }
                                }
                            }
                        }
                        return ret;
                    }
                }
            }

            #endregion
        }
    }
}
