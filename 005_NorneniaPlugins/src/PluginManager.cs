using System;

namespace Nornenia.Plugins
{
	/// <summary>
	/// Reads a host's plugins from the plugin tables and keeps those tables up to date.
	/// </summary>
	public static class PluginManager
	{
		/// <summary>
		/// The runtime this process runs on.
		/// </summary>
		public static FrameworkRuntime GetCurrentRuntime()
		{
			return Environment.Version.Major >= 4 ? FrameworkRuntime.Net4 : FrameworkRuntime.Net2;
		}
	}
}
