using System;

namespace Nornenia.Archive
{
    /// <summary>A file to be stored as a copy of another stored file.</summary>
    [Serializable]
    public class FileIdDuplicate
    {
        public FileID FileID { get; set; }
        public static FileID Get(FileID source) => new FileID(new FileIdDuplicate { FileID = source });
    }

    /// <summary>A content or extension without a stored file; reading it gives an empty file.</summary>
    [Serializable]
    public class FileIdEmpty
    {
        public EID Eid { get; }
        public string ConId { get; }
        public string ExtId { get; }
        public FileIdEmpty(EID eid, string conId, string extId) { Eid = eid; ConId = conId; ExtId = extId; }
        public FileOut GetFileInternal() => new FileOut(new System.IO.MemoryStream(), Md5Value.CreateMD5(new byte[0]), 0);
        public override bool Equals(object obj) => obj is FileIdEmpty o && o.ConId == ConId && o.ExtId == ExtId && Equals(o.Eid, Eid);
        public override int GetHashCode() => (ConId + "/" + ExtId).GetHashCode();
    }

    /// <summary>A file in the HybridStore of an archive.</summary>
    [Serializable]
    public class HybridStoreFile
    {
        public long HsFileId { get; }
        public short ArchiveId { get; }
        public HybridStoreFile(long hsFileId, short archiveId) { HsFileId = hsFileId; ArchiveId = archiveId; }
        public override bool Equals(object obj) => obj is HybridStoreFile o && o.HsFileId == HsFileId && o.ArchiveId == ArchiveId;
        public override int GetHashCode() => HsFileId.GetHashCode();
    }

    /// <summary>A file of the legacy store (store, medium and path, or a Centera id).</summary>
    [Serializable]
    public class Nornenia3File
    {
        public string Store, Path, FileName, CenteraID;
        public int Med, Crc32;
    }

    /// <summary>A stored file that the server transforms before handing it out.</summary>
    [Serializable]
    public class RetrieveActionFile
    {
        public ConRetrieveActions Action;
        public string Param;
        public FileID FileID = new FileID(0L);
    }

    /// <summary>A file of a shelved document, in the shelve folder.</summary>
    [Serializable]
    public class FileIdSheleved
    {
        public string FilePath { get; set; }
        public Md5Value Md5 { get; set; }
    }

    /// <summary>A stored file kept gzip-compressed.</summary>
    [Serializable]
    public class FileIdGZip
    {
        public FileID PrimaryFile { get; set; }
    }

    /// <summary>An e-mail stored without its attachments, which are stored as contents of their own.</summary>
    [Serializable]
    public class FileIdAttachments
    {
        public FileID PrimaryFile { get; set; }
    }

    /// <summary>Names of the legacy store's columns.</summary>
    internal static class Conclusion
    {
        public const string CenteraId = "sf_3_centera";
    }
}

namespace Nornenia.Archive
{
    /// <summary>How a content of a version relates to the versions kept (version clean-up, purge).</summary>
    [Flags]
    internal enum FileFlags { None = 0, SameContent = 1, SameFile = 2 }
}

namespace Nornenia.Archive
{
    /// <summary>The tables of a unit that a lookup reads.</summary>
    internal enum TableKind { Document, Content, Extension }
}
