/*
 * Records and queries when a named tool with given argument values last finished successfully, in
 * a log table described by a nested NorneniaDBTableInfo subclass. The constructor sets one of two
 * modes: an owned NorneniaDBConnection, disposed by Dispose unless Detach hands it back first, or
 * a DBContextLogger whose connection and transaction are used but not owned. LastRun reads the
 * latest SuccessEnd for a tool and argument string, and CheckTableAndInit creates or adjusts the
 * table for either mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Nornenia.DB.DBAccess;
using log4net;
using System.Data;

namespace Nornenia.DB.Tools
{
    public class ToolLog : IDisposable
    {
        #region Members
        #region Meta tables
        /// <summary>
        /// Its field initializers fix the log columns' names, types and lengths; the name-only
        /// constructor keeps these without touching the database.
        /// </summary>
        class NorneniaDBLogTable_Log : NorneniaDBTableInfo
        {
            public ColumnInfo ToolName = new ColumnInfo("ToolName", DbType.AnsiString, "varchar2", LenType.len, 100);
            public ColumnInfo ArgumentValues = new ColumnInfo("ArgumentValues", DbType.AnsiString, "varchar2", LenType.len, 300);
            public ColumnInfo SuccessEnd = new ColumnInfo("SuccessEnd", DbType.DateTime, "date", LenType.none, 23, 3);
            public ColumnInfo StatusComment = new ColumnInfo("StatusComment", DbType.String, "nvarchar2", LenType.len, 2000, -1, true);

            public NorneniaDBLogTable_Log(string tableName, NorneniaDBConnection dbConn)
                : base(tableName, dbConn)
            {
            }

            public NorneniaDBLogTable_Log(string tableName)
            {
                this.TableName = tableName;
            }
        }
        #endregion Meta tables

        private NorneniaDBLogTable_Log toolLogTable;
        private NorneniaDBConnection norneniaDBConnection;
        DBContextLogger dbContextLogger;
        #endregion Members

        #region Constructor

        public ToolLog(NorneniaDBConnection dbConnection, String dbscheme)
            : this(dbConnection, dbscheme, "TAB_TOOL_LOG")
        {
        }

        public ToolLog(NorneniaDBConnection dbConnection, String dbscheme, String dbTable)
        {
            // The table name is built as "schema.table"; the shorter constructors use TAB_TOOL_LOG
            // as the table.
            this.toolLogTable = new NorneniaDBLogTable_Log(dbscheme + "." + dbTable);

            if (dbConnection == null)
            {
                throw new ArgumentNullException("Parameter dbConnection must not be null");
            }

            this.norneniaDBConnection = dbConnection;
        }

        public ToolLog(DBContextLogger dbContextLogger, String dbscheme)
            : this(dbContextLogger, dbscheme, "TAB_TOOL_LOG")
        {
        }

        public ToolLog(DBContextLogger dbContextLogger, String dbscheme, String dbTable)
        {
            this.toolLogTable = new NorneniaDBLogTable_Log(dbscheme + "." + dbTable);

            // Set dbContextLogger
            if (dbContextLogger == null)
            {
                throw new ArgumentNullException("Parameter dbContextLogger must not be null");
            }
            this.dbContextLogger = dbContextLogger;

        }
        #endregion Constructor

        #region Flags & Properites
        /// <summary>
        /// True only in context mode; each constructor sets either the connection or the context,
        /// never both.
        /// </summary>
        private Boolean isCalledWithDatabaseContext
        {
            get { return this.dbContextLogger != null; }
        }
        #endregion Flags & Properties

        #region Methods

        private void CheckTableAndInit()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            columns.Add(toolLogTable.ToolName);
            columns.Add(toolLogTable.ArgumentValues);
            columns.Add(toolLogTable.SuccessEnd);
            columns.Add(toolLogTable.StatusComment);

            // In context mode the table is described as a DBTable with a composite primary key of
            // ToolName and ArgumentValues and ensured inside the context's transaction.
            if (isCalledWithDatabaseContext)
            {
                DBTableBuilder dbTableBuilder = new DBTableBuilder();
                DBTable tableDefinition = (
                    dbTableBuilder
                    .FromNorneniaDBTableInfo(toolLogTable)
                    .Keys.SetPrimaryKey(new string[] { toolLogTable.ToolName.Name, toolLogTable.ArgumentValues.Name })
                    ).DBTable;
                Boolean tableChanged = this.dbContextLogger.Connection.EnsureTable(this.dbContextLogger.Transaction, tableDefinition);
            }
            else
            {
                // Otherwise the four columns are passed as a list with a descriptive comment and
                // no transaction.
                Boolean tableChanged = this.norneniaDBConnection.EnsureTable(null, toolLogTable.TableName, columns, "Protokolltabelle: Welches Tool wurde zu welchem Zeitpunkt erfolgreich beendet.", false);
            }
        }

        public DateTime? LastRun(String toolName, String argumentValues, System.Action<string> logAction = null)
        {
            // Prefers the context's connection and transaction; falls back to the owned connection
            // without a transaction.
            NorneniaDBCommand command = this.dbContextLogger?.Connection.CreateCommand(this.dbContextLogger.Transaction) ?? norneniaDBConnection.CreateCommand(null);
            using (command)
            {
                // Tool name and arguments are bound as parameters, while the table name is
                // formatted into the SQL text.
                command.FormatCommandText(@"
select max (SUCCESSEND) from {0}
where ToolName = {1} and ArgumentValues = {2}
",
                    toolLogTable.TableName,
                    command.AddParameterIn("ToolName", DbType.AnsiString, toolName),
                    command.AddParameterIn("ArgumentValues", DbType.AnsiString, argumentValues));

                object res = command.ExecuteScalarIgnoreNoObject();
                // max over no matching rows yields NULL, so a tool that never succeeded returns
                // null.
                if (res != null && res != DBNull.Value)
                {
                    DateTime lastrun = Convert.ToDateTime(res);
                    if (logAction != null) logAction.Invoke(string.Format(@"Letzte Ausführung gefunden: {0}", lastrun));
                    return lastrun;
                }
                
                return null;
            }
        }
        #endregion Methods

        #region IDisposable
        public void Dispose()
        {
            // Only the owned connection is disposed; the context is just released.
            if (this.norneniaDBConnection != null)
            {
                this.norneniaDBConnection.Dispose();
                this.norneniaDBConnection = null;
            }

            if (this.dbContextLogger != null)
            {
                this.dbContextLogger = null; // we don't have to clean up tje dbContextLogger, since ins not owned by this Class, open and close is defined outside this class
            }
        }

        /// <summary>
        /// This Method is to release the Connection to the uder of the ToolLog class, Dispose is still to be called at the end
        /// </summary>
        /// <returns></returns>
        public NorneniaDBConnection Detach()
        {
            // After Detach the caller owns the connection, and a later Dispose leaves it open.
            NorneniaDBConnection norneniaDbConnection = this.norneniaDBConnection;
            this.norneniaDBConnection = null;
            return norneniaDbConnection;
        }
        #endregion IDisposable
    }
}
