using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Runtime.Remoting;
using Nornenia;
using Nornenia.API;
using Nornenia.DB;
using Nornenia.Match;
using Nornenia.NorneniaStopWatch;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive
{
    using API;
    using Audit;
   
    public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
    {
        #region NorneniaArchiveConnection subclass

        /// <summary>
        /// Provides an implementation of INorneniaArchive as a marshalable object
        /// </summary>
        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {
            #region functions

            /// <summary>
            /// Converts an int to a <see cref="RecycleBinDeleteError"/>
            /// 
            /// If it can't convert it, then it returns RecycleBinDeleteError.NoError. In theory this should never happen.
            /// </summary>
            /// <param name="error"></param>
            /// <returns></returns>
            private RecycleBinDeleteError AsErrorCode(int error)
            {
                // Any code not defined in RecycleBinDeleteError maps to NoError, so such an entry
                // reads as having no error; only the enum's defined values come through unchanged.
                if (Enum.IsDefined(typeof(RecycleBinDeleteError), error))
                {
                    return (RecycleBinDeleteError)error;
                }
                else
                {
                    return RecycleBinDeleteError.NoError;
                }
            }

            /// <summary>
            /// Goes through the <see cref="IDataReader.Read"/> loop to view all rows and add them to a <see cref="List{RecycleBinEntry}"/>.
            /// </summary>
            /// <param name="reader"></param>
            /// <returns></returns>
            private List<RecycleBinEntry> PopulateRecycleBinList(IDataReader reader)
            {
                List<RecycleBinEntry> ret = new List<RecycleBinEntry>();

                // Reads until the reader is exhausted, so an empty result gives an empty list,
                // never null.
                while (reader.Read())
                {
                    // Null columns fall back to the given defaults, and a missing deletion date
                    // becomes the current server time. The breadcrumb split keeps empty parts:
                    // "a,b" gives two items, "a,,b" gives three, and an empty value gives one
                    // empty string rather than an empty array.
                    RecycleBinEntry recycleBinEntry = new RecycleBinEntry()
                    {
                        Id = DBAccess.ConvertValue<int>(reader, 0, 0),
                        DeletionDate = DBAccess.ConvertValue<DateTime>(reader, 1, DateTime.Now),
                        UserId = DBAccess.ConvertValue<int>(reader, 2, 0),
                        UserName = DBAccess.GetValue<string>(reader, 3, string.Empty),
                        Name = DBAccess.GetValue<string>(reader, 4, string.Empty),
                        Breadcrumb = DBAccess.GetValue<string>(reader, 5, string.Empty).Split(new string[] { "," }, StringSplitOptions.None),
                        ItemUri = DBAccess.GetValue<string>(reader, 6, string.Empty),
                        TextEid = DBAccess.GetValue<string>(reader, 7, string.Empty),
                        ErrorCode = AsErrorCode(DBAccess.ConvertValue<int>(reader, 8, 0)),
                        ErrorText = DBAccess.GetValue<string>(reader, 9, string.Empty),
                    };

                    ret.Add(recycleBinEntry);
                }

                return ret;
            }

            /// <summary>
            /// Queries recyclebin by Archive, userId (or all=0), tenant, then humanized or not-humanized errors.
            /// </summary>
            /// <param name="archive"></param>
            /// <param name="userId"></param>
            /// <param name="tenant"></param>
            /// <param name="humanizendErrors"></param>
            /// <returns></returns>
            private List<RecycleBinEntry> GetRecycleBinEntries(short archive, int userId, int tenant, bool humanizendErrors)
            {
                using (Archive a = OpenArchive(archive))
                {
                    using (NorneniaDBCommand cmd = a.CreateCommand())
                    {
                        StringBuilder commandTextBuilder = new StringBuilder();
                        commandTextBuilder.AppendFormat("select rb.id, rb.deleted_on, rb.user_id, u.User_Name, d.{0} as name, systools.GetHierarchy ( 1, 'conts', rb.uri ) as breadcrumb, rb.uri, rb.txt_eid, rb.error_code, rb.error_text, rb.resource_name from dms_user_recyclebin rb left outer join users u on rb.user_id = u.User_ID left outer join {0}_docs d on rb.uri = d.d_eid", a.Tables.ExtSep);

                        // Holds " where " until the first filter is added, then " and ". With
                        // userId and tenant both 0 or less, no where clause is added and every row
                        // in the table is returned.
                        string whereStart = " where ";

                        // A userId of 0 or less means all users.
                        if (userId > 0)
                        {
                            commandTextBuilder.AppendFormat("{0} rb.user_id = {1}", whereStart, cmd.AddParameterIn("user_id", DbType.Int32, userId));
                            whereStart = " and ";
                        }

                        // A tenant of 0 or less adds no tenant condition.
                        if (tenant > 0)
                        {
                            // With humanized errors, a row without its own org_id is matched
                            // through its user's org_id. Otherwise only rows whose org_id is set
                            // and equal to the tenant are returned.
                            if (humanizendErrors)
                            {
                                commandTextBuilder.AppendFormat("{0} coalesce(rb.org_id,u.org_id) = {1}", whereStart, cmd.AddParameterIn("org_id", DbType.Int32, tenant));
                            }
                            else
                            {
                                commandTextBuilder.AppendFormat("{0} rb.org_id = {1}", whereStart, cmd.AddParameterIn("org_id", DbType.Int32, tenant));
                            }
                        }

                        cmd.CommandText = commandTextBuilder.ToString();

                        using (IDataReader reader = cmd.ExecuteReaderIgnoreNoObject())
                        {
                            // The whole list is built before returning, so disposing the reader,
                            // command and archive afterwards does not affect the result.
                            return PopulateRecycleBinList(reader);
                        }
                    }
                }

            }

            /// <summary>
            /// Retrieves a list of all Recycle Bin Entries in the specified archive for all users in the tenant.
            /// 
            /// Returns all errors as humanized erros.
            /// </summary>
            /// <param name="archive">The archive to query</param>
            /// <returns>A <see cref="List{RecycleBinEntry}"/> encapsulating all of the results</returns>
            public List<RecycleBinEntry> ListRecycleBinAllRoot(short archive)
            {
                using (SwLog.Create(_sw, "ListRecycleBinAllRoot({0}, {1})", archive, TenantId))
                {
                    return GetRecycleBinEntries(archive, 0, TenantId, true);
                }

            }
            ///  <summary>
            /// Retrieves a list of all Recycle Bin Entries in the specified archive for all users in the tenant.
            /// 
            /// Errors are not humanized.
            /// </summary>
            /// <param name="archive">The archive to query</param>
            /// <returns>A <see cref="List{RecycleBinEntry}"/> encapsulating all of the results</returns>
            public List<RecycleBinEntry> ListRecycleBinAll(short archive)
            {
                using (SwLog.Create(_sw, "ListRecycleBinAll({0}, {1})", archive, TenantId))
                {
                    return GetRecycleBinEntries(archive, 0, TenantId, false);
                }
            }


            /// <summary>
            /// Method gets the recyclebin entries of the current user. Similar to <see cref="ListRecycleBinAll(short)"/>, except this one is restricted to the current user.
            /// </summary>
            /// <param name="archive"></param>
            /// <returns></returns>
            public List<RecycleBinEntry> ListRecycleBinSelf(short archive)
            {
                // Without a positive user id, the current user is looked up by _userName instead.
                if (UserId > 0)
                {
                    using (SwLog.Create(_sw, "ListRecycleBinSelf({0}, {1}, {2})", archive, UserId, TenantId))
                    {
                        return GetRecycleBinEntries(archive, UserId, TenantId, false);
                    }
                }
                else
                {
                    // This path filters by user name only and adds no tenant condition.
                    return ListRecycleBin(archive, _userName);
                }
            }

            /// <summary>
            /// List all recyclebin entries for the specified userName.
            /// </summary>
            /// <param name="archive"></param>
            /// <param name="userName"></param>
            /// <returns></returns>
            public List<RecycleBinEntry> ListRecycleBin(short archive, string userName)
            {
                using (SwLog.Create(_sw, "ListRecycleBin({0}, {1})", archive, userName))
                {
                    using (Archive a = OpenArchive(archive))
                    {
                        using (NorneniaDBCommand cmd = a.CreateCommand())
                        {
                            // The condition on u.User_Name drops rows whose user_id has no
                            // matching user, even though the join is an outer join.
                            cmd.CommandText = string.Format("select rb.id, rb.deleted_on, rb.user_id, u.User_Name, d.{0} as name, systools.GetHierarchy ( 1, 'conts', rb.uri ) as breadcrumb, rb.uri, rb.txt_eid, rb.error_code, rb.error_text, rb.resource_name from dms_user_recyclebin rb left outer join users u on rb.user_id = u.User_ID left outer join {0}_docs d on rb.uri = d.d_eid where u.User_Name = {1}", a.Tables.ExtSep, cmd.AddParameterIn("user_name", DbType.String, userName, 255));

                            using (IDataReader dataReader = cmd.ExecuteReaderIgnoreNoObject())
                            {
                                return PopulateRecycleBinList(dataReader);
                            }
                        }
                    }
                }
            }

            #region DeleteLogical

            /// <summary>
            /// Executes a logical object delete in DMS for the specified TextEid
            /// </summary>
            /// <param name="eid"></param>
            public void DeleteLogical(EID eid)
            {
                // The lock is taken before timing starts and before the archive is opened.
                // kReaderWriterLockTimeoutMs bounds the wait.
                using (new RWLock(_rwl, kReaderWriterLockTimeoutMs))
                {
                    using (SwLog.Create(_sw, "DeleteLogical({0})", eid.Prefix()))
                    {
                        // Opened outside a using block so that commit happens only when
                        // DoDeleteLogical returns normally. An exception skips the commit, and the
                        // archive is still disposed in finally.
                        Archive archive = OpenArchive(eid);
                        try
                        {                           
                            DoDeleteLogical(eid, archive, true);

                            // For a replica, DoDeleteLogical has already committed and returned
                            // early, and this commit still runs afterwards.
                            archive.CommitTransaction();
                        }
                        finally
                        {
                            archive?.Dispose();
                        }
                    }
                }
            }


            /// <summary>
            /// When callInHostDMS is true, the document's replica and check-out state is checked
            /// before the recycle bin row is written. The only caller shown passes true.
            /// </summary>
            private void DoDeleteLogical(EID eid, Archive archive, bool callInHostDMS)
            {
                // The audit event is written before the routing decision, so routed calls are
                // audited too, but only in developer mode.
                if (archive.NORNENIASession.Options.DeveloperMode)
                {
                    //log the delete
                    WriteAuditEvent(archive, ArchiveAuditEvents.DocumentDeleteLogical, eid);
                }       

                // not routing or calling in host dms
                if (!_aapi.RouteApiCall(this, archive, eid) )
                {         
                    // Local work below runs only when RouteApiCall returns false.
                    if (callInHostDMS)
                    {
                        // need to check for any document, e.g. replica - those return true (no update)
                        DocInfoDoc dio = DoGetDocInfoDoc(archive, eid.DocID, false);
                        // A replica gets no recycle bin row and no CallIn. It is only marked dirty
                        // and committed here.
                        if (dio.IsReplica)
                        { 
                            archive.IsDirty = true;
                            archive.CommitTransaction();
                            return;
                        }

                        // force check in if user is admin                    
                        if (dio.Status == CheckOutStatus.CheckedOutByAdmin)
                        {
                            // An admin check-out is released first. The plain CheckedOut case
                            // below is handled by a forced CheckOut.
                            dio.ForceCheckIn();
                        }

                        //If checked out, check in as admin user to allow the delete to proceed. DMS auto-checks in a doc on deletion anyway.
                        if (dio.Status == CheckOutStatus.CheckedOut)
                        {
                            var status = CheckOut(eid, true); //forced
                        }
                    }

                    using (var cmd = archive.CreateCommand())
                    {
                        using (var cmd2 = archive.CreateCommand())
                        {
                            cmd2.CommandText = string.Format("select d_name from {0}_docs where d_eid = {1}", archive.NORNENIASession.TableNames.Desc, cmd2.AddParameterIn("uri", DbType.AnsiString, eid.DocID));


                            // error_code is written as 0. RestoreLogical removes only rows with
                            // error_code 0, so rows with any other code stay after a restore.
                            cmd.CommandText = string.Format("insert into {0}_recyclebin ( curr_cont_id, deleted_on, user_id, resource_name, error_code, text_eid, error_text, org_id ) values ( ({4}), {1}, {2}, {3}, 0, {5}, '', {6} )", archive.Tables.ExtSep, cmd.AddParameterIn("deleted_on", DbType.DateTime, DateTime.Now), cmd.AddParameterIn("user_id", DbType.Int32, UserId), cmd.AddParameterIn("user_name", DbType.String, _userName), cmd.AddParameterIn("doc_eid", DbType.String, eid.DocID), cmd.AddParameterIn("text_eid", DbType.AnsiString, eid.TextEid), cmd.AddParameterIn("org_id", DbType.Int32, TenantId));

                            cmd2.ExecuteNonQuery();
                            cmd.ExecuteNonQuery();
                        }
                    }

                    //if host, call this, remote service, including hostdms, will not execute these events because ret will always be true
                    _aapi.CallIn(this, archive, eid);

                    archive.IsDirty = true;
                }
            }


            /// <summary>
            /// Executes a logical object restore in DMS for the specified TextEid
            /// </summary>
            /// <param name="eid"></param>
            public void RestoreLogical(EID eid)
            {
                // Commit happens only on the local path inside this method. A routed restore is
                // disposed without a commit here.
                using (new RWLock(_rwl, kReaderWriterLockTimeoutMs))
                {
                    using (SwLog.Create(_sw, "RestoreLogical({0})", eid.Prefix()))
                    {
                        using (Archive archive = OpenArchive(eid))
                        {
                            if (archive.NORNENIASession.Options.DeveloperMode)
                            {
                                //log the restore
                                WriteAuditEvent(archive, ArchiveAuditEvents.DocumentRestoreLogical, eid);
                            }

                            // not routing or calling in host dms
                            if (!_aapi.RouteRestoreLogical(this, archive, eid) )
                            {
                                // Only a plain CheckedOut status triggers the forced CheckOut.
                                // CheckedOutByAdmin is not handled here, unlike in
                                // DoDeleteLogical.
                                DocInfoDoc epio = DoGetDocInfoDoc(archive, eid.DocID, false);
                                //if it is checked out, check it in as the admin
                                if (epio.Status == CheckOutStatus.CheckedOut)
                                {
                                    var status = CheckOut(eid, true); //forced
                                }

                                using (NorneniaDBCommand cmd = archive.CreateCommand())
                                {
                                    using (NorneniaDBCommand cmd2 = archive.CreateCommand())
                                    {
                                        cmd2.CommandText = string.Format("select d_name from {0}_docs where d_eid = {1}", archive.NORNENIASession.TableNames.Desc, cmd2.AddParameterIn("uri", DbType.AnsiString, eid.DocID));
                                        // Matches on text_eid. Rows that DoDelete has already
                                        // cleared to '' no longer match.
                                        cmd.CommandText = string.Format("delete from {0}_recyclebin where error_code = 0 and text_eid = {1}", archive.Tables.ExtSep, cmd.AddParameterIn("text_eid", DbType.AnsiString, eid.TextEid));
                                        
                                        cmd2.ExecuteNonQuery();
                                        cmd.ExecuteNonQuery();
                                    }
                                }

                                //if host, call this, remote service, including hostdms, will not execute these events because ret will always be true
                                _aapi.CallOut(this, archive, eid);

                                archive.IsDirty = true;

                                archive.CommitTransaction();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Executes a delete in DMS for the specified TextEid
            /// </summary>
            /// <param name="eid"></param>
            public void Delete(EID eid)
            {
                using (new RWLock(_rwl, kReaderWriterLockTimeoutMs))
                {
                    using (SwLog.Create(_sw, "Delete({0})", eid.Prefix()))
                    {
                        // Same pattern as DeleteLogical: the commit is skipped if DoDelete throws,
                        // and disposal always runs.
                        Archive archive = OpenArchive(eid);
                        try
                        {
                            DoDelete(eid, archive);

                            archive.CommitTransaction();
                        }
                        finally
                        {
                            archive?.Dispose();
                        }
                    }
                }
            }

            private void DoDelete(EID eid, Archive archive)
            {
                if (archive.NORNENIASession.Options.DeveloperMode)
                {                   
                    //log the delete
                    WriteAuditEvent(archive, ArchiveAuditEvents.DocumentDelete, eid);
                }               

                // not routing or calling in host dms
                if (!_aapi.RouteDelete(this, archive, eid) )
                {
                    // Per the comment further down, this call may commit and close the connection,
                    // so no command created earlier is reused after it.
                    DocInfoDoc epio = DoCheckOutDocInfo2(archive, eid, true);
                    // Related content is removed before the status check, so it happens on both
                    // branches below.
                    DoDeleteRelatedContent(eid);

                    // The table deletes run only when the status is not CheckedIn. A checked-in
                    // document is only flagged dirty and passed to CallInDelete.
                    if (epio.Status != CheckOutStatus.CheckedIn)
                    {
                        TableNames tables = archive.NORNENIASession.TableNames;
                        string[] cmdStrArray = new string[]
                        {
                            string.Format("delete from {0}_conts where c_eid = (select d_cont_eid from {1}_docs where d_eid = {3})", tables.ExtV, tables.Ext, tables.Cont, archive.Connection.BuildParamName("uri")),
                            string.Format("delete from {0}_docs_v where d_eid = {2}", tables.ContV, tables.Cont, archive.Connection.BuildParamName("uri")),
                            string.Format("delete from {0}_docs_v where d_eid = {2}", tables.DescV, tables.Desc, archive.Connection.BuildParamName("uri")),
                            string.Format("delete from {0}_docs where d_eid = {2}", tables.Ext, tables.Cont, archive.Connection.BuildParamName("uri")),
                            string.Format("delete from {0}_conts where c_eid = {1}", tables.Cont, archive.Connection.BuildParamName("uri")),
                            string.Format("delete from {0}_conts where c_eid = {1}", tables.Desc, archive.Connection.BuildParamName("uri")),
                        };

                        // DoCheckOutDocInfo2 may have trigger Commit, so connection may be closed and cmd may be closed, we need to create new command to use.
                        using (var cmd = archive.CreateCommand())
                        {
                            using (NorneniaDBCommand cmd2 = archive.CreateCommand())
                            {
                                // One "uri" parameter is added once and shared by every statement,
                                // because only CommandText changes between runs.
                                cmd.AddParameterIn("uri", DbType.AnsiString, eid.DocID);
                                // Statements run in array order. The first one reads a _docs table
                                // that a later statement deletes from, so moving it would change
                                // what it finds.
                                for (int i = 0; i < cmdStrArray.Length; i++)
                                {
                                    cmd.CommandText = cmdStrArray[i];
                                    cmd.ExecuteNonQuery();
                                }                            

                                StringBuilder sb = new StringBuilder();
                                // On Oracle the update is wrapped in a begin ... ;end; block.
                                // Other databases run the bare statement.
                                if (cmd.IsOracle)
                                {
                                    sb.AppendLine("begin");
                                }
                                // Clearing text_eid detaches the recycle bin row from the
                                // document, so a later RestoreLogical for the same text_eid no
                                // longer finds it.
                                sb.AppendFormat("update {0}_recyclebin set text_eid = '', resource_name = {1}", archive.Tables.ExtSep, cmd2.AddParameterIn("resource_name", DbType.Int32, archive.NORNENIASession.NameId), cmd2.AddParameterIn("uri", DbType.AnsiString, eid.DocID));
                                sb.AppendLine();
                                sb.AppendFormat("where text_eid = {1}", archive.Tables.ExtSep, cmd2.AddParameterIn("text_eid", DbType.AnsiString, eid.TextEid));
                                if (cmd.IsOracle)
                                {
                                    sb.AppendLine(";end;");
                                }
                                cmd2.CommandText = sb.ToString();
                                cmd2.ExecuteNonQuery();

                                //if host, call this, remote service, including hostdms, will not execute these events because ret will always be true
                                _aapi.CallInDelete(this, archive, eid);

                                //indicate that this user did something so the task scheduler will fire
                                archive.IsDirty = true;
                            }
                        }
                    }
                    else
                    {
                        archive.IsDirty = true;

                        //if host, call this, remote service, including hostdms, will not execute these events because ret will always be true
                        _aapi.CallInDelete(this, archive, eid);
                    }
                }
                else
                {
                    // A routed delete is only flagged dirty here. The related content and table
                    // cleanup are left to the routed call.
                    archive.IsDirty = true;
                }
            }
            #endregion           


            #endregion           
        }
        #endregion
    }
}
