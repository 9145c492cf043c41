using System;
using System.Data;

namespace Nornenia.DB
{
    public class CHECKOUTTABLE : NorneniaDBTableInfo
    {
        /// <summary>
        /// Each public ColumnInfo field becomes a column through FromNorneniaDBTableInfo. The first
        /// argument is the database column name, not the field name.
        /// </summary>
        public ColumnInfo AUNIT = new ColumnInfo("MCE_AUNIT", DbType.Int32, "::TABLEINT:NULL::", LenType.prec, 10, 0, false);
        public ColumnInfo DOCID = new ColumnInfo("MCE_DOCID", DbType.AnsiString, "::TABLEINT:NULL::", LenType.len, 28, 0, false);
        public ColumnInfo COUSERID = new ColumnInfo("MCE_COUSERID", DbType.Int32, "::TABLEINT:NULL::", LenType.prec, 10, 0, false);
        public ColumnInfo CODATE = new ColumnInfo("MCE_CODATE", DbType.DateTime, "::TABLEINT:NULL::", LenType.none, 23, 3, false);

        public CHECKOUTTABLE(string fullName, DBAccess.NorneniaDBConnection dbConn)
            : base(fullName, dbConn)
        {
        }

        /// <summary>
        /// Sets only TableName, which FromNorneniaDBTableInfo then splits into owner and table, so
        /// it must contain both.
        /// </summary>
        public CHECKOUTTABLE(string fullName)
        {
            TableName = fullName;
        }


    }
}
