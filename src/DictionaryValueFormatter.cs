/*
 * Maps a fixed set of stored values to display strings: the keys are the stored values offered as
 * Options, and the dictionary values are the text shown. Conversion in either direction is a
 * lookup, and anything outside the map raises ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace Super_Sequencer_Designer
{
    public class DictionaryValueFormatter : ValueFormatter
    {
        private Dictionary<object, string> m_pairs;
        public DictionaryValueFormatter(Dictionary<object, string> pairs)
        {
            m_pairs = pairs;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return false;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string))
                throw new ArgumentException();

            string stringValue = (string)value;
            // Checking the values first rejects unknown text with ArgumentException before the
            // reverse search runs.
            if (m_pairs.Values.Contains(stringValue))
                return FromFormattedString(stringValue);
           
            throw new ArgumentException();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return GetFormattedString(value);
        }

        public override object FromFormattedString(string formattedString)
        {
            // The reverse lookup is a linear scan; if two keys share a display string, the first
            // in dictionary enumeration order wins.
            foreach (KeyValuePair<object, string> pair in m_pairs)
            {
                if (pair.Value == formattedString)
                    return pair.Key;
            }
            throw new ArgumentException();
        }

        public override string GetFormattedString(object value)
        {
            string stringValue;
            // A null key makes TryGetValue throw ArgumentNullException instead of the
            // ArgumentException below.
            if (!m_pairs.TryGetValue(value, out stringValue))
                throw new ArgumentException();
            return stringValue;
        }

        public override object[] Options
        {
            get { return m_pairs.Keys.ToArray(); }
        }

        public override bool Equals(ValueFormatter formatter)
        {
            DictionaryValueFormatter expression = formatter as DictionaryValueFormatter;

            // Pairs are compared in enumeration order with KeyValuePair's default equality, so the
            // same entries enumerated in a different order compare unequal.
            return expression != null && m_pairs.SequenceEqual(expression.m_pairs);
        }

        public override int GetHashCode()
        {
            // The hash is the dictionary's reference hash.
            return m_pairs.GetHashCode();
        }

    }
}
