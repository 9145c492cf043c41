/*
 * Declares what a connected session can do: fetch documents and contents by EID, by descriptors or
 * by search; archive, change and copy them; shelve and unshelve; check out and in; list versions;
 * set retention; purge; and read stored files as FileOut objects. Most change operations come in
 * pairs, one of which adds a forceShelf flag. Search overloads that take maxItems also return
 * moreData through an out parameter, which every implementation must assign before returning.
 */
namespace Nornenia.Archive
{
	/// <summary>
	/// A user's session with the archive server, handed out by <see cref="NorneniaArchiveAccess"/>.
	/// Each member enters with the piece of the session that implements it.
	/// </summary>
	public interface INorneniaArchive
	{
		/// <summary>
		/// The location (tenant) of the session: the configured one, or the one given at connect.
		/// </summary>
		int Location { get; }

		/// <summary>
		/// Archive and unit are passed as a pair of shorts here and in the methods below;
		/// GetTableName maps the same pair to the unit's seven table names.
		/// </summary>
		AnnotationRights AnnotationRightsForUser(short archive, short archiveUnit);

		System.Collections.Generic.IList<Stamp> AvailableStampsForUser(short archive, short archiveUnit);

		System.Collections.Generic.IList<Stamp> AvailableStampsForAll(short archive, short archiveUnit);

		EID Shelve(IDocument docIn);

		void UndoShelve(EID eid);

		System.Collections.Generic.List<string> GetLoadedPlugInInfo();

		#region documents (002 NorneniaArchiveAccessInt .Files .ContentsUnshelve .RetrieveSearch .ChangeCheckOut .CheckOutTemplates .ArchiveConnection)

		IDocument Retrieve(EID eid);
		IDocument Retrieve(EID eid, int version);
		IDocument RetrieveByDesc(short archive, short archiveUnit, DescValue[] docDesc);
		IDocumentDescription RetrieveDesc(EID eid);
		IDocumentDescription RetrieveDesc(EID eid, int version);
		IContent RetrieveContent(short archive, short unit, string conId);
		IContent FindContentByDesc(short archive, short unit, DescValue docProp, DescValue conProp, bool excludeExtension);
		System.Collections.Generic.Dictionary<string, object> RetrieveMetaData(EID eid, string condid);
		IDocument TryUnshelve(EID eid);
		/// <summary>
		/// SearchEids and SearchEidsVersion share one signature and differ only by name; both hand
		/// back EIDs rather than full documents.
		/// </summary>
		System.Collections.Generic.IList<EID> SearchEids(short archive, short archiveUnit, SearchParam[] docDesc, int maxItems, out bool moreData);
		System.Collections.Generic.IList<EID> SearchEidsVersion(short archive, short archiveUnit, SearchParam[] docDesc, int maxItems, out bool moreData);
		System.Collections.Generic.IList<IDocumentDescription> SearchDocumentsDesc(short archive, short archiveUnit, DescValue[] docDesc);
		System.Collections.Generic.IList<IDocumentDescription> SearchDocumentsDesc(short archive, short archiveUnit, SearchParam[] docDesc, int maxItems, out bool moreData);
		System.Collections.Generic.IList<IDocument> SearchDocumentsAll(short archive, short archiveUnit, DescValue[] docDesc);
		System.Collections.Generic.IList<IDocument> SearchDocumentsAll(short archive, short archiveUnit, SearchParam[] docDesc, int maxItems, out bool moreData);
		System.Collections.Generic.IList<IDocument> SearchDocumentsAll(short archive, short archiveUnit, SearchParam[] docDesc, System.Collections.Generic.List<string> allowedDocIds, int maxItems, out bool moreData);
		System.Collections.Generic.IList<EID> ListShelvedEids();
		System.Collections.Generic.IList<EID> ListShelvedEids(short archive, short archiveUnit);
		System.Collections.Generic.IDictionary<string, System.Collections.Generic.IList<EID>> ListShelvedEidsForAll();
		System.Collections.Generic.IDictionary<string, System.Collections.Generic.IList<EID>> ListShelvedEidsForAll(short archive, short archiveUnit);
		System.Collections.Generic.IList<IDocumentDescription> VersionListDesc(EID eid);
		System.Collections.Generic.IList<IDocument> VersionListAll(EID eid);
		int VersionCount(EID eid);
		int GetCurrentVersion(EID eid);
		IDocument DocTemplate(short archive, short archiveUnit);
		IContent ConTemplate(short archive, short archiveUnit);
		IExtension ExtTemplate();
		EID Archive(IDocument docIn);
		/// <summary>
		/// Each ContentChange carries a ChangeType of New, Delete or Update with its content, Conid
		/// and annotations, so descriptor edits and all content changes arrive in one call.
		/// </summary>
		void ChangeDoc(EID eid, DescValue[] docDesc, ContentChange[] conChanges);
		void ChangeDoc(EID eid, DescValue[] docDesc, ContentChange[] conChanges, bool forceShelf);
		void AddContent(EID eid, ContentSimple[] desc);
		void AddContent(EID eid, ContentSimple[] desc, bool forceShelf);
		void DelContent(EID eid, string[] conids);
		void DelContent(EID eid, string[] conids, bool forceShelf);
		/// <summary>
		/// Contents are addressed by position here, by conid in DelContent and by ContentSimple in
		/// AddContent.
		/// </summary>
		void MoveContent(EID eid, int oldIndex, int newIndex);
		void MoveContent(EID eid, int oldIndex, int newIndex, bool forceShelf);
		EID CopyDocument(EID old, short archive, short unit);
		EID CopyDocument(EID old, short archive, short unit, System.Collections.Generic.IEnumerable<DescValue> additionalDesc);
		IContent CopyContent(IContent oldCont, short archive, short unit, bool includeExtensions);
		void CopyFile(INorneniaFileInfo sourceFile, INorneniaFileInfo targetFile);
		void CopyFile(FileID sourceFile, long size, string name, INorneniaFileInfo targetFile);
		/// <summary>
		/// The overloads add, in turn, throwOnError, an overriding machine name and forDelete, and
		/// each returns a CheckOutStatus.
		/// </summary>
		CheckOutStatus CheckOut(EID eid);
		CheckOutStatus CheckOut(EID eid, bool throwOnError);
		CheckOutStatus CheckOut(EID eid, string overrideMachine, bool throwOnError);
		CheckOutStatus CheckOut(EID eid, string overrideMachine, bool throwOnError, bool forDelete);
		void CheckIn(EID eid);
		/// <summary>
		/// Retention is given either as a month count from now or as a fixed date; each overload
		/// reports its outcome as a bool.
		/// </summary>
		bool ChangeRetentionTime(EID doc, int retentionMonthsFromNow);
		bool ChangeRetentionTime(EID doc, System.DateTime retentionDate);
		/// <summary>
		/// FileOut is IDisposable and disposing it closes its stream, so the caller should dispose
		/// each returned FileOut, every element of the array overload included.
		/// </summary>
		FileOut GetFile(FileID fileID);
		FileOut[] GetFile(FileID[] fileID);
		FileOut GetFileRange(FileID fileID, long position, long length);
		FileOut GetFileByConID(short archive, short unit, string conId);
		System.Collections.Generic.IDictionary<string, string> GetFileInfo(FileID fileID);
		/// <summary>
		/// The return type is nullable, so callers must handle a null result.
		/// </summary>
		System.DateTime? GetFileRetention(FileID fileID);
		void Purge(EID eid);
		void CleanVersion(EID eid, System.Collections.Generic.List<int> keepVersions);
		EID RewriteDocument(EID eid, System.Collections.Generic.List<int> keepVersions, int? explicitRetention, int explicitScheme, System.Collections.Generic.IList<DescValue> additionalDesc);
		/// <summary>
		/// The callback is handed PurgeFileInfo values carrying file id, name, size and modified
		/// time, and this overload returns an int, unlike Purge(EID).
		/// </summary>
		int Purge(EID eid, System.Func<PurgeFileInfo, bool> callback, System.DateTime? lastModified);
		/// <summary>
		/// GetDbConnection and DefaultArchiveDBScheme return the connection type and schema string
		/// that TableNames.Read expects, which takes the unit id as a short like archiveUnit.
		/// </summary>
		DB.DBAccess.NorneniaDBConnection GetDbConnection(short archive);
		TableNames GetTableName(short archive, short archiveUnit);
		short DefaultArchive { get; }
		string DefaultArchiveDBScheme { get; }

		#endregion
	}
}
