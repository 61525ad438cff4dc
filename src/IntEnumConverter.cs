using System;
using System.Globalization;
using System.Windows.Data;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Two-way converter between an int column and the enum that keys a combo box, so the combo's
    /// SelectedValue can be bound straight to the row.
    /// </summary>
    public class IntEnumConverter<TEnum> : IValueConverter where TEnum : struct
    {
        /// <summary>
        /// An int that is not a named member still converts, and then matches no combo entry.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DBNull.Value)
                return null;

            return Enum.ToObject(typeof(TEnum), value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            return System.Convert.ToInt32(value);
        }
    }
}
