using System;
using System.Text;
using Nornenia.Utils;

namespace Nornenia.DB
{
	public partial class DBAccess : MarshalByRefObject
	{

		#region ScriptInfo class

		/// <summary>
		/// This class represents the script entry in the database utilized by InitialScript files.
		/// </summary>
		public class ScriptInfo
		{
			#region Private member fields

			/// <summary>
			/// The private member holder of the field ScriptId that is nullable and can be updated by property ScriptId.
			/// </summary>
			private int? scriptId = null;
			/// <summary>
			/// The Type of the script.
			/// </summary>
			private readonly ScriptType scriptType;
			/// <summary>
			/// The private member holder for CustomScriptType that is Type of custom script (only relevant if ScriptType == ScriptType.Custom)
			/// </summary>
			private readonly string customScriptTypeName;
			/// <summary>
			/// The private member holding the setupVersion field.
			/// </summary>
			private SetupVersion setupVersion;
			#endregion

			#region Protected member fields

			/// <summary>
			/// The custom script file name provided by the constructor for custom scripts.
			/// </summary>
			protected string customFileName;

			#endregion

			#region ScriptInfo constructors

			/// <summary>
            /// This constructor creates the script where the ScriptId field is not known yet.
            /// <para>This constructor is designated to be used for standard scripts. For custom scripts please refer to the other Ctor.</para>
            /// <para>Constructor for standard scripts</para>
			/// </summary>
			/// <param name="setupVersion">The desired setup version data object to be coupled with the ScriptInfo</param>
			/// <param name="scriptType">The type of the script.</param>
			internal ScriptInfo(SetupVersion setupVersion, ScriptType scriptType)
			{
				// Every script type except NotSet and Custom is accepted. Custom is refused
				// because a custom script needs a type name and a file name, and only the other
				// constructor takes those.
				switch (scriptType)
				{
                    default:
                        break;
					case ScriptType.NotSet:
						{
							throw new System.ArgumentException("SCRIPT_NOT_SET");
						}
					case ScriptType.Custom:
						{
							throw new System.ArgumentException(string.Format("NOT_SUPPORTED_SCRIPT_TYPE", scriptType));
						}
				}
				this.SetupVersion = setupVersion;
				this.scriptType = scriptType;
			}

            /// <summary>
            /// This constructor creates the custom script where the ScriptId field is not known yet.
            /// <para>Constructor for custom scripts</para>
            /// </summary>
            /// <param name="setupVersion">The desired setup version data object to be coupled with the ScriptInfo.</param>
			/// <param name="customScriptTypeName">The type of the script.</param>
			/// <param name="fileName">The file name associated with script. Only the file name will be used as a part of resulting file name. It can give a complete path that includes a folder name and directories.</param>
			internal ScriptInfo(SetupVersion setupVersion, string customScriptTypeName, string fileName)
			{
				// Both checks run before any field is set. Strings made only of whitespace count
				// as blank.
				if (string.IsNullOrWhiteSpace(customScriptTypeName))
				{
					throw new System.ArgumentNullException("INVALID_SCRIPT_TYPE");
				}
				if (string.IsNullOrWhiteSpace(fileName))
				{
					throw new System.ArgumentNullException("INVALID_SCRIPT_FILE_NAME");
				}
				this.SetupVersion = setupVersion;
				this.scriptType = ScriptType.Custom;
				this.customScriptTypeName = customScriptTypeName;
				// customFileName is set only by this constructor, so it is non-null exactly for
				// custom scripts. When set, it replaces the ScriptType name in file names.
				this.customFileName = PathHelper.CreateFileName(fileName, 100);
			}

			#endregion

			#region ScriptInfo properties

            /// <summary>
            /// Gets the script ID; null until it has been assigned.
			/// </summary>
			public int? ScriptId
			{
				get
				{
					return this.scriptId;
				}
				private set
				{
					this.scriptId = value;
				}
			}

			/// <summary>
			/// Gets the type of the script as provided in the constructor.
			/// </summary>
			public ScriptType ScriptType => this.scriptType;

			/// <summary>
			/// Gets the type name of the custom script type, only if ScriptType == ScriptType.Custom.
			/// </summary>
			public string CustomScriptTypeName => this.customScriptTypeName;

			/// <summary>
			/// Gets the reference to SetupVersion data object of the setup the script belongs to.
			/// </summary>
			public SetupVersion SetupVersion
			{
				get
				{
					return this.setupVersion;
				}
				// This private setter is used only in the constructors, so the SetupVersion is
				// fixed once the object exists.
				private set
				{
					this.setupVersion = value;
				}
			}

			/// <summary>
			/// This method creates the file name suffix without file extension: "{setupVersionUnderLine}.{ScriptType or customFileName}"
			/// </summary>
			protected virtual string ScriptFileNameSuffixWithoutExtension => this.SetupVersion.VersionStringUnderline + "." + (this.customFileName ?? this.ScriptType.ToString());

			#endregion

			#region ScriptInfo public methods

			/// <summary>
			/// Assigns the ScriptId value to the ScriptInfo.
			/// </summary>
			/// <param name="scriptId">The unique ScriptId.</param>
			internal void SetScriptId(int scriptId)
			{
				// No earlier value is checked, so a second call replaces the id.
				this.ScriptId = scriptId;
			}

			/// <summary>
			/// This method creates the string with key fields of a ScriptInfo.
			/// </summary>
			/// <returns>Retrieves the resulting info string with most valuable information upon the script.</returns>
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(this.SetupVersion.ToString());
				// Nullable ToString yields an empty string while no ScriptId is assigned, so the
				// line then reads "ScriptId: ".
				sb.Append("ScriptId: ").AppendLine(this.ScriptId.ToString());
				// CustomScriptTypeName is null for standard scripts, so they print their
				// ScriptType name instead.
				sb.Append("ScriptType: ").AppendLine(this.CustomScriptTypeName ?? this.ScriptType.ToString());
				return sb.ToString();
			}
			#endregion

		}
		#endregion

		#region ScriptFullInfo class
		/// <summary>
		/// Object version of the script record in the database.
		/// </summary>
		public class ScriptFullInfo : ScriptInfo
		{
			#region ScriptFullInfo member fields

			/// <summary>
			/// The package root path of the script.
			/// </summary>
			private string packageRootPath;

			/// <summary>
			/// The SQL statements recorded in the SQL Script currently being submitted.
			/// </summary>
			private string sqlStatements;

			/// <summary>
			/// The hash based on SqlStatements.
			/// </summary>
			private string scriptHash;

			/// <summary>
			/// The location index of the script.
			/// </summary>
			private int? locationIndex;
			#endregion

			#region ScriptFullInfo public constructor
			
            /// <summary>
            /// This constructor creates the script with already filled ScriptId, scriptType and packageRootPath properties.<br/>
			/// Works for standard scripts (no customScriptType nor customFileName).
			/// </summary>
			/// <param name="scriptId">The ID of the script.</param>
			/// <param name="setupVersion">The setup version data of the current setup.</param>
			/// <param name="scriptType">The type of the script.</param>
            /// <param name="packageRootPath">The process root path of the script execution identified as the process starting package.</param>
            /// <param name="sqlStatements">The SQL statements included in the SQL Script file.</param>
			public ScriptFullInfo(int scriptId, SetupVersion setupVersion, ScriptType scriptType, string packageRootPath, string sqlStatements)
				: base(setupVersion, scriptType)
			{
				// The base constructor has already rejected NotSet and Custom. Both constructors
				// assign ScriptId, so every ScriptFullInfo has one when its file name suffix is
				// built.
				this.SetScriptId(scriptId);
				this.SqlStatements = sqlStatements;
				// A null packageRootPath is rejected only after ScriptId and SqlStatements are
				// set. An empty path and null SqlStatements are both accepted.
				this.PackageRootPath = packageRootPath ?? throw new System.ArgumentNullException("INVALID_PACKAGE_ROOT_PATH");
			}

            /// <summary>
            /// This constructor creates the script with already filled ScriptId, scriptType, customFileName and packageRootPath properties.<br/>
			/// Works for custom scripts only.
			/// </summary>
			/// <param name="scriptId">The ID of the script.</param>
			/// <param name="setupVersion">The setup version data of the current setup.</param>
			/// <param name="customScriptTypeName">The type of the script.</param>
			/// <param name="fileName">The file name associated with script. Only the file name will be used as a part of resulting file name. It can give a complete path that includes a folder name and directories.</param>
            /// <param name="packageRootPath">The process root path of the script execution identified as the process starting package.</param>
			/// <param name="sqlStatements">The SQL statements included in the SQL Script file.</param>
			public ScriptFullInfo(int scriptId, SetupVersion setupVersion, string customScriptTypeName, string fileName, string packageRootPath, string sqlStatements)
				: base(setupVersion, customScriptTypeName, fileName)
			{
				// The base constructor has already rejected a blank type name or file name before
				// the id is set.
				this.SetScriptId(scriptId);
				this.SqlStatements = sqlStatements;
				this.PackageRootPath = packageRootPath ?? throw new System.ArgumentNullException("INVALID_PACKAGE_ROOT_PATH");
			}

			#endregion

			#region ScriptFullInfo unavailable ScriptInfo properties

			/// <summary>
			/// This method creates the file name suffix without file extension: "{scriptId}.{setupVersionUnderLine}.{ScriptType or customFileName}".
			/// </summary>
			protected override string ScriptFileNameSuffixWithoutExtension
			{
				get
				{
					if (!this.ScriptId.HasValue)
					{
						throw new System.ArgumentNullException("INVALID_PACKAGE_ROOT_PATH");
					}
					// Example: ScriptId 42 gives "42.{VersionStringUnderline}.{ScriptType or
					// customFileName}". ScriptFileName and ScriptInfoFileName share this suffix,
					// so a script's .sql or .scl file and its .xml info file differ only in
					// extension.
					return this.ScriptId.Value + "." + this.SetupVersion.VersionStringUnderline + "." + (this.customFileName ?? this.ScriptType.ToString());
				}
			}

			#endregion

			#region ScriptFullInfo public properties
			/// <summary>
			/// Gets the script file name corresponding to this script. 
			/// </summary>
			public string ScriptFileName => "InitialScript" + (this.LocationIndex == null ? "" : ((int)this.LocationIndex).ToString("D4"))
                + "." + this.ScriptFileNameSuffixWithoutExtension + "." + this.ScriptFileExtension;

			/// <summary>
			/// Gets the typical script extension - either "sql" or "scl".
			/// </summary>
			public string ScriptFileExtension => this.ScriptType == ScriptType.LogFirstXOnly ? "scl" : "sql";

			/// <summary>
			/// The ScriptInfo file name corresponding to this script.
			/// </summary>
			public string ScriptInfoFileName => "InitialScript" + (this.LocationIndex == null ? "" : ((int)this.LocationIndex).ToString("D4"))
				+ "." + this.ScriptFileNameSuffixWithoutExtension + ".xml";

			/// <summary>
			/// Gets the value of the non-changeable PackageRootPath field.
			/// </summary>
			public string PackageRootPath
			{
				get
				{
					return this.packageRootPath;
				}
				private set
				{
					this.packageRootPath = value;
				}
			}

			/// <summary>
			/// Gets the value of the non-changeable SqlStatements field.
			/// </summary>
			public string SqlStatements
			{
				get
				{
					return this.sqlStatements;
				}
				private set
				{
					this.sqlStatements = value;
				}
			}

			/// <summary>
			/// Gets or sets the value of the hash code of the change-able ScriptHash field.
			/// </summary>
			public string ScriptHash
			{
				get
				{
					return this.scriptHash;
				}
				set
				{
					// ScriptHash is the one publicly settable field, because the hash is filled in
					// after construction rather than passed to a constructor.
					this.scriptHash = value;
				}
			}
			/// <summary>
			/// Gets the value of the locationIndex field.
			/// </summary>
			public int? LocationIndex
			{
				get
				{
					return this.locationIndex;
				}
				private set
				{
					this.locationIndex = value;
				}
			}

			/// <summary>
			/// Assigns the locationIndex value to this script.
			/// </summary>
			/// <param name="locationIndex">The location index understood as the subfolder to place the script file to.</param>
			public void SetLocationIndex(int locationIndex)
			{
				// This bound keeps the index within the four digits that the D4 format in
				// ScriptFileName and ScriptInfoFileName pads to. Index 12 gives
				// "InitialScript0012.", while a script with no index gets "InitialScript.".
				int maxIndex = 9999;
				if (locationIndex > maxIndex)
				{
					throw new System.NotSupportedException(string.Format("INDEX_NOT_SUPPORTED", maxIndex));
				}
				// LocationIndex stays null until this call, and its private setter makes this
				// method the only way to assign it.
				this.LocationIndex = locationIndex;
			}

			/// <summary>
			/// This method creates the string with unique fields of a ScriptInfo.
			/// </summary>
			/// <returns>Retrieves the resulting info string with most valuable information upon the script.</returns>
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(base.ToString());
				sb.Append("Script file: ").AppendLine(this.ScriptFileName);
				sb.Append("PackageRootPath: ").AppendLine(this.PackageRootPath);
				return sb.ToString();
			}
			#endregion
		}
		#endregion

		#region ScriptLogger class

		/// <summary>
		/// Interface that is designed to open and save update / destroy / building scripts for an object in the database.
		/// Auxiliary script class for SetupInitialScriptLogger.
		/// </summary>
		public partial class ScriptLogger : ScriptInfo, IScriptLogger, IDisposable
		{
			#region Constant data

			/// <summary>StatementType.CustomStatement.</summary>
			public const StatementType ExpectingExportFromType = StatementType.CustomStatement;
			#endregion

			#region ScriptLogger member fields

			/// <summary>
			/// The connection logger the script belongs to.
			/// </summary>
			private readonly DBConnectionLogger connectionLogger;

            /// <summary>
            /// Marks that the script has already been committed.
            /// </summary>
            private bool committed;

			/// <summary>
			/// Marks that the script is a failed script.
			/// </summary>
			private bool failedScript;

			/// <summary>
			/// Marks that the script shall create the storage script only on demand.
			/// </summary>
			private bool createScriptOnDemand;

			/// <summary>
			/// Marks that the script is a delayed script.
			/// </summary>
			private bool delayedScriptFlag;

			/// <summary>
			/// The delayed sql script.
			/// </summary>
			private string delayedScript;

			/// <summary>
			/// Marks that the script is written to the target script file.
			/// </summary>
			private bool writtenToFile;
			#endregion

			#region ScriptLogger constructors
			/// <summary>
            /// Standard script constructor.
            /// </summary>
            /// <param name="connectionLogger">The DataConnectionLogger instance, to perform changes in the database and gain informations upon the database contents.</param>
            /// <param name="scriptType">The type of the script.</param>
            internal ScriptLogger(DBConnectionLogger connectionLogger, ScriptType scriptType)
				: base(connectionLogger.SetupVersion, scriptType)
			{
				this.connectionLogger = connectionLogger ?? throw new System.ArgumentNullException("INVALID_DATABASE_ACCESS_TO_REGISTER_SCRIPT");
			}

            /// <summary>
            /// Constructor for custom scripts.
            /// </summary>
            /// <param name="connectionLogger">The DataConnectionLogger instance, to perform changes in the database and gain informations upon the database contents.</param>
            /// <param name="customScriptTypeName">The type of the script.</param>
			/// <param name="fileName">The file name associated with script. Only the file name will be used as a part of resulting file name. It can give a complete path that includes a folder name and directories.</param>
			internal ScriptLogger(DBConnectionLogger connectionLogger, string customScriptTypeName, string fileName)
				: base(connectionLogger.SetupVersion, customScriptTypeName, fileName)
			{
				if (connectionLogger == null)
				{
					throw new System.ArgumentNullException("INVALID_DATABASE_ACCESS_TO_REGISTER_SCRIPT");
				}
				this.connectionLogger = connectionLogger;
			}

			/// <summary>
			/// Base constructor for ScriptLogger.
			/// </summary>
            /// <param name="connectionLogger">The DataConnectionLogger instance, to perform changes in the database and gain informations upon the database contents.</param>
            /// <param name="setupVersion">The SetupVersion instance to couple with the script.</param>
			/// <param name="scriptType">The type of the script.</param>
			internal ScriptLogger(DBConnectionLogger connectionLogger, SetupVersion setupVersion, ScriptType scriptType)
				: base(setupVersion, scriptType)
			{
				// This overload's base call takes setupVersion directly and does not touch
				// connectionLogger, so this check is what rejects a null one.
				if (connectionLogger == null)
				{
					throw new System.ArgumentNullException("INVALID_DATABASE_ACCESS_TO_REGISTER_SCRIPT");
				}
				this.connectionLogger = connectionLogger;
			}

			#endregion

			#region DBAccessFile important methods and properties

			/// <summary>
			/// Obtains the reference DataConnectionLogger instance that was passed to the constructor.
			/// </summary>
			protected internal DBConnectionLogger ConnectionLogger => this.connectionLogger;
			/// <summary>
			/// Gets or sets the boolean value of the field whether the script has already been committed.
			/// </summary>
			protected bool isCommitted
			{
				get
				{
					return this.committed;
				}
				private set
				{
					this.committed = value;
				}
			}
			/// <summary>
			/// Obtains whether the script is a failed script.
			/// </summary>
			protected bool isFailedScript
			{
				get
				{
					return this.failedScript;
				}
				private set
				{
					this.failedScript = value;
				}
			}
			/// <summary>
			/// Gets a value indicating whether the script is of createScriptOnDemand type.
			/// </summary>
			public bool CreateScriptOnDemand
			{
				get
				{
					return this.createScriptOnDemand;
				}
				private set
				{
					this.createScriptOnDemand = value;
				}
			}
			/// <summary>
			/// Obtains whether the script is a delayed script.
			/// </summary>
			protected bool isDelayedScript
			{
				get
				{
					return this.delayedScriptFlag;
				}
				private set
				{
					this.delayedScriptFlag = value;
				}
			}
			/// <summary>
            /// The delayed sql script.
            /// </summary>
            protected string DelayedScript
			{
				get
				{
					return this.delayedScript;
				}
				private set
				{
					this.delayedScript = value;
				}
			}
			#endregion

			#region DBAccessFile special methods
			/// <summary>
			/// This method specifies that the script is a delayed script.
			/// </summary>
			protected void SetAsDelayedScript()
			{
				this.isDelayedScript = true;
			}
			/// <summary>
			/// This method sets the CreateScriptOnDemand flag.
			/// </summary>
			protected void SetCreateScriptOnDemandFlag()
			{
				this.CreateScriptOnDemand = true;
			}
			/// <summary>
			/// This method clears the CreateScriptOnDemand flag.
			/// </summary>
			protected void ClearCreateScriptOnDemandFlag()
			{
				// Unlike the delayed flag, CreateScriptOnDemand has a clearing method, so it can
				// be switched back off after being set.
				this.CreateScriptOnDemand = false;
			}
			#endregion


		}
        #endregion
    }
}
