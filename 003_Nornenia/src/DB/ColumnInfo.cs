using System;
using System.Data;
using System.Linq;

namespace Nornenia.DB
{
	/// <summary>A column of a table: its name, DbType, the engine's type name and its lengths.</summary>
	[Serializable]
	public class ColumnInfo
	{
		/// <summary>Type name that stands for "the engine's type for DataType".</summary>
		public const string GenericType = "::TABLEINT:NULL::";

		private static readonly string[] TypesWithLength = { "VARCHAR2", "NVARCHAR2", "CHAR", "NCHAR", "RAW", "NUMBER", "FLOAT", "VARCHAR", "NVARCHAR", "VARBINARY", "BINARY", "NUMERIC", "DECIMAL" };

		public ColumnInfo(string name, DbType dataType, string type, LenType lenType, int len1, int len2 = 0, bool nullable = true)
		{
			Name = name;
			DataType = dataType;
			Type = type;
			LenType = lenType;
			Len1 = len1;
			Len2 = len2;
			Nullable = nullable;
		}

		public string Name { get; set; }
		public string ColumnName => Name;
		public DbType DataType { get; set; }
		public string Type { get; set; }
		public LenType LenType { get; set; }
		public int Len1 { get; set; }
		public int Len2 { get; set; }
		public bool Nullable { get; set; }
		public string DefaultValue { get; set; }
		/// <summary>True puts the name in quotes in the definition.</summary>
		public bool UseQuotesOverride { get; set; }

		/// <summary>"NAME TYPE(len) [DEFAULT x] [NOT NULL]" for the connection's engine, with the column's own default.</summary>
		public string ToSqlDefinition(DBAccess.NorneniaDBConnection connection)
		{
			return ToSqlDefinition(connection, DefaultValue);
		}

		public string ToSqlDefinition(DBAccess.NorneniaDBConnection connection, string defaultDefinition)
		{
			bool ms = connection.IsMSSQL;
			string type = Type == GenericType || string.IsNullOrEmpty(Type) ? DBAccess.DBTypeName(connection.TypeOfDb, DataType) : Type;
			string name = !UseQuotesOverride ? Name : ms ? "[" + Name + "]" : "\"" + Name + "\"";
			string sql = name + " " + type;
			if (TypesWithLength.Contains(type.ToUpperInvariant()))
			{
				bool noLength = Len1 <= 0 || Len1 == int.MaxValue;
				if (LenType == LenType.precAndScale && !noLength) sql += "(" + Len1 + "," + Len2 + ")";
				else if (LenType != LenType.none) sql += noLength ? (ms && LenType == LenType.len ? "(max)" : "") : "(" + Len1 + ")";
			}
			if (!string.IsNullOrEmpty(defaultDefinition)) sql += " DEFAULT " + defaultDefinition;
			if (!Nullable) sql += " NOT NULL";
			return sql;
		}

		/// <summary>Puts the engine's type name in place of the generic type name.</summary>
		public void TypeReplaceByDBType(DatabaseType typeOfDb)
		{
			if (Type == GenericType || string.IsNullOrEmpty(Type)) Type = DBAccess.DBTypeName(typeOfDb, DataType);
		}

		/// <summary>Puts the generic type name in place of the engine's name for DataType.</summary>
		public void ReplaceFromDBTypeToGeneric(DatabaseType typeOfDb)
		{
			if (string.Equals(Type, DBAccess.DBTypeName(typeOfDb, DataType), StringComparison.OrdinalIgnoreCase)) Type = GenericType;
		}
	}

	/// <summary>A column of a DBTable: the ColumnInfo with its key, default and identity settings.</summary>
	[Serializable]
	public class DBColumn : DBColumnBase
	{
		public DBColumn(string fullTableName, ColumnInfo column) : base(fullTableName, column.Name)
		{
			Column = column;
		}

		public ColumnInfo Column { get; }
		public bool IsPrimaryKey { get; set; }
		public DBForeignKeyColumn ForeignKey { get; set; }
		public bool IsForeignKeyColumn => ForeignKey != null;
		public string DefaultValue { get => Column.DefaultValue; set => Column.DefaultValue = value; }
		public IdentitySpecification Identity { get; private set; }

		public static new DBColumn FromColumnInfo(string fullTableName, ColumnInfo column)
		{
			return new DBColumn(fullTableName, column);
		}

		public void SetIdentity(int increment, int seed)
		{
			Identity = new IdentitySpecification(increment, seed);
		}

		public void ClearIdentity()
		{
			Identity = null;
		}
	}
}
