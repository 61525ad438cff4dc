/*
 * Converts between a bit field's raw integer value and the text shown for it in a property grid,
 * handing the actual scaling to the ClassBitField it wraps. Incoming text has any unit suffix
 * stripped by FromFormattedString, is turned into a raw value by the bit field and is then
 * range-checked in ConvertFrom. Outgoing raw values become engineering-unit text in
 * GetFormattedString, optionally truncated, with the unit appended. Equals compares two formatters
 * by their options and by what they print at zero and at the maximum raw value.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace Super_Sequencer_Designer
{
    public class BitFieldValueFormatter : ValueFormatter
    {
        ClassBitField m_bitField;
        public BitFieldValueFormatter(ClassBitField bitField)
        {
            m_bitField = bitField;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The bit field's result is unboxed as int, so it must come back as a boxed int or
                // this throws InvalidCastException. Values outside MinBinaryValue..MaxBinaryValue
                // are rejected before the caller sees them.
                int rawValue = (int)FromFormattedString((string)value);
                if (rawValue < m_bitField.MinBinaryValue || rawValue > m_bitField.MaxBinaryValue)
                    throw new ArgumentOutOfRangeException();
                return rawValue;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            int intValue;
            // Any value whose text parses as an Int32 is formatted, so both an int and the string
            // "12" take this path; other values and other target types go to the base converter.
            if (destinationType == typeof(string) && value != null && Int32.TryParse(value.ToString(), out intValue))
                return GetFormattedString(intValue);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override int GetHashCode()
        {
            return m_bitField.GetHashCode();
        }

        public override object FromFormattedString(string formattedString)
        {
            if (!string.IsNullOrEmpty(m_bitField.Unit))//Strip out unit!
            {
                // Only the leading run of digits, '.', ',' and '-' is kept. For example "3.30 V"
                // becomes "3.30", while " 3.3" becomes empty.
                int len = formattedString.Length;
                string numericString = string.Empty;
                for (int i = 0; i < len; ++i)
                {
                    if (!((formattedString[i] >= '0' && formattedString[i] <= '9') || formattedString[i] == '.' || formattedString[i] == ',' || formattedString[i] == '-'))
                        break;
                    numericString += formattedString[i];
                }
                formattedString = numericString;
            }
            return m_bitField.GetBitFieldBinaryValue(formattedString);
        }

        public override string GetFormattedString(object value)
        {
            int intValue = (int)value;

            string result = m_bitField.GetBitFieldEuValue(intValue);

            if (!m_bitField.ValueOptions.Any() && !m_bitField.DevUiViewMapRow.IsBinaryToEUNull())
                result = ClassStatic.ToTruncatedString(Convert.ToDouble(result), 3);

            if (!string.IsNullOrEmpty(m_bitField.Unit))
                result = string.Format("{0} {1}", result, m_bitField.Unit);

            return result;
        }

        public override bool Equals(ValueFormatter formatter)
        {
            BitFieldValueFormatter expression = formatter as BitFieldValueFormatter;

            if (expression == null)
                return false;

            if (!Options.SequenceEqual(expression.Options))
                return false;

            int max_value = m_bitField.MaxBinaryValue;
            int expression_max_value = expression.m_bitField.MaxBinaryValue;

            if (max_value != expression_max_value)
                return false;

            // The bit fields themselves are not compared: two formatters count as equal when they
            // share options and maximum and print the same text at both ends of the range.
            if (!GetFormattedString(0).Equals(expression.GetFormattedString(0)))
                return false;

            if (!GetFormattedString(max_value).Equals(expression.GetFormattedString(expression_max_value)))
                return false;

            return true;
        }

        public override object[] Options
        {
            get 
            {
                // Each call builds a new array from the dictionary's values, in its enumeration
                // order.
                return m_bitField.ValueOptions.Values.Select(v => (object)v).ToArray();
            }
        }
    }
}
