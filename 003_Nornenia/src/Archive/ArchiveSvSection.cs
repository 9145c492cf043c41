/*
 * Reads the archive server's channel settings from a configuration section with two optional child
 * elements, IpcChannel and TcpChannel, each fetched through the base indexer and cast to its
 * element type. User and server lists are stored as single strings under private properties that
 * carry the configuration attributes. They are exposed as arrays through SplitList, which splits
 * them anew on every read. Clean is an empty override.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net.Security;
using System.Security.Principal;
using Nornenia.Config;

namespace Nornenia.Archive
{
	/// <summary>
	/// Where the archive server listens and clients connect: an IPC channel (PortName) and/or a
	/// TCP channel (ServerName, Port). Lists of users and servers are comma separated.
	/// </summary>
	public class ArchiveSvSection : NorneniaConfigSectionBase
	{
		[ConfigurationProperty("IpcChannel")]
		public IpcChannelElement IpcChannel => (IpcChannelElement)this["IpcChannel"];

		[ConfigurationProperty("TcpChannel")]
		public TcpChannelElement TcpChannel => (TcpChannelElement)this["TcpChannel"];

		public override void Clean()
		{
		}

		internal static string[] SplitList(string list)
		{
			// A null list yields an empty array; entries are trimmed and blanks dropped, so " u1,
			// ,u2," becomes {"u1", "u2"}.
			return (list ?? string.Empty).Split(',').Select(item => item.Trim()).Where(item => item.Length > 0).ToArray();
		}

		public class IpcChannelElement : ConfigurationElement
		{
			[ConfigurationProperty("PortName")]
			public string PortName
			{
				get { return (string)this["PortName"]; }
			}

			[ConfigurationProperty("AllowedUser")]
			private string AllowedUserList => (string)this["AllowedUser"];

			/// <summary>
			/// Each read splits the raw string again and returns a new array, so a caller may
			/// change the array without touching the configuration.
			/// </summary>
			public string[] AllowedUser => SplitList(AllowedUserList);
		}

		public class TcpChannelElement : ConfigurationElement
		{
			[ConfigurationProperty("ServerName", DefaultValue = "localhost")]
			public string ServerName
			{
				get { return (string)this["ServerName"]; }
			}

			[ConfigurationProperty("Port", DefaultValue = 0)]
			public int Port
			{
				get { return (int)this["Port"]; }
			}

			[ConfigurationProperty("Secure", DefaultValue = true)]
			public bool Secure
			{
				get { return (bool)this["Secure"]; }
			}

			[ConfigurationProperty("AllowedServer")]
			private string AllowedServerList => (string)this["AllowedServer"];

			public string[] AllowedServer => SplitList(AllowedServerList);

			[ConfigurationProperty("AllowedUser")]
			private string AllowedUserList => (string)this["AllowedUser"];

			public string[] AllowedUser => SplitList(AllowedUserList);

			/// <summary>
			/// When unset, impersonation reads as Identification and protection as EncryptAndSign,
			/// while Secure defaults to true and Port to 0.
			/// </summary>
			[ConfigurationProperty("Impersonation", DefaultValue = TokenImpersonationLevel.Identification)]
			public TokenImpersonationLevel Impersonation => (TokenImpersonationLevel)this["Impersonation"];

			[ConfigurationProperty("Protection", DefaultValue = ProtectionLevel.EncryptAndSign)]
			public ProtectionLevel Protection => (ProtectionLevel)this["Protection"];
		}
	}
}
