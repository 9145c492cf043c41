/*
 * Prepares an archive document and its contents before they are stored back, and writes their
 * files to the store. FixDocAndContentsBeforeStoringBack stamps modification and check-out data,
 * fills message-date properties, gives new contents and extensions IDs, drops unchanged non-OCR
 * extensions, and makes each content file name unique against those before it. SaveContentToStore
 * then saves every content or extension file whose ID is empty or marks a duplicate. It collects
 * the new IDs in the caller's list so that all of them can be deleted if any save throws. The
 * remaining helpers handle hidden attachments, the email link property after the first store, and
 * the storage-related content properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;

using Nornenia.Archive;
using Utils = Nornenia.Utils;
using log4net;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt : Nornenia.Archive.API.NorneniaArchiveAccessServer
    {
        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {
            #region Private methods


            #region External Doc

            /// <summary>
            /// Returns the stream produced by Match.EmlFile.RemoveAttachments. The per-attachment
            /// callback ignores every attachment. The second callback imports the message against
            /// this document, and any exception from that import is logged and swallowed, so the
            /// caller still gets the stream.
            /// </summary>
            private MemoryStream RemoveHiddenAttachments(InternalDoc d, MemoryStream strmIn)
            {
                return Match.EmlFile.RemoveAttachments(strmIn, (fname, attIdx, attStrm) =>
                {
                }, (emlFile) =>
                {
                    try
                    {
                        Utils.Assert.IsTrue(d.PhysicalPath == emlFile.Filename, "");
                        // Replace swaps every occurrence of ExtensionMsg in the path, not only a
                        // trailing one. For example, a path ending in the msg extension ends in
                        // the eml extension instead.
                        ImportEmlMsg(emlFile, d, d.PhysicalPath.Replace(Match.ArchiveEmlMessage.ExtensionMsg, Match.ArchiveEmlMessage.ExtensionEml));
                    }
                    catch (Exception e)
                    {
                        c97b7c7fd22f323b66c62cfa0180ce662.Error("imp: Error processing hidden attachments", e);
                    }
                });
            }

            /// <summary>
            /// Does nothing when HiddenContents is null. With asDeleted, hidden contents go to the
            /// Deleted list of ContentsEx instead of the live list.
            /// </summary>
            private void AddHiddenContents(InternalDoc d, bool asDeleted)
            {
                if (d.HiddenContents != null)
                {
                    foreach (InternalCont c in d.HiddenContents)
                    {
                        if (asDeleted)
                            d.ContentsEx.Deleted.Add(c);
                        else
                            d.ContentsEx.Add(c);
                    }
                }
            }

            /// <summary>
            /// Runs the action only when the name is a key of props; a missing name leaves props
            /// untouched and calls nothing.
            /// </summary>
            private void ApplyIfPresent(IDictionary<string, IDescValue> props, string name, Action<IDescValue> action)
            {
                IDescValue desc = null;
                if (props.TryGetValue(name, out desc))
                    action(desc);
            }

            /// <summary>
            /// Mutates d in place before storing. It handles document stamps and version, date
            /// properties and auditing, then a single pass over ContentsEx that fixes names, types,
            /// IDs and extensions. It finally computes the ExtensionExists and ContentCount
            /// summaries and may queue attachments for splitting.
            /// </summary>
            private void FixDocAndContentsBeforeStoringBack(InternalDoc d, bool isAdd, Ctx ctx)
            {
                DateTime now = DateTime.Now;

                d.LastModifiedDate = DateTime.Now;
                d.LastModifiedUser = cb432a89bb7bacf79d28e95ec85165acd;
                d.LastModifiedMachine = ca4ca075f446a6ad6e60ea1060e391597;
                d.LastModifiedId = UserIdOrNull;

                // A new document starts at version 1, and CreationDate takes the modification
                // stamp only when the caller left it at default(DateTime). An existing document is
                // marked session-out to this connection instead.
                if (isAdd)
                {
                    d.CheckOutStatus = CheckOutStatus.SuCheckedOut;
                    d.Creator = cb432a89bb7bacf79d28e95ec85165acd;
                    if (d.CreationDate == default(DateTime))
                        d.CreationDate = d.LastModifiedDate;
                    d.Version = 1;
                    d.DocCreatorId = UserIdOrNull;
                }
                else
                {
                    d.CheckOutStatus = CheckOutStatus.SuSessionOut;
                    d.CheckOutUser = this.cf21f1780484290d996cdb9249f9e9d99;
                    d.CheckOutMachine = this.cce5892ce084658b175d663664126b37a;

                    // A shelved version keeps its version number; any other existing document goes
                    // up by one, e.g. 4 becomes 5.
                    if(!d.IsShelvedVersion)
                        d.Version += 1;
                }

                ApplyIfPresent(d.UserProps, "UD_MessageDate", (mmdatev) =>
                {
                    mmdatev.descriptionXmlValue = null;
                });
                ApplyIfPresent(d.UserProps, "UD_MessageDateStr", (messageDatestrv) =>
                {
                    messageDatestrv.descriptionXmlValue = null;
                });
                // UD_FirstSent is filled only while its XML value is null. It prefers
                // UD_MessageDate, passing DateTime.MinValue as the GetValue fallback, and
                // otherwise parses UD_MessageDateStr. An empty string or a failed parse leaves it
                // unset.
                ApplyIfPresent(d.UserProps, "UD_FirstSent", (firstSentv) =>
                {
                    if (firstSentv.descriptionXmlValue == null)
                    {
                        var messageDateProp = d.UserProps.GetOrNull("UD_MessageDate");
                        var messageDateStrProp = d.UserProps.GetOrNull("UD_MessageDateStr");
                        if (messageDateProp != null)
                        {
                            firstSentv.SetValue(messageDateProp.GetValue<DateTime>(DateTime.MinValue), true);
                        }
                        else if (messageDateStrProp != null)
                        {
                            string dtStr = messageDateStrProp.GetValue<string>("");
                            if (!String.IsNullOrEmpty(dtStr))
                            {
                                // DateTime.TryParse without a format provider uses the current
                                // culture, so the same string can parse differently on differently
                                // configured machines.
                                if (DateTime.TryParse(dtStr, out var parsedDateTime))
                                    firstSentv.SetValue(parsedDateTime, true);
                            }
                        }
                    }
                });

                c5c8690082be1a7616736cbb34cfaa3c7.AuditDocPropChange(this, d.UserProps, false);

                // contentCount counts non-OCR contents whose type stays UNKNOWN. extensionExists
                // records whether any content has an OCR extension. pos starts at -1 so the
                // pre-increment gives the first content index 0.
                int contentCount = 0;
                bool extensionExists = false;
                int pos = -1;
                foreach (InternalCont c in d.ContentsEx)
                {
                    ++pos;
                    FixContentNameBeforeStoringBack(d.ContentsEx, pos, c);
                    // A known ContentType is written into the property when they differ. For
                    // UNKNOWN, the property is adopted only if negative: a value of -3 gives
                    // (ContentType)-3, while 0 or 5 leaves UNKNOWN.
                    if (c.ContentType != ContentType.UNKNOWN)
                    {
                        IDescValue ctt = c.UserProps[Props.ContentType];
                        if (ctt.GetValue<int>(0) != (int)c.ContentType)
                            ctt.SetValue((int)c.ContentType, true);
                    }
                    else
                    {
                        int ctval = c.UserProps[Props.ContentType].GetValue<int>(0);
                        if (ctval < 0)
                            c.ContentType = (ContentType)ctval;
                    }

                    c5c8690082be1a7616736cbb34cfaa3c7.AuditDocPropChange((INorneniaArchive)this, c.UserProps, true);

                    // Once one OCR extension is found, later contents are not checked again.
                    if (!extensionExists)
                        extensionExists = ContentHasExtension(c);

                    if(!c.IsOcrContent())
                    {
                        // This runs after the type adoption above, so a content that took a
                        // negative property type is not counted.
                        if (c.ContentType == ContentType.UNKNOWN)
                            ++contentCount;
                    }

                    // A content without ConId is new. It gets a fresh ID and its creator fields
                    // are cleared. Every extension lacking an ID gets one and is flagged IsNew,
                    // and none of its extensions are removed.
                    if (String.IsNullOrEmpty(c.ConId))
                    {
                        c.ConId = CreateID();

                        c.Creator = null;
                        c.CreatorId = null;
                        for(int i = c.Extensions.Count - 1; i >= 0; --i)
                        {
                            InternalExtension ext = (InternalExtension)c.Extensions[i];
                            if(String.IsNullOrEmpty(ext.ExtId))
                            {
                                ext.ExtId = CreateID();
                                ext.IsNew = true;
                            }
                        }
                    }
                    else
                    {
                        // An existing content whose file is unchanged and has no changed OCR
                        // extension skips the rest of the loop body. Its extensions are kept as
                        // they are, though its name was already fixed above.
                        if (!c.File.Changed)
                            if (!HasChangedExtension(c))
                                continue;

                        // For a shelved version, a content whose file ID is not yet on the server
                        // has its version raised once. The increasedShelvedVersion flag stops a
                        // second raise if this method runs again on the same content.
                        if(d.IsShelvedVersion)
                        {
                            if(!ServerFileInfo.ExistsOnServer(c.File.Id))
                            {
                                if(!c.increasedShelvedVersion)
                                {
                                    ++c.Version;
                                    c.increasedShelvedVersion = true;
                                }
                            }
                        }

                        // The loop walks backwards so RemoveAt never shifts an index not yet
                        // visited. OCR extensions are always kept, while unchanged extensions of
                        // other types are removed from the content.
                        for (int i = c.Extensions.Count - 1; i >= 0; --i)
                        {
                            InternalExtension ext = (InternalExtension)c.Extensions[i];
                            if (String.IsNullOrEmpty(ext.ExtId))
                            {
                                ext.ExtId = CreateID();
                                ext.IsNew = true;
                            }
                            if (ext.ExType != ExtensionType.OCR)
                            {
                                if (!ext.Changed)
                                    c.Extensions.RemoveAt(i);
                            }
                        }
                    }
                }
                d.ExtensionExists = extensionExists;
                d.ContentCount = contentCount;

                // Attachments are remembered for splitting only when storing is not forced onto
                // the server and the environment enables attachment splitting.
                if(!ctx.forcedAlwaysStoreOnServer)
                {
                    if(ctx.envInfo.AttachmentSplitEnabled)
                    {
                        rememberAttachmentsForSplitting(d);
                    }
                }
            }

            /// <summary>
            /// Sets UD_Email2 only when the document is at version 1 and already has that property.
            /// This overload checks the version inside the callback; the message-typed overloads
            /// check it before.
            /// </summary>
            private void FixEmailMsgAfterStoringBack(InternalDoc d)
            {
                ApplyIfPresent(d.UserProps, "UD_Email2", (emailv) =>
                {
                    if (d.Version == 1)
                    {
                        emailv.SetValue($"ContentEx.ID={d.De}", false);
                    }
                });
            }

            /// <summary>
            /// Same effect as the single-argument overload, chosen when the caller holds an Outlook
            /// message.
            /// </summary>
            private void FixEmailMsgAfterStoringBack(InternalDoc d, Match.OutlookStorage.Message m)
            {
                if(d.Version == 1)
                {
                    ApplyIfPresent(d.UserProps, "UD_Email2", (emailv) =>
                    {
                        emailv.SetValue($"ContentEx.ID={d.De}", false);
                    });
                }
            }

            /// <summary>
            /// Same effect as the single-argument overload, chosen when the caller holds an EML
            /// file.
            /// </summary>
            private void FixEmailMsgAfterStoringBack(InternalDoc d, Match.EmlFile m)
            {
                if (d.Version == 1)
                {
                    ApplyIfPresent(d.UserProps, "UD_Email2", (emailv) =>
                    {
                        emailv.SetValue($"ContentEx.ID={d.De}", false);
                    });
                }
            }

            /// <summary>
            /// Checks to see if name with given index is unique, and if not, name is changed to accomodate uniqueness
            /// </summary>
            /// <param name="cs"></param>
            /// <param name="pos"></param>
            /// <param name="ctest"></param>
            private void FixContentNameBeforeStoringBack(Utils.ListWithDelete<IContent> cs, int pos, InternalCont ctest)
            {
                // The content at index 0, and any index below it, has nothing before it, so it is
                // never renamed. A null content or a content with no file is left alone as well.
                if(pos <= 0)
                    return;
                if(ctest == null)
                    return;
                if(ctest.File == null)
                    return;

                // The single-argument call binds to the one-parameter overload, which strips
                // invalid characters. Only contents before pos are compared, so the earlier of two
                // equal names keeps it and the later one is renamed.
                string name = removeIllegalCharacters(ctest.File.Name);
                if (!ensureContentNameAttachmentUnique(ref name, cs.Take(pos)))
                    return;
                ctest.File.ChangeClientFileName(name);
            }

            /// <summary>
            /// Returns false and leaves cname unchanged when no given content has exactly that
            /// name, using an ordinal, case-sensitive comparison. Otherwise it writes a free name
            /// into cname and returns true.
            /// </summary>
            private bool ensureContentNameAttachmentUnique(ref string cname, IEnumerable<IContent> contents)
            {
                string candidate = cname;
                IContent cContentWithSameName = contents.FirstOrDefault(ctx => ctx.File.Name.Equals(candidate));
                int i = 1;
                if(cContentWithSameName == null)
                    return false;

                string name = Path.GetFileNameWithoutExtension(cname);
                string extension = Path.GetExtension(cname);

                if (name.EndsWith("]"))
                {
                    int ix = name.LastIndexOf('(');
                    if(int.TryParse(name.Substring(ix + 1).TrimEnd(new char[] { ')' }), out i))
                    {
                        name = name.Substring(0, ix);
                    }
                }

                // Bumps the bracketed counter until no content has the candidate name. For
                // example, "report.pdf" becomes "report[2].pdf", because i starts at 1. If that is
                // also taken, it becomes "report[3].pdf".
                while (cContentWithSameName != null)
                {
                    candidate = $"{name}[{++i}]{extension}";
                    cContentWithSameName = contents.FirstOrDefault(ctx => ctx.File.Name.Equals(candidate));
                }
                cname = candidate;
                return true;
            }

            /// <summary>
            /// Returns the platform's invalid file-name characters sorted ascending, the order
            /// Array.BinarySearch requires.
            /// </summary>
            private static char[] createSortedArray()
            {
                var a = Path.GetInvalidFileNameChars();
                Array.Sort(a);
                return a;
            }

            /// <summary>
            /// Invalid file name chars will be removed, and possibly replaced with a string (nothing, space, comma, dash, underscore, etc)
            /// </summary>
            /// <param name="clientFileName"></param>
            /// <param name="replacingString"></param>
            /// <returns></returns>
            private string removeIllegalCharacters(string clientFileName, string replacingString = "")
            {
                // Each invalid character is replaced by replacingString, so the default of an
                // empty string simply drops it. For example, "a:b" becomes "a_b" with "_" as the
                // replacement.
                StringBuilder sb = new StringBuilder(clientFileName.Length);
                foreach(var ch in clientFileName)
                {
                    // BinarySearch returns a negative index when the character is absent from the
                    // sorted array, so only absent characters are kept.
                    if(System.Array.BinarySearch(cf6af2a202e1e892e9301bda2b2592e1c, ch) < 0)
                        sb.Append(ch);
                    else
                        sb.Append(replacingString);
                }

                var str = sb.ToString();
                return str;
            }

            /// <summary>
            /// Null input returns null. Otherwise every invalid character is dropped, so "a:b"
            /// becomes "ab".
            /// </summary>
            private string removeIllegalCharacters(string clientFileName)
            {
                if (clientFileName == null)
                    return null;
                StringBuilder sb = new StringBuilder(clientFileName.Length);
                foreach (var ch in clientFileName)
                {
                    if (System.Array.BinarySearch(cf6af2a202e1e892e9301bda2b2592e1c, ch) < 0)
                        sb.Append(ch);
                }

                var str = sb.ToString();
                return str;
            }
            #endregion

            #region Content methods

            /// <summary>
            /// Only OCR-type extensions count; a content whose extensions are all of other types
            /// returns false.
            /// </summary>
            private static bool ContentHasExtension(IContent c)
            {
                foreach (IExtension e in c.Extensions)
                {
                    if (e.ExType == ExtensionType.OCR)
                        return true;
                }

                return false;
            }

            /// <summary>
            /// True only when an OCR-type extension reports Changed; changes to other extension
            /// types are ignored.
            /// </summary>
            private static bool HasChangedExtension(IContent c)
            {
                foreach (IExtension e in c.Extensions)
                {
                    if (e.ExType == ExtensionType.OCR)
                    {
                        if (e.Changed)
                            return true;
                    }
                }

                return false;
            }
            #endregion

            #region File Methods
            /// <summary>
            /// Returns the checksum only when the file ID's secondary value is a Crc32, and null
            /// for any other or missing value.
            /// </summary>
            private int? GetCrc(FileID f)
            {
                if (f.otherID is Utils.Crc32 crc)
                    return (int)crc.Crc;
                else
                    return null;
            }

            /// <summary>
            /// Saves the files of each content and each of its extensions. An empty ID gets a new
            /// save, and a FileIdDuplicate marker gets a duplicate save. Files with any other ID
            /// are not saved again. Every resulting ID is appended to idsStoredOnServer and the
            /// file is flagged with client changes.
            /// </summary>
            private void SaveContentToStore(Ctx ctx, EID de, ICollection<IContent> contents, int indexOfFirstAttachment, DateTime? inboundAt, int storeRemoteHashSize, IList<FileID> idsStoredOnServer)
            {
                using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "SaveContentToStore", ctx.envInfo, contents.Count))
                {
                    try
                    {
                        int cksumBufferSize = ctx.envInfo.GetChecksumBufferSize(storeRemoteHashSize);

                        foreach (IContent c in contents)
                        {
                            if (c.File.Id.IsEmpty())
                            {
                                FileID id = SaveNew(ctx, de, c.ConId, c.File, cksumBufferSize, indexOfFirstAttachment, inboundAt);
                                SetFileIdMetaInfo(ctx, c, id);


                                idsStoredOnServer.Add(id);
                                ((NorneniaFileInfo)c.File).clientChanges = true;
                            }
                            else if (c.File.Id.OtherID is FileIdDuplicate)
                            {
                                FileID id = SaveDuplicate(ctx, de, c.ConId, (FileIdDuplicate)c.File.Id.OtherID, c.File, cksumBufferSize, indexOfFirstAttachment, inboundAt);
                                SetFileIdMetaInfo(ctx, c, id);

                                idsStoredOnServer.Add(id);
                                ((NorneniaFileInfo)c.File).clientChanges = true;
                            }

                            foreach (IExtension e in c.Extensions)
                            {
                                // OCR extensions use the first-attachment index and a hash size
                                // derived from storeRemoteHashSize. Other extensions use position
                                // 0 and the unspecified hash size. Contents themselves use the
                                // checksum buffer size computed above.
                                int contPos = e.ExType == ExtensionType.OCR ? indexOfFirstAttachment : 0;
                                int hsize = e.ExType == ExtensionType.OCR ? ctx.envInfo.GetHashSize(storeRemoteHashSize) : ctx.envInfo.HashSizeNotSpecified;
                                if (e.File.Id.IsEmpty())
                                {
                                    idsStoredOnServer.Add(SaveNew(ctx, de, e.ExtId, e.File, hsize, contPos, inboundAt));
                                    ((NorneniaFileInfo)e.File).clientChanges = true;
                                }
                                else if (e.File.Id.OtherID is FileIdDuplicate)
                                {
                                    idsStoredOnServer.Add(SaveDuplicate(ctx, de, e.ExtId, (FileIdDuplicate)e.File.Id.OtherID, e.File, hsize, contPos, inboundAt));
                                    ((NorneniaFileInfo)e.File).clientChanges = true;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        c97b7c7fd22f323b66c62cfa0180ce662.Error(string.Format("SaveContentToStore failed for {0}", de), e);
                        // Deletes every ID in idsStoredOnServer, including any the caller put
                        // there before this call, then rethrows the original exception.
                        DeleteContents(ctx, idsStoredOnServer);
                        throw;
                    }
                }
            }

            /// <summary>
            /// HSM IDs clear the client path and CRC properties; other IDs copy them from the local
            /// storage record. When the socket service is available, the store state is marked
            /// completed, the pointer and checksum array are cleared, and the CRC is stored (null
            /// when the ID has no Crc32).
            /// </summary>
            private void SetFileIdMetaInfo(IContent ext, FileID file)
            {
                if (file.IsHsm())
                {
                    SetProp(ext.UserProps, Props.ClientPathNameHsm, null);
                    SetProp(ext.UserProps, Props.ClientCrcHsm, null);
                }
                else
                {
                    var s = NorneniaLocalStorage.GetObjectOrDefault(file);
                    SetProp(ext.UserProps, Props.ClientPathNameHsm, s.SavedPath);
                    SetProp(ext.UserProps, Props.ClientCrcHsm, s.CheckSum);
                }

                if(c8b49656df0b7f64cc38ae56c504b17f8.NorneniaServFSock_Available)
                {
                    SetProp(ext.UserProps, Props.NorneniaFSockStoreState, "Completed");
                    SetProp(ext.UserProps, Props.NorneniaFSockActivePtr, null);
                    SetProp(ext.UserProps, Props.NorneniaFSockStoreChecksumArr, null);

                    SetProp(ext.UserProps, Props.NorneniaFSockStoreCrc, GetCrc(file));
                }
            }
            #endregion

            #endregion
        }
    }
}
