using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Nornenia.DB
{
	public partial class DBAccess : MarshalByRefObject
	{
		private static readonly Regex ValidObjectName = new Regex(@"^[A-Za-z_][A-Za-z0-9_$#]*$");

		/// <summary>Splits "SCHEMA.TABLE" at its last dot; true when a schema was given.</summary>
		public static bool SplitObjectName(string fullName, out string schema, out string name)
		{
			int dot = fullName?.LastIndexOf('.') ?? -1;
			schema = dot < 0 ? null : fullName.Substring(0, dot);
			name = dot < 0 ? fullName : fullName.Substring(dot + 1);
			return dot >= 0;
		}

		public static string BuildObjectName(string schema, string name)
		{
			return string.IsNullOrEmpty(schema) ? name : schema + "." + name;
		}

		/// <summary>The placeholder of a parameter in the engine's SQL (":name" on Oracle, "@name" on SQL Server);
		/// withoutMarker gives the bare name. Characters a parameter name can't hold become '_'.</summary>
		public static string BuildParamName(string name, bool withoutMarker, DatabaseType typeOfDb)
		{
			string bare = new string(name.TrimStart(':', '@').Select(c => char.IsLetterOrDigit(c) || c == '_' ? c : '_').ToArray());
			return withoutMarker ? bare : (typeOfDb.IsMSSQL() ? "@" : ":") + bare;
		}

		/// <summary>A plain name: a letter or '_' first, then letters, digits, '_', '$' or '#'.</summary>
		public static bool CheckDbOjectName(string name)
		{
			return name != null && ValidObjectName.IsMatch(name);
		}

		/// <summary>Oracle names are limited to 30 characters, SQL Server names to 128.</summary>
		public static bool CheckDbOjectName(string name, DatabaseType typeOfDb)
		{
			return CheckDbOjectName(name) && name.Length <= (typeOfDb.IsMSSQL() ? 128 : 30);
		}

		/// <summary>A name with an optional schema, each part checked on its own.</summary>
		public static bool IsValidDbObjectName(string fullName, DatabaseType typeOfDb)
		{
			bool hasSchema = SplitObjectName(fullName, out string schema, out string name);
			return (!hasSchema || CheckDbOjectName(schema)) && CheckDbOjectName(name, typeOfDb);
		}

		public static bool IsResourceBusyOracleError(Exception ex, DatabaseType typeOfDb)
		{
			return typeOfDb.IsOracle() && ex?.Message.Contains("ORA-00054") == true;
		}

		public static DBConnectionLogger ConnectDBLogger(string name, string connectionString, DatabaseType typeOfDb, string scheme)
		{
			var connection = new DBConnectionLogger(name, connectionString, typeOfDb, scheme);
			connection.Open();
			return connection;
		}

		#region reading values

		/// <summary>Converts a database value; null and DBNull give defaultValue.</summary>
		public static T ConvertValue<T>(object value, T defaultValue)
		{
			return value == null || value == DBNull.Value ? defaultValue : ChangeTypeEx<T>(value);
		}

		public static T ConvertValue<T>(IDataReader reader, int index, T defaultValue = default(T))
		{
			return ConvertValue(reader.IsDBNull(index) ? null : reader.GetValue(index), defaultValue);
		}

		public static T ConvertValue<T>(IDataReader reader, string columnName, T defaultValue = default(T))
		{
			return ConvertValue(reader, reader.GetOrdinal(columnName), defaultValue);
		}

		public static T GetValue<T>(IDataReader reader, int index, T defaultValue = default(T))
		{
			return ConvertValue(reader, index, defaultValue);
		}

		/// <summary>Converts between database values and the program's types: enums from numbers or names,
		/// numbers of any width, bool from numbers, Guid from text or bytes; DBNull gives the default.</summary>
		public static T ChangeTypeEx<T>(object value)
		{
			if (value == null || value == DBNull.Value) return default(T);
			if (value is T same) return same;
			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (type.IsEnum)
				return (T)(value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture)));
			if (type == typeof(Guid))
				return (T)(object)(value is byte[] b ? new Guid(b) : new Guid(value.ToString()));
			if (type == typeof(bool) && value is string text)
				return (T)(object)(text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("Y", StringComparison.OrdinalIgnoreCase));
			return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		/// <summary>A numeric field as int; null gives defaultValue.</summary>
		public static int ReadNumeric(IDataReader reader, int index, int defaultValue)
		{
			if (reader.IsDBNull(index)) return defaultValue;
			decimal value = Convert.ToDecimal(reader.GetValue(index), CultureInfo.InvariantCulture);
			return value > int.MaxValue ? int.MaxValue : (int)value;
		}

		/// <summary>A nullability field: 'Y'/'YES' (Oracle) or a true bit (SQL Server); null gives defaultValue != 0.</summary>
		public static bool ReadNullable(IDataReader reader, int index, int defaultValue)
		{
			if (reader.IsDBNull(index)) return defaultValue != 0;
			object value = reader.GetValue(index);
			if (value is string s) return s.StartsWith("Y", StringComparison.OrdinalIgnoreCase) || s == "1";
			return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
		}

		#endregion

		#region type maps

		/// <summary>The DbType of a column type name as the engine's dictionary reports it.</summary>
		public static DbType GetColumnDbType(DatabaseType typeOfDb, string typeName)
		{
			string t = (typeName ?? "").ToUpperInvariant();
			int paren = t.IndexOf('(');
			if (paren > 0) t = t.Substring(0, paren);
			switch (t)
			{
				case "VARCHAR2": case "VARCHAR": case "CLOB": case "TEXT": case "LONG": case "ROWID": case "SYSNAME": return DbType.AnsiString;
				case "NVARCHAR2": case "NVARCHAR": case "NCLOB": case "NTEXT": return DbType.String;
				case "CHAR": return DbType.AnsiStringFixedLength;
				case "NCHAR": return DbType.StringFixedLength;
				case "NUMBER": case "NUMERIC": case "DECIMAL": return DbType.Decimal;
				case "INT": case "INTEGER": return DbType.Int32;
				case "BIGINT": return DbType.Int64;
				case "SMALLINT": return DbType.Int16;
				case "TINYINT": return DbType.Byte;
				case "BIT": return DbType.Boolean;
				case "FLOAT": case "BINARY_DOUBLE": return DbType.Double;
				case "REAL": case "BINARY_FLOAT": return DbType.Single;
				case "MONEY": case "SMALLMONEY": return DbType.Currency;
				case "DATE": return typeOfDb.IsMSSQL() ? DbType.Date : DbType.DateTime;
				case "DATETIME": case "SMALLDATETIME": case "DATETIME2": case "TIMESTAMP": return DbType.DateTime;
				case "BLOB": case "RAW": case "LONG RAW": case "BFILE": case "IMAGE": case "VARBINARY": case "BINARY": return DbType.Binary;
				case "UNIQUEIDENTIFIER": return DbType.Guid;
				case "XML": case "XMLTYPE": return DbType.Xml;
				default: return DbType.Object;
			}
		}

		/// <summary>The engine's column type for a DbType, used where a column names no type of its own.</summary>
		public static string DBTypeName(DatabaseType typeOfDb, DbType dbType)
		{
			bool ms = typeOfDb.IsMSSQL();
			switch (dbType)
			{
				case DbType.AnsiString: return ms ? "varchar" : "VARCHAR2";
				case DbType.String: return ms ? "nvarchar" : "NVARCHAR2";
				case DbType.AnsiStringFixedLength: return ms ? "char" : "CHAR";
				case DbType.StringFixedLength: return ms ? "nchar" : "NCHAR";
				case DbType.Byte: return ms ? "tinyint" : "NUMBER";
				case DbType.Int16: return ms ? "smallint" : "NUMBER";
				case DbType.Int32: return ms ? "int" : "NUMBER";
				case DbType.Int64: return ms ? "bigint" : "NUMBER";
				case DbType.Boolean: return ms ? "bit" : "NUMBER";
				case DbType.Decimal: case DbType.Currency: return ms ? "numeric" : "NUMBER";
				case DbType.Single: case DbType.Double: return ms ? "float" : "FLOAT";
				case DbType.Date: case DbType.DateTime: return ms ? "datetime" : "DATE";
				case DbType.Binary: return ms ? "varbinary" : "BLOB";
				case DbType.Guid: return ms ? "uniqueidentifier" : "RAW";
				case DbType.Xml: return ms ? "xml" : "XMLTYPE";
				default: throw new NotSupportedException("DbType " + dbType + " has no column type");
			}
		}

		public static Type TypeFromDBType(DbType dbType)
		{
			switch (dbType)
			{
				case DbType.AnsiString: case DbType.String: case DbType.AnsiStringFixedLength: case DbType.StringFixedLength: case DbType.Xml: return typeof(string);
				case DbType.Byte: return typeof(byte);
				case DbType.SByte: return typeof(sbyte);
				case DbType.Int16: return typeof(short);
				case DbType.Int32: return typeof(int);
				case DbType.Int64: return typeof(long);
				case DbType.UInt16: return typeof(ushort);
				case DbType.UInt32: return typeof(uint);
				case DbType.UInt64: return typeof(ulong);
				case DbType.Boolean: return typeof(bool);
				case DbType.Decimal: case DbType.Currency: case DbType.VarNumeric: return typeof(decimal);
				case DbType.Single: return typeof(float);
				case DbType.Double: return typeof(double);
				case DbType.Date: case DbType.DateTime: case DbType.DateTime2: return typeof(DateTime);
				case DbType.DateTimeOffset: return typeof(DateTimeOffset);
				case DbType.Time: return typeof(TimeSpan);
				case DbType.Binary: return typeof(byte[]);
				case DbType.Guid: return typeof(Guid);
				default: return typeof(object);
			}
		}

		/// <summary>The DbType of a program type; DbType.Object when there is none.</summary>
		public static DbType DBTypeFromType(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type.IsEnum) type = Enum.GetUnderlyingType(type);
			foreach (DbType dbType in new[] { DbType.String, DbType.Byte, DbType.SByte, DbType.Int16, DbType.Int32, DbType.Int64, DbType.UInt16, DbType.UInt32,
				DbType.UInt64, DbType.Boolean, DbType.Decimal, DbType.Single, DbType.Double, DbType.DateTime, DbType.DateTimeOffset, DbType.Time, DbType.Binary, DbType.Guid })
			{
				if (TypeFromDBType(dbType) == type) return dbType;
			}
			return DbType.Object;
		}

		/// <summary>The C# keyword of a type where it has one, else its name: "int", "string", "DateTime".</summary>
		public static string SimplifiedNameFromType(Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return "bool";
				case TypeCode.Byte: return "byte";
				case TypeCode.Int16: return "short";
				case TypeCode.Int32: return "int";
				case TypeCode.Int64: return "long";
				case TypeCode.Decimal: return "decimal";
				case TypeCode.Single: return "float";
				case TypeCode.Double: return "double";
				case TypeCode.String: return "string";
				default: return type == typeof(byte[]) ? "byte[]" : type.Name;
			}
		}

		#endregion
	}
}
