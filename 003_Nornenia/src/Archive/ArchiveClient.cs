using Nornenia.Config;
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Principal;
using log4net;
using Nornenia.Utils;

namespace Nornenia.Archive {
	/// <summary>
	/// Each instance owns at most one TCP and one IPC channel; uniqueName gives those channels, and
	/// the IPC port, names that differ between clients in the same process.
	/// </summary>
	public class ArchiveClient {
		private IChannel tcpChannelC;
		private IChannel ipcChannelC;
		private const string urlTCP = "tcp://{0}:{1}/NorneniaArchiveAccess";
		private const string urlIPC = "ipc://{0}/NorneniaArchiveAccess";
		/// <summary>
		/// Set only by the private constructor; when non-null, Connect returns it and objectUrl
		/// holds just a label.
		/// </summary>
		private NorneniaArchiveAccess _internalServer;
		protected string uniqueName;
		private string objectUrl;

		public ArchiveClient(string objectUrl, bool secure) {
			Init(objectUrl);
			Start(secure);
		}

		private ArchiveClient(NorneniaArchiveAccess server) {
			Init("Internal Server");
			_internalServer = server;
		}

		/// <summary>
		/// Lets a derived class create the object without registering channels and call Start later
		/// itself.
		/// </summary>
		protected ArchiveClient(bool startup, string objectUrl, bool secure) {
			Init(objectUrl);
			if(startup)
				Start(secure);
		}

		private static readonly ILog log = LogManager.GetLogger("ArchiveClient");

		/// <summary>
		/// TypeFilterLevel.Full lets the server side of a bidirectional channel deserialize any
		/// type, including object references sent back by the remote side.
		/// </summary>
		private BinaryServerFormatterSinkProvider CreateServerSinkProv() {
			return new BinaryServerFormatterSinkProvider {
				TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full
			};
		}

		private void Init(string connectionString) {
			this.objectUrl = connectionString;
			// The "N" Guid format is 32 hex digits without dashes, giving for example
			// NorneniaArchiveAccess-Client- followed by those digits.
			this.uniqueName = "NorneniaArchiveAccess-Client-" + Guid.NewGuid().ToString("N");
		}

		public static ArchiveClient CreateFromConfig() {
			return CreateFromConfig("");
		}

		/// <summary>
		/// If loading the file yields nothing, an in-process server is tried first. If that returns
		/// null, the loader's possibly null section goes to the section overload, which tries the
		/// in-process server once more before throwing.
		/// </summary>
		public static ArchiveClient CreateFromConfig(string configFile) {
			var norneniaConfigLoader = new NorneniaConfigLoader<ArchiveSvSection>();
			if(norneniaConfigLoader.Load(configFile) == null) {
				var internalServer = StartInternalServer(configFile);
				if(internalServer != null)
					return internalServer;
			}
			return CreateFromConfig(norneniaConfigLoader.NorneniaSection);
		}

		public static ArchiveClient CreateFromConfig(ArchiveSvSection section) {
			string url = null;
			// secure starts true and only a TCP element can turn it off, so IPC always registers
			// with security.
			bool secure = true;
			if(section != null) {
				if(section.IpcChannel != null && section.IpcChannel.ElementInformation.IsPresent) {
					url = string.Format("ipc://{0}/" + "NorneniaArchiveAccess", section.IpcChannel.PortName);
					secure = true;
				}
				else if(section.TcpChannel != null && section.TcpChannel.ElementInformation.IsPresent) {
					url = string.Format("tcp://{0}:{1}/" + "NorneniaArchiveAccess", section.TcpChannel.ServerName, section.TcpChannel.Port);
					secure = section.TcpChannel.Secure;
				}
			}
			// With no usable channel element, the in-process server is the fallback, read from the
			// application's own configuration because null is passed.
			if(url == null) {
				var intSvr = StartInternalServer(null);
				if(intSvr != null)
					return intSvr;
			}

			// Reached only when no URL was built and no local server could be started.
			if(string.IsNullOrEmpty(url))
				throw new NorneniaArgumentException("Keine Parameter im Archiv-Config-Abschnitt definiert.", LangString.CreateOwnRes("Config.InvalidArchiveConfig"));
			return new ArchiveClient(url, secure);
		}

		/// <summary>
		/// Returns null when the configuration has no archive section, or when starting fails with
		/// an unexpected exception, which is logged as a warning. The four known load errors are
		/// logged and rethrown.
		/// </summary>
		private static ArchiveClient StartInternalServer(string configFile) {
			Configuration configFullPath;
			// A given file is opened as a mapped exe configuration; otherwise the running
			// application's configuration is used.
			if(!string.IsNullOrEmpty(configFile)) {
				var configFileMap = new ExeConfigurationFileMap { ExeConfigFilename = configFile };
				configFullPath = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
			}
			else
				configFullPath = ConfigurationManager.OpenExeConfiguration("");

			if(configFullPath.GetSection("archive") != null) {
				log.InfoFormat("Versuche lokalen Archiv-Server aus Assembly 'Bravetra.Preisanpassung.Server.Access.exe' zu starten. (archive: {0})", "archive");
				try {
					// The startup type is resolved by its assembly-qualified name, and the static
					// Init(configFile, true) is invoked before the static Server property is read.
					var accessStartup = Type.GetType("Bravetra.Preisanpassung.Server.Access.Startup, Bravetra.Preisanpassung.Server.Access.exe");
					var init = accessStartup.GetMethod("Init", new[] { typeof(string), typeof(bool) });
					var server = accessStartup.GetProperty("Server");
					init.Invoke(null, new object[] { configFile, true });
					log.InfoFormat("Lokaler Archiv-Server aus Assembly 'Bravetra.Preisanpassung.Server.Access.exe' gestartet. (archive: {0})", "archive");
					return new ArchiveClient(server.GetValue(null, null) as NorneniaArchiveAccess);
				}
				catch(TypeInitializationException e1) {
					log.Error(string.Format("Fehler beim Laden/Starten eines lokalen {0}-Servers aus Dll: {1}", "archive", e1.Message), e1);
					throw;
				}
				catch(TypeLoadException e2) {
					log.Error(string.Format("Fehler beim Laden/Starten eines lokalen {0}-Servers aus Dll: {1}", "archive", e2.Message), e2);
					throw;
				}
				catch(NorneniaException e4) {
					log.Error(string.Format("Fehler beim Laden/Starten eines lokalen {0}-Servers aus Dll: {1}", "archive", e4.Message), e4);
					throw;
				}
				catch(FileNotFoundException e5) {
					log.Error(string.Format("Fehler beim Laden/Starten eines lokalen {0}-Servers aus Dll: {1}", "archive", e5.Message), e5);
					throw;
				}
				catch(Exception e6) {
					// MethodInfo.Invoke wraps exceptions thrown inside Init in a
					// TargetInvocationException, so the inner exception is checked against the
					// same four types and rethrown itself.
					var ie = e6.InnerException;
					if(ie is TypeInitializationException || ie is TypeLoadException || ie is NorneniaException || ie is FileNotFoundException) {
						log.Error(string.Format("Fehler beim Laden/Starten eines lokalen {0}-Servers aus Dll: {1}", "archive", ie.Message), ie);
						throw ie;
					}

					// Any other failure is only logged, and the method falls through to return
					// null so the caller can fall back.
					log.Warn(string.Format("Fehler beim Laden/Starten eines lokalen {0}-Servers aus Dll: {1}", "archive", e6.Message), e6);
				}
			}
			else {
				log.WarnFormat("Kein lokaler {0}-Server in der Konfiguration '{1}' definiert.", "archive", configFile);
			}
			return null;
		}

		/// <summary>
		/// Channels from an earlier Start are unregistered first, so a repeated Start does not
		/// leave the old registrations behind.
		/// </summary>
		protected void Start(bool secure) {
			RemoveTcp();
			RemoveIcp();
			// With no URL, client-only TCP and IPC channels are created, and neither opens a
			// listening port.
			if(string.IsNullOrEmpty(this.objectUrl)) {
				var clientPropsTcp = new Hashtable();
				clientPropsTcp.Add("name", uniqueName + "-tcpclient");
				tcpChannelC = new TcpClientChannel(clientPropsTcp, new BinaryClientFormatterSinkProvider());
				ipcChannelC = new IpcClientChannel(uniqueName + ".ipc", new BinaryClientFormatterSinkProvider());
			}
			else if(objectUrl.StartsWith("tcp://", StringComparison.InvariantCultureIgnoreCase)) {
				var uri = new UriBuilder(objectUrl);
				var serverProps = new Hashtable();
				serverProps.Add("name", uniqueName + "-tcpclient");
				serverProps.Add("port", Helper.PortFindFree(uri.Port));
				tcpChannelC = new TcpChannel(serverProps, new BinaryClientFormatterSinkProvider(), CreateServerSinkProv());
			}
			else {
				var props = new Hashtable();
				props.Add("portName", uniqueName + ".ipc");
				props.Add("name", uniqueName + "-tcpclient");
				var sid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
				var account = (NTAccount)sid.Translate(typeof(NTAccount));
				props.Add("authorizedGroup", account.Value);
				ipcChannelC = new IpcChannel(props, new BinaryClientFormatterSinkProvider(), CreateServerSinkProv());
			}
			// secure is passed as the ensureSecurity flag of RegisterChannel.
			if(tcpChannelC != null)
				ChannelServices.RegisterChannel(tcpChannelC, secure);
			if(ipcChannelC != null)
				ChannelServices.RegisterChannel(ipcChannelC, secure);
		}

		/// <summary>
		/// For a remote client, each call builds a new wrapper, which contacts the server in its
		/// constructor. An in-process client returns the same server instance every time.
		/// </summary>
		public NorneniaArchiveAccess Connect() {
			if(_internalServer == null)
				return new NorneniaArchAccReconnect(objectUrl);
			return _internalServer;
		}

		/// <summary>
		/// Channels are unregistered only here or in Start, so they stay registered for as long as
		/// this object is reachable.
		/// </summary>
		~ArchiveClient() {
			RemoveTcp();
			RemoveIcp();
		}

		#region Props

		private string Url {
			get {
				return objectUrl;
			}
		}

		public override string ToString() {
			return "Archive-Server in " + objectUrl;
		}

		#endregion Props

		#region Private

		private void RemoveTcp() {
			if(tcpChannelC != null) {
				ChannelServices.UnregisterChannel(tcpChannelC);
				tcpChannelC = null;
			}
		}

		private void RemoveIcp() {
			if(ipcChannelC != null) {
				ChannelServices.UnregisterChannel(ipcChannelC);
				ipcChannelC = null;
			}
		}

		#endregion Private

		/// <summary>
		/// Forwards archive access calls to a remoting proxy for _url. On RemotingException it
		/// replaces the proxy and retries exactly once, so a second failure reaches the caller.
		/// </summary>
		internal class NorneniaArchAccReconnect : NorneniaArchiveAccess {
			private NorneniaArchiveAccess _intern;
			private string _url;

			public NorneniaArchAccReconnect(string url) {
				_url = url;
				// Activator.GetObject only creates a proxy without contacting the server; reading
				// ServerName is the first remote call, so an unreachable server fails right here.
				Reconnect();
				string serverName = _intern.ServerName;
				log.InfoFormat("Verbinde mit {0}", serverName);
			}

			private void Reconnect() {
				_intern = (NorneniaArchiveAccess)Activator.GetObject(typeof(NorneniaArchiveAccess), _url);
			}

			#region Overrides of NorneniaArchiveAccess
			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive Connect(string userName, string userMachine, int location) {
				// Goes to the userId overload with userId 0, which in turn passes tenantId 0.
				return Connect(userName, 0, userMachine, location);
			}

			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive ConnectRaw(string userName, string userMachine, int location) {
				return ConnectRaw(userName, 0, userMachine, location);
			}

			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive Connect(string userName, string userMachine) {
				return Connect(userName, 0, userMachine);
			}

			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive ConnectRaw(string userName, string userMachine) {
				return ConnectRaw(userName, 0, userMachine);
			}

			/// <summary>
			/// Only RemotingException triggers Reconnect and one repeated call; other exceptions
			/// pass through unchanged.
			/// </summary>
			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive Connect(string userName, int userid, int tenantId, string userMachine, int location) {
				try {
					return _intern.Connect(userName, userid, tenantId, userMachine, location);
				}
				catch(RemotingException) {
					Reconnect();
					return _intern.Connect(userName, userid, tenantId, userMachine, location);
				}
			}

			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive ConnectRaw(string userName, int userid, int tenantId, string userMachine, int location) {
				try {
					return _intern.ConnectRaw(userName, userid, tenantId, userMachine, location);
				}
				catch(RemotingException) {
					Reconnect();
					return _intern.ConnectRaw(userName, userid, tenantId, userMachine, location);
				}
			}

			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive Connect(string userName, int userid, int tenantId, string userMachine) {
				try {
					return _intern.Connect(userName, userid, tenantId, userMachine);
				}
				catch(RemotingException) {
					Reconnect();
					return _intern.Connect(userName, userid, tenantId, userMachine);
				}
			}

			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive ConnectRaw(string userName, int userid, int tenantId, string userMachine) {
				try {
					return _intern.ConnectRaw(userName, userid, tenantId, userMachine);
				}
				catch(RemotingException) {
					Reconnect();
					return _intern.ConnectRaw(userName, userid, tenantId, userMachine);
				}
			}

			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive Connect(string userName, int userId, string userMachine) {
				// tenantId is passed as 0.
				return Connect(userName, userId, 0, userMachine);
			}

			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive Connect(string userName, int userId, string userMachine, int location) {
				return Connect(userName, userId, 0, userMachine, location);
			}

			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive ConnectRaw(string userName, int userId, string userMachine) {
				return ConnectRaw(userName, userId, 0, userMachine);
			}

			[Obsolete("Prefer the overload with the PAUser as argument!")]
			public override INorneniaArchive ConnectRaw(string userName, int userId, string userMachine, int location) {
				return ConnectRaw(userName, userId, 0, userMachine, location);
			}

			/// <summary>
			/// User lookups use the same single retry as the connect calls.
			/// </summary>
			public override Archive.API.PAUser FindUserByName(string userName) {
				try {
					return _intern.FindUserByName(userName);
				}
				catch(RemotingException) {
					Reconnect();
					return _intern.FindUserByName(userName);
				}
			}

			public override Archive.API.PAUser FindUserById(int userId) {
				try {
					return _intern.FindUserById(userId);
				}
				catch(RemotingException) {
					Reconnect();
					return _intern.FindUserById(userId);
				}
			}

			/// <summary>
			/// location is 0 when the caller omits it.
			/// </summary>
			public override INorneniaArchive ConnectRaw(Archive.API.PAUser paUser, string userMachine, int location = 0) {
				try {
					return _intern.ConnectRaw(paUser, userMachine, location);
				}
				catch(RemotingException) {
					Reconnect();
					return _intern.ConnectRaw(paUser, userMachine, location);
				}
			}

			public override INorneniaArchive Connect(Archive.API.PAUser paUser, string userMachine, int location = 0) {
				try {
					return _intern.Connect(paUser, userMachine, location);
				}
				catch(RemotingException) {
					Reconnect();
					return _intern.Connect(paUser, userMachine, location);
				}
			}

			#endregion Overrides of NorneniaArchiveAccess
		}
	}
}
