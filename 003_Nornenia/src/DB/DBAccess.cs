using System;
using System.Data;
using System.Reflection;

namespace Nornenia.DB
{
	public partial class DBAccess : MarshalByRefObject
	{
		#region DBConnectionLogger class

		/// <summary>
		/// This class was extended with an auditing capabilities to record changes in the target database.
		/// </summary>
		public partial class DBConnectionLogger : NorneniaDBConnection
		{
			#region LoggerFactory class

			/// <summary>
			/// A basic RecordScriptInfo that takes care of creation and opening of recorded scripts.
			/// <para> The IScriptLogger created by the factory must be disposed after the use to close opened files and release resources for garbage collection.</para>
			/// </summary>
			/// <remarks>This factory was created according to the Abstract Factory Pattern.</remarks>
			public partial class LoggerFactory
			{
                #region Protected methods

                /// <summary>
                /// Open a new SetupInitialScriptLogger.
                /// </summary>
                /// <param name="rootPath">The target root location to record the script top-level files.</param>
                /// <param name="maxOneFileSizeInKb">The max allowed file size for the one-file-only script.</param>
                /// <param name="maxFilesPerFolder">The max number of files allowed per one locationNo folder.</param>
                /// <param name="maxFileSizePerFolder">The max accumulated size of files per one locationNo folder.
                /// <para>When accumulated number of files or accumulated size reaches the specified value, the new top-level script file location is created.</para></param>
                /// <param name="setupInitialScriptType">The type of the setup initial script.</param>
                /// <param name="scriptExecutingDll">The assembly executing the script.</param>
                /// <returns>A new SetupInitialScriptLogger instance must be disposed after the use to close opened files and release resources for garbage collection.</returns>
                internal SetupInitialScriptLogger OpenSetupInitialScriptLogger(string rootPath, int maxOneFileSizeInKb, int maxFilesPerFolder, int maxFileSizePerFolder, int setupInitialScriptType, Assembly scriptExecutingDll)
                {
                    // Every logger this factory opens gets the factory's
                    // cf5a249d49ad5af36d309e28d7f7ad624 and has AsNew() applied before it is
                    // returned. The size and count limits are passed on as given and are not
                    // checked here.
                    return new SetupInitialScriptLogger(this.cf5a249d49ad5af36d309e28d7f7ad624, rootPath, maxOneFileSizeInKb, maxFilesPerFolder, maxFileSizePerFolder, setupInitialScriptType, scriptExecutingDll).AsNew();
                }

                /// <summary>
                /// Open a new InitialScriptInfoRelevantScriptLogger.
                /// </summary>
                /// <param name="scriptExecutingDll">The assembly executing the script.</param>
                /// <returns>A new InitialScriptInfoRelevantScriptLogger instance must be disposed after the use to close opened files and release resources for garbage collection.</returns>
                internal InitialScriptInfoRelevantScriptLogger OpenInitialScriptInfoRelevantScriptLogger(Assembly scriptExecutingDll)
                {
                    return new InitialScriptInfoRelevantScriptLogger(this.cf5a249d49ad5af36d309e28d7f7ad624, scriptExecutingDll).AsNew();
                }

                #endregion

                #region Public methods

                /// <summary>
                /// Begin a new Script.
                /// </summary>
                /// <param name="customScriptTypeName">The user-specified type name to be used as a part of the script file name (use '/' as separator in strings, place dynamic content such as {file_index} at the end of the pattern.</param>
                /// <param name="fileName">The file name associated with script. Only the file name will be used as a part of resulting file name. It can give a complete path that includes a folder name and directories.</param>
                /// <returns>A new ScriptLogger must be disposed after the use to close opened files and release resources for garbage collection. </returns>
                public ScriptLogger BeginScript(string customScriptTypeName, string fileName)
				{
					// The ScriptInfo custom constructor rejects a blank customScriptTypeName or
					// fileName with ArgumentNullException, so no logger is returned for either.
					return new ScriptLogger(this.cf5a249d49ad5af36d309e28d7f7ad624, customScriptTypeName, fileName).AsNew();
				}

                /// <summary>
                /// Begin a new Script.
                /// </summary>
                /// <param name="scriptType">The type of the script: Constraint, View, Trigger, Grant, Function, StoredProcedure, MaterializedView, MaterializeViewLog, Queue, etc.</param>
                /// <returns>A new ScriptLogger must be disposed after the use to close opened files and release resources for garbage collection. </returns>
                public ScriptLogger BeginScript(ScriptType scriptType)
				{
					// The ScriptInfo standard constructor rejects ScriptType.NotSet and
					// ScriptType.Custom with ArgumentException. Custom scripts must use the
					// overload that takes a type name and a file name.
					return new ScriptLogger(this.cf5a249d49ad5af36d309e28d7f7ad624, scriptType).AsNew();
				}

				/// <summary>
				/// Begin a new PackageScript.
				/// </summary>
				/// <returns>A new PackageScriptLogger must be disposed after the use to close opened files and release resources for garbage collection. </returns>
				public PackageScriptLogger BeginPackageScript()
				{
					return new PackageScriptLogger(this.cf5a249d49ad5af36d309e28d7f7ad624).AsNew();
				}
				#endregion
			}
			#endregion

			#region Private types

			/// <summary>
			/// Describes how far a column matches its counterpart.
			/// </summary>
			private enum ColumnMatch
			{
				/// <summary>
				/// None comes first, so it has the value 0 and is the enum default. The values rise
				/// with the degree of match.
				/// </summary>
				None,
				Partial,
				Full
			}

			#endregion
		}
		#endregion

		#region DBContextLogger class

		/// <summary>
		/// This class represents the interchange data type of DbContextLogger.
		/// <para>It represents the database context utilized by the DBAccess API as a context interchangeable with each method.</para>
		/// <para>The DBContextLogger must be disposed after the use to close opened files and release resources for garbage collection.</para>
		/// </summary>
		public class DBContextLogger : IDisposable
        {
            #region Instance fields

            /// <summary>
            /// The Data Connection which belongs to this context.
            /// </summary>
            private DBConnectionLogger dbLoggerConnection;

            /// <summary>
            /// The Transaction used within this context.
            /// </summary>
            private IDbTransaction transaction;

            /// <summary>
            /// True if this context controls the Data Connection and Transaction.
            /// </summary>
            private bool openOwnConnection;

            #endregion

            #region Instance constructor

            /// <summary>
            /// Creates a new instance of the DBContextLogger class, starting new database context as specified by the parameters.
            /// </summary>
            /// <param name="connection">The current DataConnectionLogger instance.</param>
            /// <param name="transaction">The current Transaction to be used within this context.</param>
            private DBContextLogger(DBConnectionLogger connection, IDbTransaction transaction)
			{
                dbLoggerConnection = connection;
                this.transaction = transaction;
                // The constructor is private, so instances come only from the two factory methods.
                // Each one sets openOwnConnection in an object initializer, which runs after this
                // default.
                openOwnConnection = true;
			}
            #endregion

            #region Instance properties
			
			/// <summary>
			/// Obtains the Data Connection which belongs to this context.
			/// </summary>
			public DBConnectionLogger Connection => dbLoggerConnection;

            /// <summary>
            /// Obtains the Transaction for this context.
            /// </summary>
            public IDbTransaction Transaction => transaction;

            /// <summary>
            /// Gets whether this context controls the Data Connection and Transaction: true means that it may close the connection after the disposal. There can be more external contexts (based on the same connection), whereas here can be only one own context that may close the opened connection (i.e. own).
            /// </summary>
            public bool OwnConnection => openOwnConnection;

            #endregion

            #region Creating new contexts methods

            /// <summary>
            /// This method creates new external database context with specified connection and transaction.
            /// </summary>
            /// <param name="connection">The DBConnectionLogger connection created externally with the same (or different) DBAccess instance.</param>
            /// <param name="transaction">The Transaction created externally with also the same connection in the same application or even from different application or module (must be sure that the applications are not mutually blocking).</param>
            /// <returns>Returns the newly created DBContextLogger, which is NOT responsible for transaction ending nor connection closing.</returns>
            public static DBContextLogger CreateExternalDBContext(DBConnectionLogger connection, IDbTransaction transaction)
			{
				// The initializer overrides the true set by the constructor. This context never
				// commits, disposes or closes what it was handed.
				return new DBContextLogger(connection, transaction) { openOwnConnection = false };
			}

			/// <summary>
			/// This method creates own database context with specified connection.
			/// </summary>
			/// <param name="connection">The DBConnectionLogger connection created internally with the same (or different) DBAccess instance.</param>
            /// <param name="openTransaction">Set value to true if you wish to open a database transaction within this context; set false if there is going to be no transaction.</param>
            /// <returns>Returns the newly created DBContextLogger, which is responsible for transaction ending and connection closing.</returns>
            public static DBContextLogger CreateOwnDBContext(DBConnectionLogger connection, bool openTransaction)
			{
				IDbTransaction transaction = null;
				// The transaction is begun before the context exists, so if BeginTransaction
				// throws, no context is created and nothing needs disposing. With openTransaction
				// false the transaction stays null and Commit does nothing.
				if (openTransaction)
				{
					transaction = connection.BeginTransaction();
				}
				return new DBContextLogger(connection, transaction) { openOwnConnection = true };
            }
            #endregion

            #region Utility methods

            /// <summary>
            /// True if this is an external context (i.e. if OwnConnection == false).
            /// </summary>
            private bool isItMyConnection => !openOwnConnection;

			#endregion

			#region Public methods

			/// <summary>
			/// Commit either we have our own context or we are lent parent's external context.
			/// </summary>
			public void Commit()
			{
				// An external context leaves committing to whoever owns the transaction. It only
				// drops its reference, and after that Transaction returns null.
				if (openOwnConnection)
				{
					// The transaction is null when the own context was opened without one. It is
					// kept after commit so that Dispose still releases it.
					transaction?.Commit();
				}
				else
				{
					transaction = null;
				}
			}

			/// <summary>
			/// Close current opened context, disposing all appropriate Connection and Transaction Dispose() methods oneoff.
			/// </summary>
			public void Dispose()
			{
				//Dispose of transaction and connection if this is owned context
				if (openOwnConnection)
				{
					// The transaction is disposed before the connection it runs on. Each field is
					// set to null, so a second Dispose finds nothing to release.
					transaction?.Dispose();
                    transaction = null;
                    dbLoggerConnection?.Dispose();
                    dbLoggerConnection = null;
				}
				//Other contexts are being released without disposing of the connection (not responsible)
				else
				{
                    // Borrowed objects are only dereferenced here, because their owner closes
                    // them.
                    dbLoggerConnection = null;
					transaction = null;
				}
				// Dispose has already done the object's cleanup, so the finalizer need not run.
				System.GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Finalizer of the context; it is suppressed by Dispose().
			/// </summary>
			~DBContextLogger()
			{
			}
			#endregion

		}
		#endregion
	}
}
