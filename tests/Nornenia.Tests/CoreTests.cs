/*
 * Checks the core archive types and the client's connection path. It covers equality, ordering and
 * parsing of PAUser and EID, how EID and NorneniaArgumentException survive serialization, the
 * config loader reading an XML section either directly or through a JSON pointer, and
 * ArchiveClient reaching a server object over a remoting TCP channel. WriteArchiveConfig writes a
 * config file into a fresh folder from NewDir, and both the loader tests and the client test use
 * it. The client test registers its channel and publishes its server object before it loads that
 * config, and it removes both in finally.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Binary;
using Nornenia.Archive;
using Nornenia.Archive.API;
using Nornenia.Config;
using Xunit;

namespace Nornenia.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection never run in parallel, so two tests cannot publish
    /// under the same URI at the same time.
    /// </summary>
    [Collection("ArchiveServer")] // the client test publishes at "NorneniaArchiveAccess", as the server tests do
    public class CoreTests
    {
        [Fact]
        public void PAUser_EqualsByAllFieldsAndOrdersByName()
        {
            var a = new PAUser(1, "a", 7);
            // The == operator compares all three constructor values, so an equal copy built
            // separately matches.
            Assert.True(a == new PAUser(1, "a", 7));
            Assert.NotEqual(a, new PAUser(1, "b", 7));
            // Ordering goes by name, not by the first value: id 2 with name "a" sorts before id 1
            // with name "b".
            Assert.True(new PAUser(2, "a", 7).CompareTo(new PAUser(1, "b", 7)) < 0);
            // A user built from zeros reports itself as not valid.
            Assert.False(new PAUser(0, "x", 0).IsValid);
        }

        const string DocId = "20240101120000ABCDEF";

        [Fact]
        public void EID_ParsesFormatsAndCompares()
        {
            // ToString and TryParse must round-trip, and the string constructor must give the same
            // value.
            var eid = new EID(26, 43, 7, DocId);
            string text = eid.ToString();
            Assert.Equal(eid, EID.TryParse(text));
            Assert.Equal(eid, new EID(text));
            // The packed form also parses: 26 is written as hex 1A padded to eight digits, 43 as
            // hex 2B padded to three, and 7 as 007, followed directly by the document id.
            Assert.Equal(eid, EID.TryParse("0000001A02B007" + DocId));
            Assert.Equal(DocId, EID.DocIdFromEID(text));
            // Comparison falls through to the third value when the first two are equal (7 < 8),
            // and the second value outweighs the third (44 with 0 sorts after 43 with 7).
            Assert.True(eid.CompareTo(new EID(26, 43, 8, DocId)) < 0);
            Assert.True(new EID(26, 44, 0, DocId).CompareTo(eid) > 0);
            // The document id takes part in equality, so a single extra character makes the ids
            // unequal.
            Assert.NotEqual(eid, new EID(26, 43, 7, DocId + "1"));

            // A DataContractSerializer round-trip through memory must give back an equal EID.
            var contract = new System.Runtime.Serialization.DataContractSerializer(typeof(EID));
            var stream = new MemoryStream();
            contract.WriteObject(stream, eid);
            stream.Position = 0;
            Assert.Equal(eid, contract.ReadObject(stream));
        }

        [Fact]
        public void EID_RejectsMalformedIds()
        {
            // TryParse returns null rather than throwing for a short document id, a non-hex field,
            // or text with no document id.
            Assert.Null(EID.TryParse("0000001A,02B,007,SHORT"));
            Assert.Null(EID.TryParse("0000001A,XYZ,007," + DocId));
            Assert.Null(EID.TryParse("0000001A02B"));
            // The second value must fit three hex digits, so 4096 (0x1000) is refused; the third
            // value is refused at 1000.
            Assert.Throws<NorneniaArgumentException>(() => new EID(1, 4096, 0, DocId));
            Assert.Throws<NorneniaArgumentException>(() => new EID(1, 1, 1000, DocId));
            // The string constructor throws instead of returning null, and ParamName carries the
            // error code rather than a parameter name.
            var ex = Assert.Throws<NorneniaArgumentException>(() => new EID("0000001A,02B"));
            Assert.Equal(ResourceErrorCode.MALFORMED_EID, ex.ParamName);
            // When the text fails while a field is being parsed, the FormatException is kept as
            // the inner exception.
            var inner = Assert.Throws<NorneniaArgumentException>(() => new EID("0000001A,XYZ,007," + DocId));
            Assert.IsType<FormatException>(inner.InnerException);

            // Exceptions travel to remoting clients serialized: the message survives the trip.
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, ex);
                stream.Position = 0;
                var back = (NorneniaArgumentException)formatter.Deserialize(stream);
                Assert.Equal(ex.Message, back.Message);
                // ParamName, which holds the error code, must come back after the trip as well.
                Assert.Equal(ex.ParamName, back.ParamName);
            }
        }

        /// <summary>
        /// Writes an archive config that declares ArchiveSvSection by type name and sets only a TCP
        /// channel on the given port; AllowedUser is a comma-and-space separated list.
        /// </summary>
        static string WriteArchiveConfig(string dir, int port)
        {
            string file = Path.Combine(dir, "archive.config");
            File.WriteAllText(file, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""ArchiveSvSection"" type=""Nornenia.Archive.ArchiveSvSection, Nornenia"" />
  </configSections>
  <ArchiveSvSection>
    <TcpChannel ServerName=""127.0.0.1"" Port=""{port}"" Secure=""false"" AllowedUser=""alice, bob"" />
  </ArchiveSvSection>
</configuration>");
            return file;
        }

        /// <summary>
        /// Each call creates a new, uniquely named temp folder, so tests never see each other's
        /// files; the folders are not removed.
        /// </summary>
        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ConfigLoader_LoadsSectionFromConfigFile()
        {
            string file = WriteArchiveConfig(NewDir(), 4711);
            // Load takes the config file path itself when the loader is built without a JSON
            // pointer.
            var section = new NorneniaConfigLoader<ArchiveSvSection>().Load(file);
            Assert.True(section.TcpChannel.ElementInformation.IsPresent);
            // ElementInformation.IsPresent shows which channel element the file actually contains;
            // the IPC element is absent here.
            Assert.False(section.IpcChannel.ElementInformation.IsPresent);
            Assert.Equal("127.0.0.1", section.TcpChannel.ServerName);
            Assert.Equal(4711, section.TcpChannel.Port);
            Assert.False(section.TcpChannel.Secure);
            // The AllowedUser list is split at the commas and the names are trimmed, and an
            // AllowedServer attribute that is not there yields an empty list.
            Assert.Equal(new[] { "alice", "bob" }, section.TcpChannel.AllowedUser);
            Assert.Empty(section.TcpChannel.AllowedServer);
            Assert.NotNull(section.GetConfigHash());
        }

        [Fact]
        public void ConfigLoader_FollowsJsonPointerAndReturnsNullForMissingFile()
        {
            string dir = NewDir();
            WriteArchiveConfig(dir, 4712);
            string json = Path.Combine(dir, "appsettings.json");
            // The JSON value is a path relative to the JSON file; the config exists only in that
            // folder, so the loader must resolve it there.
            File.WriteAllText(json, @"{ ""NorneniaConfig"": { ""Path"": ""archive.config"" } }");

            // The constructor argument names the JSON key path that leads to the config file.
            var section = new NorneniaConfigLoader<ArchiveSvSection>("NorneniaConfig/Path").Load(json);
            Assert.Equal(4712, section.TcpChannel.Port);

            // A missing file makes Load return null, while the static LoadFromFile throws
            // ArgumentException for the same path.
            Assert.Null(new NorneniaConfigLoader<ArchiveSvSection>().Load(Path.Combine(dir, "missing.config")));
            Assert.Throws<ArgumentException>(() => NorneniaConfigLoader<ArchiveSvSection>.LoadFromFile(Path.Combine(dir, "missing.config")));
        }

        [Fact]
        public void ArchiveClient_ConnectsThroughTheConfiguredTcpChannel()
        {
            // Below 5000: the client listens on the next free port from there (Helper.PortFindFree).
            int port = Nornenia.Utils.Helper.PortFindFree(4000);
            // The channel name includes the port, so it cannot clash with a channel that another
            // test registered.
            var channel = new System.Runtime.Remoting.Channels.Tcp.TcpServerChannel("core-test-" + port, port);
            System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(channel, false);
            var server = new UserDirectory();
            // The server object is published under the URI that the client builds from the config.
            RemotingServices.Marshal(server, "NorneniaArchiveAccess");
            try
            {
                var section = NorneniaConfigLoader<ArchiveSvSection>.LoadFromFile(WriteArchiveConfig(NewDir(), port));
                // Connect returns a proxy, so the next calls travel over the TCP channel to
                // UserDirectory.
                NorneniaArchiveAccess access = ArchiveClient.CreateFromConfig(section).Connect();
                // The name comes back from the server side, where FindUserByName builds a user
                // from it.
                Assert.Equal("remote", access.FindUserByName("remote").Name);
                // UserDirectory does not override ServerName, so the base class supplies it;
                // because the server runs in this process, it matches this machine's name.
                Assert.Equal(Environment.MachineName, access.ServerName);
            }
            finally
            {
                // Disconnecting and unregistering free the URI and the port for the next test in
                // the collection.
                RemotingServices.Disconnect(server);
                System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(channel);
            }
        }

        [Fact]
        public void ArchiveClient_RefusesASectionWithoutChannel()
        {
            // A null section is refused with NorneniaArgumentException rather than a null
            // reference error.
            Assert.Throws<NorneniaArgumentException>(() => ArchiveClient.CreateFromConfig((ArchiveSvSection)null));
        }

        /// <summary>Server object of the client test: answers user look-ups only.</summary>
        class UserDirectory : NorneniaArchiveAccess
        {
            /// <summary>
            /// This is the only working member: it echoes the name with id 5. Every other member
            /// throws, so a client that calls anything else fails visibly.
            /// </summary>
            public override PAUser FindUserByName(string userName) => new PAUser(5, userName, 0);
            public override PAUser FindUserById(int userId) => throw new NotSupportedException();
            public override INorneniaArchive Connect(string userName, string userMachine) => throw new NotSupportedException();
            public override INorneniaArchive Connect(string userName, string userMachine, int location) => throw new NotSupportedException();
            public override INorneniaArchive Connect(string userName, int userId, string userMachine) => throw new NotSupportedException();
            public override INorneniaArchive Connect(string userName, int userId, string userMachine, int location) => throw new NotSupportedException();
            public override INorneniaArchive Connect(string userName, int userId, int tenantId, string userMachine) => throw new NotSupportedException();
            public override INorneniaArchive Connect(string userName, int userId, int tenantId, string userMachine, int location) => throw new NotSupportedException();
            public override INorneniaArchive Connect(PAUser paUser, string userMachine, int location = 0) => throw new NotSupportedException();
            public override INorneniaArchive ConnectRaw(string userName, string userMachine) => throw new NotSupportedException();
            public override INorneniaArchive ConnectRaw(string userName, string userMachine, int location) => throw new NotSupportedException();
            public override INorneniaArchive ConnectRaw(string userName, int userId, string userMachine) => throw new NotSupportedException();
            public override INorneniaArchive ConnectRaw(string userName, int userId, string userMachine, int location) => throw new NotSupportedException();
            public override INorneniaArchive ConnectRaw(string userName, int userId, int tenantId, string userMachine) => throw new NotSupportedException();
            public override INorneniaArchive ConnectRaw(string userName, int userId, int tenantId, string userMachine, int location) => throw new NotSupportedException();
            public override INorneniaArchive ConnectRaw(PAUser paUser, string userMachine, int location = 0) => throw new NotSupportedException();
        }
    }
}
