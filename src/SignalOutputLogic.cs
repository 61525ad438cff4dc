/*
 * Output block that chooses a signal. The chosen signal's SUPPLYRAIL_NAME value is written two
 * ways into the logic row's RailName.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Super_Sequencer_Designer
{
    public class SignalOutputLogic : OutputLogic
    {
        public SignalOutputLogic()
        {
            comboBox.ItemsSource = ClassStatic.DbWrapper.Signals;
            // Display and value paths are the same property, so the stored value is the displayed
            // name.
            comboBox.DisplayMemberPath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
            comboBox.SelectedValuePath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
        }

        protected override void OnLogicRowChanged(object sender, RoutedEventArgs e)
        {
            base.OnLogicRowChanged(sender, e);
            // Clearing the binding when the row goes away stops edits from reaching the previous
            // row. The method returns before rebinding.
            if (LogicRow == null) {
                BindingOperations.ClearBinding(comboBox, ComboBox.SelectedValueProperty);
                return;
            }

            // binding's obj always be 'ObservableDataRow'
            var dr = ObservableDataRow.GetOrCreate(LogicRow);

            comboBox.SetBinding(ComboBox.SelectedValueProperty,
                ClassStatic.CreateBinding(dr, () => LogicRow.RailName, false, BindingMode.TwoWay));

        }
    }
}
