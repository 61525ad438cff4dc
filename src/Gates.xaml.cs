/*
 * Logic gate controls that draw an outline path as their content and use it for layout, hit
 * testing and the output connection point. The shared base places the outline 13 units from the
 * left, centred vertically in the measured height, and puts the output just past its right edge.
 * Each concrete gate only builds its own path and binds its fill to the owning control's
 * FillBrush, so selection and connection highlighting recolour the outline.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Super_Sequencer_Designer
{
    public abstract class RaldarenGateControl: RaldarenLogicControl
    {
        protected abstract Path OutlinePath { get; }

        #region Overrides

        /// <summary>
        /// Selectable only when the topmost element under the point is the outline itself, so
        /// points elsewhere in the control's area do not count.
        /// </summary>
        public override bool HitTestSelectable(Point point)
        {
            return InputHitTest(point) == OutlinePath;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);
            var top = ((DesiredSize.Height - OutlinePath.DesiredSize.Height) / 2.0);
            OutlinePath.Arrange(new Rect(13.0, top, OutlinePath.DesiredSize.Width, OutlinePath.DesiredSize.Height));
            return arrangeBounds;
        }

        public override Point OutputPoint
        {
            get
            {
                // X sits half an inverter width past the outline's right edge, so a 48-wide
                // outline gives 13 + 48 + 3.5 = 64.5. Y is the middle of the measured height.
                return new Point((13.0 + OutlinePath.DesiredSize.Width + RaldarenLogicControl.InverterSize / 2.0), DesiredSize.Height / 2.0);
            }
        }

        #endregion
    }

    public class AndGate : RaldarenGateControl
    {
        private Path path = new Path();

        public AndGate()
        {
            path.StrokeThickness = 1;
            path.Stroke = Brushes.Black;
            path.Data = Geometry.Parse("M 0,0 L32,0 C 32,0 64,16 32,32 L0,32 Z");
            var binding = new Binding(RaldarenLogicControl.FillBrushProperty.Name);
            binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(RaldarenLogicControl), 1);
            path.SetBinding(Path.FillProperty, binding);
            Content = path;
        }

        #region RaldarenGateControl Overrides

        protected override Path OutlinePath
        {
            get
            {
                return path;
            }
        }

        #endregion
    }

    public class OrGate : RaldarenGateControl
    {
        private Path path = new Path();

        public OrGate()
        {
            path.StrokeThickness = 1;
            path.Stroke = Brushes.Black;
            path.Data = Geometry.Parse("M 0,0 C 6,11 8,16 0,32 L 11,32 C 32,32 40,27 48,16 C 40,0 16,0 11,0 L0,0 Z");
            var binding = new Binding(RaldarenLogicControl.FillBrushProperty.Name);
            binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(RaldarenLogicControl), 1);
            path.SetBinding(Path.FillProperty, binding);
            Content = path;
        }

        #region RaldarenGateControl Overrides

        protected override Path OutlinePath
        {
            get
            {
                return path;
            }
        }

        #endregion
    }
}
