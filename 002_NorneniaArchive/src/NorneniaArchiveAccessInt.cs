/*
 * Exposes the archive server as one shared instance and holds the per-user connection class.
 * Matching Connect and ConnectRaw overloads each build a NorneniaArchiveConnection and differ only
 * in the noPlugins flag. Most configuration and user methods forward to static members of that
 * connection class, which hold the shared loaded configuration. InternalTransaction wraps a
 * database connection and transaction for one connection group. Its Create either borrows a logger
 * or connection that the archive connection already holds for that group or opens its own, and
 * Commit and Dispose release only what it opened. The Compare helpers test descriptors, contents
 * and documents for equality field by field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Nornenia.Archive.API;
using Nornenia.ArchiveFileAccess;
using Nornenia.Audit;
using static Nornenia.DB.DBAccess;
using Nornenia.Plugins;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
    {
        /// <summary>
        /// Created eagerly when the class is first used. Single returns this same instance, and
        /// ConnectConfiguration hands it back on every path, so all callers share one server
        /// object.
        /// </summary>
        internal static readonly NorneniaArchiveAccessInt s_single = new NorneniaArchiveAccessInt();

        /// <summary>
        /// Holds the DBConnection and Transaction inherited from TransactionContext for one
        /// connection group, plus the audit entries gathered while it is open. Obtain it through
        /// Create, run commands with CreateCommand or CreateCommandLogger, call Commit on success,
        /// then Dispose, which also finishes the audit log.
        /// </summary>
        internal class InternalTransaction : TransactionContext, IDisposable
        {
            public NorneniaConfigLoadResult.Connection Connection;
            public NorneniaConfigLoadResult.Connection.TransactionInfo TransactionInfo;

            /// <summary>
            /// Private, so instances come only from Create, which sets DBConnection, Transaction
            /// and ownership together.
            /// </summary>
            private InternalTransaction(NorneniaConfigLoadResult.Connection connection, NorneniaConfigLoadResult.Connection.TransactionInfo transactionInfo)
            {
                Connection = connection;
                TransactionInfo = transactionInfo;
            }

            /// <summary>
            /// True only when Create took the path that reuses the server's DBConnectionLogger;
            /// both CreateCommandLogger overloads check it before casting.
            /// </summary>
            public bool IsDbConnectionLogger => DBConnection is DBConnectionLogger;

            /// <summary>
            /// Null until the first AddAuditLog call. Dispose calls FinishAuditLog only when this
            /// list exists and passes AuditLogSuccess as the outcome, so the caller must set that
            /// flag before Dispose.
            /// </summary>
            public List<AuditLogEntry>? AuditLog;
            public bool AuditLogSuccess;
            public bool KillConnectionOnDispose;
            /// <summary>
            /// Decides whether Commit and Dispose act on Transaction and DBConnection or only drop
            /// the references. Every branch of Create sets it explicitly, and it is false whenever
            /// the connection came from the server.
            /// </summary>
            public bool OwnsTransaction = true;

            public void AddAuditLog(AuditLogEntry entry)
            {
                if (AuditLog == null)
                    AuditLog = new List<AuditLogEntry>();
                AuditLog.Add(entry);
            }

            /// <summary>
            /// Picks the database connection for internalConnection.GroupId in three steps. First,
            /// a DBConnectionLogger registered on server for that group is reused together with its
            /// transaction; if a local transaction also exists for the same group, the call throws,
            /// because the two cannot share one group. Otherwise, an existing server connection and
            /// transaction for the group are reused. Only when neither exists does it open a new
            /// connection and begin a transaction, which this object then owns.
            /// </summary>
            public static InternalTransaction Create(NorneniaConfigLoadResult.Connection internalConnection, NorneniaConfigLoadResult.Connection.TransactionInfo transactionInfo, NorneniaArchiveConnection server, bool killConnectionOnDispose)
            {
                var res = new InternalTransaction(internalConnection, transactionInfo);
                // The transaction out parameter is written straight into res.Transaction; the
                // logger itself is assigned to DBConnection a few lines below.
                if (server.TryGetDbConnectionLogger(internalConnection.GroupId, out var cnnLog, out res.Transaction))
                {
                    if (server.TryGetLocalTransaction(internalConnection.GroupId, out _))
                        throw new InvalidOperationException($"Cannot open DBConnectionLogger and local transaction within the same Connection! GroupId={internalConnection.GroupId}, you may want to specify another GroupId (via Connection.WithGroupId()).");
                    res.DBConnection = cnnLog;
                    res.OwnsTransaction = false;
                }
                else
                {
                    if (!server.TryGetDbConnection(internalConnection.GroupId, out res.DBConnection, out res.Transaction))
                    {
                        // The new connection is put into a transaction at once, so every command
                        // from CreateCommand runs inside it until Commit or Dispose.
                        res.DBConnection = internalConnection.CreateConnection();
                        res.Transaction = res.DBConnection.BeginTransaction();
                        res.OwnsTransaction = true;
                    }
                    else
                        res.OwnsTransaction = false;
                }
                res.KillConnectionOnDispose = killConnectionOnDispose;
                return res;
            }

            /// <summary>
            /// Commands are bound to the current Transaction, so they join whichever transaction
            /// Create picked, owned or borrowed.
            /// </summary>
            public NorneniaDBCommand CreateCommand()
            {
                return DBConnection.CreateCommand(Transaction);
            }

            public NorneniaDBCommand CreateCommand(string text)

            {
                return DBConnection.CreateCommand(Transaction, text);
            }

            public DBCommandLogger CreateCommandLogger()
            {
                // Works only on the logger path of Create; on a plain connection it throws instead
                // of returning an ordinary command.
                if (IsDbConnectionLogger)
                    return ((DBConnectionLogger)DBConnection).CreateCommandLogger(Transaction);
                else
                    throw new InvalidOperationException($"Need to specify a DBConnectionLogger (via Connection.ReusingDbConnectionLogger()) to get a DBCommandLogger! GroupId={Connection.GroupId}");
            }

            public DBCommandLogger CreateCommandLogger(string text)
            {
                if (IsDbConnectionLogger)
                    return ((DBConnectionLogger)DBConnection).CreateCommandLogger(Transaction, text);
                else
                    throw new InvalidOperationException($"Need to specify a DBConnectionLogger (via Connection.ReusingDbConnectionLogger()) to get a DBCommandLogger! GroupId={Connection.GroupId}");
            }

            /// <summary>
            /// An owned transaction is disposed before its connection; if Commit ran first,
            /// Transaction is already null and only the connection is closed. A borrowed pair is
            /// just forgotten, leaving the server's connection and transaction open for its other
            /// users. Because the fields are nulled, a second call does not dispose the database
            /// objects again.
            /// </summary>
            public void Dispose()
            {
                if (OwnsTransaction)
                {
                    if (Transaction != null)
                    {
                        Transaction.Dispose();
                        Transaction = null;
                    }
                    if (DBConnection != null)
                    {
                        DBConnection.Dispose();
                        DBConnection = null;
                    }
                }
                else
                {
                    DBConnection = null;
                    Transaction = null;
                }

                // The audit log is finished after the database objects are released, so it runs
                // whether or not Commit was called, with AuditLogSuccess giving the outcome.
                if (AuditLog != null)
                    NorneniaArchiveConnection.FinishAuditLog(AuditLog, AuditLogSuccess);
                GC.SuppressFinalize(this);
            }

            public override string ToString()
            {
                return $"{{{Connection?.ToString() ?? "<null Transaction>"}, {TransactionInfo?.ToString() ?? "<null Transaction>"}, {(DBConnection == null ? "<no internal DBConnection>" : "has internal DBConnection")}}}";
            }

            /// <summary>
            /// Commits only a transaction this object started, then nulls it so that a later
            /// Dispose does not dispose it again. For a borrowed transaction, only the reference is
            /// dropped, and the commit is left to the owner.
            /// </summary>
            public void Commit()
            {
                if (OwnsTransaction)
                {
                    if (Transaction != null)
                    {
                        Transaction.Commit();
                        Transaction = null;
                    }
                }
                else
                    Transaction = null;
            }
        }

        /// <summary>
        /// Plain holder for a Plugin, a list of IPlugIn instances, a configuration section name and
        /// a list of error messages; it is the value type of the static s_configs map in
        /// NorneniaArchiveConnection.
        /// </summary>
        internal class ConfigItem
        {
            public Plugin? Plugin;
            public List<IPlugIn>? PlugIns;
            public string? ConfigSection;
            public List<string>? Errors;
        }

        #region InitializeLifetimeService()

        /// <summary>
        /// Returning null from this MarshalByRefObject override gives the remoted server object an
        /// unlimited lease, so it is not collected while clients hold proxies.
        /// </summary>
        public override object? InitializeLifetimeService()
        {
            return null;
        }
        #endregion InitializeLifetimeService()

        #region Connect functions

        /// <summary>
        /// ConnectRaw overloads pass noPlugins as true and Connect overloads pass false; that flag
        /// becomes RawMode on the connection. A location of 0 keeps the configured tenant.
        /// </summary>
        public override INorneniaArchive ConnectRaw(PAUser paUser, string? userMachine, int location = 0)
        {
            return new NorneniaArchiveConnection(paUser, userMachine, location, true);
        }

        /// <summary>
        /// The string-based overloads pass a user name instead of a PAUser. Those without a
        /// location pass 0, and those without a tenantId pass 0 or leave it to the chained
        /// constructor.
        /// </summary>
        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive ConnectRaw(string userName, string? userMachine)
        {
            return new NorneniaArchiveConnection(userName, userMachine, 0, true);
        }

        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive ConnectRaw(string userName, string? userMachine, int location)
        {
            return new NorneniaArchiveConnection(userName, userMachine, location, true);
        }

        public override INorneniaArchive Connect(PAUser paUser, string? userMachine, int location = 0)
        {
            return new NorneniaArchiveConnection(paUser, userMachine, location, false);
        }

        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive Connect(string userName, string? userMachine)
        {
            return new NorneniaArchiveConnection(userName, userMachine, 0, false);
        }

        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive Connect(string userName, string? userMachine, int location)
        {
            return new NorneniaArchiveConnection(userName, userMachine, location, false);
        }

        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive Connect(string userName, int userId, string? userMachine, int location)
        {
            return new NorneniaArchiveConnection(userName, userMachine, location, false, userId: userId, tenantId: 0);
        }

        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive Connect(string userName, int userId, string? userMachine)
        {
            return new NorneniaArchiveConnection(userName, userMachine, 0, false, userId: userId, tenantId: 0);
        }

        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive ConnectRaw(string userName, int userId, string? userMachine)
        {
            return new NorneniaArchiveConnection(userName, userMachine, 0, true, userId: userId, tenantId: 0);
        }

        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive ConnectRaw(string userName, int userId, string? userMachine, int location)
        {
            return new NorneniaArchiveConnection(userName, userMachine, location, true, userId: userId, tenantId: 0);
        }

        /// <summary>
        /// The tenantId is passed through as given, unlike the shorter overloads that fix it at 0.
        /// </summary>
        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive Connect(string userName, int userId, int tenantId, string? userMachine, int location)
        {
            return new NorneniaArchiveConnection(userName, userMachine, location, false, userId: userId, tenantId: tenantId);
        }

        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive Connect(string userName, int userId, int tenantId, string? userMachine)
        {
            return new NorneniaArchiveConnection(userName, userMachine, 0, false, userId: userId, tenantId: tenantId);
        }

        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive ConnectRaw(string userName, int userId, int tenantId, string? userMachine)
        {
            return new NorneniaArchiveConnection(userName, userMachine, 0, true, userId: userId, tenantId: tenantId);
        }

        [Obsolete("Prefer the overload with the PAUser as argument!")]
        public override INorneniaArchive ConnectRaw(string userName, int userId, int tenantId, string? userMachine, int location)
        {
            return new NorneniaArchiveConnection(userName, userMachine, location, true, userId: userId, tenantId: tenantId);
        }
        #endregion Connect functions

        #region Configuration file related methods

        /// <summary>
        /// Null when no configuration has been loaded yet, since Configuration is read with a
        /// null-conditional.
        /// </summary>
        public override string? ConfigFile => NorneniaArchiveConnection.Configuration?.FilePath;


        #region Configuration hash

        public string ConfigHash => NorneniaArchiveConnection.ConfigHash;

        #endregion Configuration hash

        #region ResetConfiguration()

        /// <summary>
        /// Reloads from the default file: a null configFile with change watching on.
        /// </summary>
        public static void ResetConfiguration()
        {
            ResetConfiguration(null, true);
        }

        /// <summary>
        /// Each ResetConfiguration overload fills the arguments it omits with false for
        /// withoutPlugins and includeAllStates and with null for the connection and transaction,
        /// then forwards to NorneniaArchiveConnection.ResetConfiguration.
        /// </summary>
        public static void ResetConfiguration(string? configFile, bool watchForChanges)
        {
            NorneniaArchiveConnection.ResetConfiguration(configFile, watchForChanges, false, false, null, null);
        }

        /// <summary>
        /// Switches the shared configuration to configFile unless it is already the loaded one, and
        /// always returns the shared instance. Paths are compared after Path.GetFullPath and
        /// without regard to case, so "cfg\a.config" and "CFG\A.CONFIG" in the same folder match. A
        /// null or empty configFile is kept as given; when no file is loaded and configFile is
        /// null, both are null, they count as equal, and nothing is reset.
        /// </summary>
        public static NorneniaArchiveAccess ConnectConfiguration(string? configFile)
        {
            var currentFile = NorneniaArchiveConnection.Configuration?.FilePath;
            if (!string.IsNullOrEmpty(currentFile))
                currentFile = Path.GetFullPath(currentFile);
            configFile = string.IsNullOrEmpty(configFile) ? configFile : Path.GetFullPath(configFile);
            // We first assume the config file name is global.
            if (string.Equals(currentFile, configFile, StringComparison.OrdinalIgnoreCase))
                return Single;
            // Now try loading the config file and see if there is an exe.config for that.
            try
            {
                // The loader may resolve the name to a different effective file. If Load returns
                // null, the name becomes empty. If it throws, the full path from above is kept and
                // the reset below still runs.
                // The loader's FilePath is the section's file: Mono has no ConfigurationElement.CurrentConfiguration.
                var loader = new NorneniaConfigLoader();
                configFile = loader.Load(configFile, false) != null ? loader.FilePath : string.Empty;
                // A second comparison catches a name that the loader resolved to the already
                // loaded file, which avoids a needless reset.
                if (string.Equals(currentFile, configFile, StringComparison.OrdinalIgnoreCase))
                    return Single;
            }
            catch (Exception) { }
            // Resets with change watching on, plugins loaded and includeAllStates off.
            ResetConfiguration(configFile, true, false, false);
            return Single;
        }

        public static void ResetConfiguration(string? configFile, bool watchForChanges, bool withoutPlugins)
        {
            NorneniaArchiveConnection.ResetConfiguration(configFile, watchForChanges, withoutPlugins, false, null, null);
        }

        public static void ResetConfiguration(string? configFile, bool watchForChanges, bool withoutPlugins, bool includeAllStates)
        {
            NorneniaArchiveConnection.ResetConfiguration(configFile, watchForChanges, withoutPlugins, includeAllStates, null, null);
        }

        public static void ResetConfiguration(string? configFile, bool watchForChanges, bool withoutPlugins, NorneniaDBConnection? connection, IDbTransaction? transaction)
        {
            NorneniaArchiveConnection.ResetConfiguration(configFile, watchForChanges, withoutPlugins, false, connection, transaction);
        }

        public static void ResetConfiguration(string? configFile, bool watchForChanges, bool withoutPlugins, bool includeAllStates, NorneniaDBConnection? connection, IDbTransaction? transaction)
        {
            NorneniaArchiveConnection.ResetConfiguration(configFile, watchForChanges, withoutPlugins, includeAllStates, connection, transaction);
        }

        /// <summary>
        /// Reset the configuration .
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public static void ResetConfiguration(string? configFile, bool watchForChanges, bool withoutPlugins, bool includeAllStates, DBContextLogger dbContextLogger)
        {
            // Throws when dbContextLogger is null or its Connection is null, before any reset
            // starts; the transaction is taken from the same logger.
            var connection = dbContextLogger?.Connection ?? throw new ArgumentNullException(nameof(dbContextLogger));
            NorneniaArchiveConnection.ResetConfiguration(configFile, watchForChanges, withoutPlugins, includeAllStates, connection, dbContextLogger!.Transaction);
        }
        #endregion ResetConfiguration()
        #endregion Configuration file related methods

        #region User related functions

        #region FindUserByName()

        /// <summary>
        /// User lookups forward to static members of NorneniaArchiveConnection and need no
        /// connection instance; the result may be null.
        /// </summary>
        public override PAUser? FindUserByName(string userName)
        {
            return NorneniaArchiveConnection.FindUserByName(userName);
        }
        #endregion FindUserByName()

        #region FindUserById()

        public override PAUser? FindUserById(int userId)
        {
            return NorneniaArchiveConnection.FindUserById(userId);
        }
        #endregion FindUserById()

        #region UserTableExists()

        public static bool UserTableExists()
        {
            return NorneniaArchiveConnection.UserTableExists();
        }
        #endregion UserTableExists()

        #endregion User related functions

        #region ConfigurationMergeFileToFile()

        /// <summary>
        /// Forwards to FixUpConfigFile with the target file first and the source file second.
        /// </summary>
        public static void ConfigurationMergeFileToFile(string intoExeFile, string fromExeFile)
        {
            NorneniaArchiveConnection.FixUpConfigFile(intoExeFile, fromExeFile);
        }
        #endregion ConfigurationMergeFileToFile()

        #region ConfigurationMergeConfigToConfig()

        /// <summary>
        /// Merges fromConfig into intoConfig through _SaveConfiguration, with the target first,
        /// matching the method name.
        /// </summary>
        public static void ConfigurationMergeConfigToConfig(System.Configuration.Configuration intoConfig, System.Configuration.Configuration fromConfig)
        {
            NorneniaArchiveConnection._SaveConfiguration(intoConfig, fromConfig);
        }
        #endregion ConfigurationMergeConfigToConfig()

        #region ConfigurationReadRegistry()
#pragma warning disable CA1822 // Mark members as static
        /// <summary>
        /// The true flag makes every call a compile error; the body only returns null.
        /// </summary>
        [Obsolete("Reading NORNENIA3 settings is not supported any more!", true)]
        public static NorneniaConfigSection? ConfigurationReadRegistry()
        {
            return null;
        }
#pragma warning restore CA1822 // Mark members as static
        #endregion ConfigurationReadRegistry()

        #region RestartPlugins()
        /// <summary>
        /// Only clears the plugin state held by NorneniaArchiveConnection through _ClearPlugins;
        /// nothing here loads plugins again.
        /// </summary>
        public static void RestartPlugins()
        {
            NorneniaArchiveConnection._ClearPlugins();
        }
        #endregion RestartPlugins()

        #region Content compare functions

        #region CompareDesc()

        /// <summary>
        /// Compares if two string dictionaries are the same. Keys are case sensitive
        /// </summary>
        /// <param name="d1">First dictionary to compare</param>
        /// <param name="d2">Second dictionary to compare</param>
        /// <returns>true if yes</returns>
        internal static bool CompareDesc(IDictionary<string, IDescValue> d1, IDictionary<string, IDescValue> d2)
        {
            // Equal counts plus every key of d1 being found in d2 means the key sets match, so d2
            // does not need a separate walk.
            var cnt = d1.Count;
            if (d2.Count != cnt)
                return false;

            foreach (var key in d1.Keys)
            {
                var ov1 = d1[key];
                if (!d2.TryGetValue(key, out var ov2))
                    return false;
                if (ov1.Type != ov2.Type)
                    return false;
                // Entries must agree on Type, Value and Changed. Values are compared with
                // IComparable.CompareTo when the first one supports it; other values must be the
                // same object, since != on object compares references. Two null values are equal,
                // but one null and one set are not. For example, two separately boxed 5s pass
                // through CompareTo and match, while two distinct arrays with equal items do not.
                if (ov1.Value != null && ov2.Value != null)
                {
                    if (ov1.Value is IComparable)
                    {
                        if (((IComparable)ov1.Value).CompareTo(ov2.Value) != 0)
                            return false;
                    }
                    else if (ov1.Value != ov2.Value)
                        return false;
                }
                else if (ov1.Value != null || ov2.Value != null)
                    return false;

                if (ov1.Changed != ov2.Changed)
                    return false;
            }
            return true;
        }
        #endregion CompareDesc()

        #region CompareConts()

        /// <summary>
        /// Compares if two lists of objects implementing IContent are the same.
        /// </summary>
        /// <param name="c1">First list to compare</param>
        /// <param name="c2">Second list to compare</param>
        /// <returns>true if yes</returns>
        public static bool CompareConts(IList<IContent> c1, IList<IContent> c2)
        {
            // Items are paired by index, so the same contents in a different order compare as
            // unequal.
            var cnt = c1.Count;
            if (c2.Count != cnt)
                return false;

            for (int i = 0; i < cnt; i++)
            {
                if (!CompareCont(c1[i], c2[i]))
                    return false;
            }
            return true;
        }
        #endregion CompareConts()

        #region CompareCont()

        /// <summary>
        /// Compares if two objects implementing IContent are the same.
        /// </summary>
        /// <param name="c1">First content to compare</param>
        /// <param name="c2">Second contennt to compare</param>
        /// <returns>true if yes</returns>
        public static bool CompareCont(IContent c1, IContent c2)
        {
            // Checks run from user properties to ConId, the file's HsmID, the whole file Id
            // through Equals, and then Version, returning at the first difference.
            if (!CompareDesc(c1.UserProps, c2.UserProps))
                return false;
            if (c1.ConId != c2.ConId)
                return false;
            if (c1.File.Id.HsmID != c2.File.Id.HsmID)
                return false;
            if (!c1.File.Id.Equals(c2.File.Id))
                return false;
            if (c1.Version != c2.Version)
                return false;
            return true;
        }
        #endregion CompareCont()

        #region CompareDoc()

        /// <summary>
        /// Compares if two IDocument are the same. Does not compare content files.
        /// </summary>
        /// <param name="d1">First document to compare</param>
        /// <param name="d2">Second document to compare</param>
        /// <returns>true if yes</returns>
        public static bool CompareDoc(IDocument d1, IDocument d2)
        {
            // Delegates with bCompareContent set to true, so the Contents lists are compared as
            // well.
            return CompareDoc(d1, d2, true);
        }

        /// <summary>
        /// Compares if two IDocument are the same. 
        /// </summary>
        /// <param name="d1">First document to compare</param>
        /// <param name="d2">Second document to compare</param>
        /// <param name="bCompareContent">if true &amp; document has content, compares also Content files</param>
        /// <returns>true if yes</returns>
        public static bool CompareDoc(IDocument d1, IDocument d2, bool bCompareContent)
        {
            // Only user properties and, when asked, contents take part; other document fields are
            // not compared.
            if (!CompareDesc(d1.UserProps, d2.UserProps))
                return false;
            if (bCompareContent)
                return CompareConts(d1.Contents, d2.Contents);
            else
                return true;
        }
        #endregion CompareDoc()

        #endregion Content compare functions

        #region Properties

        public static NorneniaArchiveAccessInt Single => s_single;

        #endregion Properties

        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {
            #region Local data

            /// <summary>
            /// 300000 milliseconds.
            /// </summary>
            const int LongOperationTimeout = 5 * 60 * 1000; // 5 minutes
            /// <summary>
            /// Both fields are static, so one ConfigItem map and one last loaded result serve every
            /// connection in the process.
            /// </summary>
            static IDictionary<int, ConfigItem>? s_configs = null;
            static NorneniaConfigLoadResult? s_lastConfig;

            const string ITEM_STATUS = "ITEM_STATUS";
            const string WEBDAVNAME = "WEBDAVNAME";
            const string DOCFILESIZE = "DOCFILESIZE";
            const string ACL_ID = "ACL_ID";
            const string ACL_ASSIGNMENT_TYPE = "ACL_ASSIGNMENT_TYPE";
            const string DOCSYSTYPE = "DOCSYSTYPE";

            /// <summary>
            /// Counter for disambiguating connection IDs. Used for logging purposes.
            /// </summary>
            static int s_nConnectionCounter = 0;

            /// <summary>
            /// Identity fields are fixed in the constructor; with a null PAUser, all of them stay
            /// empty, AccessMachine included.
            /// </summary>
            private readonly PAUser? PaUser;
            private readonly int UserId;
            private readonly string? UserName;
            private readonly string? AccessMachine;
            /// <summary>
            /// Tenant used by this connection: the configured one when location is 0, otherwise the
            /// location value itself.
            /// </summary>
            private readonly int NorneniaTenant;
            /// <summary>
            /// Set from noPlugins, so it is true for connections made through ConnectRaw.
            /// </summary>
            private bool RawMode;
            private HsmFileAccess ArchiveAccess;
            private Nornenia3FileAccess? Nornenia3Access;
            private NorneniaLocalStorageAccess? NorneniaLocalAccess;
            private NorneniaConfigLoadResult _config;
            private SortedList<short, LocalTransaction>? _localTransactions;
            private SortedList<short, LocalDbConnectionLogger>? _dbConnectionLoggers;
            #endregion Local data

            #region constructors

            internal NorneniaArchiveConnection(string userName, string? userMachine, int location, bool noPlugins) : this(userName, userMachine, location, noPlugins, 0, null)
            { }

            /// <summary>
            /// Steps run in a fixed order. The identity fields are set first; then the request is
            /// logged and passed to NorneniaUserConnection, and a true result throws
            /// NorneniaConnectionRefused. Only after that is the configuration loaded and the file
            /// access objects built from it, so a refused connection never loads configuration.
            /// </summary>
            internal NorneniaArchiveConnection(PAUser? paUser, string? userMachine, int location, bool noPlugins)
            {
                if (paUser == null)
                {
                    PaUser = null;
                    UserName = null;
                    UserId = 0;
                    AccessMachine = null;
                }
                else
                {
                    // The machine name is lowercased and falls back to this host's name; for
                    // example, "WS-01" becomes "ws-01". userMachine is ignored when paUser is
                    // null.
                    AccessMachine = (string.IsNullOrEmpty(userMachine)) ? Environment.MachineName.ToLower() : userMachine!.ToLower();
                    UserName = paUser.Name;
                    UserId = paUser.Id;
                    PaUser = paUser;
                }
                RawMode = noPlugins;
                c97b7c7fd22f323b66c62cfa0180ce662.InfoFormat("New connection request from user '{0}', machine '{1}', location {2}, no events: {3}", UserName, AccessMachine, location, noPlugins);
                if (c5c8690082be1a7616736cbb34cfaa3c7.NotifyUserConnection(this, SessionEventType.Connect))
                    throw new NorneniaConnectionRefused(this, UserName!, AccessMachine);
                // ArchiveAccess is built from this configuration's Hsm settings, status and log,
                // and AsciiFileNames is copied on the next line.
                _config = LoadConfiguration();
                ArchiveAccess = new HsmFileAccess(_config.Hsm, _config.HsmStatus, _config.NorneniaLog);
                ((HsmFileAccess)ArchiveAccess).AsciiFileNames = _config.AsciiFileNames;
                // A location of 0 means the configured tenant is used. Any other value replaces
                // it; for example, location 3 gives NorneniaTenant 3.
                NorneniaTenant = (location == 0) ? _config.NorneniaTenant : location;
                // Local storage access is created only when LocalRoot is set; otherwise
                // NorneniaLocalAccess stays null.
                if (!string.IsNullOrEmpty(_config.LocalRoot))
                    NorneniaLocalAccess = new NorneniaLocalStorageAccess(_config.LocalRoot);
            }
            #endregion constructors
        }
    }
}
