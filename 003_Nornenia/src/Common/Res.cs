namespace Nornenia.Common
{
	/// <summary>Resource names of the DB table model's messages (read through LangString.CreateOwnRes).</summary>
	public static class Res
	{
		public const string NoOwnersName = "NoOwnersName";
		public const string NoTablesName = "NoTablesName";
		public const string Exception000_ErrorMsg = "Exception000_ErrorMsg";
		public const string Exception004_ColumnNotFoundInTable = "Exception004_ColumnNotFoundInTable";
		public const string Exception004_Argument = "Exception004_Argument";
	}
}
