using System;
using System.Collections.Generic;
using System.IO;
using Nornenia.Archive;

namespace Nornenia.Archive
{
    /// <summary>File id of a file kept in the server's local storage folder (the OtherID of a FileID).</summary>
    [Serializable]
    public class NorneniaLocalStorage
    {
        /// <summary>Folder of the file, relative to the storage root.</summary>
        public string SavedId { get; set; }
        /// <summary>File name inside that folder.</summary>
        public string SavedPath { get; set; }
        public string Name { get; set; }
        public string CheckSum { get; set; }

        /// <summary>Rebuilds the id from the two values that were written to the database.</summary>
        public static NorneniaLocalStorage CreateFromSaved(EID eid, string id, string savedId, string savedPath, string name)
        {
            return new NorneniaLocalStorage { SavedId = savedId, SavedPath = string.IsNullOrEmpty(savedPath) ? id : savedPath, Name = name };
        }

        public override bool Equals(object obj) => obj is NorneniaLocalStorage o && o.SavedId == SavedId && o.SavedPath == SavedPath;
        public override int GetHashCode() => (SavedId + "/" + SavedPath).GetHashCode();
        public override string ToString() => SavedId + "/" + SavedPath;
    }
}

namespace Nornenia.ArchiveFileAccess
{
    /// <summary>The server's local storage: content files kept in a folder, one sub-folder per document.</summary>
    public class NorneniaLocalStorageAccess
    {
        private readonly string _root;

        public NorneniaLocalStorageAccess(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        private string FullPath(NorneniaLocalStorage file) => Path.Combine(_root, file.SavedId, file.SavedPath);

        /// <summary>Writes the client file of fileInfo under the document's folder and returns its id.</summary>
        public FileID SaveFile(EID eid, string docFileSuffix, INorneniaFileInfo fileInfo)
        {
            var local = new NorneniaLocalStorage { SavedId = eid.Prefix() + eid.DocID, SavedPath = docFileSuffix, Name = fileInfo.Name };
            string path = FullPath(local);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var target = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
            {
                fileInfo.ClientFile.CopyTo(target);
            }
            using (var written = File.OpenRead(path))
            {
                local.CheckSum = Md5Value.CreateMD5(written, false).ToString();
            }
            return new FileID(local);
        }

        public FileOut GetFile(NorneniaLocalStorage file)
        {
            string path = FullPath(file);
            if (!File.Exists(path))
                throw new FileNotFoundException(file.ToString());
            Md5Value md5;
            using (var s = File.OpenRead(path))
            {
                md5 = Md5Value.CreateMD5(s, false);
            }
            var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
            return new FileOut(stream, md5, stream.Length);
        }

        public IDictionary<string, string> GetFileInfo(NorneniaLocalStorage file)
        {
            var fi = new FileInfo(FullPath(file));
            var info = new Dictionary<string, string> { ["type"] = "local", ["path"] = fi.FullName, ["exists"] = fi.Exists.ToString() };
            if (fi.Exists)
            {
                info["size"] = fi.Length.ToString();
                info["modified"] = fi.LastWriteTimeUtc.ToString("o");
            }
            return info;
        }

        /// <summary>Deletes the file and, when it was the last one, its document folder.</summary>
        public void DeleteFile(NorneniaLocalStorage file)
        {
            string path = FullPath(file);
            if (File.Exists(path))
                File.Delete(path);
            string dir = Path.GetDirectoryName(path);
            if (Directory.Exists(dir) && Directory.GetFileSystemEntries(dir).Length == 0)
                Directory.Delete(dir);
        }
    }
}
