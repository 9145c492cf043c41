using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using System;
using System.Reflection;
using System.Configuration;
using System.IO;
using System.Collections;
using System.Linq;
using System.Text;
using System.Web;

namespace Nornenia.Utils
{
	/// <summary>
	/// Sets up log4net either from configuration files or from explicit levels. alreadyDone makes
	/// Configure and the public UseDefault act only once.
	/// </summary>
	public static class log4NetConfig
	{
		private const string log4netSection = "log4net";
		private const string norneniaSettingsName = "norneniaSettings";
		private const string log4NetConfigValue = "Log4NetConfigFile";

		private static readonly ILog log = LogManager.GetLogger("log4net-default-repository");


		private static bool alreadyDone = false;


		/// <summary>
		/// Sources are tried in order: the AppSettings key, then the Log4NetConfigFile entry of the
		/// "log4net" section, then the AppDomain config file itself. The first one that holds a
		/// log4net section wins. Failures in the first two are ignored. A failure in the last falls
		/// back to the debugger output and logs the exception.
		/// </summary>
		public static void Configure()
		{
			if (alreadyDone)
				return;

			try
			{
				//
				// Step 1: The user maybe specified an extra config file in the AppSettings
				//
				string log4NetConfigFile = ConfigurationManager.AppSettings.Get("Log4NetConfigFile");

				if (!string.IsNullOrEmpty(log4NetConfigFile))
				{
					// The setting is there. Check for the section and load it.
					if (Check4SectionAndLoad(log4NetConfigFile))
						return;
				}
			}
			catch (Exception)
			{
				//
				// This could happen because the ConfigurationManager cannot read the config file correctly
				// in case of an assembly in the GAC.
				//
				// Just proceed to the next step: Check the App.config file
			}

			try
			{
				// The values of the section may contain log4NetConfigFile=<path to config file> entry.
				Hashtable norneniaSettings = ConfigurationManager.GetSection("log4net") as Hashtable;
				// This applies only when the section handler yields a Hashtable; any other result
				// reads as null and is skipped.
				if (norneniaSettings != null && norneniaSettings.ContainsKey("Log4NetConfigFile"))
				{
					if (Check4SectionAndLoad(norneniaSettings["Log4NetConfigFile"] as string))
						return;
				}
			}
			catch (Exception)
			{
				// This could also happen because the ConfigurationManager cannot read the config file correctly
				// in case of an assembly in the GAC.
				//
				// Just proceed to the next step
			}


			try
			{
				//
				// Step 2: Check the App.config of the assembly
				//
				if (Check4SectionAndLoad(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile))
					return;
			}
			catch (Exception ex)
			{
				UseDefault(ex);
				return;
			}

			UseDefault();
		}


		/// <summary>
		/// alreadyDone is set before configuring, so later Configure calls return at once.
		/// </summary>
		public static void UseDefault()
		{
			if (alreadyDone)
				return;

			alreadyDone = true;
			UseDefault((Exception)null);
		}

		/// <summary>
		/// An empty configFile checks the running AppDomain's config. A missing file or any
		/// exception gives false. Section names are compared case-sensitively.
		/// </summary>
		private static bool Check4Section(string sectionName, string configFile)
		{
			try
			{
				if (string.IsNullOrEmpty(configFile))
				{
					// Default config file of the running AppDomain
					return (ConfigurationManager.GetSection(sectionName) != null);
				}
				else if (File.Exists(configFile))
				{
					// The config file is given.

					ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
					configMap.ExeConfigFilename = configFile;

					// Open the config file and get the list of all sections
					System.Configuration.Configuration customConfig = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
					foreach (object key in customConfig.Sections.Keys)
					{
						if (object.Equals(sectionName, key))
						{
							return true;
						}
					}

					return false;
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}


		private static void UseDefault(Exception ex)
		{
			// Set up a simple configuration that logs to the debugger.
			DebugAppender ca = new DebugAppender();
			ca.Layout = new PatternLayout("GlobalLog: %d [%t] %-5p %c [%x] - %m%n");
			ca.ActivateOptions();

			ICollection conf = BasicConfigurator.Configure(ca);

			if (ex == null)
			{
				log.Warn("No Log4Net config file defined. Using Default!");
			}
			else
			{
				log.Error("Logging setup failed. Using Default!", ex);
			}
		}

		/// <summary>
		/// Configures log4net with a rolling log file and a debug appender, using the supplied values for the
		/// directory of the log file and the logging levels for file and debug logging.
		/// A level of OFF leaves out the corresponding appender.
		/// </summary>
		/// <param name="logPath">directory in which the log file is created</param>
		/// <param name="levelFile">logging level of the log file</param>
		/// <param name="levelDebug">logging level of the debug output</param>
		public static void ConfigureForFileAndDebug(string logPath, LogLevel levelFile, LogLevel levelDebug)
		{
			// Root takes the more verbose of the two levels, and each appender's filter narrows it
			// again. Example: file WARN (3) and debug DEBUG (1) give root DEBUG, and the file
			// keeps WARN to FATAL. OFF is the highest value, so Min returns the other level unless
			// both are OFF.
			LogLevel level = (LogLevel)Math.Min((int)levelDebug, (int)levelFile);
			string assemblyName;
			try
			{
				// The name only ends up in an XML comment in the generated config. It is looked up
				// among loaded assemblies first, then in the exe beside this assembly. Any failure
				// falls back to a placeholder text.
				var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => String.Equals(a.GetName().Name, "Nornenia.Server", StringComparison.InvariantCultureIgnoreCase));
				if (assembly == null)
				{
					assemblyName = AssemblyName.GetAssemblyName(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"Nornenia.Server.exe")).FullName;
				}
				else
				{
					assemblyName = assembly.FullName;
				}
			}
			catch (Exception)
			{
				assemblyName = "Executing Code";
			}

			// {0} is the level, formatted by enum name, so LogLevel names must match log4net level
			// names. {1} is the directory and {2} is the label. Because these are AppendFormat
			// templates, any literal brace added here must be doubled.
			string templateAppenderFile =	@"	<!-- {2} -->
	<appender name=""RollingLogFileAppender"" type=""log4net.Appender.RollingFileAppender"">
		<!-- possibly need for security 
		<lockingModel type=""log4net.Appender.FileAppender+MinimalLock"" />		
		-->
		<filter type=""log4net.Filter.LevelRangeFilter"">
			<param name=""LevelMin"" value=""{0}"" />
			<param name=""LevelMax"" value=""FATAL"" />
		</filter>
		<file value=""{1}\Server.log"" />
		<appendToFile value=""true"" />
		<rollingStyle value=""Date"" />
		<datePattern value=""yyyyMMdd"" />
		<layout type=""log4net.Layout.PatternLayout"">
			<conversionPattern value=""%date [%thread] %-5level %logger in %class.%method %message%exception%newline"" />
		</layout>
	</appender>
";
			string templateAppenderDebug =	@"	<appender name=""DebugAppender"" type=""log4net.Appender.DebugAppender"">
		<layout type=""log4net.Layout.PatternLayout"">
			<conversionPattern value=""%date [%thread] %-5level %class.%method - %message%newline"" />
		</layout>
		<filter type=""log4net.Filter.LevelRangeFilter"">
			<param name=""LevelMin"" value=""{0}"" />
			<param name=""LevelMax"" value=""FATAL"" />
		</filter>
	</appender>
	<!--  debug goes to debugger -->
";
			string templateHeader =			@"<?xml version=""1.0"" encoding=""utf-8"" ?>
<log4net debug=""false"">";
			string templateRoot =			@"	<root>
		<level value=""{0}"" />
";
			string templateFooter =			@"	</root>
</log4net>";
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(templateHeader);
			if (levelFile != LogLevel.OFF)
			{
				// The path is HTML-encoded so that characters such as & or quotes cannot break the
				// XML attribute. The file is Server.log in that directory and rolls daily.
				sb.AppendFormat(templateAppenderFile, levelFile, HttpUtility.HtmlEncode(logPath), assemblyName);
			}
			if (levelDebug != LogLevel.OFF)
			{
				sb.AppendFormat(templateAppenderDebug, levelDebug);
			}
			// An appender-ref is written only for an appender emitted above, so every reference
			// has a definition.
			sb.AppendFormat(templateRoot, level);
			if (levelFile != LogLevel.OFF)
			{
				sb.AppendLine("\t\t<appender-ref ref=\"RollingLogFileAppender\"/>");
			}
			if (levelDebug != LogLevel.OFF)
			{
				sb.AppendLine("\t\t<appender-ref ref=\"DebugAppender\"/>");
			}
			sb.AppendLine(templateFooter);
			// This configures from memory, with no file watched. It does not set alreadyDone, so a
			// later Configure() still runs its lookup.
			XmlConfigurator.Configure(new MemoryStream(Encoding.UTF8.GetBytes(sb.ToString())));
		}

		private static bool Check4SectionAndLoad(string log4NetConfigFile)
		{
			if (string.IsNullOrEmpty(log4NetConfigFile))
			{
				return false;
			}

			// If the path is relative then make it absolut
			log4NetConfigFile = MakePathAbsolut(log4NetConfigFile, null);

			// Check for the Log4Net config section in the given file
			if (Check4Section(log4netSection, log4NetConfigFile))
			{
				// ConfigureAndWatch reloads the configuration when the file changes.
				ICollection repositories = XmlConfigurator.ConfigureAndWatch(new FileInfo(log4NetConfigFile));
				alreadyDone = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// %VAR% is expanded only when a % is present. A relative path is resolved against the
		/// directory of baseConfigFile, which defaults to the AppDomain config file. Example:
		/// "logs\log4net.config" with C:\App\app.exe.config gives C:\App\logs\log4net.config. Null
		/// or empty input is returned unchanged.
		/// </summary>
		private static string MakePathAbsolut(string configFile, string baseConfigFile)
		{
			// If its empty or already rooted, just return it.
			if (!string.IsNullOrEmpty(configFile))
			{
				if (configFile.Contains("%"))
				{
					configFile = Environment.ExpandEnvironmentVariables(configFile);
				}

				// If its not rooted (full path), we have to create a full path
				// using the windows base directory for applications
				if (!System.IO.Path.IsPathRooted(configFile))
				{
					if (string.IsNullOrEmpty(baseConfigFile))
					{
						// The config file of the current AppDomain
						baseConfigFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
					}

					configFile = Path.Combine(Path.GetDirectoryName(baseConfigFile), configFile);
					configFile = Path.GetFullPath(configFile);
				}
				return configFile;
			}
			else
			{
				return configFile;
			}
		}

		/// <summary>
		/// The logging level used by the application.
		/// </summary>
		public enum LogLevel
		{
			/// <summary>
			/// Messages providing detailed information
			/// </summary>
			DEBUG = 1,
			/// <summary>
			/// Messages providing general information on the current application state
			/// </summary>
			INFO = 2,
			/// <summary>
			/// Messages providing warnings which shouldn't stop the application (but can indicate a mild error e.g.)
			/// </summary>
			WARN = 3,
			/// <summary>
			/// Messages providing errors which can prevent the application from continuing (but will not cause an immediate crash)
			/// </summary>
			ERROR = 4,
			/// <summary>
			/// Turns off logging entirely
			/// </summary>
			OFF = 6
		}

	}
}
