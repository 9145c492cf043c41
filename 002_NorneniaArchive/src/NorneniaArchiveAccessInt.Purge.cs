/*
 * Purges an archived document: it writes an optional audit record, rejects the purge if the
 * document changed after the caller's check time or is still under a protection time, and removes
 * its metadata. It then deletes the document's stored files through PurgeFile, which the caller's
 * accept callback can veto, and deletes the document's database rows. DocumentPurge returns the
 * number of files purged, or -1 when nothing at all was removed. Two helpers search a list of
 * internal documents for content matching by ConId and Version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Remoting;
using System.Xml.Serialization;
using Nornenia.Archive.API;
using Nornenia.Archive.Audit;
using static Nornenia.DB.DBAccess;
using Nornenia.DB;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
    {
        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {

            internal int DocumentPurge(
                EID document, Func<PurgeFileInfo, bool> accept, DateTime? checktime, ReadDBScope args
                )
            {
                int num = 0;
                // The audit record is written before the document is looked up, so it is logged
                // even when no description row exists.
                if (args.Server.m_Options.ArchiveLogAuditing) AddAuditLogRecord(args, ArchiveAuditEvents.DocumentPurge, document);
                using (NorneniaDBCommand cmd = args.CreateCmd())
                {
                    // Reads one description row by DocId; only column 0 is used, as the document's
                    // last modification time.
                    cmd.CommandText = string.Format(InternalCommands.FileDocInfo, args.Server.Tables.Desc, cmd.AddParameterInValue(InternalCommands.Arg.DocId, document.DocID));
                    bool flag = false;
                    using (var rdr = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                    {
                        if (rdr.Read())
                        {
                            flag = true;
                            if (checktime.HasValue)
                            {
                                DateTime value = DBAccess.GetValue<DateTime>(rdr, 0, DateTime.MinValue);
                                // If the stored time is later than the caller's check time, the
                                // purge stops with an exception before any metadata or file is
                                // touched; a missing or null time reads as DateTime.MinValue and
                                // never blocks.
                                if (value > checktime.Value)
                                {
                                    throw new DocumentIsModifiedException(this, document, checktime.Value, value);
                                }
                            }
                        }
                    }
                    // Metadata is purged only when a description row was found; file and row
                    // deletion below still run either way.
                    if (flag)
                    {
                        using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "while purging document [{0}]", document.Prefix()))
                        {
                            PurgeMetadata(document, args);
                        }
                    }
                }

                // When this call returns true, the method returns 0 here and no files or rows are
                // deleted.
                if (c5c8690082be1a7616736cbb34cfaa3c7.AccessProtect(this, args, document))
                {
                    return num;
                }

                TableNames desc = args.Server.Tables;
                var list = new List<PurgeFileInfo>();
                var list2 = new List<PurgeFileInfo>();
                string protectedColumn = args.Server.m_Protect?.Column;
                // The protection check runs only when the server is configured with a protect
                // column name.
                if (!string.IsNullOrEmpty(protectedColumn))
                {
                    using var cmd = args.DB.CreateCommand(args.Cnn);
                    cmd.CommandText = string.Format(InternalCommands.SelectProtectTime, protectedColumn, args.Server.Tables.DescV, cmd.AddParameterIn(InternalCommands.Arg.DocId, DbType.AnsiString, document.DocID, 50));
                    DateTime utcNow = DateTime.Now;
                    DateTime value2 = DBAccess.ConvertValue(cmd.ExecuteScalar(), utcNow);
                    // The purge is blocked only while the stored protection time lies in the
                    // future compared with the current clock.
                    if (value2 > utcNow)
                    {
                        throw new DocumentIsProtectedException(this, document, value2);
                    }
                }

                // Both optional conditions are appended to the file query's filter; with neither
                // option set, the filter gets an empty string.
                string text = (args.Server.m_HybridStoreDbInterop ? InternalCommands.CondHybridStore : "");
                string text2 = (args.Server.HybridStoreEnabled ? " and grph_enabled = 1" : "");
                string text3 = string.Format(InternalCommands.DocumentFileToDelete, desc.ContV, desc.ExtV, args.DB.BuildParamName(InternalCommands.Arg.ContDocId), args.DB.BuildParamName(InternalCommands.Arg.ExtDocId), text + text2);
                using (NorneniaDBCommand norneniaDBCommand = args.CreateCmd())
                {
                    string parameterInName = norneniaDBCommand.AddParameterIn(InternalCommands.Arg.ContDocId, DbType.AnsiString, document.DocID);
                    norneniaDBCommand.AddParameterIn(InternalCommands.Arg.ExtDocId, DbType.AnsiString, document.DocID);
                    norneniaDBCommand.CommandText = text3;
                    using IDataReader dataReader = norneniaDBCommand.ExecuteReader();
                    while (dataReader.Read())
                    {
                        long value3 = DBAccess.ConvertValue(dataReader, 0, 0L);
                        string value4 = DBAccess.ConvertValue<string>(dataReader, 1, null);
                        int value5 = DBAccess.ConvertValue(dataReader, 2, 0);
                        string value6 = DBAccess.ConvertValue(dataReader, 3, "");
                        long value7 = DBAccess.ConvertValue(dataReader, 4, 0L);
                        DateTime value8 = DBAccess.ConvertValue(dataReader, 5, DateTime.MinValue);
                        // A nonzero numeric id in column 0 is used directly; a zero id means the
                        // file is identified by parsing the path in column 1.
                        FileID fileID = ((value3 == 0L) ? ParseFilePath(args.Server, document, value4, dataReader, 1) : new FileID(value3));
                        // Rows whose id is empty are skipped and are never purged.
                        if (!fileID.IsEmpty())
                        {
                            PurgeFileInfo item = new PurgeFileInfo
                            {
                                File = fileID,
                                Name = value6,
                                Size = value7,
                                Modified = value8
                            };
                            // Rows with kind 0 or 1 form the first group and are later sorted by
                            // modification time; every other kind, such as 2, is appended after
                            // them in read order.
                            if (value5 == 0 || value5 == 1)
                            {
                                list.Add(item);
                            }
                            else
                            {
                                list2.Add(item);
                            }
                        }
                    }
                }
                // array is the same list object as list, so the sort and AddRange change list
                // itself; the result is the sorted first group followed by the unsorted second
                // group.
                var array = list;
                array.Sort(PurgeFileInfo.CompareByModTime);
                array.AddRange(list2);
                foreach (PurgeFileInfo item2 in array)
                {
                    // PurgeFile receives the accept callback; only files for which it reports
                    // success add to the count.
                    if (PurgeFile(document, args, item2, accept))
                    {
                        num++;
                    }
                }

                // The three deletes run in array order: rows found through the content and
                // extension tables, then content rows, then description rows.
                string[] array2 = new string[3] {
                    string.Format(InternalCommands.DeleteFromCont, desc.ExtV, desc.ContV, args.DB.BuildParamName(InternalCommands.Arg.DocId)),
                    string.Format(InternalCommands.DeleteFromFile, desc.ContV, args.DB.BuildParamName(InternalCommands.Arg.DocId)) ,
                    string.Format(InternalCommands.DeleteFromFile, desc.DescV, args.DB.BuildParamName(InternalCommands.Arg.DocId))
                };

                int num2 = 0;
                using (NorneniaDBCommand norneniaDBCommand2 = args.CreateCmd())
                {
                    // The single DocId parameter is added once and reused by all three statements.
                    norneniaDBCommand2.AddParameterIn(InternalCommands.Arg.DocId, DbType.AnsiString, document.DocID);
                    for (int num3 = 0; num3 < array2.Length; num3++)
                    {
                        norneniaDBCommand2.CommandText = array2[num3];
                        num2 += norneniaDBCommand2.ExecuteNonQuery();
                    }

                    c5c8690082be1a7616736cbb34cfaa3c7.ConfirmUpdate(this, args, document);
                }

                // Returns -1 only when no file was purged and no row was deleted; if rows were
                // deleted but no file was purged, the result is 0.
                if (num == 0 && num2 == 0)
                {
                    return -1;
                }

                return num;
            }

            /// <summary>
            /// Scans documents from index finali - 1 down to 0; a negative finali means the whole
            /// list, so with 3 documents it scans indexes 2, 1 and 0. The flags accumulate across
            /// every match. Because li is overwritten on each content match, it ends as the match
            /// found last in the scan, which is in the lowest-index document that has one, or null
            /// if no content matches.
            /// </summary>
            private FileFlags FindFileIndex(IList<InternalDoc> ds, int finali, InternalCont con, out InternalCont li)
            {
                if (finali < 0)
                {
                    finali = ds.Count;
                }
                FileID id = con.File.Id;
                var result = FileFlags.None;
                li = null;
                for (int num = finali - 1; num >= 0; num--)
                {
                    foreach (IContent item in ds[num].Contents)
                    {
                        if (string.Equals(item.ConId, con.ConId) && item.Version == con.Version)
                        {
                            li = (InternalCont)item;
                            result |= FileFlags.SameContent;
                        }
                        if (id.Equals(item.File.Id))
                        {
                            result |= FileFlags.SameFile;
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Returns the highest-index document whose contents include an item with the same
            /// ConId and Version, or null when none does.
            /// </summary>
            private InternalDoc FindInternalDoc(IList<InternalDoc> ds, IContent con)
            {
                int num = ds.Count;
                FileID id = con.File.Id;
                for (int num2 = num - 1; num2 >= 0; num2--)
                {
                    InternalDoc internalDoc = ds[num2];
                    foreach (IContent item in internalDoc.Contents)
                    {
                        if (string.Equals(item.ConId, con.ConId) && item.Version == con.Version)
                        {
                            return internalDoc;
                        }
                    }
                }
                return null;
            }
        }
    }
}
