/*
 * Passes audit entries from the archive connection to the shared audit rules manager, filling in a
 * default description where one is missing. It also declares the numeric codes the connection uses
 * for audit actions, operation results, attachment path modes and content lookup modes.
 */
using System;
using System.Collections.Generic;


using System.ServiceModel.Description;
using System.ServiceModel.Channels;



using Nornenia.Utils;

using Nornenia.DB;
using Nornenia.Audit;




using Nornenia.Archive.API;


namespace Nornenia.Archive
{
	public sealed partial class NorneniaArchiveAccessInt: Nornenia.Archive.API.NorneniaArchiveAccessServer
	{
        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {
            private partial class AuditHelper
            {
                /// <summary>
                /// Copies each entry into a Nornenia.Audit.AuditLogEntry and hands it to the shared
                /// audit manager, in the order entries yields them. Entries with a null or empty
                /// Description get a default text first: the session text when нужна_авторизация is
                /// true, the read-without-session text when false.
                /// </summary>
                public void UpdateAuditLogsStore(IEnumerable<AuditLogEntry> entries, bool нужна_авторизация)
                {
                    // The singleton is read once, so every entry in this call goes to the same
                    // manager instance.
                    Nornenia.Audit.Rules.Manager auditManager = Nornenia.Audit.Rules.Manager.Instance;
                    // An empty sequence adds nothing; a null sequence throws
                    // NullReferenceException before any entry is logged.
                    foreach (AuditLogEntry auditLogEntry in entries)
                    {
                        // The default is written back into the caller's object, so the caller sees
                        // it after the call; a whitespace-only Description counts as present and
                        // is kept.
                        if (String.IsNullOrEmpty(auditLogEntry.Description))
                            auditLogEntry.Description = нужна_авторизация?"Выполнение операции сессии. (Вход Разрешен)" : "Выполнение операции считывание, без открытия сессии. (Вход Запрещен!)" ;
                        // Each entry becomes a new Nornenia.Audit.AuditLogEntry with these eight
                        // properties copied by name, so the manager receives its own type rather
                        // than the API type.
                        auditManager.AddLogEntry(new Nornenia.Audit.AuditLogEntry  
                        { 
                            Action=auditLogEntry.Action, 
                            AuditId=auditLogEntry.AuditId, 
                            Content = auditLogEntry.Content, 
                            Description=auditLogEntry.Description, 
                            LogDate=auditLogEntry.LogDate, 
                            ObjectId=auditLogEntry.ObjectId, 
                            Source=auditLogEntry.Source, 
                            UserId=auditLogEntry.UserId
                        });
                    }
                }

                /// <summary>
                /// Codes are explicit and non-contiguous: 13 to 49 and 51 to 99 have no name.
                /// </summary>
                public enum AuditActions
                {
                    None = 0,
                    Login = 1,
                    Logout = 2,
                    Open = 3,
                    Close = 4,
                    Read = 5,
                    Create = 6,
                    Update = 7,
                    Delete = 8,
                    Export = 9,
                    Import = 10,
                    Print = 11,
                    Search = 12,
                    Administration = 50,
                    Other = 100
                }
            }

            private enum OperationResults
            {
                Success = 0,
                Failed = -2
            }

            /// <summary>
            /// With Flags, IsFullPath is 0, so HasFlag(IsFullPath) is true for every value.
            /// IsPhysicalFile is 3, which equals IsRelativePatch | IsArchiveStore.
            /// </summary>
            [Flags]
            private enum PhysAttancheMode
            {
                IsFullPath = 0,
                IsRelativePatch = 1,
                IsArchiveStore = 2,
                IsPhysicalFile = 3
            }

            private enum ContentLookupModes
            {
                ByName = 0,
                ByIndex = 1,
                ByExtension = 2
            }
        }

        private partial class ContentComparer : IComparer<IContent>
        {
        }
    }
}
