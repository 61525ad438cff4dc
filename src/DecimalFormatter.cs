/*
 * Formats a number as text truncated to a fixed precision and followed by a unit, and parses such
 * text back to a double. Parsing keeps only the leading numeric characters, so a typed unit or
 * other trailing text is ignored.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace Super_Sequencer_Designer
{
    public class DecimalFormatter : ValueFormatter
    {
        private int m_precision;
        private string m_unit;
        public DecimalFormatter(int precision, string unit)
        {
            m_precision = precision;
            m_unit = unit;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return false;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Both conversions ignore culture and the destination type and go through the
            // formatted-string methods; a null value throws NullReferenceException.
            return FromFormattedString(value.ToString());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return GetFormattedString(value);
        }

        public override object FromFormattedString(string formattedString)
        {
            // Everything after the leading numeric run is dropped, so "12.5 ms" parses as 12.5. A
            // comma is read as the decimal separator, and the number is parsed with the invariant
            // culture.
            int len = formattedString.Length;
            string numericString = string.Empty;
            for (int i = 0; i < len; ++i)
            {
                if (!((formattedString[i] >= '0' && formattedString[i] <= '9') || formattedString[i] == '.' || formattedString[i] == ',' || formattedString[i] == '-'))
                    break;
                numericString += formattedString[i] == ',' ? '.' : formattedString[i];
            }
            formattedString = numericString;

            // Input with no leading numeric character, such as "V", leaves an empty string and
            // Double.Parse throws FormatException; "1,234.5" becomes "1.234.5" and also fails.
            return Double.Parse(formattedString, CultureInfo.InvariantCulture);
        }

        public override string GetFormattedString(object value)
        {
            double doubleValue;
            // TryParse here uses the current culture, while FromFormattedString uses the invariant
            // one; a parsed value such as 2.5 with unit "V" becomes the truncated number, a space,
            // then "V".
            if (value != null && Double.TryParse(value.ToString(), out doubleValue))
                return string.Format("{0} {1}", ClassStatic.ToTruncatedString(doubleValue, m_precision), m_unit);

            // Values that do not parse as a double come back as their plain text, without the
            // unit.
            return value.ToString();
        }

        public override object[] Options
        {
            get { return new object[] { }; }
        }

        public override bool Equals(ValueFormatter formatter)
        {
            // Options is always empty, so this checks only that the other formatter is a
            // DecimalFormatter.
            return formatter is DecimalFormatter && Options.SequenceEqual(formatter.Options);
        }

        public override int GetHashCode()
        {
            return (int)(m_precision ^ m_unit.GetHashCode());
        }
    }
}
