using System;
using System.Data;
using System.Data.Common;

namespace Nornenia.DB
{
	/// <summary>The database engine a connection speaks to. Every engine that is not SQL Server takes the Oracle branch.</summary>
	public enum DatabaseType { NONE, SQLSERVER, ORACLE, MS_ORACLE, ORA_ORACLE }

	/// <summary>Which of the length fields of a column type count: none, a length, a precision, or precision and scale.</summary>
	public enum LenType { none, len, prec, precAndScale }

	/// <summary>Column types that callers ask for without naming the engine's type.</summary>
	public enum SimpleDbType { Integer, String, DateTime }

	/// <summary>The kinds of tables an archive unit has.</summary>
	public enum TableType { None, Content, Description, Extension, Info, HistoryId, LocationHistory, SavedSearch, Custom }

	/// <summary>The kind of a recorded script; it names the script file.</summary>
	public enum ScriptType { NotSet, Custom, LogFirstXOnly, Cmd, ExplizitStatement, Other, SCRIPT_TYPE_REGULAR }

	public enum StatementType { CustomStatement }

	public enum DDLStatementType { NotSet }

	public enum ObjectCreationFlag { NotSet }

	/// <summary>What a connection may do: Both allows DDL and DML, Dml refuses DDL.</summary>
	public enum DbMode { Both, Dml }

	public interface IDDLStatement
	{
	}

	/// <summary>The version of the setup that recorded scripts belong to.</summary>
	public class SetupVersion
	{
		public SetupVersion(string version)
		{
			Version = version;
		}

		public string Version { get; }

		/// <summary>The version with '_' in place of '.', for file names: "1.2.3" gives "1_2_3".</summary>
		public string VersionStringUnderline => Version.Replace('.', '_');

		public override string ToString() => "SetupVersion: " + Version;
	}

	/// <summary>A statement that the database refused, with the command's text.</summary>
	[Serializable]
	public class NorneniaDBException : NorneniaException
	{
		public NorneniaDBException(DBAccess.NorneniaDBCommand command, Exception innerException, string commandText, string info, DatabaseType typeOfDb)
			: base(info, innerException.Message + " [" + commandText + "]", innerException)
		{
			TypeOfDb = typeOfDb;
		}

		protected NorneniaDBException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public DatabaseType TypeOfDb { get; }

		/// <summary>True when the statement names a table or view that does not exist (ORA-00942, SQL Server 208).</summary>
		public bool IsObjectNotFoundException()
		{
			if (TypeOfDb.IsMSSQL()) return (InnerException as System.Data.SqlClient.SqlException)?.Number == 208;
			return InnerException?.Message.Contains("ORA-00942") == true;
		}
	}

	/// <summary>Oracle refused a lock on a busy resource (ORA-00054).</summary>
	[Serializable]
	public class NorneniaDBResourceBusyOracleException : NorneniaDBException
	{
		public NorneniaDBResourceBusyOracleException(DBAccess.NorneniaDBCommand command, Exception innerException, string commandText, string info, DatabaseType typeOfDb)
			: base(command, innerException, commandText, info, typeOfDb)
		{
		}

		protected NorneniaDBResourceBusyOracleException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	public partial class DBAccess
	{
		internal struct ParamScriptInfo
		{
			public string Name;
		}
	}
}
