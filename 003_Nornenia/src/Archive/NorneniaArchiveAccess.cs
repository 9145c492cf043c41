using System;

namespace Nornenia.Archive
{
	/// <summary>
	/// The archive server object that clients reach over remoting (or in process): it opens user
	/// sessions and looks up users.
	/// </summary>
	public abstract class NorneniaArchiveAccess : MarshalByRefObject
	{
		/// <summary>The server's document types, for serializers of shelved documents (the server fills it).</summary>
		public static Type[] KnownTypes { get; set; } = new Type[0];

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive Connect(string userName, string userMachine);

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive Connect(string userName, string userMachine, int location);

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive Connect(string userName, int userId, string userMachine);

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive Connect(string userName, int userId, string userMachine, int location);

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive Connect(string userName, int userId, int tenantId, string userMachine);

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive Connect(string userName, int userId, int tenantId, string userMachine, int location);

		public abstract INorneniaArchive Connect(API.PAUser paUser, string userMachine, int location = 0);

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive ConnectRaw(string userName, string userMachine);

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive ConnectRaw(string userName, string userMachine, int location);

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive ConnectRaw(string userName, int userId, string userMachine);

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive ConnectRaw(string userName, int userId, string userMachine, int location);

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive ConnectRaw(string userName, int userId, int tenantId, string userMachine);

		[Obsolete("Prefer the overload with the PAUser as argument!")]
		public abstract INorneniaArchive ConnectRaw(string userName, int userId, int tenantId, string userMachine, int location);

		public abstract INorneniaArchive ConnectRaw(API.PAUser paUser, string userMachine, int location = 0);

		public abstract API.PAUser FindUserByName(string userName);

		public abstract API.PAUser FindUserById(int userId);

		/// <summary>
		/// The name of the machine the server object runs on.
		/// </summary>
		public string ServerName => Environment.MachineName;

		/// <summary>
		/// The configuration file the server was loaded from; null where none is known.
		/// </summary>
		public virtual string ConfigFile => null;
	}
}
