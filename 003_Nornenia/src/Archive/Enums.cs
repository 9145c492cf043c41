/*
 * Only CheckOutStatus and Permissions give explicit values. All other members are numbered from 0
 * in declaration order, and the CheckOutStatus members after Available continue from CheckedIn =
 * 3. Inserting a member therefore renumbers the ones after it.
 */
using System;

namespace Nornenia.Archive
{
	public enum SearchOperator
	{
		None,
		Auto,
		Equal,
		Greater,
		GreaterOrEqual,
		Less,
		LessOrEqual,
		Like,
		In,
		Between,
		IsNull,
		NotNull,
		ExistsIn,
		LaterThan,
	}

	/// <summary>
	/// CheckedOut (1) and Available (2) are the values stored in the check-out column.
	/// </summary>
	public enum CheckOutStatus
	{
		OK = 0,
		CheckedOut = 1,
		Available = 2,
		CheckedIn,
		CheckedOutByAdmin,
		CheckedOutByOtherComputer,
		CheckedOutByOtherUser,
		CheckedOutDiffMachine,
		CheckedOutLocal,
		CheckedOutWithOtherAccount,
		FailedUncertainReason,
		SelfBlocked,
		ShelvedByOther,
		SuCheckedOut,
		SuSessionOut,
		TemporarilyLocked,
	}

	[Flags]
	public enum Permissions
	{
		None = 0,
		NONE = None,
		/// <summary>
		/// Flag bits combine: Read | Write is 3, and ALLOW_ALL is 15.
		/// </summary>
		Read = 1,
		Write = 2,
		Print = 4,
		Export = 8,
		ALLOW_ALL = Read | Write | Print | Export,
	}

	public enum ComponentStatus
	{
	}

	public enum ContentType
	{
		UNKNOWN,
		PLAIN,
		Content,
		Xml,
	}

	public enum ExtensionType
	{
		Main,
		Document,
		File,
		Annotation,
		OCR,
	}
}
