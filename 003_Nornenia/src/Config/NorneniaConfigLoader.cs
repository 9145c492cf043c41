using System;
using System.Linq;
using System.Text;
using System.Configuration;
using log4net;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
using System.Runtime.Serialization.Json;
using System.Reflection;

namespace Nornenia.Config
{
    /// <summary>
    /// Loads one configuration section of type ConfigSection, whose name comes from
    /// NorneniaConfigSectionName for that type. It optionally follows the section's ExternalFile,
    /// watches the resulting file and raises ConfigChanged when it changes.
    /// </summary>
    public class NorneniaConfigLoader<ConfigSection> where ConfigSection : NorneniaConfigSectionBase, new()
    {
        public delegate void ConfigChangedEvt();
        public event ConfigChangedEvt ConfigChanged;
        FileSystemWatcher fileWatcher;
        string filePath = null;
        Configuration config;
        
        /// <summary>
        /// A static field of a generic class exists once per closed type, so this switch affects
        /// every loader of the same ConfigSection type, not just one instance.
        /// </summary>
        static bool DisableConfigFileChangeEvt = false;

        public static void DisableConfigFileChangeEvents()
        {
            DisableConfigFileChangeEvt = true;
        }

        public static void EnableConfigFileChangeEvents()
        {
            DisableConfigFileChangeEvt = false;
        }
        string appSettingsJsonPath = null;
        readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Default constructor. AppSettingsJsonPath is not set, so a .json file
        /// passed to Load() is not searched for a configuration file path.
        /// </summary>
        public NorneniaConfigLoader()
        {
        }

        /// <summary>
        /// If you want to specify a different "appsettings.json" path,
        /// use this constructor. In this case, Load(configFile) should be called after 
        /// constructing this object.
        /// </summary>
        /// <param name="appSettingsJsonPath">Path to appsettings.json</param>
        public NorneniaConfigLoader(string appSettingsJsonPath)
        {
            AppSettingsJsonPath = appSettingsJsonPath;
        }

        public string AppSettingsJsonPath
        {
            get { return appSettingsJsonPath; }
            private set { appSettingsJsonPath = value; }
        }

        #region Static
        /// <summary>
        /// Read System configuration from a file.
        /// </summary>
        /// <param name="configFile"></param>
        /// <returns></returns>
        public static ConfigSection LoadFromFile(string configFile)
        {
            NorneniaConfigLoader<ConfigSection> configLoader = new NorneniaConfigLoader<ConfigSection>() ;
            ConfigSection section = configLoader.Load(configFile);
            // The section is read back through NorneniaSection rather than taken from Load's result. If
            // Load followed an ExternalFile, config now refers to that file, so this reads the
            // section from it.
            ConfigSection norneniaSection = configLoader.NorneniaSection;
            if(norneniaSection == null)
            {
                string expectedSectionName = NorneniaConfigSectionName.GetSectionNameForClass(typeof(ConfigSection));
                throw new ArgumentException($"File {configFile} has "
                    + $"no section {expectedSectionName}", "configFile");
            }
            return norneniaSection;
        }

        public ConfigSection Load(string configFile)
        {
            return Load(configFile, false);
        }
        
        public ConfigSection Load(string configFile, bool addIfNotFound)
        {
            return Load(configFile, addIfNotFound, false);
        }

        public ConfigSection LoadAndWatch(string configFile)
        {
            return Load(configFile, false, true);
        }

        public ConfigSection LoadAndWatch(string configFile, bool addIfNotFound)
        {
            return Load(configFile, addIfNotFound, true);
        }

        static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            AssemblyName requestedAssembly = new AssemblyName(args.Name);

            byte[] requestedToken = requestedAssembly.GetPublicKeyToken();
            bool noRequestedToken = ((requestedToken == null) || (requestedToken.Length == 0));

            // A request for this assembly without a public key token is answered by loading it by
            // simple name. Returning null leaves every other request to the default resolution.
            if (string.Equals(requestedAssembly.Name, "System.Data.OracleClient", StringComparison.InvariantCultureIgnoreCase)
                && noRequestedToken)
            {
                return Assembly.Load("System.Data.OracleClient");
            }

            if (string.Equals(requestedAssembly.Name, "Oracle.ManagedDataAccess", StringComparison.InvariantCultureIgnoreCase)
                      && noRequestedToken)
            {
                return Assembly.Load("Oracle.ManagedDataAccess");
            }

            return null;
        }

        /// <summary>
        /// Makes configFile path absolut using the directory path of baseConfigFile path
        /// as the starting point. If baseConfigFile is null, current configuration file is 
        /// used.
        /// If configFile contains character '%' then  expands the specified environment variables
        /// that are store in the string and replaces them with their defined values., for example, 
        /// %ENVPATH%\mysubdir\ 
        /// </summary>
        /// <param name="configFile">Configuration filepath relative to the current file path of executing
        /// program or absolute file path.
        /// </param>
        /// <param name="baseConfigFile">Assume configFile is relative to this file.</param>
        /// <returns>Absolute path of configFile.
        ///     If a relative path is given, it is assumed to be relative to
        ///     the base file/configuration file.
        /// </returns>
        /// 
        public static string MakePathAbsolut(string configFile, string baseConfigFile)
        {
            // configFile can be a absolute or relative path.
            // If a relative path is given, it is assumed to be relative to
            // the base file.
            if (!string.IsNullOrEmpty(configFile))
            {
                if (configFile.Contains("%"))
                {
                    // Variables that are not defined are left in the text as they are, for example
                    // %UNSET%\x stays unchanged.
                    configFile = System.Environment.ExpandEnvironmentVariables(configFile);
                }
                if (!Path.IsPathRooted(configFile))
                {
                    if (string.IsNullOrEmpty(baseConfigFile))
                    {
                        // Without a base file, relative paths start from the directory of the
                        // application's own .config file.
                        baseConfigFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                    }
                    configFile =
                        Path.Combine(Path.GetDirectoryName(baseConfigFile), configFile);
                    // GetFullPath collapses ".." segments. With base C:\svc\app.config and
                    // configFile ..\cfg\nornenia.config, the result is C:\cfg\nornenia.config.
                    configFile = Path.GetFullPath(configFile);
                }
                return configFile;
            }
            // A null or empty configFile is returned unchanged.
            return configFile;
        }

        #endregion

        #region Private

        string onJsonReadGetConfigValue(string filePath, string key)
        {
            try
            {
                string fileContent = System.IO.File.ReadAllText(filePath);
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(fileContent)))
                {
                    var quotas = new System.Xml.XmlDictionaryReaderQuotas();
                    var jsonReader = JsonReaderWriterFactory.CreateJsonReader(stream, quotas);
                    var xml = new XmlDocument();
                    xml.Load(jsonReader);
                    // DataContract's JSON reader exposes the top-level object as element "root",
                    // so key is an XPath below it. A nested key is written as "a/b". A missing key
                    // yields null.
                    string val = xml.SelectSingleNode($"root/{key}")?.InnerText;
                    return val;
                }

            }
            catch (Exception ex)
            {
                // Any read or parse failure is logged and turned into null, which leaves
                // configFile unchanged in Load.
                logger?.Warn($"Reading config from json file {filePath} {key} failed", ex);
                return null;
            }
        }

        /// <summary>
        /// Load a config file.
        /// If there is no section with the name ConfigSection.NorneniaSectionName, a new section is created if addIfNotFound is true.
        /// addIfNotFound is useful to add a new section given that its type ConfigSection name derived from [NorneniaSectionNameAttribute].
        /// If addIfNotFound is false and no section found, a new instance of ConfigSection is not created and null is returned. 
        /// </summary>
        /// <param name="configFile">Config file that has a section with name ConfigSection.NorneniaSectionName. If the
        /// section names an external file, that file is loaded instead.
        /// </param>
        /// <param name="addIfNotFound">If true, create a new section with the name ConfigSection.NorneniaSectionName.</param>
        /// <param name="flwatchConfigFile">If true, watch the file for any changes.</param>
        /// <returns> The loaded section, or null if there is no ConfigSection.NorneniaSectionName in the file and addIfNotFound is false.
        /// </returns>
        ConfigSection Load(string configFile, bool addIfNotFound, bool flwatchConfigFile)
        {
            // GetHashCode tags each log line with this loader instance, so interleaved loads can
            // be told apart.
            logger?.Info($"{GetHashCode()} 1.Load configFile={configFile} addIfNotFound={addIfNotFound} flwatchConfigFile={flwatchConfigFile}");

            if (!string.IsNullOrEmpty(configFile))
            {
                // The JSON lookup happens only when AppSettingsJsonPath was given to the
                // constructor and the file name ends in .json, compared case-insensitively.
                if (!string.IsNullOrEmpty(AppSettingsJsonPath) &&
                    configFile.EndsWith(".json", StringComparison.InvariantCultureIgnoreCase))
                {
                    string filepath = onJsonReadGetConfigValue(configFile, AppSettingsJsonPath);
                    if (!string.IsNullOrEmpty(filepath))
                    {
                        if (!Path.IsPathRooted(filepath))
                        {
                            // A relative path read from JSON is resolved against the JSON file's
                            // directory, not the application configuration file.
                            filepath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(configFile), filepath));
                        }
                        logger?.Info($"{GetHashCode()} Using os from {configFile} = {filepath}");
                        configFile = filepath;
                    }
                }
            }

            // Both fields are reset before opening, so a failed load leaves Loaded false instead
            // of keeping the previous file.
            this.filePath = configFile;
            this.config = null;
            // The handler is attached only while the file is opened, and the finally block
            // detaches it even when opening throws. A nested Load for an external file attaches
            // and detaches its own copy.
            AppDomain.CurrentDomain.AssemblyResolve += new
                   ResolveEventHandler(AssemblyResolve);
            try
            {
                if (!string.IsNullOrEmpty(configFile))
                {
                    configFile = MakePathAbsolut(configFile, null);

                    ExeConfigurationFileMap configMap;
                    configMap = new ExeConfigurationFileMap();
                    configMap.ExeConfigFilename = configFile;

                    // Up to 5 attempts with a 100 ms pause after each locked failure, so about 500
                    // ms of waiting before giving up.
                    this.config = lockedOperation(() =>
                        ConfigurationManager.OpenMappedExeConfiguration(configMap,
                            ConfigurationUserLevel.None), 5, 100);
                }
                else
                {
                    // there is no file specified, use application default 
                    // config    
                    // For .NetCore -- the OpenExeConfiguration("") seems to 
                    // returns valid config, otherwise OpenExeConfiguration(null) 
                    // is contains no config in .NetCore.
                    this.config = lockedOperation(() =>
                        ConfigurationManager.OpenExeConfiguration(""), 5, 100);
                }

                // This is a direct cast, so a section registered under this name with a different
                // type throws InvalidCastException instead of yielding null.
                ConfigSection section =
                    (ConfigSection)this.config.GetSection(GetSectionName());

                if (section == null)
                {
                    if (addIfNotFound)
                    {
                        section = new ConfigSection();
                        config.Sections.Add(GetSectionName(), section);
                    }
                }
                else
                {

                    /************************************************************************************
                    The .config file corresponding to the Configuration object which has no section can 
                    be determined from Configuration.FilePath.
                    This works for the Configuration object returned from OpenExeConfiguration()
                    since FilePath corresponds to the actual "{application executable file}.config" file.
                    But in case of OpenMappedExeConfiguration, we need to get filepath from section.ElementInformation.Source.
                    This returns a report of everything known about this configuration element,
                    including the XML file from which the section was read, 
                    the schema file that governs the element, and the locking status.
                    **************************************************************************/
                    if (string.IsNullOrEmpty(configFile))
                    {
                        // With no file given, the file the section came from becomes the base for
                        // resolving a relative ExternalFile.
                        configFile = section.ElementInformation.Source;
                    }
                    if (!string.IsNullOrEmpty(section.ExternalFile))
                    {
                        string extenalFile = MakePathAbsolut(section.ExternalFile, configFile);
                        return Load(extenalFile, addIfNotFound, flwatchConfigFile);
                    }
                }
                // From here filePath holds the file actually opened, which is what the watcher and
                // the Save log use.
                this.filePath = config.FilePath;

                //Invoke a delegate everytime something in the xml config file is changed.
                // It will reload the updated file.
                if (flwatchConfigFile)
                {
                    watchConfigFileForChanges();
                }
                else
                {
                    unwatchConfigFile();
                }
                NorneniaConfigSectionBase norneniaBaseSection = section as NorneniaConfigSectionBase;

                if(norneniaBaseSection != null)
                {
                    logger?.Info($"{GetHashCode()} Loaded configFile={configFile} hash={norneniaBaseSection.GetConfigHash()}");
                }
                else
                {

                    logger?.Info($"{GetHashCode()} Loaded configFile={configFile}");
                }

                return section;

            }
            catch (Exception ex)
            {
                logger?.Error($"{GetHashCode()} Failed to load configFile={configFile} Ex:{ex.Message}", ex);
                throw;
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= new
                   ResolveEventHandler(AssemblyResolve);
            }
        }

        private Configuration lockedOperation(
            Func<Configuration> operation, 
            int maxAttempts, 
            int msSleepTime)
        {
            int attempts = 0;
            // Only file-in-use failures are retried. Any other exception propagates on the first
            // attempt. With maxAttempts of 0, the operation is never called and the exception
            // below is thrown.
            while (attempts < maxAttempts)
            {
                try
                {
                    attempts++;
                    return operation();
                }
                catch(Exception cfgex) when (isFileInUse(cfgex))
                {
                    Thread.Sleep(msSleepTime);
                }
            }
            throw new Exception($"Operation can not be complete in {maxAttempts} attempts");
        }

        internal static bool isFileInUse(Exception ex)
        {
            // HRESULT=0x80070020 A specified file is currently locked.
            // https://learn.microsoft.com/en-us/windows/win32/debug/system-error-codes--0-499-
            IOException ioException = ex as IOException;
            if(ioException == null)
            {
                // Configuration errors usually wrap the I/O failure, so the innermost exception is
                // checked when the outer one is not an IOException.
                ioException = ex.GetBaseException() as IOException;
            }
            if(ioException != null)
            {
                // 0x80070020 exceeds int.MaxValue, so it needs an unchecked cast to compare with
                // the signed HResult.
                return ioException.HResult == unchecked((int)(0x80070020)) ||
                    ioException.HResult == 20;
            }
            return false;
        }

        public void Save()
        {
            if (config != null)
            {
                // The section's Clean runs before every save, and it is skipped when the section
                // is absent.
                cleanBeforeSave();
                logger?.Info($"{GetHashCode()} Saving configFile={filePath}");
                config.Save();
            }
            else
            {
                logger?.Info($"{GetHashCode()} There is no config in memory to Save.");
            }
        }

        public void Unload()
        {
            logger?.Info($"{GetHashCode()} Unloading configFile={filePath}");
            if (fileWatcher != null)
            {
                fileWatcher.EnableRaisingEvents = false;
                fileWatcher = null;
            }
            config = null;
        }

        public bool Loaded
        {
            get { return config != null; }
        }

        public string FilePath
        {
            get { return filePath; }
        }

        public Configuration Config
        {
            get { return config; }
        }

        /// <summary>
        /// This needs a prior successful Load, since config is dereferenced. It adds the section
        /// only when it is missing.
        /// </summary>
        public void CreateSection()
        {
            if (NorneniaSection == null)
            {
                config.Sections.Add(GetSectionName(), new ConfigSection());
            }
        }

        public ConfigSection NorneniaSection
        {
            // This needs a prior successful Load. It returns null when the section is missing or
            // has another type.
            get { return config.GetSection(GetSectionName()) as ConfigSection; }
        }

        public string GetSectionName()
        {
            return NorneniaConfigSectionName.GetSectionNameForClass(typeof(ConfigSection));
        }

        #endregion

        #region Events
        private void cleanBeforeSave()
        {
            ConfigSection norneniaSection = NorneniaSection;
            if(norneniaSection != null)
            {
                norneniaSection.Clean();
            }
        }


        void onConfigChanged(object source, FileSystemEventArgs args)
        {
            // The event is raised only when someone subscribes and the static switch is off. It
            // runs on the watcher's thread, and a single save can raise several events.
            if (ConfigChanged != null && !DisableConfigFileChangeEvt)
            {
                logger?.Info($"{GetHashCode()} filePath={filePath} Invoking config change event for event type {args.ChangeType}");
                ConfigChanged();
            }
            else
            {
                logger?.Info($"{GetHashCode()} filePath={filePath} NOT Invoking config change event for event type {args.ChangeType}");
            }
        }

        void unwatchConfigFile()
        {
            if (fileWatcher != null)
            {
                fileWatcher.EnableRaisingEvents = false;
                fileWatcher.Dispose();
                logger?.Info($"Disabed filechange watcher for {filePath}");
            }
        }

        void watchConfigFileForChanges()
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                FileInfo fileInfo = new FileInfo(filePath);
                // Any earlier watcher is disposed first, so only one watcher per loader raises
                // events.
                unwatchConfigFile();
                fileWatcher = new FileSystemWatcher();
                // The watcher covers the directory filtered to the file name, so recreating or
                // renaming the file back is still reported.
                fileWatcher.Path = fileInfo.DirectoryName;
                fileWatcher.Filter = fileInfo.Name;
                // LastWrite reports content changes, and FileName reports creation, deletion and
                // renaming of the file.
                fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.CreationTime;
                fileWatcher.Changed += onConfigChanged;
                fileWatcher.Created += onConfigChanged;
                fileWatcher.Deleted += onConfigChanged;
                fileWatcher.Renamed += onConfigChanged;

                fileWatcher.EnableRaisingEvents = true;
                logger?.Info($"{GetHashCode()} Added filechange watcher for {filePath}.");
            }
        }

        #endregion
    }
}
