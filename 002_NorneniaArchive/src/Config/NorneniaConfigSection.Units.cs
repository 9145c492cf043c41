using System.Configuration;

namespace Nornenia.Archive
{
	/// <summary>The members of the section that the archive-unit configuration (UnitConfigurator) reads and edits.</summary>
	public partial class NorneniaConfigSection
	{
		/// <summary>Units also get the info rows that Nornenia 3 clients read.</summary>
		[ConfigurationProperty("Nornenia3Compatible", DefaultValue = false)]
		public bool Nornenia3Compatible { get => (bool)this["Nornenia3Compatible"]; set => this["Nornenia3Compatible"] = value; }

		/// <summary>The section of a configuration file; null when the file has none.</summary>
		public static NorneniaConfigSection OpenFile(string fileName, out System.Configuration.Configuration configuration)
		{
			configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = fileName }, ConfigurationUserLevel.None);
			return configuration.GetSection(SectionName) as NorneniaConfigSection;
		}

		public partial class Archive
		{
			public partial class UnitCollection
			{
				public bool RemoveById(short id) => FindById(id) != null && Remove(id);
			}

			public partial class Unit
			{
				[ConfigurationProperty("hsmSchemeForCont", DefaultValue = 0)]
				public int hsmSchemeForCont { get => (int)this["hsmSchemeForCont"]; set => this["hsmSchemeForCont"] = value; }

				[ConfigurationProperty("hsmSchemeForExt", DefaultValue = 0)]
				public int hsmSchemeForExt { get => (int)this["hsmSchemeForExt"]; set => this["hsmSchemeForExt"] = value; }

				[ConfigurationProperty("hsmSchemeForTemp", DefaultValue = 0)]
				public int hsmSchemeForTemp { get => (int)this["hsmSchemeForTemp"]; set => this["hsmSchemeForTemp"] = value; }

				[ConfigurationProperty("fileStorageType", DefaultValue = StorageType.HybridStore)]
				public StorageType FileStorageType { get => (StorageType)this["fileStorageType"]; set => this["fileStorageType"] = value; }

				[ConfigurationProperty("status", DefaultValue = default(ComponentStatus))]
				public ComponentStatus Status { get => (ComponentStatus)this["status"]; set => this["status"] = value; }

				/// <summary>The unit's reads, check-outs/ins, purges and client events go to the audit log (Nornenia.Audit).</summary>
				[ConfigurationProperty("audit", DefaultValue = false)]
				public bool audit { get => (bool)this["audit"]; set => this["audit"] = value; }

				/// <summary>No definition (null) is kept as an empty element.</summary>
				[ConfigurationProperty("retentionTimes")]
				public RetentionDefinition RetentionTimes { get => (RetentionDefinition)this["retentionTimes"]; set => this["retentionTimes"] = value ?? new RetentionDefinition(); }
			}
		}
	}
}
