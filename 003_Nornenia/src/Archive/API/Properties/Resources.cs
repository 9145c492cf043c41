namespace Nornenia.Archive.API.Properties
{
	/// <summary>
	/// String table of the archive API (resource "Nornenia.Archive.API.Properties.Resources").
	/// </summary>
	internal static class Resources
	{
		private static readonly ResourceTable table = new ResourceTable("Nornenia.Archive.API.Properties.Resources");

		internal static string NorneniaArgumentException => table.Get();
	}
}
