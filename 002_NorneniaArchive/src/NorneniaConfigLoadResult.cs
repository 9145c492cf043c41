using System.Collections.Generic;
using System.Configuration;
using log4net;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive
{
    /// <summary>
    /// The values a session takes from the loaded archive section.
    /// </summary>
    public class NorneniaConfigLoadResult
    {
        public NorneniaConfigSection Section;
        public string FilePath;
        public string Hsm;
        public bool HsmStatus;
        public ILog NorneniaLog;
        public bool AsciiFileNames;
        public int NorneniaTenant;
        public string LocalRoot;

        public NorneniaConfigLoadResult(NorneniaConfigSection section, string filePath, ILog log)
        {
            Section = section;
            FilePath = filePath;
            NorneniaLog = log;
            Hsm = section.Hsm;
            HsmStatus = section.HsmStatus;
            AsciiFileNames = section.AsciiFileNames;
            NorneniaTenant = section.LocationID;
            LocalRoot = section.LocalRoot;
        }

        /// <summary>
        /// The database of one archive; sessions share connections of the same GroupId.
        /// </summary>
        public class Connection
        {
            public short GroupId;
            public NorneniaConfigSection.Archive Archive;

            public NorneniaDBConnection CreateConnection() => new NorneniaDBConnection(Archive.MakeConnectionString(), Archive.dbType);

            public override string ToString() => $"Connection {GroupId} ({Archive?.name})";

            public class TransactionInfo
            {
            }
        }
    }

    public sealed partial class NorneniaArchiveAccessInt
    {
        /// <summary>
        /// The loaded configuration as the plugin and cache code sees it: the hash of each
        /// archive's settings and the key that tells whether the plugins must be reloaded.
        /// </summary>
        internal class ArchiveServerConfig : NorneniaConfigLoadResult
        {
            internal readonly Dictionary<int, string> _HashCode = new Dictionary<int, string>();
            internal readonly short _ActiveConfig;

            ArchiveServerConfig(NorneniaConfigSection section, string filePath, ILog log) : base(section, filePath, log)
            {
                _ActiveConfig = section.defaultArchive;
                foreach (NorneniaConfigSection.Archive archive in section.archives)
                    _HashCode[archive.id] = archive.MakeConnectionString() + "|" + archive.dbType + "|" + archive.dbScheme;
            }

            internal static ArchiveServerConfig _Create(NorneniaConfigSection section, bool trace, ILog log)
            {
                return new ArchiveServerConfig(section, null, log);
            }

            internal string ConfigHashCode => Section.GetConfigHash();

            internal NorneniaConfigSection.Archive ActiveArchive => Section.archives.FindById(_ActiveConfig)
                ?? throw new ConfigurationErrorsException($"Archive {_ActiveConfig} (defaultArchive) is not defined in section '{NorneniaConfigSection.SectionName}'.");

            internal ConfigurationKey GetConfigurationKey() => new ConfigurationKey(ActiveArchive, _HashCode[_ActiveConfig]);

            /// <summary>
            /// Names the database of the active archive; two keys are equal when its settings are.
            /// </summary>
            internal class ConfigurationKey
            {
                readonly NorneniaConfigSection.Archive _archive;
                readonly string _hash;

                internal ConfigurationKey(NorneniaConfigSection.Archive archive, string hash)
                {
                    _archive = archive;
                    _hash = hash;
                }

                public string SqlConnection => _archive.MakeConnectionString();

                public bool IsEqual(ConfigurationKey other) => other != null && other._hash == _hash;

                public NorneniaDBConnection CreateDBConnection() => new NorneniaDBConnection(SqlConnection, _archive.dbType);

                public DBConnectionLogger CreateDBConnectionLogger(SetupType setupType, ConfigurationKey schemeKey)
                {
                    return ConnectDBLogger(setupType.ToString(), SqlConnection, _archive.dbType, schemeKey._archive.dbScheme);
                }
            }
        }
    }
}

namespace Nornenia.DB
{
    /// <summary>
    /// The kind of setup a logging connection records its scripts for.
    /// </summary>
    public enum SetupType
    {
        Install,
    }
}
