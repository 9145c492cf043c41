using System;
using System.Collections.Generic;
using System.Data;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Plugins
{
	/// <summary>
	/// Reads a host's plugins from the plugin tables and keeps those tables up to date.
	/// </summary>
	public static class PluginManager
	{
		/// <summary>one row per plugin of a host</summary>
		public const string PluginTable = "NORNENIA_PLUGIN";

		/// <summary>one row per file of a plugin, with its content</summary>
		public const string PluginFileTable = "NORNENIA_PLUGINFILE";

		/// <summary>
		/// The runtime this process runs on.
		/// </summary>
		public static FrameworkRuntime GetCurrentRuntime()
		{
			return Environment.Version.Major >= 4 ? FrameworkRuntime.Net4 : FrameworkRuntime.Net2;
		}

		/// <summary>
		/// The plugins of the context's host by ID, with their files; creates or completes the
		/// plugin tables first.
		/// </summary>
		public static IDictionary<int, Plugin> GetPlugins(NorneniaDBConnection connection, PluginContext context)
		{
			EnsureTables(connection, null);
			return GetPluginsNoDbChange(connection, context);
		}

		/// <summary>
		/// The plugins of the context's host by ID, with their files; reads only.
		/// </summary>
		public static IDictionary<int, Plugin> GetPluginsNoDbChange(NorneniaDBConnection connection, PluginContext context)
		{
			var plugins = new Dictionary<int, Plugin>();
			using (NorneniaDBCommand cmd = connection.CreateCommand())
			{
				cmd.FormatCommandText("SELECT ID, INTERNALID, NAME, VERSION, EXECUTEINAPPDOMAIN, ACTIVE, RUNTIME, PATH FROM " + PluginTable + " WHERE HOSTID = {0} ORDER BY ID",
					cmd.AddParameterIn("HOSTID", DbType.Int32, context.HostId));
				using (IDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						Plugin plugin = Plugin.FromRow(reader);
						plugins.Add(plugin.ID, plugin);
					}
				}
			}
			foreach (Plugin plugin in plugins.Values)
			{
				plugin.ReadFiles(connection, null);
			}
			return plugins;
		}

		/// <summary>
		/// Creates the plugin tables, or adds the columns they lack.
		/// </summary>
		public static void UpdateTables(DBContextLogger dbContext, PluginContext context)
		{
			EnsureTables(dbContext.Connection, dbContext.Transaction);
		}

		private static void EnsureTables(NorneniaDBConnection connection, IDbTransaction transaction)
		{
			connection.EnsureTable(transaction, PluginTable, new List<ColumnInfo>
			{
				new ColumnInfo("ID", DbType.Int32, "NUMBER", LenType.prec, 10, 0, false),
				new ColumnInfo("HOSTID", DbType.Int32, "NUMBER", LenType.prec, 10, 0, false),
				new ColumnInfo("INTERNALID", DbType.AnsiString, "VARCHAR2", LenType.len, 30),
				new ColumnInfo("NAME", DbType.AnsiString, "VARCHAR2", LenType.len, 100),
				new ColumnInfo("VERSION", DbType.Int32, "NUMBER", LenType.prec, 10),
				new ColumnInfo("EXECUTEINAPPDOMAIN", DbType.Int16, "NUMBER", LenType.prec, 1),
				new ColumnInfo("ACTIVE", DbType.Int16, "NUMBER", LenType.prec, 1),
				new ColumnInfo("RUNTIME", DbType.Int16, "NUMBER", LenType.prec, 5),
				new ColumnInfo("PATH", DbType.AnsiString, "VARCHAR2", LenType.len, 400),
			}, "ID", true);
			connection.EnsureTable(transaction, PluginFileTable, new List<ColumnInfo>
			{
				new ColumnInfo("ID", DbType.Int32, "NUMBER", LenType.prec, 10, 0, false),
				new ColumnInfo("PLUGINID", DbType.Int32, "NUMBER", LenType.prec, 10, 0, false),
				new ColumnInfo("FILENAME", DbType.AnsiString, "VARCHAR2", LenType.len, 260),
				new ColumnInfo("ASSEMBLYFQN", DbType.AnsiString, "VARCHAR2", LenType.len, 400),
				new ColumnInfo("FILETYPE", DbType.Int16, "NUMBER", LenType.prec, 5),
				new ColumnInfo("FILELASTMODIFIED", DbType.DateTime, ColumnInfo.GenericType, LenType.none, 0),
				new ColumnInfo("FILECONTENT", DbType.Binary, ColumnInfo.GenericType, LenType.none, 0),
			}, "ID", true);
		}

		/// <summary>
		/// Inserts a row with a new ID into <paramref name="table"/> and returns the ID.
		/// </summary>
		internal static int Insert(NorneniaDBConnection connection, IDbTransaction transaction, string table, Action<NorneniaDBCommandBuilder.Insert> addValues)
		{
			// Oracle takes the next value of the table's sequence, SQL Server's identity column fills the ID
			int id = connection.IsMSSQL ? 0 : Convert.ToInt32(connection.ExecuteScalar(transaction, "SELECT " + table + "_SEQ.NEXTVAL FROM DUAL"));
			using (NorneniaDBCommandBuilder.Insert insert = connection.CreateInsert(transaction, table))
			{
				if (!connection.IsMSSQL)
					insert.AddValue("ID", DbType.Int32, id);
				addValues(insert);
				insert.Execute();
			}
			return connection.IsMSSQL ? Convert.ToInt32(connection.ExecuteScalar(transaction, "SELECT @@IDENTITY")) : id;
		}
	}
}
