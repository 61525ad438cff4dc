using System;
using System.Globalization;
using System.Windows.Data;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Turns an action list item (an ObservableDataRow over an Adm1266ActionRow) into the view that
    /// shows it: a GroupActionDesigner for a Group action, a DesignerBase for any other action.
    /// </summary>
    public class DesignerBaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as ObservableDataRow;
            if (item == null)
                return null;

            var actionRow = item.DataRow as DataSetPrj.Adm1266ActionRow;
            DesignerBase designer = actionRow != null && actionRow.ActionUIType == Adm1266ActionUIType.Group
                ? new GroupActionDesigner()
                : new DesignerBase();
            // Both designers read their row from DataContext.
            designer.DataContext = item;
            return designer;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
