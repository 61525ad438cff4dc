/*
 * Shows the open project's devices in a grid with a property panel beside it, and lets the user
 * add, delete and edit devices, then move on to the next setup window. The constructor builds the
 * grid columns and wires every handler: project open and close events bind and unbind the grid to
 * the project's Device table, and device-added and online-mode events keep the add controls and
 * locks in step. Edits reach a device row two ways, through grid cells (CellParsing then
 * CellEndEdit) or through the property grid, and both paths apply the same address bookkeeping and
 * user-data length limits. checkDeviceCompatibility keeps every device in a project the same model
 * as the first one.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    public partial class FormDeviceSettings : DockContent
    {
        /// <summary>
        /// Held so the RowChanged handler set up in projectOpened can change this column's
        /// MaxInputLength later.
        /// </summary>
        private DataGridViewTextBoxColumn clmUserData;

        /// <summary>
        /// Nothing is bound here; the grid gets its data source only when the project-opened event
        /// fires.
        /// </summary>
        public FormDeviceSettings()
        {
            InitializeComponent();
            HideOnClose = true;

            // init UI
            panel5.Width = (int)(panel5.Width * ClassStatic.DpiScaler);
            // Panel width is scaled by ClassStatic.DpiScaler, so with a scaler of 1.5 the designer
            // width of 299 becomes 448.
            pnlPropertyGridTop.BackColor = ClassStatic.MENU_BG_COLOR;

            propertyGrid.LineColor = ClassStatic.PROPERTYGRID_LINE_COLOR;

            ClassStatic.ApplyUnifiedStyle(dgv);
            // The header height is also DPI-scaled: 40 at a scaler of 1.0, 60 at 1.5.
            dgv.ColumnHeadersHeight = (int)(40.0 * ClassStatic.DpiScaler);
            dgv.Dock = DockStyle.Fill;

            // create the columns for dgv
            DataGridViewColumn column = new DataGridViewTextBoxColumn();
            // Model and package are shown but cannot be typed into; only address and user data are
            // editable cells.
            column.ReadOnly = true;
            column.HeaderText = ClassObjectProperty.DEVICE_MODEL.DisplayName;
            column.DataPropertyName = ClassObjectProperty.DEVICE_MODEL.Name;
            // Column Name equals DataPropertyName, the Device table field, so binding fills the
            // column and handlers can find it with dgv.Columns[property name].
            column.Name = column.DataPropertyName;
            dgv.Columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.ReadOnly = true;
            column.HeaderText = ClassObjectProperty.DEVICE_PACKAGE.DisplayName;
            column.DataPropertyName = ClassObjectProperty.DEVICE_PACKAGE.Name;
            column.Name = column.DataPropertyName;
            dgv.Columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.HeaderText = ClassObjectProperty.DEVICE_I2C_ADDRESS.DisplayName;
            column.DataPropertyName = ClassObjectProperty.DEVICE_I2C_ADDRESS.Name;
            column.Name = column.DataPropertyName;
            dgv.Columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.HeaderText = ClassObjectProperty.DEVICE_USER_DATA.DisplayName;
            column.DataPropertyName = ClassObjectProperty.DEVICE_USER_DATA.Name;
            column.Name = column.DataPropertyName;
            dgv.Columns.Add(column);
            // The cast holds because this column was created as a DataGridViewTextBoxColumn just
            // above.
            clmUserData = (DataGridViewTextBoxColumn) column;

            // Delete column; handlers find it by the name "X", so renaming it here means changing
            // every lookup below.
            DataGridViewImageColumn ImageColumn = new DataGridViewImageColumn();
            ImageColumn.Name = "X";
            ImageColumn.HeaderText = "";
            ImageColumn.Image = Properties.Resources.delete_row;
            ImageColumn.MinimumWidth = 20;
            ImageColumn.FillWeight = 20;
            // With NullValue set to null, a cell whose value is null draws no image, which
            // CellFormatting uses to hide the icon in online mode.
            ImageColumn.DefaultCellStyle.NullValue = null;
            dgv.Columns.Add(ImageColumn);

            cbDeviceToAdd.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (DataSetDev ds in ClassStatic.DbWrapper.DsDevList)
            {
                // Each device dataset is listed under the Name from its first Properties row;
                // checkDeviceCompatibility and llAddDevice_Click match the combo text against the
                // same value.
                cbDeviceToAdd.Items.Add(ds.Properties.First().Name);
            }
            if (cbDeviceToAdd.Items.Count > 0)
            {
                int index = cbDeviceToAdd.Items.IndexOf("ADM1266"); // default options
                // Falls back to the first entry when "ADM1266" is not among the listed names.
                cbDeviceToAdd.SelectedIndex = (index >= 0 ? index : 0);
            }
            // Re-checking on each change keeps the add controls disabled while the chosen model
            // differs from the project's first device.
            cbDeviceToAdd.SelectedIndexChanged += (s, e) => { checkDeviceCompatibility(); };

            // Two images are passed, one for hover and one for the normal state; the link label is
            // attached as a companion control.
            pbAddDevice.SetImages(Properties.Resources.Add_mo, Properties.Resources.Add_Circle);
            pbAddDevice.SetCompanionControl(llAddDevice);

            pbNext.SetImages(Properties.Resources.next_mo, Properties.Resources.next);
            pbNext.SetCompanionControl(linkNext);

            // event handlers
            llAddDevice.Click += llAddDevice_Click;
            // The icon and the link share one handler, so clicking either adds devices.
            pbAddDevice.Click += llAddDevice_Click;
            linkNext.Click += next_Click;
            pbNext.Click += next_Click;

            ClassStatic.DbWrapper.projectOpened += () =>
            {
                // The Device table becomes the grid's source; the columns built above pick their
                // fields by DataPropertyName.
                dgv.DataSource = ClassStatic.DbWrapper.DsPrj.Device;
                // Runs after any Device row change; once the first device is ADM1260-compatible,
                // user-data typing in the grid is capped at 56 characters.
                ClassStatic.DbWrapper.DsPrj.Device.RowChanged += (sender, e) =>
                {
                    if (ClassStatic.DbWrapper.DsPrj.Device.Rows.Count > 0 && ClassAdmChip.isAdm1260Compatible(ClassStatic.DbWrapper.DsPrj.Device[0]))
                    {
                        clmUserData.MaxInputLength = 56;
                    }
                };
                if (ClassStatic.DbWrapper.DsPrj.Device.Rows.Count > 0)
                {
                    DataSetPrj.DeviceRow deviceRow = ClassStatic.DbWrapper.DsPrj.Device[0];
                    // Shows the first device's model in the combo, but only if that model is among
                    // the listed names.
                    if (cbDeviceToAdd.Items.Contains(deviceRow.MODEL)) { cbDeviceToAdd.Text = deviceRow.MODEL; }
                }
                checkDeviceCompatibility();
                dgv.Refresh();
                propertyGrid.Refresh();
            };
            // Unbinding before close stops the grid from reading rows of a project that is going
            // away.
            ClassStatic.DbWrapper.projectClosing += () => { dgv.DataSource = null; };
            ClassStatic.DbWrapper.deviceAdded += (devRow) =>
            {
                // Keeps the combo showing the type of the device just added, then rechecks which
                // models may still be added.
                if (devRow.DeviceType.ToString() != cbDeviceToAdd.Text)
                {
                    cbDeviceToAdd.Text = devRow.DeviceType.ToString();
                }

                checkDeviceCompatibility();
            };

            ClassDongle.OnlineModeChanged += (isOnline) =>
            {
                // While online the add strip is disabled and the delete and address columns are
                // locked; CellFormatting then grays those columns and hides the delete icon.
                flpAddDevice.Enabled = !isOnline;
                dgv.Columns["X"].ReadOnly = isOnline;
                dgv.Columns[ClassObjectProperty.DEVICE_I2C_ADDRESS.Name].ReadOnly = isOnline;
                Refresh();
            };

            dgv.CellContentClick += (s, e) =>
            {
                // delete a device
                if (e.RowIndex >= 0 && e.ColumnIndex == dgv.Columns["X"].Index && !dgv.Columns["X"].ReadOnly)
                {
                    // The bound item is a DataRowView over the Device table, so its Row is the
                    // typed DeviceRow.
                    DataSetPrj.DeviceRow devRow = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.DeviceRow;
                    // Clicks on the header row (RowIndex -1) or on a locked X column never reach
                    // here.
                    DeleteDevice(devRow);
                }
            };
            dgv.CellEndEdit += dgvDevices_CellEndEdit;
            dgv.CellParsing += (sender, e) =>
            {
                // Only the address column is parsed by hand; other columns use the default
                // conversion.
                if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.DEVICE_I2C_ADDRESS.Name && e != null && e.Value != null)
                {
                    DataSetPrj.DeviceRow devRow = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.DeviceRow;
                    int oldI2cAddress = devRow.I2C_ADDRESS;
                    try
                    {
                        // Text is lowercased and any "0x" removed before a hex parse, so "0x4A"
                        // becomes "4a" and parses to 74; anything that is not hex throws and goes
                        // to the catch.
                        int newI2cAddress = int.Parse(((string) e.Value).ToLower().Replace("0x", string.Empty), System.Globalization.NumberStyles.AllowHexSpecifier);
                        // Re-entering the row's own address skips the duplicate scan, so the row
                        // is not matched against itself.
                        if (newI2cAddress != devRow.I2C_ADDRESS)
                        {
                            foreach (DataSetPrj.DeviceRow deviceRow in ClassStatic.DbWrapper.DsPrj.Device)
                            {
                                if (newI2cAddress == deviceRow.I2C_ADDRESS)
                                {
                                    oldI2cAddress = devRow.I2C_ADDRESS;
                                    // Another device already at the new address is handled like a
                                    // parse error: the message is raised and the old address is
                                    // kept.
                                    throw new Exception("Duplicated I2C Address.");
                                }
                            }
                        }
                        e.Value = newI2cAddress;
                        e.ParsingApplied = true;
                    }
                    catch
                    {
                        AppMessage.Raise(AppMessageType.InstantError, Properties.Resources.ErrMsgI2cAddressInvalid);
                        // The cell reverts to the row's current address instead of leaving the
                        // rejected text.
                        e.Value = oldI2cAddress;
                        e.ParsingApplied = true; // prevent default parsing from later converting the string
                    }
                }
            };
            // use CellFormatting to 
            //     keep the format (particularly, X does represent Hex) when user changes the value without finishing editing in cell
            dgv.CellFormatting += (sender, e) =>
            {
                // Always shows the stored address as two uppercase hex digits, e.g. 10 shows as
                // "0A", so the column reads as hex even while the edit is uncommitted.
                if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.DEVICE_I2C_ADDRESS.Name)
                {
                    DataSetPrj.DeviceRow devRow = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.DeviceRow;
                    e.Value = devRow.I2C_ADDRESS.ToString("X2");
                }
                else if (dgv.Columns[e.ColumnIndex].Name == "X" && dgv.Columns[e.ColumnIndex].ReadOnly)
                {
                    // A null value draws nothing because of the column's NullValue setting, hiding
                    // the delete icon while the column is locked.
                    e.Value = null;
                }
                // Locked columns are drawn gray, both normally and when selected; other columns
                // keep their colors.
                e.CellStyle.ForeColor = dgv.Columns[e.ColumnIndex].ReadOnly ? Color.Gray : e.CellStyle.ForeColor;
                e.CellStyle.SelectionForeColor = dgv.Columns[e.ColumnIndex].ReadOnly ? Color.Gray : e.CellStyle.SelectionForeColor;
            };

            // update the X column image when hovered (mouse in a certain cell)
            dgv.CellMouseEnter += (sender, e) =>
            {
                // Swaps in the highlighted delete image while the pointer is over an X cell, only
                // when deletion is allowed.
                DataGridViewColumn clRemoveIcon = dgv.Columns["X"];
                if (clRemoveIcon != null && !clRemoveIcon.ReadOnly
                    && e.RowIndex >= 0 && e.ColumnIndex == clRemoveIcon.Index)
                {
                    dgv[e.ColumnIndex, e.RowIndex].Value = Properties.Resources.delete_row_hl;
                }
            };
            dgv.CellMouseLeave += (sender, e) =>
            {
                DataGridViewColumn clRemoveIcon = dgv.Columns["X"];
                if (clRemoveIcon != null && !clRemoveIcon.ReadOnly
                    && e.RowIndex >= 0 && e.ColumnIndex == clRemoveIcon.Index)
                {
                    // Puts the plain delete image back when the pointer leaves the cell.
                    dgv[e.ColumnIndex, e.RowIndex].Value = Properties.Resources.delete_row;
                }
            };

            // Any change in row selection rebuilds the property grid objects.
            dgv.SelectionChanged += (s, e) => { BindingPropertyGrid(); };

            propertyGrid.PropertyValueChanged += (sender, e) =>
            {
                // Events with no changed item are ignored.
                if (e.ChangedItem == null) { return; }

                if (e.ChangedItem.Label == ClassObjectProperty.DEVICE_I2C_ADDRESS.DisplayName)
                {
                    if (dgv.SelectedRows.Count > 0)
                    {
                        DataSetPrj.DeviceRow devRow = (dgv.SelectedRows[0].DataBoundItem as DataRowView).Row as DataSetPrj.DeviceRow;
                        // Same address follow-up as dgvDevices_CellEndEdit: refresh names that
                        // depend on the address, then record it in LastI2cAddress.
                        devRow.UpdatePadsUserName();
                        devRow.LastI2cAddress = devRow.I2C_ADDRESS;
                    }
                }
                else if (e.ChangedItem.Label == ClassObjectProperty.DEVICE_USER_DATA.DisplayName)
                {
                    // User Data is offered for every selected row, and this path reads the first
                    // selected row.
                    DataSetPrj.DeviceRow devRow = (dgv.SelectedRows[0].DataBoundItem as DataRowView).Row as DataSetPrj.DeviceRow;
                    if (ClassAdmChip.isAdm1260Compatible(devRow))
                    {
                        if (devRow.USER_DATA.Length > 32)
                        {
                            // ADM1260-compatible devices keep at most 32 characters.
                            devRow.USER_DATA = devRow.USER_DATA.Substring(0, 32);
                        }
                    }
                    else if (ClassAdmChip.isAdm1266Compatible(devRow))
                    {
                        // ADM1266-compatible devices are limited to 64 UTF-8 bytes, not
                        // characters: a 70-character ASCII string keeps its first 64 characters,
                        // and multi-byte characters use up the budget sooner.
                        if (Encoding.UTF8.GetBytes(devRow.USER_DATA).Length > 64)
                        {
                            devRow.USER_DATA = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(devRow.USER_DATA).Take(64).ToArray());
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Builds one ClassCustom per selected device row and hands them all to the property grid;
        /// with no selection the array is empty and the grid shows nothing.
        /// </summary>
        private void BindingPropertyGrid()
        {
            List<ClassCustom> ccs = new List<ClassCustom>();
            if (dgv.SelectedRows.Count > 0)
            {
                List<DataSetPrj.DeviceRow> deviceRowList = new List<DataSetPrj.DeviceRow>();
                foreach (DataGridViewRow dr in dgv.SelectedRows)
                {
                    DataSetPrj.DeviceRow devRow = (dr.DataBoundItem as DataRowView).Row as DataSetPrj.DeviceRow;
                    deviceRowList.Add(devRow);
                }

                #region select Manufacturer Info
                string strManufInfoCategory = "Manufacturer Info ";
                // The category label names the device when one row is selected, or lists hex
                // addresses when several are, e.g. rows at 64 and 65 give "Manufacturer Info
                // (40,41)".
                strManufInfoCategory += deviceRowList.Count == 1 ? $"({deviceRowList.First().DisplayText})" : $"({string.Join(",", deviceRowList.Select(r => r.I2C_ADDRESS.ToString("X2")).ToArray())})";
                foreach (DataSetPrj.DeviceRow deviceRow in deviceRowList)
                {
                    ClassCustom cc = new ClassCustom();
                    // The address can only be edited with exactly one row selected, since several
                    // devices cannot share one address.
                    if (dgv.SelectedRows.Count == 1)
                    {
                        // The formatter shows the address as two hex digits and parses edits back
                        // by removing "0x" and reading hex; it is read-only whenever online mode
                        // is on.
                        cc.Add(new CustomPropertyDescriptor(ClassObjectProperty.DEVICE_I2C_ADDRESS.Name)
                        {
                            DisplayNameExpression = ValueExpression.Create(ClassObjectProperty.DEVICE_I2C_ADDRESS.DisplayName),
                            ValueExpression = ValueExpression.Create<int>(() => deviceRow.I2C_ADDRESS),
                            ValueFormatterExpression = ValueExpression.Create<ValueFormatter>(() => new LambdaFormatter(value => ((int) value).ToString("X2"), display => int.Parse(display.ToString().Replace("0x", string.Empty), NumberStyles.HexNumber))),
                            IsReadOnlyExpression = ValueExpression.Create<bool>(() => ClassDongle.IsOnlineMode), OrderExpression = ValueExpression.Create(1)
                        });
                    }
                    // Value expressions are lambdas over deviceRow, so the grid reads and writes
                    // the live row, not a copy.
                    cc.Add(new CustomPropertyDescriptor("User Data")
                    {
                        DisplayNameExpression = ValueExpression.Create<string>("User Data"),
                        ValueExpression = ValueExpression.Create(() => deviceRow.USER_DATA),
                        IsReadOnlyExpression = ValueExpression.Create(false), OrderExpression = ValueExpression.Create(1)
                    });

                    ccs.Add(cc);

                    // ADM1260-compatible rows get a single revision field, labeled Configuration
                    // Version.
                    if (ClassAdmChip.isAdm1260Compatible(deviceRow))
                    {
                        cc.Add(new CustomPropertyDescriptor("REVISION")
                        {
                            DisplayNameExpression = ValueExpression.Create<string>("Configuration Version"),
                            ValueExpression = ValueExpression.Create(() => deviceRow.MFR_REVISION),
                            IsReadOnlyExpression = ValueExpression.Create(false), OrderExpression = ValueExpression.Create(3)
                        });
                    }

                    // ADM1266-compatible rows get six manufacturer fields grouped under the
                    // category label built above, ordered 1 to 6.
                    if (ClassAdmChip.isAdm1266Compatible(deviceRow))
                    {
                        cc.Add(new CustomPropertyDescriptor("ID")
                        {
                            CategoryExpression = ValueExpression.Create<string>(strManufInfoCategory),
                            DisplayNameExpression = ValueExpression.Create<string>("ID"),
                            ValueExpression = ValueExpression.Create(() => deviceRow.MFR_ID),
                            IsReadOnlyExpression = ValueExpression.Create(false), OrderExpression = ValueExpression.Create(1)
                        });
                        cc.Add(new CustomPropertyDescriptor("MODEL")
                        {
                            CategoryExpression = ValueExpression.Create<string>(strManufInfoCategory),
                            DisplayNameExpression = ValueExpression.Create<string>("MODEL"),
                            ValueExpression = ValueExpression.Create(() => deviceRow.MFR_MODEL),
                            IsReadOnlyExpression = ValueExpression.Create(false), OrderExpression = ValueExpression.Create(2)
                        });
                        cc.Add(new CustomPropertyDescriptor("REVISION")
                        {
                            CategoryExpression = ValueExpression.Create<string>(strManufInfoCategory),
                            DisplayNameExpression = ValueExpression.Create<string>("REVISION"),
                            ValueExpression = ValueExpression.Create(() => deviceRow.MFR_REVISION),
                            IsReadOnlyExpression = ValueExpression.Create(false), OrderExpression = ValueExpression.Create(3)
                        });
                        cc.Add(new CustomPropertyDescriptor("LOCATION")
                        {
                            CategoryExpression = ValueExpression.Create<string>(strManufInfoCategory),
                            DisplayNameExpression = ValueExpression.Create<string>("LOCATION"),
                            ValueExpression = ValueExpression.Create(() => deviceRow.MFR_LOCATION),
                            IsReadOnlyExpression = ValueExpression.Create(false), OrderExpression = ValueExpression.Create(4)
                        });
                        cc.Add(new CustomPropertyDescriptor("DATE")
                        {
                            CategoryExpression = ValueExpression.Create<string>(strManufInfoCategory),
                            DisplayNameExpression = ValueExpression.Create<string>("DATE"),
                            ValueExpression = ValueExpression.Create(() => deviceRow.MFR_DATE),
                            IsReadOnlyExpression = ValueExpression.Create(false), OrderExpression = ValueExpression.Create(5)
                        });
                        cc.Add(new CustomPropertyDescriptor("SERIAL")
                        {
                            CategoryExpression = ValueExpression.Create<string>(strManufInfoCategory),
                            DisplayNameExpression = ValueExpression.Create<string>("SERIAL"),
                            ValueExpression = ValueExpression.Create(() => deviceRow.MFR_SERIAL),
                            IsReadOnlyExpression = ValueExpression.Create(false), OrderExpression = ValueExpression.Create(6)
                        });

                        ccs.Add(cc);
                    }
                }
                #endregion
            }
            propertyGrid.SelectedObjects = ccs.ToArray();
        }

        /// <summary>
        /// Leaves the add controls enabled when the project is empty or the chosen model matches
        /// the first device's MODEL; otherwise disables them. With no open project nothing changes.
        /// </summary>
        private void checkDeviceCompatibility()
        {
            if (ClassStatic.DbWrapper.DsPrj != null)
            {
                llAddDevice.Enabled = true;
                pbAddDevice.Enabled = true;

                DataSetDev devPropertiesToAdd = null;
                foreach (DataSetDev ds in ClassStatic.DbWrapper.DsDevList)
                {
                    if (ds.Properties.First().Name == cbDeviceToAdd.Text)
                    {
                        devPropertiesToAdd = ds;
                        break;
                    }
                }
                // If the combo text matches no device dataset, the controls stay enabled as just
                // set.
                if (devPropertiesToAdd == null) return;

                if (ClassStatic.DbWrapper.DsPrj.Device.Rows.Count > 0)
                {
                    // check the if the device exists in Device table
                    if (!devPropertiesToAdd.Properties.First().Name.Equals(ClassStatic.DbWrapper.DsPrj.Device[0].MODEL))
                    {
                        llAddDevice.Enabled = false;
                        pbAddDevice.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Deletion goes through DbWrapper; once the project is empty, the add controls are
        /// re-enabled so a device of any listed model can be added.
        /// </summary>
        private void DeleteDevice(DataSetPrj.DeviceRow devRow)
        {
            ClassStatic.DbWrapper.DeleteDevice(devRow);
            if (ClassStatic.DbWrapper.DsPrj.Device.Count == 0)
            {
                llAddDevice.Enabled = true;
                pbAddDevice.Enabled = true;
            }
        }

        /// <summary>
        /// Runs after a cell edit is committed, so CellParsing has already checked and stored the
        /// address.
        /// </summary>
        private void dgvDevices_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataSetPrj.DeviceRow devRow = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.DeviceRow;
            if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.DEVICE_I2C_ADDRESS.Name)
            {
                // Refreshes names that depend on the address and records the address in
                // LastI2cAddress.
                devRow.UpdatePadsUserName();
                devRow.LastI2cAddress = devRow.I2C_ADDRESS;
            }
            else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.DEVICE_USER_DATA.Name)
            {
                if (ClassAdmChip.isAdm1260Compatible(devRow))
                {
                    if (devRow.USER_DATA.Length > 32)
                    {
                        // ADM1260-compatible devices keep the first 32 characters of user data.
                        devRow.USER_DATA = devRow.USER_DATA.Substring(0, 32);
                    }
                }
                else if (ClassAdmChip.isAdm1266Compatible(devRow))
                {
                    // ADM1266-compatible devices pass through ClassStatic.GetTrimmedString with a
                    // limit of 64.
                    devRow.USER_DATA = ClassStatic.GetTrimmedString(devRow.USER_DATA, 64);
                }
            }

            // Rebuilds the property grid so it shows the committed value.
            BindingPropertyGrid();
        }

        private void llAddDevice_Click(object sender, EventArgs e)
        {
            int n;
            // A count of 0 returns at once; text that does not parse also leaves n at 0, and a
            // negative count gives no loop passes, so neither adds anything.
            if (int.TryParse(tbDeviceNumToAdd.Text, out n) && n == 0) return;

            DataSetDev dtProperties = null;
            foreach (DataSetDev ds in ClassStatic.DbWrapper.DsDevList)
            {
                if (ds.Properties.First().Name == cbDeviceToAdd.Text)
                {
                    dtProperties = ds;
                    break;
                }
            }
            if (dtProperties == null) return;

            // Before each addition the device count is compared with the model's limit; reaching
            // it raises an error and stops, so a request for 5 with room for 2 adds 2.
            int maxDevices = ClassAdmChip.MaxDevices(dtProperties);
            for (int i = 0; i < n; i++)
            {
                if (ClassStatic.DbWrapper.DsPrj.Device.Count == maxDevices)
                {
                    AppMessage.Raise(AppMessageType.InstantError, string.Format(Properties.Resources.ErrMsgExceedMaxDeviceNumber, maxDevices));
                    return;
                }

                // ADM1266-compatible models start their address search at index 4 of
                // Adm126xAddressRange, other models at index 0.
                int addressRangeIndex = ClassAdmChip.isAdm1266Compatible(dtProperties.DeviceType) ? 4 : 0;
                // Takes the lowest free address from that start up to 0xFE; the first free one is
                // used and the scan stops.
                for (byte i2cAddress = ClassAdmChip.Adm126xAddressRange[addressRangeIndex]; i2cAddress < 0xFF; i2cAddress++)
                {
                    if (ClassStatic.DbWrapper.DsPrj.Device.FirstOrDefault(r => r.I2C_ADDRESS == i2cAddress) == null)
                    {
                        ClassStatic.DbWrapper.AddDevice(dtProperties, i2cAddress);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the rail list for an ADM1260-compatible first device or the ADM1266 pin wizard for
        /// an ADM1266-compatible one; any other type opens nothing.
        /// </summary>
        private void next_Click(object sender, EventArgs e)
        {
            if (ClassAdmChip.isAdm1260Compatible(ClassStatic.DbWrapper.FirstDevType))
            {
                ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmRailList, DockState.Document);
            }
            else if (ClassAdmChip.isAdm1266Compatible(ClassStatic.DbWrapper.FirstDevType))
            {
                ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266PinWizard, DockState.Document);
            }
        }
    }
}
