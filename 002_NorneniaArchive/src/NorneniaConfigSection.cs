/*
 * Reads the "archive" configuration section: top-level attributes with their defaults, and a
 * collection of archives keyed by short id. Each archive holds its database settings and its own
 * keyed collection of units. MergeConfig copies one section into another by writing the source out
 * as section XML and reading that XML back into the target. The FindById lookups return null on a
 * miss and leave the error to their callers, as ArchiveServerConfig.ActiveArchive does.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using Nornenia.Config;
using Nornenia.DB;

namespace Nornenia.Archive
{
    /// <summary>
    /// The archive server's configuration section: its archives (each with its database) and
    /// units, the default archive, the location (tenant), the HSM store and the local storage root.
    /// </summary>
    [NorneniaConfigSectionName(SectionName)]
    public partial class NorneniaConfigSection : NorneniaConfigSectionBase
    {
        public const string SectionName = "archive";

        /// <summary>
        /// Defaults to 1. ArchiveServerConfig uses this value to pick the active archive, and it
        /// throws if no archive with this id is defined.
        /// </summary>
        [ConfigurationProperty("defaultArchive", DefaultValue = (short)1)]
        public short defaultArchive { get => (short)this["defaultArchive"]; set => this["defaultArchive"] = value; }

        /// <summary>
        /// Copied into NorneniaConfigLoadResult.NorneniaTenant, so sessions see it under that name.
        /// </summary>
        [ConfigurationProperty("LocationID", DefaultValue = 0)]
        public int LocationID { get => (int)this["LocationID"]; set => this["LocationID"] = value; }

        [ConfigurationProperty("hsm", DefaultValue = "")]
        public string Hsm { get => (string)this["hsm"]; set => this["hsm"] = value; }

        [ConfigurationProperty("hsmStatus", DefaultValue = false)]
        public bool HsmStatus { get => (bool)this["hsmStatus"]; set => this["hsmStatus"] = value; }

        [ConfigurationProperty("localRoot", DefaultValue = "")]
        public string LocalRoot { get => (string)this["localRoot"]; set => this["localRoot"] = value; }

        [ConfigurationProperty("asciiFileNames", DefaultValue = false)]
        public bool AsciiFileNames { get => (bool)this["asciiFileNames"]; set => this["asciiFileNames"] = value; }

        [ConfigurationProperty("writable", DefaultValue = true)]
        public bool Writable { get => (bool)this["writable"]; set => this["writable"] = value; }

        [ConfigurationProperty("shelveLocation", DefaultValue = "")]
        public string ShelveLocation { get => (string)this["shelveLocation"]; set => this["shelveLocation"] = value; }

        [ConfigurationProperty("archives")]
        public ArchiveCollection archives => (ArchiveCollection)this["archives"];

        /// <summary>
        /// Writes every setting of <paramref name="from"/> into <paramref name="into"/>; what only
        /// <paramref name="into"/> holds stays.
        /// </summary>
        public static void MergeConfig(NorneniaConfigSection from, NorneniaConfigSection into)
        {
            // The section is serialized under the name "archive" and read back through
            // DeserializeSection. The target is therefore filled by the same attribute parsing
            // that a configuration file goes through, and the two sections stay separate objects.
            var xml = from.SerializeSection(null, SectionName, ConfigurationSaveMode.Modified);
            using (var reader = XmlReader.Create(new StringReader(xml)))
                into.DeserializeSection(reader);
        }

        /// <summary>
        /// The override does nothing, so no setting of this section is reset or removed when Clean
        /// is called.
        /// </summary>
        public override void Clean()
        {
        }

        public class ArchiveCollection : ConfigurationElementCollection<Archive>
        {
            /// <summary>
            /// A linear search that returns the first archive whose id matches, or null when none
            /// does. ActiveArchive turns that null into a ConfigurationErrorsException.
            /// </summary>
            public Archive FindById(short id) => this.FirstOrDefault(a => a.id == id);
        }

        public partial class Archive : ConfigurationElementForCollection
        {
            public enum StorageType { HybridStore }

            /// <summary>
            /// The id is required and is the element key that GetElementKey returns. It is also the
            /// key of ArchiveServerConfig._HashCode.
            /// </summary>
            [ConfigurationProperty("id", IsRequired = true, IsKey = true)]
            public short id { get => (short)this["id"]; set => this["id"] = value; }

            [ConfigurationProperty("name", DefaultValue = "")]
            public string name { get => (string)this["name"]; set => this["name"] = value; }

            /// <summary>
            /// When the attribute is absent, the archive is treated as an ORACLE database.
            /// </summary>
            [ConfigurationProperty("dbType", DefaultValue = DatabaseType.ORACLE)]
            public DatabaseType dbType { get => (DatabaseType)this["dbType"]; set => this["dbType"] = value; }

            [ConfigurationProperty("connectionString", DefaultValue = "")]
            public string connectionString { get => (string)this["connectionString"]; set => this["connectionString"] = value; }

            /// <summary>
            /// Schema that holds the archive's tables; empty for the connection's own schema.
            /// </summary>
            [ConfigurationProperty("dbScheme", DefaultValue = "")]
            public string dbScheme { get => (string)this["dbScheme"]; set => this["dbScheme"] = value; }

            [ConfigurationProperty("TenantId", DefaultValue = 0)]
            public int TenantId { get => (int)this["TenantId"]; set => this["TenantId"] = value; }

            [ConfigurationProperty("units")]
            public UnitCollection units => (UnitCollection)this["units"];

            /// <summary>
            /// Returns connectionString unchanged. ArchiveServerConfig joins it with dbType and
            /// dbScheme into a hash, so a change to any of the three gives an unequal
            /// ConfigurationKey.
            /// </summary>
            public string MakeConnectionString() => connectionString;

            /// <summary>
            /// Returns the boxed short id, so the collection identifies archives by id and not by
            /// name.
            /// </summary>
            public override object GetElementKey() => id;

            public partial class UnitCollection : ConfigurationElementCollection<Unit>
            {
                /// <summary>
                /// Searches only this archive's own unit collection and returns null when no unit
                /// has the id.
                /// </summary>
                public Unit FindById(short id) => this.FirstOrDefault(u => u.id == id);
            }

            public partial class Unit : ConfigurationElementForCollection
            {
                [ConfigurationProperty("id", IsRequired = true, IsKey = true)]
                public short id { get => (short)this["id"]; set => this["id"] = value; }

                [ConfigurationProperty("name", DefaultValue = "")]
                public string name { get => (string)this["name"]; set => this["name"] = value; }

                /// <summary>
                /// Units are keyed by their id within the collection that holds them.
                /// </summary>
                public override object GetElementKey() => id;
            }
        }
    }
}
