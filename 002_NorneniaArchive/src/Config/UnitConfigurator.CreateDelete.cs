using log4net;
using System;
using System.Data;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;
using Nornenia.Archive.Config;
using A;

namespace Nornenia.Archive.Config
{
  public partial class UnitConfigurator : MarshalByRefObject
  {
    /// <returns><c>True</c> if the unit is deleted.</returns>
    /// 
    /// <param name="unitId">The unit identification number</param>
    /// <param name="controlGUID">
    /// The GUID need to confirm if the user has authority to delete the unit.
    /// This argument will be deprecated, but as for now we need to have it to ensure the access to this function.
    /// </param>
    /// <param name="dbConnection">The database connection</param>
    /// <param name="transaction">The database transaction</param>
    public bool Delete(short unitId, string controlGUID, NorneniaDBConnection dbConnection, IDbTransaction transaction)
    {
      bool result = false;
      // Any other controlGUID returns false without opening a context or touching the database.
      if (controlGUID == "100784BB-1BD0-4D94-B5EF-1E4A98542582")
      {
        NorneniaConfigSection.Archive.Unit unitById = this.m_ArchiveConfig.units.FindById(unitId);
        // An unknown unitId also returns false with no database work.
        if (unitById != null)
        {
          // Table names come from the unit's editable configuration, so they have to be resolved
          // before any delete runs.
          TableNames tableNames = ((cd896da54cbbcd510c2c0416213e2605f) this.Edit(unitId)).GetTableNames();
          NorneniaConfigSection.Archive archive = this.m_GlobalConfig.archives.FindById(this.m_GlobalConfig.defaultArchive);
          DBConnectionLogger dbConnection1 = dbConnection as DBConnectionLogger;
          // Logging mode is chosen when no connection is passed or the connection is a
          // DBConnectionLogger. Any other connection type uses the plain DBContext path, so
          // exactly one of the two contexts below is non-null.
          bool flag = (object) dbConnection == null || (object) dbConnection1 != null;
          // Only the logging context gets the default archive. In the plain mode this is null, and
          // so are the script logger and the command logger created from it.
          using (DBContextLogger dbContextLogger = flag ? dbConnection1.CreateDBContextLogger(transaction, false, this.m_ArchiveConfig, archive) : (DBContextLogger) null)
          {
            using (DBContext dbContext = flag ? (DBContext) null : dbConnection.CreateDBContext(transaction, false, this.m_ArchiveConfig))
            {
              // The script logger exists only in logging mode, so every later use of it goes
              // through the null-conditional operator.
              using (ScriptLogger scriptLogger = dbContextLogger?.Connection.Factory.BeginScript(ScriptType.SCRIPT_TYPE_REGULAR))
              {
                using (DBCommandLogger dbCommandLogger = dbContextLogger?.Connection.CreateCommandLogger(transaction))
                {
                  using (NorneniaDBCommand norneniaDbCommand = dbContext?.Connection.CreateCommand(transaction))
                  {
                    try
                    {
                      // This becomes true only when the content table is missing or TableIsEmptyEx
                      // reports true for it. Otherwise no table or audit record is touched, the
                      // unit stays registered and the method returns false, but the script is
                      // still committed.
                      bool flag2 = false;
                      // The timeout of 900 seconds is set on whichever command object exists for
                      // the chosen mode; the other one is null.
                      if (flag)
                        dbCommandLogger.CommandTimeout = 900;
                      else
                        norneniaDbCommand.CommandTimeout = 900;
                      // The null-coalescing form falls back to the plain context only when the
                      // logging context is null. In that case dbContext is non-null because the
                      // flag was false.
                      if (dbContextLogger?.Connection.TableExists(tableNames.Cont, transaction) ?? dbContext.Connection.TableExists(tableNames.Cont, transaction))
                      {
                        if (dbContextLogger?.Connection.TableIsEmptyEx(transaction, tableNames.Cont) ?? dbContext.Connection.TableIsEmptyEx(transaction, tableNames.Cont))
                        {
                          flag2 = true;
                          if (flag)
                          {
                            dbCommandLogger.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.Cont);
                            dbCommandLogger.ExecuteNonQuery();
                          }
                          else
                          {
                            norneniaDbCommand.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.Cont);
                            norneniaDbCommand.ExecuteNonQuery();
                          }
                        }
                      }
                      else
                        flag2 = true;
                      // The value tables and the description and extension tables are each cleared
                      // only when they exist and TableIsEmptyEx reports true. The Info table is
                      // cleared whenever it exists, with no emptiness check.
                      if (flag2)
                      {
                        if (flag)
                        {
                          // The logger's connection is cast so the same TableExists and
                          // TableIsEmptyEx calls as the plain branch can be used on it.
                          NorneniaDBConnection loggerConnection = (NorneniaDBConnection) dbContextLogger.Connection;
                          if (loggerConnection.TableExists(tableNames.ContV, transaction) && loggerConnection.TableIsEmptyEx(transaction, tableNames.ContV))
                          {
                            dbCommandLogger.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.ContV);
                            dbCommandLogger.ExecuteNonQuery();
                          }
                          if (loggerConnection.TableExists(tableNames.Desc, transaction) && loggerConnection.TableIsEmptyEx(transaction, tableNames.Desc))
                          {
                            dbCommandLogger.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.Desc);
                            dbCommandLogger.ExecuteNonQuery();
                          }
                          if (loggerConnection.TableExists(tableNames.DescV, transaction) && loggerConnection.TableIsEmptyEx(transaction, tableNames.DescV))
                          {
                            dbCommandLogger.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.DescV);
                            dbCommandLogger.ExecuteNonQuery();
                          }
                          if (loggerConnection.TableExists(tableNames.Ext, transaction) && loggerConnection.TableIsEmptyEx(transaction, tableNames.Ext))
                          {
                            dbCommandLogger.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.Ext);
                            dbCommandLogger.ExecuteNonQuery();
                          }
                          if (loggerConnection.TableExists(tableNames.ExtV, transaction) && loggerConnection.TableIsEmptyEx(transaction, tableNames.ExtV))
                          {
                            dbCommandLogger.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.ExtV);
                            dbCommandLogger.ExecuteNonQuery();
                          }
                          if (loggerConnection.TableExists(tableNames.Info, transaction))
                          {
                            dbCommandLogger.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.Info);
                            dbCommandLogger.ExecuteNonQuery();
                          }
                        }
                        else
                        {
                          NorneniaDBConnection contextConnection = dbContext.Connection;
                          if (contextConnection.TableExists(tableNames.ContV, transaction) && contextConnection.TableIsEmptyEx(transaction, tableNames.ContV))
                          {
                            norneniaDbCommand.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.ContV);
                            norneniaDbCommand.ExecuteNonQuery();
                          }
                          if (contextConnection.TableExists(tableNames.Desc, transaction) && contextConnection.TableIsEmptyEx(transaction, tableNames.Desc))
                          {
                            norneniaDbCommand.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.Desc);
                            norneniaDbCommand.ExecuteNonQuery();
                          }
                          if (contextConnection.TableExists(tableNames.DescV, transaction) && contextConnection.TableIsEmptyEx(transaction, tableNames.DescV))
                          {
                            norneniaDbCommand.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.DescV);
                            norneniaDbCommand.ExecuteNonQuery();
                          }
                          if (contextConnection.TableExists(tableNames.Ext, transaction) && contextConnection.TableIsEmptyEx(transaction, tableNames.Ext))
                          {
                            norneniaDbCommand.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.Ext);
                            norneniaDbCommand.ExecuteNonQuery();
                          }
                          if (contextConnection.TableExists(tableNames.ExtV, transaction) && contextConnection.TableIsEmptyEx(transaction, tableNames.ExtV))
                          {
                            norneniaDbCommand.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.ExtV);
                            norneniaDbCommand.ExecuteNonQuery();
                          }
                          if (contextConnection.TableExists(tableNames.Info, transaction))
                          {
                            norneniaDbCommand.CommandText = string.Format("DELETE FROM {0}", (object) tableNames.Info);
                            norneniaDbCommand.ExecuteNonQuery();
                          }
                        }
                        // Audit format records are removed by unit_id in the configured
                        // dbScheme. This runs in both modes and in the same transaction as
                        // the table deletes.
                        if (dbContextLogger == null)
                          dbContext.Connection.ExecuteDelete(transaction, this.m_ArchiveConfig.dbScheme, "audit_formats", "unit_id", (object) unitById.id);
                        else
                          ((NorneniaDBConnection) dbContextLogger.Connection).ExecuteDelete(transaction, this.m_ArchiveConfig.dbScheme, "audit_formats", "unit_id", (object) unitById.id);
                        if (dbContextLogger == null)
                          dbContext.Connection.ExecuteDelete(transaction, this.m_ArchiveConfig.dbScheme, "audit_adv_formats", "unit_id", (object) unitById.id);
                        else
                          ((NorneniaDBConnection) dbContextLogger.Connection).ExecuteDelete(transaction, this.m_ArchiveConfig.dbScheme, "audit_adv_formats", "unit_id", (object) unitById.id);
                        // The unit is dropped from the in-memory configuration only after every
                        // database delete has succeeded. The return value is whatever RemoveById
                        // reports.
                        result = this.m_ArchiveConfig.units.RemoveById(unitById.id);
                      }
                      // The script is committed even when nothing was deleted, so an empty run
                      // still ends the script normally.
                      scriptLogger?.CommitScript();
                    }
                    catch (Exception ex)
                    {
                      // The failure text goes into the script log before the exception is rethrown
                      // unchanged. Whether the transaction is rolled back is left to the caller.
                      scriptLogger?.SetAsFailed(ex.ToString());
                      throw;
                    }
                  }
                }
              }
            }
          }
        }
      }
      // The result is false for a wrong GUID, an unknown unit or a content table that is present
      // and fails the emptiness check.
      return result;
    }

    /// <summary>
    /// This is the function to first open a unit.
    /// Anyone who want to use the unit (control it), the person has to call this function first.
    /// </summary>
    /// <returns>The actual unit configuration. Or <code>null</code> if the controlling is failed.</returns>
    /// <param name="unitId">The unit identification number</param>
    /// <param name="name">Name of the new unit</param>
    /// <param name="options">Options to be used while creating a new unit.</param>
    /// <param name="createTableCallback">
    /// The function to ensure the tables regarding storing the data are present.
    /// This is a part of the developer callback and Nornenia.Archive.Config will invoke this callback.
    /// </param>
    public IUnitConfig Create(short unitId, string name, UnitCreationOptions options, ICreateTable createTableCallback)
    {
      // An empty TablePrefix is used, and the null connection and transaction let the full
      // overload pick its own context.
      UnitCreationSettings settings = new UnitCreationSettings();
      settings.TablePrefix = "";
      settings.UnitCreationOptions = options;
      return this.Create(unitId, name, settings, createTableCallback, (NorneniaDBConnection) null, (IDbTransaction) null);
    }

    /// <summary>
    /// This is the function to first open a unit.
    /// Anyone who want to use the unit (control it), the person has to call this function first.
    /// </summary>
    /// <returns>The actual unit configuration. Or <code>null</code> if the controlling is failed.</returns>
    /// <param name="unitId">The unit identification number</param>
    /// <param name="name">Name of the new unit</param>
    /// <param name="options">Options to be used while creating a new unit.</param>
    /// <param name="createTableCallback">
    /// The function to ensure the tables regarding storing the data are present.
    /// This is a part of the developer callback and Nornenia.Archive.Config will invoke this callback.
    /// </param>
    /// <param name="connection">The database connection</param>
    /// <param name="transaction">The database transaction</param>
    public IUnitConfig Create(short unitId, string name, UnitCreationOptions options, ICreateTable createTableCallback, NorneniaDBConnection connection, IDbTransaction transaction)
    {
      // The same defaults as the shorter overload apply, but the caller's connection and
      // transaction are passed through.
      UnitCreationSettings settings = new UnitCreationSettings();
      settings.TablePrefix = "";
      settings.UnitCreationOptions = options;
      return this.Create(unitId, name, settings, createTableCallback, connection, transaction);
    }

    /// <summary>
    /// This makes sure the audit_formats and audit_adv_formats tables exist under the configured
    /// dbScheme. The norneniaSection argument is not read; the unit and archive sections held by
    /// this instance are used instead.
    /// </summary>
    public void EnsureUnitTables(NorneniaConfigSection norneniaSection, ICreateTable createTableCallback, NorneniaDBConnection connection = null, IDbTransaction transaction = null)
    {
      NorneniaConfigSection.Archive archive = this.m_GlobalConfig.archives.FindById(this.m_GlobalConfig.defaultArchive);
      DBConnectionLogger dbConnection = connection as DBConnectionLogger;
      // The mode is chosen by the same rule as in Delete: a null connection or a
      // DBConnectionLogger selects the logging context with the default archive.
      bool flag = (object) connection == null || (object) dbConnection != null;
      using (DBContextLogger dbContextLogger = flag ? dbConnection.CreateDBContextLogger(transaction, false, this.m_ArchiveConfig, archive) : (DBContextLogger) null)
      {
        using (DBContext dbContext = flag ? (DBContext) null : connection.CreateDBContext(transaction, false, this.m_ArchiveConfig))
        {
          using (ScriptLogger scriptLogger = dbContextLogger?.Connection.Factory.BeginScript(ScriptType.SCRIPT_TYPE_REGULAR))
          {
            try
            {
              // The transaction is taken from the context rather than the argument, so both tables
              // are checked within the context's own transaction. The key columns are passed as
              // one comma-joined string, "id, unit_id", not as two entries.
              this.CreateTable((NorneniaDBConnection) dbContextLogger?.Connection ?? dbContext.Connection, flag ? dbContextLogger.Transaction : dbContext.Transaction, this.m_ArchiveConfig.dbScheme, "audit_formats", "PRIMARY", new string[1]
              {
                "id, unit_id"
              }, createTableCallback);
              this.CreateTable((NorneniaDBConnection) dbContextLogger?.Connection ?? dbContext.Connection, flag ? dbContextLogger.Transaction : dbContext.Transaction, this.m_ArchiveConfig.dbScheme, "audit_adv_formats", "PRIMARY", new string[1]
              {
                "id, unit_id"
              }, createTableCallback);
              // The script is committed only after both tables have been checked. A failure on the
              // first table stops before the second is checked.
              scriptLogger?.CommitScript();
            }
            catch (Exception ex)
            {
              scriptLogger?.SetAsFailed(ex.ToString());
              throw;
            }
          }
        }
      }
    }
  }
}
