using System;
using System.Runtime.Remoting;
using System.Threading;
using Nornenia.Archive;
using Nornenia.Audit.Rules;
using Nornenia.Config;

namespace Bravetra.Preisanpassung.Server.Access
{
    /// <summary>
    /// Starts the archive server: loads the archive configuration, publishes the server object at
    /// "NorneniaArchiveAccess" and opens the channels of the ArchiveSvSection. ArchiveClient also
    /// loads this type by name to run the server inside the client's process.
    /// </summary>
    public static class Startup
    {
        public static NorneniaArchiveAccess Server => NorneniaArchiveAccessInt.Single;

        /// <summary>
        /// Loads the "archive" section of <paramref name="configFile"/> (the exe's own .config when
        /// empty); with <paramref name="watchForChanges"/> a changed file is loaded again. The audit
        /// manager reads its "Nornenia.Audit" section from the same file.
        /// </summary>
        public static void Init(string configFile, bool watchForChanges)
        {
            if (!string.IsNullOrEmpty(configFile))
                Manager.LoadConfiguration(configFile);
            NorneniaArchiveAccessInt.ResetConfiguration(string.IsNullOrEmpty(configFile) ? null : configFile, watchForChanges);
        }

        /// <summary>
        /// Serves until Ctrl+C (or the process is ended).
        /// </summary>
        public static void Main(string[] args)
        {
            var configFile = args.Length > 0 ? args[0] : null;
            Init(configFile, true);
            RemotingServices.Marshal(NorneniaArchiveAccessInt.Single, "NorneniaArchiveAccess");
            var server = new ArchiveServer();
            foreach (var endpoint in server.Start(new NorneniaConfigLoader<ArchiveSvSection>().Load(configFile)))
                Console.WriteLine("Archive server listening on " + endpoint);
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
        }
    }
}
