using System;
using System.IO;
using Nornenia.Plugins;
using Xunit;

namespace Nornenia.Tests
{
    public class PluginTests
    {
        private static readonly PluginContext Context = new PluginContext(null, Id_System.Id_NorneniaPlugins.HostId, Path.GetTempPath());

        [Fact]
        public void PluginFile_ReadsManagedAssemblyNameInOwnDomain()
        {
            string dll = typeof(Nornenia.Utils.DelayedFileSystemWatcher).Assembly.Location;
            var file = new PluginFile(new Plugin(Context), dll, FileType.Managed);
            Assert.Equal(typeof(Nornenia.Utils.DelayedFileSystemWatcher).Assembly.FullName, file.AssemblyFQN);
            Assert.Equal(File.ReadAllBytes(dll), file.FileContent);
        }

        [Fact]
        public void PluginFile_RenamesConfigToPluginNameAndRejectsBadXml()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string config = Path.Combine(dir, "app.config");
            File.WriteAllText(config, "<configuration><appSettings/></configuration>");
            var plugin = new Plugin(Context) { Name = "Sales" };

            var file = new PluginFile(plugin, config, FileType.Config);
            Assert.Equal("Sales.xml", file.FileName);
            Assert.Equal("Sales.xml", file.AssemblyFQN);

            File.WriteAllText(config, "<configuration>");
            Assert.Throws<Exception>(() => new PluginFile(plugin, config, FileType.Config));
            Directory.Delete(dir, true);
        }
    }
}
