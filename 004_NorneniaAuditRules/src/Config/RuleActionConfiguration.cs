using System.Configuration;
using Nornenia.Config;

namespace Nornenia.Audit.Config
{
    /// <summary>
    /// 稽核規則動作設定: one action of a rule book, by the assembly-qualified name of its IRuleAction type.
    /// </summary>
    public class RuleActionConfiguration : ConfigurationElementForCollection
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

        [ConfigurationProperty("type", IsRequired = true)]
        public string Type
        {
            get { return (string)this["type"]; }
        }
    }

    public class RuleActionConfigurationCollection : ConfigurationElementCollection<RuleActionConfiguration>
    {
    }
}
