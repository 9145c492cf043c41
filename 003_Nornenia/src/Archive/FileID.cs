using System;

namespace Nornenia.Archive
{
	/// <summary>
	/// Identifies a stored file: by a number in the HSM store, or by another store's own id object.
	/// An id with neither is empty.
	/// </summary>
	[Serializable]
	public class FileID
	{
		public long hsmID;
		public object otherID;

		public FileID(long hsmId)
		{
			hsmID = hsmId;
		}

		public FileID(object otherId)
		{
			otherID = otherId;
		}

		public long HsmID
		{
			get { return hsmID; }
			set { hsmID = value; }
		}

		public object OtherID
		{
			get { return otherID; }
			set { otherID = value; }
		}

		public bool IsHsm()
		{
			return hsmID != 0;
		}

		public bool IsEmpty()
		{
			return hsmID == 0 && otherID == null;
		}

		public override bool Equals(object obj)
		{
			return obj is FileID other && hsmID == other.hsmID && Equals(otherID, other.otherID);
		}

		public override int GetHashCode()
		{
			return hsmID.GetHashCode() ^ (otherID?.GetHashCode() ?? 0);
		}
	}
}
