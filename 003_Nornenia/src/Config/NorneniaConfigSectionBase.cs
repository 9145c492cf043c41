using System;
using System.Configuration;

namespace Nornenia.Config
{
    /// <summary>
    /// Base class for a Configuration Section handler.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Inherit from this type to define your configuration file section handler.
    /// When you create configuration section handlers you can easily create a hierarchy structure to follow your configuration file.
    /// </para>
    /// <para>
    /// A configuration section must be placed in one of the allowed locations in the configuration file.
    /// </para>
    /// </remarks>
    [Serializable()]
    public abstract class NorneniaConfigSectionBase : ConfigurationSection
    {
        /// <summary>
        /// The last hash computed. It is returned when reading the raw XML fails.
        /// </summary>
        private string oldConfigHash;

        protected NorneniaConfigSectionBase()
        {
        }

        [ConfigurationProperty("ExternalFile", IsRequired=false)]
        public string ExternalFile
        {
            get { return (string) this["ExternalFile"]; }
            set { this["ExternalFile"] = value; }
        }

        public static string GetSectionName(Type type)
        {
            return NorneniaConfigSectionName.GetSectionNameForClass(type);
        }

        /// <summary>
        /// Hashes the raw section XML as UTF-16 bytes, so unchanged settings give the same value
        /// from call to call. Callers detect edits by comparing successive results.
        /// </summary>
        public string GetConfigHash()
        {
            String hash = null;

            try
            {
                string SectionRawContent = this.SectionInformation.GetRawXml();
                // When no raw XML is available, null is returned and also stored as the last hash.
                if (SectionRawContent != null)
                {
                    hash = Archive.Md5Value.CreateMD5(System.Text.Encoding.Unicode.GetBytes(SectionRawContent)).AsString;
                }
                oldConfigHash = hash;
                return hash;
            }
            catch (ConfigurationErrorsException)
            {
                // A read error returns the previous hash, so the failure does not look like a
                // change in settings.
                return oldConfigHash;
            }
        }

        public abstract void Clean();
    }
}
