/*
 * Integration tests for the archive server, all run against one database schema created and seeded
 * once per test class. Each test writes its own temporary config file with WriteConfig, pointing
 * at that schema and at a shared shelf folder. The TCP test starts the server in a separate
 * process and talks to it through ArchiveClient. The other tests drive the in-process singleton
 * NorneniaArchiveAccessInt.Single, usually after ResetConfiguration. Because that singleton, the
 * shelf folder and the probe plugin's static field are shared, the tests depend on the
 * ArchiveServer collection to keep them from running in parallel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Nornenia.Archive;
using Nornenia.Archive.API;
using Nornenia.Archive.Config;
using Nornenia.DB;
using Xunit;

namespace Nornenia.Tests
{
    /// <summary>
    /// The archive server (002) over the MariaDB stand-in: its start program, sessions, users,
    /// annotation rights and configuration reset.
    /// </summary>
    [Collection("ArchiveServer")]
    public class ServerTests
    {
        /// <summary>
        /// One unique shelf path per test run, shared by every test; the configs also use it with a
        /// "-local" suffix as localRoot.
        /// </summary>
        static readonly string Shelf = Path.Combine(Path.GetTempPath(), "nornenia-shelf-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Built once by the static initializer, so all tests and every config written here share
        /// the same seeded schema.
        /// </summary>
        static readonly string Schema = CreateSchema();

        /// <summary>
        /// Creates a new schema, runs the install script one statement at a time, then seeds user 7
        /// with annotation and stamp rights in group 1.
        /// </summary>
        static string CreateSchema()
        {
            var schema = MariaDb.NewSchema();
            using (var connection = MariaDb.Connect(schema))
            {
                // The install script is read from the sql folder next to the test binaries, so it
                // must be copied to the output directory.
                var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "install_users_rights_stamps.sql"));
                // Splitting on ';' leaves an empty or whitespace-only piece after the final
                // statement, which the length check skips.
                foreach (var statement in script.Split(';'))
                {
                    // Lines that begin with "--" are dropped before trimming, so a piece holding
                    // only comments becomes empty and is not executed.
                    var text = string.Join("\n", Array.FindAll(statement.Split('\n'), line => !line.TrimStart().StartsWith("--"))).Trim();
                    if (text.Length > 0)
                        Execute(connection, text);
                }
                Execute(connection, "INSERT INTO users (id, username, tenant_id) VALUES (7, 'alice', 0)");
                // Adds user 7 to annotation group 1; the permission row below applies to archive
                // 1, unit 1.
                Execute(connection, "INSERT INTO annotation_gruppe (group_id, id) VALUES (1, 7)");
                // FLineItem (101): Read|Write|Print|Export (15) less Write (2).
                Execute(connection, "INSERT INTO annotation_permissions (group_id, archive, archivalunit, annotationtype, allwrite, denywrite) VALUES (1, 1, 1, 101, 15, 2)");
                Execute(connection, "INSERT INTO stempel (stampid, displayname) VALUES (1, 'Approved')");
                Execute(connection, "INSERT INTO stempel (stampid, displayname) VALUES (2, 'Rejected')");
                // Adds user 7 to stamp group 1, separately from the annotation group membership.
                Execute(connection, "INSERT INTO stempel_gruppe (group_id, id) VALUES (1, 7)");
                // Stamp 2: Read only, so not offered to the user.
                Execute(connection, "INSERT INTO stempel_permissions (group_id, archive, archivalunit, stampid, allwrite, denywrite) VALUES (1, 1, 1, 2, 1, 0)");
            }
            return schema;
        }

        /// <summary>
        /// Runs one statement and ignores any result.
        /// </summary>
        static void Execute(Nornenia.DB.DBAccess.NorneniaDBConnection connection, string text)
        {
            using (var command = connection.CreateCommand(null, text))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Without a channel the file declares no ArchiveSvSection: that is what makes ArchiveClient
        /// start the server in its own process.
        /// </summary>
        static string WriteConfig(string channel)
        {
            // A fresh file name per call, so tests never overwrite each other's config.
            var file = Path.Combine(Path.GetTempPath(), "nornenia-server-" + Guid.NewGuid().ToString("N") + ".config");
            // The section declaration is added only when a channel element is passed; an empty
            // channel yields neither a declaration nor an element.
            var declaration = channel.Length > 0 ? @"<section name=""ArchiveSvSection"" type=""Nornenia.Archive.ArchiveSvSection, Nornenia"" />" : "";
            File.WriteAllText(file, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""archive"" type=""Nornenia.Archive.NorneniaConfigSection, Nornenia.Archive"" />
    {declaration}
  </configSections>
  <archive defaultArchive=""1"" LocationID=""0"" shelveLocation=""{Shelf}"" localRoot=""{Shelf}-local"">
    <archives><add id=""1"" name=""Archive"" dbType=""ORACLE"" connectionString=""{MariaDb.ConnectionString(Schema)}"" /></archives>
  </archive>
  {channel}
</configuration>");
            return file;
        }

        /// <summary>
        /// Builds a document from the archive 1 templates for the given unit, sets TITLE and
        /// attaches one content whose bytes, size and MD5 come from the ASCII text, then archives
        /// it and returns the new EID.
        /// </summary>
        static EID Store(INorneniaArchive session, short unit, string title, string text)
        {
            var doc = session.DocTemplate(1, unit);
            doc.UserProps["TITLE"].Value = title;
            var content = session.ConTemplate(1, unit);
            var bytes = System.Text.Encoding.ASCII.GetBytes(text);
            content.File.SetClientFile(new MemoryStream(bytes), "page.txt", bytes.Length, Md5Value.CreateMD5(bytes));
            doc.Contents.Add(content);
            return session.Archive(doc);
        }

        [Fact]
        public void ClientInAnotherProcessGetsSessionOverTcp()
        {
            // The port comes from Helper.PortFindFree(4100) and is written into the TcpChannel
            // element, so the server and the client read the same endpoint from one file.
            var config = WriteConfig($@"<ArchiveSvSection><TcpChannel ServerName=""localhost"" Port=""{Nornenia.Utils.Helper.PortFindFree(4100)}"" Secure=""false"" /></ArchiveSvSection>");
            // Unit 2 is created and saved through the same config file before the server process
            // is started with it.
            var unit = new UnitConfigurator(config, 1).Create(2, "Remote", UnitCreationOptions.NorneniaLocalStorage, null);
            unit.AddNorneniaColumn(TableType.Description, "TITLE", "VARCHAR2(100)", true);
            unit.Save();
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bravetra.Preisanpassung.Server.Access.exe");
            // The server runs under mono with the config path as its argument; standard output is
            // redirected so the test can read the server's first line.
            using (var server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" \"{config}\"") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    // ReadLine blocks until the server prints its first line, so the client
                    // connects only after the server reports that it is listening.
                    Assert.StartsWith("Archive server listening on tcp://", server.StandardOutput.ReadLine());
                    // The client's channel serves the content stream the server reads back while storing.
                    var client = ArchiveClient.CreateFromConfig(config);
                    var access = client.Connect();
                    var user = access.FindUserByName("alice");
                    Assert.Equal(7, user.Id);
                    var session = access.Connect(user, "box");
                    var eid = Store(session, 2, "Invoice remote", "second page");

                    // "Invoice%" matches the stored title "Invoice remote", so the search returns
                    // exactly that EID (limit 10).
                    Assert.Equal(new[] { eid }, session.SearchEids(1, 2, new[] { new SearchParam("TITLE", false, SearchOperator.Like, "Invoice%") }, 10, out bool more));
                    // Offset 3, length 4 of "second page": s0 e1 c2 o3 n4 d5 space6, giving "ond
                    // ".
                    using (var range = session.GetFileRange(session.Retrieve(eid).Contents[0].File.Id, 3, 4))
                    using (var reader = new StreamReader(range.File))
                        Assert.Equal("ond ", reader.ReadToEnd());
                    // Keeps the client reachable until the ranged read is finished.
                    GC.KeepAlive(client);
                }
                finally
                {
                    // The server may already have exited; it is killed only while it still runs.
                    if (!server.HasExited)
                        server.Kill();
                }
            }
        }

        [Fact]
        public void ConfigWithArchiveSectionAndNoChannelStartsServerInProcess()
        {
            var config = WriteConfig("");
            // With no channel in the file, Connect returns the in-process singleton itself rather
            // than a remote proxy.
            Assert.Same(NorneniaArchiveAccessInt.Single, ArchiveClient.CreateFromConfig(config).Connect());
            Assert.Equal(Path.GetFullPath(config), NorneniaArchiveAccessInt.Single.ConfigFile);
        }

        [Fact]
        public void InProcessServerAuditsAnAuditedUnitWithTheAuditSectionOfItsConfig()
        {
            var config = WriteConfig("");
            var xml = System.Xml.Linq.XDocument.Load(config);
            // Only the audit file's configSections entries and its Nornenia.Audit element are
            // copied into this test's config.
            var audit = System.Xml.Linq.XDocument.Load(AuditTests.ConfigFile).Root;
            // The audit manager starts without an audit section: only the file handed to ArchiveClient holds one.
            Nornenia.Audit.Rules.Manager.LoadConfiguration(WriteConfig(""));
            xml.Root.Element("configSections").Add(audit.Element("configSections").Elements());
            xml.Root.Add(audit.Element("Nornenia.Audit"));
            xml.Save(config);
            var section = NorneniaConfigSection.OpenFile(config, out var configuration);
            var unit = new UnitConfigurator(section, configuration, 1).Create(3, "Audited", UnitCreationOptions.NorneniaLocalStorage, null);
            unit.AddNorneniaColumn(TableType.Description, "TITLE", "VARCHAR2(100)", true);
            // The audit flag is set on the section object the configurator was built from, before
            // unit.Save writes it.
            section.archives.FindById(1).units.FindById(3).audit = true;
            unit.Save();

            var session = ArchiveClient.CreateFromConfig(config).Connect().Connect(new PAUser(7, "alice", 0), "box");
            var eid = Store(session, 3, "audited", "a");
            session.Retrieve(eid);
            // WaitFor polls until a read entry for this EID arrives; the assertion then expects
            // exactly one such entry, holding only "read:" plus the text EID.
            AuditTests.WaitFor(() => AuditTests.Received("read", eid.TextEid).Count > 0);
            Assert.Equal(new[] { "read:" + eid.TextEid }, AuditTests.Received("read", eid.TextEid).Single());
        }

        [Fact]
        public void AnnotationRightsForUserAreAllowedLessDenied()
        {
            NorneniaArchiveAccessInt.ResetConfiguration(WriteConfig(""), false);
            var rights = NorneniaArchiveAccessInt.Single.Connect(new PAUser(7, "alice", 0), "box").AnnotationRightsForUser(1, 1);
            // Row for type 101: allwrite 15 minus denywrite 2 is 13, i.e. Read, Print and Export.
            Assert.Equal(Permissions.Read | Permissions.Print | Permissions.Export, rights.FLineItem);
            // No row: internal notes get no rights, every other type all of them.
            Assert.Equal(Permissions.None, rights.NoteInternItem);
            Assert.Equal(Permissions.Read | Permissions.Write | Permissions.Print | Permissions.Export, rights.LineItem);
        }

        [Fact]
        public void StampsForUserAreThoseWithWriteRights()
        {
            NorneniaArchiveAccessInt.ResetConfiguration(WriteConfig(""), false);
            var session = NorneniaArchiveAccessInt.Single.Connect(new PAUser(7, "alice", 0), "box");
            // Both seeded stamps are listed for everyone; for user 7 only stamp 1, which has no
            // permission row, is offered, while stamp 2's row grants just Read.
            Assert.Equal(new[] { 1, 2 }, session.AvailableStampsForAll(1, 1).Select(stamp => stamp.Stampid));
            Assert.Equal(new[] { 1 }, session.AvailableStampsForUser(1, 1).Select(stamp => stamp.Stampid));
        }

        [Fact]
        public void ShelvedDocumentIsAPacketUntilUndone()
        {
            var config = WriteConfig("");
            // Unit 1 is created with normal options before the reset, so the server loads it.
            new Nornenia.Archive.Config.UnitConfigurator(config, 1).Create(1, "Docs", Nornenia.Archive.Config.UnitCreationOptions.normal, null).Save();
            NorneniaArchiveAccessInt.ResetConfiguration(config, false);
            var session = NorneniaArchiveAccessInt.Single.Connect(new PAUser(7, "alice", 0), "box");
            var doc = session.DocTemplate(1, 1);
            var content = session.ConTemplate(1, 1);
            content.File.SetClientFile(new MemoryStream(new byte[] { 1, 2, 3 }), "a.bin", 3, Md5Value.CreateMD5(new byte[] { 1, 2, 3 }));
            doc.Contents.Add(content);
            var eid = session.Shelve(doc);
            // Single requires the shelf to hold exactly one packet folder, so no earlier shelve
            // may still be pending.
            var packet = Directory.GetDirectories(Shelf).Single();
            Assert.True(File.Exists(Path.Combine(packet, "packet.xml")));
            // Each content file in the packet is named after its ConId with "_1" appended.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(packet, content.ConId + "_1")));
            session.UndoShelve(eid);
            // UndoShelve removes the whole packet folder.
            Assert.Empty(Directory.GetDirectories(Shelf));
        }

        /// <summary>
        /// Records the server instance it was started with in a static field, and clears it on
        /// Stop, so the test can see when a start or restart happens.
        /// </summary>
        public class ProbePlugIn : IPlugIn
        {
            public static NorneniaArchiveAccessInt StartedWith;

            public void Start(NorneniaArchiveAccessInt server) => StartedWith = server;

            public void Stop() => StartedWith = null;
        }

        [Fact]
        public void PluginOfTheDatabaseIsLoadedAndStarted()
        {
            NorneniaArchiveAccessInt.ResetConfiguration(WriteConfig(""), false);
            // The plugin context uses the test schema's connection string, so the plugin saved
            // below lands in the same database the server reads.
            var context = new Nornenia.Plugins.PluginContext(MariaDb.ConnectionString(Schema), Nornenia.Plugins.Id_System.Id_NorneniaPlugins.HostId, Path.GetTempPath());
            using (var db = MariaDb.Connect(Schema))
            {
                var plugin = new Nornenia.Plugins.Plugin(context) { Name = "Probe", Active = true };
                plugin.Files.Add(new Nornenia.Plugins.PluginFile(plugin, typeof(ProbePlugIn).Assembly.Location, Nornenia.Plugins.FileType.Managed));
                plugin.Save(db, context, null);
            }
            // Loads and starts the plugins now stored in the database, including the probe saved
            // above.
            NorneniaArchiveAccessInt.RestartPlugins();
            var info = NorneniaArchiveAccessInt.Single.Connect(new PAUser(7, "alice", 0), "box").GetLoadedPlugInInfo();
            // Exactly one plugin entry is reported, starting with "Probe:" and naming
            // ProbePlugIn's full type name.
            Assert.StartsWith("Probe:", Assert.Single(info));
            Assert.Contains(typeof(ProbePlugIn).FullName, info[0]);
            Assert.Same(NorneniaArchiveAccessInt.Single, ProbePlugIn.StartedWith);

            // a change in its folder restarts the plugin: its new object is started again
            ProbePlugIn.StartedWith = null;
            // The folder suffix is the text between the first ':' or '='; an entry such as
            // "Probe:5=..." gives "Probe_5".
            string folder = Path.Combine(Path.GetDirectoryName(typeof(NorneniaArchiveAccessInt).Assembly.Location), "Plugins", "Probe_" + info[0].Split(':', '=')[1]);
            File.WriteAllText(Path.Combine(folder, "changed.txt"), "x");
            // Waits up to 10000 ms for the restarted plugin object to call Start.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => ProbePlugIn.StartedWith != null, 10000));
        }

        [Fact]
        public void MergeFileToFileCopiesTheArchiveSection()
        {
            var from = WriteConfig("");
            // ConfigurationMergeFileToFile takes executable paths; each config is expected at the
            // exe path plus ".config", so empty exe files are created beside both configs.
            var into = Path.Combine(Path.GetTempPath(), "nornenia-client-" + Guid.NewGuid().ToString("N") + ".exe");
            File.Move(from, from + ".exe.config");
            File.WriteAllText(from + ".exe", "");
            File.WriteAllText(into, "");
            File.WriteAllText(into + ".config", @"<?xml version=""1.0"" encoding=""utf-8""?><configuration />");
            NorneniaArchiveAccessInt.ConfigurationMergeFileToFile(into, from + ".exe");
            // The merged file must contain the source archive's connection string.
            var merged = new NorneniaConfigLoader().Load(into + ".config");
            Assert.Equal(MariaDb.ConnectionString(Schema), merged.archives.FindById(1).connectionString);
        }

        [Fact]
        public void ConnectConfigurationLoadsAnotherFile()
        {
            NorneniaArchiveAccessInt.ResetConfiguration(WriteConfig(""), false);
            var config = WriteConfig("");
            // ConnectConfiguration returns the same singleton and switches its ConfigFile to the
            // new path.
            Assert.Same(NorneniaArchiveAccessInt.Single, NorneniaArchiveAccessInt.ConnectConfiguration(config));
            Assert.Equal(Path.GetFullPath(config), NorneniaArchiveAccessInt.Single.ConfigFile);
        }

        [Fact]
        public void ResetConfigurationPicksUpChangedFile()
        {
            var config = WriteConfig("");
            NorneniaArchiveAccessInt.ResetConfiguration(config, false);
            // Only LocationID changes, from 0 to 3; the second reset must reread the file for the
            // session to see 3.
            File.WriteAllText(config, File.ReadAllText(config).Replace(@"LocationID=""0""", @"LocationID=""3"""));
            NorneniaArchiveAccessInt.ResetConfiguration(config, false);
            var session = (NorneniaArchiveAccessInt.NorneniaArchiveConnection)NorneniaArchiveAccessInt.Single.Connect(new PAUser(7, "alice", 0), "box");
            Assert.Equal(3, session.Location);
        }
    }
}
