/*
 * Turns text into an EID through EID's string constructor and an EID back into text through its
 * ToString. Any other source or target type falls through to the TypeConverter base, which throws
 * NotSupportedException for conversions it cannot do.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Nornenia.Archive
{
	/// <summary>
	/// Converts an <see cref="EID"/> to and from its text form.
	/// </summary>
	public class EIDConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string text)
				return new EID(text);
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// A string target with a non-EID value, null included, goes to the base instead.
			if (destinationType == typeof(string) && value is EID eid)
				return eid.ToString();
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
