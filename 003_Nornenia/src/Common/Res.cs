namespace Nornenia.Common
{
	/// <summary>
	/// Error codes of the DB layer; each one is also the name of its resource.
	/// </summary>
	public static class Res
	{
		public const string NoOwnersName = nameof(NoOwnersName);
		public const string NoTablesName = nameof(NoTablesName);
		public const string Exception000_ErrorMsg = nameof(Exception000_ErrorMsg);
		public const string Exception004_Argument = nameof(Exception004_Argument);
		public const string Exception004_ColumnNotFoundInTable = nameof(Exception004_ColumnNotFoundInTable);
	}
}
