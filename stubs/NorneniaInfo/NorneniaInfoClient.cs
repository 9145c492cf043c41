// Stand-in for the client of the NorneniaInfo server, another server that can take over the check-out
// and check-in of documents and hears of each one. That server can't be had here: this client takes
// over nothing (the archive checks documents out and in itself) and only logs the notifications.
using log4net;

namespace Nornenia.Archive
{
    internal sealed class NorneniaInfoClient
    {
        static readonly ILog s_log = LogManager.GetLogger(typeof(NorneniaInfoClient));

        public bool NorneniaInfoHandlesCheckOut(NorneniaArchiveAccessInt.NorneniaArchiveConnection session, NorneniaArchiveAccessInt.NorneniaArchiveConnection.ArchiveContext handler, EID eid) => false;
        public bool NorneniaInfoHandlesCheckIn(NorneniaArchiveAccessInt.NorneniaArchiveConnection session, NorneniaArchiveAccessInt.NorneniaArchiveConnection.ArchiveContext handler, EID eid) => false;
        public void NorneniaInfoNotifyCheckOut(NorneniaArchiveAccessInt.NorneniaArchiveConnection session, NorneniaArchiveAccessInt.NorneniaArchiveConnection.ArchiveContext handler, EID eid) => s_log.DebugFormat("check-out of {0}", eid);
        public void NorneniaInfoNotifyCheckIn(NorneniaArchiveAccessInt.NorneniaArchiveConnection session, NorneniaArchiveAccessInt.NorneniaArchiveConnection.ArchiveContext handler, EID eid) => s_log.DebugFormat("check-in of {0}", eid);
        public void AbortDocumentUpdateSession(NorneniaArchiveAccessInt.NorneniaArchiveConnection session, EID eid) => s_log.DebugFormat("update session of {0} ended", eid);
    }
}
