using System;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Asked before programming ADM1266 devices: the password (ENABLE_ADM1266_PASSWORD), the
    /// project memory to write (ENABLE_ADM1266_AB_MEMORY: main, backup or both) and whether to
    /// restart seamlessly. OK only raises OkClick; the caller closes the dialog.
    /// </summary>
    public partial class FormAdm1266ProgramDialog : Form
    {
        public event EventHandler OkClick = delegate { };

        public FormAdm1266ProgramDialog()
        {
            InitializeComponent();

            PasswordControl.Visible = ClassStatic.ENABLE_ADM1266_PASSWORD;
            gbMemory.Visible = ClassStatic.ENABLE_ADM1266_AB_MEMORY;

            btnOk.Click += (s, e) =>
            {
                if (!ClassStatic.ENABLE_ADM1266_PASSWORD || PasswordControl.ValidateForm())
                {
                    OkClick(this, EventArgs.Empty);
                }
            };
        }

        public bool IsSeamlessSelected { get { return cbSeamless.Checked; } }

        public bool IsMainProjectSelected { get { return rbMain.Checked; } }

        public bool IsBackupProjectSelected { get { return rbBackup.Checked; } }
    }
}
