/*
 * Updates archived documents: it extends retention, changes properties and contents, adds or
 * removes contents, checks documents out and in, and creates the check-out table when it is
 * missing. Every operation that does work takes the shared spin read lock and starts a stopwatch
 * first. Document edits load the document, make the change inside an AutoCheckOut scope, and then
 * save through SaveDocForModify; KeepUntilDate instead saves with SaveDoc and commits explicitly.
 * CheckOut and CheckIn first let _lastUpdate's NorneniaInfo hooks take over, and touch the local
 * check-out state only when those hooks decline. ChangeDoc dispatches each ContentChange to the
 * private ChangeContent, DeleteContent and AddContent helpers.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Web;
using System.IO.Compression;
using System.Security;
using System.Security.Cryptography;


using log4net;
using Nornenia;
using Nornenia.DB;
using Nornenia.ArchiveFileAccess;
using Nornenia.Plugins;
using Nornenia.Archive.API;
using Nornenia.Archive.Audit;
using static Nornenia.DB.DBAccess;
using Nornenia.Archive.Internal;


namespace Nornenia.Archive {
	public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer {
		public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive {

			/// <summary>
			/// Works out a month count and a target date, then applies them to the document, its
			/// contents and their annotations. An explicit asOfDate takes precedence over months.
			/// Returns false only when no date is given and months is 0, and in that case nothing
			/// is written.
			/// </summary>
			internal bool KeepUntilDate(EID eid, int months, DateTime? asOfDate)
			{
				using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
				using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, StringTable.Get(70848), new object[] { eid.Prefix(), months, asOfDate }))
				{
					int month;
					DateTime date;

					// DateTime.MaxValue is 9999-12-31
					if (asOfDate.HasValue)
					{
						// A date in the past is raised to now, so the month count below rounds to
						// 0. Because a date was given, the zero-month check further down does not
						// reject it.
						if (DateTime.UtcNow > asOfDate)
							asOfDate = DateTime.UtcNow;

						// A year of 9999 or later is handled like the negative-months branch, with
						// month -1 and a fixed end date of 9999-12-31.
						if (asOfDate.Value.Year >= 9999)
						{
							month = -1;
							date = new DateTime(9999, 12, 31);
						}
						else
						{
							// Months are approximated as 30.5 days and rounded. For example, a
							// date 61 days ahead gives 61 / 30.5 = 2 months, and a date 10 days
							// ahead gives 0.
							month = (int)Math.Round((asOfDate.Value - DateTime.UtcNow).TotalDays / 30.5, 0);
							date = asOfDate.Value;
						}
					}
					else if (months < 0)
					{
						// A negative month count is passed through unchanged and paired with the
						// largest date.
						date = new DateTime(9999, 12, 31);
						month = months;
					}
					else
					{
						date = DateTime.UtcNow;
						// The date is calendar-based, so months = 6 on 31 August gives 28 or 29
						// February.
						date = date.AddMonths(months);
						month = months;
					}

					if (month == 0)
					{
						if (!asOfDate.HasValue)
						{
							c97b7c7fd22f323b66c62cfa0180ce662.WarnFormat(StringTable.Get(70881), eid, month, date);
							return false;
						}
					}

					using (ArchiveContext handler = CreateConnectionHandler(eid))
					{
						// ForUpdate must be set before RetrieveForUpdate so the read happens in
						// update mode.
						handler.ForUpdate = true;
						var settings = handler.Settings;
						InternalDoc doc = (InternalDoc)RetrieveForUpdate(eid, handler);

						using (new AutoCheckOut(eid, doc, this))
						{
							if (settings.DocExtension != null)
							{
								if (!string.IsNullOrEmpty(settings.DocExtension.Column))
								{
									IDescValue value = doc.UserProps[settings.DocExtension.Column];
									// The extension column only ever moves forward. An empty value
									// reads as DateTime.MinValue and is therefore always set,
									// while a later stored date is kept.
									if (value.GetValue<DateTime>(DateTime.MinValue) < date)
									{
										value.Value = date;
									}
								}
							}

							// Only one of the two retention fields is written, depending on
							// whether an explicit date was given.
							if (asOfDate.HasValue)
								doc.ExplicitRetentionDate = date;
							else
								doc.ExplicitRetentionTimeMonths = month;

							// Only content files and Annotation extensions get their retention
							// extended. Other extension types keep their current retention.
							foreach (IContent con in doc.Contents)
							{
								UpdateRetentionTime(con.File.Id, month, date);
								foreach (IExtension extension in con.Extensions)
								{
									if (extension.ExType == ExtensionType.Annotation)
									{
										UpdateRetentionTime(extension.File.Id, month, date);
									}
								}
							}

							// Succeeded is set only after the save and commit complete. An
							// exception in either step leaves it false when the handler is
							// disposed.
							SaveDoc(doc, handler, false, null);
							handler.TransactionCommitAndReset();
							handler.Succeeded = true;
						}
					}
				}

				return true;
			}

			/// <summary>
			/// Routes the extension by storage type. HSM files receive the month count,
			/// hybrid-store files receive the date, and anything else is only logged as a warning.
			/// The hybrid check is an exact type comparison, so a subclass of HybridStoreFile takes
			/// the warning path.
			/// </summary>
			private void UpdateRetentionTime(FileID id, int month, DateTime date)
			{
				if (id.IsHsm())
				{
					ArchiveAccess.ExtendRetentionTime(id.HsmID, month);
				}
				else if (id.OtherID != null && id.OtherID.GetType() == typeof(HybridStoreFile))
				{
					HybridStoreFile hs = (HybridStoreFile)id.OtherID;
					// The hybrid-store interface is resolved from the file's own archive id, not
					// from the calling document's EID.
					m_eid.GetDocDefinition(hs.ArchiveId).HybridStoreInterface.ExtendRetentionTime(hs.HsFileId, date);
				}
				else
				{
					object other = id.OtherID;
					c97b7c7fd22f323b66c62cfa0180ce662.WarnFormat(StringTable.Get(71057), other, other == null ? StringTable.Get(15552) : other.GetType().Name);
				}
			}

			public void ChangeDoc(EID eid, DescValue[] docDesc, ContentChange[] conChanges)
			{
				// Shorthand for the full overload with forceShelf set to false.
				this.ChangeDoc(eid, docDesc, conChanges, false);
			}

			public void ChangeDoc(EID eid, DescValue[] docDesc, ContentChange[] conChanges, bool forceShelf)
			{
				using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
				using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, StringTable.Get(71243), new object[] { eid.Prefix() }))
				{
					NorneniaArchiveEID.DocDefinition unitInfo;
					NorneniaArchiveEID.DocDefinition.InternalDocumentType unitSettings;
					m_eid.NorneniaArchiveSQLDBWriteContext(eid, out unitInfo, out unitSettings);

					IDocument doc = this.Retrieve(eid);

					using (AutoCheckOut autoCheckOut = new AutoCheckOut(eid, doc, this))
					{
						// A null docDesc leaves the properties untouched. Otherwise each value is
						// written by property name.
						if (docDesc != null)
						{
							foreach (DescValue desc in docDesc)
							{
								doc.UserProps[desc.Name].Value = desc.Value;
							}
						}
						if (conChanges != null)
						{
							foreach (ContentChange conChange in conChanges)
							{
								// A change type not listed here is silently skipped. Update looks
								// up the existing content by Conid and edits it in place.
								switch (conChange.Type)
								{
									case ContentChange.ChangeType.New:
										AddContent(doc, conChange.Content, conChange.Annotations);
										break;
									case ContentChange.ChangeType.Delete:
										DeleteContent(doc, conChange.Conid);
										break;
									case ContentChange.ChangeType.Update:
										ChangeContent(doc, conChange.Content, doc.GetContentByID(conChange.Conid), conChange.Annotations);
										break;
								}
							}
						}

						// All property and content changes are saved together in a single save.
						SaveDocForModify(doc, autoCheckOut, forceShelf);
					}
				}
			}

			public void AddContent(EID eid, ContentSimple[] desc)
			{
				AddContent(eid, desc, false);
			}

			/// <summary>
			/// Each ContentSimple becomes a new content built from the unit's template. Unlike
			/// ChangeContent, ContentFile is read without a null check here.
			/// </summary>
			public void AddContent(EID eid, ContentSimple[] desc, bool forceShelf)
			{
				using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
				using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, StringTable.Get(71262), new object[] { eid.Prefix() }))
				{
					IDocument doc = this.Retrieve(eid);
					using (AutoCheckOut autoCheckOut = new AutoCheckOut(eid, doc, this))
					{
						foreach (ContentSimple thisDesc in desc)
						{
							IContent newContent = ConTemplate(eid.Archive, eid.ArchiveUnit);
							if (thisDesc.Properties != null)
							{
								foreach (IDescValue value in thisDesc.Properties)
								{
									// One reserved property name is redirected to ColdformFile
									// instead of UserProps. The (int) cast is an unboxing
									// conversion, so its value must be a boxed int.
									if (value.Name == StringTable.Get(2809))
									{
										newContent.ColdformFile = (int)value.Value;
									}
									else
									{
										newContent.UserProps[value.Name].Value = value.Value;
									}
								}
							}
							NorneniaFileInfoSimple conFileInfo = thisDesc.ContentFile;
							newContent.File.SetClientFile(conFileInfo.File, conFileInfo.FileName, conFileInfo.Size, conFileInfo.Md5);
							doc.Contents.Add(newContent);
						}
						this.SaveDocForModify(doc, autoCheckOut, forceShelf);
					}
				}
			}

			public void DelContent(EID eid, string[] conids)
			{
				DelContent(eid, conids, false);
			}

			public void DelContent(EID eid, string[] conids, bool forceShelf)
			{
				using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
				using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, StringTable.Get(71283), new object[] { eid }))
				{
					IDocument doc = this.Retrieve(eid);
					using (AutoCheckOut autoCheckOut = new AutoCheckOut(eid, doc, this))
					{
						foreach (string conid in conids)
						{
							// Iterating backwards keeps RemoveAt from skipping the next element.
							// Every content whose ConId matches ignoring case is removed, not just
							// the first one.
							for (int i = doc.Contents.Count - 1; i >= 0; i--)
							{
								if (String.Compare(doc.Contents[i].ConId, conid, true) == 0)
								{
									doc.Contents.RemoveAt(i);
								}
							}
						}
						SaveDocForModify(doc, autoCheckOut, forceShelf);
					}
				}
			}

			public CheckOutStatus CheckOut(EID eid, bool throwOnError)
			{
				// Convenience overloads end in the four-argument CheckOut with no machine override
				// and forDelete set to false.
				return CheckOut(eid, null, throwOnError, false);
			}

			public CheckOutStatus CheckOut(EID eid, string overrideMachine, bool throwOnError)
			{
				return CheckOut(eid, overrideMachine, throwOnError, false);
			}

			public CheckOutStatus CheckOut(EID eid, string overrideMachine, bool throwOnError, bool forDelete)
			{
				using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
				using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, StringTable.Get(71304), new object[] { eid.Prefix() }))
				{
					using (ArchiveContext handler = CreateConnectionHandler(eid))
					{
						if (handler.Settings.AuditSink.CheckOutJournalIsActive)
						{
							LogDoc(handler, ArchiveAuditEvents.DocumentCheckout, eid);
						}

						CheckOutStatus res = CheckOutStatus.OK;
						// When NorneniaInfo handles the check-out itself, res stays OK and no local
						// commit takes place.
						if (!_lastUpdate.NorneniaInfoHandlesCheckOut(this, handler, eid))
						{
							res = CheckOutDocument(handler, eid.DocID, true, overrideMachine, false, forDelete) ? CheckOutStatus.OK : CheckOutStatus.FailedUncertainReason;
							if (throwOnError && res != CheckOutStatus.OK)
							{
								// The exception is thrown before the notify and commit steps, so a
								// failed check-out commits nothing.
								throw new DocumentNotCheckedOutException(this, res, StringTable.Get(71321), StringTable.Get(71321));
							}
							_lastUpdate.NorneniaInfoNotifyCheckOut(this, handler, eid);
							handler.TransactionCommitAndReset();
						}

						if (throwOnError && res != CheckOutStatus.OK)
						{
							using (handler.UnitInfo.OpenConnection())
							{
								GetContainingDocument(handler, eid.DocID, false).VerifyIntegrity();
							}
						}
						// When throwOnError is false, a failure is returned as
						// FailedUncertainReason and Succeeded stays false.
						if (res == CheckOutStatus.OK)
						{
							handler.Succeeded = true;
						}
						return res;
					}
				}
			}

			public CheckOutStatus CheckOut(EID eid)
			{
				return this.CheckOut(eid, false);
			}

			public void CheckIn(EID eid)
			{
				using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36))
				using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, StringTable.Get(71336), new object[] { eid.Prefix() }))
				{
					using (ArchiveContext handler = CreateConnectionHandler(eid))
					{
						if (handler.Settings.AuditSink.CheckInJournalIsActive)
						{
							LogDoc(handler, ArchiveAuditEvents.DocumentCheckin, eid);
						}
						// CheckOutDocument is called first with its third argument set to false.
						// When it returns false, CheckInDocument runs with a new command. The
						// notify, session abort and commit steps run in both cases.
						if (!_lastUpdate.NorneniaInfoHandlesCheckIn(this, handler, eid))
						{
							if (!CheckOutDocument(handler, eid.DocID, false, null, false, false))
							{
								CheckInDocument(handler, eid.DocID, handler.CreateCommand());
							}
							_lastUpdate.NorneniaInfoNotifyCheckIn(this, handler, eid);
							AbortNorneniaInfoDocumentUpdateSession(eid);
							handler.TransactionCommitAndReset();
							handler.Succeeded = true;
						}
					}
				}
			}

			/// <summary>
			/// Properties are applied first. The file is handled only when ContentFile is non-null.
			/// An empty FileName uses ChangeClientFile without a name, and any other name uses
			/// SetClientFile. A null annotations list keeps the existing extensions, while an empty
			/// list removes every extension of any type.
			/// </summary>
			private void ChangeContent(IDocument doc, ContentSimple source, IContent content, IList<NorneniaFileInfoSimple> annotations)
			{
				if (source.Properties != null)
				{
					foreach (IDescValue value in source.Properties)
					{
						if (value.Name == StringTable.Get(2809))
						{
							content.ColdformFile = (int)value.Value;
						}
						else
						{
							content.UserProps[value.Name].Value = value.Value;
						}
					}
				}
				NorneniaFileInfoSimple conFileInfo = source.ContentFile;
				if (conFileInfo != null)
				{
					if (string.IsNullOrEmpty(conFileInfo.FileName))
					{
						content.File.ChangeClientFile(conFileInfo.File, conFileInfo.Size, conFileInfo.Md5);
					}
					else
					{
						content.File.SetClientFile(conFileInfo.File, conFileInfo.FileName, conFileInfo.Size, conFileInfo.Md5);
					}
					if (annotations != null)
					{
						for (int i = content.Extensions.Count - 1; i >= 0; i--)
						{
							content.Extensions.RemoveAt(i);
						}
						if (annotations.Count > 0)
						{
							// The existing extensions are replaced by one Annotation extension per
							// entry. Entries without a file name get a fixed default name.
							foreach (NorneniaFileInfoSimple annotation in annotations)
							{
								IExtension extension = ExtTemplate();
								extension.ExType = ExtensionType.Annotation;
								extension.File.SetClientFile(annotation.File, string.IsNullOrEmpty(annotation.FileName) ? StringTable.Get(71351) : annotation.FileName, annotation.Size, annotation.Md5);
								content.Extensions.Add(extension);
							}
						}
					}
				}
			}

			/// <summary>
			/// Matching here is case-sensitive and stops at the first hit, unlike DelContent. An
			/// unknown conid has no effect.
			/// </summary>
			private void DeleteContent(IDocument doc, string conid)
			{
				for (int i = 0; i < doc.Contents.Count; i++)
				{
					if (String.Compare(doc.Contents[i].ConId, conid, false) == 0)
					{
						doc.Contents.RemoveAt(i);
						return;
					}
				}
			}

			private void AddContent(IDocument doc, ContentSimple source, IList<NorneniaFileInfoSimple> annotations)
			{
				// The template comes from the document's own archive and unit. ChangeContent fills
				// it in before it is added, so annotations are attached only when a content file
				// is supplied.
				IContent newContent = ConTemplate(((IDocumentDescription)doc).Eid.Archive, ((IDocumentDescription)doc).Eid.ArchiveUnit);
				ChangeContent(doc, source, newContent, annotations);
				doc.Contents.Add(newContent);
			}

			private static void EnsureCheckOutTable(ArchiveContext unitInfo, DBContextLogger context)
			{
				using (context.Connection.CreateCommandLogger(context.Transaction))
				{
					CHECKOUTTABLE table = new CHECKOUTTABLE(unitInfo.CheckOutTableName);
					// Nothing is created when the table already exists. Otherwise the table is
					// built from the CHECKOUTTABLE definition, with CODATE defaulting to the
					// current date, a primary key of AUNIT and DOCID, and a non-unique index on
					// COUSERID.
					if (!((NorneniaDBConnection)context.Connection).TableExists(((NorneniaDBTableInfo)table).TableName, context.Transaction))
					{
						DBTableBuilder builder = new DBTableBuilder().FromNorneniaDBTableInfo(table);
						builder = (DBTableBuilder)builder.Columns.SetDefaultValue(table.CODATE.Name, ((NorneniaDBConnection)context.Connection).SqlSnippetCurrentDate());
						builder = (DBTableBuilder)builder.Keys.SetPrimaryKey(new string[] { table.AUNIT.Name, table.DOCID.Name });
						DBTable dbTable = (DBTable)(DBTableBuilder)builder.Indexes.NewIndex(context.Connection, false, new SortByColumn(table.COUSERID.Name), null);
						// EnsureTable is passed the connection's LogTransaction rather than
						// context.Transaction.
						context.Connection.EnsureTable(context.Connection.LogTransaction, dbTable);
					}
				}
			}

			private static void EnsureCheckOutTable(ArchiveContext unitInfo, NorneniaDBConnection connection = null, IDbTransaction transaction = null)
			{
				// When a connection is supplied, its transaction is reused through an external
				// context. Otherwise a context with its own connection is opened from unitInfo.
				using (DBContext context = connection != null ? DBContext.CreateExternalDBContext(connection, transaction) : DBContext.CreateOwnDBContext(unitInfo.OpenConnection(), false))
				using (context.Connection.CreateCommand(context.Transaction))
				{
					string tableName = unitInfo.CheckOutTableName;
					// When the table is missing, four non-null columns are created: two integers,
					// a 28-character string, and a date-time column with the database's
					// default-date snippet. The third column is then indexed.
					if (!context.Connection.TableExists(tableName, context.Transaction))
					{
						List<ColumnInfo> columns = new List<ColumnInfo>();
						columns.Add(context.Connection.GetColumnInfo(StringTable.Get(69515), SimpleDbType.Integer, 0, false));
						columns.Add(context.Connection.GetColumnInfo(StringTable.Get(9418), SimpleDbType.String, 28, false));
						columns.Add(context.Connection.GetColumnInfo(StringTable.Get(71368), SimpleDbType.Integer, 0, false));
						columns.Add(context.Connection.GetColumnInfo(StringTable.Get(71385), SimpleDbType.DateTime, 0, false, context.Connection.SqlSnippetDefaultDate()));
						context.Connection.EnsureTable(context.Transaction, tableName, columns, StringTable.Get(71398), false);
						context.Connection.AddTableIndex(context.Transaction, tableName, StringTable.Get(71368), null);
					}
				}
			}
		}
	}
}
