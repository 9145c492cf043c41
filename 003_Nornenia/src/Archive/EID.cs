using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Nornenia.Archive
{
	/// <summary>
	/// Identifies a document by location, archive, archive unit and doc id. The comma text form is
	/// location as 8 hex digits, archive as 3 hex digits and unit as 3 decimal digits, followed by
	/// the doc id.
	/// </summary>
	[Serializable]
	[DebuggerStepThrough]
	[TypeConverter(typeof(EIDConverter))]
	public class EID : ISerializable, IComparable<EID>, IEquatable<EID>
	{
		//////////////////////////////////////////////////////////////////////////
		// Member variables

		[XmlIgnore]
		[DataMember]
		public int Location;

		/// <summary>
		/// Valid range is 0 to 4095, the largest value three hex digits can hold (FFF). The
		/// constructors and parsers enforce it.
		/// </summary>
		[XmlIgnore]
		[DataMember]
		public short Archive;

		/// <summary>
		/// Valid range is 0 to 999, the largest value three decimal digits can hold.
		/// </summary>
		[XmlIgnore]
		[DataMember]
		public short ArchiveUnit;

		/// <summary>
		/// May be null; the text forms write null as an empty field.
		/// </summary>
		[XmlIgnore]
		[DataMember]
		public string DocID;

		public const string DocIDColdForm = "19950505000000COLDFORM";

		/// <summary>
		/// Only TryParse enforces these lengths (20 to 30 characters). The constructors and
		/// SetStrEid accept any length.
		/// </summary>
		private const int MaxDocIdLength = 30;
		private const int MinDocIdLength = 20;


		//////////////////////////////////////////////////////////////////////////
		// Public members

		/// <summary>
		/// Erzeugt eine leere EID
		/// </summary>
		public EID()
		{
			this.Location = 0;
			this.Archive = 0;
			this.ArchiveUnit = 0;
			this.DocID = null;
		}

		/// <summary>
		/// Erzeugt eine neue EID mit den gegebenen Parameteren.
		/// </summary>
		/// <param name="locationID">ID-Location.</param>
		/// <param name="archiveID">ID-Archive</param>
		/// <param name="archiveUnitID">ID-ArchiveUnit</param>
		/// <param name="DOCID">ID-DocID.</param>
		/// <exception cref="NorneniaArgumentException">Eine der übergebenen IDs ist ungültig</exception>
		public EID(int locationID, short archiveID, short archiveUnitID, string DOCID)
		{
			// Throws NorneniaArgumentException before any field is set. Location is not
			// range-checked.
			Verify_archive(archiveID);
			Verify_archiveUnit(archiveUnitID);

			this.Location = locationID;
			this.Archive = archiveID;
			this.ArchiveUnit = archiveUnitID;
			this.DocID = DOCID;
		}

		/// <summary>
		/// Erzeugt eine neue EID im Zielbereich
		/// </summary>
		/// <param name="locationID">ID-Location.</param>
		/// <param name="archiveID">ID-Archive</param>
		/// <param name="archiveUnitID">ID-ArchiveUnit</param>
		public EID(int locationID, short archiveID, short archiveUnitID)
		{
			Verify_archive(archiveID);
			Verify_archiveUnit(archiveUnitID);

			this.Location = locationID;
			this.Archive = archiveID;
			this.ArchiveUnit = archiveUnitID;
			this.DocID = null;
		}

		/// <summary>
		/// Copy-Konstruktor
		/// </summary>
		/// <param name="eid"></param>
		public EID(EID eid)
		{
			// Keine weitere Gültigkeitsprüfung benötigt, wird beim erstellen von eid bereits erfolgt sein
			this.Location = eid.Location;
			this.Archive = eid.Archive;
			this.ArchiveUnit = eid.ArchiveUnit;
			this.DocID = eid.DocID;
		}

		/// <summary>
		/// Copy-Konstruktor
		/// </summary>
		/// <param name="eid"></param>
		/// <param name="docid"></param>
		public EID(EID eid, string docid)
		{
			// Copies location, archive and unit from eid without checks and replaces only the doc
			// id.
			this.Location = eid.Location;
			this.Archive = eid.Archive;
			this.ArchiveUnit = eid.ArchiveUnit;
			this.DocID = docid;
		}

		/// <summary>
		/// Erzeugt eine neue EID aus den EID-Werten eines TextEid.
		/// </summary>
		/// <param name="eid">String mit einer gültigen EID.</param>
		public EID(string eid)
		{
			SetStrEid(eid);
		}

		/// <summary>
		/// These keys must match GetObjectData. The doc id is stored under "Document", not "DocID".
		/// </summary>
		private EID(SerializationInfo info, StreamingContext ctxt)
		{
			this.Location = info.GetInt32("Location");
			this.Archive = info.GetInt16("Archive");
			this.ArchiveUnit = info.GetInt16("ArchiveUnit");
			this.DocID = info.GetString("Document");
		}

		/// <summary>
		/// DocID is the empty string here, not null, so Empty does not equal a new EID(), whose
		/// DocID is null.
		/// </summary>
		public static readonly EID Empty = new EID(0, 0, 0, String.Empty);

		public EID MakeColdFormEID()
		{
			return new EID(Location, Archive, ArchiveUnit, DocIDColdForm);
		}

		/// <summary>
		/// Returns null instead of throwing on malformed input. Accepts either the comma form or
		/// the compact form without separators.
		/// </summary>
		public static EID TryParse(string eid)
		{
			int location;
			short archive, archiveUnit;
			string docId = null;

			if (eid == null || eid.Length == 0)
				return null;

			string[] items = eid.Split(',');

			if (items.Length != 4)
			{
				if (items.Length == 1)
				{
					// Compact form: characters 0-7 are the hex location, 8-10 the hex archive,
					// 11-13 the decimal unit, and the rest is the doc id. Example:
					// "0000001A02B007" followed by a doc id gives location 26, archive 43, unit 7.
					if (eid.Length < 14)
						return null;

					docId = eid.Substring(14);

					if (docId.Length > MaxDocIdLength || docId.Length < MinDocIdLength)
						return null;

					if (!TryParse_Int32(eid, 0, 8, out location)
						|| !TryParse_ushort(eid, 8, 3, 16, out archive)
						|| !TryParse_ushort(eid, 11, 3, 10, out archiveUnit))
					{
						return null;
					}
				}
				else
				{
					return null;
				}
			}
			else
			{
				docId = items[3];

				if (docId.Length > MaxDocIdLength || docId.Length < MinDocIdLength)
					return null;

				if (!TryParse_ushort(items[0], 16, out location)
					|| !TryParse_ushort(items[1], 16, out archive)
					|| !TryParse_ushort(items[2], 10, out archiveUnit))
				{
					return null;
				}
			}

			// archive verification
			if (archive < 0 || archive > 4095)
			{
				return null;
			}

			// archive unit verification
			if (archiveUnit < 0 || archiveUnit > 999)
			{
				return null;
			}

			// create eid
			return new EID(location, archive, archiveUnit, docId);
		}


		/// <summary>
		/// XmlSerializer skips the [XmlIgnore] fields, so in XML the id travels only through this
		/// property, in its comma form. Setting it parses and validates, and throws on malformed
		/// text.
		/// </summary>
		public string TextEid
		{
			get { return ToString(); }
			set { SetStrEid(value); }
		}

		public string PathFormat()
		{
			return string.Format("{0:X8}/{1:X3}/{2:D3}/{3}", Location, Archive, ArchiveUnit, DocID == null ? String.Empty : DocID);
		}

		/// <summary>
		/// Same as PathFormat without the doc id and the trailing slash, e.g. "0000001A/02B/007".
		/// </summary>
		public string Prefix()
		{
			return string.Format("{0:X8}/{1:X3}/{2:D3}", Location, Archive, ArchiveUnit);
		}

		/// <summary>
		/// Example: Location 26, Archive 43, ArchiveUnit 7 and DocID "X" give "0000001A,02B,007,X".
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0:X8},{1:X3},{2:D3},{3}",
				Location, Archive, ArchiveUnit, DocID == null ? string.Empty : DocID);
		}

		/// <summary>
		/// Extracts the doc id without checking the other fields or its length. Throws unless the
		/// text has four fields, or one field of at least 14 characters.
		/// </summary>
		public static string DocIdFromEID(string eid)
		{
			string[] items = eid.Split(',');

			if (items.Length != 4)
			{
				if (items.Length == 1)
				{
					if (eid.Length < 14)
						throw new NorneniaArgumentException(ResourceErrorCode.MALFORMED_EID, LangString.CreateOwnRes(ResourceErrorCode.STRING_ERR_INVALID_EID, eid));

					return eid.Substring(14);
				}
				else
					throw new NorneniaArgumentException(ResourceErrorCode.MALFORMED_EID, LangString.CreateOwnRes(ResourceErrorCode.STRING_ERR_INVALID_EID, eid));
			}
			else
				return items[3];
		}
		
		//////////////////////////////////////////////////////////////////////////
		// Private members

		/// <summary>
		/// Prüft, ob die gegebene ArchiveUnit gültig ist, und wirft andernfalls eine Ausnahme.
		/// </summary>
		/// <param name="archiveUnitID">ArchiveUnit-ID</param>
		static private void Verify_archiveUnit(short archiveUnitID)
		{
			if (archiveUnitID < 0 || archiveUnitID > 999)
			{
				throw new NorneniaArgumentException(ResourceErrorCode.ILLEGAL_ARGUMENT,
					LangString.CreateOwnRes(ResourceErrorCode.STRING_ERR_INVALID_ARCHIVE_UNIT, archiveUnitID));
			}
		}

		/// <summary>
		/// Prüft, ob das gegebene Archive gültig ist, und wirft andernfalls eine Ausnahme.
		/// </summary>
		/// <param name="archiveID">Archive-ID</param>
		static private void Verify_archive(short archiveID)
		{
			if ((archiveID < 0) || (archiveID > 4095))
			{
				throw new NorneniaArgumentException(ResourceErrorCode.ILLEGAL_ARGUMENT,
					LangString.CreateOwnRes(ResourceErrorCode.STRING_ERR_INVALID_ARCHIVE, archiveID));
			}
		}

		private static bool TryParse_ushort(string text, int radix, out short number)
		{
			int temp;
			bool result = TryParse_ushort(text, radix, out temp);
			number = (short)temp;
			return result;
		}
		/// <summary>
		/// Accepts digits and the letters a-z in either case, with a = 10. Any symbol not below
		/// radix fails, and so does empty input. Example: "2B" in radix 16 gives 2*16 + 11 = 43.
		/// </summary>
		private static bool TryParse_ushort(string text, int radix, out int number)
		{
			number = 0;

			if (string.IsNullOrEmpty(text))
				return false;

			int result = 0;

			foreach (char c in text)
			{
				int v;

				if (Char.IsNumber(c))
				{
					v = c - 48;
				}
				else if (Char.IsLetter(c))
				{
					v = (int)Char.ToLowerInvariant(c) - 97 + 10;
				}
				else
				{
					return false;
				}

				if (v >= radix)
					return false;

				result = radix * result + v;
			}

			number = (int)result;
			return true;
		}

		/// <summary>
		/// Returns false when text is too short for the field, instead of letting Substring throw.
		/// </summary>
		private static bool TryParse_Int32(string text, int start, int length, out int number)
		{
			number = 0;

			if (text.Length < start + length)
				return false;

			return TryParse_ushort(text.Substring(start, length), 16, out number);
		}
		private static bool TryParse_ushort(string text, int start, int length, int radix, out short number)
		{
			number = 0;

			if (text.Length < start + length)
				return false;

			return TryParse_ushort(text.Substring(start, length), radix, out number);
		}

		/// <summary>
		/// Operator zum Vergleichen zweier beliebiger EID-Objekte miteinander (gleich oder ungleich).
		/// </summary>
		/// <param name="a">Eine EID.</param>
		/// <param name="b">Die zweite EID.</param>
		/// <returns>True, falls die EIDs verschieden sind.</returns>
		public static bool operator !=(EID a, EID b)
		{
			return !(a == b);
		}


		/// <summary>
		/// Operator zum Vergleichen zweier beliebiger EID-Objekte miteinander (gleich oder ungleich).
		/// </summary>
		/// <param name="a">Eine EID.</param>
		/// <param name="b">Die zweite EID.</param>
		/// <returns>True, falls die EIDs gleich sind.</returns>
		public static bool operator ==(EID a, EID b)
		{
			// Dies wird ansonsten zu messy:
			if (object.ReferenceEquals(a, b))
				return true;

			// Both-null was handled above. Casting to object keeps these null tests from calling
			// this operator recursively.
			if ((object)a == null)
				return false;
			if ((object)b == null)
				return false;

			return a.Equals(b);
		}

		public override bool Equals(object obj)
		{
			EID compareWith = obj as EID;

			// This goes through operator ==, which handles null.
			if (compareWith == (EID)null)
				return false;

			return Equals(compareWith);
		}

		public bool Equals(EID cmp)
		{
			return this.EqualsEx(cmp, false);
		}

		/// <summary>
		/// Überprüft die Datenobjekte auf Gleichheit. Wird bspw. benutzt, wenn in einer ArchiveCollection
		/// nach einer bestimmten EID gesucht wird.
		/// </summary>
		/// <param name="cmp">Zu vergleichende EID</param>
		/// <returns>True falls sie übereinstimmen, ansonsten false</returns>
		public bool EqualsEx(EID cmp, bool ignoreLocation)
		{
			if (cmp == (EID)null)
				return false;

			// With ignoreLocation only archive, unit and doc id count. Doc ids compare
			// case-insensitively under the current culture, and two null doc ids are equal.
			if (ignoreLocation || cmp.Location == Location)
				if (cmp.Archive == Archive && cmp.ArchiveUnit == ArchiveUnit)
					return string.Equals(cmp.DocID, DocID, StringComparison.CurrentCultureIgnoreCase);

			return false;
		}


		/// <summary>
		/// Hasht das EID-Objekt
		/// </summary>
		/// <returns>Hashwert</returns>
		public override int GetHashCode()
		{
			// Location does not enter the hash. Example: Archive 2, ArchiveUnit 7 and no doc id
			// give (2 << 16) + 7 = 131079.
			int hash = Archive;
			hash <<= 16;
			hash += ArchiveUnit;

			if (!string.IsNullOrEmpty(DocID))
				hash += StringComparer.CurrentCultureIgnoreCase.GetHashCode(DocID);

			return hash;
		}

		/// <summary>
		/// Sorting and pagination of ArchiveInfos must be performable in a
		/// stable fashion, i.e. it has to deliver defined results within a
		/// changing list, else Paging would break. 
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareTo(EID other)
		{
			// A null other sorts before every EID.
			if (other == (EID)null)
				return 1;

			int cmp = Location.CompareTo(other.Location);
			if (cmp != 0) return cmp;

			cmp = Archive.CompareTo(other.Archive);
			if (cmp != 0) return cmp;

			cmp = ArchiveUnit.CompareTo(other.ArchiveUnit);
			if (cmp != 0) return cmp;

			// Order is location, archive, unit, then doc id. string.Compare uses the current
			// culture and puts a null doc id before any other.
			return string.Compare(DocID, other.DocID);
		}

		/// <summary>
		/// Extrahiert Elemente aus der übergebenen Textversion einer EID
		/// </summary>
		/// <exception cref="NorneniaArgumentException">Die übergebene Textversion hat ein falsches Format</exception>
		/// <param name="eid">Textversion einer EID</param>
		private void SetStrEid(string eid)
		{
			int location = 0;
			short archive = 0;
			short archiveUnit = 0;
			string docId = null;

			//  format:
			//  location    archive     archiveunit     docid

			//  xxxxxxxx  x x x x x x x xx xxxxxxxx x x x x x x x x x x x x x x x x x x x x x x
			//  00000000,000,000,00000000000000000000000000000000000000000000000000000000000000

			string[] items = eid.Split(',');

			// Unlike TryParse, this throws NorneniaArgumentException and does not check the doc id
			// length.
			if (items.Length != 4)
			{
				if (items.Length == 1)
				{
					if (eid.Length < 14)
						throw new NorneniaArgumentException(ResourceErrorCode.MALFORMED_EID, LangString.CreateOwnRes(ResourceErrorCode.STRING_ERR_INVALID_EID, eid));
					
					location = Convert.ToInt32(eid.Substring(0, 8), 16);
					archive = Convert.ToInt16(eid.Substring(8, 3), 16);
					archiveUnit = Convert.ToInt16(eid.Substring(11, 3), 10);
					docId = eid.Substring(14);
				}
				else
					throw new NorneniaArgumentException(ResourceErrorCode.MALFORMED_EID, LangString.CreateOwnRes(ResourceErrorCode.STRING_ERR_INVALID_EID, eid));
			}
			else
			{
				try
				{
					location = Convert.ToInt32(items[0], 16);
					archive = Convert.ToInt16(items[1], 16);
					archiveUnit = Convert.ToInt16(items[2], 10);
					docId = items[3];
				}
				catch (FormatException ff)
				{
					throw new NorneniaArgumentException(ff, ResourceErrorCode.MALFORMED_EID, LangString.CreateOwnRes(ResourceErrorCode.STRING_ERR_INVALID_EID, eid));
				}
				catch (OverflowException of)
				{
					throw new NorneniaArgumentException(of, ResourceErrorCode.MALFORMED_EID, LangString.CreateOwnRes(ResourceErrorCode.STRING_ERR_INVALID_EID, eid));
				}
			}

			// Fields are assigned only after parsing and these checks succeed, so a failed parse
			// through the TextEid setter leaves the object unchanged.
			Verify_archive(archive);
			Verify_archiveUnit(archiveUnit);

			// Wird im Splitting festgelegt: Archive, ArchiveUnit, DocID und Location sind
			// bereits gültig:

			this.Location = location;
			this.Archive = archive;
			this.ArchiveUnit = archiveUnit;
			this.DocID = docId;
		}

		/// <summary>
		/// Keys must match the serialization constructor.
		/// </summary>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("Location", Location);
			info.AddValue("Archive", Archive);
			info.AddValue("ArchiveUnit", ArchiveUnit);
			info.AddValue("Document", DocID);
		}
	}

	/// <summary>
	/// Value is typed object, so DataContract needs these known types to carry arrays in it. Create
	/// with any other element type produces an array not listed here.
	/// </summary>
	[Serializable]
	[DataContract]
	[KnownType(typeof(ArrayList))]
	[KnownType(typeof(string[]))]
	[KnownType(typeof(int[]))]
	[KnownType(typeof(DateTime[]))]
	public struct SearchParam
	{
		[DataMember]
		public string Name;

		[DataMember]
		public bool Not;

		[DataMember]
		public SearchOperator SearchOp;

		[DataMember]
		public object Value;
		
		public SearchParam(string name, bool not, SearchOperator op, object value)
		{
			this.Name = name;
			this.Not = not;
			this.SearchOp = op;
			this.Value = value;
		}

		/// <summary>
		/// Packs the values into a TValues[] stored as Value, e.g. for In or Between.
		/// </summary>
		public static SearchParam Create<TValues>(string name, bool not, SearchOperator op, params TValues[] values)
		{
			return new SearchParam(name, not, op, values);
		}

		public override string ToString()
		{
			return string.Format(
				"SearchParam(Not: {0}, Name: {1}, Query operator: {2}, Value: {3})",
				this.Not ? "not" : String.Empty,
				this.Name,
				QueryOperator(this.SearchOp),
				this.Value != null ? this.Value.ToString() : "null");
		}

		/// <summary>
		/// Operators not listed here fall back to "=".
		/// </summary>
		public static string QueryOperator(SearchOperator op)
		{
			switch (op)
			{
				case SearchOperator.Equal:				return "=";
				case SearchOperator.Greater:			return ">";
				case SearchOperator.GreaterOrEqual:		return ">=";
				case SearchOperator.Less:				return "<";
				case SearchOperator.LessOrEqual:		return "<=";
				case SearchOperator.Like:				return "like";
				case SearchOperator.In:					return "in";
				case SearchOperator.Between:			return "between";
				case SearchOperator.IsNull:				return "is null";
				default:								return "=";
			}
		}
	}

	[DataContract]
	public class SearchPaging
	{
		public SearchPaging(int size, int page, List<SearchOrder> order)
		{
			// Page 0 skips the size check, so any size is accepted there. From page 1 on, size
			// must be zero or more.
			if (page < 0) throw new ArgumentException("Page of SearchPaging can not be a negative integer");
			if (page > 0 && size < 0) throw new ArgumentException("Size hast to be a positive integer");
			this.Size = size;
			this.Page = page;
			this.Order = order;
		}
		
		/// <summary>
		/// Page size.
		/// </summary>
		[DataMember]
		public int Size { get; set; }

		/// <summary>
		/// Page number.
		/// </summary>
		[DataMember]
		public int Page { get; set; }

		[DataMember]
		public List<SearchOrder> Order { get; set; }

		public string GetOrderByClause()
		{
			if (this.Order == null || this.Order.Count == 0)
				return string.Empty;

			foreach (SearchOrder o in this.Order)
			{
				// Column names go into the query text unquoted, so only word characters, $, #,
				// dots and double quotes are allowed. Null entries and empty names are not
				// checked.
				if (o != null && !string.IsNullOrEmpty(o.Column) && !Regex.IsMatch(o.Column, @"^[\w$#.""]+$"))
					throw new ArgumentException("Invalid column name in order: " + o.Column);
			}

			// The leading space lets the result be appended directly to a query. Example: Name
			// ascending, then Id descending gives " order by Name asc, Id desc".
			return " order by " + string.Join(", ", (from o in this.Order select o.ToString()).ToArray());
		}

	}

    [DataContract]
	public class SearchOrder
    {
        public SearchOrder(string column, bool ascending)
        {
            // Only null is rejected here; GetOrderByClause checks the characters later.
            this.Column = column == null ? throw new ArgumentNullException("column") : column;
            this.Ascending = ascending;
        }

        [DataMember]
        public string Column { get; set; }

        [DataMember]
        public bool Ascending { get; set; }

        public override string ToString()
        {
            return this.Column + " " + (this.Ascending ? "asc" : "desc");
        }
    }
}
