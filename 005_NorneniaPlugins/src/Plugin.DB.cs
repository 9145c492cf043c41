using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Plugins
{
	/// <summary>
	/// The plugin's row and its file rows in the plugin tables (see <see cref="PluginManager"/>).
	/// </summary>
	public partial class Plugin
	{
		[NonSerialized] private bool loaded;

		/// <summary>
		/// Saves the plugin and its files and raises its version; a new plugin gets its ID here.
		/// Without <paramref name="transaction"/> the save runs in a transaction of its own.
		/// </summary>
		public void Save(NorneniaDBConnection connection, PluginContext context, IDbTransaction transaction)
		{
			IDbTransaction tr = transaction ?? connection.BeginTransaction();
			try
			{
				Version++;
				if (ID == -1)
				{
					ID = PluginManager.Insert(connection, tr, PluginManager.PluginTable, insert =>
					{
						insert.AddValue("HOSTID", DbType.Int32, context.HostId);
						AddValues(insert.AddValue);
					});
				}
				else
				{
					using (NorneniaDBCommandBuilder.Update update = connection.CreateUpdate(tr, PluginManager.PluginTable))
					{
						AddValues(update.AddSet);
						update.AddConditionEqual("ID", DbType.Int32, ID);
						update.Execute();
					}
				}

				// the files are written anew with each save
				connection.ExecuteTypedDelete(tr, PluginManager.PluginFileTable, "PLUGINID", DbType.Int32, ID);
				foreach (PluginFile file in Files)
				{
					file.Plugin = this;
					file.Id = PluginManager.Insert(connection, tr, PluginManager.PluginFileTable, insert =>
					{
						insert.AddValue("PLUGINID", DbType.Int32, ID);
						insert.AddValue("FILENAME", DbType.AnsiString, file.FileName);
						insert.AddValue("ASSEMBLYFQN", DbType.AnsiString, file.AssemblyFQN);
						insert.AddValue("FILETYPE", DbType.Int16, (short)file.FileType);
						insert.AddValue("FILELASTMODIFIED", DbType.DateTime, file.FileLastModified);
						insert.AddValue("FILECONTENT", DbType.Binary, file.FileContent);
					});
				}

				if (transaction == null)
					tr.Commit();
			}
			catch
			{
				if (transaction == null)
					tr.Rollback();
				throw;
			}
		}

		/// <summary>
		/// Deletes the plugin's row and its files.
		/// </summary>
		public void Delete(NorneniaDBConnection connection, PluginContext context)
		{
			using (IDbTransaction tr = connection.BeginTransaction())
			{
				connection.ExecuteTypedDelete(tr, PluginManager.PluginFileTable, "PLUGINID", DbType.Int32, ID);
				connection.ExecuteTypedDelete(tr, PluginManager.PluginTable, "ID", DbType.Int32, ID);
				tr.Commit();
			}
		}

		/// <summary>
		/// Writes the plugin's files into its folder below the context's plugin directory and
		/// releases types loaded before; <paramref name="force"/> reads the files from the
		/// database again and rewrites every one.
		/// </summary>
		public void Load(NorneniaDBConnection connection, IDbTransaction transaction, PluginContext context, bool force)
		{
			if (force)
				ReadFiles(connection, transaction);
			WriteFiles(context.PluginDirectory, force);
			Release();
			loaded = true;
		}

		/// <summary>
		/// The assembly qualified names of the types in the plugin's assemblies that derive from
		/// or implement <paramref name="baseType"/>; with <paramref name="instantiable"/> only
		/// classes that are not abstract. Loads the plugin first if that has not been done.
		/// </summary>
		public IEnumerable<string> GetAvailableTypes(NorneniaDBConnection connection, PluginContext context, bool instantiable, Type baseType)
		{
			if (!loaded)
				Load(connection, null, context, false);
			string[] paths = Files.Where(f => f.FileType == FileType.Managed).Select(f => f.FileFullname).ToArray();
			return GetLoader().GetTypes(paths, baseType.AssemblyQualifiedName, instantiable);
		}

		private void AddValues(Action<string, DbType, object, int> add)
		{
			add("INTERNALID", DbType.AnsiString, InternalID, -1);
			add("NAME", DbType.AnsiString, Name, -1);
			add("VERSION", DbType.Int32, Version, -1);
			add("EXECUTEINAPPDOMAIN", DbType.Int16, ExecuteInAppDomain ? 1 : 0, -1);
			add("ACTIVE", DbType.Int16, Active ? 1 : 0, -1);
			add("RUNTIME", DbType.Int16, (short)Runtime, -1);
			add("PATH", DbType.AnsiString, Path, -1);
		}

		internal static Plugin FromRow(IDataReader reader)
		{
			return new Plugin
			{
				ID = ConvertValue(reader, 0, -1),
				InternalID = ConvertValue<string>(reader, 1),
				Name = ConvertValue<string>(reader, 2),
				Version = ConvertValue(reader, 3, 0),
				ExecuteInAppDomain = ConvertValue(reader, 4, 0) != 0,
				Active = ConvertValue(reader, 5, 0) != 0,
				Runtime = (FrameworkRuntime)ConvertValue(reader, 6, 0),
				Path = ConvertValue<string>(reader, 7)
			};
		}

		internal void ReadFiles(NorneniaDBConnection connection, IDbTransaction transaction)
		{
			Files.Clear();
			using (NorneniaDBCommand cmd = connection.CreateCommand(transaction))
			{
				cmd.FormatCommandText("SELECT ID, FILENAME, ASSEMBLYFQN, FILETYPE, FILELASTMODIFIED, FILECONTENT FROM " + PluginManager.PluginFileTable + " WHERE PLUGINID = {0} ORDER BY ID",
					cmd.AddParameterIn("PLUGINID", DbType.Int32, ID));
				using (IDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						Files.Add(new PluginFile
						{
							Plugin = this,
							Id = ConvertValue(reader, 0, -1),
							FileName = ConvertValue<string>(reader, 1),
							AssemblyFQN = ConvertValue<string>(reader, 2),
							FileType = (FileType)ConvertValue(reader, 3, 0),
							FileLastModified = ConvertValue(reader, 4, DateTime.MinValue),
							FileContent = ConvertValue<byte[]>(reader, 5)
						});
					}
				}
			}
		}
	}
}
