/*
 * Abstract WPF control base for one supply rail shown as a chip, with its view mode, selection
 * state and data row held in dependency properties. Changes to RailView and IsSelected raise
 * direct routed events, which the constructor sends to virtual hooks that subclasses override.
 * Assigning ObservableRailRow subscribes to the row's PropertyChanged and copies the rail NAME
 * into RailNameBindingObject, which drives RailNameBinding and every text block made by
 * CreateRailNameTextBlock. Subclasses build their visuals from CreateBodyBorder, CreatePin and the
 * shared constants, and supply their geometry through the abstract members. Dispose clears the row
 * so that its change handler is detached.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Super_Sequencer_Designer
{
    public abstract class RaldarenRailControl : UserControl, INotifyPropertyChanged, INotifyPropertyChanging, IDisposable
    {
        public static readonly DependencyProperty RailViewProperty;
        public static readonly DependencyProperty ObservableRailRowProperty;
        public static readonly DependencyProperty IsSelectedProperty;
        public static readonly RoutedEvent RailViewChangedEvent;
        public static readonly RoutedEvent IsSelectedChangedEvent;
        public static readonly Brush NormalBrush;
        public static readonly Brush SelectedBrush;

        static RaldarenRailControl()
        {
            // RailView starts as None, and its callback raises RailViewChangedEvent only when the
            // stored value actually changes, so setting the same value again raises nothing.
            RailViewProperty = DependencyProperty.Register("RailView", typeof(RaldarenRailView), typeof(RaldarenRailControl), new PropertyMetadata(RaldarenRailView.None, new PropertyChangedCallback(RailView_Changed)));
            // No metadata callback is given here, because changes to this property are handled in
            // the OnPropertyChanged override.
            ObservableRailRowProperty = DependencyProperty.Register("ObservableRailRow", typeof(ObservableDataRow), typeof(RaldarenRailControl));
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(RaldarenRailControl), new PropertyMetadata(false, new PropertyChangedCallback(IsSelected_Changed)));
            // Direct routing means only handlers attached to the control itself receive these
            // events, so ancestors never see them bubble up.
            RailViewChangedEvent = EventManager.RegisterRoutedEvent("RailViewChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(RaldarenRailControl));
            IsSelectedChangedEvent = EventManager.RegisterRoutedEvent("IsSelectedChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(RaldarenRailControl));
            NormalBrush = new SolidColorBrush(Color.FromArgb((byte)255, (byte)244, (byte)244, (byte)230));
            SelectedBrush = new SolidColorBrush(Color.FromArgb((byte)255, (byte)204, (byte)238, (byte)238));
            // Casts the value to String and returns the first Pad row whose USERNAME equals it, or
            // null if none matches; an empty string skips the lookup and returns null.
            PadConverter = new LambdaConverter((value, targetType, parameter) =>
            {
                var padUserName = (String)value;
                DataSetPrj.PadRow ret = null;
                if (padUserName != String.Empty)
                {
                    ret = ClassStatic.DbWrapper.DsPrj.Pad.FirstOrDefault(p => p.USERNAME == padUserName);
                }
                return ret;
            });
        }

        /// <summary>
        /// Calling this empty static method forces the static constructor to run, so the
        /// properties, events, brushes and PadConverter are registered before any instance needs
        /// them.
        /// </summary>
        public static void Initilize() { }

        /// <summary>
        /// d is the control whose RailView changed, so the event is raised on that same element.
        /// </summary>
        private static void RailView_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UIElement).RaiseEvent(new RoutedEventArgs(RaldarenRailControl.RailViewChangedEvent));
        }

        private static void IsSelected_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UIElement).RaiseEvent(new RoutedEventArgs(RaldarenRailControl.IsSelectedChangedEvent));
        }

        public ObservableDataRow ObservableRailRow
        {
            get { return (ObservableDataRow)GetValue(ObservableRailRowProperty); }
            set { SetValue(ObservableRailRowProperty, value); }
        }
        public RaldarenRailView RailView
        {
            get { return (RaldarenRailView)GetValue(RailViewProperty); }
            set { SetValue(RailViewProperty, value); }
        }
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public event RoutedEventHandler RailViewChanged
        {
            add { AddHandler(RailViewChangedEvent, value); }
            remove { RemoveHandler(RailViewChangedEvent, value); }
        }

        public event RoutedEventHandler IsSelectedChanged
        {
            add { AddHandler(IsSelectedChangedEvent, value); }
            remove { RemoveHandler(IsSelectedChangedEvent, value); }
        }

        public enum RaldarenRailView
        {
            None, SetupView, StatusView, DetailStatusView
        }

        /// <summary>
        /// Both events start with an empty delegate, so they are never null when raised.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };
        public event PropertyChangingEventHandler PropertyChanging = (a, b) => { };

        protected RaldarenRailControl()
        {
            Focusable = true;
            IsTabStop = true;
            Background = new SolidColorBrush(Colors.White);
            // Instance field initializers run before this body, so RailNameBindingObject already
            // exists when the binding to its data property is built.
            RailNameBinding = ClassStatic.CreateBinding(RailNameBindingObject, BindingObject.DataPropertyName, BindingMode.Default);

            // Turns the two routed events into calls to the virtual hooks, so subclasses override
            // OnIsSelectedChanged and OnRailViewChanged instead of subscribing themselves.
            AddHandler(IsSelectedChangedEvent, new RoutedEventHandler(OnIsSelectedChanged));
            AddHandler(RailViewChangedEvent, new RoutedEventHandler(OnRailViewChanged));
        }

        /// <summary>
        /// The finalizer passes false, so it only sets the disposed flag and leaves the dependency
        /// property untouched.
        /// </summary>
        ~RaldarenRailControl()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls do nothing after the first.
            if (!disposed)
            {
                if (disposing)
                {
                    // Setting the row to null goes through OnPropertyChanged, which unhooks the
                    // row's PropertyChanged handler and empties the displayed name.
                    ObservableRailRow = null;
                }

                disposed = true;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == ObservableRailRowProperty)
            {
                // The old row is unhooked first, so a replaced row no longer calls into this
                // control, and the name is reset before any new row sets it again.
                if (e.OldValue != null)
                {
                    (e.OldValue as INotifyPropertyChanged).PropertyChanged -= ObservableRailRow_PropertyChanged;
                    RailNameBindingObject.Data = string.Empty;
                }

                if (e.NewValue != null)
                {
                    ObservableRailRow.PropertyChanged += ObservableRailRow_PropertyChanged;
                    // The new row's DataRow is read as a SupplyRailRow to seed the displayed name
                    // right away, without waiting for a change notification.
                    RailNameBindingObject.Data = (ObservableRailRow.DataRow as DataSetPrj.SupplyRailRow).NAME;
                }
            }
        }
        /// <summary>
        /// Only a change of the supply rail name property updates the shown name, and other
        /// property names are ignored; overrides should call this base method to keep the name in
        /// sync.
        /// </summary>
        protected virtual void ObservableRailRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var row = ObservableRailRow.DataRow as DataSetPrj.SupplyRailRow;

            if (e.PropertyName == ClassObjectProperty.SUPPLYRAIL_NAME.Name)
            {
                RailNameBindingObject.Data = row.NAME;
            }
        }

        /// <summary>
        /// Builds the event args from a lambda such as () =&gt; IsSelected, so the property name
        /// comes from the expression and not from a string literal.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> selectorExpression)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, ClassStatic.CreatePropertyChangedEventArgs(selectorExpression));
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RaldarenRailControlAutomationPeer(this);
        }

        protected virtual void OnRailViewChanged(object sender, RoutedEventArgs e) { }
        protected virtual void OnIsSelectedChanged(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Each call adds one more IsSelectedChanged handler that captures this border. Selecting
        /// the control paints it with SelectedBrush. Deselecting restores NormalBrush and also
        /// resets ViewModeProperty to Display.
        /// </summary>
        protected Border CreateBodyBorder()
        {
            var chipRect = new Border();
            chipRect.DataContext = this;
            chipRect.Background = NormalBrush;
            chipRect.BorderBrush = OutlineStroke;
            chipRect.BorderThickness = new Thickness(1d);
            chipRect.Padding = new Thickness(3d);
            chipRect.Width = RaldarenRailControl.RectangleWidth;
            chipRect.Height = RaldarenRailControl.RectangleHeight;

            AddHandler(RaldarenRailControl.IsSelectedChangedEvent, new RoutedEventHandler((s, e) =>
            {
                if (this.IsSelected)
                {
                    chipRect.Background = SelectedBrush;
                }
                else
                {
                    chipRect.Background = NormalBrush;
                    this.SetValue(ControlExtension.ViewModeProperty, ControlViewMode.Display);
                }
            }));

            return chipRect;
        }

        /// <summary>
        /// Text and ToolTip share RailNameBinding, so both follow the rail name. Long names wrap,
        /// then are cut off with an ellipsis.
        /// </summary>
        protected TextBlock CreateRailNameTextBlock()
        {
            var railName = new TextBlock()
            {
                TextTrimming = TextTrimming.CharacterEllipsis,
                TextWrapping = TextWrapping.Wrap,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            railName.SetBinding(TextBlock.TextProperty, RailNameBinding);
            railName.SetBinding(TextBlock.ToolTipProperty, RailNameBinding);

            return railName;
        }

        /// <summary>
        /// The last Fill assignment wins, so the pin is a PinSize by PinSize square (3 by 3) filled
        /// and outlined in black.
        /// </summary>
        protected Rectangle CreatePin()
        {
            var result = new Rectangle();
            result.Fill = Background;
            result.Stroke = new SolidColorBrush(Colors.Black);
            result.Width = PinSize;
            result.Height = PinSize;
            result.Fill = new SolidColorBrush(Colors.Black);
            return result;
        }

        public double PinSize
        {
            get { return 3; }
        }

        public Brush OutlineStroke
        {
            // Returns a new brush on every read, so each caller gets its own instance.
            get { return new SolidColorBrush(Color.FromRgb(204, 204, 204)); }
        }

        public BindingObject RailNameBindingObject = new BindingObject();
        protected static readonly LambdaConverter PadConverter;
        public readonly Binding RailNameBinding;

        public const double LineStrokeThickness = 1d;
        public const double RectangleHeight = 40d;
        public const double RectangleWidth = 100d;

        /// <summary>
        /// Returns null when no row is assigned or when its DataRow is not a SupplyRailRow.
        /// </summary>
        protected DataSetPrj.SupplyRailRow RailRow
        {
            get
            {
                if (this.ObservableRailRow == null) return null;

                return this.ObservableRailRow.DataRow as DataSetPrj.SupplyRailRow;
            }
        }

        /// <summary>
        /// Subclasses supply the selectable area and the margins and widths for connection start
        /// and end.
        /// </summary>
        public abstract Rect SelectableRect
        {
            get;
        }

        public abstract Thickness ConnectStartMargin
        {
            get;
        }

        public abstract Thickness ConnectEndMargin
        {
            get;
        }

        public abstract double ConnectStartWidth
        {
            get;
        }

        public abstract double ConnectEndWidth 
        {
            get;
        }

        private bool disposed;

        public class RaldarenRailControlAutomationPeer : FrameworkElementAutomationPeer
        {
            public RaldarenRailControlAutomationPeer(RaldarenRailControl owner)
                : base(owner)
            { }

            private RaldarenRailControl Rail
            {
                get { return (RaldarenRailControl)this.Owner; }
            }

            /// <summary>
            /// Combines the screen position of the control's top-left corner with its rendered
            /// size.
            /// </summary>
            protected override Rect GetBoundingRectangleCore()
            {
                return new Rect(Rail.PointToScreen(new Point(0, 0)), Rail.RenderSize);
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                return AutomationControlType.Pane;
            }

            protected override string GetAutomationIdCore()
            {
                // The automation id is the rail's NAME, read through RailRow at the time of the
                // query.
                return Rail.RailRow.NAME;
            }
        }
    }
}
