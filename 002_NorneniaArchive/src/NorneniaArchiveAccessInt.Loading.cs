/*
 * Builds in-memory documents, contents and extensions from database reader rows, and writes audit
 * log entries for property and search sets. A caller reads a document row with LoadDoc, can first
 * drain an extension reader with loadExt into a dictionary keyed by parent content id, then passes
 * that dictionary to LoadConts, which turns each content row into an InternalCont through
 * m_SettingUpContentLoping. Each loader reads fixed columns by position, then user properties from
 * an offset that depends on the document type's settings. It then resolves the file's storage by
 * falling back through HSM, hybrid store, local storage, Nornenia3 storage and an empty
 * placeholder, and finally clears the Changed flag.
 */
using Nornenia.Archive;
using Nornenia.Archive.API;
using Nornenia.Archive.Audit;
using Nornenia.Audit;
using Nornenia.DB;
using Nornenia.Plugins;
using Nornenia.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
    {
        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {
            #region INorneniaArchive Members

            /// <summary>
            /// Flattens the properties into one text block, one "Name=Value" line each, and writes
            /// it as a single log entry for the current audit user.
            /// </summary>
            private void Audit(ArchiveContext archive, ArchiveAuditEvents theEvent, IEnumerable<DescValue> props)
            {
                string user = UserForAudit;
                StringBuilder buf = new StringBuilder();
                foreach (DescValue p in props)
                {
                    // A property without a value is written with a placeholder, so an unset
                    // property can be told apart from one set to an empty string.
                    buf.Append(p.Name).Append("=").Append(p.HasValue ? p.Value : "<doesntHaveValue>").AppendLine("");
                }

                archive.WriteLogEntry(CreateLogEntry(user, theEvent, "<audit>", null, buf.ToString()));
            }

            /// <summary>
            /// Same log entry shape as the property overload, but each search parameter contributes
            /// its own ToString text as one line.
            /// </summary>
            private void Audit(ArchiveContext archive, ArchiveAuditEvents theEvent, IEnumerable<SearchParam> props)
            {
                string user = UserForAudit;
                StringBuilder buf = new StringBuilder();
                foreach (SearchParam p in props)
                {
                    buf.AppendLine(p.ToString());
                }

                archive.WriteLogEntry(CreateLogEntry(user, theEvent, "<audit>", null, buf.ToString()));
            }

            #endregion

            #region Conversion utilities

            /// <summary>
            /// Thin wrappers over DBAccess.ConvertValue; the one-argument form falls back to
            /// default(T), which is null for int? and 0 for int.
            /// </summary>
            internal static T Conv<T>(object val, T defaultValue) { return DBAccess.ConvertValue<T>(val, defaultValue); }
            internal static T Conv<T>(object val) { return DBAccess.ConvertValue<T>(val, default(T)); }

            #endregion

            #region Loading Documents/Content

            /// <summary>
            /// Reads only the reader's current row, so the caller must have positioned it with Read
            /// first. Columns 0 to 14 have a fixed meaning and user properties start at column 15.
            /// </summary>
            internal InternalDoc LoadDoc(ArchiveContext tx, int locID, IDataReader dtread)
            {
                InternalDoc ret = new InternalDoc();
                ret.Archive = tx.Archive.WorkSet;
                ret.ArchiveUnit = tx.DocumentType.WorkSet;
                ret.LocationID = locID;
                ret.DocID = dtread[0] as string;
                ret.DocCreatorId = Conv<int?>(dtread[1]);
                ret.Creator = dtread[2] as string;
                ret.CreationDate = DBAccess.ConvertValue<DateTime>(dtread, 3);
                // Columns 4 to 6 are handed over as raw values, and ret is passed by ref so the
                // storage details are filled into the document being built.
                m_ProcessStorageInfo(dtread[4], dtread[5] as string, dtread[6] as string, ref ret);
                ret.Version = Conv<int>(dtread[7]);
                // A null last-modified date falls back to the creation date instead of to
                // DateTime's default.
                ret.LastModifiedDate = Conv<DateTime>(dtread[8], ret.CreationDate);
                ret.LastModifiedId = Conv<int?>(dtread[9]);
                ret.LastModifiedUser = dtread[10] as string;
                ret.LastModifiedMachine = dtread[11] as string;
                ret.ContentCount = Conv<int>(dtread[12]);
                ret.DeletedState = Conv<short>(dtread[13]);
                // The database stores the flag as an integer; any non-zero value counts as true.
                ret.ExtensionExists = Conv<int>(dtread[14]) != 0;
                int c = 15;
                ret.UserProps = _ReadUserProps(dtread, c, tx.DocumentType.UserProperties);
                c5c8690082be1a7616736cbb34cfaa3c7._ProcessForcedAudit(this, ret.UserProps, false);
                // Reset after all setters have run, so a freshly loaded document does not look
                // modified to later save logic.
                ret.Changed = false;

                return ret;
            }


            /// <summary>
            /// Loads contents without extension data; ExtensionsEx stays unset on every content
            /// because extDict is null.
            /// </summary>
            internal List<IContent> LoadConts(ArchiveContext tx, EID parent, int count, IDataReader dtread, Func<CheckOutStatus> selfCheckout, bool forOverview)
            {
                return LoadConts(tx, parent, count, dtread, null, selfCheckout, forOverview);
            }

            /// <summary>
            /// Drains the reader and returns plain contents first, in reader order, followed by all
            /// non-plain or OCR contents, also in reader order. count only presizes the plain list.
            /// </summary>
            internal List<IContent> LoadConts(ArchiveContext tx, EID parent, int count, IDataReader dtread, Dictionary<string, List<IExtension>> extDict, Func<CheckOutStatus> selfCheckout, bool forOverview)
            {
                List<IContent> ret = new List<IContent>(count); // plain content
                List<IContent> nsorted = new List<IContent>(); ; // other content


                // Only plain entries advance the counter, so a non-plain entry gets the count of
                // plain rows read before it. For rows P1, X, P2 the values are P1=0, X=1, P2=1.
                int implicitOrder = 0;
                while (dtread.Read())
                {
                    // implicitOrder keeps the load order of the plain table entries.
                    InternalCont c = m_SettingUpContentLoping(tx, parent, dtread, extDict, selfCheckout, implicitOrder, forOverview);
                    if (c.ContentType != ContentType.PLAIN || c.IsOcrContent())
                    {
                        nsorted.Add(c);
                    }
                    else
                    {
                        ret.Add(c);
                        implicitOrder++;
                    }
                }

                // Appending after the loop keeps plain contents at the front regardless of how the
                // rows were interleaved in the reader.
                ret.AddRange(nsorted);

                return ret;
            }



            /// <summary>
            /// Maps one content row to an InternalCont. Columns 0 to 13 are fixed, one hybrid store
            /// column follows when that store is enabled, then the user properties, then the
            /// overview-only columns.
            /// </summary>
            private InternalCont m_SettingUpContentLoping(ArchiveContext tx, EID parent, IDataReader dtread, Dictionary<string, List<IExtension>> extDict, Func<CheckOutStatus> selfCheckout, int implicitOrder, bool forOverview)
            {
                InternalCont c = new InternalCont();
                NorneniaFileInfo pfi = new NorneniaFileInfo();

                c.ConId = dtread.GetValue(0) as string;
                pfi.Size = DBAccess.ConvertValue<long>(dtread, 1);
                pfi.Name = DBAccess.ConvertValue<string>(dtread, 2);
                // When extensions were loaded, every content gets a list, empty if loadExt found
                // none for its id. With no dictionary the property is left unset.
                if (extDict != null)
                {
                    List<IExtension> extensions = null;
                    if (extDict.TryGetValue(c.ConId, out extensions))
                    {
                        c.ExtensionsEx = new ListWithDelete<IExtension>(extensions);
                    }
                    else
                    {
                        c.ExtensionsEx = new ListWithDelete<IExtension>();
                    }
                }
                c.CreatorId = DBAccess.ConvertValue<int?>(dtread, 3);
                c.Creator = DBAccess.ConvertValue<string>(dtread, 4);
                c.CreationDate = DBAccess.ConvertValue<DateTime>(dtread, 5);
                c.Version = DBAccess.ConvertValue<int>(dtread, 6);
                c.LastModifiedDate = DBAccess.ConvertValue<DateTime>(dtread, 7);
                c.LastModifiedId = DBAccess.ConvertValue<int?>(dtread, 8);
                c.LastModifiedUser = DBAccess.ConvertValue<string>(dtread, 9);
                c.LastModifiedMachine = DBAccess.ConvertValue<string>(dtread, 10);
                c.ColdformFile = DBAccess.ConvertValue<int>(dtread, 12);
                pfi.id.HsmID = DBAccess.ConvertValue<long>(dtread, 13);
                int colc = 14;
                // The hybrid store column exists in the row whenever the store is enabled, so colc
                // advances even when HsmID is set and the value is ignored. Without that the user
                // properties would be read one column off.
                if (tx.DocumentType.HybridStoreEnabled)
                {
                    // HsmID 0 or -1 means no HSM file, and a hybrid id is only used if it is
                    // positive.
                    if (pfi.id.HsmID == 0 || pfi.id.HsmID == -1)
                    {
                        long hybridStoreID = DBAccess.ConvertValue<long>(dtread, colc, 0);
                        if (hybridStoreID > 0)
                        {
                            pfi.id.OtherID = new HybridStoreFile(hybridStoreID, parent.Archive);
                        }
                    }
                    colc++;
                }
                c.UserProps = _ReadUserProps(dtread, colc, tx.DocumentType.UserProps);
                // Skips past the user property columns plus one more. With no hybrid store and 3
                // user properties, colc goes 14, 17, 18, and column 18 is read.
                if (forOverview)
                {
                    colc += tx.DocumentType.UserProps.Count;
                    colc++; //Last valid DocVers
                    c.LastValidDocverBeforeDel = DBAccess.ConvertValue<int>(dtread, colc);
                }

                // A negative conmode value is cast straight to ContentType; zero, a positive value
                // or a missing property gives PLAIN. For example -2 becomes (ContentType)(-2) and
                // 5 becomes PLAIN.
                int contentMode = c.GetValue<int>("conmode", 0);
                if (contentMode < 0)
                {
                    c.ContentType = (ContentType)contentMode;
                }
                else
                {
                    c.ContentType = ContentType.PLAIN;
                }

                // Storage is resolved only when neither HSM nor hybrid store supplied an id. Local
                // storage takes precedence over Nornenia3, and the empty placeholder is the last
                // resort.
                if (pfi.id.IsEmpty())
                {
                    // try to check if it's stored in the temp folder...
                    string localFileData = (tx.DocumentType.LocalStorageEnabled) ? c.GetUserValue<string>("__locFileId", null) : null;
                    if (!string.IsNullOrEmpty(localFileData))
                    {
                        string localPath = c.GetUserValue<string>("__locFilePath", null);
                        NorneniaLocalStorage local = NorneniaLocalStorage.CreateFromSaved(parent, c.ConId, localFileData, localPath, pfi.Name);
                        pfi.id.OtherID = local;
                    }
                    else if (tx.DocumentType.Nornenia3StorageEnabled)
                    {
                        Nornenia3File nornenia3 = new Nornenia3File();
                        // The Nornenia3 location is rebuilt from reserved user properties of the
                        // content row, not from dedicated columns.
                        nornenia3.Store = c.GetUserValue<string>("sf_3_stor", null);
                        nornenia3.Path = c.GetUserValue<string>("sf_3_path", null);
                        nornenia3.Med = c.GetUserValue<int>("sf_3_med", 0);
                        nornenia3.Crc32 = c.GetUserValue<int>("sf_3_crc", 0);
                        nornenia3.FileName = pfi.Name;
                        if (tx.DocumentType.CenteraEnabled)
                        {
                            nornenia3.CenteraID = c.GetUserValue<string>(Conclusion.CenteraId, null);
                        }
                        pfi.id.OtherID = nornenia3;
                    }
                    else
                    {
                        pfi.id.OtherID = new FileIdEmpty(parent, c.ConId, null);
                    }
                }

                // Must run before c.File is assigned, since it can replace the storage id with a
                // wrapper and rename the file.
                m_SetUpRetrieveAction(selfCheckout, c, pfi);
                pfi.FixPath(false);

                c.File = pfi;
                c5c8690082be1a7616736cbb34cfaa3c7._ProcessForcedAudit(this, c.UserProps, true);
                c.implicitOrder = implicitOrder;
                c.Changed = false;
                return c;
            }

            /// <summary>
            /// Wraps the current storage id inside a RetrieveActionFile, so retrieving the file
            /// goes through the configured action.
            /// </summary>
            void m_SetUpRetrieveAction(Func<CheckOutStatus> selfCheckout, InternalCont c, NorneniaFileInfo pfi)
            {
                // When this flag is set, no content gets a retrieve wrapper.
                if (c57f7f97f9f05bae566cdc69adb28fc71) return;
                var action = c.Action;
                if (action != ConRetrieveActions.None)
                {
                    // The callback is only invoked for contents that have an action, and a self
                    // checkout leaves the file unwrapped.
                    if (selfCheckout != null && selfCheckout().IsSelfCheckOut())
                    {
                        return;
                    }
                    RetrieveActionFile rf = new RetrieveActionFile();
                    rf.Action = action;
                    rf.Param = c.ActionParam;
                    // Both the HSM id and the previous OtherID are kept inside the wrapper before
                    // it replaces OtherID.
                    rf.FileID.hsmID = pfi.id.HsmID;
                    rf.FileID.otherID = pfi.id.OtherID;
                    pfi.id.OtherID = rf;

                    // A conversion action renames the file to a PDF, so "scan.tif" becomes
                    // "scan.pdf", and sets the size to -1 because the converted size is not known
                    // yet.
                    if (c.Action == ConRetrieveActions.RET_Convert)
                    {
                        pfi.name = Path.GetFileNameWithoutExtension(pfi.name) + ".pdf";
                        pfi.size = -1;
                    }
                }
            }

            #endregion

            #region Loading Extensions

            /// <summary>
            /// Drains the extension reader and groups the extensions by the parent content id in
            /// column 11. The result is meant to be passed into LoadConts, so this reader must be
            /// consumed first.
            /// </summary>
            internal Dictionary<string, List<IExtension>> loadExt(ArchiveContext tx, EID parent, IDataReader dtread)
            {
                Dictionary<string, List<IExtension>> ret = new Dictionary<string, List<IExtension>>();
                while (dtread.Read())
                {
                    InternalExtension ie = new InternalExtension();
                    ie.ExtId = dtread.GetValue(0) as string;
                    ie.ExType = (ExtensionType)DBAccess.ConvertValue<int>(dtread, 1);
                    NorneniaFileInfo pfi = new NorneniaFileInfo();
                    pfi.Size = DBAccess.ConvertValue<long>(dtread, 2);
                    pfi.Name = DBAccess.ConvertValue<string>(dtread, 3);
                    ie.CreationDate = DBAccess.ConvertValue<DateTime>(dtread, 4);
                    ie.LastModifiedDate = DBAccess.ConvertValue<DateTime>(dtread, 5);
                    ie.LastModifiedId = DBAccess.ConvertValue<int?>(dtread, 6);
                    ie.LastModifiedUser = DBAccess.ConvertValue<string>(dtread, 7);
                    ie.LastModifiedMachine = DBAccess.ConvertValue<string>(dtread, 8);
                    ie.ExtVer = DBAccess.ConvertValue<int>(dtread, 9);
                    pfi.id.HsmID = DBAccess.ConvertValue<long>(dtread, 10);
                    string parentID = DBAccess.ConvertValue<string>(dtread, 11);
                    // Unlike the content loader, the hybrid store and storage columns here are
                    // looked up by name, so their position in the row does not matter.
                    if (tx.DocumentType.HybridStoreEnabled)
                    {
                        if (pfi.id.HsmID == 0 || pfi.id.HsmID == -1)
                        {
                            long hybridStoreID = DBAccess.ConvertValue<long>(dtread, "hybridstoresid", 0);
                            if (hybridStoreID > 0)
                            {
                                pfi.id.OtherID = new HybridStoreFile(hybridStoreID, parent.Archive);
                            }
                        }
                    }
                    if (pfi.id.IsEmpty())
                    {
                        // try to check if it's stored in the temp folder...
                        string localFileData = (tx.DocumentType.LocalStorageEnabled) ? DBAccess.ConvertValue<string>(dtread, "__locFileId") : null;
                        if (!string.IsNullOrEmpty(localFileData))
                        {
                            string localPath = DBAccess.ConvertValue<string>(dtread, "__locFilePath");
                            NorneniaLocalStorage local = NorneniaLocalStorage.CreateFromSaved(parent, ie.ExtId, localFileData, localPath, pfi.Name);
                            pfi.id.OtherID = local;
                        }
                        else if (tx.DocumentType.Nornenia3StorageEnabled)
                        {
                            Nornenia3File nornenia3 = new Nornenia3File();
                            nornenia3.Crc32 = DBAccess.ConvertValue<int>(dtread, "sf_3_crc");
                            nornenia3.Store = DBAccess.ConvertValue<string>(dtread, "sf_3_stor");
                            nornenia3.Med = DBAccess.ConvertValue<int>(dtread, "sf_3_med");
                            nornenia3.Path = DBAccess.ConvertValue<string>(dtread, "sf_3_path");
                            nornenia3.FileName = pfi.Name;
                            if (tx.DocumentType.CenteraEnabled)
                            {
                                nornenia3.CenteraID = DBAccess.ConvertValue<string>(dtread, Conclusion.CenteraId);
                            }
                            pfi.id.OtherID = nornenia3;
                        }
                        else
                        {
                            // The placeholder carries an empty content id and the extension id,
                            // whereas contents pass their own id and a null extension id.
                            pfi.id.OtherID = new FileIdEmpty(parent, "", ie.ExtId);
                        }
                    }
                    pfi.FixPath(false);

                    ie.File = pfi;
                    ie.IsNew = false;
                    List<IExtension> p = null;
                    // The first extension of a parent creates its list; later ones keep the
                    // reader's order within that list.
                    if (ret.TryGetValue(parentID, out p))
                    {
                        p.Add(ie);
                    }
                    else
                    {
                        p = new List<IExtension>();
                        p.Add(ie);
                        ret.Add(parentID, p);
                    }
                }
                return ret;
            }

            #endregion
        }
    }
}
