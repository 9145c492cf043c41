/*
 * Reads documents, their metadata and single contents from the archive database, and also loads
 * "shelved" copies of documents that are kept as files in a shelf directory. Read paths run under
 * a read lock. The database lookups build parameterised SQL over the unit's document, content,
 * property and extension tables and turn the first matching row into a content object with its
 * extensions attached. Shelf files are read by trying two serializers in turn. The unshelved copy
 * then replaces the archive version, with its check-out fields set according to whether this is a
 * server or client connection.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Nornenia.DB.DBAccess;
using Nornenia.Utils;
using Nornenia.Plugins;
using Nornenia.Archive.API;
using Nornenia.Archive.Audit;


namespace Nornenia.Archive
{
  public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
  {
    public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
    {
      /// <summary>
      /// Collects the document type's metadata fields for one content into a name/value map, inside
      /// a read lock and a transaction on the document.
      /// </summary>
      public Dictionary<string, object> RetrieveMetaData(EID eid, string condid)
      {
        var retVal = new Dictionary<string, object>();
        using (var exclusive = new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
        {
          using (var docEx = new Transaction(eid, this))
          {
            var doc = docEx.RetrieveInternalDoc(0, true);
            var con = doc.GetContentByID(condid);

            // The before-handler gets the map by reference and may fill or replace it; a true
            // result skips both the field loop and the after-handler. Two fields with the same
            // name would make Dictionary.Add throw.
            if (!c5c8690082be1a7616736cbb34cfaa3c7.RaiseBeforeRetrieveMetaData(this, docEx.Connection, doc, con, ref retVal))
            {
              var dataFields = docEx.Connection.DocumentType.MetaDataFields;
              if (dataFields != null)
              {
                foreach (var dataField in dataFields)
                  retVal.Add(dataField.Name, dataField.RetrieveContent_Code(doc, con));
              }
              c5c8690082be1a7616736cbb34cfaa3c7.RaiseAfterRetrieveMetaData(this, docEx.Connection, doc, con, retVal);
            }
            // Set on every path that reaches this point, whether or not the handler took over,
            // before the transaction is disposed.
            docEx.Connection.RevokeDocCheckOut = true;
          }
        }
        return retVal;
      }


      /// <summary>
      /// Builds a readable condition text; for example Name "Type", Value 5 and Name "Page", Value
      /// "a" give "doc{Type: 5} con{Page: a}". The doubled braces are format escapes for literal
      /// braces.
      /// </summary>
      private string CreateDescCondString(DescValue docProp, DescValue conProp)
      {
        return string.Format(
               "doc{{{0}: {1}}} con{{{2}: {3}}}",
               docProp.Name, docProp.Value,
               conProp.Name, conProp.Value);
      }

      /// <summary>
      /// Finds the content whose own property and whose document's property both match, returning
      /// null when no row matches. Only the first row is used. When excludeExtension is true, the
      /// content's extensions are left unloaded.
      /// </summary>
      public IContent FindContentByDesc(short archive, short unit, DescValue docProp, DescValue conProp, bool excludeExtension)
      {
        using var access = new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36);
        using var sw = NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "Content find by desc with {0} and {1}", docProp, conProp);
        m_eid.NorneniaArchiveSQLDBWriteContext(archive, unit, out var set, out var info);

        InternalCont result = null;
        EID eid = null;

        using ArchiveContext df = ArchiveContext.CreateForObjectView(set, info, this, RawMode);
        {
          using NorneniaDBCommand command = df.CreateDBCommand();
          // Parameter names differ from what they hold (DOC_PROP_NAME carries the value), but each
          // placeholder is used in the matching column of the query below.
          var paramDocPropValue = command.AddParameterInValue("DOC_PROP_NAME", docProp.Value);
          var paramPropValue = command.AddParameterInValue("CON_PROP_VALUE", conProp.Value);
          var paramDocPropName = command.AddParameterInValue("DOC_DESC_NAME", docProp.Name);
          var paramConPropName = command.AddParameterInValue("CON_DESC_NAME", conProp.Name);

          command.CommandText =
            $@"select c.* from {info.Doc} d inner join {info.Tables.Cont} c on d.DOC_ID = c.DOC_ID
inner join {info.Tables.Desc} p on c.CONTID = p.CONTID inner join {info.Tables.Desc} dp on d.DOC_ID = dp.DOC_ID
where dp.DESC_NAME = {paramDocPropName} and dp.TDESC_VALUE = {paramDocPropValue}
and p.DESC_NAME = {paramConPropName} and p.TDESC_VALUE = {paramPropValue}";

          using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
          {
            if (reader.Read())
            {
              // The document id sits after the content table's columns: 13 fixed columns, then 2
              // when the hybrid store is enabled (otherwise 1), then one per dynamic content
              // property. For example, hybrid enabled with 3 dynamic properties gives zero-based
              // ordinal 18.
              const int FixFieldCount = 13;
              int hybrid = info.HybridStoreEnabled ? 2 : 1;

              int offset = FixFieldCount + hybrid + info.DynPropsCont.Count;
              string docId = reader.GetString(offset);

              eid = new EID(Location, archive, unit, docId);
              // Check-out status is passed as a delegate, so it is only queried if the setup call
              // asks for it.
              result = m_SettingUpContentLoping(df, eid, reader, null, () => GetCheckOutStatus(df, eid.DocID, false).Area, 1, false);
            }
            else
              return null;
          }
          // Extensions are read in ARCHIVEID order for the archive value info.ArchiveExt and are
          // flattened from the grouped map loadExt returns into one deletable list.
          if (!excludeExtension)
          {
            using (var commandExt = df.CreateDBCommand())
            {
              commandExt.CommandText =
                string.Format(
                  @"select * from {1} where ARCHIVE = {0} and CONID = {2} order by ARCHIVEID",
                  info.ArchiveExt, info.Tables.Ext,
                  commandExt.AddParameterIn("CONID", System.Data.DbType.AnsiString, result.ConId));
              using (var reader = commandExt.ExecuteReader(CommandBehavior.SingleResult))
              {
                result.ExtensionsEx = new ListWithDelete<IExtension>(loadExt(df, eid, reader).Values.SelectMany(l => l));
              }
            }
          }
          return result;
        }
      }

      /// <summary>
      /// Same lookup as FindContentByDesc but keyed by content id. It throws
      /// NorneniaArgumentException instead of returning null when the id is missing, and it always
      /// loads the extensions.
      /// </summary>
      public IContent RetrieveContent(short archive, short unit, string conId)
      {
        using var access = new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36);
        using (var sw = NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "Content retrieve with conId={0}", conId))
        {
          m_eid.NorneniaArchiveSQLDBWriteContext(archive, unit, out var set, out var info);

          InternalCont result = null;
          EID eid = null;

          using ArchiveContext df = ArchiveContext.CreateForObjectView(set, info, this, RawMode);
          {
            using NorneniaDBCommand command = df.CreateDBCommand();
            string paramConId = command.AddParameterIn("CONID", System.Data.DbType.AnsiString, conId);

            command.CommandText =
              $@"select c.* from {info.Doc} d inner join {info.Tables.Cont} c on d.DOC_ID = c.DOC_ID where c.CONTID = {paramConId}";
            using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
            {
              if (reader.Read())
              {
                const int FixFieldCount = 13;
                int hybrid = info.HybridStoreEnabled ? 2 : 1;
                int offset = FixFieldCount + hybrid + info.DynPropsCont.Count;
                string docId = reader.GetString(offset);

                eid = new EID(Location, archive, unit, docId);
                result = m_SettingUpContentLoping(df, eid, reader, null, () => GetCheckOutStatus(df, eid.DocID, false).Area, 1, false);
              }
              else
                throw new NorneniaArgumentException("conId", LangString.CreateOwnRes("ConId {0} not found", conId));
            }
            // The same command and its CONID parameter are reused for the extension query.
            // Parameter 0 is set to conId again before the second execution.
            command.CommandText =
              string.Format(
                @"select * from {1} where ARCHIVE = {0} and CONID = {2} order by ARCHIVEID",
                info.ArchiveExt, info.Tables.Ext, paramConId);
            command.SetParamValue(0, conId);
            using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
            {
              result.ExtensionsEx = new ListWithDelete<IExtension>(loadExt(df, eid, reader).Values.SelectMany(l => l));
            }
          }
          return result;
        }
      }
      /// <summary>
      /// Loads the shelf file for a document when the shelf is enabled, or returns null. A server
      /// connection searches the shelf directory for the document's folder. A client combines the
      /// shelf directory with the relative path. Any exception is logged with the EID and user, and
      /// null is returned.
      /// </summary>
      private InternalDoc TryUnshelve_(EID eid_)
      {
        if (c8b49656df0b7f64cc38ae56c504b17f8.UseShelf)
        {
          try
          {
            string dataPath = IsServerConnection ? GetLocalEIDPath(eid_) : Path.Combine(c8b49656df0b7f64cc38ae56c504b17f8.ShelfDir, GetRelativeEIDPath(eid_));
            if (dataPath == null)
              return null;
            dataPath = Path.Combine(dataPath, DocumentAccess.shelvedDataFile);

            if (File.Exists(dataPath))
            {
              // Only the document is used; the flag telling which format was read is dropped.
              InternalDoc doc = ReadShelveDoc(dataPath).Item1;
              // Fills the document's and its contents' user properties from the unit's field
              // definitions before handing the document out.
              CopyShelvedToDocuments(doc);
              return doc;
            }
          }
          catch (Exception x)
          {
            c97b7c7fd22f323b66c62cfa0180ce662.Error(String.Format("Unshelve from {0} for {1} failed", eid_, UserName), x);
          }
        }
        return null;
      }

      /// <summary>
      /// Reads a shelf file in either format and reports which one succeeded: false for the
      /// DataContract binary XML reader, true for the BinaryFormatter reader. The first byte picks
      /// which reader to try first. The stream is rewound before each attempt, so the fallback
      /// starts at offset 0.
      /// </summary>
      internal static (InternalDoc, bool) ReadShelveDoc(string path)
      {
        using (var fileRead = new FileStream(path, FileMode.Open))
        {
          int firstByte = fileRead.ReadByte();
          fileRead.Position = 0;
          // A first byte of 0x40 tries the XML reader first; any other byte tries the
          // BinaryFormatter first. Only a SerializationException triggers the fallback, and other
          // errors propagate.
          if (firstByte == 0x40)
          {
            try
            {
              return (XmlshelveVersion(fileRead), false);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
              fileRead.Position = 0;
              return (MessagePackShelveVersion(fileRead), true);
            }
          }
          else
          {
            try
            {
              return (MessagePackShelveVersion(fileRead), true);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
              fileRead.Position = 0;
              return (XmlshelveVersion(fileRead), false);
            }
          }
        }
      }
      /// <summary>
      /// Opens the file and delegates to the stream overload, closing the file afterwards.
      /// </summary>
      internal static InternalDoc MessagePackShelveVersion(string path)
      {
        using (var fileRead = new FileStream(path, FileMode.Open))
        {
          return MessagePackShelveVersion(fileRead);
        }
      }
      /// <summary>
      /// Deserializes with BinaryFormatter through NorneniaCoreSerializationBinder, marks the
      /// result as a shelved version and sorts its contents with ContentComparer, so callers get a
      /// consistent order.
      /// </summary>
      internal static InternalDoc MessagePackShelveVersion(FileStream fileRead)
      {
        var binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        using (var binder = new NorneniaCoreSerializationBinder())
        {
          binFormatter.Binder = binder;
          var doc = ((InternalDoc)binFormatter.Deserialize(fileRead));
          doc.IsShelvedVersion = true;
          doc.ContentsEx.Sort(ContentComparer.Instance);
          return doc;
        }
      }

      /// <summary>
      /// Writes the document with BinaryFormatter, overwriting any existing file; no binder is set
      /// on this write path.
      /// </summary>
      internal static void MessagePackShelveVersion(InternalDoc doc, string path)
      {
        var binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

        using (var fileStream = new FileStream(path, FileMode.Create))
        {
          binFormatter.Serialize(fileStream, doc);
        }
      }

      /// <summary>
      /// Reads a DataContract object from binary XML with maximum reader quotas and the archive's
      /// known types, then marks and sorts it the same way as the other reader.
      /// </summary>
      internal static InternalDoc XmlshelveVersion(FileStream fileRead)
      {
        using (var reader = System.Xml.XmlDictionaryReader.CreateBinaryReader(fileRead,
          System.Xml.XmlDictionaryReaderQuotas.Max))
        {
          var doc = (InternalDoc)new System.Runtime.Serialization.DataContractSerializer(
              typeof(InternalDoc), NorneniaArchiveAccess.KnownTypes)
            .ReadObject(reader);
          doc.IsShelvedVersion = true;
          doc.ContentsEx.Sort(ContentComparer.Instance);
          return doc;
        }
      }
      internal static InternalDoc XmlshelveVersion(string path)
      {
        using (var fileRead = new FileStream(path, FileMode.Open))
        {
          return XmlshelveVersion(fileRead);
        }
      }
      /// <summary>
      /// Writes the document as DataContract binary XML, overwriting any existing file, using the
      /// same known types the reader expects.
      /// </summary>
      internal static void XmlshelveVersion(InternalDoc doc, string path)
      {
        using (var fileStream = new FileStream(path, FileMode.Create))
        using (var writer = System.Xml.XmlDictionaryWriter.CreateBinaryWriter(fileStream))
        {
          new System.Runtime.Serialization.DataContractSerializer(
            typeof(InternalDoc), NorneniaArchiveAccess.KnownTypes)
            .WriteObject(writer, doc);
        }
      }
      /// <summary>
      /// Searches the shelf directory recursively for a folder named after the document's path
      /// format and returns the first match, or null when the shelf is off or nothing matches.
      /// </summary>
      private string GetLocalEIDPath(EID eid_)
      {
        if (c8b49656df0b7f64cc38ae56c504b17f8.UseShelf)
        {
          // The EID is rebuilt with zero as its first argument and the same archive, unit and
          // document id, so the pattern comes only from those three values.
          var cleanEid = new EID(0, eid_.Archive, eid_.ArchiveUnit, eid_.DocID);
          var res = Directory.GetDirectories(c8b49656df0b7f64cc38ae56c504b17f8.ShelfDir, cleanEid.PathFormat(), System.IO.SearchOption.AllDirectories);
          for (int i = 0; i < res.Length; ++i)
          {
            return res[i]; // only one possible
          }
        }
        return null;
      }

      /// <summary>
      /// Picks between the archive version and a shelved copy. The shelf is tried when there is no
      /// archive version, when the current user has it checked out, or when it is shelved by
      /// another user and this is a server connection.
      /// </summary>
      private InternalDoc TryUnshelve_(EID eid, InternalDoc docInShelf, bool mustext)
      {
        if ((docInShelf == null || docInShelf.CheckOutStatus.IsSelfCheckOut() ||
          (docInShelf.CheckOutStatus == CheckOutStatus.ShelvedByOther && this.IsServerConnection)))
        {
          InternalDoc localdoc = this.TryUnshelve_(eid);
          if (localdoc != null)
          {
            // On the server the shelved copy is always reported as shelved by another user, with
            // user and machine taken from the archive version, or empty when there is none.
            if (this.IsServerConnection)
            {
              localdoc.CheckOutStatus = CheckOutStatus.ShelvedByOther;
              localdoc.CheckOutUser = docInShelf == null ? "" : docInShelf.CheckOutUser;
              localdoc.CheckOutMachine = docInShelf == null ? "" : docInShelf.CheckOutMachine;
            }
            else
            {
              // On a client with no archive version, the copy is reported as checked out by this
              // user on this machine; otherwise the archive version's status is kept.
              localdoc.CheckOutStatus = docInShelf == null ? CheckOutStatus.CheckedOut : docInShelf.CheckOutStatus;
              localdoc.CheckOutUser = docInShelf == null ? UserName : docInShelf.CheckOutUser;
              localdoc.CheckOutMachine = docInShelf == null ? AccessMachine : docInShelf.CheckOutMachine;
            }
            return localdoc;
          }
        }
        // Reached when no shelved copy replaced the document; with mustext set, a missing archive
        // version becomes DocumentNotFoundException instead of a null result.
        if (mustext && docInShelf == null)
        {
          throw new DocumentNotFoundException(this, eid.ToString());
        }
        return docInShelf;
      }

      private void CopyShelvedToDocuments(InternalDoc doc)
      {
        m_eid.NorneniaArchiveSQLDBWriteContext(doc.Archive, doc.ArchiveUnit, out _, out var info);
        FillUserProps(doc.UserProps, info.DynPropsDoc, info.RetrieveFieldsDoc, null);

        foreach (IContent cont in doc.Contents)
        {
          FillUserProps(cont.UserProps, info.DynPropsCont, null, info.RetrieveFieldsCont);
        }
      }

      /// <summary>
      /// Uses the list's last entry as the archive version and appends the result only when it is a
      /// shelved copy, returning whether anything was added.
      /// </summary>
      private bool TryUnshelve_List_(EID eid_, List<InternalDoc> result)
      {
        InternalDoc localdoc = this.TryUnshelve_(eid_, result.Count > 0 ? result[result.Count - 1] : null, false);
        if (localdoc != null)
        {
          if (localdoc.IsShelvedVersion)
          {
            result.Add(localdoc);
            return true;
          }
        }
        return false;
      }
      /// <summary>
      /// Public entry for the shelf read alone, timed under the EID prefix; it takes no read lock
      /// and does no archive lookup.
      /// </summary>
      public IDocument TryUnshelve(EID eid)
      {
        using (var sw = NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "TryUnshelved with {0}", eid.Prefix()))
        {
          return TryUnshelve_(eid);
        }
      }

      /// <summary>
      /// Returns a document's description for one version, preferring a shelved copy. Reads are
      /// audited when the document type asks for it. A missing document throws through
      /// TryUnshelve_.
      /// </summary>
      public IDocumentDescription RetrieveDesc(EID eid, int version)
      {
        using var access_ = new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36);
        using (var sw = NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "Document version retrieve with {0} Version = {1}", eid.Prefix(), version))
        {
          using (var docEx = new Transaction(eid, this))
          {
            if (docEx.Connection.DocumentType.AuditLogParameters.LogDocumentRead)
            {
              this.LogDoc(docEx.Connection, ArchiveAuditEvents.DocumentRead, eid, version);
            }
            InternalDoc doc = docEx.RetrieveInternalDoc(version, false);
            InternalDoc localdoc = TryUnshelve_(eid, doc, true);

            docEx.Connection.RevokeDocCheckOut = true;
            // Version 0 or a matching version returns the preferred document with its contents
            // cleared. Otherwise the archive version of the requested version is returned
            // unchanged.
            if (version == 0 || localdoc.Version == version)
            {
              localdoc.ContentsEx = null;
              return localdoc;
            }
            else
            {
              return doc;
            }
          }
        }
      }


      /// <summary>
      /// Returns the current version's description, preferring a shelved copy, with contents always
      /// cleared and the read audited when configured.
      /// </summary>
      public IDocumentDescription RetrieveDesc(EID eid)
      {
        using var access_ = new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36);
        using (var sw = NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "Document retrieve with {0}", eid.Prefix()))
        {
          using (var docEx = new Transaction(eid, this))
          {
            if (docEx.Connection.DocumentType.AuditLogParameters.LogDocumentRead)
            {
              this.LogDoc(docEx.Connection, ArchiveAuditEvents.DocumentRead, eid);
            }
            InternalDoc doc = docEx.RetrieveInternalDoc(0, false);
            InternalDoc localdoc = TryUnshelve_(eid, doc, true);

            localdoc.ContentsEx = null;
            docEx.Connection.RevokeDocCheckOut = true;
            return localdoc;
          }
        }
      }
    }
  }
}
