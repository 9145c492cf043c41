using Nornenia.Archive;
using static Nornenia.DB.DBAccess;

namespace A
{
	/// <summary>The archive section under the name the DB context factory (DBContextExtensions) gives it.</summary>
	internal static class ArchiveConfiguration
	{
		internal class ArchiveSection : NorneniaConfigSection.Archive
		{
			public NorneniaDBConnection CreateConnection() => new NorneniaDBConnection(MakeConnectionString(), dbType);

			public DBConnectionLogger CreateLoggerConnection(string name, ArchiveSection schemeConfig) =>
				ConnectDBLogger(name, MakeConnectionString(), dbType, schemeConfig.dbScheme);
		}
	}
}
