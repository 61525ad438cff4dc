/*
 * Builds the main window's top menu strip and toolbar, sends each menu item to a docked window or
 * an action, and keeps item visibility and enablement in step with the open project and the
 * dongle's online state. All wiring happens in the constructor, which subscribes to events on
 * ClassStatic.DbWrapper, ClassDongle and ClassCompiler, so DbWrapper must already exist when the
 * form is created. Two toolbar Tags carry shared state: tsbReadStatus holds a bool that is true
 * while continuous status reading runs, and tsbPercent holds a float fraction that
 * TsbPercent_Paint draws as a ring.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.InteropServices;
using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;
using Super_Sequencer_Designer.Properties;
using DataSetPrj = Super_Sequencer_Designer.DataSetPrj;
using System.Globalization;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;


namespace Super_Sequencer_Designer
{
    public partial class FormTopMenuBar : Form
    {
        #region constructors

        /// <summary>
        /// Runs once and does all setup. InitializeComponent applies the designer values first, and
        /// the statements below then override several of them, so a value set here wins over the
        /// designer file.
        /// </summary>
        public FormTopMenuBar()
        {
            InitializeComponent();

            #region styling
            // Every container gets the same menu background so the strip, the toolbar and the form
            // read as one bar, with white text on top.
            BackColor = ClassStatic.MENU_BG_COLOR;
            tbSettings.BackColor = BackColor;
            panelToolBar.BackColor = BackColor;
            msTopBar.BackColor = BackColor;

            msTopBar.ForeColor = Color.White;
            msTopBar.RenderMode = ToolStripRenderMode.System;
            msTopBar.Renderer = new RaldarenMenuRenderer();
            msTopBar.Dock = DockStyle.None;
            // The strip is undocked and nudged up two pixels. Its height follows the DPI factor,
            // e.g. a scaler of 1.5 gives (int)(40 * 1.5) = 60 pixels.
            msTopBar.Location = new Point(0, -2);
            msTopBar.Height = (int)(40 * ClassStatic.DpiScaler);
            // The width is the sum of the listed top-level items as laid out by
            // InitializeComponent, so the strip is only as wide as those items.
            msTopBar.Width = projectToolStripMenuItem.Width + settingsToolStripMenuItem.Width + sequencingToolStripMenuItem.Width + monitorToolStripMenuItem.Width + memoryViewToolStripMenuItem.Width;

            // panel3 starts at the designer height of 36, so a scaler of 1.25 makes it 45 pixels
            // tall, and the toolbar docked inside it takes that height.
            panel3.Height = (int)(panel3.Height * ClassStatic.DpiScaler);

            // SizeToFit makes these images follow the ImageScalingSize set just below instead of
            // their native pixel size.
            tsbReadStatus.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            tsbDownload.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            tsbDeviceStatus.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            tsbPercent.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            // The cast truncates, so a scaler of 1.25 gives 27 by 27 rather than 27.5.
            tbSettings.ImageScalingSize = new System.Drawing.Size((int)(22 * ClassStatic.DpiScaler), (int)(22 * ClassStatic.DpiScaler));

            // Each drop-down is its own control and does not take the strip's colours, so they are
            // copied onto every drop-down here; the three Generate Hex File sub-items are coloured
            // directly.
            projectToolStripMenuItem.DropDown.BackColor = msTopBar.BackColor;
            projectToolStripMenuItem.DropDown.ForeColor = msTopBar.ForeColor;
            settingsToolStripMenuItem.DropDown.BackColor = msTopBar.BackColor;
            settingsToolStripMenuItem.DropDown.ForeColor = msTopBar.ForeColor;
            sequencingToolStripMenuItem.DropDown.ForeColor = msTopBar.BackColor;
            sequencingToolStripMenuItem.DropDown.ForeColor = msTopBar.ForeColor;
            monitorToolStripMenuItem.DropDown.BackColor = msTopBar.BackColor;
            monitorToolStripMenuItem.DropDown.ForeColor = msTopBar.ForeColor;
            debuggingToolStripMenuItem.DropDown.BackColor = msTopBar.BackColor;
            debuggingToolStripMenuItem.DropDown.ForeColor = msTopBar.ForeColor;
            forAllDevicesToolStripMenuItem.ForeColor = msTopBar.ForeColor;
            forAllDevicesToolStripMenuItem.BackColor = msTopBar.BackColor;
            forModifiedDevicesToolStripMenuItem.ForeColor = msTopBar.ForeColor;
            forModifiedDevicesToolStripMenuItem.BackColor = msTopBar.BackColor;
            generateHexFileFromDevicesToolStripMenuItem.ForeColor = msTopBar.ForeColor;
            generateHexFileFromDevicesToolStripMenuItem.BackColor = msTopBar.BackColor;

            //tool bar
            tsbDownload.Visible = false;
            // Download starts hidden with the saved icon. projectOpened and
            // ClassDongle_OnlineModeChanged reveal it, and the ProjectChangedAfterLastProgram
            // property handler swaps the icon while online.
            tsbDownload.Image = Resources.Saved_to_IC;
            // The connection indicator starts in the disconnected state with no count; the online
            // branch of ClassDongle_OnlineModeChanged later writes the number of selected devices
            // into Text.
            tsbDeviceStatus.Image = Resources.NoIC;
            tsbDeviceStatus.Text = "";
            tsbDeviceStatus.ToolTipText = "Connection Status";
            // Debugging is both hidden on the toolbar and disabled in the menu until the
            // online-mode and project handlers enable it.
            tsbDebug.Visible = false;
            tsbDebug.Image = Resources.startdebugging_en;
            startDebuggingToolStripMenuItem.Enabled = false;
            startDebuggingToolStripMenuItem.Text = "Start Debugging";

            tsbReadStatus.Visible = false;
            // False means continuous reading is off. Several handlers read this Tag with an
            // unboxing cast to bool, so it must always hold a bool and never be null.
            tsbReadStatus.Tag = false;
            tsbReadStatus.Image = Resources.Stop_Read_from_IC;
            // Without the arrow the button acts as a one-click toggle through ReadStatus_Click;
            // its two drop-down entries are hidden a few lines below.
            tsbReadStatus.ShowDropDownArrow = false;
            tsbPercent.Image = Resources.transparent;
            // TsbPercent_Paint unboxes this Tag with a (float) cast, which throws if anything
            // other than a float is stored, e.g. an int 0 instead of 0f.
            tsbPercent.Tag = 0f;
            tsbPercent.Visible = false;
            // The transparent image gives the button its size, and the Paint handler draws the
            // memory-usage ring over it.
            tsbPercent.Paint += TsbPercent_Paint;
            readToolStripMenuItem.Visible = false;
            readContinouslyToolStripMenuItem.Visible = false;

            tbSettings.Renderer = new RaldarenMenuRenderer();
            tbSettings.ForeColor = Color.White;
            // Drop-down items do not take the toolbar's ForeColor, so each is set to white on its
            // own.
            foreach (var item in tsbReadStatus.DropDownItems)
            {
                (item as ToolStripItem).ForeColor = Color.White;
            }

            // The parent item starts disabled and from here on is enabled exactly when at least
            // one of its three sub-items is. For example, projectOpened enabling forAllDevices
            // raises EnabledChanged, and this handler then enables the parent.
            generateHexFileToolStripMenuItem.Enabled = false;
            EventHandler updateEnabledStatusForGenerateHex = (s, e) =>
            {
                generateHexFileToolStripMenuItem.Enabled = forAllDevicesToolStripMenuItem.Enabled || forModifiedDevicesToolStripMenuItem.Enabled || generateHexFileFromDevicesToolStripMenuItem.Enabled;
            };
            forAllDevicesToolStripMenuItem.EnabledChanged += updateEnabledStatusForGenerateHex;
            forModifiedDevicesToolStripMenuItem.EnabledChanged += updateEnabledStatusForGenerateHex;
            generateHexFileFromDevicesToolStripMenuItem.EnabledChanged += updateEnabledStatusForGenerateHex;
            #endregion styling

            #region events
            // The from-devices and firmware items start hidden and disabled;
            // ClassDongle_OnlineModeChanged reveals them once a connected device of a matching
            // family is found.
            forAllDevicesToolStripMenuItem.Click += ForAllDevicesToolStripMenuItem_Click;
            forModifiedDevicesToolStripMenuItem.Click += ForModifiedDevicesToolStripMenuItem_Click;
            generateHexFileFromDevicesToolStripMenuItem.Enabled = false;
            generateHexFileFromDevicesToolStripMenuItem.Visible = false;
            generateHexFileFromDevicesToolStripMenuItem.Click += GenerateHexFileFromDevicesToolStripMenuItem_Click;
            updateFirmwareToolStripMenuItem.Enabled = false;
            updateFirmwareToolStripMenuItem.Visible = false;
            updateFirmwareToolStripMenuItem.Click += UpdateFirmwareToolStripMenuItem_Click;
            // Password visibility is decided later, both by the online-mode handler and by the
            // device-row handler below.
            updatePasswordMenuItem.Visible = false;
            updatePasswordMenuItem.Click += UpdatePasswordMenuItem_Click;
            // Clicking the Monitor header itself opens the PMBus debug window, owned by this form
            // and shown without blocking, but only while CtlAltShiftPressed is set and the first
            // device is ADM1266-compatible.
            monitorToolStripMenuItem.Click += (sender, e) =>
            {
                if (ClassStatic.CtlAltShiftPressed && ClassAdmChip.isAdm1266Compatible(ClassStatic.DbWrapper.FirstDevType))
                {
                    FormAdm1266DebugByPmbus dlg = new FormAdm1266DebugByPmbus();
                    dlg.Show(this);
                }
            };
            padMonitorToolStripMenuItem.Click += (sender, e) =>
            {
                ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmPadMonitorView, DockState.Document);
            };
            // The two family checks are independent rather than else-if, so each check that
            // matches opens its own blackbox view.
            blackBoxToolStripMenuItem.Click += (s, e) =>
            {
                var devType = ClassStatic.DbWrapper.FirstDevType;
                if (ClassAdmChip.isAdm1260Compatible(devType))
                {
                    ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmBlackBoxView, DockState.Document);
                }
                if (ClassAdmChip.isAdm1266Compatible(devType))
                {
                    ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266BlackboxMonitor, DockState.Document);
                }
            };

            createNewProjectToolStripMenuItem.Click += CreateNewProjectToolStripMenuItem_Click;
            openProjectToolStripMenuItem.Click += OpenProjectToolStripMenuItem_Click;
            closeProjectToolStripMenuItem.Click += (s, e) =>
            {
                ClassStatic.DbWrapper.CloseProject(false);
            };
            // Exit closes the main window rather than this form.
            exitToolStripMenuItem.Click += (sender, e) =>
            {
                ClassStatic.MainWindow.Close();
            };
            saveProjectToolStripMenuItem.Click += (sender, e) =>
            {
                ClassStatic.DbWrapper.SaveProjectDataSet();
            };
            // Save and Save As differ only in the true argument passed here.
            saveProjectAsToolStripMenuItem.Click += (sender, e) =>
            {
                ClassStatic.DbWrapper.SaveProjectDataSet(true);
            };

            supplyRailsToolStripMenuItem.Click += (sender, e) => { ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmRailList, DockState.Document); };
            railWizardToolStripMenuItem.Click += (sender, e) => { ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266PinWizard, DockState.Document); };
                   
            // Build Sequence checks ADM1266 first and does nothing when the first device matches
            // neither family. The wizard below checks ADM1260 first and reports an error when
            // neither matches.
            buildSequencingToolStripMenuItem.Click += (sender, e) =>
            {
                if (ClassAdmChip.isAdm1266Compatible(ClassStatic.DbWrapper.FirstDevType))
                {
                    ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266Sequence, DockState.Document);
                }
                else if (ClassAdmChip.isAdm1260Compatible(ClassStatic.DbWrapper.FirstDevType))
                {
                    ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1260Sequence, DockState.Document);
                }
            };
            sequenceWizardToolStripMenuItem.Click += (s, e) =>
            {
                if (ClassAdmChip.isAdm1260Compatible(ClassStatic.DbWrapper.FirstDevType))
                {
                    ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1260SequenceOptions, DockState.Document);
                }
                else if (ClassAdmChip.isAdm1266Compatible(ClassStatic.DbWrapper.FirstDevType))
                {
                    ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266SequenceOptions, DockState.Document);
                }
                else
                {
                    AppMessage.Raise(AppMessageType.InstantError, Resources.ErrMsgNoDeviceToGenerateSequence);
                }
                
            };
            logicToolStripMenuItem.Click += (sender, e) => { ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266Logic, DockState.Document); };

            fanSettingsToolStripMenuItem.Click += (sender, e) => { ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266FanSettings, DockState.Document); };
            marginingToolStripMenuItem.Click += (sender, e) => { ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266MarginingSettings, DockState.Document); };
            openLoopMarginingToolStripMenuItem.Click += (sender, e) => { ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266DacCodeSettings, DockState.Document); };
            pinSettingsToolStripMenuItem.Click += (s, e) => { ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmPadSettings, DockState.Document); };
            blackBoxSettingsToolStripMenuItem.Click += (s, e) => { ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266BlackBoxSettings, DockState.Document); };

            supplyStatusToolStripMenuItem.Click += (s, e) => { ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmRailMonitor, DockState.Document); };
            mfrStatusToolStripMenuItem.Click += (s, e) => { ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266MfrMonitor, DockState.Document); };

            memoryViewToolStripMenuItem.Click += (s, e) => { ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmRegisterView, DockState.Document); };
            // Both connection menu items and the status button go through ChangeUsbMode, which
            // picks the direction from the current mode.
            connectBoardsToolStripMenuItem.Click += (s, e) => { ChangeUsbMode(); };
            offlineModeToolStripMenuItem.Click += (s, e) => { ChangeUsbMode(); };
            // The dongle-selection item stays hidden; ChangeUsbMode opens the same popup when
            // offline.
            connectedDonglesToolStripMenuItem.Visible = false;
            connectedDonglesToolStripMenuItem.Click += (s, e) => { ClassStatic.MainWindow.fmDongleSelection.PopUp(); };

            // The toolbar button toggles continuous reading, while the two drop-down entries start
            // a single read or continuous reading.
            tsbReadStatus.Click += ReadStatus_Click;
            readToolStripMenuItem.Click += ReadToolStripMenuItem_Click;
            readContinouslyToolStripMenuItem.Click += ReadContinouslyToolStripMenuItem_Click;
            tsbDeviceStatus.Click += (s, e) => { ChangeUsbMode(); };
            tsbDownload.Click += Download_Click;
            tsbDebug.Click += Debug_Click;
            // The toolbar button and the menu item share Debug_Click, which toggles hardware
            // debugging on and off.
            startDebuggingToolStripMenuItem.Click += Debug_Click;

            // Recomputes which device windows and menu items show, based on the first device's
            // type. It is attached to the Device table only while a project is open, and it is
            // also called directly with null arguments, which it never reads.
            DataRowChangeEventHandler updateDeviceWindowsAndMenus = (s, e) =>
            {
                var firstDev = ClassStatic.DbWrapper.FirstDevType;
                // With no device at all, the views common to both families are hidden here, and
                // the two checks below hide the family-specific ones.
                if (firstDev == DeviceType.Unknown)
                {
                    ClassStatic.MainWindow.fmRailList.Hide();
                    ClassStatic.MainWindow.fmPadSettings.Hide();
                    ClassStatic.MainWindow.fmBlackBoxView.Hide();
                    ClassStatic.MainWindow.fmPadMonitorView.Hide();
                    ClassStatic.MainWindow.fmRailMonitor.Hide();
                    ClassStatic.MainWindow.fmRegisterView.Hide();
                }

                // ADM1260
                if (!ClassAdmChip.isAdm1260Compatible(firstDev))
                {
                    ClassStatic.MainWindow.fmAdm1260Sequence.Hide();
                    ClassStatic.MainWindow.fmAdm1260SequenceOptions.Hide();
                }

                // ADM1266
                if (!ClassAdmChip.isAdm1266Compatible(firstDev))
                {
                    ClassStatic.MainWindow.fmAdm1266PinWizard.Hide();
                    ClassStatic.MainWindow.fmAdm1266Sequence.Hide();
                    ClassStatic.MainWindow.fmAdm1266SequenceOptions.Hide();
                    ClassStatic.MainWindow.fmAdm1266Logic.Hide();
                    ClassStatic.MainWindow.fmAdm1266FanSettings.Hide();
                    ClassStatic.MainWindow.fmAdm1266MarginingSettings.Hide();
                    ClassStatic.MainWindow.fmAdm1266DacCodeSettings.Hide();
                    ClassStatic.MainWindow.fmAdm1266BlackBoxSettings.Hide();
                    ClassStatic.MainWindow.fmAdm1266BlackboxMonitor.Hide();
                    ClassStatic.MainWindow.fmAdm1266MfrMonitor.Hide();
                }

                bool is1266 = ClassAdmChip.isAdm1266Compatible(firstDev);

                // Each ADM1266-only item needs both the family match and its feature switch.
                // Password also needs online mode.
                railWizardToolStripMenuItem.Visible = is1266 && ClassStatic.ENABLE_ADM1266_LOGIC;
                logicToolStripMenuItem.Visible = is1266 && ClassStatic.ENABLE_ADM1266_LOGIC;
                fanSettingsToolStripMenuItem.Visible = is1266 && ClassStatic.ENABLE_ADM1266_FAN;
                marginingToolStripMenuItem.Visible = is1266 && ClassStatic.ENABLE_ADM1266_MARGINING;
                openLoopMarginingToolStripMenuItem.Visible = is1266 && ClassStatic.ENABLE_ADM1266_MARGINING;
                updatePasswordMenuItem.Visible = is1266 && ClassStatic.ENABLE_ADM1266_PASSWORD && ClassDongle.IsOnlineMode;
                mfrStatusToolStripMenuItem.Visible = is1266 && ClassStatic.ENABLE_ADM1266_MFR;

                settingsToolStripMenuItem.Visible = firstDev != DeviceType.Unknown;
                blackBoxSettingsToolStripMenuItem.Visible = is1266 && ClassStatic.ENABLE_ADM1266_BLACKBOX_SETTINGS;
                sequencingToolStripMenuItem.Visible = firstDev != DeviceType.Unknown;
                monitorToolStripMenuItem.Visible = firstDev != DeviceType.Unknown;

                // The register view matches DeviceType.ADM1266 exactly, not through the
                // compatibility check. That type follows its switch, no device hides the view, and
                // any other type shows it.
                memoryViewToolStripMenuItem.Visible = firstDev switch
                {
                    DeviceType.ADM1266 => ClassStatic.ENABLE_ADM1266_REG_VIEW_MENU,
                    DeviceType.Unknown => false,
                    _ => true
                };

                tsbDownload.Visible = firstDev != DeviceType.Unknown;
                // Only the ADM1266 compile event feeds the usage ring, so it is shown just for
                // that family.
                tsbPercent.Visible = ClassAdmChip.isAdm1266Compatible(firstDev);
            };

            // On open, this enables the project items and runs the device handler once so the
            // menus fit the loaded devices. It then shows the device list, sets the toolbar from
            // the current online mode, and finally hooks the Device table so later row edits
            // refresh the menus.
            ClassStatic.DbWrapper.projectOpened += new ClassDataBaseWrapper.ProjectOpenedEventHandler(() =>
            {
                closeProjectToolStripMenuItem.Enabled = true;
                saveProjectToolStripMenuItem.Enabled = true;
                saveProjectAsToolStripMenuItem.Enabled = true;
                forAllDevicesToolStripMenuItem.Enabled = true;
                forModifiedDevicesToolStripMenuItem.Enabled = true;
                // These two are set visible and then recomputed straight away from the device type
                // by the handler call below.
                settingsToolStripMenuItem.Visible = true;
                monitorToolStripMenuItem.Visible = true;

                updateDeviceWindowsAndMenus(null, null);

                ClassStatic.MainWindow.fmDevList.Show(ClassStatic.MainWindow.dockPanelMain, DockState.Document);
                ClassStatic.MainWindow.fmDevList.Activate();

                tsbDownload.Visible = true;
                // The tooltip mirrors Download_Click, which only compiles when offline.
                tsbDownload.ToolTipText = ClassDongle.IsOnlineMode ? "Compile and Program Device(s)" : "Compile";
                tsbReadStatus.Visible = ClassDongle.IsOnlineMode;
                startDebuggingToolStripMenuItem.Enabled = ClassDongle.IsOnlineMode;

                // These hook the Device table of the project just opened. projectClosing removes
                // the same delegate instance, which works because updateDeviceWindowsAndMenus is
                // one captured delegate.
                ClassStatic.DbWrapper.DsPrj.Device.RowChanged += updateDeviceWindowsAndMenus;
                ClassStatic.DbWrapper.DsPrj.Device.RowDeleted += updateDeviceWindowsAndMenus;
            });

            // Unhooks from the Device table while the project's data is still there, then resets
            // the usage ring, e.g. a ring showing 50% goes back to an empty circle.
            ClassStatic.DbWrapper.projectClosing += () =>
            {
                ClassStatic.DbWrapper.DsPrj.Device.RowChanged -= updateDeviceWindowsAndMenus;
                ClassStatic.DbWrapper.DsPrj.Device.RowDeleted -= updateDeviceWindowsAndMenus;
                SetAdm1266SequenceUsage(0);
            };

            // After closing, the device handler runs once more on the closed state, the device
            // list is hidden, and DisableProjectRelatedMenu puts the project items into their
            // closed state.
            ClassStatic.DbWrapper.projectClosed += () =>
            {
                updateDeviceWindowsAndMenus(null, null);

                ClassStatic.MainWindow.fmDevList.Hide();

                DisableProjectRelatedMenu();
            };

            // Resets the toggle only if it was on. Refresh repaints the toolbar at once so the
            // stop icon appears. This is also how the stop branch of ReadStatus_Click gets its Tag
            // cleared.
            ClassStatic.DbWrapper.padStatusUpdateStopped += () =>
            {
                if ((bool)tsbReadStatus.Tag)
                {
                    tsbReadStatus.Tag = false;
                    tsbReadStatus.Image = Resources.Stop_Read_from_IC;
                    tbSettings.Refresh();
                }
            };

            // handle the unexpected lost of USB connection
            ClassDongle.ConnectionLost += () =>
            {
                // A non-null DsPrj is the open-project test used throughout this file.
                if (ClassStatic.DbWrapper.DsPrj != null)
                {
                    // if totally disconnected, the USB dongle may be removed, project file should be saved
                    if(AppMessage.Raise(AppMessageType.InstantYesNo, Resources.ErrMsgConnectionLostAndSaveProject) == AppMessageResult.Yes)
                    {
                        ClassStatic.DbWrapper.SaveProjectDataSet();
                    }
                }
                else
                {
                    AppMessage.Raise(AppMessageType.InstantError, Resources.ErrMsgConnectionLost);
                }
            };

            ClassDongle.OnlineModeChanged += ClassDongle_OnlineModeChanged;

            // Debug_Click and the offline branch only set IsDebuggingOnHardware, and the menu text
            // follows from here. The download icon switches only while online; offline it keeps
            // the saved image set by ClassDongle_OnlineModeChanged.
            ClassStatic.DbWrapper.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == ClassStatic.DbWrapper.IsDebuggingOnHardwarePropertyName)
                {
                    var isDebuggingOnHardware = ClassStatic.DbWrapper.IsDebuggingOnHardware;
                    startDebuggingToolStripMenuItem.Text = isDebuggingOnHardware ? "Stop Debugging" : "Start Debugging";
                }
                else if (e.PropertyName == ClassStatic.DbWrapper.ProjectChangedAfterLastProgramPropertyName)
                {
                    if (ClassDongle.IsOnlineMode)
                    {
                        tsbDownload.Image = ClassStatic.DbWrapper.ProjectChangedAfterLastProgram ? Resources.Not_Saved_to_IC : Resources.Saved_to_IC;
                    }
                }
            };
            #endregion events

            // Each finished ADM1266 sequence compile updates the usage ring through the handler
            // below.
            ClassCompiler.EndAdm1266SequenceCompile += ClassCompiler_EndAdm1266SequenceCompile;
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// The sender carries the compiled bytes for each device row, and the largest device image
        /// sets the usage. An empty result resets the stored fraction to zero without touching the
        /// tooltip.
        /// </summary>
        private void ClassCompiler_EndAdm1266SequenceCompile(object sender, EventArgs e)
        {
            var devsData = sender as Dictionary<DataSetPrj.DeviceRow, byte[]>;
            if (devsData.Count == 0)
            {
                tsbPercent.Tag = 0f;
                return;
            }
            // Usage is the largest byte length divided by 14336. For example, lengths 3000 and
            // 7168 give 7168 / 14336 = 0.5, shown as 50%.
            var maxLength = devsData.Max(kv => kv.Value.Length);

            var percent = maxLength / 14336f;
            SetAdm1266SequenceUsage(percent);
        }

        /// <summary>
        /// "P0" multiplies by 100 and rounds to a whole number, and pattern 1 puts the percent sign
        /// right after the number with no space, so 0.5 becomes "50%" and 0.123 becomes "12%".
        /// Invalidate makes the Paint handler redraw from the new Tag.
        /// </summary>
        private void SetAdm1266SequenceUsage(float percent)
        {
            var percentString = percent.ToString("P0", new NumberFormatInfo() { PercentPositivePattern = 1, PercentNegativePattern = 1 });
            tsbPercent.ToolTipText = percentString + " Memory Used";
            tsbPercent.Tag = percent; //used by toolbar drawing
            tsbPercent.Invalidate();
        }

        private void TsbPercent_Paint(object sender, PaintEventArgs e)
        {
            // Draws a circle whose filled sector shows the stored fraction, starting at the left
            // edge.
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality; 
            float percent = (float)tsbPercent.Tag;

            // GDI+ angles run clockwise from the positive x axis, so 180 is the left edge and the
            // sector grows clockwise over the top. For example, 0.25 gives a sweep of 90, filling
            // from 9 to 12 o'clock, while the remaining 270 degrees are outlined starting at 270.
            float start = 180;
            float sweep = (percent * 360);

            // The circle is inset by the right margin plus 4 pixels. With the designer margin of
            // 5, width 23 and height 34, sz is 14, x is (5 + 4) / 2 = 4 by integer division, and y
            // is (34 - 14) / 2 = 10.
            var sz = tsbPercent.Width - tsbPercent.Margin.Right - 4;
            var y = (tsbPercent.Height - sz) / 2;
            Rectangle rect = new Rectangle((tsbPercent.Margin.Right + 4) / 2, y, sz, sz);

            // At zero there is no sector to draw, so only the outline appears.
            if (percent == 0.0f)
            {
                e.Graphics.DrawEllipse(Pens.WhiteSmoke, rect);
            }
            else
            {
                e.Graphics.DrawPie(Pens.WhiteSmoke, rect, sweep + start, 360.0f - sweep); // draw a line around the whole circle to highlight the end
                e.Graphics.FillPie(Brushes.Transparent, rect, sweep + start, 360.0f - sweep); // make the excess transparent

                e.Graphics.DrawPie(Pens.WhiteSmoke, rect, start, sweep); // draw the percentage line around
                e.Graphics.FillPie(Brushes.DarkGray, rect, start, sweep); // eat the remainder of the circle
            }
        }

        /// <summary>
        /// Starts continuous reading only when online, a project is open and reading is not already
        /// running, so a repeated click changes nothing. There is no stop path in this method.
        /// </summary>
        private void ReadContinouslyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                AppMessage.Clean();
                if (ClassDongle.IsOnlineMode)
                {
                    if (ClassStatic.DbWrapper.DsPrj != null)
                    {
                        if ((bool)tsbReadStatus.Tag == false)
                        {
                            tsbReadStatus.Tag = true;
                            tsbReadStatus.Image = Resources.Read_From_IC;
                            ClassStatic.DbWrapper.ReadPadStatusContinously();
                        }
                    }
                }
                AppMessage.ShowMessages();
            }
            catch (Exception ex)
            {
                ClassStatic.ShowException(new Exception("Failed to read back status", ex));
            }
        }

        /// <summary>
        /// Does a single read under the same online and project conditions and leaves the toggle
        /// Tag and icon unchanged.
        /// </summary>
        private void ReadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                AppMessage.Clean();
                if (ClassDongle.IsOnlineMode)
                {
                    if (ClassStatic.DbWrapper.DsPrj != null)
                    {
                        ClassStatic.DbWrapper.ReadPadStatusForOneTime();
                    }
                }
                AppMessage.ShowMessages();
            }
            catch (Exception ex)
            {
                ClassStatic.ShowException(new Exception("Failed to read back status", ex));
            }
        }

        /// <summary>
        /// When reading runs, this only asks DbWrapper to stop; the padStatusUpdateStopped handler
        /// then clears the Tag and icon. When reading is off, it starts reading under the same
        /// conditions as ReadContinouslyToolStripMenuItem_Click.
        /// </summary>
        private void ReadStatus_Click(object sender, EventArgs e)
        {
            try
            {
                AppMessage.Clean();
                if ((bool)tsbReadStatus.Tag)
                {
                    ClassStatic.DbWrapper.StopPadStatusUpdate();
                }
                else
                {
                    if (ClassDongle.IsOnlineMode)
                    {
                        if (ClassStatic.DbWrapper.DsPrj != null)
                        {
                            tsbReadStatus.Tag = true;
                            tsbReadStatus.Image = Resources.Read_From_IC;
                            ClassStatic.DbWrapper.ReadPadStatusContinously();
                        }
                    }
                }
                AppMessage.ShowMessages();
            }
            catch (Exception ex)
            {
                ClassStatic.ShowException(new Exception("Failed to read back status", ex));
            }
        }

        /// <summary>
        /// Receives the new mode and sets every connection-dependent toolbar button and menu item
        /// to match it.
        /// </summary>
        private void ClassDongle_OnlineModeChanged(bool isOnline)
        {
            if (isOnline)
            {
                // The count of selected devices becomes the status text, e.g. three devices show
                // "3".
                var connectedDevs = ClassDongle.GetSelectedAdmDevices();
                tsbDeviceStatus.Image = Resources.IC;
                tsbDeviceStatus.Text = connectedDevs.Count().ToString();

                tsbDownload.Visible = ClassStatic.DbWrapper.DsPrj != null;
                tsbDownload.Image = Resources.Saved_to_IC;
                tsbDownload.ToolTipText = "Compile and Program Device(s)";
                tsbReadStatus.Visible = ClassStatic.DbWrapper.DsPrj != null;

                connectBoardsToolStripMenuItem.Enabled = false;
                offlineModeToolStripMenuItem.Enabled = true;

                startDebuggingToolStripMenuItem.Enabled = ClassStatic.DbWrapper.DsPrj != null;

                // Only the first connected device's hardware type decides the device tools.
                // ADM1260-compatible reveals hex-from-devices; ADM1266-compatible reveals firmware
                // update, and password too when the switch is on and a project is open. With no
                // devices these items keep their earlier state.
                if (connectedDevs.Count() > 0)
                {
                    var devType = connectedDevs.First().GetAdmChipInfoFromHw().DeviceType;
                    generateHexFileFromDevicesToolStripMenuItem.Enabled = ClassAdmChip.isAdm1260Compatible(devType);
                    generateHexFileFromDevicesToolStripMenuItem.Visible = generateHexFileFromDevicesToolStripMenuItem.Enabled;
                    updateFirmwareToolStripMenuItem.Enabled = ClassAdmChip.isAdm1266Compatible(devType);
                    updateFirmwareToolStripMenuItem.Visible = updateFirmwareToolStripMenuItem.Enabled;
                    updatePasswordMenuItem.Visible = ClassAdmChip.isAdm1266Compatible(devType) && ClassStatic.ENABLE_ADM1266_PASSWORD && ClassStatic.DbWrapper.DsPrj != null;
                }
            }
            else
            {
                tsbDeviceStatus.Image = Resources.NoIC;
                tsbDeviceStatus.Text = "";

                tsbDownload.Visible = ClassStatic.DbWrapper.DsPrj != null;
                tsbDownload.Image = Resources.Saved_to_IC;
                tsbDownload.ToolTipText = "Compile";
                tsbReadStatus.Visible = false;
                tsbReadStatus.Tag = false;
                tsbReadStatus.Image = Resources.Stop_Read_from_IC;

                connectBoardsToolStripMenuItem.Enabled = true;
                offlineModeToolStripMenuItem.Enabled = false;
                startDebuggingToolStripMenuItem.Enabled = false;

                generateHexFileFromDevicesToolStripMenuItem.Enabled = false;
                generateHexFileFromDevicesToolStripMenuItem.Visible = false;
                updateFirmwareToolStripMenuItem.Enabled = false;
                updateFirmwareToolStripMenuItem.Visible = false;
                updatePasswordMenuItem.Visible = false;

                // Clearing the flag raises PropertyChanged, which sets the debug menu text back to
                // "Start Debugging".
                ClassStatic.DbWrapper.IsDebuggingOnHardware = false;
            }
        }

        /// <summary>
        /// Any failure from project creation is wrapped with a fixed message and shown through
        /// ShowException.
        /// </summary>
        private void CreateNewProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                AppMessage.Clean();
                ClassStatic.DbWrapper.CreateProject(false, ClassStatic.GenerateDebugData);
                AppMessage.ShowMessages();
            }
            catch (Exception ex)
            {
                ClassStatic.ShowException(new Exception("Failed to create project.", ex));
            }
        }

        /// <summary>
        /// Opening goes through DbWrapper; a successful open raises projectOpened, and that handler
        /// in the constructor sets up the menus.
        /// </summary>
        private void OpenProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                AppMessage.Clean();
                ClassStatic.DbWrapper.OpenProject();
                AppMessage.ShowMessages();
            }
            catch (Exception ex)
            {
                ClassStatic.ShowException(new Exception("Failed to open project.", ex));
            }
        }

        /// <summary>
        /// Toggles debugging on hardware. When already debugging it only clears the flag. Otherwise
        /// it compiles without hex files, stops status polling, and then either reprograms the
        /// devices if the project changed since the last program, or restarts the sequence already
        /// on them. The flag is set to the result, and the menu text follows it.
        /// </summary>
        public void Debug_Click(Object sender, EventArgs e)
        {
            try
            {
                AppMessage.Clean();
                bool success = false;
                if (ClassStatic.DbWrapper.IsDebuggingOnHardware)
                {
                    ClassStatic.DbWrapper.IsDebuggingOnHardware = false;
                }
                else if (ClassCompiler.CompileProject(out var devsData, GenerateHexFiles.NotGenerate, false, false))
                {
                    ClassStatic.DbWrapper.StopPadStatusUpdate();

                    if (ClassStatic.DbWrapper.ProjectChangedAfterLastProgram)
                    {
                        success = UnlockAndProgramDevices(devsData, true, true);
                    }
                    else
                    {
                        success = ClassAdmChip.RestartSequence(ClassStatic.DbWrapper.DsPrj, true, true);
                    }

                    ClassStatic.DbWrapper.IsDebuggingOnHardware = success;
                }
                AppMessage.ShowMessages();
            }
            catch (Exception ex)
            {
                ClassStatic.ShowException(new Exception("Failed to start debug!", ex));
            }
        }

        /// <summary>
        /// Asks for the current ADM1266 password and unlocks the devices. It returns true without
        /// asking when the password switch is off, or when a project is open whose first device is
        /// not ADM1266-compatible.
        /// </summary>
        static bool UnlockDevices()
        {
            if (ClassStatic.ENABLE_ADM1266_PASSWORD)
            {
                if (ClassStatic.DbWrapper.DsPrj == null || ClassAdmChip.isAdm1266Compatible(ClassStatic.DbWrapper.FirstDevType))
                {
                    FormAdm1266Password dlgPwd = new FormAdm1266Password();
                    dlgPwd.PasswordControl.OnePasswordOnly = true;
                    // The handler sets OK and closes the dialog only when the unlock succeeds, so
                    // closing the dialog any other way makes the method return false.
                    dlgPwd.OkClick += (s1, e1) =>
                    {
                        var oldPassword = dlgPwd.PasswordControl.OldPassword;
                        if (ClassAdmChip.Unlock1266Devices(null, oldPassword))
                        {
                            dlgPwd.DialogResult = DialogResult.OK;
                            dlgPwd.Close();
                        }
                    };
                    dlgPwd.ShowDialog();
                    if (dlgPwd.DialogResult != DialogResult.OK) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Programs compiled data into the devices and returns false when no project is open. The
        /// ADM1266 path uses a dialog for the password and the memory choice; the other path asks a
        /// yes/no confirmation. The debugging flag is cleared before every programming call.
        /// </summary>
        static bool UnlockAndProgramDevices(List<byte[,]> devsData, bool restart = true, bool restartWithDebug = false)
        {
            if (ClassStatic.DbWrapper.DsPrj == null) return false;

            if (ClassAdmChip.isAdm1266Compatible(ClassStatic.DbWrapper.FirstDevType) && (ClassStatic.ENABLE_ADM1266_PASSWORD || ClassStatic.ENABLE_ADM1266_AB_MEMORY))
            {
                FormAdm1266ProgramDialog dlgProgram = new FormAdm1266ProgramDialog();
                dlgProgram.PasswordControl.OnePasswordOnly = true;
                // With the password switch on, OK closes the dialog only after a successful
                // unlock; without it, OK closes the dialog at once.
                dlgProgram.OkClick += (s1, e1) =>
                {
                    if (ClassStatic.ENABLE_ADM1266_PASSWORD)
                    {
                        var oldPassword = dlgProgram.PasswordControl.OldPassword;
                        if (ClassAdmChip.Unlock1266Devices(null, oldPassword))
                        {
                            dlgProgram.DialogResult = DialogResult.OK;
                            dlgProgram.Close();
                        }
                    }
                    else
                    {
                        dlgProgram.DialogResult = DialogResult.OK;
                        dlgProgram.Close();
                    }
                };
                dlgProgram.ShowDialog();
                if (dlgProgram.DialogResult != DialogResult.OK) return false;

                // The seamless choice exists only in the dialog path; the confirmation path below
                // calls ProgramDevices without it.
                bool isSeamless = dlgProgram.IsSeamlessSelected;
                if (ClassStatic.ENABLE_ADM1266_AB_MEMORY)
                {
                    ClassStatic.DbWrapper.IsDebuggingOnHardware = false;
                    // Switch1266ProjectMemory gets true for the main copy and false for the backup
                    // copy.
                    if (dlgProgram.IsMainProjectSelected)
                    {
                        ClassAdmChip.Switch1266ProjectMemory(null, true);
                        return ClassStatic.DbWrapper.ProgramDevices(devsData, restart, restartWithDebug, isSeamless);
                    }
                    else if (dlgProgram.IsBackupProjectSelected)
                    {
                        ClassAdmChip.Switch1266ProjectMemory(null, false);
                        return ClassStatic.DbWrapper.ProgramDevices(devsData, restart, restartWithDebug, isSeamless);
                    }
                    else
                    {
                        // With neither selected, both copies are written: main first without a
                        // restart, then backup with the caller's restart flag. Both calls always
                        // run, and the result is true only if both succeed.
                        ClassAdmChip.Switch1266ProjectMemory(null, true);
                        var ret1 = ClassStatic.DbWrapper.ProgramDevices(devsData, false, restartWithDebug, isSeamless);
                        ClassAdmChip.Switch1266ProjectMemory(null, false);
                        var ret2 = ClassStatic.DbWrapper.ProgramDevices(devsData, restart, restartWithDebug, isSeamless);
                        return ret1 && ret2;
                    }
                }
                else
                {
                    ClassStatic.DbWrapper.IsDebuggingOnHardware = false;
                    return ClassStatic.DbWrapper.ProgramDevices(devsData, restart, restartWithDebug, isSeamless);
                }
            }
            else
            {
                if (AppMessage.Raise(AppMessageType.InstantYesNo, Resources.MsgConfirmDownload) == AppMessageResult.Yes)
                {
                    ClassStatic.DbWrapper.IsDebuggingOnHardware = false;
                    return ClassStatic.DbWrapper.ProgramDevices(devsData, restart, restartWithDebug);
                }
            }
            return false;
        }

        /// <summary>
        /// Compiles, and programs only while online. The button is disabled during the work, and
        /// the finally block enables it again even after an exception.
        /// </summary>
        private void Download_Click(Object sender, EventArgs e)
        {
            try
            {
                tsbDownload.Enabled = false;

                AppMessage.Clean();
                if (ClassCompiler.CompileProject(out var devsData, GenerateHexFiles.NotGenerate, false, false))
                {
                    if (ClassDongle.IsOnlineMode)
                    {
                        // Status polling is stopped before programming and restarted afterwards if
                        // it was running, whatever the programming result.
                        var wasUpdatingStatus = ClassStatic.DbWrapper.IsUpdatingStatus;
                        ClassStatic.DbWrapper.StopPadStatusUpdate();

                        UnlockAndProgramDevices(devsData, true);

                        if (wasUpdatingStatus)
                        {
                            tsbReadStatus.Tag = true;
                            tsbReadStatus.Image = Resources.Read_From_IC;
                            ClassStatic.DbWrapper.ReadPadStatusContinously();
                        }
                    }
                }
                AppMessage.ShowMessages();
            }
            catch (Exception ex)
            {
                ClassStatic.ShowException(new Exception("Failed to program device(s)!", ex));
            }
            finally
            {
                tsbDownload.Enabled = true;
            }
        }

        /// <summary>
        /// Reads the configuration EEPROMs of the ADM1260-compatible connected devices and writes
        /// them out as a hex file. It does nothing while offline.
        /// </summary>
        private void GenerateHexFileFromDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ClassDongle.IsOnlineMode)
            {
                var connectedDevs = ClassDongle.GetSelectedAdmDevices().Where(
                    d => ClassAdmChip.isAdm1260Compatible(d.GetAdmChipInfoFromHw().DeviceType)).ToArray();

                // One row per device: 160 register bytes, 256 user bytes and 512 sequence bytes.
                var dataRegs = new byte[connectedDevs.Count(), 160];
                var dataUsers = new byte[connectedDevs.Count(), 256];
                var dataSeqs = new byte[connectedDevs.Count(), 512];
                try
                {
                    AppMessage.Clean();
                    ClassStatic.InitProgress(0, connectedDevs.Count(), "Reading configuration data from devices...");
                    for (int devIndex = 0; devIndex < connectedDevs.Count(); devIndex++)
                    {
                        ClassStatic.SetProgressValue(devIndex);
                        ClassStatic.SetProgressText(string.Format("Reading configuration from device @{0:X2}", connectedDevs[devIndex].address));

                        // A failed read is reported with the device address, and the loop moves
                        // on. That device's rows keep the zero values the arrays were created
                        // with, and its address is still passed to the generator.
                        if (!ClassAdmChip.Read1260RegEeprom((byte)connectedDevs[devIndex].address, out var regData))
                        {
                            AppMessage.Raise(AppMessageType.Error, string.Format(Resources.ErrMsgFailedToReadRegisterData, connectedDevs[devIndex].address));
                            continue;
                        }

                        if (!ClassAdmChip.Read1260UserEeprom((byte)connectedDevs[devIndex].address, out var userData))
                        {
                            AppMessage.Raise(AppMessageType.Error, string.Format(Resources.ErrMsgFailedToReadUserData, connectedDevs[devIndex].address));
                            continue;
                        }

                        if (!ClassAdmChip.Read1260SeqEeprom((byte)connectedDevs[devIndex].address, out var seqData))
                        {
                            AppMessage.Raise(AppMessageType.Error, string.Format(Resources.ErrMsgFailedToReadSequenceData, connectedDevs[devIndex].address));
                            continue;
                        }

                        for (int i = 0; i < 160; i++)
                        {
                            dataRegs[devIndex, i] = regData[i];
                        }
                        // Only the first 128 user bytes come from the device; the upper 128 are
                        // filled with 0xFF.
                        for (int i = 0; i < 128; i++)
                        {
                            dataUsers[devIndex, i] = userData[i];
                        }
                        for (int i = 128; i < 256; i++)
                        {
                            dataUsers[devIndex, i] = 0xFF;
                        }
                        for (int i = 0; i < 512; i++)
                        {
                            dataSeqs[devIndex, i] = seqData[i];
                        }
                    }

                    // Moves the bar to its maximum, the device count, before the file is saved.
                    ClassStatic.SetProgressValue(connectedDevs.Count());
                    ClassStatic.SetProgressText("Saving hex file...");
                    ClassCompiler.GenerateAdm1260HexFiles(connectedDevs.Select(r => (byte)r.address).ToArray(), dataRegs, dataUsers, dataSeqs, GenerateHexFiles.ForAllDevices, true);

                    AppMessage.ShowMessages();
                }
                catch (Exception ex)
                {
                    ClassStatic.ShowException(new Exception("Failed to generate hex from device(s)!", ex));
                }
                finally
                {
                    // The progress display is hidden in finally, so it also closes after a
                    // failure.
                    ClassStatic.HideProgress(true);
                }

            }
        }

        /// <summary>
        /// Generates hex files only when at least one active device has changed register settings.
        /// </summary>
        private void ForModifiedDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ClassStatic.DbWrapper.DsPrj != null)
            {
                try
                {
                    AppMessage.Clean();
                    bool hasModified = false;
                    // Stops at the first active device found in DevicesWithRegChanged, since one
                    // is enough to decide.
                    foreach (DataSetPrj.DeviceRow dev in ClassStatic.DbWrapper.DsPrj.Device)
                    {
                        if (ClassStatic.IsActive(dev) && ClassStatic.DbWrapper.DevicesWithRegChanged.Contains(dev))
                        {
                            hasModified = true;
                            break;
                        }
                    }

                    if (hasModified)
                    {
                        ClassCompiler.CompileProject(out var devsData, GenerateHexFiles.ForModifiedDevices, ClassStatic.GenerateDebugData, false);
                    }
                    else
                    {
                        AppMessage.Raise(AppMessageType.Info, "Not found devices with configuration settings modified.");
                    }
                    // The changed-devices list is cleared whether or not anything was compiled, so
                    // a second click right after reports that no modified devices were found.
                    ClassStatic.DbWrapper.DevicesWithRegChanged.Clear();
                    AppMessage.ShowMessages();
                }
                catch (Exception ex)
                {
                    ClassStatic.ShowException(new Exception("Failed to generate hex file(s)!", ex));
                }
            }
        }

        private void ForAllDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                AppMessage.Clean();
                // Compiles every device with hex generation turned on; the compiled data returned
                // here is not used.
                ClassCompiler.CompileProject(out var devsData, GenerateHexFiles.ForAllDevices, ClassStatic.GenerateDebugData, false);
                AppMessage.ShowMessages();
            }
            catch (Exception ex)
            {
                ClassStatic.ShowException(new Exception("Failed to generate hex file(s)!", ex));
            }
        }

        /// <summary>
        /// Changes the password on each device of the open project. All the work runs in the
        /// dialog's OkClick handler while the dialog is shown modally.
        /// </summary>
        private void UpdatePasswordMenuItem_Click(object sender, EventArgs e)
        {
            FormAdm1266Password dlgPwd = new FormAdm1266Password();
            dlgPwd.OkClick += (s1, e1) =>
            {
                try
                {
                    AppMessage.Clean();

                    var oldPassword = dlgPwd.PasswordControl.OldPassword;
                    var newPassword = dlgPwd.PasswordControl.NewPassword;

                    // Array.Resize pads with zero bytes or truncates to the fixed length, e.g. a
                    // 3-byte entry grows to Adm1266_PasswordBytes with trailing zeros.
                    Array.Resize(ref oldPassword, ClassAdmChip.Adm1266_PasswordBytes);
                    Array.Resize(ref newPassword, ClassAdmChip.Adm1266_PasswordBytes);

                    var fails = new List<int>();
                    // A row with no matching connected device is recorded and the loop goes on. A
                    // reachable device that fails or throws is recorded and stops the loop, so
                    // later rows are not tried.
                    foreach (DataSetPrj.DeviceRow dev in ClassStatic.DbWrapper.DsPrj.Device)
                    {
                        if (ClassDongle.GetSelectedAdmDevice(dev, out var device))
                        {
                            try
                            {
                                if (!ClassAdmChip.Update1266Password(device, oldPassword, newPassword))
                                {
                                    fails.Add(device.address);
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                fails.Add(device.address);
                                break;
                            }
                        }
                        else
                        {
                            fails.Add(dev.I2C_ADDRESS);
                        }
                    }

                    if (fails.Any())
                    {
                        // Addresses are printed as 0x plus two hex digits, e.g. 72 and 74 become
                        // "0x48,0x4A".
                        var msg = $"Failed to update password for device(s): {string.Join(",", fails.Select(d => "0x" + d.ToString("X2")).ToArray())}.";
                        AppMessage.Raise(AppMessageType.Error, msg);
                    }
                    else
                    {
                        AppMessage.Raise(AppMessageType.Info, "Update password successfully.");
                    }
                    AppMessage.ShowMessages();
                }
                catch (Exception ex)
                {
                    ClassStatic.ShowException(new Exception("Failed to update password!", ex));
                }
            };
            dlgPwd.ShowDialog();
        }

        /// <summary>
        /// With a project open, only connected devices matched to project rows are updated; without
        /// one, all selected devices are. Offline only raises a warning.
        /// </summary>
        private void UpdateFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                AppMessage.Clean();
                if (ClassDongle.IsOnlineMode)
                {
                    List<ClassI2cDevice> devices = new List<ClassI2cDevice>();
                    if (ClassStatic.DbWrapper.DsPrj != null)
                    {
                        foreach (DataSetPrj.DeviceRow dev in ClassStatic.DbWrapper.DsPrj.Device)
                        {
                            if (ClassDongle.GetSelectedAdmDevice(dev, out var device))
                            {
                                devices.Add(device);
                            }
                        }
                    }
                    else
                    {
                        devices = ClassDongle.GetSelectedAdmDevices().ToList();
                    }
                    UpdateFirmware(devices);
                }
                else
                {
                    AppMessage.Raise(AppMessageType.Warn, Resources.ErrMsgOnlineFirst);
                }               
                AppMessage.ShowMessages();
            }
            catch (Exception ex)
            {
                ClassStatic.ShowException(new Exception("Failed to update firmware!", ex));
            }
        }

        /// <summary>
        /// Runs the full firmware flow: pick a file, confirm, unlock if needed, write a command to
        /// all devices, update each one, then either ask for a power cycle or reset the devices and
        /// wait for them to leave boot mode. It is public and static so it can be called from
        /// outside this form.
        /// </summary>
        public static void UpdateFirmware(List<ClassI2cDevice> devices) {
            var fileName = DialogService.Instance.GetFirmwareSelection(true);
            if (fileName == null) return;

            var confirmMsg = string.Format(Resources.MsgConfirmFirmwareUpdate, string.Join(",", devices.Select(d => "0x" + d.address.ToString("X2")).ToArray()));
            if (AppMessage.Raise(AppMessageType.InstantYesNo, confirmMsg) != AppMessageResult.Yes) return;


            try
            {
                if (ClassStatic.ENABLE_ADM1266_PASSWORD)
                {
                    // The array holds the devices that are not in boot mode. Only when it is
                    // non-empty is the password dialog shown.
                    var inBootDevs = devices.Where(d => !d.GetAdmChipInfoFromHw(true).IsInBootMode()).ToArray();
                    if (inBootDevs.Any()) //not in boot loader
                    {
                        // Returning here still runs the finally block, which sets the main window
                        // enabled.
                        if (!UnlockDevices())
                        {
                            return;
                        }
                    }
                }

                {
                    ClassStatic.MainWindow.Enabled = false;

                    foreach (var dev in devices)
                    {
                        // Only the last device in the list gets the reset flag; the others are
                        // written without it. A 100 ms delay follows the loop.
                        var needReset = dev == devices.Last();
                        dev.PmbusWrite(0xD8, new byte[] { 0x03, 0x00 }, needReset);
                    }
                    ClassStatic.Delay(100);

                    //complete using binary in the file
                    foreach (var dev in devices)
                    {
                        // The first failing device ends the update. The return skips the result
                        // messages and the switch to offline at the end, while the finally block
                        // still re-enables the main window.
                        if (!ClassAdmChip.Update1266Firmware(dev, fileName))
                        {
                            return;
                        }
                    }

                    // Revision bytes 1 and 2 form one 16-bit number, e.g. bytes 1, 0, 7 give 7,
                    // which is below 8 and leads to the power-cycle message, while 1, 0, 8 give 8
                    // and take the reset path.
                    var isExB = devices.Select(d => d.GetAdmChipInfoFromHw()).Any(info => (info.Adm1266FWRev[1] << 8 | info.Adm1266FWRev[2]) < 8); // Exb case require the board to reset/power cycled after upgrade
                    if (isExB)
                    {
                        AppMessage.Raise(AppMessageType.Info, "Power cycle to complete firmware update.");
                    }
                    else
                    {
                        ClassAdmChip.HardReset1266Devices(devices);
                        var latestDevs = new List<ClassI2cDevice>(devices);
                        // The budget covers a 1500 ms initial wait and then polls every 500 ms, at
                        // most 7 times (3500 / 500), about 5000 ms in all. Polling ends early once
                        // every device has left boot mode.
                        var timeout = 5000;

                        ClassStatic.Delay(1500);
                        timeout -= 1500;
                        do
                        {
                            ClassStatic.Delay(500);
                            timeout -= 500;

                            // Removes devices that have left boot mode. The index advances only
                            // when a device is kept, so a removal does not skip the next entry.
                            for (int i = 0; i < latestDevs.Count;)
                            {
                                if (!latestDevs[i].GetAdmChipInfoFromHw(true).IsInBootMode())
                                {
                                    latestDevs.RemoveAt(i);
                                }
                                else
                                {
                                    i++;
                                }
                            }
                        } while (latestDevs.Any() && timeout > 0);

                        // Devices still in boot mode after the budget runs out are listed in the
                        // message.
                        if (latestDevs.Any())
                        {
                            var msg = $"Failed to program firmware on device(s): {string.Join(", ", latestDevs.Select(d => "0x" + d.address.ToString("X2")).ToArray())}.";
                            AppMessage.Raise(AppMessageType.Info, msg);
                        }
                        else
                        {
                            // The version is read from the first device, e.g. bytes 1, 3, 2 give
                            // "v1.3.2".
                            var firmwareVersion = devices.First().GetAdmChipInfoFromHw().Adm1266FWRev;
                            var msg = $"Firmware successfully updated to version v{firmwareVersion[0]}.{firmwareVersion[1]}.{firmwareVersion[2]}.";
                            AppMessage.Raise(AppMessageType.Info, msg);
                        }
                    }
                }
            }
            finally
            {
                ClassStatic.MainWindow.Enabled = true;
            }

            // Reached after the power-cycle, success and timeout paths alike. Going offline raises
            // OnlineModeChanged, which resets the connection-dependent toolbar buttons and menus.
            ClassDongle.IsOnlineMode = false;

        }

        /// <summary>
        /// While online, this asks for confirmation and then goes offline; while offline, it opens
        /// the dongle-selection popup.
        /// </summary>
        public void ChangeUsbMode()
        {
            if (ClassDongle.IsOnlineMode)
            {
                // Inside this branch the conditional always passes "offline".
                var content = String.Format(Resources.MsgConfirmTheChangeOfConnection, ClassDongle.IsOnlineMode ? "offline" : "online");
                if (AppMessage.Raise(AppMessageType.InstantYesNo, content) == AppMessageResult.Yes)
                {
                    ClassDongle.IsOnlineMode = false;
                }
            }
            else
            {
                ClassStatic.MainWindow.fmDongleSelection.PopUp();
            }
        }

        /// <summary>
        /// Called from projectClosed to put the project-dependent menu items and toolbar buttons
        /// into their closed state.
        /// </summary>
        public void DisableProjectRelatedMenu()
        {
            closeProjectToolStripMenuItem.Enabled = false;
            saveProjectToolStripMenuItem.Enabled = false;
            saveProjectAsToolStripMenuItem.Enabled = false;
            forAllDevicesToolStripMenuItem.Enabled = false;
            forModifiedDevicesToolStripMenuItem.Enabled = false;
            settingsToolStripMenuItem.Visible = false;
            sequencingToolStripMenuItem.Visible = false;
            logicToolStripMenuItem.Visible = false;
            monitorToolStripMenuItem.Visible = false;
            debuggingToolStripMenuItem.Visible = false;
            memoryViewToolStripMenuItem.Visible = false;

            updatePasswordMenuItem.Visible = false;
            mfrStatusToolStripMenuItem.Visible = false;
            blackBoxSettingsToolStripMenuItem.Visible = false;

            startDebuggingToolStripMenuItem.Enabled = false;

            tsbDownload.Visible = false;
            tsbDownload.Image = Resources.Saved_to_IC;
                      
            tsbReadStatus.Visible = false;
            // Resetting the Tag to false with the stop icon means the next ReadStatus_Click starts
            // reading rather than stopping it.
            tsbReadStatus.Tag = false;
            tsbReadStatus.Image = Resources.Stop_Read_from_IC;
        }
        
        #endregion methods

        #region Dispose

        /// <summary>
        /// Disposes the designer component container when disposing, then lets the base Form
        /// release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
                
    }
}
