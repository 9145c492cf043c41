using System.Windows.Forms;

namespace Nornenia.Plugins.Controls
{
	/// <summary>
	/// Lists the files of the plugin that the <see cref="PluginExplorer"/> selected.
	/// </summary>
	public class PluginAssemblyExplorer : System.Windows.Forms.UserControl
	{
		private readonly ListView listViewFiles;

		public PluginAssemblyExplorer()
		{
			listViewFiles = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, Name = "listViewFiles" };
			listViewFiles.Columns.Add("File", 150);
			listViewFiles.Columns.Add("Type", 70);
			listViewFiles.Columns.Add("Assembly", 220);
			listViewFiles.Columns.Add("Last modified", 110);
			Controls.Add(listViewFiles);
			Name = "PluginAssemblyExplorer";
			Size = new System.Drawing.Size(550, 150);
		}

		/// <summary>
		/// Shows the files of <paramref name="plugin"/>; a null plugin (a row not saved yet) shows
		/// nothing and leaves the explorer disabled.
		/// </summary>
		public void Initialize(PluginContext context, Plugin plugin)
		{
			listViewFiles.Items.Clear();
			Enabled = plugin != null;
			if (plugin == null)
				return;

			foreach (PluginFile file in plugin.Files)
			{
				listViewFiles.Items.Add(new ListViewItem(new[] { file.FileName, file.FileType.ToString(), file.AssemblyFQN, file.FileLastModified.ToString("g") }));
			}
		}
	}
}
