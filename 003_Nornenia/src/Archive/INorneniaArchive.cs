namespace Nornenia.Archive
{
	/// <summary>
	/// A user's session with the archive server, handed out by <see cref="NorneniaArchiveAccess"/>.
	/// Each member enters with the piece of the session that implements it.
	/// </summary>
	public interface INorneniaArchive
	{
	}
}
