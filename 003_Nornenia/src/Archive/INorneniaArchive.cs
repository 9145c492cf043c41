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

		AnnotationRights AnnotationRightsForUser(short archive, short archiveUnit);

		System.Collections.Generic.IList<Stamp> AvailableStampsForUser(short archive, short archiveUnit);

		System.Collections.Generic.IList<Stamp> AvailableStampsForAll(short archive, short archiveUnit);

		EID Shelve(IDocument docIn);

		void UndoShelve(EID eid);

		System.Collections.Generic.List<string> GetLoadedPlugInInfo();

		#region documents (002 NorneniaArchiveAccessInt .9 .13 .14 .15 .16 .ArchiveConnection)

		IDocument Retrieve(EID eid);
		IDocument Retrieve(EID eid, int version);
		IDocument RetrieveByDesc(short archive, short archiveUnit, DescValue[] docDesc);
		System.Collections.Generic.IList<EID> SearchEids(short archive, short archiveUnit, SearchParam[] docDesc, int maxItems, out bool moreData);
		System.Collections.Generic.IList<IDocumentDescription> VersionListDesc(EID eid);
		IDocument DocTemplate(short archive, short archiveUnit);
		IContent ConTemplate(short archive, short archiveUnit);
		IExtension ExtTemplate();
		EID Archive(IDocument docIn);
		void ChangeDoc(EID eid, DescValue[] docDesc, ContentChange[] conChanges);
		void AddContent(EID eid, ContentSimple[] desc);
		void DelContent(EID eid, string[] conids);
		void MoveContent(EID eid, int oldIndex, int newIndex);
		EID CopyDocument(EID old, short archive, short unit, System.Collections.Generic.IEnumerable<DescValue> additionalDesc);
		CheckOutStatus CheckOut(EID eid);
		void CheckIn(EID eid);
		bool ChangeRetentionTime(EID doc, int retentionMonthsFromNow);
		FileOut GetFile(FileID fileID);
		FileOut GetFileRange(FileID fileID, long position, long length);
		System.Collections.Generic.IDictionary<string, string> GetFileInfo(FileID fileID);
		System.DateTime? GetFileRetention(FileID fileID);
		void Purge(EID eid);
		void CleanVersion(EID eid, System.Collections.Generic.List<int> keepVersions);
		EID RewriteDocument(EID eid, System.Collections.Generic.List<int> keepVersions, int? explicitRetention, int explicitScheme, System.Collections.Generic.IList<DescValue> additionalDesc);
		int Purge(EID eid, System.Func<PurgeFileInfo, bool> callback, System.DateTime? lastModified);
		DB.DBAccess.NorneniaDBConnection GetDbConnection(short archive);
		TableNames GetTableName(short archive, short archiveUnit);
		short DefaultArchive { get; }
		string DefaultArchiveDBScheme { get; }

		#endregion
	}
}
