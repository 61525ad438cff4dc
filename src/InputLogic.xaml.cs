/*
 * Input blocks for the logic editor: a bordered box holding editor controls, with an inverter
 * strip kept free on the right through padding. The abstract base builds the border in its
 * constructor, asks the subclass for the inner content, swallows the first mouse press after a
 * selection change and fixes the output point. The PDIO/GPIO subclass offers a pad picker and a
 * High/Low picker. Whenever its logic row is set, it binds both pickers two-way to that row's pad
 * name and status.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Super_Sequencer_Designer
{
    public abstract class InputLogic : RaldarenLogicControl
    {
        protected Border border = new Border();
        /// <summary>
        /// Counts mouse presses since construction or since the last selection change. Only the
        /// first of them is marked handled.
        /// </summary>
        private int clickTimes = 0;

        protected InputLogic()
        {
            Padding = new Thickness(0, 0, RaldarenLogicControl.InverterSize, 0);
            border.BorderThickness = new Thickness(1);
            border.BorderBrush = Brushes.Gray;
            border.Padding = new Thickness(3);
            border.Background = RaldarenLogicControl.NormalBrush;
            // InitContent runs here, before any subclass constructor body. Subclass state it needs
            // must therefore come from field initializers, which C# runs before the base
            // constructor.
            border.Child = InitContent();
            Content = border;
        }

        protected abstract UIElement InitContent();

        public override bool HitTestSelectable(Point point)
        {
            // Leaves out the right strip of InverterSize width kept free by the padding, so points
            // over the inverter area return false.
            return point.X > 0 && point.X < (DesiredSize.Width - RaldarenLogicControl.InverterSize) && point.Y > 0 && point.Y <= DesiredSize.Height;
        }

		protected override void OnIsSelectedChanged (object sender, RoutedEventArgs e)
		{
            base.OnIsSelectedChanged(sender, e);
			clickTimes = 0;
		}

		protected override void OnPreviewMouseDown (System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown (e);
            clickTimes++;
            if (clickTimes == 1)
            {
                // Marking the tunnelling preview event handled keeps the first press from reaching
                // the child combo boxes. Later presses pass through.
                e.Handled = true;
            }
        }

        public override System.Windows.Point OutputPoint
        {
            get
            {
                // Y is fixed at 26, half of BaseHeight (52), instead of being derived from the
                // row's subtree.
                return new Point(DesiredSize.Width - InverterSize / 2.0, 26);
            }
        }
    }

    public class PdioGpioInputLogic : InputLogic
    {
        protected Grid grid = new Grid();
        protected TextBlock tbEqual = new TextBlock();
        protected FlatComboBox cbInput = new FlatComboBox();
        protected FlatComboBox cbStatus = new FlatComboBox();
        public PdioGpioInputLogic()
        {
            // InputOutputPads is read only once, here, so this control keeps whichever table
            // existed when it was built.
            cbInput.ItemsSource = RaldarenLogicControl.InputOutputPads;
            cbInput.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
            cbInput.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;
            cbStatus.ItemsSource = DigitalStatusMaps;
        }

        protected override UIElement InitContent()
        {
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition() { MaxWidth = 20 });
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            grid.Children.Add(cbInput);
            grid.Children.Add(tbEqual);
            grid.Children.Add(cbStatus);

            cbInput.SetValue(Grid.RowProperty, 0);
            cbInput.SetValue(Grid.ColumnSpanProperty, 2);
            cbInput.SetValue(Grid.ColumnProperty, 0);

            cbInput.SetValue(ControlExtension.ViewModeProperty, ControlViewMode.Edit);

            cbInput.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
            cbInput.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;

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

        public static readonly Dictionary<Adm1266DigitalPadStatus, string> DigitalStatusMaps = new Dictionary<Adm1266DigitalPadStatus, string>() { { Adm1266DigitalPadStatus.High, "High" }, { Adm1266DigitalPadStatus.Low, "Low" } };

        protected override void OnIsSelectedChanged(object sender, RoutedEventArgs e)
        {
            base.OnIsSelectedChanged(sender, e);
            // Here the highlight goes on the box background, on top of the FillBrush update the
            // base makes.
            border.Background = IsSelected ? RaldarenLogicControl.SelectedBrush : RaldarenLogicControl.NormalBrush;
        }

		protected override void OnIsConnectingToChanged(object sender, RoutedEventArgs e)
		{
			base.OnIsConnectingToChanged(sender, e);
			border.Background = IsConnectingTo ? RaldarenLogicControl.ConnectingToBrush : RaldarenLogicControl.NormalBrush;
		}

        protected override void OnLogicRowChanged(object sender, RoutedEventArgs e)
        {
            base.OnLogicRowChanged(sender, e);
            if (LogicRow == null)
            {
                BindingOperations.ClearBinding(cbInput, FlatComboBox.SelectedValueProperty);
                return;
            }

            // Both bindings go through the row's observable wrapper. The status column is an int,
            // so the converter maps it to the enum keys that DigitalStatusMaps exposes through
            // SelectedValuePath "Key".
            var r = ObservableDataRow.GetOrCreate(LogicRow);
            cbInput.SetBinding(FlatComboBox.SelectedValueProperty, ClassStatic.CreateBinding<string>(r, () => LogicRow.PadUserName, mode: System.Windows.Data.BindingMode.TwoWay));
            var binding = ClassStatic.CreateBinding<int>(r, () => LogicRow.PdioStatus, mode: System.Windows.Data.BindingMode.TwoWay);
            binding.Converter = new IntEnumConverter<Adm1266DigitalPadStatus>();
            cbStatus.SetBinding(FlatComboBox.SelectedValueProperty, binding);
        }
    }
}
