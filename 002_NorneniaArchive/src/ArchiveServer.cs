/*
 * Hosts the archive as a .NET Remoting server that can be reached over a named IPC channel, a TCP
 * channel, or both. Start(config) reads the server section and opens each channel that has a name
 * or port set, then returns the endpoint strings it opened; callers can also use StartIpc or the
 * StartTcp family directly. Before registering a channel, each opener unregisters the previous
 * channel of the same kind. It also makes sure the inherited Start has run once, which a shared
 * flag tracks. Access to IPC is controlled by a security descriptor built from the allowed user
 * names, while secure TCP uses RemotingAuthorization to filter client addresses and Windows
 * identities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using Nornenia.Archive.API;
using Nornenia.Config;
using log4net;

namespace Nornenia.Archive
{
    /// <summary>
    /// Gets the archive itself from ArchiveClient and adds the channels that expose it; the two
    /// channel fields hold at most one live IPC registration and one live TCP registration at a
    /// time.
    /// </summary>
    public class ArchiveServer : ArchiveClient
    {
        #region Public Properties and Members

        public ArchiveServer() : base(false, null, true)
        {
        }

        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Channel Management

        /// <summary>
        /// The registered TCP channel, or null when none is open; RemoveTcp sets it back to null.
        /// </summary>
        private IChannel m_tcpChannel = null;
        /// <summary>
        /// The registered IPC channel, or null when none is open; RemoveIcp sets it back to null.
        /// </summary>
        private IChannel m_icpChannel = null;

        /// <summary>
        /// Closes IPC first and then TCP; each removal does nothing if that channel is not open, so
        /// Stop can be called more than once.
        /// </summary>
        public void Stop()
        {
            RemoveIcp();
            RemoveTcp();
        }

        public void RemoveTcp()
        {
            if (m_tcpChannel != null)
            {
                ChannelServices.UnregisterChannel(m_tcpChannel);
                // Clearing the field after unregistering makes a second call do nothing instead of
                // unregistering the same channel again.
                m_tcpChannel = null;
            }
        }
        public void RemoveIcp()
        {
            if (m_icpChannel != null)
            {
                ChannelServices.UnregisterChannel(m_icpChannel);
                m_icpChannel = null;
            }
        }

        /// <summary>
        /// Set once the inherited Start has run, so opening both channels, or reopening one, calls
        /// Start only the first time.
        /// </summary>
        bool ownInternalArchive = false;
        /// <summary>
        /// The security argument only counts on the first call and is ignored afterwards, so
        /// whichever channel opens first decides it; for example, StartUnsecureTcp followed by
        /// StartIpc passes false to Start.
        /// </summary>
        private void conditionalStart(bool security)
        {
            if (!ownInternalArchive)
            {
                Start(security);
                ownInternalArchive = true;
            }
        }

        public string[] Start(ArchiveSvSection config)
        {
            List<string> endpointList = new List<string>();

            if (config.IpcChannel != null)
            {
                if (!string.IsNullOrEmpty(config.IpcChannel.PortName))
                {
                    endpointList.Add(StartIpc(config.IpcChannel.PortName, config.IpcChannel.AllowedUser));
                }
            }               

            if (config.TcpChannel != null)
            {
                if (config.TcpChannel.Port != 0)
                {
                    endpointList.Add(StartTcp(config.TcpChannel.Port, config.TcpChannel.Secure, config.TcpChannel.AllowedServer, config.TcpChannel.AllowedUser, config.TcpChannel.Impersonation, config.TcpChannel.Protection));
                }
            }

            return endpointList.ToArray();
        }

        public string StartIpc(string channelName, string[] allowedUsers)
        {
            // A null or empty name opens nothing and returns null, and any existing IPC channel
            // stays in place.
            if(string.IsNullOrEmpty(channelName)){return null;}

            // Removes an existing IPC channel first so the new one replaces it; the first start of
            // the archive is always requested as secure.
            RemoveIcp();
            conditionalStart(true);
            Hashtable ipcProps = new Hashtable();
            ipcProps.Add("portName", channelName);
            ipcProps.Add("exclusiveAddressUse", "false");
            // The group name comes from the inherited uniqueName; the TCP channel is given the
            // same value.
            ipcProps.Add("authorizedGroup", uniqueName + "-Users");

            // The descriptor built from allowedUsers becomes the channel's access control. A user
            // name that cannot be resolved throws here, and because the old channel has already
            // been removed, no IPC channel is left open.
            var permi = CreatePermission(allowedUsers);
            // warning, dangerous default, but doesn't matter, access is restricted by the channel's security descriptor
            var binFormatter = new BinaryServerFormatterSinkProvider(); 
            binFormatter.TypeFilterLevel = TypeFilterLevel.Full;
            m_icpChannel = new IpcServerChannel(ipcProps, binFormatter, permi);
            // The second argument registers the channel with ensureSecurity set to true.
            ChannelServices.RegisterChannel(m_icpChannel, true);
            // The returned endpoint text includes the port name the caller gave.
            return "Mono Local IPC:\\ \\" + channelName;
        }
        #endregion


        #region StartSecureTcp
        /// <summary>
        /// Convenience overload for callers that don't need to know whether the Everyone SID was
        /// among the names.
        /// </summary>
        protected static List<SecurityIdentifier> UserToSID(string[] allowedUser)
        {
            bool allowEveryOne = false;
            return UserToSID(allowedUser, ref allowEveryOne);
        }
        /// <summary>
        /// Translates each name to its SID and throws on the first one that fails, so the caller
        /// gets either the full list or an exception. allowEveryOne is only ever set to true here
        /// and never reset, so a true value passed in stays true. An empty array returns an empty
        /// list.
        /// </summary>
        protected static List<SecurityIdentifier> UserToSID(string[] allowedUser, ref bool allowEveryOne)
        {
            List<SecurityIdentifier> result = new List<SecurityIdentifier>();
            foreach (string user in allowedUser)
            {
                try
                {
                    var permitNTA = new NTAccount(user);
                    var permitSID = (SecurityIdentifier)permitNTA.Translate(typeof(SecurityIdentifier));
                    result.Add(permitSID);
                    // A name that resolves to the Everyone SID marks the whole set as open, and
                    // RemotingAuthorization checks this before it looks at any identity.
                    if (permitSID.IsWellKnown(WellKnownSidType.WorldSid))
                    {
                        allowEveryOne = true;
                    }
                    log.InfoFormat("Allowed user {0} converted to windows SID .", permitNTA);
                }
                catch (Exception ex)
                {
                    string erm = string.Format("User string {0} not recognised.\r\nTranslate Windows User error: {1} ", user, ex.ToString());
                    log.Error(erm);
                    // The failure is wrapped so the caller can see which name failed, and the
                    // translation error is kept as the inner exception.
                    throw new Exception(erm, ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Converts a list of host names into a list of Ips they map to.
        /// </summary>
        /// <param name="allowedClients">each entry is an IP address or a host name. A single "*" allows every client.</param>
        /// <returns>A dictionary from IP address to string they were created from.</returns>
        /// <exception cref="Exception">A client could not be resolved</exception>
        protected static Dictionary<IPAddress, string> ClientNameToIp(string[] allowedClients)
        {
            // A single "*" returns an empty map, and IsConnectingEndPointAuthorized treats an
            // empty map as allow-all. An empty array also ends with an empty map. A "*" given
            // together with other entries is treated as a host name instead.
            if (allowedClients.Length == 1)
            {
                if (allowedClients[0] == "*") { return new Dictionary<IPAddress, string>(); }
            }
            Dictionary<IPAddress, string> result = new Dictionary<IPAddress, string>(allowedClients.Length);
            foreach (string client in allowedClients)
            {
                try
                {
                    IPAddress addr;
                    if (IPAddress.TryParse(client, out addr))
                    {
                        if (!result.ContainsKey(addr))
                        {
                            result.Add(addr, client);
                        }
                        log.InfoFormat("Allowing {0} from {1}", addr, client);
                    }
                    else
                    {
                        IPHostEntry clientHost;
                        // For localhost, the loopback address is added along with every address of
                        // this machine's own name, so a local client that connects through the
                        // machine's external address is accepted as well.
                        if (string.Equals(client, "localhost", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // we dont need to lookup localhost
                            clientHost = Dns.GetHostEntry(Environment.MachineName);
                            if (!result.ContainsKey(IPAddress.Loopback))
                            {
                                result.Add(IPAddress.Loopback, client);
                            }
                            log.InfoFormat("Allowing {0} from {1}", IPAddress.Loopback, "localhost");
                        }
                        else
                        {
                            // Any other name is resolved through DNS, and every address it returns
                            // is permitted.
                            clientHost = Dns.GetHostEntry(client);
                        }
                        foreach (IPAddress hostAddr in clientHost.AddressList)
                        {
                            if (!result.ContainsKey(hostAddr))
                            {
                                result.Add(hostAddr, client);
                            }
                            log.InfoFormat("Allowing {0} from {1}", hostAddr, client);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One entry that cannot be resolved fails the whole call, so a partly filled
                    // map is never returned.
                    string erm = string.Format("Client host {0} not recognised.\r\nClient translation error: {1} ", client, ex.ToString());
                    log.Error(erm);
                    throw new Exception(erm, ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the IPC channel's descriptor: the current user is the owner and Administrators
        /// the group, and the DACL starts empty. It then adds an allow entry for the current user,
        /// a deny entry for network logons, and full control for each listed user.
        /// </summary>
        private static CommonSecurityDescriptor CreatePermission(string[] allowedUser)
        {
            SecurityIdentifier currentUserSid = WindowsIdentity.GetCurrent().User;

            SecurityIdentifier networkSid = new SecurityIdentifier(WellKnownSidType.NetworkSid, null);

            SecurityIdentifier adminSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);

            // The first two arguments mark the descriptor as not a container but a directory
            // object, matching the flags given to the empty DACL below; there is no system ACL.
            CommonSecurityDescriptor security =
                new CommonSecurityDescriptor(
                false,
                true,
                ControlFlags.None,
                WindowsIdentity.GetCurrent().User,
                adminSid,
                null,
                new DiscretionaryAcl(false, true, 0)
                );

            var fullPerm = FileSystemRights.FullControl;
            // These connect rights cover reading, writing, executing and attribute access but
            // leave out delete and change-permission rights; they serve as the access mask for the
            // current user and the network deny.
            var connectPerm = FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData
                | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes
                | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes
                | FileSystemRights.ReadPermissions | FileSystemRights.Synchronize;

            security.DiscretionaryAcl.AddAccess(AccessControlType.Allow, currentUserSid, (int)connectPerm,
                InheritanceFlags.None, PropagationFlags.None);
            // Denies the same connect rights to the network logon SID.
            security.DiscretionaryAcl.AddAccess(AccessControlType.Deny, networkSid, (int)connectPerm,
                InheritanceFlags.None, PropagationFlags.None);

            // Listed users get full control, which is broader than the current user's connect
            // rights; a name that fails to translate throws before any descriptor is returned.
            foreach (var sid in UserToSID(allowedUser))
            {
                security.DiscretionaryAcl.AddAccess(AccessControlType.Allow, sid, (int)fullPerm,
                InheritanceFlags.None, PropagationFlags.None);
            }
            return security;
        }

        /// <summary>
        /// Opens an TCP connection that does not support impersonation, due
        /// to the unsecure nature of TCP.
        /// Not recommended.
        /// Acl disabled for this method.
        /// </summary>
        /// <param name="port">Port number to open.  0 = disable</param>
        /// <returns>URI of service</returns>
        public string StartUnsecureTcp(int port)
        {
            // Passes null lists, which are never read because the unsecure branch does not build
            // RemotingAuthorization.
            return StartTcp(port, false, null, null, TokenImpersonationLevel.None, ProtectionLevel.None);
        }

        public string StartSecureTcp(int port, string[] allowedIPs, string[] allowedUser)
        {
            // The default secure profile: the server can identify the caller but not impersonate
            // it, and traffic is encrypted and signed.
            return StartTcp(port, true, allowedIPs, allowedUser, TokenImpersonationLevel.Identification, ProtectionLevel.EncryptAndSign);
        }

        public string StartSecureTcp(int port, string[] allowedIPs, string[] allowedUser, TokenImpersonationLevel impLevel, ProtectionLevel protLevel)
        {
            return StartTcp(port, true, allowedIPs, allowedUser, impLevel, protLevel);
        }

        /// <summary>
        /// Port 0 opens nothing and returns null, and any existing TCP channel stays in place.
        /// Otherwise the old channel is removed, the archive is started if needed, and the new
        /// channel is built with options whose security keys are added only on the secure path.
        /// </summary>
        private string StartTcp(int port, bool security, string[] allowedIPs, string[] allowedUser, TokenImpersonationLevel impLevel, ProtectionLevel protLevel)
        {
            if (port == 0)
            {
                return null;
            }
            RemoveTcp();
            conditionalStart(security);

            string machineName = Environment.MachineName;

            Hashtable tcpOptions = new Hashtable();
            tcpOptions.Add("port", port.ToString());
            // exclusiveAddressUse follows the security flag and is given as the boolean's text,
            // "True" or "False".
            tcpOptions.Add("exclusiveAddressUse", security.ToString());
            tcpOptions.Add("authorizedGroup", uniqueName + "-Users");
            if (security)
            {
                tcpOptions.Add("tokenImpersonationLevel", impLevel.ToString());
                tcpOptions.Add("secure", "true");
                tcpOptions.Add("protectionLevel", protLevel.ToString());
            }

            var binFormatter = new BinaryServerFormatterSinkProvider();
            binFormatter.TypeFilterLevel = TypeFilterLevel.Full;

            if (security)
            {
                // Secure channels are built by a separate factory that resolves the allowed
                // addresses and users right away; a resolution failure throws after the previous
                // TCP channel has already been removed.
                m_tcpChannel = CreateSecureTcpChannel(tcpOptions, binFormatter, allowedIPs, allowedUser);
            }
            else
            {
                m_tcpChannel = new System.Runtime.Remoting.Channels.Tcp.TcpServerChannel(tcpOptions, binFormatter);
            }
            // ensureSecurity is registered with the same flag that chose the channel type.
            ChannelServices.RegisterChannel(m_tcpChannel, security);
            return "tcp://" + machineName + ":" + port.ToString();
        }

        /// <summary>
        /// Apart from StartTcp because Mono lacks this constructor: there only the unsecure channel runs.
        /// </summary>
        private static IChannel CreateSecureTcpChannel(Hashtable tcpOptions, IServerChannelSinkProvider binFormatter, string[] allowedIPs, string[] allowedUser)
        {
            return new TcpServerChannel(tcpOptions, binFormatter, new RemotingAuthorization(allowedIPs, allowedUser));
        }

        /// <summary>
        /// Validates connecting endpoints and Windows credentials.
        /// </summary>
        class RemotingAuthorization : IAuthorizeRemotingConnection
        {
            /// <summary>
            /// Set by UserToSID when a listed name is the Everyone SID; from then on every identity
            /// passes.
            /// </summary>
            bool allowEveryOne = false;
            /// <summary>
            /// An empty map means any IPv4 or IPv6 address is allowed.
            /// </summary>
            Dictionary<IPAddress, string> permitIP = new Dictionary<IPAddress, string>();
            List<SecurityIdentifier> permitSID = new List<SecurityIdentifier>();

            /// <summary>
            /// Names are resolved only once, here, so DNS changes made after the channel opens
            /// don't affect which addresses are allowed.
            /// </summary>
            public RemotingAuthorization(string[] allowIPs, string[] allowedUser)
            {
                permitIP = ClientNameToIp(allowIPs);
                permitSID = UserToSID(allowedUser, ref allowEveryOne);
            }
            static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            public bool IsConnectingEndPointAuthorized(EndPoint endPoint)
            {
                // Only IPv4 and IPv6 endpoints are considered; any other address family is
                // refused.
                if ((endPoint.AddressFamily == AddressFamily.InterNetwork)
                    || (endPoint.AddressFamily == AddressFamily.InterNetworkV6))
                {
                    var ipendPoint = (IPEndPoint)endPoint;
                    if (permitIP.Count == 0)
                    {
                        log.InfoFormat("Allowing connection from IP: {0}", ipendPoint.Address.ToString());
                        return true;
                    }
                    else if (permitIP.ContainsKey(ipendPoint.Address))
                    {
                        log.InfoFormat("Connection from IP: {0} allowed to access {1}", ipendPoint.Address, permitIP[ipendPoint.Address]);
                        return true;
                    }
                    else
                    {
                        log.WarnFormat("Refused connection from IP: {0}", ipendPoint.Address.ToString());
                        return false;
                    }
                }
                else
                {
                    log.WarnFormat("Refused connection from IP: {0}", endPoint.ToString());
                    return false;
                }
            }

            /// <summary>
            /// Everyone overrides every other check, including authentication. Otherwise the
            /// identity has to be authenticated and either be a listed user or belong to a listed
            /// group. Each SID is checked for a direct match before a group match, and the first
            /// match returns true.
            /// </summary>
            public bool IsConnectingIdentityAuthorized(IIdentity identity)
            {
                if (allowEveryOne)
                {
                    log.InfoFormat("Authorized user {0} ", "*");
                    return true;
                }

                if (identity.IsAuthenticated)
                {
                    var winid = identity as WindowsIdentity;
                    for (int i = 0; i < permitSID.Count; i++)
                    {
                        if (winid.User == permitSID[i])
                        {
                            log.InfoFormat("Authorized user {0} ", winid.Name);
                            return true;
                        }
                        else if (winid.Groups.Contains(permitSID[i]))
                        {
                            log.InfoFormat("Authorized user {0} because in allowed group ", winid.Name);
                            return true;
                        }
                    }
                }
                // An unauthenticated identity, or one that matches no SID, ends up here and is
                // refused.
                log.WarnFormat("Refused connection for user {0}", identity.Name);
                return false;
            }
        }
        #endregion
    }
}
