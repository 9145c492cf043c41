/*
 * Builds parameterized INSERT, UPDATE, DELETE, SELECT and scalar commands for
 * NorneniaDBConnection, runs them, and forwards IDbConnection members to the wrapped connection in
 * c6558827dadd368007d5467cc7b0bae5f. The write helpers first test whether this instance is a
 * DBConnectionLogger; when it is, they build and run through a logging command and leave the plain
 * command null, and the paired `?.` and `??` calls send each step to whichever object exists.
 * Typed helpers take flat triples of name, DbType and value, and untyped ones take pairs of name
 * and value. The select and scalar helpers append a single "WHERE column = placeholder" clause to
 * the caller's statement. The factory methods and CreateSelect return builders or commands that
 * have not run yet, leaving execution and disposal to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.Common;


namespace Nornenia.DB
{
	public partial class DBAccess : MarshalByRefObject
	{
		public partial class NorneniaDBConnection : MarshalByRefObject, IDbConnection
		{
			#region [ Help Functions ]
			/// <summary>
			/// Returns the affected row count, or the new identity value when isIdentifyOutput is
			/// set. tableName is written as given, without BuildObjectName, so it must already
			/// carry any schema prefix.
			/// </summary>
			private int ExecuteInsert(IDbTransaction dbTrans, string tableName, string identifyFieldName, bool isIdentifyOutput, object[] args)
			{
				CheckParameterForSimpleWithType("Parameters[InParamName, InDbType, InParamValue\u0085] must be a tuple of triple values.(You may input a value like this - [ \"@ExampleField1: Nornenia.DB.DbType.Int32, 3\", \"@ExampleField2: Nornenia.DB.DbType.AnsiString, OracleTest3\" ~ ).", args);

				var thisLogger = this as DBConnectionLogger;
				bool enableLogging = thisLogger != null;

				// When logging is on, only cmdLogger is created and cmd stays null; otherwise
				// cmdLogger is null and a plain command is made. A using statement accepts a null
				// resource, so the unused one needs no guard.
				using (DBCommandLogger cmdLogger = thisLogger?.CreateCommandLogger(dbTrans))
				using (DBAccess.NorneniaDBCommand cmd = (enableLogging == true) ? null : CreateCommand(dbTrans))
				{
					// sbField collects the column list and sbValue the placeholders. The two are
					// joined only after the loop.
					StringBuilder sbField = new StringBuilder();
					StringBuilder sbValue = new StringBuilder();

					// insert adters table
					sbField.AppendFormat("INSERT INTO {0}(", tableName);
					sbValue.Append(" VALUES (");

					string inName = null;
					// Walks args in steps of three, reading args[i], args[i + 1] and args[i + 2],
					// so each entry must be a full triple. For example, ["Name",
					// DbType.AnsiString, "x", "Age", DbType.Int32, 3] runs with i = 0 and i = 3.
					for (int i = 0; i < args.Length; i += 3)
					{
						// The same name text serves as the column name in the field list and as
						// the parameter name passed to AddParameterIn.
						inName = args[i].ToString();

						// Throws before the value is used when the middle element of a triple is
						// not a DbType, and the message shows all three elements.
						if ((args[i + 1] is DbType) == false)
						{
							throw new ArgumentException(string.Format("The param must be the trio - InParamName, InDbType, InParamValue.(InParamName: {0}, InDbType: {1}, InParamValue: {2})",
								args[i], args[i + 1], args[i + 2]));
						}

						DbType colType = (DbType)args[i + 1];
						var colValue = args[i + 2];

						// The placeholder returned by AddParameterIn, not inName, is what goes
						// into the VALUES list, so each value is sent as a parameter.
						var inputParameterName = cmdLogger?.AddParameterIn(inName, colType, colValue)
							?? cmd.AddParameterIn(inName, colType, colValue);

						// The separator is added only from the second triple on, to both builders
						// at once, so columns and placeholders stay in the same order.
						if (i > 0) { sbField.Append(", "); sbValue.Append(", "); }
						sbField.Append(inName);
						sbValue.Append(inputParameterName);
					}

					// build field-value header
					sbField.Append(")");
					// The two builders are joined into "INSERT INTO T(Name, Age) VALUES (p1, p2)",
					// where p1 and p2 stand for the placeholders AddParameterIn returned.
					sbField.Append(sbValue.ToString());
					sbField.Append(")");

					if (isIdentifyOutput)
					{
						// An Int32 output parameter named "result" goes to the logging command
						// when it exists; the `== null` test routes it to cmd otherwise. The
						// appended SQL fills it, and the code reads it after execution.
						if (cmdLogger?.AddParameter("result", DbType.Int32, ParameterDirection.Output, null, 0) == null) { cmd.AddParameter("result", DbType.Int32, ParameterDirection.Output, null, 0); }

						if (IsMSSQL)
						{
							// SCOPE_IDENTITY returns the identity value made in the current scope,
							// here the row just inserted.
							sbField.Append("; SET @result = SCOPE_IDENTITY()");
						}
						else
						{
							// On this branch identifyFieldName must name a sequence, because its
							// CURRVAL is read into :result.
							sbField.AppendFormat("; SELECT {0}.CURRVAL INTO :result FROM DUAL", identifyFieldName);
						}
					}

					if (enableLogging) { cmdLogger.CommandText = sbField.ToString(); }
					else { cmd.CommandText = sbField.ToString(); }

					// newID first holds the affected row count. When the identity is asked for, it
					// is replaced below: an insert that creates identity 42 returns 42, not 1.
					int newID = cmdLogger != null ? cmdLogger.ExecuteNonQuery() : cmd.ExecuteNonQuery();
					if (isIdentifyOutput)
					{
						if (enableLogging) { newID = Convert.ToInt32(cmdLogger.GetParameterValueEx("result")); }
						else { newID = Convert.ToInt32(cmd.GetParameterValueEx("result")); }
					}

					return newID;
				}
			}
			#endregion

			#region [ ExecuteTypedUpdate ]
			/// <summary>
			/// 새로운 정보를 DBMS에 알립니다. Insert, Update, Delete가 이에 해당합니다.
			/// 성공(성공적인 입력/갱신/삭제에 따라서, 같은 명령문에 대해 DB 행의 변경이 없더라도 >0값이 리턴됩니다.)시 1이상,
			/// 실패시 -1이 리턴됩니다.
			/// </summary>
			/// <returns>성공(성공적인 입력/갱신/삭제에 따라서, 같은 명령문에 대해 DB 행의 변경이 없더라도 >0값이 리턴됩니다.)시 1이상, 실패시 -1</returns>
			public virtual int ExecuteTypedUpdate(IDbTransaction dbTrans, string schema, string tableName, string conditionName, DbType conditionType, object conditionValue, params object[] args)
			{
				// Same triple layout as ExecuteInsert, but the result is always the affected row
				// count.
				CheckParameterForSimpleWithType("Parameters[InParamName, InDbType, InParamValue\u0085] must be a tuple of triple values.(You may input a value like this - [ \"@ExampleField1: Nornenia.DB.DbType.Int32, 3\", \"@ExampleField2: Nornenia.DB.DbType.AnsiString, OracleTest3\" ~ ).", args);

				var thisLogger = this as DBConnectionLogger;
				bool enableLogging = thisLogger != null;

				using (DBCommandLogger cmdLogger = thisLogger?.CreateCommandLogger(dbTrans))
				using (DBAccess.NorneniaDBCommand cmd = (enableLogging == true) ? null : CreateCommand(dbTrans))
				{
					StringBuilder sbField = new StringBuilder();
					// Schema and table are joined by BuildObjectName before they are written into
					// the UPDATE text.
					sbField.AppendFormat("UPDATE {0} SET ", BuildObjectName(schema, tableName));

					string inName = null;
					for (int i = 0; i < args.Length; i += 3)
					{
						inName = args[i].ToString();

						if (!(args[i + 1] is DbType))
						{
							throw new ArgumentException(string.Format("The param must be the trio - InParamName, InDbType, InParamValue.(InParamName: {0}, InDbType: {1}, InParamValue: {2})",
								args[i], args[i + 1], args[i + 2]));
						}

						DbType colType = (DbType)args[i + 1];
						var colValue = args[i + 2];

						if (i > 0) { sbField.Append(", "); }
						// Each triple becomes "name = placeholder", with commas between entries,
						// and its value is registered with its declared DbType.
						sbField.AppendFormat("{0} = {1}", inName, 
							cmdLogger?.AddParameterIn(inName, colType, colValue) ?? cmd.AddParameterIn(inName, colType, colValue));
					}

					// The condition is appended last and registered without a DbType. For example,
					// one SET triple for Name and condition Id = 7 give "UPDATE S.T SET Name = p1
					// WHERE Id = p2".
					sbField.AppendFormat(" WHERE {0} = {1}", conditionName, 
						cmdLogger?.AddParameterInValue(conditionName, conditionValue) ?? cmd.AddParameterInValue(conditionName, conditionValue));

					if (enableLogging) { cmdLogger.CommandText = sbField.ToString(); }
					else { cmd.CommandText = sbField.ToString(); }

					return cmdLogger != null ? cmdLogger.ExecuteNonQuery() : cmd.ExecuteNonQuery();
				}
			}
			#endregion

			#region [ ExecuteUpdate ]
			/// <summary>
			/// 새로운 정보를 DBMS에 알립니다. Insert, Update, Delete가 이에 해당합니다.
			/// 성공(성공적인 입력/갱신/삭제에 따라서, 같은 명령문에 대해 DB 행의 변경이 없더라도 >0값이 리턴됩니다.)시 1이상,
			/// 실패시 -1이 리턴됩니다.
			/// </summary>
			/// <returns>성공(성공적인 입력/갱신/삭제에 따라서, 같은 명령문에 대해 DB 행의 변경이 없더라도 >0값이 리턴됩니다.)시 1이상, 실패시 -1</returns>
			public virtual int ExecuteUpdate(IDbTransaction dbTrans, string schema, string tableName, string conditionName, object conditionValue, params object[] args)
			{
				// Same statement shape as ExecuteTypedUpdate, but args holds pairs of name and
				// value, and no value carries a declared DbType.
				CheckParameterForSimple("You must input a value as a pair of param name and its value.", args);

				var thisLogger = this as DBConnectionLogger;
				bool enableLogging = thisLogger != null;

				using (DBCommandLogger cmdLogger = thisLogger?.CreateCommandLogger(dbTrans))
				using (DBAccess.NorneniaDBCommand cmd = (enableLogging == true) ? null : CreateCommand(dbTrans))
				{
					StringBuilder sbField = new StringBuilder();
					sbField.AppendFormat("UPDATE {0} SET ", BuildObjectName(schema, tableName));

					string inName = null;
					// Steps by two. ["Name", "x", "Age", 3] yields "Name = p1, Age = p2".
					for (int i = 0; i < args.Length; i += 2)
					{
						inName = args[i].ToString();
						var colValue = args[i + 1];

						if (i > 0) { sbField.Append(", "); }
						sbField.AppendFormat("{0} = {1}", inName, cmdLogger?.AddParameterInValue(inName, colValue) ?? cmd.AddParameterInValue(inName, colValue));
					}

					sbField.AppendFormat(" WHERE {0} = {1}", conditionName, cmdLogger?.AddParameterInValue(conditionName, conditionValue) ?? cmd.AddParameterInValue(conditionName, conditionValue));

					// Exactly one branch runs: the logging command when it exists, otherwise the
					// plain command.
					if (enableLogging) 
					{ 
						cmdLogger.CommandText = sbField.ToString();
						return cmdLogger.ExecuteNonQuery();
					}

					cmd.CommandText = sbField.ToString();
					return cmd.ExecuteNonQuery();
				}
			}
			#endregion

			#region [ ExecuteSelect ]
			/// <summary>
			/// 지정한 조건에 맞는 값들을 읽어옵니다.
			/// </summary>
			/// <returns>ADO.NET DataReader</returns>
			public IDataReader ExecuteSelect(IDbTransaction dbTrans, string selectStatement, string colName, object colValue)
			{
				using (DBAccess.NorneniaDBCommand cmd = CreateCommand(dbTrans))
				{
					// A WHERE clause is always appended, so selectStatement must not already have
					// one. BuildParamName(colName, false) gives the placeholder text, which has to
					// match the parameter that AddParameterInValue registers on the next line.
					cmd.CommandText = string.Format("{0} WHERE {1} = {2}", selectStatement, colName, BuildParamName(colName, false));
					cmd.AddParameterInValue(colName, colValue);
					return cmd.ExecuteReader();
				}
			}

			public IDataReader ExecuteTypedSelect(IDbTransaction dbTrans, string selectStatement, string colName, DbType colType, object colValue)
			{
				using (DBAccess.NorneniaDBCommand cmd = CreateCommand(dbTrans))
				{
					// Same as the untyped overload, except that the condition value is bound with
					// the given colType.
					cmd.CommandText = string.Format("{0} WHERE {1} = {2}", selectStatement, colName, BuildParamName(colName, false));
					cmd.AddParameterIn(colName, colType, colValue);
					return cmd.ExecuteReader();
				}
			}

			/// <summary>
			/// 지정한 조건에 맞는 값들을 읽어옵니다.
			/// </summary>
			/// <returns>ADO.NET DataReader</returns>
			public IDataReader ExecuteSelect(IDbTransaction dbTrans, string selectStatement)
			{
				using (DBAccess.NorneniaDBCommand cmd = CreateCommand(dbTrans))
				{
					// The statement runs exactly as given, with no parameters added.
					cmd.CommandText = selectStatement;
					var v = cmd.ExecuteReader();
					return v;
				}
			}
			#endregion

			/// <summary>
			/// 쿼리 명령문을 실행합니다.
			/// </summary>
			/// <returns>성공(성공적인 입력/갱신/삭제에 따라서, 같은 명령문에 대해 DB 행의 변경이 없더라도 >0값이 리턴됩니다.)시 1이상, 실패시 -1</returns>
			/// <seealso cref="NorneniaDBCommand.ExecuteNonQuery()"/>
			public virtual int ExecuteNonQuery(IDbTransaction dbTrans, string statement)
			{
				return ExecuteNonQuery_Internal(dbTrans, statement);
			}

			protected virtual int ExecuteNonQuery_Internal(IDbTransaction dbTrans, string statement, bool? forceLoggingCheck = null)
			{
				using (DBAccess.NorneniaDBCommand cmd = CreateCommand(dbTrans, statement))
				{
					// The logging check stays on only when the caller passes true. A null value
					// makes `!forceLoggingCheck ?? true` true, true makes it false, and false
					// makes it true.
					bool isTurnOffLoggingCheck = !forceLoggingCheck ?? true;

					if(isTurnOffLoggingCheck)
						cmd.TurnOffLoggingCheck();

					return cmd.ExecuteNonQuery();
				}
			}
			#region [ ExecuteScalar ]

			public object ExecuteScalar(IDbTransaction dbTrans, string selectStatement)
			{
				using (DBAccess.NorneniaDBCommand cmd = CreateCommand(dbTrans))
				{
					cmd.CommandText = selectStatement;
					return cmd.ExecuteScalar();
				}
			}

			public object ExecuteScalar(IDbTransaction dbTrans, string selectStatement, string colName, object colValue)
			{
				using (DBAccess.NorneniaDBCommand cmd = CreateCommand(dbTrans))
				{
					// Builds the same WHERE clause as ExecuteSelect and returns the first column
					// of the first row.
					cmd.CommandText = string.Format("{0} WHERE {1} = {2}", selectStatement, colName, BuildParamName(colName, false));
					cmd.AddParameterInValue(colName, colValue);
					return cmd.ExecuteScalar();
				}
			}

			/// <summary>
			/// 타입지정 조건을 붙여 ExecuteScalar를 수행합니다.
			/// </summary>
			public object ExecuteTypedScalar(IDbTransaction dbTrans, string selectStatement, string colName, DbType colType, object colValue)
			{
				using (DBAccess.NorneniaDBCommand cmd = CreateCommand(dbTrans))
				{
					cmd.CommandText = string.Format("{0} WHERE {1} = {2}", selectStatement, colName, BuildParamName(colName, false));
					cmd.AddParameterIn(colName, colType, colValue);
					return cmd.ExecuteScalar();
				}
			}
			#endregion

			/// <summary>
			/// 지정된 정보를 삭제합니다.
			/// </summary>
			/// <param name="scheme">스키마</param>
			/// <param name="tableName">테이블 이름</param>
			/// <param name="colName">조건 컬럼</param>
			/// <param name="colValue">조건 값</param>
			/// <returns>성공적으로 수행시 0보다 큰 수</returns>
			public virtual int ExecuteDelete(IDbTransaction dbTrans, string scheme, string tableName, string colName, object colValue)
			{
				// Joins scheme and tableName, then passes (DbType)(-1) in place of a column type;
				// the delete builder's AddConditionEqual decides how that value is used.
				return ExecuteTypedDelete(dbTrans, BuildObjectName(scheme, tableName), colName, (DbType)(-1), colValue);
			}

			/// <summary>
			/// 지정된 정보를 삭제합니다.
			/// </summary>
			/// <param name="fullTableName">테이블 전체 이름</param>
			/// <param name="colName">조건 컬럼</param>
			/// <param name="colValue">조건 값</param>
			/// <returns>성공적으로 수행시 0보다 큰 수</returns>
			public virtual int ExecuteDelete(IDbTransaction dbTrans, string fullTableName, string colName, object colValue)
			{
				return ExecuteTypedDelete(dbTrans, fullTableName, colName, (DbType)(-1), colValue);
			}

			/// <summary>
			/// 지정된 정보를 삭제합니다.
			/// </summary>
			/// <param name="fullTableName">테이블 전체 이름</param>
			/// <param name="colName">조건 컬럼</param>
			/// <param name="colValue">조건 값</param>
			/// <returns>성공적으로 수행시 0보다 큰 수</returns>
			public virtual int ExecuteTypedDelete(IDbTransaction dbTrans, string fullTableName, string colName, DbType colType, object colValue)
			{
				var thisLogger = this as DBConnectionLogger;
				bool enableLogging = thisLogger != null;

				// Either a logging delete builder or a plain one is created, never both, and only
				// the one that exists adds the equality condition and runs.
				using (DBCommandBuilderLogger.Delete cmdLogger = thisLogger?.CreateDeleteLogger(dbTrans, fullTableName))
				using (DBAccess.NorneniaDBCommandBuilder.Delete delCmd = (enableLogging == true) ? null : CreateDelete(dbTrans, fullTableName))
				{
					if (cmdLogger != null)
					{
						cmdLogger.AddConditionEqual(colName, colType, colValue);
						return cmdLogger.Execute();
					}
					else
					{
						delCmd.AddConditionEqual(colName, colType, colValue);
						return delCmd.Execute();
					}
				}
			}

			/// <summary>
			/// 지정된 정보를 삭제합니다.
			/// </summary>
			/// <param name="scheme">스키마</param>
			/// <param name="tableName">테이블명</param>
			/// <param name="colName">조건 컬럼</param>
			/// <param name="colValue">조건 값</param>
			/// <returns>성공적으로 수행시 0보다 큰 수</returns>
			public virtual int ExecuteTypedDelete(IDbTransaction dbTrans, string scheme, string tableName, string colName, DbType colType, object colValue)
			{
				return ExecuteTypedDelete(dbTrans, BuildObjectName(scheme, tableName), colName, colType, colValue);
			}


			/// <summary>
			/// 지정된 정보를 삭제합니다.
			/// </summary>
			/// <param name="table">테이블</param>
			/// <param name="column">조건 컬럼</param>
			/// <param name="value">조건 값</param>
			/// <returns>성공적으로 수행시 0보다 큰 수</returns>
			public virtual int ExecuteTypedDelete(IDbTransaction dbTrans, NorneniaDBTableInfo table, ColumnInfo column, object value)
			{
				var thisLogger = this as DBConnectionLogger;
				bool enableLogging = thisLogger != null;

				// table.TableName is used as the full table name, and the condition comes from the
				// ColumnInfo with the "=" operator.
				using (DBCommandBuilderLogger.Delete cmdLogger = thisLogger?.CreateDeleteLogger(dbTrans, table.TableName))
				using (DBAccess.NorneniaDBCommandBuilder.Delete delCmd = (enableLogging == true) ? null : CreateDelete(dbTrans, table.TableName))
				{
					if (cmdLogger != null)
					{
						cmdLogger.AddCondition(column, "=", value);
						return cmdLogger.Execute();
					}

					delCmd.AddCondition(column, "=", value);
					return delCmd.Execute();
				}
			}

			/// <summary>
			/// None of the factories below run anything. Each returns a builder bound to this
			/// connection and dbTrans, and the caller adds values or conditions and executes it.
			/// </summary>
			public virtual DBAccess.NorneniaDBCommandBuilder.Insert CreateInsert(IDbTransaction dbTrans, string fullTableName)
			{
				return new DBAccess.NorneniaDBCommandBuilder.Insert(this, dbTrans, fullTableName);
			}

			public virtual DBAccess.NorneniaDBCommandBuilder.Insert CreateInsert(IDbTransaction dbTrans, string fullTableName, IDictionary<string, object> values)
			{
				return new DBAccess.NorneniaDBCommandBuilder.Insert(this, dbTrans, null, fullTableName, values);
			}

			public virtual DBAccess.NorneniaDBCommandBuilder.Insert CreateInsert(IDbTransaction dbTrans, string fullTableName, IList<string> fields)
			{
				return new DBAccess.NorneniaDBCommandBuilder.Insert(this, dbTrans, null, fullTableName, fields);
			}

			public virtual DBAccess.NorneniaDBCommandBuilder.Update CreateUpdate(IDbTransaction dbTrans, string fullTableName)
			{
				return new DBAccess.NorneniaDBCommandBuilder.Update(this, dbTrans, fullTableName);
			}

			public virtual DBAccess.NorneniaDBCommandBuilder.Update CreateUpdate(IDbTransaction dbTrans, string fullTableName, IList<string> fieldList, IList<string> conditionList)
			{
				return new DBAccess.NorneniaDBCommandBuilder.Update(this, dbTrans, null, fullTableName, fieldList, conditionList);
			}

			public virtual DBAccess.NorneniaDBCommandBuilder.Update CreateUpdate(IDbTransaction dbTrans, string fullTableName, IDictionary<string, object> values, IDictionary<string, object> conditions)
			{
				return new DBAccess.NorneniaDBCommandBuilder.Update(this, dbTrans, null, fullTableName, values, conditions);
			}

			public virtual DBAccess.NorneniaDBCommandBuilder.Delete CreateDelete(IDbTransaction dbTrans, string fullTableName)
			{
				return new DBAccess.NorneniaDBCommandBuilder.Delete(this, dbTrans, fullTableName);
			}

			public virtual DBAccess.NorneniaDBCommandBuilder.Delete CreateDelete(IDbTransaction dbTrans, string fullTableName, IDictionary<string, object> conditions)
			{
				return new DBAccess.NorneniaDBCommandBuilder.Delete(this, dbTrans, fullTableName, conditions);
			}

			public virtual DBAccess.NorneniaDBCommandBuilder.Delete CreateDelete(IDbTransaction dbTrans, string fullTableName, IList<string> fieldList)
			{
				return new DBAccess.NorneniaDBCommandBuilder.Delete(this, dbTrans, fullTableName, fieldList);
			}

			public virtual DBAccess.NorneniaDBCommandBuilder.StoredProcedure CreateProc(IDbTransaction dbTrans, string fullProcName)
			{
				return new DBAccess.NorneniaDBCommandBuilder.StoredProcedure(this, dbTrans, fullProcName);
			}

			public virtual DBAccess.NorneniaDBCommandBuilder.StoredProcedure CreateProc(IDbTransaction dbTrans, string fullProcName, IDictionary<string, object> inputParams)
			{
				return new DBAccess.NorneniaDBCommandBuilder.StoredProcedure(this, dbTrans, fullProcName, inputParams);
			}


			/// <summary>
			/// Returns an unexecuted command that the caller must run and dispose. A negative
			/// limitRows means no row limit.
			/// </summary>
			public DBAccess.NorneniaDBCommand CreateSelect(IDbTransaction trans, int limitRows, string selectValues, string selectTable, IDictionary<string, object> conditions)
			{
				DBAccess.NorneniaDBCommand cmd = CreateCommand(trans);
				cmd.CommandType = CommandType.Text;

				string strSelect = "Select ";
				string strConditions = null;

				// SQL Server limits rows with TOP inside the SELECT, while Oracle gets a ROWNUM
				// test added to the WHERE clause further down.
				if (limitRows >= 0 && IsMSSQL)
					strSelect = string.Format("SELECT TOP {0} {1} FROM {2}", limitRows, selectValues, selectTable);
				else
					strSelect = string.Format("SELECT {0} FROM {1}", selectValues, selectTable);

				if (conditions != null && conditions.Count > 0)
				{
					foreach (string key in conditions.Keys)
					{
						// Adding a string to null gives that string, so a null strConditions marks
						// the first condition and selects " WHERE " over " AND ". With {A: 1} and
						// limitRows 10 on Oracle, the text becomes "SELECT * FROM T WHERE A=p1 AND
						// ROWNUM <= 10".
						if (strConditions == null)
							strConditions += " WHERE " + key + "=" + cmd.AddParameterInValue(key, conditions[key]);
						else
							strConditions += " AND " + key + "=" + cmd.AddParameterInValue(key, conditions[key]);
					}
				}

				if (limitRows >= 0 && IsOracle)
				{
					if (strConditions == null)
						strConditions += " WHERE ROWNUM <= " + limitRows;
					else
						strConditions += " AND ROWNUM <= " + limitRows;
				}

				cmd.CommandText = strSelect + strConditions;

				return cmd;
			}

			public DBAccess.NorneniaDBCommand CreateSelect(IDbTransaction trans, int limitRows, string selectValues, string selectTable, params object[] conditions)
			{
				// conditions holds pairs of column name and value, which become equality tests
				// joined by AND.
				CheckParameterForSimple("You must input a value as a pair of column name and column value.", conditions);

				DBAccess.NorneniaDBCommand cmd = CreateCommand(trans);
				cmd.CommandType = CommandType.Text;

				string strSelect = "SELECT ";
				string strConditions = null;

				if (limitRows >= 0 && IsMSSQL)
					strSelect = string.Format("SELECT TOP {0} {1} FROM {2}", limitRows, selectValues, selectTable);
				else
					strSelect = string.Format("SELECT {0} FROM {1}", selectValues, selectTable);

				if (conditions != null && conditions.Length > 0)
				{
					string key;
					object value;

					// Reads conditions[i] and conditions[i + 1], so the array must hold whole
					// pairs.
					for (int i = 0; i < conditions.Length; i += 2)
					{
						key = conditions[i].ToString();
						value = conditions[i + 1];

						if (strConditions == null) strConditions += " WHERE "; else strConditions += " AND ";

						strConditions += key + "=" + cmd.AddParameterInValue(key, value);
					}
				}

				if (limitRows >= 0 && IsOracle)
				{
					if (strConditions == null) strConditions += " WHERE ROWNUM <= " + limitRows;
					else strConditions += " AND ROWNUM <= " + limitRows;
				}

				cmd.CommandText = strSelect + strConditions;

				return cmd;
			}

			#region [ IDbConnection Members ]
			#region [ BeginTransaction ]
			public virtual IDbTransaction BeginTransaction()
			{
				// The connection is checked before the call is passed to the wrapped connection.
				CheckConnection();
				return c6558827dadd368007d5467cc7b0bae5f.BeginTransaction();
			}

			public virtual IDbTransaction BeginTransaction(IsolationLevel il)
			{
				CheckConnection();
				return c6558827dadd368007d5467cc7b0bae5f.BeginTransaction(il);
			}
			#endregion

			public virtual void ChangeDatabase(string databaseName)
			{
				CheckConnection();
				c6558827dadd368007d5467cc7b0bae5f.ChangeDatabase(databaseName);
			}

			#region [ ChangeUserPassword ]
			/// <summary>
			/// 사용자 암호를 변경합니다.
			/// </summary>
			/// <param name="userName">사용자 이름</param>
			/// <param name="oldPassword">암호</param>
			/// <param name="newPassword">신규 암호</param>
			/// <returns>반환값은 없습니다. 오류가 날 경우 예외가 발생합니다.</returns>
			public void ChangeUserPassword(string userName, string oldPassword, string newPassword)
			{
				// Runs outside any transaction.
				using (NorneniaDBCommand cmd = CreateCommand(null))
				{
					if (IsMSSQL)
					{
						// On SQL Server a stored procedure performs the change and receives the
						// old password, new password and user name as parameters.
						cmd.CommandText = "Proc_ChangeUserPassword";
						cmd.CommandType = CommandType.StoredProcedure;
						cmd.AddParameterIn("@OldPassword", DbType.AnsiString, oldPassword);
						cmd.AddParameterIn("@NewPassword", DbType.AnsiString, newPassword);
						cmd.AddParameterIn("@UserName", DbType.AnsiString, userName);
					}
					else
					{
						// On the other branch oldPassword is not used. Single and double quotes
						// are removed from both values, and the user name is upper-cased, so
						// "app_user" becomes "APP_USER".
						cmd.CommandText = string.Format(
							"ALTER USER \"{0}\" IDENTIFIED BY \"{1}\"",
							userName.Replace("'", "").Replace("\"", "").ToUpper(), newPassword.Replace("'", "").Replace("\"", ""));
					}

					cmd.ExecuteNonQuery();
				}
			}
			#endregion
			#region [ Close ]
			public virtual void Close()
			{
				// Returns without doing anything when no connection object has been created yet.
				DbConnection dbCon = this.c6558827dadd368007d5467cc7b0bae5f;
				if (dbCon == null) return;

				dbCon.Close();
			}
			#endregion
			#region [ ConnectionString ]
			public virtual string ConnectionString
			{
				get
				{
					var con = c6558827dadd368007d5467cc7b0bae5f;
					// Returns null while no connection object exists.
					if (con == null) return null;
					return con.ConnectionString;
				}

				set
				{
					// The connection object is created before its ConnectionString is set, so the
					// assignment always has a target.
					if (c6558827dadd368007d5467cc7b0bae5f == null) c6558827dadd368007d5467cc7b0bae5f = Connect(null, TypeOfDb);

					var (cs, _tm, dbmode) = BuildConnectionString(value);
					// DbMode.Both leaves DatabaseMode at its current value; any other mode
					// replaces it.
					var (tm, m) = (_tm, dbmode == DbMode.Both ? DatabaseMode : dbmode);

					c6558827dadd368007d5467cc7b0bae5f.ConnectionString = cs;
					ce797f7793f4e76babfa3d9d41feed09e = tm;
					DatabaseMode = m;
					// The mode exactly as parsed, including Both, is stored apart from
					// DatabaseMode.
					this.c9976c451bebcad35b97e34b4c6c4d444 = dbmode;
				}
			}
			#endregion
			#endregion
		}
	}
}
