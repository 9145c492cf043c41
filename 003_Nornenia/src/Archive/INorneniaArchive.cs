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
	}
}
