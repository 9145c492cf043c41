using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using log4net;
using Oracle.ManagedDataAccess.Client;

namespace Nornenia.DB
{
	public partial class DBAccess
	{
		/// <summary>A command on a NorneniaDBConnection: its parameter helpers return the engine's placeholder,
		/// and a statement the database refuses surfaces as NorneniaDBException.</summary>
		public partial class NorneniaDBCommand
		{
			private static readonly ILog c97b7c7fd22f323b66c62cfa0180ce662 = LogManager.GetLogger(typeof(NorneniaDBCommand));

			/// <summary>The provider command.</summary>
			private readonly IDbCommand c341e68cb9c87377d105e185057de8732;
			private readonly NorneniaDBConnection connection;
			/// <summary>The database the command runs on, for messages.</summary>
			private readonly string cff9ae67a159772dfe629502f5ad13a11;
			/// <summary>True: parameter names given by callers are brought to the provider's form.</summary>
			private readonly bool ccf42605c7d5972c2d0d12d49fc5a2874 = true;
			/// <summary>The marker of a placeholder in the SQL text.</summary>
			private readonly string cefcff40946494b0532d7557f8207459c;
			/// <summary>The prefix of a parameter's name in the provider's collection.</summary>
			private readonly string c7187447aa0ccade730d46448d738bb6c;
			/// <summary>False: a change is not recorded in the logger connection's open script.</summary>
			private bool loggingCheck = true;

			internal NorneniaDBCommand(NorneniaDBConnection connection, IDbCommand command, IDbTransaction transaction, string commandText)
			{
				this.connection = connection;
				c341e68cb9c87377d105e185057de8732 = command;
				command.Transaction = transaction;
				command.CommandText = commandText;
				command.CommandTimeout = connection.CommandTimeout;
				cff9ae67a159772dfe629502f5ad13a11 = connection.Database;
				cefcff40946494b0532d7557f8207459c = connection.IsMSSQL ? "@" : ":";
				c7187447aa0ccade730d46448d738bb6c = connection.IsMSSQL ? "@" : "";
			}

			protected NorneniaDBCommand(NorneniaDBCommand command)
				: this(command.connection, command.c341e68cb9c87377d105e185057de8732, command.Transaction, command.CommandText)
			{
			}

			private string c5a54c70f9ed2a50ba6627893c72b0c40 => c341e68cb9c87377d105e185057de8732.CommandText;

			public DatabaseType TypeOfDb => connection.TypeOfDb;
			public bool IsMSSQL => connection.IsMSSQL;
			public bool IsOracle => connection.IsOracle;

			#region IDbCommand

			public string CommandText { get => c341e68cb9c87377d105e185057de8732.CommandText; set => c341e68cb9c87377d105e185057de8732.CommandText = value; }
			public int CommandTimeout { get => c341e68cb9c87377d105e185057de8732.CommandTimeout; set => c341e68cb9c87377d105e185057de8732.CommandTimeout = value; }
			public CommandType CommandType { get => c341e68cb9c87377d105e185057de8732.CommandType; set => c341e68cb9c87377d105e185057de8732.CommandType = value; }
			public IDbConnection Connection { get => connection; set => throw new NotSupportedException(); }
			public IDataParameterCollection Parameters => c341e68cb9c87377d105e185057de8732.Parameters;
			public IDbTransaction Transaction { get => c341e68cb9c87377d105e185057de8732.Transaction; set => c341e68cb9c87377d105e185057de8732.Transaction = value; }
			public UpdateRowSource UpdatedRowSource { get => c341e68cb9c87377d105e185057de8732.UpdatedRowSource; set => c341e68cb9c87377d105e185057de8732.UpdatedRowSource = value; }
			public void Cancel() => c341e68cb9c87377d105e185057de8732.Cancel();
			public IDbDataParameter CreateParameter() => c341e68cb9c87377d105e185057de8732.CreateParameter();
			public void Prepare() => c341e68cb9c87377d105e185057de8732.Prepare();

			public int ExecuteNonQuery()
			{
				int count;
				try { count = c341e68cb9c87377d105e185057de8732.ExecuteNonQuery(); }
				catch (DbException ex) { throw CreateDBException(ex); }
				if (loggingCheck && connection is DBConnectionLogger logger) logger.Record(this);
				return count;
			}

			public object ExecuteScalar()
			{
				try { return c341e68cb9c87377d105e185057de8732.ExecuteScalar(); }
				catch (DbException ex) { throw CreateDBException(ex); }
			}

			public IDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

			public IDataReader ExecuteReader(CommandBehavior behavior)
			{
				try { return c341e68cb9c87377d105e185057de8732.ExecuteReader(behavior); }
				catch (DbException ex) { throw CreateDBException(ex); }
			}

			public virtual void Dispose()
			{
				c341e68cb9c87377d105e185057de8732.Dispose();
			}

			#endregion

			/// <summary>An empty reader when the statement names a table or view that does not exist.</summary>
			public IDataReader ExecuteReaderIgnoreNoObject()
			{
				try { return ExecuteReader(); }
				catch (NorneniaDBException ex) when (ex.IsObjectNotFoundException()) { return new NorneniaDataReader(); }
			}

			/// <summary>null when the statement names a table or view that does not exist.</summary>
			public object ExecuteScalarIgnoreNoObject()
			{
				try { return ExecuteScalar(); }
				catch (NorneniaDBException ex) when (ex.IsObjectNotFoundException()) { return null; }
			}

			/// <summary>The command's changes are not recorded in the logger connection's script.</summary>
			public void TurnOffLoggingCheck()
			{
				loggingCheck = false;
			}

			/// <summary>Oracle only: how much of a LONG column is fetched at first (-1: all of it).</summary>
			public int InitialLONGFetchSize
			{
				set { if (c341e68cb9c87377d105e185057de8732 is OracleCommand oracle) oracle.InitialLONGFetchSize = value; }
			}

			public void FormatCommandText(string format, params object[] args)
			{
				CommandText = string.Format(format, args);
			}

			/// <summary>The name quoted as an identifier of the engine.</summary>
			public string QuoteName(string name) => IsMSSQL ? "[" + name + "]" : "\"" + name + "\"";

			/// <summary>The DbType of a provider type number (SqlDbType, OracleDbType) as a schema table reports it.</summary>
			public DbType DBTypeFromProvider(int providerType)
			{
				if (IsMSSQL) return new SqlParameter { SqlDbType = (SqlDbType)providerType }.DbType;
				return new OracleParameter { OracleDbType = (OracleDbType)providerType }.DbType;
			}

			#region parameters

			/// <summary>Brings a caller's parameter name to the provider's form: no marker, only letters, digits and '_', then the provider's prefix.</summary>
			private static void CheckParamPrefix(ref string name, string marker, string providerPrefix)
			{
				name = providerPrefix + DBAccess.BuildParamName(name, true, DatabaseType.NONE);
			}

			public string GetParameterName(string name) => GetCheckedParameterName(name);

			/// <summary>Adds a parameter and returns its placeholder for the SQL text.</summary>
			public string AddParameter(string name, DbType type, ParameterDirection direction, object value, int size)
			{
				IDbDataParameter p = NewParameter(name, type, direction, value);
				if (size > 0) p.Size = size;
				return connection.BuildParamName(name);
			}

			/// <summary>Scale first, as the layer's own call with a column's (Len2, Len1) passes them.</summary>
			public string AddParameter(string name, DbType type, ParameterDirection direction, object value, byte scale, byte precision)
			{
				IDbDataParameter p = NewParameter(name, type, direction, value);
				p.Precision = precision;
				p.Scale = scale;
				return connection.BuildParamName(name);
			}

			private IDbDataParameter NewParameter(string name, DbType type, ParameterDirection direction, object value)
			{
				IDbDataParameter p = CreateParameter(name, type, direction, value);
				AddParameter(p);
				return p;
			}

			/// <summary>A parameter of the provider, not yet added; name may be given with its marker.</summary>
			public IDbDataParameter CreateParameter(string name, DbType type, ParameterDirection direction, object value)
			{
				IDbDataParameter p = c341e68cb9c87377d105e185057de8732.CreateParameter();
				p.ParameterName = GetCheckedParameterName(name);
				if ((int)type != -1) p.DbType = type;
				p.Direction = direction;
				p.Value = value ?? DBNull.Value;
				return p;
			}

			public void AddParameter(IDbDataParameter parameter) => c341e68cb9c87377d105e185057de8732.Parameters.Add(parameter);

			/// <summary>The placeholder of a parameter in the SQL text.</summary>
			public string BuildParamName(string name) => connection.BuildParamName(name);

			public string AddParameterIn(string name, DbType type, object value, int size = -1) => AddParameter(name, type, ParameterDirection.Input, value, size);

			public string AddParameterIn(string name, ColumnInfo info, object value)
			{
				string placeholder = AddParameter(name, info, ParameterDirection.Input);
				SetParamValue(name, value);
				return placeholder;
			}

			/// <summary>Adds an input parameter whose DbType comes from the value's type.</summary>
			public string AddParameterInValue(string name, object value)
			{
				DbType type = value == null || value == DBNull.Value ? DbType.AnsiString : DBTypeFromType(value.GetType());
				return AddParameterIn(name, type == DbType.Object ? DbType.AnsiString : type, value);
			}

			/// <summary>Adds an input parameter without a value yet; SetParamValue gives it one.</summary>
			public string AddParameterInType(string name, DbType type) => AddParameterIn(name, type, DBNull.Value);

			/// <summary>Oracle only: an array bound to a collection type of the database.</summary>
			public string AddParameterArrayOra<T>(string name, string typeName, DbType type, T[] data)
			{
				var p = new OracleParameter { ParameterName = GetCheckedParameterName(name), DbType = type, OracleDbType = OracleDbType.Array, UdtTypeName = typeName, Value = data };
				c341e68cb9c87377d105e185057de8732.Parameters.Add(p);
				return connection.BuildParamName(name);
			}

			public void SetParamValue(int index, object value)
			{
				((IDbDataParameter)c341e68cb9c87377d105e185057de8732.Parameters[index]).Value = value ?? DBNull.Value;
			}

			public void SetParamValue(string name, object value)
			{
				InternalGetParameter(name).Value = value ?? DBNull.Value;
			}

			#endregion

			#region script text

			/// <summary>The command as a script line: its text, then one comment line per parameter.</summary>
			internal string ToScriptText()
			{
				var sb = new StringBuilder(CommandText);
				foreach (IDbDataParameter p in Parameters)
					sb.AppendLine().Append("-- ").Append(p.ParameterName).Append(" = ").Append(ToSqlObjectLiteral(p.Value));
				return sb.ToString();
			}

			private static string CreateScriptForParamMSSql(IDbDataParameter param)
			{
				return string.Format("DECLARE {0} sql_variant = {1}", param.ParameterName, ToSqlObjectLiteral(param.Value));
			}

			/// <summary>A binary value as an Oracle RAW literal; no cursor needs resetting.</summary>
			private static string CreateScriptForBlobValue(object value, out StringBuilder resetCursorSql, bool isAddingParamDeclarations, string name)
			{
				resetCursorSql = null;
				return value is byte[] bytes ? "HEXTORAW('" + BitConverter.ToString(bytes).Replace("-", "") + "')" : "NULL";
			}

			private static bool IsNull(object value) => value == null || value == DBNull.Value;

			private static string ToSqlStringLiteral(object value, bool unicode) =>
				IsNull(value) ? "NULL" : (unicode ? "N'" : "'") + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";

			private static string ToSqlObjectLiteral(object value)
			{
				switch (value)
				{
					case string s: return ToSqlStringLiteral(s, false);
					case bool b: return ToSqlBooleanLiteral(b);
					case DateTime d: return ToSqlDateLiteral(d);
					case byte[] bytes: return CreateScriptForBlobValue(bytes, out _, false, null);
					default: return IsNull(value) ? "NULL" : Convert.ToString(value, CultureInfo.InvariantCulture);
				}
			}

			private static string ToSqlBooleanLiteral(object value) => IsNull(value) ? "NULL" : Convert.ToBoolean(value) ? "1" : "0";
			private static string ToSqlIntegerLiteral(object value) => IsNull(value) ? "NULL" : Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
			private static string ToSqlFloatLiteral(object value) => IsNull(value) ? "NULL" : Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture);
			private static string ToSqlDecimalLiteral(object value) => IsNull(value) ? "NULL" : Convert.ToDecimal(value).ToString(CultureInfo.InvariantCulture);
			private static string ToSqlDateLiteral(object value) => IsNull(value) ? "NULL" : "TIMESTAMP '" + Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";

			/// <summary>The digits in all and after the point of a decimal value: 123.45 gives (5, 2).</summary>
			private static Tuple<int, int> GetPrecisionAndScale(object value)
			{
				string text = Convert.ToDecimal(value).ToString(CultureInfo.InvariantCulture).TrimStart('-');
				int point = text.IndexOf('.');
				int scale = point < 0 ? 0 : text.Length - point - 1;
				return Tuple.Create(Math.Max(Math.Max(1, scale), text.Replace(".", "").TrimStart('0').Length), scale);
			}

			#endregion
		}
	}
}
