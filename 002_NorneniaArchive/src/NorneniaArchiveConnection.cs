/*
 * Writes extension rows for archived documents and runs the audit statements for contents and
 * extensions when a document is deleted, plus two helpers that put descriptor values onto an
 * insert command. Every statement here is bound to arcon.TSys, so the inserts, updates, deletes
 * and audit statements all commit or roll back together with the caller's transaction. XDeleteDoc
 * first deletes the document row and then fans out to XAuditDocument, XAuditContentRemove,
 * XAuditContents and XAuditExtensions. Each audit helper builds one command through
 * CreateDeleteDoc and runs it once per qualifying item, setting only its parameter values between
 * runs.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Data;
using log4net;
using Nornenia.Archive.API;
using Nornenia.Archive.Audit;
using Nornenia.DB.DBAccess;
using Nornenia.DB.Dialects;
using Nornenia.DB.Dialects.Internals;
using Nornenia.MatchWorkflow;
using Nornenia.Security;
using Nornenia.Security.Session;
using Nornenia.Security.UserManagement;
using Nornenia.Utils;
using Nornenia.Utils.Net;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt
    {
        public partial class NorneniaArchiveConnection
        {
            /// <summary>
            /// Inserts a new extension row or updates the existing one keyed by ExtId. The same
            /// column set is written in both branches, except that an insert also writes DOCUUID,
            /// EXTID and the create date. Optional columns are added only when the connection's
            /// schema version or c8b49656df0b7f64cc38ae56c504b17f8 enables them.
            /// </summary>
            private void CreateOrUpdateExt(ArchiveConnection arcon, string docUuid, int contentId, DateTime matchDate, InternalExtension iext, InternalDoc doc)
            {
                // IsNew is read before ExtId may be assigned below, so the branch follows the
                // extension's state as it was on entry.
                bool isNew = iext.IsNew;
                // An empty or null ExtId gets a fresh id from CreateID, and the extension object
                // keeps it, so callers see the id that was stored.
                if (string.IsNullOrEmpty(iext.ExtId))
                {
                    iext.ExtId = CreateID();
                }
                string extID = iext.ExtId;
                if (isNew)
                {
                    using (NorneniaDBCommandBuilder.Insert cmd = arcon.DTB.CreateInsert(arcon.TSys, arcon.SchemaVersion.Tables.Ext))
                    {
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.DOCUUID, DbType.AnsiString, docUuid, 50);
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTID, DbType.AnsiString, extID, 50);
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTTYPE, DbType.Int32, (Int32)iext.ExType);
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTSIZE, DbType.Int64, iext.File.Size);
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTIMPORTNAME, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.EXTIMPORTNAME), iext.File.Name, 260);
                        // Create date and last-modified date both take matchDate, so a fresh row
                        // starts with the two dates equal.
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTCREATEDATE, DbType.Date, matchDate);
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDDATE, DbType.Date, matchDate);
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDID, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDID), UserIdOrNull);
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDNAME, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDNAME), cb432a89bb7bacf79d28e95ec85165acd, 260);
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDMACHINE, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDMACHINE), ca4ca075f446a6ad6e60ea1060e391597, 260);
                        // New extensions always start at version 1. Updates derive their version
                        // from iext.ExtVer instead.
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTCURVERSION, DbType.Int32, 1);
                        cmd.AddValue(ValidColumnNames.ContentField.Exclude.CONID, DbType.Int32, contentId);
                        cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTHSMID, DbType.Int64, iext.File.Id.HsmID);
                        // The store id written here is LocalStoreValues.CacheStoreId, whatever
                        // store the file came from.
                        if (c8b49656df0b7f64cc38ae56c504b17f8.HasStoreIDs)
                        {
                            cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.EXTSTOREID, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.EXTSTOREID), LocalStoreValues.CacheStoreId, 50);
                        }
                        // The local path and checksum come from the NorneniaLocalStorage object
                        // looked up by the file id. Length 260 is used for the path and 50 for the
                        // checksum.
                        if (arcon.SchemaVersion.HasLocalStorage)
                        {
                            NorneniaLocalStorage pls = NorneniaLocalStorage.GetObjectOrDefault(iext.File.Id);
                            cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.PAMLOCALSTORAGE, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.PAMLOCALSTORAGE), pls.SavedPath, 260);
                            cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.PAMLOCALCHECKSUM, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.PAMLOCALCHECKSUM), pls.CheckSum, 50);
                        }
                        if (arcon.SchemaVersion.HybridStoreEnabled)
                        {
                            cmd.AddValue(ValidColumnNames.ExtensionField.Exclude.HSFILEID, DbType.Int64, HybridStoreFile.GetHsFileIdForDB(iext.File.Id));
                        }
                        // Called just before Execute in both branches. It is handed the file id
                        // that the EXTHSMID and HSFILEID columns were taken from.
                        FileIdEmpty.LogFileIdEmpty(iext.File.Id);
                        cmd.Execute();
                    }
                }
                else
                {
                    using (NorneniaDBCommandBuilder.Update cmd = arcon.DTB.CreateUpdate(arcon.TSys, arcon.SchemaVersion.Tables.Ext))
                    {
                        // A null doc counts as not shelved. Otherwise a shelved version keeps the
                        // current number, so ExtVer 3 stays 3 for a shelved doc and becomes 4 in
                        // every other case.
                        Int32 newExtVer = ((doc is null || !doc.IsShelvedVersion) ? iext.ExtVer + 1 : iext.ExtVer);
                        cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTTYPE, DbType.Int32, (Int32)iext.ExType);
                        cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTSIZE, DbType.Int64, iext.File.Size);
                        cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTIMPORTNAME, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.EXTIMPORTNAME), iext.File.Name, 260);
                        cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDDATE, DbType.Date, matchDate);
                        cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDID, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDID), UserIdOrNull);
                        cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDNAME, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDNAME), cb432a89bb7bacf79d28e95ec85165acd, 260);
                        cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDMACHINE, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.EXTLASTMODIFIEDMACHINE), ca4ca075f446a6ad6e60ea1060e391597, 260);
                        cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTCURVERSION, DbType.Int32, newExtVer);
                        cmd.AddSet(ValidColumnNames.ContentField.Exclude.CONID, DbType.Int32, contentId);
                        cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTHSMID, DbType.Int64, iext.File.Id.HsmID);
                        // On update the store id is reset to the cache store, and store code,
                        // archive path and archive id are set to null. The row then no longer
                        // carries the archive location it had before.
                        if (c8b49656df0b7f64cc38ae56c504b17f8.HasStoreIDs)
                        {
                            cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTSTOREID, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.EXTSTOREID), LocalStoreValues.CacheStoreId, 50);
                            cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTSTORECODE, DbType.Int32, null);
                            cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTARCHIVEPATH, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.EXTARCHIVEPATH), null, 50);
                            cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.EXTARCHIVEID, DbType.Int32, null);
                        }
                        if (arcon.SchemaVersion.HasLocalStorage)
                        {
                            NorneniaLocalStorage pls = NorneniaLocalStorage.GetObjectOrDefault(iext.File.Id);
                            cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.PAMLOCALSTORAGE, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.PAMLOCALSTORAGE), pls.SavedPath, 260);
                            cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.PAMLOCALCHECKSUM, arcon.SchemaVersion.GetDbType(ValidColumnNames.ExtensionField.Exclude.PAMLOCALCHECKSUM), pls.CheckSum, 50);
                        }
                        if (arcon.SchemaVersion.HybridStoreEnabled)
                        {
                            cmd.AddSet(ValidColumnNames.ExtensionField.Exclude.HSFILEID, DbType.Int64, HybridStoreFile.GetHsFileIdForDB(iext.File.Id));
                        }
                        FileIdEmpty.LogFileIdEmpty(iext.File.Id);

                        // The WHERE clause matches on ExtId alone, so the update touches at most
                        // the rows sharing that id.
                        cmd.AddConditionEqual(ValidColumnNames.ExtensionField.Exclude.EXTID, DbType.AnsiString, iext.ExtId, 50);
                        cmd.Execute();
                    }
                }
            }

            /// <summary>
            /// Deletes the document row, then audits in a fixed order: deleted contents at
            /// doc.Version - 1, then each content's deleted extensions at that content's version.
            /// When the document has versions, the changed surviving contents and extensions are
            /// audited as well.
            /// </summary>
            private void XDeleteDoc(ArchiveConnection arcon, InternalDoc doc)
            {
                // With false, CreateDeleteDoc yields a command that is given a single parameter,
                // here the document id.
                using (NorneniaDBCommand cmd = CreateDeleteDoc(arcon, Sql.DeleteDoc, false))
                {
                    cmd.Transaction = arcon.TSys;
                    cmd.SetParamValue(0, doc.DocID);
                    Int32 rowsAffected = cmd.ExecuteNonQuery();
                }
                // Example: a document at version 5 audits its deleted contents with content
                // version 4.
                XAuditDocument(arcon, doc, doc.ContentsEx.Deleted, doc.Version - 1);
                foreach (InternalCont cont in doc.Contents)
                {
                    XAuditContentRemove(arcon, cont.ExtensionsEx.Deleted, cont.Version);
                }
                // Contents and extensions still attached to the document are audited only when
                // HasVerVersions is true. Otherwise only the deleted items handled above produce
                // audit rows.
                if (doc.HasVerVersions())
                {
                    XAuditContents(arcon, doc.Contents);
                    foreach (InternalCont cont in doc.Contents)
                    {
                        XAuditExtensions(arcon, cont.Extensions);
                    }
                }
            }

            /// <summary>
            /// Runs the single-parameter content audit statement once for each content that has a
            /// creator name or creator id and is marked Changed. A null or empty list returns
            /// before any command is built.
            /// </summary>
            private void XAuditContents(ArchiveConnection arcon, IList<IContent> conts)
            {
                if (conts.IsNullOrEmpty())
                    return;
                using (NorneniaDBCommand cmd = CreateDeleteDoc(arcon, Sql.AuditContent, false))
                {
                    cmd.Transaction = arcon.TSys;
                    foreach (IContent cont in conts)
                    {
                        // A content counts as having a creator if either field is present, so only
                        // contents missing both are skipped.
                        if (string.IsNullOrEmpty(cont.Creator) && !cont.CreatorId.HasValue)
                            continue;
                        if (!cont.Changed)
                            continue;
                        cmd.SetParamValue(0, cont.ConId);
                        cmd.ExecuteNonQuery();
                    }
                }
            }

            /// <summary>
            /// Collects the extensions first so that no command is created when nothing qualifies.
            /// Each ExtId then goes through the single-parameter extension audit statement.
            /// </summary>
            private void XAuditExtensions(ArchiveConnection arcon, IList<IExtension> exts)
            {
                if (exts.IsNullOrEmpty())
                    return;
                List<IExtension> usedExt = new List<IExtension>();
                foreach (IExtension ext in exts)
                {
                    if (!ext.Changed)
                        continue;
                    // Only changed file extensions that already existed and have a non-empty ExtId
                    // are audited. New, non-file or id-less ones are left out.
                    if (!ext.IsNew)
                        if (ext.ExType == ExtensionType.File)
                            if (!string.IsNullOrEmpty(ext.ExtId))
                                usedExt.Add(ext);
                }
                if (usedExt.Count == 0)
                    return;
                using (NorneniaDBCommand cmd = CreateDeleteDoc(arcon, Sql.AuditExtension, false))
                {
                    cmd.Transaction = arcon.TSys;
                    foreach (IExtension ext in usedExt)
                    {
                        cmd.SetParamValue(0, ext.ExtId);
                        cmd.ExecuteNonQuery();
                    }
                }
            }

            /// <summary>
            /// For each deleted content: logs a ContentDelete event when content changes are
            /// audited, then asks c5c8690082be1a7616736cbb34cfaa3c7.IsContentDeleted whether to
            /// skip it. If not skipped, it audits the content and every one of its extensions, then
            /// reports DocumentContentDeleted.
            /// </summary>
            private void XAuditDocument(ArchiveConnection arcon, IDocument doc, IList<IContent> conts, int contVersion)
            {
                if (conts.IsNullOrEmpty())
                    return;

                // Both commands are created with true and are given three parameters: the id twice
                // and a version.
                using (NorneniaDBCommand contcmd = CreateDeleteDoc(arcon, Sql.AuditContent, true))
                {
                    using (NorneniaDBCommand extcmd = CreateDeleteDoc(arcon, Sql.AuditExtension, true))
                    {
                        contcmd.Transaction = arcon.TSys;
                        extcmd.Transaction = arcon.TSys;
                        foreach (IContent cont in conts)
                        {
                            // The audit event is logged before the skip check, so a content that
                            // is skipped below still gets its ContentDelete event.
                            if (arcon.SchemaVersion.Audit.LogContentChanges)
                            {
                                XAuditContentDelete(arcon, ArchiveAuditEvents.ContentDelete, doc, cont);
                            }
                            if (c5c8690082be1a7616736cbb34cfaa3c7.IsContentDeleted(this, arcon, doc, cont))
                                continue;
                            // The content row is audited with contVersion, which the caller passes
                            // in, while its extensions below use cont.Version.
                            contcmd.SetParamValue(0, cont.ConId);
                            contcmd.SetParamValue(1, cont.ConId);
                            contcmd.SetParamValue(2, contVersion);
                            contcmd.ExecuteNonQuery();
                            foreach (IExtension ext in cont.Extensions)
                            {
                                extcmd.SetParamValue(0, ext.ExtId);
                                extcmd.SetParamValue(1, ext.ExtId);
                                extcmd.SetParamValue(2, cont.Version);
                                extcmd.ExecuteNonQuery();
                            }
                            // Runs only for contents that were not skipped, after the content and
                            // all of its extensions have been audited.
                            c5c8690082be1a7616736cbb34cfaa3c7.DocumentContentDeleted(this, arcon, doc, cont);
                        }
                    }
                }
            }

            /// <summary>
            /// Runs the three-parameter extension audit statement for each extension in the list,
            /// all under the same contVersion. A null or empty list does nothing.
            /// </summary>
            private void XAuditContentRemove(ArchiveConnection arcon, IList<IExtension> exts, int contVersion)
            {
                if (exts.IsNullOrEmpty())
                    return;

                using (NorneniaDBCommand cmd = CreateDeleteDoc(arcon, Sql.AuditExtension, true))
                {
                    cmd.Transaction = arcon.TSys;
                    foreach (IExtension ext in exts)
                    {
                        cmd.SetParamValue(0, ext.ExtId);
                        cmd.SetParamValue(1, ext.ExtId);
                        cmd.SetParamValue(2, contVersion);
                        cmd.ExecuteNonQuery();
                    }
                }
            }

            /// <summary>
            /// Adds one insert value per descriptor, taking type, length, precision and scale from
            /// the descriptor columns looked up by name.
            /// </summary>
            private void AddDescValues(NorneniaDBCommandBuilder.Insert cmd, ICollection<IDescValue> descValues, NameCollection<SchemaVersion.extenders.descColumns> descCols)
            {
                // The foreach casts each IDescValue to DescValue, so any other implementation in
                // the collection throws InvalidCastException.
                foreach (DescValue dv in descValues)
                {
                    var desc = descCols[dv.Name];
                    // Calculated descriptors are never written and get no parameter here.
                    if (desc.isCalculated)
                        continue;

                    // Decimal descriptors go in as DbType.Decimal with the column's precision and
                    // scale and no length.
                    if (desc.valueType == typeof(decimal))
                    {
                        cmd.AddValue(dv.Name, DbType.Decimal, dv.Value, desc.precision, desc.scale);
                        continue;
                    }

                    // A string value longer than the declared length widens the parameter.
                    // Example: length 20 with a 30-character value gives size 30, and a
                    // 5-character value keeps 20.
                    if (dv.HasValue && desc.valueType == typeof(string))
                    {
                        cmd.AddValue(dv.Name, desc.dbType, dv.Value, Math.Max(desc.length, dv.Value.ToString().Length));
                        continue;
                    }

                    // Every remaining case, including strings without a value, uses the
                    // descriptor's declared length.
                    cmd.AddValue(dv.Name, desc.dbType, dv.Value, desc.length);
                }
            }

            /// <summary>
            /// Sets values by parameter name on a command whose parameters already exist, skipping
            /// names in excludedDescs. A null set excludes nothing.
            /// </summary>
            private void AddParamsForChangedDescValues(NorneniaDBCommandBuilder.Insert cmd, ICollection<IDescValue> descValues, HashSet<string> excludedDescs)
            {
                foreach (DescValue dv in descValues)
                {
                    if (excludedDescs != null && excludedDescs.Contains(dv.Name))
                        continue;

                    cmd.SetParamValue(dv.Name, dv.Value);
                }
            }
        }
    }
}
