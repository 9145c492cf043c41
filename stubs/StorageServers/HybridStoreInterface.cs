// Stand-in for the HybridStore storage server and its per-archive client (HybridStoreInterface):
// the server can't be had here. Files are kept in a folder per archive, one file per numeric
// HybridStore id, with the retention date beside it in "<id>.ret".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Nornenia.Archive;

namespace Nornenia.Archive.HybridStore
{
    public class HybridStoreInterface
    {
        private readonly string _folder;

        public HybridStoreInterface(short archiveId)
        {
            _folder = Path.Combine(Path.GetTempPath(), "nornenia-hybridstore", archiveId.ToString(CultureInfo.InvariantCulture));
            Directory.CreateDirectory(_folder);
        }

        private string PathOf(long id) => Path.Combine(_folder, id.ToString(CultureInfo.InvariantCulture));

        public void GetFile(long id, ref FileOut result)
        {
            var stream = new FileStream(PathOf(id), FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
            result = new FileOut(stream, Md5Value.CreateMD5(PathOf(id)), stream.Length);
        }

        public void GetFileRange(long id, long position, long length, ref FileOut result)
        {
            byte[] data = File.ReadAllBytes(PathOf(id));
            int start = (int)Math.Min(position, data.Length);
            int count = (int)Math.Min(length, data.Length - start);
            var part = new byte[count];
            Array.Copy(data, start, part, 0, count);
            result = new FileOut(new MemoryStream(part), Md5Value.CreateMD5(part), count);
        }

        public IDictionary<string, string> GetFileInfo(long id)
        {
            var info = new Dictionary<string, string> { ["type"] = "hybridstore", ["id"] = id.ToString(CultureInfo.InvariantCulture) };
            if (File.Exists(PathOf(id)))
                info["size"] = new FileInfo(PathOf(id)).Length.ToString(CultureInfo.InvariantCulture);
            return info;
        }

        public DateTime? GetFileRetentionDate(long id)
        {
            return File.Exists(PathOf(id) + ".ret") ? DateTime.Parse(File.ReadAllText(PathOf(id) + ".ret"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : (DateTime?)null;
        }

        public void ExtendRetentionTime(long id, DateTime date)
        {
            DateTime? old = GetFileRetentionDate(id);
            if (old == null || old < date)
                File.WriteAllText(PathOf(id) + ".ret", date.ToString("o", CultureInfo.InvariantCulture));
        }

        public bool DeleteFile(long id)
        {
            bool existed = File.Exists(PathOf(id));
            File.Delete(PathOf(id));
            File.Delete(PathOf(id) + ".ret");
            return existed;
        }
    }
}
