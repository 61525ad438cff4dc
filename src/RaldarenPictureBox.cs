using System.Drawing;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    class RaldarenPictureBox : PictureBox
    {
        /// <summary>
        /// Shown while the pointer is over this control or its companion, and only while Enabled.
        /// </summary>
        private Image m_mouseOnImage;
        private Image m_mouseOffImage;
        private Image m_disabledImage;
        /// <summary>
        /// Stays empty until the first SizeChanged, so Width 0 marks the designed 96 DPI bounds as
        /// not yet captured.
        /// </summary>
        private Size m_size = new Size();
        private Point m_loc = new Point();

        public RaldarenPictureBox()
        {
            SizeMode = PictureBoxSizeMode.StretchImage;

            // On size changes, scale to match DPI.
            // picturebox.Size is the designed-for, or unscaled size.
            // picturebox.Width/Height is the DPI-scaled size.
            // So we need to remember the Size that we were designed to see (at 96 DPI), and scale from that.
            // We remember that first size by looking for the first time this is called,
            // and the correct designed-for size (at 96 DPI) will be remembered at that point.

            SizeChanged += (s, e) =>
            {
                // Only the first SizeChanged records the designed bounds; later ones scale from
                // them, so the scaled size never compounds.
                if (m_size.Width == 0)
                {
                    m_size = new Size(Size.Width, Size.Height);
                    // Location is captured with Size, so position and size scale from the same
                    // unscaled origin.
                    m_loc = new Point(Location.X, Location.Y);
                }
                // Set Location based on the un-DPI-adjusted size.
                Location = new Point((int)(m_loc.X * ClassStatic.DpiScaler), (int)(m_loc.Y * ClassStatic.DpiScaler));
                // Set size based on the un-DPI-adjusted size.
                Size = new Size((int)(m_size.Width * ClassStatic.DpiScaler), (int)(m_size.Height * ClassStatic.DpiScaler));
            };

        }
        public void SetImages(Image mouseOnImage, Image mouseOffImage, Image disabledImage = null)
        {
            m_mouseOnImage = mouseOnImage;
            m_mouseOffImage = mouseOffImage;
            m_disabledImage = disabledImage;
            // Each call adds another set of handlers, so calling this more than once leaves
            // earlier handlers attached as well.
            Image = mouseOffImage;

            // Set up mouse handlers for picturebox image swap operations
            MouseEnter += (s, e) =>
            { if (Enabled) Image = mouseOnImage; };

            MouseLeave += (s, e) =>
            { if (Enabled) Image = mouseOffImage; };

            // With no disabled image, the picture is left as it was when Enabled changes.
            EnabledChanged += (s, e) =>
            {
                if (m_disabledImage != null)
                    Image = Enabled ? m_mouseOffImage : m_disabledImage;
            };
        }

        /// <summary>
        /// The companion's handlers use the fields, so they follow images passed to a later
        /// SetImages call.
        /// </summary>
        public void SetCompanionControl(Control companion)
        {
            // This control sets the image if the PictureBox is mouseOn, and the companion control gets the mouse too
            companion.MouseEnter += (s, e) =>
            { if (Enabled) Image = m_mouseOnImage; };
            companion.MouseLeave += (s, e) =>
            { if (Enabled) Image = m_mouseOffImage; };
        }
    }
}
