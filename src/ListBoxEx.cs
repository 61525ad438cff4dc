/*
 * Extends the WPF ListBox with an item template built in code. Each item is laid out in five grid
 * columns: a "(" before the first item, the item content, a delete button, a separator after every
 * item but the last, and a ")" after the last item. The constructor assembles the template, its
 * triggers and the items panel with FrameworkElementFactory, and each template part reads its
 * style, margin or visibility from the owning ListBoxEx through an ancestor binding. Items are
 * reordered by dragging within one list: each ListBoxExItem offers itself as drag data,
 * OnPreviewDragOver keeps a single insertion marker on the gap under the pointer, and OnDrop turns
 * that marker into an ItemMoving event carrying old and new indices. The delete button raises
 * ItemDeleting with the item's data, and nothing here changes the item collection itself, so both
 * changes are left to the events' handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Automation.Peers;
using System.Linq.Expressions;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Shapes;
using Super_Sequencer_Designer.Properties;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Logical model of listbox element is ListBoxEx.ListBoxExItem:
    /// (LeftFrame, SeperatorFrame, DeleteButtonFrame, MainFrame, RightFrame)
    ///          
    /// </summary>
    public class ListBoxEx : ListBox, INotifyPropertyChanged
    {
        /// <summary>
        /// Used by every item's ContentPresenter as its Content binding. With no path it binds to
        /// the item data itself, passed through ItemConverter when one is set. WPF seals a binding
        /// once it is in use, so ItemConverter has to be set before item containers are generated.
        /// </summary>
        private Binding itemDesignerBinding = new Binding();

        /////////////////////////////////////////////////////////////////////////////////////////
        ///                                                                                    //
        /// Nested Enum and Class Definitions
        ///
        ///  

        /// <summary>
        /// Specifies HOW to show seperator.
        /// </summary>
        public enum SeperatorVisible
        {
            /// <summary>
            /// Each value is a distinct bit, so values can be combined. None occupies bit 0 rather
            /// than being zero, and SeperatorVisibilityConverter never tests it.
            /// </summary>
            None = 1 << 0x000,
            First = 1 << 0x001,
            Middle = 1 << 0x002,
            Last = 1 << 0x003
        }
        /// <summary>
        /// Decides one template part's visibility from three bound values: the list's ItemsSource,
        /// the item shown in the container, and the value to return when the part is not shown.
        /// </summary>
        private class SeperatorVisibilityConverter : IMultiValueConverter
        {
            /// <summary>
            /// Positions for which Convert returns Visible; fixed per template part by
            /// BindingSeperatorVisibility.
            /// </summary>
            private SeperatorVisible m_seperatorVisible;

            public SeperatorVisibilityConverter(SeperatorVisible seperatorVisible)
            {
                m_seperatorVisible = seperatorVisible;
            }
            public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Only ItemsSource is enumerated. Items added straight to Items without an
                // ItemsSource leave enumerable null, and every part then gets the invisible value.
                IEnumerable enumerable = value[0] as IEnumerable;
                int index = 0;
                int count = 0;
                Visibility seperatorInvisible = Visibility.Collapsed;
                // Without a third value the fallback stays Collapsed.
                if(value.Length > 2)
                {
                    seperatorInvisible = (Visibility)value[2];
                }
                if (enumerable == null)
                {
                    return seperatorInvisible;
                }
                // The position is found by reference equality. If the same object occurs twice the
                // last match wins, and if it is absent index stays 0, so the item is treated as
                // first.
                foreach (object item in enumerable)
                {
                    if (item == value[1])
                    {
                        index = count;
                    }
                    count++;
                }
                bool isFirstItem = index == 0;
                // Middle is true for every position but the last, first included. With three
                // items, index 0 is first and middle, index 1 is middle only, and index 2 is last
                // only. One item is first and last, and an empty source counts as first only.
                bool isMiddleItem = (count > 0) && (index != (count - 1));
                bool isLastItem = (index == (count - 1));

                // Any matching position makes the part visible. With three items the separator
                // shows after items 0 and 1, "(" on item 0 and ")" on item 2.
                if ((isFirstItem && ClassStatic.HasFlag(m_seperatorVisible, SeperatorVisible.First)) ||
                    (isLastItem && ClassStatic.HasFlag(m_seperatorVisible, SeperatorVisible.Last)) ||
                    (isMiddleItem && ClassStatic.HasFlag(m_seperatorVisible, SeperatorVisible.Middle)))
                {
                    return Visibility.Visible;
                }
                return seperatorInvisible;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                // The multi-binding is OneWay, so values never flow back.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Defines ListBoxEx.ListBoxExItem visual behavour when mouse is insided.
        /// </summary>
        public enum DisplayOption
        {
            /// <summary>
            /// The OrVisibleOnMouseHover options give the state in their name while the pointer is
            /// away and Visible while it is over the item; the two converters in the constructor
            /// implement this mapping.
            /// </summary>
            Collapsed = 1,
            Hidden = 2,
            VisibleAlways = 3,
            CollapsedOrVisibleOnMouseHover = 4,
            HiddenOrVisibleOnMouseHover = 5
        }
        /////////////////////////////////////////////////////////////////////////////////////////
        ///                                                                                    //
        /// Nested Event Delaration
        ///
        ///  

        /// <summary>
        /// Delegate for moving event handle function.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ItemMovingHandler(object sender, ItemMovingRoutedEventArgs e);

        /////////////////////////////////////////////////////////////////////////////////////////
        ///                                                                                    //
        /// Routed Event Definitions
        ///
        ///  
        public static readonly RoutedEvent ItemMovingEvent =
            EventManager.RegisterRoutedEvent("ItemMoving", RoutingStrategy.Bubble, typeof(ItemMovingHandler), typeof(ListBoxEx));

        /// <summary>
        /// Raised by a delete button with the item's data object, not the button, as the event
        /// source.
        /// </summary>
        public static readonly RoutedEvent ItemDeletingEvent =
            EventManager.RegisterRoutedEvent("ItemDeleting", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ListBoxEx));

        /////////////////////////////////////////////////////////////////////////////////////////
        ///                                                                                    //
        /// Dependency Property Definitions
        ///
        ///  
        public static readonly DependencyProperty AllowDragItemProperty =
            DependencyProperty.Register("AllowDragItem", typeof(bool), typeof(ListBoxEx));

        /// <summary>
        /// When false, OnPreviewMouseDown skips its manual selection and OnSelectionChanged clears
        /// any selection that is made anyway.
        /// </summary>
        public static readonly DependencyProperty AllowSelectionProperty =
            DependencyProperty.Register("AllowSelection", typeof(bool), typeof(ListBoxEx));

        /// <summary>
        /// These style, margin and visibility properties are registered as attached, but the item
        /// template reads them through a FindAncestor binding to the ListBoxEx, so the values set
        /// on the list itself are what its items use.
        /// </summary>
        public static readonly DependencyProperty LeftBriefStyleProperty =
            DependencyProperty.RegisterAttached("LeftBriefStyle", typeof(Style), typeof(ListBoxEx),
            new FrameworkPropertyMetadata(new Style(), FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty RightBriefStyleProperty =
        DependencyProperty.RegisterAttached("RightBriefStyle", typeof(Style), typeof(ListBoxEx),
        new FrameworkPropertyMetadata(new Style(), FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty DeleteButtonStyleProperty =
        DependencyProperty.RegisterAttached("DeleteButtonStyle", typeof(Style), typeof(ListBoxEx),
        new FrameworkPropertyMetadata(new Style(), FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The Collapsed default keeps delete buttons out of the layout until another display
        /// option is chosen.
        /// </summary>
        public static readonly DependencyProperty DeleteButtonDisplayOptionProperty =
        DependencyProperty.RegisterAttached("DeleteButtonDisplayOption", typeof(DisplayOption), typeof(ListBoxEx),
        new FrameworkPropertyMetadata(DisplayOption.Collapsed, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Defines margin of items data.
        /// </summary>
        public static readonly DependencyProperty ItemMarginProperty =
        DependencyProperty.RegisterAttached("ItemMargin", typeof(Thickness), typeof(ListBoxEx),
        new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Defines visual style of seperator.
        /// </summary>
        public static readonly DependencyProperty SeperatorStyleProperty =
        DependencyProperty.RegisterAttached("SeperatorStyle", typeof(Style), typeof(ListBoxEx),
        new FrameworkPropertyMetadata(new Style(), FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Whether items in ListBoxEx are arranged in StackPanel.
        /// </summary>
        public static readonly DependencyProperty WrapAlwaysProperty =
        DependencyProperty.Register("WrapAlways", typeof(bool), typeof(ListBoxEx));

        /// <summary>
        /// Defines whether highlight ListBoxEx with a red frame.
        /// </summary>
        public static readonly DependencyProperty HighlighterVisibilityProperty =
        DependencyProperty.Register("HighlighterVisibility", typeof(Visibility), typeof(ListBoxEx), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Together with HighlighterVisibility this decides whether OnRender draws a frame; on its
        /// own it gives the thin black one.
        /// </summary>
        public static readonly DependencyProperty IsBorderVisibleProperty =
        DependencyProperty.Register("IsBorderVisibleProperty", typeof(bool), typeof(ListBoxEx));

        /// <summary>
        /// Applies to the whole grids holding "(" and ")", on top of the per-item visibility chosen
        /// by SeperatorVisibilityConverter.
        /// </summary>
        public static readonly DependencyProperty BriefVisibilityProperty =
            DependencyProperty.RegisterAttached("BriefVisibility", typeof(Visibility), typeof(ListBoxEx),
            new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.None));


        /// <summary>
        /// The value SeperatorVisibilityConverter returns for positions it does not enable.
        /// Collapsed frees the column, while Hidden keeps its width.
        /// </summary>
        public static readonly DependencyProperty SeperatorInvisibleValueProperty =
            DependencyProperty.RegisterAttached("SeperatorInvisibleValue", typeof(Visibility), typeof(ListBoxEx),
            new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Names the delete button factory so the mouse-over trigger's setter can target it inside
        /// each item.
        /// </summary>
        private const string DeleteButtonName = "DeleteButton";
        private static readonly ImageSource DeleteNormalImageSource = null;
        private static readonly ImageSource DeleteHoverImageSource = null;

        /// <summary>
        /// These handlers are created once per list in the constructor and attached to the delete
        /// button factory, so every generated button shares them.
        /// </summary>
        private RoutedEventHandler deleteButton_Click;
        private MouseEventHandler deleteButton_MouseEnter;
        private MouseEventHandler deleteButton_MouseLeave;

        /// <summary>
        /// Static, so one insertion marker and one delete highlight are shared by all ListBoxEx
        /// instances, and any list's drag handlers may detach the marker.
        /// </summary>
        private static InsertionAdorner m_insertionAdorner = null;
        private static Adorner m_highlightAdorner = null;

        static ListBoxEx()
        {
            // Both images are loaded once, when the type is first used, and shared by every delete
            // button.
            DeleteNormalImageSource = Properties.Resources.delete_row.ToImageSource();
            DeleteHoverImageSource = Properties.Resources.delete_row_hl.ToImageSource();

        }

        public ListBoxEx()
        {
            this.BorderThickness = new Thickness();
            // Without AllowDrop the drag and drop overrides below would never be called.
            this.AllowDrop = true;
            this.Foreground = Brushes.Black;
            AllowSelection = true;
            AllowDragItem = true;
            // A fresh style is created so the template setter added near the end of the
            // constructor goes into this list's own item style.
            this.ItemContainerStyle = new Style();
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            WrapAlways = false;

            //Handles

            deleteButton_Click = (s, e) =>
           {
               // The sender is the ImageButton from the item template. Its DataContext is the
               // item's data, which becomes the ItemDeleting source.
               ImageButton button = s as ImageButton;
               this.RaiseEvent(new RoutedEventArgs(ItemDeletingEvent, button.DataContext));
           };

            // Outlines the whole item container with a red dashed rounded rectangle while the
            // pointer is on its delete button, marking the item the button belongs to.
            deleteButton_MouseEnter = (s, e) =>
            {
                object dataContext = (s as ImageButton).DataContext;
                FrameworkElement container = this.ItemContainerGenerator.ContainerFromItem(dataContext) as FrameworkElement;
                var adornerLayer = AdornerLayer.GetAdornerLayer(container);

                Rectangle r = new Rectangle();
                r.RadiusX = 3;
                r.RadiusY = 3;
                r.Stroke = Brushes.Red;
                r.StrokeDashArray = new DoubleCollection(new double[] { 6 });
                // The reference is kept in the static field so MouseLeave can remove this exact
                // adorner.
                m_highlightAdorner = new FrameworkElementAdorner(container, r, 0, 0, new Thickness());
                adornerLayer.Add(m_highlightAdorner);
            };

            deleteButton_MouseLeave = (s, e) =>
            {
                object dataContext = (s as ImageButton).DataContext;
                FrameworkElement container = this.ItemContainerGenerator.ContainerFromItem(dataContext) as FrameworkElement;
                // The container or its adorner layer may be missing when the item is no longer
                // generated; in that case nothing is removed.
                if (container != null)
                {
                    var adornerLayer = AdornerLayer.GetAdornerLayer(container);
                    if (adornerLayer != null)
                    {
                        adornerLayer.Remove(m_highlightAdorner);
                    }
                }
            };

            //////////////////////////////////////////////////////////////////////////
            //
            //LogicalTree definition
            ControlTemplate ct = new ControlTemplate();
            // The list's own template is only an ItemsPresenter, so the base ListBox border and
            // scrolling chrome are not part of it.
            ct.VisualTree = new FrameworkElementFactory(typeof(ItemsPresenter));
            this.Template = ct;

            /////////////////////////////////////////////////////////////////////////
            //
            //

            var leftBrief = new FrameworkElementFactory(typeof(ContentControlEx));
            // Left part: a literal "(" shown only for the first item, inside a grid whose
            // visibility follows BriefVisibility.
            leftBrief.SetValue(ContentControlEx.StyleProperty, CreateTemplateBinding(LeftBriefStyleProperty));
            leftBrief.SetValue(ContentControlEx.ContentProperty, "(");
            BindingSeperatorVisibility(leftBrief, SeperatorVisible.First);

            var itemFrame = new FrameworkElementFactory(typeof(ContentPresenter));
            // Content comes from the shared pathless binding, so it is the item data passed
            // through ItemConverter.
            itemFrame.SetBinding(ContentPresenter.ContentProperty, itemDesignerBinding);
            itemFrame.SetValue(ContentPresenter.MarginProperty, CreateTemplateBinding(ItemMarginProperty));

            var seperator = new FrameworkElementFactory(typeof(ContentControlEx));
            seperator.SetValue(ContentControlEx.StyleProperty, CreateTemplateBinding(SeperatorStyleProperty));
            // The separator uses the Middle flag, which the converter sets for every item but the
            // last.
            BindingSeperatorVisibility(seperator, SeperatorVisible.Middle);

            var deleteButtonFrame = new FrameworkElementFactory(typeof(ImageButton), DeleteButtonName);
            deleteButtonFrame.SetValue(ContentControlEx.StyleProperty, CreateTemplateBinding(DeleteButtonStyleProperty));
            deleteButtonFrame.SetValue(ImageButton.NormalImageProperty, DeleteNormalImageSource);
            deleteButtonFrame.SetValue(ImageButton.HoverImageProperty, DeleteHoverImageSource);
            deleteButtonFrame.SetValue(ImageButton.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            // Equal minimum and maximum widths of 10 fix the button column's width.
            deleteButtonFrame.SetValue(ImageButton.MinWidthProperty, (double)10);
            deleteButtonFrame.SetValue(ImageButton.MaxWidthProperty, (double)10);
            deleteButtonFrame.AddHandler(ImageButton.MouseEnterEvent, deleteButton_MouseEnter);
            deleteButtonFrame.AddHandler(ImageButton.MouseLeaveEvent, deleteButton_MouseLeave);
            deleteButtonFrame.AddHandler(ImageButton.ClickEvent, deleteButton_Click);

            /*
             Use converter to convert DisplayOption visibility to true Visibility which
             matchs the desing idea.
             */
            Binding deleteButtonVisibilityBinding = CreateTemplateBinding(ListBoxEx.DeleteButtonDisplayOptionProperty);
            // Resting visibility. Collapsed and CollapsedOrVisibleOnMouseHover give Collapsed,
            // Hidden and HiddenOrVisibleOnMouseHover give Hidden, and only VisibleAlways gives
            // Visible. Any other value stays Collapsed.
            deleteButtonVisibilityBinding.Converter = new LambdaConverter((value, targetType, parameter) =>
            {
                DisplayOption option = (DisplayOption)value;
                var visible = Visibility.Collapsed;
                if (option == DisplayOption.Collapsed || option == DisplayOption.CollapsedOrVisibleOnMouseHover)
                {
                    visible = Visibility.Collapsed;
                }
                else if (option == DisplayOption.Hidden || option == DisplayOption.HiddenOrVisibleOnMouseHover)
                {
                    visible = Visibility.Hidden;
                }
                else if (option == DisplayOption.VisibleAlways)
                {
                    visible = Visibility.Visible;
                }

                return visible;
            }, null);
            deleteButtonFrame.SetValue(ImageButton.VisibilityProperty, deleteButtonVisibilityBinding);

            // Right part: a literal ")" shown only for the last item.
            var rightBrief = new FrameworkElementFactory(typeof(ContentControlEx));
            rightBrief.SetValue(ContentControlEx.StyleProperty, CreateTemplateBinding(RightBriefStyleProperty));
            rightBrief.SetValue(ContentControlEx.ContentProperty, ")");
            BindingSeperatorVisibility(rightBrief, SeperatorVisible.Last);


            var descriptionFrame = new FrameworkElementFactory(typeof(Grid));
            descriptionFrame.AppendChild(leftBrief);
            descriptionFrame.SetValue(ContentControlEx.VisibilityProperty, CreateTemplateBinding(BriefVisibilityProperty));

            var briefFrame = new FrameworkElementFactory(typeof(Grid));
            briefFrame.AppendChild(rightBrief);
            briefFrame.SetValue(ContentControlEx.VisibilityProperty, CreateTemplateBinding(BriefVisibilityProperty));

            //Binding of main frame
            var mainFrame = new FrameworkElementFactory(typeof(Grid), "grid");
            // Five columns, in order: the "(" frame, the item content, the delete button, the
            // separator and the ")" frame.
            var c1 = new FrameworkElementFactory(typeof(ColumnDefinition));
            var c2 = new FrameworkElementFactory(typeof(ColumnDefinition));
            var c3 = new FrameworkElementFactory(typeof(ColumnDefinition));
            var c4 = new FrameworkElementFactory(typeof(ColumnDefinition));
            var c5 = new FrameworkElementFactory(typeof(ColumnDefinition));


            // new GridLength() is Auto with value 0, so these columns size to their content. c2
            // keeps the ColumnDefinition default of one star and takes the remaining width.
            c1.SetValue(ColumnDefinition.WidthProperty, new GridLength());
            c3.SetValue(ColumnDefinition.WidthProperty, new GridLength());
            c4.SetValue(ColumnDefinition.WidthProperty, new GridLength());
            c5.SetValue(ColumnDefinition.WidthProperty, new GridLength());

            mainFrame.AppendChild(c1);
            mainFrame.AppendChild(c2);
            mainFrame.AppendChild(c3);
            mainFrame.AppendChild(c4);
            mainFrame.AppendChild(c5);

            descriptionFrame.SetValue(Grid.ColumnProperty, 0);
            itemFrame.SetValue(Grid.ColumnProperty, 1);
            deleteButtonFrame.SetValue(Grid.ColumnProperty, 2);
            seperator.SetValue(Grid.ColumnProperty, 3);
            briefFrame.SetValue(Grid.ColumnProperty, 4);

            mainFrame.AppendChild(descriptionFrame);
            mainFrame.AppendChild(itemFrame);
            mainFrame.AppendChild(deleteButtonFrame);
            mainFrame.AppendChild(seperator);
            mainFrame.AppendChild(briefFrame);

            // A transparent rather than null background makes empty parts of the grid hit-testable
            // for the mouse-over trigger and for finding the drag target.
            mainFrame.SetValue(Grid.BackgroundProperty, System.Windows.Media.Brushes.Transparent);

            /////////////////////////////////////////////////////////////////////////
            // Design listbox item template for this listbox
            /////////////////////////////////////////////////////////////////////////
            ControlTemplate listBoxItemControlTemplate = new ControlTemplate(typeof(ListBoxItem));
            // This template replaces ListBoxItem's default look for every container of this list,
            // through the ItemContainerStyle setter below.
            listBoxItemControlTemplate.VisualTree = mainFrame;

            /////////////////////////////////////////////////////////////////////////
            //
            //Some trigger is needed.
            Trigger mouseOverTrigger = new Trigger();
            // While the pointer is over an item, the delete button's visibility is recomputed.
            // Collapsed stays Collapsed, Hidden stays Hidden, and VisibleAlways and both
            // OrVisibleOnMouseHover options become Visible.
            mouseOverTrigger.Property = System.Windows.Controls.Control.IsMouseOverProperty;
            mouseOverTrigger.Value = true;
            Binding displayOptionBinding = new Binding(DeleteButtonDisplayOptionProperty.Name);
            displayOptionBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListBoxEx), 1);
            displayOptionBinding.Converter = new LambdaConverter((value, targetType, parameter) =>
            {
                // The converter ignores the bound value and reads the option directly from the
                // ListBoxEx passed as ConverterParameter.
                var listBoxEx = parameter as ListBoxEx;
                switch (listBoxEx.DeleteButtonDisplayOption)
                {
                    case DisplayOption.Collapsed: return Visibility.Collapsed;
                    case DisplayOption.Hidden: return Visibility.Hidden;
                    default: return Visibility.Visible;
                }
            }, null);
            displayOptionBinding.ConverterParameter = this;
            // The setter targets the button by its factory name, and while the trigger is active
            // it takes precedence over the resting visibility binding.
            mouseOverTrigger.Setters.Add(new Setter(Control.VisibilityProperty, displayOptionBinding, deleteButtonFrame.Name));

            listBoxItemControlTemplate.Triggers.Add(mouseOverTrigger);

            //Highlight the selected item
            Trigger selectTrigger = new Trigger();
            selectTrigger.Property = System.Windows.Controls.Primitives.Selector.IsSelectedProperty;
            selectTrigger.Value = true;
            // Selected items get the system highlight brush as the background of the grid named
            // "grid"; the dynamic resource follows changes to system colours.
            selectTrigger.Setters.Add(new Setter(Panel.BackgroundProperty, new DynamicResourceExtension(SystemColors.HighlightBrushKey), mainFrame.Name));
            listBoxItemControlTemplate.Triggers.Add(selectTrigger);

            var itemStyleSetter = new Setter();
            itemStyleSetter.Property = System.Windows.Controls.Control.TemplateProperty;
            itemStyleSetter.Value = listBoxItemControlTemplate;

            // Every generated container receives the item template through this setter.
            this.ItemContainerStyle.Setters.Add(itemStyleSetter);
            UpdateItemsPanel();

            // Cycle makes arrow-key navigation wrap from the last item to the first and back.
            KeyboardNavigation.SetDirectionalNavigation(this, KeyboardNavigationMode.Cycle);
        }

        /////////////////////////////////////////////////////////////////////////////////////
        //
        //  Registered Event Handles
        //

        /// <summary>
        /// Called when an item is being deleted.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnItemDeleting(object sender, RoutedEventArgs e)
        {

        }

        ~ListBoxEx()
        {
            this.RemoveHandler(ItemDeletingEvent, new RoutedEventHandler(OnItemDeleting));
            this.RemoveHandler(ImageButton.ClickEvent, deleteButton_Click);
            this.RemoveHandler(ImageButton.MouseEnterEvent, deleteButton_MouseEnter);
            this.RemoveHandler(ImageButton.MouseLeaveEvent, deleteButton_MouseLeave);
        }

        /// <summary>
        /// Get container of a characteristic type in some ListBox item.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        public T GetContainer<T>(object item) where T : DependencyObject
        {
            // Finds the container generated for item and returns the first element of type T in
            // its subtree, as listed by GetSubTreeFlat, or null when none matches. A container
            // must already have been generated for item.
            return (this.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem).
                GetSubTreeFlat().Select(o => o as T).Where(o => o != null).FirstOrDefault();
        }

        /// <summary>
        /// Defines visual style of a seperator
        /// </summary>
        public Style SeperatorStyle
        {
            get { return (Style)GetValue(SeperatorStyleProperty); }
            set { SetValue(SeperatorStyleProperty, value); }
        }
        public Visibility SeperatorInvisibleValue
        {
            get { return (Visibility)GetValue(SeperatorInvisibleValueProperty); }
            set { SetValue(SeperatorInvisibleValueProperty, value); }
        }

        /// <summary>
        /// Defines margin of  items in ListBoxEx
        /// </summary>
        public Thickness ItemMargin
        {
            get { return (Thickness)GetValue(ItemMarginProperty); }
            set { SetValue(ItemMarginProperty, value); }
        }

        /// <summary>
        /// Converter of data items in ListBoxEx
        /// </summary>
        public IValueConverter ItemConverter
        {
            // Reads and writes the converter of itemDesignerBinding, so it applies to every item's
            // content at once.
            get { return itemDesignerBinding.Converter; }
            set { itemDesignerBinding.Converter = value; }

        }
        public Visibility BriefVisibility
        {
            get { return (Visibility)GetValue(BriefVisibilityProperty); }
            set { SetValue(BriefVisibilityProperty, value); }
        }

        public Style RightBriefStyle
        {
            get { return (Style)GetValue(RightBriefStyleProperty); }
            set { SetValue(RightBriefStyleProperty, value); }
        }
        public Style LeftBriefStyle
        {
            get { return (Style)GetValue(LeftBriefStyleProperty); }
            set { SetValue(LeftBriefStyleProperty, value); }
        }

        public Style DeleteButtonStyle
        {
            get { return (Style)GetValue(DeleteButtonStyleProperty); }
            set { SetValue(DeleteButtonStyleProperty, value); }
        }

        public DisplayOption DeleteButtonDisplayOption
        {
            get { return (DisplayOption)GetValue(DeleteButtonDisplayOptionProperty); }
            set { SetValue(DeleteButtonDisplayOptionProperty, value); }
        }
        public bool AllowDragItem
        {
            get { return (bool)GetValue(AllowDragItemProperty); }
            set
            {
                SetValue(AllowDragItemProperty, value);
                // PropertyChanged is raised only when the value is set through this property, not
                // through SetValue or a binding. Containers follow the dependency property through
                // their own binding either way.
                RaisePropertyChanged(this, () => this.AllowDragItem);
            }
        }
        public bool AllowSelection
        {
            get { return (bool)GetValue(AllowSelectionProperty); }
            set { SetValue(AllowSelectionProperty, value); }
        }

        public Visibility HighlighterVisibility
        {
            get { return (Visibility)GetValue(HighlighterVisibilityProperty); }
            set { SetValue(HighlighterVisibilityProperty, value); }
        }
        public bool IsBorderVisible
        {
            get { return (bool)GetValue(IsBorderVisibleProperty); }
            set { SetValue(IsBorderVisibleProperty, value); }
        }
        /// <summary>
        /// Show items in a vertical stack if WrapAlways is true, otherwise in a wrapping row.
        /// </summary>
        public bool WrapAlways
        {
            get { return (bool)GetValue(WrapAlwaysProperty); }
            set { SetValue(WrapAlwaysProperty, value); }
        }

        /// <summary>
        /// Moving event handler
        /// </summary>
        public event ItemMovingHandler ItemMoving
        {
            // Handlers receive the ItemMovingRoutedEventArgs built in OnDrop.
            add { this.AddHandler(ItemMovingEvent, value); }
            remove { this.RemoveHandler(ItemMovingEvent, value); }
        }

        /// <summary>
        /// Deleting event handler
        /// </summary>
        public event RoutedEventHandler ItemDeleting
        {
            add { this.AddHandler(ItemDeletingEvent, value); }
            remove { this.RemoveHandler(ItemDeletingEvent, value); }
        }

        /// <summary>
        /// Handles dependency propertyies changed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // WrapAlways swaps the items panel. HighlighterVisibility only changes the frame drawn
            // in OnRender, so a redraw is requested.
            base.OnPropertyChanged(e);
            if (e.Property == ListBoxEx.WrapAlwaysProperty)
            {
                UpdateItemsPanel();
            }
            else if (e.Property == ListBoxEx.HighlighterVisibilityProperty)
            {
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// Cancels "cross drag" operation.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            // Escape cancels the drag, so the insertion marker is removed at once instead of
            // waiting for a drop or a leave.
            base.OnQueryContinueDrag(e);

            if (e.EscapePressed && m_insertionAdorner != null)
            {
                m_insertionAdorner.Detach();
                m_insertionAdorner = null;
            }
        }

        /// <summary>
        /// Handle item drag enter event, to check whether "cross drag" operation exist
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            // The drag data is read as the ListBoxExItem that started the drag. Anything else
            // gives no source list, and the drop is refused.
            ListBoxEx source =
                ItemsControl.ItemsControlFromItemContainer(e.Data.GetData(typeof(ListBoxExItem)) as ListBoxExItem) as ListBoxEx;
            if (source == null)
            {
                e.Effects = DragDropEffects.None;
            }
            else
            {
                // The position is measured against the source list. A pointer outside its bounds
                // means the drag entered from elsewhere, and it is refused.
                Point p = e.GetPosition(source);
                if ((p.X < 0) || (p.Y < 0) ||
                   (p.X > source.ActualWidth) || (p.Y > source.ActualHeight))
                {
                    e.Effects = DragDropEffects.None;
                }
            }
            // Marked handled in every case, so the event goes no further up the tree.
            e.Handled = true;
        }

        //Show the insertion marker while an item is dragged over this list
        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            base.OnPreviewDragOver(e);
            // Only drags carrying a ListBoxExItem are considered; all others are refused and
            // marked handled.
            if (e.Data.GetDataPresent(typeof(ListBoxEx.ListBoxExItem)))
            {
                ListBoxExItem sourceItem = e.Data.GetData(typeof(ListBoxEx.ListBoxExItem)) as ListBoxEx.ListBoxExItem;
                ListBoxEx sourceListBox = ItemsControl.ItemsControlFromItemContainer(sourceItem) as ListBoxEx;
                // Reordering is limited to the list the item came from. A drag over any other list
                // removes the marker and is refused.
                if (sourceListBox == this)
                {
                    // Finds the item container under the pointer, which is null over empty space.
                    // In that case no marker is changed, but the drop stays allowed.
                    ListBoxEx.ListBoxExItem item = sourceListBox.ContainerFromElement(e.OriginalSource as DependencyObject) as ListBoxEx.ListBoxExItem;
                    int sourceListBoxExItemIndex = sourceListBox.ItemContainerGenerator.IndexFromContainer(sourceItem);
                    int targetListBoxExItemIndex = item != null ? sourceListBox.ItemContainerGenerator.IndexFromContainer(item) : -1;
                    if (item != null && sourceItem != item)
                    {

                        Point position = e.GetPosition(item);
                        bool isInFirstHalf;
                        // The half is judged on Y only, for both the stack and the wrap layout.
                        isInFirstHalf = position.Y < item.ActualHeight / 2;

                        bool drawInsertionArrow = true;
                        // When the target is the source itself or its neighbour, some gaps are the
                        // source's current place and would move nothing. For example, with source
                        // 3, the lower half of item 2 marks the gap between 2 and 3, so no arrow
                        // is shown; the upper half of item 2 does get one.
                        int step = Math.Abs(sourceListBoxExItemIndex - targetListBoxExItemIndex);
                        if (step <= 1)
                        {
                            if (targetListBoxExItemIndex < sourceListBoxExItemIndex && !isInFirstHalf)
                            {
                                drawInsertionArrow = false;
                            }
                            else if (targetListBoxExItemIndex > sourceListBoxExItemIndex & isInFirstHalf)
                            {
                                drawInsertionArrow = false;
                            }
                            else if (targetListBoxExItemIndex == sourceListBoxExItemIndex)
                            {
                                drawInsertionArrow = false;
                            }
                            // A marker left from an earlier position is removed, so it does not
                            // point at a gap that would move nothing.
                            if (drawInsertionArrow == false && m_insertionAdorner != null)
                            {
                                m_insertionAdorner.Detach();
                                m_insertionAdorner = null;
                            }
                        }
                        if (drawInsertionArrow)
                        {
                            // The marker is only detached and recreated when it would mark a
                            // different gap.
                            bool needRedrawInsertionArrow = true;
                            if (m_insertionAdorner != null)
                            {
                                int adornedElementIndex = sourceListBox.ItemContainerGenerator.IndexFromContainer(m_insertionAdorner.AdornedElement);
                                // A neighbour's facing half names the same gap as the adorned
                                // element. For example, with the marker on item 4, the lower half
                                // of item 3 is the gap between 3 and 4, so the existing marker is
                                // kept.
                                if (Math.Abs(adornedElementIndex - targetListBoxExItemIndex) == 1)
                                {
                                    if (targetListBoxExItemIndex < adornedElementIndex && !isInFirstHalf)
                                    {
                                        needRedrawInsertionArrow = false;
                                    }
                                    else if (targetListBoxExItemIndex > adornedElementIndex & isInFirstHalf)
                                    {
                                        needRedrawInsertionArrow = false;
                                    }
                                }
                                // The same element and the same half is the same gap.
                                if (m_insertionAdorner.AdornedElement == item && m_insertionAdorner.IsInFirstHalf == isInFirstHalf)
                                {
                                    needRedrawInsertionArrow = false;
                                }
                            }

                            if (needRedrawInsertionArrow)
                            {
                                // Reuses the old marker's adorner layer when there is one,
                                // otherwise takes the layer of the item under the pointer.
                                AdornerLayer adornerLayer = null;
                                if (m_insertionAdorner != null)
                                {
                                    adornerLayer = m_insertionAdorner.AdornerLayer;
                                    m_insertionAdorner.Detach();
                                    m_insertionAdorner = null;
                                }
                                else
                                {
                                    adornerLayer = AdornerLayer.GetAdornerLayer(item);
                                }
                                m_insertionAdorner = new InsertionAdorner(this.WrapAlways, isInFirstHalf, item, adornerLayer);
                            }

                        }
                    }
                    e.Effects = DragDropEffects.Move;
                    //The above code is very significient, or nothing would happen after drop
                    e.Handled = true;
                }
                else
                {
                    if (m_insertionAdorner != null)
                    {
                        m_insertionAdorner.Detach();
                        m_insertionAdorner = null;
                    }
                    e.Effects = DragDropEffects.None;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Detach Adorn if "cross drag" operation is not completed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDragLeave(DragEventArgs e)
        {
            // DragLeave also fires when the pointer crosses between child elements, so the marker
            // is removed only when the pointer is really outside the source list's bounds.
            base.OnDragLeave(e);
            ListBoxEx listBoxEx =
                ItemsControl.ItemsControlFromItemContainer(e.Data.GetData(typeof(ListBoxExItem)) as ListBoxEx.ListBoxExItem) as ListBoxEx;
            if (listBoxEx != null)
            {
                Point p = e.GetPosition(listBoxEx);
                if ((p.X < 0) || (p.Y < 0) ||
                   (p.X > listBoxEx.ActualWidth) || (p.Y > listBoxEx.ActualHeight))
                {
                    if (m_insertionAdorner != null)
                    {
                        m_insertionAdorner.Detach();
                        m_insertionAdorner = null;
                    }
                }
            }
            // Marked handled whether or not the marker was removed.
            e.Handled = true;
        }

        /// <summary>
        /// Call item moving event and detach dash border adorner.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            // Without a marker no gap was chosen, and the drop does nothing.
            if (m_insertionAdorner != null)
            {
                ListBoxExItem sourceItem = e.Data.GetData(typeof(ListBoxEx.ListBoxExItem)) as ListBoxEx.ListBoxExItem;
                ListBoxExItem targetItem = m_insertionAdorner.AdornedElement as ListBoxEx.ListBoxExItem;
                // Both items are located by content in Items; IndexOf returns the first match if
                // the same object appears twice.
                if (targetItem != null && this.Items.Contains(sourceItem.Content) && this.Items.Contains(targetItem.Content))
                {
                    int sourceItemIndex = this.Items.IndexOf(sourceItem.Content);
                    int targetItemIndex = this.Items.IndexOf(targetItem.Content);
                    // The lower half means the item goes after the target.
                    if (!m_insertionAdorner.IsInFirstHalf)
                    {
                        targetItemIndex++;
                    }
                    //Note:
                    // newIndex means, let item at old index moves to new index and shift between it and old index.
                    // add 1 to index is for targeItem which is placed down targetItemIndex.
                    // minus 1 is because old item has to remove from right place.

                    if (targetItemIndex > sourceItemIndex)
                    {
                        // For items A to F, moving B (index 1) onto the lower half of E (index 4)
                        // gives 5, then 4, because removing B shifts the later items up. Removing
                        // B and inserting it at 4 yields A C D E B F. Moving E onto the upper half
                        // of B keeps index 1 and yields A E B C D F.
                        targetItemIndex--;
                    }
                    // Only the event is raised; nothing here reorders Items, so ItemMoving
                    // handlers perform the move.
                    this.RaiseEvent(new ItemMovingRoutedEventArgs(sourceItemIndex, targetItemIndex));
                }
                // The marker is removed even when the indices could not be resolved.
                m_insertionAdorner.Detach();
                m_insertionAdorner = null;
            }
        }

        /// <summary>
        /// Select a item manually with mouse button click in case selection is allowed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            if (AllowSelection)
            {
                // Selecting on the preview pass marks the item as soon as a button goes down,
                // whichever child element was hit.
                ListBoxItem item = this.ContainerFromElement(e.OriginalSource as DependencyObject) as ListBoxItem;
                if (item != null)
                {
                    item.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Release mouse capture.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // Any mouse capture this list holds is dropped on the next move, so capture does not
            // persist once the mouse moves.
            if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();
            }
        }

        // Handles some essential dependency property binding with each containner, e.g. AllowDragItem
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each container's AllowDrag follows this list's AllowDragItem through a binding
            // sourced on the list, so toggling AllowDragItem updates existing items as well.
            ListBoxExItem item = new ListBoxExItem();
            var b = new Binding();
            b.Source = this;
            b.Path = ClassStatic.CreatePropertyPath<bool>(() => AllowDragItem);
            item.SetBinding(ListBoxExItem.AllowDragProperty, b); //Data Binding
            return item;
        }

        /// <summary>
        /// Draw a border with 1 width if highlighter or border are visiable.
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (HighlighterVisibility == System.Windows.Visibility.Visible || IsBorderVisible)
            {
                // Insets are 1 on the sides and 3 at top and bottom. For a 200 by 30 list the
                // frame sits at (1,3) and measures 198 by 24. Sizes that would go negative, as on
                // a list less than 6 high, are clamped to 0.
                double borderThickness = 1;
                double marginLeft = borderThickness;
                double marginTop = 2 + borderThickness;
                double w = this.ActualWidth - marginLeft * 2;
                double h = this.ActualHeight - marginTop * 2;
                if (w < 0)
                {
                    w = 0;
                }
                if (h < 0)
                {
                    h = 0;
                }
                Rect r = new Rect(marginLeft, marginTop, w, h);
                // The highlight takes precedence over the plain border: red at width 1, otherwise
                // black at 0.1.
                if (HighlighterVisibility == System.Windows.Visibility.Visible)
                {
                    drawingContext.DrawRoundedRectangle(Brushes.Transparent, new Pen(Brushes.Red, borderThickness), r, 1, 1);
                }
                else
                {
                    drawingContext.DrawRoundedRectangle(Brushes.Transparent, new Pen(Brushes.Black, 0.1), r, 1, 1);
                }
            }
        }

        /// <summary>
        /// Clear all selection.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Selections made by code or keyboard are cleared again as soon as they happen while
            // selection is off.
            if (!AllowSelection)
            {
                this.UnselectAll();
            }

        }

        protected void RaisePropertyChanged<T>(object sender, Expression<Func<T>> selectorExpression)
        {
            // The property name is taken from the lambda by ClassStatic.GetPropertyPath.
            // PropertyChanged starts with an empty handler, so the call needs no null check.
            string propertyName = ClassStatic.GetPropertyPath<T>(selectorExpression);
            PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }

        // Raise ItemsSource changed event to notify UI to refresh if item source is changed.
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Any change to Items is reported to PropertyChanged listeners as an ItemsSource
            // change.
            RaisePropertyChanged(this, () => this.ItemsSource);
        }

        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };

        /////////////////////////////////////////////////////////////////////////////
        //
        //Utility
        private static Binding CreateTemplateBinding(DependencyProperty property)
        {
            // This is not a TemplateBinding: it finds the nearest ListBoxEx ancestor, so template
            // parts inside each container read the list's property of the same name.
            return new Binding(property.Name)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListBoxEx), 1)
            };
        }

        private Binding BindingSeperatorVisibility(FrameworkElementFactory frameworkElementFactory,
            SeperatorVisible seperatorVisible)
        {
            // Three inputs, in the order SeperatorVisibilityConverter reads them: this list's
            // ItemsSource, the item's data through a pathless binding to the DataContext, and
            // SeperatorInvisibleValue from the ancestor list.
            MultiBinding multiBinding = new MultiBinding();
            multiBinding.Mode = BindingMode.OneWay;
            Binding binding = new Binding();
            binding.Source = this;
            binding.Path = ClassStatic.CreatePropertyPath<IEnumerable>(() => this.ItemsSource);

            Binding invisibleValueBinding = new Binding(ListBoxEx.SeperatorInvisibleValueProperty.Name);
            invisibleValueBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListBoxEx), 1);
            multiBinding.Bindings.Add(binding);
            multiBinding.Bindings.Add(new Binding()); //Binding to each item
            multiBinding.Bindings.Add(invisibleValueBinding); //Binding to invisible value

            multiBinding.Converter = new ListBoxEx.SeperatorVisibilityConverter(seperatorVisible);
            frameworkElementFactory.SetBinding(ContentControlEx.VisibilityProperty, multiBinding);

            // Returns the ItemsSource binding, the first of the three.
            return binding;

        }

        private void UpdateItemsPanel()
        {

            // A new ItemsPanelTemplate is assigned on each call, so the panel is rebuilt whenever
            // WrapAlways changes. The WrapPanel keeps its default horizontal orientation.
            if (WrapAlways)
            {
                var panel = new FrameworkElementFactory(typeof(StackPanel));
                panel.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);
                this.ItemsPanel = new ItemsPanelTemplate(panel);
            }
            else
            {
                var panel = new FrameworkElementFactory(typeof(WrapPanel));
                this.ItemsPanel = new ItemsPanelTemplate(panel);
            }

        }

        /// <summary>
        /// Carries the move computed in OnDrop. OldIndex is the item's current index and NewIndex
        /// its index after removal and reinsertion, so removing at OldIndex and then inserting at
        /// NewIndex performs the move.
        /// </summary>
        public class ItemMovingRoutedEventArgs : RoutedEventArgs
        {
            private int m_oldIndex;
            private int m_newIndex;
            public ItemMovingRoutedEventArgs(int oldIndex, int newIndex) : base(ItemMovingEvent)
            {
                m_oldIndex = oldIndex;
                m_newIndex = newIndex;
            }

            public int OldIndex
            {
                get
                {
                    return m_oldIndex;
                }
            }

            public int NewIndex
            {
                get
                {
                    return m_newIndex;
                }
            }

        }

        /// <summary>
        /// The container created for every item of a ListBoxEx. It publishes itself as drag data,
        /// so the list's drag handlers can tell which item a drag began on.
        /// </summary>
        public class ListBoxExItem : ListBoxItem
        {
            public static readonly DependencyProperty AllowDragProperty =
                    DependencyProperty.Register("AllowDrag", typeof(bool), typeof(ListBoxEx.ListBoxExItem));

            public ListBoxExItem()
            {
                // A transparent background keeps the whole container hit-testable, so clicks and
                // drags on its empty areas still reach it.
                this.Background = System.Windows.Media.Brushes.Transparent;
            }

            public bool AllowDrag
            {
                get { return (bool)GetValue(AllowDragProperty); }
                set { SetValue(AllowDragProperty, value); }
            }

            protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
            {
                base.OnPropertyChanged(e);
                // Each change of AllowDrag, normally arriving through the AllowDragItem binding,
                // is passed on to the DragSource attached properties, with the container itself as
                // the data.
                if (e.Property == AllowDragProperty)
                {
                    DragSource.SetAllowDrag(this, AllowDrag);
                    DragSource.SetData(this, this);
                }
            }

            protected override AutomationPeer OnCreateAutomationPeer()
            {
                return new ContentAutomationPeer(this);
            }
        }
    }
}
