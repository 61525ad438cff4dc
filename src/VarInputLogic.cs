/*
 * Variable comparison input: a variable pad picker on top, then an operator picker and an integer
 * limited to 0 to 255. It has no constructor, so every list and setting is applied in InitContent.
 * OnLogicRowChanged binds the pad name to PadUserName, the operator to Operator through an enum
 * converter, and the number text to Value. All three bindings are two-way.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Super_Sequencer_Designer
{
    public class VarInputLogic : InputLogic
    {
        /// <summary>
        /// Each key is the operation stored in the row, and each value is the symbol shown. Picking
        /// "&gt;" stores Greater.
        /// </summary>
        public static readonly Dictionary<Adm1266VarRuleOperation, string> s_varOperations = new Dictionary<Adm1266VarRuleOperation, string>
        {
            {Adm1266VarRuleOperation.Equal, "=="},
            {Adm1266VarRuleOperation.Greater, ">"},
            {Adm1266VarRuleOperation.Less, "<"},
        };

        /// <summary>
        /// Unlike the rail and signal inputs, these fields are private, so subclasses cannot reach
        /// the parts.
        /// </summary>
        Grid grid = new Grid();

        FlatComboBox cbInput = new FlatComboBox();

        FlatComboBox cbOperator = new FlatComboBox();

        NumberTextBox numValue = new NumberTextBox();

        protected override UIElement InitContent()
        {
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { MaxWidth = 20 });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.Children.Add(cbInput);
            grid.Children.Add(cbOperator);
            grid.Children.Add(numValue);

            cbInput.SetValue(Grid.RowProperty, 0);
            cbInput.SetValue(Grid.ColumnSpanProperty, 2);
            cbInput.SetValue(Grid.ColumnProperty, 0);
            cbInput.SetValue(ControlExtension.ViewModeProperty, ControlViewMode.Edit);
            // The pad list is attached here rather than at construction, so the picker has no
            // items until InitContent has run.
            cbInput.ItemsSource = ClassStatic.DbWrapper.VarPads;
            cbInput.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
            cbInput.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;

            cbOperator.SetValue(Grid.RowProperty, 1);
            cbOperator.SetValue(Grid.ColumnProperty, 0);
            cbOperator.VerticalContentAlignment = VerticalAlignment.Center;
            // The text is set before the items. Once a row is bound, the selected value comes from
            // the Operator binding.
            cbOperator.Text = "==";
            cbOperator.ItemsSource = s_varOperations;
            cbOperator.SelectedValuePath = "Key";
            cbOperator.DisplayMemberPath = "Value";

            numValue.SetValue(Grid.RowProperty, 1);
            numValue.SetValue(Grid.ColumnProperty, 1);
            numValue.HorizontalContentAlignment = HorizontalAlignment.Center;
            ControlExtension.SetViewMode(numValue, ControlViewMode.Edit);
            // Integers only, limited to the byte range 0 to 255.
            numValue.IntOnly = true;
            numValue.MinValue = byte.MinValue;
            numValue.MaxValue = byte.MaxValue;
            return grid;
        }

        protected override void OnIsSelectedChanged(object sender, RoutedEventArgs e)
        {
            base.OnIsSelectedChanged(sender, e);
            border.Background = IsSelected ? SelectedBrush : NormalBrush;
        }

        protected override void OnIsConnectingToChanged(object sender, RoutedEventArgs e)
        {
            base.OnIsConnectingToChanged(sender, e);
            border.Background = IsConnectingTo ? ConnectingToBrush : NormalBrush;
        }

        protected override void OnLogicRowChanged(object sender, RoutedEventArgs e)
        {
            base.OnLogicRowChanged(sender, e);

            // Only the pad selection binding is removed when the row is cleared. Nothing new is
            // bound.
            if (LogicRow == null) {
                BindingOperations.ClearBinding(cbInput, ComboBox.SelectedValueProperty);
                return;
            }

            // binding's obj always be 'ObservableDataRow'
            var dr = ObservableDataRow.GetOrCreate(LogicRow);

            cbInput.SetBinding(ComboBox.SelectedValueProperty,
                ClassStatic.CreateBinding(dr, () => LogicRow.PadUserName, false, BindingMode.TwoWay));

            var operatorBinding = ClassStatic.CreateBinding(dr, () => LogicRow.Operator, false, BindingMode.TwoWay);
            // The converter lets Operator match the Adm1266VarRuleOperation keys of
            // s_varOperations.
            operatorBinding.Converter = new IntEnumConverter<Adm1266VarRuleOperation>();
            cbOperator.SetBinding(ComboBox.SelectedValueProperty, operatorBinding);

            // The number is bound through its Text property with no converter, two ways, to the
            // row's Value.
            numValue.SetBinding(NumberTextBox.TextProperty,
                ClassStatic.CreateBinding(dr, () => LogicRow.Value, false, BindingMode.TwoWay));
        }
    }
}
