/*
 * Rebuilds archived mail messages and compressed files into readable streams, and splits incoming
 * messages into a body and separate attachment contents. On write, CopyMsgBody strips attachments
 * out of a .msg or .eml body, puts each one in its own content, and marks the body with
 * AttachIndex -1. FixAttachments and FixInternal then move those contents out of the visible list
 * and give the container file a composite FileIdAttachments or FileIdGZip id. On read,
 * GetFromAttachments and GetFromGZip resolve those ids by fetching the primary file through
 * GetFile. They either decompress it or put the stored attachments back into it, and a new MD5 and
 * size are computed over the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Web;

using Nornenia.Archive.DB;
using Nornenia.Archive.Collection;
using Nornenia.Archive.API;
using Nornenia.Audit;
using Nornenia.DB.DBAccess;
using Nornenia.Utils;
using Nornenia.Match;
using FlexIdCls;
using Nornenia.EmlToEnv;
using Nornenia.Match.Rtf;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
    {
        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {
            #region NorneniaArchiveConnection

            /// <summary>
            /// Adds an update SET clause only for values flagged Changed, so untouched columns keep
            /// their stored value. Fields whose metadata has WithData set are skipped. A non-zero
            /// metadata Length selects the overload that passes the column length.
            /// </summary>
            private void TryUpdateParams(NorneniaDBCommandBuilder.Update writeParams, ICollection<IDescValue> paramValues, IDictionary<String, ARCH_DESC> metaData)
            {
                foreach (DescValue pv in paramValues)
                {
                    if (pv.Changed)
                    {
                        var m = metaData[pv.Name];
                        if (!m.WithData)
                        {
                            if (m.Length != 0)
                            {
                                writeParams.AddSet(pv.Name, m.Type, pv.Value, m.Length);
                            }
                            else
                            {
                                writeParams.AddSet(pv.Name, m.Type, pv.Value);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Same mapping as TryUpdateParams, but every supplied value is written whether or not
            /// it is flagged Changed.
            /// </summary>
            private void ModifyParams(NorneniaDBCommandBuilder.Update writeParams, ICollection<IDescValue> paramValues, IDictionary<String, ARCH_DESC> metaData)
            {
                foreach (DescValue pv in paramValues)
                {
                    var m = metaData[pv.Name];
                    if (!m.WithData)
                    {
                        if (m.Length != 0)
                        {
                            writeParams.AddSet(pv.Name, m.Type, pv.Value, m.Length);
                        }
                        else
                        {
                            writeParams.AddSet(pv.Name, m.Type, pv.Value);
                        }
                    }
                }
            }


            /// <summary>
            /// Falls back to the shared FileFsServer when the per-connection source is null or
            /// empty; fileSourceFS does the same with fileSource1.
            /// </summary>
            private string fileSourceDB { get { return string.IsNullOrEmpty(this.fileSource) ? NorneniaArchiveAccessInt.FileFsServer : this.fileSource; } }
            private string fileSourceFS { get { return string.IsNullOrEmpty(this.fileSource1) ? NorneniaArchiveAccessInt.FileFsServer : this.fileSource1; } }




            /// <summary>
            /// Streams source into target in 32 KB blocks while feeding the same bytes to an MD5
            /// hash, so the data is read only once. The finished hash is compared with the expected
            /// value only after the copy.
            /// </summary>
            private void CheckMD5(Md5Value requestValue, Stream source, Stream target)
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    var buf = new byte[32 * 1024];
                    var read = source.Read(buf, 0, buf.Length);
                    while (read > 0)
                    {
                        var tmp = md5.TransformBlock(buf, 0, read, buf, 0);

                        target.Write(buf, 0, read);

                        read = source.Read(buf, 0, buf.Length);
                    }

                    // The empty final block closes the hash so that md5.Hash becomes readable.
                    byte[] buff = md5.TransformFinalBlock(buf, 0, 0);
                    var resp_md5 = new Md5Value(md5.Hash);

                    if (resp_md5 != requestValue)
                    {
                        throw new NorneniaDataCorruptionException(this, requestValue.ToString(), resp_md5.ToString());
                    }
                }
            }


            /// <summary>
            /// Copies the whole input into memory, so the input stream may be non-seekable. For
            /// every attachment slot it asks the callback for the stored data by attachment number,
            /// then saves the rebuilt message into a new stream rewound to position 0.
            /// </summary>
            public MemoryStream RestoreAttachmentsMsg(Stream fileIn, Func<int, FileOut> getAttachmentByNumber)
            {
                MemoryStream ready = new MemoryStream();
                fileIn.CopyTo(ready);
                ready.Position = 0;

                int cnt;
                using (OutlookStorage.Message msg = new OutlookStorage.Message(ready, true))
                {
                    cnt = msg.Attachments.Count;
                    for (int AttachmentIdx = 0; AttachmentIdx < cnt; AttachmentIdx++)
                    {
                        SaveMsgAttachment(getAttachmentByNumber, msg, AttachmentIdx);
                    }
                    MemoryStream hresult = new MemoryStream();
                    msg.Save(hresult);
                    hresult.Position = 0;
                    return hresult;
                }
            }

            /// <summary>
            /// Replaces a non-memory stream with an in-memory copy and disposes the original, so
            /// the data stays readable after the source stream is closed. The copy is rewound to
            /// position 0.
            /// </summary>
            private void FileOutToMemoryStream(ref FileOut fileOut)
            {
                if (!(fileOut.File is MemoryStream))
                {
                    MemoryStream tmp = new MemoryStream();
                    fileOut.File.CopyTo(tmp);
                    fileOut.File.Dispose();
                    fileOut.File = tmp;
                    tmp.Position = 0;
                }
            }

            /// <summary>
            /// Reuses the stream when it is already a MemoryStream. Otherwise it copies the stream
            /// through Helper.CopyWithCheck against fileOut.Md5. Either way the result is rewound.
            /// </summary>
            private MemoryStream GetMemStream(FileOut fileOut)
            {
                MemoryStream ret = fileOut.File as MemoryStream;
                if (ret == null)
                {
                    ret = new MemoryStream();
                    Helper.CopyWithCheck(fileOut.File, ret, fileOut.Md5);
                }

                ret.Position = 0;
                return ret;
            }

            //read msg attachments
            private MemoryStream RestoreAttachments(Stream msgFile, FileIdAttachments.AttachmentFile[] atts)
            {
                // Path-based restore: every attachment is loaded fully into memory and paired with
                // its AttachmentPath. The DisposableList keeps the loaded streams alive until
                // OutlookStorage.RestoreAttachments has finished with them, then disposes them.
                MemoryStream ret = new MemoryStream();

                List<OutlookStorage.AttachmenData> attachData = new List<OutlookStorage.AttachmenData>(atts.Length);
                using (var files = new DisposableList<FileOut>())
                {
                    foreach (var atf in atts)
                    {
                        var file = GetFile(atf.File);
                        FileOutToMemoryStream(ref file);
                        files.Add(file);
                        OutlookStorage.AttachmenData atd = new OutlookStorage.AttachmenData(atf.AttachmentPath);
                        atd.Data = file.File;
                        attachData.Add(atd);
                    }

                    return OutlookStorage.RestoreAttachments(msgFile, attachData);
                }
            }


            /// <summary>
            /// The attachment number is read from the attachment itself, with the positional index
            /// passed as the default. An attach method of 0 is skipped without calling the
            /// callback.
            /// </summary>
            private void SaveMsgAttachment(Func<int, FileOut> GetAttachmentByNumber, OutlookStorage.Message targe_msg, int AttachmentIdx)
            {
                OutlookStorage.Attachment atch = targe_msg.Attachments[AttachmentIdx];

                int fileID_attach_num = atch.GetNumberOrDefault(AttachmentIdx);
                int method = atch.Attach_Method;
                // Embedded messages are written into the RTFATTACH sub-storage under
                // MSG_VERSION_ATT. Other attachments are written into the content stream found by
                // Id_Attachment_Content.
                bool embedded_msg = method == 6;

                if (method == 0)
                {
                    return;
                }

                using (FileOut fo = GetAttachmentByNumber(fileID_attach_num))
                {
                    if (fo.File != null)
                    {
                        using (OutlookStorage emb = embedded_msg ? atch.GetSubStorageForWrite(Constants.RTFATTACH) : null)
                        using (var os = embedded_msg
                            ? emb.GetSubStreamForWriteStrm(Constants.MSG_VERSION_ATT, false, false)
                            : atch.GetSubStreamForWriteByIdStrm(EmlFile.Id_Attachment_Content, true, Constants.EMLFIL)
                            )
                        {
                            // A null target stream leaves the attachment untouched.
                            if (os != null)
                            {
                                // Truncating first ensures that shorter restored data leaves no
                                // trailing bytes from the previous content.
                                os.SetLength(0);
                                (targe_msg).ReadStoragePath();
                                // This copies the attachment into the message while hashing it. A
                                // checksum mismatch throws NorneniaDataCorruptionException after
                                // the data has already been written.
                                CheckMD5(fo.Md5, fo.File, os);
                            }
                            return;
                        }
                    }
                }
            }



            // Выбор файла из архива - gzip
            private FileOut GetFromGZip(FileIdGZip otherId)
            {
                // Decompresses the whole primary file into memory. The GZip stream is opened with
                // leaveOpen, and the source is closed when tmp is disposed.
                var ret = new MemoryStream();

                string name;
                using (FileOut tmp = GetFile(otherId.PrimaryFile))
                {
                    GZipStream strm = new GZipStream(tmp.File, CompressionMode.Decompress, true);

                    strm.CopyTo(ret);
                    ret.Position = 0;

                    // Strips one compression extension, case-insensitively; for example
                    // "report.txt.gz" becomes "report.txt". Any other name is kept as is.
                    if (tmp.FileName.EndsWith(".gz", StringComparison.InvariantCultureIgnoreCase)
                        || tmp.FileName.EndsWith(".GZP", StringComparison.InvariantCultureIgnoreCase))
                        name = Path.GetFileNameWithoutExtension(tmp.FileName);
                    else
                        name = tmp.FileName;
                }
                // The MD5 and size describe the decompressed bytes, not the stored archive.
                Md5Value md5 = Md5Value.CreateMD5(ret.ToArray());
                long fileSize = ret.Length;
                FileOut ret_fo = new FileOut(ret, md5, fileSize)
                {
                    FileName = name
                };
                return ret_fo;
            }

            // Выбор файла из архива - Attachments in msg/eml
            private FileOut GetFromAttachments(FileIdAttachments otherId)
            {
                // Only msg, eml and embedded_msg are accepted. embedded_msg goes down the msg
                // restore path.
                if (otherId.FileType == FileIdAttachments.PrimaryFileType.msg
                    || otherId.FileType == FileIdAttachments.PrimaryFileType.eml
                    || otherId.FileType == FileIdAttachments.PrimaryFileType.embedded_msg)
                { //msg/eml
                    // With no attachment list, the primary file is returned exactly as stored.
                    bool nothing_to_overwrite = otherId.Attachments == null || otherId.Attachments.Length == 0;

                    FileID fileID = otherId.CreatePrimaryFileId();
                    if (nothing_to_overwrite)
                        return GetFile(fileID);

                    using (FileOut pfile = GetFile(fileID))
                    {
                        MemoryStream restored;

                        if (otherId.FileType == FileIdAttachments.PrimaryFileType.eml)
                        {
                            restored = RestoreEmlAttachments(otherId, pfile);
                        }
                        else
                        {
                            restored = RestoreMsgAttachments(otherId, pfile);
                        }

                        // The restored stream is rewound after hashing, so the caller reads from
                        // the start.
                        Md5Value md5 = Md5Value.CreateMD5(restored, true);
                        long fileSize = restored.Length;
                        restored.Position = 0;
                        FileOut outFile = new FileOut(restored, md5, fileSize)
                        {
                            FileName = pfile.FileName
                        };
                        return outFile;
                    }
                }
                else
                {
                    throw new ArgumentException(string.Format("Wrong PrimaryFileType .{0}", otherId.FileType));
                }
            }

            private MemoryStream RestoreEmlAttachments(FileIdAttachments otherId, FileOut primaryFile)
            {
                // For .eml, attachments are looked up by number only; each callback fetches the
                // attachment stored under the primary file id.
                return EmlFile.RestoreAttachments(primaryFile.File, (int num) =>
                {
                    return GetFile(new FileIdAttachments.AttachmentFile(otherId.CreatePrimaryFileId(), num, null)).File;
                });
            }

            private MemoryStream RestoreMsgAttachments(FileIdAttachments otherId, FileOut primaryFile)
            {
                MemoryStream restored;
                // Uses path-based restore only when every attachment carries a path; one missing
                // path switches the whole message to number-based restore. The caller only gets
                // here with a non-empty list.
                if (otherId.Attachments.All(att => !string.IsNullOrEmpty(att.AttachmentPath)))
                {
                    restored = RestoreAttachments(primaryFile.File, otherId.Attachments);
                }
                else
                {
                    restored = RestoreAttachmentsMsg(primaryFile.File, (int num) =>
                    {
                        return GetFile(new FileIdAttachments.AttachmentFile(otherId.CreatePrimaryFileId(), num, null));
                    });
                }
                return restored;
            }


            private void FixInternal(InternalDoc f_mes)
            {
                // Walks contents from the end and turns each content of type -2, 1 or 11 into a
                // gzip-backed one.
                for (int i = f_mes.ContentsEx.Count - 1; i >= 0; i--)
                {
                    var cont = f_mes.ContentsEx[i];
                    int objType = f_mes.ContentsEx[i].GetValue(ObjType, 0);
                    if (objType == -2 || objType == 1 || objType == 11)
                    {
                        string newName = cont.File.Name;
                        // Drops the four-character ".GZP" suffix; for example "doc.pdf.GZP"
                        // becomes "doc.pdf". A plain file info is renamed through
                        // ChangeClientFileName, and a NorneniaFileInfo gets its Name set directly.
                        if (newName.EndsWith(".GZP", StringComparison.InvariantCultureIgnoreCase)) // Расширение универсального архива
                        {
                            newName = newName.Substring(0, newName.Length - 4);//удалить gzip
                            NorneniaFileInfo fi = cont.File as NorneniaFileInfo;
                            if (fi == null)
                            {
                                cont.File.ChangeClientFileName(newName);
                            }
                            else
                            {
                                fi.Name = newName;
                            }
                        }
                        // Each type is lowered by one: -2 to -1, 1 to 0, 11 to 10.
                        if (objType == -2)
                            objType = -1;
                        if (objType == 1)
                            objType = 0;
                        if (objType == 11)
                            objType = 10;
                        cont.UserProps[ObjType].SetValue(objType, false);
                        NorneniaFileInfo fixFile = (NorneniaFileInfo)cont.File;
                        // Size -1 and a FileIdGZip wrapping the current id mean the content is
                        // later read by decompression through GetFromGZip.
                        fixFile.size = -1;
                        fixFile.id.OtherID = new FileIdGZip(cont.File.Id);

                    }
                }
            }

            private void FixAttachments(InternalDoc f_mes)
            {
                InternalCont msgCont = null;
                List<FileIdAttachments.AttachmentFile> att = null;
                int contentCount = f_mes.ContentsEx.Count;
                for (int i = 0; i < contentCount; i++)
                {
                    // The message container is the first content whose AttachIndex is -1. A
                    // missing attribute reads as -2 and never matches, so nothing changes when no
                    // container exists.
                    if (f_mes.ContentsEx[i].GetValue(AttachIndex, -2 /*<- default value */) == -1)
                    {
                        msgCont = (InternalCont)f_mes.ContentsEx[i];
                        break;
                    }
                }
                if (msgCont == null)
                    return;

                List<InternalCont> hiddenContents = null;
                List<int> removeIndexes = null;
                // Scans from the end, so removeIndexes is collected in descending order. The
                // container itself (-1) is excluded.
                for (int i = contentCount - 1; i >= 0; i--)
                {
                    int atIndex = f_mes.ContentsEx[i].GetValue(AttachIndex, -2 /* no attachment */);
                    if (atIndex != -1)
                    {
                        InternalCont attachmentCont = (InternalCont)f_mes.ContentsEx[i];
                        string contentID = attachmentCont.GetUserValue<string>(ContentId, null);

                        // A content is treated as an attachment when it has a content id or a
                        // non-negative attach index. Contents without the attribute and without a
                        // content id stay visible.
                        if (!string.IsNullOrEmpty(contentID) || atIndex >= 0)
                        {
                            if (hiddenContents == null)
                                hiddenContents = new List<InternalCont>();
                            if (removeIndexes == null)
                                removeIndexes = new List<int>();
                            if (att == null)
                                att = new List<FileIdAttachments.AttachmentFile>();

                            // Each attachment is recorded by its own file id, its attach index and
                            // its content id, so it can be put back into the message later.
                            att.Add(new FileIdAttachments.AttachmentFile(attachmentCont.File.Id, atIndex, contentID));
                            hiddenContents.Add(attachmentCont);
                            removeIndexes.Add(i);
                        }
                    }
                }
                if (msgCont != null)
                {
                    // A name ending with n57 marks an embedded message. It is rewrapped even with
                    // no attachments and loses its extension. Otherwise a container with no
                    // attachments is left unchanged.
                    bool embMsg = msgCont.File.Name.EndsWith(n57, StringComparison.InvariantCultureIgnoreCase);
                    if (att == null && !embMsg)
                        return;

                    FileIdAttachments attachments = null;
                    NorneniaFileInfo fi = (NorneniaFileInfo)msgCont.File;
                    if (embMsg)
                    {
                        attachments = new FileIdAttachments(msgCont.File.Id, FileIdAttachments.PrimaryFileType.embedded_msg, att == null ? null : att.ToArray());
                        fi.name = Path.GetFileNameWithoutExtension(msgCont.File.Name);
                    }
                    else
                        if (msgCont.File.Name.EndsWith(".eml", StringComparison.InvariantCultureIgnoreCase))
                    {
                        attachments = new FileIdAttachments(msgCont.File.Id, FileIdAttachments.PrimaryFileType.eml, att.ToArray());
                    }
                    else
                    if (msgCont.File.Name.EndsWith(".msg", StringComparison.InvariantCultureIgnoreCase))
                    {
                        attachments = new FileIdAttachments(msgCont.File.Id, FileIdAttachments.PrimaryFileType.msg, att.ToArray());
                    }
                    else
                        return;

                    if (hiddenContents != null)
                    {
                        if (f_mes.HiddenContents == null)
                            f_mes.HiddenContents = hiddenContents;
                        else
                            f_mes.HiddenContents.AddRange(hiddenContents);
                        // Indexes are removed in descending order; for example, [3, 1] removes
                        // item 3 first, so item 1 still points at the right content.
                        if (removeIndexes != null)
                            removeIndexes.ForEach((f) => { f_mes.ContentsEx.RemoveAt(f); });

                    }

                    IDescValue ac = null;
                    if (msgCont.UserProps.TryGetValue(AttachIndex, out ac))
                    {
                        // Resets the container's AttachIndex to -2, so a later pass does not find
                        // it as a container again.
                        ac.SetValue(-2, false);
                    }

                    // After hiding, the document exposes one content, whose id resolves through
                    // GetFromAttachments.
                    f_mes.ContentCount = 1;
                    fi.size = -1;
                    fi.id.OtherID = attachments;
                }
            }


            /// <summary>
            /// Returns the first content whose AttachIndex equals att, where a missing attribute
            /// reads as -5. Otherwise it builds a new content from the archive template with a
            /// fresh id and appends it at the end of the list.
            /// </summary>
            private InternalCont GetNextCont(InternalDoc f_mes, int att)
            {
                foreach (InternalCont aw in f_mes.ContentsEx)
                {
                    if (aw.GetValue(AttachIndex, -5) == att)
                        return aw;
                }

                InternalCont nc = (InternalCont)ConTemplate(f_mes.Archive, f_mes.ArchiveUnit);

                nc.ConId = CreateID();
                nc.AttachmentIndex = att;
                f_mes.ContentsEx.Add(nc); // Вложения вставить после
                return nc;
            }

            /// <summary>
            /// Returns the converted value only when the property exists, has a value and is
            /// flagged Changed. A stored but unchanged value yields defaultVal. Convert.ChangeType
            /// throws when the value cannot be converted to T.
            /// </summary>
            private T GetArrtibVal<T>(IDictionary<string, IDescValue> UserProps, string arrtib, T defaultVal)
            {
                IDescValue val = null;
                if (!UserProps.TryGetValue(arrtib, out val))
                    return defaultVal;

                if (val != null && val.HasValue)
                {
                    if (val.Changed)
                        return (T)Convert.ChangeType(val.Value, typeof(T));
                }
                return defaultVal;
            }

            private void CopyMsgBody(InternalDoc f_mes)
            {
                // Only a non-empty first content whose extension, lowercased, is .msg or .eml is
                // split. Anything else leaves the document as it is.
                if (f_mes.ContentsEx.Count == 0)
                    return;

                IContent messagePart = f_mes.ContentsEx[0];
                if (messagePart.File.Size == 0)
                    return;

                string fileExtValue = Path.GetExtension(messagePart.File.Name).ToLower();
                if (!string.Equals(fileExtValue, ".msg") && !string.Equals(fileExtValue, ".eml"))
                {
                    return;
                }

                // A changed AttachIndex on the body other than -5 or -2 means the attachments were
                // edited separately, so FixFiles reloads the whole message with the forced flag
                // and returns.
                for (int i = f_mes.ContentsEx.Count - 1; i >= 0; i--)
                {
                    int att = GetArrtibVal(messagePart.UserProps, AttachIndex, /*separated attachments, not part of the messagePart*/-5);
                    if (att != -5 && att != /*not msg*/-2)
                    {
                        //Attachment. Reload whole msg...
                        FixFiles(f_mes, true);
                        return;
                    }
                }
                int att1 = GetArrtibVal(messagePart.UserProps, AttachIndex, /*separated attachments, not part of the messagePart*/-5);
                FixFiles(f_mes, messagePart.File.Changed);
                // Without a client file there is nothing new to split, so only FixFiles has run.
                if (messagePart.File.ClientFile != null)
                {
                    // The body is buffered in memory, checked against ClientMd5 when it has to be
                    // copied.
                    var msgFileSource = messagePart.File.ClientFile as MemoryStream;
                    if (msgFileSource == null)
                    {
                        msgFileSource = new MemoryStream();
                        Helper.CopyWithCheck(messagePart.File.ClientFile, msgFileSource, messagePart.File.ClientMd5);
                        msgFileSource.Position = 0;
                    }
                    MemoryStream contentData = null;
                    int attachmentCount = f_mes.Contents.Count;

                    // ContId receives a one-byte value before splitting; for .msg, the second
                    // RemoveAttachments callback replaces it with data taken from the message's
                    // attachment XML.
                    SetUserValue(f_mes.UserProps, Attributes.ContId, new byte[] { 0x0D });

                    if (string.Equals(fileExtValue, ".msg"))
                    {
                        contentData = RemoveAttachments(f_mes, msgFileSource);
                    }
                    else if (string.Equals(fileExtValue, ".eml"))
                    {
                        contentData = RemoveEmlAttachments(f_mes, msgFileSource);
                    }
                    else
                        contentData = RemoveAttachments(f_mes, msgFileSource);

                    // The stripped body gets its own MD5 and length. AttachIndex -1 marks it as
                    // the container that FixAttachments searches for.
                    Md5Value cmd = Md5Value.CreateMD5(contentData, true);
                    contentData.Position = 0;
                    messagePart.File.SetClientFile(contentData, messagePart.File.Name, contentData.Length, cmd);
                    messagePart.UserProps[AttachIndex].Value = -1;
                }
            }

            MemoryStream RemoveAttachments(InternalDoc f_mes, MemoryStream emlFile)
            {
                // The first callback stores each removed attachment in the content at
                // Contents.Count + num; with one visible content, attachment 0 goes to
                // ContentsEx[1]. Its name comes from CreateAttachmentName. The second callback
                // records the message's remaining attachment XML in the document's ContId.
                return OutlookStorage.RemoveAttachments(emlFile, delegate(String targetName, int num, MemoryStream inpData)
                {
                    SetClientFile(f_mes.ContentsEx[f_mes.Contents.Count + num], CreateAttachmentName(num, targetName), inpData);
                }, delegate(OutlookStorage.Message msg)
                {
                    SetUserValue(f_mes.UserProps, Attributes.ContId, Helper.CopyWithLen(msg.Attachments.GetExistingXML()).ToArray());
                });
            }

        #endregion
        }
    }
}
