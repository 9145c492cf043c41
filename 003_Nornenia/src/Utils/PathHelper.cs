using System.IO;
using System.Linq;

namespace Nornenia.Utils
{
	public static class PathHelper
	{
		/// <summary>
		/// Makes a file name from fileName: directories are dropped, characters that a file name
		/// can't hold become '_', and the result is cut to maxLength characters.
		/// </summary>
		public static string CreateFileName(string fileName, int maxLength)
		{
			var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':' }).ToArray();
			var name = fileName.Substring(fileName.LastIndexOfAny(new[] { '/', '\\' }) + 1);
			name = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
			return name.Length > maxLength ? name.Substring(0, maxLength) : name;
		}
	}
}
