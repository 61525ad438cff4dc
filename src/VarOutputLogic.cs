/*
 * Output block that chooses a variable pad from VarPads. The chosen pad user name is written two
 * ways into the logic row's PadUserName.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Super_Sequencer_Designer
{
    public class VarOutputLogic : OutputLogic
    {
        
        public VarOutputLogic()
        {
            comboBox.ItemsSource = ClassStatic.DbWrapper.VarPads;
            comboBox.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
            // Display and value use the same property, so the stored value is the name shown.
            comboBox.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;
        }

        protected override void OnLogicRowChanged(object sender, RoutedEventArgs e)
        {
            base.OnLogicRowChanged(sender, e);
            // A cleared row removes the binding so the picker stops editing the old row. The
            // method returns before rebinding.
            if (LogicRow == null)
            {
                BindingOperations.ClearBinding(comboBox, ComboBox.SelectedValueProperty);
                return;
            }

            var dr = ObservableDataRow.GetOrCreate(LogicRow);
            comboBox.SetBinding(ComboBox.SelectedValueProperty,
                ClassStatic.CreateBinding(dr, () => LogicRow.PadUserName, false, BindingMode.TwoWay));
        }
    }
}
