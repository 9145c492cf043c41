/*
 * Manages the work-unit configuration of one archive and runs the SQL it needs against that
 * archive's database. Units are looked up by id in the archive configuration, and the loaded
 * configuration is written back to disk by Save. Column types are offered per database type. The
 * SQL helpers share one pattern: get a connection or logging context, start an explicit-statement
 * script, run commands with c_CommandTimeout, then commit the script, or mark it failed and
 * rethrow. EnsureTable and EnsureUnitUserIdForeignKeys use a logging command or a plain command,
 * depending on whether the connection is a DBConnectionLogger.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Nornenia;
using Nornenia.Archive.Config;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;
using A;
using Nornenia.Utils;


namespace Nornenia.Archive.Config
{
    public partial class UnitConfigurator:MarshalByRefObject
    {

        #region API Functions 

        /// <summary>
        ///	Create a new work unit.
        /// </summary>
        /// <param name="Name">Name of a workunit</param>
        /// <returns>An IunitConfig object for adding and editing of columns.</returns>
        /// <exception cref="System.ArgumentNullException">If name is empty or null</exception>
        /// <exception cref="Nornenia.NorneniaArgumentException">If a table with this name allready exists</exception>
        /// <remarks>
        /// It is very important to call the save method of the returned
        /// IUnitConfig object when done witch configuration. Other wise
        /// the configuration file will not be stored to disk. 
        /// </remarks>
        public IUnitConfig Create(string Name, ICreateTable createTableCallBack)
        {
			// Delegates with unit id 0, so this overload and the next both end in the
			// four-argument Create.
			return Create(0, Name, createTableCallBack );			
        }


        /// <summary>
        ///	Create a new work unit.
        /// </summary>
        /// <param name="Name">Name of a workunit</param>
        /// <returns>An IunitConfig object for adding and editing of columns.</returns>
        /// <exception cref="System.ArgumentNullException">If name is empty or null</exception>
        /// <exception cref="Nornenia.NorneniaArgumentException">If a table with this name allready exists</exception>
        /// <remarks>
        /// It is very important to call the save method of the returned
        /// IUnitConfig object when done witch configuration. Other wise
        /// the configuration file will not be stored to disk. 
        /// </remarks>
        public IUnitConfig Create(short unitId,string name, ICreateTable createTableCallBack)
        {
			// Adds UnitCreationOptions.normal as the default options and hands off to the overload
			// that does the work.
			return Create(unitId,name,UnitCreationOptions.normal, createTableCallBack);
        }


        /// <summary>
        ///	Edit an existing work unit.
        /// </summary>
        /// <param name="id">Id of the work unit</param>
        /// <returns>An IunitConfig object for adding and editing of columns.</returns>
        /// <exception cref="Nornenia.NorneniaKeyNotFoundException">If no unit with this id exists</exception>
        /// <remarks>
        /// It is very important to call the save method of the returned
        /// IUnitConfig object when done witch configuration. Other wise
        /// the configuration file will not be stored to disk. 
        /// </remarks>
		public IUnitConfig Edit(short id)
		{
			// FindById returns null for an unknown id, and that null is the only trigger for the
			// exception below.
			NorneniaConfigSection.Archive.Unit unit = m_ArchiveConfig.units.FindById(id);

			if ( unit == null)
				throw new NorneniaKeyNotFoundException(null, LangString.CreateOwnRes(RES.Unit__, id, m_ArchiveConfig.id));

			// The returned object is built around this configurator and the found unit entry, so
			// edits made through it act on the configuration that Save later writes.
			return new cd896da54cbbcd510c2c0416213e2605f(this, unit);
		}





        #region static helper functions

        /// <summary>
        /// Instance form that uses the archive's configured database type and copies the list into
        /// an array.
        /// </summary>
        public ColumnType[] GetValidColumTypes()
        {
            return GetValidColumTypes(m_ArchiveConfig.dbType).ToArray();
        }

        /// <summary>
        /// Gets a list of all valid column
        /// types for the given database type.
        /// </summary>
        /// <param name="dbType">The databse type of the sql context.</param>
        /// <returns>A list of all valid column types.</returns>
        public static List<ColumnType> GetValidColumTypes(DatabaseType dbType)
        {
            // A new list is built on every call, so a caller may change it without affecting later
            // results.
            List<ColumnType> types = new List<ColumnType>();

            // Only SQLSERVER gets the sixteen-entry list. Every other database type falls to the
            // else branch and gets the nine-entry list.
            if (dbType == DatabaseType.SQLSERVER)
            {
                types.Add( new ColumnType( DbType.AnsiString,   RES.s_col_db_type_AnsiString,   LenType.len));
                types.Add( new ColumnType( DbType.AnsiStringFixedLength, RES.s_col_db_type_AnsiStringFixedLength, LenType.len));
                types.Add( new ColumnType( DbType.StringFixedLength, RES.s_col_db_type_StringFixedLength, LenType.len));
                types.Add( new ColumnType( DbType.String,RES.s_col_db_type_String, LenType.len));
                types.Add( new ColumnType( DbType.Date,RES.s_col_db_type_Date,LenType.none));
                types.Add( new ColumnType( DbType.Time,RES.s_col_db_type_Time,LenType.none));
                types.Add( new ColumnType( DbType.DateTime ,RES.s_col_db_type_DateTime,LenType.none));
                types.Add( new ColumnType( DbType.Decimal ,RES.s_col_db_type_Decimal,LenType.prec));
                // This is a second Decimal entry that differs from the previous one only in its
                // label resource, so DbType alone does not identify an entry in this list.
                types.Add( new ColumnType( DbType.Decimal ,RES.s_col_db_type_DecimalWithPoint,LenType.prec));
                types.Add( new ColumnType( DbType.SByte,RES.s_col_db_type_SByte,LenType.none));
                types.Add( new ColumnType( DbType.Int16 ,RES.s_col_db_type_Int16,LenType.none));
                types.Add( new ColumnType( DbType.Int32 ,RES.s_col_db_type_Int32 ,LenType.none));
                types.Add( new ColumnType( DbType.Int64 ,RES.s_col_db_type_Int64,LenType.none));
                types.Add( new ColumnType( DbType.Currency ,RES.s_col_db_type_Currency ,LenType.none));
                types.Add( new ColumnType( DbType.Single ,RES.s_col_db_type_Single,LenType.none));
                types.Add( new ColumnType( DbType.Double ,RES.s_col_db_type_Double,LenType.none));
            }
            else
            {
                types.Add(new ColumnType(DbType.AnsiStringFixedLength, RES.s_col_db_type_AnsiStringFixedLength, LenType.len));
                types.Add(new ColumnType(DbType.AnsiString, RES.s_col_db_type_AnsiString, LenType.len));
                types.Add(new ColumnType(DbType.StringFixedLength, RES.s_col_db_type_StringFixedLength, LenType.len));
                types.Add(new ColumnType(DbType.String, RES.s_col_db_type_String, LenType.len));
                types.Add(new ColumnType(DbType.Date, RES.s_col_db_type_Date, LenType.none));
                types.Add(new ColumnType(DbType.Decimal, RES.s_col_db_type_Decimal, LenType.prec));
                types.Add(new ColumnType(DbType.Int32, RES.s_col_db_type_Int32, LenType.none));
                types.Add(new ColumnType(DbType.Int64, RES.s_col_db_type_Int64, LenType.none));
                // Double is marked precAndScale here, while the SQL Server list marks Double with
                // LenType.none.
                types.Add(new ColumnType(DbType.Double, RES.s_col_db_type_Double, LenType.precAndScale));

            }
            return types;
        }

        /// <summary>
        /// Determines if the given name allready exists within the given
        /// name space (a list of column structures)
        /// </summary>
        /// <param name="colParams">A collflict free column list.</param>
        /// <param name="colName">The new column name to check for conflicts.</param>
        /// <returns>False if colName is already used by a col structure in colParams</returns>
        static bool AdvertizeColName(List<Column> colParams, string colName)
        {
            // The comparison is an exact, case-sensitive string match. An empty list returns true,
            // and the first match found returns false.
            if ( colParams.FindIndex(delegate(Column col) { return col.colName == colName; }) >= 0)
                return false;

            return true;
        }

        #endregion


        /// <summary>
        /// Writes the current configuration to disk if not alread done.
        /// As long as this function is not called the call to the configuration
        /// changing API funciton has only effect inside the AppDomain of this
        /// Configurator instance. However you must call either Save() or Abort()
        /// before destroing of thins instance.
        /// </summary>
        /// <exception cref="System.IO.IllegalPathException">If the system prevents accessing of /// the output file.</exception>
        public void Save()
        {
            // With no configuration loaded this does nothing. ConfigurationSaveMode.Modified
            // writes only properties that were changed.
            if (m_CurrentConfig != null)
                m_CurrentConfig.Save(ConfigurationSaveMode.Modified);
        }

        #endregion





        public DatabaseType TypeOfDb
        {
            // Read from the archive configuration on every access, so it follows any change to
            // m_ArchiveConfig.
            get { return m_ArchiveConfig.dbType; }
        }


       
		#region mofify sql structures


        /// <summary>
        /// Opens its own connection per call and runs without a transaction (CreateCommand(null)).
        /// Both command and connection are disposed before the result reaches the caller.
        /// </summary>
        internal object SqlExecuteScalar(string sqlText)
        {
            using (NorneniaDBConnection myLogger = DBAccessFactory.OpenNorneniaConnection())
            using (NorneniaDBCommand cmd = myLogger.CreateCommand(null))
            {
                cmd.CommandTimeout = c_CommandTimeout;
                cmd.CommandText = sqlText;
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Uses a separate connection that is disposed right after the check, so it runs outside
        /// any caller transaction.
        /// </summary>
        internal bool TableIsEmptyEx(string sqlName)
        {
            using (NorneniaDBConnection con=DBAccessFactory.OpenNorneniaConnection())
                return con.TableIsEmptyEx(null,sqlName);
        }


        internal void SqlExecuteNonQuery(string[] sqlText, DBContextLogger logger)
        {
            // A null or empty array returns before any context or script is created, so nothing is
            // logged.
            if ((sqlText == null) || (sqlText.Length == 0))
                return;

            // The default archive of the global configuration goes into the logging context
            // together with this archive's configuration.
            NorneniaConfigSection.Archive arch = m_GlobalConfig.archives.FindById(m_GlobalConfig.defaultArchive);
            // With a caller logger, the new context reuses that logger's connection and
            // transaction. Without one, it stays null and is built below with null connection and
            // transaction.
            DBContextLogger logger2 = (logger != null)?logger.Connection.CreateDBContextLogger( logger.Transaction, true, m_ArchiveConfig, arch):null;
            if (logger2 == null)
            {
                logger2 = DBContextExtensions.CreateDBContextLogger(null, null, true, m_ArchiveConfig, arch);
            }


            // The using blocks nest, so the script is disposed before logger2.
            using (logger2)
            using (ScriptLogger script=logger2.Connection.Factory.BeginScript(ScriptType.ExplizitStatement))
            {
                try
                {
                    using (DBCommandLogger cmd = logger2.Connection.CreateCommandLogger(logger2.Transaction))
                    {
                        cmd.CommandTimeout = c_CommandTimeout;
                        // The statements run in array order on one command. The first exception
                        // skips the rest, skips logger2.Commit and goes to the catch.
                        foreach (string sql in sqlText)
                        {
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                        }
                    }

				    // The script is committed before the context, so a logged script is closed
				    // even though the context commit follows.
				    if (script != null)
					    script.CommitScript();
				
				    logger2.Commit();
                }
                catch (Exception exc)
                {
				    // The full exception text is stored on the script before the original
				    // exception is rethrown unchanged.
				    if (script != null)
					    script.SetAsFailed(exc.ToString());
				
				    throw;
			    }
            }
        }

		/// <summary>
		/// Single-statement form of the method above. Unlike the array form, it has no early
		/// return, so a script is always started.
		/// </summary>
		internal void SqlExecuteNonQuery(string sqlText, DBContextLogger logger)
		{
            NorneniaConfigSection.Archive arch = m_GlobalConfig.archives.FindById(m_GlobalConfig.defaultArchive);
            DBContextLogger logger2 = (logger != null) ? logger.Connection.CreateDBContextLogger( logger.Transaction, true, m_ArchiveConfig,arch) : null;
            if (logger2 == null)
            {
                logger2 = DBContextExtensions.CreateDBContextLogger(null, null, true, m_ArchiveConfig, arch);
            }

            using (logger2)
            using (ScriptLogger script = logger2.Connection.Factory.BeginScript(ScriptType.ExplizitStatement))
            {
                try
                {
                    using (DBCommandLogger cmd = logger2.Connection.CreateCommandLogger(logger2.Transaction))
                    {
                        cmd.CommandTimeout = c_CommandTimeout;
                        cmd.CommandText = sqlText;
                        cmd.ExecuteNonQuery();
                    }
                    if (script != null)
                        script.CommitScript();

                    logger2.Commit();
                }
                catch (Exception exc)
                {
                    if (script != null)
                        script.SetAsFailed(exc.ToString());

                    throw;
                }
            }
		}

        internal DBAccessRegistry.DBAccessFactory DBAccessFactory
        {
            // Indexes the registry's factories by this archive's id cast to int, looked up again
            // on each read.
            get { return m_DBAccessRegistry.DBAccessFactories[(int)m_ArchiveConfig.id]; }
        }

        /// <summary>
        /// Returns true only when the table was missing and has now been created, and false when it
        /// already existed. An empty or null tabName falls back to the factory's TableName.
        /// </summary>
        bool EnsureTable(NorneniaDBConnection myLogger, IDbTransaction myTransaction, string tabName, string desc, string createScript, string[] createGrantScripts, ICreateTable createTableCallBack)
        {
            if ( string.IsNullOrEmpty(tabName) )
                tabName = DBAccessFactory.TableName;

            if (!myLogger.TableExists(tabName, desc, myTransaction))
            {
                DBConnectionLogger conLogger = myLogger as DBConnectionLogger;
                // loggerMode decides which of cmd and nulCmd is created. The other stays null,
                // which the using statements accept, and no script is started in plain mode.
                bool loggerMode = conLogger != null;

                using (DBCommandLogger cmd = conLogger?.CreateCommandLogger(myTransaction))                
                using (NorneniaDBCommand nulCmd = loggerMode?null:myLogger.CreateCommand(myTransaction))
                using (ScriptLogger script=conLogger?.Factory.BeginScript(ScriptType.ExplizitStatement))
                {

                    try
                    {
                        // The create statement is prepared before the callback runs, so the
                        // callback sees and may rewrite the final text.
                        string sqlCreateStr = PrepareCreateTabStatement(createScript);

                        // Each grant template gets the table name in place of {0}: for example,
                        // "GRANT SELECT ON {0} TO r" with tabName "T1" becomes "GRANT SELECT ON T1
                        // TO r", which ReplaceOptionalScheme then adjusts by IsMSSQL. An empty
                        // template array runs no grants.
                        string[] tableNamedGrantsSql = new string[createGrantScripts.Length];
                        for (int i = 0; i < tableNamedGrantsSql.Length; i++)
                        {
                            string xgrantSql = string.Format(createGrantScripts[i], tabName);
                            tableNamedGrantsSql[i] = ReplaceOptionalScheme(xgrantSql, myLogger.IsMSSQL);
                        }

                        string additionalCreateSql = string.Empty;

                        // The callback receives 0, the description and a label resource, and may
                        // change sqlCreateStr and fill additionalCreateSql. If it returns false,
                        // an ApplicationException is thrown before any SQL runs.
                        if (createTableCallBack != null && !createTableCallBack.CreateTable(0, desc, RES.s_conf_AddCreateSql, ref sqlCreateStr, ref additionalCreateSql))
                            throw new System.ApplicationException(RES.s_err_CreateTabParamFailed);

                        // Order is create, then optional extra SQL, then grants, all on one
                        // command bound to myTransaction.
                        if (loggerMode)
                        {
                            cmd.CommandTimeout = c_CommandTimeout;
                            cmd.CommandText = sqlCreateStr;
                            cmd.ExecuteNonQuery();

                            // The extra SQL from the callback runs once, right after the create
                            // statement and before the grants.
                            if (!string.IsNullOrEmpty(additionalCreateSql))
                            {
                                cmd.CommandText = additionalCreateSql;
                                cmd.ExecuteNonQuery();
                            }

                            foreach (string xgrantSql in tableNamedGrantsSql)
                            {
                                cmd.CommandText = xgrantSql;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // Same order as the logger branch, but there is no script here, so a
                            // failure is only rethrown.
                            nulCmd.CommandTimeout = c_CommandTimeout;
                            nulCmd.CommandText = sqlCreateStr;
                            nulCmd.ExecuteNonQuery();

                            if (!string.IsNullOrEmpty(additionalCreateSql))
                            {
                                nulCmd.CommandText = additionalCreateSql;
                                nulCmd.ExecuteNonQuery();
                            }

                            foreach (string xgrantSql in tableNamedGrantsSql)
                            {
                                nulCmd.CommandText = xgrantSql;
                                nulCmd.ExecuteNonQuery();
                            }
                        }

                        // script is null in plain mode, so only logger mode records the commit.
                        if (script != null)
                            script.CommitScript();

                        // The caller learns from true that the table was newly created.
                        return true;
                    }
                    catch (Exception exc)
                    {
                        if (script != null)
                            script.SetAsFailed(exc.ToString());

                        throw;
                    }
                }
            }
            // The table already existed, so nothing was executed and no script was started.
            return false;
        }



		/// <summary>
		/// Resolves the unit, builds the foreign-key statements for its tables and runs them. A
		/// caller connection and transaction are used when given, otherwise a new context is
		/// created.
		/// </summary>
		public void EnsureUnitUserIdForeignKeys(short unitId, NorneniaDBConnection connection=null, IDbTransaction transaction=null)
		{
			NorneniaConfigSection.Archive.Unit unitConfig = m_ArchiveConfig.units.FindById(unitId);

			// An unknown unit id throws before any database work.
			if ( unitConfig == null)
				throw new NorneniaKeyNotFoundException(null, LangString.CreateOwnRes(RES.Unit__, unitId, m_ArchiveConfig.id));

            NorneniaConfigSection.Archive arch = m_GlobalConfig.archives.FindById(m_GlobalConfig.defaultArchive);
            // The unit's table names come from the factory's unit entry for the same id.
            TableNames tableNames = DBAccessFactory.Units[unitId].TableNames;

            DBConnectionLogger conLogger = connection as DBConnectionLogger;
            // A null connection counts as logger mode, so only a passed connection that is not a
            // DBConnectionLogger takes the plain DBContext path.
            bool loggerMode = connection == null || conLogger != null;

            using (DBContextLogger logger = loggerMode?conLogger.CreateDBContextLogger( transaction, false, m_ArchiveConfig, arch):null)
            using (DBContext context = loggerMode ? null : connection.CreateDBContext( transaction, false, m_ArchiveConfig) ) 
            using (ScriptLogger script=logger?.Connection.Factory.BeginScript(ScriptType.ExplizitStatement))
            {

                try
                {
                    // The command timeout is forced only when this method made its own connection.
                    // A caller's connection keeps its own timeout.
                    if (connection == null)
                    {
                        if (loggerMode)
                        {
                            logger.Connection.EnsureCommandTimeout(c_CommandTimeout);
                        }
                        else
                        {
                            context.Connection.EnsureCommandTimeout(c_CommandTimeout);
                        }
                    }

                    // Whichever context exists supplies the connection and transaction used to
                    // check for and build the statements.
                    List<string> autoCreateQueryList = CreateUnitUserIdForeignKeys(unitConfig.name, tableNames, logger?.Connection ?? context.Connection, loggerMode ? logger.Transaction : context.Transaction, true);

                    if (loggerMode)
                    {
                        using (DBCommandLogger loggerCmd = logger.Connection.CreateCommandLogger(logger.Transaction))
                        {
                            foreach (string queryStr in autoCreateQueryList)
                            {
                                // Each statement goes through LogAddQueryOrgSQL before it is
                                // executed.
                                loggerCmd.CommandText = LogAddQueryOrgSQL(queryStr);
                                loggerCmd.ExecuteNonQuery();
                            }
                        }
                    }
                    else
                    {
                        // Plain path: the same statements run through an ordinary command on the
                        // caller's connection and transaction, without script logging.
                        using (NorneniaDBCommand command = context.Connection.CreateCommand(context.Transaction))
                        {
                            foreach (string queryStr in autoCreateQueryList)
                            {
                                command.CommandText = LogAddQueryOrgSQL(queryStr);
                                command.ExecuteNonQuery();
                            }
                        }
                    }

                    if (script != null)
                        script.CommitScript();
                }
                catch (Exception exc)
                {
                    // On failure the script records the exception text, and the exception goes to
                    // the caller.
                    if (script != null)
                        script.SetAsFailed(exc.ToString());

                    throw;
                }
            }
        }  

    
        /// <summary>
        /// Checks once whether the info table exists and caches the answer in
        /// m_DBAccessRegistry.TableInfo, so later calls skip the lookup. If the table is absent, an
        /// empty list is returned.
        /// </summary>
        private List<string> CreateUnitUserIdForeignKeys(string unitname, TableNames tableNames, NorneniaDBConnection logger, IDbTransaction myTrans, bool withCheck = false)
        {
            List<string> rsList = new List<string>();
            DBAccessRegistry.DBAccessFactory norneniaAccess = m_DBAccessRegistry.GetNorneniaAccessFactory();
            if (m_DBAccessRegistry.TableInfo.IsNotSet)
            {
                m_DBAccessRegistry.TableInfo = (TriState)logger.TableExists(norneniaAccess.TableName, RES.s_nornenia_info_Desc, myTrans);
            }

            if ((bool)m_DBAccessRegistry.TableInfo)
            {
                // The referenced table prefix is the info table's name plus an underscore.
                string arcPrfix = norneniaAccess.TableName + '_';

                // Five calls cover description, description-versioned, content, content-versioned
                // and extension combinations. Each call yields up to two statements (base and
                // versioned table), so at most ten are returned.
                rsList.AddRange(CreateUnitUserIdForeignKeys(logger, myTrans, tableNames, TableType.Description, unitname, RES.s_Desc, RES.s_nornenia_Desc, arcPrfix, RES.s_nornenia_RefColumn, false));
                rsList.AddRange(CreateUnitUserIdForeignKeys(logger, myTrans, tableNames, TableType.Description, unitname, RES.s_DescV, RES.s_nornenia_DescV, arcPrfix, RES.s_nornenia_RefColumn, false));
                rsList.AddRange(CreateUnitUserIdForeignKeys(logger, myTrans, tableNames, TableType.Content, unitname, RES.s_Desc, RES.s_nornenia_Cont, arcPrfix, RES.s_nornenia_RefColumn, false));
                rsList.AddRange(CreateUnitUserIdForeignKeys(logger, myTrans, tableNames, TableType.Content, unitname, RES.s_DescV, RES.s_nornenia_ContV, arcPrfix, RES.s_nornenia_RefColumn, false));
                rsList.AddRange(CreateUnitUserIdForeignKeys(logger, myTrans, tableNames, TableType.Extension, unitname, RES.s_DescV, RES.s_nornenia_ExtV, arcPrfix, RES.s_nornenia_RefColumn, false));
            }

            return rsList;
        }


		/// <summary>
		/// Builds up to two foreign-key statements for one table type, one for the base table and
		/// one for the versioned table, and skips any the connection returns as null.
		/// </summary>
		private List<string> CreateUnitUserIdForeignKeys(NorneniaDBConnection logger, IDbTransaction myTrans, TableNames tableNames,TableType tab, string unitname, string norneniaDesc, string norneniaNornenia, string tabPrefix, string refColumn, bool withCheck)
		{
			List<string> rsList = new List<string>();

            // Cuts the RES.s_nornenia_Desc suffix off the description table name, then drops
            // everything up to and including the first underscore; if the name has no underscore,
            // IndexOf gives -1 and Remove(0, 0) leaves the text unchanged.
            string refTable = tableNames.Desc.Remove(tableNames.Desc.Length - RES.s_nornenia_Desc.Length);
            // The base name must end in the RES.s_nornenia_Desc suffix; a shorter name makes Remove
            // throw ArgumentOutOfRangeException.
            int i=refTable.IndexOf("_");
            refTable = refTable.Remove(0, i + 1);

            UnitCreationSettings settings = new UnitCreationSettings();
            // The settings prefix is stripped only when the unit name does not start with it but
            // refTable does. With a prefix "P", unit "X" and refTable "PX", refTable becomes "X".
            if (unitname.StartsWith(settings.TablePrefix) == false && refTable.IndexOf(settings.TablePrefix) == 0)
            {
                refTable = refTable.Remove(0, settings.TablePrefix.Length);
            }

            // The key name joins refTable, the first letter of the table type's enum name (for
            // example 'C' for Content) and norneniaDesc through the format resource.
            string skippName = string.Format(RES.s_nornenia_KeyName_Format, refTable, tab.ToString()[0], norneniaDesc);

            string refConName = GetTableName(tableNames, tab, false);

            // A null result means there is no statement to add, so only non-null statements are
            // collected.
            string addForeignKey = logger.AddTableForeignKey(myTrans, skippName, refConName, norneniaNornenia, tabPrefix, refColumn, withCheck);
            
            if (addForeignKey != null)
                rsList.Add( addForeignKey );

            // The versioned table uses the KeyNameV format and asks GetTableName for the versioned
            // name.
            skippName = string.Format(RES.s_nornenia_KeyNameV_Format, refTable, tab.ToString()[0], norneniaDesc);
            refConName = GetTableName(tableNames, tab, true);
            addForeignKey = logger.AddTableForeignKey(myTrans, skippName, refConName, norneniaNornenia, tabPrefix, refColumn, withCheck);
            if ( addForeignKey != null)
                rsList.Add( addForeignKey );

			return rsList; 
		}

		/// <summary>
		/// Maps a table type and version flag to a name. Info ignores the flag, and any other
		/// value, including Description, falls to Desc or DescV.
		/// </summary>
		public string GetTableName(TableNames tableNames, TableType tab, bool version)
		{
			switch(tab)
			{
				case TableType.Content:
					return version?tableNames.ContV:tableNames.Cont;
				case TableType.Extension:
					return version?tableNames.ExtV:tableNames.Ext;
				case TableType.Info:
						return tableNames.Info;
				default:
					return version?tableNames.DescV:tableNames.Desc;
			}
		}



		#endregion
	}
}
