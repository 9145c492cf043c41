/*
 * Serializable carriers that hand files and content changes to the archive, and the exceptions its
 * document operations raise. A ContentChange pairs a ChangeType with a ContentSimple, a Conid and
 * a list of annotation files of the same simple file type the ContentSimple uses. Each exception
 * passes its constructor arguments through MakeArgs in parameter order, so the message resource
 * reads them by that index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Nornenia.Archive
{
    /// <summary>A client file handed to the archive: its data, name, size and checksum.</summary>
    [Serializable]
    public class NorneniaFileInfoSimple
    {
        public Stream File { get; set; }
        public string FileName { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Besides an Md5Value, a raw byte array can be assigned here through Md5Value's implicit
        /// conversion, and a null array stays null.
        /// </summary>
        public Md5Value Md5 { get; set; }
    }

    /// <summary>A content to add or change: its properties and its file.</summary>
    [Serializable]
    public class ContentSimple
    {
        public IDescValue[] Properties { get; set; }
        public NorneniaFileInfoSimple ContentFile { get; set; }
    }

    /// <summary>One change of a document's contents (ChangeDoc).</summary>
    [Serializable]
    public class ContentChange
    {
        public enum ChangeType { New, Delete, Update }

        public ChangeType Type { get; set; }
        public ContentSimple Content { get; set; }
        public string Conid { get; set; }
        public IList<NorneniaFileInfoSimple> Annotations { get; set; }
    }

    /// <summary>A stored file that Purge is about to remove.</summary>
    [Serializable]
    public class PurgeFileInfo
    {
        public FileID File { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public DateTime Modified { get; set; }

        /// <summary>
        /// Matches Comparison&lt;PurgeFileInfo&gt;, so list.Sort(PurgeFileInfo.CompareByModTime)
        /// orders files oldest first; a null x throws NullReferenceException.
        /// </summary>
        public static int CompareByModTime(PurgeFileInfo x, PurgeFileInfo y) => x.Modified.CompareTo(y.Modified);
    }

    /// <summary>Names of the document descriptors the archive keeps itself.</summary>
    public static class DocDesc
    {
        /// <summary>
        /// As a const, its value is copied into calling assemblies when they compile, so changing
        /// it needs them rebuilt.
        /// </summary>
        public const string CheckOutStatusDesc = "CheckOutStatus";
    }

    [Serializable]
    public class DocumentNotFoundException : NorneniaException
    {
        public DocumentNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public DocumentNotFoundException(object thrower, string eid) : base(thrower, MakeArgs(eid)) { }
    }

    [Serializable]
    public class DocumentLockedException : NorneniaException
    {
        public DocumentLockedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public DocumentLockedException(object thrower, string eid) : base(thrower, MakeArgs(eid)) { }
    }

    [Serializable]
    public class DocumentNotCheckedOutException : NorneniaException
    {
        public DocumentNotCheckedOutException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// The status sits at index 0, the user at 1 and the machine at 2.
        /// </summary>
        public DocumentNotCheckedOutException(object thrower, CheckOutStatus status, string user, string machine) : base(thrower, MakeArgs(status, user, machine)) { }
    }

    [Serializable]
    public class FileDeniedException : NorneniaException
    {
        public FileDeniedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// The name sits at index 0 and the size, boxed as a long, at index 1.
        /// </summary>
        public FileDeniedException(object thrower, string name, long size) : base(thrower, MakeArgs(name, size)) { }
    }
}
