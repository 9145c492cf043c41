/*
 * Holds one retention rule's five attributes (column, command, default, mustBeFound, parameters)
 * as a configuration element, each falling back to an empty or zero value when the attribute is
 * missing. IsNullOrEmpty lets callers treat a missing element and one with no attribute set in the
 * same way.
 */
using System.ComponentModel;
using System.Configuration;
using Nornenia.Archive.Internal;

namespace Nornenia.Archive
{
    public partial class NorneniaConfigSection
    {
        /// <summary>
        /// A retention rule as the configuration stores it; Nornenia.Archive.RetentionDefinition
        /// converts it (FromConf/ToConf). Parameters are one string.
        /// </summary>
        public class RetentionDefinition : ConfigurationElement
        {
            [ConfigurationProperty("column", DefaultValue = "")]
            public string Column { get => (string)this["column"]; set => this["column"] = value; }

            [ConfigurationProperty("command", DefaultValue = "")]
            public string Command { get => (string)this["command"]; set => this["command"] = value; }

            /// <summary>
            /// The TypeConverter attribute decides how the attribute text becomes the int that the
            /// getter casts.
            /// </summary>
            [ConfigurationProperty("default", DefaultValue = 0)]
            [TypeConverter(typeof(IntOrZeroConverter))]
            public int Default { get => (int)this["default"]; set => this["default"] = value; }

            [ConfigurationProperty("mustBeFound", DefaultValue = false)]
            public bool MustBeFound { get => (bool)this["mustBeFound"]; set => this["mustBeFound"] = value; }

            [ConfigurationProperty("parameters", DefaultValue = "")]
            public string Parameters { get => (string)this["parameters"]; set => this["parameters"] = value; }

            public static bool IsNullOrEmpty(RetentionDefinition conf)
            {
                // A rule counts as empty only when every attribute still has its default; a null
                // and an empty string count alike. For example, mustBeFound="true" alone, or
                // default="5" alone, makes the result false.
                return conf == null || (string.IsNullOrEmpty(conf.Column) && string.IsNullOrEmpty(conf.Command) && conf.Default == 0
                    && !conf.MustBeFound && string.IsNullOrEmpty(conf.Parameters));
            }
        }
    }
}
