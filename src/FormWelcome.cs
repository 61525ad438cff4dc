using System;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// The start page: new and open, a project read back from the online devices, and the recent
    /// projects that DbWrapper keeps in the application settings.
    /// </summary>
    public partial class FormWelcome : DockContent
    {
        public FormWelcome()
        {
            InitializeComponent();
            HideOnClose = true;

            pnlHeader.BackColor = ClassStatic.MENU_BG_COLOR;
            lblTitle.Text = ClassStatic.APP_NAME;

            llNewProject.LinkClicked += (s, e) =>
            {
                ClassStatic.RunWithMessages("Failed to create project.", () => ClassStatic.DbWrapper.CreateProject(false, ClassStatic.GenerateDebugData));
            };
            llOpenProject.LinkClicked += (s, e) =>
            {
                ClassStatic.RunWithMessages("Failed to open project.", () => ClassStatic.DbWrapper.OpenProject());
            };
            // Reading a project back needs ADM1266 devices (ADM1260 settings are read back from
            // New Project), so the link is only enabled online with them. The devices may hold
            // several projects; CreateProject then asks which one to open.
            ClassDongle.OnlineModeChangedHandler enableOpenFromDevices = (isOnline) => llOpenFromDevices.Enabled = isOnline
                && ClassDongle.GetSelectedAdmDevices().Any(d => ClassAdmChip.isAdm1266Compatible(d.GetAdmChipInfoFromHw().DeviceType));
            enableOpenFromDevices(ClassDongle.IsOnlineMode);
            llOpenFromDevices.LinkClicked += (s, e) =>
            {
                ClassStatic.RunWithMessages("Failed to open project from device(s).", () => ClassStatic.DbWrapper.CreateProject(true, ClassStatic.GenerateDebugData, true));
            };
            ClassDongle.OnlineModeChanged += enableOpenFromDevices;

            ClassStatic.DbWrapper.projectRecentFilesChanged += UpdateRecentFiles;
            UpdateRecentFiles();
        }

        /// <summary>
        /// One link per recent project, newest first; empty entries are left out.
        /// </summary>
        private void UpdateRecentFiles()
        {
            flpRecentFiles.Controls.Clear();
            DataSetAppSettings.AppSettingsRow row = ClassStatic.DbWrapper.DsAppSettings.AppSettings.FirstOrDefault();
            if (row == null) { return; }
            for (int i = 0; i < 5; i++)
            {
                string file = row[i].ToString();
                if (string.IsNullOrEmpty(file)) { continue; }

                LinkLabel link = new LinkLabel();
                link.AutoSize = true;
                link.Margin = new Padding(3, 3, 3, 6);
                link.Text = System.IO.Path.GetFileName(file) + "    " + file;
                link.LinkArea = new LinkArea(0, System.IO.Path.GetFileName(file).Length);
                link.LinkClicked += (s, e) =>
                {
                    ClassStatic.RunWithMessages("Failed to open project.", () => ClassStatic.DbWrapper.OpenProject(file));
                };
                flpRecentFiles.Controls.Add(link);
            }
        }
    }
}
