using System;
using System.Globalization;
using System.Windows.Data;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// A value converter made of delegates. Each delegate gets the value, the target type and the
    /// converter parameter.
    /// </summary>
    public class LambdaConverter : IValueConverter
    {
        private Func<object, Type, object, object> m_convert;
        private Func<object, Type, object, object> m_convertBack;

        /// <summary>
        /// Without convertBack the converter works one way only, and ConvertBack throws.
        /// </summary>
        public LambdaConverter(Func<object, Type, object, object> convert, Func<object, Type, object, object> convertBack = null)
        {
            m_convert = convert;
            m_convertBack = convertBack;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return m_convert(value, targetType, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (m_convertBack == null)
                throw new NotSupportedException();

            return m_convertBack(value, targetType, parameter);
        }
    }
}
