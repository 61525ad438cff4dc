/*
 * Restricts a property to a list of allowed values, given either as a fixed array or as a
 * ValueExpression that is read again on every access to Options. Values pass through unchanged:
 * conversion only checks membership, and the display text is the value itself.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace Super_Sequencer_Designer
{
    public class ListValueFormatter : ValueFormatter
    {
        private object[] options;
        private ValueExpression optionsExpression;
        public ListValueFormatter(object[] options)
        {
            this.options = options;
        }

        public ListValueFormatter(ValueExpression expression)
        {
            this.optionsExpression = expression;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return false;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Membership uses object equality, so a string matches an equal string option;
            // anything not in the list throws ArgumentException.
            if (!Options.Contains(value))
                throw new ArgumentException();

            return value;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The value is returned as is, whatever destinationType asks for.
            return value;
        }
        public override object FromFormattedString(string formattedString)
        {
            return formattedString;
        }

        public override string GetFormattedString(object value)
        {
            // The cast needs a string or null; options of other types throw InvalidCastException.
            return (string)value;
        }

        public override object[] Options
        {
            get 
            {
                // An expression whose value is not an object[] yields null here.
                if (optionsExpression != null)
                    return optionsExpression.Value as object[];

                return options;
            }
        }

        public override bool Equals(ValueFormatter formatter)
        {
            // Two list formatters are equal when their current options match element by element,
            // whichever source supplies them.
            return formatter is ListValueFormatter && Options.SequenceEqual(formatter.Options);
        }

        public override int GetHashCode()
        {
            if (optionsExpression != null)
                return optionsExpression.GetHashCode();

            return options.GetHashCode();
        }
    }
}
