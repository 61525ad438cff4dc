using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Shows a framework element over the adorned element, sized to it less the margin and moved
    /// by the offsets. ListBoxEx uses it for the dashed frame over the item a delete button
    /// belongs to.
    /// </summary>
    public class FrameworkElementAdorner : Adorner
    {
        private FrameworkElement m_child;
        private double m_offsetX;
        private double m_offsetY;
        private Thickness m_margin;

        public FrameworkElementAdorner(FrameworkElement adornedElement, FrameworkElement child, double offsetX, double offsetY, Thickness margin)
            : base(adornedElement)
        {
            m_child = child;
            m_offsetX = offsetX;
            m_offsetY = offsetY;
            m_margin = margin;
            // The frame must not take the mouse, or the delete button under it would see the
            // mouse leave as soon as the frame appears.
            IsHitTestVisible = false;
            AddLogicalChild(child);
            AddVisualChild(child);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            m_child.Measure(constraint);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = AdornedElement.RenderSize;
            double width = size.Width - m_margin.Left - m_margin.Right;
            double height = size.Height - m_margin.Top - m_margin.Bottom;
            m_child.Arrange(new Rect(m_offsetX + m_margin.Left, m_offsetY + m_margin.Top,
                width > 0 ? width : 0, height > 0 ? height : 0));
            return finalSize;
        }
    }
}
