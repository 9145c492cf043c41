/*
 * Turns database rows into archive objects for an archive connection. It builds extension records
 * with their file store locations and descriptive field values, and works out check-out states by
 * comparing the stored user and machine with the connection's own domain user and host. It also
 * reads a table's column layout in three steps: it asks the database catalog for column names,
 * runs a select that returns no rows to get provider metadata, and marks identity columns using an
 * Oracle catalog query or the SQL Server schema flag. The readers consume an open IDataReader or
 * transaction from the caller. The positional readers depend on the caller selecting columns in
 * the exact order they index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Nornenia.ServiceModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Security;
using System.Security.Principal;
using System.ServiceModel;

using Nornenia.AbstractUI;
using Nornenia.DB;
using Nornenia.DB.Util;
using Nornenia.DB.DBAccess;
using Nornenia.DB.Archive;
using Nornenia.DB.Match;
using Nornenia.Security;
using Nornenia.Utils;
using Nornenia.ServiceModelSP;
using Nornenia.HStorage;
using Nornenia.HsmPlugin;
using Nornenia.UnixInt;

using Nornenia.API;
using Nornenia.Archive.API;
using Nornenia.TestApi;

using M = Nornenia.Match.Matcher;
using NorneniaUtilLib;
using log4net;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using Nornenia.HsmPlugin2.API;
using Nornenia.Plugins;
using Nornenia.Web.Audit;
using FileAttributesEx = Nornenia.Utils.FileAttributesEx;
using System.IO.IsolatedStorage;
using System.Collections;
using PAMAFALib;
using PAMFIFLib;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt : NorneniaArchiveAccessServer
    {
        public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
        {
            /// <summary>
            /// Reads every remaining row of rdr into one extension, using fixed column positions: 0
            /// id, 1 type, 2 size, 3 file name, 4 created, 5 modified, 6 to 8 last modifier id,
            /// user and machine, 9 version, 10 HSM id, then optional store columns from 11. size
            /// only sets the list's starting capacity, and a reader with no rows gives an empty
            /// list.
            /// </summary>
            internal IList<IExtension> readExtensions(DB.IDescAccess descAccess, Nornenia.DB.EID docOwner, int size, IDataReader rdr)
            {
                var res = new List<IExtension>(size);
                while (rdr.Read())
                {
                    var ext = new InternalExtension();
                    // GetValue with "as string" leaves ExtId null for a DBNull or non-string value
                    // instead of throwing.
                    ext.ExtId = rdr.GetValue(0) as string;
                    ext.ExType = (ExtensionType)DBAccess.ConvertValue<int>(rdr, 1);
                    var fileInfo = new NorneniaFileInfo();
                    fileInfo.Size = DBAccess.ConvertValue<long>(rdr, 2);
                    fileInfo.Name = DBAccess.ConvertValue<string>(rdr, 3);
                    ext.CreationDate = DBAccess.ConvertValue<DateTime>(rdr, 4);
                    ext.LastModifiedDate = DBAccess.ConvertValue<DateTime>(rdr, 5);
                    ext.LastModifiedId = DBAccess.ConvertValue<int?>(rdr, 6);
                    ext.LastModifiedUser = DBAccess.ConvertValue<string>(rdr, 7);
                    ext.LastModifiedMachine = DBAccess.ConvertValue<string>(rdr, 8);
                    ext.ExtVer = DBAccess.ConvertValue<int>(rdr, 9);

                    // OtherID
                    fileInfo.id.HsmID = DBAccess.ConvertValue<long>(rdr, 10);
                    // A store location is attached only when the row has no real HSM id (0 or -1).
                    // Rows with any other id keep OtherID as the default of NorneniaFileInfo.
                    if (fileInfo.id.HsmID == 0 || fileInfo.id.HsmID == -1)    // send the other id back only if not a real hsm file 
                    {
                        var o = 11;
                        // Column layout after the HSM id: with multi-store enabled, 11 is the
                        // store id and 12 the relative path, and the hybrid file id moves from 11
                        // to 13. For example, MultiStoreEnabled false puts ExtraStoreIdx at 11,
                        // and true puts it at 13.
                        int MfsStoreIdx = 11; const int MfsStoreFieldCount = 2;
                        int ExtraStoreIdx = MfsStoreIdx + (descAccess.MultiStoreEnabled ? MfsStoreFieldCount : 0);

                        // Sources are tried in a fixed priority: multi-store, then hybrid store,
                        // then nornenia3 columns, then an empty id. The first one that applies
                        // wins.
                        bool storeSet = false;
                        // local store
                        if (descAccess.MultiStoreEnabled)
                        {
                            var storeID = descAccess.MultiStoreEnabled ? DBAccess.ConvertValue<String>(rdr, o) : null;
                            // A null or empty store id means the row has no multi-store location,
                            // so the next source is tried.
                            if (!string.IsNullOrEmpty(storeID))
                            {
                                var rp = DBAccess.ConvertValue<String>(rdr, o + 1);
                                // The saved store id and relative path are combined with the
                                // owning document, extension id and file name to rebuild the local
                                // storage entry.
                                var ls = NorneniaLocalStorage.CreateFromSaved(docOwner, ext.ExtId, storeID, rp, fileInfo.Name);
                                fileInfo.id.OtherID = ls;
                                storeSet = true;
                            }
                        }
                        // is this a legacy extra info?
                        if (descAccess.HybridStoreEnabled && !storeSet)
                        {
                            // With the fallback of 0, only a positive id counts as a hybrid-store
                            // file, so 0 or a negative id falls through to the nornenia3 or empty
                            // id.
                            var fileid = DBAccess.ConvertValue<long>(rdr, ExtraStoreIdx, 0);
                            if (fileid > 0)
                            {
                                var hsm = new HybridStoreFile(fileid, docOwner.Archive);
                                fileInfo.id.OtherID = hsm;
                                storeSet = true;
                            }
                        }
                        if (!storeSet)
                        {
                            // is this a legacy nornenia3file info?
                            if (descAccess.Nornenia3FileIDEnabled)
                            {
                                var nornenia3file = new Nornenia3File();
                                // The nornenia3 columns are read by name rather than position, so
                                // their place in the select list does not matter. They must exist
                                // whenever Nornenia3FileIDEnabled is set.
                                nornenia3file.Crc32 = DBAccess.ConvertValue<int>(rdr, "CRC_32");
                                nornenia3file.Store = DBAccess.ConvertValue<string>(rdr, "nornenia3_store");
                                nornenia3file.Med = DBAccess.ConvertValue<int>(rdr, "nornenia3_med");
                                nornenia3file.Path = DBAccess.ConvertValue<string>(rdr, "nornenia3_path");
                                // A null file name is stored as an empty string, so the nornenia3
                                // id always carries a non-null name.
                                nornenia3file.FileName = (fileInfo.Name == null) ? "" : fileInfo.Name;

                                // centera_id is read only when both nornenia3 ids and Centera ids
                                // are enabled, so that column is needed only in that case.
                                if (descAccess.CenteraIDEnabled)
                                {
                                    nornenia3file.CenteraID = DBAccess.ConvertValue<string>(rdr, "centera_id");
                                }
                                fileInfo.id.OtherID = nornenia3file;
                            }
                            else
                            {
                                // or simple an empty one?
                                fileInfo.id.OtherID = new FileIdEmpty(docOwner, "", ext.ExtId);
                            }
                        }
                    }
                    // NOT used here
                    fileInfo.usesNornenia3FileID(false);
                    ext.File = fileInfo;

                    // Every extension built here comes from stored rows, so IsNew is cleared
                    // before it is added.
                    ext.IsNew = false;
                    res.Add(ext);
                }

                return res;
            }

            /// <summary>
            /// create Intl collection from given rdr with given columns definition
            /// </summary>
            /// <param name="rdr">Description from query</param>
            /// <param name="offset">Offset in data reader</param>
            /// <param name="descColList">Column defintions</param>
            internal static NameCollection<IDescValue> readDescriptions(
                IDataReader rdr, int offset, NameCollection<DescColumn> descColList)
            {
                // The result starts shaped like descColList, and each value is set at the same
                // index as its column definition.
                NameCollection<IDescValue> res = descColList.CreateSimilar<IDescValue>();

                for (int nameIx = 0; nameIx < descColList.Count; nameIx++)
                {
                    try
                    {
                        var col = descColList.Value(nameIx);
                        // Reader columns are taken by position, nameIx + offset, so the
                        // description columns must follow each other in descColList order. For
                        // example, offset 5 with three columns reads reader fields 5, 6 and 7.
                        res.Set(nameIx, new DescValue(col.Name, rdr[nameIx + offset], col.TypeMask));
                    }
                    catch (DescValue.DescValueInvalidTypeException ex)
                    {
                        // A value whose type doesn't fit the column's type mask is logged as fatal
                        // and rethrown as an argument error carrying the column's key, which stops
                        // the whole read.
                        var str = LangString.CreateOwnRes("NorneniaServer.Error.InvalidFieldType",
                            new object[] { ex.ValueName, ex.ValueType });
                        log.Fatal(str, ex);
                        throw new NorneniaArgumentException(ex, descColList.Key(nameIx), str);
                    }
                }
                return res;
            }

            /// <summary>
            /// Maps the stored check-out flag, plus the user and machine recorded with it, to a
            /// status as seen by this connection. A null or DBNull flag, and any value other than
            /// the two known codes, count as available.
            /// </summary>
            internal CheckOutStatus checkOutStatus(object chkOutBy, string user, string pcName)
            {
                if (chkOutBy == null || chkOutBy == DBNull.Value)  // SQLNull -> not set
                {
                    return CheckOutStatus.Available;
                }

                // Convert.ToInt32 accepts a numeric or numeric-string flag; a value it can't
                // convert throws.
                var res = Convert.ToInt32(chkOutBy);
                if (res == (int)CheckOutStatus.Available)  // 2
                {
                    return CheckOutStatus.Available;
                }
                else if (res == (int)CheckOutStatus.CheckedOut)  // 1
                {
                    // Names are compared case-insensitively with this connection's _domainName and
                    // _hostName. A null user counts as another user, and a matching user with a
                    // null or different machine counts as another computer.
                    if (user != null && string.Compare(_domainName, user, true) == 0)
                    {
                        if (pcName != null && string.Compare(_hostName, pcName, true) == 0)
                            return CheckOutStatus.CheckedOut; // same computer -> yes 
                        else
                            return CheckOutStatus.CheckedOutByOtherComputer;
                    }
                    else
                    {
                        return CheckOutStatus.CheckedOutByOtherUser;
                    }
                }
                else // error
                {
                    return CheckOutStatus.Available;
                }
            }

            /// <summary>
            /// Set checkout info for given doc
            /// </summary>
            /// <param name="chkOutBy"></param>
            /// <param name="docInt"></param>
            internal void CheckOutInfo(object chkOutBy, string user, string pcName, ref InternalDoc docInt)
            {
                // User and machine are copied as stored even when the status comes out available,
                // so they may be set on a document that is not checked out.
                docInt.CheckOutStatus = checkOutStatus(chkOutBy, user, pcName);
                docInt.CheckOutMachine = pcName;
                docInt.CheckOutUser = user;
            }

            /// <summary>
            /// Reads the layout of tableName from catalog column names, Oracle identity columns and
            /// the metadata of a select that returns no rows. Columns named in knownCols are left
            /// out of desc_cols, and unknownCols ends up holding the known names the table lacks.
            /// idtCols stays null when no column is an identity.
            /// </summary>
            internal static void SplitAndFormatTableName(string tableName, DBAccess.NorneniaDBConnection DB, IDbTransaction tr,
                string[] knownCols, out NameCollection<DescColumn> desc_cols, out HashSet<string> idtCols, 
                out List<string> unknownCols)
            {
                log.InfoFormat("Getting schema table for {0}", tableName);

                using (var cmd = DB.CreateCommand(tr))
                {
                    using (var colCmd = DB.CreateCommand(tr))
                    {
                        string owner;
                        string tname;
                        DBAccess.SplitObjectName(tableName, out owner, out tname);

                        if (DB.IsMSSQL)
                        {
                            // UPPER on both sides makes the SQL Server match case-insensitive, and
                            // ORDINAL_POSITION keeps the table's column order.
                            colCmd.FormatCommandText("SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE UPPER(TABLE_SCHEMA) = {0} AND UPPER(TABLE_NAME) = {1} ORDER BY ORDINAL_POSITION", colCmd.AddParameterIn("arg1", DbType.String, owner.ToUpper()), colCmd.AddParameterIn("arg2", DbType.String, tname.ToUpper()));
                        }
                        else if (DB.IsOracle)
                        {
                            // Oracle catalog names are matched against upper-cased parameters with
                            // no UPPER on the catalog side, and COLUMN_ID keeps the table's column
                            // order.
                            colCmd.FormatCommandText("SELECT COLUMN_NAME FROM ALL_TAB_COLUMNS WHERE OWNER = {0} AND TABLE_NAME = {1} ORDER BY COLUMN_ID", colCmd.AddParameterIn("arg1", DbType.String, owner.ToUpper()), colCmd.AddParameterIn("arg2", DbType.String, tname.ToUpper()));
                        }

                        var existingColumns = new List<string>();
                        using (var rdr = colCmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                existingColumns.Add(rdr.GetString(0));
                            }
                        }
                        var columns = string.Empty;
                        // When the catalog lists no columns, the table is logged as not found and
                        // a single expression is selected instead of a column list.
                        if (existingColumns.Count == 0)
                        {
                            log.InfoFormat("Could not find the specified table '{0}'", tableName);
                            columns = "USER_ID()";
                        }
                        else
                        {
                            // Joining the catalog names gives an explicit select list in table
                            // order, which fixes the field order read below.
                            columns = string.Join(",", existingColumns);
                        }

                        // Identity columns = autoincrement ones
                        HashSet<string> identityCols = null;
                        if (DB.IsOracle)
                        {
                            // On Oracle a null set, returned for servers below 11, sends each
                            // column through the non-MSSQL branch below, so none is marked as
                            // autoincrement.
                            identityCols = getOracleIdColsIsolated(tableName, DB, tr);
                        }

                        // WHERE 1=2 returns no rows; with SchemaOnly only field metadata is read.
                        cmd.CommandText = "SELECT " + columns + " FROM " + tableName + " WHERE 1=2";

                        using (var rdr = cmd.ExecuteReader(CommandBehavior.SchemaOnly))
                        {
                            var dt = rdr.GetSchemaTable();

                            unknownCols = new List<string>(knownCols);
                            desc_cols = new NameCollection<DescColumn>(rdr.FieldCount);
                            idtCols = null;
                            for (var i = 0; i < rdr.FieldCount; i++)
                            {
                                var colName = rdr.GetName(i);
                                var type = rdr.GetFieldType(i);
                                var col = new DescColumn(colName, type);
                                // Missing size, precision or scale fall back to 0. Precision and
                                // scale are read as short and narrowed to byte.
                                col.ColumnSize = ConvertValue<int>(dt.Rows[i][SchemaTableColumn.ColumnSize], 0);
                                col.NumericPrecision = Convert.ToByte(ConvertValue<short>(dt.Rows[i]["NumericPrecision"], 0));
                                col.NumericScale = Convert.ToByte(ConvertValue<short>(dt.Rows[i]["NumericScale"], 0));
                                col.DBType = cmd.DBTypeFromProvider(Convert.ToInt32(dt.Rows[i]["ProviderType"]));
                                // An Oracle identity set decides autoincrement by exact,
                                // case-sensitive name. Otherwise SQL Server uses the schema
                                // table's IsIdentity column when the provider supplies it, and
                                // every other case is false.
                                if (identityCols != null) col.IsAutoIncrement = identityCols.Contains(col.Name);
                                else
                                {
                                    if (DB.IsMSSQL)
                                    {
                                        if (dt.Rows[i].Table.Columns.Contains("IsIdentity"))
                                        {
                                            col.IsAutoIncrement = ConvertValue<bool>(dt.Rows[i]["IsIdentity"], false);
                                        }
                                        else
                                        {
                                            col.IsAutoIncrement = false;
                                        }
                                    }
                                    else
                                    {
                                        col.IsAutoIncrement = false;
                                    }
                                }

                                if (col.IsAutoIncrement)
                                {
                                    // idtCols is created only at the first identity column, which
                                    // is why callers can get null.
                                    if (idtCols == null) idtCols = new HashSet<string>();
                                    idtCols.Add(col.Name);
                                }

                                // Array.IndexOf matches names exactly, so a known column spelled
                                // with different case is treated as descriptive. For example,
                                // knownCols {A, B} and table columns A, X give desc_cols {X} and
                                // unknownCols {B}.
                                int ix = Array.IndexOf(knownCols, colName);
                                if (ix < 0)
                                {
                                    desc_cols.Add(colName, col);

                                    if (col.IsAutoIncrement)
                                    {
                                        log.InfoFormat("Readed schema table for table '{0}' with column '{1}': is Autoincrement ? {2}, Type = '{3}', Size = {4}",
                                            tableName, colName, ix >= 0 ? "1" : "0", col.DBType.ToString(), type);
                                    }
                                    else
                                    {
                                        log.InfoFormat("Readed schema table for table '{0}' with column '{1}': Type = '{3}', Size = {4}",
                                            tableName, colName, ix >= 0 ? "1" : "0", col.DBType.ToString(), type);
                                    }
                                }
                                else
                                {
                                    // Each known column found in the table is removed here, so
                                    // what remains lists known names the table lacks.
                                    unknownCols.Remove(colName);
                                }
                            }

                            log.InfoFormat("Finished reading schema for '{0}'", tableName);
                            return;
                        }
                    }
                }
            }

            /// <summary>
            /// Reads the identity columns of the given table from the Oracle catalog.
            /// Errors are logged and an empty set is returned.
            /// </summary>
            /// <param name="tableName"></param>
            /// <param name="DB"></param>
            /// <param name="tr"></param>
            /// <returns></returns>
            private static HashSet<string> getOracleIdCols(string tableName, DBAccess.NorneniaDBConnection DB, IDbTransaction tr)
            {
                // The set is created before the try, so the method returns a non-null set that is
                // empty or partly filled when the query fails.
                var resCols = new HashSet<string>();
                try
                {
                    string owner;
                    string tname;
                    var res = DBAccess.SplitObjectName(tableName, out owner, out tname);
                    using (var cmdId = DB.CreateCommand(tr))
                    {
                        cmdId.FormatCommandText("SELECT COLUMN_NAME "
                           + " FROM DBA_TAB_COLUMNS "
                           + " WHERE IDENTITY_COLUMN = 'YES' AND Table_Name = '{1}' and Owner = '{2}'"
                           , cmdId.AddParameterIn("arg1", DbType.String, tableName));

                        using (var rdr = cmdId.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                var col = rdr.GetString(0);
                                var success = resCols.Add(col);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Desc_Table_Columns error. Table name {0} : {1}", tableName, ex.Message);
                }
                return resCols;
            }

            /// <summary>
            /// Builds a list of identity columns for a given table name using a query from the user's context.
            /// Returns null for server versions below 11; errors are logged.
            /// </summary>
            /// <param name="tableName"></param>
            /// <param name="DB"></param>
            /// <param name="tr"></param>
            /// <returns></returns>
            private static HashSet<string> getOracleIdColsIsolated(string tableName, DBAccess.NorneniaDBConnection DB, IDbTransaction tr)
            {
                HashSet<string> resCols = null;
                try
                {
                    // The version check comes first, so below 11 no catalog query runs and null is
                    // returned. Callers treat that null differently from an empty set.
                    if (DB.ServerVersionMajor < 11)
                    {
                        return null;
                    }

                    resCols = new HashSet<string>();
                    string owner;
                    string tname;
                    var res = DBAccess.SplitObjectName(tableName, out owner, out tname);
                    // CreateSelect receives filter pairs of column name and value: the upper-cased
                    // owner, the table name as split from tableName, identity columns only, and
                    // hidden columns excluded.
                    using (var cmdId = DB.CreateSelect(tr, -1, "ALL_TAB_COLUMNS", "COLUMN_NAME",
                        new object[] { "OWNER", owner.ToUpper(), "TABLE_NAME", tname, "IDENTITY_COLUMN", "YES", "HIDDEN_COLUMN", "NO" }))
                    {
                        using (var rdr = cmdId.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                resCols.Add(rdr.GetString(0));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and swallowed. The result is then whatever was
                    // collected, which may be null, empty or partly filled.
                    log.ErrorFormat("Desc_Table_Columns error. Table name {0} : {1}", tableName, ex.Message);
                }
                return resCols;
            }
        }
    }
}
