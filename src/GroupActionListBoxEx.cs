/*
 * Specializes ListBoxEx for grouped action lists: the constructor fills in its item margin and
 * four part styles, and ties its highlighter visibility to whether the list holds any items. The
 * separator part takes its content from SeperatorContent on the nearest GroupActionListBoxEx, so
 * one value set on the list reaches every separator.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Media;

namespace Super_Sequencer_Designer
{
    public class GroupActionListBoxEx : ListBoxEx, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered as an attached property owned by ListBoxEx and marked Inherits, so a value
        /// set on an ancestor also flows down to this list when it has no local value.
        /// </summary>
        public readonly static DependencyProperty SeperatorContentProperty = DependencyProperty.RegisterAttached("SeperatorContent", typeof(Object), typeof(ListBoxEx), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        public static readonly Thickness DefaultLeftBriefMargin = new Thickness(1, 7, 0, 0);
        public static readonly Thickness DefaultDeleteButtonMargin = new Thickness(1, 9, 3, 0);
        public static readonly Thickness DefaultSeperatorMargin = new Thickness(6, 0, 3, 7);
        public static readonly Thickness DefaultRightBriefMargin = new Thickness(1, 0, 0, 7);

        public System.Object SeperatorContent
        {
            get
            {
                return (System.Object)this.GetValue(SeperatorContentProperty);
            }
            set
            {
                this.SetValue(SeperatorContentProperty, value);
            }
        }

        public GroupActionListBoxEx()
        {
            this.ItemMargin = new Thickness(3, 0, 0, 0);
            // These styles have no target type; their setters use FrameworkElement and Control
            // properties, so they apply to whatever element ListBoxEx gives them. The left brief
            // and the delete button are top-aligned, while the separator and the right brief are
            // bottom-aligned.
            this.LeftBriefStyle = new Style();
            this.LeftBriefStyle.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Top));
            this.LeftBriefStyle.Setters.Add(new Setter(MarginProperty, DefaultLeftBriefMargin));

            this.DeleteButtonStyle = new Style();
            this.DeleteButtonStyle.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Top));
            this.DeleteButtonStyle.Setters.Add(new Setter(MarginProperty, DefaultDeleteButtonMargin));

            this.SeperatorStyle = new Style();
            this.SeperatorStyle.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Bottom));
            this.SeperatorStyle.Setters.Add(new Setter(MarginProperty, DefaultSeperatorMargin));
            this.SeperatorStyle.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.Blue));
            Binding binding = new Binding(SeperatorContentProperty.Name);
            // FindAncestor at level 1 resolves, from inside an item, to the nearest enclosing
            // GroupActionListBoxEx.
            binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(GroupActionListBoxEx), 1);
            this.SeperatorStyle.Setters.Add(new Setter(ContentControl.ContentProperty, binding));

            this.RightBriefStyle = new Style();
            this.RightBriefStyle.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Bottom));
            this.RightBriefStyle.Setters.Add(new Setter(MarginProperty, DefaultRightBriefMargin));

            Binding highlighterBindinng = new Binding(ItemsControl.HasItemsProperty.Name);
            highlighterBindinng.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
            // Shows the highlighter only while the list is empty: HasItems true gives Collapsed,
            // false gives Visible.
            highlighterBindinng.Converter = new LambdaConverter(
            (value, type, parameter) =>
           {
               bool hasValue = (bool)value;
               return hasValue ? Visibility.Collapsed : Visibility.Visible;
           }
            );
            // Because the binding source is the list itself, the highlighter updates as items are
            // added or removed.
            this.SetBinding(ListBoxEx.HighlighterVisibilityProperty, highlighterBindinng);
        }
    }
}
