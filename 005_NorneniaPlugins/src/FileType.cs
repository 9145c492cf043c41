namespace Nornenia.Plugins
{
	/// <summary>
	/// Kind of a file stored with a plugin.
	/// </summary>
	public enum FileType
	{
		/// <summary>a managed assembly; its full name is read when the file is added</summary>
		Managed = 0,
		/// <summary>the plugin's configuration; stored as "&lt;plugin name&gt;.xml"</summary>
		Config = 1,
		/// <summary>any other file the plugin needs beside its assemblies</summary>
		Other = 2
	}

	/// <summary>
	/// The framework runtime a plugin is built for.
	/// </summary>
	public enum FrameworkRuntime
	{
		/// <summary>runs on every runtime</summary>
		Any = 0,
		/// <summary>CLR 2 (.NET 2.0 - 3.5)</summary>
		Net2 = 2,
		/// <summary>CLR 4 (.NET 4.x)</summary>
		Net4 = 4
	}
}
