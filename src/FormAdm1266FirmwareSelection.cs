using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Chooses an ADM1266 firmware file: a .bin to program (Update Firmware) or a .hex to put
    /// beside the generated hex files. It offers the "adm126*" files of the application folder,
    /// newest name first, and any other file picked with Browse.
    /// </summary>
    public partial class FormAdm1266FirmwareSelection : Form
    {
        private string m_extension = ".bin";

        public FormAdm1266FirmwareSelection()
        {
            InitializeComponent();

            lbFirmware.SelectedIndexChanged += (s, e) => { btnOk.Enabled = lbFirmware.SelectedIndex >= 0; };
            lbFirmware.DoubleClick += (s, e) =>
            {
                if (lbFirmware.SelectedIndex >= 0)
                {
                    DialogResult = DialogResult.OK;
                }
            };
            btnBrowse.Click += (s, e) =>
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.Filter = "Firmware File |*" + m_extension;
                    if (ofd.ShowDialog(this) == DialogResult.OK)
                    {
                        if (!lbFirmware.Items.Contains(ofd.FileName))
                        {
                            lbFirmware.Items.Insert(0, ofd.FileName);
                        }
                        lbFirmware.SelectedItem = ofd.FileName;
                    }
                }
            };
        }

        public void UpdateFirmwareList(bool isBin)
        {
            m_extension = isBin ? ".bin" : ".hex";
            lblFirmware.Text = isBin ? "Select the firmware file to program into the device(s):" : "Select the firmware file to put beside the hex files:";

            lbFirmware.Items.Clear();
            lbFirmware.Items.AddRange(Directory.GetFiles(Application.StartupPath, "adm126*" + m_extension)
                .OrderByDescending(f => f).ToArray());
            lbFirmware.SelectedIndex = lbFirmware.Items.Count > 0 ? 0 : -1;
            btnOk.Enabled = lbFirmware.SelectedIndex >= 0;
        }

        /// <summary>
        /// Full path of the chosen file, or null when none is chosen.
        /// </summary>
        public string SelectedFirmwarePath
        {
            get { return lbFirmware.SelectedItem as string; }
        }
    }
}
