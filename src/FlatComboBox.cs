/*
 * Provides a combo box with three looks, each chosen by swapping Style: a flat template built in
 * code, the Style a plain ComboBox reports, and a display-only template that shows just the
 * selected item. The static constructor builds every template once, and instances choose among
 * them in UpdateViewMode, which runs when the inherited ViewMode changes, and in OnPropertyChanged
 * when IsFlat changes. The constructor sets ViewMode locally to Edit, so each new instance starts
 * with the flat or default style. The inherited IsReadOnly flag is mapped onto IsEnabled, and
 * ShowHighlighter draws a red outline in OnRender.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Super_Sequencer_Designer
{
    public class FlatComboBox : ComboBox
    {
        /// <summary>
        /// Defaults to false; changing it only asks for a redraw, see OnPropertyChanged and
        /// OnRender.
        /// </summary>
        public static readonly DependencyProperty ShowHighlighterProperty = DependencyProperty.Register("ShowHighlighter", typeof(bool), typeof(FlatComboBox));

        /// <summary>
        /// Defaults to true, but a default value never reaches OnPropertyChanged, so the flat style
        /// first reaches a new instance through UpdateViewMode, called from the constructor's
        /// SetViewMode.
        /// </summary>
        public static readonly DependencyProperty IsFlatProperty = DependencyProperty.Register("IsFlat", typeof(bool), typeof(FlatComboBox), new PropertyMetadata(true));
        /// <summary>
        /// The light-gray default brush is one instance shared by every FlatComboBox that leaves
        /// this unset; it colors the outer border and the drop-down border through ancestor
        /// bindings.
        /// </summary>
        public static readonly DependencyProperty ComboBoxBorderBrushProperty = DependencyProperty.Register(
                   "ComboBoxBorderBrush", typeof(Brush), typeof(FlatComboBox), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(221, 221, 221))));

        /// <summary>
        /// Replaced in the static constructor by the Style a freshly constructed ComboBox reports;
        /// chosen when IsFlat is false.
        /// </summary>
        public static readonly Style DefaultStyle = new Style(typeof(FlatComboBox));
        public static readonly Style FlatStyle = new Style(typeof(FlatComboBox)); 
        private static readonly Brush m_comboBoxBackgroundBrush = Brushes.White;

        static FlatComboBox()
        {
            // Display template: a lone ContentControlEx showing SelectionBoxItem, with no toggle
            // button, text box or popup, so in this mode the control shows its selection but
            // cannot open.
            Style displayStyle = new Style(typeof(FlatComboBox));
            var textBlockTemplate = new ControlTemplate(typeof(FlatComboBox));
            textBlockTemplate.VisualTree = new FrameworkElementFactory(typeof(ContentControlEx));
            textBlockTemplate.VisualTree.SetValue(FrameworkElement.MinWidthProperty, 5d);
            textBlockTemplate.VisualTree.SetValue(ContentControl.ContentTemplateSelectorProperty, new TemplateBindingExtension(ItemsControl.ItemTemplateSelectorProperty));
            textBlockTemplate.VisualTree.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(SelectionBoxItemProperty));
            displayStyle.Setters.Add(new Setter(Control.TemplateProperty, textBlockTemplate));
            m_displayStyle = displayStyle;

            DefaultStyle = new ComboBox().Style;
            var toggleButtonTemplate = new ControlTemplate(typeof(ToggleButton));

            // ToggleButton template: a grid whose second column is 20 units wide, with a border
            // spanning both columns as the clickable face and the drop arrow in the right column.
            var toggleButtonTree = new FrameworkElementFactory(typeof(Grid));
            var c0 = new FrameworkElementFactory(typeof(ColumnDefinition));
            var c1 = new FrameworkElementFactory(typeof(ColumnDefinition));
            c1.SetValue(ColumnDefinition.WidthProperty, new GridLength(20));
            var border = new FrameworkElementFactory(typeof(Border), "Border");
            border.SetValue(Grid.ColumnSpanProperty, 2);
            var bindingBorderBrush = new Binding(ComboBoxBorderBrushProperty.Name);
            // FindAncestor at level 1 finds the nearest enclosing FlatComboBox, so each instance's
            // ComboBoxBorderBrush reaches the border inside the nested toggle-button template.
            bindingBorderBrush.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FlatComboBox), 1);
            border.SetValue(Border.BorderBrushProperty, bindingBorderBrush);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetValue(Border.BackgroundProperty, m_comboBoxBackgroundBrush); //按ctrl，无法穿透这个版快区域
            var arrow = new FrameworkElementFactory(typeof(Path), "Arrow");
            arrow.SetValue(Grid.ColumnProperty, 1);
            // A downward chevron 8 units wide and 6 high, drawn as one closed, filled outline.
            var geometry = Geometry.Parse("M0,0 L0,2 L4,6 L8,2 L8,0 L4,4 Z");
            arrow.SetValue(Path.DataProperty, geometry);
            arrow.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            arrow.SetValue(Shape.FillProperty, new SolidColorBrush(Color.FromRgb(68, 68, 68)));
            arrow.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // The arrow stays collapsed until a trigger below shows it, either while the pointer
            // is over the button or while the button is checked, that is, while the drop-down is
            // open.
            arrow.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
            toggleButtonTree.AppendChild(c0);
            toggleButtonTree.AppendChild(c1);
            toggleButtonTree.AppendChild(border);
            toggleButtonTree.AppendChild(arrow);
            toggleButtonTemplate.VisualTree = toggleButtonTree;
            var mouseOverTrigger = new Trigger();
            var isCheckedTrigger = new Trigger();
            // One setter is shared by both triggers, so either condition alone makes the arrow
            // visible.
            var setterVisible = new Setter(UIElement.VisibilityProperty, Visibility.Visible, arrow.Name);
            mouseOverTrigger.Property = UIElement.IsMouseOverProperty;
            mouseOverTrigger.Value = true;
            mouseOverTrigger.Setters.Add(setterVisible);
            isCheckedTrigger.Property = ToggleButton.IsCheckedProperty;
            isCheckedTrigger.Value = true;
            isCheckedTrigger.Setters.Add(setterVisible);
            toggleButtonTemplate.Triggers.Add(mouseOverTrigger);
            toggleButtonTemplate.Triggers.Add(isCheckedTrigger);
            // Sets the automation name to the combo box's own Text, so accessibility tools read
            // the shown selection.
            Binding bindingDisplayProperty = new Binding(TextProperty.Name);
            bindingDisplayProperty.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
            FlatStyle.Setters.Add(new Setter(AutomationProperties.NameProperty, bindingDisplayProperty));

            var controlTemplate = new ControlTemplate(typeof(FlatComboBox));
            var grid = new FrameworkElementFactory(typeof(Grid));
            // As the first child of the outer grid the button lies beneath the content and the
            // text box and covers the whole control, so a click anywhere on it opens the list.
            var toggleButton = new FrameworkElementFactory(typeof(ToggleButton));
            toggleButton.SetValue(Grid.ColumnProperty, 2);
            // Press mode toggles on mouse down, and the button takes no focus, leaving keyboard
            // focus on the combo box.
            toggleButton.SetValue(ButtonBase.ClickModeProperty, ClickMode.Press);
            toggleButton.SetValue(UIElement.FocusableProperty, false);
            var toggleButtonBinding = new Binding(IsDropDownOpenProperty.Name);
            toggleButtonBinding.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
            // TwoWay keeps IsChecked and IsDropDownOpen in step, so clicking opens the popup and
            // closing the list unchecks the button.
            toggleButtonBinding.Mode = BindingMode.TwoWay;
            toggleButton.SetBinding(ToggleButton.IsCheckedProperty, toggleButtonBinding);
            toggleButton.SetValue(Control.TemplateProperty, toggleButtonTemplate);
            var contentSite = new FrameworkElementFactory(typeof(ContentPresenter), "ContentSite");
            contentSite.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 3, 3, 3));
            // Not hit-testable, so clicks on the shown item fall through to the toggle button
            // underneath.
            contentSite.SetValue(UIElement.IsHitTestVisibleProperty, false);
            contentSite.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            contentSite.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            contentSite.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(SelectionBoxItemProperty));
            contentSite.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(SelectionBoxItemTemplateProperty));
            contentSite.SetValue(ContentPresenter.ContentTemplateSelectorProperty, new TemplateBindingExtension(ItemTemplateSelectorProperty));

            // ComboBox looks up the part named PART_EditableTextBox for its editable mode; it
            // stays hidden until the IsEditable trigger shows it.
            var textBox = new FrameworkElementFactory(typeof(TextBox), "PART_EditableTextBox");
            var textBoxTemplate = new ControlTemplate(typeof(TextBox));
            // A TextBox places its text view in the element named PART_ContentHost, so this bare
            // Border template gives a text box with no chrome of its own.
            var contentHost = new FrameworkElementFactory(typeof(Border), "PART_ContentHost");
            contentHost.SetValue(FrameworkElement.FocusableProperty, false);
            textBoxTemplate.VisualTree = contentHost;
            textBox.SetValue(Control.TemplateProperty, textBoxTemplate);
            textBox.SetValue(FrameworkElement.MarginProperty, new Thickness(3, 3, 3, 3)); //指示文本
            // This binds ComboBox.IsReadOnly, a different property from the inherited
            // ControlExtension.IsReadOnly handled in OnPropertyChanged.
            textBox.SetValue(TextBoxBase.IsReadOnlyProperty, new TemplateBindingExtension(IsReadOnlyProperty));
            textBox.SetValue(UIElement.VisibilityProperty, Visibility.Hidden);
            textBox.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            textBox.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            textBox.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            textBox.SetValue(UIElement.FocusableProperty, true);

            var popup = new FrameworkElementFactory(typeof(Popup), "Popup");
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            popup.SetValue(UIElement.FocusableProperty, false);
            popup.SetValue(Popup.AllowsTransparencyProperty, true);
            // IsOpen follows IsDropDownOpen, which the toggle button drives.
            popup.SetValue(Popup.IsOpenProperty, new TemplateBindingExtension(IsDropDownOpenProperty));
            var dropDownGrid = new FrameworkElementFactory(typeof(Grid), "DropDown");
            // The list is at least as wide as the combo box and no taller than MaxDropDownHeight.
            dropDownGrid.SetValue(FrameworkElement.MinWidthProperty, new TemplateBindingExtension(FrameworkElement.ActualWidthProperty));
            dropDownGrid.SetValue(FrameworkElement.MaxHeightProperty, new TemplateBindingExtension(ComboBox.MaxDropDownHeightProperty));
            var border2 = new FrameworkElementFactory(typeof(Border), "DropDownBorder");
            border2.SetValue(Border.BackgroundProperty, Brushes.White);
            border2.SetValue(FrameworkElement.MarginProperty, new Thickness(0, -1, 0, 0));
            border2.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border2.SetValue(Border.BorderBrushProperty, bindingBorderBrush);
            var scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer));
            scrollViewer.SetValue(FrameworkElement.MarginProperty, new Thickness(4));
            var itemPresenter = new FrameworkElementFactory(typeof(ItemsPresenter));
            // Contained navigation keeps arrow keys inside the list, stopping at the first and
            // last item.
            itemPresenter.SetValue(KeyboardNavigation.DirectionalNavigationProperty, KeyboardNavigationMode.Contained);
            scrollViewer.AppendChild(itemPresenter);
            // The border is added before the scroll viewer, so it draws behind the items.
            dropDownGrid.AppendChild(border2);
            dropDownGrid.AppendChild(scrollViewer);
            popup.AppendChild(dropDownGrid);


            // Child order sets the stacking: toggle button at the back, then the shown item, the
            // editable text box, and the popup.
            controlTemplate.VisualTree = grid;
            grid.AppendChild(toggleButton);
            grid.AppendChild(contentSite);
            grid.AppendChild(textBox);

            grid.AppendChild(popup);

            var isEditable = new Trigger();
            var isMouseOver = new Trigger();
            isEditable.Property = IsEditableProperty;
            isEditable.Value = true;
            // In editable mode the combo box itself stops being a tab stop.
            isEditable.Setters.Add(new Setter(KeyboardNavigation.IsTabStopProperty, false));
            isEditable.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Visible, textBox.Name));
            isEditable.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Hidden, contentSite.Name)); //可编辑使用文本框，文本变化触发文本框手动绘图，故要隐藏背景文本框
            isMouseOver.Property = UIElement.IsMouseOverProperty;
            isMouseOver.Value = true;
            // While the pointer is over the control, both content areas get a right margin of 16
            // so their text stays clear of the arrow shown in the 20-wide right column.
            isMouseOver.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(5, 3, 16, 3), contentSite.Name));
            isMouseOver.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(5, 3, 16, 3), textBox.Name));
            controlTemplate.Triggers.Add(isEditable);
            controlTemplate.Triggers.Add(isMouseOver);
            FlatStyle.Setters.Add(new Setter(Control.TemplateProperty, controlTemplate)); 
        }

        public FlatComboBox()
        {
            this.VerticalAlignment = VerticalAlignment.Center;
            this.VerticalContentAlignment = VerticalAlignment.Center;
            // The handler is added before SetViewMode, so the change from the default Display to
            // Edit raises ViewModeChanged here and applies the first style.
            this.AddHandler(ControlExtension.ViewModeChangedEvent, new RoutedEventHandler(OnViewModeChanged));
            // As a local value this outranks any ViewMode inherited from ancestors; only a later
            // SetValue on this control switches it to Display.
            this.SetViewMode(ControlViewMode.Edit);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Gives each item container an automation name read from the shown member of its
            // content; with DisplayMemberPath Name the path is Content.Name on the ComboBoxItem.
            // Any ItemContainerStyle set earlier is replaced.
            if (e.Property == DisplayMemberPathProperty)
            {
                var style = new Style(typeof(ComboBoxItem));
                var binding = new Binding(ContentPresenter.ContentProperty.Name + "." + this.DisplayMemberPath);
                binding.Mode = BindingMode.OneWay;
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                style.Setters.Add(new Setter(AutomationProperties.NameProperty, binding));
                this.ItemContainerStyle = style;
            }
            else if (e.Property == IsFlatProperty)
            {
                this.Style = this.IsFlat ? FlatStyle : DefaultStyle;
            }
            else if (e.Property == ShowHighlighterProperty)
            {
                // Makes OnRender run again so the outline appears or disappears.
                this.InvalidateVisual();
            }
            else if(e.Property == ControlExtension.IsReadOnlyProperty)
            {
                bool isReadOnly = (bool)e.NewValue;
                // Read-only is shown by disabling the whole control, so neither the list nor the
                // text box can be used.
                this.IsEnabled = !isReadOnly;
            }
        }

        protected virtual void OnViewModeChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateViewMode();
        }

        void UpdateViewMode()
        {
            // Reads the effective value, whether local or inherited.
            ControlViewMode viewMode = (ControlViewMode)this.GetValue(ControlExtension.ViewModeProperty);
            if(viewMode == ControlViewMode.Display)
            {
                // NaN means automatic width, so the display template sizes to the selected item.
                this.Width = double.NaN;
                this.Style = m_displayStyle;
            }
            else
            {
                // Any mode other than Display restores the flat or default style according to
                // IsFlat.
                this.Style = this.IsFlat ? FlatStyle : DefaultStyle;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Draw Highlighter
            if (this.ShowHighlighter)
            {
                const double thickness = 1;
                // The rectangle covers the full rendered size; with a pen 1 unit thick, half of
                // the stroke lies outside it, and a corner radius of 1 only softens the corners.
                Rect rect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
                var pen = new Pen(Brushes.Red, thickness);
                drawingContext.DrawRoundedRectangle(Brushes.Transparent, pen, rect, thickness, thickness);
            }
        }
        static readonly Style m_displayStyle;
        static Style m_textBoxEditStyle;
        protected override void OnStyleChanged(Style oldStyle, Style newStyle)
        {
            base.OnStyleChanged(oldStyle, newStyle);
            //保存除显示样式外的样式
            if(newStyle != m_displayStyle)
            {
                m_textBoxEditStyle = newStyle;
            }
        }

        public Brush ComboBoxBorderBrush
        {
            get { return (Brush)GetValue(ComboBoxBorderBrushProperty); }
            set { SetValue(ComboBoxBorderBrushProperty, value); }
        }

        public bool IsFlat
        {
            get { return (bool)GetValue(IsFlatProperty); }
            set { SetValue(IsFlatProperty, value); }
        }

        public bool ShowHighlighter
        {
            get { return (bool)this.GetValue(ShowHighlighterProperty); }
            set { this.SetValue(ShowHighlighterProperty, value); }
        }
    }
}
