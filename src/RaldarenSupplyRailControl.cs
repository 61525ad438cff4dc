/*
 * Draws one supply rail as a WPF control in one of two layouts. The setup and status views share a
 * canvas of orange rail lines, pins, a body border, a status indicator and two pad combo boxes.
 * The detail status view is a horizontal stack panel showing the rail name, a voltage reading and
 * OV, UV and enable indicators. Both layouts are built once in the constructor, and
 * OnRailViewChanged swaps which one is Content, resizes the control and raises change
 * notifications so the margin and width bindings re-read the computed layout properties.
 * BindingRail ties the combo boxes and indicators to the rail row's enable and monitor pads
 * whenever ObservableRailRow changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Markup;

namespace Super_Sequencer_Designer
{
	public class RaldarenSupplyRailControl : RaldarenRailControl
	{
		/// <summary>
		/// Vertical centre of the detail view's pins and orange lines; the 9.5 top margin on the
		/// tail borders puts their 1-pixel top edge on this line.
		/// </summary>
		public const double DetailStatusViewPinY = 10.0;
		public const double DetailStatusViewIndicatorSize = 12.0;
		public const double IndicatorWidth = 18;
        public const double PdoLineWidth = 8.0;
        public const double PdoComboBoxWidth = 85.0;
        public const double PdoComboBoxHeight = 19.0;
        public const double MonitorLineStartOffsetX = 5.0;
        public const double MonitorLineWidth = 8.0;
        public const double MonitorComboBoxWidth = 85.0;
        public const double MonitorComboBoxHeight = 19.0;
		/// <summary>
		/// Y of the input and output rail lines in the setup and status views; pins are centred on
		/// it by subtracting PinSize / 2.
		/// </summary>
		public const double VinVoutLineY = 10.0;
		/// <summary>
		/// Y of the PDO line, of the centre of both combo boxes and of the bottom leg of the
		/// monitor path.
		/// </summary>
		public const double PdoLineY = 30.0;

		/// <summary>
		/// Rail name background in the detail view when the rail is not selected;
		/// OnIsSelectedChanged switches between this and SelectedBrush.
		/// </summary>
		private static readonly Brush DetailStatusViewRailNameBorderBrush = new SolidColorBrush(Color.FromRgb(227, 227, 193));

		private bool disposed;

		/// <summary>
		/// Shared by the setup and status views; OnRailViewChanged assigns it to Content, and
		/// visibility bindings decide which children show in each view.
		/// </summary>
		private Canvas setupAndOverviewCanvas = new Canvas();
		private Border bodyBorder;
		private RaldarenPadStatusIndicatorControl statusViewIndicator;
		private RaldarenPadStatusIndicatorControl detailStatusViewEnableIndicator;
		private RaldarenPadStatusIndicatorControl detailStatusViewVoltageIndicator;
		private FlatComboBox cbPdo;
		private FlatComboBox cbMonitor;

		private StackPanel detailStatusViewPanel = new StackPanel();
		private RaldarenPadStatusIndicatorControl detailStatusViewOvIndicator = 
			new RaldarenPadStatusIndicatorControl(true, false, false, true, false, true, false, true, null);
		private RaldarenPadStatusIndicatorControl detailStatusViewUvIndicator = 
			new RaldarenPadStatusIndicatorControl(false, true, true, false, true, false, false, true, null);
		private Border detailStatusViewRailNameBorder = new Border();

		public RaldarenSupplyRailControl()
		{
			this.Focusable = true;
			this.IsTabStop = true;
			this.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
			// Built here rather than in a field initializer because its fill lambda reads RailRow,
			// and C# field initializers cannot reference instance members. It must exist before
			// InitSetupAndStatusView, which sizes, binds and adds it to the canvas.
			statusViewIndicator = 
                new RaldarenPadStatusIndicatorControl(true, true, true, true, true, true, false, true,
                ps =>
                {
                    // The indicator's PadRow is bound to the monitor pad, but this check reads the
                    // rail's enable pad. With Polarity true and a LOW digital status, true !=
                    // false, so the gray fill is returned.
                    if (RailRow != null)
                    {
                        DataSetPrj.PadRow monitorPadRow = RailRow.PadRowByENABLE_PAD;
                        if ((monitorPadRow != null) && (!monitorPadRow.IsEmptyPad))
                        {
                            if (ClassAdmChip.isAdm1266Compatible(monitorPadRow.DeviceRow))
                            {
                                DigitalPadDisplayStatus digitalStatus = monitorPadRow.GetDigitalStatus();
                                if (RailRow.Polarity != (digitalStatus == DigitalPadDisplayStatus.HIGH))
                                { // make it Gray if not match, because now it is only 1266 design
                                    return new ContentControlEx 
                                    {
                                        HorizontalContentAlignment = HorizontalAlignment.Stretch,
                                        VerticalContentAlignment = VerticalAlignment.Stretch, 
                                        Background = Brushes.Gray
                                    };
                                }
                            }
                        }
                    }
                    // Any case not caught above gets the converter's normal status fill,
                    // unstretched.
                    return new RaldarenPadStatusIndicatorControl.PadStatusBrushConverter()
                    {  
                        StretchContent = false,                    
                    }.GetFillContent(ps);
                },
                true);
			// Order matters: the setup view configures statusViewIndicator, and InitDetailView
			// assigns the voltage and enable indicators that BindingRail and Dispose later use.
			InitSetupAndStatusView();
			InitDetailView();
		}

		~RaldarenSupplyRailControl() 
		{
			Dispose(false);
		}

		/// <summary>
		/// Base cleanup runs first; the disposed flag makes repeated calls no-ops. Bindings and
		/// child indicators are released only on the explicit path, because the finalizer passes
		/// false and must not touch other managed objects.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (!this.disposed) 
			{
				if (disposing)
				{
					// Clearing these drops the combo boxes' bindings to DbWrapper's pad lists and
					// to the rail row.
					BindingOperations.ClearAllBindings(cbPdo);
					BindingOperations.ClearAllBindings(cbMonitor);
					detailStatusViewVoltageIndicator.Dispose();
					detailStatusViewEnableIndicator.Dispose();
					detailStatusViewOvIndicator.Dispose();
					detailStatusViewUvIndicator.Dispose();
					statusViewIndicator.Dispose();
				}
				this.disposed = true;
			}
		}

		protected override void OnIsSelectedChanged(object sender, RoutedEventArgs e)
		{
			// In the detail view the selection highlight goes on the rail name border; the other
			// views use the base behaviour.
			if (RailView == RaldarenRailView.DetailStatusView)
			{ //only set this if rail in detail view
				detailStatusViewRailNameBorder.Background =
						IsSelected ? SelectedBrush : DetailStatusViewRailNameBorderBrush;
			}
			else
			{
				base.OnIsSelectedChanged(sender, e);
			}
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// A new rail row means every pad binding must be rebuilt or cleared.
			if (e.Property == ObservableRailRowProperty) 
			{
				BindingRail();
			}
		}

		protected override void OnRailViewChanged(object sender, RoutedEventArgs e)
		{
			// Base handling runs first so RailView-dependent state is settled before the sizes
			// below are computed.
			base.OnRailViewChanged(sender, e);
			if ((RailView == RaldarenRailView.SetupView) || (RailView == RaldarenRailView.StatusView))
			{
				this.Content = setupAndOverviewCanvas;
				// In setup view this is Padding.Left + (ConnectStartMargin.Left + PinSize) +
				// (PinSize + 98) + Padding.Right, so the width reaches the end of the output line.
				this.Width = this.Padding.Left + this.VoutLineMargin.Left + this.ConnectStartWidth + this.Padding.Right;
				// 40 equals the status indicator's height set in InitSetupAndStatusView.
				this.Height = this.Padding.Top + 40 + this.Padding.Bottom;

				// The computed layout properties have no change notification of their own, so each
				// one bound in InitSetupAndStatusView must be raised here after a view change or
				// the canvas keeps stale positions.
				this.RaisePropertyChanged(() => SettingVisibility);
				this.RaisePropertyChanged(() => ConnectEndWidth);
				this.RaisePropertyChanged(() => MonitorComboBoxMargin);
                this.RaisePropertyChanged(() => VoutLineMargin);
				this.RaisePropertyChanged(() => ConnectStartMargin);
				this.RaisePropertyChanged(() => RectangleMargin);
				this.RaisePropertyChanged(() => IndicatorMargin);
                this.RaisePropertyChanged(() => PdoPinMargin);
				this.RaisePropertyChanged(() => ConnectEndMargin);
				this.RaisePropertyChanged(() => PdoLineMargin);
				this.RaisePropertyChanged(() => PdoComboBoxMargin);
				this.RaisePropertyChanged(() => MonitorLineData);
				this.RaisePropertyChanged(() => ConnectStartWidth);
				this.RaisePropertyChanged(() => IndicatorVisibility);
			}
			else if (RailView == RaldarenRailView.DetailStatusView)
			{
				// Width and Height come from the fixed values set on the panel in InitDetailView.
				this.Content = detailStatusViewPanel;
				//init detail grid pixel width & height
				this.Width = detailStatusViewPanel.Width;
				this.Height = detailStatusViewPanel.Height;
			}
		}

		void InitSetupAndStatusView()
		{
			bodyBorder = CreateBodyBorder();
            bodyBorder.Child = CreateRailNameTextBlock();
            // Each element's position comes from a computed margin property, and these bindings
            // re-evaluate when OnRailViewChanged raises the matching names.
            bodyBorder.SetBinding(FrameworkElement.MarginProperty, ClassStatic.CreateBinding(this, () => this.RectangleMargin));

            Line connectEndLine = new Line();
            connectEndLine.SetBinding(FrameworkElement.MarginProperty, ClassStatic.CreateBinding(this, () => this.VinLineMargin));
            // The input line runs from x 0 to ConnectEndWidth (93 in setup view, 20 otherwise),
            // ending at connectEndPin.
            connectEndLine.SetBinding(Line.X2Property, ClassStatic.CreateBinding(this, () => this.ConnectEndWidth));
			connectEndLine.Stroke = Brushes.Orange;
			connectEndLine.StrokeThickness = 1;
			connectEndLine.X1 = 0;
			connectEndLine.Y1 = 0;
			connectEndLine.Y2 = 0;

            Line pdoLine = new Line();
            pdoLine.SetBinding(FrameworkElement.MarginProperty, ClassStatic.CreateBinding(this, () => this.PdoLineMargin));
			pdoLine.X2 = PdoLineWidth;
            pdoLine.SetBinding(UIElement.VisibilityProperty, ClassStatic.CreateBinding(this, () => this.SettingVisibility));
			pdoLine.Stroke = Brushes.Black;
			pdoLine.X1 = 0;
			pdoLine.Y1 = 0;
			pdoLine.Y2 = 0;

            Rectangle connectEndPin = CreatePin();
            connectEndPin.SetBinding(FrameworkElement.MarginProperty, ClassStatic.CreateBinding(this, () => this.ConnectEndMargin));

			cbPdo = new FlatComboBox();
			cbPdo.SetValue(ControlExtension.ViewModeProperty, ControlViewMode.Edit);
			cbPdo.Name = "cbPdo";
			// Layout margins use PdoComboBoxWidth and PdoComboBoxHeight rather than these
			// literals, so both must stay equal to keep the PDO line and pins aligned.
			cbPdo.Width = 85;
			cbPdo.Height = 19;
			cbPdo.HorizontalContentAlignment = HorizontalAlignment.Center;
            cbPdo.SetBinding(UIElement.VisibilityProperty, ClassStatic.CreateBinding(this, () => this.SettingVisibility));
			cbPdo.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name; // "PAD_USERNAME";
			// SelectedValue is the pad's user name, which BindingRail writes two-way into the
			// rail's enable pad field.
			cbPdo.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name; // "PAD_USERNAME";
            cbPdo.SetBinding(ItemsControl.ItemsSourceProperty, ClassStatic.CreateBinding(ClassStatic.DbWrapper, ClassStatic.GetPropertyPath(() => ClassStatic.DbWrapper.PdoPads), BindingMode.Default));
            cbPdo.SetBinding(FrameworkElement.MarginProperty, ClassStatic.CreateBinding(this, () => this.PdoComboBoxMargin));

            Rectangle cbPin = CreatePin();
            cbPin.SetBinding(FrameworkElement.MarginProperty, ClassStatic.CreateBinding(this, () => this.PdoPinMargin));
            cbPin.SetBinding(UIElement.VisibilityProperty, ClassStatic.CreateBinding(this, () => this.SettingVisibility));

			//indicator is the default
			statusViewIndicator.BorderBrush = OutlineStroke;
			statusViewIndicator.Width = RaldarenSupplyRailControl.IndicatorWidth;
			statusViewIndicator.Height = 40;
            statusViewIndicator.SetBinding(FrameworkElement.MarginProperty, ClassStatic.CreateBinding(this, () => this.IndicatorMargin));
            statusViewIndicator.SetBinding(UIElement.VisibilityProperty, ClassStatic.CreateBinding(this, () => this.IndicatorVisibility));

			Rectangle connectStartPin = CreatePin();
            connectStartPin.SetBinding(FrameworkElement.MarginProperty, ClassStatic.CreateBinding(this, () => this.ConnectStartMargin));

			Line connectStartLine = new Line();
            connectStartLine.SetBinding(FrameworkElement.MarginProperty, ClassStatic.CreateBinding(this, () => this.VoutLineMargin));
            connectStartLine.SetBinding(Line.X2Property, ClassStatic.CreateBinding(this, () => this.ConnectStartWidth));
			connectStartLine.Stroke = Brushes.Orange;
			connectStartLine.StrokeThickness = 1;
			connectStartLine.X1 = 0;
			connectStartLine.Y1 = 0;
			connectStartLine.Y2 = 0;

            Path monitorLine = new Path();
            monitorLine.SetBinding(Path.DataProperty, ClassStatic.CreateBinding(this, () => this.MonitorLineData));
            monitorLine.SetBinding(UIElement.VisibilityProperty, ClassStatic.CreateBinding(this, () => this.SettingVisibility));
			// Black, matching the PDO line.
			monitorLine.Stroke = pdoLine.Stroke;
			monitorLine.StrokeThickness = 1;

			cbMonitor = new FlatComboBox();
			cbMonitor.SetValue(ControlExtension.ViewModeProperty, ControlViewMode.Edit);
			cbMonitor.Name = "cbMonitor";
			cbMonitor.Width = 85;
			cbMonitor.Height = 19;
			cbMonitor.HorizontalContentAlignment = HorizontalAlignment.Center;
            cbMonitor.SetBinding(FrameworkElement.MarginProperty, ClassStatic.CreateBinding(this, () => this.MonitorComboBoxMargin));
            cbMonitor.SetBinding(UIElement.VisibilityProperty, ClassStatic.CreateBinding(this, () => this.SettingVisibility));
			cbMonitor.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name; // "PAD_USERNAME";
			cbMonitor.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name; // "PAD_USERNAME";
            cbMonitor.SetBinding(ItemsControl.ItemsSourceProperty, ClassStatic.CreateBinding(ClassStatic.DbWrapper, ClassStatic.GetPropertyPath(() => ClassStatic.DbWrapper.MonitorPads), BindingMode.Default));
			
            // Add order sets drawing order; later children paint over earlier ones where they
            // overlap.
            setupAndOverviewCanvas.Children.Add(statusViewIndicator);
			setupAndOverviewCanvas.Children.Add(bodyBorder);
            setupAndOverviewCanvas.Children.Add(cbPdo);
			setupAndOverviewCanvas.Children.Add(connectEndLine);
			setupAndOverviewCanvas.Children.Add(pdoLine);
			setupAndOverviewCanvas.Children.Add(connectEndPin);
			setupAndOverviewCanvas.Children.Add(cbPin);
			setupAndOverviewCanvas.Children.Add(connectStartPin);
			setupAndOverviewCanvas.Children.Add(connectStartLine);
			setupAndOverviewCanvas.Children.Add(monitorLine);
			setupAndOverviewCanvas.Children.Add(cbMonitor);
		}

		//PURPOSE: To create and initialize the second, detailed view for this control.
		void InitDetailView()
		{
			Border tailBorder = new Border();
			// 9.5 plus the 1-pixel top border centres the orange line on DetailStatusViewPinY
			// (10).
			tailBorder.Margin = new Thickness(0, 9.5, 0, 0);
			tailBorder.BorderThickness = new Thickness(0, 1, 0, 0);
			tailBorder.BorderBrush = Brushes.Orange;
			tailBorder.Width = 20;

			Rectangle headPin = CreatePin();
			headPin.VerticalAlignment = VerticalAlignment.Top;
			// Centres the pin vertically on DetailStatusViewPinY.
			headPin.Margin = new Thickness(0, DetailStatusViewPinY - PinSize / 2, 0, 0);

			Border detailBorder = new Border();
			detailBorder.Background = RaldarenRailControl.NormalBrush;
			detailBorder.BorderThickness = new Thickness(1);
			detailBorder.BorderBrush = OutlineStroke;
			detailBorder.Width = 117;

			Grid outterGrid = new Grid();
			outterGrid.ColumnDefinitions.Add(new ColumnDefinition());
			// Column 1 is 40 pixels for the OV and UV cells; column 0 takes the rest. Rows 1 and 3
			// have the default star height and split what remains after the 18-pixel name row and
			// the 5-pixel gap.
			outterGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40.0) });
			outterGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(RaldarenSupplyRailControl.IndicatorWidth) });
			outterGrid.RowDefinitions.Add(new RowDefinition());
			outterGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5.0) });
			outterGrid.RowDefinitions.Add(new RowDefinition());    //d_stack_volts_io

			//body
			detailStatusViewRailNameBorder.Background = DetailStatusViewRailNameBorderBrush;
			detailStatusViewRailNameBorder.SetValue(Grid.RowProperty, 0);
			detailStatusViewRailNameBorder.SetValue(Grid.ColumnProperty, 0);
			// The name bar spans both columns across the top row.
			detailStatusViewRailNameBorder.SetValue(Grid.ColumnSpanProperty, 2);

			TextBlock railNameTb = new TextBlock();
			railNameTb.Margin = new Thickness(5, 0, 0, 0);
			railNameTb.TextTrimming = TextTrimming.CharacterEllipsis;
			railNameTb.TextWrapping = TextWrapping.Wrap;
			railNameTb.VerticalAlignment = VerticalAlignment.Center;
            railNameTb.SetBinding( TextBlock.TextProperty, RailNameBinding );
            // The same binding feeds the tooltip, so a name cut off with an ellipsis can still be
            // read in full.
            railNameTb.SetBinding( FrameworkElement.ToolTipProperty, RailNameBinding );

			//volts_dot_io
			StackPanel voltsAndDotIoPanel = new StackPanel();
			voltsAndDotIoPanel.HorizontalAlignment = HorizontalAlignment.Left;
			voltsAndDotIoPanel.Orientation = Orientation.Horizontal;
			voltsAndDotIoPanel.SetValue(Grid.ColumnProperty, 0);
			voltsAndDotIoPanel.SetValue(Grid.RowProperty, 1);
			//volts
			detailStatusViewVoltageIndicator = new RaldarenPadStatusIndicatorControl(false, false, false, false, false, false, false, true,
				ps =>
				{
					string result = string.Empty;
					// The lambda captures the field, which is still null if the indicator calls it
					// before this assignment completes; the check also yields an empty string when
					// no monitor pad is bound.
					if (detailStatusViewVoltageIndicator != null && detailStatusViewVoltageIndicator.PadRow != null)
					{
						double voltage = detailStatusViewVoltageIndicator.PadRow.GetAdcVoltage();
						// The ADC voltage is passed through ToTruncatedString(3) and suffixed with
						// "v".
						result = string.Format("{0}v", voltage.ToTruncatedString(3));
					}
					return result;
				});
			detailStatusViewVoltageIndicator.BorderThickness = new Thickness(0, 0, 0, 0);

			//ovUv_dot_io
			StackPanel ovUvAndDotIoPanel = new StackPanel();
			ovUvAndDotIoPanel.HorizontalAlignment = HorizontalAlignment.Right;
			ovUvAndDotIoPanel.VerticalAlignment = VerticalAlignment.Center;
			ovUvAndDotIoPanel.Orientation = Orientation.Horizontal;
			ovUvAndDotIoPanel.SetValue(Grid.ColumnProperty, 1);
			ovUvAndDotIoPanel.SetValue(Grid.RowProperty, 1);
			//ovUv
			StackPanel ovUvPanel = new StackPanel();
			ovUvPanel.HorizontalAlignment = HorizontalAlignment.Right;
			ovUvPanel.Orientation = Orientation.Horizontal;
			TextBlock ovLabel = new TextBlock();
			ovLabel.Text = "OV ";
			detailStatusViewOvIndicator.BorderThickness = new Thickness(1, 0, 0, 1);
			detailStatusViewOvIndicator.BorderBrush = OutlineStroke;
            detailStatusViewOvIndicator.Width = DetailStatusViewIndicatorSize;
            detailStatusViewOvIndicator.Height = DetailStatusViewIndicatorSize;

			//ovUvDotIo
			StackPanel dotIoPanel = new StackPanel();
			dotIoPanel.HorizontalAlignment = HorizontalAlignment.Left;
			dotIoPanel.VerticalAlignment = VerticalAlignment.Center;
			dotIoPanel.Orientation = Orientation.Horizontal;
			dotIoPanel.SetValue(Grid.ColumnProperty, 0);
			dotIoPanel.SetValue(Grid.RowProperty, 3);
			TextBlock enLabel = new TextBlock();
			enLabel.Text = " EN";
            detailStatusViewEnableIndicator = new RaldarenPadStatusIndicatorControl(false, false, false, false, false, false, true, true,
            ps =>
            {
                ContentControlEx c = new ContentControlEx();
                c.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
                c.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
                // A null RailRow gives a null rowPolarity, which a true or false flag result never
                // equals, so the fill falls through to transparent.
                bool? rowPolarity = ((RailRow == null) ? null : (bool?)RailRow.Polarity);
                // With Polarity true, a High flag gives YellowGreen and otherwise a Low flag gives
                // gray. With Polarity false the tests invert: a status without High gives
                // YellowGreen, and High without Low gives gray.
                if (ClassStatic.HasFlag(ps, PadStatus.High) == rowPolarity)
                {
                    c.Background = Brushes.YellowGreen;
                }
                else if (ClassStatic.HasFlag(ps, PadStatus.Low) == rowPolarity)
                {
                    c.Background = Brushes.Gray;
                }
                else
                {
                    c.Background = Brushes.Transparent;
                }                
                return c;
            }
            , true);
			detailStatusViewEnableIndicator.BorderThickness = new Thickness(0, 1, 1, 0);
			detailStatusViewEnableIndicator.BorderBrush = OutlineStroke;
            detailStatusViewEnableIndicator.Width = DetailStatusViewIndicatorSize;
            detailStatusViewEnableIndicator.Height = DetailStatusViewIndicatorSize;

			//uvDotIo
			StackPanel uvPanel = new StackPanel();
			uvPanel.HorizontalAlignment = HorizontalAlignment.Right;
			uvPanel.VerticalAlignment = VerticalAlignment.Center;
			uvPanel.Orientation = Orientation.Horizontal;
			uvPanel.SetValue(Grid.ColumnProperty, 1);
			uvPanel.SetValue(Grid.RowProperty, 3);
			TextBlock uvLabel = new TextBlock();
			uvLabel.Text = "UV ";
			detailStatusViewUvIndicator.BorderThickness = new Thickness(1, 1, 0, 0);
			detailStatusViewUvIndicator.BorderBrush = OutlineStroke;
            detailStatusViewUvIndicator.Width = DetailStatusViewIndicatorSize;
            detailStatusViewUvIndicator.Height = DetailStatusViewIndicatorSize;

			Rectangle tailPin = CreatePin();
			tailPin.VerticalAlignment = VerticalAlignment.Top;
			tailPin.Margin = new Thickness(0, DetailStatusViewPinY - PinSize / 2, 0, 0);

			Border tailBorder2 = new Border();
			tailBorder2.Margin = new Thickness(0, 9.5, 0, 0);
			tailBorder2.BorderThickness = new Thickness(0, 1, 0, 0);
			tailBorder2.BorderBrush = Brushes.Orange;
			tailBorder2.Width = 20;

			//Put them together
			detailStatusViewPanel.Orientation = Orientation.Horizontal;
			detailStatusViewPanel.Children.Add(tailBorder);
			detailStatusViewPanel.Children.Add(headPin);
			detailStatusViewPanel.Children.Add(detailBorder);
			detailStatusViewPanel.Children.Add(tailPin);
			detailStatusViewPanel.Children.Add(tailBorder2);
			// 117 + 20 + 20 + 2 × PinSize, the sum of the five children laid out side by side.
			detailStatusViewPanel.Width = detailBorder.Width + tailBorder.Width + PinSize * 2 + tailBorder2.Width;
			// This fixed height becomes the control's height in OnRailViewChanged.
			detailStatusViewPanel.Height = 50;

			detailBorder.Child = outterGrid;
			outterGrid.Children.Add(detailStatusViewRailNameBorder);
			outterGrid.Children.Add(voltsAndDotIoPanel);
			outterGrid.Children.Add(ovUvAndDotIoPanel);
			outterGrid.Children.Add(dotIoPanel);
			outterGrid.Children.Add(uvPanel);

			detailStatusViewRailNameBorder.Child = railNameTb;
			voltsAndDotIoPanel.Children.Add(detailStatusViewVoltageIndicator);
			ovUvAndDotIoPanel.Children.Add(ovLabel);
			ovUvAndDotIoPanel.Children.Add(detailStatusViewOvIndicator);
			dotIoPanel.Children.Add(detailStatusViewEnableIndicator);
			dotIoPanel.Children.Add(enLabel);
			uvPanel.Children.Add(uvLabel);
			uvPanel.Children.Add(detailStatusViewUvIndicator);
		}

		void BindingRail()
		{
			// With no rail row, every selection and PadRow binding is removed so nothing keeps
			// showing or editing the previous rail.
			if (ObservableRailRow == null) 
			{
				BindingOperations.ClearBinding(cbPdo, Selector.SelectedValueProperty);
				BindingOperations.ClearBinding(cbMonitor, Selector.SelectedValueProperty);
				BindingOperations.ClearBinding(statusViewIndicator, RaldarenPadStatusIndicatorControl.PadRowProperty);
				BindingOperations.ClearBinding(detailStatusViewVoltageIndicator, RaldarenPadStatusIndicatorControl.PadRowProperty);
				BindingOperations.ClearBinding(detailStatusViewUvIndicator, RaldarenPadStatusIndicatorControl.PadRowProperty);
				BindingOperations.ClearBinding(detailStatusViewOvIndicator, RaldarenPadStatusIndicatorControl.PadRowProperty);
				BindingOperations.ClearBinding(detailStatusViewEnableIndicator, RaldarenPadStatusIndicatorControl.PadRowProperty);
			}
			else
			{
				cbPdo.SetBinding(Selector.SelectedValueProperty, ClassStatic.CreateBinding(ObservableRailRow,
					ClassObjectProperty.SUPPLYRAIL_ENABLE_PAD.Name, BindingMode.TwoWay));
				cbMonitor.SetBinding(Selector.SelectedValueProperty, ClassStatic.CreateBinding(ObservableRailRow,
					ClassObjectProperty.SUPPLYRAIL_MONITOR_PAD.Name, BindingMode.TwoWay));

				// The path runs through this control's ObservableRailRow property, so replacing
				// the row or changing its monitor pad name re-resolves the pad through
				// PadConverter. The status indicator, OV, UV and voltage displays all follow the
				// monitor pad.
				Binding padByMonitorBinding = ClassStatic.CreateBinding(this, RaldarenRailControl.ObservableRailRowProperty.Name + "." + ClassObjectProperty.SUPPLYRAIL_MONITOR_PAD.Name, BindingMode.OneWay);
				padByMonitorBinding.Converter = RaldarenRailControl.PadConverter;
				statusViewIndicator.SetBinding(RaldarenPadStatusIndicatorControl.PadRowProperty, padByMonitorBinding);
				detailStatusViewUvIndicator.SetBinding(RaldarenPadStatusIndicatorControl.PadRowProperty, padByMonitorBinding);
				detailStatusViewOvIndicator.SetBinding(RaldarenPadStatusIndicatorControl.PadRowProperty, padByMonitorBinding);
				detailStatusViewVoltageIndicator.SetBinding(RaldarenPadStatusIndicatorControl.PadRowProperty, padByMonitorBinding);

				// Only the enable indicator follows the enable pad.
				Binding padByEnableBinding = ClassStatic.CreateBinding(this, RaldarenRailControl.ObservableRailRowProperty.Name + "." + ClassObjectProperty.SUPPLYRAIL_ENABLE_PAD.Name, BindingMode.OneWay);
				padByEnableBinding.Converter = RaldarenRailControl.PadConverter;
				detailStatusViewEnableIndicator.SetBinding(RaldarenPadStatusIndicatorControl.PadRowProperty, padByEnableBinding);
			}
		}

        protected override void ObservableRailRow_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            base.ObservableRailRow_PropertyChanged( sender, e );
            // Polarity is read inside the status and enable fill lambdas but does not change the
            // pad status itself, so raising "PadStatus" forces both fills to recompute.
            if ( e.PropertyName == ClassObjectProperty.SUPPLYRAIL_Polarity.Name )
            {
                statusViewIndicator.RaisePropertyChanged( "PadStatus" );
                detailStatusViewEnableIndicator.RaisePropertyChanged( "PadStatus" );
            }
        }

        #region Properties
		//visibility
		public Visibility IndicatorVisibility
		{
			get
			{
				// Visible only in status view; collapsed in setup and detail views.
				return (RailView == RaldarenRailView.StatusView ?  Visibility.Visible : Visibility.Collapsed);
			}
		}
		public Visibility SettingVisibility
		{
			get
			{
				// Visible only in setup view, where the combo boxes, PDO line, PDO pin and monitor
				// path appear.
				return (RailView == RaldarenRailView.SetupView ?  Visibility.Visible : Visibility.Collapsed);
			}
		}

		//size
		public override double ConnectEndWidth
		{
			get
			{
                // In setup view, 93 is the 85-pixel PDO combo plus the 8-pixel PDO line, so the
                // input pin sits where that line ends.
                return (SettingVisibility == Visibility.Visible ? 93 : 20);
			}
		}

		//Margin
        public Thickness VinLineMargin
		{
			get
			{
                return new Thickness( 0, VinVoutLineY, 0, 0 );
			}
		}

		public Thickness PdoComboBoxMargin
		{
			get
			{
				// 30 - 19 / 2 = 20.5, centring the combo box on the PDO line.
				return new Thickness(0, PdoLineY - PdoComboBoxHeight / 2, 0, 0);
			}
		}

		public Thickness PdoLineMargin
		{
			get
			{
				// Starts at x 85, the combo box's right edge, and with width 8 ends at x 93.
				return new Thickness(PdoComboBoxMargin.Left + PdoComboBoxWidth, PdoLineY, 0, 0);
			}
		}

		public override Thickness ConnectEndMargin
		{
			get
			{
				// In setup view the left is 0 + 93 = 93; otherwise it is 20. The top centres the
				// pin on y 10.
				return new Thickness(VinLineMargin.Left + ConnectEndWidth, VinVoutLineY - PinSize / 2, 0, 0);
			}
        }

        //cbPin init to (ConnectEndMargin.Left, PdoLineY - PinSize / 2)
        public Thickness PdoPinMargin
        {
            get
            {
                // Same x as the input pin, so in setup view the PDO line and the rail line each
                // end on a pin at x 93, one at y 10 and one at y 30.
                return new Thickness(ConnectEndMargin.Left, PdoLineY - PinSize/2, 0, 0);
            }
        }

		public Thickness IndicatorMargin
		{
			get
			{
                return new Thickness(ConnectEndMargin.Left + PinSize, 0, 0, 0);
			}
		}

		public Thickness RectangleMargin
		{
			get
			{
				// Setup view: 93 + PinSize - 1. Status view: 20 + PinSize + 18 - 1 = 37 + PinSize,
				// placing the body after the indicator with a one-pixel overlap.
				return new Thickness(ConnectEndMargin.Left + PinSize + 
                    (SettingVisibility == Visibility.Visible ? 
                        0 : IndicatorWidth) - 1
                    , 0, 0, 0);
			}
		}

        public override Thickness ConnectStartMargin
        {
            get
            {
                // The output pin follows a 100-pixel span measured from the body's left edge.
                return new Thickness(RectangleMargin.Left + 100, VinVoutLineY - PinSize / 2, 0, 0);
            }
        }

        public Thickness VoutLineMargin
        {
            get
            {
                return new Thickness(ConnectStartMargin.Left + PinSize, VinVoutLineY, 0, 0);
            }
        }

		public Thickness MonitorComboBoxMargin
		{
			get
			{
				return new Thickness(
                    ConnectStartMargin.Left + PinSize + MonitorLineStartOffsetX + MonitorLineWidth, 
                    PdoLineMargin.Top - 9.5, 
					0, 0);
			}
			
		}

        public override double ConnectStartWidth
        {
            get
            {
                // In setup view this is PinSize + 5 + 8 + 85 = PinSize + 98, long enough to pass
                // the monitor path and the monitor combo box; in status view it is 20.
                return (SettingVisibility == Visibility.Visible ? PinSize + MonitorLineStartOffsetX + MonitorLineWidth + PdoComboBoxWidth : 20);
            }
        }

		public Geometry MonitorLineData
		{
			get
			{
                // The path drops from the output line at (x1, 10) to (x1, 30), then runs 8 pixels
                // right. It ends at x1 + 8 = ConnectStartMargin.Left + PinSize + 13, the monitor
                // combo box's left edge.
                double x1 = (double)(ConnectStartMargin.Left + PinSize + MonitorLineStartOffsetX);
                double y1 = (double)(VoutLineMargin.Top);
                double x2 = x1;
                double y2 = (double)(PdoLineMargin.Top);
                double x3 = (double)(x1 + MonitorLineWidth);
                double y3 = (double)(y2);
			    // Built as a path mini-language string: a move followed by two line segments.
			    return Geometry.Parse(
                    string.Format("M {0},{1} L {2},{3} L {4},{5}",
                    x1, y1,
                    x2, y2,
                    x3, y3));
			}
		}

		public override Rect SelectableRect
		{
			get
			{
				// In setup and status views only the body border counts as the selectable area;
				// the detail view uses the whole panel.
				if ((RailView == RaldarenRailView.SetupView) || (RailView == RaldarenRailView.StatusView))
				{
                    return new Rect(bodyBorder.Margin.Left, bodyBorder.Margin.Top, bodyBorder.Width, bodyBorder.Height);
				}
				else
				{
					return new Rect(detailStatusViewPanel.Margin.Left, detailStatusViewPanel.Margin.Top, detailStatusViewPanel.Width, detailStatusViewPanel.Height);
				}
			}
        }
		#endregion
	}
}
