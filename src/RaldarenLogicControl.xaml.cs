/*
 * Abstract base for blocks in the sequencer logic diagram, each tied to one logic row whose
 * subtree breadth sets its height and input positions. Selection, connecting-to and row changes
 * are dependency properties whose change callbacks raise routed events. The constructor subscribes
 * each instance to those events so that virtual handlers in subclasses react; the base handlers
 * for selection and connecting-to swap FillBrush. A static constructor rebuilds the shared pad
 * table whenever the project dataset is replaced. Layout, input points and output points all use
 * the same spacing: 62 units per breadth step with a 10-unit gap.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Super_Sequencer_Designer
{
    public abstract class RaldarenLogicControl : UserControl
    {
        static RaldarenLogicControl()
        {
            // Runs once for the type. The pad table is rebuilt only when the project dataset
            // property changes, so it stays null until then.
            ClassStatic.DbWrapper.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == ClassStatic.DbWrapper.DsPrjPropertyName)
                {
                    UpdateBindingSource();
                }
            };
        }

        protected RaldarenLogicControl()
        {
            Focusable = true;
            IsTabStop = true;
            Background = Brushes.Transparent; // To make the side (added by margin) hit testable.
            // Registered on the instance so that the property-change callbacks below, which only
            // raise events, reach the virtual handlers.
            AddHandler(RaldarenLogicControl.IsSelectedChangedEvent, new RoutedEventHandler(this.OnIsSelectedChanged));
            AddHandler(RaldarenLogicControl.IsConnectingToChangedEvent, new RoutedEventHandler(this.OnIsConnectingToChanged));
            AddHandler(RaldarenLogicControl.LogicRowChangedEvent, new RoutedEventHandler(OnLogicRowChanged));
        }

        #region Public Consts

        /// <summary>
        /// InverterSize sets the right padding of input blocks, the click zone and the bubble size.
        /// BaseWidth and BaseHeight give the size of a block with no row.
        /// </summary>
        public const double InverterSize = 7.0;
        public const double BaseWidth = 92.0;
        public const double BaseHeight = 52.0;

        #endregion

        #region Public Static Controls

        public static readonly System.Windows.Media.Brush NormalBrush = new SolidColorBrush(
            System.Windows.Media.Color.FromArgb(255, 244, 244, 230));

        public static readonly System.Windows.Media.Brush SelectedBrush = new SolidColorBrush(
            System.Windows.Media.Color.FromArgb(255, 204, 238, 238));

        public static readonly System.Windows.Media.Brush ConnectingToBrush = new SolidColorBrush(
            System.Windows.Media.Color.FromArgb(255, 0, 238, 238));

        /// <summary>
        /// Defaults to NormalBrush. Gate outlines bind their fill to this property.
        /// </summary>
        public static readonly DependencyProperty FillBrushProperty = DependencyProperty.Register(
            "FillBrush",
            typeof(System.Windows.Media.Brush),
            typeof(RaldarenLogicControl),
            new PropertyMetadata(NormalBrush));

        public System.Windows.Media.Brush FillBrush
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(FillBrushProperty);
            }

            set
            {
                SetValue(FillBrushProperty, value);
            }
        }

        #endregion

        #region IsSelected

        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }

            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected",
            typeof(bool),
            typeof(RaldarenLogicControl),
            new PropertyMetadata(false, new PropertyChangedCallback(IsSelected_Changed)));

        public event RoutedEventHandler IsSelectedChanged
        {
            add
            {
                AddHandler(IsSelectedChangedEvent, value);
            }

            remove
            {
                RemoveHandler(IsSelectedChangedEvent, value);
            }
        }

        /// <summary>
        /// Bubbles, so elements that contain a block can also observe its selection changes.
        /// </summary>
        public static readonly RoutedEvent IsSelectedChangedEvent = EventManager.RegisterRoutedEvent(
            "IsSelectedChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(RaldarenLogicControl));

        private static void IsSelected_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UIElement).RaiseEvent(new RoutedEventArgs(RaldarenLogicControl.IsSelectedChangedEvent));
        }

        /// <summary>
        /// Selection and connecting-to both write FillBrush, so the last change wins. Clearing
        /// either one restores NormalBrush even if the other is still set.
        /// </summary>
        protected virtual void OnIsSelectedChanged(object sender, RoutedEventArgs e)
        {
            FillBrush = IsSelected ? SelectedBrush : NormalBrush;
        }

        #endregion

        #region LogicRow

        public DataSetPrj.Adm1266LogicRow LogicRow
        {
            get
            {
                return (DataSetPrj.Adm1266LogicRow)GetValue(LogicRowProperty);
            }

            set
            {
                SetValue(LogicRowProperty, value);
            }
        }

        public static readonly DependencyProperty LogicRowProperty = DependencyProperty.Register(
            "LogicRow",
            typeof(DataSetPrj.Adm1266LogicRow),
            typeof(RaldarenLogicControl),
            new PropertyMetadata(
                null,
                new PropertyChangedCallback(LogicRow_Changed)));

        public event RoutedEventHandler LogicRowChanged
        {
            add
            {
                AddHandler(LogicRowChangedEvent, value);
            }

            remove
            {
                RemoveHandler(LogicRowChangedEvent, value);
            }
        }

        /// <summary>
        /// Direct routing: only handlers on this control see row changes.
        /// </summary>
        public static readonly RoutedEvent LogicRowChangedEvent = EventManager.RegisterRoutedEvent(
            "LogicRowChanged",
            RoutingStrategy.Direct,
            typeof(RoutedEventHandler),
            typeof(RaldarenLogicControl));

        private static void LogicRow_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UIElement).RaiseEvent(new RoutedEventArgs(RaldarenLogicControl.LogicRowChangedEvent));
        }

		/// <summary>
		/// Empty by default. Subclasses override it to rebind their editors to the new row.
		/// </summary>
		protected virtual void OnLogicRowChanged (object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Gives one connection point per ordered child row, but only while the row is in the Added
		/// state; otherwise the array is empty. Each child takes a slot of breadth × 62 units minus
		/// a 10-unit gap, and its point sits in the middle of that slot. For children of breadth 1
		/// and 2, Y is 26 and 62 + 114 / 2 = 119, both at X = 3.5.
		/// </summary>
		public System.Windows.Point[] InputPoints
        {
            get
            {
                Point[] returnVal = new Point[0];
                if (LogicRow != null && LogicRow.RowState == DataRowState.Added)
                {
                    var orderedChildren = LogicRow.GetOrderedLogicRow();
                    returnVal = new Point[orderedChildren.Length];
                    int breadth = 0;
                    for (int i = 0; i < orderedChildren.Length; ++i)
                    {
                        var childBreadth = orderedChildren[i].GetSubTreeBreadth();
                        var height = childBreadth * 62.0 - (childBreadth > 0 ? 10.0 : 0.0);
                        var connectionY = breadth * 62.0 + height / 2.0;
                        returnVal[i] = new Point(3.5, connectionY);
                        breadth += childBreadth;
                    }
                }

                return returnVal.ToArray();
            }
        }

        /// <summary>
        /// Needs a non-null LogicRow. It first measures with unbounded space so DesiredSize is
        /// current. It then places the point InverterSize left of the right edge, at the middle of
        /// the subtree height: breadth 1 gives Y = (62 - 10) / 2 = 26.
        /// </summary>
        public virtual System.Windows.Point OutputPoint
        {
            get
            {
                var childBreadth = LogicRow.GetSubTreeBreadth();
                var height = childBreadth * 62.0 - 10.0;
                Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));
                var y = height / 2.0;
                return new Point(DesiredSize.Width - InverterSize, y);
            }
        }

        public bool IsConnectingTo
        {
            get
            {
                return (bool)GetValue(IsConnectingToProperty);
            }

            set
            {
                SetValue(IsConnectingToProperty, value);
            }
        }

        public static readonly DependencyProperty IsConnectingToProperty = DependencyProperty.Register(
           "IsConnectingTo",
           typeof(bool),
           typeof(RaldarenLogicControl),
           new PropertyMetadata(
               false,
               new PropertyChangedCallback(IsConnectingTo_Changed)));

        public event RoutedEventHandler IsConnectingToChanged
        {
            add
            {
                AddHandler(IsConnectingToChangedEvent, value);
            }

            remove
            {
                RemoveHandler(IsConnectingToChangedEvent, value);
            }
        }

        public static readonly RoutedEvent IsConnectingToChangedEvent = EventManager.RegisterRoutedEvent(
            "IsConnectingToChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(RaldarenLogicControl));

        private static void IsConnectingTo_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UIElement).RaiseEvent(new RoutedEventArgs(RaldarenLogicControl.IsConnectingToChangedEvent));
        }

        protected virtual void OnIsConnectingToChanged(object sender, RoutedEventArgs e)
        {
            FillBrush = IsConnectingTo ? ConnectingToBrush : NormalBrush;
        }

        #endregion

        #region Binding Sources

        public static ObservableDataTable InputOutputPads = null;

        private static void UpdateBindingSource()
        {
            if (ClassStatic.DbWrapper.DsPrj != null)
            {
                // The filter keeps only pads flagged as PDO or GPIO pads, keyed by the pad ID
                // column.
                InputOutputPads = new ObservableDataTable(ClassStatic.DbWrapper.DsPrj.Pad, ClassStatic.DbWrapper.DsPrj.Pad.IDColumn, r =>
                {
                    var padRow = r as DataSetPrj.PadRow;
                    return padRow.IsPdoPad || padRow.IsGpioPad;
                });
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each implementation decides which points, in the control's own coordinates, count as a
        /// click on the block.
        /// </summary>
        public abstract bool HitTestSelectable(Point point);

        #endregion

        #region Private Methods

        /// <summary>
        /// Ignores the constraint. Width is always BaseWidth. Height is 52 with no row and breadth
        /// × 62 − 10 otherwise, so breadth 3 gives 176; breadth 0 gives 0.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var returnVal = new Size(BaseWidth, BaseHeight);

            if (LogicRow != null)
            {
                var breadth = LogicRow.GetSubTreeBreadth();
                var height = breadth * 62.0 - (breadth > 0 ? 10.0 : 0.0);

                returnVal = new Size(BaseWidth, height);
            }

            return returnVal;
        }

        protected virtual void OnInverterClicked(object sender, EventArgs e)
        {
            // The read-only flag is an attached property from ControlExtension. When it is set,
            // clicks leave the row untouched.
            if (!(bool)GetValue(ControlExtension.IsReadOnlyProperty))
            {
                LogicRow.Inverter = !LogicRow.Inverter;
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            var mousePoint = e.GetPosition(this);
            var uiPoint = OutputPoint;
            // The click zone is an InverterSize square centred on OutputPoint. For a point at (85,
            // 26) it accepts X 81.5–88.5 and Y 22.5–29.5.
            var x = uiPoint.X - 0.5 * InverterSize; var y = uiPoint.Y - 0.5 * InverterSize;
            if (mousePoint.X >= x && mousePoint.X <= uiPoint.X + 0.5 * InverterSize &&
                mousePoint.Y >= y && mousePoint.Y <= uiPoint.Y + 0.5 * InverterSize)
            {
                OnInverterClicked(this, EventArgs.Empty);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (LogicRow != null)
            {
                var connectionPoints = InputPoints;
                var content = (FrameworkElement)Content;
                // Vertical middle of the content in this control's coordinates, where the short
                // horizontal stub is drawn.
                var y = content.TranslatePoint(new Point(), this).Y + (content.DesiredSize.Height / 2.0);
                double outputStart = 0, outputEnd = 0;

                if (connectionPoints.Length > 0)
                {
                    outputStart = connectionPoints.First().Y - 1.0;
                    outputEnd = connectionPoints.Last().Y + 1.0;
                    // The stub runs 21 units right from InverterSize and is drawn only when at
                    // least one input exists.
                    drawingContext.DrawLine(new Pen(Brushes.Black, 1), new Point(InverterSize, y), new Point(InverterSize + 21.0, y));
                }

                // Vertical bus at X = 8 from the first to the last input point, extended one unit
                // each way. With no inputs both ends stay at 0, so nothing visible is drawn.
                drawingContext.DrawLine(new Pen(Brushes.Black, 1), new Point(8, outputStart), new Point(8, outputEnd));
                // The bubble is centred on OutputPoint with diameter InverterSize, matching the
                // click zone in OnMouseUp.
                if (LogicRow.Inverter)
                {
                    drawingContext.DrawEllipse(
                        Brushes.White,
                        new Pen(Brushes.Black, 1),
                        OutputPoint,
                        0.5 * InverterSize,
                        0.5 * InverterSize);
                }
            }
        }

        #endregion
    }
}
