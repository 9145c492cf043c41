using System.Configuration;

namespace Nornenia.Config
{
    public class NameValueElement : ConfigurationElementForCollection
    {
        /// <summary>
        /// Required by the new() constraint so that CreateNewElement can build elements while
        /// reading configuration.
        /// </summary>
        public NameValueElement()
        {
        }

        public NameValueElement(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        /// <summary>
        /// Gets element key.
        /// </summary>
        /// <returns>The key of the element<see cref="object"/>.</returns>
        public override object GetElementKey()
        {
            // Name is the collection key, so names must be unique within one collection.
            return this.Name;
        }

        /// <summary>
        /// Override for the ToString method, to provide the name/value pair.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1}", this.Name, this.Value);
        }

        /// <summary>
        /// IsRequired makes configuration loading fail when the attribute is missing from the
        /// element.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("value", IsRequired = true)]
        public string Value
        {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }
    }
}
