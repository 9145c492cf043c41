// Stand-in for the legacy "Nornenia3" storage (a store with media and paths, or Centera ids) and its
// client Nornenia3FileAccess: that store can't be had here. A file is read from the folder named by
// its store, by its path (or by its Centera id as file name).
using System.IO;
using Nornenia.Archive;

namespace Nornenia.ArchiveFileAccess
{
    public class Nornenia3FileAccess
    {
        private readonly string _root;

        public Nornenia3FileAccess(string root) { _root = root ?? Path.GetTempPath(); }

        public void GetFile(Nornenia3File file, ref FileOut result)
        {
            string path = Path.Combine(_root, file.Store ?? "", string.IsNullOrEmpty(file.Path) ? file.CenteraID : file.Path);
            var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            result = new FileOut(stream, Md5Value.CreateMD5(path), stream.Length) { FileName = file.FileName };
        }
    }
}
