using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;

namespace Nornenia.DB
{
	public partial class DBAccess
	{
		/// <summary>A connection that records the changes it makes in the script a caller has begun (Factory.BeginScript),
		/// and writes the script to a file when it is committed or fails.</summary>
		public partial class DBConnectionLogger
		{
			/// <summary>Numbers the scripts of the process.</summary>
			private static int scriptCount;

			public DBConnectionLogger(string name, string connectionString, DatabaseType typeOfDb, string scheme)
				: base(connectionString, typeOfDb)
			{
				Factory = new LoggerFactory(this);
			}

			public LoggerFactory Factory { get; }
			public SetupVersion SetupVersion { get; set; } = new SetupVersion(typeof(DBAccess).Assembly.GetName().Version.ToString());
			/// <summary>The folder the scripts are written to.</summary>
			public string ScriptRootPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts");
			/// <summary>The transaction last begun on this connection.</summary>
			public IDbTransaction LogTransaction { get; private set; }
			internal ScriptLogger CurrentScript { get; set; }

			public override IDbTransaction BeginTransaction() => LogTransaction = base.BeginTransaction();

			public override IDbTransaction BeginTransaction(IsolationLevel il) => LogTransaction = base.BeginTransaction(il);

			/// <summary>Statements of the DDL helpers are recorded too.</summary>
			public override int ExecuteNonQuery(IDbTransaction dbTrans, string statement) => ExecuteNonQuery_Internal(dbTrans, statement, true);

			internal void Record(NorneniaDBCommand command) => CurrentScript?.Record(command.ToScriptText());

			internal int NextScriptId() => System.Threading.Interlocked.Increment(ref scriptCount);

			public DBCommandLogger CreateCommandLogger(IDbTransaction transaction) => CreateCommandLogger(transaction, null);

			public DBCommandLogger CreateCommandLogger(IDbTransaction transaction, string commandText) => new DBCommandLogger(CreateCommand(transaction, commandText));

			public NorneniaDBCommandBuilder.Insert CreateInsertLogger(IDbTransaction transaction, string fullTableName) => CreateInsert(transaction, fullTableName);

			public DBCommandBuilderLogger.Delete CreateDeleteLogger(IDbTransaction transaction, string fullTableName) => new DBCommandBuilderLogger.Delete(this, transaction, fullTableName);

			/// <summary>A context on this connection that leaves the connection open.</summary>
			public DBContextLogger CreateContextLogger() => DBContextLogger.CreateExternalDBContext(this, null);

			/// <summary>An index name from table and columns, cut to the 30 characters Oracle allows with a hash of the whole.</summary>
			public string MakeUniqueName(string tableName, string columns)
			{
				string name = "IDX_" + tableName + "_" + columns;
				return name.Length <= 30 ? name : name.Substring(0, 22) + "_" + ((uint)name.GetHashCode()).ToString("X7").Substring(0, 7);
			}

			public partial class LoggerFactory
			{
				/// <summary>The connection the scripts belong to.</summary>
				private readonly DBConnectionLogger cf5a249d49ad5af36d309e28d7f7ad624;

				internal LoggerFactory(DBConnectionLogger connection)
				{
					cf5a249d49ad5af36d309e28d7f7ad624 = connection;
				}
			}
		}

		/// <summary>A command on a logger connection; its changes are recorded in the open script.</summary>
		public class DBCommandLogger : NorneniaDBCommand
		{
			internal DBCommandLogger(NorneniaDBCommand command) : base(command)
			{
			}
		}

		public static class DBCommandBuilderLogger
		{
			public class Delete : NorneniaDBCommandBuilder.Delete
			{
				public Delete(DBConnectionLogger connection, IDbTransaction transaction, string fullTableName)
					: base(connection, transaction, fullTableName)
				{
				}
			}
		}

		public partial class ScriptLogger
		{
			private readonly StringBuilder statements = new StringBuilder();

			/// <summary>Opens the script on its connection: the changes made from now on are recorded in it.</summary>
			internal ScriptLogger AsNew()
			{
				connectionLogger.CurrentScript = this;
				return this;
			}

			internal void Record(string statement)
			{
				statements.AppendLine(statement.TrimEnd().TrimEnd(';') + ";");
			}

			public void CommitScript() => CommitScript(null);

			public void CommitScript(string description)
			{
				Write("-- " + (description ?? "committed"));
				isCommitted = true;
			}

			public void SetAsFailed(string errorMessage) => SetAsFailed(errorMessage, null);

			public void SetAsFailed(string errorMessage, string stackTrace)
			{
				isFailedScript = true;
				Write("-- FAILED: " + errorMessage + (stackTrace == null ? "" : Environment.NewLine + "-- " + stackTrace));
			}

			/// <summary>Writes the recorded statements under the script's file name, below the connection's ScriptRootPath;
			/// a number another process took already is passed over.</summary>
			private void Write(string header)
			{
				string root = connectionLogger.ScriptRootPath;
				Directory.CreateDirectory(root);
				while (true)
				{
					int id = connectionLogger.NextScriptId();
					var info = customFileName == null
						? new ScriptFullInfo(id, SetupVersion, ScriptType, root, statements.ToString())
						: new ScriptFullInfo(id, SetupVersion, CustomScriptTypeName, customFileName, root, statements.ToString());
					string path = Path.Combine(root, info.ScriptFileName);
					try
					{
						using (var writer = new StreamWriter(new FileStream(path, FileMode.CreateNew)))
							writer.Write(header + Environment.NewLine + info.SqlStatements);
						return;
					}
					catch (IOException) when (File.Exists(path))
					{
					}
				}
			}

			public void Dispose()
			{
				if (connectionLogger.CurrentScript == this) connectionLogger.CurrentScript = null;
			}
		}

		/// <summary>The first script of a setup, written below rootPath.</summary>
		internal class SetupInitialScriptLogger : ScriptLogger
		{
			internal SetupInitialScriptLogger(DBConnectionLogger owner, string rootPath, int maxOneFileSizeInKb, int maxFilesPerFolder, int maxFileSizePerFolder, int setupInitialScriptType, Assembly scriptExecutingDll)
				: base(owner, owner.SetupVersion, ScriptType.LogFirstXOnly)
			{
				owner.ScriptRootPath = rootPath;
			}

			internal new SetupInitialScriptLogger AsNew() => (SetupInitialScriptLogger)base.AsNew();
		}

		internal class InitialScriptInfoRelevantScriptLogger : ScriptLogger
		{
			internal InitialScriptInfoRelevantScriptLogger(DBConnectionLogger owner, Assembly scriptExecutingDll)
				: base(owner, owner.SetupVersion, ScriptType.Other)
			{
			}

			internal new InitialScriptInfoRelevantScriptLogger AsNew() => (InitialScriptInfoRelevantScriptLogger)base.AsNew();
		}

		public class PackageScriptLogger : ScriptLogger
		{
			internal PackageScriptLogger(DBConnectionLogger owner)
				: base(owner, owner.SetupVersion, ScriptType.Other)
			{
			}

			internal new PackageScriptLogger AsNew() => (PackageScriptLogger)base.AsNew();
		}
	}
}
