using System;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Shown by FormMain while its constructor builds the panels, and closed at its end.
    /// </summary>
    public partial class FormSplash : Form
    {
        public FormSplash()
        {
            InitializeComponent();

            BackColor = ClassStatic.MENU_BG_COLOR;
            lblTitle.Text = ClassStatic.APP_NAME;
            lblVersion.Text = "v" + Application.ProductVersion;
            pbIcon.Image = Properties.Resources.raldaren.ToBitmap();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // FormMain's constructor does not pump messages while the splash is up, so it is
            // painted at once.
            if (Visible)
            {
                Refresh();
            }
        }
    }
}
