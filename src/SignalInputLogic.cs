/*
 * Digital signal condition input with the same two-row layout as the rail input: a signal picker
 * on top, then "==" and a High/Low picker. The signal picker stores the SUPPLYRAIL_NAME value of
 * the chosen signal into the row's RailName. The status picker stores an Adm1266DigitalPadStatus
 * into PdioStatus through an enum converter. Both bindings are made two ways when the logic row
 * changes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Super_Sequencer_Designer
{
    public class SignalInputLogic : InputLogic
	{
        protected Grid grid = new Grid();
        protected TextBlock tbEqual = new TextBlock();

        protected FlatComboBox cbInput = new FlatComboBox();
        protected FlatComboBox cbStatus = new FlatComboBox();

        /// <summary>
        /// Only two choices, so the status picker offers High and Low only.
        /// </summary>
        public static readonly Dictionary<Adm1266DigitalPadStatus, string> DigitalStatusMaps = new Dictionary<Adm1266DigitalPadStatus, string>
        {
            {Adm1266DigitalPadStatus.High, "High" },
            {Adm1266DigitalPadStatus.Low, "Low" },
        };

        public SignalInputLogic()
        {
            cbInput.ItemsSource = ClassStatic.DbWrapper.Signals;
            // Signals are shown and stored by the SUPPLYRAIL_NAME property, which is the same
            // property rail items use.
            cbInput.DisplayMemberPath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
            cbInput.SelectedValuePath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;

            // Only the source is set here. The Key and Value paths that make the enum the selected
            // value and the text the label are set in InitContent.
            cbStatus.ItemsSource = DigitalStatusMaps;
        }

        protected override UIElement InitContent()
        {
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            // Same grid as the rail input: a 20-wide first column for "==", with the signal picker
            // spanning both columns in the top row.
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

            // With no row, only the signal selection binding is removed, and the method returns
            // before binding anything new.
            if (LogicRow == null) {
                BindingOperations.ClearBinding(cbInput, ComboBox.SelectedValueProperty);
                return;
            }

            // binding's obj always be 'ObservableDataRow'
            var dr = ObservableDataRow.GetOrCreate(LogicRow);

            cbInput.SetBinding(ComboBox.SelectedValueProperty,
                ClassStatic.CreateBinding(dr, () => LogicRow.RailName, false, BindingMode.TwoWay));

            // The converter lets PdioStatus match the Adm1266DigitalPadStatus keys of
            // DigitalStatusMaps.
            var statusBinding = ClassStatic.CreateBinding(dr, () => LogicRow.PdioStatus, false, BindingMode.TwoWay);
            statusBinding.Converter = new IntEnumConverter<Adm1266DigitalPadStatus>();
            cbStatus.SetBinding(ComboBox.SelectedValueProperty, statusBinding);
        }

    }
}
