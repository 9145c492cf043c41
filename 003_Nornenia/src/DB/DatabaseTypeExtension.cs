/*
 * Extension helpers sort DatabaseType values by vendor and parse text into one, mapping null or
 * empty text to NONE.
 */
using System;

namespace Nornenia.DB
{
    public static class DatabaseTypeExtension
    {
        public static bool IsMSSQL(this DatabaseType typeOfDb)
        {
            return typeOfDb == DatabaseType.SQLSERVER;
        }

        public static bool IsOracle(this DatabaseType typeOfDb)
        {
            // Three members count as Oracle.
            return (typeOfDb == DatabaseType.ORACLE || typeOfDb == DatabaseType.MS_ORACLE || typeOfDb == DatabaseType.ORA_ORACLE);
        }

        public static DatabaseType DatabaseTypeFromString(string databaseType)
        {
            if (string.IsNullOrEmpty(databaseType))
                return DatabaseType.NONE;
            // Case is ignored, so "oracle" gives ORACLE; an unknown name makes Enum.Parse throw
            // ArgumentException.
            return (DatabaseType)Enum.Parse(typeof(DatabaseType), databaseType, true);
        }
    }
}
