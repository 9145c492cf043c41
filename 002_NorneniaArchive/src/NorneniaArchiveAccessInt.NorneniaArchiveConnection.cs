/*
 * Writes a document's changed containers to the archive's container table. AddDoc sorts each
 * changed container into an insert list or an update list. The choice depends on the container's
 * version, whether the document is a shelved version, and whether its file changed. Along the way
 * AddDoc writes audit entries and lets external events cancel single containers. CreateContActions
 * inserts the new rows and UpdateContRecords runs one update per modified container; after each
 * container's row is written, ProgressUpdate saves its changed extensions. Finally, external
 * events receive both lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Lifetime;
using Nornenia.Archive.API;
using Nornenia.Archive.Audit;
using Nornenia.Archive.Exceptions;
using Nornenia.Configuration;
using Nornenia.DB.DBAccess;
using Nornenia.Logging;
using Nornenia.Match;
using Nornenia.PAMQ;
using Nornenia.Search;
using Nornenia.SOAP;
using Nornenia.Utility;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt
    {
        /// <summary>
		/// <see cref="MarshalByRefObject"/> that returns server 
		/// to make method invokation over remoting posible.
		/// </summary>
		public partial class NorneniaArchiveConnection : MarshalByRefObject, INorneniaArchive
		{
            #region CreateContActions: Metoda koja popunjava listu kontejnera
            /// <summary>
            /// Inserts one row per container. The first loop pass creates typed parameters, and
            /// when the list holds more than one container the insert is then prepared, so later
            /// passes only assign values. Creator id, creator name and created date are only added
            /// on the first pass; prepared executions keep those parameter values, which are the
            /// same user and lastModTime for every container in this call.
            /// </summary>
            private void CreateContActions(InternalConnection archiveCon, InternalDoc doc, List<InternalCont> conts, DateTime lastModTime)
            {
                using (NorneniaDBCommandBuilder.Insert insert = archiveCon.m_conn.CreateInsert(archiveCon.m_lang, archiveCon.m_fields.Tables.Cont))
                {
                    foreach (InternalCont cont in conts)
                    {
                        // New containers always start at version 1. The value is stored on the
                        // object as well as in the row, so ProgressUpdate later passes 1 to each
                        // extension record.
                        cont.Version = 1;
                        string conID = cont.ConId;
                        // Example: with three containers, the first pass builds and prepares the
                        // insert and the next two take the else branch. With a single container,
                        // Prepare is never called and the insert runs once unprepared.
                        if (!insert.IsPrepared())
                        {
                            insert.AddValue(SharedDocuments.sDocIDField, DbType.AnsiString, doc.DocID, 28);
                            insert.AddValue(SharedContents.sConIDField, DbType.AnsiString, conID, 28);
                            insert.AddValue(SharedContents.sConFileSizeField, DbType.Int64, cont.File.Size, 19);
                            insert.AddValue(SharedContents.sConImportnameField,
                                archiveCon.m_fields.ContColumn(ValidColumnNames.ContField.Exclude.CONIMPORTNAME), cont.File.Name, 260);
                            insert.AddValue(SharedContents.sConCreatedDate, DbType.Date, lastModTime);
                            // Creator user information
                            insert.AddValue(SharedDocuments.sConCreatorID, 
                                archiveCon.m_fields.ContColumn(ValidColumnNames.ContField.Exclude.CONCREATORID), this.UserIdOrNull);
                            insert.AddValue(SharedDocuments.sConCreatorName,
                                archiveCon.m_fields.ContColumn(ValidColumnNames.ContField.Exclude.CONCREATORNAME), this.UserNameOrEmpty, 260);
                            // Document information
                            insert.AddValue(SharedDocuments.sConVersionInDoc, DbType.Int32, doc.Version);
                            insert.AddValue(SharedContents.sConVersion, DbType.Int32, cont.Version);
                            // Last modified user information
                            insert.AddValue(SharedContents.sConDate, DbType.Date, lastModTime);
                            insert.AddValue(SharedContents.sConModifiedID,
                                archiveCon.m_fields.ContColumn(ValidColumnNames.ContField.Exclude.CONLASTMODIFIEDID), this.UserIdOrNull);
                            insert.AddValue(SharedContents.sConModifiedName,
                                archiveCon.m_fields.ContColumn(ValidColumnNames.ContField.Exclude.CONLASTMODIFIEDNAME), this.UserNameOrEmpty, 260);
                            insert.AddValue(SharedContents.sConModifiedMachine,
                                archiveCon.m_fields.ContColumn(ValidColumnNames.ContField.Exclude.CONLASTMODIFIEDMACHINE), this.ComputerOrEmpty, 260);
                            // ColdForm information
                            insert.AddValue(SharedDocuments.sConColdformFile, DbType.Int32, DbNull_NzInt(cont.ColdformFile));
                            insert.AddValue(SharedContents.sConExtensionCount, DbType.Int32, cont.ExtensionCount);
                            // Contents Metadata
                            insert.AddValue(SharedMetadata.sMetaID, DbType.Int64, cont.File.Id.HsmID, 19);
                            // Once prepared, the insert has a fixed parameter set, so this
                            // hybrid-store column and the one in the else branch must be added or
                            // set under the same condition.
                            if (archiveCon.m_fields.HybridStoreEnabled)
                            {
                                insert.AddValue(HybridStoreFile.sHsConID, DbType.Int64, HybridStoreFile.GetHsFileIdForDB(cont.File.Id), 19);
                            }
                            // The permanent-id assertion runs for every container on both
                            // branches, after its file id values have been bound but before the
                            // row is executed.
                            FileIdEmpty.AssertIsPermaId(cont.File.Id);
                            // Since the insert is not prepared yet, this adds one parameter per
                            // non-system user property. Later passes reuse those parameter names,
                            // so they expect each container to carry the same property ids as the
                            // first one.
                            AddContentsMetadata(insert, cont.UserProps.Values, archiveCon.m_fields.ContMetaType);
                            // Preparing only pays off when the same insert will run again; with
                            // one container it executes as built.
                            if (conts.Count > 1)
                                insert.Prepare();
                        }
                        else
                        {
                            // Only values change here; the parameter names, types and sizes come
                            // from the first pass.
                            insert.SetParamValue(SharedDocuments.sDocIDField, doc.DocID);
                            insert.SetParamValue(SharedContents.sConIDField, conID);
                            insert.SetParamValue(SharedContents.sConFileSizeField, cont.File.Size);
                            insert.SetParamValue(SharedContents.sConImportnameField, cont.File.Name);
                            insert.SetParamValue(SharedDocuments.sConVersionInDoc, doc.Version);
                            insert.SetParamValue(SharedContents.sConVersion, cont.Version);
                            insert.SetParamValue(SharedContents.sConDate, lastModTime);
                            insert.SetParamValue(SharedContents.sConModifiedID, this.UserIdOrNull);
                            insert.SetParamValue(SharedContents.sConModifiedName, this.UserNameOrEmpty);
                            insert.SetParamValue(SharedContents.sConModifiedMachine, this.ComputerOrEmpty);
                            insert.SetParamValue(SharedDocuments.sConColdformFile, DbNull_NzInt(cont.ColdformFile));
                            insert.SetParamValue(SharedContents.sConExtensionCount, cont.ExtensionCount);
                            insert.SetParamValue(SharedMetadata.sMetaID, cont.File.Id.HsmID);
                            if (archiveCon.m_fields.HybridStoreEnabled)
                            {
                                insert.SetParamValue(HybridStoreFile.sHsConID, HybridStoreFile.GetHsFileIdForDB(cont.File.Id));
                            }
                            FileIdEmpty.AssertIsPermaId(cont.File.Id);
                            UpdateContentsMetadata(insert, cont.UserProps.Values, archiveCon.m_fields.ContMetaSetType);
                        }

                        int affected = insert.Execute();
                        // Extensions are saved right after their container's row, using the
                        // container's version, which is 1 for every container inserted here.
                        ProgressUpdate(archiveCon, cont, lastModTime, doc);
                    }
                }
            }
            #endregion

            #region AddContentsMetadata: metoda koja popunava parametre za metaatribute
            /// <summary>
            /// Skips system properties, which are recognised by casting each property id to
            /// InternalMetaID. Each parameter is named sMetaValueField followed by the property id.
            /// Its column type is looked up by the lowercased property name, so a name missing from
            /// fields makes the Dictionary indexer throw KeyNotFoundException. If the insert is
            /// already prepared, only the value is set.
            /// </summary>
            private void AddContentsMetadata(NorneniaDBCommandBuilder.Insert insert, ICollection<UserProperty> values, Dictionary<string, Column> fields)
            {
                foreach (UserProperty up in
                    from value in values
                    where !((InternalMetaID)value.Id).IsSystemProperty()
                    select value)
                {
                    if (!insert.IsPrepared())
                        insert.AddValue(SharedMetadata.sMetaValueField + up.Id, fields[up.Name.ToLower()], up.Value);
                    else
                        insert.SetParamValue(SharedMetadata.sMetaValueField + up.Id, up.Value);
                }
            }

            /// <summary>
            /// Update variant: adds one SET clause per non-system property, typed by the column
            /// found under the lowercased property name.
            /// </summary>
            private void AddContentsMetadata(NorneniaDBCommandBuilder.Update update, ICollection<UserProperty> values, Dictionary<string, Column> fields)
            {
                foreach (UserProperty up in
                    from value in values
                    where !((InternalMetaID)value.Id).IsSystemProperty()
                    select value)
                {
                    update.AddSet(SharedMetadata.sMetaValueField + up.Id, fields[up.Name.ToLower()], up.Value);
                }
            }

            /// <summary>
            /// Only assigns values to parameters that an earlier unprepared pass already created,
            /// using the same sMetaValueField-plus-id naming; no column types are looked up.
            /// </summary>
            private void UpdateContentsMetadata(NorneniaDBCommandBuilder.Insert insert, ICollection<UserProperty> values, Dictionary<string, Column> fields)
            {
                foreach (UserProperty up in
                    from value in values
                    where !((InternalMetaID)value.Id).IsSystemProperty()
                    select value)
                {
                    insert.SetParamValue(SharedMetadata.sMetaValueField + up.Id, up.Value);
                }
            }
            #endregion

            /// <summary>
            /// Zero becomes DBNull, so the coldform column stores NULL instead of 0. Example: 0
            /// gives DBNull.Value, 5 gives a boxed 5.
            /// </summary>
            private static object DbNull_NzInt(int val) => (val == 0) ? DBNull.Value : (object)val;

            /// <summary>
            /// Dodavanje novog dokumenta 
            /// </summary>
            /// <param name="doc">Dokument koji se dodaje</param>
            #region AddDoc
            private void AddDoc(InternalConnection archiveCon, InternalDoc doc)
            {
                // This single timestamp is used as the created and modified date of every
                // container and extension written in this call.
                DateTime lastModTime = doc.LastModifiedDate;

                //Dve liste novokreiranih i modifikovanih kontejnera nad kojima se vrse insert i update operacije
                List<InternalCont> addConts = new List<InternalCont>(doc.Contents.Count);
                // Containers appear in at most one list. Those cancelled by an external event, and
                // those not marked changed, appear in neither.
                List<InternalCont> updateConts = new List<InternalCont>(doc.Contents.Count);

                foreach (InternalCont cont in doc.Contents)
                {
                    if (cont.Changed)
                    {
                        // Version 0 means the container was never stored, so it is inserted. A
                        // version-1 container in a shelved document whose file changed is also
                        // inserted. Every other changed container is updated. Examples: (0, false,
                        // false) goes to insert, (1, true, false) goes to update, and (2, true,
                        // true) goes to update.
                        switch ((cont.Version, doc.IsShelvedVersion, cont.File.Changed))
                        {
                            case (0, _, _):
                            case (1, true, true):
                                // The audit entry is written before the cancel check, so a
                                // container that an event cancels still has an audit record.
                                if (archiveCon.m_fields.AuditEvents.ContentAdd)
                                    AddNewContentAudit(archiveCon, ArchiveAuditEvents.ContentAdd, doc, cont);
                                if (!ExternalEvents.CancelAddContent(this, archiveCon, doc, cont)) //provera da li je preko eventa dozvoljeno
                                    addConts.Add(cont);
                                break;
                            default:
                                if (archiveCon.m_fields.AuditEvents.ContentChange)
                                    AddNewContentAudit(archiveCon, ArchiveAuditEvents.ContentChange, doc, cont);
                                if (!ExternalEvents.CancelChangeContent(this, archiveCon, doc, cont)) //provera da li je preko eventa dozvoljeno
                                    updateConts.Add(cont);
                                break;
                        }
                    }
                }

                //insert operacija za novokreirane kontejnere 
                if (addConts.Count > 0)
                    CreateContActions(archiveCon, doc, addConts, lastModTime);

                //update operacija za modifikovane kontejnere 
                foreach (InternalCont cont in updateConts)
                {
                    // Inserted containers take lastModTime directly, while updates read it from
                    // the container, so it must be assigned before UpdateContRecords runs.
                    cont.LastModifiedDate = lastModTime;
                    // incrementVersion is true here, so a non-shelved document bumps the
                    // container's version before the row is written.
                    UpdateContRecords(archiveCon, doc, cont, true);
                    ProgressUpdate(archiveCon, cont, lastModTime, doc);
                }

                // Both notifications fire even when their list is empty.
                ExternalEvents.ContentAdded(this, archiveCon, doc, addConts);
                ExternalEvents.ContentChanged(this, archiveCon, doc, updateConts);
            }
			#endregion

            /// <summary>
            /// Funkcija azurira jedan kontejner u dokumentu
            /// </summary>
            /// <param name="doc">Dokument u kome se azurira kontejner</param>
            #region UpdateContRecords
            private void UpdateContRecords(InternalConnection archiveCon, InternalDoc doc, InternalCont cont, bool incrementVersion, bool updateMetaProperties = false)
            {
                // Builds a single UPDATE for one container, matched only by its container id in
                // the WHERE clause.
                using (NorneniaDBCommandBuilder.Update update = archiveCon.m_conn.CreateUpdate(archiveCon.m_lang, archiveCon.m_fields.Tables.Cont))
                {
                    // The increment happens before sConVersion is bound, so the row receives the
                    // new number. Example: version 3 becomes 4 in a normal document but stays 3 in
                    // a shelved one. ProgressUpdate then reuses this version for extensions.
                    if (incrementVersion)
                    {
                        if (!doc.IsShelvedVersion) 
                            ++cont.Version;
                    }

                    //Postavljanje novih vrednosti za izmenjeni kontejner
                    update.AddSet(SharedContents.sConImportnameField,
                        archiveCon.m_fields.ContColumn(ValidColumnNames.ContField.Exclude.CONIMPORTNAME), cont.File.Name, 260);
                    // Unlike the insert path, creator fields and created date are not touched, so
                    // the values from the original insert remain.
                    update.AddSet(SharedContents.sConFileSizeField, DbType.Int64, cont.File.Size);
                    update.AddSet(SharedDocuments.sConVersionInDoc, DbType.Int32, doc.Version);
                    update.AddSet(SharedContents.sConVersion, DbType.Int32, cont.Version);
                    update.AddSet(SharedContents.sConDate, DbType.Date, cont.LastModifiedDate);
                    update.AddSet(SharedContents.sConModifiedID,
                        archiveCon.m_fields.ContColumn(ValidColumnNames.ContField.Exclude.CONLASTMODIFIEDID), this.UserIdOrNull);
                    update.AddSet(SharedContents.sConModifiedName,
                        archiveCon.m_fields.ContColumn(ValidColumnNames.ContField.Exclude.CONLASTMODIFIEDNAME), this.UserNameOrEmpty, 260);
                    update.AddSet(SharedContents.sConModifiedMachine,
                        archiveCon.m_fields.ContColumn(ValidColumnNames.ContField.Exclude.CONLASTMODIFIEDMACHINE), this.ComputerOrEmpty, 260);

                    update.AddSet(SharedDocuments.sConColdformFile, DbType.Int32, DbNull_NzInt(cont.ColdformFile));
                    update.AddSet(SharedContents.sConExtensionCount, DbType.Int32, cont.ExtensionCount);
                    update.AddSet(SharedMetadata.sMetaID, DbType.Int64, cont.File.Id.HsmID);
                    // The hybrid-store id column is written only when the archive has that store
                    // enabled, matching the insert path.
                    if (archiveCon.m_fields.HybridStoreEnabled)
                    {
                        update.AddSet(HybridStoreFile.sHsConID, DbType.Int64, HybridStoreFile.GetHsFileIdForDB(cont.File.Id), 19);
                    }
                    FileIdEmpty.AssertIsPermaId(cont.File.Id);
                    // With updateMetaProperties true, a typed SET clause is added for each
                    // non-system property; otherwise the other helper handles the properties.
                    if (updateMetaProperties)
                        AddContentsMetadata(update, cont.UserProps.Values, archiveCon.m_fields.ContMetaType);
                    else
                        UpdateContentsMetadata(update, cont.UserProps.Values, archiveCon.m_fields.ContMetaType);

                    // Container id is the only condition, so exactly the rows with this ConId are
                    // affected, whatever document is passed in.
                    update.AddConditionEqual(SharedContents.sConIDField, DbType.AnsiString, cont.ConId, 50);

                    int affected = update.Execute();
                }
            }
            #endregion

            /// <summary>
            /// Azurira izmenjene ekstenzije kontejnera
            /// </summary>
            private void ProgressUpdate(InternalConnection archiveCon, InternalCont cont, DateTime lastModTime, InternalDoc doc)
            {
                // Only extensions marked changed are written. Each one gets the container's
                // current version and this call's timestamp, and is cast to InternalExtension.
                foreach (IExtension ext in cont.Extensions)
                {
                    if (ext.Changed)
                        UpdateExtensionRecord(archiveCon, cont.ConId, cont.Version, lastModTime, (InternalExtension)ext, doc);
                }
            }
        }
    }
}
