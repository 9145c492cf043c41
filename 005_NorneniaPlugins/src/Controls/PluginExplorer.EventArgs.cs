using System;

namespace Nornenia.Plugins.Controls
{
	/// <summary>
	/// Event argument class used by <see cref="Nornenia.Plugins.Controls.PluginExplorer"/>
	/// </summary>
	public class ConnectionEventArgs : EventArgs
	{
		/// <summary>
		/// Set by the ConnectionRequired handler; left null, the explorer throws.
		/// </summary>
		public DB.DBAccess.NorneniaDBConnection Connection;
	}

	/// <summary>
	/// Event argument class used by <see cref="Nornenia.Plugins.Controls.PluginExplorer"/>
	/// </summary>
	public class ErrorEventArgs : EventArgs
	{
		public Exception InnerException;
		public string Message;
		/// <summary>
		/// Set true by the handler to stop the explorer rethrowing the exception.
		/// </summary>
		public bool Handled;
	}

	/// <summary>
	/// Delegate used by <see cref="Nornenia.Plugins.Controls.PluginExplorer"/>
	/// </summary>
	public delegate void ConnectionRequired(object sender, ConnectionEventArgs eventArgs);

	/// <summary>
	/// Delegate used by <see cref="Nornenia.Plugins.Controls.PluginExplorer"/>
	/// </summary>
	public delegate void ErrorOccured(object sender, ErrorEventArgs eventArgs);
}
