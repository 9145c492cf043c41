/*
 * Data-contract record naming a storage scheme by id, name and description.
 */
using System;
using System.Runtime.Serialization;

namespace Nornenia.Archive
{
	[Serializable]
	[DataContract]
	public class StorageSchemeInfo
	{
		public StorageSchemeInfo() { }

		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Description { get; set; }

		/// <summary>
		/// Id 7 with Name "Scans" gives "7 - Scans"; a null Name leaves "7 - ".
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0} - {1}", Id, Name);
		}
	}
}
