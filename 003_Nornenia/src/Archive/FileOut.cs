using System;
using System.IO;

namespace Nornenia.Archive
{
	/// <summary>
	/// A file handed out by the archive: its stream, checksum, size and name. Disposing it closes the stream.
	/// </summary>
	[Serializable]
	public class FileOut : IDisposable
	{
		public FileOut(Stream file, Md5Value md5, long fileSize)
		{
			File = file;
			Md5 = md5;
			FileSize = fileSize;
		}

		public Stream File { get; set; }

		public Md5Value Md5 { get; set; }

		public long FileSize { get; set; }

		public string FileName { get; set; }

		public void Dispose()
		{
			File?.Dispose();
			File = null;
		}
	}
}
