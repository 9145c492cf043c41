using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Nornenia.DB
{
	public partial class DBAccess
	{
		/// <summary>Builders of INSERT, UPDATE, DELETE and procedure calls; each value goes in as a parameter.</summary>
		public static partial class NorneniaDBCommandBuilder
		{
			/// <summary>The command and table a builder works on; DbType -1 takes the type from the value.</summary>
			public abstract class Builder : MarshalByRefObject, IDisposable
			{
				protected readonly NorneniaDBCommand cmd;
				protected readonly string table;
				protected readonly List<string> conditions = new List<string>();

				protected Builder(NorneniaDBConnection connection, IDbTransaction transaction, string table)
				{
					cmd = connection.CreateCommand(transaction);
					this.table = table;
				}

				protected string AddParameter(string name, DbType type, object value, int size = -1) =>
					(int)type == -1 ? cmd.AddParameterInValue(name, value) : cmd.AddParameterIn(name, type, value, size);

				public void SetParamValue(string name, object value) => cmd.SetParamValue(name, value);

				/// <summary>The prefix of a condition's parameter name, where a column may also be set.</summary>
				protected virtual string ConditionPrefix => "";

				public void AddConditionEqual(string name, DbType type, object value) =>
					conditions.Add(name + " = " + AddParameter(ConditionPrefix + name, type, value));

				public void AddConditionEqual(string name, object value) => AddConditionEqual(name, (DbType)(-1), value);

				public void AddCondition(ColumnInfo column, string op, object value) =>
					conditions.Add(column.Name + " " + op + " " + cmd.AddParameterIn(ConditionPrefix + column.Name, column, value));

				protected string Where => conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions);

				/// <summary>The statement's text.</summary>
				protected abstract string BuildText();

				public virtual int Execute()
				{
					if (string.IsNullOrEmpty(cmd.CommandText)) cmd.CommandText = BuildText();
					return cmd.ExecuteNonQuery();
				}

				public void Dispose() => cmd.Dispose();
			}

			public class Insert : Builder
			{
				private readonly List<string> names = new List<string>();
				private readonly List<string> placeholders = new List<string>();

				public Insert(NorneniaDBConnection connection, IDbTransaction transaction, string fullTableName)
					: base(connection, transaction, fullTableName)
				{
				}

				public Insert(NorneniaDBConnection connection, IDbTransaction transaction, string scheme, string tableName, IDictionary<string, object> values)
					: base(connection, transaction, BuildObjectName(scheme, tableName))
				{
					foreach (var v in values) AddValue(v.Key, v.Value);
				}

				/// <summary>Columns without values yet; SetParamValue gives each row's values.</summary>
				public Insert(NorneniaDBConnection connection, IDbTransaction transaction, string scheme, string tableName, IList<string> fields)
					: base(connection, transaction, BuildObjectName(scheme, tableName))
				{
					foreach (string f in fields) AddValue(f, null);
				}

				public void AddValue(string name, object value) => AddValue(name, (DbType)(-1), value);

				public void AddValue(string name, DbType type, object value, int size = -1)
				{
					names.Add(name);
					placeholders.Add(AddParameter(name, type, value, size));
				}

				public void AddValue(string name, DbType type, object value, byte scale, byte precision)
				{
					names.Add(name);
					placeholders.Add(cmd.AddParameter(name, type, ParameterDirection.Input, value, scale, precision));
				}

				/// <summary>Fixes the statement; later rows only set new values.</summary>
				public void Prepare() => cmd.CommandText = BuildText();

				public bool IsPrepared() => !string.IsNullOrEmpty(cmd.CommandText);

				protected override string BuildText() =>
					string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table, string.Join(", ", names), string.Join(", ", placeholders));
			}

			public class Update : Builder
			{
				private readonly List<string> sets = new List<string>();

				public Update(NorneniaDBConnection connection, IDbTransaction transaction, string fullTableName)
					: base(connection, transaction, fullTableName)
				{
				}

				public Update(NorneniaDBConnection connection, IDbTransaction transaction, string scheme, string tableName, IList<string> fieldList, IList<string> conditionList)
					: base(connection, transaction, BuildObjectName(scheme, tableName))
				{
					foreach (string f in fieldList) AddSet(f, (DbType)(-1), null);
					foreach (string c in conditionList) AddConditionEqual(c, null);
				}

				public Update(NorneniaDBConnection connection, IDbTransaction transaction, string scheme, string tableName, IDictionary<string, object> values, IDictionary<string, object> conditions)
					: base(connection, transaction, BuildObjectName(scheme, tableName))
				{
					foreach (var v in values) AddSet(v.Key, (DbType)(-1), v.Value);
					foreach (var c in conditions) AddConditionEqual(c.Key, c.Value);
				}

				protected override string ConditionPrefix => "w_";

				public void AddSet(string name, DbType type, object value, int size = -1) => sets.Add(name + " = " + AddParameter(name, type, value, size));

				protected override string BuildText() => string.Format("UPDATE {0} SET {1}{2}", table, string.Join(", ", sets), Where);
			}

			public class Delete : Builder
			{
				public Delete(NorneniaDBConnection connection, IDbTransaction transaction, string fullTableName)
					: base(connection, transaction, fullTableName)
				{
				}

				public Delete(NorneniaDBConnection connection, IDbTransaction transaction, string fullTableName, IDictionary<string, object> conditions)
					: base(connection, transaction, fullTableName)
				{
					foreach (var c in conditions) AddConditionEqual(c.Key, c.Value);
				}

				/// <summary>Condition columns without values yet; SetParamValue gives them.</summary>
				public Delete(NorneniaDBConnection connection, IDbTransaction transaction, string fullTableName, IList<string> fieldList)
					: base(connection, transaction, fullTableName)
				{
					foreach (string f in fieldList) AddConditionEqual(f, null);
				}

				protected override string BuildText() => "DELETE FROM " + table + Where;
			}

			public class StoredProcedure : Builder
			{
				public StoredProcedure(NorneniaDBConnection connection, IDbTransaction transaction, string fullProcName)
					: base(connection, transaction, fullProcName)
				{
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = fullProcName;
				}

				public StoredProcedure(NorneniaDBConnection connection, IDbTransaction transaction, string fullProcName, IDictionary<string, object> inputParams)
					: this(connection, transaction, fullProcName)
				{
					foreach (var p in inputParams) cmd.AddParameterInValue(p.Key, p.Value);
				}

				protected override string BuildText() => table;
			}
		}
	}
}
