/*
 * Value formatters are type converters that turn stored values into display strings and back,
 * while the percent variant shows a fraction scaled by 100 and undoes the scaling when parsing.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace Super_Sequencer_Designer
{
    // Superclass definition
    public abstract class ValueFormatter : TypeConverter
    {
        /// <summary>
        /// A fixed list of choices is offered only when Options holds at least one entry.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return Options != null && Options.Length > 0;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(Options);
        }

        public abstract string GetFormattedString(object value);
        public abstract object FromFormattedString(string formattedString);
        public abstract bool Equals(ValueFormatter formatter);

        public abstract object[] Options { get; }

        /// <summary>
        /// Untyped equality goes to the subclass's typed Equals, which receives null for a
        /// non-formatter.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as ValueFormatter);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }


    public class PercentDecimalFormatter : DecimalFormatter
    {
        public PercentDecimalFormatter(int precision, string unit) : base(precision, unit) { }

        /// <summary>
        /// The formatted string is returned whatever destinationType or culture is requested.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            return GetFormattedString(value);
        }

        public override object FromFormattedString(string formattedString)
        {
            // If the base parses "25" as 25, the stored value becomes 0.25; the cast needs the
            // base to return a boxed double.
            return (double)base.FromFormattedString(formattedString) / 100.0;
        }

        public override string GetFormattedString(object value)
        {
            // The stored fraction is scaled up, so 0.25 reaches the base formatter as 25.
            double d = double.Parse(value.ToString()) * 100;
            return base.GetFormattedString(d);
        }

        public override bool Equals(ValueFormatter formatter)
        {
            // Equality also needs Options to match element by element.
            return formatter is PercentDecimalFormatter && Options.SequenceEqual(formatter.Options);
        }
    }

}
