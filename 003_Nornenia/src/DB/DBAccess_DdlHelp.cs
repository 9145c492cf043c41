using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Nornenia.DB
{
public partial class DBAccess
{
public partial class NorneniaDBConnection
{

		#region DB Object Informations

		/// <summary>
		/// Checks whether the specified view in the schema exists.
		/// </summary>
		/// <param name="scheme">Scheme</param>
		/// <param name="viewName">View-Name</param>
		/// <param name="dbTrans">The database transaction</param>
		/// <returns>if view exists returns <b>true</b>, otherwise <b>false</b> </returns>
		public bool ViewExists(string scheme, string viewName, IDbTransaction dbTrans)
		{
			// The schema is checked with the general rule, the view name with the rule for the
			// current database type.
			if (!(CheckDbOjectName(scheme))) throw new ArgumentException("Invalid Schema " + scheme, "scheme");
			if (!(CheckDbOjectName(viewName, this.TypeOfDb))) throw new ArgumentException("Invalid View-Name " + viewName, "viewName");
			using (var cmd= (CreateCommand(dbTrans)))
			{
				if (this.TypeOfDb==DatabaseType.SQLSERVER)
				{
					cmd.CommandText = "sp_VIEW_INFO";
					Object param1 = cmd.AddParameterInValue("VIEWNAME", viewName);
					Object param2 = cmd.AddParameterInValue("SCHEMANAME", scheme);
					Object param3 = cmd.AddParameterInValue("VIEW_OWNER", DBNull.Value);
					Object param4 = cmd.AddParameterInValue("REQUESTTYPE", "ViewExists");
					cmd.CommandType = CommandType.StoredProcedure;
				}
				else
				{
					// AddParameterInValue returns the placeholder text, so values are bound as
					// parameters and only placeholders end up in the SQL. The owner is
					// upper-cased, but the view name is compared as passed and must match the
					// dictionary's case.
					cmd.CommandText = string.Format("SELECT ALL_VIEWS.* FROM ALL_VIEWS WHERE VIEW_NAME={0} AND OWNER={1}", 
					cmd.AddParameterInValue("VIEW_NAME", viewName), 
					cmd.AddParameterInValue("OWNER", scheme.ToUpper()));
					cmd.CommandType = CommandType.Text;
				}      
				// True as soon as at least one row matches.
				using (var r = cmd.ExecuteReader()) return r.Read();
			}
		}

		/// <summary>
		/// Checks whether the specified synonym the synonym list exists.
		/// </summary>
		/// <param name="fulltableName">Schema.Table</param>
		/// <param name="dbTrans">The database transaction</param>
		/// <returns></returns>
		public bool SynonymExists(string fulltableName, IDbTransaction dbTrans)
		{
			string scheme, tableName;
			SplitObjectName(fulltableName, out scheme, out tableName);
			return SynonymExists(scheme, tableName, dbTrans);
		}

		/// <summary>
		/// Checks whether the specified synonym the synonym list exists.
		/// </summary>
		/// <param name="scheme">Schema-name</param>
		/// <param name="tableName">Table name</param>
		/// <param name="dbTrans">The database transaction</param>
		/// <returns>if synonym exists returns <b>true</b>, otherwise <b>false</b> </returns>
		public bool SynonymExists(string scheme, string tableName, IDbTransaction dbTrans)
		{
			if (!(CheckDbOjectName(scheme))) throw new ArgumentException("Invalid Schema " + scheme, "scheme");
			if (!(CheckDbOjectName(tableName, this.TypeOfDb))) throw new ArgumentException("Invalid Tablename " + tableName, "tableName");
			using (var cmd= (CreateCommand(dbTrans)))
			{
				if (this.TypeOfDb==DatabaseType.SQLSERVER)
				{
					bool useInternalSchema = false;
					using (var c = (CreateCommand(dbTrans)))
					{
						// Yields 1 when a schema named Nornenia exists and 0 otherwise; that
						// decides which of the two lookups below is used.
						c.CommandText = "select case when  schema_id('Nornenia') is not null then 1 else 0 end"; //can we use procedure sp_NORNENIA_SYNONYM_INFO
						c.CommandType = CommandType.Text;
						object o = (c.ExecuteScalar());
						// A null scalar is treated as the schema being absent.
						if (o != null) useInternalSchema = (Convert.ToBoolean(o));
						else useInternalSchema = (false);
					}
					if (useInternalSchema)
					{
						cmd.CommandText = "sp_NORNENIA_SYNONYM_INFO";
					}
					else
					{
						// Only synonyms with a non-zero parent_object_id count; the owner is
						// compared in upper case.
						cmd.CommandText = string.Format("select case when exists (select 1 from SYS.synonyms  where SYS.synonyms.parent_object_id<>0 AND SYS.synonyms.name ={0} AND SCHEMA_NAME(SYS.synonyms.schema_id)={1}) then 1 else 0 end", 
						cmd.AddParameterInValue("syn_name", tableName), 
						cmd.AddParameterInValue("owner", scheme.ToUpper()));
					}
					cmd.CommandType = CommandType.Text;
	            
				}
				else
				{
					// Only synonyms with a non-null TABLE_NAME count, and the owner is matched
					// against TABLE_OWNER.
					cmd.CommandText = string.Format("select case when exists (select 1 from ALL_SYNONYMS  where ALL_SYNONYMS.TABLE_NAME IS NOT NULL AND ALL_SYNONYMS.SYNONYM_NAME={0} AND ALL_SYNONYMS.TABLE_OWNER={1}) then 1 else 0 end from dual", cmd.AddParameterInValue("syn_name", tableName), cmd.AddParameterInValue("owner", scheme.ToUpper()));
					cmd.CommandType = CommandType.Text;
				}
				object o2 = (cmd.ExecuteScalar());
				// The query returns 1 or 0; a null result is reported as false.
				if (o2 != null) return (Convert.ToBoolean(o2));
				else return (false);
			}
		}


		/// <summary>
		/// Gets the asynonym base object.
		/// </summary>
		/// <param name="fulltableName">Schema.Table</param>
		/// <param name="dbTrans">The database transaction</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentException">Invalid Tablename " + tableName</exception>
		public string GetSynonymBaseObject(string fulltableName, IDbTransaction dbTrans)
		{
			string scheme, tableName;
			SplitObjectName(fulltableName, out scheme, out tableName);
			return GetSynonymBaseObject(scheme, tableName, dbTrans);
		}

		/// <summary>
		/// Gets the  Schema.Table for asynonym in current database.
		/// </summary>
		/// <param name="scheme">Schema-name</param>
		/// <param name="tableName">Table name</param>
		/// <param name="dbTrans">The database transaction</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentException">Invalid Tablename " + tableName</exception>
		public string GetSynonymBaseObject(string scheme, string tableName, IDbTransaction dbTrans)
		{
			if (!(CheckDbOjectName(scheme))) throw new ArgumentException("Invalid Schema " + scheme, "scheme");
			if (!(CheckDbOjectName(tableName, this.TypeOfDb))) throw new ArgumentException("Invalid Tablename " + tableName, "tableName");
			using (var cmd= (CreateCommand(dbTrans)))
			{
				if (this.TypeOfDb==DatabaseType.SQLSERVER)
				{
					cmd.CommandText = string.Format("select referenced_schema_name+'.'+referenced_entity_name  from SYS.synonyms  where SYS.synonyms.parent_object_id<>0 AND SYS.synonyms.name ={0} AND SCHEMA_NAME(SYS.synonyms.schema_id)={1}", 
					cmd.AddParameterInValue("syn_name", tableName), 
					cmd.AddParameterInValue("owner", scheme.ToUpper()));
					cmd.CommandType = CommandType.Text;
				}
				else
				{
					cmd.CommandText = string.Format("select TABLE_OWNER || '.' || TABLE_NAME from ALL_SYNONYMS  where ALL_SYNONYMS.TABLE_NAME IS NOT NULL AND ALL_SYNONYMS.SYNONYM_NAME={0} AND ALL_SYNONYMS.TABLE_OWNER={1}", 
					cmd.AddParameterInValue("syn_name", tableName), 
					cmd.AddParameterInValue("owner", scheme.ToUpper()));
					cmd.CommandType = CommandType.Text;
				}
				Object obj = (cmd.ExecuteScalar());
				// With no matching synonym the input name is returned as scheme.tableName in its
				// original case, so callers can use the result whether or not a synonym exists.
				if (obj != null) return (Convert.ToString(obj));
				else return (scheme + "." + tableName);
			}
		}




		#endregion
		#region DbUtil

		/// <summary>
		/// Returns the typed definition used to name the custom collection types and procedures (Oracle-only)
		/// </summary>
		/// <param name="dbType">the DbType of values in the array</param>
		/// <returns>the typed definition</returns>
		private static string ToTypedDefinition(DbType dbType)
		{
			switch (dbType)
			{
				case DbType.AnsiString:
				case DbType.AnsiStringFixedLength:
					return "VARCHAR2";
				case DbType.String:
				case DbType.StringFixedLength:
					return "NVARCHAR2";
				case DbType.Currency:
				case DbType.Decimal:
				case DbType.Double:
				case DbType.Int16:
				case DbType.Int32:
				case DbType.Int64:
				case DbType.Single:
					return "NUMBER";
				case DbType.Date:
				case DbType.DateTime:
					return "DATE";
				default:
					throw new NotSupportedException(string.Format("DbType {0} is not supported for array parameters", dbType));
			}
		}

		/// <summary>
		/// prepare the Array parameter for a procedure call(Oracle-only)
		/// </summary>
		/// <param name="dbTran">DataBase Transaction</param>
		/// <param name="scheme">the scheme userd for custom collection-types</param>
		/// <param name="dbType">the DbType of values in the array</param>
		/// <param name="data">the data array</param>
		/// <returns>the type name to cast</returns>
		public string OracleMakeArrayParameter<T>(IDbTransaction dbTran, string scheme, DbType dbType, T[] data)
		{
			using (NorneniaStopWatch.Create(c32bc6ec5fb0eb743930fd11d85233f33, "OracleMakeArrayParameter: arg1={0} arg2={1}", scheme as object, dbType as object))
			{
				// Throws NotSupportedException for unsupported element types before any command is
				// created.
				string td = ToTypedDefinition(dbType);
				// Type and procedure names come from the schema and the typed definition. Example:
				// scheme ARCH with AnsiString gives ARCH.TN_VARCHAR2 and
				// ARCH.sp_NORNENIA_PARR_VARCHAR2.
				string typeName = scheme + ".TN_" + td;
				using (var cmd = CreateCommand(dbTran))
				{
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = scheme + ".sp_NORNENIA_PARR_" + td; //typed definition limited to 30 characters
					cmd.AddParameterArrayOra<T>("FT", typeName, dbType, data);
					cmd.TurnOffLoggingCheck();
					cmd.ExecuteNonQuery();
				}
				// The array is handed over once by the procedure call above; the returned text is
				// a subquery that reads it back through TF_FIELD so it can follow an IN.
				return "(Select column_value from table( SELECT " + scheme + ".TF_FIELD('FT', :" + td + ")))";
			}
		}


		public string GetListConditionForIN<T>(IDbTransaction dbTrans, string scheme, T[] ids, DbType? dbType = null)
		{
			if (IsMSSQL)
			{
				// SQL Server gets an inline literal list. Strings are quoted with embedded quotes
				// doubled, so {"a","O'B"} becomes 'a','O''B'. Other types are joined as text, so
				// {1,2,3} becomes 1,2,3. An empty string array yields '' and an empty other array
				// yields an empty string.
				if (typeof(T)==typeof(string)) return "'"+ (String.Join("','", ids.Select(id => Convert.ToString(id).Replace("'", "''"))))+"'";
				else return String.Join(",", ids);
			}

			// Without an explicit type, strings are sent as AnsiString, which maps to VARCHAR2;
			// other element types go through DBTypeFromType.
			if (!dbType.HasValue) dbType = typeof(T) == typeof(string) ? System.Data.DbType.AnsiString : DBAccess.DBTypeFromType(typeof(T));
			return OracleMakeArrayParameter(dbTrans, scheme, dbType.Value, ids);
		}



		/// <summary>
		/// Ensures the specified Oracle 'sequence' is existing
		/// returns <b>true</b> if database objecct have created otherwise <b>false</b>!
		/// </summary> 
		/// <param name="fullObjectName">Full table name (owner.tablename)</param>
		/// <param name="dbTrans">The database transaction</param>
		/// <returns>returns <b>true</b> if database objecct have created otherwise <b>false</b></returns>
		public virtual bool OracleEnsureSequence(string fullObjectName, IDbTransaction dbTrans)
		{
			// DDL permission is checked before the existence check, so a disallowed call throws
			// even when the sequence already exists.
			CheckDdlAllowed();
			// Returns true only when this call issued the CREATE; an existing sequence leaves the
			// database unchanged.
			if (!OracleSequenceExists(fullObjectName, dbTrans))
			{
				int r = ExecuteNonQuery(dbTrans, string.Format("CREATE SEQUENCE {0}", fullObjectName));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Detects whether the specified sequence(oracle only) exists.
		/// </summary>
		/// <param name="fullObjectName">Schema-Name.Sequence-Name</param>
		/// <param name="dbTrans">The database transaction</param>
		/// <returns></returns>
		public bool OracleSequenceExists(string fullObjectName, IDbTransaction dbTrans)
		{
			// On SQL Server, type 'SO' marks a sequence object, and OBJECT_ID resolves the full
			// name exactly as passed.
			if (IsMSSQL)
			{
				using (var cmd= CreateCommand(dbTrans))
				{
					cmd.CommandText = "SELECT object_id FROM sys.objects where (type='SO' AND object_id = OBJECT_ID(" + cmd.AddParameterInValue("syn_name", fullObjectName) + "))";
					return cmd.ExecuteScalar() != null;
				}
			}
			else
			{
				string scheme, seqName;
				SplitObjectName(fullObjectName, out scheme, out seqName);
				using (var cmd= CreateCommand(dbTrans))
				{
					// Without a schema, only sequences of the current user are searched; both
					// parts are upper-cased for the Oracle dictionary.
					if (string.IsNullOrEmpty(scheme))
					{
						cmd.CommandText = string.Format("SELECT * FROM USER_SEQUENCES WHERE SEQUENCE_NAME = {0}", cmd.AddParameterInValue("syn_name", seqName.ToUpper()));

					}
					else
					{
						cmd.CommandText = string.Format("SELECT * FROM ALL_SEQUENCES WHERE SEQUENCE_NAME = {0} AND SEQUENCE_OWNER = {1}", cmd.AddParameterInValue("syn_name", seqName.ToUpper()), cmd.AddParameterInValue("owner", scheme.ToUpper()));

					}
					cmd.CommandType = CommandType.Text;
					using (var r = cmd.ExecuteReader())
						return r.Read();
				}
			}
		}

		#endregion
		///<private>
		/// demo to check foreign key existance
		///</private>
		public bool ConstraintExists(string owner, string tableName, string foreignKeyName, IDbTransaction dbTrans)
		{
			using (var cmd= (CreateCommand(dbTrans)))
			{
				if (this.TypeOfDb==DatabaseType.SQLSERVER)
				{

					// All three names are upper-cased with null-propagation, so a null argument is
					// bound as a null value.
					cmd.CommandText = "select 1 " +
						"from INFORMATION_SCHEMA.CONSTRAINT_TABLE_USAGE ctu " +
						"right join INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc ON ctu.CONSTRAINT_NAME = tc.CONSTRAINT_NAME " +
						"where ctu.TABLE_NAME = " + cmd.AddParameterInValue("table_name", tableName?.ToUpper()) + " and ctu.TABLE_SCHEMA = " + cmd.AddParameterInValue("owner", owner?.ToUpper()) + " and ctu.CONSTRAINT_NAME = " + cmd.AddParameterInValue("constraint_name", foreignKeyName?.ToUpper());
				}
				else
				{
					// CONSTRAINT_TYPE 'R' restricts the match to referential (foreign key)
					// constraints.
					cmd.CommandText = "SELECT 1 " +
						"from ALL_CONSTRAINTS ctu " +
						"where ctu.CONSTRAINT_TYPE = 'R' AND ctu.TABLE_NAME = " + cmd.AddParameterInValue("table_name", tableName?.ToUpper()) + " and ctu.OWNER = " + cmd.AddParameterInValue("owner", owner?.ToUpper()) + " and ctu.CONSTRAINT_NAME = " + cmd.AddParameterInValue("constraint_name", foreignKeyName?.ToUpper());
				}
				cmd.CommandType = CommandType.Text;
				using (var r = cmd.ExecuteReader())
					return r.Read();
			}
		}

		///<private>
		/// demo to check index existance
		///</private>
		public bool IndexExists(string owner, string tableName, string indexName, IDbTransaction dbTrans)
		{
			using (var cmd= (CreateCommand(dbTrans)))
			{
				if (this.TypeOfDb==DatabaseType.SQLSERVER)
				{
					cmd.CommandText = "select 1 " +
						"from sys.indexes " +
						"where OBJECT_NAME(OBJECT_ID)= " + cmd.AddParameterInValue("table_name", tableName?.ToUpper()) + " and schema_name(schema_id) = " + cmd.AddParameterInValue("owner", owner?.ToUpper()) + " and name= " + cmd.AddParameterInValue("index_name", indexName?.ToUpper());
				}
				else
				{
					cmd.CommandText = "SELECT 1 " +
						"from ALL_INDEXES ctu " +
						"where ctu.TABLE_NAME= " + cmd.AddParameterInValue("table_name", tableName?.ToUpper()) + " and ctu.OWNER = " + cmd.AddParameterInValue("owner", owner?.ToUpper()) + " and ctu.INDEX_NAME= " + cmd.AddParameterInValue("index_name", indexName?.ToUpper());
				}
				cmd.CommandType = CommandType.Text;
				using (var r = cmd.ExecuteReader())
					return r.Read();
			}
		}




		protected string MsSqlObjectId(NorneniaDBCommand cmd, string fullTableName)
		{
			string tn, sn;
			var ret = SplitObjectName(fullTableName, out sn, out tn);
			// Schema and table are bound separately and joined in SQL. Example: PARM.TABFORM gives
			// OBJECT_ID(schema + N'.' + table) with two parameters; a name without a schema binds
			// only the table.
			if (string.IsNullOrEmpty(sn)) return string.Format("OBJECT_ID({0})", cmd.AddParameterInValue("table_name", tn));
			else return string.Format("OBJECT_ID({0} + N'.' + {1})", cmd.AddParameterInValue("schema", sn), cmd.AddParameterInValue("table_name", tn));
		}





		///<summary>
		/// Reads table columns information from specified table name and database transaction
		///</summary>
		///<param name="tr">database transaction</param>
		///<param name="fullTableName">the full table name like PARM.TABLENAME</param>
		///<returns></returns>
		public List<ColumnInfo> ReadTableColums(IDbTransaction tr, string fullTableName)
		{
			var ret = new List<ColumnInfo>();
			string comm;
			string sn, tn;
			SplitObjectName(fullTableName, out  sn, out tn);
			using (var cmd= CreateCommand(tr))
			{
				if (IsMSSQL)
				{
					// Rows are ordered by COLUMN_ID so the list follows the table's column order.
					comm = "SELECT c.name, t.name as typthe,c.max_length,c.precision,c.scale,c.is_nullable, object_definition(c.default_object_id)" +
						" FROM SYS.COLUMNS as C inner join SYS.types  as t ON c.TYPE_ID=t.TYPE_ID AND c.OBJECT_ID = ";
					if (string.IsNullOrEmpty(sn))
					{
						comm += string.Format("OBJECT_ID({0}) inner join SYS.Types as P ON c.TYPE_ID=P.TYPE_ID ORDER by C.COLUMN_ID", cmd.AddParameterInValue("table_name", tn));
					}
					else
					{
						comm += string.Format("OBJECT_ID({0} + N'.' + {1}) inner join SYS.Types as P ON c.TYPE_ID=P.TYPE_ID ORDER by C.COLUMN_ID", cmd.AddParameterInValue("schema", sn), cmd.AddParameterInValue("table_name", tn));
					}
				}
				else
				{
					if (string.IsNullOrEmpty(sn))
					{
						comm = string.Format("SELECT COLUMN_NAME, DATA_TYPE, DATA_LENGTH, DATA_PRECISION, DATA_SCALE, NULLABLE, DATA_DEFAULT FROM USER_TAB_COLUMNS WHERE TABLE_NAME={0}", cmd.AddParameterInValue("table_name", tn.ToUpper()));
					}
					else
					{
						comm = string.Format("SELECT COLUMN_NAME, DATA_TYPE, DATA_LENGTH, DATA_PRECISION, DATA_SCALE, NULLABLE, DATA_DEFAULT FROM ALL_TAB_COLUMNS WHERE TABLE_NAME={0} AND OWNER = {1}", cmd.AddParameterInValue("table_name", tn.ToUpper()), cmd.AddParameterInValue("schema", sn.ToUpper()));
					}
					// DATA_DEFAULT is an Oracle LONG column; -1 makes the provider fetch the whole
					// LONG value instead of a truncated prefix.
					cmd.InitialLONGFetchSize=-1;
				}
				cmd.CommandTimeout=c14519bb586a73c59f307c57041585607;
				cmd.CommandText = comm;
				using (var r = cmd.ExecuteReader())
				{
					while (r.Read())
					{
						string name = r.GetString(0);
						string typ = r.GetString(1);
						LenType lt;
						// Numeric fields that are null are read as -1, which the rules below treat
						// as no fixed size.
						int len = DBAccess.ReadNumeric(r, 2, -1);
						int prec = DBAccess.ReadNumeric(r, 3, -1);
						int scale = DBAccess.ReadNumeric(r, 4, -1);
						bool nullable = DBAccess.ReadNullable(r, 5, -1);
						string datadefault = DBAccess.ConvertValue<string>(r, 6);


						// Any type whose name contains DATE keeps LenType.none. Others become
						// precAndScale when both precision and scale are positive, prec when the
						// scale is zero, and otherwise len with the length copied into precision.
						lt = LenType.none;
						// On SQL Server, sysname is always treated as a length-typed column.
						if (IsMSSQL && typ.Equals("sysname", StringComparison.InvariantCultureIgnoreCase))
						{
							lt=LenType.len;
						}
						else if (typ.IndexOf("DATE", StringComparison.InvariantCultureIgnoreCase) < 0)
						{
							if (prec > 0 && scale > 0) lt = LenType.precAndScale;
							else if (prec > 0 && scale == 0) lt = LenType.prec;
							else
							{
									prec=len;	lt = LenType.len;
							}
						}
						if (typ.Equals("NVARCHAR2", StringComparison.InvariantCultureIgnoreCase) ||
							typ.Equals("NCHAR", StringComparison.InvariantCultureIgnoreCase) ||
							typ.Equals("NVARCHAR", StringComparison.InvariantCultureIgnoreCase) ||
							typ.Equals("NTEXT", StringComparison.InvariantCultureIgnoreCase))
						{
							// N-types report their length in bytes at two bytes per character, so
							// precision is half of it. Example: a length of 100 gives a precision
							// of 50. A negative length means no fixed size and maps to
							// Int32.MaxValue.
							if (len >= 0) prec = len / 2;
							else prec = Int32.MaxValue; //max(int)
						}
						// Large-object, row-id, GUID and XML types always get precision
						// Int32.MaxValue.
						if (typ.Equals("ROWID", StringComparison.InvariantCultureIgnoreCase) ||
							typ.Equals("UROWID", StringComparison.InvariantCultureIgnoreCase) ||
							typ.Equals("CLOB", StringComparison.InvariantCultureIgnoreCase) ||
							typ.Equals("BLOB", StringComparison.InvariantCultureIgnoreCase) ||
							typ.Equals("NCLOB", StringComparison.InvariantCultureIgnoreCase) ||
							typ.Equals("LONG", StringComparison.InvariantCultureIgnoreCase) ||
							typ.Equals("UNIQUEIDENTIFIER", StringComparison.InvariantCultureIgnoreCase) ||
							typ.Equals("XML", StringComparison.InvariantCultureIgnoreCase))
						{
							prec = Int32.MaxValue;
						}
						// This runs after every earlier branch, so any negative length (also the
						// -1 read for a null) always ends with precision Int32.MaxValue, whatever
						// the type.
						if (len < 0) prec = Int32.MaxValue; //max(int)
						ColumnInfo info = new ColumnInfo(name, DBAccess.GetColumnDbType(this.TypeOfDb, typ), typ, lt, prec, scale, nullable);
						info.DefaultValue=datadefault;
						ret.Add(info);
					}
				}
			}
			return ret;
		}


		/// <summary>
		/// Checks wheater specified table or view includes the column name.
		/// </summary>
		/// <param name="tr">database transaction</param>
		/// <param name="fullTableName">Full Table or view name (Like PARM.TABFORM)</param>
		/// <param name="columnName">The Column name</param>
		/// <returns>if column exists returns <b>true</b>; otherwise <b>false</b></returns>
		public bool CheckTableColumn(IDbTransaction tr, string fullTableName, string columnName)
		{
			// A table that does not exist yields an empty list and so false; names are compared
			// case-insensitively.
			var arr = ReadTableColums(tr, fullTableName);
			foreach (ColumnInfo a in arr)
			{
				if (a.Name.Equals(columnName, StringComparison.InvariantCultureIgnoreCase)) return true;
			}
			return false;
		}





		/// <summary>
		/// Ensures the table colum.
		/// </summary>
		/// <param name="tr">database transaction</param>
		/// <param name="fullTableName">Full Table or view name (Like PARM.TABFORM)</param>
		/// <param name="columnInfo">Column information.</param>
		/// <param name="defaultValueDefinition">Maybe overloaded by caller - contains <b>default definition value</b> content for really added column</param>
		/// <returns>Added information <c>true</c> if added, otherwise <c>false</c> when already existing</returns>
		public bool EnsureTableColum(IDbTransaction tr, string fullTableName, ColumnInfo columnInfo ,string defaultValueDefinition)
		{
			CheckDdlAllowed();
			// DDL permission is checked first; the column is added only when no column of that
			// name exists.
			if (!CheckTableColumn(tr, fullTableName, columnInfo.Name))
			{
				AddTableColum(tr, fullTableName,columnInfo, defaultValueDefinition);
				return true;
			}
			return false;
		}






		internal static string makeAlterTableTypeString(string fullTableName, string newdef, string colName)
		{
			// The "$#" marker is removed from the entire statement, not just the definition.
			// Example: ("PARM.T", " NVARCHAR(50) ", "COL") gives "ALTER TABLE PARM.T ALTER COLUMN
			// COL NVARCHAR(50)".
			return string.Format("ALTER TABLE {0} ALTER COLUMN {1} {2}", fullTableName, colName, newdef.Trim()).Replace("$#", "");
		}

	}
}
}
