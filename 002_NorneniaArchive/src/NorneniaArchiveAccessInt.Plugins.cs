/*
 * Loads, starts, stops and reloads the archive server's plugins, and rebuilds the cached archive
 * configuration that decides when a reload happens. _CreateConfigurationCache reads the
 * configuration under _Locker and replaces _Configuration. When the server is read-only, or the
 * configuration key changed, it calls _ClearPlugins. _ClearPlugins stops every plugin object,
 * drops myPluginContext and _PlugInInfoDict, and calls LoadPlugins again. LoadPlugins builds the
 * plugin context, fills _PlugInInfoDict through _LoadPluginsInternal (retrying once after a table
 * update) and starts each object. Plugin_OnStop and Plugin_OnStart stop and then recreate one
 * Plugin's objects, under the same writer lock that _ClearPlugins takes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Services;
using System.Xml.Xsl;
using log4net;
using Nornenia.Archive.API;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;
using Nornenia.Config;
using Nornenia.Plugins;

namespace Nornenia.Archive
{
   public sealed partial class NorneniaArchiveAccessInt : API.NorneniaArchiveAccessServer
   {
      #region NorneniaArchiveConnection
      /// <summary>
      /// Every client gets a connection
      /// </summary>
      public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
      {
         #region member

         /// <summary>
         /// AssemblyResolve handler that is attached only while _LoadPluginsInternal runs. It maps
         /// unsigned references to Nornenia.DB and Nornenia.Plugins onto the assemblies loaded by
         /// plain name. Any other reference is looked up as a DLL in the folder of the plugin
         /// currently being loaded. Returning null hands the request back to the runtime, which
         /// then reports the load failure if no other handler supplies the assembly.
         /// </summary>
         private static Assembly ResolvePluginAssembliesHandler(object sender, ResolveEventArgs args)
         {
            AssemblyName name = new AssemblyName(args.Name);

            var keyTok = name.GetPublicKeyToken();
            // A reference with no public key token is treated as unsigned, so only such references
            // to Nornenia.DB and Nornenia.Plugins are redirected to the assemblies loaded by name here;
            // signed references fall through.
            bool isNoKey = keyTok == null || keyTok.Length == 0;

            if (name.Name.Equals("Nornenia.DB", StringComparison.InvariantCultureIgnoreCase) && isNoKey)
            {
               return Assembly.Load("Nornenia.DB");
            }
            else if (name.Name.Equals("Nornenia.Plugins", StringComparison.InvariantCultureIgnoreCase) && isNoKey)
            {
               return Assembly.Load("Nornenia.Plugins");
            }
            else if (myPluginContext != null && !string.IsNullOrEmpty(myPluginContext.PluginDirectory))
            {
               // PluginFilesRelativePath is set per plugin inside the loading loop and reset in
               // its finally block. Resolution requested outside that loop therefore falls through
               // to null.
               if (!string.IsNullOrEmpty(PluginFilesRelativePath))
               {
                  // A rooted plugin path is used as is; a relative one is placed under the plugin
                  // directory. For example, a reference named Foo.Helpers with path
                  // C:\App\Plugins\Foo_7 probes C:\App\Plugins\Foo_7\Foo.Helpers.dll.
                  string path = Path.Combine(Path.IsPathRooted(PluginFilesRelativePath) ? PluginFilesRelativePath : Path.Combine(myPluginContext.PluginDirectory, PluginFilesRelativePath), name.Name + ".dll");
                  if (File.Exists(path))
                  {
                     return Assembly.LoadFrom(path);
                  }
               }
            }

            return null;
         }

         /// <summary>
         /// Internal loading of plugins. 
         /// </summary>
         static void _LoadPluginsInternal(NorneniaDBConnection dbc)
         {
            // Subscribed before any plugin is touched and removed in the finally block, so the
            // resolver is active only for the duration of this load.
            AppDomain.CurrentDomain.AssemblyResolve += ResolvePluginAssembliesHandler;
            try
            {
               FrameworkRuntime currentRuntime = PluginManager.GetCurrentRuntime();

               // Plugins are read without database changes; incompatible plugins are skipped, and
               // inactive ones are passed over without an entry.
               foreach (Plugin plugin in PluginManager.GetPluginsNoDbChange(dbc, myPluginContext).Values)
               {
                  c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("PlugIn {0} ({1}) {2} ({3})", plugin.Name, plugin.ID, plugin.Active, plugin.Runtime);
                  if (!plugin.IsRuntimeCompatible(currentRuntime))
                  {
                     c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("Skipping plugin {0} ({1}) {2} ({3}) because runtimedoes not match with our current runtime {4}", plugin.Name, plugin.ID, plugin.Active, plugin.Runtime, currentRuntime);
                     continue;
                  }
                  if (plugin.Active)
                  {
                     if (string.IsNullOrEmpty(plugin.Path))
                        plugin.Path = Path.Combine(myPluginContext.PluginDirectory, $"{plugin.Name}_{plugin.ID}");
                     // Published for ResolvePluginAssembliesHandler so that dependencies of this
                     // plugin are probed in its own folder.
                     PluginFilesRelativePath = plugin.Path;

                     PlugInInfo c = new PlugInInfo();
                     c.Plugin = plugin;
                     c.PlugInList = new List<API.IPlugIn>();

                     try
                     {
                        // First attempt loads without forcing creation. On any exception the same
                        // plugin is prepared again with forcePluginCreation true. If that second
                        // call also throws, the whole load is aborted through the outer catch.
                        PreparingPlugin(dbc, null, plugin, c, false);
                     }
                     catch (System.Exception ex)
                     {
                        c97b7c7fd22f323b66c62cfa0180ce662.Error($"Plugin[{plugin.Name}:{plugin.ID}] has to be updated first", ex);
                        PreparingPlugin(dbc, null, plugin, c, true);
                     }

                     // An empty object list is only reported; the plugin is still registered below
                     // with no objects to start.
                     if (c.PlugInList.Count == 0)
                     {
                        c97b7c7fd22f323b66c62cfa0180ce662.Error($"No PlugIn detected in {plugin.Name} Assembly. Maybe you have to install specific PlugIn Schema");
                     }

                     c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("Plugin[{0}:{1}]={2}", plugin.Name, plugin.ID, plugin.ConfigFile);
                     c.ConfigFile = plugin.ConfigFile;

                     // The main config file and the other plugin files are kept apart because
                     // IPlugIn2.Start receives both separately.
                     c.ConfigFileList = new List<string>();
                     foreach (PluginFile pf in plugin.OtherFilesOnly)
                     {
                        c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("Plugin[{0}:{1}]={2}", plugin.Name, plugin.ID, pf.FileFullname);
                        c.ConfigFileList.Add(pf.FileFullname);
                     }

                     plugin.Watch = true;

                     // Only reached after preparation succeeded, so the dictionary never holds a
                     // plugin that failed both attempts.
                     _PlugInInfoDict.Add(plugin.ID, c);
                  }
               }
            }
            catch (System.Exception ex)
            {
               throw new System.Exception("An Error occurred while parsing plugins: " + ex.Message, ex);
            }
            finally
            {
               PluginFilesRelativePath = null;
               AppDomain.CurrentDomain.AssemblyResolve -= ResolvePluginAssembliesHandler;
            }
         }

         /// <summary>
         /// Loads the plugin's assembly content through Plugin.Load and adds one instance to the
         /// PlugInInfo list for each available type implementing IPlugIn. The transaction may be
         /// null, as both callers in this code pass it. Exceptions are recorded with the plugin
         /// name and path and then rethrown unchanged, so the caller can decide whether to retry.
         /// </summary>
         private static void PreparingPlugin(NorneniaDBConnection dbc, IDbTransaction tra, Plugin currentPlugin, PlugInInfo plugin, bool forcePluginCreation)
         {
            try
            {
               currentPlugin.Load(dbc, tra, myPluginContext, forcePluginCreation);

               // get plugin type
               foreach (string ts in currentPlugin.GetAvailableTypes(dbc, myPluginContext, true, typeof(IPlugIn)))
               {
                  plugin.PlugInList.Add(currentPlugin.GetObject<IPlugIn>(ts));
               }
            }
            catch (System.Exception ex)
            {
               c97b7c7fd22f323b66c62cfa0180ce662.Warn($"Issue occured while loading plugin {currentPlugin.Name} on path {currentPlugin.Path}", ex);
               throw;
            }
         }

         /// <summary>
         /// Load Plugins
         /// </summary>
         static void LoadPlugins()
         {
            // In read-only mode nothing is loaded. Because _ClearPlugins calls this after
            // clearing, plugins then stay unloaded.
            if (_ReadOnly)
               return;

            // A non-null context means plugins are already loaded; only _ClearPlugins resets it to
            // null to allow a new load.
            if (myPluginContext == null)
            {
               string Path = "";
               try
               {
                  Path = MethodInfo.GetCurrentMethod().DeclaringType.Assembly.Location;
                  Path = System.IO.Path.GetDirectoryName(Path);
                  Path = Path.TrimEnd('\\');
                  // An assembly folder ending in bin is replaced by its parent, e.g. C:\App\bin
                  // becomes C:\App and then C:\App\Plugins.
                  if (Path.EndsWith("bin", StringComparison.InvariantCultureIgnoreCase) == true)
                  {
                     Path = Path.Substring(0, Path.Length - 4);
                  }
                  Path = System.IO.Path.Combine(Path, "Plugins");
                  c97b7c7fd22f323b66c62cfa0180ce662.Info($"Defining plugin directory {Path}");

                  myPluginContext = new PluginContext(_Configuration.GetConfigurationKey().SqlConnection, Id_System.Id_NorneniaPlugins.HostId, Path);

                  // A fresh dictionary is created before loading; the table-update retry below
                  // clears it so entries from the failed first pass are not added twice.
                  _PlugInInfoDict = new Dictionary<int, PlugInInfo>();

                  using (DBConnectionLogger dbconn = _Configuration.GetConfigurationKey().CreateDBConnectionLogger(Nornenia.DB.SetupType.Install, _Configuration.GetConfigurationKey()))
                  {
                     try
                     {
                        // If the first load fails, the plugin tables are updated through a context
                        // on the same connection and the load is run once more. A second failure
                        // propagates to the outer catch and is rethrown.
                        _LoadPluginsInternal(dbconn);
                     }
                     catch (Exception)
                     {
                        using (DBContextLogger dbctx = dbconn.CreateContextLogger())
                        {
                           PluginManager.UpdateTables(dbctx, myPluginContext);

                           _PlugInInfoDict.Clear();
                           _LoadPluginsInternal(dbconn);
                        }
                     }
                  }

                  // Objects are started only after every plugin has been loaded. IPlugIn2 objects
                  // also receive the config file and the list of other files; plain IPlugIn
                  // objects receive only the archive instance.
                  foreach (PlugInInfo pi in _PlugInInfoDict.Values)
                  {
                     foreach (IPlugIn pit in pi.PlugInList)
                     {
                        IPlugIn2 ipi = pit as IPlugIn2;
                        
                        if (ipi != null)
                        {
                           c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("StartingPlugIn2[{0}:{1}]",pi?.Plugin.Name, pi?.Plugin.ID);
                           ipi.Start(NorneniaArchiveAccessInt.Single, pi.ConfigFile, pi.ConfigFileList);
                        }
                        else
                        {
                           c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("StartingPlugIn[{0}:{1}]", pi?.Plugin.Name, pi?.Plugin.ID);
                           pit.Start(NorneniaArchiveAccessInt.Single);
                        }
                     }

                     // The handlers are named crosswise on purpose: the plugins are stopped before
                     // the Plugin stops, and their objects are recreated and started after it stops.
                     pi.Plugin.OnBeforeStop += Plugin_OnStop;
                     pi.Plugin.OnAfterStop += Plugin_OnStart;
                  }
               }
               catch (System.Exception ex)
               {
                  c97b7c7fd22f323b66c62cfa0180ce662.Error("Error in LoadPlugins for Path: " + Path, ex);
                  throw;
               }
            }
         }

         /// <summary>
         /// Gets the Plugin Info
         /// </summary>
         /// <returns>plugin info</returns>
         public List<string> GetLoadedPlugInInfo()
         {
            // Returns one entry per loaded plugin, or an empty list before any load or after
            // clearing.
            List<string> li = new List<string>();

            if (_PlugInInfoDict == null)
               return li;

            foreach (PlugInInfo pi in _PlugInInfoDict.Values)
            {
               // Format is Name:ID=type, using only the first object's assembly-qualified type
               // name, e.g. Foo:7=Foo.Main, Foo, ...; a plugin with no objects yields Foo:7=.
               li.Add($"{pi?.Plugin?.Name}:{pi?.Plugin?.ID}={pi?.PlugInList?.FirstOrDefault()?.GetType()?.AssemblyQualifiedName}");
            }

            return li;
         }

         #endregion

         #region PlugIn

         /// <summary>
         /// Stops any plugin, clears all references and loads the plugins again
         /// </summary>
         internal static void _ClearPlugins()
         {
            // The writer lock is held for the whole stop-and-reload, so Plugin_OnStop and
            // Plugin_OnStart, which take the same lock, cannot run against half-cleared state.
            c664e32a204b8ae4ecbf29ee282695256.AcquireWriterLock(caeb32ce2195ab099feaed5995f3a3e36);
            try
            {
               using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "StopPlugins"))
               {
                  if (NorneniaArchiveAccessInt.Single != null)
                  {
                     // Threading recovery is stopped before any plugin object is stopped.
                     NorneniaArchiveAccessInt.Single.StopThreadingRecovery();
                  }

                  if (_PlugInInfoDict != null)
                  {
                     foreach (PlugInInfo pi in _PlugInInfoDict.Values)
                     {
                        c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("StoppingPlugIn[{0}:{1}]", pi?.Plugin.Name, pi?.Plugin.ID);
                        // Each object is stopped before its Plugin, so that the objects are
                        // already stopped when the Plugin itself stops.
                        pi.PlugInList.ForEach(x =>
                        {
                           c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("StoppingPlugIn[{0}:{1}]", x?.GetType()?.GetCustomAttribute<PlugInAttribute>()?.PlugIn_GUID,x?.GetType()?.Name);
                           x.Stop();
                        });

                        // stop automatic restarts
                        pi.Plugin.Stop();
                     }
                  }

                  // Both are nulled before LoadPlugins is called, because LoadPlugins only builds
                  // a new context when myPluginContext is null.
                  myPluginContext = null;
                  _PlugInInfoDict = null;

                  LoadPlugins();
               }
            }
            finally
            {
               c664e32a204b8ae4ecbf29ee282695256.ReleaseWriterLock();
            }
         }

         /// <summary>
         /// Handler for Plugin.OnBeforeStop. It stops every object of the stopping plugin under the
         /// writer lock. A sender that is not a Plugin, or whose ID is not in _PlugInInfoDict, is
         /// ignored.
         /// </summary>
         static void Plugin_OnStop(object sender, EventArgs e)
         {
            c664e32a204b8ae4ecbf29ee282695256.AcquireWriterLock(caeb32ce2195ab099feaed5995f3a3e36);
            try
            {
               if (sender is Plugin plugin)
               {
                  if (!_PlugInInfoDict.TryGetValue(plugin.ID, out PlugInInfo ctx)) return;
                  ctx.PlugInList.ForEach(x => x.Stop());
               }
            }
            finally
            {
               c664e32a204b8ae4ecbf29ee282695256.ReleaseWriterLock();
            }
         }

         /// <summary>
         /// Handler for Plugin.OnAfterStop. It rebuilds the object list of the plugin from its
         /// available IPlugIn types on a new database connection and starts each object. An unknown
         /// plugin ID returns without change.
         /// </summary>
         static void Plugin_OnStart(object sender, EventArgs e)
         {
            c664e32a204b8ae4ecbf29ee282695256.AcquireWriterLock(caeb32ce2195ab099feaed5995f3a3e36);
            try
            {

               if (sender is Plugin plugin)
               {
                  if (!_PlugInInfoDict.TryGetValue(plugin.ID, out PlugInInfo ctx)) return;

                  // The old instances are dropped and new objects are created from the reloaded
                  // types, then started as LoadPlugins starts them.
                  ctx.PlugInList = new List<IPlugIn>();

                  using (NorneniaDBConnection dbc = _Configuration.GetConfigurationKey().CreateDBConnection())
                  {
                     foreach (string ts in plugin.GetAvailableTypes(dbc, myPluginContext, true, typeof(IPlugIn)))
                     {
                        ctx.PlugInList.Add(plugin.GetObject<IPlugIn>(ts));
                     }
                  }
                  foreach (IPlugIn pit in ctx.PlugInList)
                  {
                     if (pit is IPlugIn2 ipi)
                        ipi.Start(NorneniaArchiveAccessInt.Single, ctx.ConfigFile, ctx.ConfigFileList);
                     else
                        pit.Start(NorneniaArchiveAccessInt.Single);
                  }
               }
            }
            finally
            {
               c664e32a204b8ae4ecbf29ee282695256.ReleaseWriterLock();
            }
         }

         #endregion

         #region _CreateConfigurationCache

         /// <summary>
         /// Creates the archive configuration cache
         /// </summary>
         internal static void _CreateConfigurationCache(string cfgFilePath, bool loadPlugins, bool readOnly, bool trace, NorneniaDBConnection dbcSrc = null, IDbTransaction tra = null)
         {
            // Before anything is replaced, the current configuration key is captured, but only
            // when the active configuration has an entry in _HashCode. It is later compared with
            // the new key to decide whether plugins are reloaded.
            c97b7c7fd22f323b66c62cfa0180ce662.Info($"Enter _CreateConfigurationCache, config hash is {_Configuration?.ConfigHashCode}");

            using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "CreateConfigurationCache"))
            {
               ArchiveServerConfig.ConfigurationKey cfgKey = null;
               if (_Configuration != null)
               {
                  if (_Configuration._HashCode.ContainsKey((int) _Configuration._ActiveConfig))
                     cfgKey = _Configuration.GetConfigurationKey();
               }

               lock (_Locker)
               {
                  // Any previous loader is unloaded first, so a repeated call does not leave an
                  // older loader loaded alongside the new one.
                  if (_NorneniaConfigLoader != null)
                  {
                     _NorneniaConfigLoader.Unload();
                  }

                  // With loadPlugins the loader is created once, watched through LoadAndWatch and
                  // wired to _OnConfigChanged. Without it, a new loader is created on each call
                  // and loaded with Load, with no ConfigChanged handler. This flag only selects
                  // the loader path; plugins are reloaded solely through _ClearPlugins below.
                  if (loadPlugins)
                  {
                     if (_NorneniaConfigLoader == null)
                     {
                        _NorneniaConfigLoader = new NorneniaConfigLoader();
                        _NorneniaConfigLoader.ConfigChanged += _OnConfigChanged;
                     }

                     NorneniaConfigSection pcs = _NorneniaConfigLoader.LoadAndWatch(cfgFilePath);
                  }
                  else
                  {
                     _NorneniaConfigLoader = new NorneniaConfigLoader();
                     NorneniaConfigSection pcs = _NorneniaConfigLoader.Load(cfgFilePath);
                  }

                  // The configuration is built and validated before _Configuration is replaced, so
                  // a failure here leaves the previous configuration in place.
                  ArchiveServerConfig sessionConfiguration = _CreateConfiguration(cfgFilePath, trace, dbcSrc, tra);
                  ArchiveServerConfig.ConfigurationKey newKey = sessionConfiguration.GetConfigurationKey();
                  _Configuration = sessionConfiguration;

                  // _CreateConfigurationCache can be called several times. Maps must be cleared.
                  _XslTransformCache = new Dictionary<string, XslCompiledTransform>();

                  _Trace = trace;
                  // _ReadOnly is assigned before _ClearPlugins runs, because LoadPlugins checks it
                  // to decide whether plugins are loaded again.
                  _ReadOnly = readOnly;

                  if (_ReadOnly)
                  {
                     // In RO mode the plugins are stopped and not loaded again.
                     _ClearPlugins();
                  }
                  else if (newKey != null && !newKey.IsEqual(cfgKey))
                  {
                     // The configuration has changed, the plugins are reloaded.
                     _ClearPlugins();
                  }
               }
            }

            c97b7c7fd22f323b66c62cfa0180ce662.Info($"Leave _CreateConfigurationCache, config hash is {_Configuration?.ConfigHashCode}");
         }


         #endregion

         #region Helpers

         /// <summary>
         /// Loads the configuration section from loadPath, builds an ArchiveServerConfig from it
         /// and validates it. The optional connection and transaction are passed to validation as
         /// given.
         /// </summary>
         internal static ArchiveServerConfig _CreateConfiguration(string loadPath, bool trace, NorneniaDBConnection dbcSrc = null, IDbTransaction transaction = null)
         {
            using (NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "CreateConfiguration"))
            {
               NorneniaConfigLoader loader = new NorneniaConfigLoader();

               NorneniaConfigSection pcs = loader.Load(loadPath, false);

               // When the loader's resulting path equals the requested one, the section is taken
               // to come from the file; otherwise it is taken to come from the registry.
               if (loadPath == loader.FilePath)
               {
                  c97b7c7fd22f323b66c62cfa0180ce662.Info($"Loaded ArchiveConfigration from file {loader.FilePath}");
               }
               else
               {
                  c97b7c7fd22f323b66c62cfa0180ce662.Info($"Loaded ArchiveConfigration from registry {loader.FilePath}");
               }

               // A missing section raises FileNotFoundException when the paths differ, and
               // ConfigurationErrorsException when they match. An empty path is shown as a
               // placeholder text in the message.
               if (pcs == null)
               {
                  if (loadPath != loader.FilePath)
                  {
                     throw new FileNotFoundException($"Error Initialising NORNENIA due to: The configuration section '{NorneniaConfigSection.SectionName}' not found (neither on file {loader.FilePath} nor in the registry).", loader.FilePath);
                  }
                  else
                  {
                     throw new ConfigurationErrorsException($"Error Initialising NORNENIA due to: The configuration section '{NorneniaConfigSection.SectionName}' not found in the registry and the configuration given path '{(string.IsNullOrEmpty(loader.FilePath) ? "{Not given, but null or empty}" : loader.FilePath)}'.");
                  }
               }

               ArchiveServerConfig rcp = ArchiveServerConfig._Create(pcs, trace, c97b7c7fd22f323b66c62cfa0180ce662);
               _ValidateArchiveServerConfig(rcp, dbcSrc, transaction);
               return rcp;
            }
         }

         /// <summary>
         /// Save the configuration overriding the one stored in the file
         /// </summary>
         /// <param name="cfgFile_ArchiveServerFile">configuration of the NorneniaArchive file</param>
         /// <param name="cfgFile_NorneniaFile">configuration holding the NORNENIA configuration section</param>
         internal static void _SaveConfiguration(Configuration cfgFile_ArchiveServerFile, Configuration cfgFile_NorneniaFile)
         {
            // The cast yields null when the section is absent or of another type, and that null is
            // passed on to FixUpConfigFile.
            var pcs = cfgFile_NorneniaFile.Sections.Get(NorneniaConfigSection.SectionName) as NorneniaConfigSection;

            FixUpConfigFile(cfgFile_ArchiveServerFile, pcs);
         }

         #endregion
      }
      #endregion
   }
}
