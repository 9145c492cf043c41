/*
 * Tests for the archive API run through sessions on a generated configuration. The static
 * initializers write one config file with archive 1, then create unit 1 with local storage and
 * unit 2 without it, both with a TITLE description column. Each test calls Connect, which reloads
 * that config and opens a session for a user. It then stores fresh documents with StoreDocument,
 * so no test relies on another's documents. The audit test adds unit 3 to the same config file and
 * reads results through AuditTests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Nornenia.Archive;
using Nornenia.Archive.API;
using Nornenia.Archive.Config;
using Nornenia.DB;
using Xunit;

namespace Nornenia.Tests
{
    /// <summary>
    /// Documents through a session of the archive server (002) over the MariaDB stand-in: store, read,
    /// search, change, check-out/in, retention, files, purge and versions.
    /// </summary>
    [Collection("ArchiveServer")]
    public class DocumentTests
    {
        /// <summary>
        /// Must stay declared before ConfigFile: static initializers run in textual order, and
        /// CreateUnit reads Root.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "nornenia-docs-" + Guid.NewGuid().ToString("N"));
        static readonly string ConfigFile = CreateUnit();

        /// <summary>Archive 1 with local storage and unit 1 made by UnitConfigurator (a TITLE property on documents).</summary>
        static string CreateUnit()
        {
            var schema = MariaDb.NewSchema();
            // The config file sits beside Root as Root + ".config". The local and hsm directories
            // go beneath Root.
            var file = Path.Combine(Root + ".config");
            File.WriteAllText(file, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections><section name=""archive"" type=""Nornenia.Archive.NorneniaConfigSection, Nornenia.Archive"" /></configSections>
  <archive defaultArchive=""1"" localRoot=""{Path.Combine(Root, "local")}"" hsm=""{Path.Combine(Root, "hsm")}"">
    <archives><add id=""1"" name=""Archive"" dbType=""ORACLE"" connectionString=""{MariaDb.ConnectionString(schema)}"" /></archives>
  </archive>
</configuration>");
            // Unit 1 uses NorneniaLocalStorage. Unit 2 uses normal options, and the HSM test shows
            // its files land in the hsm store.
            var unit = new UnitConfigurator(file, 1).Create(1, "Docs", UnitCreationOptions.NorneniaLocalStorage, null);
            unit.AddNorneniaColumn(TableType.Description, "TITLE", "VARCHAR2(100)", true);
            unit.Save();
            var hsmUnit = new UnitConfigurator(file, 1).Create(2, "Hsm", UnitCreationOptions.normal, null);
            hsmUnit.AddNorneniaColumn(TableType.Description, "TITLE", "VARCHAR2(100)", true);
            hsmUnit.Save();
            return file;
        }

        static INorneniaArchive Connect(string user = "alice", int id = 7)
        {
            // Reloads the configuration from ConfigFile before every session, so the shared Single
            // instance serves this class's archive.
            NorneniaArchiveAccessInt.ResetConfiguration(ConfigFile, false);
            return NorneniaArchiveAccessInt.Single.Connect(new PAUser(id, user, 0), "box");
        }

        static Stream Text(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        static string Read(FileOut file)
        {
            // Disposes the FileOut once the text is read. The reader disposes its stream as well.
            using (file)
            using (var reader = new StreamReader(file.File))
                return reader.ReadToEnd();
        }

        static EID StoreDocument(INorneniaArchive session, string title, params string[] texts) => StoreDocument(session, 1, title, texts);

        static EID StoreDocument(INorneniaArchive session, short unit, string title, params string[] texts)
        {
            // Builds a document in archive 1 of the given unit. Each text becomes one content
            // named text + ".txt", with its MD5 over the UTF-8 bytes; the size passed is the
            // character count.
            var doc = session.DocTemplate(1, unit);
            doc.UserProps["TITLE"].Value = title;
            foreach (var text in texts)
            {
                var content = session.ConTemplate(1, unit);
                content.File.SetClientFile(Text(text), text + ".txt", text.Length, Md5Value.CreateMD5(Encoding.UTF8.GetBytes(text)));
                doc.Contents.Add(content);
            }
            return session.Archive(doc);
        }

        [Fact]
        public void StoredDocumentReadsBackByEidAndByDesc()
        {
            var session = Connect();
            var eid = StoreDocument(session, "invoice 1", "first", "second");

            var doc = session.Retrieve(eid);
            Assert.Equal("invoice 1", doc.UserProps["TITLE"].Value);
            // Contents come back in the order they were stored, with their file names kept.
            Assert.Equal(new[] { "first", "second" }, doc.Contents.Select(c => Read(session.GetFile(c.File.Id))));
            Assert.Equal(new[] { "first.txt", "second.txt" }, doc.Contents.Select(c => c.File.Name));

            // Finding by the TITLE value returns the same EID with both contents.
            var byDesc = session.RetrieveByDesc(1, 1, new[] { new DescValue("TITLE", "invoice 1") });
            Assert.Equal(eid, byDesc.Eid);
            Assert.Equal(2, byDesc.Contents.Count);
        }

        [Fact]
        public void SearchFindsDocumentsByProperty()
        {
            var session = Connect();
            var a = StoreDocument(session, "search-a", "x");
            StoreDocument(session, "search-b", "y");

            // One title matches, with room for 10, so more stays false.
            var found = session.SearchEids(1, 1, new[] { new SearchParam("TITLE", false, SearchOperator.Equal, "search-a") }, 10, out bool more);
            Assert.Equal(new[] { a }, found);
            Assert.False(more);
            // Both titles match 'search-%' but the limit is 1, so one EID comes back and more
            // turns true; 1 + 1 equals the 2 stored.
            Assert.Equal(2, session.SearchEids(1, 1, new[] { new SearchParam("TITLE", false, SearchOperator.Like, "search-%") }, 1, out more).Count + 1);
            Assert.True(more);
        }

        [Fact]
        public void ChangeDocWritesANewVersionWithTheChangedPropertyAndContent()
        {
            var session = Connect();
            var eid = StoreDocument(session, "before", "old text");
            var conId = session.Retrieve(eid).Contents[0].ConId;

            // Updates the single content in place by its ConId. Size 8 is the length of "new
            // text".
            session.ChangeDoc(eid, new[] { new DescValue("TITLE", "after") }, new[]
            {
                new ContentChange { Type = ContentChange.ChangeType.Update, Conid = conId, Content = new ContentSimple { ContentFile = new NorneniaFileInfoSimple { File = Text("new text"), Size = 8 } } },
            });

            var doc = session.Retrieve(eid);
            // The change creates version 2. Version 1 still serves the old file, and the document
            // ends checked in.
            Assert.Equal(2, doc.Version);
            Assert.Equal("after", doc.UserProps["TITLE"].Value);
            Assert.Equal("new text", Read(session.GetFile(doc.Contents[0].File.Id)));
            Assert.Equal("old text", Read(session.GetFile(session.Retrieve(eid, 1).Contents[0].File.Id)));
            Assert.Equal(CheckOutStatus.CheckedIn, doc.CheckOutStatus);
        }

        [Fact]
        public void ContentsAreAddedWithAnnotationsMovedAndDeleted()
        {
            var session = Connect();
            var eid = StoreDocument(session, "contents", "a");
            // The added content becomes the second content, at index 1.
            session.AddContent(eid, new[] { new ContentSimple { ContentFile = new NorneniaFileInfoSimple { File = Text("b"), FileName = "b.txt", Size = 1 } } });
            var b = session.Retrieve(eid).Contents[1].ConId;
            // A null property list leaves TITLE untouched. The annotation is attached to content b
            // and appears among its Extensions.
            session.ChangeDoc(eid, null, new[] { new ContentChange { Type = ContentChange.ChangeType.Update, Conid = b, Content = new ContentSimple { ContentFile = new NorneniaFileInfoSimple { File = Text("b2"), Size = 2 } }, Annotations = new[] { new NorneniaFileInfoSimple { File = Text("note"), FileName = "note.xml", Size = 4 } } } });
            // Only Xml contents may be moved; these are plain.
            Assert.Throws<NorneniaArgumentException>(() => session.MoveContent(eid, 1, 0));

            var doc = session.Retrieve(eid);
            Assert.Equal(new[] { "a", "b2" }, doc.Contents.Select(c => Read(session.GetFile(c.File.Id))));
            var annotation = Assert.Single(doc.Contents[1].Extensions);
            Assert.Equal(ExtensionType.Annotation, annotation.ExType);
            Assert.Equal("note", Read(session.GetFile(annotation.File.Id)));

            session.DelContent(eid, new[] { b });
            Assert.Equal(new[] { "a" }, session.Retrieve(eid).Contents.Select(c => Read(session.GetFile(c.File.Id))));
            // An earlier version, number 3, still lists both contents after b is deleted from the
            // current one.
            Assert.Equal(2, session.Retrieve(eid, 3).Contents.Count);
        }

        [Fact]
        public void CopyDocumentMakesADocumentWithCopiesOfTheFiles()
        {
            var session = Connect();
            var eid = StoreDocument(session, "original", "copied text");

            // The copy goes to archive 1, unit 1, with a new title. It gets its own EID and its
            // own file ids, holding the same bytes.
            var copy = session.CopyDocument(eid, 1, 1, new[] { new DescValue("TITLE", "copy") });
            Assert.NotEqual(eid, copy);
            var doc = session.Retrieve(copy);
            Assert.Equal("copy", doc.UserProps["TITLE"].Value);
            Assert.NotEqual(session.Retrieve(eid).Contents[0].File.Id, doc.Contents[0].File.Id);
            Assert.Equal("copied text", Read(session.GetFile(doc.Contents[0].File.Id)));
        }

        [Fact]
        public void CheckOutShowsInTheStatusUntilCheckIn()
        {
            var session = Connect();
            var eid = StoreDocument(session, "checkout", "a");

            // The owner sees CheckedOut until CheckIn sets the status back to CheckedIn.
            Assert.Equal(CheckOutStatus.OK, session.CheckOut(eid));
            Assert.Equal(CheckOutStatus.CheckedOut, session.Retrieve(eid).CheckOutStatus);
            session.CheckIn(eid);
            Assert.Equal(CheckOutStatus.CheckedIn, session.Retrieve(eid).CheckOutStatus);
        }

        [Fact]
        public void ChangeOfADocumentCheckedOutByAnotherUserIsRefused()
        {
            var alice = Connect();
            var eid = StoreDocument(alice, "taken", "a");
            alice.CheckOut(eid);

            // A different user id (8) sees the lock held by user 7, and the change is refused; the
            // title keeps its stored value.
            var bob = Connect("bob", 8);
            Assert.Equal(CheckOutStatus.CheckedOutByOtherUser, bob.Retrieve(eid).CheckOutStatus);
            Assert.Throws<DocumentNotCheckedOutException>(() => bob.ChangeDoc(eid, new[] { new DescValue("TITLE", "bob's") }, null));
            Assert.Equal("taken", bob.Retrieve(eid).UserProps["TITLE"].Value);
        }

        [Fact]
        public void ChangeRetentionTimeIsKeptWithTheDocument()
        {
            var session = Connect();
            var eid = StoreDocument(session, "retention", "a");

            // Five months is kept as the explicit retention, while a change to 0 returns false.
            Assert.True(session.ChangeRetentionTime(eid, 5));
            Assert.Equal(5, ((InternalDoc)session.Retrieve(eid)).ExplicitRetentionTimeMonths);
            Assert.False(session.ChangeRetentionTime(eid, 0));
        }

        [Fact]
        public void FileRangeIsClippedToTheFile()
        {
            var session = Connect();
            var id = session.Retrieve(StoreDocument(session, "range", "0123456789")).Contents[0].File.Id;

            // "0123456789" from offset 2 for 3 bytes gives "234". From offset 8, a length of 100
            // is clipped to the remaining "89".
            Assert.Equal("234", Read(session.GetFileRange(id, 2, 3)));
            Assert.Equal("89", Read(session.GetFileRange(id, 8, 100)));
            Assert.Equal("local", session.GetFileInfo(id)["type"]);
        }

        [Fact]
        public void HsmFileOfAUnitWithoutLocalStorageKeepsItsRetentionAndRefusesThePurge()
        {
            var session = Connect();
            // Unit 2 has no local storage, so the file id is an HSM id.
            var eid = StoreDocument(session, 2, "hsm", "in the hsm");
            var id = session.Retrieve(eid).Contents[0].File.Id;

            Assert.True(id.IsHsm());
            Assert.Equal("in the hsm", Read(session.GetFile(id)));
            Assert.True(session.ChangeRetentionTime(eid, 12));
            // Twelve months of retention reach the HSM file, checked against a window of 11 to 13
            // months from now in UTC.
            Assert.InRange(session.GetFileRetention(id).Value, DateTime.UtcNow.AddMonths(11), DateTime.UtcNow.AddMonths(13));
            // Purge fails in the HSM layer and leaves the document readable.
            Assert.Throws<Nornenia.Archive.HybridStore.HsmException>(() => session.Purge(eid));
            Assert.Equal("hsm", session.Retrieve(eid).UserProps["TITLE"].Value);
        }

        [Fact]
        public void PurgeRemovesTheDocumentAndItsFiles()
        {
            var session = Connect();
            var eid = StoreDocument(session, "purge", "gone");
            var id = session.Retrieve(eid).Contents[0].File.Id;

            // The purge reports 1. Afterwards the document is unknown and reading its file throws
            // an IOException subtype.
            Assert.Equal(1, session.Purge(eid, null, null));
            Assert.Throws<DocumentNotFoundException>(() => session.Retrieve(eid));
            Assert.ThrowsAny<IOException>(() => session.GetFile(id));
        }

        [Fact]
        public void CleanVersionKeepsTheNewestVersionsAndDropsTheFilesOfTheOthers()
        {
            var session = Connect();
            var eid = StoreDocument(session, "v1", "text 1");
            var firstFile = session.Retrieve(eid).Contents[0].File.Id;
            // Two more changes give versions 2 and 3 with texts "text 2" and "text 3". Size 6
            // matches both.
            foreach (var text in new[] { "text 2", "text 3" })
                session.ChangeDoc(eid, new[] { new DescValue("TITLE", text) }, new[] { new ContentChange { Type = ContentChange.ChangeType.Update, Conid = session.Retrieve(eid).Contents[0].ConId, Content = new ContentSimple { ContentFile = new NorneniaFileInfoSimple { File = Text(text), Size = 6 } } } });

            // With {2, 0}, versions 2 and 3 remain. The file that belonged only to version 1 is
            // gone.
            session.CleanVersion(eid, new System.Collections.Generic.List<int> { 2, 0 });
            Assert.Equal(new[] { 2, 3 }, session.VersionListDesc(eid).Select(d => d.Version).OrderBy(v => v));
            Assert.Equal("text 3", Read(session.GetFile(session.Retrieve(eid).Contents[0].File.Id)));
            Assert.Equal("text 2", Read(session.GetFile(session.Retrieve(eid, 2).Contents[0].File.Id)));
            Assert.ThrowsAny<IOException>(() => session.GetFile(firstFile));

            // With {2}, version 3 is dropped, and version 2 with its title and file becomes the
            // current document.
            session.CleanVersion(eid, new System.Collections.Generic.List<int> { 2 });
            var doc = session.Retrieve(eid);
            Assert.Equal(2, doc.Version);
            Assert.Equal("text 2", doc.UserProps["TITLE"].Value);
            Assert.Equal("text 2", Read(session.GetFile(doc.Contents[0].File.Id)));
        }

        [Fact]
        public void ReadOfADocumentOfAnAuditedUnitReachesTheAuditRuleAction()
        {
            // Adds unit 3 to the same config file with audit switched on, then loads the audit
            // rules from AuditTests' file.
            var section = NorneniaConfigSection.OpenFile(ConfigFile, out var configuration);
            var unit = new UnitConfigurator(section, configuration, 1).Create(3, "Audited", UnitCreationOptions.NorneniaLocalStorage, null);
            unit.AddNorneniaColumn(TableType.Description, "TITLE", "VARCHAR2(100)", true);
            section.archives.FindById(1).units.FindById(3).audit = true;
            unit.Save();
            Nornenia.Audit.Rules.Manager.LoadConfiguration(AuditTests.ConfigFile);

            var session = Connect();
            var eid = StoreDocument(session, 3, "audited", "a");
            session.Retrieve(eid);
            // The audit action arrives asynchronously, so the test polls until a read record for
            // this EID shows up.
            AuditTests.WaitFor(() => AuditTests.Received("read", eid.TextEid).Count > 0);
            Assert.Equal(new[] { "read:" + eid.TextEid }, AuditTests.Received("read", eid.TextEid).Single());
        }

        [Fact]
        public void RewriteDocumentRebuildsTheChosenVersionUnderItsIdAndMovesTheOldRowsToTheReturnedId()
        {
            var session = Connect();
            var eid = StoreDocument(session, "v1", "text 1");
            session.ChangeDoc(eid, new[] { new DescValue("TITLE", "v2") }, new[] { new ContentChange { Type = ContentChange.ChangeType.Update, Conid = session.Retrieve(eid).Contents[0].ConId, Content = new ContentSimple { ContentFile = new NorneniaFileInfoSimple { File = Text("text 2"), Size = 6 } } } });

            // Version 1 is rebuilt under the original EID with the new title. The old rows move to
            // the returned EID, whose latest title is still v2.
            var moved = session.RewriteDocument(eid, new System.Collections.Generic.List<int> { 1 }, null, 0, new[] { new DescValue("TITLE", "rewritten") });
            Assert.NotEqual(eid.DocID, moved.DocID);
            Assert.Equal("v2", session.Retrieve(moved).UserProps["TITLE"].Value);
            var doc = session.Retrieve(eid);
            Assert.Equal("rewritten", doc.UserProps["TITLE"].Value);
            Assert.Equal("text 1", Read(session.GetFile(doc.Contents[0].File.Id)));
            // The version just before the rebuilt one still carries the title v1.
            Assert.Equal("v1", session.Retrieve(eid, doc.Version - 1).UserProps["TITLE"].Value);
        }

        [Fact]
        public void RetrieveOfAMissingDocumentThrows()
        {
            // An EID naming no stored document throws DocumentNotFoundException from Retrieve.
            Assert.Throws<DocumentNotFoundException>(() => Connect().Retrieve(new EID(0, 1, 1, "NO-SUCH-DOC")));
        }
    }
}
