using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt
    {
        /// <summary>
        /// Shelving keeps a changed document on the server without storing it in the archive: a
        /// packet folder below the shelve location holds packet.xml and the changed files, and
        /// "&lt;eid&gt;.packet" there names the packet folder of a document.
        /// </summary>
        public partial class NorneniaArchiveConnection
        {
            static int cb7b0c6f7112dc41f4f05907abbe57f6b;

      #region public static string CreateID() - muss static sein
      /// <summary>
      /// erstellt ein ID, welches für temporäre Datei im Archive verwendet wird
      /// </summary>
      /// <returns>ID</returns>
      public static string CreateID()
      {
        // keine Überschneidungen alle ms innerhalb eines Threads			
        int id2 = System.Threading.Interlocked.Increment(ref cb7b0c6f7112dc41f4f05907abbe57f6b) & 0xFFFF; //2 byte
        // The id is the local time down to the millisecond (17 digits), then the low 8 bits of the
        // managed thread id in hex, then the low 16 bits of a shared counter in hex. Example:
        // thread 0x1A and counter 0x00FF at 2024-01-02 03:04:05.006 give "20240102030405006" +
        // "1A" + "FF". The hex parts have no fixed width, so thread 1 with counter 0x23 and thread
        // 0x12 with counter 3 both end in "123"; two different ids can therefore produce the same
        // string. The counter wraps after 65536 calls.
        int id1 = Thread.CurrentThread.ManagedThreadId & 0xFF; // 1 byte
        // The value comes from local time, so after a clock change or a daylight-saving switch an
        // id can come out earlier than one created before it.
        DateTime now = System.DateTime.Now;
        return now.ToString("yyyyMMddHHmmss") + now.Millisecond.ToString("D3") + id1.ToString("X") + id2.ToString("X");
      }
      #endregion

            CommandExecuter GetDBConnection(EID eid) => GetDBConnection(eid.Archive, eid.ArchiveUnit);

            string PacketIndexFile(EID eid) => Path.Combine(c8b49656df0b7f64cc38ae56c504b17f8.mShelveLocation, Uri.EscapeDataString(eid.ToString()) + ".packet");

            /// <summary>
            /// Another user's check-out refuses the change.
            /// </summary>
            void CheckWriteAccess(CommandExecuter connection, EID eid, bool ignoreCheckOut)
            {
                if (ignoreCheckOut)
                    return;
                var desc = TableNames.Read(connection.DBConnection, connection.Transaction, connection.ArchiveTableConInfo.DbScheme, eid.ArchiveUnit).Desc;
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = string.Format("SELECT DOCCHECKOUT, DOCCHECKOUTNAME FROM {0} WHERE DOCID = {1}", desc, command.AddParameterInValue("p_docid", eid.DocID));
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read() && ConvertValue<int>(reader, 0) != 0 && !string.Equals(ConvertValue<string>(reader, 1), UserName, StringComparison.OrdinalIgnoreCase))
                            throw new NotSupportedException($"Document {eid} is checked out by {ConvertValue<string>(reader, 1)}.");
                    }
                }
            }

            /// <summary>
            /// Writes the document's check-out (the shelving user) into its description row; a new
            /// document has no row yet.
            /// </summary>
            void SetDocFromInternalDoc(AdditionalHeaderParameter.TableConInfo.ArchiveTableConInfo info, InternalDoc doc)
            {
                using (var connection = info.NorneniaDBConnection())
                using (var command = connection.CreateCommand(null))
                {
                    var desc = TableNames.Read(connection, null, info.DbScheme, doc.ArchiveUnit).Desc;
                    command.CommandText = string.Format("UPDATE {0} SET DOCCHECKOUT = {1}, DOCCHECKOUTNAME = {2}, DOCCHECKOUTMACHINE = {3} WHERE DOCID = {4}", desc,
                        command.AddParameterIn("p_checkout", System.Data.DbType.Int16, (short)doc.CheckOutStatus),
                        command.AddParameterInValue("p_name", doc.CheckOutUser),
                        command.AddParameterInValue("p_machine", doc.CheckOutMachine),
                        command.AddParameterInValue("p_docid", doc.DocID));
                    command.ExecuteNonQuery();
                }
            }

            /// <summary>
            /// The packet folder of the document, named at random on its first shelving.
            /// </summary>
            string ShelveStorePacket(EID eid)
            {
                Directory.CreateDirectory(c8b49656df0b7f64cc38ae56c504b17f8.mShelveLocation);
                var index = PacketIndexFile(eid);
                var folder = File.Exists(index) ? File.ReadAllText(index) : Guid.NewGuid().ToString("N");
                File.WriteAllText(index, folder);
                return folder;
            }

            void UndoShelveStorePacket(EID eid)
            {
                var index = PacketIndexFile(eid);
                if (!File.Exists(index))
                    return;
                var packetPath = Path.Combine(c8b49656df0b7f64cc38ae56c504b17f8.mShelveLocation, File.ReadAllText(index));
                if (Directory.Exists(packetPath))
                    Directory.Delete(packetPath, true);
                File.Delete(index);
            }

            void ShelveDocument(InternalDoc doc)
            {
                doc.IsShelvedVersion = true;
            }

            void SerializePacket(InternalDoc doc, string packetFile)
            {
                using (var writer = XmlWriter.Create(packetFile, new XmlWriterSettings { Indent = true }))
                    new NetDataContractSerializer().WriteObject(writer, doc);
            }

            /// <summary>
            /// Copies the client's file to <paramref name="packetFileName"/> below the shelve location.
            /// </summary>
            void WriteFile(INorneniaFileInfo file, string packetFileName)
            {
                if (file.ClientFile.CanSeek)
                    file.ClientFile.Position = 0;
                using (var target = File.Create(Path.Combine(c8b49656df0b7f64cc38ae56c504b17f8.mShelveLocation, packetFileName)))
                    file.ClientFile.CopyTo(target);
            }

            void FileChanged(InternalCont cont, FileID id)
            {
                cont.Changed = true;
            }
        }
    }
}
