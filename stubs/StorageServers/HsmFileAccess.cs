// Stand-in for the HSM storage server and its client (HsmFileAccess): the HSM can't be had here.
// Files are kept in a folder (the configured HSM address is taken as that folder), one file per
// numeric HSM id, with the retention date beside it in "<id>.ret".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Nornenia.Archive;

namespace Nornenia.ArchiveFileAccess
{
    public class HsmFileAccess
    {
        private readonly string _folder;
        private static readonly object s_idLock = new object();

        public bool AsciiFileNames { get; set; }

        public HsmFileAccess(string hsm, bool hsmStatus, log4net.ILog norneniaLog)
        {
            _folder = string.IsNullOrEmpty(hsm) ? Path.Combine(Path.GetTempPath(), "nornenia-hsm") : hsm;
            Directory.CreateDirectory(_folder);
        }

        private string PathOf(long id) => Path.Combine(_folder, id.ToString(CultureInfo.InvariantCulture));

        private long NextId()
        {
            lock (s_idLock)
            {
                long id = Directory.GetFiles(_folder).Select(Path.GetFileName).Where(n => n.All(char.IsDigit)).Select(long.Parse).DefaultIfEmpty(0).Max() + 1;
                File.Create(PathOf(id)).Dispose();
                return id;
            }
        }

        /// <summary>Stores the client file and hands its new HSM id to the file info.</summary>
        public FileID SaveFile(INorneniaFileInfo fileInfo, int hsmFrom, int lsFrom)
        {
            long id = NextId();
            using (var target = new FileStream(PathOf(id), FileMode.Truncate, FileAccess.Write))
                fileInfo.ClientFile.CopyTo(target);
            fileInfo.SetServerFile(id);
            return new FileID(id);
        }

        public FileID DuplicateFile(long sourceId, INorneniaFileInfo fileInfo, int hsmFrom, int lsFrom)
        {
            long id = NextId();
            File.Copy(PathOf(sourceId), PathOf(id), true);
            return new FileID(id);
        }

        public void GetFile(long id, ref FileOut result)
        {
            if (!File.Exists(PathOf(id)))
                throw new FileNotFoundException("HSM file " + id);
            Md5Value md5;
            using (var s = File.OpenRead(PathOf(id)))
                md5 = Md5Value.CreateMD5(s, false);
            var stream = new FileStream(PathOf(id), FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
            result = new FileOut(stream, md5, stream.Length);
        }

        public IDictionary<string, string> GetFileInfo(long id)
        {
            var info = new Dictionary<string, string> { ["type"] = "hsm", ["id"] = id.ToString(CultureInfo.InvariantCulture) };
            var fi = new FileInfo(PathOf(id));
            if (fi.Exists)
                info["size"] = fi.Length.ToString(CultureInfo.InvariantCulture);
            if (File.Exists(PathOf(id) + ".ret"))
                info["retention"] = File.ReadAllText(PathOf(id) + ".ret");
            return info;
        }

        public static DateTime? TryGetRetentionDate(IDictionary<string, string> info)
        {
            return info != null && info.TryGetValue("retention", out var text) && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date) ? date : (DateTime?)null;
        }

        /// <summary>Moves the retention date forward to now plus the months (negative: forever); it never moves back.</summary>
        public void ExtendRetentionTime(long id, int months)
        {
            DateTime date = months < 0 ? DateTime.MaxValue.Date : DateTime.UtcNow.AddMonths(months);
            DateTime? old = TryGetRetentionDate(GetFileInfo(id));
            if (old == null || old < date)
                File.WriteAllText(PathOf(id) + ".ret", date.ToString("o", CultureInfo.InvariantCulture));
        }

        /// <summary>Deletes a file; one whose retention date lies ahead is refused, as the HSM refuses it.</summary>
        public void DeleteFile(long id)
        {
            DateTime? retention = TryGetRetentionDate(GetFileInfo(id));
            if (retention > DateTime.UtcNow)
                throw new Nornenia.Archive.HybridStore.HsmException(Nornenia.Archive.HybridStore.HsmException.FileIsProtected, "HSM file " + id + " is protected until " + retention);
            File.Delete(PathOf(id));
            File.Delete(PathOf(id) + ".ret");
        }
    }
}
