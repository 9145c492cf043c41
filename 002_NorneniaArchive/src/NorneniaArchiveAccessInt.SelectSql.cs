/*
 * Builds parameterized SELECT statements for document archive queries, runs them and turns the
 * result rows into InternalDoc objects. BuildWhereClause checks each search name, then calls
 * AddWhereCondition, which grows one shared StringBuilder and registers each value as an input
 * parameter on c450e901f6d2b22a2bd8338c7406ba7c6; BuildSelectSql instead sets the whole
 * CommandText for one DocID. The Execute methods run whatever text and parameters were last left
 * on that object, so a build step has to come first. The limit that BuildWhereClause stores in
 * c550afbdefcaeda81cf3062d5df3dc867 is read both when the first WHERE condition is written and
 * when list results are capped.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Data;
using Nornenia;
using Nornenia.DB;

namespace Nornenia.Archive
{
	#region NorneniaArchiveAccessInt

	#region Class: NorneniaArchiveAccessInt
	/// <summary>
	/// This class uses the NorneniaArchiveAccessServer base class to support all
	/// document archive operations.
	/// </summary>
	public sealed partial class NorneniaArchiveAccessInt : API.NorneniaArchiveAccessServer
	{
		#region Class: NorneniaArchiveConnection
		public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
		{
			#region struct: OperationContext
			internal partial struct c40240980e52bdc3224e3cda8c694393e : IDisposable
			{
				#region Build SELECT SQL query
				/// <summary>
				/// Appends one condition to where, creating the builder on the first call.
				/// conditionIndex keeps parameter names apart between conditions. When searchOp is
				/// None, the operator is inferred from value. Null values with Equal or Like become
				/// an IS NULL test.
				/// </summary>
				private void AddWhereCondition(int conditionIndex, ref StringBuilder where,
				string name, SearchOperator searchOp, bool not,
				object value, DbType dbType)
				{
					// A null builder marks the first condition, which also writes the WHERE
					// prefix. Later calls only add " AND ", so the caller must pass the same
					// builder by ref each time.
					if (where == null)
					{
						where = new StringBuilder();
						// A positive limit adds a DocVersion bound whose parameter holds the limit
						// plus one, so the test is DocVersion > limit. For example, a limit of 3
						// stores 4, and the SQL reads DocVersion > (4 - 1).
						if (c550afbdefcaeda81cf3062d5df3dc867 > 0)
						{
							// First WHERE condition, and will have [MaxDocVersions] condition
							if (c15f9fd737ae7f4ecffa4fcae968991e7.c9febc96f1b3265d3642b023d426c44cc.cde31af7b9ebb28f8bdb64ef6afb885f5 ==
								DatabaseType.MsSqlServer)
							{
								where.AppendFormat(
									"WHERE NORNENIAConst. ( [{0}] [{1}] ) AND [DocVersion] > ({2} - 1) " ,
									c8cc1ac30fff860e3a038dc3838adcb38 ? "DocID" : c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.cce57215b458a7745b949fcfdfdbab657,
									c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.c8f4fd063d7c3f01a41f764228b40ef48.Desc,
									c450e901f6d2b22a2bd8338c7406ba7c6.AddParameterIn(
										"MaxDocVersions_" , DbType.Int32,
										c550afbdefcaeda81cf3062d5df3dc867 + 1)
									);
							}
							else
							{
								where.AppendFormat(
									"WHERE NORNENIAConst. ( [{0}] [{1}] ) AND [DocVersion] > ({2} - 1) " ,
									c8cc1ac30fff860e3a038dc3838adcb38 ? "DocID" : c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.cce57215b458a7745b949fcfdfdbab657,
									c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.c8f4fd063d7c3f01a41f764228b40ef48.Desc,
									c450e901f6d2b22a2bd8338c7406ba7c6.AddParameterIn(
										"MaxDocVersions_" , DbType.Int32,
										c550afbdefcaeda81cf3062d5df3dc867 + 1)
									);
							}
						}
						else
						{
							where.AppendFormat(
								"WHERE NORNENIAConst. ( [{0}] [{1}] ) " ,
								c8cc1ac30fff860e3a038dc3838adcb38 ? "DocID" : c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.cce57215b458a7745b949fcfdfdbab657,
								c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.c8f4fd063d7c3f01a41f764228b40ef48.Desc);
						}
					}
					else
					{
						where.Append(" AND ");
					}

					// Infers the operator when none is given: a string containing % selects Like,
					// so "Inv%" gives Like and "Invoice" gives Equal; any other value, including
					// null, gives Equal.
					if (searchOp == SearchOperator.None)
					{
						if (value != null)
						{
							if (value.GetType() == typeof(string))
							{
								if (((string) value).Contains("%"))
								{
									searchOp = SearchOperator.Like;
								}
								else
								{
									searchOp = SearchOperator.Equal;
								}
							}
							else
							{
								searchOp = SearchOperator.Equal;
							}
						}
						else
						{
							searchOp = SearchOperator.Equal;
						}
					}

					// With Equal or Like, a null or DBNull value becomes [name] IS NULL, or IS NOT
					// NULL when not is set, and no parameter is added. With other operators the
					// code falls through and the null is passed on as a parameter value.
					if (value == null || value == DBNull.Value)
					{
						if (searchOp == SearchOperator.Equal || searchOp == SearchOperator.Like)
						{
							where.AppendFormat(
							"NORNENIAConst. ( [{0}] IS {1} NULL ) " ,
							name,
							not ? "NOT" : "");
							return;
						}
					}

					// ExistsIn adds one parameter per enumerated item and joins them with commas
					// inside IN (...).
					if (searchOp == SearchOperator.ExistsIn)
					{
						#region (X) [ExistsIn]
						System.Collections.IEnumerable values = value as System.Collections.IEnumerable;
						// Any IEnumerable is accepted here, including a string, which would be
						// enumerated character by character.
						if (!(value is System.Collections.IEnumerable))
						{
							throw new NorneniaArgumentException("NorneniaArchiveConnection.SelectSqlAddWhere()",
								LangString.CreateOwnRes("The value is supposed to an Array or Enumerable object, but it is currently a {0}."));
						}
						where.AppendFormat("NORNENIAConst. ( [{1}] {0} IN (" ,
							not ? "NOT" : "",
							name,
							SearchParam.QueryOperator(searchOp));
						int count = 0;
						// The enumerator is disposed through the using only when it implements
						// IDisposable; otherwise the using receives null and does nothing.
						System.Collections.IEnumerator enumerator = values.GetEnumerator();
						using (enumerator as IDisposable)
							while (enumerator.MoveNext())
							{
								object o = enumerator.Current;
								if (count != 0)
								{
									where.Append(", ");
								}
								where.Append(
									c450e901f6d2b22a2bd8338c7406ba7c6.AddParameterIn(
									name + conditionIndex.ToString() + count.ToString(),
									dbType,
									o));
								count++;
							}
						where.AppendFormat("))");
						#endregion
					}
					else
					if (searchOp == SearchOperator.Between)
					{
						#region (/) [Between]
						System.Collections.IEnumerable values = value as System.Collections.IEnumerable;
						if (!(value is System.Collections.IEnumerable))
						{
							throw new NorneniaArgumentException("NorneniaArchiveConnection.SelectSqlAddWhere()",
								LangString.CreateOwnRes("The value is supposed to an Array or Enumerable object, with at least two elements"));
						}
						System.Collections.IEnumerator enumerator = values.GetEnumerator();
						if (!enumerator.MoveNext())
						{
							throw new NorneniaArgumentException("NorneniaArchiveConnection.SelectSqlAddWhere()",
								LangString.CreateOwnRes("The value is supposed to an Array or Enumerable object, with at least two elements"));
						}
						object s = enumerator.Current;

						if (!enumerator.MoveNext())
						{
							throw new NorneniaArgumentException("NorneniaArchiveConnection.SelectSqlAddWhere()",
								LangString.CreateOwnRes("The value is supposed to an Array or Enumerable object, with at least two elements"));
						}
						object t = enumerator.Current;
						// A third element is rejected, so the value must have exactly two
						// elements.
						if (enumerator.MoveNext())
						{
							throw new NorneniaArgumentException("NorneniaArchiveConnection.SelectSqlAddWhere()",
								LangString.CreateOwnRes("The value is supposed to an Array or Enumerable object, with at least two elements"));
						}
						where.AppendFormat(
							"NORNENIAConst. ( [{1}] {0} BETWEEN {2} AND {3} ) " ,
							not ? "NOT" : "",
							name,
							c450e901f6d2b22a2bd8338c7406ba7c6.AddParameterIn(
								name + conditionIndex.ToString() + "1",
								dbType,
								s) ,
							c450e901f6d2b22a2bd8338c7406ba7c6.AddParameterIn(
								name + conditionIndex.ToString() + "2",
								dbType,
								t));
						#endregion
					}
					else
					if (searchOp == SearchOperator.IsNull)
					{
						#region (/)[IsNull]
						where.AppendFormat(
							"NORNENIAConst. ( [{1}] IS {0} NULL ) " ,
							not ? "NOT" : "",
							name);
						#endregion
					}
					else
					{
						#region (/) [=,>,<,...]
						where.AppendFormat(
							"NORNENIAConst. ( [{1}] {0}{2}{3} ) " ,
							not ? "NOT" : "",
							name,
							SearchParam.QueryOperator(searchOp),
							c450e901f6d2b22a2bd8338c7406ba7c6.AddParameterIn(
								name + conditionIndex.ToString(),
								dbType,
								value));
						#endregion
					}

					return;
				}
				#endregion
				#region Build SELECT SQL (select some the sort descriptors)
				/// <summary>
				/// Replaces the CommandText and clears the parameters so that none are left over
				/// from an earlier build. docVersion selects the query shape: 0 reads one column
				/// for the DocID, a positive value reads a version window, and -2 reads all
				/// versions. Any other value throws.
				/// </summary>
				private void BuildSelectSql(int docVersion)
				{
					c450e901f6d2b22a2bd8338c7406ba7c6.Parameters.Clear();
					// Only the first result row is used when this query is run through
					// ExecuteDocumentSelect.
					if (docVersion == 0)
					{
						// Create WHERE clause to select fields of one spec'd document
						c450e901f6d2b22a2bd8338c7406ba7c6.CommandText = string.Format(
							"SELECT [{0}] "
						  + "FROM [{1}] "
						  + "WHERE [DocID] = {2} ",
							c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.cce57215b458a7745b949fcfdfdbab657,
							c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.c8f4fd063d7c3f01a41f764228b40ef48.Desc,
							c450e901f6d2b22a2bd8338c7406ba7c6.AddParameterIn("DocID", DbType.AnsiString, c039ddcac266abfe4effa4a20cf09f3bc.DocID));
					}
					else
					if (docVersion > 0)
					{
						// Create WHERE clause to select a window of document versions
						c450e901f6d2b22a2bd8338c7406ba7c6.CommandText = string.Format(
							"SELECT [{0}], [DocVersion], [{1}], [{1}V] "
						  + "FROM [{2}] "
						  + "WHERE [DocID] = {3} AND [DocVersion] > ({4} - 1) "
						  + "ORDER BY [DocVersion] DESC ",
							c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.cce57215b458a7745b949fcfdfdbab657,
							c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.c8f4fd063d7c3f01a41f764228b40ef48.Desc,
							c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.c8f4fd063d7c3f01a41f764228b40ef48.DescV,
							c450e901f6d2b22a2bd8338c7406ba7c6.AddParameterIn("DocID", DbType.AnsiString, c039ddcac266abfe4effa4a20cf09f3bc.DocID),
							c450e901f6d2b22a2bd8338c7406ba7c6.AddParameterIn(
								  "MaxDocVersions" , DbType.Int32,
								  docVersion));
					}
					else
					if (docVersion == (-2))
					{
						// Create WHERE clause to select all versions of one spec'd document
						c450e901f6d2b22a2bd8338c7406ba7c6.CommandText = string.Format(
							"SELECT [{0}], [DocVersion], [{1}], [{1}V] "
						  + "FROM [{2}] "
						  + "WHERE [DocID] = {3} "
						  + "ORDER BY [DocVersion] DESC ",
							  c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.cce57215b458a7745b949fcfdfdbab657,
							  c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.c8f4fd063d7c3f01a41f764228b40ef48.Desc,
							  c15f9fd737ae7f4ecffa4fcae968991e7.c782a0e8ac603fee8621d06c7793b0f73.c8f4fd063d7c3f01a41f764228b40ef48.DescV,
							  c450e901f6d2b22a2bd8338c7406ba7c6.AddParameterIn("DocID", DbType.AnsiString, c039ddcac266abfe4effa4a20cf09f3bc.DocID));
					}
					else
					{
						throw new NorneniaArgumentException("NorneniaArchiveConnection.BuildSelectSql()",
							LangString.CreateOwnRes("NorneniaArchiveConnection.BuildSelectSql() DocVersion value {0} is unsupported."));
					}
				}
				#endregion
				#region SelectDocuments*
				#region From List<DocAttr>
				/// <summary>
				/// Turns SearchParam entries into a WHERE clause, keeping each entry's operator and
				/// its Not flag. The result is never null, because the array must hold at least one
				/// entry.
				/// </summary>
				private StringBuilder BuildWhereClause(SearchParam[] searchParams,
				int maxDocs)
				{

					if (searchParams.Length == 0)
						throw new NorneniaArgumentException("NorneniaArchiveConnection.SelectSqlAddWhere()",
							LangString.CreateOwnRes("SearchParam[] collection may not be empty."));

					// Stored before any condition is added, because AddWhereCondition reads this
					// limit while writing the first condition and ExecuteDocumentListSelect reads
					// it later to cap the rows.
					this.c550afbdefcaeda81cf3062d5df3dc867 = maxDocs;
					StringBuilder where = null;

					for (int i = 0; i < searchParams.Length; i++)
					{
						DbType dbType;
						// Resolves the descriptor name to its DbType. An unknown name aborts the
						// build, but conditions already appended and their parameters remain on
						// the builder and the command object.
						if (!cfc42c02b8a16cd396461df0864c6f76b(searchParams[i].Name, out dbType))
						{
							throw new NorneniaArgumentException("NorneniaArchiveConnection.SelectSqlAddWhere()",
								LangString.CreateOwnRes(
									"Descriptor \"{0}\" is unknown.",
									searchParams[i].Name));
						}

						AddWhereCondition(i, ref where,
							searchParams[i].Name, searchParams[i].SearchOp, 
							searchParams[i].Not,
							 searchParams[i].Value,
								dbType);
					} // for
					return where;
				}
				#endregion
				#region From DescValue[]
				/// <summary>
				/// Same build as the SearchParam overload, but every value uses operator None, so
				/// Equal or Like is inferred, and Not is never set.
				/// </summary>
				private StringBuilder BuildWhereClause(DescValue[] descValues,
				int maxDocs)
				{
					this.c550afbdefcaeda81cf3062d5df3dc867 = maxDocs;

					if (descValues.Length == 0)
						throw new NorneniaArgumentException("NorneniaArchiveConnection.SelectSqlAddWhere()",
							LangString.CreateOwnRes("SearchParam[] collection may not be empty."));

					StringBuilder where = null;

					for (int i = 0; i < descValues.Length; i++)
					{
						DbType dbType;
						if (!cfc42c02b8a16cd396461df0864c6f76b(descValues[i].Name, out dbType))
						{
							throw new NorneniaArgumentException("NorneniaArchiveConnection.SelectSqlAddWhere()",
								LangString.CreateOwnRes(
									"Descriptor \"{0}\" is unknown.",
									descValues[i].Name));
						}

						AddWhereCondition(i, ref where,
							descValues[i].Name, SearchOperator.None, false,
								descValues[i].Value,
								dbType);
					} // for
					return where;
				}
				#endregion
				#region Execute DocumentsSelect* retrieval
				/// <summary>
				/// Reads only the first row. With no row, it throws DocumentNotFoundException when
				/// throwIfNotFound is set and returns null otherwise. A found document is audited
				/// on request, passed on unless it is checked out locally, and counted as a
				/// download.
				/// </summary>
				private InternalDoc ExecuteDocumentSelect(
				bool audit, int docVersion, bool throwIfNotFound)
				{
					using (IDataReader reader = c450e901f6d2b22a2bd8338c7406ba7c6.ExecuteReader(CommandBehavior.SingleResult))
					{
						if (!reader.Read())
						{
							// No results returned
							if (throwIfNotFound)
							{
								throw new DocumentNotFoundException(this, this.c039ddcac266abfe4effa4a20cf09f3bc.ToString());
							}
							return null;
						}
						InternalDoc doc = cd038b4ab5c26ca2f4c36ff6c7af8687b.cb2b2ab6bdea8853ae955a9564d6d5529(c15f9fd737ae7f4ecffa4fcae968991e7, c4f935d682bee0712fd529da416d6aa90, reader);
						if (!reader.IsClosed)
						{
							// The reader is closed before the follow-up calls, so it is not left
							// open while they run.
							reader.Close();
						}

						if (audit)
						{
							// The audit call receives version 0 for a docVersion 0 query and the
							// document's own version for any other query.
							cd038b4ab5c26ca2f4c36ff6c7af8687b.c32839ab527d17988e043860332fe9ccc(doc, c15f9fd737ae7f4ecffa4fcae968991e7, doc.DocID,
								docVersion == 0 ? 0 : doc.Version);
						}

						if (doc.CheckOutStatus != CheckOutStatus.CheckedOutLocal)
						{
							// "Receive" and add the file to import queue, unless its checked-out locally
							cd038b4ab5c26ca2f4c36ff6c7af8687b.ce496d530ff31c56b061bda40b7319b25(doc, c15f9fd737ae7f4ecffa4fcae968991e7);
						}

						// Update download count
						c5c8690082be1a7616736cbb34cfaa3c7.ce209516f21588e848f28df7f74cbbe12(cd038b4ab5c26ca2f4c36ff6c7af8687b,
							(API.NorneniaArchiveAccessServer.c9774e507c98a99050730448712a63d9b)c15f9fd737ae7f4ecffa4fcae968991e7, doc);
						return doc;
					}
				}
				#endregion
				#region Execute DocumentsSelect* list retrieval
				/// <summary>
				/// Convenience overload with no DocID filter that discards the truncated flag.
				/// </summary>
				private List<InternalDoc>
				ExecuteDocumentListSelect(
				bool audit, int docVersion)
				{
					bool truncated;
					return ExecuteDocumentListSelect(audit,
						docVersion, null, out truncated);
				}
				#endregion
				#region Execute DocumentsSelect* list retrieval
				/// <summary>
				/// Reads every row into a list, skipping rows whose first column is not in
				/// includedDocIds. When the stored limit is positive, the list is capped at that
				/// limit. Audit and the download-count update run only after the reader is closed.
				/// </summary>
				private List<InternalDoc>
				ExecuteDocumentListSelect(
				bool audit, int docVersion,
				List<String> includedDocIds, out bool truncated)
				{
					truncated = false;

					using (IDataReader reader = c450e901f6d2b22a2bd8338c7406ba7c6.ExecuteReader(CommandBehavior.SingleResult))
					{
						List<InternalDoc> docs = new List<InternalDoc>();

						while (reader.Read())
						{
							// If doc need not be included, skip
							if (includedDocIds != null)
							{
								string docId = (reader[0] as string);
								// BinarySearch gives correct results only if includedDocIds is
								// sorted with StringComparer.OrdinalIgnoreCase. A first column
								// that is not a string becomes null here.
								if (includedDocIds.BinarySearch(docId, StringComparer.OrdinalIgnoreCase) < 0)
								{
									continue;
								}
							}

							if (c550afbdefcaeda81cf3062d5df3dc867 > 0)
							{
								// Enforce MaxDocs
								if (docs.Count >= c550afbdefcaeda81cf3062d5df3dc867)
								{
									truncated = true;
									break;
								}
							}

							InternalDoc doc = cd038b4ab5c26ca2f4c36ff6c7af8687b.cb2b2ab6bdea8853ae955a9564d6d5529(c15f9fd737ae7f4ecffa4fcae968991e7, c4f935d682bee0712fd529da416d6aa90, reader);
							docs.Add(doc);
						}
						if (!reader.IsClosed)
						{
							reader.Close();
						}

						if (audit)
						{
							// foreach rec, exec audit
							foreach (InternalDoc doc in docs)
							{
								cd038b4ab5c26ca2f4c36ff6c7af8687b.c32839ab527d17988e043860332fe9ccc(doc, c15f9fd737ae7f4ecffa4fcae968991e7, doc.DocID,
								docVersion == 0 ? 0 : doc.Version);
							}
						}
						// Update download count
						c5c8690082be1a7616736cbb34cfaa3c7.cedbd10519ed92b4255170fe4d342b018(
							cd038b4ab5c26ca2f4c36ff6c7af8687b,
							(API.NorneniaArchiveAccessServer.c9774e507c98a99050730448712a63d9b)c15f9fd737ae7f4ecffa4fcae968991e7, docs);
						return docs;
					}
				}
				#endregion
				#endregion
				#region Convert doc ID into EID
				/// <summary>
				/// Combines the stored value c4f935d682bee0712fd529da416d6aa90 with the current
				/// context's Archive and ArchiveUnit to build an EID for docId.
				/// </summary>
				private EID ToEid(string docId)
				{
					return new EID(
								 this.c4f935d682bee0712fd529da416d6aa90,
								 this.c039ddcac266abfe4effa4a20cf09f3bc.Archive,
								 this.c039ddcac266abfe4effa4a20cf09f3bc.ArchiveUnit,
								 docId);
				}
				#endregion
				/// <summary>
				/// Nulling each field after disposal makes a second Dispose call do nothing.
				/// </summary>
				public void Dispose()
				{
					if (c450e901f6d2b22a2bd8338c7406ba7c6 != null)
					{
						c450e901f6d2b22a2bd8338c7406ba7c6.Dispose();
						c450e901f6d2b22a2bd8338c7406ba7c6 = null;
					}
					if (c15f9fd737ae7f4ecffa4fcae968991e7 != null)
					{
						if (ce5ef7579bc0954b7f6b4bbafab5f3c4b)
							// Dispose if created locally
							c15f9fd737ae7f4ecffa4fcae968991e7.Dispose();
						c15f9fd737ae7f4ecffa4fcae968991e7 = null;
					}

					GC.SuppressFinalize(this);
				}
			}
			#endregion
			#region Class: ReaderLockFunction
			/// <summary>
			/// Functional alternative to a using block with a reader lock.
			/// </summary>
			[Serializable]
			private class ReaderLockFunction
			{
				/// <summary>
				/// Wraps a caller's ReaderWriterLock; each Acquire must be paired with a Release on
				/// the same lock.
				/// </summary>
				ReaderWriterLock rwLock;
				public ReaderLockFunction(ReaderWriterLock rwLock)
				{
					this.rwLock = rwLock;
				}
				public void Acquire()
				{
					// The timeout is 1000000 milliseconds, roughly 16.7 minutes. AcquireReaderLock
					// throws if the lock cannot be obtained in that time.
					rwLock.AcquireReaderLock(1000000);
				}
				public void Release()
				{
					rwLock.ReleaseReaderLock();
				}
			}
			#endregion
			#region Class: ReaderLock
			/// <summary>
			/// Use with using keyword as a using resource operator.
			/// </summary>
			private class ReaderLock : IDisposable
			{
				ReaderWriterLock rwLock;

				/// <summary>
				/// Constructor - calls AcquireReaderLock for you.
				/// </summary>
				public ReaderLock(ReaderWriterLock lockToAcquire, int timeout)
				{
					// If acquiring throws, rwLock is never assigned, so neither Dispose nor the
					// finalizer releases anything.
					lockToAcquire.AcquireReaderLock(timeout);
					this.rwLock = lockToAcquire;
				}

				/// <summary>
				/// Destructor - IDisposable-friendly.
				/// </summary>
				~ReaderLock()
				{
					// Runs only when Dispose was never called, because Dispose suppresses
					// finalization after releasing the lock.
					if (rwLock != null)
						rwLock.ReleaseReaderLock();
				}

				/// <summary>
				/// Immediate disposition of the reader lock.
				/// </summary>
				public void Dispose()
				{
					if (rwLock != null)
					{
						rwLock.ReleaseReaderLock();
						// Clearing the field makes repeated Dispose calls release the lock only
						// once.
						rwLock = null;
						GC.SuppressFinalize(this);
					}
				}
			}
			#endregion
			#region (-) class AuditFunction
			private partial class cfb73262da95c5e584a606e1e4fd73be0
			{
				public cfb73262da95c5e584a606e1e4fd73be0() : base ()
				{
				}
				/// <summary>
				/// Fills an empty or null Description with "CutOff" or "normal", depending on
				/// cutOff, then hands the entry to the shared audit rules manager. A Description
				/// that is already set is kept.
				/// </summary>
				public void AddLogEntry(Nornenia.Audit.AuditLogEntry entry, bool cutOff)
				{
					if (string.IsNullOrEmpty(entry.Description))
						entry.Description = cutOff ? "CutOff" : "normal";
					Nornenia.Audit.Rules.Manager.Instance.AddLogEntry(entry);
				}
			} // class AuditFunction
			#endregion
		}
		#endregion
	}
	#endregion
	#endregion
}
