/*
 * Merges server settings into client configuration files, resolves and checks archive users, works
 * out annotation and stamp permissions for the connected user, and shelves documents into packet
 * folders. The permission methods first turn the session's user name, without its domain, into an
 * id through the users table. They then run one parameterized query per annotation type or stamp
 * through GetAnnotationPermission, which folds allwrite and denywrite into effective Permissions.
 * The rights and stamp methods hold a SpinReadLock and a NorneniaStopWatch for their whole body.
 * Shelve fills document metadata, and PopulatePacketFile then clears client files of deleted
 * parts, raises versions and writes changed files before the document is shelved and packet.xml is
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Configuration;
using log4net;
using log4net.Config;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using Nornenia.Archive;
using Nornenia.DB;
using static Nornenia.DB.DBAccess;
using Nornenia.Archive.API;
using Nornenia.Config;
using Nornenia.Utils;

namespace Nornenia.Archive
{
    public sealed partial class NorneniaArchiveAccessInt : Nornenia.Archive.API.NorneniaArchiveAccessServer
    {
        public partial class NorneniaArchiveConnection : System.MarshalByRefObject, INorneniaArchive
        {
            /// <summary>
            /// Both arguments go to ConfigurationManager.OpenExeConfiguration, which opens the
            /// configuration that belongs to the given executable path. The server section is
            /// fetched with an as-cast, so a missing section, or one of another type, yields null
            /// and leaves the client file unsaved.
            /// </summary>
            internal static void FixUpConfigFile(string clientConfigFile, string serverSettings) {
                System.Configuration.Configuration serverConfig = ConfigurationManager.OpenExeConfiguration(serverSettings);
                System.Configuration.Configuration clientConfig = ConfigurationManager.OpenExeConfiguration(clientConfigFile);
                NorneniaConfigSection serverSection = serverConfig.Sections.Get(NorneniaConfigSection.SectionName) as NorneniaConfigSection;

                FixUpConfigFile(clientConfig, serverSection);
            }

            private static void FixUpConfigFile(System.Configuration.Configuration configuration, NorneniaConfigSection serverSection) {
                NorneniaConfigSection configSection = null;

                System.Configuration.ConfigurationSection section = configuration.Sections.Get(NorneniaConfigSection.SectionName);

                configSection = section as NorneniaConfigSection;
                // A section stored under this name with a different type is removed so a
                // NorneniaConfigSection can take its place. Without a server section the file is
                // never saved, so that removal is not written either.
                if (section != null && configSection == null) {
                    configuration.Sections.Remove(NorneniaConfigSection.SectionName);
                }

                // When a server section exists, the client either gets a new section that
                // MergeConfig fills and that is registered under the shared section name, or its
                // existing section is merged in place. Save then writes the client file.
                if (serverSection != null) {
                    if (configSection == null) {
                        configSection = new NorneniaConfigSection();
                        NorneniaConfigSection.MergeConfig(serverSection, configSection);
                        configuration.Sections.Add(NorneniaConfigSection.SectionName, configSection);
                    } else {
                        NorneniaConfigSection.MergeConfig(serverSection, configSection);
                    }

                    configuration.Save();

                }
            }

            /// <summary>
            /// Only forwards to NorneniaConfigLoader for the NorneniaConfigSection type;
            /// EnableConfigFileChangeEvents below is its counterpart.
            /// </summary>
            public static void DisableConfigFileChangeEvents() {
                NorneniaConfigLoader<NorneniaConfigSection>.DisableConfigFileChangeEvents();
            }

            public static void EnableConfigFileChangeEvents() {
                NorneniaConfigLoader<NorneniaConfigSection>.EnableConfigFileChangeEvents();
            }

            /// <summary>
            /// Resolves the calling user and checks that name, id and tenant agree. A non-empty
            /// name wins: the user is looked up by name, and a non-zero id must equal the found
            /// user's Id, so name "a" resolving to Id 12 with userId 7 throws. With no name, a
            /// non-zero id is looked up directly. With neither, null is returned and no tenant
            /// check runs. Each failed lookup or mismatch throws ArgumentException telling the user
            /// to log in again.
            /// </summary>
            private static Nornenia.Archive.API.PAUser CheckUser(String username, int userId, int? tenantId) {
                Nornenia.Archive.NorneniaArchiveAccessInt.AdditionalHeaderParameter baseData = GetBaseData();

                Nornenia.Archive.API.PAUser user = null;

                if (string.IsNullOrEmpty(username) == false) {

                    user = FindUserByName(username);

                    if(user == null) {
                        throw new ArgumentException("User '" + username + "' was not found! Maybe the login has changed. " +
                            "You must logoff and login again to the application.", "clientInfo.UserName");
                    }

                    if (userId != 0) {
                        if (userId != user.Id) {
                            throw new ArgumentException(string.Format("User Id({0}) is inconsistent with user name({1}). Found User({2})! " +
                            "You must logoff and login again to the application.", userId, username, user.Id), "clientInfo.UserName");
                        }
                    }

                } else if (userId != 0) {
                    user = FindUserById(userId);

                    if (user == null) {
                        throw new ArgumentException(string.Format("User Id({0}) was not found! Maybe the login has changed. " +
                        "You must logoff and login again to the application.", userId), "clientInfo.UserName");
                    }

                } else {
                    // user unknown
                    return null;
                }


                // A given tenant id must equal the resolved user's TenantId. The user is non-null
                // here because every branch that would leave it null has already returned or
                // thrown.
                if (tenantId.HasValue) {
                    if (user.TenantId != tenantId.Value) {
                        throw new ArgumentException(string.Format("User {0} does not belong to the selected tenant {1}. You cannot search in another " +
                            "Tenant! You must logoff and login again to the application.", user, tenantId), "TenantId");
                    }
                }


                return user;
            }

            /// <summary>
            /// The finalizer disconnects this connection's session with event type SET once the
            /// garbage collector collects the object. A client that never disconnects still has its
            /// session ended, but only at a time the runtime chooses.
            /// </summary>
            ~NorneniaArchiveConnection() {
                c5c8690082be1a7616736cbb34cfaa3c7.DisconnectSession(this, NorneniaArchiveAccessServer.SessionEventType.SET);
            }

            /// <summary>
            /// Loads the shared base data lazily with double-checked locking: the field is read
            /// once without the lock, and only when it is null is the lock taken and the field
            /// checked again. If it is still null, ResetConfiguration reloads from the current
            /// Configuration's file path, or from null when no configuration is loaded, using the
            /// stored read-only and trace settings. The field is then read again. Once the field is
            /// set, callers take no lock.
            /// </summary>
            internal static Nornenia.Archive.NorneniaArchiveAccessInt.AdditionalHeaderParameter GetBaseData() {
                Nornenia.Archive.NorneniaArchiveAccessInt.AdditionalHeaderParameter baseData = cbd7be0005e8a99b88d11f77de3380989;
                if (baseData == null) {
                    lock (ced2a660c411e1b1ca731f851746f93d6) {
                        if (cbd7be0005e8a99b88d11f77de3380989 == null) {
                            if (Configuration == null || cbd7be0005e8a99b88d11f77de3380989 == null) {
                                ResetConfiguration(Configuration?.FilePath, true, _ReadOnly, _Trace, null, null);
                            }
                            baseData = cbd7be0005e8a99b88d11f77de3380989;
                        } else {
                            baseData = cbd7be0005e8a99b88d11f77de3380989;
                        }
                    }
                }
                return baseData;
            }

            /// <summary>
            /// Null and empty names are both rejected with ArgumentNullException. The name is
            /// passed on with id 0, so the lookup goes by name only.
            /// </summary>
            public static Nornenia.Archive.API.PAUser FindUserByName(String name) {
                if (string.IsNullOrEmpty(name)) {
                    throw new ArgumentNullException("name", "No user name was given.");
                }

                return P_FindUser(name, 0);
            }

            /// <summary>
            /// A null name is passed, so only the id drives the lookup.
            /// </summary>
            public static Nornenia.Archive.API.PAUser FindUserById(int id) {
                PAUser user = P_FindUser(null, id);

                if(!user.IsValid) {
                    throw new NotSupportedException("not implemented");
                }

                return user;
            }

            /// <summary>
            /// The answer is cached in the base data's tri-state mUserTable. The first call opens a
            /// connection from the user-table connection info and asks whether a "users" table
            /// exists under its ShellDbPrefix. Later calls return the stored value without touching
            /// the database.
            /// </summary>
            public static bool UserTableExists() {
                Nornenia.Archive.NorneniaArchiveAccessInt.AdditionalHeaderParameter baseData = GetBaseData();

                if (baseData.mUserTable.IsNotSet) {
                    var usrTableConInfo = baseData.GetUserTableConInfo();
                    using (var dbConn = usrTableConInfo.NorneniaDBConnection()) {
                        baseData.mUserTable = (TriState)dbConn.TableExists(usrTableConInfo.ShellDbPrefix, "users", null);
                    }
                }

                return (bool)baseData.mUserTable;
            }

            /// <summary>
            /// Expects a command whose fourth parameter, index 3, is the annotation type or stamp
            /// id. That parameter is overwritten on each call, so one prepared command serves every
            /// type. Only the first row is read. Bits set in denywrite are cleared from allwrite,
            /// so allwrite 7 with denywrite 2 gives 7 &amp; ~2 = 5.
            /// </summary>
            private Permissions GetAnnotationPermission(NorneniaDBCommand command, int annotationType) {
                command.SetParamValue(3, annotationType);

                using (var reader = command.ExecuteReader()) {
                    if (reader.Read()) {
                        var allWrite = ConvertValue<int>(reader, 0);
                        var denyWrite = (Permissions)ConvertValue<int>(reader, 1);

                        return (Permissions)(allWrite & ~(int)denyWrite);
                    }

                    // With no matching row, type 207 gets no rights at all, while every other type
                    // gets Read, Write, Print and Export.
                    if (annotationType == 207) {
                        // Note interne
                        return Permissions.None;
                    }

                    return Permissions.Read | Permissions.Write | Permissions.Print | Permissions.Export;
                }
            }

            /// <summary>
            /// Returns an empty AnnotationRights when the annotation_permissions table is missing,
            /// or when the session's user name without domain has no row in users. Otherwise each
            /// annotation type's rights come from one run of the same command.
            /// </summary>
            public AnnotationRights AnnotationRightsForUser(short archive, short archiveUnit) {
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
                    using (var sw = NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "AnnotationRightsForUser({0},{1})", archive, archiveUnit)) {
                        var additionalData = c8b49656df0b7f64cc38ae56c504b17f8.GetArchiveTableConInfo();
                        using (var commandExecuter = CommandExecuter.Create(additionalData, null, this, RawMode)) {

                            // table exists?
                            if (commandExecuter.DBConnection.TableExists(additionalData.ShellDbPrefix, "annotation_permissions", commandExecuter.Transaction) == false) {
                                c97b7c7fd22f323b66c62cfa0180ce662.Info("Table annotation_permissions does not exist!");
                                return new AnnotationRights();
                            }

                            int userId;
                            using (var command = commandExecuter.DBConnection.CreateCommand(commandExecuter.Transaction)) {
                                // The user name is bound as a parameter; only the table prefix is
                                // inserted into the SQL as text.
                                command.CommandText = string.Format("SELECT id FROM {0}users WHERE username = {1}",
                                    additionalData.ShellDbPrefix,
                                    command.AddParameterInValue("p_username", UserNameWithoutDomain));

                                var dbValue = command.ExecuteScalarIgnoreNoObject();
                                if (dbValue == null) {
                                    c97b7c7fd22f323b66c62cfa0180ce662.InfoFormat("Found no user id for username \"{0}\" - AnnontationRights will be empty!", UserNameWithoutDomain);
                                    return new AnnotationRights();
                                }
                                userId = Convert.ToInt32(dbValue);
                            }


                            using (var command = commandExecuter.DBConnection.CreateCommand(commandExecuter.Transaction)) {
                                // The parameters are added in the order p_id, p_archive,
                                // p_archivalunit, p_annotationtype. This puts the annotation type
                                // at index 3, where GetAnnotationPermission sets it, so the
                                // initial 0 is only a placeholder.
                                command.CommandText =
                                    string.Format("SELECT allwrite, denywrite " +
                                    "FROM {0}annotation_permissions ap, {0}annotation_gruppe ag " +
                                    "WHERE ap.group_id = ag.group_id AND id = {1} AND archive = {2} AND archivalunit = {3} AND annotationtype = {4}",
                                    additionalData.ShellDbPrefix,
                                    command.AddParameterIn("p_id", DbType.Int32, userId),
                                    command.AddParameterIn("p_archive", DbType.Int16, archive),
                                    command.AddParameterIn("p_archivalunit", DbType.Int16, archiveUnit),
                                    command.AddParameterIn("p_annotationtype", DbType.Int16, 0));

                                // Each property calls GetAnnotationPermission in turn on the same
                                // command, so the type codes are queried one after another. A type
                                // with no row falls back to that method's defaults.
                                AnnotationRights annotationRights = new AnnotationRights() {
                                    FLineItem = GetAnnotationPermission(command, 101),
                                    LineItem = GetAnnotationPermission(command, 102),
                                    HiliteItem = GetAnnotationPermission(command, 103),
                                    NoteItem = GetAnnotationPermission(command, 201),
                                    StickyNoteItem = GetAnnotationPermission(command, 202),
                                    TextNoteItem = GetAnnotationPermission(command, 203),
                                    TypedTextItem = GetAnnotationPermission(command, 205),
                                    NoteInternItem = GetAnnotationPermission(command, 207),
                                };

                                return annotationRights;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Filters the full stamp list by the user's group permissions, and a user missing from
            /// users gets every stamp with full rights. For each stamp the same command is rerun
            /// with the stamp id. Stamps whose effective permissions include Write are kept and
            /// rebuilt with those permissions. A stamp with no row gets the full default set and so
            /// is kept.
            /// </summary>
            public IList<Stamp> AvailableStampsForUser(short archive, short archiveUnit) {
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
                    using (var sw = NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "AvailableStampsForUser({0},{1})", archive, archiveUnit)) {
                        var additionalData = c8b49656df0b7f64cc38ae56c504b17f8.GetArchiveTableConInfo();

                        // AvailableStampsForAll runs before the user lookup, so the unfiltered
                        // list is ready for both early returns.
                        var stampsAll = AvailableStampsForAll(archive, archiveUnit);
                        var stamps = new List<Stamp>();

                        int userId;
                        using (var commandExecuter = CommandExecuter.Create(additionalData, null, this, RawMode)) {
                            using (var command = commandExecuter.DBConnection.CreateCommand(commandExecuter.Transaction)) {
                                command.CommandText = string.Format("SELECT id FROM {0}users WHERE username = {1}",
                                    additionalData.ShellDbPrefix,
                                    command.AddParameterInValue("p_username", UserNameWithoutDomain));

                                var userIdRaw = command.ExecuteScalarIgnoreNoObject();
                                if (userIdRaw == null) {
                                    return stampsAll;
                                }
                                userId = Convert.ToInt32(userIdRaw);
                            }
                            try {
                                using (var command = commandExecuter.DBConnection.CreateCommand(commandExecuter.Transaction)) {
                                    // The parameter order places p_stampid at index 3, which
                                    // GetAnnotationPermission overwrites with each stamp id.
                                    command.CommandText = string.Format("SELECT allwrite, denywrite FROM {0}stempel_gruppe sg, {0}stempel_permissions sp WHERE sg.group_id = sp.group_id AND id = {1} AND archive = {2} AND archivalunit = {3} AND stampid = {4}",
                                        additionalData.ShellDbPrefix,
                                        command.AddParameterIn("p_id", DbType.Int32, userId),
                                        command.AddParameterIn("p_archive", DbType.Int16, archive),
                                        command.AddParameterIn("p_archivalunit", DbType.Int16, archiveUnit),
                                        command.AddParameterIn("p_stampid", DbType.Int32, 0));

                                    foreach (var stamp in stampsAll) {
                                        var permissions = GetAnnotationPermission(command, stamp.Stampid);

                                        if (permissions == (Permissions.Read | Permissions.Write | Permissions.Print | Permissions.Export) || (permissions & Permissions.Write) != 0) {
                                            var docStamp = new Stamp(stamp.Stampid, stamp.Displayname, permissions);

                                            stamps.Add(docStamp);
                                        }

                                    }
                                }
                            } catch (NorneniaDBException ex) {
                                if (c97b7c7fd22f323b66c62cfa0180ce662.IsDebugEnabled) {
                                    c97b7c7fd22f323b66c62cfa0180ce662.DebugFormat("Could not get all stamps for user {0} from user id {1}", UserName, userId);
                                }
                                // When the database reports a missing object, such as absent stamp
                                // permission tables, the unfiltered list is returned; every other
                                // database error is rethrown.
                                if(ex.IsObjectNotFoundException()) {
                                    return stampsAll;
                                }
                                throw;
                            }

                            return stamps;
                        }
                    }
                }
            }

            /// <summary>
            /// Reads every row of the stempel table ordered by stampid and gives each stamp Read,
            /// Write, Print and Export. The connection comes from the archive and archive unit,
            /// while the table prefix comes from the archive-table connection info.
            /// </summary>
            public IList<Stamp> AvailableStampsForAll(short archive, short archiveUnit) {
                using (new SpinReadLock(c664e32a204b8ae4ecbf29ee282695256, caeb32ce2195ab099feaed5995f3a3e36)) {
                    using (var sw = NorneniaStopWatch.Create(c86971bc67b94f73d2fa7f760c10477e0, "AvailableStampsForAll({0},{1})", archive, archiveUnit)) {


                        var additionalData = c8b49656df0b7f64cc38ae56c504b17f8.GetArchiveTableConInfo();
                        var stamps = new List<Stamp>();

                        using (var commandExecuter = GetDBConnection(archive, archiveUnit)) {
                            using (var command = commandExecuter.CreateCommand()) {
                                command.CommandText = "SELECT stampid, displayname FROM " + additionalData.ShellDbPrefix + "stempel ORDER BY stampid";

                                using (var reader = command.ExecuteReaderIgnoreNoObject()) {
                                    while (reader.Read()) {
                                        stamps.Add(new Stamp(ConvertValue<int>(reader, 0), ConvertValue<string>(reader, 1), Permissions.Read | Permissions.Write | Permissions.Print | Permissions.Export));
                                    }

                                    return stamps;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Only an InternalDoc with a ContentsEx collection can be shelved, and only while the
            /// archive is writable. An empty DocID marks a new document, which is checked out to
            /// the caller and given version 1 and a fresh id. An existing document that is not yet
            /// a shelved version has its version raised once and its write access checked. A
            /// shelved version keeps its number, so shelving it again does not raise it. The
            /// returned Eid is read from the input document after all steps.
            /// </summary>
            public EID Shelve(IDocument docIn) {
                if (!(docIn is InternalDoc) || ((InternalDoc)docIn).ContentsEx == null) {
                    throw new Nornenia.NorneniaArgumentException("docIn", Nornenia.LangString.CreateOwnRes("d3f.CannotChangeViews"));
                }

                var doc = (InternalDoc)docIn;

                if (!c8b49656df0b7f64cc38ae56c504b17f8.mWritable) {
                    throw new NotSupportedException("Write is not supported!");
                }

                bool bNewVersion = string.IsNullOrEmpty(doc.DocID);

                DateTime now = DateTime.Now;

                // we always update last modified only doing a shelve
                doc.LastModifiedDate = DateTime.Now;
                doc.LastModifiedUser = UserName;
                doc.LastModifiedMachine = AccessMachine;
                doc.LastModifiedId = UserIdOrNull;

                AdditionalHeaderParameter.TableConInfo.ArchiveTableConInfo archiveTableConInfo = null;

                if (bNewVersion) {
                    doc.CheckOutStatus = CheckOutStatus.CheckedOut;
                    doc.CheckOutUser = UserName;
                    doc.CheckOutMachine = AccessMachine;
                    doc.Creator = UserName;
                    // The creation date is copied from LastModifiedDate so that both carry the
                    // same instant.
                    doc.CreationDate = doc.LastModifiedDate;
                    doc.Version = 1;
                    doc.DocID = CreateID();
                    doc.Changed = true;
                    doc.DocCreatorId = UserIdOrNull;
                } else {
                    if (doc.IsShelvedVersion) {
                        // already a new version we won't change version!
                    } else {
                        doc.Version++;
                        // The connection supplies the archive-table connection info used below,
                        // and it is marked as storing an internal packet before it is disposed.
                        using (var dbconn = GetDBConnection(doc.Eid)) {
                            CheckWriteAccess(dbconn, doc.Eid, false);
                            archiveTableConInfo = dbconn.ArchiveTableConInfo;
                            dbconn.IsInternStorePacket = true;
                        }
                    }
                }

                // New documents and shelved versions reach this point without connection info, so
                // the info is looked up from the document's archive and archive unit.
                if (archiveTableConInfo == null) {
                    c8b49656df0b7f64cc38ae56c504b17f8.GetArchitecture(doc.Archive, doc.ArchiveUnit, out var _, out archiveTableConInfo);
                }

                SetDocFromInternalDoc(archiveTableConInfo, doc);
                // ShelveStorePacket yields a folder name, which is combined with the shelve
                // location. The directory is created when missing, and content files are then
                // named under that folder name.
                var randomFolderName = ShelveStorePacket(((IDocumentDescription)docIn).Eid);

                var packetPath = Path.Combine(c8b49656df0b7f64cc38ae56c504b17f8.mShelveLocation, randomFolderName);

                if (!Directory.Exists(packetPath)) {
                    var di = Directory.CreateDirectory(packetPath);
                }

                PopulatePacketFile(doc, randomFolderName);
                // ShelveDocument runs after PopulatePacketFile, and packet.xml is serialized last,
                // so the packet carries the ids and versions assigned while the files were
                // written.
                ShelveDocument(doc);

                var packetFile = Path.Combine(packetPath, "packet.xml");

                SerializePacket(doc, packetFile);

                return ((IDocumentDescription)docIn).Eid;
            }

            public void UndoShelve(EID eid) {
                UndoShelveStorePacket(eid);
            }

            /// <summary>
            /// The cast assumes every file info is a NorneniaFileInfo. Any other implementation
            /// throws InvalidCastException.
            /// </summary>
            private void DeleteClientFile(INorneniaFileInfo fileInfo) {
                ((NorneniaFileInfo)fileInfo).ClientFile = null;
            }

            /// <summary>
            /// Clears the client files of deleted contents together with all their extensions, live
            /// or deleted, and of deleted extensions of remaining contents. Afterwards no later
            /// check finds a client file to write for them.
            /// </summary>
            private void DeleteFilesOfDeletedContents(InternalDoc doc) {
                foreach (InternalCont cont in doc.ContentsEx.Deleted) {
                    DeleteClientFile(cont.File);

                    foreach (InternalExtension extension in cont.ExtensionsEx) {
                        DeleteClientFile(extension.File);
                    }

                    foreach (InternalExtension extension in cont.ExtensionsEx.Deleted) {
                        DeleteClientFile(extension.File);
                    }
                }

                foreach (InternalCont cont in doc.ContentsEx)
                    foreach (InternalExtension extension in cont.ExtensionsEx.Deleted) {
                        DeleteClientFile(extension.File);
                    }
            }

            /// <summary>
            /// Stamps changed files with the current user, machine and time, assigns ids and
            /// versions, and writes each changed file that has a client file under the packet
            /// folder name. The increasedShelvedVersion flag keeps a content's version from rising
            /// more than once. For example, an existing content at version 3 whose file changed on
            /// a non-shelved document goes to 4 and sets the flag, so the client-file branch does
            /// not raise it again. On a shelved version, the raise waits until a client file is
            /// present or the content is marked changed, and it still happens only once.
            /// </summary>
            private void PopulatePacketFile(InternalDoc doc, string packetFolderName) {
                DeleteFilesOfDeletedContents(doc);

                int contentCount = 0;

                foreach (InternalCont cont in doc.ContentsEx) {
                    var fileInfo = cont.File;

                    if (fileInfo.Changed) {
                        cont.LastModifiedDate = DateTime.Now;
                        cont.LastModifiedId = UserIdOrNull;
                        cont.LastModifiedUser = UserName;
                        cont.LastModifiedMachine = AccessMachine;

                        if (String.IsNullOrEmpty(cont.ConId)) {
                            cont.ConId = CreateID();
                            cont.Version = 1;
                            cont.increasedShelvedVersion = true;
                            cont.Changed = true;
                        } else {
                            if (!doc.IsShelvedVersion) {
                                cont.Version++;
                                cont.increasedShelvedVersion = true;
                            }
                        }

                        if (cont.File.ClientFile != null) {
                            if (!cont.increasedShelvedVersion) {
                                cont.Version++;
                                cont.increasedShelvedVersion = true;
                            }

                            // The file name uses the document version, not the content version, so
                            // content id X on document version 5 gives "X_5".
                            var packetFileName = Path.Combine(packetFolderName, string.Format("{0}_{1}", cont.ConId, doc.Version));

                            WriteFile(cont.File, packetFileName);

                            // Only content files are reported through FileChanged; extension files
                            // are written without it.
                            FileChanged(cont, cont.File.Id);
                        }
                    } else {
                        // A content whose file is unchanged but which is itself marked changed
                        // still gets one version raise.
                        if (cont.Changed && !cont.increasedShelvedVersion) {
                            cont.Version++;
                            cont.increasedShelvedVersion = true;
                        }
                    }

                    // ContentCount counts only items of type Content that are not OCR contents;
                    // OCR results and other content types are left out.
                    if (cont.ContentType == ContentType.Content) {
                        if (!cont.IsOcrContent()) {
                            contentCount++;
                        }
                    }

                    foreach (InternalExtension ext in cont.ExtensionsEx) {
                        fileInfo = ext.File;

                        if (fileInfo.Changed) {
                            ext.LastModifiedDate = DateTime.Now;
                            ext.LastModifiedId = UserIdOrNull;
                            ext.LastModifiedUser = UserName;
                            ext.LastModifiedMachine = AccessMachine;

                            // A new extension starts at version 1 and is marked IsNew. An
                            // extension already marked new stays at version 1 on later changes,
                            // while an older one is raised each time its file changes.
                            if (String.IsNullOrEmpty(ext.ExtId)) {
                                ext.ExtId = CreateID();
                                ext.ExtVer = 1;
                                ext.IsNew = true;
                            } else if (!ext.IsNew) {
                                ext.ExtVer++;
                            }

                            if (ext.File.ClientFile != null) {
                                var packetFileName = Path.Combine(packetFolderName, string.Format("{0}_{1}", ext.ExtId, doc.Version));

                                WriteFile(ext.File, packetFileName);
                            }
                        }
                    }
                }
                doc.ContentCount = contentCount;
            }
        }

    }
}
