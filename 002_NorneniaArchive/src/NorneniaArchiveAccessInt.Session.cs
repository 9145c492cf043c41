/*
 * Holds the server state that all sessions share (configuration, plugin data, the server lock and
 * the loggers) and the session helpers that read it. ResetConfiguration rebuilds the configuration
 * cache and then the AdditionalHeaderParameter that maps archives to their databases.
 * _OnConfigChanged calls ResetConfiguration again with the stored file path. User lookups and
 * per-archive CommandExecuter connections take their connection data from that parameter. Local
 * transactions and connection loggers come from the session's dictionaries keyed by group id. The
 * plugin session events here only write log lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Xml.Xsl;
using log4net;
using Nornenia.Archive.API;
using Nornenia.Plugins;
using Nornenia.Utils;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt
    {
        public partial class NorneniaArchiveConnection
        {
            #region Common session and server state

            /// <summary>
            /// The log4net logger of the whole access class, shared by every session.
            /// </summary>
            static readonly ILog c97b7c7fd22f323b66c62cfa0180ce662 = LogManager.GetLogger(typeof(NorneniaArchiveAccessInt));
            /// <summary>
            /// Stopwatch log named after the class's full name.
            /// </summary>
            static readonly NorneniaStopWatch.SwLog c86971bc67b94f73d2fa7f760c10477e0 = new NorneniaStopWatch.SwLog(typeof(NorneniaArchiveAccessInt).FullName);
            /// <summary>
            /// Readers are the requests of all sessions; the writer is a plugin or configuration change.
            /// </summary>
            static readonly ReaderWriterLock c664e32a204b8ae4ecbf29ee282695256 = new ReaderWriterLock();
            /// <summary>
            /// 300000 milliseconds, that is, five minutes.
            /// </summary>
            const int caeb32ce2195ab099feaed5995f3a3e36 = 5 * 60 * 1000;

            /// <summary>
            /// These fields are static, so one copy serves every session in the process.
            /// </summary>
            static ArchiveServerConfig _Configuration;
            static NorneniaConfigLoader _NorneniaConfigLoader;
            static readonly object _Locker = new object();
            static Dictionary<string, XslCompiledTransform> _XslTransformCache;
            static bool _Trace;
            static bool _ReadOnly;
            static PluginContext myPluginContext;
            static Dictionary<int, PlugInInfo> _PlugInInfoDict;
            static string PluginFilesRelativePath;
            static AdditionalHeaderParameter cbd7be0005e8a99b88d11f77de3380989;
            static readonly object ced2a660c411e1b1ca731f851746f93d6 = new object();

            internal static NorneniaConfigLoadResult Configuration => _Configuration;
            /// <summary>
            /// Null until a configuration has been loaded.
            /// </summary>
            internal static string ConfigHash => _Configuration?.ConfigHashCode;

            /// <summary>
            /// Calls GetBaseData on every read instead of keeping a value of its own.
            /// </summary>
            AdditionalHeaderParameter c8b49656df0b7f64cc38ae56c504b17f8 => GetBaseData();
            string UserNameWithoutDomain => UserName?.Substring(UserName.LastIndexOf('\\') + 1);
            /// <summary>
            /// A user id of 0 stands for no user.
            /// </summary>
            int? UserIdOrNull => UserId == 0 ? (int?)null : UserId;
            public int Location => NorneniaTenant;

            #endregion

            /// <summary>
            /// A user given by name and/or id is looked up in the users table first (see CheckUser).
            /// </summary>
            internal NorneniaArchiveConnection(string userName, string? userMachine, int location, bool noPlugins, int userId = 0, int? tenantId = null)
                : this(CheckUser(userName, userId, tenantId), userMachine, location, noPlugins)
            { }

            NorneniaConfigLoadResult LoadConfiguration()
            {
                // GetBaseData runs first. Its return value is dropped, and the shared
                // _Configuration is returned.
                GetBaseData();
                return _Configuration;
            }

            internal static void ResetConfiguration(string configFile, bool watchForChanges, bool withoutPlugins, bool includeAllStates, NorneniaDBConnection connection, IDbTransaction transaction)
            {
                // The cache is rebuilt first. The file path and the table map are then taken from
                // it, so within this call the header parameter matches the section that was just
                // loaded.
                _CreateConfigurationCache(configFile, watchForChanges, withoutPlugins, includeAllStates, connection, transaction);
                _Configuration.FilePath = _NorneniaConfigLoader.FilePath;
                cbd7be0005e8a99b88d11f77de3380989 = new AdditionalHeaderParameter(_Configuration.Section);
            }

            static void _OnConfigChanged()
            {
                c97b7c7fd22f323b66c62cfa0180ce662.Info($"Configuration file {_Configuration?.FilePath} changed, reloading it");
                // Reloads from the stored path, passing _ReadOnly as withoutPlugins and _Trace as
                // includeAllStates, with no connection and no transaction.
                ResetConfiguration(_Configuration?.FilePath, true, _ReadOnly, _Trace, null, null);
            }

            /// <summary>
            /// The default archive must be defined and its database reachable.
            /// </summary>
            static void _ValidateArchiveServerConfig(ArchiveServerConfig config, NorneniaDBConnection dbc, IDbTransaction transaction)
            {
                // The key is always fetched. A fresh connection is opened and closed to test the
                // database only when no connection is passed in; with a connection given, nothing
                // more is checked.
                var key = config.GetConfigurationKey();
                if (dbc == null)
                    using (var connection = key.CreateDBConnection())
                        connection.Open();
            }

            /// <summary>
            /// With a name, the lookup goes by username and ignores id. Without a name, it goes by
            /// id. The users table lives in the default archive's database and gets that archive's
            /// schema prefix, so a schema ARCH reads ARCH.users.
            /// </summary>
            static PAUser P_FindUser(string name, int id)
            {
                var info = GetBaseData().GetUserTableConInfo();
                using (var connection = info.NorneniaDBConnection())
                using (var command = connection.CreateCommand(null))
                {
                    command.CommandText = name != null
                        ? string.Format("SELECT id, username, tenant_id FROM {0}users WHERE username = {1}", info.ShellDbPrefix, command.AddParameterInValue("p_username", name))
                        : string.Format("SELECT id, username, tenant_id FROM {0}users WHERE id = {1}", info.ShellDbPrefix, command.AddParameterIn("p_id", DbType.Int32, id));
                    using (var reader = command.ExecuteReader())
                    {
                        // Only the first matching row is used.
                        if (reader.Read())
                            return new PAUser(ConvertValue<int>(reader, 0), ConvertValue<string>(reader, 1), ConvertValue<int>(reader, 2));
                    }
                }
                // An unknown name gives null; an unknown id gives a user that is not valid.
                return name != null ? null : new PAUser(0, null, 0);
            }

            /// <summary>
            /// The audit entries of a unit of work reach the audit manager only when it succeeded.
            /// </summary>
            internal static void FinishAuditLog(List<Nornenia.Audit.AuditLogEntry> auditLog, bool success)
            {
                // On failure the entries are dropped. The list itself is cleared in neither case.
                if (success)
                    foreach (var entry in auditLog)
                        Nornenia.Audit.Rules.Manager.Instance.AddLogEntry(entry);
            }

            CommandExecuter GetDBConnection(short archive, short archiveUnit)
            {
                // Throws ArgumentException for an archive that isn't configured. The
                // CommandExecuter it returns has no transaction, and the caller must dispose it.
                c8b49656df0b7f64cc38ae56c504b17f8.GetArchitecture(archive, archiveUnit, out _, out var info);
                return CommandExecuter.Create(info, null, this, RawMode);
            }

            internal bool TryGetDbConnectionLogger(short groupId, out DBConnectionLogger connection, out IDbTransaction transaction)
            {
                LocalDbConnectionLogger local = null;
                // A missing dictionary or an unknown group gives false, with both out values null.
                var found = _dbConnectionLoggers != null && _dbConnectionLoggers.TryGetValue(groupId, out local);
                connection = local?.Connection;
                transaction = local?.Transaction;
                return found;
            }

            internal bool TryGetLocalTransaction(short groupId, out LocalTransaction localTransaction)
            {
                localTransaction = null;
                // A missing dictionary or an unknown group gives false and a null transaction.
                return _localTransactions != null && _localTransactions.TryGetValue(groupId, out localTransaction);
            }

            internal bool TryGetDbConnection(short groupId, out NorneniaDBConnection connection, out IDbTransaction transaction)
            {
                // The same lookup as TryGetLocalTransaction, split into connection and
                // transaction. A found entry can still carry nulls.
                var found = TryGetLocalTransaction(groupId, out var local);
                connection = local?.Connection;
                transaction = local?.Transaction;
                return found;
            }

            internal class LocalTransaction
            {
                public NorneniaDBConnection Connection;
                public IDbTransaction Transaction;
            }

            internal class LocalDbConnectionLogger
            {
                public DBConnectionLogger Connection;
                public IDbTransaction Transaction;
            }

            internal class PlugInInfo
            {
                public Plugin Plugin;
                public List<IPlugIn> PlugInList;
                public string ConfigFile;
                public List<string> ConfigFileList;
            }

            /// <summary>
            /// Events of the session's life that loaded plugins may act on.
            /// </summary>
            internal static partial class c5c8690082be1a7616736cbb34cfaa3c7
            {
                /// <summary>
                /// True refuses the session. No plugin interface offers a connect hook, so none is refused.
                /// </summary>
                internal static bool NotifyUserConnection(NorneniaArchiveConnection session, SessionEventType eventType)
                {
                    // Only logs the event with the user and the machine.
                    c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("{0} of user '{1}' on '{2}'", eventType, session.UserName, session.AccessMachine);
                    return false;
                }

                internal static void DisconnectSession(NorneniaArchiveConnection session, SessionEventType eventType)
                {
                    // Only logs the event with the user and the machine.
                    c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("{0} of user '{1}' on '{2}'", eventType, session.UserName, session.AccessMachine);
                }
            }

            /// <summary>
            /// Holds the reader side of the server lock for a request.
            /// </summary>
            internal struct SpinReadLock : IDisposable
            {
                readonly ReaderWriterLock _lock;

                public SpinReadLock(ReaderWriterLock readerWriterLock, int timeout)
                {
                    _lock = readerWriterLock;
                    // Waits up to timeout milliseconds for the reader lock. On timeout,
                    // ReaderWriterLock throws ApplicationException, so no struct is produced and
                    // no release follows for a lock that was never held.
                    _lock.AcquireReaderLock(timeout);
                }

                /// <summary>
                /// Releases one reader hold, the one taken by the constructor.
                /// </summary>
                public void Dispose() => _lock.ReleaseReaderLock();
            }

            /// <summary>
            /// A connection to the tables of one archive, with the transaction the caller passed.
            /// </summary>
            internal sealed class CommandExecuter : IDisposable
            {
                public NorneniaDBConnection DBConnection;
                public IDbTransaction Transaction;
                public AdditionalHeaderParameter.TableConInfo.ArchiveTableConInfo ArchiveTableConInfo;
                public bool IsInternStorePacket;

                internal static CommandExecuter Create(AdditionalHeaderParameter.TableConInfo.ArchiveTableConInfo info, IDbTransaction transaction, NorneniaArchiveConnection session, bool rawMode)
                {
                    // Each call builds a new connection object from the archive's connection data
                    // and stores the given transaction as it is. Dispose releases that connection.
                    return new CommandExecuter { ArchiveTableConInfo = info, DBConnection = info.NorneniaDBConnection(), Transaction = transaction };
                }

                /// <summary>
                /// Commands carry the stored transaction, which is null for executers that come
                /// from GetDBConnection.
                /// </summary>
                public NorneniaDBCommand CreateCommand() => DBConnection.CreateCommand(Transaction);

                public void Dispose() => DBConnection.Dispose();
            }
        }

        /// <summary>
        /// Where the server finds its tables: the users, rights and stamp tables and each archive's
        /// tables, all in the database of their archive.
        /// </summary>
        internal partial class AdditionalHeaderParameter
        {
            readonly NorneniaConfigSection _section;
            internal TriState mUserTable;
            internal bool mWritable;
            internal string mShelveLocation;

            internal AdditionalHeaderParameter(NorneniaConfigSection section)
            {
                _section = section;
                // The writable flag and the shelve location are copied from the section once, when
                // the object is built.
                mWritable = section.Writable;
                mShelveLocation = section.ShelveLocation;
            }

            /// <summary>
            /// The users table lives in the default archive's database, so this returns the same as
            /// GetArchiveTableConInfo.
            /// </summary>
            internal TableConInfo.ArchiveTableConInfo GetUserTableConInfo() => GetArchiveTableConInfo();

            internal TableConInfo.ArchiveTableConInfo GetArchiveTableConInfo() => new TableConInfo.ArchiveTableConInfo(_section.archives.FindById(_section.defaultArchive));

            internal void GetArchitecture(short archive, short unit, out NorneniaConfigSection.Archive.Unit unitConfig, out TableConInfo.ArchiveTableConInfo info)
            {
                // An archive id that isn't configured throws ArgumentException here. The unit is
                // looked up inside the archive that was found.
                var archiveConfig = _section.archives.FindById(archive) ?? throw new ArgumentException($"Archive {archive} is not configured.", nameof(archive));
                unitConfig = archiveConfig.units.FindById(unit);
                info = new TableConInfo.ArchiveTableConInfo(archiveConfig);
            }

            internal static class TableConInfo
            {
                internal class ArchiveTableConInfo
                {
                    readonly NorneniaConfigSection.Archive _archive;

                    internal ArchiveTableConInfo(NorneniaConfigSection.Archive archive)
                    {
                        _archive = archive;
                    }

                    /// <summary>
                    /// "SCHEME." before a table name, or empty for the connection's own schema.
                    /// </summary>
                    public string ShellDbPrefix => string.IsNullOrEmpty(DbScheme) ? "" : DbScheme + ".";

                    public string DbScheme => _archive.dbScheme;

                    /// <summary>
                    /// Each call builds a new connection object from the archive's connection
                    /// string and database type.
                    /// </summary>
                    public NorneniaDBConnection NorneniaDBConnection() => new NorneniaDBConnection(_archive.MakeConnectionString(), _archive.dbType);
                }
            }
        }
    }
}
