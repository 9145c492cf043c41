using System;
using System.Data;
using Nornenia.DB;

namespace Nornenia.Archive
{
	/// <summary>
	/// The seven tables of one archive unit: description (current version), content, extension, info, and the version
	/// tables of description, content and extension. Names are qualified with the schema when one is given.
	/// </summary>
	[Serializable]
	public class TableNames
	{
		public string Desc, Cont, Ext, Info, DescV, ContV, ExtV;

		/// <summary>The registry table of the unit tables, in the archive's schema, and its columns.</summary>
		public const string RegistryTable = "ARCHIVE_UNITS_TYPES";
		public const string RegistryUnitId = "UNIT_ID";
		public static readonly string[] RegistryColumns = { "DESCRIPTION", "CONTENT", "EXTENSION", "INFO", "DESCRIPTION_V", "CONTENT_V", "EXTENSION_V" };

		/// <summary>Names "prefix_name_DESC" and so on; no prefix when it is empty.</summary>
		public void SetToPrefix(string prefix, string name, string scheme)
		{
			string b = DBAccess.BuildObjectName(scheme, (string.IsNullOrEmpty(prefix) ? "" : prefix + "_") + name.ToUpper());
			Desc = b + "_DESC";
			Cont = b + "_CONT";
			Ext = b + "_EXT";
			Info = b + "_INFO";
			DescV = b + "_DESCV";
			ContV = b + "_CONTV";
			ExtV = b + "_EXTV";
		}

		/// <summary>Names without a table prefix.</summary>
		public void SetToNewFormat(string name, string scheme) => SetToPrefix(null, name, scheme);

		/// <summary>Names with the default table prefix "data" of a unit created without settings.</summary>
		public void SetToDefault(string name, string scheme) => SetToPrefix("data", name, scheme);

		/// <summary>The table names registered for a unit, or null when the unit has no registry row.</summary>
		public static TableNames Read(DBAccess.NorneniaDBConnection connection, IDbTransaction transaction, string dbScheme, short unitId)
		{
			using (DBAccess.NorneniaDBCommand cmd = connection.CreateCommand(transaction))
			{
				cmd.CommandText = $"SELECT {string.Join(", ", RegistryColumns)} FROM {DBAccess.BuildObjectName(dbScheme, RegistryTable)} WHERE {RegistryUnitId} = {cmd.AddParameterInValue(RegistryUnitId, unitId)}";
				using (IDataReader reader = cmd.ExecuteReader())
				{
					if (!reader.Read())
						return null;
					return new TableNames { Desc = reader.GetString(0), Cont = reader.GetString(1), Ext = reader.GetString(2), Info = reader.GetString(3), DescV = reader.GetString(4), ContV = reader.GetString(5), ExtV = reader.GetString(6) };
				}
			}
		}
	}
}
