using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Draws one signal rail: a line and pin into a body box with the signal name. In setup view a
    /// picker below the line chooses the signal's pad (ENABLE_PAD, from the PDO and GPIO pads); in
    /// the status views an indicator before the body shows that pad's digital level.
    /// </summary>
    public class RaldarenSignalControl : RaldarenRailControl
    {
        private bool disposed;

        private Canvas canvas = new Canvas();
        private Border bodyBorder;
        private Line connectEndLine = new Line();
        private Rectangle connectEndPin;
        private Rectangle connectStartPin;
        private Line connectStartLine = new Line();
        private FlatComboBox cbPad = new FlatComboBox();
        private RaldarenPadStatusIndicatorControl indicator =
            new RaldarenPadStatusIndicatorControl(false, false, false, false, false, false, true, true, null);

        public RaldarenSignalControl()
        {
            bodyBorder = CreateBodyBorder();
            bodyBorder.Child = CreateRailNameTextBlock();

            connectEndLine.Stroke = Brushes.Orange;
            connectEndLine.StrokeThickness = 1;
            connectStartLine.Stroke = Brushes.Orange;
            connectStartLine.StrokeThickness = 1;
            connectEndPin = CreatePin();
            connectStartPin = CreatePin();

            // The picker stores the pad's user name in ENABLE_PAD, as the supply rail's PDO picker
            // does.
            cbPad.SetValue(ControlExtension.ViewModeProperty, ControlViewMode.Edit);
            cbPad.Width = RaldarenSupplyRailControl.PdoComboBoxWidth;
            cbPad.Height = RaldarenSupplyRailControl.PdoComboBoxHeight;
            cbPad.HorizontalContentAlignment = HorizontalAlignment.Center;
            cbPad.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
            cbPad.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;
            cbPad.SetBinding(ItemsControl.ItemsSourceProperty, ClassStatic.CreateBinding(ClassStatic.DbWrapper, ClassStatic.GetPropertyPath(() => ClassStatic.DbWrapper.PdoPads), BindingMode.Default));

            indicator.BorderBrush = OutlineStroke;
            indicator.Width = RaldarenSupplyRailControl.IndicatorWidth;
            indicator.Height = RectangleHeight;

            canvas.Children.Add(connectEndLine);
            canvas.Children.Add(connectEndPin);
            canvas.Children.Add(cbPad);
            canvas.Children.Add(indicator);
            canvas.Children.Add(bodyBorder);
            canvas.Children.Add(connectStartPin);
            canvas.Children.Add(connectStartLine);
            Content = canvas;
        }

        ~RaldarenSignalControl()
        {
            Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!this.disposed)
            {
                if (disposing)
                {
                    BindingOperations.ClearAllBindings(cbPad);
                    indicator.Dispose();
                }
                this.disposed = true;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ObservableRailRowProperty)
            {
                if (ObservableRailRow == null)
                {
                    BindingOperations.ClearBinding(cbPad, Selector.SelectedValueProperty);
                    BindingOperations.ClearBinding(indicator, RaldarenPadStatusIndicatorControl.PadRowProperty);
                }
                else
                {
                    cbPad.SetBinding(Selector.SelectedValueProperty, ClassStatic.CreateBinding(ObservableRailRow,
                        ClassObjectProperty.SUPPLYRAIL_ENABLE_PAD.Name, BindingMode.TwoWay));

                    // Going through ObservableRailRow, a new pick in the picker moves the
                    // indicator to the new pad.
                    Binding padBinding = ClassStatic.CreateBinding(this, ObservableRailRowProperty.Name + "." + ClassObjectProperty.SUPPLYRAIL_ENABLE_PAD.Name, BindingMode.OneWay);
                    padBinding.Converter = PadConverter;
                    indicator.SetBinding(RaldarenPadStatusIndicatorControl.PadRowProperty, padBinding);
                }
            }
        }

        /// <summary>
        /// The detail status view has no layout of its own for a signal and looks like the status
        /// view.
        /// </summary>
        protected override void OnRailViewChanged(object sender, RoutedEventArgs e)
        {
            base.OnRailViewChanged(sender, e);

            bool isSetup = RailView == RaldarenRailView.SetupView;
            cbPad.Visibility = isSetup ? Visibility.Visible : Visibility.Collapsed;
            indicator.Visibility = isSetup ? Visibility.Collapsed : Visibility.Visible;

            connectEndLine.Margin = new Thickness(0, RaldarenSupplyRailControl.VinVoutLineY, 0, 0);
            connectEndLine.X2 = ConnectEndWidth;
            connectEndPin.Margin = ConnectEndMargin;
            cbPad.Margin = new Thickness(0, RaldarenSupplyRailControl.PdoLineY - RaldarenSupplyRailControl.PdoComboBoxHeight / 2, 0, 0);
            indicator.Margin = new Thickness(ConnectEndMargin.Left + PinSize, 0, 0, 0);
            bodyBorder.Margin = BodyMargin;
            connectStartPin.Margin = ConnectStartMargin;
            connectStartLine.Margin = new Thickness(ConnectStartMargin.Left + PinSize, RaldarenSupplyRailControl.VinVoutLineY, 0, 0);
            connectStartLine.X2 = ConnectStartWidth;

            this.Width = this.Padding.Left + ConnectStartMargin.Left + PinSize + ConnectStartWidth + this.Padding.Right;
            this.Height = this.Padding.Top + RectangleHeight + this.Padding.Bottom;
        }

        /// <summary>
        /// In setup view the line runs past the 85-wide picker, as the supply rail's input line
        /// does; otherwise it is a 20-pixel stub.
        /// </summary>
        public override double ConnectEndWidth
        {
            get { return RailView == RaldarenRailView.SetupView ? 93 : 20; }
        }

        public override Thickness ConnectEndMargin
        {
            get { return new Thickness(ConnectEndWidth, RaldarenSupplyRailControl.VinVoutLineY - PinSize / 2, 0, 0); }
        }

        /// <summary>
        /// The body follows the input pin, after the indicator outside setup view; the -1 overlaps
        /// the borders by one pixel.
        /// </summary>
        private Thickness BodyMargin
        {
            get
            {
                return new Thickness(ConnectEndMargin.Left + PinSize +
                    (RailView == RaldarenRailView.SetupView ? 0 : RaldarenSupplyRailControl.IndicatorWidth) - 1, 0, 0, 0);
            }
        }

        public override Thickness ConnectStartMargin
        {
            get { return new Thickness(BodyMargin.Left + RectangleWidth, RaldarenSupplyRailControl.VinVoutLineY - PinSize / 2, 0, 0); }
        }

        public override double ConnectStartWidth
        {
            get { return 20; }
        }

        public override Rect SelectableRect
        {
            get { return new Rect(bodyBorder.Margin.Left, bodyBorder.Margin.Top, bodyBorder.Width, bodyBorder.Height); }
        }
    }
}
