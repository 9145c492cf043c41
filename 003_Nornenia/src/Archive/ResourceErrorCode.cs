namespace Nornenia.Archive
{
	/// <summary>
	/// Error codes of the archive library; each one is also the name of its resource.
	/// </summary>
	public static class ResourceErrorCode
	{
		public const string MALFORMED_EID = nameof(MALFORMED_EID);
		public const string STRING_ERR_INVALID_EID = nameof(STRING_ERR_INVALID_EID);
		public const string ILLEGAL_ARGUMENT = nameof(ILLEGAL_ARGUMENT);
		public const string STRING_ERR_INVALID_ARCHIVE = nameof(STRING_ERR_INVALID_ARCHIVE);
		public const string STRING_ERR_INVALID_ARCHIVE_UNIT = nameof(STRING_ERR_INVALID_ARCHIVE_UNIT);
	}
}
