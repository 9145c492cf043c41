/*
 * Converts field values between SAP text and .NET objects. Type names resolve case-insensitively
 * to SapType and then to DbType. Outgoing values become SAP text (digit-only dates and times,
 * trailing-minus numbers, exponent floats, hex binary), and CreateForNornenia parses them back.
 * Condense sorts fields by name and type, merges a DATE directly followed by a same-named TIME
 * into a DATETIME, and reassembles "+n+name" pieces in order n. The list overload of
 * CreateForNornenia condenses, groups by name and builds one DescValue per group; AddSapValue goes
 * the other way, splitting a DateTime into DATE and TIME entries that Condense later rejoins.
 */
namespace Nornenia.SAP
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Globalization;
	using System.Text;
	using Nornenia.API;
	using Nornenia.Archive;

	/// <summary>
	/// https://help.sap.com/saphelp_em93/helpdata/en/43/2b08b8c2f6462de10000000a1550b0/content.htm
	/// </summary>
	public static class SapTypes
	{
		/// <summary>
		/// The Is* checks below compare against these names with invariant culture, ignoring case,
		/// so "date" also matches SapDate.
		/// </summary>
		public const string SapString = "STRING";
		public const string SapNumber = "NUMBER";
		public const string SapFloat = "FLOAT";
		public const string SapDate = "DATE";
		public const string SapTime = "TIME";
		public const string SapBinary = "BINARY";
		public const string SapDateTime = "DATETIME";

		#region Check SAP-Types
		public static bool IsString(string type)
		{
			return SapTypes.SapString.Equals(type, System.StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool IsNumber(string type)
		{
			return SapTypes.SapNumber.Equals(type, System.StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool IsFloat(string type)
		{
			return SapTypes.SapFloat.Equals(type, System.StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool IsDate(string type)
		{
			return SapTypes.SapDate.Equals(type, System.StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool IsTime(string type)
		{
			return SapTypes.SapTime.Equals(type, System.StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool IsBinary(string type)
		{
			return SapTypes.SapBinary.Equals(type, System.StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool IsSapDateTime(string type)
		{
			return SapTypes.SapDateTime.Equals(type, System.StringComparison.InvariantCultureIgnoreCase);
		}
		#endregion

		/// <summary>
		/// Any name outside the seven constants, including null, throws
		/// InvalidEnumArgumentException.
		/// </summary>
		public static SapType GetType(string type)
		{
			if (IsString(type))
			{
				return SapType.String;
			}
			else if(IsNumber(type))
			{
				return SapType.Number;
			}
			else if(IsFloat(type))
			{
				return SapType.Float;
			}
			else if(IsDate(type))
			{
				return SapType.Date;
			}
			else if(IsTime(type))
			{
				return SapType.Time;
			}
			else if(IsBinary(type))
			{
				return SapType.Binary;
			}
			else if(IsSapDateTime(type))
			{
				return SapType.DateTime;
			}
			else
			{
				throw new InvalidEnumArgumentException();
			}
		}

		/// <summary>
		/// Date, Time and DateTime all map to DbType.DateTime, and Number maps to Decimal rather
		/// than an integer type.
		/// </summary>
		public static DbType GetDbType(SapType sap)
		{
			switch(sap)
			{
				case SapType.String: return DbType.String;
				case SapType.Number: return DbType.Decimal;
				case SapType.Float: return DbType.Double;
				case SapType.Date: return DbType.DateTime;
				case SapType.Time: return DbType.DateTime;
				case SapType.Binary: return DbType.Binary;
				case SapType.DateTime: return DbType.DateTime;
				default: throw new InvalidEnumArgumentException();
			}
		}

		/// <summary>
		/// The array is copied into a new list, so only that copy is sorted, and the list returned
		/// is the condensed replacement.
		/// </summary>
		public static List<NameValueType> Condense(NameValueType[] props)
		{
			List<NameValueType> condenseProps = new List<NameValueType>();
			condenseProps.AddRange(props);
			Condense(ref condenseProps);
			return condenseProps;
		}

		/// <summary>
		/// A name such as "+2+TEXT" yields piece order 2 for field "TEXT". There must be at least
		/// one character between the two plus signs and it must parse as an int; otherwise the
		/// field is treated as ordinary.
		/// </summary>
		private static bool IsBigData(NameValueType nvt, out BigNameValueType bigValueType)
		{
			string name = nvt.Name;
			if(name.StartsWith("+"))
			{
				int pos = name.IndexOf('+', 1);
				if (pos > 1)
				{
					int order = 0;
					if(int.TryParse(name.Substring(1, pos - 1), out order))
					{
						bigValueType = new BigNameValueType()
						{
							Name = name.Substring(pos + 1),
							Order = order,
							Value = nvt.Value,
							Type = nvt.Type
						};
						return true;
					}
				}
			}
			bigValueType = null;
			return false;
		}

		public static void Condense(ref List<NameValueType> props)
		{
			// Sorting by name and then by type places a DATE entry just before a TIME entry of the
			// same name, since "DATE" sorts before "TIME"; the merge below depends on that
			// adjacency.
			props.Sort(delegate(NameValueType v1, NameValueType v2)
				{
					int cmpName = System.String.Compare(v1.Name, v2.Name);
					if (cmpName == 0) return System.String.Compare(v1.Type, v2.Type);
					return cmpName;
				});
			Dictionary<string, List<BigNameValueType>> bigVals = null;
			List<NameValueType> new_props = new List<NameValueType>(props.Count);
			for(int i = 0; i < props.Count; i++)
			{
				// A date followed by a time entry of the same name is merged into one DATETIME, for
				// example "20240131" and "134500" become "20240131134500".
				if(IsDate(props[i].Type) && props.Count > i+1 && IsTime(props[i+1].Type) && props[i].Name == props[i+1].Name)
				{
					NameValueType dt = new NameValueType(props[i].Name, props[i].Value + props[i + 1].Value, SapDateTime);
					// Skips the TIME entry that was just merged.
					i++;
					new_props.Add(dt);
				}
				else
				{
					BigNameValueType bigData = null;
					// Pieces are collected per stripped name and appended after all ordinary
					// fields.
					if(IsBigData(props[i], out bigData))
					{
						if(bigVals == null)
						{
							bigVals = new Dictionary<string, List<BigNameValueType>>();
						}
						List<BigNameValueType> helper = null;
						if (!bigVals.TryGetValue(bigData.Name, out helper))
						{
							helper = new List<BigNameValueType>();
							bigVals.Add(bigData.Name, helper);
						}
						helper.Add(bigData);
					}
					else
					{
						new_props.Add(props[i]);
					}
				}
			}
			if(bigVals != null)
			{
				foreach(List<BigNameValueType> a_bnvt in bigVals.Values)
				{
					// Pieces are sorted numerically because the earlier name sort is textual and
					// would put "+10+" before "+2+". Pieces "+2+T"="def" and "+1+T"="abc" become
					// T="abcdef", which takes its type from the lowest-order piece.
					a_bnvt.Sort(new Comparison<BigNameValueType>(delegate(BigNameValueType v1, BigNameValueType v2)
					{
						return v1.Order.CompareTo(v2.Order);
					}));
					NameValueType nvt = new NameValueType(a_bnvt[0].Name, null, a_bnvt[0].Type);
					StringBuilder sb = new StringBuilder();
					foreach(BigNameValueType bnvt in a_bnvt)
					{
						sb.Append(bnvt.Value);
					}
					nvt.Value = sb.ToString();
					new_props.Add(nvt);
				}
			}
			// Only the caller's variable receives the new list; the original list object is left
			// sorted but unmerged.
			props = new_props;
		}


		public static List<NameType> Condense(NameType[] props)
		{
			List<NameType> condenseProps = new List<NameType>();
			condenseProps.AddRange(props);
			Condense(ref condenseProps);
			return condenseProps;
		}

		/// <summary>
		/// Same date/time merge as the NameValueType version, but done in place: the DATE entry's
		/// Type becomes DATETIME and the TIME entry is removed. Piece names are not handled here.
		/// </summary>
		public static void Condense(ref List<NameType> props)
		{
			props.Sort(delegate(NameType v1, NameType v2)
			{
				int cmpName = System.String.Compare(v1.Name, v2.Name);
				if (cmpName == 0) return System.String.Compare(v1.Type, v2.Type);
				return cmpName;
			});

			// The bound is re-read on each pass, so it shrinks after each RemoveAt.
			for(int i = 0; i < props.Count - 1; i++)
			{
				if(IsDate(props[i].Type) && IsTime(props[i+1].Type) && props[i].Name == props[i+1].Name)
				{
					props[i].Type = SapDateTime;
					props.RemoveAt(i + 1);
				}
			}
		}

		private static string ConvertToSapString(object value)
		{
			if (value == null || value == System.DBNull.Value)
				return null;

			if (value.GetType() == typeof(string))
				return value.ToString();
			throw new System.InvalidCastException();
		}

		/// <summary>
		/// Strings pass through unchanged. Integral types and decimal are written without a decimal
		/// point and with a trailing minus, so -42 becomes "42-". Float and double switch to
		/// exponent form; any other type throws InvalidCastException.
		/// </summary>
		private static string ConvertToSapNumber(object value)
		{
			if (value == null || value == System.DBNull.Value)
				return null;
			System.Type t = value.GetType();
			if(t == typeof(string))
			{
				return value.ToString();
			}
			else if (t == typeof(byte) || t == typeof(short) || t == typeof(int) || t == typeof(long) || t == typeof(decimal))
			{
				return string.Format("{0:0;0-}", value);
			}
			else if(t == typeof(float) || t == typeof(double))
			{
				return ConvertToSapFloat(System.Convert.ToDouble(value));
			}
			throw new System.InvalidCastException("The value with the Type '" + value.ToString() + "' cannot be converted to a number");
		}

		/// <summary>
		/// Digits only, for example 5 March 2023 becomes "20230305".
		/// </summary>
		private static string ConvertToSapDate(System.DateTime value)
		{
			return value.ToString("yyyyMMdd");
		}

		private static string ConvertToSapTime(System.DateTime value)
		{
			return value.ToString("HHmmss");
		}

		/// <summary>
		/// Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} becomes "0AFF"; Hex2Bin
		/// reverses this.
		/// </summary>
		private static string ConvertToSapBinary(byte[] value)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
			foreach (byte b in value)
			{
				sb.Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
		/// <summary>
		/// https://help.sap.com/saphelp_nw73/helpdata/en/06/9f9280485b11d1894e0000e8323c4f/frameset.htm
		/// </summary>
		private static string ConvertToSapFloat(double value)
		{
			// Keeps up to 17 significant digits in exponent form with an invariant decimal point,
			// so 1234.5 becomes "1.2345e+3".
			const string DoubleFormat = "0.################e+0";
			return value.ToString(DoubleFormat, CultureInfo.InvariantCulture.NumberFormat);
		}
		#region C# <- SAP-API

		public static object CreateForNornenia(string sapValue, string sapTypeName)
		{
			SapType type = GetType(sapTypeName);
			return CreateForNornenia(sapValue, type);
		}

		/// <summary>
		/// Null or empty text, and the all-zero date, time and datetime forms, become DBNull.
		/// STRING text is returned unchanged.
		/// </summary>
		public static object CreateForNornenia(string sapValue, SapType type)
		{
			if (string.IsNullOrEmpty(sapValue))
				return System.DBNull.Value;

			switch (type)
			{
				case SapType.Binary:
					return Hex2Bin(sapValue);
				case SapType.Date:
					if(sapValue == "00000000")
					{
						return System.DBNull.Value;
					}
					return System.DateTime.ParseExact(sapValue, "yyyyMMdd", null);
				case SapType.Time:
					if(sapValue == "000000")
					{
						return System.DBNull.Value;
					}
					return System.DateTime.ParseExact(sapValue, "HHmmss", null);
				case SapType.DateTime:
					if(sapValue == "00000000000000")
					{
						return System.DBNull.Value;
					}
					return System.DateTime.ParseExact(sapValue, "yyyyMMddHHmmss", null);
				case SapType.Float:
					// Trailing signs are accepted here and, through NumberStyles.Number, for
					// decimals too, so the "42-" written by ConvertToSapNumber parses back to -42.
					return System.Double.Parse(sapValue, NumberStyles.Float | NumberStyles.AllowTrailingSign, NumberFormatInfo.InvariantInfo);
				case SapType.Number:
					return System.Decimal.Parse(sapValue, NumberStyles.Number, NumberFormatInfo.InvariantInfo);
				default:
					return sapValue;
			}
		}

		private static DescValue FindByName(List<DescValue> values, string name)
		{
			for(int i = 0; i < values.Count; i++)
			{
				if(values[i].Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
				{
					return values[i];
				}
			}
			return null;
		}

		private static bool FindValue(List<NameValueType> values, string value)
		{
			foreach(NameValueType nvt in values)
			{
				if (System.String.Equals(nvt.Value, value, StringComparison.InvariantCulture)) 
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Groups fields by name in first-seen order. A repeated value under the same name is
		/// dropped, except for FLOAT fields and for NUMBER fields not named "GJAHR", so two NUMBER
		/// entries of "10" both reach SumNameValueType and give 20, while two STRING entries of "A"
		/// keep only one.
		/// </summary>
		private static Dictionary<string, List<NameValueType>> JoinValues(List<NameValueType> list)
		{
			Dictionary<string, List<NameValueType>> dic = new Dictionary<string, List<NameValueType>>();
			foreach(NameValueType nvt in list)
			{
				List<NameValueType> nvts = null;
				if(dic.TryGetValue(nvt.Name, out nvts))
				{
					if(FindValue(nvts, nvt.Value) == false || SapTypes.IsFloat(nvt.Type) || (SapTypes.IsNumber(nvt.Type) && nvt.Name != "GJAHR"))
					{
						nvts.Add(nvt);
					}
				}
				else
				{
					nvts = new List<NameValueType>();
					nvts.Add(nvt);
					dic.Add(nvt.Name, nvts);
				}
			}
			return dic;
		}

		/// <summary>
		/// Null or empty values are skipped without leaving an extra separator, so "A", "" and "B"
		/// joined with ";" give "A;B". If every value is empty, the result is an empty string.
		/// </summary>
		private static string JoinNameValueType(List<NameValueType> nvts, string separator)
		{
			StringBuilder sb = null;
			for (int i = 0; i < nvts.Count; i++)
			{
				if (!System.String.IsNullOrEmpty(nvts[i].Value))
				{
					if (sb == null)
					{
						sb = new StringBuilder();
					}
					else
					{
						sb.Append(separator);
					}
					sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}", nvts[i].Value);
				}
			}
			return sb == null ? string.Empty : sb.ToString();
		}

		/// <summary>
		/// Each element is converted with its own entry's SAP type, so entries within one group can
		/// carry different types.
		/// </summary>
		private static System.Array MakeArray(List<NameValueType> nvts, System.Type element)
		{
			System.Array array = System.Array.CreateInstance(element, nvts.Count);
			for(int i = 0; i < nvts.Count; i++)
			{
				object value = CreateForNornenia(nvts[i].Value, SapTypes.GetType(nvts[i].Type));

				array.SetValue(value, i);
			}
			return array;
		}

		/// <summary>
		/// Parses with en-US rules plus exponents and trailing signs. A failed TryParse leaves
		/// value at 0, so unparseable text adds nothing; "10" and "2.5-" give 7.5.
		/// </summary>
		private static decimal SumNameValueType(List<NameValueType> nvts)
		{
			decimal result = 0M;
			decimal value = 0M;
			NumberStyles numberStyle = NumberStyles.Number | NumberStyles.AllowExponent;
			CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
			for (int i = 0; i < nvts.Count; i++)
			{
				decimal.TryParse(nvts[i].Value, numberStyle, culture, out value);
				result += value;
			}
			return result;
		}

		/// <summary>
		/// Condenses the raw fields, groups them by name, and maps each group onto the target
		/// description looked up by SAP name; a name missing from norneniaVals throws KeyNotFound.
		/// </summary>
		public static List<DescValue> CreateForNornenia(List<NameValueType> props, IDictionary<string, IDescValue> norneniaVals, string separator)
		{
			// Reassigning props through ref only changes this local; the caller's list is still
			// sorted in place by Condense.
			Condense(ref props);
			List<DescValue> norneniaProps = new List<DescValue>(props.Count);
			Dictionary<string, List<NameValueType>> values = JoinValues(props);
			foreach (List<NameValueType> nvts in values.Values)
			{
				// With a single value, non-string targets are converted by the field's SAP type,
				// while string targets keep the raw SAP text, for example a DATE stays "yyyyMMdd".
				if (nvts.Count == 1)
				{
					DescValue norneniaValue = new DescValue(norneniaVals[nvts[0].Name].Name, norneniaVals[nvts[0].Name].Type);
					if (norneniaValue.Type != typeof(string))
					{
						norneniaValue.Value = CreateForNornenia(nvts[0].Value, SapTypes.GetType(nvts[0].Type));
					}
					else
					{
						norneniaValue.Value = nvts[0].Value;
					}
					norneniaProps.Add(norneniaValue);
				}
				else if (nvts.Count > 0)
				{
					System.Type type = norneniaVals[nvts[0].Name].Type;
					// With several values, an array target receives each value converted
					// separately.
					if (type.IsArray)
					{
						DescValue norneniaValue = new DescValue(norneniaVals[nvts[0].Name].Name, type);
						norneniaValue.Value = MakeArray(nvts, type.GetElementType());
						norneniaProps.Add(norneniaValue);
					}
					else if(type == typeof(decimal) || type == typeof(float) || type == typeof(int))
					{
						DescValue norneniaValue = new DescValue(norneniaVals[nvts[0].Name].Name, type);
						norneniaValue.Value = SumNameValueType(nvts);
						norneniaProps.Add(norneniaValue);
					}
					else
					{
						// Every other target type is replaced by string and receives the values
						// joined with separator.
						DescValue norneniaValue = new DescValue(norneniaVals[nvts[0].Name].Name, typeof(string));
						norneniaValue.Value = JoinNameValueType(nvts, separator);
						norneniaProps.Add(norneniaValue);
					}
				}

			}
			return norneniaProps;
		}
		#endregion

		#region Helper
		/// <summary>
		/// Odd-length input throws ArgumentException, and a non-hex pair makes Convert.ToByte
		/// throw.
		/// </summary>
		private static byte[] Hex2Bin(string hex)
		{
			if (hex.Length % 2 != 0)
			{
				throw new System.ArgumentException();
			}
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
			}
			return bytes;
		}
		#endregion

		/// <summary>
		/// Null and DBNull become an empty string, and DateTime has no case, so it also yields an
		/// empty string. Binary values must already be byte arrays.
		/// </summary>
		public static string ConvertNorneniaToSap(object value, SapType sapType)
		{
			if (value == null || value == System.DBNull.Value)
				return "";
			switch(sapType)
			{
				case SapType.String: return value.ToString();
				case SapType.Number: return ConvertToSapNumber(value);
				case SapType.Float: return ConvertToSapFloat(System.Convert.ToDouble(value));
				case SapType.Date: return ConvertToSapDate(System.Convert.ToDateTime(value));
				case SapType.Time: return ConvertToSapTime(System.Convert.ToDateTime(value));
				case SapType.Binary: return ConvertToSapBinary((byte[])value);
			}
			return "";
		}

		/// <summary>
		/// Null values are added with a null value, and strings are added as given under any SAP
		/// type, so the caller must pass them in SAP format. Other values are formatted by type,
		/// and an unknown type name throws from GetType. A DATETIME is stored as a DATE entry and a
		/// TIME entry with the same name, which Condense merges back into one.
		/// </summary>
		public static void AddSapValue(ref List<NameValueType> userProps, string sapName, string sapType, object value)
		{
			if(value == null || value == DBNull.Value)
			{
				userProps.Add(new NameValueType(sapName, null, sapType));
			}
			else if(value.GetType() == typeof(string))
			{
				userProps.Add(new NameValueType(sapName, (string)value, sapType));
			}
			else
			{
				SapType type = SapTypes.GetType(sapType);
				switch(type)
				{
					case SapType.Number:
						userProps.Add(new NameValueType(sapName, ConvertToSapNumber(value), sapType));
						break;
					case SapType.String:
						userProps.Add(new NameValueType(sapName, value.ToString(), sapType));
						break;
					case SapType.DateTime:
						userProps.Add(new NameValueType(sapName, ConvertToSapDate(System.Convert.ToDateTime(value)), SapTypes.SapDate));
						userProps.Add(new NameValueType(sapName, ConvertToSapTime(System.Convert.ToDateTime(value)), SapTypes.SapTime));
						break;
					case SapType.Binary:
						userProps.Add(new NameValueType(sapName, ConvertToSapBinary((byte[])value), SapTypes.SapBinary));
						break;
					case SapType.Float:
						userProps.Add(new NameValueType(sapName, ConvertToSapFloat(System.Convert.ToDouble(value)), SapTypes.SapFloat));
						break;
					case SapType.Time:
						userProps.Add(new NameValueType(sapName, ConvertToSapTime(System.Convert.ToDateTime(value)), SapTypes.SapTime));
						break;
					case SapType.Date:
						userProps.Add(new NameValueType(sapName, ConvertToSapDate(System.Convert.ToDateTime(value)), SapTypes.SapDate));
						break;
				}
			}
		}

		/// <summary>
		/// One piece of a field split across "+n+name" entries. Order holds n and Name holds the
		/// field name without the prefix.
		/// </summary>
		private class BigNameValueType
		{
			public string Name;
			public string Value;
			public string Type;
			public int Order;
		}
	}
}
