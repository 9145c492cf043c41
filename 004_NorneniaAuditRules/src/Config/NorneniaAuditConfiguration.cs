using System.Configuration;

namespace Nornenia.Audit.Config
{
    /// <summary>
    /// 稽核系統設定: the "Nornenia.Audit" section of the host's configuration, e.g.
    /// &lt;Nornenia.Audit numberOfWorkerThreads="2" batchSize="50" flushTimer="30"&gt;&lt;ruleBooks&gt;
    /// &lt;add name="print" match="DocumentPrint"&gt;&lt;actions&gt;&lt;add name="db" type="..."/&gt;
    /// &lt;/actions&gt;&lt;/add&gt;&lt;/ruleBooks&gt;&lt;/Nornenia.Audit&gt;
    /// </summary>
    public class NorneniaAuditConfiguration : ConfigurationSection
    {
        public const string SectionName = "Nornenia.Audit";

        [ConfigurationProperty("numberOfWorkerThreads", DefaultValue = 1)]
        public int NumberOfWorkerThreads
        {
            get { return (int)this["numberOfWorkerThreads"]; }
        }

        /// <summary>
        /// Number of entries a worker thread hands on at once.
        /// </summary>
        [ConfigurationProperty("batchSize", DefaultValue = 50)]
        public int BatchSize
        {
            get { return (int)this["batchSize"]; }
        }

        /// <summary>
        /// Seconds between two flushes of a partial batch.
        /// </summary>
        [ConfigurationProperty("flushTimer", DefaultValue = 30)]
        public int FlushTimer
        {
            get { return (int)this["flushTimer"]; }
        }

        [ConfigurationProperty("ruleBooks")]
        public RuleBookConfigurationCollection RuleBooks
        {
            get { return (RuleBookConfigurationCollection)this["ruleBooks"]; }
        }
    }
}
