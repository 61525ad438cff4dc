using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// The drop marker of a drag inside a ListBoxEx: a line with an arrow head at each end, drawn
    /// before or after the adorned item. Items stacked vertically (wrapAlways) get the line along
    /// the top or bottom edge, items in a wrapping row along the left or right edge.
    /// </summary>
    public class InsertionAdorner : Adorner
    {
        private const double ArrowSize = 4;

        private static readonly Pen m_pen;

        private bool m_wrapAlways;

        static InsertionAdorner()
        {
            m_pen = new Pen(Brushes.Red, 2);
            m_pen.Freeze();
        }

        /// <summary>
        /// The marker adds itself to the layer at once and stays until Detach.
        /// </summary>
        public InsertionAdorner(bool wrapAlways, bool isInFirstHalf, UIElement adornedElement, AdornerLayer adornerLayer)
            : base(adornedElement)
        {
            m_wrapAlways = wrapAlways;
            IsInFirstHalf = isInFirstHalf;
            AdornerLayer = adornerLayer;
            // The marker must not take the drag events from the items under it.
            IsHitTestVisible = false;
            AdornerLayer.Add(this);
        }

        /// <summary>
        /// True when the marker is before the adorned item, false when it is after it.
        /// </summary>
        public bool IsInFirstHalf { get; private set; }

        public AdornerLayer AdornerLayer { get; private set; }

        public void Detach()
        {
            AdornerLayer.Remove(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = AdornedElement.RenderSize;
            Point start, end;
            Vector across;
            if (m_wrapAlways)
            {
                double y = IsInFirstHalf ? 0 : size.Height;
                start = new Point(0, y);
                end = new Point(size.Width, y);
                across = new Vector(0, ArrowSize);
            }
            else
            {
                double x = IsInFirstHalf ? 0 : size.Width;
                start = new Point(x, 0);
                end = new Point(x, size.Height);
                across = new Vector(ArrowSize, 0);
            }

            drawingContext.DrawLine(m_pen, start, end);
            DrawArrow(drawingContext, start, end - start, across);
            DrawArrow(drawingContext, end, start - end, across);
        }

        /// <summary>
        /// A filled triangle whose tip is at tip and whose base lies across the line, on the side
        /// the line runs to.
        /// </summary>
        private static void DrawArrow(DrawingContext drawingContext, Point tip, Vector along, Vector across)
        {
            along.Normalize();
            var basePoint = tip + along * ArrowSize;
            var figure = new PathFigure { StartPoint = tip, IsClosed = true, IsFilled = true };
            figure.Segments.Add(new LineSegment(basePoint + across, true));
            figure.Segments.Add(new LineSegment(basePoint - across, true));
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            drawingContext.DrawGeometry(m_pen.Brush, null, geometry);
        }
    }
}
