namespace Nornenia.Archive
{
	/// <summary>
	/// A user's session with the archive server, handed out by <see cref="NorneniaArchiveAccess"/>.
	/// </summary>
	public interface INorneniaArchive
	{
		FileOut GetFile(FileID fileID);
	}
}
