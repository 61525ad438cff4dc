/*
 * Sends raw and prepared PMBus commands to sequencer devices on an I2C dongle and logs the replies
 * in a read-only text box. Every button handler first asks GetSelectedDevices for its targets,
 * which are either all devices the dongle reports or the single device picked in a combo box built
 * from the open project's device rows. It then writes and reads through ClassI2cDevice and
 * ClassAdmChip and formats the results with PrintMessage and PrintHex. The form follows the
 * project dataset by subscribing to device-row events when a project opens and removing them when
 * it closes. Most Click handlers are attached in the Load handler rather than in the layout code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Dockable tool window; everything it shows goes to the shared richTextBox log, which only the
    /// context menu's Clear item empties.
    /// </summary>
    public class FormAdm1266DebugByPmbus : DockContent
    {
        private NumericUpDown numReadCount;
        /// <summary>
        /// Holds the hex address typed for memory reads; each address that parses is added to its
        /// drop-down list as eight hex digits, so it can be picked again later.
        /// </summary>
        private RaldarenComboBox cbReadAddress;
        private Label label1;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button btnRead;
        private FlowLayoutPanel flowLayoutPanel2;
        private Label label3;
        private RaldarenComboBox cbWriteAddress;
        private Label label4;
        private TextBox tbWriteData;
        private Button btnWrite;
        private RichTextBox richTextBox;
        private Label label6;
        private Panel panel1;
        private GroupBox groupMemory;
        private GroupBox groupMisc;
        private Button btnEraseMainProject;
        private Button btnEraseBackupProject;
        private Button btnResetPassword;
        private GroupBox groupSequence;
        private FlowLayoutPanel flowLayoutPanel4;
        private Button btnSequenceReset;
        private Button btnSequenceRun;
        private Button btnSequenceIndex;
        private Button btnReadBlackboxInfo;
        private GroupBox groupLog;
        private Panel panel2;
        private Label label7;
        /// <summary>
        /// Bound through deviceSource to the project's device rows; it is only used when
        /// radioDevice is checked.
        /// </summary>
        private RaldarenComboBox cbDevice;
        private FlowLayoutPanel flpDevice;
        private GroupBox groupCommand;
        private Panel panel3;
        private FlowLayoutPanel flowLayoutPanel8;
        private Label label14;
        private TextBox tbCmdData;
        private Button btnPmbusWrite;
        private Button btnPmbusWriteRead;
        private LinkLabel llCommandList;
        private RadioButton radioAll;
        private RadioButton radioDevice;
        private Label label2;
        private NumericUpDown numCmdRead;
        private Button btnReadMfr;
        private Button btnUnlock;
        private Button btnCalcCRC;
        private Button btnRefreshProject;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btnGetRefreshInfo;
        /// <summary>
        /// Single context-menu entry for the log; its Click handler is attached in the Load
        /// handler.
        /// </summary>
        private MenuItem m_menuItemClear = new MenuItem("Clear");
        /// <summary>
        /// Sits between cbDevice and the list built by UpdateDeviceList; it is set to null on
        /// project close so the combo box drops its rows.
        /// </summary>
        private BindingSource deviceSource = new BindingSource();

        /// <summary>
        /// Builds the controls, then gives the log a context menu holding only the Clear item.
        /// </summary>
        public FormAdm1266DebugByPmbus()
        {
            InitializeComponent();
            base.Icon = Super_Sequencer_Designer.Properties.Resources.raldaren;
            this.Text = "Register Tool by PMBus";
            base.CenterToScreen();
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.MenuItems.Add(m_menuItemClear);
            richTextBox.ContextMenu = contextMenu;
        }

        /// <summary>
        /// Reads 8 bytes of command 244 from each selected device, sending the three bytes 244, 1,
        /// 2 as the request. It decodes two flag bytes and two little-endian 16-bit counters, for
        /// example bytes 0x34, 0x12 giving 0x1234 = 4660. Devices whose read fails are skipped
        /// silently.
        /// </summary>
        private void BtnGetRefreshInfo_Click(object sender, EventArgs e)
        {
            PrintMessage("---Refresh Info---\n", Color.Black);
            foreach (ClassI2cDevice d in GetSelectedDevices().ToArray())
            {
                byte[] data;
                if (d.PmbusRead(244, 8, out data, new byte[3] { 244, 1, 2 }))
                {
                    bool isEnabled = data[0] > 0;
                    bool isAutoEnabled = data[1] > 0;
                    // Byte 2 is the low byte and byte 3 the high byte; the interval below is built
                    // the same way from bytes 6 and 7, and bytes 4 and 5 are not shown.
                    int refreshCnt = data[2] + (data[3] << 8);
                    int autoInterval = data[6] + (data[7] << 8);
                    PrintMessage(string.Format("Device:0x{0:X2}, RefreshEnabled:{1}, RefreshCnt:{2}, AutoRefreshEnabled:{3}, AutoRefreshInveral:{4}\n", d.address, isEnabled, refreshCnt, isAutoEnabled, autoInterval), Color.Black);
                }
            }
            PrintMessage("\n", Color.Black);
        }

        /// <summary>
        /// Writes {1, 0} to command 245 on each selected device, then blocks the UI thread for one
        /// second with the button disabled.
        /// </summary>
        private void BtnRefreshFlash_Click(object sender, EventArgs e)
        {
            PrintMessage(string.Format("---Refresh Project (Make Sure Device Is Unlocked)---\n\n"), Color.Black);
            btnRefreshProject.Enabled = false;
            // Repaints the button at once so it looks disabled before the blocking loop and the
            // sleep.
            btnRefreshProject.Update();
            foreach (ClassI2cDevice d in GetSelectedDevices())
            {
                d.PmbusWrite(245, new byte[2] { 1, 0 }, true);
            }
            System.Threading.Thread.Sleep(1000);
            // Processes pending window messages while the button is still disabled, before it is
            // enabled again.
            Application.DoEvents();
            btnRefreshProject.Enabled = true;
        }

        /// <summary>
        /// Sends {1, 0} to 0xF9, which the built-in command list names MEMORY_RECALCULATE_CRC, on
        /// each selected device, with the same disable, sleep and re-enable pattern as the refresh
        /// button.
        /// </summary>
        private void BtnCalcCRC_Click(object sender, EventArgs e)
        {
            PrintMessage(string.Format("---Calc CRC---\n\n"), Color.Black);
            btnCalcCRC.Enabled = false;
            btnCalcCRC.Update();
            foreach (ClassI2cDevice d in GetSelectedDevices())
            {
                d.PmbusWrite(249, new byte[2] { 1, 0 }, true);
            }
            System.Threading.Thread.Sleep(1000);
            Application.DoEvents();
            btnCalcCRC.Enabled = true;
        }

        /// <summary>
        /// Derives a 16-byte key for each device from its hardware-read firmware revision and
        /// passes it to ClassAdmChip.Unlock1266.
        /// </summary>
        private void BtnUnlock_Click(object sender, EventArgs e)
        {
            PrintMessage(string.Format("---Unlock Device---\n\n"), Color.Black);
            btnUnlock.Enabled = false;
            btnUnlock.Update();

            foreach (ClassI2cDevice d in GetSelectedDevices())
            {
                ClassAdmChipInfo info = d.GetAdmChipInfoFromHw(false);
                byte[] key = new byte[16];
                for (int i = 0; i < key.Length; i++)
                {
                    // Each key byte is its index XOR the three revision bytes, so the same
                    // revision always gives the same key; btnResetPassword_Click builds the key
                    // the same way.
                    key[i] = (byte)(i ^ info.Adm1266FWRev[0] ^ info.Adm1266FWRev[1] ^ info.Adm1266FWRev[2]);
                }
                ClassAdmChip.Unlock1266(d, key);
            }
            Application.DoEvents();
            btnUnlock.Enabled = true;
        }

        private void MenuItemClear_Click(object sender, EventArgs e)
        {
            richTextBox.Clear();
        }

        /// <summary>
        /// Attaches the project events first and runs the open handler at once if a project is
        /// already loaded, so the device list is filled either way. It then wires the Click
        /// handlers that the layout code leaves out, and only does so here, so these buttons do
        /// nothing before Load runs.
        /// </summary>
        private void FormRegByPmbus_Load(object sender, EventArgs e)
        {
            ClassStatic.DbWrapper.projectOpened += dbWrapper_projectOpened;
            ClassStatic.DbWrapper.projectClosing += dbWrapper_projectClosing;
            if (ClassStatic.DbWrapper.DsPrj != null)
            {
                dbWrapper_projectOpened();
            }
            UpdateDeviceList();

            btnUnlock.Click += BtnUnlock_Click;
            btnCalcCRC.Click += BtnCalcCRC_Click;
            btnRefreshProject.Click += BtnRefreshFlash_Click;
            btnGetRefreshInfo.Click += BtnGetRefreshInfo_Click;
            btnSequenceReset.Click += btnSequenceReset_Click;
            btnSequenceRun.Click += btnSequenceRun_Click;
            btnSequenceIndex.Click += btnSequenceGetStepIndex_Click;
            btnReadMfr.Click += btnReadMfr_Click;
            btnReadBlackboxInfo.Click += btnReadBlackboxInfo_Click;
            btnPmbusWrite.Click += btnPmbusWrite_Click;
            btnPmbusWriteRead.Click += btnPmbusWriteRead_Click;
            llCommandList.Click += llCommandList_Click;
            m_menuItemClear.Click += MenuItemClear_Click;
        }

        /// <summary>
        /// Undoes what dbWrapper_projectOpened attached; it clears the binding first so the combo
        /// box no longer refers to rows of the closing project.
        /// </summary>
        private void dbWrapper_projectClosing()
        {
            deviceSource.DataSource = null;
            ClassStatic.DbWrapper.DsPrj.Device.DeviceRowChanged -= Device_DeviceRowChanged;
            ClassStatic.DbWrapper.DsPrj.Device.DeviceRowDeleted -= Device_DeviceRowChanged;
        }

        /// <summary>
        /// Both the changed and deleted row events go to the same handler, so any edit to the
        /// device table rebuilds the combo list.
        /// </summary>
        private void dbWrapper_projectOpened()
        {
            ClassStatic.DbWrapper.DsPrj.Device.DeviceRowChanged += Device_DeviceRowChanged;
            ClassStatic.DbWrapper.DsPrj.Device.DeviceRowDeleted += Device_DeviceRowChanged;
            UpdateDeviceList();
        }

        private void Device_DeviceRowChanged(object sender, DataSetPrj.DeviceRowChangeEvent e)
        {
            UpdateDeviceList();
        }

        /// <summary>
        /// Rebuilds the device list from the valid project rows. Each entry's key is the I2C
        /// address as two hex digits, for example 0x40 gives "40", and its value is the row itself,
        /// which GetSelectedDevices reads back through SelectedValue.
        /// </summary>
        private void UpdateDeviceList()
        {
            var source = new BindingList<KeyValuePair<string, DataSetPrj.DeviceRow>>();
            foreach (DataSetPrj.DeviceRow deviceRow in ClassStatic.GetValidRows(ClassStatic.DbWrapper.DsPrj.Device).ToList())
            {
                source.Add(new KeyValuePair<string, DataSetPrj.DeviceRow>(deviceRow.I2C_ADDRESS.ToString("X2"), deviceRow));
            }
            // The combo box's data source is cleared before deviceSource gets the new list and is
            // then set again, so the combo box binds afresh to the rebuilt list.
            cbDevice.DataSource = null;
            deviceSource.DataSource = source;
            cbDevice.DataSource = deviceSource;
            cbDevice.DisplayMember = "Key";
            cbDevice.ValueMember = "Value";
        }

        /// <summary>
        /// Writes the same fixed 18-byte block to 0xFD, which the command list names FW_PASSWORD,
        /// twice with a 1 ms pause. BtnRead_Click calls it before every register read.
        /// </summary>
        private void EnableTestMode(ClassI2cDevice dev)
        {
            byte[] testModeCmd = new byte[]
            {
                17, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 4
            };
            dev.PmbusWrite(253, testModeCmd, true);
            System.Threading.Thread.Sleep(1);
            dev.PmbusWrite(253, testModeCmd, true);
        }

        /// <summary>
        /// Dumps data as hex words of width bits, starting a new line with an eight-digit address
        /// every 16 bytes. Within each word the bytes are printed from last to first, so with width
        /// 32 the bytes 78 56 34 12 appear as 12345678. With width 8 each byte is printed on its
        /// own. Data whose length is not a multiple of width/8 would index past the end.
        /// </summary>
        private void PrintHex(uint startOffset, int width, byte[] data)
        {
            for (int i = 0; i < data.Length; i += width / 8)
            {
                if (i % 16 == 0)
                {
                    if (i > 0) richTextBox.AppendText("\n");
                    string s = string.Format("0x{0:X8} =", startOffset + i);
                    richTextBox.AppendText(s);
                }
                // Since i always advances by width/8, this is true on every pass and puts one
                // space before each word.
                if (i % (width / 8) == 0) richTextBox.AppendText(" ");

                for (int j = (width / 8) - 1; j >= 0; j--)
                    richTextBox.AppendText(string.Format("{0:X2}", data[i + j]));
            }
            richTextBox.ScrollToCaret();
        }

        /// <summary>
        /// Appends the text and scrolls to the end; the color argument is not used in the body.
        /// </summary>
        private void PrintMessage(string message, Color color)
        {
            richTextBox.AppendText(message);
            richTextBox.ScrollToCaret();
        }

        /// <summary>
        /// Hands the whole selected set to ClassAdmChip in a single call rather than resetting
        /// device by device.
        /// </summary>
        private void btnSequenceReset_Click(object sender, EventArgs e)
        {
            PrintMessage("---Sequence Reset---\n\n", Color.Black);
            ClassAdmChip.StopAndReset1266Devices(GetSelectedDevices().ToList());
        }

        /// <summary>
        /// Writes two zero bytes to 0xD8, which the list names GO_COMMAND, on each device. The
        /// selection is taken into an array first so that Last() and the loop see the same objects.
        /// </summary>
        private void btnSequenceRun_Click(object sender, EventArgs e)
        {
            PrintMessage("---Sequence Run---\n\n", Color.Black);
            var ds = GetSelectedDevices().ToArray();
            foreach (ClassI2cDevice d in ds)
            {
                // The third argument is true only for the last device in the selection, found by
                // reference comparison.
                d.PmbusWrite(216, new byte[2], (object)d == (object)ds.Last());
            }
            PrintMessage(string.Empty, Color.Black);
        }

        private void btnSequenceGetStepIndex_Click(object sender, EventArgs e)
        {
            PrintMessage("---Sequence Step---\n", Color.Black);
            foreach (ClassI2cDevice d in GetSelectedDevices().ToArray())
            {
                // The address is cast to a byte and the step is looked up by address through
                // ClassAdmChip, not through the device object.
                int index = ClassAdmChip.Get1266CurrentStepIndex((byte)d.address);
                PrintMessage(string.Format("Device:0x{0:X2} index:{1}.\n", d.address, index), Color.Black);
            }
            PrintMessage("\n", Color.Black);
        }

        /// <summary>
        /// Disables both erase buttons while the main project is erased; the finally block enables
        /// them again even if EraseProject throws.
        /// </summary>
        private void btnEraseMainProject_Click(object sender, EventArgs e)
        {
            try
            {
                PrintMessage(string.Format("---Erase Main Project---\n\n"), Color.Black);
                btnEraseMainProject.Enabled = false;
                btnEraseBackupProject.Enabled = false;
                btnEraseMainProject.Update();
                btnEraseBackupProject.Update();
                EraseProject(true);
                Application.DoEvents();
            }
            finally
            {
                btnEraseMainProject.Enabled = true;
                btnEraseBackupProject.Enabled = true;
            }
        }

        /// <summary>
        /// Same pattern as the main erase, but passes false so the backup project is erased.
        /// </summary>
        private void btnEraseBackupProject_Click(object sender, EventArgs e)
        {
            try
            {
                PrintMessage(string.Format("---Erase Backup Project---\n\n"), Color.Black);
                btnEraseMainProject.Enabled = false;
                btnEraseBackupProject.Enabled = false;
                btnEraseMainProject.Update();
                btnEraseBackupProject.Update();
                EraseProject(false);
                Application.DoEvents();
            }
            finally
            {
                btnEraseMainProject.Enabled = true;
                btnEraseBackupProject.Enabled = true;
            }
        }

        /// <summary>
        /// Uses the same revision-derived key as BtnUnlock_Click as the current password and sets
        /// the new password to sixteen 0xFF bytes.
        /// </summary>
        private void btnResetPassword_Click(object sender, EventArgs e)
        {
            PrintMessage(string.Format("---Reset Password---\n\n"), Color.Black);
            btnResetPassword.Enabled = false;
            btnResetPassword.Update();
            foreach (ClassI2cDevice d in GetSelectedDevices())
            {
                ClassAdmChipInfo info = d.GetAdmChipInfoFromHw(false);
                byte[] key = new byte[16];
                for (int i = 0; i < key.Length; i++)
                {
                    key[i] = (byte)(i ^ info.Adm1266FWRev[0] ^ info.Adm1266FWRev[1] ^ info.Adm1266FWRev[2]);
                }
                ClassAdmChip.Update1266Password(d, key, new byte[16] {
                    255, 255, 255, 255, 255, 255, 255, 255,
                    255, 255, 255, 255, 255, 255, 255, 255 });
            }
            Application.DoEvents();
            btnResetPassword.Enabled = true;
        }

        /// <summary>
        /// Only works on selected devices whose address appears in the project's device table; if
        /// none match, nothing is written. The devices are stopped and reset, unlocked with sixteen
        /// 0xFF bytes, and sent ERASE_PROJECT (0xFB). The method then waits two seconds.
        /// </summary>
        private void EraseProject(bool main)
        {
            var devices = GetSelectedDevices().Where(d =>
                ClassStatic.DbWrapper.DsPrj.Device.Any(r => r.I2C_ADDRESS == d.address)
            ).ToList();
            if (devices.Any())
            {
                ClassAdmChip.StopAndReset1266Devices(devices);
                ClassAdmChip.Unlock1266Devices(devices, new byte[16] {
                    255, 255, 255, 255, 255, 255, 255, 255,
                    255, 255, 255, 255, 255, 255, 255, 255 });
                foreach (ClassI2cDevice d in devices)
                {
                    // The second byte picks the target: 0 erases the main project and 1 erases the
                    // backup.
                    d.PmbusWrite(251, new byte[2] { 1, (byte)(main ? 0 : 1) }, true);
                }
                ClassStatic.Delay(2000);
            }
        }

        /// <summary>
        /// For each selected device that has a project row, prints the raw MFR, MFR2 and CML status
        /// words read from hardware. It then prints a table with one column per device and one row
        /// per status bit.
        /// </summary>
        private void btnReadMfr_Click(object sender, EventArgs e)
        {
            PrintMessage("---MFR Status---\n", Color.Black);
            StringBuilder sb = new StringBuilder();
            var devices = GetSelectedDevices().ToArray();
            // mfrBits and mfrNames are parallel arrays of 19 entries each, joined by index i; a
            // row added to one must be added to the other at the same position.
            string[] mfrBits = new string[] {
                "PMBUS:STATUS_MFR:MFR_STATUS_SI_COMPATIBLE_FAULT",
                "PMBUS:STATUS2_MFR:AB_SYNC_FAULT",
                "PMBUS:STATUS_MFR:MFR_STATUS_PD_COMPATIBLE_FAULT",
                "PMBUS:STATUS_MFR:MFR_STATUS_PART_LOCKED",
                "PMBUS:STATUS2_MFR:RUNNING_BACKUP_MEMORY",
                "PMBUS:STATUS_MFR:MFR_STATUS_TESTMODE_EN",
                "PMBUS:STATUS2_MFR:AVDD_UVLO_FAULT",
                "PMBUS:STATUS2_MFR:MAIN_MINI_IAP_CRC_FAULT",
                "PMBUS:STATUS2_MFR:BKUP_MINI_IAP_CRC_FAULT",
                "PMBUS:STATUS2_MFR:MAIN_IAP_CRC_FAULT",
                "PMBUS:STATUS2_MFR:BACKUP_IAP_CRC_FAULT",
                "PMBUS:STATUS2_MFR:FIRMWARE_CRC_FAULT",
                "PMBUS:STATUS2_MFR:BACKUP_FIRMWARE_CRC_FAULT",
                "PMBUS:STATUS2_MFR:AB_CONFIG_CRC_FAULT",
                "PMBUS:STATUS2_MFR:BACKUP_AB_CONFIG_CRC_FAULT",
                "PMBUS:STATUS2_MFR:MAIN_MEMORY_CRC_FAULT",
                "PMBUS:STATUS2_MFR:BACKUP_MEMORY_CRC_FAULT",
                "PMBUS:STATUS2_MFR:MFR_STATUS_PWD_CORRUPTED",
                "PMBUS:STATUS2_MFR:BACKUP_MFR_STATUS_PWD_CORRUPTED"
            };

            string[] mfrNames = new string[] {
                "Silicon Compatible\t",
                "A/B Sync Pass     \t",
                "Data Compatible   \t",
                "Part Locked       \t",
                "Running Main Proj \t",
                "Test Mode Enabled \t",
                "UVDD ULVO Fault   \t",
                "Main Mini-bl  CRC \t",
                "Bkup Mini-bl  CRC \t",
                "Main bl       CRC \t",
                "Bkup bl       CRC \t",
                "Main Firmware CRC \t",
                "Bkup Firmware CRC \t",
                "Main A/B Conf CRC \t",
                "Bkup A/B Conf CRC \t",
                "Main Project  CRC \t",
                "Bkup Project  CRC \t",
                "Main Password CRC \t",
                "Bkup Password CRC \t"
            };

            // Maps each selected device to the first project row with the same I2C address and
            // drops devices that have none, so the table has only project devices as columns.
            DataSetPrj.DeviceRow[] rows = devices.Select(d =>
                ClassStatic.DbWrapper.DsPrj.Device.FirstOrDefault(d2 => d2.I2C_ADDRESS == d.address)
            ).Where(d => d != null).ToArray();

            if (rows.Any())
            {
                foreach (DataSetPrj.DeviceRow row in rows)
                {
                    StringBuilder sb2 = new StringBuilder();
                    uint mfrStatus = row.Read1266MfrStatusFromHardware();
                    uint mfrStatus2 = row.Read1266MfrStatus2FromHardware();
                    uint cmlStatus = row.Read1266CmlStatusFromHardware();
                    sb2.AppendFormat("@{0:X2}, MFR Status:{1:X4}, MFR Status2:{2:X4}, CML Status:{3:X4}",
                        row.I2C_ADDRESS, mfrStatus, mfrStatus2, cmlStatus);
                    PrintMessage(sb2.ToString(), Color.Black);
                    PrintMessage("\n", Color.Black);
                }

                sb.AppendLine("Property\t\t" + string.Join("\t", rows.Select(r => r.DisplayText).ToArray()));
                for (int i = 0; i < mfrBits.Length; i++)
                {
                    string path = mfrBits[i];
                    sb.Append(mfrNames[i]);
                    foreach (DataSetPrj.DeviceRow row in rows)
                    {
                        // Compares the stored bit-field value for this row with an expected value:
                        // "1" for the part-locked and test-mode bits, "0" for every other bit. A
                        // match prints "o" and anything else prints "x". The values come from the
                        // project dataset's BitFieldSetting, not from the status words printed
                        // above.
                        string val = ClassStatic.DbWrapper.DsPrj.BitFieldSetting[row.ID, path].VALUE
                            == (path.Equals("PMBUS:STATUS_MFR:MFR_STATUS_PART_LOCKED")
                                || path.Equals("PMBUS:STATUS_MFR:MFR_STATUS_TESTMODE_EN") ? "1" : "0")
                            ? "o" : "x";
                        sb.Append("    " + val + "           ");
                    }
                    sb.AppendLine();
                }
                PrintMessage(sb.ToString(), Color.Black);
            }
            PrintMessage("\n", Color.Black);
        }

        /// <summary>
        /// Reads the 5-byte BLACKBOX_INFORMATION block (0xE6). Byte 1 is the low and byte 2 the
        /// high half of the latest id; bytes 3 and 4 are shown as single bytes, and byte 0 is not
        /// printed.
        /// </summary>
        private void btnReadBlackboxInfo_Click(object sender, EventArgs e)
        {
            PrintMessage("---Black Box Info---\n", Color.Black);
            foreach (ClassI2cDevice d in GetSelectedDevices().ToArray())
            {
                byte[] data;
                if (d.PmbusRead(230, 5, out data, null))
                {
                    PrintMessage(string.Format("Device:0x{0:X2}, Lastest Id:{1}, Lastest Logic Index:{2}, Record Count:{3}.\n",
                        d.address, (int)(data[1] | (data[2] << 8)), (int)data[3], (int)data[4]), Color.Black);
                }
                else
                {
                    PrintMessage(string.Format("Failed to read device:0x{0:X2}!\n", d.address), Color.Red);
                }
            }
            PrintMessage("\n", Color.Black);
        }

        /// <summary>
        /// Writes one 32-bit value to a register through 0xFEF4 (RW_REGISTER). Both text fields are
        /// parsed as hex; if either fails, the method returns without printing the closing blank
        /// line.
        /// </summary>
        private void BtnWrite_Click(object sender, EventArgs e)
        {
            PrintMessage("---Memory Write---\n", Color.Black);
            foreach (ClassI2cDevice d in GetSelectedDevices().ToArray())
            {
                int width = 32;
                int writeAddress;
                bool parsed = int.TryParse(cbWriteAddress.Text, System.Globalization.NumberStyles.HexNumber, null, out writeAddress);
                if (!parsed) return;

                if (!cbWriteAddress.Items.Contains((object)writeAddress.ToString("X8")))
                {
                    cbWriteAddress.Items.Add((object)writeAddress.ToString("X8"));
                }

                uint writeData;
                bool parsed2 = uint.TryParse(tbWriteData.Text, System.Globalization.NumberStyles.HexNumber, null, out writeData);
                if (!parsed2) return;

                // Frame: a count byte of 4 + 32/8 = 8, then the address and the data, each
                // little-endian. For example address 0x12345678 is sent as 78 56 34 12, so nine
                // bytes go out in total.
                d.PmbusWrite(65268, new byte[] {
                    (byte)(4 + width / 8),
                    (byte)writeAddress, (byte)(writeAddress >> 8), (byte)(writeAddress >> 16), (byte)(writeAddress >> 24),
                    (byte)writeData, (byte)(writeData >> 8), (byte)(writeData >> 16), (byte)(writeData >> 24) }, true);

                PrintMessage(string.Format("Write Device @{0:X2} Register 0x{1} Data 0x{2}\n", d.address, cbWriteAddress.Text, tbWriteData.Text), Color.Black);
            }
            PrintMessage("\n", Color.Black);
        }

        /// <summary>
        /// For each selected device, enables test mode and then reads numReadCount 32-bit words
        /// from the typed address in a single write-read transaction.
        /// </summary>
        private void BtnRead_Click(object sender, EventArgs e)
        {
            PrintMessage("---Memory Read---\n", Color.Black);
            foreach (ClassI2cDevice d in GetSelectedDevices().ToArray())
            {
                uint readAddress;
                bool ok = uint.TryParse(cbReadAddress.Text, System.Globalization.NumberStyles.HexNumber, null, out readAddress);
                if (!ok) return;

                if (!cbReadAddress.Items.Contains((object)readAddress.ToString("X8")))
                {
                    cbReadAddress.Items.Add((object)readAddress.ToString("X8"));
                }

                int width = 32;
                int readCount = (int)numReadCount.Value;
                EnableTestMode(d);
                // One byte more than the data is requested, and that first byte is dropped before
                // printing. For example the default count 16 gives 4 * 16 + 1 = 65 bytes, and the
                // last command byte becomes 64. The spinner's maximum of 63 keeps this at 253,
                // which fits in a byte.
                ushort bytesToRead = (ushort)(width / 8 * readCount + 1);
                byte[] recv = null;
                // The two bytes 254, 244 form the extended command 0xFEF4, followed by a count of
                // 5, the four address bytes low first, and the data length.
                byte[] cmd = new byte[] {
                    254, 244, 5,
                    (byte)readAddress, (byte)(readAddress >> 8), (byte)(readAddress >> 16), (byte)(readAddress >> 24),
                    (byte)(bytesToRead - 1)
                };

                // Success requires the return value to carry the number of bytes written in its
                // low 16 bits and the number read in the high 16 bits. For example 8 bytes written
                // and 65 read compare against 8 | (65 << 16).
                if (d.WriteRead(cmd, bytesToRead, out recv) != (cmd.Length | (bytesToRead << 16)))
                {
                    PrintMessage(string.Format("Failed to read device:0x{0:X2}!\n", d.address), Color.Red);
                }
                else
                {
                    PrintMessage(string.Format("Read Device@{0:X2} Register=0x{1} Count={2}\n", d.address, cbReadAddress.Text, numReadCount.Value), Color.Black);
                    PrintHex(readAddress, width, recv.Skip(1).ToArray());
                    PrintMessage("\n", Color.Black);
                }
            }
            PrintMessage("\n", Color.Black);
        }

        /// <summary>
        /// Parses the data box as space-separated hex bytes, for example "79 00" becomes {0x79,
        /// 0x00}. Any token that is not a byte aborts the whole command before any device is
        /// touched. The bytes are sent unchanged to each selected device.
        /// </summary>
        private void btnPmbusWrite_Click(object sender, EventArgs e)
        {
            PrintMessage("---Command Write---\n", Color.Black);
            string text = tbCmdData.Text;
            byte[] data;
            try
            {
                data = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(c => byte.Parse(c, System.Globalization.NumberStyles.HexNumber))
                    .ToArray();
            }
            catch
            {
                PrintMessage("Incorrect data string!\n\n", Color.Red);
                return;
            }

            foreach (ClassI2cDevice d in GetSelectedDevices().ToArray())
            {
                if (d.Write(data) == data.Length)
                {
                    PrintMessage(string.Format("Write Device:0x{0:X2} Data:{1}.\n", d.address, string.Join(" ", data.Select(b => b.ToString("X2")).ToArray())), Color.Black);
                }
                else
                {
                    PrintMessage(string.Format("Failed to write Device:0x{0:X2}!\n", d.address), Color.Red);
                }
            }
            PrintMessage("\n", Color.Black);
        }

        /// <summary>
        /// Uses the same parsing as btnPmbusWrite_Click, then writes the bytes and reads numCmdRead
        /// bytes back from each device. The reply is printed one byte per group with offsets
        /// starting at 0.
        /// </summary>
        private void btnPmbusWriteRead_Click(object sender, EventArgs e)
        {
            PrintMessage("---Command Read---\n", Color.Black);
            string text = tbCmdData.Text;
            byte[] data;
            try
            {
                data = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(c => byte.Parse(c, System.Globalization.NumberStyles.HexNumber))
                    .ToArray();
            }
            catch
            {
                PrintMessage("Incorrect data string!\n\n", Color.Red);
                return;
            }

            foreach (ClassI2cDevice d in GetSelectedDevices().ToArray())
            {
                ushort cnt = (ushort)numCmdRead.Value;
                byte[] recv;
                // Same packed success value as the memory read: bytes written in the low half and
                // bytes read in the high half.
                if (d.WriteRead(data, cnt, out recv) == (data.Length | (cnt << 16)))
                {
                    PrintMessage(string.Format("Read Device:0x{0:X2} Data:{1} Count:{2}:\n", d.address, string.Join(" ", data.Select(b => b.ToString("X2")).ToArray()), cnt), Color.Black);
                    PrintHex(0, 8, recv);
                    PrintMessage("\n", Color.Black);
                }
                else
                {
                    PrintMessage(string.Format("Failed to read device:0x{0:X2}!\n", d.address), Color.Red);
                }
            }
            PrintMessage("\n", Color.Black);
        }

        /// <summary>
        /// Prints a fixed, tab-separated reference table of command codes, names, access types and
        /// byte counts; nothing is read from a device.
        /// </summary>
        private void llCommandList_Click(object sender, EventArgs e)
        {
            PrintMessage("---Command List---\n", Color.Black);

            string command_list =
"Code   Name                   	Type           	Bytes\n"
+ "0x00   PAGE                   	R/W            	1\n"
+ "0x01   OPERATION              	R/W            	1\n"
+ "0x03   CLEAR_FAULTS           	S              	0\n"
+ "0x15   STORE_USER_ALL         	S              	0\n"
+ "0x16   RESTORE_USER_ALL       	S              	0\n"
+ "0x19   CAPABILITY             	R              	1\n"
+ "0x20   VOUT_MODE              	R/W            	1\n"
+ "0x21   VOUT_COMMAND           	R/W            	2\n"
+ "0x22   VOUT_TRIM              	R/W            	2\n"
+ "0x25   VOUT_MARGIN_HIGH       	R/W            	2\n"
+ "0x26   VOUT_MARGIN_LOW        	R/W            	2\n"
+ "0x29   VOUT_SCALE_LOOP        	R/W            	2\n"
+ "0x2A   VOUT_SCALE_MONITOR     	R/W            	2\n"
+ "0x40   VOUT_OV_FAULT_LIMIT    	R/W            	2\n"
+ "0x42   VOUT_OV_WARN_LIMIT     	R/W            	2\n"
+ "0x43   VOUT_UV_WARN_LIMIT     	R/W            	2\n"
+ "0x44   VOUT_UV_FAULT_LIMIT    	R/W            	2\n"
+ "0x78   STATUS_BYTE            	R/W            	1\n"
+ "0x79   STATUS_WORD            	R/W            	2\n"
+ "0x7A   STATUS_VOUT            	R              	1\n"
+ "0x7E   STATUS_CML             	R/W            	1\n"
+ "0x80   STATUS_MFR_SPECIFIC    	R              	1\n"
+ "0x8B   READ_VOUT              		R            	2\n"
+ "0x8D   READ_TEMPERATURE_1     	R              	2\n"
+ "0x98   PMBUS_REVISION         	R              	1\n"
+ "0x99   MFR_ID                 	Blk WR/W       	1~65\n"
+ "0x9A   MFR_MODEL              	Blk WR/W       	1~65\n"
+ "0x9B   MFR_REVISION           	Blk WR/W       	1~65\n"
+ "0x9C   MFR_LOCATION           	Blk WR/W       	1~65\n"
+ "0x9D   MFR_DATE               	Blk WR/W       	1~65\n"
+ "0x9E   MFR_SERIAL             	Blk WR/W       	1~65\n"
+ "0xAD   IC_DEVICE_ID           	Blk R          	4\n"
+ "0xAE   IC_DEVICE_VER          	Blk R          	8\n"
+ "0xD0   VOUT_OV_HYST_LIMIT     	R/W            	2\n"
+ "0xD1   VOUT_UV_HYST_LIMIT     	R/W            	2\n"
+ "0xD2   VX_CONFIGURATION       	R/W            	2\n"
+ "0xD3   BLACKBOX_CONFIGURATION 	R/W            	2\n"
+ "0xD4   PDIO_CONFIGURATION     	Blk WR/W       	3/19 | 4~34\n"
+ "0xD5   DAC_CONFIGURATION      	Blk WR         	3/19 | 4~20\n"
+ "0xD6   SEQUENCE_CONFIGURATION 	Blk WR/W       	4~251\n"
+ "0xD7   SYSTEM_CONFIGURATION   	Blk WR/W       	4~251\n"
+ "0xD8   GO_COMMAND             	R/W            	2\n"
+ "0xD9   READ_STATE             	R              	2\n"
+ "0xDA   VOUT_MARGIN_LOOP       	R/W            	2\n"
+ "0xDB   MARGIN_CONFIGURATION   	R/W            	2\n"
+ "0xDC   BREAKPOINTS            	Blk WR/W       	1~65\n"
+ "0xDD   ICB_CONFIGURATION      	Blk R/W        	9\n"
+ "0xDE   READ_BLACKBOX          	Blk WR/W       	33 | 2\n"
+ "0xDF   SET_RTC                	Blk R/W        	7\n"
+ "0xE0   LOGIC_CONFIGURATION    	Blk WR/W       	4~251\n"
+ "0xE1   GPIO_CONFIGURATION     	Blk WR/W       	3\n"
+ "0xE2   FAN_CONFIGURATION      	Blk WR/W       	25 | 26\n"
+ "0xE3   USER_DATA              	Blk WR/W       	4~251\n"
+ "0xE4   POWERUP_COUNTER        	Blk R          	3\n"
+ "0xE5   VOUT_RESISTOR          	Blk WR/W       	5~16\n"
+ "0xE6   BLACKBOX_INFORMATION   	Blk R          	5\n"
+ "0xE7   ALL_STATUS_VOUT        	Blk R          	18\n"
+ "0xE8   ALL_READ_VOUT_MODE     	Blk R          	35\n"
+ "0xE9   PDIO_STATUS            	Blk WR/W       	3\n"
+ "0xEA   GPIO_STATUS            	Blk WR/W       	3\n"
+ "0xEB   DAC_CODE_CONFIGURATION 	Blk WR/W       	3/19 | 4~20\n"
+ "0xEC   RTS_CONFIGURATION      	R/W            	2\n"
+ "0xEE   WDT_CONFIGURATION      	R/W            	2\n"
+ "0xEF   MARGIN_WARNING         	R/W            	2\n"
+ "0xED   SPECIFIC_STATUS2       	R              	2\n"
+ "0xF0   PDIO_LEVEL             	Blk WR/W       	4\n"
+ "0xF1   GPIO_LEVEL             	Blk WR/W       	4\n"
+ "0xF8   MEMORY_CONFIGURATION   	Blk R/W        	3\n"
+ "0xF9   MEMORY_RECALCULATE_CRC 	S              	0\n"
+ "0xFA   SWITCH_PROJECT         	BLK W          	2\n"
+ "0xFB   ERASE_PROJECT          	BLK W          	2\n"
+ "0xFC   UPDATE_FW              	S              	0\n"
+ "0xFD   FW_PASSWORD            	Blk W          	18\n"
+ "0xFE00 EXTENSION_I2C          	Blk WR/W       	1~251 | 3~251\n"
+ "0xFE01 EXTENSION_SPI          	Blk WR/W       	1~251 | 2~251\n"
+ "0xFE02 FW                     	S              	0\n"
+ "0xFE03 XBUS_CONFIGURATION     	Blk WR/W       	3/4 | 4\n"
+ "0xFEF0 THRESHOLD_DAC_VALUE    	Blk R          	69\n"
+ "0xFEF1 COMPARATORS_STATUS     	Blk R          	7\n"
+ "0xFEF2 ADC_DATA               	Blk R          	43\n"
+ "0xFEF3 DAC_DATA               	Blk R          	10\n"
+ "0xFEF4 RW_REGISTER            	BLK WR/W       	1~256 | 5~253\n"
+ "0xFEF5 DAC_CONFIG             	Blk R          	10\n"
+ "0xFEF6 FEATURE_STATUS         	Blk R          	3\n";

            PrintMessage(command_list + "\n", Color.Black);
        }

        /// <summary>
        /// Iterator, so the radio button and combo box are read only when the caller enumerates the
        /// result. Handlers that need to enumerate it more than once take a copy with ToArray or
        /// ToList first. In single-device mode it yields nothing when no row is selected or when
        /// the dongle has no device at that address.
        /// </summary>
        private IEnumerable<ClassI2cDevice> GetSelectedDevices()
        {
            if (radioAll.Checked)
            {
                foreach (ClassI2cDevice device in ClassDongle.GetSelectedAdmDevices())
                {
                    yield return device;
                }
            }
            else
            {
                DataSetPrj.DeviceRow row = cbDevice.SelectedValue as DataSetPrj.DeviceRow;
                if (row != null)
                {
                    ClassI2cDevice d = ClassDongle.GetSelectedAdmDevice(row.I2C_ADDRESS);
                    if (d != null)
                    {
                        yield return d;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the layout. With Dock set to Top, later-added controls dock first, so flpDevice,
        /// added last, ends up at the top and groupLog fills the remaining space. The read-count
        /// spinner is limited to 1..63 (default 16) and the command read count to 0..128 (default
        /// 1). Only the read, write, erase and reset-password buttons get Click handlers here.
        /// </summary>
        private void InitializeComponent()
        {
            this.numReadCount = new NumericUpDown();
            this.label1 = new Label();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.btnRead = new Button();
            this.cbReadAddress = new RaldarenComboBox();
            this.label6 = new Label();
            this.flowLayoutPanel2 = new FlowLayoutPanel();
            this.btnWrite = new Button();
            this.label3 = new Label();
            this.cbWriteAddress = new RaldarenComboBox();
            this.label4 = new Label();
            this.tbWriteData = new TextBox();
            this.richTextBox = new RichTextBox();
            this.panel1 = new Panel();
            this.groupMemory = new GroupBox();
            this.groupMisc = new GroupBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.btnReadBlackboxInfo = new Button();
            this.btnReadMfr = new Button();
            this.btnResetPassword = new Button();
            this.btnEraseBackupProject = new Button();
            this.btnCalcCRC = new Button();
            this.btnRefreshProject = new Button();
            this.btnUnlock = new Button();
            this.btnEraseMainProject = new Button();
            this.btnGetRefreshInfo = new Button();
            this.groupSequence = new GroupBox();
            this.flowLayoutPanel4 = new FlowLayoutPanel();
            this.btnSequenceReset = new Button();
            this.btnSequenceRun = new Button();
            this.btnSequenceIndex = new Button();
            this.groupLog = new GroupBox();
            this.panel2 = new Panel();
            this.label7 = new Label();
            this.flpDevice = new FlowLayoutPanel();
            this.radioAll = new RadioButton();
            this.radioDevice = new RadioButton();
            this.cbDevice = new RaldarenComboBox();
            this.groupCommand = new GroupBox();
            this.panel3 = new Panel();
            this.flowLayoutPanel8 = new FlowLayoutPanel();
            this.label14 = new Label();
            this.tbCmdData = new TextBox();
            this.label2 = new Label();
            this.numCmdRead = new NumericUpDown();
            this.btnPmbusWrite = new Button();
            this.btnPmbusWriteRead = new Button();
            this.llCommandList = new LinkLabel();

            ((System.ComponentModel.ISupportInitialize)(this.numReadCount)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupMemory.SuspendLayout();
            this.groupMisc.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupSequence.SuspendLayout();
            this.flowLayoutPanel4.SuspendLayout();
            this.groupLog.SuspendLayout();
            this.panel2.SuspendLayout();
            this.flpDevice.SuspendLayout();
            this.groupCommand.SuspendLayout();
            this.panel3.SuspendLayout();
            this.flowLayoutPanel8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCmdRead)).BeginInit();
            this.SuspendLayout();

            this.numReadCount.Anchor = AnchorStyles.Left;
            this.numReadCount.Location = new Point(312, 5);
            this.numReadCount.Margin = new Padding(0, 3, 3, 3);
            this.numReadCount.Maximum = new decimal(new int[] { 63, 0, 0, 0 });
            this.numReadCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numReadCount.Name = "numReadCount";
            this.numReadCount.Size = new Size(47, 21);
            this.numReadCount.TabIndex = 1;
            this.numReadCount.Value = new decimal(new int[] { 16, 0, 0, 0 });

            this.label1.Anchor = AnchorStyles.None;
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Century Gothic", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(91, 7);
            this.label1.Margin = new Padding(10, 0, 0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(74, 17);
            this.label1.TabIndex = 6;
            this.label1.Text = "Address: 0x";

            this.flowLayoutPanel1.Controls.Add(this.btnRead);
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.cbReadAddress);
            this.flowLayoutPanel1.Controls.Add(this.label6);
            this.flowLayoutPanel1.Controls.Add(this.numReadCount);
            this.flowLayoutPanel1.Dock = DockStyle.Top;
            this.flowLayoutPanel1.Location = new Point(0, 32);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(882, 32);
            this.flowLayoutPanel1.TabIndex = 3;

            this.btnRead.AutoSize = true;
            this.btnRead.Location = new Point(3, 3);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new Size(75, 26);
            this.btnRead.TabIndex = 7;
            this.btnRead.Text = "Read";
            this.btnRead.UseVisualStyleBackColor = true;
            this.btnRead.Click += new EventHandler(this.BtnRead_Click);

            this.cbReadAddress.Anchor = AnchorStyles.Left;
            this.cbReadAddress.Location = new Point(165, 4);
            this.cbReadAddress.Margin = new Padding(0, 3, 3, 3);
            this.cbReadAddress.Name = "cbReadAddress";
            this.cbReadAddress.Size = new Size(90, 24);
            this.cbReadAddress.TabIndex = 5;
            this.cbReadAddress.Text = "00000000";

            this.label6.Anchor = AnchorStyles.None;
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Century Gothic", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label6.Location = new Point(268, 7);
            this.label6.Margin = new Padding(10, 0, 0, 0);
            this.label6.Name = "label6";
            this.label6.Size = new Size(44, 17);
            this.label6.TabIndex = 11;
            this.label6.Text = "Count";

            this.flowLayoutPanel2.Controls.Add(this.btnWrite);
            this.flowLayoutPanel2.Controls.Add(this.label3);
            this.flowLayoutPanel2.Controls.Add(this.cbWriteAddress);
            this.flowLayoutPanel2.Controls.Add(this.label4);
            this.flowLayoutPanel2.Controls.Add(this.tbWriteData);
            this.flowLayoutPanel2.Dock = DockStyle.Top;
            this.flowLayoutPanel2.Location = new Point(0, 0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new Size(882, 32);
            this.flowLayoutPanel2.TabIndex = 4;

            this.btnWrite.AutoSize = true;
            this.btnWrite.Location = new Point(3, 3);
            this.btnWrite.Name = "btnWrite";
            this.btnWrite.Size = new Size(75, 26);
            this.btnWrite.TabIndex = 7;
            this.btnWrite.Text = "Write";
            this.btnWrite.UseVisualStyleBackColor = true;
            this.btnWrite.Click += new EventHandler(this.BtnWrite_Click);

            this.label3.Anchor = AnchorStyles.None;
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Century Gothic", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label3.Location = new Point(91, 7);
            this.label3.Margin = new Padding(10, 0, 0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(74, 17);
            this.label3.TabIndex = 6;
            this.label3.Text = "Address: 0x";

            this.cbWriteAddress.Anchor = AnchorStyles.Left;
            this.cbWriteAddress.Location = new Point(165, 4);
            this.cbWriteAddress.Margin = new Padding(0, 3, 3, 3);
            this.cbWriteAddress.Name = "cbWriteAddress";
            this.cbWriteAddress.Size = new Size(90, 24);
            this.cbWriteAddress.TabIndex = 5;
            this.cbWriteAddress.Text = "00000000";

            this.label4.Anchor = AnchorStyles.None;
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Century Gothic", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label4.Location = new Point(268, 7);
            this.label4.Margin = new Padding(10, 0, 0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(57, 17);
            this.label4.TabIndex = 9;
            this.label4.Text = "Data: 0x";

            this.tbWriteData.Anchor = AnchorStyles.Left;
            this.tbWriteData.Location = new Point(325, 5);
            this.tbWriteData.Margin = new Padding(0, 3, 3, 3);
            this.tbWriteData.Name = "tbWriteData";
            this.tbWriteData.Size = new Size(90, 21);
            this.tbWriteData.TabIndex = 8;
            this.tbWriteData.Text = "00000000";

            this.richTextBox.Dock = DockStyle.Fill;
            this.richTextBox.Font = new Font("Courier New", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.richTextBox.Location = new Point(0, 0);
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.ReadOnly = true;
            this.richTextBox.Size = new Size(882, 315);
            this.richTextBox.TabIndex = 5;
            this.richTextBox.Text = "";

            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.flowLayoutPanel1);
            this.panel1.Controls.Add(this.flowLayoutPanel2);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(3, 17);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(882, 72);
            this.panel1.TabIndex = 7;

            this.groupMemory.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.groupMemory.Controls.Add(this.panel1);
            this.groupMemory.Dock = DockStyle.Top;
            this.groupMemory.Location = new Point(3, 177);
            this.groupMemory.Margin = new Padding(3, 30, 3, 3);
            this.groupMemory.Name = "groupMemory";
            this.groupMemory.Size = new Size(888, 92);
            this.groupMemory.TabIndex = 9;
            this.groupMemory.TabStop = false;
            this.groupMemory.Text = "Memory Access";

            this.groupMisc.AutoSize = true;
            this.groupMisc.Controls.Add(this.tableLayoutPanel1);
            this.groupMisc.Dock = DockStyle.Top;
            this.groupMisc.Location = new Point(3, 93);
            this.groupMisc.Name = "groupMisc";
            this.groupMisc.Size = new Size(888, 84);
            this.groupMisc.TabIndex = 10;
            this.groupMisc.TabStop = false;
            this.groupMisc.Text = "Misc";

            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 6;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.btnReadBlackboxInfo, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnReadMfr, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnResetPassword, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnEraseBackupProject, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnCalcCRC, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnRefreshProject, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnUnlock, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnEraseMainProject, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnGetRefreshInfo, 4, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Top;
            this.tableLayoutPanel1.Location = new Point(3, 17);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel1.Size = new Size(882, 64);
            this.tableLayoutPanel1.TabIndex = 4;

            this.btnReadBlackboxInfo.Anchor = AnchorStyles.Left;
            this.btnReadBlackboxInfo.AutoSize = true;
            this.btnReadBlackboxInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnReadBlackboxInfo.Location = new Point(126, 35);
            this.btnReadBlackboxInfo.Name = "btnReadBlackboxInfo";
            this.btnReadBlackboxInfo.Size = new Size(123, 26);
            this.btnReadBlackboxInfo.TabIndex = 0;
            this.btnReadBlackboxInfo.Text = "Read Blackbox Info";
            this.btnReadBlackboxInfo.UseVisualStyleBackColor = true;

            this.btnReadMfr.Anchor = AnchorStyles.Left;
            this.btnReadMfr.AutoSize = true;
            this.btnReadMfr.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnReadMfr.Location = new Point(3, 35);
            this.btnReadMfr.Name = "btnReadMfr";
            this.btnReadMfr.Size = new Size(110, 26);
            this.btnReadMfr.TabIndex = 3;
            this.btnReadMfr.Text = "Read MFR Status";
            this.btnReadMfr.UseVisualStyleBackColor = true;

            this.btnResetPassword.Anchor = AnchorStyles.Left;
            this.btnResetPassword.AutoSize = true;
            this.btnResetPassword.Location = new Point(262, 3);
            this.btnResetPassword.Name = "btnResetPassword";
            this.btnResetPassword.Size = new Size(101, 26);
            this.btnResetPassword.TabIndex = 2;
            this.btnResetPassword.Text = "Reset Password";
            this.btnResetPassword.UseVisualStyleBackColor = true;
            this.btnResetPassword.Click += new EventHandler(this.btnResetPassword_Click);

            this.btnEraseBackupProject.Anchor = AnchorStyles.Left;
            this.btnEraseBackupProject.AutoSize = true;
            this.btnEraseBackupProject.Location = new Point(126, 3);
            this.btnEraseBackupProject.Name = "btnEraseBackupProject";
            this.btnEraseBackupProject.Size = new Size(130, 26);
            this.btnEraseBackupProject.TabIndex = 1;
            this.btnEraseBackupProject.Text = "Erase Backup Project";
            this.btnEraseBackupProject.UseVisualStyleBackColor = true;
            this.btnEraseBackupProject.Click += new EventHandler(this.btnEraseBackupProject_Click);

            this.btnCalcCRC.Anchor = AnchorStyles.Left;
            this.btnCalcCRC.AutoSize = true;
            this.btnCalcCRC.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnCalcCRC.Location = new Point(547, 3);
            this.btnCalcCRC.Name = "btnCalcCRC";
            this.btnCalcCRC.Size = new Size(72, 26);
            this.btnCalcCRC.TabIndex = 0;
            this.btnCalcCRC.Text = "Calc CRC";
            this.btnCalcCRC.UseVisualStyleBackColor = true;

            this.btnRefreshProject.Anchor = AnchorStyles.Left;
            this.btnRefreshProject.AutoSize = true;
            this.btnRefreshProject.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnRefreshProject.Location = new Point(429, 3);
            this.btnRefreshProject.Name = "btnRefreshProject";
            this.btnRefreshProject.Size = new Size(96, 26);
            this.btnRefreshProject.TabIndex = 0;
            this.btnRefreshProject.Text = "Refresh Project";
            this.btnRefreshProject.UseVisualStyleBackColor = true;

            this.btnUnlock.Anchor = AnchorStyles.Left;
            this.btnUnlock.AutoSize = true;
            this.btnUnlock.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnUnlock.Location = new Point(369, 3);
            this.btnUnlock.Name = "btnUnlock";
            this.btnUnlock.Size = new Size(54, 26);
            this.btnUnlock.TabIndex = 0;
            this.btnUnlock.Text = "Unlock";
            this.btnUnlock.UseVisualStyleBackColor = true;

            this.btnEraseMainProject.Anchor = AnchorStyles.Left;
            this.btnEraseMainProject.AutoSize = true;
            this.btnEraseMainProject.Location = new Point(3, 3);
            this.btnEraseMainProject.Name = "btnEraseMainProject";
            this.btnEraseMainProject.Size = new Size(117, 26);
            this.btnEraseMainProject.TabIndex = 0;
            this.btnEraseMainProject.Text = "Erase Main Project";
            this.btnEraseMainProject.UseVisualStyleBackColor = true;
            this.btnEraseMainProject.Click += new EventHandler(this.btnEraseMainProject_Click);

            this.btnGetRefreshInfo.Anchor = AnchorStyles.Left;
            this.btnGetRefreshInfo.AutoSize = true;
            this.btnGetRefreshInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnGetRefreshInfo.Location = new Point(429, 35);
            this.btnGetRefreshInfo.Name = "btnGetRefreshInfo";
            this.btnGetRefreshInfo.Size = new Size(112, 26);
            this.btnGetRefreshInfo.TabIndex = 0;
            this.btnGetRefreshInfo.Text = "Read Refresh Info";
            this.btnGetRefreshInfo.UseVisualStyleBackColor = true;

            this.groupSequence.Controls.Add(this.flowLayoutPanel4);
            this.groupSequence.Dock = DockStyle.Top;
            this.groupSequence.Location = new Point(3, 33);
            this.groupSequence.Name = "groupSequence";
            this.groupSequence.Size = new Size(888, 60);
            this.groupSequence.TabIndex = 3;
            this.groupSequence.TabStop = false;
            this.groupSequence.Text = "Sequence";

            this.flowLayoutPanel4.AutoSize = true;
            this.flowLayoutPanel4.Controls.Add(this.btnSequenceReset);
            this.flowLayoutPanel4.Controls.Add(this.btnSequenceRun);
            this.flowLayoutPanel4.Controls.Add(this.btnSequenceIndex);
            this.flowLayoutPanel4.Dock = DockStyle.Fill;
            this.flowLayoutPanel4.Location = new Point(3, 17);
            this.flowLayoutPanel4.Name = "flowLayoutPanel4";
            this.flowLayoutPanel4.Size = new Size(882, 40);
            this.flowLayoutPanel4.TabIndex = 3;

            this.btnSequenceReset.Anchor = AnchorStyles.Left;
            this.btnSequenceReset.AutoSize = true;
            this.btnSequenceReset.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnSequenceReset.Location = new Point(3, 3);
            this.btnSequenceReset.Name = "btnSequenceReset";
            this.btnSequenceReset.Size = new Size(47, 26);
            this.btnSequenceReset.TabIndex = 0;
            this.btnSequenceReset.Text = "Reset";
            this.btnSequenceReset.UseVisualStyleBackColor = true;

            this.btnSequenceRun.Anchor = AnchorStyles.Left;
            this.btnSequenceRun.AutoSize = true;
            this.btnSequenceRun.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnSequenceRun.Location = new Point(56, 3);
            this.btnSequenceRun.Name = "btnSequenceRun";
            this.btnSequenceRun.Size = new Size(39, 26);
            this.btnSequenceRun.TabIndex = 1;
            this.btnSequenceRun.Text = "Run";
            this.btnSequenceRun.UseVisualStyleBackColor = true;

            this.btnSequenceIndex.Anchor = AnchorStyles.Left;
            this.btnSequenceIndex.AutoSize = true;
            this.btnSequenceIndex.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnSequenceIndex.Location = new Point(101, 3);
            this.btnSequenceIndex.Name = "btnSequenceIndex";
            this.btnSequenceIndex.Size = new Size(101, 26);
            this.btnSequenceIndex.TabIndex = 2;
            this.btnSequenceIndex.Text = "Get Step Index";
            this.btnSequenceIndex.UseVisualStyleBackColor = true;

            this.groupLog.Controls.Add(this.panel2);
            this.groupLog.Dock = DockStyle.Fill;
            this.groupLog.Location = new Point(3, 331);
            this.groupLog.Name = "groupLog";
            this.groupLog.Size = new Size(888, 335);
            this.groupLog.TabIndex = 11;
            this.groupLog.TabStop = false;
            this.groupLog.Text = "Log";

            this.panel2.Controls.Add(this.richTextBox);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(3, 17);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(882, 315);
            this.panel2.TabIndex = 0;

            this.label7.Anchor = AnchorStyles.Left;
            this.label7.AutoSize = true;
            this.label7.Font = new Font("Century Gothic", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label7.Location = new Point(3, 6);
            this.label7.Margin = new Padding(3, 0, 0, 0);
            this.label7.Name = "label7";
            this.label7.Size = new Size(55, 17);
            this.label7.TabIndex = 12;
            this.label7.Text = "Device ";

            this.flpDevice.AutoSize = true;
            this.flpDevice.Controls.Add(this.label7);
            this.flpDevice.Controls.Add(this.radioAll);
            this.flpDevice.Controls.Add(this.radioDevice);
            this.flpDevice.Controls.Add(this.cbDevice);
            this.flpDevice.Dock = DockStyle.Top;
            this.flpDevice.Location = new Point(3, 3);
            this.flpDevice.Name = "flpDevice";
            this.flpDevice.Size = new Size(888, 30);
            this.flpDevice.TabIndex = 15;

            this.radioAll.Anchor = AnchorStyles.Left;
            this.radioAll.AutoSize = true;
            this.radioAll.Checked = true;
            this.radioAll.Location = new Point(61, 5);
            this.radioAll.Name = "radioAll";
            this.radioAll.Size = new Size(37, 20);
            this.radioAll.TabIndex = 14;
            this.radioAll.TabStop = true;
            this.radioAll.Text = "All";
            this.radioAll.UseVisualStyleBackColor = true;

            this.radioDevice.Anchor = AnchorStyles.Left;
            this.radioDevice.AutoSize = true;
            this.radioDevice.Location = new Point(104, 8);
            this.radioDevice.Name = "radioDevice";
            this.radioDevice.Size = new Size(14, 13);
            this.radioDevice.TabIndex = 15;
            this.radioDevice.UseVisualStyleBackColor = true;

            this.cbDevice.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbDevice.FormattingEnabled = true;
            this.cbDevice.Location = new Point(121, 3);
            this.cbDevice.Margin = new Padding(0, 3, 3, 3);
            this.cbDevice.Name = "cbDevice";
            this.cbDevice.Size = new Size(98, 24);
            this.cbDevice.TabIndex = 13;

            this.groupCommand.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.groupCommand.Controls.Add(this.panel3);
            this.groupCommand.Dock = DockStyle.Top;
            this.groupCommand.Location = new Point(3, 269);
            this.groupCommand.Margin = new Padding(3, 30, 3, 3);
            this.groupCommand.Name = "groupCommand";
            this.groupCommand.Size = new Size(888, 62);
            this.groupCommand.TabIndex = 16;
            this.groupCommand.TabStop = false;
            this.groupCommand.Text = "Command";

            this.panel3.AutoSize = true;
            this.panel3.Controls.Add(this.flowLayoutPanel8);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(3, 17);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(882, 42);
            this.panel3.TabIndex = 7;

            this.flowLayoutPanel8.Controls.Add(this.label14);
            this.flowLayoutPanel8.Controls.Add(this.tbCmdData);
            this.flowLayoutPanel8.Controls.Add(this.label2);
            this.flowLayoutPanel8.Controls.Add(this.numCmdRead);
            this.flowLayoutPanel8.Controls.Add(this.btnPmbusWrite);
            this.flowLayoutPanel8.Controls.Add(this.btnPmbusWriteRead);
            this.flowLayoutPanel8.Controls.Add(this.llCommandList);
            this.flowLayoutPanel8.Dock = DockStyle.Top;
            this.flowLayoutPanel8.Location = new Point(0, 0);
            this.flowLayoutPanel8.Name = "flowLayoutPanel8";
            this.flowLayoutPanel8.Size = new Size(882, 32);
            this.flowLayoutPanel8.TabIndex = 4;

            this.label14.Anchor = AnchorStyles.None;
            this.label14.AutoSize = true;
            this.label14.Font = new Font("Century Gothic", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label14.Location = new Point(0, 7);
            this.label14.Margin = new Padding(0);
            this.label14.Name = "label14";
            this.label14.Size = new Size(38, 17);
            this.label14.TabIndex = 9;
            this.label14.Text = "Data";

            this.tbCmdData.Anchor = AnchorStyles.None;
            this.tbCmdData.Location = new Point(38, 5);
            this.tbCmdData.Margin = new Padding(0, 3, 3, 3);
            this.tbCmdData.Name = "tbCmdData";
            this.tbCmdData.Size = new Size(202, 21);
            this.tbCmdData.TabIndex = 8;
            this.tbCmdData.Text = "00 00";

            this.label2.Anchor = AnchorStyles.None;
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Century Gothic", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label2.Location = new Point(243, 7);
            this.label2.Margin = new Padding(0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(78, 17);
            this.label2.TabIndex = 13;
            this.label2.Text = "Read Count";

            this.numCmdRead.Anchor = AnchorStyles.Left;
            this.numCmdRead.Location = new Point(324, 5);
            this.numCmdRead.Maximum = new decimal(new int[] { 128, 0, 0, 0 });
            this.numCmdRead.Name = "numCmdRead";
            this.numCmdRead.Size = new Size(47, 21);
            this.numCmdRead.TabIndex = 12;
            this.numCmdRead.Value = new decimal(new int[] { 1, 0, 0, 0 });

            this.btnPmbusWrite.AutoSize = true;
            this.btnPmbusWrite.Location = new Point(377, 3);
            this.btnPmbusWrite.Name = "btnPmbusWrite";
            this.btnPmbusWrite.Size = new Size(75, 26);
            this.btnPmbusWrite.TabIndex = 7;
            this.btnPmbusWrite.Text = "Write";
            this.btnPmbusWrite.UseVisualStyleBackColor = true;

            this.btnPmbusWriteRead.AutoSize = true;
            this.btnPmbusWriteRead.Location = new Point(458, 3);
            this.btnPmbusWriteRead.Name = "btnPmbusWriteRead";
            this.btnPmbusWriteRead.Size = new Size(75, 26);
            this.btnPmbusWriteRead.TabIndex = 10;
            this.btnPmbusWriteRead.Text = "Read";
            this.btnPmbusWriteRead.UseVisualStyleBackColor = true;

            this.llCommandList.Anchor = AnchorStyles.Left;
            this.llCommandList.AutoSize = true;
            this.llCommandList.Location = new Point(539, 8);
            this.llCommandList.Name = "llCommandList";
            this.llCommandList.Size = new Size(85, 16);
            this.llCommandList.TabIndex = 11;
            this.llCommandList.TabStop = true;
            this.llCommandList.Text = "Command List";

            this.ClientSize = new Size(894, 669);
            this.Controls.Add(this.groupLog);
            this.Controls.Add(this.groupCommand);
            this.Controls.Add(this.groupMemory);
            this.Controls.Add(this.groupMisc);
            this.Controls.Add(this.groupSequence);
            this.Controls.Add(this.flpDevice);
            this.Font = new Font("Century Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "FormAdm1266DebugByPmbus";
            this.Padding = new Padding(3);
            this.Text = "DebugByPmbus";
            this.Load += new EventHandler(this.FormRegByPmbus_Load);

            ((System.ComponentModel.ISupportInitialize)(this.numReadCount)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.groupMemory.ResumeLayout(false);
            this.groupMemory.PerformLayout();
            this.groupMisc.ResumeLayout(false);
            this.groupMisc.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupSequence.ResumeLayout(false);
            this.groupSequence.PerformLayout();
            this.flowLayoutPanel4.ResumeLayout(false);
            this.flowLayoutPanel4.PerformLayout();
            this.groupLog.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.flpDevice.ResumeLayout(false);
            this.flpDevice.PerformLayout();
            this.groupCommand.ResumeLayout(false);
            this.groupCommand.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.flowLayoutPanel8.ResumeLayout(false);
            this.flowLayoutPanel8.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCmdRead)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
