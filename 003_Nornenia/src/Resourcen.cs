namespace Nornenia
{
	/// <summary>
	/// String table of this library (resource "Nornenia.Resourcen").
	/// </summary>
	internal static class Resourcen
	{
		private static readonly ResourceTable table = new ResourceTable("Nornenia.Resourcen");

		internal static string NorneniaException_R1 => table.Get();
		internal static string NorneniaException_R2 => table.Get();
		internal static string NorneniaException_R3 => table.Get();
		internal static string NorneniaException_R4 => table.Get();
		internal static string NorneniaException_R5 => table.Get();
		internal static string NorneniaException_R6 => table.Get();
		internal static string NorneniaException_R7 => table.Get();
		internal static string NorneniaException_R8 => table.Get();
		internal static string NorneniaException_R9 => table.Get();
		internal static string NorneniaException_R10 => table.Get();
		internal static string NorneniaException_R11 => table.Get();
		internal static string NorneniaException_R12 => table.Get();
		internal static string NorneniaException_R13 => table.Get();
		internal static string NorneniaException_R14 => table.Get();
		internal static string NorneniaException_R15 => table.Get();
		internal static string NorneniaException_R16 => table.Get();
		internal static string NorneniaStopWatch_R1 => table.Get();
		internal static string NorneniaStopWatch_R2 => table.Get();
		internal static string NorneniaStopWatch_R3 => table.Get();
		internal static string NorneniaStopWatch_R4 => table.Get();
		internal static string NorneniaStopWatch_R5 => table.Get();
		internal static string NorneniaStopWatch_R6 => table.Get();
		internal static string NorneniaStopWatch_R7 => table.Get();
	}

	/// <summary>
	/// String table of the assertion helper (resource "Nornenia.Cres").
	/// </summary>
	internal static class Cres
	{
		private static readonly ResourceTable table = new ResourceTable("Nornenia.Cres");

		internal static string _R2 => table.Get();
		internal static string _R3 => table.Get();
	}

	/// <summary>
	/// Resource paths below this library's assembly name.
	/// </summary>
	internal static class ResourcePathConst
	{
		public const string NORNENIA_EXCEPTIONS = nameof(NORNENIA_EXCEPTIONS);
	}
}
