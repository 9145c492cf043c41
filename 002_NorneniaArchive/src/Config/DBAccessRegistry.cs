using System.Collections.Generic;
using Nornenia.DB;
using Nornenia.Utils;
using static Nornenia.DB.DBAccess;

namespace Nornenia.Archive.Config
{
	/// <summary>
	/// The databases of the archives of one configuration, one factory per archive id, and what is known of the
	/// central tables (TableInfo).
	/// </summary>
	internal class DBAccessRegistry
	{
		private readonly short defaultArchive;

		public DBAccessRegistry(NorneniaConfigSection section)
		{
			defaultArchive = section.defaultArchive;
			foreach (NorneniaConfigSection.Archive archive in section.archives)
				DBAccessFactories[archive.id] = new DBAccessFactory(archive);
		}

		public Dictionary<int, DBAccessFactory> DBAccessFactories { get; } = new Dictionary<int, DBAccessFactory>();

		public TriState TableInfo;

		/// <summary>The factory of the default archive, which holds the central tables.</summary>
		public DBAccessFactory GetNorneniaAccessFactory() => DBAccessFactories[defaultArchive];

		/// <summary>The database of one archive: its connections and the tables of its units.</summary>
		internal class DBAccessFactory
		{
			private readonly NorneniaConfigSection.Archive archive;

			public DBAccessFactory(NorneniaConfigSection.Archive archive)
			{
				this.archive = archive;
			}

			public string Schema => archive.dbScheme;

			public DatabaseType DbType => archive.dbType;

			/// <summary>The unit registry of the archive.</summary>
			public string TableName => BuildObjectName(Schema, Constant.UnitTableName);

			public NorneniaDBConnection OpenNorneniaConnection()
			{
				var connection = new NorneniaDBConnection(archive.MakeConnectionString(), archive.dbType);
				connection.Open();
				return connection;
			}

			/// <summary>The registered tables of the configured units, read from the registry at each call.</summary>
			public Dictionary<int, UnitAccess> Units
			{
				get
				{
					var units = new Dictionary<int, UnitAccess>();
					using (NorneniaDBConnection connection = OpenNorneniaConnection())
					{
						if (!connection.TableExists(BuildObjectName(Schema, TableNames.RegistryTable), null))
							return units;
						foreach (NorneniaConfigSection.Archive.Unit unit in archive.units)
						{
							TableNames names = TableNames.Read(connection, null, Schema, unit.id);
							if (names != null)
								units[unit.id] = new UnitAccess { TableNames = names };
						}
					}
					return units;
				}
			}
		}

		internal class UnitAccess
		{
			public TableNames TableNames;
		}
	}
}
