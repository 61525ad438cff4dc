/*
 * Draws a one-pixel border in the help back color around the property grid's inner grid view and
 * description panes. The constructor reads two non-public PropertyGrid fields by reflection and
 * wraps each pane in a BorderDecorator, which adds four thin strips to that pane and lays them out
 * whenever the owning grid resizes.
 */
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    public class RaldarenPropertyGrid : PropertyGrid
    {
        public RaldarenPropertyGrid()
        {
            // The field is found by its exact private name.
            var v = typeof(PropertyGrid).GetField("gridView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this) as Control;
            var d1 = new BorderDecorator(v, this);
            var w = typeof(PropertyGrid).GetField("doccomment", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this) as Control;
            var d3 = new BorderDecorator(w, this);
        }

        public class BorderDecorator : Control
        {
            Control m_parent;
            RaldarenPropertyGrid m_ownerGrid;
            public BorderDecorator(Control parent, RaldarenPropertyGrid ownerGrid)
            {
                m_parent = parent;
                m_ownerGrid = ownerGrid;
                Control left = new Control();
                Control top = new Control();
                Control right = new Control();
                Control bottom = new Control();

                m_parent.Controls.Add(left);
                m_parent.Controls.Add(top);
                m_parent.Controls.Add(right);
                m_parent.Controls.Add(bottom);

                // The color is copied once here, so later changes to HelpBackColor leave the
                // strips unchanged.
                left.BackColor = m_ownerGrid.HelpBackColor;
                top.BackColor = m_ownerGrid.HelpBackColor;
                right.BackColor = m_ownerGrid.HelpBackColor;
                bottom.BackColor = m_ownerGrid.HelpBackColor;

                // Strips follow the pane's size, not the grid's: a 200 by 80 pane gets 1 by 80
                // side strips, the right one at x 199 and the bottom one at y 79.
                ownerGrid.Resize += (s, e) =>
                {
                    left.Size = new Size(1, m_parent.Height);
                    top.Size = new Size(m_parent.Width, 1);

                    right.Size = left.Size;
                    bottom.Size = top.Size;

                    right.Location = new Point(m_parent.Width - 1, 0);
                    bottom.Location = new Point(0, m_parent.Height - 1);
                };

            }
        }
    }
}
