using System;
using System.Configuration;
using Nornenia.Config;

namespace Nornenia.SAP
{
    /// <summary>
    /// The settings of the SAP web service (section "sap" of its Web.config). Inside Nornenia.SAP this name
    /// stands for these settings, not for the archive's section of the same name.
    /// </summary>
    [NorneniaConfigSectionName("sap")]
    public class NorneniaConfigSection : NorneniaConfigSectionBase
    {
        /// <summary>Password of EncryptUrl; empty leaves URLs as they are.</summary>
        [ConfigurationProperty("UrlEncryptionPassword", DefaultValue = "")]
        public string UrlEncryptionPassword { get { return (string)this["UrlEncryptionPassword"]; } }

        [ConfigurationProperty("UnifyWcfUrl", DefaultValue = "")]
        public string UnifyWcfUrl { get { return (string)this["UnifyWcfUrl"]; } }

        [ConfigurationProperty("WcfUser", DefaultValue = "")]
        public string WcfUser { get { return (string)this["WcfUser"]; } }

        [ConfigurationProperty("WcfPass", DefaultValue = "")]
        public string WcfPass { get { return (string)this["WcfPass"]; } }

        [ConfigurationProperty("WcfTrace", DefaultValue = false)]
        public bool WcfTrace { get { return (bool)this["WcfTrace"]; } }

        /// <summary>Start user of a workflow when SAP names none.</summary>
        [ConfigurationProperty("WfUser", DefaultValue = "")]
        public string WfUser { get { return (string)this["WfUser"]; } }

        /// <summary>Folder that UpdateDocs saves changes into when it is given a file (relative to the service's folder).</summary>
        [ConfigurationProperty("UpdatesFolder", DefaultValue = "App_Data")]
        public string UpdatesFolder { get { return (string)this["UpdatesFolder"]; } }

        [ConfigurationProperty("Repositories")]
        public RepositoryCollection Repositories { get { return (RepositoryCollection)this["Repositories"]; } }

        public override void Clean()
        {
        }

        /// <summary>
        /// A SAP content repository: the archive unit that holds its documents.
        /// </summary>
        public class Repository : ConfigurationElementForCollection
        {
            [ConfigurationProperty("Name", IsRequired = true, IsKey = true)]
            public string Name { get { return (string)this["Name"]; } }

            [ConfigurationProperty("ArchId", IsRequired = true)]
            public short ArchId { get { return (short)this["ArchId"]; } }

            [ConfigurationProperty("UnitId", IsRequired = true)]
            public short UnitId { get { return (short)this["UnitId"]; } }

            /// <summary>Joins several SAP values of one property into one text.</summary>
            [ConfigurationProperty("Separator", DefaultValue = ";")]
            public string Separator { get { return (string)this["Separator"]; } }

            /// <summary>Column whose date GetNewDocs reports instead of DOCCREATIONDATE, when set.</summary>
            [ConfigurationProperty("UseAsDocumentDate", DefaultValue = "")]
            public string UseAsDocumentDate { get { return (string)this["UseAsDocumentDate"]; } }

            public override object GetElementKey()
            {
                return Name;
            }
        }

        public class RepositoryCollection : ConfigurationElementCollection<Repository>
        {
            /// <summary>
            /// The repository of that name, case ignored; throws KeyNotFoundException if none is configured.
            /// </summary>
            public Repository GetRepository(string name)
            {
                foreach (Repository repository in this)
                    if (string.Equals(repository.Name, name, StringComparison.InvariantCultureIgnoreCase))
                        return repository;
                throw new System.Collections.Generic.KeyNotFoundException(string.Format("The repository '{0}' is not configured.", name));
            }
        }
    }
}
