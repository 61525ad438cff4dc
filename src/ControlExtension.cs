/*
 * Defines two inherited attached properties, IsReadOnly and ViewMode, whose change callbacks raise
 * a matching direct routed event on the element whose value changed, so a control reacts by adding
 * a handler for that event. With Inherits set, a value placed on a container reaches every
 * descendant without a local value, and each one raises its own event. SetViewMode and the font
 * helper are extension methods on Control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Super_Sequencer_Designer
{
    public static class ControlExtension
    {
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.RegisterAttached("IsReadOnly", 
            typeof(bool), typeof(ControlExtension), 
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, IsReadOnly_Changed));
        public static readonly DependencyProperty ViewModeProperty = DependencyProperty.RegisterAttached("ViewMode", 
            typeof(ControlViewMode), typeof(ControlExtension),
            new FrameworkPropertyMetadata(ControlViewMode.Display, FrameworkPropertyMetadataOptions.Inherits, ViewMode_Changed));

        private static void IsReadOnly_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Objects that are not UIElements get no event.
            var control = d as UIElement;
            if (control != null)
            {
                control.RaiseEvent(new RoutedEventArgs(IsReadOnlyChangedEvent));
            }
        }

        private static void ViewMode_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as UIElement;
            if(control != null)
            {
                control.RaiseEvent(new RoutedEventArgs(ViewModeChangedEvent));
            }
        }

        public static void ApplyAdm1266CodingStyle(this Control control)
        {
            control.SnapsToDevicePixels = true;
            // The comma-separated family name is a fallback list, so Lucida Console is used where
            // Consolas is not available.
            control.FontFamily = new FontFamily("Consolas,Lucida Console");
            control.FontSize = 11;
        }

        public static void SetViewMode(this Control control, ControlViewMode viewMode)
        {
            control.SetValue(ViewModeProperty, viewMode);
        }

        /// <summary>
        /// Direct routing calls only handlers attached to the raising element itself; the event
        /// does not travel to its containers.
        /// </summary>
        public static readonly RoutedEvent IsReadOnlyChangedEvent = EventManager.RegisterRoutedEvent(
            "IsReadOnlyChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(Adm1266ActionView));

        public static readonly RoutedEvent ViewModeChangedEvent = EventManager.RegisterRoutedEvent(
    "ViewModeChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DesignerBase));
    }
}
