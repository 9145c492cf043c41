using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

using log4net;
using PAMSERVUTILLib;

namespace Nornenia.Archive.Config
{
	/// <summary>
	/// Description	:Configuration of archive unit in xml, and tables creation in DB
	/// </summary>
	public partial class UnitConfigurator : MarshalByRefObject
	{
		/// <summary>
		/// Set only by the constructors that look the archive up by id. It stays null after the
		/// parameterless constructor and after the constructors that take a Configuration.
		/// </summary>
		private NorneniaConfigSection.Archive m_objArchiveDesc;

		private System.Configuration.Configuration m_objConfiguration;
		private NorneniaArchiveInt.NorneniaArchive m_objArchive = null;

		private NorneniaConfigSection m_objNorneniaSection;

        /// <summary>
        /// Время действия блокировки на время конфигурирования архива
        /// </summary>
        private const int DEFAULT_LOCK_STEP = 900;
        /// <summary>
        /// Placeholders: {0} is the schema or owner that qualifies the table name, {1} is the
        /// column type for ARCUNITID and DTYTAB, and {2} is the column type for every other column.
        /// Format arguments must supply all three.
        /// </summary>
        private const string PAMDTABSQLFORMAT = "CREATE TABLE {0}.PAMDTAB\r\n" +
            "(\r\n  ARCUNITID      {1},\r\n  DTYTAB         {1},\r\n  DDTAB          {2},\r\n" +
            "  DCTAB          {2},\r\n  DCONEXTTAB     {2},\r\n" +
            "  DACITAB        {2},\r\n  DVERDTAB       {2},\r\n" +
            "  DVERCTAB       {2},\r\n  DVERCONEXTTAB  {2},\r\n" +
            "  DCONTYPETAB    {2}\r\n)";
        /// <summary>
        /// %ORA_SCHEME% is not a string.Format placeholder, so it is still in the text after {0} is
        /// filled and has to be replaced separately. The unique index allows at most one PAMDTAB
        /// row per ARCUNITID.
        /// </summary>
        private const string PAMDTABINDXSQL = "CREATE UNIQUE INDEX %ORA_SCHEME%PAMDTAB_ARCUNITID" +
            " on {0}.PAMDTAB (ARCUNITID)";

        /// <summary>
        /// ARCUNITID is the only NOT NULL column. Together with the unique index below, each unit
        /// id can be registered only once, and a duplicate id makes the insert fail.
        /// </summary>
        private const string PAMUNITSSQLFORMAT = "CREATE TABLE {0}.PAMUNITS" +
            "(\r\n" +
            "    ARCUNITID     {1} NOT NULL ,\r\n" +
            "    ARCUNITTABLE  {2} ,\r\n" +
            "    ARCUNITNAME   {2} ,\r\n" +
            "    ARCUNITDOCTABLE   {2} ,\r\n" +
            "    ARCUNITUSERTABLE  {2} ,\r\n" +
            "    ARCUNITGROUPTABLE {2} ,\r\n" +
            "    ARCUNITLOGTABLE   {2} ) ";
        /// <summary>
        /// Same %ORA_SCHEME% token as the PAMDTAB index; string.Format with {0} leaves it
        /// unchanged.
        /// </summary>
        private const string PAMUNITSINDXSQL = "CREATE UNIQUE INDEX %ORA_SCHEME%PAMUNITS_ARCUNITID" +
            " on {0}.PAMUNITS (ARCUNITID)";
        /// <summary>
        /// Each index entry is listed after the table it is built on (PAMDTAB, then
        /// PAMDTAB_ARCUNITID; PAMUNITS, then PAMUNITS_ARCUNITID), because an index cannot be
        /// created before its table. Keep that order when adding or moving entries.
        /// </summary>
        CreateDbObject[] m_arrDboInfo = new CreateDbObject []{
            /*
																ObjectList Table									*/
		    CreateDbObject.Standard(LangStringCompiled.Database, true),
		    /*																NOMENCLATORS */
		    CreateDbObject.Standard(LangStringCompiled.Nomenclator, false),
		    /*																CONTROL_PARAM  ALTER*/
		    CreateDbObject.Standard(LangStringCompiled.ControlParam, false),
		    /*																NOMEN_ATTR  */
		    CreateDbObject.Standard(LangStringCompiled.NomenAttr, false),
		    /*																ATTR_CODE_LIST  */
		    CreateDbObject.Standard(LangStringCompiled.AttrCodeList, false),
		    /*																PAMUNITS  */
		    CreateDbObject.Standard(LangStringCompiled.NorneniaUnits, false),
		    /*																PAMDOCS  */
		    CreateDbObject.Standard(LangStringCompiled.NorneniaDocs, false),
		    /*																PAMDTAB  */
		    CreateDbObject.Standard(LangStringCompiled.NorneniaDtab, false),
		    /*																DOCUMENTS   */
		    CreateDbObject.Standard(LangStringCompiled.Documents, false),
		    /*																OPERATIONS  */
		    CreateDbObject.Standard(LangStringCompiled.Operations, false),
		    /*																OPER_EXEC_LIST  */
		    CreateDbObject.Standard(LangStringCompiled.OperExecList, false),
		    /*																OPER_VAR  */
		    CreateDbObject.Standard(LangStringCompiled.OperVar, true),
		    /*																DOC_VAR */
		    CreateDbObject.Standard(LangStringCompiled.DocVar, false),
		    /*                                      USER2ROLE */
		    CreateDbObject.Standard(LangStringCompiled.User2Role, false),
		    /*                                      USERS */
		    CreateDbObject.Standard(LangStringCompiled.Users, false),
            /*                                      CREATE PAMDTAB AND INDEXES */
            CreateDbObject.Custom("CREATE PAMDTAB", false),
            /*                                      CREATE PAMDTAB_ARCUNITID index */
            CreateDbObject.Custom("CREATE PAMDTAB_ARCUNITID", false), 
            /*                                      CREATE PAMUNITS */
            CreateDbObject.Standard("CREATE PAMUNITS", true),
            /*                                      CREATE PAMUNITS_ARCUNITID index */
            CreateDbObject.Standard("CREATE PAMUNITS_ARCUNITID", false),
            CreateDbObject.Standard(LangStringCompiled.Hoveringreg, false),
             /*                                    UNLOAD_TVS */
            CreateDbObject.Standard(LangStringCompiled.UnloadTvs, false),
            /*                                      AUDIT_LOG */
            CreateDbObject.Standard(LangStringCompiled.AuditLog, false),
            CreateDbObject.Standard(LangStringCompiled.ExtraDbObject1, false),
            CreateDbObject.Standard(LangStringCompiled.ExtraDbObject2, false),
		};

        CreateDbObject[] m_arrExtraDboInfo = new CreateDbObject[]{
            CreateDbObject.Standard(LangStringCompiled.ExtraDbObject3, false),
            CreateDbObject.Standard(LangStringCompiled.ExtraDbObject4, false),
            CreateDbObject.Standard(LangStringCompiled.ExtraDbObject5, false),
            CreateDbObject.Standard(LangStringCompiled.ExtraDbObject6, false),
        };

        string m_strRequestId = LangStringCompiled.DbForEveryOutOfLine;

		CreateTableContainer[] m_arrTables  = new CreateTableContainer[]
		{
            // LISTDOCTABLE
			new CreateTableContainer(LangStringCompiled.TableListdoctable, LangStringCompiled.ListdoctableParam,
			LangStringCompiled.OldListdoctableParam),
            // CONTENTDOCTABLE
			new CreateTableContainer(LangStringCompiled.TableContentdoctable, LangStringCompiled.ContentdoctableParam,
			LangStringCompiled.OldContentdoctableParam),
            // CONEXTENDOCTABLE
			new CreateTableContainer(LangStringCompiled.TableConextendoctable, LangStringCompiled.ConextendoctableParam,
			LangStringCompiled.OldConextendoctableParam),
            // LISTADDOCTABLE
			new CreateTableContainer(LangStringCompiled.TableListadtable, LangStringCompiled.ListadtableParam,
			LangStringCompiled.OldListadtableParam),
            // DDVERTABLE
			new CreateTableContainer(LangStringCompiled.TableDdvertable, LangStringCompiled.DdvertableParam,
			LangStringCompiled.OldDdvertableParam),
            // DCVERTABLE
			new CreateTableContainer(LangStringCompiled.TableDcvertable, LangStringCompiled.DcvertableParam,
			LangStringCompiled.OldDcvertableParam),
            // DCONEXTVERTABLE
			new CreateTableContainer(LangStringCompiled.TableDconextvertable, LangStringCompiled.DconextvertableParam,
            LangStringCompiled.OldDconextvertableParam)
		};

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
			m_objNorneniaSection = norneniaSection;
			m_objConfiguration = configuration;

            m_objArchive = NorneniaArchiveInt.NorneniaArchive.GetArchive(m_objNorneniaSection,
                archiveId, optionalUnit, true, null);

            // Must run after GetArchive, because the connections are created for that archive
            // object.
            NorneniaArchiveAccessInt.NorneniaArchiveConnection.CreateConnections(m_objArchive, true);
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
			m_objNorneniaSection = norneniaSection;

			// The archive id is checked against the section before any connection is created, so
			// an unknown id throws without opening the database.
			m_objArchiveDesc = m_objNorneniaSection.archives.FindById(archiveId);

			if (m_objArchiveDesc == null)
				throw new Nornenia.NorneniaKeyNotFoundException(LangString.CreateOwnRes(LangStringCompiled.SectionArchives, archiveId));

            m_objArchive = NorneniaArchiveInt.NorneniaArchive.GetArchive(norneniaSection,
                archiveId, optionalUnit, true, null);

            // When connection and transaction are null (the defaults), only the archive and the
            // flag are meaningful. When they are given, the caller's connection and transaction
            // are handed on rather than new ones being used by this constructor.
            NorneniaArchiveAccessInt.NorneniaArchiveConnection.CreateConnections(m_objArchive, true,
                connection, transaction);
		}

		/// <summary>
		/// Initialization of UnitConfigurator with archive and unit id
		/// </summary>
		/// <param name="configFile">name of PAMSINIT.XML</param>
		/// <param name="archiveId">Identifier of archive loaded from the file</param>
		/// <param name="unitId">Identifier of unit loaded from the file</param>		
		void Init(string configFile, short archiveId, short unitId)
		{
			// OpenFile also fills m_objConfiguration through the out parameter. A null section
			// means the file could not give a usable configuration, so nothing else is
			// initialised.
			m_objNorneniaSection = NorneniaConfigSection.OpenFile(configFile, out m_objConfiguration);

			if (m_objNorneniaSection == null)
				throw new ConfigurationErrorsException(LangStringCompiled.PasamsinitXml);

			// Same lookup as in the section constructor. A missing archive id stops initialisation
			// before GetArchive is called.
			m_objArchiveDesc = m_objNorneniaSection.archives.FindById(archiveId);

			if (m_objArchiveDesc == null)
				throw new Nornenia.NorneniaKeyNotFoundException(null,
					LangString.CreateOwnRes(LangStringCompiled.SectionArchives, archiveId));

            m_objArchive = NorneniaArchiveInt.NorneniaArchive.GetArchive(m_objNorneniaSection,
                archiveId, unitId, true, null);

            NorneniaArchiveAccessInt.NorneniaArchiveConnection.CreateConnections(m_objArchive, true);
        }

        /// <summary>
        /// Only DbOracle gets the Oracle text; every other database type, including unknown ones,
        /// gets the SQL Server text.
        /// </summary>
        internal static string GetSchemaCreateSql(Nornenia.DB.DatabaseType dbType, string schemaName, string defSchemaName)
        {
            if (dbType == Nornenia.DB.DatabaseType.DbOracle)
                return string.Format(LangStringCompiled.SchemaCreateOracle, schemaName, defSchemaName);

            return string.Format(LangStringCompiled.SchemaCreateSqlServer, schemaName, defSchemaName);
        }

        /// <summary>
        /// Always returns a one-element array for either database type. Callers iterate the array,
        /// so more statements can be added without changing its signature.
        /// </summary>
        internal static string[] GetSchemaGrantSql(Nornenia.DB.DatabaseType dbType, string schemaName)
        {
            string sql;
            if (dbType == Nornenia.DB.DatabaseType.DbOracle)
            {
                sql = string.Format(LangStringCompiled.SchemaGrantOracle, schemaName);
                return new string[] { sql };
            }

            sql = string.Format(LangStringCompiled.SchemaGrantSqlServer, schemaName);
            return new string[] { sql };
        }

        static string m_schemaDBA_Create = LangStringCompiled.TableNamesCreatedInItsListofTableject;
        private static string[] SchemaDBA_Grants = new string[]
        {
            LangStringCompiled.GrantSelectFemEffdocumentReadTo,
            LangStringCompiled.GrantSelectOldMedocumentTo,
        };
        private static string[] SchemaDBA_CreateView = new string[]
        {
            LangStringCompiled.CreateOrReplaceForceViewFemEdocumentAs,
            LangStringCompiled.CreateOrReplaceForceViewOldMedocumentAs,
        };
        static string m_schemaDBA_Registration = LangStringCompiled.UpdateDpEffdocumentIdArcunittableFemXSetOXEffdocumentIdNameOResId;
        private static string[] SchemaDBA_PriviligeForView_Create = new string[]
        {
            LangStringCompiled.PriviligeForViewCreate1,
            LangStringCompiled.PriviligeForViewCreate2,
        };
        /// <summary>
        /// Holds the same text as the first entry of SchemaDBA_CreateView.
        /// </summary>
        private static string[] SchemaDBA_PriviligeForView_Grants = new string[]
        {
            LangStringCompiled.CreateOrReplaceForceViewFemEdocumentAs,
        };
        static string m_schemaTEST_Create = LangStringCompiled.CreateTableOOracleEffdocumentReadNologgingAs2;
        private static string[] SchemaTEST_Grants = new string[]
        {
            LangStringCompiled.UpdateEffdocumentSetForDaodatereg,
            LangStringCompiled.UpdateEffdocumentSetXEffdocumentRead4EforXEffdocumentRead4EFordaodatereg,
        };
        private static string[] SchemaTEST_Updates = new string[]
        {
            LangStringCompiled.UpdateEffdocumentSetXEffdocumentRead3EforXEffdocumentRead3EFordaodatereg,
            LangStringCompiled.UpdateEffdocumentSetXEffdocumentRead2EforXEffdocumentRead2EFordaodatereg,
        };
        static string m_schemaTEST_Function = LangStringCompiled.CreateOrReplaceFunction;
    }
}
