using System;
using System.Collections.Generic;
using System.Data;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive.API
{
    /// <summary>
    /// Base of the archive server object that ArchiveServer publishes as "NorneniaArchiveAccess".
    /// </summary>
    public abstract class NorneniaArchiveAccessServer : NorneniaArchiveAccess
    {
        public enum SessionEventType
        {
            Connect,
            SET,
        }

        /// <summary>
        /// Stops background recovery before the plugins stop; this server runs no recovery thread.
        /// </summary>
        public virtual void StopThreadingRecovery()
        {
        }
    }

    /// <summary>
    /// A plugin object that the server starts after loading the plugins of its database.
    /// </summary>
    public interface IPlugIn
    {
        void Start(NorneniaArchiveAccessInt server);
        void Stop();
    }

    /// <summary>
    /// A plugin that also gets its configuration file and its other files.
    /// </summary>
    public interface IPlugIn2 : IPlugIn
    {
        void Start(NorneniaArchiveAccessInt server, string configFile, List<string> otherFiles);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PlugInAttribute : Attribute
    {
        public string PlugIn_GUID { get; set; }
    }

    /// <summary>
    /// A database connection and its transaction, as one unit of work uses them.
    /// </summary>
    public class TransactionContext
    {
        public NorneniaDBConnection DBConnection;
        public IDbTransaction Transaction;
    }
}

namespace Nornenia.Archive
{
    /// <summary>
    /// A plugin refused the session of a user on a machine.
    /// </summary>
    [Serializable]
    public class NorneniaConnectionRefused : NorneniaException
    {
        public NorneniaConnectionRefused(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public NorneniaConnectionRefused(object thrower, string userName, string machine)
            : base(thrower, $"The connection of user '{userName}' from '{machine}' was refused.")
        {
        }
    }
}
