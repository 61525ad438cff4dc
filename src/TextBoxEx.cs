/*
 * A TextBox that switches between an editable look and a read-only display look according to the
 * ViewMode value from ControlExtension. In display mode, its template is replaced by a TextBlock
 * inside a ContentControl that shows the text with ellipsis trimming. In edit mode, the last
 * non-display style recorded is restored. Pressing Enter, or calling UpdateSource, passes the
 * value through an overridable trim hook and then pushes Text to its binding source.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Super_Sequencer_Designer
{
    public class TextBoxEx : TextBox
    {
        /// <summary>
        /// Built once in the static constructor and shared by all instances. Its template bindings
        /// forward alignment, text alignment, wrapping and Text from the TextBoxEx to the inner
        /// TextBlock.
        /// </summary>
        private static readonly Style m_displayStyle;

        /// <summary>
        /// Static, so a non-display style assigned to any instance becomes the style that every
        /// instance restores on entering Edit mode. It is null until such a style is assigned, and
        /// assigning a null Style falls back to the default style.
        /// </summary>
        private static Style m_editStyle;

        static TextBoxEx()
        {
            m_displayStyle = new Style(typeof(TextBoxEx));
            var template = new ControlTemplate(typeof(TextBoxEx));
            var contentControlFactory = new FrameworkElementFactory(typeof(ContentControl));
            template.VisualTree = contentControlFactory;
            contentControlFactory.SetValue(HorizontalAlignmentProperty, new TemplateBindingExtension(HorizontalAlignmentProperty));
            contentControlFactory.SetValue(HorizontalContentAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));

            contentControlFactory.SetValue(VerticalAlignmentProperty, new TemplateBindingExtension(VerticalAlignmentProperty));
            contentControlFactory.SetValue(VerticalContentAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));

            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            contentControlFactory.AppendChild(textBlockFactory);
            textBlockFactory.SetValue(HorizontalAlignmentProperty, new TemplateBindingExtension(HorizontalAlignmentProperty));
            textBlockFactory.SetValue(HorizontalContentAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));

            textBlockFactory.SetValue(VerticalAlignmentProperty, new TemplateBindingExtension(VerticalAlignmentProperty));
            textBlockFactory.SetValue(VerticalContentAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));

            textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            textBlockFactory.SetValue(TextBlock.TextAlignmentProperty, new TemplateBindingExtension(TextAlignmentProperty));
            textBlockFactory.SetValue(TextBlock.TextWrappingProperty, new TemplateBindingExtension(TextWrappingProperty));
            textBlockFactory.SetValue(TextBlock.TextProperty, new TemplateBindingExtension(TextProperty));

            m_displayStyle.Setters.Add(new Setter(TemplateProperty, template));
        }

        public TextBoxEx()
        {
            // Cancels copies that start as drag-and-drop; clipboard copies are not affected.
            DataObject.AddCopyingHandler(this, (sender, e) =>
            {
                if (e.IsDragDrop)
                    e.CancelCommand();
            });
            // Applies the current mode once at construction; later changes arrive through
            // ViewModeChangedEvent.
            UpdateViewMode();
            AddHandler(ControlExtension.ViewModeChangedEvent, new RoutedEventHandler(OnViewModeChanged));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
                UpdateSource();
        }

        protected override void OnStyleChanged(System.Windows.Style oldStyle, System.Windows.Style newStyle)
        {
            base.OnStyleChanged(oldStyle, newStyle);
            // The display style is excluded, because otherwise switching to display mode would
            // overwrite the remembered edit style.
            if (newStyle != m_displayStyle)
                m_editStyle = newStyle;
        }

        protected virtual void OnViewModeChanged(object sender, RoutedEventArgs e)
        {
            UpdateViewMode();
        }

        public void UpdateSource()
        {
            // TrimValue runs before the push so a subclass can adjust Text first. The base version
            // does nothing, and when Text has no binding, nothing is pushed.
            TrimValue();
            var bindingExpression = GetBindingExpression(TextProperty);
            if (bindingExpression is not null)
                bindingExpression.UpdateSource();
        }

        protected virtual void TrimValue()
        {
        }

        private void UpdateViewMode()
        {
            if ((ControlViewMode)GetValue(ControlExtension.ViewModeProperty) == ControlViewMode.Edit)

            {
                Style = m_editStyle;
                IsReadOnly = false;
            }
            else
            {
                // A Width of NaN lets the display template size to its content; this width is not
                // restored when returning to Edit mode.
                Width = double.NaN;
                Style = m_displayStyle;
                IsReadOnly = true;
            }
        }
    }
}
