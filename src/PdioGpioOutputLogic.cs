/*
 * Output block that chooses an input/output pad by its user name. The chosen name is written two
 * ways to the logic row's PadUserName.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Super_Sequencer_Designer
{
    public class PdioGpioOutputLogic : OutputLogic
    {
        public PdioGpioOutputLogic()
        {
            comboBox.ItemsSource = RaldarenLogicControl.InputOutputPads;
            // Display and value both use the pad user name, so SelectedValue is the name string
            // itself, and that string is what the row stores.
            comboBox.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
            comboBox.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;
        }

        protected override void OnLogicRowChanged(object sender, RoutedEventArgs e)
        {
            base.OnLogicRowChanged(sender, e);
            // When the row is cleared, the binding is removed so the combo box stops writing into
            // the previous row. The method then returns without building new bindings.
            if (LogicRow == null) {
                BindingOperations.ClearBinding(comboBox, ComboBox.SelectedValueProperty);
                return;
            }

            // binding's obj always be 'ObservableDataRow'
            var dr = ObservableDataRow.GetOrCreate(LogicRow);

            comboBox.SetBinding(ComboBox.SelectedValueProperty,
                ClassStatic.CreateBinding(dr, () => LogicRow.PadUserName, false, BindingMode.TwoWay));
        }
    }
}
