/*
 * Hosts a grid listing the plugins of one context and keeps it in step with the database.
 * Initialize loads the plugins through a connection asked of the host via OnConnectionRequired,
 * storing each Plugin in its row's Tag. Cell edits then save the row's plugin, confirmed row
 * deletions delete it, and a new current row hands that plugin to the attached assembly explorer.
 * IsInitialized gates every grid handler, so rows added during loading or clearing never trigger
 * saves. Failures go to OnErrorOccured and are rethrown unless a subscriber sets Handled.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Plugins.Controls
{
	/// <summary>
	/// A plugin explorer window which implements a database.
	/// </summary>
	public partial class PluginExplorer : System.Windows.Forms.UserControl
	{
		#region Events

		/// <summary>
		/// The explorer requires a database connection.
		/// </summary>
		[System.ComponentModel.Category("Misc")]
		[System.ComponentModel.Description("The explorer needs a database connection to continue.")]
		public event ConnectionRequired OnConnectionRequired;

		/// <summary>
		/// An error occurred in the sql manager.
		/// </summary>
		[System.ComponentModel.Category("Misc")]
		[System.ComponentModel.Description("An error occurred, if not handled the application will crash.")]
		public event ErrorOccured OnErrorOccured;

		/// <summary>
		/// Occurs when items have been added, changed or removed.
		/// </summary>
		[System.ComponentModel.Category("Misc")]
		[System.ComponentModel.Description("Occurs if soemthing was changed in the plugins.")]
		public event System.EventHandler OnChanged;

		#endregion

		#region Members

		/// <summary>
		/// Set by Initialize and cleared by Reset; its NameSpace seeds generated plugin ids.
		/// </summary>
		private PluginContext PluginContext;
		private PluginAssemblyExplorer AssemblyExplorer;
		/// <summary>
		/// Stays false while rows are filled so the CellValueChanged and SelectionChanged handlers
		/// ignore programmatic grid changes.
		/// </summary>
		private bool IsInitialized = false;
		/// <summary>
		/// Index of the row last passed to the assembly explorer; -1 means none, so the next
		/// selection always re-initializes it.
		/// </summary>
		private int LastRow = -1;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public PluginExplorer()
		{
			InitializeComponent();

			Reset();
		}
		#endregion

		#region Implementation

		#region Public

		/// <summary>
		/// Inintializes the explorer.
		/// </summary>
		/// <param name="context">the plugins context</param>
		/// <param name="assemblyExplorer">the assembly explorer</param>
		public void Initialize(PluginContext context, PluginAssemblyExplorer assemblyExplorer)
		{
			// Clearing first drops rows and state from a previous context before the new one is
			// loaded.
			Reset();
			
			AssemblyExplorer = assemblyExplorer;
			PluginContext = context;

			AssemblyExplorer.Enabled = false;

			using (NorneniaDBConnection connection = RequestConnection())
			{
				IDictionary<int, Plugin> plugins = PluginManager.GetPlugins(connection, context);
				foreach (Plugin plugin in plugins.Values)
				{
					int index = dataGridViewPlugins.Rows.Add(new object[]
					{
						plugin.ID,
						plugin.Name,
						plugin.Version,
						plugin.ExecuteInAppDomain,
						plugin.Active
					});

					dataGridViewPlugins.Rows[index].Tag = plugin;
				}
			}

			// Set only after all rows are added so the adds above are not treated as user edits
			// and saved again.
			IsInitialized = true;

			// The count includes the grid's empty new-row placeholder, so Count - 2 is the last
			// loaded plugin; with 3 plugins Count is 4 and row 2 is selected.
			if (dataGridViewPlugins.Rows.Count >= 2)
			{
				dataGridViewPlugins.CurrentCell = dataGridViewPlugins.Rows[dataGridViewPlugins.Rows.Count - 2].Cells[0];
				// Called directly because setting CurrentCell raised no SelectionChanged the
				// handler would act on yet; the handler ignores its event argument.
				OnDataGridViewPlugins_SelectionChanged(this, null);
			}
		}

		/// <summary>
		/// Resets the explorer.
		/// </summary>
		public void Reset()
		{
			// Cleared before the rows so events raised while clearing are ignored.
			IsInitialized = false;
			AssemblyExplorer = null;
			PluginContext = null;
			LastRow = -1;

			dataGridViewPlugins.Rows.Clear();
		}

		#endregion 
		#region Private

		#region Request functions

		/// <summary>
		/// Requests a connection.
		/// </summary>
		private NorneniaDBConnection RequestConnection()
		{
			// A null connection, whether from no subscriber or from one that left it unset, ends
			// in the exception below; callers dispose the returned connection.
			NorneniaDBConnection connection = null;

			if (OnConnectionRequired != null)
			{
				ConnectionEventArgs eventArgs = new ConnectionEventArgs();
				OnConnectionRequired(this, eventArgs);
				connection = eventArgs.Connection;
			}

			if (connection == null)
			{
				throw new Exception("There must be a opened connection otherwise errors cannot be handled within the manager.");
			}

			return connection;
		}

		/// <summary>
		/// Creates a new name space for a plugin.
		/// </summary>
		/// <returns>name space</returns>
		private string CreateNameSpace()
		{
			string name = PluginContext.NameSpace;
			// A dash-free GUID has 32 hex characters, so the result is always 30 long; a
			// 10-character prefix takes 20 GUID characters. The prefix must be at most 30
			// characters or Substring throws.
			name += Guid.NewGuid().ToString().Replace("-", "").Substring(0, 30 - PluginContext.NameSpace.Length); //cause this must be a valid c# name space
			return name;
		}

		/// <summary>
		/// Request an error handling with the given <paramref name="exception"/> and <paramref name="message"/>.
		/// </summary>
		/// <param name="exception">exception</param>
		/// <param name="message">message</param>
		/// <returns>if the error"s been handled or not.</returns>
		private bool RequestErrorHandling(Exception exception, string message)
		{
			if (OnErrorOccured != null)
			{
				ErrorEventArgs eventArguments = new ErrorEventArgs();
				eventArguments.Message = message;
				eventArguments.InnerException = exception;

				OnErrorOccured(this, eventArguments);
				return eventArguments.Handled;
			}

			// No subscriber means not handled, so callers rethrow.
			return false;
		}

		#endregion

		#region Events

		#region dataGridViewPlugins

		private void OnDataGridViewPlugins_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				if (IsInitialized)
				{
					if (e.RowIndex != dataGridViewPlugins.NewRowIndex)
					{
						string name = (string)dataGridViewPlugins.Rows[e.RowIndex].Cells["columnName"].Value;
						bool executeInAppDomain = Convert.ToBoolean(dataGridViewPlugins.Rows[e.RowIndex].Cells["columnExecuteInAppDomain"].Value);
						bool active = Convert.ToBoolean(dataGridViewPlugins.Rows[e.RowIndex].Cells["columnActive"].Value);

						bool isNew = false;
						bool isChanged = false;

						// A null Tag marks a row the user typed into the new-row line that has not
						// been saved yet.
						Plugin plugin = (Plugin)dataGridViewPlugins.Rows[e.RowIndex].Tag;
						if (plugin == null)
						{
							plugin = new Plugin(PluginContext);
							plugin.InternalID = CreateNameSpace();
							isNew = true;
						}
						else if (plugin.Name != name ||
							plugin.ExecuteInAppDomain != executeInAppDomain ||
							plugin.Active != active)
						{
							isChanged = true;
						}

						if (isChanged || isNew)
						{
							plugin.Name = name;
							plugin.ExecuteInAppDomain = executeInAppDomain;
							plugin.Active = active;

							using (NorneniaDBConnection connection = RequestConnection())
							{
								plugin.Save(connection, PluginContext, null);

								if (isNew)
								{
									// The Tag is set before the ID and Version cells are written,
									// so the CellValueChanged those writes raise finds an
									// unchanged plugin and does not save again.
									dataGridViewPlugins.Rows[e.RowIndex].Tag = plugin;
									dataGridViewPlugins.Rows[e.RowIndex].Cells["columnID"].Value = plugin.ID;
									dataGridViewPlugins.Rows[e.RowIndex].Cells["columnVersion"].Value = plugin.Version;
								}
							}

							if (OnChanged != null)
							{
								OnChanged(this, null);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (!RequestErrorHandling(ex, "Failed to update/add plugin"))
				{
					throw;
				}
			}
		}

		private void OnDataGridViewPlugins_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (IsInitialized)
			{
				if (e.RowIndex != dataGridViewPlugins.NewRowIndex)
				{
					// Only the name is checked; the check-box columns always convert to a boolean.
					if (dataGridViewPlugins.Columns[e.ColumnIndex] == columnName)
					{
						//check the name

						if (string.IsNullOrEmpty((string)e.FormattedValue))
						{
							MessageBox.Show(Nornenia.Plugins.Resources.Template.InvalidPluginName, "Name check", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							// Cancelling keeps the cell in edit mode until a non-empty name is
							// entered.
							e.Cancel = true;
						}
					}
				}
			}
		}

		private void OnDataGridViewPlugins_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			if (MessageBox.Show(Nornenia.Plugins.Resources.Template.DeletePluginConfirmation, "Delete plugin", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				Plugin plugin = (Plugin)e.Row.Tag;

				// A row with no Tag was never saved, so it is removed from the grid without
				// touching the database.
				if (plugin != null)
				using (NorneniaDBConnection connection = RequestConnection())
				{
					try
					{
						plugin.Delete(connection, PluginContext);

						if (OnChanged != null)
						{
							OnChanged(this, null);
						}
					}
					catch
					{
						DialogResult result = MessageBox.Show(string.Format(Nornenia.Plugins.Resources.Template.DeletePluginFailed, plugin.Name), "Deleting failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			else
			{
				// Answering No keeps the row in the grid.
				e.Cancel = true;
			}
		}

		private void OnDataGridViewPlugins_SelectionChanged(object sender, EventArgs e)
		{
			try
			{
				if (IsInitialized)
				{
					if (dataGridViewPlugins != null)
					{
						if (dataGridViewPlugins.CurrentRow != null)
						{
							// Repeated selection events for the same row do not re-initialize the
							// assembly explorer.
							if (LastRow != dataGridViewPlugins.CurrentRow.Index)
							{
								LastRow = dataGridViewPlugins.CurrentRow.Index;

								if (AssemblyExplorer != null)
								{
									// The Tag is null for an unsaved row, and that null is passed
									// on unchanged.
									AssemblyExplorer.Initialize(PluginContext, (Plugin)dataGridViewPlugins.Rows[LastRow].Tag);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (!RequestErrorHandling(ex, "Failed to update/add plugin"))
				{
					throw;
				}
			}
		}

		#endregion

		#endregion

		#endregion

		#endregion
	}
}
