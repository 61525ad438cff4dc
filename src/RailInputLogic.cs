/*
 * Rail condition input laid out in two rows: a rail picker across the top, then "==" and a status
 * picker below. The constructor sets the item sources. InitContent builds the grid.
 * OnLogicRowChanged binds both pickers two ways to the logic row. The rail picker shows and stores
 * the rail name in RailName. The status picker stores an Adm1266LogicSfdStatus key in RailStatus
 * through an enum converter.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace Super_Sequencer_Designer
{
    public class RailInputLogic : InputLogic
    {
        protected Grid grid = new Grid();
        protected TextBlock tbEqual = new TextBlock();
        protected FlatComboBox cbInput = new FlatComboBox();
        protected FlatComboBox cbStatus = new FlatComboBox();

        /// <summary>
        /// Keys are enum values, and two of them are OR-combined flags. Picking "FAULT" stores Ov |
        /// Uv, and picking "WARNING" stores OvWarn | UvWarn. Every key must be distinct, because
        /// the Dictionary initializer throws on a duplicate when the type is first used.
        /// </summary>
        public static readonly Dictionary<Adm1266LogicSfdStatus, string> SfdStatuMaps = new Dictionary<Adm1266LogicSfdStatus, string>
        {
            {Adm1266LogicSfdStatus.Ov, "OV FAULT"},
            {Adm1266LogicSfdStatus.Uv, "UV FAULT"},
            {Adm1266LogicSfdStatus.OvWarn, "OV WARNING"},
            {Adm1266LogicSfdStatus.UvWarn, "UV WARNING"},
            {Adm1266LogicSfdStatus.Ov| Adm1266LogicSfdStatus.Uv, "FAULT"},
            {Adm1266LogicSfdStatus.OvWarn | Adm1266LogicSfdStatus.UvWarn, "WARNING"},
            {Adm1266LogicSfdStatus.Nv, "OK"},
        };



        public RailInputLogic()
        {
            cbInput.ItemsSource = ClassStatic.DbWrapper.Rails;
            cbInput.DisplayMemberPath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
            cbInput.SelectedValuePath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;

            // Each item is a KeyValuePair, so the "Key" path makes the enum the selected value and
            // "Value" shows the label.
            cbStatus.ItemsSource = SfdStatuMaps;
            cbStatus.SelectedValuePath = "Key";
            cbStatus.DisplayMemberPath = "Value";
        }

        protected override UIElement InitContent()
        {
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            // The first column is capped at 20 so the "==" stays narrow. The rail picker spans
            // both columns, and the status picker takes the rest of the second row.
            grid.ColumnDefinitions.Add(new ColumnDefinition { MaxWidth = 20 });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.Children.Add(cbInput);
            grid.Children.Add(tbEqual);
            grid.Children.Add(cbStatus);

            cbInput.SetValue(Grid.RowProperty, 0);
            cbInput.SetValue(Grid.ColumnSpanProperty, 2);
            cbInput.SetValue(Grid.ColumnProperty, 0);
            cbInput.SetValue(ControlExtension.ViewModeProperty, ControlViewMode.Edit);
            cbInput.DisplayMemberPath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
            cbInput.SelectedValuePath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;

            tbEqual.SetValue(Grid.RowProperty, 1);
            tbEqual.SetValue(Grid.ColumnProperty, 0);
            tbEqual.VerticalAlignment = VerticalAlignment.Center;
            tbEqual.Text = "==";

            cbStatus.SetValue(Grid.RowProperty, 1);
            cbStatus.SetValue(Grid.ColumnProperty, 1);
            cbStatus.SetValue(ControlExtension.ViewModeProperty, ControlViewMode.Edit);
            cbStatus.SelectedValuePath = "Key";
            cbStatus.DisplayMemberPath = "Value";

            return grid;
        }

        /// <summary>
        /// Overridden with an empty body, so clicking the inverter has no effect on a rail input.
        /// </summary>
        protected override void OnInverterClicked(object sender, System.EventArgs e) { }

        protected override void OnIsSelectedChanged(object sender, RoutedEventArgs e)
        {
            base.OnIsSelectedChanged(sender, e);
            // Highlighting changes the border background, not the combo box borders as output
            // blocks do.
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

            // With no row, only the rail selection binding is removed, and no new bindings are
            // made.
            if (LogicRow == null) {
                BindingOperations.ClearBinding(cbInput, ComboBox.SelectedValueProperty);
                return;
            }

            // binding's obj always be 'ObservableDataRow'
            var dr = ObservableDataRow.GetOrCreate(LogicRow);

            cbInput.SetBinding(ComboBox.SelectedValueProperty,
                ClassStatic.CreateBinding(dr, () => LogicRow.RailName, false, BindingMode.TwoWay));

            // The converter sits between RailStatus and the cbStatus keys so that SelectedValue
            // can match an Adm1266LogicSfdStatus key in SfdStatuMaps.
            var statusBinding = ClassStatic.CreateBinding(dr, () => LogicRow.RailStatus, false, BindingMode.TwoWay);
            statusBinding.Converter = new IntEnumConverter<Adm1266LogicSfdStatus>();
            cbStatus.SetBinding(ComboBox.SelectedValueProperty, statusBinding);
        }

    }
}
