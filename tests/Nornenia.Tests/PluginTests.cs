/*
 * Exercises the plugin classes end to end: turning a file on disk into a PluginFile, saving a
 * plugin with its files and then listing, updating and deleting it through PluginManager, and
 * loading a saved plugin so that its assembly is written out and its types can be created. xUnit
 * builds a new class instance for every test, so the field initializers give each test its own
 * schema from MariaDb.NewSchema and its own temp folder. Context returns a new PluginContext on
 * each read, bound to that schema, the host id and a Plugins subfolder. Tests read it once into a
 * local so that all their calls share one context.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Nornenia.Plugins;
using Xunit;

namespace Nornenia.Tests
{
    public class PluginTests
    {
        private readonly string schema = MariaDb.NewSchema();
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Each read builds a new object. The plugin folder lies under the per-test temp folder, so
        /// written plugin files never mix between tests.
        /// </summary>
        private PluginContext Context => new PluginContext(MariaDb.ConnectionString(schema), Id_System.Id_NorneniaPlugins.HostId, Path.Combine(dir, "Plugins"));

        [Fact]
        public void PluginFile_ReadsManagedAssemblyNameInOwnDomain()
        {
            // The assembly that holds DelayedFileSystemWatcher serves as a managed file that is
            // sure to exist on disk.
            string dll = typeof(Nornenia.Utils.DelayedFileSystemWatcher).Assembly.Location;
            var file = new PluginFile(new Plugin(Context), dll, FileType.Managed);
            Assert.Equal(typeof(Nornenia.Utils.DelayedFileSystemWatcher).Assembly.FullName, file.AssemblyFQN);
            Assert.Equal(File.ReadAllBytes(dll), file.FileContent);
        }

        [Fact]
        public void PluginFile_RenamesConfigToPluginNameAndRejectsBadXml()
        {
            string config = Path.Combine(dir, "app.config");
            File.WriteAllText(config, "<configuration><appSettings/></configuration>");
            var plugin = new Plugin(Context) { Name = "Sales" };

            // The test expects a Config file to take the plugin's Name plus ".xml" as its name,
            // for both FileName and AssemblyFQN.
            var file = new PluginFile(plugin, config, FileType.Config);
            Assert.Equal("Sales.xml", file.FileName);
            Assert.Equal("Sales.xml", file.AssemblyFQN);

            // An unclosed element. Assert.Throws<Exception> passes only if the thrown type is
            // exactly Exception, not a subclass.
            File.WriteAllText(config, "<configuration>");
            Assert.Throws<Exception>(() => new PluginFile(plugin, config, FileType.Config));
        }

        [Fact]
        public void SavedPlugin_IsListedWithItsFiles_UpdatedAndDeleted()
        {
            var context = Context;
            string config = Path.Combine(dir, "app.config");
            File.WriteAllText(config, "<configuration/>");
            using (var db = MariaDb.Connect(schema))
            {
                Assert.Empty(PluginManager.GetPlugins(db, context));
                // as the explorer saves a new row
                var plugin = new Plugin(context) { InternalID = "NorneniaPlugin0123456789abcdef", Name = "Sales", Active = true };
                plugin.Files.Add(new PluginFile(plugin, config, FileType.Config));
                // A first save is expected to give the plugin version 1, with ExecuteInAppDomain
                // left false.
                plugin.Save(db, context, null);

                Plugin stored = Assert.Single(PluginManager.GetPlugins(db, context).Values);
                Assert.Equal((plugin.ID, "NorneniaPlugin0123456789abcdef", "Sales", 1, true, false), (stored.ID, stored.InternalID, stored.Name, stored.Version, stored.Active, stored.ExecuteInAppDomain));
                PluginFile file = Assert.Single(stored.Files);
                Assert.Equal(("Sales.xml", FileType.Config), (file.FileName, file.FileType));
                Assert.Equal(File.ReadAllBytes(config), file.FileContent);
                // A context with host id 2 must list nothing, so plugins saved under one host id
                // are not seen by another.
                Assert.Empty(PluginManager.GetPlugins(db, new PluginContext(null, 2, dir)));

                stored.Active = false;
                stored.Save(db, context, null);
                // The second save of the same plugin is expected to raise Version from 1 to 2 and
                // keep its single file.
                stored = PluginManager.GetPluginsNoDbChange(db, context)[plugin.ID];
                Assert.Equal((2, false), (stored.Version, stored.Active));
                Assert.Single(stored.Files);

                stored.Delete(db, context);
                Assert.Empty(PluginManager.GetPlugins(db, context));
                // Delete must also remove the plugin's rows from the file table, not only the
                // plugin row.
                Assert.True(db.TableIsEmptyEx(null, PluginManager.PluginFileTable));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LoadedPlugin_WritesItsFilesAndCreatesItsTypes(bool executeInAppDomain)
        {
            var context = Context;
            // The name is ProbeFalse or ProbeTrue, so the two runs never emit two assemblies of
            // one name into the same process.
            string dll = EmitPluginAssembly("Probe" + executeInAppDomain);
            using (var db = MariaDb.Connect(schema))
            {
                PluginManager.GetPlugins(db, context);
                var plugin = new Plugin(context) { Name = "Probe", Active = true, ExecuteInAppDomain = executeInAppDomain };
                plugin.Files.Add(new PluginFile(plugin, dll, FileType.Managed));
                plugin.Save(db, context, null);

                Plugin stored = PluginManager.GetPluginsNoDbChange(db, context)[plugin.ID];
                stored.Load(db, null, context, false);
                // Load is expected to write each file into PluginDirectory under a folder named
                // Name_ID.
                Assert.True(File.Exists(Path.Combine(context.PluginDirectory, "Probe_" + plugin.ID, Path.GetFileName(dll))));
                string type = Assert.Single(stored.GetAvailableTypes(db, context, true, typeof(IDisposable)));
                Assert.StartsWith("Probe.Plugin, Probe" + executeInAppDomain, type);
                IDisposable instance = stored.GetObject<IDisposable>(type);
                instance.Dispose();
                // Probe.Plugin derives from MarshalByRefObject, so an instance made in a separate
                // AppDomain comes back as a transparent proxy, and a local one does not.
                Assert.Equal(executeInAppDomain, System.Runtime.Remoting.RemotingServices.IsTransparentProxy(instance));

                // a change in the watched folder restarts the plugin, Stop ends the watching
                var restarted = new System.Threading.ManualResetEventSlim();
                // OnAfterStop firing is taken as the sign that the watcher has stopped the plugin
                // to restart it.
                stored.OnAfterStop += (sender, e) => restarted.Set();
                stored.Watch = true;
                // Any new file in the plugin folder should trigger the restart. The wait below
                // allows up to ten seconds.
                File.WriteAllText(Path.Combine(stored.Path, "changed.txt"), "x");
                Assert.True(restarted.Wait(10000));
                stored.Stop();
                Assert.False(stored.Watch);
            }
        }

        /// <summary>Writes an assembly with one class Probe.Plugin : MarshalByRefObject, IDisposable.</summary>
        private string EmitPluginAssembly(string name)
        {
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, dir);
            var type = assembly.DefineDynamicModule(name, name + ".dll").DefineType("Probe.Plugin", TypeAttributes.Public | TypeAttributes.Class, typeof(MarshalByRefObject), new[] { typeof(IDisposable) });
            // An interface method implemented by name must be virtual. Final and NewSlot keep it
            // sealed in a slot of its own, or CreateType would reject the type.
            var dispose = type.DefineMethod("Dispose", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot, typeof(void), Type.EmptyTypes);
            dispose.GetILGenerator().Emit(OpCodes.Ret);
            // A public parameterless constructor lets GetObject create the type by name.
            type.DefineDefaultConstructor(MethodAttributes.Public);
            type.CreateType();
            // The file name must match the one given to DefineDynamicModule, and the builder's
            // directory puts it in dir.
            assembly.Save(name + ".dll");
            return Path.Combine(dir, name + ".dll");
        }
    }
}
