namespace Nornenia.Archive {
  using System;
  using System.IO;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;

  using Nornenia.Match;
  using Nornenia.Archive.API;
  using Nornenia.Utils;
  using Nornenia.Audit;
  using Nornenia.Archive.Audit;
  using Nornenia.Plugins;

  public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer {
    /// <summary>Class that represents a connection to the archiving.</summary>
    /// <remarks>
    /// <para>The class inherits from MarshalByRefObject to allow its use over remoting.</para>
    /// <para>The exposed methods return copies  of the documents, not references.</para>
    /// </remarks>
    public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive {

      /// <summary>
      /// Internal variant of Retrieve that takes the caller's AccessContext. It takes no lock and
      /// no stopwatch, so the caller must already hold whatever locking it needs.
      /// </summary>
      internal IDocument RetrieveInternal(EID eid, AccessContext context) {
        using(Transaction tr=new Transaction(eid, this, context)) {
          // The audit entry is written before the document is read, so a read attempt is recorded
          // even if the retrieval throws.
          if (tr.Connection.DocumentType.AuditLogParameters.LogDocumentRead) {
            LogDoc(tr.Connection, ArchiveAuditEvents.DocumentRead, eid);
          }

          // Version 0 asks the transaction for the current version of the document.
          InternalDoc doc = tr.RetrieveInternalDoc(0, true);
          InternalDoc retDoc = Clone(eid, doc, true);

          // This flag is set only on the success path. If anything above throws, the transaction
          // is disposed with it unset.
          tr.Connection.CommitMatchChanges = true;

          return retDoc;
        }
      }

      public IDocument Retrieve(EID eid) {
        // Every archive call takes the same lock pair. The stopwatch inside it times and logs only
        // the work done while the lock is held.
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, Messages.Archive_RetrieveDoc, eid.Prefix())) {
            using(Transaction tr=new Transaction(eid, this)) {
              if (tr.Connection.DocumentType.AuditLogParameters.LogDocumentRead) {
                LogDoc(tr.Connection, ArchiveAuditEvents.DocumentRead, eid);
              }

              // Version 0 asks for the current version. The clone is what the caller gets, so the
              // document held by the transaction is not handed out.
              InternalDoc doc = tr.RetrieveInternalDoc(0, true);
              InternalDoc retDoc = Clone(eid, doc, true);

              // This is reached only after a successful read and clone. An exception leaves the
              // flag unset when the transaction is disposed.
              tr.Connection.CommitMatchChanges = true;

              return retDoc;
            }
          }
        }
      }

      public IDocument Retrieve(EID eid, Int32 version) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, Messages.Archive_RetrieveDoc2, eid.Prefix(), version)) {
            using(Transaction tr=new Transaction(eid, this)) {
              if (tr.Connection.DocumentType.AuditLogParameters.LogDocumentRead) {
                LogDoc(tr.Connection, ArchiveAuditEvents.DocumentRead, eid, version);
              }

              // The requested version is passed straight through, so 0 still means the current
              // version here.
              InternalDoc currentDoc = tr.RetrieveInternalDoc(version, true);
              InternalDoc retDoc = Clone(eid, currentDoc, true);

              tr.Connection.CommitMatchChanges = true;

              // The clone is returned when the current version was asked for, or when its version
              // number equals the requested one.
              if (version == 0 || retDoc.Version == version) {
                return retDoc;
              }
              else {
                return currentDoc;
              }
            }
          }
        }
      }

      public IDocument RetrieveByDesc(Int16 archive, Int16 archiveUnit, DescValue[] docDesc) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, Messages.Archive_RetrieveDocByDesc, archive, archiveUnit)) {
            // Only the archive and archive unit are known before the search. The transaction is
            // therefore opened on an EID with a 0 first part and the given archive and unit.
            using(Transaction tr=new Transaction(new EID(0,archive,archiveUnit), this)) {
              InternalDoc doc=tr.RetrieveInternalDoc(docDesc);
              InternalDoc retDoc=Clone(doc.Eid, doc, true);
              // Here the audit comes after the read because the EID is only known once the
              // document has been found by its descriptors.
              if (tr.Connection.DocumentType.AuditLogParameters.LogDocumentRead) {
                LogDoc(tr.Connection, ArchiveAuditEvents.DocumentRead, retDoc.Eid);
              }

              tr.Connection.CommitMatchChanges=true;
            
              return retDoc;
            }
          }
        }
      }

      public IList<IDocumentDescription> SearchDocumentsDesc(Int16 archive, Int16 archiveUnit, DescValue[] docDesc) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          // This try/finally disposes the stopwatch just as the using blocks in the other methods
          // do. The null check guards a Create that returned nothing.
          NorneniaStopWatch sw=NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0,Messages.Archive_Search,archive,archiveUnit);
          try {
            using(Transaction tr=new Transaction(new EID(0,archive,archiveUnit), this)) {
              // The false flag matches SearchDocumentsAll passing true, where full documents are
              // built. Only descriptions are returned here, and no audit entry is written for
              // them.
              IList<IDocumentDescription> ds=Transaction.GetDocumentDescs(tr.SearchDocuments(docDesc, false));
              tr.Connection.CommitMatchChanges=true;
              return ds;
            }
          }
          finally {
            if (sw!=null) {
              sw.Dispose();
            }
          }
        }
      }

      /// <summary>This method returns the EIDs of the objects stored in the sub-directories of a directory.</summary>
      /// <returns>List of the EIDs found in the directory</returns>
      private List<EID> GetEidListFromDirectory(String workDir, Int16 archive, Int16 archiveUnit) {
        // An empty list comes back when the directory does not exist or when nothing in it
        // matches.
        List<EID> eidList=new List<EID>();

        String pattern;
        // Both values 0 means no filter, so every object directory matches. Otherwise the EID path
        // prefix for the archive and unit is put in front of the search pattern.
        if (archive==0 && archiveUnit==0) {
          pattern=Constant.ObjPrefixSearch;
        }
        else {
          pattern=new EID(0,archive,archiveUnit,"").PathFormat()+Constant.ObjPrefixSearch;
        }

        if (Directory.Exists(workDir)) {
          foreach (String dirPath in Directory.GetDirectories(workDir, pattern)) {
            // A subdirectory counts only if it holds the object file, so partly written or stray
            // directories are not listed.
            if (File.Exists(Path.Combine(dirPath, Match.Constant.ObjFileName))) {
              try {
                // A directory name that does not parse as an EID throws NorneniaArgumentException.
                // Such a directory is skipped rather than failing the whole listing.
                EID eid=new EID(Path.GetFileName(dirPath));
                // Each EID is tagged with this connection's Location so callers can tell where it
                // came from.
                eid.Location=Location;
                eidList.Add(eid);
              }
              catch (NorneniaArgumentException) {
              }
            }
          }
        }

        return eidList;
      }

      /// <summary>This method returns the complete shelf for all archives and archive units.</summary>
      public IDictionary<String, IList<EID>> ListShelvedEidsForAll() {
        // Archive 0 and archive unit 0 means the whole shelf without filtering.
        return ListShelvedEidsForAll(0, 0);
      }

      /// <summary>This method returns the complete shelf for all archives and archive units.</summary>
      public IDictionary<String, IList<EID>> ListShelvedEidsForAll(Int16 archive, Int16 archiveUnit) {
        using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0,Messages.Archive_SearchShelf,archive,archiveUnit)) {
          Dictionary<String, IList<EID>> eidLists=new Dictionary<String, IList<EID>>();

          // When the shelf is not in use, the result is an empty dictionary and not an error.
          if (c8b49656df0b7f64cc38ae56c504b17f8.UseShelf) {
            foreach (String dirName in Directory.GetDirectories(c8b49656df0b7f64cc38ae56c504b17f8.ShelfDir)) {
              IList<EID> eidList=GetEidListFromDirectory(dirName, archive, archiveUnit);
              // Shelf directories with no matching EIDs are left out of the result.
              if (eidList.Count>0) {
                // The dictionary key is the decoded name of the shelf directory, not the raw name
                // on disk.
                String docDescriptor=PathEncoder.Decode(Path.GetFileName(dirName));
                eidLists.Add(docDescriptor, eidList);
              }
            }
          }

          return eidLists;
        }
      }

      /// <summary>This method returns all EIDs on the shelf.</summary>
      /// <returns>A list with all the EIDs stored in the shelf.</returns>
      public IList<EID> ListShelvedEids() {
        // Archive 0 and archive unit 0 means every document on this connection's shelf.
        return ListShelvedEids(0, 0);
      }

      /// <summary>This method returns all EIDs on the shelf for documents in the archive and archiveUnit.</summary>
      ///  <param name="archive">Byte that represents archive value.
      /// <para>Use 0 for getting shelfed items of all archives.</para>
      /// <para>Use the same value as the last part of the EID prefix in order to get only the items under this archive</para></param>
      /// <param name="archiveUnit">Byte that represents archive unit value.
      /// <para>Use 0 for getting all archive unit of the given archive.</para>
      /// <para>Use the same value as the middle part of the EID prefix in order to get only the items under this archive unit</para></param>
      /// <returns>A list with all the EIDs of documents filtered by archive and archive unit</returns>
      public IList<EID> ListShelvedEids(Int16 archive, Int16 archiveUnit) {
        using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0,Messages.Archive_SearchShelf,archive,archiveUnit)) {
          if (c8b49656df0b7f64cc38ae56c504b17f8.UseShelf) {
            // Only the shelf subdirectory returned by GetShelfDirName is listed, unlike
            // ListShelvedEidsForAll, which walks every shelf directory.
            return GetEidListFromDirectory(Path.Combine(c8b49656df0b7f64cc38ae56c504b17f8.ShelfDir, GetShelfDirName()), archive, archiveUnit);
          }
          else {
            return new List<EID>();
          }
        }
      }

      /// <summary>This method returns all EIDs matching the criteria</summary>
      /// <param name="archive">Byte that represents archive value</param>
      /// <param name="archiveUnit">Byte that represents archive unit value</param>
      /// <param name="docDesc">The array with filters</param>
      /// <param name="maxItems">Maximun items to return</param>
      /// <param name="moreData">Flag with "true" value if exists more data</param>
      /// <exception cref="Nornenia.NorneniaArgumentException">Throws NorneniaArgumentException if the description for the filter key do not exist
      /// <para>Or when the Integer filter type is not an Integer</para>
      /// <para>Or when the  DateTime filter type is not an DateTime</para>
      /// <para>Or when the  String filter type is not an String</para>
      /// </exception>
      public IList<EID> SearchEids(Int16 archive, Int16 archiveUnit, SearchParam[] docDesc, Int32 maxItems, out Boolean moreData) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0,Messages.Archive_SearchDoc,archive,archiveUnit)) {
            using(Transaction tr=new Transaction(new EID(0,archive,archiveUnit), this)) {
              // The transaction fills moreData, which tells the caller that maxItems cut the
              // result short.
              IList<EID> d=tr.GetEids(docDesc, maxItems, out moreData);
              tr.Connection.CommitMatchChanges=true;
              return d;
            }
          }
        }
      }

      public IList<EID> SearchEidsVersion(Int16 archive, Int16 archiveUnit, SearchParam[] docDesc, Int32 maxItems, out Boolean moreData)
      {
          using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
          {
              using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, Messages.Archive_SearchDoc, archive, archiveUnit))
              {
                  using (Transaction tr = new Transaction(new EID(0, archive, archiveUnit), this))
                  {
                      // Same flow as SearchEids, but the EIDs come from GetEidsVersion.
                      IList<EID> d = tr.GetEidsVersion(docDesc, maxItems, out moreData);
                      tr.Connection.CommitMatchChanges = true;
                      return d;
                  }
              }
          }
      }

      /// <summary>This method retrieves all data of the documents matching the criteria.</summary>
      /// <param name="archive">Byte that represents archive value</param>
      /// <param name="archiveUnit">Byte that represents archive unit value</param>
      /// <param name="docDesc">The array with filters</param>
      /// <exception cref="NorneniaArgumentException">Throws NorneniaArgumentException if the description for the filter key do not exist
      /// <para>Or when the Integer filter type is not an Integer</para>
      /// <para>Or when the  DateTime filter type is not an DateTime</para>
      /// <para>Or when the  String filter type is not an String</para>
      /// </exception>
      public IList<IDocument> SearchDocumentsAll(Int16 archive, Int16 archiveUnit, DescValue[] docDesc) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0,Messages.Archive_Search,archive,archiveUnit)) {
            EID eid=new EID(0,archive,archiveUnit);
            using(Transaction tr=new Transaction(eid, this)) {
              IList<IDocument> ds=Transaction.GetDocuments(tr.SearchDocuments(docDesc, true));
              if (tr.Connection.DocumentType.AuditLogParameters.LogDocumentRead) {
                // A single audit entry records the search filters, not one entry per document
                // found.
                Audit(tr.Connection, ArchiveAuditEvents.DocumentRead, (IEnumerable<DescValue>)docDesc);
              }

              tr.Connection.CommitMatchChanges=true;

              return ds;
            }
          }
        }
      }

      /// <summary>This method retrieves all data of the documents matching the criteria.</summary>
      /// <param name="archive">Byte that represents the archive value</param>
      /// <param name="archiveUnit">Byte that represents the archive unit value</param>
      /// <param name="docDesc">The array with filters</param>
      /// <param name="maxItems">Maximun items to return</param>
      /// <param name="moreData">Flag with "true" value if exists more data</param>
      /// <exception cref="NorneniaArgumentException">Throws NorneniaArgumentException if one of the following situations happens:
      /// <para>When the description for the filter key does not exist</para>
      /// <para>When the Integer filter type is not an Integer</para>
      /// <para>When the DateTime filter type is not an DateTime</para>
      /// <para>When the String filter type is not an String</para>
      /// </exception>
      public IList<IDocumentDescription> SearchDocumentsDesc(Int16 archive, Int16 archiveUnit, SearchParam[] docDesc, Int32 maxItems, out Boolean moreData) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, Messages.Archive_Search, archive, archiveUnit)) {
            using(Transaction tr=new Transaction(new EID(0, archive, archiveUnit), this)) {
              // A null list of allowed ids is passed, so the search is not limited to particular
              // documents.
              var ds=Transaction.GetDocumentDescs(tr.SearchDocuments(docDesc, maxItems, false, null, out moreData));
              tr.Connection.CommitMatchChanges=true;
              return ds;
            }
          }
        }
      }

      /// <summary>This method retrieves all data of the documents matching the criteria.</summary>
      /// <param name="archive">Byte that represents the archive value</param>
      /// <param name="archiveUnit">Byte that represents the archive unit value</param>
      /// <param name="docDesc">The array with filters</param>
      /// <param name="maxItems">Maximun items to return</param>
      /// <param name="moreData">Flag with "true" value if exists more data</param>
      /// <exception cref="NorneniaArgumentException">Throws NorneniaArgumentException if one of the following situations happens:
      /// <para>When the description for the filter key does not exist</para>
      /// <para>When the Integer filter type is not an Integer</para>
      /// <para>When the DateTime filter type is not an DateTime</para>
      /// <para>When the String filter type is not an String</para>
      /// </exception>
      public IList<IDocument> SearchDocumentsAll(Int16 archive, Int16 archiveUnit, SearchParam[] docDesc, Int32 maxItems, out Boolean moreData) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, Messages.Archive_Search, archive, archiveUnit)) {
            using(Transaction tr=new Transaction(new EID(0, archive, archiveUnit), this)) {
              IList<IDocument> ds=Transaction.GetDocuments(tr.SearchDocuments(docDesc, maxItems, true, null, out moreData));

              if (tr.Connection.DocumentType.AuditLogParameters.LogDocumentRead) {
                Audit(tr.Connection, ArchiveAuditEvents.DocumentRead, (IEnumerable<SearchParam>)docDesc);
              }

              tr.Connection.CommitMatchChanges=true;
              return ds;
            }
          }
        }
      }

      /// <summary>This method retrieves all data of the documents matching the criteria.</summary>
      /// <param name="archive">Byte that represents the archive value</param>
      /// <param name="archiveUnit">Byte that represents the archive unit value</param>
      /// <param name="docDesc">The array with filters</param>
      /// <param name="allowedDocIds">A list of eids (8 characters)</param>
      /// <param name="maxItems">Maximun items to return</param>
      /// <param name="moreData">Flag with "true" value if exists more data</param>
      /// <exception cref="NorneniaArgumentException">Throws NorneniaArgumentException if one of the following situations happens:
      /// <para>When the description for the filter key does not exist</para>
      /// <para>When the Integer filter type is not an Integer</para>
      /// <para>When the DateTime filter type is not an DateTime</para>
      /// <para>When the String filter type is not an String</para>
      /// </exception>
      public IList<IDocument> SearchDocumentsAll(Int16 archive, Int16 archiveUnit, SearchParam[] docDesc,List<String> allowedDocIds, Int32 maxItems, out Boolean moreData) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, Messages.Archive_Search, archive, archiveUnit)) {
            using(Transaction tr=new Transaction(new EID(0, archive, archiveUnit), this)) {
              // allowedDocIds narrows the search to those document ids. The method comments
              // describe them as EIDs of 8 characters.
              IList<IDocument> ds=Transaction.GetDocuments(tr.SearchDocuments(docDesc, maxItems, true,allowedDocIds, out moreData));

              if (tr.Connection.DocumentType.AuditLogParameters.LogDocumentRead) {
                // As in the other searches, the filters are audited, not the documents returned.
                Audit(tr.Connection, ArchiveAuditEvents.DocumentRead, (IEnumerable<SearchParam>)docDesc);
              }

              tr.Connection.CommitMatchChanges=true;
              return ds;
            }
          }
        }
      }

      /// <summary>This method gets the versions of the EID passed.</summary>
      /// <param name="eid">an EID</param>
      /// <returns>a sorted list of all the existing versions up to now</returns>
      public IList<IDocumentDescription> VersionListDesc(EID eid) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0,Messages.Archive_RetrieveDocVers,eid.Prefix())) {
            using(Transaction tr=new Transaction(eid, this)) {

              if (tr.Connection.DocumentType.AuditLogParameters.LogDocumentRead) {
                LogDoc(tr.Connection, ArchiveAuditEvents.DocumentRead, eid);
              }


              // False leaves the document contents out, because only descriptions are returned.
              List<InternalDoc> docs=tr.GetInternalDocVersions(false);
              Boolean eidFound = CheckEidFound(eid,docs);

              IList<IDocumentDescription> ret=Transaction.GetDocumentDescs(docs);
              tr.Connection.CommitMatchChanges=true;
              return ret;
            }
          }
        }
      }

      /// <summary>This method gets the versions of the EID passed.</summary>
      /// <param name="eid">an EID</param>
      /// <returns>a sorted list of all contents of the existing versions up to now</returns>
      public IList<IDocument> VersionListAll(EID eid) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0,Messages.Archive_RetrieveDocVers,eid.Prefix())) {
            using(Transaction tr=new Transaction(eid, this)) {
            
              if (tr.Connection.DocumentType.AuditLogParameters.LogDocumentRead) {
                LogDoc(tr.Connection, ArchiveAuditEvents.DocumentRead, eid);
              }

              // True loads the full contents of every version.
              List<InternalDoc> docs=tr.GetInternalDocVersions(true);
              Boolean eidFound = CheckEidFound(eid,docs);
            
              return Transaction.GetDocuments(docs);
            }
          }
        }
      }

      /// <summary>Returns the number of versions.</summary>
      /// <param name="eid">The EID of the document.</param>
      public Int32 VersionCount(EID eid) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0,Messages.Archive_RetrieveDocVers,eid.Prefix())) {
            using(Transaction tr=new Transaction(eid, this)) {
              // The current version's Version number is reported as the count of versions. No
              // audit entry is written, because no content is returned.
              InternalDoc doc=tr.RetrieveInternalDoc(0, false);
              doc=Clone(eid, doc, true);
              return doc.Version;
            }
          }
        }
      }

      /// <summary>Method that moves a document's content based on the indexes passed.</summary>
      /// <param name="eid">the document's EID</param>
      /// <param name="oldIndex">the index of the content to be moved</param>
      /// <param name="newIndex">the new position in which to put the content</param>
      /// <exception cref="ArgumentOutOfRangeException">oldIndex or newIndex are not valid.</exception>
      public void MoveContent(EID eid, Int32 oldIndex, Int32 newIndex) {
        // Without forceShelf, the server configuration decides whether the update goes to the
        // queue.
        MoveContent(eid, oldIndex, newIndex, false);
      }
      
      /// <summary>Method that moves a document's content based on the indexes passed.</summary>
      /// <param name="eid">the document's EID</param>
      /// <param name="oldIndex">the index of the content to be moved</param>
      /// <param name="newIndex">the new position in which to put the content</param>
      /// <param name="forceShelf">This parameter indicates whether or not, in the presence of a queue, 
      /// to force the update or have it in the queue, which depends on the configuration of the server.</param>
      /// <exception cref="ArgumentOutOfRangeException">oldIndex or newIndex are not valid.</exception>
      public void MoveContent(EID eid, Int32 oldIndex, Int32 newIndex, Boolean forceShelf) {
        using(new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
          using(NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0,Messages.Archive_MoveContent,eid)) {
            // The content is reordered on the document returned by Retrieve, and the stored
            // document changes only through the check-in below.
            IDocument doc=Retrieve(eid);

            //we call autoCheckOut here because when the autocheckout is done
            //the doc with the internals is scaped
            using(AutoCheckOut ac=new AutoCheckOut(eid, doc, this)) {
              //check indexes
              Int32 contentCount= doc.Contents.Count;

              // Both indexes must lie in 0..count-1. newIndex is checked against the full count,
              // so after removal it is at most the length of the shorter list and Insert stays in
              // range.
              if (oldIndex<0 || oldIndex>=contentCount) {
                throw new ArgumentOutOfRangeException("oldIndex", "must be >=0 and <= doc contents count-1");
              }
              if (newIndex<0 || newIndex>=contentCount) {
                throw new ArgumentOutOfRangeException("newIndex", "must be >=0 and <= doc contents count-1");
              }
              // Equal indexes return without a check-in, so nothing is committed.
              if (oldIndex==newIndex) {
                return;
              }
              // Only Xml contents may be moved. Any other content type is rejected before anything
              // is changed.
              if (doc.Contents[oldIndex].ContentType!=ContentType.Xml) {
                throw new NorneniaArgumentException("oldIndex", LangString.CreateOwnRes("La posición indicada no corresponde a un contenido Xml {0}", doc.Contents[oldIndex].ContentType));
              }

              //move it
              List<IContent> contentReplace=new List<IContent>(contentCount);
              // The moved item is left out first, and then it is inserted at newIndex. For
              // example, with A,B,C,D, oldIndex 1 and newIndex 3, the list becomes A,C,D and then
              // A,C,D,B.
              for (Int32 i=0; i<contentCount; i++) {
                if (i!=oldIndex) {
                  contentReplace.Add(doc.Contents[i]);
                }
              }
              contentReplace.Insert(newIndex, doc.Contents[oldIndex]);

              //this casting is done to avoid the Clone method of IDocument, which not offers contentsEx
              InternalDoc intDoc=(InternalDoc)doc;
              // Order is rewritten from each content's position, so the orders stay 0..n-1 with no
              // gaps or duplicates. Writing through ContentsEx puts the new order in the document
              // that is checked in.
              for (Int32 i=0; i<contentReplace.Count; i++) {
                contentReplace[i].Order=i;
                intDoc.ContentsEx[i]=contentReplace[i];
              }

              // commit
              EID newEid=CheckInAndCommit(doc, ac, forceShelf);
            }
          }
        }
      }


      /// <summary>
      /// To change the retention time of a doc
      /// </summary>
      /// <param name="doc">eid of the document</param>
      /// <param name="retentionMonthsFromNow">retentime time in months</param>
      /// <returns>True if all matches were updated</returns>
      /// <exception cref="NorneniaRetentionException">Thrown if the delete date was a past date</exception>
      /// <remarks>OperativeSystemUserTime is not updated</remarks>
      public bool ChangeRetentionTime(EID doc, Int32 retentionMonthsFromNow) {
        // The date argument is null, so the month count is what applies.
        return KeepUntilDate(doc, retentionMonthsFromNow, null);
      }

      /// <summary>
      /// To change the retention time of a doc
      /// </summary>
      /// <param name="doc">eid of the document</param>
      /// <param name="retentionDate">retention date</param>
      /// <returns>True if all matches were updated</returns>
      /// <exception cref="NorneniaRetentionException">Thrown if the delete date was a past date</exception>
      /// <remarks>OperativeSystemUserTime is not updated</remarks>
      public bool ChangeRetentionTime(EID doc, DateTime retentionDate) {
        // The month count is 0 and the explicit date is what applies.
        return KeepUntilDate(doc, 0, retentionDate);
      }
    }
  }
}
