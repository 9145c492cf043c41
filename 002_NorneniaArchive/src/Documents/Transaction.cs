/*
 * Reads documents of one archive unit for a session, on a context of its own or on one that a
 * caller already holds. Every read goes through the Connection context: a single document by id
 * and version, property searches through FindDocuments, or the whole version list. Dispose closes
 * the context only when the transaction built it itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt
    {
        public partial class NorneniaArchiveConnection
        {
            /// <summary>What a caller already holds when it reads inside another operation.</summary>
            internal sealed class AccessContext
            {
                /// <summary>
                /// When this is set, a Transaction reuses the context and leaves disposing it to
                /// the owner.
                /// </summary>
                public ArchiveContext Connection;
            }

            /// <summary>A read of one archive unit: documents by id, version or properties.</summary>
            internal sealed class Transaction : IDisposable
            {
                readonly EID _eid;
                readonly bool _owned;
                public ArchiveContext Connection { get; }

                public Transaction(EID eid, NorneniaArchiveConnection session) : this(eid, session, null) { }

                public Transaction(EID eid, NorneniaArchiveConnection session, AccessContext context)
                {
                    _eid = eid;
                    // True only when no context was passed in, so Dispose closes only a context
                    // the transaction made and leaves a borrowed one open.
                    _owned = context?.Connection == null;
                    Connection = context?.Connection ?? new ArchiveContext(session, eid);
                }

                /// <summary>The document in the given version (0: the current one); a missing one throws DocumentNotFoundException.</summary>
                public InternalDoc RetrieveInternalDoc(int version, bool withContents)
                {
                    // The not-found text is the bare EID for version 0; for any other version it
                    // is the EID followed by /version, for example …/3.
                    return Connection.LoadDocument(_eid.DocID, version, withContents) ?? throw new DocumentNotFoundException(this, version == 0 ? _eid.ToString() : _eid + "/" + version);
                }

                /// <summary>The first document whose properties equal the given values.</summary>
                public InternalDoc RetrieveInternalDoc(DescValue[] docDesc)
                {
                    // The not-found text lists the search as Name=Value pairs joined by commas.
                    return SearchDocuments(docDesc, true).FirstOrDefault() ?? throw new DocumentNotFoundException(this, string.Join(", ", docDesc.Select(d => d.Name + "=" + d.Value)));
                }

                public List<InternalDoc> SearchDocuments(DescValue[] docDesc, bool withContents)
                {
                    // Each value becomes an Equal condition, or an IsNull condition when it has no
                    // value. A maxItems of 0 is passed on as it is.
                    return SearchDocuments(docDesc.Select(d => new SearchParam(d.Name, false, d.HasValue ? SearchOperator.Equal : SearchOperator.IsNull, d.Value)).ToArray(), 0, withContents, null, out _);
                }

                public List<InternalDoc> SearchDocuments(SearchParam[] docDesc, int maxItems, bool withContents, List<string> allowedDocIds, out bool moreData)
                {
                    // FindDocuments returns ids only. Each hit is then loaded again in its current
                    // version (version 0), so a search costs one load per match.
                    return Connection.FindDocuments(docDesc, maxItems, allowedDocIds, false, out moreData).Select(d => Connection.LoadDocument(d.DocId, 0, withContents)).ToList();
                }

                public IList<EID> GetEids(SearchParam[] docDesc, int maxItems, out bool moreData)
                {
                    // Each found id is turned into an EID built from the transaction's own EID.
                    return Connection.FindDocuments(docDesc, maxItems, null, false, out moreData).Select(d => new EID(_eid, d.DocId)).ToList();
                }

                /// <summary>One EID for each matching version (the same document may come several times).</summary>
                public IList<EID> GetEidsVersion(SearchParam[] docDesc, int maxItems, out bool moreData)
                {
                    return Connection.FindDocuments(docDesc, maxItems, null, true, out moreData).Select(d => new EID(_eid, d.DocId)).ToList();
                }

                public List<InternalDoc> GetInternalDocVersions(bool withContents) => Connection.LoadVersions(_eid.DocID, withContents);

                /// <summary>
                /// These only cast. An element that isn't of the target type throws
                /// InvalidCastException while the list is built.
                /// </summary>
                public static IList<IDocument> GetDocuments(List<InternalDoc> docs) => docs.Cast<IDocument>().ToList();
                public static IList<IDocumentDescription> GetDocumentDescs(List<InternalDoc> docs) => docs.Cast<IDocumentDescription>().ToList();

                public void Dispose()
                {
                    if (_owned)
                        Connection.Dispose();
                }
            }
        }
    }
}
