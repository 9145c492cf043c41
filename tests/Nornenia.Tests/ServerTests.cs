using System;
using System.Diagnostics;
using System.IO;
using Nornenia.Archive;
using Nornenia.Archive.API;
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
        static readonly string Schema = CreateSchema();

        static string CreateSchema()
        {
            var schema = MariaDb.NewSchema();
            using (var connection = MariaDb.Connect(schema))
            {
                var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "install_users_rights_stamps.sql"));
                foreach (var statement in script.Split(';'))
                {
                    var text = string.Join("\n", Array.FindAll(statement.Split('\n'), line => !line.TrimStart().StartsWith("--"))).Trim();
                    if (text.Length > 0)
                        Execute(connection, text);
                }
                Execute(connection, "INSERT INTO users (id, username, tenant_id) VALUES (7, 'alice', 0)");
                Execute(connection, "INSERT INTO annotation_gruppe (group_id, id) VALUES (1, 7)");
                // FLineItem (101): Read|Write|Print|Export (15) less Write (2).
                Execute(connection, "INSERT INTO annotation_permissions (group_id, archive, archivalunit, annotationtype, allwrite, denywrite) VALUES (1, 1, 1, 101, 15, 2)");
            }
            return schema;
        }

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
            var file = Path.Combine(Path.GetTempPath(), "nornenia-server-" + Guid.NewGuid().ToString("N") + ".config");
            var declaration = channel.Length > 0 ? @"<section name=""ArchiveSvSection"" type=""Nornenia.Archive.ArchiveSvSection, Nornenia"" />" : "";
            File.WriteAllText(file, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""archive"" type=""Nornenia.Archive.NorneniaConfigSection, Nornenia.Archive"" />
    {declaration}
  </configSections>
  <archive defaultArchive=""1"" LocationID=""0"">
    <archives><add id=""1"" name=""Archive"" dbType=""ORACLE"" connectionString=""{MariaDb.ConnectionString(Schema)}"" /></archives>
  </archive>
  {channel}
</configuration>");
            return file;
        }

        [Fact]
        public void AnnotationRightsForUserAreAllowedLessDenied()
        {
            NorneniaArchiveAccessInt.ResetConfiguration(WriteConfig(""), false);
            var rights = NorneniaArchiveAccessInt.Single.Connect(new PAUser(7, "alice", 0), "box").AnnotationRightsForUser(1, 1);
            Assert.Equal(Permissions.Read | Permissions.Print | Permissions.Export, rights.FLineItem);
            // No row: internal notes get no rights, every other type all of them.
            Assert.Equal(Permissions.None, rights.NoteInternItem);
            Assert.Equal(Permissions.Read | Permissions.Write | Permissions.Print | Permissions.Export, rights.LineItem);
        }

        [Fact]
        public void ResetConfigurationPicksUpChangedFile()
        {
            var config = WriteConfig("");
            NorneniaArchiveAccessInt.ResetConfiguration(config, false);
            File.WriteAllText(config, File.ReadAllText(config).Replace(@"LocationID=""0""", @"LocationID=""3"""));
            NorneniaArchiveAccessInt.ResetConfiguration(config, false);
            var session = (NorneniaArchiveAccessInt.NorneniaArchiveConnection)NorneniaArchiveAccessInt.Single.Connect(new PAUser(7, "alice", 0), "box");
            Assert.Equal(3, session.Location);
        }
    }
}
