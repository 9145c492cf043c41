/*
 * Resolves, per session, the table names, user property columns and flags of each archive unit,
 * and builds the column lists that document, content and extension reads select.
 * NorneniaArchiveSQLDBWriteContext is the single entry point: it fetches the archive definition,
 * and on a unit's first use opens a connection, reads the unit's table names and the column schema
 * of its document and content tables, and caches the result under a packed archive/unit key. Every
 * column that is not one of the archive's fixed columns becomes a user property, and its type is
 * also recorded by name so FillUserProperties can later type template properties. DocSelect,
 * ContSelect and ExtSelect depend on that cached unit and order its user columns between the fixed
 * leading and trailing columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt
    {
        public partial class NorneniaArchiveConnection
        {
            /// <summary>
            /// The archives and units a session works on: each unit's tables and its document and content
            /// properties, read from the unit's tables (any column that is not one of the archive's own).
            /// </summary>
            internal sealed class NorneniaArchiveEID
            {
                /// <summary>
                /// Fixed leading columns of a document row; together with DocTail these are the
                /// archive's own document columns, which ReadUserColumns never reports as user
                /// properties.
                /// </summary>
                static readonly string[] DocColumns = { "DOCID", "DOCCREATORID", "DOCCREATORNAME", "DOCCREATIONDATE", "DOCRETENTIONDATE", "DOCCHECKOUTNAME", "DOCCHECKOUTMACHINE", "DOCVER", "DOCLASTMODIFIEDDATE", "DOCLASTMODIFIEDID", "DOCLASTMODIFIEDNAME", "DOCLASTMODIFIEDMACHINE", "DOCCONTENTCOUNT", "DOCDELETED", "DOCEXTEXISTS" };
                /// <summary>
                /// Trailing document columns, selected after the user columns by DocSelect.
                /// </summary>
                static readonly string[] DocTail = { "DOCCHECKOUT", "DOCRETENTIONMONTHS" };
                /// <summary>
                /// Fixed leading content columns; with ContTail they are excluded from the content
                /// user properties.
                /// </summary>
                static readonly string[] ContColumns = { "CON_ID", "FILE_SIZE", "FILE_NAME", "CONCREATORID", "CONCREATORNAME", "CONCREATIONDATE", "CONVER", "CONLASTMODIFIEDDATE", "CONLASTMODIFIEDID", "CONLASTMODIFIEDNAME", "CONLASTMODIFIEDMACHINE", "CONORDER", "COLDFORM", "FILE_ID" };
                static readonly string[] ContTail = { "DOCID", "DOCVER", "LASTDOCVER", "CONTYPE" };
                /// <summary>
                /// Extension columns are always selected as this fixed list; the extension table is
                /// never scanned for user columns.
                /// </summary>
                static readonly string[] ExtColumns = { "EXTID", "EXTTYPE", "EXTSIZE", "FILE_NAME", "EXTCREATEDATE", "EXTLASTMODIFIEDDATE", "EXTLASTMODIFIEDID", "EXTLASTMODIFIEDNAME", "EXTLASTMODIFIEDMACHINE", "EXTVER", "FILE_ID", "CON_ID", "DOCID", "DOCVER", "LASTDOCVER" };
                /// <summary>
                /// Columns whose presence in a unit's content table enables local storage;
                /// ReadUserColumns lists them last, typed as string.
                /// </summary>
                internal const string LocalFileId = "__LOCFILEID", LocalFilePath = "__LOCFILEPATH";

                /// <summary>
                /// Supplies the location id, the architecture lookup and the local access object
                /// used when a unit is resolved.
                /// </summary>
                readonly NorneniaArchiveConnection _session;
                /// <summary>
                /// Unit cache keyed by archive &lt;&lt; 16 | (ushort)unit; guarded by locking on
                /// itself.
                /// </summary>
                readonly Dictionary<int, DocDefinition.InternalDocumentType> _types = new Dictionary<int, DocDefinition.InternalDocumentType>();

                internal NorneniaArchiveEID(NorneniaArchiveConnection session) { _session = session; }

                internal int ServerId => _session.Location;

                /// <summary>
                /// Resolves the unit through the cache, so the first call for a unit opens a
                /// database connection.
                /// </summary>
                internal bool LocalStorage(EID eid)
                {
                    NorneniaArchiveSQLDBWriteContext(eid, out _, out var type);
                    return type.LocalStorageEnabled;
                }

                /// <summary>Gives the template's properties the types of their columns, with no value.</summary>
                internal void FillUserProperties(NorneniaArchiveConnection session, IDictionary<string, IDescValue> props, bool content)
                {
                    // Keys are copied first because assigning props[name] while enumerating a
                    // Dictionary's Keys would throw. Only null or untyped entries are filled, and
                    // only for names already met in a unit resolved earlier through this object.
                    foreach (var name in props.Keys.ToList())
                        if ((props[name] == null || props[name].Type == null) && _lastTypes.TryGetValue(name, out var type))
                            props[name] = new DescValue(name, type);
                }

                /// <summary>
                /// Document and content templates are handled alike: both look up the same
                /// name-to-type map.
                /// </summary>
                internal void FillContentUserProperties(NorneniaArchiveConnection session, IDictionary<string, IDescValue> props, bool content) => FillUserProperties(session, props, content);

                /// <summary>
                /// Last known column type per property name, case-insensitive; a name present in
                /// two units keeps the type from whichever unit was resolved last.
                /// </summary>
                readonly Dictionary<string, Type> _lastTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

                /// <summary>
                /// Builds a new DocDefinition on every call; only unit data is cached, not the
                /// archive definition.
                /// </summary>
                internal DocDefinition GetDocDefinition(short archive)
                {
                    _session.c8b49656df0b7f64cc38ae56c504b17f8.GetArchitecture(archive, 0, out _, out var info);
                    return new DocDefinition { Id = archive, Info = info };
                }

                /// <summary>
                /// Unpacks the archive and unit from the EID and delegates to the overload below.
                /// </summary>
                internal void NorneniaArchiveSQLDBWriteContext(EID eid, out DocDefinition archive, out DocDefinition.InternalDocumentType documentType)
                {
                    NorneniaArchiveSQLDBWriteContext(eid.Archive, eid.ArchiveUnit, out archive, out documentType);
                }

                /// <summary>
                /// The archive is looked up on every call; tables, columns and audit settings of a
                /// unit are read only on its first request and served from _types afterwards.
                /// </summary>
                internal void NorneniaArchiveSQLDBWriteContext(short archive, short unit, out DocDefinition archiveDef, out DocDefinition.InternalDocumentType documentType)
                {
                    archiveDef = GetDocDefinition(archive);
                    // The check and the insert happen under one lock, so concurrent first requests
                    // for a unit read its tables once; the database reads run while the lock is
                    // held.
                    lock (_types)
                    {
                        // The cast to ushort keeps a negative unit from spilling into the archive
                        // bits: archive 3, unit 5 gives 0x00030005 = 196613, and unit -1 gives
                        // 0x0003FFFF.
                        if (!_types.TryGetValue(archive << 16 | (ushort)unit, out documentType))
                        {
                            using (var connection = archiveDef.Info.NorneniaDBConnection())
                            {
                                connection.Open();
                                // A prefix such as "SCHEMA." is passed without its trailing dot. A
                                // null result means the unit has no tables and ends the call with
                                // an argument exception naming the unit and archive.
                                var tables = TableNames.Read(connection, null, archiveDef.Info.ShellDbPrefix.TrimEnd('.'), unit)
                                    ?? throw new NorneniaArgumentException("archiveUnit", LangString.CreateOwnRes("Unit {0} of archive {1} does not exist.", unit, archive));
                                // A missing unit configuration yields false, so all audit flags
                                // stay off.
                                _session.c8b49656df0b7f64cc38ae56c504b17f8.GetArchitecture(archive, unit, out var unitConfig, out _);
                                documentType = new DocDefinition.InternalDocumentType { Id = unit, Tables = tables, AuditLogParameters = new DocDefinition.AuditLogParameterSet(unitConfig?.audit == true) };
                                // Document user columns come from the Desc table; the set of all
                                // column names is not needed here.
                                documentType.UserProperties = ReadUserColumns(connection, documentType.Tables.Desc, DocColumns.Concat(DocTail), out _);
                                // The full set of content column names is kept to detect the local
                                // storage column.
                                documentType.UserProps = ReadUserColumns(connection, documentType.Tables.Cont, ContColumns.Concat(ContTail), out var contColumns);
                                // Local storage needs both a local access object on the session
                                // and the __LOCFILEID column in the content table.
                                documentType.LocalStorageEnabled = _session.NorneniaLocalAccess != null && contColumns.Contains(LocalFileId);
                            // Records the types of this unit's document and content properties for
                            // FillUserProperties.
                            foreach (var p in documentType.UserProperties.Values.Concat(documentType.UserProps.Values))
                                _lastTypes[p.Desc] = p.Type;
                            }
                            // Reached only when every read succeeded; after an exception nothing
                            // is cached and the next call reads the unit again.
                            _types[archive << 16 | (ushort)unit] = documentType;
                        }
                    }
                }

                /// <summary>
                /// Returns the user columns of a table in schema order, upper-cased, with any local
                /// storage columns moved to the end; all receives every column name of the table.
                /// </summary>
                static NameCollection<DocDefinition.UserProperty> ReadUserColumns(NorneniaDBConnection connection, string table, IEnumerable<string> own, out HashSet<string> all)
                {
                    var props = new NameCollection<DocDefinition.UserProperty>();
                    all = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    var ownSet = new HashSet<string>(own, StringComparer.OrdinalIgnoreCase);
                    // A condition that is never true returns no rows but still gives the reader
                    // the table's column names and types.
                    using (var cmd = connection.CreateCommand(null, "SELECT * FROM " + table + " WHERE 1 = 0"))
                    using (var reader = cmd.ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // Names are upper-cased so keys match the upper-case own column lists
                            // and the local storage constants.
                            string name = reader.GetName(i).ToUpperInvariant();
                            all.Add(name);
                            // Own columns and the two local storage columns are skipped here; the
                            // latter are added after the loop.
                            if (!ownSet.Contains(name) && name != LocalFileId && name != LocalFilePath)
                                props.Add(name, new DocDefinition.UserProperty { Desc = name, Type = reader.GetFieldType(i) });
                        }
                    }
                    // The local storage columns are the content's hidden properties, read last.
                    foreach (string hidden in new[] { LocalFileId, LocalFilePath })
                        if (all.Contains(hidden))
                            props.Add(hidden, new DocDefinition.UserProperty { Desc = hidden, Type = typeof(string) });
                    // For example, columns DOCID, TITLE, __LOCFILEID, AMOUNT with DOCID as an own
                    // column give TITLE, AMOUNT, __LOCFILEID.
                    return props;
                }

                /// <summary>
                /// Select list built as fixed leading columns, then the unit's user columns in
                /// cached order, then the trailing columns; it requires a unit already resolved.
                /// </summary>
                internal static string DocSelect(DocDefinition.InternalDocumentType t) => string.Join(", ", DocColumns.Concat(t.UserProperties.Keys).Concat(DocTail));
                /// <summary>
                /// Same layout for the content table, using the content user properties.
                /// </summary>
                internal static string ContSelect(DocDefinition.InternalDocumentType t) => string.Join(", ", ContColumns.Concat(t.UserProps.Keys).Concat(ContTail));
                /// <summary>
                /// The local storage columns are appended only when the unit has local storage
                /// enabled.
                /// </summary>
                internal static string ExtSelect(DocDefinition.InternalDocumentType t) => string.Join(", ", ExtColumns) + (t.LocalStorageEnabled ? ", " + LocalFileId + ", " + LocalFilePath : "");

                /// <summary>
                /// Archive-level definition; Id is the archive number and Info carries its
                /// connection and table prefix.
                /// </summary>
                internal sealed class DocDefinition
                {
                    public short Id;
                    public short WorkSet => Id;
                    /// <summary>
                    /// Name of the column identifying a document, defaulting to DOCID.
                    /// </summary>
                    public string ConIdDesc = "DOCID";
                    public AdditionalHeaderParameter.TableConInfo.ArchiveTableConInfo Info;
                    HybridStore.HybridStoreInterface _hybridStore;
                    /// <summary>
                    /// Created on first access and then reused for the lifetime of this
                    /// DocDefinition instance.
                    /// </summary>
                    public HybridStore.HybridStoreInterface HybridStoreInterface => _hybridStore ?? (_hybridStore = new HybridStore.HybridStoreInterface(Id));

                    [Serializable]
                    internal sealed class UserProperty
                    {
                        public string Desc;
                        public object Value;
                        public Type Type;
                    }

                    /// <summary>
                    /// Cached description of one archive unit; the alias properties below return
                    /// these same fields.
                    /// </summary>
                    internal sealed class InternalDocumentType
                    {
                        public short Id;
                        public short WorkSet => Id;
                        public TableNames Tables;
                        public TableNames VIdentityTable => Tables;
                        /// <summary>Document properties.</summary>
                        public NameCollection<UserProperty> UserProperties;
                        /// <summary>Content properties.</summary>
                        public NameCollection<UserProperty> UserProps;
                        public bool CheckLockedDocuments;
                        public bool HybridStoreEnabled, LocalStorageEnabled, Nornenia3StorageEnabled, CenteraEnabled;
                        /// <summary>
                        /// Replaced during resolution by a set built from the unit's audit setting.
                        /// </summary>
                        public AuditLogParameterSet AuditLogParameters = new AuditLogParameterSet();
                        public AuditLogParameterSet AuditSink => AuditLogParameters;
                        public bool DatabaseModified, Compressed;
                        public TableNames extensionTable => Tables;
                        public Dictionary<string, string> DBConfiguration = new Dictionary<string, string>();
                        /// <summary>A document column that keeps the retention date, when the unit has one.</summary>
                        public DocExtensionColumn DocExtension;
                        public string Doc => Tables.Desc;
                        public short ArchiveExt => Id;
                        public NameCollection<UserProperty> DynPropsDoc => UserProperties;
                        public NameCollection<UserProperty> DynPropsCont => UserProps;
                        /// <summary>
                        /// Left unset when the unit is resolved here.
                        /// </summary>
                        public IEnumerable<string> RetrieveFieldsDoc, RetrieveFieldsCont;
                        /// <summary>Values computed from a document for RetrieveMetaData; a unit defines none here.</summary>
                        public List<MetaDataField> MetaDataFields;

                        /// <summary>The column of one of the archive's own fields, as a parameter is typed for it.</summary>
                        public ColumnInfo GetColumnName(string column) => new ColumnInfo(column, DbType.AnsiString, "VARCHAR2", LenType.len, 100);
                    }

                    internal sealed class DocExtensionColumn
                    {
                        public string Column;
                    }

                    internal sealed class MetaDataField
                    {
                        public string Name;
                        public Func<IDocument, IContent, object> Code;
                        /// <summary>
                        /// Invokes Code with the document and content and returns its value.
                        /// </summary>
                        public object RetrieveContent_Code(IDocument doc, IContent con) => Code(doc, con);
                    }

                    internal sealed class AuditLogParameterSet
                    {
                        /// <summary>
                        /// The constructor sets all nine flags to the same value, so a set is
                        /// either fully on or fully off.
                        /// </summary>
                        public bool LogDocumentRead, LogDocumentSend, LogDocumentSave, LogDocumentInsert, LogDocumentRemoveFromItem, LogDocumentRemoveFromTask, LogDocumentPrint, CheckOutJournalIsActive, CheckInJournalIsActive;

                        /// <summary>A unit configured with audit="true" logs every event.</summary>
                        public AuditLogParameterSet(bool all = false) => LogDocumentRead = LogDocumentSend = LogDocumentSave = LogDocumentInsert = LogDocumentRemoveFromItem = LogDocumentRemoveFromTask = LogDocumentPrint = CheckOutJournalIsActive = CheckInJournalIsActive = all;
                    }
                }
            }
        }
    }
}
