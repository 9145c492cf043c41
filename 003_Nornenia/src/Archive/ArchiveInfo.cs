/*
 * Serializable value records describe an archive and its units by id, name and status. Fields
 * marked as added in version 2 may be missing from older serialized data, and then they keep their
 * default values.
 */
using System;
using System.Collections.Generic;


namespace Nornenia.Archive
{
	[Serializable]
	public struct ArchiveInfo
	{
		public short Id;
		public string Name;
		public IList<UnitInfo> Units;
        [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
        public ComponentStatus Status;
        [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
        public int TenantId;

		public override string ToString()
		{
			// A null or empty name prints as "<tile>"; Name "Main" with Id 3 prints "Main (3)".
			if (string.IsNullOrEmpty(this.Name))
				return "<tile>";
			else
				return string.Format("{0} ({1})", Name, Id);
		}

		[Serializable]
		public struct UnitInfo
		{
            public short Id;
            public string Name;
            [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
            public ComponentStatus Status;

			public override string ToString()
			{
				if (string.IsNullOrEmpty(this.Name))
					return "<tile>";
				else
					return string.Format("{0} ({1})", Name, Id);
			}
		}
	}
}
