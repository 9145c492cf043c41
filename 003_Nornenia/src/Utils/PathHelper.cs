using System.IO;
using System.Linq;

namespace Nornenia.Utils
{
	public static class PathHelper
	{
		/// <summary>The file name part of a path, characters a file name can't hold replaced by '_', cut to maxLength.</summary>
		public static string CreateFileName(string path, int maxLength)
		{
			string name = path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
			name = new string(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
			return name.Length <= maxLength ? name : name.Substring(0, maxLength);
		}
	}
}
