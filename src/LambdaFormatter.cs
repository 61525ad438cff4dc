/*
 * Adapts a pair of delegates into a ValueFormatter: one turns a value into display text and the
 * other turns text back into a value. Either delegate may be null, and the CanConvert checks
 * report which direction is available.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Super_Sequencer_Designer
{
    public class LambdaFormatter : ValueFormatter
    {
        private Func<object, string> displayString;
        private Func<string, object> value;

        public LambdaFormatter(Func<object, string> displayString, Func<string, object> value)
        {
            this.displayString = displayString;
            this.value = value;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // The answer depends only on whether the parse delegate exists, not on sourceType.
            return value != null;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return displayString != null;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Any value's text is passed to the parse delegate; a null value throws
            // NullReferenceException.
            return FromFormattedString(value.ToString());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // destinationType is ignored; the display delegate's string is always returned.
            return GetFormattedString(value);
        }

        public override string GetFormattedString(object value)
        {
            return displayString(value);
        }

        public override object FromFormattedString(string formattedString)
        {
            return value(formattedString);
        }

        public override bool Equals(ValueFormatter formatter)
        {
            return this == formatter;
        }

        public override object[] Options
        {
            // No fixed choices are offered, so Options is empty.
            get { return new object[] { }; }
        }

        public override int GetHashCode()
        {
            // Either delegate may be null; a missing delegate contributes zero.
            return (displayString != null ? displayString.GetHashCode() : 0) ^ (value != null ? value.GetHashCode() : 0);
        }
    }
}
