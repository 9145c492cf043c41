namespace Nornenia.Plugins
{
	/// <summary>
	/// Where the plugins of one host live: the host's id in the plugin tables, the folder the
	/// plugin files are written to, and the prefix of new plugins' internal ids.
	/// </summary>
	public class PluginContext
	{
		public PluginContext(string sqlConnection, int hostId, string pluginDirectory)
		{
			HostId = hostId;
			PluginDirectory = pluginDirectory;
		}

		public int HostId { get; }

		public string PluginDirectory { get; }

		/// <summary>
		/// Prefix of the internal id (a C# name space of at most 30 characters) of a new plugin.
		/// </summary>
		public string NameSpace { get; } = "NorneniaPlugin";
	}

	/// <summary>
	/// Ids of the hosts that keep plugins in the plugin tables.
	/// </summary>
	public static class Id_System
	{
		public static class Id_NorneniaPlugins
		{
			/// <summary>the archive server</summary>
			public const int HostId = 1;
		}
	}
}
