/*
 * Holds the fixed names and DDL text behind an archive unit: the registry tables, the create
 * scripts of a unit's description, content, extension and info tables with their versioned
 * variants, and the feature columns and index statements added to them. Table scripts take the
 * table name as {0}; the unit scripts append the features' column definitions at {1}, while the
 * index statements use {1} for the table name without schema. RES, LangStringCompiled and
 * CollationItem supply message texts, display names of column types, foreign-key name formats and
 * the rows of a unit's info table.
 */
using System.Collections.Generic;
using Nornenia.DB;

namespace Nornenia.Archive.Config
{
	/// <summary>
	/// Names and table scripts of the archive units: the unit registry, the seven tables of a unit (Oracle text;
	/// UnitConfigurator.ReplaceSQL turns it into SQL Server text) and the columns of the unit features.
	/// </summary>
	internal static class Constant
	{
		public const string DefaultUnitName = "Default";
		/// <summary>{0} is the tenant id.</summary>
		public const string DefaultTablePrefix = "data{0}";

		// The unit registry: one row per unit (ARCHIVE_UNITS) and its tables (ARCHIVE_UNITS_TYPES).
		public const string UnitTableName = "ARCHIVE_UNITS";
		/// <summary>
		/// Alias constants hold the same strings as the names they are set from, so
		/// ArchiveUnitsTable and UnitTableName, or ArchiveUnits_UnitId and UnitTableUnitId, can be
		/// used interchangeably.
		/// </summary>
		public const string ArchiveUnitsTable = UnitTableName;
		public const string UnitTableIdField = "ID";
		public const string UnitTableUnitId = "UNIT_ID";
		public const string ArchiveUnits_UnitId = UnitTableUnitId;
		public const string UnitTableName_Name = "UNIT_NAME";
		public const string ArchiveUnits_UnitName = UnitTableName_Name;
		public const string ArchiveUnits_CollationTable = "COLLATION_TABLE";
		/// <summary>
		/// CollationAuditTable and ArchiveUnitsTypesTable are both TableNames.RegistryTable, so
		/// both address one table, whose script is the RegistryTable entry of TableScripts.
		/// </summary>
		public const string CollationAuditTable = TableNames.RegistryTable;
		public const string ArchiveUnitsTypesTable = TableNames.RegistryTable;
		public const string CollationAuditTable_RecID = "RECID";
		/// <summary>
		/// AUD_TIMESTAMP has DEFAULT SYSDATE in the registry script, so the database fills it when
		/// an insert leaves it out.
		/// </summary>
		public const string CollationAuditTable_AUD_TIMESTAMP = "AUD_TIMESTAMP";
		public const string ArchiveUnitsTypes_ArchiveType = "ARCHIVE_TYPE";
		/// <summary>
		/// Base names of the registry columns that hold, per unit, the name of each of its tables;
		/// they match the columns of the RegistryTable script one to one.
		/// </summary>
		public const string ArchiveUnitsTypes_Info_AUDESC_Base_Name = "DESCRIPTION";
		public const string ArchiveUnitsTypes_Info_AUCONT_Base_Name = "CONTENT";
		public const string ArchiveUnitsTypes_Info_AUEXT_Base_Name = "EXTENSION";
		public const string ArchiveUnitsTypes_Info_AUINFO_Base_Name = "INFO";
		public const string ArchiveUnitsTypes_Info_AUDESCV_Base_Name = "DESCRIPTION_V";
		public const string ArchiveUnitsTypes_Info_AUCONTV_Base_Name = "CONTENT_V";
		public const string ArchiveUnitsTypes_Info_AUEXTV_Base_Name = "EXTENSION_V";

		/// <summary>Scripts of the tables that CreateTable makes when they are missing: {0} is the table name.</summary>
		public static readonly Dictionary<string, string> TableScripts = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
		{
			{ UnitTableName, "CREATE TABLE {0} (UNIT_ID NUMBER(5) NOT NULL, UNIT_NAME VARCHAR2(100) NOT NULL, COLLATION_TABLE VARCHAR2(200), PRIMARY KEY (UNIT_ID))" },
			{ TableNames.RegistryTable, "CREATE TABLE {0} (UNIT_ID NUMBER(5) NOT NULL, ARCHIVE_TYPE NUMBER(5), DESCRIPTION VARCHAR2(200), CONTENT VARCHAR2(200), EXTENSION VARCHAR2(200), INFO VARCHAR2(200), DESCRIPTION_V VARCHAR2(200), CONTENT_V VARCHAR2(200), EXTENSION_V VARCHAR2(200), AUD_TIMESTAMP DATE DEFAULT SYSDATE, PRIMARY KEY (UNIT_ID))" },
			{ "audit_formats", "CREATE TABLE {0} (id NUMBER(10) NOT NULL, unit_id NUMBER(5) NOT NULL, format VARCHAR2(2000))" },
			{ "audit_adv_formats", "CREATE TABLE {0} (id NUMBER(10) NOT NULL, unit_id NUMBER(5) NOT NULL, format VARCHAR2(2000))" },
		};

		// The tables of a unit. {0} is the table name, {1} the column definitions of the unit's features (", NAME TYPE").
		public const string DescColumns = "DOCID VARCHAR2(28) NOT NULL, DOCVER NUMBER(10) DEFAULT 1 NOT NULL, DOCCREATORID NUMBER(10), DOCCREATORNAME VARCHAR2(100), DOCCREATIONDATE DATE, " +
			"DOCLASTMODIFIEDDATE DATE, DOCLASTMODIFIEDID NUMBER(10), DOCLASTMODIFIEDNAME VARCHAR2(100), DOCLASTMODIFIEDMACHINE VARCHAR2(100), DOCCHECKOUT NUMBER(5), " +
			"DOCCHECKOUTNAME VARCHAR2(100), DOCCHECKOUTMACHINE VARCHAR2(100), DOCRETENTIONDATE DATE, DOCRETENTIONMONTHS NUMBER(10), DOCCONTENTCOUNT NUMBER(10), DOCDELETED NUMBER(5), DOCEXTEXISTS NUMBER(1)";
		/// <summary>
		/// A content row carries its own CON_ID and its document's DOCID; FILE_ID and FILE_SIZE are
		/// NUMBER(19), wide enough for any 64-bit integer.
		/// </summary>
		public const string ContColumns = "CON_ID VARCHAR2(28) NOT NULL, DOCID VARCHAR2(28) NOT NULL, DOCVER NUMBER(10), CONVER NUMBER(10) DEFAULT 1 NOT NULL, CONORDER NUMBER(10), CONTYPE NUMBER(5), COLDFORM NUMBER(10), " +
			"FILE_ID NUMBER(19), FILE_NAME VARCHAR2(260), FILE_SIZE NUMBER(19), CONCREATORID NUMBER(10), CONCREATORNAME VARCHAR2(100), CONCREATIONDATE DATE, " +
			"CONLASTMODIFIEDDATE DATE, CONLASTMODIFIEDID NUMBER(10), CONLASTMODIFIEDNAME VARCHAR2(100), CONLASTMODIFIEDMACHINE VARCHAR2(100), LASTDOCVER NUMBER(10)";
		/// <summary>
		/// EXTID is the only required id here; CON_ID and DOCID may be null, so an extension row
		/// can belong to a content, a document or neither.
		/// </summary>
		public const string ExtColumns = "EXTID VARCHAR2(28) NOT NULL, CON_ID VARCHAR2(28), DOCID VARCHAR2(28), DOCVER NUMBER(10), EXTVER NUMBER(10) DEFAULT 1 NOT NULL, EXTTYPE NUMBER(5), EXTSIZE NUMBER(19), " +
			"FILE_ID NUMBER(19), FILE_NAME VARCHAR2(260), EXTCREATEDATE DATE, EXTLASTMODIFIEDDATE DATE, EXTLASTMODIFIEDID NUMBER(10), EXTLASTMODIFIEDNAME VARCHAR2(100), EXTLASTMODIFIEDMACHINE VARCHAR2(100), LASTDOCVER NUMBER(10)";
		/// <summary>
		/// Example: with {0} = T and {1} = ", SAPMANDANT VARCHAR2(3)" the script ends "DOCEXTEXISTS
		/// NUMBER(1), SAPMANDANT VARCHAR2(3), PRIMARY KEY (DOCID))"; an empty {1} also gives valid
		/// DDL, since the column list then ends at DOCEXTEXISTS.
		/// </summary>
		public const string ScriptTemplate_AUDESC_Tables_create = "CREATE TABLE {0} (" + DescColumns + "{1}, PRIMARY KEY (DOCID))";
		/// <summary>
		/// The versioned variants share the columns but key on id plus version, so one document,
		/// content or extension can hold one row per version.
		/// </summary>
		public const string ScriptTemplate_AUDESCV_Tables_create = "CREATE TABLE {0} (" + DescColumns + "{1}, PRIMARY KEY (DOCID, DOCVER))";
		public const string ScriptTemplate_AUCONT_Tables_create = "CREATE TABLE {0} (" + ContColumns + "{1}, PRIMARY KEY (CON_ID))";
		public const string ScriptTemplate_AUCONTV_Tables_create = "CREATE TABLE {0} (" + ContColumns + "{1}, PRIMARY KEY (CON_ID, CONVER))";
		public const string ScriptTemplate_AUEXT_Tables_create = "CREATE TABLE {0} (" + ExtColumns + "{1}, PRIMARY KEY (EXTID))";
		public const string ScriptTemplate_AUEXTV_Tables_create = "CREATE TABLE {0} (" + ExtColumns + "{1}, PRIMARY KEY (EXTID, EXTVER))";
		/// <summary>
		/// The info table has no primary key; {1} follows FIELD_NUMBER directly, so it must start
		/// with a comma like the other feature lists.
		/// </summary>
		public const string ScriptTemplate_AUINFO_Tables_create = "CREATE TABLE {0} (FIELD_NAME VARCHAR2(150) NOT NULL, INFORMATION VARCHAR2(150), FIELD_NUMBER NUMBER(5){1})";
		/// <summary>
		/// Column names of the info table script above; a CollationItem holds the values of one of
		/// its rows.
		/// </summary>
		public const string TableInfo_FieldName = "FIELD_NAME";
		public const string TableInfo_Information = "INFORMATION";
		public const string TableInfo_Number = "FIELD_NUMBER";

		// Columns of the features (the names the SAP service 001 reads and writes).
		public const string Sap_ArchLinkField1 = "SAPMANDANT";
		public const string Sap_ArchLinkField2 = "SAPDOCTYPE";
		public const string Sap_ArchLinkField3 = "SAPOBJECT";
		public const string Sap_ArchLinkField4 = "SAPDOCID";
		public const string Sap_ArchLinkField5 = "SAPOBJECTID";
		public const string Sap_ArchLinkField6 = "SAPTECHTYPE";
		public const string Sap_ArchLinkField7 = "SAP_P2E_STAT";
		/// <summary>
		/// The definitions line up by position with Sap_ArchLinkField1 to 7; the eighth,
		/// SAPREPOSITORY, has no name constant of its own.
		/// </summary>
		public static readonly string[] Sap_ArchLinkColumns = { "SAPMANDANT VARCHAR2(3)", "SAPDOCTYPE VARCHAR2(20)", "SAPOBJECT VARCHAR2(20)", "SAPDOCID VARCHAR2(40)",
			"SAPOBJECTID VARCHAR2(50)", "SAPTECHTYPE VARCHAR2(20)", "SAP_P2E_STAT NUMBER(5)", "SAPREPOSITORY VARCHAR2(2)" };
		public const string Sap_DocumentDateField = "SAPDOCUMENTDATE";
		public const string Sap_DocumentTypeField = "SAPDOCUMENTTYPE";
		public const string Sap_DueDateField = "SAPDUEDATE";
		public const string Sap_PostingDateField = "SAPPOSTINGDATE";
		public const string Sap_DeletionFlagField = "SAPDELETIONFLAG";
		/// <summary>
		/// Same order as the five content name constants above, from SAPDOCUMENTDATE to
		/// SAPDELETIONFLAG.
		/// </summary>
		public static readonly string[] Sap_ContColumns = { "SAPDOCUMENTDATE DATE", "SAPDOCUMENTTYPE VARCHAR2(20)", "SAPDUEDATE DATE", "SAPPOSTINGDATE DATE", "SAPDELETIONFLAG NUMBER(1)" };
		// Index statements on the unit's tables: {0} is the table name, {1} the table name without schema.
		public const string Sap_ArchLinkCompleteIndexDefinitionDesc = "CREATE INDEX {1}_SAPAL ON {0} (SAPDOCID, SAPOBJECTID)";
		/// <summary>
		/// Index names are the table name without schema plus a suffix, so they stay distinct per
		/// table: {0} = S.T and {1} = T give "CREATE INDEX T_SAPST ON S.T (SAP_P2E_STAT)".
		/// </summary>
		public const string Sap_ArchLinkCompleteIndexDefinitionCont = "CREATE INDEX {1}_SAPST ON {0} (SAP_P2E_STAT)";
		public const string Sap_ArchLinkCompleteIndexDefinitionExt = "CREATE INDEX {1}_SAPMO ON {0} (SAPMANDANT, SAPOBJECT)";
		public const string Sap_ArchLinkCompleteIndexDefinitionLoc = "CREATE INDEX {1}_SAPDT ON {0} (SAPDOCTYPE)";
		public const string Sap_ContIndexDefinition = "CREATE INDEX {1}_SAPDD ON {0} (SAPDOCUMENTDATE)";
		/// <summary>
		/// Column names of the ERP link fields; the index statement below covers only ERPOBJECTTYPE
		/// and ERPOBJECTID.
		/// </summary>
		public const string NORNENIA4SAP_SAP_ERP_FIELD1 = "ERPMANDANT";
		public const string NORNENIA4SAP_SAP_ERP_FIELD2 = "ERPOBJECTTYPE";
		public const string NORNENIA4SAP_SAP_ERP_FIELD3 = "ERPOBJECTID";
		public const string NORNENIA4SAP_SAP_ERP_FIELD4 = "ERPDOCTYPE";
		public const string NORNENIA4SAP_SAP_ERP_FIELD5 = "ERPDOCID";
		public const string NORNENIA4SAP_SAP_ERP_FIELD6 = "ERPLINKDATE";
		public const string NORNENIA4SAP_SAP_ERP_CompleteIndexDefinition = "CREATE INDEX {1}_ERP ON {0} (ERPOBJECTTYPE, ERPOBJECTID)";
		public const string Nornenia4_CreationTime = "CREATIONTIME";
		public const string cyroRelFlatAU_IpObjectID = "IPOBJECTID";
		public const string DocHashVerificationRequired = "DOCHASHVERIFY";
		public const string DocHashValue0 = "DOCHASH0";
	}

	/// <summary>The texts of the unit configuration: names of column types, messages and the foreign-key names.</summary>
	internal static class RES
	{
		public const string Unit__ = "Unit {0} of archive {1}";
		/// <summary>
		/// {0} is the requested unit id, {1} the name of the unit that already holds it.
		/// </summary>
		public const string UnitId_Already_Used = "Unit id {0} is already used by unit '{1}'";
		public const string s_conf_AddCreateSql = "Create table";
		public const string s_err_CreateTabParamFailed = "The table creation was refused by the callback";
		/// <summary>
		/// Display names of the column types a unit feature can have, one per type.
		/// </summary>
		public const string s_col_db_type_AnsiString = "Text (ANSI)";
		public const string s_col_db_type_AnsiStringFixedLength = "Text (ANSI, fixed length)";
		public const string s_col_db_type_String = "Text (Unicode)";
		public const string s_col_db_type_StringFixedLength = "Text (Unicode, fixed length)";
		public const string s_col_db_type_Date = "Date";
		public const string s_col_db_type_Time = "Time";
		public const string s_col_db_type_DateTime = "Date and time";
		public const string s_col_db_type_Decimal = "Decimal";
		public const string s_col_db_type_DecimalWithPoint = "Decimal with scale";
		public const string s_col_db_type_SByte = "Byte";
		public const string s_col_db_type_Int16 = "Integer (16 bit)";
		public const string s_col_db_type_Int32 = "Integer (32 bit)";
		public const string s_col_db_type_Int64 = "Integer (64 bit)";
		public const string s_col_db_type_Currency = "Currency";
		public const string s_col_db_type_Single = "Floating point (single)";
		public const string s_col_db_type_Double = "Floating point (double)";
		// The central tables that the unit tables refer to, and the suffixes of the unit tables (TableNames).
		public const string s_nornenia_info_Desc = "Central document table";
		public const string s_nornenia_Desc = "_DESC";
		public const string s_nornenia_DescV = "_DESCV";
		public const string s_nornenia_Cont = "_CONT";
		public const string s_nornenia_ContV = "_CONTV";
		public const string s_nornenia_ExtV = "_EXTV";
		public const string s_nornenia_RefColumn = "DOCID";
		/// <summary>
		/// Key column lists of the plain and versioned description tables, matching the PRIMARY KEY
		/// clauses of the AUDESC and AUDESCV scripts.
		/// </summary>
		public const string s_Desc = "DOCID";
		public const string s_DescV = "DOCID, DOCVER";
		/// <summary>{0} the unit's table name, {1} the first letter of the table type, {2} the column.</summary>
		public const string s_nornenia_KeyName_Format = "FK_{0}_{1}";
		/// <summary>
		/// Only {0} and {1} are used; the versioned form appends V, so {0} = T and {1} = D give
		/// FK_T_D and FK_T_DV.
		/// </summary>
		public const string s_nornenia_KeyNameV_Format = "FK_{0}_{1}V";
	}

	/// <summary>The texts of the constructors' errors.</summary>
	internal static class LangStringCompiled
	{
		/// <summary>
		/// {0} is the archive that was looked up in the configuration.
		/// </summary>
		public const string SectionArchives = "Archive {0} is not in the configuration";
		public const string PasamsinitXml = "The configuration file holds no archive section";
	}

	/// <summary>A row of a unit's info table: a column and what it holds.</summary>
	internal class CollationItem
	{
		public string FieldName;
		/// <summary>
		/// The TableType member name as text, e.g. "Description" from CreateDefaultDesc.
		/// </summary>
		public string Information;
		/// <summary>
		/// 1 for an indexed column, 0 otherwise, as the two factories set it.
		/// </summary>
		public short Number;

		/// <summary>
		/// Example: CreateDefaultDesc("SAPDOCID", true) gives FieldName SAPDOCID, Information
		/// TableType.Description.ToString() and Number 1; CreateDefaultCont differs only in using
		/// TableType.Content.
		/// </summary>
		public static CollationItem CreateDefaultDesc(string fieldName, bool indexed) => new CollationItem { FieldName = fieldName, Information = TableType.Description.ToString(), Number = (short)(indexed ? 1 : 0) };

		public static CollationItem CreateDefaultCont(string fieldName, bool indexed) => new CollationItem { FieldName = fieldName, Information = TableType.Content.ToString(), Number = (short)(indexed ? 1 : 0) };
	}

	/// <summary>Marks the texts the unit editor keeps in place (string hiding of the original build); a text passes unchanged.</summary>
	internal static class I
	{
		public static string en(string text) => text;
	}
}
