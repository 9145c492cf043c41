using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Web;
using System.Xml.Linq;
using Nornenia.Archive;
using Nornenia.Archive.API;
using Nornenia.Archive.Config;
using Xunit;

namespace Nornenia.Tests
{
    /// <summary>
    /// PAMerp served by the ASMX host stand-in from a copy of 001_NorneniaSAP, with the Unify stand-in beside it and
    /// the archive server (its start program) on a database of its own: archive 1 with a unit holding the SAP columns,
    /// repository Sap1 (named in mixed case, as SAP calls it in any case).
    /// </summary>
    public class SapService : IDisposable
    {
        /// <summary>
        /// All request and response elements live in this namespace; E and every reply lookup use
        /// it.
        /// </summary>
        public static readonly XNamespace Ns = "http://www.vendor.example/webservices/NORNENIA-STORAGE/";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        public const string UrlPassword = "sap-test-password";
        public readonly UnifyServer Unify = new UnifyServer(new[] { "WF_INVOICE", "WF_ORDER" });
        readonly ServiceHost unifyHost;
        readonly Process host, archiveServer;
        /// <summary>
        /// This field is internal so that tests can read files the service writes under the copied
        /// site, such as App_Data.
        /// </summary>
        internal readonly string folder;
        /// <summary>
        /// The schema is created by the field initializer, before the constructor body uses it.
        /// </summary>
        public readonly string Url, Schema = MariaDb.NewSchema(), ArchiveConfig;
        public readonly TableNames Tables;
        public readonly short UnitId;

        public SapService()
        {
            // The constructor walks up from the test binaries until it finds the folder that holds
            // the solution file, which is where the SAP project sits.
            string bin = AppDomain.CurrentDomain.BaseDirectory, repo = bin;
            while (!File.Exists(Path.Combine(repo, "Nornenia.sln")))
                repo = Path.GetDirectoryName(repo);
            string source = Path.Combine(repo, "001_NorneniaSAP");
            folder = Path.Combine(Path.GetTempPath(), "sap-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "bin"));
            // Only the top-level files of the bin folder are copied; GetFiles does not recurse.
            foreach (string file in Directory.GetFiles(Path.Combine(source, "bin")))
                File.Copy(file, Path.Combine(folder, "bin", Path.GetFileName(file)));
            File.Copy(Path.Combine(source, "PAMerp.asmx"), Path.Combine(folder, "PAMerp.asmx"));

            using (var db = MariaDb.Connect(Schema))
            {
                // The install script is split at semicolons, and each piece drops lines that begin
                // with "--"; pieces left empty are skipped.
                foreach (string statement in File.ReadAllText(Path.Combine(bin, "sql", "install_users_rights_stamps.sql")).Split(';'))
                {
                    string text = string.Join("\n", statement.Split('\n').Where(line => !line.TrimStart().StartsWith("--"))).Trim();
                    if (text.Length > 0)
                        Execute(db, text);
                }
                // The constructor adds user 1, whom UpdateDocs connects as when it archives its
                // own document.
                Execute(db, "INSERT INTO users (id, username, tenant_id) VALUES (1, 'syscontentserver@ip', 0)");
            }
            // The out parameter returns the path of the archive config, which is rewritten below
            // before the server starts.
            IUnitConfig unit = UnitTests.OpenConfigurator(Schema, out ArchiveConfig, Schema).Create(2, "SapDocs", UnitCreationOptions.NorneniaLocalStorage, null);
            // Each entry is "NAME TYPE" with no space inside the type, so splitting at the space
            // gives exactly the column name and the SQL type for the description table.
            foreach (string column in new[] { "SAPMANDANT VARCHAR2(3)", "SAPDOCTYPE VARCHAR2(10)", "SAPOBJECT VARCHAR2(10)", "SAPDOCID VARCHAR2(40)",
                "SAPOBJECTID VARCHAR2(50)", "SAPTECHTYPE VARCHAR2(10)", "SAP_P2E_STAT NUMBER(5)", "BELNR VARCHAR2(20)", "BUDAT DATE" })
                unit.AddNorneniaColumn(Nornenia.DB.TableType.Description, column.Split(' ')[0], column.Split(' ')[1], true);
            unit.Save();
            // The table names and unit id are read after Save; the id goes into Web.config, and
            // the names go into the tests' SQL.
            Tables = unit.GetTableNames();
            UnitId = unit.ID;

            // The archive server's port comes from the 4000 range, because it must stay below
            // 5000.
            int archivePort = FreePort(4000);
            XDocument archive = XDocument.Load(ArchiveConfig);
            // Stored files go under the temp folder, so Dispose removes them with it.
            archive.Root.Element("archive").SetAttributeValue("localRoot", Path.Combine(folder, "local"));
            archive.Root.Element("configSections").Add(new XElement("section", new XAttribute("name", "ArchiveSvSection"), new XAttribute("type", "Nornenia.Archive.ArchiveSvSection, Nornenia")));
            // The archive server gets the same section shape as CoreTests writes, a plain TCP
            // channel on the chosen port.
            archive.Root.Add(new XElement("ArchiveSvSection", new XElement("TcpChannel", new XAttribute("ServerName", "127.0.0.1"), new XAttribute("Port", archivePort), new XAttribute("Secure", "false"))));
            archive.Save(ArchiveConfig);
            // Start blocks until the server reports it is listening, so the web app can reach it
            // later.
            archiveServer = Start(Path.Combine(bin, "Bravetra.Preisanpassung.Server.Access.exe"), ArchiveConfig);

            string unifyUrl = "http://127.0.0.1:" + FreePort(20000) + "/UnifyWCF";
            XDocument config = XDocument.Load(Path.Combine(source, "Web.config"));
            config.Root.Element("sap").SetAttributeValue("UnifyWcfUrl", unifyUrl);
            config.Root.Element("sap").SetAttributeValue("UrlEncryptionPassword", UrlPassword);
            XElement repository = config.Root.Element("sap").Element("Repositories").Element("add");
            // The repository is named Sap1 with the new unit's id; requests refer to it by this
            // name.
            repository.SetAttributeValue("Name", "Sap1");
            repository.SetAttributeValue("UnitId", UnitId);
            // The web app's client section gets the archive server's port.
            config.Root.Element("ArchiveSvSection").Element("TcpChannel").SetAttributeValue("Port", archivePort);
            config.Save(Path.Combine(folder, "Web.config"));
            unifyHost = UnifyServer.Start(Unify, unifyUrl);

            int port = FreePort(20000);
            // The ASMX host is started last, once its Web.config, the archive server and Unify are
            // all in place; it takes the port and the site folder.
            host = Start(Path.Combine(bin, "AsmxHost.exe"), port.ToString(), folder);
            Url = "http://127.0.0.1:" + port + "/PAMerp.asmx";
        }

        /// <summary>Starts a program under Mono and waits for its first line (it is listening then).</summary>
        static Process Start(string exe, params string[] args)
        {
            // Each argument is wrapped in quotes, so paths with spaces stay single arguments on
            // the mono command line.
            var process = Process.Start(new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")))
                { UseShellExecute = false, RedirectStandardOutput = true });
            // Startup lines are read until one contains "istening", which matches both "Listening"
            // and "listening".
            while (!process.StandardOutput.ReadLine().Contains("istening"))
            {
            }
            // The rest of the output is drained in the background so the child never blocks on a
            // full pipe.
            System.Threading.Tasks.Task.Run(() => process.StandardOutput.ReadToEnd());
            return process;
        }

        /// <summary>A free loopback port from <paramref name="first"/> on (the archive server's must be below 5000).</summary>
        static int FreePort(int first)
        {
            // The start is offset by a random 0 to 899. Each port is probed by binding and
            // releasing it, and a SocketException moves on to the next port.
            for (int port = first + new Random().Next(900); ; port++)
            {
                try
                {
                    var listener = new TcpListener(IPAddress.Loopback, port);
                    listener.Start();
                    listener.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }

        public static void Execute(Nornenia.DB.DBAccess.NorneniaDBConnection db, string sql)
        {
            using (var command = db.CreateCommand(null, sql))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Each call opens its own connection. It is also used for DDL and INSERT statements, where
        /// the result is simply ignored.
        /// </summary>
        public object Scalar(string sql)
        {
            using (var db = MariaDb.Connect(Schema))
            using (var command = db.CreateCommand(null, sql))
                return command.ExecuteScalar();
        }

        /// <summary>
        /// The content is passed straight to XElement, so it can be text or nested elements,
        /// including whole arrays of them.
        /// </summary>
        public static XElement E(string name, params object[] content) => new XElement(Ns + name, content);

        /// <summary>
        /// For example, NameValueType("NameValueTypeTab", "BELNR", "4711", "STRING") builds a
        /// NameValueTypeTab element with Name, Value and Type children, all in Ns.
        /// </summary>
        public static XElement NameValueType(string tab, string name, string value, string type) =>
            E(tab, E("Name", name), E("Value", value), E("Type", type));

        /// <summary>Posts a SOAP request; returns the response element, or the fault.</summary>
        public XElement Call(string method, params object[] parameters)
        {
            // The parameters become the children of the method element inside the SOAP body.
            var envelope = new XElement(Soap + "Envelope", new XElement(Soap + "Body", E(method, parameters)));
            var request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            // The concatenation starts with a string, so Ns becomes its plain namespace text
            // rather than an XName, giving the quoted namespace followed by the method name.
            request.Headers["SOAPAction"] = "\"" + Ns + method + "\"";
            using (var writer = new StreamWriter(request.GetRequestStream()))
                writer.Write(envelope.ToString());
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
                return XDocument.Load(response.GetResponseStream()).Root.Element(Soap + "Body").Elements().Single();
        }

        /// <summary>The fault string of a call that must fail.</summary>
        public string Fault(string method, params object[] parameters)
        {
            XElement reply = Call(method, parameters);
            // The Fault element is in the SOAP namespace, but its faultstring child is
            // unqualified.
            Assert.Equal(Soap + "Fault", reply.Name);
            return (string)reply.Element("faultstring");
        }

        public void Dispose()
        {
            // Both processes are killed and awaited, so they have stopped before their folder is
            // deleted.
            foreach (Process process in new[] { host, archiveServer })
            {
                process.Kill();
                process.WaitForExit();
            }
            unifyHost.Close();
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Sharing the collection with CoreTests keeps these tests from running in parallel with it.
    /// </summary>
    [Collection("ArchiveServer")]
    public class SapTests : IClassFixture<SapService>
    {
        readonly SapService sap;
        static XNamespace Ns => SapService.Ns;

        /// <summary>
        /// xUnit creates one SapService for the class, passes it to every test, and disposes it
        /// after the last one.
        /// </summary>
        public SapTests(SapService sap)
        {
            this.sap = sap;
        }

        [Fact]
        public void Wsdl_DescribesTheThirteenWebMethods()
        {
            XNamespace wsdl = "http://schemas.xmlsoap.org/wsdl/";
            XDocument description = XDocument.Load(sap.Url + "?wsdl");
            // The test counts the operations of the first portType in the service description.
            Assert.Equal(13, description.Root.Element(wsdl + "portType").Elements(wsdl + "operation").Count());
        }

        [Fact]
        public void EncryptUrl_ReplacesTheQueryByItsCipherText()
        {
            string url = "http://viewer.example/show.aspx?doc=4711&user=sap";
            string cipherUrl = (string)sap.Call("EncryptUrl", SapService.E("originalUrl", url)).Element(Ns + "CipherUrl");

            Assert.StartsWith("http://viewer.example/show.aspx?", cipherUrl);
            // The query after '?' is URL-decoded and then Base64-decoded. Bytes 0 to 15 are the
            // salt, bytes 16 to 31 the IV, and the rest is the AES cipher text. The key is 32
            // bytes derived from the password and salt with 1000 iterations.
            byte[] cipher = Convert.FromBase64String(HttpUtility.UrlDecode(cipherUrl.Substring(cipherUrl.IndexOf('?') + 1)));
            using (var key = new Rfc2898DeriveBytes(SapService.UrlPassword, cipher.Take(16).ToArray(), 1000))
            using (Aes aes = Aes.Create())
            {
                byte[] plain = aes.CreateDecryptor(key.GetBytes(32), cipher.Skip(16).Take(16).ToArray()).TransformFinalBlock(cipher, 32, cipher.Length - 32);
                Assert.Equal("doc=4711&user=sap", Encoding.UTF8.GetString(plain));
            }
        }

        [Fact]
        public void StartWorkflow_StartsItOnTheUnifyServerWithThePositionDataAsJson()
        {
            // Names with a "$n$" prefix become position entries. "$1$MENGE" = 3 becomes PosNr 1
            // with MENGE 3.0, and "5-" with a trailing minus becomes -5.0 for PosNr 2.
            XElement reply = sap.Call("StartWorkflow", SapService.E("wfInternalId", "WF_INVOICE"), SapService.E("wfStartUser", ""),
                SapService.NameValueType("NameValueTypeTab", "BELNR", "4711", "STRING"),
                SapService.NameValueType("NameValueTypeTab", "$1$MENGE", "3", "NUMBER"),
                SapService.NameValueType("NameValueTypeTab", "$2$MENGE", "5-", "FLOAT"));

            Assert.Equal("1", (string)reply.Element(Ns + "StartWorkflowResult"));
            string started = Assert.Single(sap.Unify.Started.Where(s => s.Contains("BELNR=4711")));
            // An empty start user is sent to Unify as "sap".
            Assert.Contains(" WF_INVOICE sap ", started);
            Assert.Contains("SAPPOSDATA={\"SapPosEntries\":[{\"PosNr\":1, \"MENGE\":3.0}, {\"PosNr\":2, \"MENGE\":-5.0}]}", started);
        }

        [Fact]
        public void StartWorkflow_OfAnUnknownWorkflowFails_ListActiveWorkflowsNamesTheConfiguredOnes()
        {
            Assert.Contains("is not configured", sap.Fault("StartWorkflow", SapService.E("wfInternalId", "WF_NONE"), SapService.E("wfStartUser", "u")));

            XElement reply = sap.Call("ListActiveWorkflows");
            Assert.Equal(new[] { "WF_INVOICE", "WF_ORDER" }, reply.Elements(Ns + "WFTab").Select(e => (string)e));
        }
        /// <summary>
        /// Builds a name/value/type entry, used for filters, updates and workflow data.
        /// </summary>
        static XElement Nvt(string name, string value, string type) => SapService.NameValueType("NameValueTypeTab", name, value, type);

        /// <summary>
        /// Builds a name/type pair, used to request fields or to describe import columns.
        /// </summary>
        static XElement NameType(string name, string type) => SapService.E("NameTypeTab", SapService.E("Name", name), SapService.E("Type", type));

        [Fact]
        public void GetFields_ListsTheUnitsPropertiesUnderTheirSapNames()
        {
            // The repository is configured as Sap1, so this upper-case request shows that the name
            // is matched without regard to case.
            XElement reply = sap.Call("GetFields", SapService.E("repository", "SAP1"));

            // Each field is flattened to "Name:Type". The DATE column BUDAT appears twice, once as
            // DATE and once as TIME, and the retention pseudo-field comes last.
            var fields = reply.Elements(Ns + "AUFieldTab").Select(f => (string)f.Element(Ns + "Name") + ":" + (string)f.Element(Ns + "Type")).ToList();
            Assert.Contains("MANDT:STRING", fields);
            Assert.Contains("ARC_DOC_ID:STRING", fields);
            Assert.Contains("SAP_P2E_STAT:NUMBER", fields);
            Assert.Contains("BUDAT:DATE", fields);
            Assert.Contains("BUDAT:TIME", fields);
            Assert.Equal("EX:RetentionTimeMonths:NUMBER", fields.Last());
        }

        [Fact]
        public void UpdateDocs_ChangesThePropertyAndRetentionOfTheDocumentWithThatSapDocId()
        {
            // The test points the in-process archive access at the service's config, so the
            // document it archives lands in the same database the web service uses.
            NorneniaArchiveAccessInt.ResetConfiguration(sap.ArchiveConfig, false);
            INorneniaArchive session = NorneniaArchiveAccessInt.Single.Connect(new PAUser(1, "syscontentserver@ip", 0), "box");
            IDocument doc = session.DocTemplate(1, sap.UnitId);
            doc.UserProps["SAPDOCID"].Value = "UPD-1";
            doc.UserProps["BELNR"].Value = "old";
            session.Archive(doc);

            // The first entry sets BELNR, a retention of 24 months, and two SAP_P2E_STAT values;
            // the second names a SAP document id that does not exist.
            XElement reply = sap.Call("UpdateDocs", SapService.E("repository", "Sap1"),
                SapService.E("UpdateDocTab", SapService.E("Sapdocid", "UPD-1"), Nvt("BELNR", "4711", "STRING"), Nvt("EX:RetentionTimeMonths", "24", "NUMBER"),
                    Nvt("SAP_P2E_STAT", "1.5e+0", "FLOAT"), Nvt("SAP_P2E_STAT", "2.5e+0", "FLOAT")),
                SapService.E("UpdateDocTab", SapService.E("Sapdocid", "UPD-NONE"), Nvt("BELNR", "1", "STRING")));

            // Only the entry that matched no document is reported back.
            Assert.Equal("UPD-NONE", (string)Assert.Single(reply.Elements(Ns + "UpdateResultTab")).Element(Ns + "Sapdocid"));
            IDocument changed = session.RetrieveByDesc(1, sap.UnitId, new[] { new DescValue("SAPDOCID", "UPD-1") });
            Assert.Equal("4711", changed.UserProps["BELNR"].Value);
            // The two values for the same field are added: 1.5 + 2.5 = 4.
            Assert.Equal(4m, Convert.ToDecimal(changed.UserProps["SAP_P2E_STAT"].Value));
            Assert.Equal(24, ((InternalDoc)changed).ExplicitRetentionTimeMonths);

            // with a file named, the changes are saved in the updates folder; a file elsewhere is refused
            string elsewhere = Path.Combine(Path.GetTempPath(), "updates-" + Guid.NewGuid().ToString("N") + ".xml");
            // A saveAsFile path outside the updates folder is refused with a fault that names it,
            // and no file is written.
            Assert.Contains(elsewhere, sap.Fault("UpdateDocs", SapService.E("repository", "Sap1"), SapService.E("UpdateDocTab", SapService.E("Sapdocid", "UPD-1")), SapService.E("saveAsFile", elsewhere)));
            Assert.False(File.Exists(elsewhere));
            // A bare file name is saved under App_Data in the copied site folder.
            sap.Call("UpdateDocs", SapService.E("repository", "Sap1"), SapService.E("UpdateDocTab", SapService.E("Sapdocid", "UPD-1")), SapService.E("saveAsFile", "updates.xml"));
            Assert.Contains("UPD-1", File.ReadAllText(Path.Combine(sap.folder, "App_Data", "updates.xml")));
        }

        [Fact]
        public void StartGetGetNewDocsEndGet_MoveTheFilteredDocumentsThroughTheirSapStates()
        {
            // Three description rows are inserted directly: two for mandant 100 and one for
            // mandant 200, all with SAP_P2E_STAT 0.
            foreach (var (docId, mandant) in new[] { ("P2E-1", "100"), ("P2E-2", "100"), ("P2E-3", "200") })
                sap.Scalar($"INSERT INTO {sap.Tables.Desc} (DOCID, DOCVER, DOCCREATIONDATE, SAPMANDANT, SAPDOCTYPE, SAPOBJECT, SAPDOCID, SAPOBJECTID, SAPTECHTYPE, SAP_P2E_STAT, BELNR) " +
                    $"VALUES ('{docId}', 1, TIMESTAMP '2024-01-31 13:45:00', '{mandant}', 'ZINV', 'BKPF', '{docId}', 'OBJ', 'PDF', 0, 'B{docId}')");
            // ARCHIV_ID is a well-known SAP name that the unit has no column for: the filter skips it.
            XElement[] filter = { Nvt("ARCHIV_ID", "Sap1", "STRING"), Nvt("MANDT", "100", "STRING") };

            // The filter's MANDT matches the SAPMANDANT column, so the two mandant-100 rows are
            // counted.
            Assert.Equal("2", (string)sap.Call("StartGet", SapService.E("repository", "Sap1"), filter).Element(Ns + "StartGetResult"));
            // The call asks for up to 10 rows and requests BELNR as an extra field, which comes
            // back in each document's NameValueTypeTab.
            XElement docs = sap.Call("GetNewDocs", SapService.E("repository", "Sap1"), SapService.E("rows", 10), filter, NameType("BELNR", "STRING"));
            var sent = docs.Elements(Ns + "P2E_ImpTab").ToList();
            Assert.Equal(new[] { "P2E-1", "P2E-2" }, sent.Select(d => (string)d.Element(Ns + "Sapdocid")).OrderBy(d => d));
            // The creation date is returned as eight digits (year, month, day) with the time
            // dropped.
            Assert.Equal("20240131", (string)sent[0].Element(Ns + "Doccreationdate"));
            Assert.Equal("BP2E-1", (string)sent.Single(d => (string)d.Element(Ns + "Sapdocid") == "P2E-1").Element(Ns + "NameValueTypeTab").Element(Ns + "Value"));
            // Only P2E-2 is confirmed as sent, and EndGet reports 1.
            Assert.Equal("1", (string)sap.Call("EndGet", SapService.E("repository", "Sap1"), filter, SapService.E("ArcDocIdTab", "P2E-2"), SapService.E("sentDocuments", 1)).Element(Ns + "EndGetResult"));

            // The fetched but unconfirmed P2E-1 ends at 10, the confirmed P2E-2 at 3, and P2E-3,
            // which the filter skipped, keeps 0.
            Assert.Equal("10 3 0", string.Join(" ", new[] { "P2E-1", "P2E-2", "P2E-3" }.Select(d => sap.Scalar($"SELECT SAP_P2E_STAT FROM {sap.Tables.Desc} WHERE DOCID = '{d}'"))));
        }

        [Fact]
        public void StartTabInsertTabEndTab_CopyTheImportedRowsIntoTheTargetTable_WhileTheTableIsLocked()
        {
            // The import table and the target table are created with the same three columns.
            sap.Scalar("CREATE TABLE ZMAT_TMP (MATNR VARCHAR2(18), MENGE NUMBER(10,2), BUDAT DATE)");
            sap.Scalar("CREATE TABLE ZMAT (MATNR VARCHAR2(18), MENGE NUMBER(10,2), BUDAT DATE)");
            // StartTab returns a lock id for the table. A second StartTab on the same table while
            // it is locked returns no result element.
            string id = (string)sap.Call("StartTab", SapService.E("TableTab", "ZMAT_TMP")).Element(Ns + "StartTabResult");
            Assert.NotNull(id);
            Assert.Null(sap.Call("StartTab", SapService.E("TableTab", "ZMAT_TMP")).Element(Ns + "StartTabResult"));

            // BUDAT is listed twice, as DATE and TIME, so each row's four strings fill three
            // columns: the date and time strings combine into one BUDAT, such as 13:45:00 for M-1.
            XElement inserted = sap.Call("InsertTab", SapService.E("id", id), SapService.E("tabNameTemp", "ZMAT_TMP"),
                NameType("MATNR", "STRING"), NameType("MENGE", "NUMBER"), NameType("BUDAT", "DATE"), NameType("BUDAT", "TIME"),
                SapService.E("RowTab", SapService.E("Columns", SapService.E("string", "M-1"), SapService.E("string", "12.5"), SapService.E("string", "20240131"), SapService.E("string", "134500"))),
                SapService.E("RowTab", SapService.E("Columns", SapService.E("string", "M-2"), SapService.E("string", "3"), SapService.E("string", "20240201"), SapService.E("string", "000000"))));
            Assert.Equal("2", (string)inserted.Element(Ns + "InsertTabResult"));
            // With clearFirst set, EndTab copies the listed temp fields into the target fields,
            // empties the temp table and releases the lock, as the checks below show.
            sap.Call("EndTab", SapService.E("id", id), SapService.E("clearFirst", true), SapService.E("TableImportTab",
                SapService.E("TabNameTemp", "ZMAT_TMP"), SapService.E("TabName", "ZMAT"), SapService.E("TabFieldsTemp", "MATNR,MENGE,BUDAT"), SapService.E("TabFields", "MATNR,MENGE,BUDAT")));

            Assert.Equal(12.5m, Convert.ToDecimal(sap.Scalar("SELECT MENGE FROM ZMAT WHERE MATNR = 'M-1'")));
            Assert.Equal(new DateTime(2024, 1, 31, 13, 45, 0), Convert.ToDateTime(sap.Scalar("SELECT BUDAT FROM ZMAT WHERE MATNR = 'M-1'")));
            Assert.Equal(0m, Convert.ToDecimal(sap.Scalar("SELECT COUNT(*) FROM ZMAT_TMP")));
            // StartTab succeeds again, which shows the lock from the first call is gone.
            Assert.NotNull(sap.Call("StartTab", SapService.E("TableTab", "ZMAT_TMP")).Element(Ns + "StartTabResult"));
        }

        [Fact]
        public void EndCancelTab_EmptiesTheImportTablesAndReleasesTheirLock()
        {
            sap.Scalar("CREATE TABLE ZCANCEL_TMP (MATNR VARCHAR2(18))");
            string id = (string)sap.Call("StartTab", SapService.E("TableTab", "ZCANCEL_TMP")).Element(Ns + "StartTabResult");
            sap.Call("InsertTab", SapService.E("id", id), SapService.E("tabNameTemp", "ZCANCEL_TMP"), NameType("MATNR", "STRING"),
                SapService.E("RowTab", SapService.E("Columns", SapService.E("string", "M-9"))));

            // Cancelling returns 1 and discards the inserted row.
            Assert.Equal("1", (string)sap.Call("EndCancelTab", SapService.E("id", id)).Element(Ns + "EndCancelTabResult"));
            Assert.Equal(0m, Convert.ToDecimal(sap.Scalar("SELECT COUNT(*) FROM ZCANCEL_TMP")));
            // The lock is kept as a row in NORNENIA_ERP_TABLE_IMPORT under its LOCKID, and the
            // cancel removes that row.
            Assert.Equal(0m, Convert.ToDecimal(sap.Scalar($"SELECT COUNT(*) FROM NORNENIA_ERP_TABLE_IMPORT WHERE LOCKID = '{id}'")));
        }

        [Fact]
        public void UnknownRepositoryAndEmptyFilter_AreRefused()
        {
            // The fault for an unknown repository names it, and StartGet without any filter
            // entries is refused.
            Assert.Contains("NOPE", sap.Fault("GetFields", SapService.E("repository", "NOPE")));
            Assert.Contains("filter", sap.Fault("StartGet", SapService.E("repository", "Sap1")));
        }
    }
}
