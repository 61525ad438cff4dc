/*
 * Base for output blocks whose whole content is one FlatComboBox in edit mode, padded 7 units from
 * the left. Subclasses fill the combo box's items and bind its selected value to a logic row. The
 * selection and connection handlers each overwrite the combo box border, so whichever state
 * changed last decides its colour. When a state turns off, the border goes back to the brush the
 * combo box had at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Super_Sequencer_Designer
{
    public abstract class OutputLogic : RaldarenLogicControl
    {
        /// <summary>
        /// Read in the constructor before any handler runs, so it holds the combo box's own default
        /// border and not a highlight colour.
        /// </summary>
        readonly Brush ComboBoxBorderNormalBrush;
        protected FlatComboBox comboBox = new FlatComboBox();

        public OutputLogic()
        {
            ComboBoxBorderNormalBrush = comboBox.ComboBoxBorderBrush;

            Padding = new Thickness(7, 0, 0, 0);

            comboBox.SetValue(Grid.ColumnProperty, 0);
            comboBox.SetValue(ControlExtension.ViewModeProperty, ControlViewMode.Edit);
            Content = comboBox;
        }

        public override bool HitTestSelectable(Point point)
        {
            return true;
        }

        protected override void OnIsSelectedChanged(object sender, RoutedEventArgs e)
        {
            base.OnIsSelectedChanged(sender, e);
            comboBox.ComboBoxBorderBrush = IsSelected ? SelectedBrush : ComboBoxBorderNormalBrush;
        }

        protected override void OnIsConnectingToChanged(object sender, RoutedEventArgs e)
        {
            base.OnIsConnectingToChanged(sender, e);
            comboBox.ComboBoxBorderBrush = IsConnectingTo ? ConnectingToBrush : ComboBoxBorderNormalBrush;
        }

        /// <summary>
        /// The outgoing connection point is a fixed offset inside the control and does not follow
        /// the control's actual size.
        /// </summary>
        public override Point OutputPoint { get { return new Point(88.5, 26); } }
    }
}
