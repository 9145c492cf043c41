/*
 * Declares types nested in the DBAccess class, with no logic of their own: an enum of column
 * types, a logger contract for recording how a script ended, and a command contract whose
 * parameters can be set by position or by name and read back by name.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Nornenia.DB
{
    public partial class DBAccess : MarshalByRefObject
    {
        /// <summary>
        /// Identity variants are separate members, so a column's type and its identity flag travel
        /// as one value.
        /// </summary>
        public enum FieldType
        {
            INTEGER,
            LONGINT,
            FLOAT,
            BOOLEAN,
            VARCHAR,
            LONGVARCHAR,
            CHAR,
            DATE,
            SMALLDATE,
            TEXT,
            SMALLINT,
            CURSOR,
            VARBINARY,
            INTEGER_IDENTITY,
            LONGINT_IDENTITY,
            SMALLINT_IDENTITY,
            NUMERIC_IDENTITY,
            BLOB,
            DECIMAL,
            NVARCHAR,
            NTEXT,
            NCHAR,
            GUID,
            XML
        }
        
        public interface IScriptLogger
        {
            void CommitScript(string description);
            void SetAsFailed(string errorMessage);
            /// <summary>
            /// Overload that also keeps the stack trace alongside the failure message.
            /// </summary>
            void SetAsFailed(string errorMessage, string stackTrace);
        }

        public interface ScriptSQLCommand
        {
            string CommandText { get; set; }
            CommandType CommandType { get; set; }
            void SetParameter(int i, object param);
            void SetParameter(string name, object param);
            /// <summary>
            /// Declares a parameter by name and DbType without giving it a value.
            /// </summary>
            void AddParameter(string name, DbType paramtype);
            string GetParameterValue(string name);
            /// <summary>
            /// Returns the value as an object, where GetParameterValue returns a string.
            /// </summary>
            object GetParameterValueEx(string name);
            int ExecuteNonQuery();
            IDataReader Execute();
        }        
    }
}
