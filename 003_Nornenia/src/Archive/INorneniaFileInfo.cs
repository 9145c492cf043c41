using System.IO;

namespace Nornenia.Archive
{
	/// <summary>
	/// A stored file as the archive describes it, with the client's new file to store in its place.
	/// </summary>
	public interface INorneniaFileInfo
	{
		FileID Id { get; }

		string Name { get; }

		long Size { get; }

		bool Changed { get; }

		Stream ClientFile { get; }

		Md5Value ClientMd5 { get; }

		void SetClientFile(Stream file, string name, long size, Md5Value md5);

		void ChangeClientFileName(string name);

		void ChangeClientFile(Stream file, long size, Md5Value md5);

		void SetServerFile(object serverId);
	}
}
