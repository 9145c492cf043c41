/*
 * Converts configuration text to an int and back. The two converters differ only in the fallback:
 * missing or empty text reads as 0 in one and as 1 in the other. When writing, the value becomes
 * text, and it becomes null when it matches a string-table entry, ignoring case.
 */
using Nornenia.Archive;
using Nornenia.Config;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
namespace Nornenia.Archive.Internal
{
    internal class IntOrZeroConverter : ConfigurationConverterBase
    {
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            var s = value == null ? null : value.ToString();
            // Because the comparison ignores case, any casing of the table entry is written as
            // null, which drops the value.
            return (string.Compare(s, StringTable.Get(1775), ignoreCase: true) == 0) ? (object)null : s;
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            var s = (string)value;
            // Null and empty text both read as 0. Other text goes through Convert.ToInt32, so "12"
            // gives 12 and non-numeric text throws a FormatException.
            return (string.IsNullOrEmpty(s)) ? 0 : Convert.ToInt32(s);
        }
    }

    internal class IntOrOneConverter : ConfigurationConverterBase
    {
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            var s = value == null ? null : value.ToString();
            return (string.Compare(s, StringTable.Get(1778), ignoreCase: true) == 0) ? (object)null : s;
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            var s = (string)value;
            // Same as the first converter, except that null or empty text reads as 1.
            return (string.IsNullOrEmpty(s)) ? 1 : Convert.ToInt32(s);
        }
    }
}
