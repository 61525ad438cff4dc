namespace Super_Sequencer_Designer
{
    partial class FormTopMenuBar
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTopMenuBar));
            this.panelToolBar = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.tbSettings = new System.Windows.Forms.ToolStrip();
            this.tsbDebug = new System.Windows.Forms.ToolStripButton();
            this.tsbReadStatus = new System.Windows.Forms.ToolStripDropDownButton();
            this.readToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readContinouslyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbDownload = new System.Windows.Forms.ToolStripButton();
            this.tsbDeviceStatus = new System.Windows.Forms.ToolStripButton();
            this.tsbPercent = new System.Windows.Forms.ToolStripButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.msTopBar = new System.Windows.Forms.MenuStrip();
            this.projectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createNewProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveProjectAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateHexFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.forAllDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.forModifiedDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateHexFileFromDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updatePasswordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.supplyRailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.railWizardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blackBoxSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marginingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openLoopMarginingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pinSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fanSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sequencingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buildSequencingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sequenceWizardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.monitorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.supplyStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blackBoxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mfrStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.padMonitorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.debuggingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startDebuggingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectedDonglesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectBoardsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.offlineModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.memoryViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelToolBar.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.tbSettings.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.msTopBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelToolBar
            // 
            this.panelToolBar.Controls.Add(this.panel1);
            this.panelToolBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelToolBar.Location = new System.Drawing.Point(667, 0);
            this.panelToolBar.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.panelToolBar.Name = "panelToolBar";
            this.panelToolBar.Size = new System.Drawing.Size(340, 88);
            this.panelToolBar.TabIndex = 3;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(53, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(287, 88);
            this.panel1.TabIndex = 4;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.tbSettings);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 1);
            this.panel3.Margin = new System.Windows.Forms.Padding(0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(287, 36);
            this.panel3.TabIndex = 5;
            // 
            // tbSettings
            // 
            this.tbSettings.Dock = System.Windows.Forms.DockStyle.Right;
            this.tbSettings.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbSettings.GripMargin = new System.Windows.Forms.Padding(5, 0, 5, 2);
            this.tbSettings.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tbSettings.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.tbSettings.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbDebug,
            this.tsbReadStatus,
            this.tsbDownload,
            this.tsbDeviceStatus,
            this.tsbPercent});
            this.tbSettings.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.tbSettings.Location = new System.Drawing.Point(119, 0);
            this.tbSettings.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.tbSettings.Name = "tbSettings";
            this.tbSettings.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.tbSettings.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.tbSettings.Size = new System.Drawing.Size(168, 36);
            this.tbSettings.Stretch = true;
            this.tbSettings.TabIndex = 6;
            this.tbSettings.Text = "toolStrip1";
            // 
            // tsbDebug
            // 
            this.tsbDebug.AccessibleName = "tsbDebug";
            this.tsbDebug.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDebug.Image = ((System.Drawing.Image)(resources.GetObject("tsbDebug.Image")));
            this.tsbDebug.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbDebug.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDebug.Margin = new System.Windows.Forms.Padding(0, 0, 5, 2);
            this.tsbDebug.Name = "tsbDebug";
            this.tsbDebug.Size = new System.Drawing.Size(23, 34);
            this.tsbDebug.Text = "Debug Sequence";
            // 
            // tsbReadStatus
            // 
            this.tsbReadStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbReadStatus.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readToolStripMenuItem,
            this.readContinouslyToolStripMenuItem});
            this.tsbReadStatus.Image = ((System.Drawing.Image)(resources.GetObject("tsbReadStatus.Image")));
            this.tsbReadStatus.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbReadStatus.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbReadStatus.Margin = new System.Windows.Forms.Padding(0, 0, 5, 2);
            this.tsbReadStatus.Name = "tsbReadStatus";
            this.tsbReadStatus.Size = new System.Drawing.Size(29, 34);
            this.tsbReadStatus.Text = "toolStripDropDownButton1";
            this.tsbReadStatus.ToolTipText = "Read Device(s) Status";
            // 
            // readToolStripMenuItem
            // 
            this.readToolStripMenuItem.Name = "readToolStripMenuItem";
            this.readToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.readToolStripMenuItem.Text = "Read Status";
            // 
            // readContinouslyToolStripMenuItem
            // 
            this.readContinouslyToolStripMenuItem.Name = "readContinouslyToolStripMenuItem";
            this.readContinouslyToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.readContinouslyToolStripMenuItem.Text = "Read Status Continously";
            // 
            // tsbDownload
            // 
            this.tsbDownload.AccessibleName = "tsbDownload";
            this.tsbDownload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDownload.Image = ((System.Drawing.Image)(resources.GetObject("tsbDownload.Image")));
            this.tsbDownload.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbDownload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDownload.Margin = new System.Windows.Forms.Padding(0, 0, 5, 2);
            this.tsbDownload.Name = "tsbDownload";
            this.tsbDownload.Size = new System.Drawing.Size(23, 34);
            this.tsbDownload.Text = "Download";
            this.tsbDownload.ToolTipText = "Program Devices";
            // 
            // tsbDeviceStatus
            // 
            this.tsbDeviceStatus.AccessibleName = "tsbDeviceStatus";
            this.tsbDeviceStatus.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsbDeviceStatus.ForeColor = System.Drawing.Color.White;
            this.tsbDeviceStatus.Image = ((System.Drawing.Image)(resources.GetObject("tsbDeviceStatus.Image")));
            this.tsbDeviceStatus.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbDeviceStatus.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDeviceStatus.Margin = new System.Windows.Forms.Padding(0, 0, 5, 2);
            this.tsbDeviceStatus.Name = "tsbDeviceStatus";
            this.tsbDeviceStatus.Size = new System.Drawing.Size(33, 34);
            this.tsbDeviceStatus.Text = "4";
            // 
            // tsbPercent
            // 
            this.tsbPercent.AccessibleName = "tsbPercent";
            this.tsbPercent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbPercent.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbPercent.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbPercent.Margin = new System.Windows.Forms.Padding(0, 0, 5, 2);
            this.tsbPercent.Name = "tsbPercent";
            this.tsbPercent.Size = new System.Drawing.Size(23, 34);
            this.tsbPercent.Text = "0% Memory Used";
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(287, 1);
            this.panel2.TabIndex = 3;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.panel5);
            this.panel4.Controls.Add(this.panelToolBar);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(1007, 88);
            this.panel4.TabIndex = 3;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.msTopBar);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(667, 88);
            this.panel5.TabIndex = 4;
            // 
            // msTopBar
            // 
            this.msTopBar.AutoSize = false;
            this.msTopBar.Dock = System.Windows.Forms.DockStyle.None;
            this.msTopBar.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.msTopBar.GripMargin = new System.Windows.Forms.Padding(0);
            this.msTopBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.projectToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.sequencingToolStripMenuItem,
            this.monitorToolStripMenuItem,
            this.debuggingToolStripMenuItem,
            this.memoryViewToolStripMenuItem});
            this.msTopBar.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.msTopBar.Location = new System.Drawing.Point(0, 0);
            this.msTopBar.Name = "msTopBar";
            this.msTopBar.Padding = new System.Windows.Forms.Padding(0);
            this.msTopBar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.msTopBar.Size = new System.Drawing.Size(667, 36);
            this.msTopBar.Stretch = false;
            this.msTopBar.TabIndex = 18;
            // 
            // projectToolStripMenuItem
            // 
            this.projectToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.projectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createNewProjectToolStripMenuItem,
            this.openProjectToolStripMenuItem,
            this.closeProjectToolStripMenuItem,
            this.saveProjectToolStripMenuItem,
            this.saveProjectAsToolStripMenuItem,
            this.generateHexFileToolStripMenuItem,
            this.updatePasswordMenuItem,
            this.updateFirmwareToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.projectToolStripMenuItem.Name = "projectToolStripMenuItem";
            this.projectToolStripMenuItem.Size = new System.Drawing.Size(63, 36);
            this.projectToolStripMenuItem.Text = "Project";
            // 
            // createNewProjectToolStripMenuItem
            // 
            this.createNewProjectToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.createNewProjectToolStripMenuItem.Name = "createNewProjectToolStripMenuItem";
            this.createNewProjectToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.createNewProjectToolStripMenuItem.Text = "New Project";
            // 
            // openProjectToolStripMenuItem
            // 
            this.openProjectToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.openProjectToolStripMenuItem.Name = "openProjectToolStripMenuItem";
            this.openProjectToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.openProjectToolStripMenuItem.Text = "Open Project";
            // 
            // closeProjectToolStripMenuItem
            // 
            this.closeProjectToolStripMenuItem.Name = "closeProjectToolStripMenuItem";
            this.closeProjectToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.closeProjectToolStripMenuItem.Text = "Close Project";
            // 
            // saveProjectToolStripMenuItem
            // 
            this.saveProjectToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.saveProjectToolStripMenuItem.Name = "saveProjectToolStripMenuItem";
            this.saveProjectToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.saveProjectToolStripMenuItem.Text = "Save Project";
            // 
            // saveProjectAsToolStripMenuItem
            // 
            this.saveProjectAsToolStripMenuItem.Name = "saveProjectAsToolStripMenuItem";
            this.saveProjectAsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.saveProjectAsToolStripMenuItem.Text = "Save Project As";
            // 
            // generateHexFileToolStripMenuItem
            // 
            this.generateHexFileToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.generateHexFileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.forAllDevicesToolStripMenuItem,
            this.forModifiedDevicesToolStripMenuItem,
            this.generateHexFileFromDevicesToolStripMenuItem});
            this.generateHexFileToolStripMenuItem.Name = "generateHexFileToolStripMenuItem";
            this.generateHexFileToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.generateHexFileToolStripMenuItem.Text = "Generate Hex File";
            // 
            // forAllDevicesToolStripMenuItem
            // 
            this.forAllDevicesToolStripMenuItem.Name = "forAllDevicesToolStripMenuItem";
            this.forAllDevicesToolStripMenuItem.Size = new System.Drawing.Size(295, 22);
            this.forAllDevicesToolStripMenuItem.Text = "For All Device(s)";
            // 
            // forModifiedDevicesToolStripMenuItem
            // 
            this.forModifiedDevicesToolStripMenuItem.Name = "forModifiedDevicesToolStripMenuItem";
            this.forModifiedDevicesToolStripMenuItem.Size = new System.Drawing.Size(295, 22);
            this.forModifiedDevicesToolStripMenuItem.Text = "For Configuration Modified Device(s)";
            // 
            // generateHexFileFromDevicesToolStripMenuItem
            // 
            this.generateHexFileFromDevicesToolStripMenuItem.Name = "generateHexFileFromDevicesToolStripMenuItem";
            this.generateHexFileFromDevicesToolStripMenuItem.Size = new System.Drawing.Size(295, 22);
            this.generateHexFileFromDevicesToolStripMenuItem.Text = "From Device(s)";
            // 
            // updatePasswordMenuItem
            // 
            this.updatePasswordMenuItem.Name = "updatePasswordMenuItem";
            this.updatePasswordMenuItem.Size = new System.Drawing.Size(182, 22);
            this.updatePasswordMenuItem.Text = "Update Password";
            // 
            // updateFirmwareToolStripMenuItem
            // 
            this.updateFirmwareToolStripMenuItem.Name = "updateFirmwareToolStripMenuItem";
            this.updateFirmwareToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.updateFirmwareToolStripMenuItem.Text = "Update Firmware";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.supplyRailsToolStripMenuItem,
            this.railWizardToolStripMenuItem,
            this.blackBoxSettingsToolStripMenuItem,
            this.marginingToolStripMenuItem,
            this.openLoopMarginingToolStripMenuItem,
            this.logicToolStripMenuItem,
            this.pinSettingsToolStripMenuItem,
            this.fanSettingsToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(139, 36);
            this.settingsToolStripMenuItem.Text = "Hardware Configure";
            // 
            // supplyRailsToolStripMenuItem
            // 
            this.supplyRailsToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.supplyRailsToolStripMenuItem.Name = "supplyRailsToolStripMenuItem";
            this.supplyRailsToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.supplyRailsToolStripMenuItem.Text = "System Rails";
            // 
            // railWizardToolStripMenuItem
            // 
            this.railWizardToolStripMenuItem.Name = "railWizardToolStripMenuItem";
            this.railWizardToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.railWizardToolStripMenuItem.Text = "System Rails Wizard";
            // 
            // blackBoxSettingsToolStripMenuItem
            // 
            this.blackBoxSettingsToolStripMenuItem.Name = "blackBoxSettingsToolStripMenuItem";
            this.blackBoxSettingsToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.blackBoxSettingsToolStripMenuItem.Text = "Memory && BlackBox";
            // 
            // marginingToolStripMenuItem
            // 
            this.marginingToolStripMenuItem.Name = "marginingToolStripMenuItem";
            this.marginingToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.marginingToolStripMenuItem.Text = "Closed Loop Margining";
            // 
            // openLoopMarginingToolStripMenuItem
            // 
            this.openLoopMarginingToolStripMenuItem.Name = "openLoopMarginingToolStripMenuItem";
            this.openLoopMarginingToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.openLoopMarginingToolStripMenuItem.Text = "Open Loop Margining";
            // 
            // logicToolStripMenuItem
            // 
            this.logicToolStripMenuItem.Name = "logicToolStripMenuItem";
            this.logicToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.logicToolStripMenuItem.Text = "System Logic";
            // 
            // pinSettingsToolStripMenuItem
            // 
            this.pinSettingsToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.pinSettingsToolStripMenuItem.Name = "pinSettingsToolStripMenuItem";
            this.pinSettingsToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.pinSettingsToolStripMenuItem.Text = "Device Pins";
            // 
            // fanSettingsToolStripMenuItem
            // 
            this.fanSettingsToolStripMenuItem.Name = "fanSettingsToolStripMenuItem";
            this.fanSettingsToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
            this.fanSettingsToolStripMenuItem.Text = "Device Fans";
            // 
            // sequencingToolStripMenuItem
            // 
            this.sequencingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buildSequencingToolStripMenuItem,
            this.sequenceWizardToolStripMenuItem});
            this.sequencingToolStripMenuItem.Name = "sequencingToolStripMenuItem";
            this.sequencingToolStripMenuItem.Size = new System.Drawing.Size(91, 36);
            this.sequencingToolStripMenuItem.Text = "Sequencing";
            // 
            // buildSequencingToolStripMenuItem
            // 
            this.buildSequencingToolStripMenuItem.Name = "buildSequencingToolStripMenuItem";
            this.buildSequencingToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.buildSequencingToolStripMenuItem.Text = "Build Sequence";
            // 
            // sequenceWizardToolStripMenuItem
            // 
            this.sequenceWizardToolStripMenuItem.Name = "sequenceWizardToolStripMenuItem";
            this.sequenceWizardToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.sequenceWizardToolStripMenuItem.Text = "Sequence Wizard";
            // 
            // monitorToolStripMenuItem
            // 
            this.monitorToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.monitorToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.supplyStatusToolStripMenuItem,
            this.blackBoxToolStripMenuItem,
            this.mfrStatusToolStripMenuItem,
            this.padMonitorToolStripMenuItem});
            this.monitorToolStripMenuItem.Name = "monitorToolStripMenuItem";
            this.monitorToolStripMenuItem.Size = new System.Drawing.Size(66, 36);
            this.monitorToolStripMenuItem.Text = "Monitor";
            // 
            // supplyStatusToolStripMenuItem
            // 
            this.supplyStatusToolStripMenuItem.Name = "supplyStatusToolStripMenuItem";
            this.supplyStatusToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.supplyStatusToolStripMenuItem.Text = "Rail Status";
            // 
            // blackBoxToolStripMenuItem
            // 
            this.blackBoxToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.blackBoxToolStripMenuItem.Name = "blackBoxToolStripMenuItem";
            this.blackBoxToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.blackBoxToolStripMenuItem.Text = "BlackBox";
            // 
            // mfrStatusToolStripMenuItem
            // 
            this.mfrStatusToolStripMenuItem.Name = "mfrStatusToolStripMenuItem";
            this.mfrStatusToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.mfrStatusToolStripMenuItem.Text = "MFR Status";
            // 
            // padMonitorToolStripMenuItem
            // 
            this.padMonitorToolStripMenuItem.Name = "padMonitorToolStripMenuItem";
            this.padMonitorToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.padMonitorToolStripMenuItem.Text = "Pin Status";
            // 
            // debuggingToolStripMenuItem
            // 
            this.debuggingToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.debuggingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startDebuggingToolStripMenuItem,
            this.connectedDonglesToolStripMenuItem,
            this.connectBoardsToolStripMenuItem,
            this.offlineModeToolStripMenuItem});
            this.debuggingToolStripMenuItem.Name = "debuggingToolStripMenuItem";
            this.debuggingToolStripMenuItem.Size = new System.Drawing.Size(86, 36);
            this.debuggingToolStripMenuItem.Text = "Debugging";
            // 
            // startDebuggingToolStripMenuItem
            // 
            this.startDebuggingToolStripMenuItem.Name = "startDebuggingToolStripMenuItem";
            this.startDebuggingToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.startDebuggingToolStripMenuItem.Text = "Start Debugging";
            // 
            // connectedDonglesToolStripMenuItem
            // 
            this.connectedDonglesToolStripMenuItem.Name = "connectedDonglesToolStripMenuItem";
            this.connectedDonglesToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.connectedDonglesToolStripMenuItem.Text = "Select Dongle";
            // 
            // connectBoardsToolStripMenuItem
            // 
            this.connectBoardsToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.connectBoardsToolStripMenuItem.Name = "connectBoardsToolStripMenuItem";
            this.connectBoardsToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.connectBoardsToolStripMenuItem.Text = "Goto Online Mode";
            // 
            // offlineModeToolStripMenuItem
            // 
            this.offlineModeToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(50)))), ((int)(((byte)(53)))));
            this.offlineModeToolStripMenuItem.Enabled = false;
            this.offlineModeToolStripMenuItem.Name = "offlineModeToolStripMenuItem";
            this.offlineModeToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.offlineModeToolStripMenuItem.Text = "Goto Offline Mode";
            // 
            // memoryViewToolStripMenuItem
            // 
            this.memoryViewToolStripMenuItem.Name = "memoryViewToolStripMenuItem";
            this.memoryViewToolStripMenuItem.Size = new System.Drawing.Size(101, 36);
            this.memoryViewToolStripMenuItem.Text = "&Register View";
            // 
            // FormTopMenuBar
            // 
            this.ClientSize = new System.Drawing.Size(1007, 88);
            this.Controls.Add(this.panel4);
            this.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormTopMenuBar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "FormTopBar";
            this.TopMost = true;
            this.panelToolBar.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.tbSettings.ResumeLayout(false);
            this.tbSettings.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.msTopBar.ResumeLayout(false);
            this.msTopBar.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelToolBar;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.MenuStrip msTopBar;
        private System.Windows.Forms.ToolStripMenuItem projectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createNewProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem monitorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem debuggingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateHexFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem supplyRailsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem railWizardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pinSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem blackBoxToolStripMenuItem;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        public System.Windows.Forms.ToolStripMenuItem connectBoardsToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem offlineModeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectedDonglesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem memoryViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem padMonitorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveProjectAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startDebuggingToolStripMenuItem;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ToolStrip tbSettings;
        private System.Windows.Forms.ToolStripButton tsbDebug;
        public System.Windows.Forms.ToolStripButton tsbDownload;
        private System.Windows.Forms.ToolStripButton tsbDeviceStatus;
        private System.Windows.Forms.ToolStripMenuItem supplyStatusToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem logicToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fanSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updateFirmwareToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem forAllDevicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem forModifiedDevicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateHexFileFromDevicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marginingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updatePasswordMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton tsbReadStatus;
        private System.Windows.Forms.ToolStripMenuItem readToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readContinouslyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mfrStatusToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem blackBoxSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openLoopMarginingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sequencingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buildSequencingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sequenceWizardToolStripMenuItem;
        public System.Windows.Forms.ToolStripButton tsbPercent;
    }
}
