/*
 * Builds parameterised SELECT commands from arrays of search conditions. SelectCommand creates the
 * command on the connection and calls SearchParameterCommand, which runs NorneniaSearchCmd once
 * per condition to grow one WHERE clause. Each condition adds its bind parameters to that same
 * command through the parameter-name helper, so the SQL text and the parameters are built
 * together. SelectCommand then either uses the clause directly or wraps the query in a ROW_NUMBER
 * window for row ranges. The nested parameter collection maps caller keys to the command's own
 * parameter names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Collections;
using System.Runtime.CompilerServices;
using Oracle.ManagedDataAccess.Client;
using System.Runtime.InteropServices;

namespace Nornenia.DB
{
	public partial class DBAccess : MarshalByRefObject 
	{
		public partial class NorneniaDBCommand : MarshalByRefObject, IDbCommand, DBAccess.ScriptSQLCommand
		{
			/// <summary>
			/// Indexer-only view over the owning command's parameters, so callers can use plain
			/// keys instead of provider-formatted parameter names.
			/// </summary>
			public class NorneniaDBParameterCollection
			{
				private Nornenia.DB.DBAccess.NorneniaDBCommand _cmd = null;
				internal  NorneniaDBParameterCollection(Nornenia.DB.DBAccess.NorneniaDBCommand cmd)
				{
					_cmd = cmd;
				}
				/// <summary>
				/// Both accessors pass the key through GetParameterName first, so reads and writes
				/// hit the same entry in the command's Parameters.
				/// </summary>
				public IDbDataParameter this[string key]
				{
					get
					{
						string name = _cmd.GetParameterName( key );
						return _cmd.Parameters[name] as IDbDataParameter;
					}
					set
					{
						string name = _cmd.GetParameterName( key );
						_cmd.Parameters[name] = value;
					}
				}
			}
			private partial class NorneniaDataReader : MarshalByRefObject, IDataReader
			{
				#region not used
				/// <summary>
				/// Members in this region return zero or throw NotImplementedException, so field
				/// data cannot be read through this reader.
				/// </summary>
				public int RecordsAffected { get { return 0; } }
				void IDisposable.Dispose() { GC.SuppressFinalize(this); }
				public int FieldCount { get { return 0; } }
				public bool GetBoolean(int i) { throw new NotImplementedException("Not Used"); }
				public byte GetByte(int i) { throw new NotImplementedException("Not Used"); }
				public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { throw new NotImplementedException("Not Used"); }
				public char GetChar(int i) { throw new NotImplementedException("Not Used"); }
				public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { throw new NotImplementedException("Not Used"); }
				public IDataReader GetData(int i) { throw new NotImplementedException("Not Used"); }
				public string GetDataTypeName(int i) { throw new NotImplementedException("Not Used"); }
				public DateTime GetDateTime(int i) { throw new NotImplementedException("Not Used"); }
				public decimal GetDecimal(int i) { throw new NotImplementedException("Not Used"); }
				public double GetDouble(int i) { throw new NotImplementedException("Not Used"); }
				public Type GetFieldType(int i) { throw new NotImplementedException("Not Used"); }
				public float GetFloat(int i) { throw new NotImplementedException("Not Used"); }
				public Guid GetGuid(int i) { throw new NotImplementedException("Not Used"); }
				public Int16 GetInt16(int i) { throw new NotImplementedException("Not Used"); }
				public int GetInt32(int i) { throw new NotImplementedException("Not Used"); }
				public Int64 GetInt64(int i) { throw new NotImplementedException("Not Used"); }
				public string GetName(int i) { throw new NotImplementedException("Not Used"); }
				public int GetOrdinal(string name) { throw new NotImplementedException("Not Used"); }
				public string GetString(int i) { throw new NotImplementedException("Not Used"); }
				public object GetValue(int i) { throw new NotImplementedException("Not Used"); }
				public int GetValues(object[] values) { throw new NotImplementedException("Not Used"); }
				public bool IsDBNull(int i) { throw new NotImplementedException("Not Used"); }
				public object this[string name] { get { throw new NotImplementedException("Not Used"); } }
				public object this[int i] { get { throw new NotImplementedException("Not Used"); } }
				#endregion
	
			}
	  }

    public static partial class NorneniaDBCommandBuilder
    {
        /// <summary>
        /// Condition index i is passed along so each condition's parameters get distinct names; the
        /// first condition opens the clause with WHERE and later ones join with AND. An empty array
        /// throws, so a non-empty condition list always yields a non-null builder.
        /// </summary>
        static StringBuilder SearchParameterCommand(Nornenia.DB.DBAccess.NorneniaDBCommand cmd, Nornenia.Archive.SearchParam[] conditions, List<ColumnInfo> infos)
        {
            if (conditions.Length == 0) throw new NorneniaArgumentException("conditions", LangString.CreateOwnRes("ParameterEmpty"));
            StringBuilder WhereString = null;
            for (int i = 0; i < conditions.Length; i++)
            {
                NorneniaSearchCmd(cmd, i, ref WhereString, conditions[i].Name, conditions[i].SearchOp, conditions[i].Not, conditions[i].Value, infos);
            }
            return WhereString;

        }
        /// <summary>
        /// Parameter name is column name plus suffix, e.g. column "AGE" and suffix "0" give "AGE0".
        /// The return value is the placeholder text written into the SQL.
        /// </summary>
        static string NorneniaSearchCmd_ReturnInParameter_GetParameterName(List<ColumnInfo> infos, Nornenia.DB.DBAccess.NorneniaDBCommand cmd, string cName, string paramName, object value)
        {
            #region  ReturnInParameter
            string InParam = cName + paramName;
			if (infos != null)
			{
				// Column lookup uses exact, case-sensitive name equality; on a match the parameter
				// is typed from the column info, otherwise only the value is bound.
				ColumnInfo info = infos.Find(delegate(ColumnInfo c) { return c.ColumnName == cName; });
				if (info != null) return cmd.AddParameterIn(InParam, info, value);
			}
			return cmd.AddParameterInValue(InParam, value);
            #endregion
        }
        /// <summary>
        /// Appends one predicate for a single condition to sb, creating sb on the first call, and
        /// registers any needed parameters on cmd.
        /// </summary>
        static void NorneniaSearchCmd(Nornenia.DB.DBAccess.NorneniaDBCommand cmd, int i, ref StringBuilder sb, string cName, Nornenia.Archive.SearchOperator searchOp, bool not, object value, List<ColumnInfo> infos)
        {
            if (sb == null)
            {
                sb = new StringBuilder("WHERE ");
            }
            else
            {
                sb.Append(" AND ");
            }
            // Auto picks Like only for a string containing '%', e.g. "AB%"; every other value,
            // including null, becomes Equal.
            if (searchOp == Nornenia.Archive.SearchOperator.Auto)
            {
                if (value != null)
                {
                    if (value.GetType() == typeof(string))
                    {
                        #region  
                        if (((string)value).Contains("%"))
                        {
                            searchOp = Nornenia.Archive.SearchOperator.Like;
                        }
                        else
                        {
                            searchOp = Nornenia.Archive.SearchOperator.Equal;
                        }
                        #endregion
                    }
                    else// value is not string
                    {
                        searchOp = Nornenia.Archive.SearchOperator.Equal;
                    }
                }
                else // value is null
                {
                    searchOp = Nornenia.Archive.SearchOperator.Equal;
                }
            }


            // A null or DBNull value under Equal or Like becomes an IS NULL or IS NOT NULL test
            // with no parameter, because "= NULL" never matches in SQL. With other operators a
            // null falls through and is bound as a value.
            if (value == null || value == DBNull.Value)
            {
                if (searchOp == Nornenia.Archive.SearchOperator.Equal || searchOp == Nornenia.Archive.SearchOperator.Like)
                {
                    // Here the negation goes inside as "IS NOT NULL", while the other branches put
                    // NOT before the column name.
                    sb.AppendFormat("{0} IS {1}NULL", cName, (not ? "NOT " : ""));
                    return;
                }
            }
            if (searchOp == Nornenia.Archive.SearchOperator.In)
            {
                // Any IEnumerable is accepted, and each element becomes its own parameter.
                IEnumerable enumValues = value as IEnumerable;
                if (enumValues == null) throw new NorneniaArgumentException("Value", LangString.CreateOwnRes("ParameterIn"));

                sb.AppendFormat("{0}{1} {2} (", (not ? "NOT " : ""), cName, Nornenia.Archive.SearchParam.QueryOperator(searchOp));

                int j = 0;
                foreach (object val in enumValues)
                {
                    if (j != 0) sb.Append(",");
                    // Suffix is condition index followed by element index, so condition 2 on
                    // column "ID" with two values binds "ID20" and "ID21".
                    sb.Append(NorneniaSearchCmd_ReturnInParameter_GetParameterName(infos, cmd, cName, i.ToString() + j, val));
                    j++;
                }
                sb.AppendFormat(")");
                return;
            }
            else if (searchOp == Nornenia.Archive.SearchOperator.Between)
            {
                // Value must enumerate to exactly two elements; zero, one or three or more all
                // throw the same argument exception.
                IEnumerable enumValues = value as IEnumerable;
                if (enumValues == null) throw new NorneniaArgumentException("Value", LangString.CreateOwnRes("ParameterBetwwen"));
                
                IEnumerator enumrator = enumValues.GetEnumerator();
                if (!enumrator.MoveNext()) throw new NorneniaArgumentException("Value", LangString.CreateOwnRes("ParameterBetwwen"));
                object start = enumrator.Current; 
                if (!enumrator.MoveNext()) throw new NorneniaArgumentException("Value", LangString.CreateOwnRes("ParameterBetwwen"));
                object end = enumrator.Current;
                if (enumrator.MoveNext()) throw new NorneniaArgumentException("Value", LangString.CreateOwnRes("ParameterBetwwen"));

                // Bounds are bound as separate parameters, e.g. condition 1 on "DT" gives names
                // "DT1.BETWEEN.0" and "DT1.BETWEEN.1".
                sb.AppendFormat("{0}{1} BETWEEN {2} AND {3}", (not ? "NOT " : ""), cName, NorneniaSearchCmd_ReturnInParameter_GetParameterName(infos, cmd, cName, i + ".BETWEEN.0", start), NorneniaSearchCmd_ReturnInParameter_GetParameterName(infos, cmd, cName, i + ".BETWEEN.1", end));
                return;
            }
            else if (searchOp == Nornenia.Archive.SearchOperator.IsNull)
            {
                // IsNull ignores value and binds no parameter.
                sb.AppendFormat("{0}{1} IS NULL", (not ? "NOT " : ""), cName);
                return;
            }
            else
            {
                // Remaining operators take their SQL text from QueryOperator and bind the value
                // once under column name plus condition index.
                sb.AppendFormat("{0}{1} {2} {3}", (not ? "NOT " : ""), cName, Nornenia.Archive.SearchParam.QueryOperator(searchOp), NorneniaSearchCmd_ReturnInParameter_GetParameterName(infos, cmd, cName, i.ToString(), value));
                return;
            }
        }

        /// <summary>
        /// Passes null column info, so every condition parameter is bound by value alone, without
        /// column typing.
        /// </summary>
        public static Nornenia.DB.DBAccess.NorneniaDBCommand SelectCommand(Nornenia.DB.DBAccess.NorneniaDBConnection con, System.Data.IDbTransaction trans, string[] selectColumns, string orderBy, string tableName, Nornenia.Archive.SearchParam[] conditions, Int32 startRow, Int32 endRow)
        {
            List<ColumnInfo> infos = null;
            return SelectCommand(con, trans, selectColumns, orderBy, tableName, conditions, infos, startRow, endRow);
        }

        /// <summary>
        /// Creates the command inside the given transaction and returns it unexecuted with its text
        /// and parameters set.
        /// </summary>
        public static Nornenia.DB.DBAccess.NorneniaDBCommand SelectCommand(Nornenia.DB.DBAccess.NorneniaDBConnection con, System.Data.IDbTransaction trans, string[] selectColumns, string orderBy, string tableName, Nornenia.Archive.SearchParam[] conditions, List<ColumnInfo> infos, Int32 startRow, Int32 endRow)
        {
            Nornenia.DB.DBAccess.NorneniaDBCommand cmd = con.CreateCommand(trans);
            cmd.CommandType = System.Data.CommandType.Text;
            
            // Column names are joined raw into the SQL text; only condition values become bind
            // parameters.
            string columns = string.Join(",", selectColumns);
            StringBuilder WhereString = SearchParameterCommand(cmd, conditions, infos);

            // startRow 0 with endRow -1 means no row range: a plain SELECT, with ORDER BY only
            // when orderBy is non-empty. Any other pair numbers rows with ROW_NUMBER over orderBy
            // and keeps RowNbr from start to end inclusive, so orderBy must be set in that case.
            if (startRow == 0 && endRow == -1)
                cmd.CommandText = string.Format("SELECT {0} FROM {1} {2} {3}", columns, tableName, WhereString.ToString(), (string.IsNullOrEmpty(orderBy) ? "" : "ORDER BY " + orderBy));
            else if (con.IsMSSQL)
                cmd.CommandText = string.Format("SELECT * FROM (SELECT {0} ,ROW_NUMBER() OVER (ORDER BY {1}) AS RowNbr FROM {2} {3}) t WHERE RowNbr >= {4} AND RowNbr <= {5}", columns, orderBy, tableName, WhereString.ToString(), cmd.AddParameterIn("start", System.Data.DbType.Int32, startRow), cmd.AddParameterIn("end", System.Data.DbType.Int32, endRow));
            else
                cmd.CommandText = string.Format("SELECT * FROM (SELECT {0} ,ROW_NUMBER() OVER (ORDER BY {3}) AS RowNbr FROM {1} {2}) t Where RowNbr >= {5} and RowNbr <= {4}", columns, tableName, WhereString.ToString(), orderBy, cmd.AddParameterIn("end", System.Data.DbType.Int32, endRow), cmd.AddParameterIn("start", System.Data.DbType.Int32, startRow));

            return cmd;
        }
    }
	}
}
