/*
 * Opens a window that lists the archive server host's plugins from the plugin database, with the
 * selected plugin's files shown below them. The connection string comes from the first argument or
 * the config's PluginDatabase, and the database type from DatabaseType, which defaults to ORACLE.
 * The explorer gets a newly opened connection through OnConnectionRequired whenever it asks for
 * one.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Nornenia.DB;
using Nornenia.Plugins;
using Nornenia.Plugins.Controls;

namespace Nornenia.Plugins.Example
{
	/// <summary>
	/// Shows the plugins of the archive server's host in the plugin database:
	/// <c>PluginExplorerExample.exe [connection string]</c>; without one, the config's PluginDatabase.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			string connectionString = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["PluginDatabase"];
			DatabaseType databaseType = DatabaseTypeExtension.DatabaseTypeFromString(ConfigurationManager.AppSettings["DatabaseType"] ?? "ORACLE");
			// The plugin files are written to a Plugins folder beside the executable.
			var context = new PluginContext(connectionString, Id_System.Id_NorneniaPlugins.HostId, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins"));

			var explorer = new PluginExplorer { Dock = DockStyle.Fill };
			var assemblyExplorer = new PluginAssemblyExplorer { Dock = DockStyle.Bottom };
			var form = new Form { Text = "Plugins", Width = 640, Height = 420 };
			form.Controls.Add(explorer);
			form.Controls.Add(assemblyExplorer);

			// the explorer disposes each connection it is handed
			explorer.OnConnectionRequired += (sender, e) =>
			{
				e.Connection = new DBAccess.NorneniaDBConnection(connectionString, databaseType);
				e.Connection.Open();
			};
			explorer.OnErrorOccured += (sender, e) =>
			{
				MessageBox.Show(e.Message + Environment.NewLine + e.InnerException?.Message, "Plugins", MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Handled = true;
			};
			// The explorer is initialized only once the form is shown, so the window is already
			// visible when the first connection is opened.
			form.Shown += (sender, e) => explorer.Initialize(context, assemblyExplorer);
			Application.Run(form);
		}
	}
}
