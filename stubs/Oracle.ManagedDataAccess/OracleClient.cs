// Stand-in for the Oracle client Oracle.ManagedDataAccess.Client (ODP.NET), which no registry here serves.
// Only the members the project calls. The work is handed on to MySqlConnector against a MariaDB server started
// with sql_mode=ORACLE (sequences, DUAL, ROWNUM, PL/SQL blocks); setup.sql holds the Oracle dictionary views.
// What MariaDB's Oracle mode lacks is bridged here: ":name" markers become "@name", NVARCHAR2/NCLOB become
// VARCHAR2/CLOB, an index name loses its schema prefix, and "DELETE t" gets its FROM.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>The numbers are MySqlConnector's, so the ProviderType of a schema table read from MariaDB is an OracleDbType.</summary>
    public enum OracleDbType
    {
        Varchar2 = MySqlDbType.VarChar, Char = MySqlDbType.String, Clob = MySqlDbType.LongText, Blob = MySqlDbType.LongBlob,
        Raw = MySqlDbType.VarBinary, Decimal = MySqlDbType.NewDecimal, Int32 = MySqlDbType.Int32, Int64 = MySqlDbType.Int64,
        Double = MySqlDbType.Double, Date = MySqlDbType.DateTime, TimeStamp = MySqlDbType.Timestamp, NVarchar2 = -2, Array = -3
    }

    public sealed class OracleConnection : DbConnection
    {
        internal readonly MySqlConnection Inner = new MySqlConnection();

        public OracleConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString { get => Inner.ConnectionString; set => Inner.ConnectionString = value; }
        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Close() => Inner.Close();
        public override void Open() => Inner.Open();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            Inner.BeginTransaction(isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel);
        protected override DbCommand CreateDbCommand() => new OracleCommand { Connection = this };
        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class OracleCommand : DbCommand
    {
        private static readonly Regex NationalTypes = new Regex(@"\bN(VARCHAR2|CLOB)\b", RegexOptions.IgnoreCase);
        private static readonly Regex IndexSchema = new Regex(@"(CREATE\s+(UNIQUE\s+)?INDEX\s+)[A-Za-z0-9_$#]+\.", RegexOptions.IgnoreCase);
        private static readonly Regex DeleteWithoutFrom = new Regex(@"^(\s*DELETE)\s+(?!FROM\b)", RegexOptions.IgnoreCase);
        private readonly MySqlCommand inner = new MySqlCommand();
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();
        private OracleConnection connection;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get => inner.CommandTimeout; set => inner.CommandTimeout = value; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        /// <summary>Oracle fetches LONG columns in pieces; MariaDB hands the whole text, so the size is only kept.</summary>
        public int InitialLONGFetchSize { get; set; }
        protected override DbParameterCollection DbParameterCollection => parameters;
        protected override DbConnection DbConnection
        {
            get => connection;
            set { connection = (OracleConnection)value; inner.Connection = connection?.Inner; }
        }
        protected override DbTransaction DbTransaction
        {
            get => inner.Transaction;
            set => inner.Transaction = (MySqlTransaction)value;
        }

        public override void Cancel() => inner.Cancel();
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new OracleParameter();

        public override int ExecuteNonQuery() => Run(() => inner.ExecuteNonQuery());
        public override object ExecuteScalar() => Run(() => inner.ExecuteScalar());
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Run(() => inner.ExecuteReader(behavior));

        private T Run<T>(Func<T> execute)
        {
            Bind();
            try
            {
                T result = execute();
                CopyBack();
                return result;
            }
            catch (MySqlException ex)
            {
                throw new OracleException(ex);
            }
        }

        /// <summary>Hands the text and the parameters on to the MariaDB command.</summary>
        private void Bind()
        {
            var names = new HashSet<string>(parameters.Items.Select(p => OracleParameterCollection.Bare(p.ParameterName)), StringComparer.OrdinalIgnoreCase);
            string sql = CommandType == CommandType.Text ? RewriteMarkers(CommandText ?? "", names) : CommandText;
            sql = DeleteWithoutFrom.Replace(IndexSchema.Replace(NationalTypes.Replace(sql, "$1"), "$1"), "$1 FROM ");
            inner.CommandText = sql;
            inner.CommandType = CommandType;
            inner.Parameters.Clear();
            foreach (OracleParameter p in parameters.Items)
            {
                // Parameters are matched to markers by name here. ODP.NET binds by position unless
                // BindByName is set, so a collection whose order differs from the markers binds
                // differently there.
                var mp = new MySqlParameter("@" + OracleParameterCollection.Bare(p.ParameterName), p.Value ?? DBNull.Value) { Direction = p.Direction };
                if (p.DbTypeSet) mp.DbType = p.DbType;
                inner.Parameters.Add(mp);
            }
        }

        private void CopyBack()
        {
            for (int i = 0; i < parameters.Count; i++)
                if (parameters.Items[i].Direction != ParameterDirection.Input)
                    parameters.Items[i].Value = inner.Parameters[i].Value;
        }

        /// <summary>":name" of a bound parameter becomes "@name"; quoted text, quoted names and comments stay.</summary>
        internal static string RewriteMarkers(string sql, ICollection<string> names)
        {
            var sb = new StringBuilder(sql.Length);
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'' || c == '"')
                {
                    int end = sql.IndexOf(c, i + 1);
                    if (end < 0) end = sql.Length - 1;
                    sb.Append(sql, i, end - i + 1);
                    i = end;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    int end = sql.IndexOf('\n', i);
                    if (end < 0) end = sql.Length - 1;
                    sb.Append(sql, i, end - i + 1);
                    i = end;
                }
                else if (c == ':' && i + 1 < sql.Length && (char.IsLetter(sql[i + 1]) || sql[i + 1] == '_'))
                {
                    int end = i + 1;
                    while (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_')) end++;
                    string name = sql.Substring(i + 1, end - i - 1);
                    sb.Append(names.Contains(name) ? '@' : ':').Append(name);
                    i = end - 1;
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }

    /// <summary>A server error under Oracle's number where one matches: missing table 942, lock timeout 54.</summary>
    [Serializable]
    public sealed class OracleException : DbException
    {
        internal OracleException(MySqlException ex)
            : base(string.Format("ORA-{0:D5}: {1}", Map(ex.Number), ex.Message), ex)
        {
        }

        private OracleException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Only these two MariaDB numbers are translated; any other keeps its own number, so
        /// duplicate key 1062 reads "ORA-01062". Unlike ODP.NET's OracleException, this one has no
        /// Number property: the number is only in the message.
        /// </summary>
        private static int Map(int number) => number == 1146 ? 942 : number == 1205 ? 54 : number;
    }

    public sealed class OracleParameter : DbParameter
    {
        private DbType dbType = DbType.String;
        private OracleDbType oracleDbType = OracleDbType.NVarchar2;
        internal bool DbTypeSet;

        public override DbType DbType
        {
            get => dbType;
            set
            {
                dbType = value;
                DbTypeSet = true;
                // Any DbType other than Binary or String gives Varchar2 here, where ODP.NET maps
                // numeric and date DbTypes to the matching OracleDbType.
                oracleDbType = value == DbType.Binary ? OracleDbType.Blob : value == DbType.String ? OracleDbType.NVarchar2 : OracleDbType.Varchar2;
            }
        }

        public OracleDbType OracleDbType
        {
            get => oracleDbType;
            set
            {
                oracleDbType = value;
                // Setting OracleDbType does not set DbTypeSet, so Bind passes no type and
                // MySqlConnector infers one from the value, whereas ODP.NET binds the stated type.
                // NVarchar2-to-String is the only mapping that also happens without it. Array
                // matches no case and leaves dbType as it was.
                switch (value)
                {
                    case OracleDbType.Varchar2: case OracleDbType.Clob: dbType = DbType.AnsiString; break;
                    case OracleDbType.NVarchar2: dbType = DbType.String; break;
                    case OracleDbType.Char: dbType = DbType.AnsiStringFixedLength; break;
                    case OracleDbType.Blob: case OracleDbType.Raw: dbType = DbType.Binary; break;
                    case OracleDbType.Decimal: dbType = DbType.Decimal; break;
                    case OracleDbType.Int32: dbType = DbType.Int32; break;
                    case OracleDbType.Int64: dbType = DbType.Int64; break;
                    case OracleDbType.Double: dbType = DbType.Double; break;
                    case OracleDbType.Date: case OracleDbType.TimeStamp: dbType = DbType.DateTime; break;
                }
            }
        }
        /// <summary>The collection type name of an array parameter.</summary>
        public string UdtTypeName { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { dbType = DbType.String; DbTypeSet = false; }
    }

    public sealed class OracleParameterCollection : DbParameterCollection
    {
        internal readonly List<OracleParameter> Items = new List<OracleParameter>();

        internal static string Bare(string name) => (name ?? "").TrimStart(':', '@');

        public override int Count => Items.Count;
        public override object SyncRoot => Items;
        public override int Add(object value) { Items.Add((OracleParameter)value); return Items.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() => Items.Clear();
        public override bool Contains(object value) => Items.Contains((OracleParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)Items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => Items.GetEnumerator();
        public override int IndexOf(object value) => Items.IndexOf((OracleParameter)value);
        public override int IndexOf(string parameterName) =>
            Items.FindIndex(p => string.Equals(Bare(p.ParameterName), Bare(parameterName), StringComparison.OrdinalIgnoreCase));
        public override void Insert(int index, object value) => Items.Insert(index, (OracleParameter)value);
        public override void Remove(object value) => Items.Remove((OracleParameter)value);
        public override void RemoveAt(int index) => Items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => Items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => Items[index];
        protected override DbParameter GetParameter(string parameterName)
        {
            int i = IndexOf(parameterName);
            if (i < 0) throw new IndexOutOfRangeException(parameterName);
            return Items[i];
        }
        protected override void SetParameter(int index, DbParameter value) => Items[index] = (OracleParameter)value;
        protected override void SetParameter(string parameterName, DbParameter value)
        {
            int i = IndexOf(parameterName);
            if (i < 0) Items.Add((OracleParameter)value); else Items[i] = (OracleParameter)value;
        }
    }
}
