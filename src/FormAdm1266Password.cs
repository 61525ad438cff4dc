using System;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Asks for the ADM1266 password (unlock), or for the old and new ones (Update Password).
    /// OK only raises OkClick; the caller uses the passwords and closes the dialog once they
    /// worked, so a wrong password can be tried again.
    /// </summary>
    public partial class FormAdm1266Password : Form
    {
        public event EventHandler OkClick = delegate { };

        public FormAdm1266Password()
        {
            InitializeComponent();

            btnOk.Click += (s, e) =>
            {
                if (PasswordControl.ValidateForm())
                {
                    OkClick(this, EventArgs.Empty);
                }
            };
        }
    }
}
