using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Nornenia.Audit;
using static Nornenia.DB.DBAccess;
using Nornenia.Plugins;
using log4net;
using Nornenia.Archive.API;

namespace Nornenia.Archive
{
  public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
  {
    #region Archive Connection
    /// <summary>
    /// Stellt das Interface INorneniaArchive zur Verfügung.
    /// </summary>
    public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
    {
      #region Methoden

      #region public EID Archive(IDocument docIn)
      /// <summary>
      /// Legt ein internal Document im File-Archive ab.
      /// </summary>
      /// <param name="docIn">das Dokument mit den einzelnen Contents, die abgelegt werden sollen.</param>
      /// <returns>die eid des archivierten Dokuments</returns>
      public EID Archive(IDocument docIn)
      {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
        {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0,"Archive :( log:{0}",docIn.Eid.Prefix()))
          {
            // DB-Load aus dem Server-Plug-in?
            if(IsServerConnection)
            {
              // Server connections must not use direct DB access, so this is rejected before any
              // document work starts.
              throw new NorneniaArgumentException("Archive! - direct DB-Access is not allowed for server connections", LangString.CreateOwnRes("SERVERConnectionNotAllowed"));
            }

            InternalDoc doc = docIn as InternalDoc;

            // Was für Dokument typ ist hier angekommen
            if(doc == null || doc.ContentsEx == null)
            {
              // Only InternalDoc instances with a contents list can be archived.
              throw new NorneniaArgumentException("Archive! - Wrong doc type!", LangString.CreateOwnRes("WrongDocumentType"));
            }

            // An unchanged document is not written again and keeps its EID.
            if(!doc.Changed)
            {
              LogUnchangedDocument(doc.Eid);
              return doc.Eid;
            }

            // No context is passed, so the write uses its own context for the document's archive.
            checked_write_hsm(doc, null, false, null);
            return doc.Eid;
          }
        }
      }
      #endregion
      #region public int GetCurrentVersion(EID eid)
      /// <summary>
      /// ermittelt die Versionsnummer des angegebenen Dokuments, ohne das Dokument zu lesen
      /// </summary>
      /// <param name="eid">EID des Dokuments</param>
      /// <returns>Versionsnummer</returns>
      public int GetCurrentVersion(EID eid)
      {
        using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "GetCurrentVersion(eid={0})",eid))
        {
          using (ArchiveContext ad = check_prefix(eid))
          {
            // Reading Connection here makes sure the database connection is open before the
            // command is created.
            _ = ad.Connection;
            var dl = ad.mydocdescList;

            using (NorneniaDBCommand cmd = ad.CreateDBCommand())
            {
              // The document id is passed as a bound parameter and only the table name is put into
              // the SQL text.
              cmd.CommandText = String.Format("SELECT Version FROM {0} WHERE DocumentId={1}", dl.Tables.Desc, cmd.AddParameterIn("docId", DbType.AnsiString, eid.DocID));
              // If no row matches, ExecuteScalar returns null and Convert.ToInt32 turns it into 0,
              // so a document that does not exist reports version 0.
              return System.Convert.ToInt32(cmd.ExecuteScalar());
            }
          }
        }
      }
      #endregion

      #region public EID CopyDocument(EID old, short archive, short unit)
      /// <summary>
      /// die sogenannte Select-through-Funktion
      /// </summary>
      /// <param name="old">der Archiv-EID des Dokuments, welches zurückkopiert werden soll</param>
      /// <param name="archive">targetArchiveNumber</param>
      /// <param name="unit">targetUnitNumber</param>
      /// <returns>der neue Archiv-EID des Dokuments</returns>
      public EID CopyDocument(EID old, short archive, short unit)
      {
        return CopyDocument(old, archive, unit, null, null);
      }
      #endregion

      #region public EID CopyDocument(EID old, short archive, short unit, IEnumerable<DescValue> additionalDesc)

      /// <summary>
      /// die sogenannte CopyDocument-Funktion
      /// </summary>
      /// <param name="old">der Archiv-EID des Dokuments, welches zurückkopiert werden soll</param>
      /// <param name="archive">targetArchiveNumber</param>
      /// <param name="unit">targetUnitNumber</param>
      /// <param name="additionalDesc">neu zu setztezusätzliche Dokumenten Indexes</param>
      /// <returns>der neue Archiv-EID des Dokuments</returns>
      public EID CopyDocument(EID old, short archive, short unit, IEnumerable<DescValue> additionalDesc)
      {
        return CopyDocument(old, archive, unit, additionalDesc, null);
      }
      #endregion

      #region  CopyDocument(EID old, short archive, short unit, IEnumerable<DescValue> additionalDesc, DocumentArchiveOptions options)
      /// <summary>
      /// die sogenannte CopyDocument-Funktion
      /// </summary>
      /// <param name="old">der Archiv-EID des Dokuments, welches zurückkopiert werden soll</param>
      /// <param name="archive">targetArchiveNumber</param>
      /// <param name="unit">targetUnitNumber</param>
      /// <param name="additionalDesc">neu zu setztezusätzliche Dokumenten Indexes</param>
      /// <param name="options">DocumentArchiveOptions</param>
      /// <returns>der neue Archiv-EID des Dokuments</returns>
      public EID CopyDocument(EID old, short archive, short unit, IEnumerable<DescValue> additionalDesc, DocumentArchiveOptions options)
      {
        using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
        {
          using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "CopyDocument(old={0}, archive={1}, unit={2})", old.Prefix(), archive, unit))
          {
            using (ArchiveContext coc = check_prefix(old))
            {
              using (ArchiveContext cdoc = check_prefix(archive, unit))
              {
                IDocument docTmp = DocTemplate(archive, unit);
                var doctmp = (InternalDoc)docTmp;

                // Attachment splitting is switched off for this copy only when the document moves
                // to a different archive or unit and the two sides disagree on
                // AttachmentSplitEnabled. A copy within the same unit always keeps splitting on.
                bool attachmentSplit = true;
                if (old.Archive != archive || old.ArchiveUnit != unit)
                {
                  if (cdoc.mydocdescList.AttachmentSplitEnabled != coc.mydocdescList.AttachmentSplitEnabled)
                  {
                    attachmentSplit = false;
                  }
                }

                // Both contexts get the same setting before the old document is read, because
                // reading and writing have to split attachments the same way.
                coc.FileAttachmentSplit = attachmentSplit;
                cdoc.FileAttachmentSplit = attachmentSplit;

                // The source document is read through the source context coc, which already has
                // the split setting applied.
                IDocument docOldT = CopyDocument(old, coc);

                var docT = (InternalDoc)docOldT;
                // Indexes with a value are taken only when the target template already defines
                // them; source indexes the target does not know are dropped, and CheckOutStatus is
                // never carried over.
                checkDescValues(docT.UserProps, doctmp.UserProps);
                //copy the additional props 
                if (additionalDesc != null)
                {
                  foreach (var item in additionalDesc)
                  {
                    // ignore CheckOutStatus
                    if (!string.Equals(item.Name, DocDesc.CheckOutStatusDesc, StringComparison.InvariantCultureIgnoreCase))
                    {
                      // The indexer throws if additionalDesc names an index that the target
                      // archive does not define; CheckOutStatus entries are skipped.
                      doctmp.UserProps[item.Name].Value = item.Value;
                    }
                  }
                }

                foreach (InternalCont contOld in docT.Contents)
                {
                  // Every content is copied with its extensions and gets duplicated file IDs, so
                  // the new document does not share stored files with the old one.
                  var contTmp = CopyContent(contOld, archive, unit, true);
                  doctmp.Contents.Add(contTmp);
                }

                // set new archive infos
                if (options != null)
                {
                  // The options are applied last, so they override values taken from the source
                  // document or from additionalDesc.
                  options.SetToDocument(docTmp);
                }

                checked_write_hsm(doctmp, cdoc, false, null);

                // The document is written first and the commit comes after it; if the write
                // throws, the commit is skipped.
                cdoc.Commit();

                return docTmp.Eid;
              }
            }
          }
        }
      }

      #endregion
      #region public IContent CopyContent(IContent oldCont, short archive, short unit, bool includeExtensions)
      /// <summary>
      /// die sogenannte CopyContent-Funktion
      /// </summary>
      /// <param name="oldCont">der zu kopierende Content</param>
      /// <param name="archive">targetArchiveNumber</param>
      /// <param name="unit">targetUnitNumber</param>
      /// <param name="includeExtensions">true, falls die Extensions des alten Contents auch in diesem gesetzt werden sollen</param>
      /// <returns>der neue Content</returns>
      public IContent CopyContent(IContent oldCont, short archive, short unit, bool includeExtensions)
      {
        using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
        {
          using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "CopyContent(oldCont.ConId={0}, archive={1}, unit={2})", oldCont.ConId, archive, unit))
          {
            IContent contNew = ConTemplate(archive, unit);
            // The template's indexes are overwritten only for names it already has; source indexes
            // unknown to the target are ignored.
            contNew.ColdformFile = oldCont.ColdformFile;

            //Descs
            foreach (IDescValue descOld in oldCont.UserProps.Values)
            {
              IDescValue desc = null;
              contNew.UserProps.TryGetValue(descOld.Name, out desc);
              if (desc != null)
              {
                desc.Value = descOld.Value;
              }
            }
            
            //copy the file
            if (oldCont.File.ClientFile != null)
            {
              // A file the client has not uploaded yet is handed over as a client file; a stored
              // file gets a duplicated ID so that the copy never refers to the same ID as the
              // source.
              contNew.File.ChangeClientFile(oldCont.File.ClientFile, oldCont.File.Size, oldCont.File.ClientMd5);
            }
            else
            {
              ((InternalCont)contNew).File = new NorneniaFileInfo(oldCont.File, FileIdDuplicate.Get(oldCont.File.Id)) { clientChanges = true };
            }

            //copy the extensions
            if (includeExtensions)
            {
              foreach (IExtension ext in oldCont.Extensions)
              {
                var extNew = new InternalExtension();
                extNew.ExType = ext.ExType;
                extNew.IsNew = true;
                extNew.File = new NorneniaFileInfo(ext.File, FileIdDuplicate.Get(ext.File.Id)) { clientChanges = true };
                contNew.Extensions.Add(extNew);
              }
            }

            return contNew;
          }
        }
      }
      #endregion


      #region public void CopyFile(INorneniaFileInfo sourceFile, INorneniaFileInfo targetFile)
      /// <param name="sourceFile">quelle Datei für den Content (INorneniaFileInfo)</param>
      /// <param name="targetFile">der copied interne Datei (INorneniaFileInfo)</param>
      public void CopyFile(INorneniaFileInfo sourceFile, INorneniaFileInfo targetFile)
      {
        // auf dem Client Changes setzen
        if (sourceFile.ClientFile != null)
        {
          // A pending client file is passed on unchanged and does not get a new ID.
          targetFile.ChangeClientFile(sourceFile.ClientFile, sourceFile.Size, sourceFile.ClientMd5);
          return;
        }

        var destinationFile = (NorneniaFileInfo)targetFile;
        destinationFile.Id = FileIdDuplicate.Get(sourceFile.Id);
        destinationFile.Name = sourceFile.Name;
        destinationFile.Size = sourceFile.Size;
        // Setting clientChanges marks the target so that the duplicated file is written when the
        // document is stored.
        destinationFile.clientChanges = true;
      }
      #endregion
      #region public void CopyFile(FileID sourceFile, long size, string name, INorneniaFileInfo targetFile)
      /// <param name="sourceFile">quelle Datei für den Content (FileId)</param>
      /// <param name="size">Größe des Contents</param>
      /// <param name="name">der Dateiname der Content-Datei</param>
      /// <param name="targetFile">Datei der Content-All-Format-Structur (INorneniaFileInfo) im Ziel-Archiv</param>
      public void CopyFile(FileID sourceFile, long size, string name, INorneniaFileInfo targetFile)
      {
        var destinationFile = (NorneniaFileInfo)targetFile;
        destinationFile.Id = FileIdDuplicate.Get(sourceFile);
        destinationFile.Name = name;
        destinationFile.Size = size;
        destinationFile.clientChanges = true;
      }

      #endregion
      #endregion

      #region private Methoden

      #region internal void checkDescValues(IDictionary<string, IDescValue> newProps, IDictionary<string, IDescValue> otherProps)
      /// <summary>
      /// prüft die aller DescValues im newProps daraufhin, ob diese in otherValues schon da sind, und falls ja setzt die
      /// Values in otherValues
      /// </summary>
      /// <param name="newProps">adden Values</param>
      /// <param name="otherProps">Values, die andere aktuellisiert werden sollen</param>
      internal void checkDescValues(IDictionary<string, IDescValue> newProps, IDictionary<string, IDescValue> otherProps)
      {
        foreach (IDescValue desc in newProps.Values)
        {
          if (desc.HasValue)
          {
            if (otherProps.Keys.Contains(desc.Name))
            {
              // ignore CheckOutStatus
              if (!string.Equals(desc.Name, DocDesc.CheckOutStatusDesc, StringComparison.InvariantCultureIgnoreCase))
              {
                otherProps[desc.Name].Value = desc.Value;
              }
            }
          }
        }
      }
      #endregion

      #region internal void CheckMetadataForChanges(IDictionary<string, IDescValue> cachedProps, IDictionary<string, IDescValue> currentProps)

      /// <summary>
      /// übernimmt alle DescValues aus cachedProps, die sich von denen in currentProps unterscheiden, in currentProps
      /// </summary>
      /// <param name="cachedProps">adden Values</param>
      /// <param name="currentProps">Values, die andere aktuellisiert werden sollen</param>
      internal void CheckMetadataForChanges(IDictionary<string, IDescValue> cachedProps, IDictionary<string, IDescValue> currentProps)
      {
        foreach (IDescValue desc in cachedProps.Values)
        {
          // The indexer throws if currentProps is missing a name that exists in cachedProps, so
          // both sides need the same set of indexes.
          IDescValue otherDesc = currentProps[desc.Name];
          // Comparer.Default requires the values to be comparable to each other; values that
          // compare as equal are not written again.
          if (Comparer.Default.Compare(desc.Value, otherDesc.Value) != 0)
            otherDesc.Value = desc.Value;
        }
      }
      #endregion

      #region internal void CheckMetadataForChangesDoc(InternalDoc doc, InternalDoc dbdoc)

      /// <summary>
      /// übernimmt die Metadaten und geänderten DescValues des Dokuments in das Dokument aus der Datenbank
      /// </summary>
      /// <param name="doc">das heutige aktuelle Doku</param>
      /// <param name="dbdoc">das Vorlage-Doku aus der EWK (für Indexes)</param>
      internal void CheckMetadataForChangesDoc(InternalDoc doc, InternalDoc dbdoc)
      {
        // The system fields are copied from doc onto the database copy before the indexes are
        // merged.
        dbdoc.Creator = doc.Creator;
        dbdoc.CreationDate = doc.CreationDate;
        dbdoc.CheckOutStatus = doc.CheckOutStatus;
        dbdoc.CheckOutUser = doc.CheckOutUser;
        dbdoc.CheckOutMachine = doc.CheckOutMachine;
        dbdoc.Version = doc.Version;
        dbdoc.LastModifiedDate = doc.LastModifiedDate;
        dbdoc.LastModifiedUser = doc.LastModifiedUser;
        dbdoc.LastModifiedMachine = doc.LastModifiedMachine;
        dbdoc.ExtensionExists = doc.ExtensionExists;
        dbdoc.ContentCount = doc.ContentCount;
        dbdoc.DeletedState = doc.DeletedState;
        CheckMetadataForChanges(doc.UserProps, dbdoc.UserProps);
      }
      #endregion

      #region internal void CheckMetadataForChangesContent(InternalCont cachedContent, InternalCont currentDbContent)

      /// <summary>
      /// übernimmt die Metadaten und geänderten DescValues des Contents in den Content aus der Datenbank
      /// </summary>
      /// <param name="cachedContent">das heutige aktuelle Content</param>
      /// <param name="currentDbContent">das Vorlage-Content aus der EWK (für Indexes)</param>
      internal void CheckMetadataForChangesContent(InternalCont cachedContent, InternalCont currentDbContent)
      {
        CheckMetadataForChanges(cachedContent.UserProps, currentDbContent.UserProps);
        currentDbContent.CreationDate = cachedContent.CreationDate;
        currentDbContent.LastModifiedDate = cachedContent.LastModifiedDate;
        currentDbContent.LastModifiedUser = cachedContent.LastModifiedUser;
        currentDbContent.LastModifiedMachine = cachedContent.LastModifiedMachine;
        currentDbContent.ContentType = cachedContent.ContentType;
      }
      #endregion

      #region private void SetPropertyValue(IDictionary<string, IDescValue> props, string name, object value)
      /// <summary>
      /// setzt den Wert des angegebenen DescValues, sofern dieser vorhanden ist
      /// </summary>
      /// <param name="props">die DescValues</param>
      /// <param name="name">Name des DescValues</param>
      /// <param name="value">neuer Wert</param>
      private void SetPropertyValue(IDictionary<string, IDescValue> props, string name, object value)
      {
        IDescValue desc;
        // A missing name is ignored silently; SetValue is called with true.
        props.TryGetValue(name, out desc);
        if (desc != null)
        {
          desc.SetValue(value, true);
        }
      }
      #endregion

      #region private NorneniaDBCommand CreateLookupCommand(ArchiveContext ad, TableKind kind, bool combined)
      /// <summary>
      /// erstellt das Kommando für die angegebene Tabelle (Dokument, Content oder Extension)
      /// </summary>
      /// <param name="ad">der ArchiveContext</param>
      /// <param name="kind">die Tabelle</param>
      /// <param name="combined">true, falls die Abfrage erweitert werden soll</param>
      /// <returns>das Kommando</returns>
      private NorneniaDBCommand CreateLookupCommand(ArchiveContext ad, TableKind kind, bool combined)
      {
        string sql = null;
        switch (kind)
        {
          case TableKind.Document:
            // The format strings here are empty, so the table names and parameter names passed in
            // are never used, and the command is created with an empty SQL text.
            sql = string.Format("", ad.mydocdescList.Tables.DescV, ad.mydocdescList.Tables.Desc, ad.DbProvider.BuildParamName(""));
            break;
          case TableKind.Content:
            if (combined)
            {
              sql = string.Format("", ad.mydocdescList.Tables.ContV, ad.mydocdescList.Tables.Cont, ad.DbProvider.BuildParamName(""), ad.mydocdescList.ContentCondition, ad.DbProvider.BuildParamName(""));
            }
            else
            {
              sql = string.Format("", ad.mydocdescList.Tables.ContV, ad.mydocdescList.Tables.Cont, ad.DbProvider.BuildParamName(""));
            }
            break;
          case TableKind.Extension:
            if (combined)
            {
              sql = string.Format("", ad.mydocdescList.Tables.ExtV, ad.mydocdescList.Tables.Ext, ad.DbProvider.BuildParamName(""), ad.mydocdescList.ExtensionCondition, 1, ad.DbProvider.BuildParamName(""));
            }
            else
            {
              sql = string.Format("", ad.mydocdescList.Tables.ExtV, ad.mydocdescList.Tables.Ext, ad.DbProvider.BuildParamName(""));
            }
            break;
        }

        if (combined)
        {
          string sqlCurrent = null;
          switch (kind)
          {
            case TableKind.Document:
              sqlCurrent = string.Format("", ad.mydocdescList.Tables.Desc, ad.DbProvider.BuildParamName(""));
              break;
            case TableKind.Content:
              sqlCurrent = string.Format("", ad.mydocdescList.Tables.Cont, ad.DbProvider.BuildParamName(""));
              break;
            case TableKind.Extension:
              sqlCurrent = string.Format("", ad.mydocdescList.Tables.Ext, ad.DbProvider.BuildParamName(""));
              break;
          }
          sql = string.Format("", sql, sqlCurrent);
        }

        NorneniaDBCommand cmd = ad.CreateDBCommand(sql);
        // The first parameter has length 28 and starts as an empty string; a caller must set its
        // value before the command is executed.
        cmd.AddParameterIn("", DbType.AnsiString, string.Empty, 28);
        // A combined command carries two more parameters, a second string of length 28 and an
        // Int32, so callers have to fill three parameters instead of one.
        if (combined)
        {
          cmd.AddParameterIn("", DbType.AnsiString, string.Empty, 28);
          cmd.AddParameterInType("", DbType.Int32);
        }
        return cmd;
      }
      #endregion

      #region private void CheckFileFilter(ArchiveContext docDescList, IDocument doc)
      /// <summary>
      /// prüft, ob die neuen Dateien des Dokuments im Archiv erlaubt sind
      /// </summary>
      /// <param name="docDescList">die Beschreibung des Archivs</param>
      /// <param name="doc">das Dokument</param>
      private void CheckFileFilter(ArchiveContext docDescList, IDocument doc)
      {
        // Without a file filter the archive accepts any file.
        if (docDescList.FileFilter == null)
        {
          return;
        }

        foreach (IContent cont in doc.Contents)
        {
          // Only contents whose file does not have an ID yet, meaning new files, are checked
          // against the filter; files already stored are never checked again.
          if (cont.File.Id.IsEmpty())
          {
            string name = cont.File.Name;
            long size = cont.File.Size;
            if (!docDescList.FileFilter.IsAllowed(name, size))
            {
              throw new FileDeniedException(this, name, size);
            }
          }
        }
      }
      #endregion

      #endregion
    }
    #endregion
  }
}
