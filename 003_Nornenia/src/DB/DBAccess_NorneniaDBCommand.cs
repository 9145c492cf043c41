/*
 * Builds SQL script text from a database command for Oracle or SQL Server, and adds parameter
 * helpers, error wrapping and a data reader that yields no rows. CreateScriptForCommand and
 * CreateExecutableSqlStatementCore both read CommandText, CommandType and Parameters from the
 * object in c341e68cb9c87377d105e185057de8732. They emit one declaration per parameter through
 * CreateScriptForParamOracle or CreateScriptForParamMSSql, then append the command text, with
 * extra wrapping around stored procedure calls. When the flag ccf42605c7d5972c2d0d12d49fc5a2874 is
 * set, most name-based parameter lookups first pass the name through CheckParamPrefix.
 * CreateDBException logs the failing member, the command and the parameter values, then returns an
 * exception for the caller to throw.
 */
using A;
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using Oracle.ManagedDataAccess.Client;

namespace Nornenia.DB
{
    public partial class DBAccess
    {
        public partial class NorneniaDBCommand : System.MarshalByRefObject, System.Data.IDbCommand, System.IDisposable, ScriptSQLCommand
        {
            /// <summary>
            /// Create the script line that declares an Oracle variable for the given parameter.
            /// </summary>
            private static string CreateScriptForParamOracle(System.Data.IDbDataParameter param, out StringBuilder resetCursorSql, bool isAddingParamDeclarations = false, string paramPrefix = "p")
            {
                // An out parameter must be assigned on every path, and only the Binary and Oracle
                // Blob branches fill it through CreateScriptForBlobValue, so it starts as null.
                // Callers can therefore treat null as meaning there is no cursor reset to emit.
                resetCursorSql = null;
                string name = param.ParameterName;
                // Only names that start with the looked-up marker are renamed. In that case
                // leading colons are removed and paramPrefix is put in front, so if the marker
                // test passes, ":id" becomes "pid" with the default prefix.
                if (name.StartsWith(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(15492)))
                {
                    name = paramPrefix + name.TrimStart(new[] { ':' });
                }

                // The size is worked out for every parameter but only used by the string branches.
                // An explicit Size wins. Otherwise the length of the value's text is used, so a
                // Size of 0 with the value "abcd" gives "4". Null, empty and DBNull values fall
                // back to a fixed looked-up text.
                string size;
                if (param.Size > 0)
                    size = param.Size.ToString();
                else if ((param.Value?.ToString() ?? string.Empty) != string.Empty && param.Value != DBNull.Value)
                    size = param.Value.ToString().Length.ToString();
                else
                    size = A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(59044);

                string blobScript;
                // Each supported DbType gets its own format string, with the renamed variable name
                // at position 0. Types that are not listed, such as Guid, Time, DateTime2,
                // DateTimeOffset, Xml and VarNumeric, reach the default branch and throw.
                switch (param.DbType)
                {
                    case DbType.AnsiString:
                    case DbType.AnsiStringFixedLength:
                        // The false flag passed to ToSqlStringLiteral separates the Ansi types
                        // from the Unicode String types below, which pass true.
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(59898), name, size, ToSqlStringLiteral(param.Value, false));
                    case DbType.String:
                    case DbType.StringFixedLength:
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(59967), name, size, ToSqlStringLiteral(param.Value, true));
                    case DbType.Binary:
                        // Binary values and Oracle Blob parameters share the same blob script and
                        // format string. This call can also hand back cursor reset SQL through
                        // resetCursorSql.
                        blobScript = CreateScriptForBlobValue(param.Value, out resetCursorSql, isAddingParamDeclarations, name);
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60036), name, blobScript);
                    case DbType.Object:
                        // This cast requires every DbType.Object parameter to be an
                        // OracleParameter, and it throws InvalidCastException for any other
                        // parameter type. Only a Blob OracleDbType is scripted as a blob. Other
                        // objects go through ToSqlObjectLiteral.
                        if (((OracleParameter)param).OracleDbType == OracleDbType.Blob)
                        {
                            blobScript = CreateScriptForBlobValue(param.Value, out resetCursorSql, isAddingParamDeclarations, name);
                            return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60036), name, blobScript);
                        }
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60099), name, ToSqlObjectLiteral(param.Value));
                    case DbType.Boolean:
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60164), name, ToSqlBooleanLiteral(param.Value));
                    case DbType.Byte:
                    case DbType.SByte:
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60225), name, ToSqlIntegerLiteral(param.Value));
                    case DbType.Currency:
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60286), name, ToSqlFloatLiteral(param.Value));
                    case DbType.Decimal:
                        {
                            // A Precision of 0 counts as unset. In that case both precision and
                            // scale are taken from GetPrecisionAndScale on the value, which
                            // replaces any Scale that was set on the parameter.
                            int precision = param.Precision;
                            int scale = param.Scale;
                            if (precision == 0)
                            {
                                var precisionAndScale = GetPrecisionAndScale(param.Value);
                                precision = precisionAndScale.Item1;
                                scale = precisionAndScale.Item2;
                            }
                            return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60347), name, precision, scale, ToSqlDecimalLiteral(param.Value));
                        }
                    case DbType.Int16:
                    // Unsigned types share the format string and integer literal of the signed
                    // type of the same width.
                    case DbType.UInt16:
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60420), name, ToSqlIntegerLiteral(param.Value));
                    case DbType.Int32:
                    case DbType.UInt32:
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60481), name, ToSqlIntegerLiteral(param.Value));
                    case DbType.Int64:
                    case DbType.UInt64:
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60542), name, ToSqlIntegerLiteral(param.Value));
                    case DbType.Single:
                    case DbType.Double:
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60603), name, ToSqlFloatLiteral(param.Value));
                    case DbType.Date:
                    case DbType.DateTime:
                        return string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60666), name, ToSqlDateLiteral(param.Value));
                    default:
                        throw new NotImplementedException();
                }
            }

            /// <summary>
            /// Create a script for command. 
            /// </summary>
            /// <returns></returns>
            public string CreateScriptForCommand()
            {
                // With no command there is nothing to script, so an empty string is returned
                // instead of throwing.
                if (c341e68cb9c87377d105e185057de8732 == null)
                    return string.Empty;
                try
                {
                    var sql = new System.Text.StringBuilder();
                    // SQL Server output is simply each parameter declaration followed by the
                    // unchanged command text.
                    if (IsMSSQL)
                    {
                        foreach (System.Data.IDbDataParameter param in c341e68cb9c87377d105e185057de8732.Parameters)
                            sql.AppendLine(CreateScriptForParamMSSql(param));
                        sql.AppendLine(c341e68cb9c87377d105e185057de8732.CommandText);
                    }
                    else
                    {
                        var origSqlFromCommand = c341e68cb9c87377d105e185057de8732.CommandText;
                        // Whether the text is treated as a procedure call depends on how
                        // CommandText begins, compared without regard to case, and not on
                        // CommandType. CommandType only chooses the prefix text held in
                        // commandType.
                        var isCallingSp = origSqlFromCommand.StartsWith(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60729), StringComparison.InvariantCultureIgnoreCase);
                        var commandType = c341e68cb9c87377d105e185057de8732.CommandType == CommandType.StoredProcedure ? A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(15495) :   A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60742);

                        var regEx = new Regex(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60745));
                        // The replacement text contains the same commandType value that is passed
                        // below as the variable prefix for each parameter declaration.
                        origSqlFromCommand = regEx.Replace(origSqlFromCommand, A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60778) + commandType + A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60783));

                        // Procedure calls get an extra opening line before the declarations, an
                        // extra line before the command text, and two extra closing lines after
                        // it.
                        if (isCallingSp)
                            sql.AppendLine(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60788));
                        sql.AppendLine(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60833));
                        foreach (System.Data.IDbDataParameter param in c341e68cb9c87377d105e185057de8732.Parameters)
                            sql.AppendLine(CreateScriptForParamOracle(param, out _, false, commandType));
                        sql.AppendLine(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60848));
                        if (isCallingSp)
                            sql.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60859));
                        sql.AppendLine(origSqlFromCommand + A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(15619));
                        sql.AppendLine(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60888));
                        if (isCallingSp)
                        {
                            sql.AppendLine(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(3516));
                            sql.AppendLine(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60897));
                        }
                        sql.AppendLine(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(3516));
                    }

                    return sql.ToString();
                }
                catch (Exception)
                {
                    // Any failure while building the script returns the raw CommandText instead.
                    // This includes an unsupported DbType, which throws NotImplementedException,
                    // and a non-Oracle parameter of type DbType.Object.
                    return c341e68cb9c87377d105e185057de8732.CommandText;
                }
            }


            /// <summary>
            /// Create the script that could be used to execute the command in, for example, an sql editor tool.
            /// Type of the command behaves as - if text then put as it is, but if SP then use "EXECUTE PROC_NAME @P1,....notation".
            /// </summary>
            public string CreateExecutableSqlStatement() => CreateExecutableSqlStatement(true);

            /// <summary>
            /// Create the script that could be used to execute the command in, for example, an sql editor tool.
            /// Type of the command behaves as - if text then put as it is, but if SP then use "EXECUTE PROC_NAME @P1,....notation".
            /// </summary>
            internal string CreateExecutableSqlStatement(bool isAddingParamDeclarations = false)
            {
                // A missing command yields an empty string, so only a real scripting failure
                // reaches the logging catch below.
                if (c341e68cb9c87377d105e185057de8732 == null)
                    return string.Empty;
                try
                {
                    var comType = c341e68cb9c87377d105e185057de8732.CommandType;
                    // Only Text and StoredProcedure commands are scripted. TableDirect throws
                    // NotSupportedException, which the catch below logs together with the command
                    // text and then rethrows.
                    if (comType == CommandType.Text || comType == CommandType.StoredProcedure)
                        return CreateExecutableSqlStatementCore();
                    throw new NotSupportedException(string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60916), c341e68cb9c87377d105e185057de8732.CommandType));
                }
                catch (Exception ex)
                {
                    // The catch logs through c97b7c7fd22f323b66c62cfa0180ce662.Error with the
                    // command text, then uses a plain throw so the caller sees the original
                    // exception and stack trace.
                    c97b7c7fd22f323b66c62cfa0180ce662.Error(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60993) + c341e68cb9c87377d105e185057de8732.CommandText + A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61102), ex);
                    throw;
                }
            }

            /// <summary>
            /// Create the script that could be used to execute the command in, for example, an sql editor tool.
            /// Type of the command behaves as - if text then put as it is, but if SP then use "EXECUTE PROC_NAME @P1,....notation".
            /// </summary>
            private string CreateExecutableSqlStatementCore()
            {
                var sql = new System.Text.StringBuilder();
                StringBuilder executeParams = null;
                StringBuilder resetCursorVarSql = null;
                // If Parameters is null, the comparison null > 0 is false, so hasParameters is
                // false and no declaration block is written.
                var hasParameters = c341e68cb9c87377d105e185057de8732.Parameters?.Count > 0;
                if (hasParameters)
                {
                    if (IsOracle)
                        sql.AppendLine(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(17140));
                    foreach (System.Data.IDbDataParameter param in c341e68cb9c87377d105e185057de8732.Parameters)
                    {
                        if (IsMSSQL)
                        {
                            sql.AppendLine(CreateScriptForParamMSSql(param));
                        }
                        else
                        {
                            // Oracle declarations use a fixed looked-up prefix. The cursor reset
                            // snippets are gathered separately so they can be written after the
                            // declaration block and before the command text.
                            sql.AppendLine(CreateScriptForParamOracle(param, out var resetCurSql, true, A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(15495)));

                            if (resetCurSql != null)
                            {
                                // The cursor reset builder is created only when the first snippet
                                // arrives, so resetCursorVarSql stays null when no parameter needs
                                // a reset.
                                resetCursorVarSql ??= new StringBuilder();
                                resetCursorVarSql.AppendLine(resetCurSql.ToString());
                            }
                        }

                        if (c341e68cb9c87377d105e185057de8732.CommandType == CommandType.StoredProcedure)
                        {
                            // The separator goes before every entry except the first, because the
                            // first entry only creates the builder. For parameters P1 and P2, each
                            // entry is name, fixed text, the extra Oracle text, then the name
                            // again, and one separator lies between the two entries.
                            if (executeParams == null)
                                executeParams = new System.Text.StringBuilder();
                            else
                                executeParams.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(44531));

                            executeParams.Append(param.ParameterName);
                            executeParams.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(26881));

                            if (IsOracle)
                                executeParams.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(35436));

                            executeParams.Append(param.ParameterName);

                            if (IsMSSQL)
                            {
                                // On SQL Server, only parameters whose direction is InputOutput,
                                // Output or ReturnValue get the extra suffix. Plain input
                                // parameters do not.
                                if (param.Direction == ParameterDirection.InputOutput ||
                                    param.Direction == ParameterDirection.Output ||
                                    param.Direction == ParameterDirection.ReturnValue
                                )
                                    executeParams.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61109));
                            }
                        }
                    }
                }
                var s = c341e68cb9c87377d105e185057de8732.CommandText;
                if (IsOracle)
                {
                    // Oracle closes the declaration block only when parameters exist, which
                    // matches the opening line that was written only in the same case.
                    if (hasParameters)
                    {
                        sql.AppendLine(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(15998));
                        sql.AppendLine();
                    }
                    if (resetCursorVarSql != null)
                        sql.AppendLine(resetCursorVarSql.ToString());
                    // The regex rewrite of the command text runs only when the looked-up text is
                    // not already in it. This keeps text that already contains it from being
                    // changed twice.
                    if (s.IndexOf(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61124)) < 0)
                    {
                        var regEx = new Regex(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(60745));
                        s = regEx.Replace(s, A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61143));
                    }
                }
                // For stored procedures, SQL Server puts a prefix before the procedure name. After
                // the name, both databases append the parameter list built above, and Oracle also
                // wraps it with opening and closing texts.
                if (c341e68cb9c87377d105e185057de8732.CommandType == CommandType.StoredProcedure)
                {
                    if (IsMSSQL)
                        sql.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61154));
                }
                sql.Append(s);
                if (c341e68cb9c87377d105e185057de8732.CommandType == CommandType.StoredProcedure)
                {
                    if (IsOracle)
                        sql.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61165));
                    else
                        sql.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(1193));
                    // For a procedure with no parameters, executeParams is null, and Append with a
                    // null string adds nothing.
                    sql.Append(executeParams?.ToString());
                    if (IsOracle)
                        sql.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(910));
                }

                if (hasParameters)
                {
                    // Only s, the command text, is checked for the terminator. For a stored
                    // procedure, the parameter list appended after it does not affect whether the
                    // terminator is added.
                    if (!s.Trim().EndsWith(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(15619)))
                        sql.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(15619));
                }

                // Oracle output with parameters ends with a closing line on a new line.
                if (IsOracle & hasParameters)
                {
                    sql.AppendLine();
                    sql.AppendLine(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61168));
                }

                return sql.ToString();
            }



            #region Implementation of IDbCommand

            public void SetParameter(int i, object param)
            {
                SetParamValue(i, param);
            }

            public void SetParameter(string name, object param)
            {
                SetParamValue(name, param);
            }

            public void AddParameter(string name, DbType paramtype)
            {
                // The parameter is added as an input whose value is DBNull until SetParameter
                // supplies one.
                AddParameterIn(name, paramtype, DBNull.Value);
            }

            public string AddParameter(string name, ColumnInfo info, ParameterDirection direction)
            {
                // ColumnInfo.LenType decides which overload receives the lengths. The len and prec
                // cases pass Len1 as a size, and none or unknown cases pass -1.
                switch (info.LenType)
                {
                    case LenType.len:
                    case LenType.prec:
                        return AddParameter(name, info.DataType, direction, null, info.Len1);
                    case LenType.precAndScale:
                        // In the default unchecked context, the byte casts keep only the low 8
                        // bits, so a length of 300 becomes 44.
                        return AddParameter(name, info.DataType, direction, null, (byte)info.Len2, (byte)info.Len1);
                    case LenType.none:
                    default:
                        return AddParameter(name, info.DataType, direction, null, -1);
                }
            }

            internal IDbDataParameter InternalGetParameter(string name)
            {
                // When the flag is set, CheckParamPrefix may rewrite the name through ref, using
                // the two settings, before the Parameters collection is indexed by name.
                if (ccf42605c7d5972c2d0d12d49fc5a2874)
                {
                    CheckParamPrefix(ref name, cefcff40946494b0532d7557f8207459c, c7187447aa0ccade730d46448d738bb6c);
                }
                return (IDbDataParameter)c341e68cb9c87377d105e185057de8732.Parameters[name];
            }

            public string GetParameterValue(string name)
            {
                if (ccf42605c7d5972c2d0d12d49fc5a2874)
                {
                    CheckParamPrefix(ref name, cefcff40946494b0532d7557f8207459c, c7187447aa0ccade730d46448d738bb6c);
                }
                var valueObj = ((IDbDataParameter)c341e68cb9c87377d105e185057de8732.Parameters[name]).Value;
                // A DBNull value becomes an empty string because DBNull.ToString returns one. Only
                // a null Value gives null.
                return valueObj == null ? null : valueObj.ToString();
            }

            /// <summary> Get the parameter value. This method differ from the other method
            /// with the same name with prefix: Ex as in this method GetParameterValueEx(string name),
            /// but the other has the same name with prefix, GetParameterValue(string name). 
            /// This method is recommended in new development since this only returns the value of the
            /// input parameter where as the other returns the ToString value of the input parameter.
            /// Also this method is good when the parameter is a stored procedure parameter with 
            /// multi-output values such as array, table or clob.
            /// </summary>
            /// <param name="name">Name of the parameter.</param>
            /// <returns>the value of the parameter object as is.
            /// </returns>
            public object GetParameterValueEx(string name)
            {
                if (ccf42605c7d5972c2d0d12d49fc5a2874)
                {
                    CheckParamPrefix(ref name, cefcff40946494b0532d7557f8207459c, c7187447aa0ccade730d46448d738bb6c);
                }

                // The value is returned unchanged, so DBNull stays DBNull and output objects keep
                // their own type.
                return ((IDbDataParameter)c341e68cb9c87377d105e185057de8732.Parameters[name]).Value;
            }

            /// <summary> Get the parameter value. This method differ from the other method
            /// with the same name with prefix: Ex as in this method GetParameterValueEx(string name),
            /// but the other has the same name with prefix, GetParameterValue(string name). 
            /// This method is recommended in new development since this only returns the value of the
            /// input parameter where as the other returns the ToString value of the input parameter.
            /// Also this method is good when the parameter is a stored procedure parameter with 
            /// multi-output values such as array, table or clob.
            /// </summary>
            /// <param name="index">Index of the parameter.</param>
            /// <returns>the value of the parameter object as is.
            /// </returns>
            public object GetParameterValueEx(int index)
            {
                // Lookup by index skips the name prefix check, since no name is involved.
                return ((IDbDataParameter)c341e68cb9c87377d105e185057de8732.Parameters[index]).Value;
            }

            public IDataReader Execute()
            {
                // Execute simply delegates to ExecuteReader.
                return ExecuteReader();
            }

            private string GetCheckedParameterName(string name)
            {
                // This is the same prefix normalization as the lookups above, exposed as a
                // function so the add methods can test the resulting name.
                if (ccf42605c7d5972c2d0d12d49fc5a2874)
                {
                    CheckParamPrefix(ref name, cefcff40946494b0532d7557f8207459c, c7187447aa0ccade730d46448d738bb6c);
                }
                return name;
            }

            public void AddParameterForDataTable(DataColumn column, DataRow row)
            {
                // This overload uses the Current row version, and the column name doubles as the
                // parameter name.
                AddParameterForDataTable(column, row, DataRowVersion.Current, column.ColumnName);
            }

            public void AddParameterForDataTable(DataColumn column, DataRow row, DataRowVersion rowVersion, string parameterName)
            {
                c97b7c7fd22f323b66c62cfa0180ce662.Debug(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61177) + parameterName);
                // If a parameter with this name already exists, the call does nothing, so adding
                // the same column twice keeps the first value. This overload tests the name as
                // given, without prefix normalization.
                if (!Parameters.Contains(parameterName))
                {
                    DbType type = DBTypeFromType(column.DataType);
                    // DbType.Object is the result for column types that DBTypeFromType does not
                    // map, and they are rejected before any parameter is added.
                    if (type == DbType.Object)
                    {
                        throw new ApplicationException(string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61270), parameterName, column.DataType));
                    }
                    // The value is read for the requested row version, so Original can be used to
                    // bind the values a row held before it was edited.
                    if (row[column.ColumnName, rowVersion] == DBNull.Value)
                    {
                        AddParameterIn(parameterName, type, DBNull.Value, -1);
                        return;
                    }
                    // Convert.ChangeType converts the value to the column's declared type, and a
                    // size of -1 is passed on.
                    AddParameterIn(parameterName, type, Convert.ChangeType(row[column.ColumnName, rowVersion], column.DataType), -1);
                }
            }

            /// <summary>
            /// This overload adds an Input parameter with size 0, which the overload below turns
            /// into -1 for string types.
            /// </summary>
            public void AddParameterForDataTable(DataColumn column, string parameterName)
            {
                AddParameterForDataTable(column, parameterName, 0, ParameterDirection.Input);
            }

            public void AddParameterForDataTable(DataColumn column, string parameterName, int size, ParameterDirection direction = ParameterDirection.Input)
            {
                string checkedName = GetCheckedParameterName(parameterName);
                // Existence is tested with the normalized name, while the raw parameterName is
                // passed on to AddParameter.
                if (!Parameters.Contains(checkedName))
                {
                    DbType type = DBTypeFromType(column.DataType);
                    if (type == DbType.Object)
                    {
                        throw new ApplicationException(string.Format(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61270), parameterName, column.DataType));
                    }
                    // Only String and StringFixedLength columns use the given size, with 0 mapped
                    // to -1. Every other type gets -1, so a size of 50 on an Int32 column is
                    // ignored.
                    if (type == DbType.String || type == DbType.StringFixedLength)
                    {
                        if (size == 0)
                        {
                            AddParameter(parameterName, type, direction, null, -1);
                            return;
                        }
                        AddParameter(parameterName, type, direction, null, size);
                        return;
                    }
                    AddParameter(parameterName, type, direction, null, -1);
                }
            }

            private string ParametersToString()
            {
                // The text starts from the content of c5a54c70f9ed2a50ba6627893c72b0c40, and each
                // parameter is appended as a formatted entry with its index.
                var text = new StringBuilder(c5a54c70f9ed2a50ba6627893c72b0c40);
                try
                {
                    // A null Parameters collection counts as zero, so only the starting text is
                    // returned.
                    int count = Parameters?.Count ?? 0;
                    if (count > 0)
                    {
                        text.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61389));
                        for (int index = 0; index < count; index++)
                        {
                            object param = Parameters[index];
                            if (param == null)
                            {
                                text.AppendFormat(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61418), index);
                            }
                            else if (param is DbParameter dbParam)
                            {
                                // Both null and DBNull values are shown as the same looked-up
                                // text, so the two cannot be told apart in the output.
                                object value = dbParam.Value == DBNull.Value || dbParam.Value == null ? (object)A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(641) : dbParam.Value;
                                text.AppendFormat(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61477), index, dbParam.ParameterName, value);
                            }
                            else
                            {
                                text.AppendFormat(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61516), index, param);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure while formatting appends a fixed note and returns what was built
                    // so far. This method never throws, so it is safe to call while building an
                    // error report.
                    text.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61567));
                }
                return text.ToString();
            }

            private Exception CreateDBException(Exception ex, [CallerMemberName] string memberName = null)
            {
                // CallerMemberName fills memberName with the calling method's name at compile
                // time, so the warning names the operation that failed without callers passing it.
                c97b7c7fd22f323b66c62cfa0180ce662.WarnFormat(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61626), memberName, cff9ae67a159772dfe629502f5ad13a11, ParametersToString(), ex.Message);
                // Oracle resource-busy errors get their own exception type so callers can catch
                // them separately from the general NorneniaDBException.
                if (IsResourceBusyOracleError(ex, TypeOfDb))
                {
                    // This method returns the exception rather than throwing it, so the caller
                    // throws the result.
                    return new NorneniaDBResourceBusyOracleException(this, ex, c5a54c70f9ed2a50ba6627893c72b0c40, cff9ae67a159772dfe629502f5ad13a11, TypeOfDb);
                }
                return new NorneniaDBException(this, ex, c5a54c70f9ed2a50ba6627893c72b0c40, cff9ae67a159772dfe629502f5ad13a11, TypeOfDb);
            }

            private static void AppendParameterComment(StringBuilder sql, string text, ref ParamScriptInfo info)
            {
                // The comment always starts on a new line: fixed text, then info.Name, more fixed
                // text, the given text, and a closing text. Nothing in info is changed here.
                sql.AppendLine();
                sql.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61667));
                sql.Append(info.Name);
                sql.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61700));
                sql.Append(text);
                sql.Append(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(61725));
            }

            #endregion

            #region IDataReader Members

            private partial class NorneniaDataReader : MarshalByRefObject, IDataReader
            {
                /// <summary>
                /// The reader holds no data: IsClosed is always true, Close does nothing, and Depth
                /// and GetSchemaTable throw NotImplementedException.
                /// </summary>
                public NorneniaDataReader()
                {
                }

                public void Close()
                {
                }

                public int Depth
                {
                    get
                    {
                        throw new NotImplementedException(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(80047));
                    }
                }

                public DataTable GetSchemaTable()
                {
                    throw new NotImplementedException(A.c5fa62ee6cfe6927ab054052ec9b4745c.c693ba16b3bc0f773b644f243e543af47(80047));
                }

                public bool IsClosed
                {
                    get { return true; }
                }

                /// <summary>
                /// With only one empty result set, NextResult always reports that no further set
                /// exists.
                /// </summary>
                public bool NextResult()
                {
                    return false;
                }

                /// <summary>
                /// Read returns false on the first call, so a caller's while (reader.Read()) loop
                /// never runs its body.
                /// </summary>
                public bool Read()
                {
                    return false;
                }
            }

            #endregion
        }
    }

}
