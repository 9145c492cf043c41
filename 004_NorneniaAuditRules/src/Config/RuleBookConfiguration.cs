using System.Configuration;
using Nornenia.Config;

namespace Nornenia.Audit.Config
{
    /// <summary>
    /// 稽核規則: the entries it matches and the actions that handle them, in their order.
    /// </summary>
    public class RuleBookConfiguration : ConfigurationElementForCollection
    {
        public override object GetElementKey()
        {
            return this.Name;
        }

        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        /// <summary>
        /// 自定義規則觸發條件: comma-separated entry actions this book handles; empty for every entry.
        /// </summary>
        [ConfigurationProperty("match", DefaultValue = "")]
        public string Match
        {
            get { return (string)this["match"]; }
        }

        [ConfigurationProperty("actions")]
        public RuleActionConfigurationCollection Actions
        {
            get { return (RuleActionConfigurationCollection)this["actions"]; }
        }
    }

    public class RuleBookConfigurationCollection : ConfigurationElementCollection<RuleBookConfiguration>
    {
    }
}
