/*
 * Exposes a SOAP web service through which SAP-side callers work with a Nornenia archive. Each
 * call names a repository: GetRepository maps it to its configuration and, on first use in an
 * instance, caches the template's user properties under their SAP-side names in userProperties,
 * which later filter and property lookups rely on. StartGet, GetNewDocs and EndGet move matching
 * rows through the SAP_P2E_STAT states, 0 to 1 to 2 to 3 to 10, using parameterized WHERE
 * conditions built from SAP filters. UpdateDocs changes retention times and properties, or writes
 * the request to a file instead. Workflow calls go over a cached WCF channel factory. The
 * mass-import calls StartTab, InsertTab, EndTab and EndCancelTab share a lock table keyed by a
 * generated id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Services;
using System.ServiceModel;
using System.Xml.Serialization;

using log4net;
using log4net.Config;
using Newtonsoft.Json;

using Nornenia;
using Nornenia.Archive;
using Nornenia.Config;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;
using Cryptography;
using Nornenia.SAP.UnifyWcfService;

namespace Nornenia.SAP
{
    /// <summary>
    /// Summary description for NORNENIAErp
    /// </summary>
    [WebService(Namespace = "http://www.vendor.example/webservices/NORNENIA-STORAGE/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [System.Web.Services.Protocols.SoapDocumentService(RoutingStyle = System.Web.Services.Protocols.SoapServiceRoutingStyle.RequestElement)]
    public class PAMerp : System.Web.Services.WebService
    {
        /// <summary>
        /// Assigned once in the static constructor, which runs before any instance exists, so the
        /// errHandler initializer below already sees a non-null logger.
        /// </summary>
        private readonly static log4net.ILog log;
        /// <summary>
        /// Timing log that every NorneniaStopWatch scope in the web methods writes to.
        /// </summary>
        private readonly static NorneniaStopWatch.SwLog norneniaLog;
        /// <summary>
        /// BuildAndLogError returns an exception that the web methods throw, so every failure is
        /// logged under "erp2NORNENIA" before it reaches the SOAP caller.
        /// </summary>
        SoapErrorHandler errHandler = new SoapErrorHandler("erp2NORNENIA", log);
        /// <summary>
        /// Tests and builds the cached channel factory used by GetUnifyWcf.
        /// </summary>
        WcfProxy wcfProxy = new WcfProxy();

        /// <summary>
        /// Per-instance cache of user properties, keyed by the configured repository Name.
        /// GetRepository fills it, and every later userProperties[rep.Name] lookup depends on
        /// GetRepository having run first in the same instance for that repository.
        /// </summary>
        private SortedDictionary<string, PropertyDescList> userProperties = new SortedDictionary<string, PropertyDescList>();

        /// <summary>
        /// Column name and status values for the SAP_P2E_STAT column. StartGet sets matching rows
        /// in states 0–3 to 1. GetNewDocs moves up to `rows` rows from 1 to 2, reads them, then
        /// moves them from 2 to 3. EndGet moves 3 to 10, or, with more than 1000 bad ids, moves 3
        /// back to 0.
        /// </summary>
        class SapP2E_Stat
        {
            public const string colName = "SAP_P2E_STAT";
            public const int toBeSent = 0;
            public const int sendingBatch = 1;
            public const int prepareChunk = 2;
            public const int sentChunk = 3;
            public const int sentOk = 10;
        }

        /// <summary>
        /// List of property descriptions searched linearly with case-insensitive invariant
        /// comparison. With duplicate names, the first match wins.
        /// </summary>
        class PropertyDescList : List<PropertyDesc>
        {
            /// <summary>
            /// Returns null when no property has this SAP name, so callers can skip unknown names
            /// instead of failing.
            /// </summary>
            public PropertyDesc FindBySapName(string sapName)
            {
                foreach (var prop in this)
                    if (prop.SapName.Equals(sapName, StringComparison.InvariantCultureIgnoreCase))
                        return prop;
                return null;
            }

            public PropertyDesc FindByNorneniaName(string norneniaName)
            {
                foreach (var prop in this)
                    if (prop.NorneniaName.Equals(norneniaName, StringComparison.InvariantCultureIgnoreCase))
                        return prop;
                return null;
            }

            /// <summary>
            /// Throwing variant, used where an unknown name must abort the call, for example a
            /// filter entry or a requested property in GetNewDocs.
            /// </summary>
            public PropertyDesc GetBySapName(string sapName)
            {
                var prop = FindBySapName(sapName);
                if (prop == null)
                    throw new System.Collections.Generic.KeyNotFoundException("The SapName '" + sapName + "' does not exist in the collection.");
                return prop;
            }

            public PropertyDesc GetByNorneniaName(string norneniaName)
            {
                var prop = FindByNorneniaName(norneniaName);
                if (prop == null)
                    throw new System.Collections.Generic.KeyNotFoundException("The NorneniaName '" + norneniaName + "' does not exist in the collection.");
                return prop;
            }
        }

        /// <summary>
        /// Each const field is named "sap" plus an SAP name and holds the matching Nornenia column
        /// name. Reflection can therefore read both sides: field sapMANDT gives SAP name "MANDT"
        /// and Nornenia name "SAPMANDANT".
        /// </summary>
        static class KnownSapNames
        {
            public const string sapMANDT = "SAPMANDANT";
            public const string sapAR_OBJECT = "SAPDOCTYPE";
            public const string sapSAP_OBJECT = "SAPOBJECT";
            public const string sapARC_DOC_ID = "SAPDOCID";
            public const string sapOBJECT_ID = "SAPOBJECTID";
            public const string sapRESERVE = "SAPTECHTYPE";
            public const string sapARCHIV_ID = "SAPREPOSITORY";

            /// <summary>
            /// Looks up a public static field named "sap" + sapName. GetField without a case-ignore
            /// flag matches case-sensitively, so "MANDT" yields true and "mandt" yields false.
            /// AddConditions uses this to drop such filter entries silently.
            /// </summary>
            public static bool IsWellKnownSAP(string sapName)
            {
                FieldInfo fld = typeof(KnownSapNames).GetField("sap" + sapName);
                return fld != null;
            }

            /// <summary>
            /// IsLiteral restricts the scan to const fields, so only the seven name constants are
            /// returned, as their Nornenia values.
            /// </summary>
            public static string[] ListWellKnownNornenia()
            {
                var list = new List<string>();
                foreach (FieldInfo fld in typeof(KnownSapNames).GetFields(BindingFlags.Static | BindingFlags.Public))
                    if (fld.IsLiteral && fld.FieldType == typeof(string))
                        list.Add((string)fld.GetValue(null));

                return list.ToArray();
            }

            /// <summary>
            /// Substring(3) strips the "sap" prefix from each const field name, turning
            /// sapARC_DOC_ID into "ARC_DOC_ID".
            /// </summary>
            public static string[] ListWellKnownSap()
            {
                var list = new List<string>();
                foreach (FieldInfo fld in typeof(KnownSapNames).GetFields(BindingFlags.Static | BindingFlags.Public))
                    if (fld.IsLiteral && fld.FieldType == typeof(string))
                        list.Add(fld.Name.Substring(3));	//	remove sap

                return list.ToArray();
            }
        }

        /// <summary>
        /// Describes one user property of a repository: its Nornenia name, the SAP name derived
        /// from it, and its Nornenia value type.
        /// </summary>
        class PropertyDesc
        {
            public string NorneniaName;
            public string SapName;
            public System.Type NorneniaType;

            public PropertyDesc() { }

            /// <summary>
            /// SapName is computed here from the Nornenia name, so the SAP-side name always follows
            /// Name_Nornenia2Sap.
            /// </summary>
            public PropertyDesc(string norneniaName, System.Type norneniaType)
            {
                this.NorneniaName = norneniaName;
                this.SapName = Name_Nornenia2Sap(norneniaName);
                this.NorneniaType = norneniaType;
            }

            public override string ToString()
            {
                return string.Format("{0}|{1}|{2}", NorneniaName ?? "<null>", SapName ?? "<null>", NorneniaType != null ? NorneniaType.Name : "<no type>");
            }

            /// <summary>
            /// Delegates to SapTypes without using any field of this instance. The result depends
            /// only on the value and the given SapType.
            /// </summary>
            public object ConvertValueForNornenia(string sapValue, SapType type)
            {
                return SapTypes.CreateForNornenia(sapValue, type);
            }

            /// <summary>
            /// Maps the same seven pairs as KnownSapNames, case-insensitively. "sapdocid" becomes
            /// "ARC_DOC_ID", and any other name, such as "INVOICE", passes through unchanged. The
            /// name must not be null because Equals is called on it.
            /// </summary>
            public static string Name_Nornenia2Sap(string name)
            {
                if (name.Equals("SAPMANDANT", StringComparison.InvariantCultureIgnoreCase)) return "MANDT";
                else if (name.Equals("SAPDOCTYPE", StringComparison.InvariantCultureIgnoreCase)) return "AR_OBJECT";
                else if (name.Equals("SAPOBJECT", StringComparison.InvariantCultureIgnoreCase)) return "SAP_OBJECT";
                else if (name.Equals("SAPDOCID", StringComparison.InvariantCultureIgnoreCase)) return "ARC_DOC_ID";
                else if (name.Equals("SAPOBJECTID", StringComparison.InvariantCultureIgnoreCase)) return "OBJECT_ID";
                else if (name.Equals("SAPTECHTYPE", StringComparison.InvariantCultureIgnoreCase)) return "RESERVE";
                else if (name.Equals("SAPREPOSITORY", StringComparison.InvariantCultureIgnoreCase)) return "ARCHIV_ID";
                else return name;
            }

            /// <summary>
            /// Inverse of Name_Nornenia2Sap. "arc_doc_id" becomes "SAPDOCID", and unknown names are
            /// returned as given.
            /// </summary>
            public static string Name_Sap2Nornenia(string name)
            {
                if (name.Equals("MANDT", StringComparison.InvariantCultureIgnoreCase)) return "SAPMANDANT";
                else if (name.Equals("AR_OBJECT", StringComparison.InvariantCultureIgnoreCase)) return "SAPDOCTYPE";
                else if (name.Equals("SAP_OBJECT", StringComparison.InvariantCultureIgnoreCase)) return "SAPOBJECT";
                else if (name.Equals("ARC_DOC_ID", StringComparison.InvariantCultureIgnoreCase)) return "SAPDOCID";
                else if (name.Equals("OBJECT_ID", StringComparison.InvariantCultureIgnoreCase)) return "SAPOBJECTID";
                else if (name.Equals("RESERVE", StringComparison.InvariantCultureIgnoreCase)) return "SAPTECHTYPE";
                else if (name.Equals("ARCHIV_ID", StringComparison.InvariantCultureIgnoreCase)) return "SAPREPOSITORY";
                else return name;
            }
        }

        /// <summary>
        /// Static, so one client is shared by all instances. Connect creates it on first use.
        /// </summary>
        static NorneniaClient norneniaClient;

        #region Constructor

        /// <summary>
        /// Runs once per AppDomain before first use. It sets both loggers and loads the log4net
        /// configuration from the application configuration file.
        /// </summary>
        static PAMerp()
        {
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            norneniaLog = new NorneniaStopWatch.SwLog(MethodBase.GetCurrentMethod().DeclaringType);
            XmlConfigurator.Configure();
        }

        #endregion

        #region Helper functions

        private NorneniaConfigSection _sapConfig = null;
        /// <summary>
        /// Loads the configuration section lazily on first access and keeps it for the lifetime of
        /// this instance.
        /// </summary>
        private NorneniaConfigSection sapConfig
        {
            get
            {
                if (_sapConfig == null)
                {
                    NorneniaConfigLoader<NorneniaConfigSection> sap = new NorneniaConfigLoader<NorneniaConfigSection>();
                    _sapConfig = sap.Load(null);
                }
                return _sapConfig;
            }
        }

        private string _urlEncryptionPassword;
        /// <summary>
        /// Cached after the first non-null read. A null value from the configuration is read again
        /// on each access.
        /// </summary>
        private string UrlEncryptionPassword
        {
            get
            {
                if (_urlEncryptionPassword == null)
                {
                    _urlEncryptionPassword = sapConfig.UrlEncryptionPassword;
                }
                return _urlEncryptionPassword;
            }
        }

        /// <summary>
        /// Counts exact matches of one character. For example, "a|b|c|d" with '|' gives 3.
        /// </summary>
        private static int CountOccurance(string txt, char findMe)
        {
            int count = 0;
            foreach (char c in txt)
                if (c == findMe)
                    count++;

            return count;
        }

        /// <summary>
        /// Only a 40-character string with exactly three '|' is passed to the EID constructor. Any
        /// exception from that constructor is swallowed and false is returned, with eidOut set to
        /// null. A null sapDocId fails on Length.
        /// </summary>
        private static bool CheckIfIsEID(string sapDocId, out EID eidOut)
        {
            if ((sapDocId.Length == 40) && (CountOccurance(sapDocId, '|') == 3))
                try {
                eidOut = new EID(sapDocId);
                return true; }
                catch (Exception) { }

            eidOut = null;
            return false;
        }

        /// <summary>
        /// Accepts letters, digits and the characters _ . $ #. Null or empty input is returned
        /// unchanged. "ARCH.DOC_1" passes, while "DOC;X" or "A B" throws ArgumentException before
        /// the name reaches any SQL text.
        /// </summary>
        private static string CheckSqlName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            foreach (char c in name)
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '.' && c != '$' && c != '#')
                    throw new ArgumentException(string.Format("The name '{0}' is not a valid table or column name.", name));

            return name;
        }

        /// <summary>
        /// Checks each comma-separated, trimmed part but returns the original string, spaces
        /// included. "A, B" passes and is returned as "A, B". An empty part, as in "A,,B", is
        /// accepted because CheckSqlName returns empty names unchecked.
        /// </summary>
        private static string CheckSqlNameList(string names)
        {
            if (string.IsNullOrEmpty(names))
                return names;

            foreach (string name in names.Split(','))
                CheckSqlName(name.Trim());

            return names;
        }

        /// <summary>
        /// Channel factory kept between calls. TestChannelFactory receives it by ref and returns
        /// null when a new one is needed.
        /// </summary>
        private ChannelFactory<Nornenia.SAP.UnifyWcfService.IUnifyWcf> factoryUnifyWcf;
        /// <summary>
        /// Builds a factory only when TestChannelFactory returns null. It uses the configured URL,
        /// or the local named-pipe default when none is set, with a 30-second timeout. The password
        /// is read only when a user is configured. Each call returns a new channel from the cached
        /// factory.
        /// </summary>
        private Nornenia.SAP.UnifyWcfService.IUnifyWcf GetUnifyWcf()
        {
            ChannelFactory<Nornenia.SAP.UnifyWcfService.IUnifyWcf> factory = wcfProxy.TestChannelFactory<Nornenia.SAP.UnifyWcfService.IUnifyWcf>(ref factoryUnifyWcf);
            if (factory == null)
            {
                string wcfUrl = sapConfig.UnifyWcfUrl;
                if (string.IsNullOrEmpty(wcfUrl))
                    wcfUrl = "net.pipe://localhost/Nornenia.Web/UnifyWCF.svc/np";

                string wcfUser = sapConfig.WcfUser;
                string wcfPass = null;
                if (!string.IsNullOrEmpty(wcfUser))
                    wcfPass = sapConfig.WcfPass;

                factory = wcfProxy.ChannelFactory<Nornenia.SAP.UnifyWcfService.IUnifyWcf>(wcfUrl, TimeSpan.FromSeconds(30), sapConfig.WcfTrace, wcfUser, wcfPass);
                factoryUnifyWcf = factory;
            }

            return factory.CreateChannel();
        }

        /// <summary>
        /// Opens a channel, runs the action, and closes the channel on success. If the action or
        /// Close throws, the channel is aborted and the original exception is rethrown, so a
        /// channel is never left open.
        /// </summary>
        internal T WcfExecute<T>(Func<Nornenia.SAP.UnifyWcfService.IUnifyWcf, T> action)
        {
            Nornenia.SAP.UnifyWcfService.IUnifyWcf wcf = null;
            try
            {
                wcf = GetUnifyWcf();
                T ret = action(wcf);
                WcfProxy.Close(wcf);
                return ret;
            }
            catch (Exception)
            {
                if (wcf != null)
                    WcfProxy.Abort(wcf);
                throw;
            }
        }

        /// <summary>
        /// Repository names are upper-cased before lookup, so "archive1" and "ARCHIVE1" resolve
        /// alike. On the first call for a repository, the template's user properties are loaded
        /// through Connect. Any failure, including a connect or template error, is reported as a
        /// missing repository.
        /// </summary>
        private NorneniaConfigSection.Repository GetRepository(string rep)
        {
            try
            {
                rep = rep.ToUpper();

                NorneniaConfigSection.Repository repos = sapConfig.Repositories.GetRepository(rep);
                if (!userProperties.ContainsKey(repos.Name))
                {
                    var paa = Connect();

                    var tmpl = paa.DocTemplate(repos.ArchId, repos.UnitId);
                    var prop = new PropertyDescList();
                    foreach (var desc in tmpl.UserProps.Values)
                    {
                        var propDesc = new PropertyDesc(desc.Name, desc.Type);
                        prop.Add(propDesc);
                    }
                    userProperties.Add(repos.Name, prop);
                }

                return repos;
            }
            catch (Exception e)
            {
                throw errHandler.BuildAndLogError(string.Format("Repository '{0}' does not exist!", rep), e);
            }
        }

        /// <summary>
        /// Creates the shared client lazily and asks it for an archive connection on every call.
        /// Failures are rethrown as a logged SOAP error.
        /// </summary>
        private INorneniaArchive Connect()
        {
            try
            {
                if (norneniaClient == null)
                    norneniaClient = new NorneniaClient(null);

                return norneniaClient.Connect();
            }
            catch (Exception e)
            {
                throw errHandler.BuildAndLogError("Unable to connect to Nornenia.Archive!", e);
            }
        }


        #endregion
        #region Web Services

        /// <summary>
        /// Returns the URL unchanged when no encryption password is configured. Otherwise it
        /// returns the query string encrypted with that password.
        /// </summary>
        [WebMethod(Description="Encrypt a URL to be displayed to a user")]
        [return: XmlElement(ElementName = "CipherUrl")]
        public string EncryptUrl(string originalUrl)
        {
            if (string.IsNullOrEmpty(UrlEncryptionPassword))
                return originalUrl;

            Cryptography.UrlCrypter urlCrypter = new UrlCrypter(UrlEncryptionPassword);
            return urlCrypter.EncryptQueryString(originalUrl, true);
        }

        /// <summary>
        /// Translates each cached user property into SAP field descriptors. Number types become
        /// NUMBER, byte[] becomes BINARY and string becomes STRING. A DateTime property yields two
        /// entries with the same name, DATE and TIME. Other types are only logged as ignored. The
        /// retention-time pseudo-field is always appended last.
        /// </summary>
        [WebMethod(Description = "Returns a list of fields existing in an repository")]
        [return: XmlElement(ElementName = "AUFieldTab")]
        public List<AUField> GetFields(string repository)
        {
            var fields = new List<AUField>();
            var rep = GetRepository(repository);

            var paa = Connect();
            try
            {
                var properties = userProperties[rep.Name];
                foreach (PropertyDesc prop in properties)
                {
                    var auField = new AUField();
                    auField.Name = prop.SapName;

                    bool isSupported = true;
                    if (DescValue.IsNumber(prop.NorneniaType))
                    {
                        fields.Add(new AUField(prop.SapName, "NUMBER"));
                    }
                    else if (prop.NorneniaType == typeof(DateTime))
                    {
                        fields.Add(new AUField(prop.SapName, "DATE"));
                        fields.Add(new AUField(prop.SapName, "TIME"));

                    }
                    else if (prop.NorneniaType == typeof(byte[]))
                    {
                        fields.Add(new AUField(prop.SapName, "BINARY"));
                    }
                    else if (prop.NorneniaType == typeof(string))
                    {
                        fields.Add(new AUField(prop.SapName, "STRING"));
                    }
                    else
                        isSupported = false;

                    // add to log
                    if (isSupported)
                        log.InfoFormat("GetFields for repository '{0}', added    '{1,-15}' with Type '{2}'", repository, prop.SapName, prop.NorneniaType.Name);
                    else
                        log.WarnFormat("GetFields for repository '{0}', ignoring '{1,-15}' with Type '{2}'", repository, prop.SapName, prop.NorneniaType.Name);
                }

                // Added for every repository. UpdateDocs later extracts it from incoming
                // properties as the retention time.
                fields.Add(NameTypePredefined.ToAuField(NameTypePredefined.ExRetentionTime));

                return fields;
            }
            catch (Exception e)
            {
                throw errHandler.BuildAndLogError("Error while getting the list of properties for a repository!", e);
            }
        }

        /// <summary>
        /// Wraps one document for UpdateDocs. Because UpdateDocs returns only failures, an empty
        /// list means success, and a result with empty message fields is returned.
        /// </summary>
        [WebMethod(Description="Updates a document with new property values")]
        public UpdateResult UpdateDoc(string repository, string sapdocid, [XmlElement(ElementName = "NameValueTypeTab")] List<NameValueType> properties)
        {
            var docs = new List<UpdateDoc>(1);
            docs.Add(new UpdateDoc(sapdocid, properties));
            var ret = UpdateDocs(repository, docs, null);
            if (ret == null || ret.Count == 0)
                return new UpdateResult(sapdocid, "", "");

            return (ret[0]);
        }


        #region UpdateDocs

        /// <summary>
        /// Shape serialized by XmlSerializer when UpdateDocs writes changes to a file: the
        /// repository name plus the unchanged document list.
        /// </summary>
        public class DocumentUpdates
        {
            public String Repository;
            public List<UpdateDoc> Change;
        }

        /// <summary>
        /// Returns the EID directly when sapDocId already has EID form. Otherwise it looks up DOCID
        /// by SAPDOCID. The connection and command are created on the first call and handed back by
        /// ref, so later calls in the same loop only change the parameter. The caller disposes
        /// both. When no row is found, Convert.ToString yields an empty document id.
        /// </summary>
        private EID FindEID(INorneniaArchive paa, NorneniaConfigSection.Repository rep, ref NorneniaDBConnection dbConn, ref NorneniaDBCommand dbComm, string sapDocId)
        {
            EID eid;

            // if we already have a valid EID, just use it
            if (CheckIfIsEID(sapDocId, out eid))
                return eid;

            if (dbConn == null)
                dbConn = paa.GetDbConnection(rep.ArchId);
            if (dbComm == null)
            {
                dbComm = dbConn.CreateCommand(null);
                dbComm.FormatCommandText("SELECT DOCID from {0} where SAPDOCID = {1}", paa.GetTableName(rep.ArchId, rep.UnitId).Desc, dbComm.AddParameterIn("SAPDOCID", System.Data.DbType.AnsiString, sapDocId, 50));
            }
            else
                dbComm.SetParamValue("SAPDOCID", sapDocId);

            string docId = Convert.ToString(dbComm.ExecuteScalar());
            return new EID(paa.Location, rep.ArchId, rep.UnitId, docId);
        }

        /// <summary>
        /// Has two modes. With saveAsFile, the request is serialized and no document is touched.
        /// Otherwise, each document gets its retention time and properties changed. Per-document
        /// failures are collected instead of aborting the call, and only failed documents appear in
        /// the returned list.
        /// </summary>
        [WebMethod(Description = "Updates a list of documents with new property values. If a filepath is given the changes will be writen to a file in the updates folder, instead of the database.")]
        [return: XmlElement(ElementName = "UpdateResultTab")]
        public List<UpdateResult> UpdateDocs(string repository, [XmlElement(ElementName = "UpdateDocTab")] List<UpdateDoc> sapdocs, String saveAsFile)
        {
            // sapdocs is dereferenced here, before the try, so a null list fails before any error
            // handling.
            using (new NorneniaStopWatch(norneniaLog, "UpdateDocs", new object[] { repository, sapdocs.Count, String.IsNullOrEmpty(saveAsFile) ? "archive" : saveAsFile }))
            {
                // Must run before any userProperties[rep.Name] access in the loop below.
                var rep = GetRepository(repository);

                var paa = Connect();

                // Stay null unless FindEID needs a database lookup. The finally block disposes
                // whatever was created.
                NorneniaDBConnection dbConn = null;
                NorneniaDBCommand dbComm = null;

                var errors = new List<UpdateResult>();
                try
                {
                    //	save changes
                    if (!String.IsNullOrEmpty(saveAsFile))
                    {
                        // The file is kept inside the updates folder: a name or a path within it is taken there, any other is refused.
                        string folder = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sapConfig.UpdatesFolder)).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                        // Path.Combine returns saveAsFile itself when it is rooted, and
                        // GetFullPath resolves "..", so "..\x.xml" ends up outside the folder and
                        // fails the check below.
                        string file = System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, saveAsFile));
                        // The separator appended to folder keeps a sibling such as
                        // "updates2\a.xml" from passing as a prefix match of "updates".
                        if (!file.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                            throw new ArgumentException(string.Format("The file '{0}' is not inside the updates folder.", saveAsFile), "saveAsFile");
                        System.IO.Directory.CreateDirectory(folder);

                        var save = new DocumentUpdates();
                        save.Repository = repository;
                        save.Change = sapdocs;

                        XmlSerializer ser = new XmlSerializer(typeof(DocumentUpdates));
                        // FileMode.Create overwrites an existing file of the same name.
                        using (System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                        {
                            ser.Serialize(fs, save);
                        }
                        // Always empty here, since no document was processed.
                        return errors;
                    }

                    // Single search descriptor reused for every document. Its "dummy" value is
                    // replaced with the current SAPDOCID before each RetrieveByDesc.
                    var searchProps = new DescValue[]
                        {
                            new DescValue("SAPDOCID", "dummy"),
                        };

                    //	Update directly
                    foreach (var doc in sapdocs)
                    {
                        try
                        {
                            EID eid = null;
                            IDocument norneniaDoc = null;

                            SapTypes.Condense(ref doc.Properties);

                            // get expiration time and properties
                            int retentionTime = NameTypePredefined.ExtractSpecial<int>(NameTypePredefined.ExRetentionTime.Name, ref doc.Properties, 0);

                            // update retention time?
                            if ( ( retentionTime == -1 ) || ( retentionTime > 0 ) )
                            {

                                // The EID found here is kept, so the property update below does
                                // not resolve the document a second time.
                                eid = FindEID(paa, rep, ref dbConn, ref dbComm, doc.Sapdocid);
                                paa.ChangeRetentionTime(eid, retentionTime);
                            }

                            // update nornenia properties
                            if (doc.Properties.Count > 0)
                            {
                                // Resolution order: the EID from the retention step, then an
                                // EID-form Sapdocid, then a search by SAPDOCID in the repository's
                                // unit.
                                if (eid != null || CheckIfIsEID(doc.Sapdocid, out eid))
                                    norneniaDoc = paa.Retrieve(eid);
                                else
                                {
                                    searchProps[0].Value = doc.Sapdocid;
                                    norneniaDoc = paa.RetrieveByDesc(rep.ArchId, rep.UnitId, searchProps);
                                }

                                //	translate SAP properties to NORNENIA properties
                                PropertyDescList properties = userProperties[rep.Name];
                                foreach (NameValueType nvt in doc.Properties)
                                {
                                    PropertyDesc prop = properties.FindBySapName(nvt.Name);
                                    if (prop != null)
                                        nvt.Name = prop.NorneniaName;
                                }

                                // Conversion uses the retrieved document's current user properties
                                // and the repository's configured separator.
                                List<DescValue> norneniaProps = SapTypes.CreateForNornenia(doc.Properties, norneniaDoc.UserProps, rep.Separator);

                                paa.ChangeDoc(norneniaDoc.Eid, norneniaProps.ToArray(), null);
                            }
                        }
                        catch (Exception e)
                        {
                            // Records the failure and continues with the next document. Both the
                            // short message and the full exception text are returned.
                            errors.Add(new UpdateResult(doc.Sapdocid, e.Message, e.ToString()));
                        }
                    }

                    return errors;
                }
                catch (Exception e)
                {
                    // Reached only by failures outside the per-document loop, such as the path
                    // check or the file write. The message is chosen by mode.
                    if (String.IsNullOrEmpty(saveAsFile))
                        throw errHandler.BuildAndLogError("Failed to update documents.", e);
                    else
                        throw errHandler.BuildAndLogError(string.Format("Failed to save document updates to the file '{0}'.", saveAsFile), e);
                }
                finally
                {
                    // Disposes the objects FindEID created lazily, command before connection.
                    if (dbComm != null)
                        dbComm.Dispose();
                    if (dbConn != null)
                        dbConn.Dispose();
                }
            }
        }

        #endregion UpdateDocs

        /// <summary>
        /// Builds "NAME = param" terms joined with " AND " for the filter. Each SAP name is matched
        /// against the repository properties. An unknown well-known SAP name is skipped, and any
        /// other unknown name throws KeyNotFoundException. For example, AR_OBJECT and BUKRS give
        /// "SAPDOCTYPE = &lt;p&gt; AND BUKRS = &lt;p&gt;". When no term results, it throws, so
        /// callers' trailing "AND {x}" is never empty.
        /// </summary>
        private string AddConditions(NorneniaConfigSection.Repository rep, NorneniaDBCommand dbCommand, List<NameValueType> filter)
        {
            StringBuilder condBuilder = null;
            PropertyDescList properties = userProperties[rep.Name];
            foreach (NameValueType nameValue in filter)
            {
                PropertyDesc prop = properties.FindBySapName(nameValue.Name);
                if (prop == null)
                {
                    if (KnownSapNames.IsWellKnownSAP(nameValue.Name))
                        continue;
                    prop = properties.GetBySapName(nameValue.Name);
                }

                if (condBuilder == null)
                {
                    condBuilder = new StringBuilder();
                }
                else
                {
                    condBuilder.Append(" AND ");
                }

                //	convert values for NORNENIA
                object oValue = prop.ConvertValueForNornenia(nameValue.Value, SapTypes.GetType(nameValue.Type));
                // Values are converted to the Nornenia type before binding. The parameter is named
                // "C" plus the column name, and it is added to the given command, which is why
                // callers call this once per command.
                condBuilder.AppendFormat("{0} = {1}", prop.NorneniaName, dbCommand.AddParameterInValue("C" + prop.NorneniaName, oValue));
            }

            if (condBuilder == null)
                throw new ArgumentException("The filter names no property of the repository.", "filter");
            return condBuilder.ToString();
        }

        /// <summary>
        /// Returns null for no ids. Otherwise it returns " SAPDOCID not IN (p0,p1,...)", with one
        /// parameter BAD0, BAD1, ... per id. Two ids give two parameters and one comma.
        /// </summary>
        private string AddConditionsExcludeBad(NorneniaDBCommand dbCommand, string[] badDocs)
        {
            if (badDocs == null || badDocs.Length == 0)
                return null;

            StringBuilder condBuilder = null;

            for (int i = 0; i < badDocs.Length; i++)
            {
                if (condBuilder == null)
                {
                    condBuilder = new StringBuilder(" SAPDOCID not IN (");
                    condBuilder.Append(dbCommand.AddParameterIn("BAD" + i.ToString(), System.Data.DbType.AnsiString, badDocs[i], 50));
                }
                else
                {
                    condBuilder.Append(",");
                    condBuilder.Append(dbCommand.AddParameterIn("BAD" + i.ToString(), System.Data.DbType.AnsiString, badDocs[i], 50));
                }
            }
            condBuilder.Append(")");

            return condBuilder.ToString();
        }

        /// <summary>
        /// Sets every row matching the filter whose status is 0, 1, 2 or 3 to sendingBatch. Rows
        /// left in prepareChunk or sentChunk by an earlier run join the new batch. Returns the
        /// number of rows updated.
        /// </summary>
        [WebMethod(Description="Starts the process of getting a list of new documents, specified by a filter.")]
        public int StartGet(string repository, [XmlElement(ElementName = "NameValueTypeTab")] NameValueType[] filterRaw)
        {
            using(new NorneniaStopWatch(norneniaLog, "StartGet", repository))
            {
                var rep = GetRepository(repository);

                var paa = Connect();

                try
                {
                    //	condense those num(s) with leading zero
                    List<NameValueType> filter = SapTypes.Condense(filterRaw);

                    //	create WHERE statement
                    TableNames tabNames = paa.GetTableName(rep.ArchId, rep.UnitId);

                    using (NorneniaDBConnection dbConn = paa.GetDbConnection(rep.ArchId))
                    {
                        using (NorneniaDBCommand dbCommand = dbConn.CreateCommand(null))
                        {
                            // The status parameters are bound to the constants, not inlined. The
                            // filter terms follow the final AND.
                            string whereConditions = string.Format("UPDATE {0} SET {1} = {2} WHERE {3} in ({4},{5},{6},{7}) AND {8} ",
                                tabNames.Desc, SapP2E_Stat.colName, dbCommand.AddParameterIn(SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.sendingBatch),
                                SapP2E_Stat.colName, dbCommand.AddParameterIn("C1" + SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.toBeSent), dbCommand.AddParameterIn("C2" + SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.sendingBatch), dbCommand.AddParameterIn("C3" + SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.prepareChunk), dbCommand.AddParameterIn("C4" + SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.sentChunk),
                                AddConditions(rep, dbCommand, filter));

                            dbCommand.CommandText = whereConditions;

                            return dbCommand.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    throw errHandler.BuildAndLogError("StartGet", e);
                }
            }
        }

        /// <summary>
        /// Closes a batch of rows in sentChunk state. With up to 1000 bad ids, matching rows become
        /// sentOk except the bad ids, which stay in sentChunk. With more than 1000, nothing is
        /// marked sentOk, and all matching sentChunk rows return to toBeSent. Returns the row
        /// count.
        /// </summary>
        [WebMethod(Description="Set the status of a list of documents sent, specified by a filter.")]
        public int EndGet(string repository, [XmlElement(ElementName = "NameValueTypeTab")] NameValueType[] filterRaw, [XmlElement(ElementName = "ArcDocIdTab")] string[] badDocs, int sentDocuments)
        {
            using (new NorneniaStopWatch(norneniaLog, "EndGet", repository))
            {
                var rep = GetRepository(repository);

                var paa = Connect();

                try
                {
                    //	condense those num(s) with leading zero
                    List<NameValueType> filter = SapTypes.Condense(filterRaw);

                    //	create WHERE statement
                    TableNames tabNames = paa.GetTableName(rep.ArchId, rep.UnitId);

                    using (NorneniaDBConnection dbConn = paa.GetDbConnection(rep.ArchId))
                    {
                        using (NorneniaDBCommand dbCommand = dbConn.CreateCommand(null))
                        {
                            if (badDocs != null && badDocs.Length > 1000)
                            {
                                string resetConditions = string.Format("UPDATE {0} SET {1} = {2} WHERE {3} = {4} AND {5} ",
                                    tabNames.Desc, SapP2E_Stat.colName, dbCommand.AddParameterIn(SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.toBeSent),
                                    SapP2E_Stat.colName, dbCommand.AddParameterIn("C" + SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.sentChunk),
                                    AddConditions(rep, dbCommand, filter));

                                dbCommand.CommandText = resetConditions;
                            }
                            else
                            {
                                string whereConditions = string.Format("UPDATE {0} SET {1} = {2} WHERE {3} = {4} AND {5} ",
                                    tabNames.Desc, SapP2E_Stat.colName, dbCommand.AddParameterIn(SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.sentOk),
                                    SapP2E_Stat.colName, dbCommand.AddParameterIn("C" + SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.sentChunk),
                                    AddConditions(rep, dbCommand, filter));

                                // A null or empty badDocs produces no exclusion, so every matching
                                // sentChunk row becomes sentOk.
                                string badDocIDs = AddConditionsExcludeBad(dbCommand, badDocs);
                                if (!String.IsNullOrEmpty(badDocIDs))
                                    whereConditions = whereConditions + " AND " + badDocIDs;

                                dbCommand.CommandText = whereConditions;
                            }

                            return dbCommand.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    throw errHandler.BuildAndLogError("EndGet", e);
                }
            }
        }

        #region GetNewDocs

        /// <summary>
        /// For SQL Server, prefixes the statement with "SET ROWCOUNT n;", limiting rows affected by
        /// the following statement. Other databases get an empty string.
        /// </summary>
        private string AddSqlLimitSqlBegin(NorneniaDBCommand dbComm, int rowCount)
        {
            if (dbComm.TypeOfDb == DatabaseType.SQLSERVER)
                return "SET ROWCOUNT " + rowCount.ToString() + ";";

            return String.Empty;
        }

        /// <summary>
        /// Called with 0 in GetNewDocs, which appends "SET ROWCOUNT 0;" and lifts the limit again
        /// after the UPDATE on the same command.
        /// </summary>
        private string AddSqlLimitSqlEnd(NorneniaDBCommand dbComm, int rowCount)
        {
            if (dbComm.TypeOfDb == DatabaseType.SQLSERVER)
                return "; SET ROWCOUNT " + rowCount.ToString() + ";";

            return String.Empty;
        }

        /// <summary>
        /// For databases other than SQL Server, limits rows with a bound ROWNUM parameter. With
        /// rows 500 and addAND, this gives " ROWNUM &lt;= &lt;p&gt; AND ". SQL Server gets an empty
        /// string, since it uses SET ROWCOUNT instead.
        /// </summary>
        private string AddSqlLimitOra(NorneniaDBCommand dbComm, int rowCount, bool addAND)
        {
            if (dbComm.TypeOfDb == DatabaseType.SQLSERVER)
                return string.Empty;

            string ret = string.Format(" ROWNUM <= {0}{1} ", dbComm.AddParameterIn("LIMIT_ROWS", System.Data.DbType.Int32, rowCount), addAND ? " AND " : "");
            return ret;
        }

        /// <summary>
        /// Runs three steps in one transaction. First, up to `rows` rows move from sendingBatch to
        /// prepareChunk. Next, every matching prepareChunk row is read into P2E_Imp results, and
        /// the read itself has no row limit. Then up to `rows` prepareChunk rows move to sentChunk.
        /// The list is returned only after the commit.
        /// </summary>
        [WebMethod(Description="Returns a list of documents which are new and specified by a filter.")]
        [return: XmlElement(ElementName = "P2E_ImpTab")]
        public List<P2E_Imp> GetNewDocs(string repository,
            int rows,
            [XmlElement(ElementName = "NameValueTypeTab")] NameValueType[] filterRaw,
            [XmlElement(ElementName = "NameTypeTab")] NameType[] requestedProperties)
        {
            using (new NorneniaStopWatch(norneniaLog, "GetNewDocs", repository, rows))
            {
                var rep = GetRepository(repository);

                var paa = Connect();

                try
                {
                    PropertyDescList properties = userProperties[rep.Name];

                    //	condense those num(s) with leading zero
                    List<NameValueType> filter = SapTypes.Condense(filterRaw);
                    List<NameType> props = SapTypes.Condense(requestedProperties);

                    TableNames tabNames = paa.GetTableName(rep.ArchId, rep.UnitId);
                    // The capacity is only a size hint, but a negative rows value makes this
                    // constructor throw.
                    List<P2E_Imp> list = new List<P2E_Imp>(rows);

                    using (NorneniaDBConnection dbConn = paa.GetDbConnection(rep.ArchId))
                    {
                        // If any step throws, the transaction is disposed without Commit, so none
                        // of the status changes are committed.
                        using (IDbTransaction tran = dbConn.BeginTransaction())
                        {
                            //	create WHERE statement
                            using (NorneniaDBCommand dbCommand = dbConn.CreateCommand(tran))
                            {
                                // flag documents to be in 'prepareChunk' state
                                using (new NorneniaStopWatch(norneniaLog, "GetNewDocs_update_to_prepareChunk", repository, rows))
                                {
                                    using (NorneniaDBCommand dbUpdate = dbConn.CreateCommand(tran))
                                    {
                                        // On SQL Server with rows 100, this gives "SET ROWCOUNT
                                        // 100; UPDATE T SET S = p WHERE S = p AND <conds>; SET
                                        // ROWCOUNT 0;". On other databases, it gives " UPDATE T
                                        // SET S = p WHERE S = p AND  ROWNUM <= p AND <conds>".
                                        dbUpdate.CommandText = string.Format("{0} UPDATE {1} SET {2} = {3} WHERE {4} = {5} AND {6}{7}{8}",
                                            AddSqlLimitSqlBegin(dbUpdate, rows),
                                            tabNames.Desc, SapP2E_Stat.colName, dbUpdate.AddParameterIn(SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.prepareChunk),
                                            SapP2E_Stat.colName, dbUpdate.AddParameterIn("C" + SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.sendingBatch), AddSqlLimitOra(dbUpdate, rows, true), AddConditions(rep, dbUpdate, filter),
                                            AddSqlLimitSqlEnd(dbUpdate, 0));

                                        int updated = dbUpdate.ExecuteNonQuery();
                                        log.DebugFormat("GetNewDocs: {0} - {1} => update changes {2} rows to 'prepareChunk'", repository, rows, updated);
                                    }
                                }

                                using (new NorneniaStopWatch(norneniaLog, "GetNewDocs_read_prepareChunk", repository, rows))
                                {
                                    bool addDocDate = false;

                                    // Fixed column order that the reader below depends on: indexes
                                    // 0 to 6 hold the creation date and the six SAP key columns.
                                    StringBuilder selectProp = new StringBuilder("SELECT DOCCREATIONDATE,SAPMANDANT,SAPDOCTYPE,SAPOBJECT,SAPDOCID,SAPOBJECTID,SAPTECHTYPE");
                                    // The optional configured document-date column takes index 7,
                                    // shifting requested properties by one.
                                    if (!String.IsNullOrEmpty(rep.UseAsDocumentDate))
                                    {
                                        addDocDate = true;
                                        selectProp.Append(",");
                                        selectProp.Append(rep.UseAsDocumentDate);
                                    }
                                    for (int i = 0; i < props.Count; ++i)
                                    {
                                        selectProp.Append(",");
                                        // Requested properties are resolved by SAP name. An
                                        // unknown name throws and aborts the whole call.
                                        selectProp.Append(properties.GetBySapName(props[i].Name).NorneniaName);
                                    }
                                    selectProp.AppendFormat(" FROM {0} WHERE  {1} = {2} AND  {3}",
                                            tabNames.Desc, SapP2E_Stat.colName, dbCommand.AddParameterIn(SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.prepareChunk), AddConditions(rep, dbCommand, filter));

                                    dbCommand.CommandText = selectProp.ToString();
                                    using (System.Data.IDataReader rdr = dbCommand.ExecuteReader())
                                    {
                                        while (rdr.Read())
                                        {
                                            P2E_Imp doc = new P2E_Imp();
                                            var sapProps = new List<NameValueType>(props.Count);

                                            DateTime docDate = DBAccess.GetValue<DateTime>(rdr, 0);
                                            doc.Mandant = DBAccess.ConvertValue<string>(rdr, 1);
                                            doc.Archiveobject = DBAccess.ConvertValue<string>(rdr, 2);
                                            doc.Sapobject = DBAccess.ConvertValue<string>(rdr, 3);
                                            doc.Sapdocid = DBAccess.ConvertValue<string>(rdr, 4);
                                            doc.ObjectId = DBAccess.ConvertValue<string>(rdr, 5);
                                            doc.Repository = repository;
                                            doc.Techtype = DBAccess.GetValue<string>(rdr, 6);

                                            // First index after the fixed columns. For example,
                                            // with a document-date column and two requested
                                            // properties, the date is at 7 and the properties are
                                            // at 8 and 9.
                                            int propIdx = 7;

                                            // check if we open another property with document date
                                            if (addDocDate)
                                            {
                                                docDate = DBAccess.GetValue<DateTime>(rdr, propIdx, docDate);
                                                propIdx++;
                                            }
                                            // One DateTime is split into separate SAP date and
                                            // time values.
                                            doc.Doccreationdate = SapTypes.ConvertNorneniaToSap(docDate, SapType.Date);
                                            doc.Doccreationtime = SapTypes.ConvertNorneniaToSap(docDate, SapType.Time);

                                            // Values are read by position, so props must keep the
                                            // same order as the columns appended to the SELECT.
                                            for (int i = 0; i < props.Count; ++i)
                                            {
                                                object o = rdr.GetValue(propIdx + i);
                                                SapTypes.AddSapValue(ref sapProps, props[i].Name, props[i].Type, o);
                                            }
                                            doc.Properties = sapProps;

                                            list.Add(doc);
                                        }
                                    }
                                }

                                using (new NorneniaStopWatch(norneniaLog, "GetNewDocs_update_to_sentChunk", repository, rows))
                                {
                                    using (NorneniaDBCommand dbUpdatePros = dbConn.CreateCommand(tran))
                                    {
                                        // Same limit pattern as the first update, now moving rows
                                        // from prepareChunk to sentChunk.
                                        dbUpdatePros.CommandText = string.Format("{0} UPDATE {1} SET {2} = {3} WHERE {4} = {5} AND {6}{7}{8}",
                                            AddSqlLimitSqlBegin(dbUpdatePros, rows),
                                            tabNames.Desc, SapP2E_Stat.colName, dbUpdatePros.AddParameterIn(SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.sentChunk),
                                            SapP2E_Stat.colName, dbUpdatePros.AddParameterIn("C" + SapP2E_Stat.colName, System.Data.DbType.Int32, SapP2E_Stat.prepareChunk), AddSqlLimitOra(dbUpdatePros, rows, true), AddConditions(rep, dbUpdatePros, filter),
                                            AddSqlLimitSqlEnd(dbUpdatePros, 0));

                                        int updated = dbUpdatePros.ExecuteNonQuery();
                                        log.DebugFormat("GetNewDocs: {0} - {1} => update changes {2} rows to 'sentChunk'", repository, rows, updated);
                                    }
                                }
                                // Commits all three steps together. On any exception, the list is
                                // never returned.
                                tran.Commit();
                                return list;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw errHandler.BuildAndLogError("GetNewDocs", e);
                }
            }
        }
        #endregion GetNewDocs

        /// <summary>
        /// Starts a workflow over WCF. An empty start user falls back to the configured workflow
        /// user. Properties whose names start with "$" are collected into one JSON value named
        /// SAPPOSDATA, and the others are passed as plain name/value pairs. Returns 1 whenever the
        /// call did not throw.
        /// </summary>
        [WebMethod(Description="Start a workflow specified by workflow id.")]
        public int StartWorkflow(string wfInternalId, string wfStartUser, [XmlElement(ElementName = "NameValueTypeTab")] List<NameValueType> properties)
        {
            using (new NorneniaStopWatch(norneniaLog, "StartWorkflow", wfInternalId, wfStartUser))
            {
                try
                {
                    if (String.IsNullOrEmpty(wfStartUser))
                        wfStartUser = sapConfig.WfUser;
                    List<NameValue> propsWF = null;
                    // A null property list passes null to the workflow start instead of an empty
                    // list.
                    if (properties != null)
                    {
                        SapTypes.Condense(ref properties);

                        propsWF = new List<NameValue>();
                        SapPosDataJson posData = new SapPosDataJson();
                        foreach (NameValueType nvt in properties)
                        {
                            object oVal = SapTypes.CreateForNornenia(nvt.Value, nvt.Type);
                            // DBNull from the conversion is replaced by a plain null for the WCF
                            // call.
                            if (oVal == System.DBNull.Value)
                                oVal = null;
                            if (nvt.Name.StartsWith("$"))
                                posData.Add(nvt.Name, oVal);
                            else
                                propsWF.Add(new NameValue { Name = nvt.Name, Value = oVal });
                        }

                        // Added only when at least one "$" property was seen. For example, "$POS1"
                        // and "KUNNR" give KUNNR plus SAPPOSDATA.
                        if (posData.HasValues())
                            propsWF.Add(new NameValue { Name = "SAPPOSDATA", Value = posData.ToJsonString() });
                    }

                    string wfId = WcfExecute((wcf) =>
                    {
                        return wcf.Workflow_StartNew(wfInternalId, wfStartUser, null, propsWF, null);
                    });

                    return 1;
                }
                catch (Exception e)
                {
                    throw errHandler.BuildAndLogError("StartWorkflow", e);
                }
            }
        }

        /// <summary>
        /// Returns the workflow list from the WCF call. The channel is closed by WcfExecute.
        /// </summary>
        [WebMethod(Description = "Returns a list of active workflows.")]
        [return: XmlElement(ElementName = "WFTab")]
        public List<string> ListActiveWorkflows()
        {
            using (new NorneniaStopWatch(norneniaLog, "ListActiveWorkflows"))
            {
                try
                {
                    List<string> ret = WcfExecute((wcf) =>
                    {
                        return wcf.Workflow_ListWebServiceStarts();
                    });

                    return ret;
                }
                catch (Exception e)
                {
                    throw errHandler.BuildAndLogError("ListActiveWorkflows", e);
                }
            }
        }


        #region massimport
        /// <summary>
        /// Lock table in the default archive schema. It holds one row per temp table in use: table
        /// name, import id and lock time.
        /// </summary>
        private const string Tab_Import = "NORNENIA_ERP_TABLE_IMPORT";

        /// <summary>
        /// One input row. Column positions match the index of each entry in InsertTab's tabFields.
        /// </summary>
        public class TableRow
        {
            public string[] Columns;
        }

        /// <summary>
        /// One copy job for EndTab: from TabNameTemp and TabFieldsTemp into TabName and TabFields.
        /// The field lists are comma-separated and pair up by position.
        /// </summary>
        public class TableImport
        {
            public string TabNameTemp;
            public string TabName;
            public string TabFieldsTemp;
            public string TabFields;
        }

        /// <summary>
        /// Creates the lock table in SQL Server or Oracle syntax, depending on the connection. The
        /// primary key on TABLE_NAME allows at most one lock row per table.
        /// </summary>
        private void CreateImportTable(INorneniaArchive paa)
        {
            const string cMSSQL = @"CREATE TABLE {0}.{1} (
	TABLE_NAME   varchar(100) NOT NULL,  
	LOCKID       varchar(50)  NOT NULL,
	LOCKDATE     datetime     NOT NULL
	PRIMARY KEY (TABLE_NAME)
)";
            const string cOracle = @"CREATE TABLE {0}.{1} (
    TABLE_NAME   varchar2(100) NOT NULL,  
    LOCKID       varchar2(50)  NOT NULL,
    LOCKDATE     date     NOT NULL,
    PRIMARY KEY (TABLE_NAME)
)";
            using (NorneniaDBConnection dbConn = paa.GetDbConnection(paa.DefaultArchive))
            {
                using (NorneniaDBCommand dbComm = dbConn.CreateCommand(null))
                {
                    dbComm.CommandText = string.Format(dbConn.IsMSSQL ? cMSSQL : cOracle, paa.DefaultArchiveDBScheme, Tab_Import);
                    dbComm.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Refreshes LOCKDATE to now, but only on the row held by ownLockId. Zero updated rows,
        /// meaning the lock is gone or held by another id, throws before InsertTab inserts
        /// anything. The refresh also keeps the lock younger than LockTables' 30-minute timeout.
        /// </summary>
        private void UpdateLock(INorneniaArchive paa, NorneniaDBConnection dbConn, IDbTransaction dbTran, string table, string ownLockId)
        {
            using (NorneniaDBCommand dbComm = dbConn.CreateCommand(dbTran))
            {
                dbComm.CommandText = string.Format(@"UPDATE {0}.{1} SET LOCKDATE = {2} WHERE TABLE_NAME = {3} AND LOCKID = {4}",
                    paa.DefaultArchiveDBScheme, Tab_Import, dbComm.AddParameterIn("LOCKDATE", System.Data.DbType.DateTime, DateTime.Now), dbComm.AddParameterIn("TABNAME", System.Data.DbType.AnsiString, table, 100), dbComm.AddParameterIn("LOCKID", System.Data.DbType.AnsiString, ownLockId, 50));

                int updated = dbComm.ExecuteNonQuery();
                if (updated <= 0)
                    throw new Exception(string.Format("The table {0} is not locked by the import of {1}", table, ownLockId));
            }
        }

        /// <summary>
        /// Returns null after locking every table, or returns the first table locked by another id
        /// within the last 30 minutes. Older locks of other ids are deleted. After the check, every
        /// table gets a lock row for ownLockId and is emptied. All of this commits in one
        /// transaction.
        /// </summary>
        private string LockTables(INorneniaArchive paa, string[] tables, string ownLockId)
        {
            DateTime now = DateTime.Now;
            // Locks older than this count as stale. If now is 10:00, a lock at 09:40 blocks, while
            // one at 09:20 is removed.
            DateTime lockTimeout = now.AddMinutes(-30);

            using (NorneniaDBConnection dbConn = paa.GetDbConnection(paa.DefaultArchive))
            {
                using (IDbTransaction dbTran = dbConn.BeginTransaction())
                {
                    using (NorneniaDBCommand dbCommGetLock = dbConn.CreateCommand(dbTran))
                    {
                        using (NorneniaDBCommand dbCommDelLock = dbConn.CreateCommand(dbTran))
                        {
                            using (NorneniaDBCommand dbCommInsLock = dbConn.CreateCommand(dbTran))
                            {
                                // Commands are prepared once with tables[0], so tables needs at
                                // least one entry. Parameter 0, TABNAME, is then reset per table.
                                dbCommGetLock.CommandText = string.Format(@"SELECT LOCKDATE  FROM {0}.{1} WHERE TABLE_NAME = {2} AND LOCKID <> {3}",
                                    paa.DefaultArchiveDBScheme, Tab_Import, dbCommGetLock.AddParameterIn("TABNAME", System.Data.DbType.AnsiString, tables[0], 100), dbCommGetLock.AddParameterIn("LOCKID", System.Data.DbType.AnsiString, ownLockId, 50));
                                dbCommDelLock.CommandText = string.Format(@"DELETE FROM {0}.{1} WHERE TABLE_NAME = {2}",
                                    paa.DefaultArchiveDBScheme, Tab_Import, dbCommDelLock.AddParameterIn("TABNAME", System.Data.DbType.AnsiString, tables[0], 100));
                                dbCommInsLock.CommandText = string.Format(@"INSERT INTO {0}.{1} (TABLE_NAME, LOCKID, LOCKDATE) VALUES ({2},{3},{4})",
                                    paa.DefaultArchiveDBScheme, Tab_Import, dbCommInsLock.AddParameterIn("TABNAME", System.Data.DbType.AnsiString, tables[0], 100), dbCommInsLock.AddParameterIn("LOCKID", System.Data.DbType.AnsiString, ownLockId, 50), dbCommInsLock.AddParameterIn("LOCKDATE", System.Data.DbType.DateTime, DateTime.Now));

                                try
                                {
                                    foreach (string tab in tables)
                                    {
                                        dbCommGetLock.SetParamValue(0, tab);
                                        object o = dbCommGetLock.ExecuteScalar();
                                        if (o != null && o != DBNull.Value)
                                        {
                                            DateTime lockTstamp = Convert.ToDateTime(o);
                                            // An early return disposes the transaction without
                                            // Commit, so stale locks deleted earlier in this call
                                            // are not committed.
                                            if (lockTstamp > lockTimeout)
                                                return tab;

                                            dbCommDelLock.SetParamValue(0, tab);
                                            dbCommDelLock.ExecuteNonQuery();
                                        }
                                    }
                                }
                                catch (NorneniaDBException dbe)
                                {
                                    if (!dbe.IsObjectNotFoundException())
                                        throw;

                                    CreateImportTable(paa);
                                }

                                // Inserts one lock row per table and deletes all rows of that
                                // table. CheckSqlName validates the name before it enters the
                                // DELETE text.
                                foreach (string tab in tables)
                                {
                                    dbCommInsLock.SetParamValue(0, tab);
                                    dbCommInsLock.ExecuteNonQuery();

                                    //	and clear old tab
                                    dbConn.ExecuteNonQuery(dbTran, string.Format(@"DELETE {0}", CheckSqlName(tab)));
                                }

                                // Makes the new locks and the emptied tables visible together.
                                dbTran.Commit();
                                return null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generates a 32-hex-digit id with no hyphens and tries to lock all given temp tables for
        /// it. Returns the id on success, or null when another import holds one of them. The id is
        /// then passed to InsertTab, EndTab or EndCancelTab.
        /// </summary>
        [WebMethod(Description="Start mass import of a table.")]
        public string StartTab([XmlElement(ElementName = "TableTab")] string[] tablesTemp)
        {
            string id = Guid.NewGuid().ToString("N");
            using (new NorneniaStopWatch(norneniaLog, "StartTab", id, tablesTemp.Length))
            {
                //	return the ID if OK, null if a table is locked by another import
                try
                {
                    INorneniaArchive paa = Connect();

                    string lastLocked = LockTables(paa, tablesTemp, id);
                    if (string.IsNullOrEmpty(lastLocked))
                        return id;

                    return null;
                }
                catch (Exception e)
                {
                    log.ErrorFormat("Error starting mass import for ID {0}! {1}", id, e);
                    throw;
                }
            }
        }

        /// <summary>
        /// For example, "ZTMP_A" gives the key "NorneniaErpTable:ZTMP_A".
        /// </summary>
        private string GetTableInfoKey(string tab)
        {
            return string.Format("NorneniaErpTable:{0}", tab);
        }

        /// <summary>
        /// Column metadata is cached in the ASP.NET cache with a 15-minute sliding expiration, so
        /// schema changes are seen only after the entry expires. Requires a current HttpContext.
        /// </summary>
        private List<ColumnInfo> GetTableInfo(string tabNameTemp, NorneniaDBConnection dbConn, IDbTransaction tran)
        {
            string cacheKey = GetTableInfoKey(tabNameTemp);
            List<ColumnInfo> tabInfo = System.Web.HttpContext.Current.Cache.Get(cacheKey) as List<ColumnInfo>;
            if (tabInfo == null)
            {
                tabInfo = dbConn.ReadTableColums(tran, tabNameTemp);
                System.Web.HttpContext.Current.Cache.Insert(cacheKey, tabInfo, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, 15, 0));
            }
            return tabInfo;
        }

        /// <summary>
        /// Maps one target column to its position in the input rows. A Date field and a Time field
        /// with the same name merge into one DateTime column, using idxFirst and idxSecond.
        /// </summary>
        private class TabInsertCol
        {
            public SapType type;
            public DbType dbType;
            public string name;
            public int idxFirst = -1;
            public int idxSecond = -1;

            /// <summary>
            /// Time sets idxSecond, Date sets idxFirst, and both make the column DateTime. Any
            /// other type sets idxFirst and keeps its own type. For example, BUDAT as Date at 3 and
            /// BUDAT as Time at 4 gives DateTime with indexes 3 and 4. dbType is recomputed on
            /// every call.
            /// </summary>
            public void SetIndexForType(SapType newType, int index)
            {
                if (newType == SapType.Time)
                {
                    idxSecond = index;
                    type = SapType.DateTime;
                }
                else if (newType == SapType.Date)
                {
                    idxFirst = index;
                    type = SapType.DateTime;
                }
                else
                {
                    idxFirst = index;
                    type = newType;
                }
                dbType = SapTypes.GetDbType(type);
            }

            /// <summary>
            /// For DateTime, an empty date becomes eight zeros and a missing time column becomes
            /// six zeros. The two strings are concatenated, eight plus six characters, before
            /// conversion. Other types convert the single value at idxFirst.
            /// </summary>
            public object GetData(string[] dataRow)
            {
                if (type == SapType.DateTime)
                {
                    string date = !string.IsNullOrEmpty(dataRow[idxFirst]) ? dataRow[idxFirst] : "00000000";
                    string time = (idxSecond >= 0) ? dataRow[idxSecond] : "000000";
                    return SapTypes.CreateForNornenia(date + time, type);
                }

                string val = dataRow[idxFirst];
                return SapTypes.CreateForNornenia(val, type);
            }
        }

        /// <summary>
        /// Inserts rows into a temp table in one transaction for the given import id. Empty rows or
        /// fields return 0 without touching the database. Otherwise it checks the lock, defines
        /// typed parameters, prepares once, and executes once per row. Returns the number of rows
        /// inserted.
        /// </summary>
        [WebMethod(Description="Mass import of table data.")]
        public int InsertTab(string id, string tabNameTemp, [XmlElement(ElementName = "NameTypeTab")] NameType[] tabFields, [XmlElement(ElementName = "RowTab")] TableRow[] tabValues)
        {
            try
            {
                if (tabValues == null || tabValues.Length == 0 || tabFields == null || tabFields.Length == 0)
                    return 0;

                using (new NorneniaStopWatch(norneniaLog, "InsertTab", id, tabNameTemp, tabValues.Length))
                {
                    INorneniaArchive paa = Connect();

                    int inserted = 0;
                    using (NorneniaDBConnection dbConn = paa.GetDbConnection(paa.DefaultArchive))
                    {
                        using (IDbTransaction dbTran = dbConn.BeginTransaction())
                        {
                            using (NorneniaDBCommandBuilder.Insert cmdIns = dbConn.CreateInsert(dbTran, tabNameTemp))
                            {
                                // Runs before any insert, so a wrong or expired id fails with
                                // nothing written.
                                UpdateLock(paa, dbConn, dbTran, tabNameTemp, id);

                                List<TabInsertCol> insertList = new List<TabInsertCol>(tabFields.Length);
                                // i is the position in the input row, which later indexes
                                // TableRow.Columns.
                                for (int i = 0; i < tabFields.Length; ++i)
                                {
                                    NameType field = tabFields[i];
                                    SapType sapType = SapTypes.GetType(field.Type);

                                    // for SAP data and time is in seperate columns
                                    AddNameTypeToInsertList(insertList, i, field, sapType);
                                }

                                // Try to prevent 'Numeric value out of range' in MSSQL
                                List<ColumnInfo> tableInfo = GetTableInfo(tabNameTemp, dbConn, dbTran);

                                for (int i = 0; i < insertList.Count; ++i)
                                {
                                    TabInsertCol col = insertList[i];

                                    // Only the first row supplies the values used while defining
                                    // parameters. Every row's real values are set in the insert
                                    // loop.
                                    string[] values = tabValues[0].Columns;
                                    if (col.type == SapType.String)
                                    {
                                        // .net interprets DataTable.MaxLenght as MSSQL/Oracle Maximum length and 'not ' <= 100
                                        int maxLength = FindMaxLength(tabValues, col);
                                        cmdIns.AddValue(col.name, col.dbType, col.GetData(values), maxLength);
                                    }
                                    else if (col.type == SapType.Binary)
                                    {
                                        //hex-String size out data lenght fullfil the length of binary data
                                        int maxLength = FindMaxLength(tabValues, col) / 2;
                                        cmdIns.AddValue(col.name, col.dbType, col.GetData(values), maxLength);
                                    }
                                    else if (col.type == SapType.Number)
                                    {
                                        // Looks up the column case-insensitively. No length type
                                        // means no size. precAndScale uses both lengths, and other
                                        // length types use Len1 with scale 0. An unknown column
                                        // falls back to precision 31 and scale 6.
                                        ColumnInfo ci = tableInfo.Find((x) => string.Equals(x.Name, col.name, StringComparison.InvariantCultureIgnoreCase));
                                        if (ci != null)
                                        {
                                            if (ci.LenType == LenType.none)
                                                cmdIns.AddValue(col.name, col.dbType, col.GetData(values));
                                            else if (ci.LenType == LenType.precAndScale)
                                                cmdIns.AddValue(col.name, col.dbType, col.GetData(values), (byte)ci.Len1, (byte)ci.Len2);
                                            else
                                                cmdIns.AddValue(col.name, col.dbType, col.GetData(values), (byte)ci.Len1, (byte)0);

                                            log.Debug(string.Format("Column Name: {0}, Type: {1}, LenType: {2}, Prec: {3}, Scale: {4}.", col.name, col.dbType.ToString(), ci.LenType.ToString(), ci.Len1.ToString(), ci.Len2.ToString()));
                                        }
                                        else
                                            cmdIns.AddValue(col.name, col.dbType, col.GetData(values), (byte)31, (byte)6);
                                    }
                                    else
                                        cmdIns.AddValue(col.name, col.dbType, col.GetData(values));
                                }

                                // Called once all parameters exist, so the loop below only sets
                                // values and executes.
                                cmdIns.Prepare();

                                // insert rows
                                using (new NorneniaStopWatch(norneniaLog, "InsertTab_ExecuteInserts", id, tabValues.Length))
                                {
                                    foreach (TableRow row in tabValues)
                                    {
                                        for (int i = 0; i < insertList.Count; ++i)
                                        {
                                            TabInsertCol col = insertList[i];
                                            // Values are set by column name. A merged date/time
                                            // column reads both of its input positions.
                                            cmdIns.SetParamValue(col.name, col.GetData(row.Columns));
                                        }
                                        cmdIns.Execute();

                                        inserted++;
                                    }
                                }

                                // Commits every row of this call together, or none when an insert
                                // fails.
                                dbTran.Commit();
                            }
                        }
                    }
                    return inserted;
                }
            }
            catch (Exception e)
            {
                // Logs with the import id and table name, then rethrows the original exception.
                log.ErrorFormat("Error during mass import for ID {0} and table '{1}'! {2}", id, tabNameTemp, e);
                throw;
            }
        }

        /// <summary>
        /// Scans only idxFirst of each row and ignores nulls. Starting at 1 keeps the size positive
        /// when all values are empty.
        /// </summary>
        private int FindMaxLength(TableRow[] tabValues, TabInsertCol col)
        {
            int maxLength = 1;

            foreach (TableRow row in tabValues)
            {
                string str = row.Columns[col.idxFirst];
                if (str != null && str.Length > maxLength)
                    maxLength = str.Length;
            }

            return maxLength;
        }

        /// <summary>
        /// A Date or Time field joins an existing entry of the same name, compared
        /// case-sensitively, or creates one. Any other field always gets a new entry, even when its
        /// name repeats.
        /// </summary>
        private static void AddNameTypeToInsertList(List<TabInsertCol> insertList, int index, NameType field, SapType sapType)
        {
            if ((sapType == SapType.Date) || (sapType == SapType.Time))
            {
                TabInsertCol col = insertList.Find((TabInsertCol x) => (x.name == field.Name));
                if (col == null)
                {
                    col = new TabInsertCol();
                    col.name = field.Name;
                    insertList.Add(col);
                }
                col.SetIndexForType(sapType, index);
            }
            else
            {
                TabInsertCol col = new TabInsertCol();
                col.SetIndexForType(sapType, index);
                col.name = field.Name;
                insertList.Add(col);
            }
        }

        /// <summary>
        /// In one transaction, and for each job: optionally empties the target, copies the temp
        /// data with INSERT ... SELECT, and empties the temp table. Afterwards it removes the lock
        /// rows of this id. For example, ZTAB (A,B) and ZTMP (X,Y) give "INSERT INTO ZTAB (A,B)
        /// SELECT X,Y FROM ZTMP".
        /// </summary>
        [WebMethod(Description="Finish mass import of table data.")]
        public void EndTab(string id, bool clearFirst, [XmlElement(ElementName = "TableImportTab")] TableImport[] importTab)
        {
            try
            {
                using (new NorneniaStopWatch(norneniaLog, "EndTab", id, importTab.Length))
                {
                    INorneniaArchive paa = Connect();
                    using (NorneniaDBConnection dbConn = paa.GetDbConnection(paa.DefaultArchive))
                    {
                        using (IDbTransaction dbTran = dbConn.BeginTransaction())
                        {
                            foreach (TableImport tabDef in importTab)
                            {
                                if (clearFirst)
                                {
                                    // With clearFirst, all target rows are deleted, so the target
                                    // ends up holding only the imported data.
                                    string cmdTxt = string.Format(@"DELETE  {0}", CheckSqlName(tabDef.TabName));
                                    dbConn.ExecuteNonQuery(dbTran, cmdTxt);
                                }

                                using (NorneniaDBCommand dbCommImp = dbConn.CreateCommand(dbTran))
                                {
                                    // Every table name and field list passes the name checks
                                    // before it is placed into the statement text.
                                    string cmdTxt = string.Format(@"INSERT INTO {0} ({1}) SELECT {2} FROM {3}", CheckSqlName(tabDef.TabName), CheckSqlNameList(tabDef.TabFields), CheckSqlNameList(tabDef.TabFieldsTemp), CheckSqlName(tabDef.TabNameTemp));
                                    dbCommImp.CommandText = cmdTxt;
                                    dbCommImp.ExecuteNonQuery();
                                }
                                //	I don't know if we have permission to dorp table, so clean it
                                dbConn.ExecuteNonQuery(dbTran, string.Format(@"DELETE {0}", CheckSqlName(tabDef.TabNameTemp)));
                            }

                            // Removing the lock rows in the same transaction releases the temp
                            // tables only if the copies commit.
                            dbConn.ExecuteDelete(dbTran, paa.DefaultArchiveDBScheme, Tab_Import, "LOCKID", id);

                            dbTran.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error during finish of mass import for ID {0}! {1}", id, e);
                throw;
            }
        }

        /// <summary>
        /// Empties every table locked by this id and removes its lock rows, returning the number of
        /// tables emptied. A second connection issues the deletes while the reader on the first is
        /// still open. No transaction is used, so each statement stands on its own.
        /// </summary>
        [WebMethod(Description="Cancel massimport of table data.")]
        public int EndCancelTab(string id)
        {
            try
            {
                using (new NorneniaStopWatch(norneniaLog, "EndCancelTab", id))
                {
                    int cleared = 0;

                    INorneniaArchive paa = Connect();

                    using (NorneniaDBConnection dbConn = paa.GetDbConnection(paa.DefaultArchive))
                    {
                        using (NorneniaDBConnection dbDelConn = paa.GetDbConnection(paa.DefaultArchive))
                        {
                            // Reads the table names recorded for this id in the lock table.
                            using (IDataReader rdr = dbConn.ExecuteSelect(null, string.Format(@"SELECT TABLE_NAME FROM {0}.{1}", paa.DefaultArchiveDBScheme, Tab_Import), "LOCKID", id))
                            {
                                while (rdr.Read())
                                {
                                    string tab = rdr.GetString(0);
                                    // The name from the lock row is validated again before it
                                    // enters the DELETE text.
                                    dbDelConn.ExecuteNonQuery(null, string.Format(@"DELETE {0}", CheckSqlName(tab)));
                                    cleared++;
                                }
                                //	delete no matter if rdr.Read() returns any row
                                dbDelConn.ExecuteDelete(null, paa.DefaultArchiveDBScheme, Tab_Import, "LOCKID", id);
                            }
                        }
                    }
                    return cleared;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error during clear up of mass import for ID {0}! {1}", id, e);
                throw;
            }
        }
        #endregion massimport

        #endregion Web Services
    }
}
