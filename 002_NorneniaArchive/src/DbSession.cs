using Nornenia.DB;

namespace Nornenia.Archive
{
    /// <summary>
    /// The database of one archive, for work that opens its own connection (a retention query).
    /// </summary>
    public class DbSession
    {
        private readonly string connectionString;
        private readonly DatabaseType typeOfDb;

        public DbSession(string connectionString, DatabaseType typeOfDb)
        {
            this.connectionString = connectionString;
            this.typeOfDb = typeOfDb;
        }

        /// <summary>
        /// A new connection to the archive's database; it opens on first use and the caller disposes it.
        /// </summary>
        public DBAccess.NorneniaDBConnection CreateDBConnection()
        {
            return new DBAccess.NorneniaDBConnection(this.connectionString, this.typeOfDb);
        }
    }
}
