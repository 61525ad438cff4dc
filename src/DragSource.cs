using System;
using System.Windows;
using System.Windows.Input;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Attached settings that make an element a drag-and-drop source. With AllowDrag set, pressing
    /// the left button on the element and moving the mouse past the system drag distance starts a
    /// move drag carrying the element's Data, stored under Data's own type.
    /// </summary>
    public static class DragSource
    {
        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.RegisterAttached("AllowDrag",
            typeof(bool), typeof(DragSource), new PropertyMetadata(false, AllowDrag_Changed));

        public static readonly DependencyProperty DataProperty = DependencyProperty.RegisterAttached("Data",
            typeof(object), typeof(DragSource));

        /// <summary>
        /// Only one drag can be started at a time, so the press is kept here for all sources.
        /// </summary>
        private static UIElement m_pressedElement;
        private static Point m_pressedPoint;

        public static void SetAllowDrag(DependencyObject element, bool value)
        {
            element.SetValue(AllowDragProperty, value);
        }

        public static void SetData(DependencyObject element, object value)
        {
            element.SetValue(DataProperty, value);
        }

        public static object GetData(DependencyObject element)
        {
            return element.GetValue(DataProperty);
        }

        private static void AllowDrag_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element == null)
                return;

            // Removing first keeps a repeated true from attaching the handlers twice.
            element.PreviewMouseLeftButtonDown -= Element_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= Element_PreviewMouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += Element_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove += Element_PreviewMouseMove;
            }
        }

        private static void Element_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_pressedElement = sender as UIElement;
            m_pressedPoint = e.GetPosition(m_pressedElement);
        }

        private static void Element_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var element = sender as UIElement;
            if (element != m_pressedElement)
                return;

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                m_pressedElement = null;
                return;
            }

            var moved = e.GetPosition(element) - m_pressedPoint;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            m_pressedElement = null;
            var data = GetData(element);
            if (data != null)
            {
                // DoDragDrop returns only when the drop is done or cancelled.
                DragDrop.DoDragDrop(element, new DataObject(data), DragDropEffects.Move);
            }
        }
    }
}
