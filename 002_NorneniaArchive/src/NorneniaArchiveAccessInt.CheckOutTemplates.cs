/*
 * Gives the archive connection its check-out and check-in logic, blank templates for documents,
 * contents and extensions, factories for ArchiveContext, and audit-log helpers. Check-out and
 * check-in build one parameterized SQL batch from shared format strings, wrapped in BEGIN/END on
 * Oracle. Server connections can only check in; a check-out request from them throws. Templates
 * and contexts first resolve the archive definition and document type through
 * m_eid.NorneniaArchiveSQLDBWriteContext. Audit entries are built by CreateLogEntry and written
 * either through ArchiveContext.WriteLogEntry or through the static audit logger, which filters by
 * the document type's flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Nornenia.Archive.API;
using Nornenia.Utils;
using Nornenia.DB;
using Nornenia.Plugins;
using Nornenia.Audit;
using System.Collections;
using System.IO;
using log4net;

namespace Nornenia.Archive
{    
     public sealed partial class NorneniaArchiveAccessInt: NorneniaArchiveAccessServer
    {
        public partial class NorneniaArchiveConnection: MarshalByRefObject, INorneniaArchive
        {
            #region NorneniaArchive Interface

            #region Methods
            //Retval==True: Ok
            private bool CheckOutDocument(ArchiveContext cx, string conId, bool checkOut, string host, bool log = false, bool refresh = false)
            {
                // One command serves the whole method and is disposed at the end; the server path
                // hands this same command to CheckInDocument, so its parameters and text are set
                // there.
                using (DBAccess.NorneniaDBCommand cmd = cx.CreateCommand())
                {
                    // On a server connection a check-out request throws NorneniaArgumentException.
                    // A check-in goes to CheckInDocument, which reports success whatever the row
                    // count is.
                    if (IsServerConnection)
                    {
                        if (checkOut)
                        {
                            throw new NorneniaArgumentException(
                                // ReSharper disable LocalizableElement
                                "No area to check out to",
                                // ReSharper restore LocalizableElement
                                LangString.CreateOwnRes("NorneniaArchive.DocCheckout.NoArea"));
                        }
                        return CheckInDocument(cx, conId, cmd);
                    }
                    //No concurrent check out requests --------------------------------------------

                    if (!log)
                    {
                        // Lock bookkeeping runs only when log is false. A locked status drops the
                        // lock request for this content's EID unless refresh is set. A status of
                        // CheckedOutWithOtherAccount completes the lock for the client in both
                        // directions.
                        var cOutMeta = GetCheckOutStatus(cx, conId, true);

                        if (cOutMeta.IsLocked && !refresh)
                        {
                            cOutMeta.RemoveLockRequest(new EID(m_eid.ServerId, cx.Archive.Id, cx.DocumentType.Id, conId));
                        }

                        if (checkOut)
                        {
                            if (cOutMeta.Area == CheckOutStatus.CheckedOutWithOtherAccount)
                            {
                                cOutMeta.CompleteLockForClient();
                            }
                        }
                        else
                        {
                            if (cOutMeta.Area == CheckOutStatus.CheckedOutWithOtherAccount)
                            {
                                cOutMeta.CompleteLockForClient();
                            }
                        }
                    }

                    // Check-out uses area 1, the current user and a machine name. Check-in uses
                    // area 2 with null name and machine. Its comparison name is the lower-cased
                    // user name.
                    int area;
                    string name;
                    string machine;
                    string checkName;

                    if (checkOut)
                    {
                        area = 1;
                        name = UserName;

                        // A null or empty host falls back to AccessMachine, so a call with host ""
                        // records this connection's machine.
                        if (string.IsNullOrEmpty(host))
                        {
                            machine = AccessMachine;
                        }
                        else
                        {
                            machine = host;
                        }
                        checkName = name;
                    }
                    else
                    {
                        area = 2;
                        name = null;
                        machine = null;
                        checkName = UserName.ToLower();
                    }

                    StringBuilder checkOutSql = new StringBuilder();

                    // On Oracle the statement is wrapped in BEGIN … END; so the formatted SQL runs
                    // as a single anonymous block.
                    if (cmd.IsOracle) checkOutSql.AppendLine("BEGIN");
                    if (checkOut)
                    {
                        // When the document type asks for it, a separate command checks the lock
                        // first. A scalar of exactly 1 throws DocumentLockedException before any
                        // update is sent. A null or other value converts to 0 or stays non-1 and
                        // lets check-out go on.
                        if (cx.DocumentType.CheckLockedDocuments)
                        {
                            using (DBAccess.NorneniaDBCommand lockCmd = cx.CreateCommand())
                            {
                                lockCmd.CommandText = string.Format(NorneniaArchiveAccessInt.CheckDocumentLockedSql,
                                    cx.DocumentType.VIdentityTable.Desc,
                                    lockCmd.AddParameterIn("@conId", DbType.AnsiString, conId));
                                if (DBAccess.ConvertValue<int>(lockCmd.ExecuteScalar(), 0) == 1)
                                {
                                    throw new DocumentLockedException(this, new EID(m_eid.ServerId, cx.Archive.Id, cx.DocumentType.Id, conId).TextEid);
                                }
                            }
                        }
                        // The values returned by AddParameterIn are substituted into the template
                        // by argument position. Reordering these arguments would therefore shift
                        // which placeholder gets which parameter. Check-out also passes @userId,
                        // while the check-in template below gets one argument fewer.
                        checkOutSql.AppendFormat(NorneniaArchiveAccessInt.CheckOutDocumentSql,
                            cx.DocumentType.VIdentityTable.Desc,
                            cmd.AddParameterIn("@checkOut", DbType.Int32, area),
                            cmd.AddParameterIn("@docCheckout", cx.DocumentType.GetColumnName(ValidColumnNames.DocField.Exclude.DOCCHECKOUTNAME), name),
                            cmd.AddParameterIn("@docCheckoutMachine", cx.DocumentType.GetColumnName(ValidColumnNames.DocField.Exclude.DOCCHECKOUTMACHINE), machine),
                            cmd.AddParameterIn("@conId", DbType.AnsiString, conId),
                            cmd.AddParameterIn("@docCheckoutCheck", cx.DocumentType.GetColumnName(ValidColumnNames.DocField.Exclude.DOCCHECKOUTNAME), checkName),
                            cmd.AddParameterIn("@archId", DbType.Int32, cx.DocumentType.Id),
                            cmd.AddParameterIn("@userId", DbType.Int32, UserId),
                            cx.Archive.ConIdDesc);
                    }
                    else
                    {
                        checkOutSql.AppendFormat(NorneniaArchiveAccessInt.CheckInDocumentSql,
                            cx.DocumentType.VIdentityTable.Desc,
                            cmd.AddParameterIn("@checkOut", DbType.Int32, area),
                            cmd.AddParameterIn("@docCheckout", cx.DocumentType.GetColumnName(ValidColumnNames.DocField.Exclude.DOCCHECKOUTNAME), name),
                            cmd.AddParameterIn("@docCheckoutMachine", cx.DocumentType.GetColumnName(ValidColumnNames.DocField.Exclude.DOCCHECKOUTMACHINE), machine),
                            cmd.AddParameterIn("@conId", DbType.AnsiString, conId),
                            cmd.AddParameterIn("@docCheckoutCheck", cx.DocumentType.GetColumnName(ValidColumnNames.DocField.Exclude.DOCCHECKOUTNAME), checkName),
                            cmd.AddParameterIn("@archId", DbType.Int32, cx.DocumentType.Id),
                            cx.Archive.ConIdDesc);
                    }
                    if (cmd.IsOracle) checkOutSql.AppendLine("END;");
                    cmd.CommandText = checkOutSql.ToString();
                    // ExecuteNonQuery returns the affected-row count that the non-Oracle result
                    // depends on.
                    int result = cmd.ExecuteNonQuery();
                    // For Oracle the count is not inspected and success is assumed. Elsewhere at
                    // least one affected row means true, so a check-out whose conditions match no
                    // row returns false.
                    if (cmd.IsOracle) return true;
                    return result >= 1;
                }
            }
            /// <summary>
            /// This is a static variant for server connections. It always passes area 2 and null
            /// name and machine, and uses ServerCheckInDocumentSql without the user-name check
            /// parameter. It returns true without looking at the affected rows.
            /// </summary>
            private static bool CheckInDocument(ArchiveContext cx, string conId, DBAccess.NorneniaDBCommand cmd)
            {
                StringBuilder checkOutSql = new StringBuilder();
                if (cmd.IsOracle) checkOutSql.AppendLine("BEGIN");
                checkOutSql.AppendFormat(NorneniaArchiveAccessInt.ServerCheckInDocumentSql,
                    cx.DocumentType.VIdentityTable.Desc,
                    cmd.AddParameterIn("@checkOut", DbType.Int32, 2),
                    cmd.AddParameterIn("@docCheckout", cx.DocumentType.GetColumnName(ValidColumnNames.DocField.Exclude.DOCCHECKOUTNAME), null),
                    cmd.AddParameterIn("@docCheckoutMachine", cx.DocumentType.GetColumnName(ValidColumnNames.DocField.Exclude.DOCCHECKOUTMACHINE), null),
                    cmd.AddParameterIn("@conId", DbType.AnsiString, conId),
                    cmd.AddParameterIn("@archId", DbType.Int32, cx.DocumentType.Id),
                    cx.Archive.ConIdDesc);
                if (cmd.IsOracle)
                    checkOutSql.AppendLine("END;");
                cmd.CommandText = checkOutSql.ToString();
                cmd.ExecuteNonQuery();
                return true;
            }
            #endregion
            /// <summary>
            /// The loop is bounded by result.Count, so it relies on CreateSimilar returning as many
            /// slots as properties holds. It copies each Desc and Value by index into a DescValue.
            /// </summary>
            private NameCollection<IDescValue> ConvertProps(NameCollection<NorneniaArchiveEID.DocDefinition.UserProperty> properties)
            {
                NameCollection<IDescValue> result = properties.CreateSimilar<IDescValue>();
                for (int i = 0, j = result.Count; i < j; i++)
                {
                    result[i] = new DescValue(properties[i].Desc, properties[i].Value);
                }
                return result;
            }

            #region INorneniaArchive Members

            public IDocument DocTemplate(short archive, short archiveUnit)
            {
                // The read lock is held across the definition lookup and the template build, so
                // both see the same definitions.
                using (SpinReadLock readerLock = new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                {
                    NorneniaArchiveEID.DocDefinition archiveDef;
                    NorneniaArchiveEID.DocDefinition.InternalDocumentType internalType;

                    // Only internalType is used below; it supplies the document-level user
                    // properties.
                    m_eid.NorneniaArchiveSQLDBWriteContext(archive, archiveUnit, out archiveDef, out internalType);

                    InternalDoc result = new InternalDoc();
                    result.Archive = archive;
                    result.ArchiveUnit = archiveUnit;
                    result.LocationID = Location;
                    // The template starts with an empty content list and user properties converted
                    // from the type's definitions. FillUserProperties is called with false,
                    // whereas ConTemplate passes true to its content counterpart.
                    result.ContentsEx = new ListWithDelete<IContent>();
                    result.UserProps = ConvertProps(internalType.UserProperties);
                    m_eid.FillUserProperties(this, result.UserProps, false);
                    return result;
                }
            }

            public IContent ConTemplate(short archive, short archiveUnit)
            {
                using (SpinReadLock readerLock = new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
                {

                    NorneniaArchiveEID.DocDefinition archiveDef;
                    NorneniaArchiveEID.DocDefinition.InternalDocumentType internalType;

                    m_eid.NorneniaArchiveSQLDBWriteContext(archive, archiveUnit, out archiveDef, out internalType);
                    InternalCont result = new InternalCont();
                    // Content templates take internalType.UserProps, a different collection from
                    // the document-level UserProperties used in DocTemplate.
                    result.UserProps = ConvertProps(internalType.UserProps);
                    result.ExtensionsEx = new ListWithDelete<IExtension>();
                    result.File = new NorneniaFileInfo();
                    // Standard neues Content: LastModified
                    result.LastModifiedId = UserIdOrNull;
                    result.LastModifiedUser = UserName;
                    // The timestamp is local time from DateTime.Now, not UTC.
                    result.LastModifiedDate = DateTime.Now;
                    result.LastModifiedMachine = AccessMachine;
                    m_eid.FillContentUserProperties(this, result.UserProps, true);
                    return result;
                }
            }

            public IExtension ExtTemplate()
            {
                // Needs no archive lookup or lock. It gives a new main extension with an empty
                // file info.
                return new InternalExtension() { ExType = ExtensionType.Main, File = new NorneniaFileInfo(), IsNew = true };
            }
            #endregion
            #endregion

            /// <summary>
            /// All three overloads build an object-view context with the connection's RawMode. This
            /// one resolves archive and type from an EID.
            /// </summary>
            internal ArchiveContext CreateArchiveConnection(EID eid)
            {
                NorneniaArchiveEID.DocDefinition arch;
                NorneniaArchiveEID.DocDefinition.InternalDocumentType documentType;
                m_eid.NorneniaArchiveSQLDBWriteContext(eid, out arch, out documentType);
                return ArchiveContext.CreateForObjectView(arch, documentType, this, RawMode);
            }

            internal ArchiveContext CreateArchiveConnection(short archive, short archiveUnit)
            {
                NorneniaArchiveEID.DocDefinition arch;
                NorneniaArchiveEID.DocDefinition.InternalDocumentType documentType;
                m_eid.NorneniaArchiveSQLDBWriteContext(archive, archiveUnit, out arch, out documentType);
                return ArchiveContext.CreateForObjectView(arch, documentType, this, RawMode);
            }

            /// <summary>
            /// With only an archive id, the context is created with a null document type, so code
            /// using it must not rely on cx.DocumentType.
            /// </summary>
            internal ArchiveContext CreateArchiveConnection(short archive)
            {
                return ArchiveContext.CreateForObjectView(m_eid.GetDocDefinition(archive), null, this, RawMode);
            }
            #region Audit

            private static AuditLogger GetAuditLogger()
            {
                // m_auditLog is static, so every connection writes through the same logger.
                return m_auditLog;
            }

            [CLSCompliant(false)]
            public void WriteLogEntry(EID eid, AuditLogEntry log, bool success)
            {
                // Only these eight fields are copied into a fresh entry, and that new object, not
                // the caller's, goes to the logger.
                Nornenia.Audit.AuditLogEntry newLog = new Nornenia.Audit.AuditLogEntry() { Action = log.Action, AuditId = log.AuditId, Content = log.Content, Description = log.Description, LogDate = log.LogDate, ObjectId = log.ObjectId, Source = log.Source, UserId = log.UserId };

                NorneniaArchiveEID.DocDefinition arch;
                NorneniaArchiveEID.DocDefinition.InternalDocumentType documentType;

                m_eid.NorneniaArchiveSQLDBWriteContext(eid, out arch, out documentType);

                // based on action
                if (log.Action == Nornenia.Archive.Audit.ArchiveAuditEvents.DocumentSendByEmail.ToString() && documentType.AuditLogParameters.LogDocumentSend ||
                    log.Action == Nornenia.Archive.Audit.ArchiveAuditEvents.DocumentSaveLocal.ToString() && documentType.AuditLogParameters.LogDocumentSave ||
                    log.Action == Nornenia.Archive.Audit.ArchiveAuditEvents.DocumentInsertToItem.ToString() && documentType.AuditLogParameters.LogDocumentInsert ||
                    log.Action == Nornenia.Archive.Audit.ArchiveAuditEvents.DocumentRemoveFromItem.ToString() && documentType.AuditLogParameters.LogDocumentRemoveFromItem ||
                    log.Action == Nornenia.Archive.Audit.ArchiveAuditEvents.DocumentRemoveFromTask.ToString() && documentType.AuditLogParameters.LogDocumentRemoveFromTask ||
                    log.Action == Nornenia.Archive.Audit.ArchiveAuditEvents.DocumentPrint.ToString() && documentType.AuditLogParameters.LogDocumentPrint)
                {
                    // The entry is written only if its Action string equals one of six event names
                    // and the matching document-type flag is on. Any other action is dropped
                    // without error. For example, DocumentPrint with LogDocumentPrint off writes
                    // nothing.
                    GetAuditLogger().WriteLogEntry(newLog, success);
                }
            }

            internal static void TestWriteLogEntry(IEnumerable<AuditLogEntry> entries, bool success)
            {
                // A null sequence is ignored rather than forwarded to the logger.
                if (entries != null)
                {
                    GetAuditLogger().TestWriteLogEntry(entries, success);
                }
            }

            static public string GetLogEntryObjectId(EID eid, int version, string conId)
            {
                // With TextEid "E", version 3 and conId "7" the id is "E-3-7"; a null or empty
                // conId gives "E-3".
                if (!string.IsNullOrEmpty(conId))
                {
                    return string.Format("{0}-{1}-{2}", eid.TextEid, version, conId);
                }
                else
                {
                    return string.Format("{0}-{1}", eid.TextEid, version);
                }
            }

            [CLSCompliant(false)]
            static public AuditLogEntry CreateLogEntry(string userId, Nornenia.Archive.Audit.ArchiveAuditEvents auditEvent, string objectId, string description, object content)
            {
                AuditLogEntry newEntry = new AuditLogEntry();

                newEntry.UserId = userId;
                // The event is tested as flags. Document events get Source 4 and content events
                // Source 3. If both bits are set the content check runs last, so Source ends as 3;
                // if neither is set, Source is left unset here.
                if ((auditEvent & Nornenia.Archive.Audit.ArchiveAuditEvents.DocumentEvent) == Nornenia.Archive.Audit.ArchiveAuditEvents.DocumentEvent)
                {
                    newEntry.Source = 4;
                }
                if ((auditEvent & Nornenia.Archive.Audit.ArchiveAuditEvents.ContentEvent) == Nornenia.Archive.Audit.ArchiveAuditEvents.ContentEvent)
                {
                    newEntry.Source = 3;
                }
                // Action holds the enum's name, which is what WriteLogEntry compares against via
                // ToString.
                newEntry.Action = auditEvent.ToString();
                newEntry.LogDate = DateTime.Now;
                newEntry.ObjectId = objectId;
                newEntry.Description = description;
                newEntry.Content = content;

                return newEntry;
            }

            #region Private methods
            private void LogDoc(ArchiveContext con, Nornenia.Archive.Audit.ArchiveAuditEvents actionType, IDocument doc, IContent con1)
            {
                // With a content, the id is formatted inline as TextEid-version-ConId even when
                // ConId is empty, unlike GetLogEntryObjectId. The file name is passed as the
                // entry's content, not its description.
                string objectId = con1 == null ? GetLogEntryObjectId(doc.Eid, doc.Version, null) :
                    String.Format("{0}-{1}-{2}", doc.Eid.TextEid, doc.Version, con1.ConId);
                string desc = con1 == null ? null : con1.File.Name;
                string source = UserForAudit;
                con.WriteLogEntry(CreateLogEntry(source, actionType, objectId, null, desc));
            }

            private void LogDoc(ArchiveContext con, Nornenia.Archive.Audit.ArchiveAuditEvents actionType, EID eid)
            {
                string source = UserForAudit;
                // This overload uses the bare TextEid as the object id, without a version.
                con.WriteLogEntry(CreateLogEntry(source, actionType, eid.TextEid, null, null));
            }

            private void LogDoc(ArchiveContext con, Nornenia.Archive.Audit.ArchiveAuditEvents actionType, EID eid, int version)
            {
                string source = UserForAudit;
                // The object id is TextEid-version, the same shape GetLogEntryObjectId gives for a
                // missing conId.
                string objectId = String.Format("{0}-{1}", eid.TextEid, version);
                con.WriteLogEntry(CreateLogEntry(source, actionType, objectId, null, null));
            }

            private void LogDoc(ArchiveContext con, Nornenia.Archive.Audit.ArchiveAuditEvents actionType, IList<IDocument> docs)
            {
                string source = UserForAudit;
                // Each document gets its own entry, all attributed to the same audit user.
                foreach (IDocument doc in docs)
                {
                    string objectId = GetLogEntryObjectId(doc.Eid, doc.Version, null);
                    con.WriteLogEntry(CreateLogEntry(source, actionType, objectId, null, null));
                }
            }
            #endregion
            #endregion
        }
    }
}
