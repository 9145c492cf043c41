using System;
using Nornenia.Archive.API;
using Nornenia.Archive;

namespace Nornenia.SAP
{
    /// <summary>
    /// Encapsulates Connects and Disconnects to NORNENIA.
    /// For each operation a new connect is made. So this
    /// class makes sure that there are no open connects left
    /// for idle web services.
    /// </summary>
    public class NorneniaClient
    {
        public const string DefaultUserName = "syscontentserver@ip";
        public readonly ArchiveClient norneniaClient;
        public readonly string norneniaUserName;


        public NorneniaArchiveAccess norneniaArchive;
        public PAUser norneniaUser;

        /// <summary>
        /// Create a client which will connect to NORNENIA during the first access
        /// </summary>
        public NorneniaClient(string configFile, string userName)
        {
            // A null or empty path loads the default configuration.
            if (string.IsNullOrEmpty(configFile))
            {
                this.norneniaClient = ArchiveClient.CreateFromConfig();
            }
            else
            {
                this.norneniaClient = ArchiveClient.CreateFromConfig(configFile);
            }

            // An empty user name falls back to DefaultUserName.
            if (String.IsNullOrEmpty(userName))
                this.norneniaUserName = DefaultUserName;
            else
                this.norneniaUserName = userName;
        }

        /// <summary>
        /// Create a client which will connect to NORNENIA during the first access
        /// </summary>
        public NorneniaClient(string userName = null)
            : this(null, userName)
        {
        }

        /// <summary>
        /// Null until NorneniaArchive has been read once.
        /// </summary>
        public PAUser NorneniaUser { get { return norneniaUser; } }

        /// <summary>
        /// Connects to NORNENIA on first access and keeps the connection.
        /// </summary>
        public NorneniaArchiveAccess NorneniaArchive
        {
            // Connects and looks up the configured user only once; later calls reuse both. This is
            // not locked, so two threads on a fresh instance may each connect.
            get
            {
                if (this.norneniaArchive == null)
                {
                    NorneniaArchiveAccess archive = norneniaClient.Connect();
                    // The user is resolved before either field is set, so a failed lookup leaves
                    // both fields null and the next access tries again.
                    PAUser user = archive.FindUserByName(norneniaUserName);

                    norneniaUser = user;
                    norneniaArchive = archive;
                }

                return norneniaArchive;
            }
        }

        /// <summary>
        /// Open connect to NORNENIA Archive
        /// you must close this connection in the finally part using the 
        /// returned object
        /// </summary>
        /// <returns>Open connection</returns>
        public INorneniaArchive Connect()
        {
            // Reads NorneniaArchive first, which connects and fills norneniaUser if needed, so norneniaUser is
            // set before it is passed on. The caller owns the returned connection and must close
            // it.
            return NorneniaArchive.Connect(norneniaUser, System.Environment.MachineName, 0);
        }

        public INorneniaArchive ConnectRaw()
        {
            return NorneniaArchive.ConnectRaw(norneniaUser, System.Environment.MachineName, 0);
        }

        /// <summary>
        /// Opens the connection for the given user instead of the configured one.
        /// </summary>
        public INorneniaArchive Connect(Nornenia.Archive.API.PAUser user)
        {
            return NorneniaArchive.Connect(user, Environment.MachineName, 0);
        }

        public INorneniaArchive ConnectRaw(Nornenia.Archive.API.PAUser user)
        {
            return NorneniaArchive.ConnectRaw(user, Environment.MachineName, 0);
        }
    }
}
