using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Nornenia
{
	/// <summary>
	/// Reads the strings of one embedded string table. Where the table or an entry is not
	/// shipped, the entry's own name stands in its place.
	/// </summary>
	internal sealed class ResourceTable
	{
		private readonly ResourceSet set;

		internal ResourceTable(string baseName)
		{
			try
			{
				set = new ResourceManager(baseName, typeof(ResourceTable).Assembly).GetResourceSet(CultureInfo.InvariantCulture, true, true);
			}
			catch (MissingManifestResourceException)
			{
			}
		}

		internal string Get([CallerMemberName] string name = null)
		{
			return set?.GetString(name) ?? name;
		}
	}
}
