/*
 * Converts archive documents, contents and extensions into the serializable Nornenia web types and
 * applies incoming web documents back onto archive documents. Reading goes through
 * CreateNorneniaDocument, which builds contents, extensions and file entries that carry a freshly
 * generated handle marked for download. Writing goes through SetNorneniaDocumentToDocument, which
 * merges description values (including inline bit and append operators), then dispatches each
 * content and extension on its file action to keep, delete or upload it. Uploads read from inline
 * bytes, an inline stream or a chunked cache file; streams opened on cache files are tracked and
 * released by ClearServerFiles or Dispose once the caller is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using log4net;
using System.Runtime.Serialization;
using Nornenia.Archive;
using Nornenia.Sys;
using System.IO;
using Nornenia.API;

namespace Nornenia.WCF
{
    public class NorneniaArchiveWcf : IDisposable
    {
        /// <summary>
        /// Name prefixes that select an inline operator in ExtendDescValues: braces around the
        /// operator's string form, placed in front of a field name. A name starting with one of
        /// them combines its value with the stored one instead of replacing it.
        /// </summary>
        private readonly string INLINE_ADD = "{" + Nornenia.API.FieldOperator.BITOR + "}";
        private readonly string INLINE_AND = "{" + Nornenia.API.FieldOperator.BITAND + "}";
        private readonly string INLINE_APP = "{" + Nornenia.API.FieldOperator.APPEND + "}";

        /// <summary>
        /// Shared by all instances; used only for debug traces of the action taken on each content
        /// or extension.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(NorneniaArchiveWcf));
        /// <summary>
        /// Opens upload streams on cache files and deletes those files again in ClearServerFiles.
        /// </summary>
        private ChunkingHelper chunker;
        /// <summary>
        /// Supplies the empty content and extension templates used when an upload has no id yet.
        /// </summary>
        private Nornenia.Archive.INorneniaArchive paa;
        /// <summary>
        /// Both tracking lists stay null until the first upload that reads from a cache file, and
        /// ClearServerFiles resets them to null.
        /// </summary>
        private List<NorneniaFileHandleServer> createdFiles;
        private List<Stream> createdStreams;

        /// <summary>
        /// The tracking lists are not created here; AddCreatedResources creates them lazily.
        /// </summary>
        public NorneniaArchiveWcf(ChunkingHelper chunker, Nornenia.Archive.INorneniaArchive paa)
        {
            this.chunker = chunker;
            this.paa = paa;
        }

        //
        // properties
        //
        public List<NorneniaFileHandleServer> CreatedFiles { get => this.createdFiles; set => this.createdFiles = value; }
        public List<Stream> CreatedStreams { get => this.createdStreams; set => this.createdStreams = value; }

        /// <summary>
        /// Clears all streams
        /// </summary>
        public void ClearServerFiles()
        {
            // Streams are disposed before the cache files are cleaned, so that files are no longer
            // held open by their own streams when chunker.Clean runs.
            if (CreatedStreams != null)
            {
                foreach (Stream fs in CreatedStreams)
                {
                    // Each dispose is guarded on its own, so one failing stream does not stop the
                    // remaining streams or the file cleanup that follows.
                    try
                    {
                        if (fs != null)
                        {
                            fs.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                        //for cleanup stuff, I see no need to report that exception 
                    }
                }
                // Setting the list to null makes a second call, for example through Dispose after
                // an explicit clear, a no-op for streams.
                CreatedStreams = null;
            }

            if (CreatedFiles != null)
            {
                foreach (NorneniaFileHandleServer fh in CreatedFiles)
                {
                    // Only cache files registered through AddCreatedResources reach here; inline
                    // byte and inline stream uploads leave nothing to clean.
                    chunker.Clean(fh.CacheFile);
                }
                // The list is nulled after cleaning, so repeated calls never clean the same cache
                // file twice.
                CreatedFiles = null;
            }
        }

        /// <summary>
        /// Picks the upload source in a fixed order: inline bytes first, then an inline stream on
        /// the external id, and only then the chunked cache file named by the external handle. The
        /// chosen stream and its size are passed to fileArchiv.SetClientFile together with the
        /// client file name and checksum.
        /// </summary>
        private void SetFile(NorneniaFile file, Nornenia.Archive.INorneniaFileInfo fileArchiv)
        {
            //
            // sanity check
            //
            if (file.Action != NorneniaFile.ActionFlag.upload)
            {
                // Callers dispatch on the file action before calling this, so any other action
                // here means the entry was not meant to carry file data.
                throw new ArgumentOutOfRangeException("Should be flag action = upload");
            }
            //
            // get the stream
            Stream fileStream;
            long size;
            if (file.InlineBytes != null)
            {
                //
                // caller uploads file as one byte array
                //
                fileStream = new MemoryStream(file.InlineBytes);
                // For inline bytes the size comes from the array itself, for example 2048 bytes
                // gives a size of 2048, whereas both stream cases trust the size sent with the
                // external id.
                size = file.InlineBytes.Length;
            }
            else
            {
                if (file.ExternalId.InlineData != null)
                {
                    fileStream = file.ExternalId.InlineData;
                    size = file.ExternalId.Size;
                }
                else
                {
                    //
                    // open the file for read
                    //
                    NorneniaFileHandleServer fh = NorneniaFileHandleServer.Convert(file.ExternalId.ExternalId);
                    // The cache file was filled beforehand by chunked transfer; the handle sent
                    // back by the client is converted to find it again.
                    fileStream = chunker.GetFileStream(fh.CacheFile, true);
                    size = file.ExternalId.Size;
                    // Registered so ClearServerFiles can close the stream and remove the cache
                    // file after the archive has consumed it.
                    AddCreatedResources(fh, fileStream);
                }
            }

            //
            // upload and set fileinfo with original name
            //
            fileArchiv.SetClientFile(fileStream, file.FileName, size, file.CheckSum);
        }

        /// <summary>
        /// Keeps the two lists in step: each cache-file upload adds one stream and one handle,
        /// creating either list on first use.
        /// </summary>
        private void AddCreatedResources(NorneniaFileHandleServer fh, Stream fileStream)
        {
            if (CreatedStreams == null)
            {
                CreatedStreams = new List<Stream>();
            }
            CreatedStreams.Add(fileStream);

            if (CreatedFiles == null)
            {
                CreatedFiles = new List<NorneniaFileHandleServer>();
            }
            CreatedFiles.Add(fh);
        }

        /// <summary>
        /// convert the description values to a list of name/value pairs
        /// </summary>
        private static List<Nornenia.API.NameValue> ConvertSysToAPI(IDictionary<string, IDescValue> lsdv)
        {
            // A null dictionary yields an empty list, so callers always get a list to serialize.
            if (lsdv != null)
            {
                List<Nornenia.API.NameValue> lnv = new List<API.NameValue>(lsdv.Count);
                foreach (Nornenia.Archive.IDescValue desc in lsdv.Values)
                {
                    // The pair takes its name from the description value itself, not from the
                    // dictionary key.
                    lnv.Add(new Nornenia.API.NameValue(desc.Name, desc.Value));
                }
                return lnv;
            }
            return new List<API.NameValue>();
        }

        /// <summary>
        /// Maps an archive document to its web form; with skipContents set, Contents stays null and
        /// no file handles are generated, while ContentCount is still filled.
        /// </summary>
        public NorneniaDocument CreateNorneniaDocument(IDocument doc, bool skipContents)
        {
            return new NorneniaDocument
            {
                Desc = ConvertSysToAPI(doc.UserProps),
                Version = doc.Version,
                Contents = skipContents ? null : CreateNorneniaContents(doc.Contents),

                Eid = doc.Eid,
                Name = doc.GetUserValue<string>(GlobalStrings.ArchiveDescName, ""),
                CheckOutStatus = doc.CheckOutStatus,
                CheckOutMachine = doc.CheckOutMachine,
                CheckOutUser = doc.CheckOutUser,
                CheckOutDate = doc.CheckOutDate,
                CheckOutUserId = doc.CheckOutUserId,
                LastModifiedUser = doc.LastModifiedUser,
                LastModifiedId = doc.LastModifiedId.GetValueOrDefault(),
                LastModifiedDate = doc.LastModifiedDate,
                LastModifiedMachine = doc.LastModifiedMachine,
                CreatorName = doc.Creator,
                CreatorId = doc.DocCreatorId.GetValueOrDefault(),
                CreationDate = doc.CreationDate,
                IsShelvedVersion = doc.IsShelvedVersion,
                DeletedState = doc.DeletedState,
                DocumentType = doc.DocumentType,
                ContentCount = doc.ContentCount,
            };
        }

        /// <summary>
        /// Same mapping for a document description, which carries no contents, so Contents is
        /// always null here.
        /// </summary>
        public NorneniaDocument CreateNorneniaDocument(IDocumentDescription doc)
        {
            return new NorneniaDocument
            {
                Desc = ConvertSysToAPI(doc.UserProps),
                Version = doc.Version,
                Contents = null,
                Eid = doc.Eid,
                Name = doc.GetUserValue<string>(GlobalStrings.ArchiveDescName, ""),
                CheckOutStatus = doc.CheckOutStatus,
                CheckOutMachine = doc.CheckOutMachine,
                CheckOutDate = doc.CheckOutDate,
                CheckOutUserId = doc.CheckOutUserId,
                CheckOutUser = doc.CheckOutUser,
                LastModifiedUser = doc.LastModifiedUser,
                LastModifiedId = doc.LastModifiedId.GetValueOrDefault(),
                LastModifiedDate = doc.LastModifiedDate,
                LastModifiedMachine = doc.LastModifiedMachine,
                CreatorName = doc.Creator,
                CreatorId = doc.DocCreatorId.GetValueOrDefault(),
                CreationDate = doc.CreationDate,
                IsShelvedVersion = doc.IsShelvedVersion,
                DeletedState = doc.DeletedState,
                DocumentType = doc.DocumentType,
                ContentCount = doc.ContentCount,
            };
        }
        /// <summary>
        /// Each content is mapped with its own file entry and its extensions; conts must not be
        /// null because its Count sizes the result list.
        /// </summary>
        public List<NorneniaContent> CreateNorneniaContents(IList<IContent> conts)
        {
            List<NorneniaContent> cl = new List<NorneniaContent>(conts.Count);
            foreach (IContent c in conts)
            {
                NorneniaContent wc = new NorneniaContent
                {
                    Conid = c.ConId,
                    Desc = ConvertSysToAPI(c.UserProps),
                    File = CreateNorneniaFile(c.File),

                    Exts = CreateNorneniaExtensions(c.Extensions),

                    LastModifiedUser = c.LastModifiedUser,
                    LastModifiedId = c.LastModifiedId.GetValueOrDefault(),
                    LastModifiedDate = c.LastModifiedDate,
                    Creator = c.Creator,
                    CreatorId = c.CreatorId.GetValueOrDefault(),
                    CreationDate = c.CreationDate,
                    ContentType = c.ContentType,
                };
                cl.Add(wc);
            }
            return cl;
        }

        /// <summary>
        /// Extensions keep their id and type; their file is mapped like a content file, with its
        /// own new handle.
        /// </summary>
        public List<NorneniaExtension> CreateNorneniaExtensions(IList<IExtension> exts)
        {
            List<NorneniaExtension> el = new List<NorneniaExtension>(exts.Count);
            foreach (IExtension e in exts)
            {
                NorneniaExtension we = new NorneniaExtension();
                we.ExtId = e.ExtId;
                we.ExType = e.ExType;
                we.File = CreateNorneniaFile(e.File);
                el.Add(we);
            }
            return el;
        }

        /// <summary>
        /// Every call generates a new id for the handle, so mapping the same archive file twice
        /// yields two different handles pointing to the same file id.
        /// </summary>
        public NorneniaFile CreateNorneniaFile(INorneniaFileInfo file)
        {
            // The action is set to download, telling the client the file can be fetched through
            // this handle; on the way back, an unchanged download action is handled like none.
            NorneniaFileHandle fh = NorneniaFileHandleServer.Create(ChunkingHelper.GenerateID(), file.Id);
            return new NorneniaFile
            {
                ExternalId = new NorneniaFile.NorneniaFileInfo(file.Size, fh),
                Action = NorneniaFile.ActionFlag.download,
                FileName = file.Name,
            };
        }

        /// <summary>
        /// Applies incoming name/value pairs to an existing description dictionary. Each name may
        /// carry one inline operator prefix; the remainder is looked up in desc. Names not found
        /// are added to unknownFields when that list is given and dropped otherwise. When viewCont
        /// is given, the coldform field is routed to the content and not to desc.
        /// </summary>
        private void ExtendDescValues(List<Nornenia.API.NameValue> wnv,
            IDictionary<string, IDescValue> desc,
            IContent viewCont,
            List<API.NameValue> unknownFields = null)
        {
            if (wnv != null)
            {
                foreach (Nornenia.API.NameValue nv in wnv)
                {
                    if (    // unterschiedlich umgehen, ob die View als Parameter übergeben wurde wie bei AddContentEx
                        // oder man bereits schon einen Contentparameter hat, wie bei GetDocument
                        viewCont != null)
                    {
                        // The name is compared case-insensitively, and the value must convert to
                        // an int; a matching pair never reaches the description dictionary.
                        if (String.Compare(nv.Name, GlobalStrings.ArchiveContentColdformName, true) == 0)
                        {
                            viewCont.ColdformFile = Convert.ToInt32(nv.Value);
                            continue;
                        }
                    }
                    FieldOperator fo = FieldOperator.NOTSET;
                    string name = nv.Name;
                    // Only the first matching prefix is stripped, checked in the order or, and,
                    // append; an unprefixed name keeps fo at NOTSET and replaces the value.
                    if (name.StartsWith(INLINE_ADD))
                    {
                        fo = FieldOperator.BITOR;
                        name = name.Remove(0, INLINE_ADD.Length);
                    }
                    else if (name.StartsWith(INLINE_AND))
                    {
                        fo = FieldOperator.BITAND;
                        name = name.Remove(0, INLINE_AND.Length);
                    }
                    else if (name.StartsWith(INLINE_APP))
                    {
                        fo = FieldOperator.APPEND;
                        name = name.Remove(0, INLINE_APP.Length);
                    }



                    IDescValue val;
                    // The lookup uses the name with the prefix removed, so the stored field must
                    // exist under its plain name.
                    if (desc.TryGetValue(name, out val))
                    {
                        if (fo == FieldOperator.NOTSET)
                        {
                            val.Value = nv.Value;
                        }
                        else if (fo == FieldOperator.BITOR)
                        {
                            // When both sides hold a value, an integer field is combined bitwise,
                            // for example stored 5 with incoming 2 gives 5 | 2 = 7. A non-integer
                            // field throws the typed exception with the original, prefixed name.
                            if (nv.HasValue && val.HasValue)
                            {
                                if (
                                    (val.Type == typeof(int))
                                    || (val.Type == typeof(short))
                                    || (val.Type == typeof(Int32))
                                )
                                {
                                    int lvalOld = Convert.ToInt32(val.Value);
                                    int lvalNew = Convert.ToInt32(nv.Value);

                                    val.Value = lvalOld | lvalNew;
                                }
                                else
                                {
                                    throw new Nornenia.Archive.DescValue.DescValueInvalidTypeException(this, nv.Name, val.Type.Name);
                                }
                            }
                            else
                            {
                                // With only one side set, an incoming value is taken as is, and a
                                // missing incoming value leaves the stored one unchanged. Only
                                // both sides empty is rejected.
                                if (nv.HasValue)
                                {
                                    val.Value = nv.Value;
                                }
                                else
                                {
                                    if (!val.HasValue)
                                    {
                                        throw new ApplicationException(
                                            String.Format("Invalid operator, top and bottom value not set but INLINE '|=' for NAME {0}", nv.Name));
                                    }
                                }
                            }
                        }
                        else if (fo == FieldOperator.BITAND)
                        {

                            // Both values set gives the bitwise and, for example stored 6 with
                            // incoming 3 gives 6 & 3 = 2.
                            if (nv.HasValue && val.HasValue)
                            {
                                if (
                                    (val.Type == typeof(int))
                                    || (val.Type == typeof(short))
                                    || (val.Type == typeof(Int32))
                                )
                                {
                                    int lvalOld = Convert.ToInt32(val.Value);
                                    int lvalNew = Convert.ToInt32(nv.Value);

                                    val.Value = lvalOld & lvalNew;
                                }
                                else
                                {
                                    throw new Nornenia.Archive.DescValue.DescValueInvalidTypeException(this, nv.Name, val.Type.Name);
                                }

                            }
                            else
                            {
                                // With exactly one side set, the result is cleared to null rather
                                // than keeping either value, since an and with a missing operand
                                // is treated as empty; both sides empty throws.
                                if (nv.HasValue || val.HasValue)
                                    val.Value = null;
                                else
                                {
                                    throw new ApplicationException(
                                        String.Format("Invalid operator, top and bottom value not set but INLINE '&=' for NAME {0}", nv.Name));
                                }
                            }
                        }
                        else if (fo == FieldOperator.APPEND)
                        {
                            // Appends text: stored "ab" with incoming "cd" gives "abcd". An empty
                            // stored value takes the incoming value as is, and an empty incoming
                            // value leaves the stored text unchanged.
                            string val1 = val.HasValue ? val.Value.ToString() : null;
                            if (val1 == null)
                            {
                                val.Value = nv.Value;
                            }
                            else
                            {
                                string val2 = nv.HasValue ? nv.Value.ToString() : null;
                                if (val2 != null)
                                {
                                    val.Value = val1 + val2;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Callers that pass no list, such as the content paths, silently drop
                        // names the description does not know.
                        if (unknownFields != null)
                        {
                            unknownFields.Add(nv);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Updates an existing content's metadata without touching its file data; an empty content
        /// id means there is nothing to update and the whole entry is skipped. GetContentByID must
        /// find the id, because its result is used without a null check.
        /// </summary>
        private void SetContentFromNorneniaContent(NorneniaContent wc, IDocument doc)
        {
            if (!String.IsNullOrEmpty(wc.Conid))
            {
                IContent c = doc.GetContentByID(wc.Conid);
                // The comparison is case-sensitive, so a change only in letter case also renames
                // the client file.
                if (!c.File.Name.Equals(wc.File.FileName))
                {
                    c.File.ChangeClientFileName(wc.File.FileName);
                }
                // Passing the content enables the coldform routing in ExtendDescValues.
                ExtendDescValues(wc.Desc, c.UserProps, c);

                if (wc.Exts != null)
                {
                    foreach (NorneniaExtension we in wc.Exts)
                    {
                        // Extensions are processed after the content's own values, each by its own
                        // file action, so they can be deleted or uploaded even when the content
                        // file itself is unchanged.
                        SetExtensionFromNorneniaExtension(we, c, doc);
                    }
                }
            }
        }

        /// <summary>
        /// Updates a value only when the name already exists in the dictionary; unknown names are
        /// ignored without error.
        /// </summary>
        private static void SetDescValue(
            IDictionary<string, IDescValue> desc,
            string name,
            object value)
        {
            IDescValue val;
            if (desc.TryGetValue(name, out val))
            {
                val.Value = value;
            }
        }

        /// <summary>
        /// Transfer informations from NorneniaDocument interface, a WebService interface, to a document
        /// used by the Kernel directly, by the CFLData interface, to insert a document
        /// </summary>
        public void SetNorneniaDocumentToDocument(NorneniaDocument webDoc, IDocument doc, ArchiveOptions options)
        {
            // Description values are applied before the contents, and without a content, so a
            // coldform name here is treated as an ordinary field.
            ExtendDescValues(webDoc.Desc, doc.UserProps, null);
            doc.CreationDate = webDoc.CreationDate;

            // Uebersetze ArchiveOptions wenn IncludeCachedOptions gesetzt sind.
            if (options != null)
            {
                // Uebedrschreibe RetentionTime
                if (options.ExplicitRetentionTimeMonths != null)
                {
                    // The retention time is only overwritten when one is given, while the storage
                    // scheme id below is copied even when it is null.
                    doc.ExplicitRetentionTimeMonths = options.ExplicitRetentionTimeMonths;
                }
                // Uebersetze Storage-Scheme ID
                doc.ExplicitStorageSchemeId = options.ExplicitStorageSchemeId;
            }
            if (webDoc.Contents != null)
            {
                foreach (NorneniaContent wc in webDoc.Contents)
                {
                    // Each content is handled by its file action, so a single web document can
                    // keep, delete and upload different contents in one pass.
                    SetNorneniaContentToDocument(wc, doc);
                }
            }
            // Set last, so webDoc.Name wins over any value for the same field sent in webDoc.Desc.
            SetDescValue(doc.UserProps, GlobalStrings.ArchiveDescName, webDoc.Name);
            // setze den Typ des Dokuments (normales Dokument oder Programmdokument)
            doc.DocumentType = webDoc.DocumentType;
        }

        /// <summary>
        /// Ueberschreibe die Werte des Documents
        /// Gebe die nicht zuweiseneden Felder im Parameter unknownFields zurueck.
        /// </summary>
        public void SetNorneniaDocumentToDocument(NorneniaDocument webDoc, IDocument doc, ArchiveOptions options, ref List<Nornenia.API.NameValue> unknownFields)
        {
            // Same steps as the overload above, except that description names the document does
            // not know are added to unknownFields. The list itself is never replaced, so it must
            // be non-null for anything to be collected.
            ExtendDescValues(webDoc.Desc, doc.UserProps, null, unknownFields);
            doc.CreationDate = webDoc.CreationDate;

            // Uebersetze ArchiveOptions wenn IncludeCachedOptions gesetzt sind.
            if (options != null)
            {
                // Ueberschreibe RetentionTime
                if (options.ExplicitRetentionTimeMonths != null)
                {
                    doc.ExplicitRetentionTimeMonths = options.ExplicitRetentionTimeMonths;
                }
                // Ueberschreibe Storage Schema
                doc.ExplicitStorageSchemeId = options.ExplicitStorageSchemeId;
            }
            if (webDoc.Contents != null)
            {
                foreach (NorneniaContent wc in webDoc.Contents)
                {
                    // Content values go through ExtendDescValues without the unknown-field list,
                    // so only unknown document-level names are reported.
                    SetNorneniaContentToDocument(wc, doc);
                }
            }
            // As above, the explicit name overrides a name field sent among the description
            // values.
            SetDescValue(doc.UserProps, GlobalStrings.ArchiveDescName, webDoc.Name);
            // setze den Typ des Dokuments (normales Dokument oder Programmdokument)
            doc.DocumentType = webDoc.DocumentType;
        }

        /// <summary>
        /// Transfer informations from NorneniaContent interface, a WebService interface, to a document
        /// used by the Kernel directly, by the CFLData interface, to insert a document
        /// </summary>
        public void SetNorneniaContentToDocument(NorneniaContent webCont, IDocument doc)
        {
            // Dispatches on the content's file action: none and download only update metadata,
            // delete removes the content by id, and upload creates or updates the content and
            // stores its file. Any other action is ignored.
            switch (webCont.File.Action)
            {
                case NorneniaFile.ActionFlag.none: // not modified
                    {
                        log.DebugFormat("Debug from PSOF server: instance {0}, contentId {1} is unchanged.",
                                doc.Eid, webCont.Conid);
                        SetContentFromNorneniaContent(webCont, doc);
                        break;
                    }
                case NorneniaFile.ActionFlag.download:
                    {
                        log.DebugFormat("Invalid action from PSOF. Instance {0}, ContentId {1} is requested to download.",
                            doc.Eid, webCont.Conid);
                        // A download request coming back is treated like an unchanged content, so
                        // its metadata and extensions are still applied.
                        SetContentFromNorneniaContent(webCont, doc);
                        break;
                    }
                case NorneniaFile.ActionFlag.delete:
                    {
                        log.DebugFormat("PSOF Server: instance {0} contentId {1} will be deleted.",
                            doc.Eid, webCont.Conid);
                        doc.DeleteContentByID(webCont.Conid);
                        break;
                    }
                case NorneniaFile.ActionFlag.upload:
                    {
                        //
                        // check if new content
                        //
                        bool isNew = false;
                        IContent c = null;
                        if (String.IsNullOrEmpty(webCont.Conid))
                        {
                            log.DebugFormat("Debug from PSOF server: instance {0}, content file {1} is new.",
                                doc.Eid, webCont.File.FileName);
                            // A content without an id is new: it starts from a template for the
                            // document's archive and unit.
                            c = paa.ConTemplate(doc.Archive, doc.ArchiveUnit);
                            isNew = true;
                        }
                        else
                        {
                            log.DebugFormat("Debug from PSOF server: instance {0}, content file {1} is updated.",
                                doc.Eid, webCont.File.FileName);
                            // An existing content must be found by id, since its properties are
                            // used without a null check.
                            c = doc.GetContentByID(webCont.Conid);
                        }
                        // Order matters: description values and extensions are applied before the
                        // file is uploaded and the content type set.
                        ExtendDescValues(webCont.Desc, c.UserProps, c);

                        if (webCont.Exts != null)
                        {
                            foreach (NorneniaExtension we in webCont.Exts)
                            {
                                SetExtensionFromNorneniaExtension(we, c, doc);
                            }
                        }
                        // The upload runs before the new content is added, so a failing upload
                        // throws and leaves doc.Contents without the new entry.
                        SetFile(webCont.File, c.File);
                        c.ContentType = webCont.ContentType;
						if (isNew)
						{
							// Only a new content is added; an updated one is already part of the
							// document.
							doc.Contents.Add(c);
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Insert all informations from web.service API to the backend Kernel API
        /// </summary>
        private void SetExtensionFromNorneniaExtension(NorneniaExtension webExt, IContent c, IDocument doc)
        {
            // Dispatches on the extension's file action: none and download only log, delete
            // removes the extension by id, and upload creates or updates it and stores its file.
            // Any other action is ignored.
            switch (webExt.File.Action)
            {
                case NorneniaFile.ActionFlag.none: // not modified
                    {
                        log.DebugFormat("Debug from PSOF server: instance {0}, extension id {1} is unchanged.",
                                doc.Eid, webExt.ExtId);
                        break;
                    }
                case NorneniaFile.ActionFlag.download:
                    {
                        log.DebugFormat("Debug from PSOF server: instance {0}, extension id {1} is requested to download.",
                            doc.Eid, webExt.ExtId);
                        break;
                    }
                case NorneniaFile.ActionFlag.delete:
                    {
                        log.DebugFormat("PSOF Server: instance {0} extension id {1} will be deleted.",
                            doc.Eid, webExt.ExtId);
                        c.DeleteExtByID(webExt.ExtId);
                        break;
                    }
                case NorneniaFile.ActionFlag.upload:
                    {
                        //
                        // Test on exists
                        //
                        IExtension ext = null;
                        if (String.IsNullOrEmpty(webExt.ExtId))
                        {
                            log.DebugFormat("Debug from PSOF server: instance {0}, content file {1} is new.",
                                doc.Eid, webExt.File.FileName);
                            // Unlike a new content, a new extension is added to the content before
                            // its file is uploaded, so a failing upload leaves it in c.Extensions.
                            ext = paa.ExtTemplate();
                            c.Extensions.Add(ext);
                        }
                        else
                        {
                            log.DebugFormat("Debug from PSOF server: instance {0}, content file {1} is updated.",
                                doc.Eid, webExt.File.FileName);
                            // An existing extension must be found by id, since its file is used
                            // without a null check.
                            ext = c.GetExtByID(webExt.ExtId);
                        }
                        // The file is stored before the extension type is set; SetFile throws
                        // unless the action is upload, which this case guarantees.
                        SetFile(webExt.File, ext.File);
                        ext.ExType = webExt.ExType;
                        break;
                    }
                default:
                    break;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the tracked upload streams and cache files through ClearServerFiles, which is
        /// harmless to call more than once.
        /// </summary>
        public void Dispose()
        {
            ClearServerFiles();
        }

        #endregion
    }

    /// <summary>
    /// Serializable wrapper for an opaque file handle; only the byte array is exchanged as a data
    /// member.
    /// </summary>
    [DataContract]
    public class NorneniaFileHandle
    {
        private byte[] buffer;

        [DataMember]
        public byte[] Data { get => buffer; set => buffer = value; }
    }
}
