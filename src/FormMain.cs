/*
 * FormMain is the MDI host window. Its constructor shows a splash screen and initializes the
 * dongle layer, exiting if that fails. It then lays out a top menu child form with a docking panel
 * beneath it, creates the tool windows bound to that panel, and subscribes to the database
 * wrapper's project events to keep the title bar current. On load it queues a dongle scan and
 * handles command-line arguments, including a batch compile mode that exits the process. On close
 * it asks the wrapper to close the project, stops dongle listening and saves the app settings to
 * XML. The progress methods drive the status strip's bar and label while long work runs on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    public partial class FormMain : Form
    {
        #region Main Window Controls

        // form
        public FormWelcome fmWelcome;
        /// <summary>
        /// fmTopMenu is an MDI child placed above the dock panel rather than a docked window; it is
        /// sized from the client area in the constructor and in SizeChanged.
        /// </summary>
        public FormTopMenuBar fmTopMenu;
        public FormDeviceSettings fmDevList;
        public FormRailSettings fmRailList;
        public FormPadSettings fmPadSettings;
        public FormDongleSelection fmDongleSelection;
        public FormRegister fmRegisterView;
        public FormBlackBoxMonitor fmBlackBoxView;
        public FormPadMonitor fmPadMonitorView;
        public FormRailMonitor fmRailMonitor;
        public FormAdm1260Sequence fmAdm1260Sequence;
        public FormAdm1260SequenceOptions fmAdm1260SequenceOptions;
        public FormAdm1266PinWizard fmAdm1266PinWizard;
        public FormAdm1266Sequence fmAdm1266Sequence;
        public FormAdm1266SequenceWizard fmAdm1266SequenceOptions;
        public FormAdm1266Logic fmAdm1266Logic;
        public FormAdm1266FanSettings fmAdm1266FanSettings;
        public FormAdm1266MarginingSettings fmAdm1266MarginingSettings;
        public FormAdm1266DacCodeSettings fmAdm1266DacCodeSettings;
        public FormAdm1266BlackBoxSettings fmAdm1266BlackBoxSettings;
        public FormAdm1266BlackboxMonitor fmAdm1266BlackboxMonitor;
        public FormAdm1266MfrMonitor fmAdm1266MfrMonitor;

        #endregion

        public FormMain()
        {
            // InitializeComponent must run first because the lines below resize ssMain and
            // dockPanelMain, which it creates.
            InitializeComponent();

            // The splash is owned by this form and closed only at the end of the constructor, so
            // it stays up while every child form below is built.
            FormSplash fmSplash = new FormSplash();
            fmSplash.Show(this);

            Text = ClassStatic.APP_NAME;
            Width = ClassStatic.APP_SIZE.Width;
            Height = ClassStatic.APP_SIZE.Height;

            ssMain.BackColor = ClassStatic.DGV_HEADER_BG_COLOR;

            try
            {
                // Any exception from Init is reported as a missing driver, and the process exits
                // with -1 before any child form is created.
                ClassDongle.Init();
            }
            catch
            {
                AppMessage.Raise(AppMessageType.InstantError, Properties.Resources.ErrMsgMissingCablezDriver);
                Environment.Exit(-1);
            }

            ClassBitField.Init();
            // Set before the child forms below are constructed, so it already refers to this
            // window while they are created.
            ClassStatic.MainWindow = this;

            fmTopMenu = new FormTopMenuBar();
            fmTopMenu.MdiParent = this;
            fmTopMenu.Location = new Point(10, 10);
            // 36 logical pixels scaled for DPI; for example, a scaler of 1.5 gives a height of 54.
            fmTopMenu.Height = (int)(36 * ClassStatic.DpiScaler);
            // This leaves a 10 pixel margin on each side, since the menu starts at X = 10.
            fmTopMenu.Width = ClientRectangle.Width - 20;

            ssMain.AutoSize = false;
            // AutoSize is turned off so the scaled height is kept; for example, 22 × 1.25 = 27.5
            // truncates to 27.
            ssMain.Height = (int)(ssMain.Height * ClassStatic.DpiScaler);

            dockPanelMain.Width = fmTopMenu.Width + 2;
            // Fills the space between the menu and the status strip, less a 10 pixel bottom gap.
            // For example, with a client height of 411, menu Y 10, menu height 36 and strip height
            // 22: 411 − 10 − 36 − 22 − 10 = 333.
            dockPanelMain.Height = ClientRectangle.Height - fmTopMenu.Location.Y - fmTopMenu.Height - ssMain.Height - 10;
            // Placed directly under the menu with no gap. X = 9 together with the +2 width makes
            // the panel extend 1 pixel past the menu on each side.
            dockPanelMain.Location = new Point(9, fmTopMenu.Location.Y + fmTopMenu.Height);

            this.fmWelcome = new FormWelcome();
            this.fmWelcome.Icon = Properties.Resources.raldaren;
            // The welcome form is the only document shown at startup.
            this.fmWelcome.Show(dockPanelMain, DockState.Document);

            // Opening a project updates the title and also forces a repaint of the window.
            ClassStatic.DbWrapper.projectOpened += new ClassDataBaseWrapper.ProjectOpenedEventHandler(
                () =>
                {
                    UpdateTitle();
                    this.Refresh();
                });

            fmDevList = new FormDeviceSettings();
            // These forms receive dockPanelMain and the shared icon here, but none of them is
            // shown in the constructor.
            fmDevList.DockPanel = dockPanelMain;
            fmDevList.Icon = Properties.Resources.raldaren;

            fmRailList = new FormRailSettings();
            fmRailList.DockPanel = dockPanelMain;
            fmRailList.Icon = Properties.Resources.raldaren;

            fmAdm1260Sequence = new FormAdm1260Sequence();
            fmAdm1260Sequence.DockPanel = dockPanelMain;
            fmAdm1260Sequence.Icon = Properties.Resources.raldaren;
            fmAdm1260SequenceOptions = new FormAdm1260SequenceOptions();
            fmAdm1260SequenceOptions.DockPanel = dockPanelMain;
            fmAdm1260SequenceOptions.Icon = Properties.Resources.raldaren;


            fmAdm1266PinWizard = new FormAdm1266PinWizard();
            fmAdm1266PinWizard.DockPanel = dockPanelMain;
            fmAdm1266PinWizard.Icon = Properties.Resources.raldaren;
            fmAdm1266Sequence = new FormAdm1266Sequence();
            fmAdm1266Sequence.DockPanel = dockPanelMain;
            fmAdm1266Sequence.Icon = Properties.Resources.raldaren;
            fmAdm1266Logic = new FormAdm1266Logic();
            fmAdm1266Logic.DockPanel = dockPanelMain;
            fmAdm1266Logic.Icon = Properties.Resources.raldaren;

            fmPadSettings = new FormPadSettings();
            fmPadSettings.DockPanel = dockPanelMain;
            fmPadSettings.Icon = Properties.Resources.raldaren;

            // This form gets no DockPanel; FormMain_Load opens it through PopUp.
            fmDongleSelection = new FormDongleSelection();
            fmDongleSelection.Icon = Properties.Resources.raldaren;

            fmRegisterView = new FormRegister();
            fmRegisterView.DockPanel = dockPanelMain;
            fmRegisterView.Icon = Properties.Resources.raldaren;

            fmBlackBoxView = new FormBlackBoxMonitor();
            fmBlackBoxView.DockPanel = dockPanelMain;
            fmBlackBoxView.Icon = Properties.Resources.raldaren;

            fmPadMonitorView = new FormPadMonitor();
            fmPadMonitorView.DockPanel = dockPanelMain;
            fmPadMonitorView.Icon = Properties.Resources.raldaren;

            fmRailMonitor = new FormRailMonitor();
            fmRailMonitor.DockPanel = dockPanelMain;
            fmRailMonitor.Icon = Properties.Resources.raldaren;

            fmAdm1266MfrMonitor = new FormAdm1266MfrMonitor();
            fmAdm1266MfrMonitor.DockPanel = dockPanelMain;
            fmAdm1266MfrMonitor.Icon = Properties.Resources.raldaren;

            fmAdm1266SequenceOptions = new FormAdm1266SequenceWizard();
            fmAdm1266SequenceOptions.DockPanel = dockPanelMain;
            fmAdm1266SequenceOptions.Icon = Properties.Resources.raldaren;

            fmAdm1266FanSettings = new FormAdm1266FanSettings();
            fmAdm1266FanSettings.DockPanel = dockPanelMain;
            fmAdm1266FanSettings.Icon = Properties.Resources.raldaren;

            fmAdm1266BlackboxMonitor = new FormAdm1266BlackboxMonitor();
            fmAdm1266BlackboxMonitor.DockPanel = dockPanelMain;
            fmAdm1266BlackboxMonitor.Icon = Properties.Resources.raldaren;

            fmAdm1266MarginingSettings = new FormAdm1266MarginingSettings();
            fmAdm1266MarginingSettings.DockPanel = dockPanelMain;
            fmAdm1266MarginingSettings.Icon = Properties.Resources.raldaren;

            fmAdm1266DacCodeSettings = new FormAdm1266DacCodeSettings();
            fmAdm1266DacCodeSettings.DockPanel = dockPanelMain;
            fmAdm1266DacCodeSettings.Icon = Properties.Resources.raldaren;

            fmAdm1266BlackBoxSettings = new FormAdm1266BlackBoxSettings();
            fmAdm1266BlackBoxSettings.DockPanel = dockPanelMain;
            fmAdm1266BlackBoxSettings.Icon = Properties.Resources.raldaren;

            // Project menus start disabled because no project is open yet.
            fmTopMenu.DisableProjectRelatedMenu();
            fmTopMenu.Show();

            this.Load += new EventHandler(FormMain_Load);
            // Repeats the constructor's width and height math on resize; locations are left
            // unchanged.
            this.SizeChanged += (s, e) =>
            {
                fmTopMenu.Width = ClientRectangle.Width - 20;

                dockPanelMain.Width = fmTopMenu.Width + 2;
                dockPanelMain.Height = ClientRectangle.Height - fmTopMenu.Location.Y - fmTopMenu.Height - ssMain.Height - 10;
            };

            ClassStatic.DbWrapper.projectClosed += new ClassDataBaseWrapper.ProjectClosedEventHandler(
                () =>
                {
                    // With no project open, the title falls back to the bare application name.
                    this.Text = ClassStatic.APP_NAME;
                });

            ClassStatic.DbWrapper.projectSaved += new ClassDataBaseWrapper.ProjectSavedEventHandler(
                () =>
                {
                    UpdateTitle();
                });

            ClassStatic.DbWrapper.projectRecovered += new ClassDataBaseWrapper.ProjectRecoveredEventHandler(
                () =>
                {
                    UpdateTitle();
                });

            ClassStatic.DbWrapper.PropertyChanged += new PropertyChangedEventHandler((s, e) =>
            {
                // Only changes to the unsaved-changes flag refresh the title; other property
                // changes are ignored.
                if (e.PropertyName == ClassStatic.DbWrapper.ProjectChangedAfterLastSavePropertyName)
                {
                    UpdateTitle();
                }
            });

            // Re-centered here because Width and Height were changed from APP_SIZE after
            // InitializeComponent.
            this.CenterToScreen();
            fmSplash.Close();
        }

        private void UpdateTitle()
        {
            // Only the first Project row is read; if the table is empty the title is left as it
            // was.
            DataSetPrj.ProjectRow projectRow = ClassStatic.DbWrapper.DsPrj.Project.FirstOrDefault();
            if (projectRow != null)
            {
                string filePath = projectRow.ProjectFile;
                string fileName = (filePath == null) ? string.Empty : System.IO.Path.GetFileName(filePath);
                // For example, with unsaved changes and the file name "board", the title becomes
                // APP_NAME + " - * board"; after a save the asterisk is dropped.
                this.Text = ClassStatic.APP_NAME + (ClassStatic.DbWrapper.ProjectChangedAfterLastSave ? " - * " : " - ") + fileName;
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The settings below are written on every close attempt, including one that
            // CloseProject cancels.
            base.OnClosing(e);

            // If CloseProject returns false, the close is cancelled and the window stays open.
            if (!ClassStatic.DbWrapper.CloseProject(false))
            {
                e.Cancel = true;
            }

            if (!e.Cancel)
            {
                // Dongle listening stops only when the close actually proceeds.
                ClassDongle.StopListen();
            }

            string path = ClassStatic.APP_DATA_PATH + "\\Settings";
            if (!System.IO.Directory.Exists(path))
            {
                // The Settings folder under APP_DATA_PATH is created on demand before the file is
                // written.
                System.IO.Directory.CreateDirectory(path);
            }

            string filePath = path + "\\" + ClassStatic.APP_SETTING_FILE;

            // DsAppSettings is written as XML to this path each time this method runs.
            ClassStatic.DbWrapper.DsAppSettings.WriteXml(filePath);
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // The scan is queued on IdleActionQueue instead of running here. The selection popup
            // appears only if at least one I2C dongle is found.
            ClassStatic.IdleActionQueue.Enqueue(() =>
            {
                ClassDongle.RefreshI2cDongles();
                if (ClassDongle.i2cDongles.Count > 0)
                {
                    fmDongleSelection.PopUp();
                }
            });

            try
            {
                var args = Environment.GetCommandLineArgs();
                // GetCommandLineArgs puts the executable path at index 0, so a count of 2 means
                // one user argument.
                if (args.Count() == 2)
                { 
                    Log.Trace("args[1] = " + args[1]);
                    // A path that does not exist is skipped without any message.
                    if (System.IO.File.Exists(args[1]))
                    {
                        ClassStatic.DbWrapper.OpenProject(args[1], true);
                    }
                }
                else if (args.Count() == 3)
                {
                    Log.Trace("args[1] = " + args[1]);
                    Log.Trace("args[2] = " + args[2]);

                    // The flag is matched case-insensitively, so "-g" also works. With the flag,
                    // the project is opened and compiled for all devices, and the process exits
                    // without further interaction.
                    if (System.IO.File.Exists(args[1]) && args[2].ToUpper() == "-G")
                    {
                        ClassStatic.DbWrapper.OpenProject(args[1], true);

                        this.Refresh();

                        List<Byte[,]> hexList = null;
                        // On failure, the error text goes to the console and the process exits
                        // with -1.
                        if (!ClassCompiler.CompileProject(out hexList, GenerateHexFiles.ForAllDevices, false, true))
                        {
                            Console.WriteLine(Properties.Resources.ErrMsgFailedToCompileProject);
                            Environment.Exit(-1);
                        }
                        // The exit code is 0 when the compile succeeded and -1 when it failed.
                        Environment.Exit(0);
                        
                    }
                }
            }
            catch (System.Exception ex)
            {
                // In the plain open-file case the error is shown and the application stays open;
                // in batch mode the process ends with -1.
                Log.Trace(ex.GetExceptionText());
                Console.WriteLine(ex.GetExceptionText());
                if (Environment.GetCommandLineArgs().Count() == 2)
                {
                    AppMessage.Raise(AppMessageType.InstantError, ex.GetExceptionText());
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
        }

        #region Progress bar function

        /// <summary>
        /// DoEvents lets the status strip repaint while the caller keeps the UI thread busy; it
        /// also processes any other pending input messages in the meantime.
        /// </summary>
        public void SetProgressText(string text)
        {
            tsslProgressText.Text = text;
            tsslProgressText.Invalidate();
            ssMain.Refresh();
            Application.DoEvents();
        }

        public void SetProgressRange(int min, int max)
        {
            tssPrograssBar.Minimum = min;
            tssPrograssBar.Maximum = max;
            // The value is reset to the new minimum, so the bar starts empty for the next task.
            tssPrograssBar.Value = min;
        }

        public void SetProgressValue(int value)
        {
            // ToolStripProgressBar throws ArgumentOutOfRangeException if the value is outside the
            // range set by SetProgressRange.
            tssPrograssBar.Value = value;
            ssMain.Refresh();
            Application.DoEvents();
        }

        /// <summary>
        /// Unlike the setters, this calls no DoEvents; Refresh repaints the strip immediately, but
        /// other messages are not processed.
        /// </summary>
        public void ShowProgress(string text)
        {
            tsslProgressText.Text = text;
            tsslProgressText.Visible = true;
            tssPrograssBar.Visible = true;
            tsslProgressText.Invalidate();
            ssMain.Refresh();
        }

        /// <summary>
        /// This only hides the bar and label. The text and value stay until the next ShowProgress
        /// or SetProgressRange call.
        /// </summary>
        public void HideProgress()
        {
            tssPrograssBar.Visible = false;
            tsslProgressText.Visible = false;
        }

        #endregion
    }
}
