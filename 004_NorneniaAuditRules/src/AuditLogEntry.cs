using System;

namespace Nornenia.Audit
{
    /// <summary>
    /// 稽核記錄資料實體: one audit record, queued by Manager and handed to the rule actions by Worker.
    /// </summary>
    public class AuditLogEntry
    {
        public long AuditId { get; set; }

        public DateTime LogDate { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// Where the entry comes from (the archive writes 4 for document and 3 for content events).
        /// </summary>
        public int Source { get; set; }

        /// <summary>
        /// The audited action; rule books match entries on it.
        /// </summary>
        public string Action { get; set; }

        public string ObjectId { get; set; }

        public string Description { get; set; }

        public object Content { get; set; }
    }
}
