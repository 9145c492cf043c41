/*
 * Extension methods turn an optional existing connection into a DBContext or DBContextLogger. When
 * the connection is null, a new connection is built from the configuration section and wrapped as
 * an owned context, with useTransaction passed on. Otherwise the given connection and transaction
 * are wrapped as an external context. Each context kind has two overloads, one for each
 * configuration section type.
 */
using Nornenia.DB;
using static Nornenia.DB.DBAccess;
using System.Data;

namespace A
{
    internal static class DBContextExtensions
    {
        public static DBContext CreateDBContext(
            this NorneniaDBConnection connection,
            IDbTransaction transaction,
            bool useTransaction,
            ArchiveConfiguration.ArchiveSection config)
        {
            // With no connection, the transaction argument is unused and config must not be null.
            // With a connection, useTransaction and config are unused.
            if (connection == null)
            {
                return DBContext.CreateOwnDBContext(
                    config.CreateConnection(),
                    useTransaction);
            }
            else
            {
                return DBContext.CreateExternalDBContext(connection, transaction);
            }
        }

        public static DBContext CreateDBContext(
            this NorneniaDBConnection connection,
            IDbTransaction transaction,
            bool useTransaction,
            Nornenia.Archive.NorneniaConfigSection.Archive config)
        {
            if (connection == null)
            {
                // Builds the connection directly from the section's connection string and dbType
                // rather than through a factory method on the section.
                return DBContext.CreateOwnDBContext(
                    new NorneniaDBConnection(
                        config.MakeConnectionString(),
                        config.dbType),
                    useTransaction);
            }
            else
            {
                return DBContext.CreateExternalDBContext(connection, transaction);
            }
        }
        
        public static DBContextLogger CreateDBContextLogger(
            this DBConnectionLogger connection,
            IDbTransaction transaction,
            bool useTransaction,
            ArchiveConfiguration.ArchiveSection config,
            ArchiveConfiguration.ArchiveSection schemeConfig)
        {
            if (connection == null)
            {
                // Connection settings come from config while schemeConfig is passed separately, so
                // the two sections may differ.
                return DBContextLogger.CreateOwnDBContext(
                    config.CreateLoggerConnection("Logger", schemeConfig),
                    useTransaction);
            }
            else
            {
                return DBContextLogger.CreateExternalDBContext(connection, transaction);
            }
        }

        public static DBContextLogger CreateDBContextLogger(
            this DBConnectionLogger connection,
            IDbTransaction transaction,
            bool useTransaction,
            Nornenia.Archive.NorneniaConfigSection.Archive config,
            Nornenia.Archive.NorneniaConfigSection.Archive schemeConfig)
        {
            if (connection == null)
            {
                // Only dbScheme is read from schemeConfig; the connection string and database type
                // come from config.
                return DBContextLogger.CreateOwnDBContext(
                    DBAccess.ConnectDBLogger("Logger",
                        config.MakeConnectionString(),
                        config.dbType,
                        schemeConfig.dbScheme),
                    useTransaction);
            }
            else
            {
                return DBContextLogger.CreateExternalDBContext(connection, transaction);
            }
        }
    }
}
