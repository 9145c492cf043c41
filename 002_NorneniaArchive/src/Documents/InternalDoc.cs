/*
 * Hold a document, its contents and their extensions in memory, with change tracking that tells
 * which parts need writing back. InternalDoc owns a ListWithDelete of contents, and each
 * InternalCont owns a ListWithDelete of extensions plus a NameCollection of user values. Their
 * Changed properties combine their own flag, list changes, file changes and changed user values,
 * so a change anywhere below sets the document's Changed. NorneniaFileInfo holds either a stored
 * file id or a pending client stream, and setting a server file clears the pending client state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Nornenia.Archive
{
    /// <summary>A list that remembers the items removed from it (for the store-back of a document).</summary>
    [Serializable]
    public class ListWithDelete<T> : List<T>, IList<T>
    {
        /// <summary>
        /// Receives each item removed through RemoveAt or Remove, in removal order, until
        /// ClearRemoved.
        /// </summary>
        public List<T> Deleted { get; } = new List<T>();
        public bool ListChanged { get; set; }

        public ListWithDelete() { }
        public ListWithDelete(IEnumerable<T> items) : base(items) { }

        /// <summary>
        /// Re-listing IList&lt;T&gt; maps interface calls to these members, so adds, inserts,
        /// removes and index writes made through IList&lt;T&gt; are tracked; List&lt;T&gt; members
        /// such as Clear or AddRange are not hidden and record nothing.
        /// </summary>
        public new void Add(T item) { base.Add(item); ListChanged = true; }
        public new void Insert(int index, T item) { base.Insert(index, item); ListChanged = true; }
        /// <summary>
        /// The item is captured before removal so Deleted holds the removed element.
        /// </summary>
        public new void RemoveAt(int index) { Deleted.Add(this[index]); base.RemoveAt(index); ListChanged = true; }
        /// <summary>
        /// Goes through RemoveAt so the item is recorded in Deleted; only the first equal item is
        /// removed.
        /// </summary>
        public new bool Remove(T item) { int i = IndexOf(item); if (i < 0) return false; RemoveAt(i); return true; }
        /// <summary>
        /// Writing an equal value leaves ListChanged alone; an out-of-range index throws before
        /// anything is written.
        /// </summary>
        public new T this[int index] { get => base[index]; set { if (!Equals(base[index], value)) ListChanged = true; base[index] = value; } }
        /// <summary>
        /// Resets tracking only; the list's items are untouched.
        /// </summary>
        public void ClearRemoved() { Deleted.Clear(); ListChanged = false; }
    }

    /// <summary>Named values in a fixed order, reachable by name (case-insensitive) or by position.</summary>
    [Serializable]
    public class NameCollection<T> : IDictionary<string, T>
    {
        /// <summary>
        /// Items in insertion order; every name lookup is a linear, case-insensitive scan.
        /// </summary>
        private readonly List<KeyValuePair<string, T>> _items = new List<KeyValuePair<string, T>>();

        /// <summary>
        /// Copies the keys in the same order with default values, so positional access lines up
        /// between both collections.
        /// </summary>
        public NameCollection<U> CreateSimilar<U>()
        {
            var result = new NameCollection<U>();
            foreach (var item in _items) result.Add(item.Key, default(U));
            return result;
        }

        private int Find(string key) => _items.FindIndex(i => string.Equals(i.Key, key, StringComparison.OrdinalIgnoreCase));
        public string Key(int i) => _items[i].Key;
        public T Value(int i) => _items[i].Value;
        /// <summary>
        /// Keeps the stored key, so setting by a key that differs only in case leaves the original
        /// spelling.
        /// </summary>
        public void Set(int i, T value) => _items[i] = new KeyValuePair<string, T>(_items[i].Key, value);
        public T this[int i] { get => Value(i); set => Set(i, value); }

        public T this[string key]
        {
            get { int i = Find(key); if (i < 0) throw new KeyNotFoundException(key); return _items[i].Value; }
            // Setting an unknown key adds it at the end instead of throwing.
            set { int i = Find(key); if (i < 0) Add(key, value); else Set(i, value); }
        }
        /// <summary>
        /// Keys and Values return new lists, so changing the collection while enumerating them is
        /// allowed.
        /// </summary>
        public ICollection<string> Keys => _items.Select(i => i.Key).ToList();
        public ICollection<T> Values => _items.Select(i => i.Value).ToList();
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        /// <summary>
        /// Duplicate names, ignoring case, throw ArgumentException.
        /// </summary>
        public void Add(string key, T value) { if (Find(key) >= 0) throw new ArgumentException(key); _items.Add(new KeyValuePair<string, T>(key, value)); }
        public void Add(KeyValuePair<string, T> item) => Add(item.Key, item.Value);
        public void Clear() => _items.Clear();
        /// <summary>
        /// Only the key is compared; the value of the pair is ignored.
        /// </summary>
        public bool Contains(KeyValuePair<string, T> item) => Find(item.Key) >= 0;
        public bool ContainsKey(string key) => Find(key) >= 0;
        public void CopyTo(KeyValuePair<string, T>[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<KeyValuePair<string, T>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
        public bool Remove(string key) { int i = Find(key); if (i < 0) return false; _items.RemoveAt(i); return true; }
        /// <summary>
        /// Removes by key alone, whatever the pair's value.
        /// </summary>
        public bool Remove(KeyValuePair<string, T> item) => Remove(item.Key);
        public bool TryGetValue(string key, out T value)
        {
            int i = Find(key);
            // A missing key yields default(T) and false.
            value = i < 0 ? default(T) : _items[i].Value;
            return i >= 0;
        }
    }

    /// <summary>The archive's file of a content or extension: its stored id, or a client file waiting to be stored.</summary>
    [Serializable]
    public class NorneniaFileInfo : INorneniaFileInfo
    {
        /// <summary>
        /// Starts with id 0, the value used before any file is assigned.
        /// </summary>
        public FileID id = new FileID(0L);
        public string name;
        public long size;
        public Stream file;
        public Md5Value md5;
        public bool clientChanges;

        public NorneniaFileInfo() { }
        /// <summary>
        /// Copies only the name and size and takes the new id; no stream or MD5 is carried over and
        /// the copy is not marked changed.
        /// </summary>
        public NorneniaFileInfo(INorneniaFileInfo source, FileID newId)
        {
            id = newId; name = source.Name; size = source.Size;
        }

        public FileID Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public long Size { get => size; set => size = value; }
        /// <summary>
        /// The stream is handed out only while a client change is pending; assigning null clears
        /// that state.
        /// </summary>
        public Stream ClientFile { get => clientChanges ? file : null; set { file = value; clientChanges = value != null; } }
        public Md5Value ClientMd5 => md5;
        public bool Changed => clientChanges;

        public void SetServerFile(object serverId)
        {
            // A long becomes a FileID, a FileID is kept as is, and any other object is wrapped in
            // a new FileID.
            id = serverId is long hsm ? new FileID(hsm) : serverId is FileID fid ? fid : new FileID(serverId);
            // Drops any pending client stream once the file belongs to the server.
            clientChanges = false;
            file = null;
        }

        public void SetClientFile(Stream f, string fileName, long length, Md5Value md5Value)
        {
            name = fileName;
            ChangeClientFile(f, length, md5Value);
        }

        /// <summary>
        /// Keeps the current name and marks the file changed.
        /// </summary>
        public void ChangeClientFile(Stream f, long length, Md5Value md5Value)
        {
            file = f; size = length; md5 = md5Value; clientChanges = true;
        }

        /// <summary>
        /// A rename alone also counts as a client change.
        /// </summary>
        public void ChangeClientFileName(string fileName) { name = fileName; clientChanges = true; }

        /// <summary>Keeps only the file name of a client path, so no client folder is stored.</summary>
        public void FixPath(bool force)
        {
            // Backslashes are turned into '/' so GetFileName splits Windows and Unix paths alike:
            // "C:\dir\scan.pdf" becomes "scan.pdf".
            if (!string.IsNullOrEmpty(name) && (force || name.IndexOfAny(new[] { '\\', '/' }) >= 0))
                name = Path.GetFileName(name.Replace('\\', '/'));
        }
    }

    /// <summary>What the server does to a content's file before handing it out (user value "conaction").</summary>
    public enum ConRetrieveActions { None = 0, RET_Convert = 1 }

    [Serializable]
    public class InternalExtension : IExtension
    {
        public string ExtId { get; set; }
        public int ExtVer { get; set; }
        public ExtensionType ExType { get; set; }
        public INorneniaFileInfo File { get; set; }
        public bool IsNew { get; set; }
        /// <summary>
        /// A new extension counts as changed whatever its file says; values written to Changed are
        /// ignored.
        /// </summary>
        public bool Changed { get => IsNew || (File != null && File.Changed); set { } }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public int? LastModifiedId { get; set; }
        public string LastModifiedUser { get; set; }
        public string LastModifiedMachine { get; set; }
    }

    [Serializable]
    public class InternalCont : IContent
    {
        /// <summary>
        /// Starts true, so a content built in memory counts as changed until the flag is cleared.
        /// </summary>
        private bool _changed = true;
        public string ConId { get; set; }
        public int Version { get; set; }
        public int Order { get; set; }
        public int ColdformFile { get; set; }
        public ContentType ContentType { get; set; }
        public INorneniaFileInfo File { get; set; }
        public ListWithDelete<IExtension> ExtensionsEx { get; set; } = new ListWithDelete<IExtension>();
        public IList<IExtension> Extensions => ExtensionsEx;
        public IDictionary<string, IDescValue> UserProps { get; set; } = new NameCollection<IDescValue>();
        public string Creator { get; set; }
        public int? CreatorId { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public int? LastModifiedId { get; set; }
        public string LastModifiedUser { get; set; }
        public string LastModifiedMachine { get; set; }
        public int ExtensionCount => ExtensionsEx.Count;
        public int LastValidDocverBeforeDel { get; set; }
        /// <summary>
        /// Public field with no use shown in these files.
        /// </summary>
        public int implicitOrder;
        /// <summary>Set while shelving when the content's version was raised for the shelved copy.</summary>
        public bool increasedShelvedVersion;
        /// <summary>
        /// A missing conaction value gives None.
        /// </summary>
        public ConRetrieveActions Action => (ConRetrieveActions)GetUserValue<int>("conaction", 0);
        public string ActionParam => GetUserValue<string>("conactionparam", null);

        public bool Changed
        {
            // True if the flag is set, the file has client changes, the extension list was
            // modified, or any extension or user value reports a change.
            get => _changed || (File != null && File.Changed) || ExtensionsEx.ListChanged || ExtensionsEx.Any(e => e.Changed) || UserProps.Values.Any(v => v != null && v.Changed);
            set => _changed = value;
        }

        public T GetUserValue<T>(string name, T defaultValue)
        {
            // Returns the default when the name is missing, its entry is null or it has no value.
            return UserProps.TryGetValue(name, out var v) && v != null && v.HasValue ? v.GetValue<T>(defaultValue) : defaultValue;
        }

        public T GetValue<T>(string name, T defaultValue) => GetUserValue(name, defaultValue);

        /// <summary>
        /// True if at least one extension is of OCR type.
        /// </summary>
        public bool IsOcrContent() => Extensions.Any(e => e.ExType == ExtensionType.OCR);
    }

    [Serializable]
    public class InternalDoc : IDocument
    {
        /// <summary>
        /// Starts true, like the content flag, so a new document counts as changed.
        /// </summary>
        private bool _changed = true;
        public string DocID { get; set; }
        public short Archive { get; set; }
        public short ArchiveUnit { get; set; }
        public int LocationID { get; set; }
        public EID Eid
        {
            // Without a DocID, an EID for the unit only is built.
            get => DocID == null ? new EID(LocationID, Archive, ArchiveUnit) : new EID(LocationID, Archive, ArchiveUnit, DocID);
            // Copies all four parts, including a null DocID.
            set { LocationID = value.Location; Archive = value.Archive; ArchiveUnit = value.ArchiveUnit; DocID = value.DocID; }
        }
        public int Version { get; set; }
        public CheckOutStatus CheckOutStatus { get; set; }
        public string CheckOutUser { get; set; }
        public string CheckOutMachine { get; set; }
        public string Creator { get; set; }
        public int? DocCreatorId { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public int? LastModifiedId { get; set; }
        public string LastModifiedUser { get; set; }
        public string LastModifiedMachine { get; set; }
        public int ContentCount { get; set; }
        public bool ExtensionExists { get; set; }
        public short DeletedState { get; set; }
        public bool IsShelvedVersion { get; set; }
        public DateTime? ExplicitRetentionDate { get; set; }
        public int? ExplicitRetentionTimeMonths { get; set; }
        public ListWithDelete<IContent> ContentsEx { get; set; } = new ListWithDelete<IContent>();
        public IList<IContent> Contents => ContentsEx;
        public IDictionary<string, IDescValue> UserProps { get; set; } = new NameCollection<IDescValue>();

        public bool Changed
        {
            // Propagates changes from contents, the content list itself and the document's user
            // values.
            get => _changed || ContentsEx.ListChanged || ContentsEx.Any(c => c.Changed) || UserProps.Values.Any(v => v != null && v.Changed);
            set => _changed = value;
        }

        /// <summary>The contents read must be as many as the document row counts.</summary>
        public void VerifyIntegrity()
        {
            // For example, a row with ContentCount 3 and two contents read throws
            // InvalidOperationException naming the document.
            if (ContentCount != ContentsEx.Count)
                throw new InvalidOperationException($"Document {Eid}: {ContentsEx.Count} contents found, {ContentCount} expected");
        }

        public int ExplicitStorageSchemeId { get; set; }

        public void DeleteContentByID(string conId)
        {
            // Removal goes through RemoveAt so the content is recorded in ContentsEx.Deleted; an
            // unknown id does nothing.
            int i = ContentsEx.FindIndex(c => c.ConId == conId);
            if (i >= 0)
                ContentsEx.RemoveAt(i);
        }

        public IContent GetContentByID(string conId) => ContentsEx.FirstOrDefault(c => c.ConId == conId);
        /// <summary>
        /// Returns null for an unknown id and throws InvalidCastException when the content is not
        /// an InternalCont.
        /// </summary>
        public InternalCont GetInternalContentByID(string conId) => (InternalCont)GetContentByID(conId);
    }
}

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt
    {
        /// <summary>Orders contents by their position in the document.</summary>
        private partial class ContentComparer
        {
            public static readonly ContentComparer Instance = new ContentComparer();
            /// <summary>
            /// Sorts contents by ascending Order.
            /// </summary>
            public int Compare(IContent x, IContent y) => x.Order.CompareTo(y.Order);
        }
    }
}
