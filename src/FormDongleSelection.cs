using System;
using System.Linq;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Lists the adapters that ClassDongle finds and the devices on each, following its scan
    /// while the dialog is up. OK selects the chosen adapter and goes online with it.
    /// </summary>
    public partial class FormDongleSelection : Form
    {
        public FormDongleSelection()
        {
            InitializeComponent();

            lbDongles.Format += (s, e) =>
            {
                ClassI2cDongle dongle = e.ListItem as ClassI2cDongle;
                e.Value = (dongle.sdp != null ? "SDP " : "Aardvark ") + dongle.id;
            };
            lbDevices.Format += (s, e) =>
            {
                e.Value = (e.ListItem as ClassI2cDevice).GetAdmChipInfoFromHw(false).ToString();
            };
            lbDongles.SelectedIndexChanged += (s, e) => { UpdateDevices(); };

            // The lists follow the scan only while the dialog is shown; PopUp fills them anew.
            ClassDongle.DongleChanged += (action, dongle) => { if (Visible) { UpdateDongles(); } };
            ClassDongle.I2cDeviceChanged += (action, i2cDev) => { if (Visible) { UpdateDevices(); } };
            // A vanished adapter leaves the list only after its Remove event, so the list is read
            // again when the scan ends.
            ClassDongle.DongleScanFinished += () =>
            {
                if (Visible)
                {
                    UpdateDongles();
                    lblStatus.Text = "Scan finished.";
                }
            };
        }

        /// <summary>
        /// Shows the dialog while ClassDongle scans for adapters. On OK the chosen adapter becomes
        /// the selected one, the others are released, and the application goes online; if the
        /// open project does not match the devices it goes back offline.
        /// </summary>
        public void PopUp()
        {
            lblStatus.Text = "Scanning...";
            // The first scan runs at once; later ones come from ClassDongle's timer.
            ClassDongle.StartListen();
            UpdateDongles();
            DialogResult result = ShowDialog(ClassStatic.MainWindow);
            ClassDongle.StopListen();

            ClassI2cDongle dongle = lbDongles.SelectedItem as ClassI2cDongle;
            if (result != DialogResult.OK || dongle == null) { return; }

            ClassStatic.RunWithMessages("Failed to go online.", () =>
            {
                ClassDongle.SelectedDongle = dongle;
                ClassDongle.ReleaseFreeDongles();
                ClassDongle.IsOnlineMode = true;
                if (!ClassStatic.DbWrapper.TryBringProjectOnline(false))
                {
                    ClassDongle.IsOnlineMode = false;
                }
            });
        }

        private void UpdateDongles()
        {
            ClassI2cDongle selected = lbDongles.SelectedItem as ClassI2cDongle;
            lbDongles.Items.Clear();
            lbDongles.Items.AddRange(ClassDongle.i2cDongles.ToArray());
            if (selected != null && lbDongles.Items.Contains(selected))
            {
                lbDongles.SelectedItem = selected;
            }
            else if (lbDongles.Items.Count > 0)
            {
                lbDongles.SelectedIndex = 0;
            }
            UpdateDevices();
        }

        private void UpdateDevices()
        {
            ClassI2cDongle dongle = lbDongles.SelectedItem as ClassI2cDongle;
            lbDevices.Items.Clear();
            if (dongle != null)
            {
                lbDevices.Items.AddRange(ClassDongle.i2cDevices.Where(d => d.i2cDongle == dongle).OrderBy(d => d.address).ToArray());
            }
            btnOk.Enabled = dongle != null;
        }
    }
}
