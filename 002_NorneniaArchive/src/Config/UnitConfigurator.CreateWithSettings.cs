/*
 * Registers a new archive unit: it picks or checks the unit's numeric id, derives its table names,
 * builds the create and index scripts for its descriptor, content, extension and info tables and
 * their versioned counterparts, and records the unit in the registry tables and in the in-memory
 * configuration. The work runs in two database contexts built from the caller's connection and
 * transaction. The first makes sure the shared registry tables exist and checks the id. The second
 * runs every generated script and insert and commits them together. A logging or a plain context
 * is used depending on whether the connection is a DBConnectionLogger, and on the logging path
 * each phase is wrapped in a script log that is committed on success or marked failed before the
 * exception is rethrown.
 */
using Nornenia.DB;
using static Nornenia.DB.DBAccess;
using A;
using System;
using System.Collections.Generic;
using System.Data;

namespace Nornenia.Archive.Config
{
  public partial class UnitConfigurator : MarshalByRefObject
  {
    /// <summary>
    /// Creates a new Archive configured to store data as AU.
    /// </summary>
    public IUnitConfig Create(short unitId, string name, UnitCreationSettings settings, ICreateTable createTableCallback, NorneniaDBConnection connection, IDbTransaction transaction)
    {
      // The comparison ignores case, and name must not be null because Equals is called on it. A
      // match later adds _indexDescComplete to the descriptor index string.
      bool defaultUnit = name.Equals(Constant.DefaultUnitName, StringComparison.InvariantCultureIgnoreCase);
      // Zero asks for an id to be chosen. Any other value is kept as given and checked against the
      // unit table further down.
      bool newId = unitId == 0;

      NorneniaConfigSection.Archive config = m_ArchiveConfig;
      DatabaseType dbType = config.dbType;

      NorneniaConfigSection.Archive.Unit x = new NorneniaConfigSection.Archive.Unit();

      if (newId)
      {
        // find a new id
        foreach (NorneniaConfigSection.Archive.Unit u in config.units)
        {
          // The id is taken from the configured units first; for example, units with ids 3 and 7
          // give 7, then 8 after the increment, and an empty list gives 1.
          unitId = Math.Max(unitId, u.id);
        }
        unitId++;
      }

      TableNames tn = new TableNames();
      UnitCreationOptions options = settings.UnitCreationOptions;
      // With AUWithoutPrefix the names come from the unit name and schema alone. Otherwise a
      // prefix is applied: the caller's TablePrefix, or the default pattern formatted with the
      // tenant id when TablePrefix is null or empty.
      if (options.HasFlag(UnitCreationOptions.AUWithoutPrefix))
      {
        tn.SetToNewFormat(name, config.dbScheme);
      }
      else
      {
        if (string.IsNullOrEmpty(settings.TablePrefix)) tn.SetToPrefix(string.Format(Constant.DefaultTablePrefix, config.TenantId), name, config.dbScheme);
        else tn.SetToPrefix(settings.TablePrefix, name, config.dbScheme);
      }
      List<string> deleteUnitTablesCmds = new List<string>();
      // The default archive's entry is passed only to the logging contexts, alongside this
      // archive's own config.
      NorneniaConfigSection.Archive auConfig = m_GlobalConfig.archives.FindById(m_GlobalConfig.defaultArchive);

      DBConnectionLogger log = connection as DBConnectionLogger;
      // Exactly one of the two contexts below is created: the logging one when useLogger is true,
      // the plain one otherwise. Every later `context == null ? context2 : context` picks
      // whichever exists.
      bool useLogger = connection == null || log != null;

      // This first context passes false where the second phase passes true. The script log exists
      // only on the logging path, hence the null-conditional calls on script2.
      using (DBContextLogger context = useLogger ? log.CreateDBContextLogger(transaction, false, config, auConfig) : null)
      using (DBContext context2 = useLogger ? null : connection.CreateDBContext(transaction, false, config))
      using (ScriptLogger script2 = context?.Connection.Factory.BeginScript(ScriptType.Cmd))
      {
        try
        {
          // The result for the unit registry table is ignored; only the collation audit table's
          // result below decides whether the id is reconciled with the database.
          CreateTable(context == null ? context2.Connection : context.Connection, context == null ? context2.Transaction : context.Transaction, config.dbScheme, Constant.UnitTableName, Constant.UnitTableIdField,
            new[] { Constant.UnitTableUnitId }, createTableCallback);

          if (CreateTable(context == null ? context2.Connection : context.Connection, context == null ? context2.Transaction : context.Transaction, config.dbScheme, Constant.CollationAuditTable, Constant.CollationAuditTable_RecID,
              new[] { Constant.CollationAuditTable_AUD_TIMESTAMP }, createTableCallback) == false)
          {
            // For a chosen id, the database maximum can raise it further. For an explicit id, the
            // code only checks that no registry row already uses it.
            if (newId)
            {
              using (NorneniaDBCommand cmd = (context == null ? context2 : context).Connection.CreateCommand(context == null ? context2.Transaction : context.Transaction))
              {
                cmd.CommandTimeout = c_CommandTimeout;
                // Example: the configured units give 8 and the table's maximum is 10, so lastId
                // becomes 11 and Math.Max yields 11; a table maximum of 5 leaves the id at 8.
                cmd.CommandText = $"SELECT MAX({Constant.UnitTableUnitId}) FROM {DBAccess.BuildObjectName(config.dbScheme, Constant.UnitTableName)}";
                // ConvertValue is given 0 as its default, in which case lastId becomes 1 and the
                // id derived from the configuration wins.
                short lastId = DBAccess.ConvertValue<short>(cmd.ExecuteScalar(), (short)0);
                lastId++;
                unitId = Math.Max(unitId, lastId);
              }
            }
            else
            {
              using (NorneniaDBCommand cmd = (context == null ? context2 : context).Connection.CreateCommand(context == null ? context2.Transaction : context.Transaction))
              {
                cmd.CommandTimeout = c_CommandTimeout;
                // The id is bound as a parameter. Any row found means the id is taken, and the
                // error message names the unit that owns it, read from the first column.
                cmd.CommandText = $"SELECT {Constant.UnitTableName_Name} FROM {DBAccess.BuildObjectName(config.dbScheme, Constant.UnitTableName)} WHERE {Constant.UnitTableUnitId} = {cmd.AddParameterInValue($"@{Constant.UnitTableUnitId}", unitId)}";
                using (IDataReader reader = cmd.ExecuteReader())
                {
                  if (reader.Read())
                  {
                    throw new ArgumentException(string.Format(RES.UnitId_Already_Used, unitId, reader.GetString(0)));
                  }
                }
              }
            }
          }

          // The commands returned here are kept and appended to descInitNew later, so they run
          // only after every table and site command of the second phase.
          deleteUnitTablesCmds = CreateTables(name, tn, context == null ? context2.Connection : context.Connection, context == null ? context2.Transaction : context.Transaction, false);

          // Only the script log is committed here; the first context's work is not committed
          // explicitly.
          script2?.CommitScript();
        }
        catch (Exception Ex)
        {
          script2?.SetAsFailed(Ex.ToString());
          throw;
        }
      }

      x.name = name;
      x.id = unitId;
      // The id combines the location, the archive and the unit id. Its Prefix is used only by the
      // SAP site descriptor command.
      EID eid = new EID(m_GlobalConfig.LocationID, config.id, unitId);

      List<string> tablesCmd = new List<string>(),
        descInitNew = new List<string>(),
        descExtraIndices = new List<string>(),
        contExtraIndices = new List<string>(),
        extExtraIndices = new List<string>();

      List<CollationItem> columnsToIndex = new List<CollationItem>();

      // Each index string is a concatenation of fragments, one or more per option. For example, a
      // default unit with Thumbnails and DocHash gets _indexDescComplete, _indexesDocHashes and
      // _indexesDocHashesVerificationRequired for descriptors and _indexThumbnails for content.
      string descIndices = "";
      string contIndices = "";
      string extIndices = "";
      string indexScript;

      if (defaultUnit)
        descIndices += _indexDescComplete;

      if (options.HasFlag(UnitCreationOptions.Thumbnails))
        contIndices += _indexThumbnails;

      if (options.HasFlag(UnitCreationOptions.EForms))
        contIndices += _indexEforms;

      // SAP adds seven descriptor and five content columns to columnsToIndex. Those become rows of
      // the info table later, after the fixed collation items.
      if (options.HasFlag(UnitCreationOptions.SAP))
      {
        descIndices += _indexDescSAP;
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.Sap_ArchLinkField1, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.Sap_ArchLinkField2, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.Sap_ArchLinkField3, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.Sap_ArchLinkField4, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.Sap_ArchLinkField5, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.Sap_ArchLinkField6, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.Sap_ArchLinkField7, false));
        descExtraIndices.Add(Constant.Sap_ArchLinkCompleteIndexDefinitionDesc);
        descExtraIndices.Add(Constant.Sap_ArchLinkCompleteIndexDefinitionCont);
        descExtraIndices.Add(Constant.Sap_ArchLinkCompleteIndexDefinitionExt);
        descExtraIndices.Add(Constant.Sap_ArchLinkCompleteIndexDefinitionLoc);
        contIndices += _indexForSapCleanup;

        columnsToIndex.Add(CollationItem.CreateDefaultCont(Constant.Sap_DocumentDateField, false));
        columnsToIndex.Add(CollationItem.CreateDefaultCont(Constant.Sap_DocumentTypeField, false));
        columnsToIndex.Add(CollationItem.CreateDefaultCont(Constant.Sap_DueDateField, false));
        columnsToIndex.Add(CollationItem.CreateDefaultCont(Constant.Sap_PostingDateField, false));
        columnsToIndex.Add(CollationItem.CreateDefaultCont(Constant.Sap_DeletionFlagField, false));

        contExtraIndices.Add(Constant.Sap_ContIndexDefinition);

        // These site commands go into descInitNew, which runs after all table scripts have been
        // executed.
        descInitNew.Add(Create_DescTable_AU_SITE(config.dbType, tn.Desc, eid.Prefix()));
        descInitNew.AddRange(Create_Content_Tables_Indexes_SITE(config.dbType, tn.Cont));
      }

      if (options.HasFlag(UnitCreationOptions.SAP_ERPatNORNENIA))
      {
        descIndices += _indexDescSAP_ERPatNORNENIA;
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.NORNENIA4SAP_SAP_ERP_FIELD1, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.NORNENIA4SAP_SAP_ERP_FIELD2, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.NORNENIA4SAP_SAP_ERP_FIELD3, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.NORNENIA4SAP_SAP_ERP_FIELD4, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.NORNENIA4SAP_SAP_ERP_FIELD5, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.NORNENIA4SAP_SAP_ERP_FIELD6, false));
        descExtraIndices.Add(Constant.NORNENIA4SAP_SAP_ERP_CompleteIndexDefinition);
      }

      // The same two fragments go into both the content and the extension index strings, as
      // HybridStore does below.
      if (options.HasFlag(UnitCreationOptions.NorneniaLocalStorage))
      {
        contIndices += _indexNorneniaLocalStorage;
        contIndices += _indexNorneniaLocalStorageExtra;

        extIndices += _indexNorneniaLocalStorage;
        extIndices += _indexNorneniaLocalStorageExtra;
      }

      if (options.HasFlag(UnitCreationOptions.NORNENIA4_Basic))
      {
        descIndices += _indexVariablesNornenia4;
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.Nornenia4_CreationTime, false));
      }

      if (options.HasFlag(UnitCreationOptions.cyroRelFlatAU))
      {
        descIndices += _indexCyroRelFlatAU;
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.cyroRelFlatAU_IpObjectID, false));
      }

      if (options.HasFlag(UnitCreationOptions.DocHash))
      {
        descIndices += _indexesDocHashes;
        descIndices += _indexesDocHashesVerificationRequired;

        descExtraIndices.Add(_indexesDocHashesRepetitionOriginal);
        descExtraIndices.Add(_indexesDocHashesRepetitionExtra);

        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.DocHashVerificationRequired, false));
        columnsToIndex.Add(CollationItem.CreateDefaultDesc(Constant.DocHashValue0, false));
      }

      if (options.HasFlag(UnitCreationOptions.HybridStore))
      {
        contIndices += _indexHybridStore;
        extIndices += _indexHybridStore;
      }

      if (options.HasFlag(UnitCreationOptions.AttachmentSplit))
      {
        contIndices += _indexAttachmentSplit;
      }

      // For each table kind, CreateTableInfo appends the create script built from the template and
      // outputs indexScript, which CreateExtraTableIndices then applies with that kind's
      // _hash0Tables list. The order of these calls is the order in which tablesCmd runs.
      CreateTableInfo(tablesCmd, tn.Desc, _commandNameMapDesc, descIndices, Constant.ScriptTemplate_AUDESC_Tables_create, out indexScript, createTableCallback);
      CreateExtraTableIndices(tablesCmd, tn.Desc, _hash0TablesDesc, indexScript);

      foreach (String extraCmd in descExtraIndices)
      {
        // Each extra definition is passed with a one-element array holding an empty string instead
        // of a _hash0Tables list.
        CreateExtraTableIndices(tablesCmd, tn.Desc, new[] { "" }, extraCmd);
      }

      CreateTableInfo(tablesCmd, tn.Cont, _commandNameMapCont, contIndices, Constant.ScriptTemplate_AUCONT_Tables_create, out indexScript, createTableCallback);
      CreateExtraTableIndices(tablesCmd, tn.Cont, _hash0TablesCont, indexScript);

      foreach (String extraCmd in contExtraIndices)
      {
        CreateExtraTableIndices(tablesCmd, tn.Cont, new[] { "" }, extraCmd);
      }

      CreateTableInfo(tablesCmd, tn.Ext, _commandNameMapExt, extIndices, Constant.ScriptTemplate_AUEXT_Tables_create, out indexScript, createTableCallback);
      CreateExtraTableIndices(tablesCmd, tn.Ext, _hash0TablesExt, indexScript);

      foreach (String extraCmd in extExtraIndices)
      {
        CreateExtraTableIndices(tablesCmd, tn.Ext, new[] { "" }, extraCmd);
      }

      // The info table gets no index string and no extra indices, and its indexScript output is
      // overwritten by the next call.
      CreateTableInfo(tablesCmd, tn.Info, _commandNameMapInfo, "", Constant.ScriptTemplate_AUINFO_Tables_create, out indexScript, createTableCallback);

      // The versioned tables reuse their base kind's command name map and index string, but none
      // of the per-option extra index definitions.
      CreateTableInfo(tablesCmd, tn.DescV, _commandNameMapDesc, descIndices, Constant.ScriptTemplate_AUDESCV_Tables_create, out indexScript, createTableCallback);
      CreateExtraTableIndices(tablesCmd, tn.DescV, _hash0TablesDescV, indexScript);

      CreateTableInfo(tablesCmd, tn.ContV, _commandNameMapCont, contIndices, Constant.ScriptTemplate_AUCONTV_Tables_create, out indexScript, createTableCallback);
      CreateExtraTableIndices(tablesCmd, tn.ContV, _hash0TablesContV, indexScript);

      CreateTableInfo(tablesCmd, tn.ExtV, _commandNameMapExt, extIndices, Constant.ScriptTemplate_AUEXTV_Tables_create, out indexScript, createTableCallback);
      CreateExtraTableIndices(tablesCmd, tn.ExtV, _hash0TablesExtV, indexScript);

      descInitNew.AddRange(deleteUnitTablesCmds); // add cleanup at the end of the command
      
      // Second phase: every script, init command and insert below shares this context and is
      // committed once at the end.
      using (DBContextLogger context = useLogger ? log.CreateDBContextLogger(transaction, true, config, auConfig) : null)
      using (DBContext context2 = useLogger ? null : connection.CreateDBContext(transaction, true, config))
      using (ScriptLogger script2 = context?.Connection.Factory.BeginScript(ScriptType.Cmd))
      {
        try
        {
          using (DBCommandLogger cmd = context?.Connection.CreateCommandLogger(context.Transaction))
          using (NorneniaDBCommand cmd2 = context2?.Connection.CreateCommand(context2.Transaction))
          {
            // cmd exists only on the logging path and cmd2 only on the plain path, so useLogger
            // and cmd == null always choose the same command. Each command object is reused, and
            // only its text changes per statement.
            if (useLogger)
            {
              cmd.CommandTimeout = c_CommandTimeout;
            }
            else
            {
              cmd2.CommandTimeout = c_CommandTimeout;
            }

            // Every statement passes through ReplaceSQL before it runs.
            foreach (string txt in tablesCmd)
            {
              if (useLogger)
              {
                cmd.CommandText = ReplaceSQL(txt);
              }
              else
              {
                cmd2.CommandText = ReplaceSQL(txt);
              }

              if (cmd == null) cmd2.ExecuteNonQuery();
              else cmd.ExecuteNonQuery();
            }
            // These run after all tables exist: the SAP site commands first, then the commands
            // returned by CreateTables.
            foreach (string s in descInitNew)
            {
              string cmdText = s;
              if (useLogger)
              {
                cmd.CommandText = ReplaceSQL(cmdText);
              }
              else
              {
                cmd2.CommandText = ReplaceSQL(cmdText);
              }

              if (cmd == null) cmd2.ExecuteNonQuery();
              else cmd.ExecuteNonQuery();
            }
          }
          // When context is null the logging insert is never requested, and ?? falls back to the
          // plain insert on context2.
          using (NorneniaDBCommandBuilder.Insert cmd = context?.Connection.CreateInsertLogger(context.Transaction, tn.Info)
            ?? context2.Connection.CreateInsert(context2.Transaction, tn.Info))
          {
            // The parameters are declared once with DBNull, fixed types and size 150. Only their
            // values change for each row, and the returned counts are not used.
            cmd.AddValue(Constant.TableInfo_FieldName, DbType.AnsiString, DBNull.Value, 150);
            cmd.AddValue(Constant.TableInfo_Information, DbType.AnsiString, DBNull.Value, 150);
            cmd.AddValue(Constant.TableInfo_Number, DbType.Int16, DBNull.Value);

            foreach (CollationItem item in _collationItems)
            {
              cmd.SetParamValue(Constant.TableInfo_FieldName, item.FieldName);
              cmd.SetParamValue(Constant.TableInfo_Information, item.Information);
              cmd.SetParamValue(Constant.TableInfo_Number, item.Number);
              int count = cmd.Execute();
            }

            // Rows are written in this order: the fixed _collationItems, then the option-dependent
            // columns, then the Nornenia3 items when compatibility is set.
            foreach (CollationItem item in columnsToIndex)
            {
              cmd.SetParamValue(Constant.TableInfo_FieldName, item.FieldName);
              cmd.SetParamValue(Constant.TableInfo_Information, item.Information);
              cmd.SetParamValue(Constant.TableInfo_Number, item.Number);
              int count = cmd.Execute();
            }

            //Backward compatibility
            if (m_GlobalConfig.Nornenia3Compatible)
            {
              foreach (CollationItem item in _collationItemsNornenia3)
              {
                cmd.SetParamValue(Constant.TableInfo_FieldName, item.FieldName);
                cmd.SetParamValue(Constant.TableInfo_Information, item.Information);
                cmd.SetParamValue(Constant.TableInfo_Number, item.Number);
                int count = cmd.Execute();
              }
            }
          }

          // The registry inserts name their tables with BuildObjectName, as the id query does.
          using (NorneniaDBCommandBuilder.Insert cmd = context?.Connection.CreateInsertLogger(context.Transaction, DBAccess.BuildObjectName(config.dbScheme, Constant.ArchiveUnitsTable))
            ?? context2.Connection.CreateInsert(context2.Transaction, DBAccess.BuildObjectName(config.dbScheme, Constant.ArchiveUnitsTable)))
          {
            // A single registry row links the unit id and name to the types table, whose
            // schema-qualified name is stored as the collation table.
            cmd.AddValue(Constant.ArchiveUnits_UnitId, x.id);
            cmd.AddValue(Constant.ArchiveUnits_UnitName, x.name);
            cmd.AddValue(Constant.ArchiveUnits_CollationTable, DBAccess.BuildObjectName(config.dbScheme, Constant.ArchiveUnitsTypesTable));
            cmd.Execute();
          }

          using (NorneniaDBCommandBuilder.Insert cmd = context?.Connection.CreateInsertLogger(context.Transaction, DBAccess.BuildObjectName(config.dbScheme, Constant.ArchiveUnitsTypesTable))
            ?? context2.Connection.CreateInsert(context2.Transaction, DBAccess.BuildObjectName(config.dbScheme, Constant.ArchiveUnitsTypesTable)))
          {
            cmd.AddValue(Constant.ArchiveUnits_UnitId, x.id);
            // The type row stores the value 2 and all seven base table names, so the registry
            // lists every table created above.
            cmd.AddValue(Constant.ArchiveUnitsTypes_ArchiveType, 2);
            cmd.AddValue(Constant.ArchiveUnitsTypes_Info_AUDESC_Base_Name, tn.Desc);
            cmd.AddValue(Constant.ArchiveUnitsTypes_Info_AUCONT_Base_Name, tn.Cont);
            cmd.AddValue(Constant.ArchiveUnitsTypes_Info_AUEXT_Base_Name, tn.Ext);
            cmd.AddValue(Constant.ArchiveUnitsTypes_Info_AUINFO_Base_Name, tn.Info);
            cmd.AddValue(Constant.ArchiveUnitsTypes_Info_AUDESCV_Base_Name, tn.DescV);
            cmd.AddValue(Constant.ArchiveUnitsTypes_Info_AUCONTV_Base_Name, tn.ContV);
            cmd.AddValue(Constant.ArchiveUnitsTypes_Info_AUEXTV_Base_Name, tn.ExtV);
            int count = cmd.Execute();
          }

          // This line is reached only after every statement and insert has succeeded, so any
          // failure before it leaves the in-memory unit list unchanged.
          m_ArchiveConfig.units.Add(x);

          // The commit goes to whichever context was created, matching the path chosen by
          // useLogger.
          if (useLogger)
          {
            context.Commit();
          } 
          else
          {
            context2.Commit(); 
          }
          
          script2?.CommitScript();
        }
        catch (Exception Ex)
        {
          // The exception is rethrown unchanged after the script log is marked failed, and neither
          // context is committed on this path.
          script2?.SetAsFailed(Ex.ToString());
          throw;
        }
      }

      // The caller receives whatever Edit returns for the newly registered unit id.
      return Edit(x.id);
    }
  }
}
