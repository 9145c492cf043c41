namespace Nornenia.DB
{
	public partial class DBAccess
	{
		/// <summary>
		/// The texts with which the archive-unit editor adds the columns of a feature to a unit's tables (Oracle
		/// text). A column type "{0} TYPE" takes the column name; a column list holds "NAME TYPE" entries or bare
		/// names separated by ';'; a statement takes the schema as {0} ("[{0}.]" is left out when it is empty) and
		/// the table name as {1}.
		/// </summary>
		public static class TableNameSQL
		{
			// Column types.
			public const string CONTROLDESCRTABLE_UAU = "{0} VARCHAR2(254)";
			public const string CONTROLCTABLE_UAU = "{0} VARCHAR2(254)";
			public const string CONTROLCACTABLE_UAU = "{0} VARCHAR2(254)";
			public const string CONTROLDESCRTABLE_UAU_SAPContextStatus = "{0} NUMBER(10)";
			public const string CONTROLDESCRTABLE_UAU_SAPDocumentLocation = "{0} VARCHAR2(254)";
			public const string CONTROLCTABLE_UAU_SAPELD_CNTNT_REP = "{0} VARCHAR2(254)";
			public const string CONTROLCTABLE_LS_ADDFUNC = "{0} VARCHAR2(400)";
			public const string CONTROLCTABLE_UAU_NORNENIA4THS = "{0} DATE";
			public const string cyroRelFlat_DescrATable_UAU = "IPOBJECTID VARCHAR2(50)";
			public const string CONTROLCTABLE_UAU_NORNENIA4Thumbnails = "THUMBNAIL_FILE_ID NUMBER(19)";

			// Column lists and column names.
			public const string CONTROLDESCRTABLE_UAU_NORNENIA4 = "CREATIONTIME DATE;MIMETYPE VARCHAR2(100)";
			public const string CONTROLCTABLE_UAU_NORNENIA4Thumbnails_Index = "THUMBNAIL_FILE_ID";
			public const string CONTROLCTABLE_UAU_NORNENIA4eforms = "EFORM_DATA CLOB";
			public const string CONTROLCACTABLE_UAU_NORNENIA4eforms = "EFORM_TYPE VARCHAR2(100)";
			public const string CONTROLCTABLE_LS_FIELD = "__LOCFILEID";
			public const string CONTROLCTABLE_LS_ACTIV = "__LOCFILEPATH";
			public const string CONTROLDESCRTABLE_DH_ALGO = "DOCHASHALGO";
			public const string CONTROLDESCRTABLE_DH_HASH = "DOCHASH";
			public const string CONTROLCTABLE_UAU_NORNENIA4THSTX = "HSM_STORE_TIME";
			public const string CONTROLCTABLE_UAU_NORNENIA4QXML = "ATTACHMENT_INDEX";

			// Statements that follow a new column.
			public const string CONTROLDESCRTABLE_UAU_SAPContextStatusT = "CREATE INDEX {1}_CTX ON [{0}.]{1} (ContextStatus)";
			public const string CONTROLDESCRTABLE_UAU_SAPContextStatusU = "CREATE INDEX {1}_CTX ON [{0}.]{1} (ContextStatus, DocumentStatus)";
			public const string CONTROLDESCRTABLE_UAU_SAPObjectType1 = "CREATE INDEX {1}_OT ON [{0}.]{1} (ObjectType)";
			public const string CONTROLDESCRTABLE_UAU_SAPGUID1 = "CREATE INDEX {1}_GUID ON [{0}.]{1} (GUID)";
			public const string CONTROLDESCRTABLE_UAU_SAPADocumentType1 = "CREATE INDEX {1}_ADT ON [{0}.]{1} (ApplicationDocumentType)";
			public const string CONTROLDESCRTABLE_UAU_SAPADocumentType = "CREATE INDEX {1}_ADT ON [{0}.]{1} (ApplicationDocumentType, ObjectType)";
			public const string CONTROLDESCRTABLE_DH_ALGOENUM = "CREATE INDEX {1}_DHA ON [{0}.]{1} (DOCHASHALGO)";
			public const string CONTROLDESCRTABLE_DH_HASHENUM = "CREATE INDEX {1}_DHH ON [{0}.]{1} (DOCHASH)";
		}
	}
}
