/*
 * Keeps the professional ToolStrip renderer's drawing but repaints item backgrounds in ClassStatic
 * colours, trims strip borders and draws arrows white. Each background override calls base first,
 * so its own fill covers whatever base painted.
 */
using System.Windows.Forms;
using System.Drawing;


namespace Super_Sequencer_Designer
{
    public class RaldarenMenuRenderer : ToolStripProfessionalRenderer
    {
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderButtonBackground(e);
            // Selected items get MENU_SEL_ITEM_BG_COLOR and all others MENU_BG_COLOR; the fill
            // starts at Point.Empty and spans the item's size.
            Brush brush = e.Item.Selected ? new SolidBrush(ClassStatic.MENU_SEL_ITEM_BG_COLOR) : new SolidBrush(ClassStatic.MENU_BG_COLOR);
            e.Graphics.FillRectangle(brush, new Rectangle(Point.Empty, e.Item.Size));
        }
        protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderDropDownButtonBackground(e);
            Brush brush = e.Item.Selected ? new SolidBrush(ClassStatic.MENU_SEL_ITEM_BG_COLOR) : new SolidBrush(ClassStatic.MENU_BG_COLOR);
            e.Graphics.FillRectangle(brush, new Rectangle(Point.Empty, e.Item.Size));
        }
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderMenuItemBackground(e);
            Brush brush = e.Item.Selected ? new SolidBrush(ClassStatic.MENU_SEL_ITEM_BG_COLOR) : new SolidBrush(ClassStatic.MENU_BG_COLOR);
            e.Graphics.FillRectangle(brush, new Rectangle(Point.Empty, e.Item.Size));
        }
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // Strips named msTopBar or tbSettings get no border at all, because base is not called
            // in either branch.
            if(e.ToolStrip.Name != "msTopBar" && e.ToolStrip.Name != "tbSettings")
            {
                e.Graphics.FillRectangle(new SolidBrush(Color.Transparent), e.ConnectedArea);
                // Two-pixel bands in the menu colour cover the top, bottom and right edges; the
                // left edge is left unpainted.
                e.Graphics.FillRectangle(new SolidBrush(ClassStatic.MENU_BG_COLOR), new Rectangle(0, 0, e.AffectedBounds.Width, 2));
                e.Graphics.FillRectangle(new SolidBrush(ClassStatic.MENU_BG_COLOR), new Rectangle(0, e.AffectedBounds.Height - 2, e.AffectedBounds.Width, 2));
                e.Graphics.FillRectangle(new SolidBrush(ClassStatic.MENU_BG_COLOR), new Rectangle(e.AffectedBounds.Width - 2, 0, 2, e.AffectedBounds.Height));
            }
        }
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // Set before the base call, which draws the arrow using e.ArrowColor.
            e.ArrowColor = Color.White;
            base.OnRenderArrow(e);
        }
    }

}
