using System;
using System.Reflection;

namespace Nornenia.Config
{
    /// <summary>
    /// Represents attribute that defines the configuration section name
    /// for a specific object.
    /// </summary>
    /// <example>
    /// This section shows how to create a configuration section.
    /// This is the configuration section class and it will find the configuration
    /// data with the following section name: "fileAppender".
    /// <code lang="c#">
    /// [NorneniaConfigSectionName("fileAppender")]
    /// public class FileAppenderConfigurationHandler : NorneniaConfigSectionBase
    /// {
    ///     private FileAppenderConfigurationElementCollection files;
    /// 
    ///     [ConfigurationProperty("files", IsDefaultCollection=false)]
    ///     public FileAppenderConfigurationElementCollection Files
    ///     {
    ///         get { return this.files; }
    ///     }
    /// }
    /// </code>
    /// 
    /// In the following code to retireve the configuration section you can use any means
    /// of configuration access.
    /// 
    /// <code lang="c#">
    /// private FileAppenderConfigurationHandler(string message) : base(message)
    /// {
    ///     this.messageQueueConfigurationHandler = (FileAppenderConfigurationHandler)ConfigurationManager.GetSection(FileAppenderConfigurationHandler.SectionName);
    /// </code>
    /// </example>
    public class NorneniaConfigSectionName : Attribute
    {
        private string sectionName;

        public NorneniaConfigSectionName(string sectionName)
        {
            this.sectionName = sectionName;
        }

        public string SectionName
        {
            get { return this.sectionName; }
            set { this.sectionName = value; }
        }

        /// <summary>
        /// Without the attribute, the simple class name is used, e.g. FooSection gives
        /// "FooSection". The lookup includes inherited attributes, so a derived class takes its
        /// base's name unless it declares its own.
        /// </summary>
        public static string GetSectionNameForClass(Type type)
        {
            var atts = type.GetCustomAttribute(typeof (NorneniaConfigSectionName)) as NorneniaConfigSectionName;
            if (atts != null)
            {
                return atts.SectionName;
            }
            return type.Name;
        }
    }
}
