using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

using log4net;

namespace Nornenia.Archive.Config
{
	/// <summary>
	/// Description	:Configuration of archive unit in xml, and tables creation in DB
	/// </summary>
	public partial class UnitConfigurator : MarshalByRefObject
	{
		/// <summary>
		/// The archive that the constructors look up by id. It stays null after the parameterless constructor.
		/// </summary>
		private NorneniaConfigSection.Archive m_ArchiveConfig;

		private System.Configuration.Configuration m_CurrentConfig;

		private NorneniaConfigSection m_GlobalConfig;


		/// <summary>
		/// Leaves every field null, so no archive or connection is available until one is assigned.
		/// </summary>
		public UnitConfigurator()
		{
		}
	
		/// <summary>
		/// Initialization of UnitConfigurator with archive id
		/// </summary>
		/// <param name="configFile">name of PAMSINIT.XML</param>
		/// <param name="archiveId">Identifier of archive loaded from the file</param>
		public UnitConfigurator(string configFile, short archiveId)
		{
			// A unit id of 0 is passed when the caller names no unit.
			Init(configFile, archiveId, 0);
		}

		/// <summary>
		/// Initialization of UnitConfigurator with archive and unit id
		/// </summary>
		/// <param name="configFile">name of PAMSINIT.XML</param>
		/// <param name="archiveId">Identifier of archive loaded from the file</param>
		/// <param name="unitId">Identifier of unit loaded from the file</param>		
		public UnitConfigurator(string configFile, short archiveId, short unitId)
		{
			Init(configFile, archiveId, unitId);
		}

		/// <summary>
		/// Initialization of UnitConfigurator with archive and unit id
		/// </summary>
		/// <param name="norneniaSection">loaded configuration section</param>
		/// <param name="configuration">configuration the section belongs to</param>
		/// <param name="archiveId">Identifier of archive loaded from the section</param>
		/// <param name="optionalUnit">Identifier of unit loaded from the section</param>		
		public UnitConfigurator(NorneniaConfigSection norneniaSection, System.Configuration.Configuration configuration,
			short archiveId, short optionalUnit)
		{
			// Uses the caller's section and configuration as they are; no file is opened here.
			m_GlobalConfig = norneniaSection;
			m_CurrentConfig = configuration;

			m_ArchiveConfig = m_GlobalConfig.archives.FindById(archiveId);

			// The databases of the section's archives, with the tables of their units.
			m_DBAccessRegistry = new DBAccessRegistry(m_GlobalConfig);
		}

        /// <summary>
        /// Initialization of UnitConfigurator with archive id
        /// </summary>
        /// <param name="norneniaSection">loaded configuration section</param>
        /// <param name="configuration">configuration the section belongs to</param>
        /// <param name="archiveId">Identifier of archive loaded from the section</param>
        public UnitConfigurator(NorneniaConfigSection norneniaSection, System.Configuration.Configuration configuration,
            short archiveId)
            : this(norneniaSection, configuration, archiveId, 0)
        {
        }

		/// <summary>
		/// Initialization of UnitConfigurator with archive and unit id
		/// </summary>
		/// <param name="norneniaSection">loaded configuration section</param>
		/// <param name="archiveId">Identifier of archive loaded from the section</param>
		/// <param name="connection">existing connection to use</param>
		/// <param name="transaction">existing transaction to use</param>
		/// <param name="optionalUnit">Identifier of unit loaded from the section</param>		
		internal UnitConfigurator(NorneniaConfigSection norneniaSection,
			short archiveId,
			Nornenia.DB.DBAccess.NorneniaDBConnection connection = null,
			IDbTransaction transaction = null, short optionalUnit = 0)
		{
			m_GlobalConfig = norneniaSection;

			// The archive id is checked against the section before any connection is created, so
			// an unknown id throws without opening the database.
			m_ArchiveConfig = m_GlobalConfig.archives.FindById(archiveId);

			if (m_ArchiveConfig == null)
				throw new Nornenia.NorneniaKeyNotFoundException(LangString.CreateOwnRes(LangStringCompiled.SectionArchives, archiveId));

			m_DBAccessRegistry = new DBAccessRegistry(norneniaSection);
		}

		/// <summary>
		/// Initialization of UnitConfigurator with archive and unit id
		/// </summary>
		/// <param name="configFile">name of PAMSINIT.XML</param>
		/// <param name="archiveId">Identifier of archive loaded from the file</param>
		/// <param name="unitId">Identifier of unit loaded from the file</param>		
		void Init(string configFile, short archiveId, short unitId)
		{
			// OpenFile also fills m_CurrentConfig through the out parameter. A null section
			// means the file could not give a usable configuration, so nothing else is
			// initialised.
			m_GlobalConfig = NorneniaConfigSection.OpenFile(configFile, out m_CurrentConfig);

			if (m_GlobalConfig == null)
				throw new ConfigurationErrorsException(LangStringCompiled.PasamsinitXml);

			// Same lookup as in the section constructor. A missing archive id stops initialisation
			// before GetArchive is called.
			m_ArchiveConfig = m_GlobalConfig.archives.FindById(archiveId);

			if (m_ArchiveConfig == null)
				throw new Nornenia.NorneniaKeyNotFoundException(null,
					LangString.CreateOwnRes(LangStringCompiled.SectionArchives, archiveId));

			m_DBAccessRegistry = new DBAccessRegistry(m_GlobalConfig);
        }

    }
}
