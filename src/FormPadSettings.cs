/*
 * Shows the device pads of the open project in a grid filtered by pin category, with a graphic
 * view as an alternative and a property grid for the current selection. The filter combo box
 * drives everything: CreatePadSettingsTableHeader builds the column set for the chosen category
 * and BindPinTable picks the matching PadRow subset. dgv_CellFormatting then fills most cells at
 * paint time from each pad's bit fields rather than from bound data. Selection is mirrored between
 * the grid and the graphic view's SelectedPads collection by UpdateSelection, which then rebuilds
 * the property grid. Project and device lifecycle events from ClassStatic.DbWrapper unbind, rebind
 * and re-subscribe the dataset handlers. Two ADC checkboxes write their state into the ADC_CONTROL
 * bit fields of every device.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq.Expressions;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data.Common;
using WeifenLuo.WinFormsUI.Docking;
using Super_Sequencer_Designer.Properties;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Dock panel content that stays alive between closes and reacts to project, device, dataset
    /// and UI events wired up in its constructor.
    /// </summary>
    public class FormPadSettings : DockContent
    {
        /// <summary>
        /// Kept as one delegate instance so that each call in BitFieldSetting_RowChanged passes the
        /// same object to ClassStatic.EnqueueIfNotContained, rather than a new lambda per row
        /// change.
        /// </summary>
        readonly System.Action RefreshGridsAction;
        /// <summary>
        /// The supply rail shown the last time BindPropertyGrid bound a single supply pad, or null
        /// when that pad had no rail. It is only set in that branch, so it keeps its old value
        /// while other pads are shown. The SupplyRail change and delete handlers compare against it
        /// to decide whether to rebind.
        /// </summary>
        private DataSetPrj.SupplyRailRow m_lastBindingRailRow;

        /// <summary>
        /// Data source of cbPinFilter; the order of Add calls sets the indices, and index 0 (All
        /// Pins) is the one selected at startup and on project open.
        /// </summary>
        List<string> padTypes = new List<string>(0);
        /// <summary>
        /// These texts are both what the user sees in the combo box and the key every branch
        /// compares cbPinFilter.Text against, so a view only works if its text here matches the one
        /// it was added with.
        /// </summary>
        string AllPins = "All Pins";
        string SupplyPins = "Supply Pins";
        string AdcInputPins = "ADC Input Pins";
        string OutputPins = "Digital Output Pins";
        string InputPins = "Digital Input Pins";
        string DacPins = "DAC Pins";

        public FormPadSettings()
        {
            // The lambda reads dgv and propertyGrid only when it runs, so it can be created before
            // InitializeComponent has built those controls.
            RefreshGridsAction = delegate ()
            {
                dgv.Refresh();
                propertyGrid.SafeRefresh();
            };

            InitializeComponent();
            // With HideOnClose the dock panel hides the form instead of disposing it, so this
            // instance and all the event subscriptions made below stay in place for the whole
            // session.
            HideOnClose = true;

            pnlPropertyGridTop.BackColor = ClassStatic.MENU_BG_COLOR;

            // Widens the property panel by the DPI factor, truncating to int: with the designer
            // width 299 and a scaler of 1.5 the panel becomes 448 pixels.
            this.panel2.Width = (int)(panel2.Width * ClassStatic.DpiScaler);
       
            padTypes.Add(AllPins);
            padTypes.Add(SupplyPins);
            padTypes.Add(AdcInputPins);
            padTypes.Add(OutputPins);
            padTypes.Add(InputPins);
            padTypes.Add(DacPins);
            // Setting SelectedIndex before the SelectedIndexChanged handler is attached further
            // down means no binding is attempted while no project is loaded.
            cbPinFilter.DataSource = padTypes;
            cbPinFilter.SelectedIndex = 0;

            // The ADC round-robin panel starts hidden; CreatePadSettingsTableHeader and
            // dgv_CellFormatting show it again only in the ADC view.
            pnlAdcRoundRobinSettings.Visible = false;
            pnlPinSettings.Dock = DockStyle.Fill;

            // Both the grid and the graphic panel fill the same area; only one is visible at a
            // time and linkView_Click swaps them, starting with the grid.
            pnlGraphicView.Dock = DockStyle.Fill;
            pnlGraphicView.Visible = false;

            dgv.ApplyUnifiedStyle();
            // Overrides the designer's fixed header height of 46 with a DPI-scaled 40, e.g. 40 ×
            // 1.25 gives 50 pixels.
            dgv.ColumnHeadersHeight = (int)(40 * ClassStatic.DpiScaler);
            dgv.Dock = DockStyle.Fill;
            dgv.FocusCues = true;
            // Builds the All Pins columns now because index 0 is already selected; rows are bound
            // later, once a project is opened.
            CreatePadSettingsTableHeader();

            linkView.Text = "Graphic View";
            pbView.SetImages(Resources.Graphic_View_mo, Resources.Graphic_View);
            pbView.SetCompanionControl(linkView);
            // The link label and the picture box share one handler, so clicking either toggles
            // between table and graphic view.
            this.linkView.Click += new System.EventHandler(this.linkView_Click);
            this.pbView.Click += new System.EventHandler(this.linkView_Click);

            // Before a project opens the grid is emptied so it holds no rows of the outgoing
            // dataset, and the filter returns to All Pins.
            ClassStatic.DbWrapper.projectOpening += delegate ()
            {
                UnbindPinTable();
                cbPinFilter.SelectedIndex = 0;
            };

            // projectOpened handler: detaches all handlers, binds the table, then reattaches them.
            ClassStatic.DbWrapper.projectOpened += delegate ()
            {
                // Unbind event handlers first
                dgv.SelectionChanged -= dgvPads_SelectionChanged;
                ClassStatic.DbWrapper.DsPrj.BitFieldSetting.RowChanged -= BitFieldSetting_RowChanged;
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowChanged -= SupplyRail_SupplyRailRowChanged;
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowDeleted -= SupplyRail_SupplyRailRowDeleted;

                // The grid's SelectionChanged is detached while binding so that selection changes
                // caused by the new data source do not run UpdateSelection halfway through.
                BindPinTable();
                
                // Resubscribe to event handlers
                dgv.SelectionChanged += dgvPads_SelectionChanged;
                ClassStatic.DbWrapper.DsPrj.BitFieldSetting.RowChanged += BitFieldSetting_RowChanged;
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowChanged += SupplyRail_SupplyRailRowChanged;
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowDeleted += SupplyRail_SupplyRailRowDeleted;
            };
            // Dataset handlers are detached before the table is unbound so that no row events of
            // the closing project reach this form.
            ClassStatic.DbWrapper.projectClosing += delegate ()
            {
                ClassStatic.DbWrapper.DsPrj.BitFieldSetting.RowChanged -= BitFieldSetting_RowChanged;
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowChanged -= SupplyRail_SupplyRailRowChanged;
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowDeleted -= SupplyRail_SupplyRailRowDeleted;
                
                UnbindPinTable();
            };

            // While a device is being added, neither cell formatting nor bit-field row changes are
            // handled here; deviceAdded restores both.
            ClassStatic.DbWrapper.deviceAdding += delegate ()
            {
                // Unbind event handlers first
                this.dgv.CellFormatting -= dgv_CellFormatting;
                ClassStatic.DbWrapper.DsPrj.BitFieldSetting.RowChanged -= BitFieldSetting_RowChanged;
            };

            // Handlers come back before UpdateGlobalAdcSettings runs, so the values it writes into
            // the new device's rows pass through BitFieldSetting_RowChanged and queue a grid
            // refresh.
            ClassStatic.DbWrapper.deviceAdded += delegate (DataSetPrj.DeviceRow e)
            {
                // Resubscribe to event handlers
                this.dgv.CellFormatting += dgv_CellFormatting;
                ClassStatic.DbWrapper.DsPrj.BitFieldSetting.RowChanged += BitFieldSetting_RowChanged;
                
                UpdateGlobalAdcSettings();
            };

            // The table is unbound around device deletion and rebound afterwards. Unlike
            // projectOpened, the selection and SupplyRail handlers are left attached.
            ClassStatic.DbWrapper.deviceDeleting += delegate ()
            {
                UnbindPinTable();
            };

            ClassStatic.DbWrapper.deviceDeleted += delegate ()
            {
                BindPinTable();
            };

            // Changing the view first rebuilds the columns, which also clears the data source, and
            // only rebinds rows when a project dataset exists.
            this.cbPinFilter.SelectedIndexChanged += delegate (object s, EventArgs e)
            {
                CreatePadSettingsTableHeader();
                if (ClassStatic.DbWrapper.DsPrj != null)
                {
                    BindPinTable();
                }
            };

            // Continuous Enable starts checked; this is set before the handlers are attached, so
            // it writes nothing to a dataset that may not exist yet.
            this.cbAdcContinousEnable.Checked = true;
            // Both checkboxes share one handler, and UpdateGlobalAdcSettings reads the state of
            // both boxes, so changing either one rewrites both bit fields.
            this.cbAdcContinousEnable.CheckedChanged += this.cbAdcEnableAveraging_CheckedChanged;
            this.cbAdcEnableAveraging.CheckedChanged += this.cbAdcEnableAveraging_CheckedChanged;

            // This second handler runs after the shared one and copies Continuous Enable to the
            // pad monitor view's continue-read box. BindPinTable detaches only the shared handler,
            // so the copy still happens when that method loads the checkbox from the device.
            this.cbAdcContinousEnable.CheckedChanged += delegate (object sender, EventArgs e)
            {
                ClassStatic.MainWindow.fmPadMonitorView.cbContinueRead.Checked = this.cbAdcContinousEnable.Checked;
            };

            padSettingGraphic.SelectedPads.CollectionChanged += this.SelectedPads_CollectionChanged;
            dgv.SelectionChanged += dgvPads_SelectionChanged;
            dgv.CellFormatting += dgv_CellFormatting;

            // Because a DataError handler is attached, the grid shows no default error dialog. A
            // failure committing a value in the pad user-name column, the only editable column, is
            // reported with the duplicated-user-name message; errors in other columns pass without
            // any message.
            dgv.DataError += delegate (System.Object s, DataGridViewDataErrorEventArgs e)
            {
                if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_USERNAME.Name)
                {
                    AppMessage.Raise(AppMessageType.InstantError, Resources.ErrMsgDuplicatedPadUserName);
                }
            };

            propertyGrid.LineColor = ClassStatic.PROPERTYGRID_LINE_COLOR;
            propertyGrid.PropertySort = PropertySort.Categorized;
            // After any property edit the property grid is refreshed and fully expanded, since
            // values and visible items may depend on the edited one. The table is repainted only
            // when the edited item's label matches a column of the current view. Labels are
            // compared by DisplayName because that is what ChangedItem.Label carries.
            propertyGrid.PropertyValueChanged += delegate (object sender, PropertyValueChangedEventArgs e)
            {
                this.propertyGrid.Refresh();
                this.propertyGrid.ExpandAllGridItems();

                // A null ChangedItem leaves nothing to match, so only the property grid refresh
                // above is done.
                if (e.ChangedItem == null)
                    return;

                // For DAC Pins no label triggers a repaint here; the other repaint path is the
                // refresh that BitFieldSetting_RowChanged queues.
                if (this.cbPinFilter.Text == AllPins)
                {
                    if (e.ChangedItem.Label == ClassObjectProperty.PAD_OBJECT_MAPS.DisplayName)
                    {
                        this.dgv.Refresh();
                    } 
                }
                else if (this.cbPinFilter.Text == OutputPins)
                {
                    // This list covers the output columns of both device families: control source
                    // is only shown for one family and PDIO direction only for the other.
                    if (e.ChangedItem.Label == ClassObjectProperty.PAD_PDO_CONTROL_SOURCE.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_PDIO_DIR.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_PDO_PULL_UP.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_PDO_PULL_UP_SUPPLY.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_PDO_PULL_DOWN.DisplayName)
                    {
                        this.dgv.Refresh();
                    }
                }
                else if (this.cbPinFilter.Text == SupplyPins)
                {

                    // The supply-rail name column is not in this list, so a rail rename made in
                    // the property grid does not repaint the table through this branch.
                    if (e.ChangedItem.Label == ClassObjectProperty.PAD_RANGE.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_FAULT_TYPE.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_UV_FAULT_V.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_OV_FAULT_V.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_UVOV_FAULT_GF.DisplayName)
                    {
                        this.dgv.Refresh();
                    }
                }
                else if (this.cbPinFilter.Text == InputPins)
                {
                    if (e.ChangedItem.Label == ClassObjectProperty.PAD_DI_PULL_DOWN.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_DI_INVERT.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_DI_GLITCH_FILTER.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_DI_DETECT.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.PAD_DI_PULSE_OUTPUT.DisplayName)
                    {
                        this.dgv.Refresh();
                    }
                }
                else if (this.cbPinFilter.Text == AdcInputPins)
                {
                    if (e.ChangedItem.Label == ClassObjectProperty.ADC_CH_ENABLED.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.ADC_WARNING_TYPE.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.ADC_UV_WARNING_V.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.ADC_OV_WARNING_V.DisplayName ||
                        e.ChangedItem.Label == ClassObjectProperty.ADC_WARNING_STATUS.DisplayName)
                    {
                        this.dgv.Refresh();
                    }
                }

            };
        }

        /// <summary>
        /// Rebuilds the grid columns for the current view. Each column's Name and DataPropertyName
        /// come from a ClassObjectProperty's Name, which is how dgv_CellFormatting recognises a
        /// column, and its header text comes from the property's DisplayName. Any previous rows and
        /// binding are dropped, so BindPinTable has to run afterwards to show data.
        /// </summary>
        private void CreatePadSettingsTableHeader()
        {
            // Perhaps a slow way but no way to remove header columns w/o having to
            // remove the data source 
            dgv.DataSource = null;
            dgv.Rows.Clear();
            dgv.Columns.Clear();

            // Stays null when no branch applies. In Output Pins this also happens when the first
            // device type matches neither chip family, and the grid is then left without columns.
            List<ClassObjectProperty> columnHeaders = null;

            if (this.cbPinFilter.Text == AllPins)
            {
                columnHeaders = new List<ClassObjectProperty>
                {
                    ClassObjectProperty.PAD_DEVNAMEADDR,
                    ClassObjectProperty.PAD_SWNAME,
                    ClassObjectProperty.PAD_USERNAME,
                    ClassObjectProperty.PAD_OBJECT_MAPS
                };

            }
            else if (this.cbPinFilter.Text == OutputPins)
            {
                // The first device's type alone picks the output column set, even when the project
                // holds devices of several types.
                if (ClassAdmChip.isAdm1260Compatible(ClassStatic.DbWrapper.FirstDevType))
                {
                    columnHeaders = new List<ClassObjectProperty>
                    {
                        ClassObjectProperty.PAD_USERNAME,
                        ClassObjectProperty.PAD_PDO_CONTROL_SOURCE,
                        ClassObjectProperty.PAD_PDO_PULL_UP,
                        ClassObjectProperty.PAD_PDO_PULL_UP_SUPPLY,
                        ClassObjectProperty.PAD_PDO_PULL_DOWN,

                    };
                }
                else if (ClassAdmChip.isAdm1266Compatible(ClassStatic.DbWrapper.FirstDevType))
                {
                    columnHeaders = new List<ClassObjectProperty>
                    {
                        ClassObjectProperty.PAD_USERNAME,
                        ClassObjectProperty.PAD_PDIO_DIR,
                        ClassObjectProperty.PAD_PDO_PULL_UP,
                        ClassObjectProperty.PAD_PDO_PULL_UP_SUPPLY,
                        ClassObjectProperty.PAD_PDO_PULL_DOWN,

                    };
                }
            }
            else if (this.cbPinFilter.Text == SupplyPins)
            {
                columnHeaders = new List<ClassObjectProperty>
                {
                    ClassObjectProperty.PAD_USERNAME,
                    ClassObjectProperty.SUPPLYRAIL_NAME,
                    ClassObjectProperty.PAD_RANGE,
                    ClassObjectProperty.PAD_FAULT_TYPE,
                    ClassObjectProperty.PAD_UVOV_FAULT_GF,
                    ClassObjectProperty.PAD_UV_FAULT_V,
                    ClassObjectProperty.PAD_OV_FAULT_V
                };
            }
            else if (this.cbPinFilter.Text == InputPins)
            {
                columnHeaders = new List<ClassObjectProperty>
                {
                    ClassObjectProperty.PAD_USERNAME,
                    ClassObjectProperty.PAD_DI_PULL_DOWN,
                    ClassObjectProperty.PAD_DI_INVERT,
                    ClassObjectProperty.PAD_DI_GLITCH_FILTER,
                    ClassObjectProperty.PAD_DI_DETECT,
                    ClassObjectProperty.PAD_DI_PULSE_OUTPUT
                };
            }
            else if (this.cbPinFilter.Text == AdcInputPins)
            {
                columnHeaders = new List<ClassObjectProperty>
                {
                    ClassObjectProperty.PAD_USERNAME,
                    ClassObjectProperty.ADC_CH_ENABLED,
                    ClassObjectProperty.ADC_WARNING_TYPE,
                    ClassObjectProperty.ADC_UV_WARNING_V,
                    ClassObjectProperty.ADC_OV_WARNING_V
                };
            }
            else if (this.cbPinFilter.Text == DacPins)
            {
                columnHeaders = new List<ClassObjectProperty>
                {
                    ClassObjectProperty.PAD_USERNAME,
                    ClassObjectProperty.PAD_DAC_OUTPUT_ENABLE,
                    ClassObjectProperty.PAD_DAC_V_RANGE,
                    ClassObjectProperty.PAD_DAC_OUTPUT_V,
                    ClassObjectProperty.SUPPLYRAIL_MARGIN_MAX,
                    ClassObjectProperty.SUPPLYRAIL_MARGIN_MIN
                };
            }

            if (columnHeaders != null)
            {
                foreach (ClassObjectProperty columnHeader in columnHeaders)
                {
                    DataGridViewTextBoxColumn textOnlyColumn = new DataGridViewTextBoxColumn();
                    {
                        textOnlyColumn.HeaderText = columnHeader.DisplayName;
                        textOnlyColumn.DataPropertyName = columnHeader.Name;
                        textOnlyColumn.Name = columnHeader.Name;
                        // Nothing in this file reads the Tag afterwards.
                        textOnlyColumn.Tag = false; // Is custom column?
                        textOnlyColumn.FillWeight = 100;
                        // Only the user-name column can be edited. ReadOnly also decides the gray
                        // text set at the end of dgv_CellFormatting.
                        textOnlyColumn.ReadOnly = columnHeader != ClassObjectProperty.PAD_USERNAME;
                    }

                    this.dgv.Columns.Add(textOnlyColumn);
                }
            }

            // The ADC panel shows only in the ADC view and only when the first device's type is
            // isAdm1260Compatible. Every other view hides it.
            pnlAdcRoundRobinSettings.Visible = 
                this.cbPinFilter.Text == AdcInputPins &&
                ClassAdmChip.isAdm1260Compatible(ClassStatic.DbWrapper.FirstDevType);
        }

        /// <summary>
        /// Pushes the two ADC checkbox states into every device's ADC_CONTROL bit fields. It
        /// returns at once unless the first device's type is isAdm1260Compatible. Each bit field is
        /// found through the device's UIViewMap, and its setting row is found by device ID plus the
        /// field's full name.
        /// </summary>
        private void UpdateGlobalAdcSettings()
        {
            if (!ClassAdmChip.isAdm1260Compatible(ClassStatic.DbWrapper.FirstDevType))
                return;

            for (int i = 0; i < ClassStatic.DbWrapper.DsPrj.Device.Count(); i++)
            {
                DataSetPrj.DeviceRow deviceRow = ClassStatic.DbWrapper.DsPrj.Device[i];

                var bitField = deviceRow.DataSetDevice.UIViewMap.FindAll("ADC_CONTROL", ClassObjectProperty.ADC_CONTINUOUS_ENABLE).FirstOrDefault();
                if (bitField != null)
                {
                    DataSetPrj.BitFieldSettingRow bitFieldSettingRow = ClassStatic.DbWrapper.DsPrj.BitFieldSetting.FindByDEVICE_IDBITFIELD_FULLNAME(deviceRow.ID, bitField.BitFieldFullName);
                    // A value is written only when it differs, so unchanged rows raise no
                    // RowChanged. For example, a checked box with stored "0" writes "1", while
                    // stored "1" is left alone.
                    string val = cbAdcContinousEnable.Checked ? "1" : "0";
                    if (bitFieldSettingRow.VALUE != val)
                        bitFieldSettingRow.VALUE = val;
                }

                // Same lookup and write as above, for the averaging bit with the Enable Averaging
                // box.
                bitField = deviceRow.DataSetDevice.UIViewMap.FindAll("ADC_CONTROL", ClassObjectProperty.ADC_AVERAGING).FirstOrDefault();
                if (bitField != null)
                {
                    DataSetPrj.BitFieldSettingRow bitFieldSettingRow = ClassStatic.DbWrapper.DsPrj.BitFieldSetting.FindByDEVICE_IDBITFIELD_FULLNAME(deviceRow.ID, bitField.BitFieldFullName);
                    string val = cbAdcEnableAveraging.Checked ? "1" : "0";
                    if (bitFieldSettingRow.VALUE != val)
                        bitFieldSettingRow.VALUE = val;
                }
            }
        }

        /// <summary>
        /// Shared CheckedChanged handler for both ADC checkboxes.
        /// </summary>
        private void cbAdcEnableAveraging_CheckedChanged(object sender, EventArgs e)
        {
            UpdateGlobalAdcSettings();
        }

        /// <summary>
        /// Only swaps which panel is visible and updates the link text and icon to name the other
        /// view. Grid binding and selection are untouched, so switching back shows the same rows.
        /// </summary>
        private void linkView_Click(object sender, EventArgs e)
        {
            if (pnlGraphicView.Visible)
            {
                pnlGraphicView.Visible = false;
                dgv.Visible = true;
                linkView.Text = "Graphic View";
                pbView.SetImages(Resources.Graphic_View_mo, Resources.Graphic_View);
            }
            else
            {
                pnlGraphicView.Visible = true;
                dgv.Visible = false;
                linkView.Text = "Table View";
                pbView.SetImages(Resources.Table_view_mo, Resources.Table_view);
            }
        }

        /// <summary>
        /// Reacts to any change in the BitFieldSetting table, but only for rows that
        /// ClassStatic.IsActive accepts and whose device bit field is writable. Refreshes are
        /// queued on the idle action queue instead of done at once, so a burst of row changes ends
        /// in one repaint of the grid and property grid.
        /// </summary>
        private void BitFieldSetting_RowChanged(Object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;

            // RowChanged passes a plain DataRow, so the typed row is checked before its members
            // are read.
            if (row is DataSetPrj.BitFieldSettingRow)
            {
                DataSetPrj.BitFieldSettingRow r = row as DataSetPrj.BitFieldSettingRow;
                if (ClassStatic.IsActive(r) && r.DevBitFieldRow.CanWrite)
                {
                    ClassStatic.EnqueueIfNotContained(ClassStatic.IdleActionQueue, RefreshGridsAction);
                    // In the Input Pins view a change to a field mapped to PAD_OBJECT_MAPS rebinds
                    // the table at once, because the comment below notes the set of rows itself
                    // can change.
                    if (cbPinFilter.Text == InputPins)
                    {
                        var uiViewMap = r.FirstEnabledUiViewMap;
                        if (uiViewMap != null && uiViewMap.ObjectProperty == ClassObjectProperty.PAD_OBJECT_MAPS.Name)
                        {
                            // I need this because grid row layout can change in the case user switch
                            // bit field mode from From_Pin_Signal_Mapping to From_Supply_Monitor_Fault 
                            BindPinTable();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each selected grid row to its bound PadRow through the DataRowView. The array
        /// follows the SelectedRows collection order, which need not match display order, and is
        /// empty when nothing is selected.
        /// </summary>
        DataSetPrj.PadRow[] GetSelectedRows()
        {
            DataSetPrj.PadRow[] retVal = new DataSetPrj.PadRow[dgv.SelectedRows.Count];
            for (int i = 0; i < dgv.SelectedRows.Count; i++)
                retVal[i] = ((dgv.SelectedRows[i].DataBoundItem as DataRowView).Row as DataSetPrj.PadRow);
            return retVal;
        }

        /// <summary>
        /// Only acts when exactly one pad is selected. It rebinds the property grid when the
        /// changed rail is the one last shown, or when the rail points to the selected pad as its
        /// enable, margin DAC or monitor pad. With several pads selected, rail changes do not
        /// refresh the property grid.
        /// </summary>
        private void SupplyRail_SupplyRailRowChanged(Object sender, DataSetPrj.SupplyRailRowChangeEvent e)
        {
            DataSetPrj.PadRow[] selectedRows = GetSelectedRows();
            if (selectedRows.Count() != 1)
                return;

            DataSetPrj.PadRow selectedRow = selectedRows.First();
            if (e.Row == m_lastBindingRailRow ||
                e.Row.PadRowByENABLE_PAD == selectedRow ||
                e.Row.PadRowByMARGIN_DAC_PAD == selectedRow ||
                e.Row.PadRowByMONITOR_PAD == selectedRow)
            {
                BindPropertyGrid();
                return;
            }
        }

        /// <summary>
        /// A deleted rail triggers a rebind only if it is the rail last shown in the property grid,
        /// and only under single selection.
        /// </summary>
        private void SupplyRail_SupplyRailRowDeleted(Object sender, DataSetPrj.SupplyRailRowChangeEvent e)
        {
            DataSetPrj.PadRow[] selectedRows = GetSelectedRows();
            if (selectedRows.Count() != 1)
                return;

            DataSetPrj.PadRow selectedRow = selectedRows.First();
            if (e.Row == m_lastBindingRailRow)
            {
                BindPropertyGrid();
                return;
            }
        }

        /// <summary>
        /// Supplies display values for columns that are not plain pad data. It branches first on
        /// the current view, then on the column name. Most values come from the pad's BitFields,
        /// matched by ObjectProperty name, with "-" shown when no field matches. Where
        /// FormattingApplied stays false, the grid still runs its normal formatting on the string
        /// assigned to e.Value.
        /// </summary>
        private void dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (cbPinFilter.Text == AllPins)
            {
                if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_DEVNAMEADDR.Name)
                {
                    // Device name and software name are shown from the PadRow's related members;
                    // "-" is shown when the bound item is not a PadRow.
                    DataSetPrj.PadRow r = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.PadRow;
                    e.Value = r == null ? "-" : r.DeviceRow.DisplayText;
                    e.FormattingApplied = true;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_SWNAME.Name)
                {
                    DataSetPrj.PadRow r = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.PadRow;
                    e.Value = r == null ? "-" : r.SWName;
                    e.FormattingApplied = true;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_OBJECT_MAPS.Name)
                {
                    DataSetPrj.PadRow r = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.PadRow;
                    // Only map values containing ':' are replaced by their translated text. Any
                    // other value, for example one without a separator, is shown as bound.
                    if (r.OBJECT_MAPS.Contains(':'))
                    {
                        e.Value = r.TranslatedObjectMaps;
                        e.FormattingApplied = true;
                    }
                }
            }
            else if (cbPinFilter.Text == OutputPins)
            {
                // The pad and its bit fields are read again for every cell painted, since this
                // handler gets one cell per call.
                DataSetPrj.PadRow padRow = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.PadRow;
                IEnumerable<ClassBitField> bitFields = padRow.BitFields;

                if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_PDO_CONTROL_SOURCE.Name)
                {
                    // FirstOrDefault takes the first field with that ObjectProperty, so if a pad
                    // has several, the earliest in BitFields is shown.
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_PDO_CONTROL_SOURCE.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_PDIO_DIR.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_PDIO_DIR.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_PDO_PULL_UP.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_PDO_PULL_UP.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_PDO_PULL_UP_SUPPLY.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_PDO_PULL_UP_SUPPLY.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_PDO_PULL_DOWN.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_PDO_PULL_DOWN.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
            }
            else if (cbPinFilter.Text == SupplyPins)
            {
                DataSetPrj.PadRow padRow = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.PadRow;
                IEnumerable<ClassBitField> bitFields = padRow.BitFields;

                if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.SUPPLYRAIL_NAME.Name)
                {
                    // A pad is linked to its rail by text: the first rail whose MONITOR_PAD equals
                    // the pad's USERNAME supplies the name, and no match shows "-".
                    DataSetPrj.SupplyRailRow _r = ClassStatic.DbWrapper.DsPrj.SupplyRail.FirstOrDefault(
                        (r) => { return r.MONITOR_PAD == padRow.USERNAME; });

                    if (_r == null)
                        e.Value = "-";
                    else
                    {
                        e.Value = _r.NAME;
                        e.CellStyle.SelectionForeColor = e.CellStyle.ForeColor; // Fix this dgv.Rows[e.RowIndex].DefaultCellStyle will be wrong
                        e.FormattingApplied = true;
                    }
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_RANGE.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_RANGE.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_FAULT_TYPE.Name)
                {
                    // Fault type depends on the pad's own device family: one family reads a single
                    // bit field. The other builds the text from which UV/OV limit fields are both
                    // visible and enabled, e.g. both give "UV/OV", only OV gives "OV", and neither
                    // gives "-". A device of neither family shows "-".
                    if (ClassAdmChip.isAdm1260Compatible(padRow.DeviceRow))
                    {
                        ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_FAULT_TYPE.Name; });
                        e.Value = r == null ? "-" : r.TruncatedEuValue;
                    }
                    else if (ClassAdmChip.isAdm1266Compatible(padRow.DeviceRow))
                    {
                        string r = string.Empty;
                        {
                            ClassBitField bf = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.SUPPLYRAIL_VOUT_UV_FAULT_LIMIT.Name; });
                            if (bf != null &&
                                bf.IsUiViewMapVisible && bf.IsUiViewMapEnable)
                                r += "UV";
                        }
                        {
                            ClassBitField bf = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.SUPPLYRAIL_VOUT_OV_FAULT_LIMIT.Name; });
                            if (bf != null &&
                                bf.IsUiViewMapVisible && bf.IsUiViewMapEnable)
                                r += r.Equals(string.Empty) ? "OV" : "/OV";

                            // The final test uses the OV field lookup, so a pad that has no OV
                            // limit field at all shows "-" even if its UV part was set.
                            e.Value = bf == null || r == string.Empty ? "-" : r;
                        }
                    }
                    else
                    {
                        e.Value = "-";
                    }
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_UV_FAULT_V.Name)
                {
                    // The two families store the UV limit under different ObjectProperty names, so
                    // the lookup key is picked per device. A field that is hidden or disabled
                    // shows "-".
                    ClassBitField r = null;
                    if (ClassAdmChip.isAdm1260Compatible(padRow.DeviceRow))
                        r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_UV_FAULT_V.Name; });
                    else if (ClassAdmChip.isAdm1266Compatible(padRow.DeviceRow))
                        r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.SUPPLYRAIL_VOUT_UV_FAULT_LIMIT.Name; });

                    if (r == null)
                        e.Value = "-";
                    else
                    {
                        // I had to do this because of multi-device setup, just in case first device getting hidden
                        e.Value = r.IsUiViewMapEnable && r.IsUiViewMapVisible ? r.TruncatedEuValue : "-";
                    }
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_OV_FAULT_V.Name)
                {
                    // Same as the UV column, using the OV fault names.
                    ClassBitField r = null;
                    if (ClassAdmChip.isAdm1260Compatible(padRow.DeviceRow))
                        r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_OV_FAULT_V.Name; });
                    else if (ClassAdmChip.isAdm1266Compatible(padRow.DeviceRow))
                        r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.SUPPLYRAIL_VOUT_OV_FAULT_LIMIT.Name; });

                    if (r == null)
                        e.Value = "-";
                    else
                    {
                        // I had to do this because of multi-device setup, just in case first device getting hidden
                        e.Value = r.IsUiViewMapEnable && r.IsUiViewMapVisible ? r.TruncatedEuValue : "-";
                    }
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_UVOV_FAULT_GF.Name)
                {
                    // For the second family the UV and OV glitch-filter values are joined with
                    // "/", e.g. values "2" and "5" give "2/5". A single visible value shows alone,
                    // with no slash.
                    if (ClassAdmChip.isAdm1260Compatible(padRow.DeviceRow))
                    {
                        ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_UVOV_FAULT_GF.Name; });
                        e.Value = r == null ? "-" : r.TruncatedEuValue;
                    }
                    else if (ClassAdmChip.isAdm1266Compatible(padRow.DeviceRow))
                    {
                        string r = string.Empty;
                        {
                            ClassBitField bf = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_UV_FAULT_GF.Name; });
                            if (bf != null &&
                                bf.IsUiViewMapVisible && bf.IsUiViewMapEnable)
                                r += bf.TruncatedEuValue;
                        }
                        {
                            ClassBitField bf = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_OV_FAULT_GF.Name; });
                            if (bf != null &&
                                bf.IsUiViewMapVisible && bf.IsUiViewMapEnable)
                                r += (r.Equals(string.Empty) ? "" : "/") + bf.TruncatedEuValue;

                            // As in the fault-type column, the null test uses the OV field, so a
                            // missing OV glitch-filter field shows "-".
                            e.Value = bf == null || r.Equals(string.Empty) ? "-" : r;
                        }
                    }
                    else
                    {
                        e.Value = "-";
                    }
                }
            }
            else if (cbPinFilter.Text == InputPins)
            {
                // Input-pin columns all map one-to-one onto bit fields of the same ObjectProperty
                // name.
                DataSetPrj.PadRow padRow = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.PadRow;
                IEnumerable<ClassBitField> bitFields = padRow.BitFields;

                if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_DI_PULL_DOWN.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_DI_PULL_DOWN.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_DI_INVERT.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_DI_INVERT.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_DI_GLITCH_FILTER.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_DI_GLITCH_FILTER.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_DI_DETECT.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_DI_DETECT.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_DI_PULSE_OUTPUT.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_DI_PULSE_OUTPUT.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
            }
            else if (cbPinFilter.Text == AdcInputPins)
            {
                // Panel visibility is set again on every ADC cell painted, keeping it in step with
                // the first device's type while this view is shown.
                pnlAdcRoundRobinSettings.Visible = ClassAdmChip.isAdm1260Compatible(ClassStatic.DbWrapper.FirstDevType);

                DataSetPrj.PadRow padRow = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.PadRow;
                IEnumerable<ClassBitField> bitFields = padRow.BitFields;

                if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.ADC_CH_ENABLED.Name)
                {
                    ClassBitField r = null;
                    if (ClassAdmChip.isAdm1260Compatible(padRow.DeviceRow))
                    {
                        r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.ADC_CH_ENABLED.Name; });
                        e.Value = r == null ? "-" : r.TruncatedEuValue;
                    }
                    else if (ClassAdmChip.isAdm1266Compatible(padRow.DeviceRow))
                    {
                        // For this family the ADC columns show fixed texts ("Yes", "UV/OV")
                        // instead of reading bit fields.
                        e.Value = "Yes";
                    }
                    else
                    {
                        e.Value = "-";
                    }
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.ADC_WARNING_TYPE.Name)
                {
                    ClassBitField r = null;
                    if (ClassAdmChip.isAdm1260Compatible(padRow.DeviceRow))
                    {
                        r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.ADC_WARNING_TYPE.Name; });
                        e.Value = r == null ? "-" : r.TruncatedEuValue;
                    }
                    else if (ClassAdmChip.isAdm1266Compatible(padRow.DeviceRow))
                    {
                        e.Value = "UV/OV";
                    }
                    else
                    {
                        e.Value = "-";
                    }
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.ADC_UV_WARNING_V.Name)
                {
                    // The second family takes its ADC warning limits from the supply-rail VOUT
                    // warning fields; hidden or disabled fields show "-".
                    ClassBitField r = null;
                    if (ClassAdmChip.isAdm1260Compatible(padRow.DeviceRow))
                    {
                        r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.ADC_UV_WARNING_V.Name; });
                    }
                    else if (ClassAdmChip.isAdm1266Compatible(padRow.DeviceRow))
                    {
                        r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.SUPPLYRAIL_VOUT_UV_WARNING_LIMIT.Name; });
                    }
                    if (r == null)
                        e.Value = "-";
                    else
                    {
                        // I had to do this because of multi-device setup, just in case first device getting hidden
                        e.Value = r.IsUiViewMapEnable && r.IsUiViewMapVisible ? r.TruncatedEuValue : "-";
                    }
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.ADC_OV_WARNING_V.Name)
                {
                    ClassBitField r = null;
                    if (ClassAdmChip.isAdm1260Compatible(padRow.DeviceRow))
                    {
                        r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.ADC_OV_WARNING_V.Name; });
                    }
                    else if (ClassAdmChip.isAdm1266Compatible(padRow.DeviceRow))
                    {
                        r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.SUPPLYRAIL_VOUT_OV_WARNING_LIMIT.Name; });
                    }
                    if (r == null)
                        e.Value = "-";
                    else
                    {
                        // I had to do this because of multi-device setup, just in case first device getting hidden
                        e.Value = r.IsUiViewMapEnable && r.IsUiViewMapVisible ? r.TruncatedEuValue : "-";
                    }
                }
            }
            else if (cbPinFilter.Text == DacPins)
            {
                // DAC-pin columns, including the margin limits, all map one-to-one onto bit fields
                // of the same name.
                DataSetPrj.PadRow padRow = (dgv.Rows[e.RowIndex].DataBoundItem as DataRowView).Row as DataSetPrj.PadRow;
                IEnumerable<ClassBitField> bitFields = padRow.BitFields;

                if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_DAC_OUTPUT_ENABLE.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_DAC_OUTPUT_ENABLE.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_DAC_V_RANGE.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_DAC_V_RANGE.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.PAD_DAC_OUTPUT_V.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.PAD_DAC_OUTPUT_V.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.SUPPLYRAIL_MARGIN_MAX.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.SUPPLYRAIL_MARGIN_MAX.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
                else if (dgv.Columns[e.ColumnIndex].Name == ClassObjectProperty.SUPPLYRAIL_MARGIN_MIN.Name)
                {
                    ClassBitField r = bitFields.FirstOrDefault((r1) => { return r1.ObjectProperty == ClassObjectProperty.SUPPLYRAIL_MARGIN_MIN.Name; });
                    e.Value = r == null ? "-" : r.TruncatedEuValue;
                }
            }

            // Make it read-only fore color gray
            e.CellStyle.ForeColor = dgv.Columns[e.ColumnIndex].ReadOnly ? Color.Gray : e.CellStyle.ForeColor;
            // This runs for every cell after the branches above, so in read-only columns it
            // overrides any colour set earlier. Setting the selection colour as well keeps
            // read-only text gray when its row is selected.
            e.CellStyle.SelectionForeColor = dgv.Columns[e.ColumnIndex].ReadOnly ? Color.Gray : e.CellStyle.SelectionForeColor;
        }

        /// <summary>
        /// Binds the grid to the PadRows that match the current view, through a DataView built by
        /// AsDataView over the filtered rows. Callers that change the column set must run
        /// CreatePadSettingsTableHeader first. If no view text matches, the grid is left with no
        /// data source. Selection and property grid are not updated here.
        /// </summary>
        private void BindPinTable()
        {
            dgv.DataSource = null;
            dgv.Rows.Clear();

            EnumerableRowCollection<DataSetPrj.PadRow> dataSource = null;

            if (this.cbPinFilter.Text == AllPins)
            {
                // Fix SENV pins that were too numerous
                dataSource = ClassStatic.DbWrapper.DsPrj.Pad.Where(row => { return row.IsDevicePad && !row.TranslatedObjectMaps.Contains("NONE"); });
            }
            else if (this.cbPinFilter.Text == OutputPins)
            {
                // Each view uses one classification property of PadRow, so a pad appears in every
                // view whose test it passes.
                dataSource = ClassStatic.DbWrapper.DsPrj.Pad.Where(row => { return row.IsDeviceDigitalOutputPad; });
            }
            else if (this.cbPinFilter.Text == SupplyPins)
            {
                dataSource = ClassStatic.DbWrapper.DsPrj.Pad.Where(row => { return row.IsDeviceSupplyPad; });
            }
            else if (this.cbPinFilter.Text == InputPins)
            {
                dataSource = ClassStatic.DbWrapper.DsPrj.Pad.Where(row => { return row.isDeviceDigitalInputPad; });
            }
            else if (this.cbPinFilter.Text == AdcInputPins)
            {
                // In the ADC view the global checkboxes are also loaded from the first device's
                // stored ADC_CONTROL values, since they stand for settings that
                // UpdateGlobalAdcSettings writes to all devices.
                dataSource = ClassStatic.DbWrapper.DsPrj.Pad.Where(row => { return row.IsDeviceAdcInputPad; });

                if (ClassStatic.DbWrapper.DsPrj.Device.Count > 0)
                {
                    // Ok, I assume there is at least 1 device
                    DataSetPrj.DeviceRow deviceRow = ClassStatic.DbWrapper.DsPrj.Device.First();

                    var bitField = deviceRow.DataSetDevice.UIViewMap.FindAll("ADC_CONTROL", ClassObjectProperty.ADC_CONTINUOUS_ENABLE).FirstOrDefault();
                    if (bitField != null)
                    {
                        DataSetPrj.BitFieldSettingRow bitFieldSettingRow = ClassStatic.DbWrapper.DsPrj.BitFieldSetting.FindByDEVICE_IDBITFIELD_FULLNAME(deviceRow.ID, bitField.BitFieldFullName);
                        // I unbind these event handler here, otherwise I can't change cbAdcContinousEnable check state during the init process
                        this.cbAdcContinousEnable.CheckedChanged -= this.cbAdcEnableAveraging_CheckedChanged;
                        // A stored value above zero checks the box: "1" checks it and "0" clears
                        // it. The shared handler is off during the assignment so that loading the
                        // value does not write it straight back to every device.
                        this.cbAdcContinousEnable.Checked = int.Parse(bitFieldSettingRow.VALUE) > 0;
                        this.cbAdcContinousEnable.CheckedChanged += this.cbAdcEnableAveraging_CheckedChanged;
                    }

                    bitField = deviceRow.DataSetDevice.UIViewMap.FindAll("ADC_CONTROL", ClassObjectProperty.ADC_AVERAGING).FirstOrDefault();
                    if (bitField != null)
                    {
                        DataSetPrj.BitFieldSettingRow bitFieldSettingRow = ClassStatic.DbWrapper.DsPrj.BitFieldSetting.FindByDEVICE_IDBITFIELD_FULLNAME(deviceRow.ID, bitField.BitFieldFullName);
                        // I unbind these event handler here, otherwise I can't change cbAdcEnableAveraging check state during the init process
                        this.cbAdcEnableAveraging.CheckedChanged -= this.cbAdcEnableAveraging_CheckedChanged;
                        this.cbAdcEnableAveraging.Checked = int.Parse(bitFieldSettingRow.VALUE) > 0;
                        this.cbAdcEnableAveraging.CheckedChanged += this.cbAdcEnableAveraging_CheckedChanged;
                    }
                }
            }
            else if (this.cbPinFilter.Text == DacPins)
            {
                dataSource = ClassStatic.DbWrapper.DsPrj.Pad.Where(row => { return row.IsDeviceDacPad; });
            }

            // The DataView lets the grid bind to the filtered rows through DataRowView items,
            // which is what the rest of this form unwraps to get each PadRow.
            this.dgv.DataSource = dataSource == null ? null : dataSource.AsDataView();
        }

        /// <summary>
        /// Drops the binding and any rows, leaving the current columns in place.
        /// </summary>
        private void UnbindPinTable()
        {
            this.dgv.DataSource = null;
            this.dgv.Rows.Clear();
        }

        /// <summary>
        /// Collects the PadRows of the rows now selected in the grid and hands them to
        /// UpdateSelection, which syncs the graphic view and property grid.
        /// </summary>
        private void dgvPads_SelectionChanged(object sender, EventArgs e)
        {
            List<DataSetPrj.PadRow> selectedPads = new List<DataSetPrj.PadRow>(0);

            foreach (DataGridViewRow r in this.dgv.SelectedRows)
            {
                DataSetPrj.PadRow padRow = (r.DataBoundItem as DataRowView).Row as DataSetPrj.PadRow;
                selectedPads.Add(padRow);
            }

            DataSetPrj.PadRow[] selectedPadsArr = selectedPads.ToArray();
            UpdateSelection(selectedPadsArr);
        }

        /// <summary>
        /// Brings grid and graphic view to the same selection, then rebuilds the property grid.
        /// Both change handlers are detached meanwhile, because each side's update would otherwise
        /// fire the other's handler and call back into this method. The graphic collection gets
        /// only the needed removals and additions, not a full reset.
        /// </summary>
        private void UpdateSelection(DataSetPrj.PadRow[] selectedPads)
        {
            // Unbind event handlers
            dgv.SelectionChanged -= dgvPads_SelectionChanged;
            padSettingGraphic.SelectedPads.CollectionChanged -= SelectedPads_CollectionChanged;

            // An empty selection clears the grid. Otherwise each bound row is selected exactly
            // when its PadRow is in the array, so pads hidden by the current view stay unselected
            // in the grid.
            if (selectedPads.Length == 0)
            {
                this.dgv.ClearSelection();
            } 
            else
            {
                foreach (DataGridViewRow r in this.dgv.Rows)
                {
                    DataSetPrj.PadRow padRow = (r.DataBoundItem as DataRowView).Row as DataSetPrj.PadRow;
                    r.Selected = selectedPads.Contains(padRow);
                }
            }

            // The differences are copied into arrays before the collection is changed, since
            // editing a collection while enumerating it would throw.
            var toRemove = padSettingGraphic.SelectedPads.Except(selectedPads).ToArray();
            foreach (var padRow in toRemove)
                padSettingGraphic.SelectedPads.Remove(padRow);

            var toAdd = selectedPads.Except(padSettingGraphic.SelectedPads).ToArray();
            foreach (var padRow in toAdd)
                padSettingGraphic.SelectedPads.Add(padRow);

            // Resubscribe event handlers
            dgv.SelectionChanged += dgvPads_SelectionChanged;
            padSettingGraphic.SelectedPads.CollectionChanged += SelectedPads_CollectionChanged;

            // BindPropertyGrid reads the grid's selection, not the array passed in. Pads selected
            // only in the graphic view and absent from the current grid rows therefore do not
            // appear in the property grid.
            UnbindPropertyGrid();
            BindPropertyGrid();
        }

        /// <summary>
        /// Fired by the graphic view; passes its whole current selection through the same sync path
        /// as grid selections.
        /// </summary>
        private void SelectedPads_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSelection(padSettingGraphic.SelectedPads.ToArray());
        }

        /// <summary>
        /// Both the single and the multiple selected-object properties are cleared so the grid
        /// shows nothing before rebinding.
        /// </summary>
        private void UnbindPropertyGrid()
        {
            this.propertyGrid.SelectedObject = null;
            this.propertyGrid.SelectedObjects = null;
        }

        /// <summary>
        /// Does nothing when no grid row is selected, leaving whatever the property grid held,
        /// which UpdateSelection has already cleared.
        /// </summary>
        private void BindPropertyGrid()
        {
            if (this.dgv.SelectedRows.Count > 0)
            {
                DataSetPrj.PadRow[] selectedRows = GetSelectedRows();
                BindPropertyGrid(selectedRows);
            }
        }

        /// <summary>
        /// Chooses what the property grid shows. A single supply pad with a rail shows that rail's
        /// properties. A single supply pad without a rail shows pad properties, plus divider
        /// settings for some pads. Any other single pad shows its pad properties, and several pads
        /// show their merged common properties. The grid is expanded at the end in every case.
        /// </summary>
        private void BindPropertyGrid(DataSetPrj.PadRow[] padRows)
        {
            if (padRows.Length == 0)
            {
                this.propertyGrid.SelectedObject = null;
            }
            else
            {
                if (padRows.Length == 1)
                {
                    DataSetPrj.PadRow padRow = padRows.First();
                    if (padRow.IsDeviceSupplyPad)
                    {
                        DataSetPrj.SupplyRailRow r = ClassStatic.DbWrapper.DsPrj.SupplyRail.FirstOrDefault((r1) => { return r1.MONITOR_PAD == padRow.USERNAME; });
                        // Stored even when null, so after a rail-less supply pad the SupplyRail
                        // handlers no longer match the rail shown before.
                        m_lastBindingRailRow = r;
                        if (r != null)
                        {
                            List<DataSetPrj.SupplyRailRow> railRows = new List<DataSetPrj.SupplyRailRow>();
	                        railRows.Add(r);
                            ClassStatic.AddRailsProperties(this.propertyGrid, railRows);                        
                        }
                        else
                        {
                            // The category groups the pad's items under "Input : " followed by the
                            // pad's name with device and address.
                            string category = "Input : " + padRow.NAMEWITHDEVNAMEADDR;
                            ClassCustom prop = new ClassCustom();
                            ClassStatic.AddPadProperties(prop, padRow, category, true);

                            // The extra divider items are added only when the first device's type
                            // is isAdm1266Compatible and the pad's hardware name starts with "VP".
                            if (ClassAdmChip.isAdm1266Compatible(ClassStatic.DbWrapper.FirstDevType))
                            {
                                if (padRow.HWNAME.StartsWith("VP"))
                                {

                                    // The divider choice is a drop-down over two texts, and the
                                    // stored EXT_RES_DIV value is compared against the second text
                                    // by the visibility rules below.
                                    prop.Add(new CustomPropertyDescriptor(ClassObjectProperty.PAD_EXT_RES_DIV.DisplayName)
                                    {
                                        CategoryExpression = ValueExpression.Create(category),
                                        DisplayNameExpression = ValueExpression.Create(ClassObjectProperty.PAD_EXT_RES_DIV.DisplayName),
                                        IsReadOnlyExpression = ValueExpression.Create(false),
                                        ValueExpression = ValueExpression.Create(() => padRow.EXT_RES_DIV),
                                        EditorTypeExpression = ValueExpression.Create(typeof(PropertyDropDownEditor)),
                                        EditorParametersExpression = ValueExpression.Create(new Object[] { typeof(RaldarenPropertyListEditor) }),
                                        OrderExpression = ValueExpression.Create(ClassObjectProperty.PAD_EXT_RES_DIV.Order),
                                        ValueFormatterExpression = ValueExpression.Create(new ListValueFormatter(new object[] { "Direct Connection", "Through a Resistor Divider" }))
                                    });

                                    // The resistor values are visible only while EXT_RES_DIV
                                    // equals "Through a Resistor Divider" exactly. The
                                    // PropertyValueChanged handler's refresh makes them appear or
                                    // vanish as soon as the choice changes.
                                    prop.Add(new CustomPropertyDescriptor(ClassObjectProperty.PAD_EXT_RTOP.DisplayName)
                                    {
                                        CategoryExpression = ValueExpression.Create(category),
                                        DisplayNameExpression = ValueExpression.Create(ClassObjectProperty.PAD_EXT_RTOP.DisplayName),
                                        IsReadOnlyExpression = ValueExpression.Create(false),
                                        VisibleExpression = ValueExpression.Create(() => padRow.EXT_RES_DIV == "Through a Resistor Divider"),
                                        ValueExpression = ValueExpression.Create(() => padRow.EXT_RTOP),
                                        OrderExpression = ValueExpression.Create(ClassObjectProperty.PAD_EXT_RTOP.Order)
                                    });

                                    prop.Add(new CustomPropertyDescriptor(ClassObjectProperty.PAD_EXT_RBOT.DisplayName)
                                    {
                                        CategoryExpression = ValueExpression.Create(category),
                                        DisplayNameExpression = ValueExpression.Create(ClassObjectProperty.PAD_EXT_RBOT.DisplayName),
                                        IsReadOnlyExpression = ValueExpression.Create(false),
                                        VisibleExpression = ValueExpression.Create(() => padRow.EXT_RES_DIV == "Through a Resistor Divider"),
                                        ValueExpression = ValueExpression.Create(() => padRow.EXT_RBOT),
                                        OrderExpression = ValueExpression.Create(ClassObjectProperty.PAD_EXT_RBOT.Order)
                                    });
                                    // Supply range is shown as read-only, next to the divider
                                    // settings that affect it.
                                    prop.Add(new CustomPropertyDescriptor(ClassObjectProperty.PAD_SUPPLY_RANGE.DisplayName)
                                    {
                                        CategoryExpression = ValueExpression.Create(category),
                                        DisplayNameExpression = ValueExpression.Create(ClassObjectProperty.PAD_SUPPLY_RANGE.DisplayName),
                                        IsReadOnlyExpression = ValueExpression.Create(true),
                                        ValueExpression = ValueExpression.Create(() => padRow.SUPPLY_RANGE),
                                        OrderExpression = ValueExpression.Create(ClassObjectProperty.PAD_SUPPLY_RANGE.Order)
                                    });
                                }
                            }
                            this.propertyGrid.SelectedObject = prop;
                        }
                    }
                    else
                    {
                        string category = padRow.NAMEWITHDEVNAMEADDR;
                        ClassCustom prop = new ClassCustom();
                        ClassStatic.AddPadProperties(prop, padRow, category, true);
                        this.propertyGrid.SelectedObject = prop;
                    }
                }
                else if (padRows.Length > 1)
                {
                    // Each pad gets its own property set with no category. ClassStatic.Merge then
                    // works on the whole list before it is handed to the grid as multiple selected
                    // objects.
                    List<ClassCustom> mergedObjs = new List<ClassCustom>();

                    for (int i = 0; i < padRows.Length; i++)
                    {
                        DataSetPrj.PadRow padRow = padRows[i];
                        ClassCustom prop = new ClassCustom();
                        ClassStatic.AddPadProperties(prop, padRow, null, false);
                        mergedObjs.Add(prop);
                    }

                    ClassStatic.Merge(mergedObjs);
                    // Layout is suspended while several objects are assigned at once and resumed
                    // afterwards.
                    this.propertyGrid.SuspendLayout();
                    this.propertyGrid.SelectedObjects = mergedObjs.ToArray();
                    this.propertyGrid.ResumeLayout();
                }
            }

            // Runs for every path, including the empty one, so categories are always shown
            // expanded.
            this.propertyGrid.ExpandAllGridItems();
        }

        /// <summary>
        /// Disposes the designer component container before the base DockContent cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout of the form. Several values set here are replaced in the constructor:
        /// header height, docking of the grid and graphic panel, the link text, and the property
        /// panel width. The sizes and positions given here for dgv and pnlGraphicView do not matter
        /// once they are docked to fill.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pnlPinSettings = new System.Windows.Forms.Panel();
            this.pnlPinList = new System.Windows.Forms.Panel();
            this.panelDgv = new System.Windows.Forms.Panel();
            this.pnlGraphicView = new System.Windows.Forms.Panel();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.padSettingGraphic = new Super_Sequencer_Designer.RaldarenPadSettingGraphicView();
            this.dgv = new Super_Sequencer_Designer.RaldarenDataGridView();
            this.pnlAdcRoundRobinSettings = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.cbAdcContinousEnable = new System.Windows.Forms.CheckBox();
            this.cbAdcEnableAveraging = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.cbPinFilter = new Super_Sequencer_Designer.RaldarenComboBox();
            this.panel11 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
            this.pbView = new Super_Sequencer_Designer.RaldarenPictureBox();
            this.linkView = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel2 = new System.Windows.Forms.Panel();
            this.propertyGrid = new Super_Sequencer_Designer.RaldarenPropertyGrid();
            this.pnlPropertyGridTop = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlFormSize = new System.Windows.Forms.Panel();
            this.panel3.SuspendLayout();
            this.pnlPinSettings.SuspendLayout();
            this.pnlPinList.SuspendLayout();
            this.panelDgv.SuspendLayout();
            this.pnlGraphicView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.pnlAdcRoundRobinSettings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel11.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbView)).BeginInit();
            this.panel2.SuspendLayout();
            this.pnlPropertyGridTop.SuspendLayout();
            this.pnlFormSize.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.AutoScroll = true;
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.pnlPinSettings);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(1089, 564);
            this.panel3.TabIndex = 5;
            // 
            // pnlPinSettings
            // 
            this.pnlPinSettings.Controls.Add(this.pnlPinList);
            this.pnlPinSettings.Controls.Add(this.splitter1);
            this.pnlPinSettings.Controls.Add(this.panel2);
            this.pnlPinSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPinSettings.Location = new System.Drawing.Point(0, 0);
            this.pnlPinSettings.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlPinSettings.Name = "pnlPinSettings";
            this.pnlPinSettings.Size = new System.Drawing.Size(1089, 564);
            this.pnlPinSettings.TabIndex = 19;
            // 
            // pnlPinList
            // 
            this.pnlPinList.AutoScroll = true;
            this.pnlPinList.BackColor = System.Drawing.Color.White;
            this.pnlPinList.Controls.Add(this.panelDgv);
            this.pnlPinList.Controls.Add(this.flowLayoutPanel1);
            this.pnlPinList.Controls.Add(this.panel11);
            this.pnlPinList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPinList.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlPinList.Location = new System.Drawing.Point(0, 0);
            this.pnlPinList.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlPinList.Name = "pnlPinList";
            this.pnlPinList.Size = new System.Drawing.Size(780, 564);
            this.pnlPinList.TabIndex = 38;
            // 
            // panelDgv
            // 
            this.panelDgv.Controls.Add(this.pnlGraphicView);
            this.panelDgv.Controls.Add(this.dgv);
            this.panelDgv.Controls.Add(this.pnlAdcRoundRobinSettings);
            this.panelDgv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDgv.Location = new System.Drawing.Point(0, 84);
            this.panelDgv.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panelDgv.Name = "panelDgv";
            this.panelDgv.Padding = new System.Windows.Forms.Padding(15);
            this.panelDgv.Size = new System.Drawing.Size(780, 480);
            this.panelDgv.TabIndex = 36;
            // 
            // pnlGraphicView
            // 
            this.pnlGraphicView.Controls.Add(this.elementHost1);
            this.pnlGraphicView.Location = new System.Drawing.Point(152, 110);
            this.pnlGraphicView.Name = "pnlGraphicView";
            this.pnlGraphicView.Size = new System.Drawing.Size(107, 87);
            this.pnlGraphicView.TabIndex = 43;
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(107, 87);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.padSettingGraphic;
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.dgv.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgv.BackgroundColor = System.Drawing.Color.White;
            this.dgv.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgv.ColumnHeadersHeight = 46;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgv.DefaultCellStyle = dataGridViewCellStyle3;
            this.dgv.EnableHeadersVisualStyles = false;
            this.dgv.Location = new System.Drawing.Point(30, 110);
            this.dgv.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.dgv.Name = "dgv";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dgv.RowHeadersVisible = false;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dgv.RowsDefaultCellStyle = dataGridViewCellStyle5;
            this.dgv.RowTemplate.Height = 24;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv.Size = new System.Drawing.Size(103, 87);
            this.dgv.TabIndex = 42;
            // 
            // pnlAdcRoundRobinSettings
            // 
            this.pnlAdcRoundRobinSettings.AutoSize = true;
            this.pnlAdcRoundRobinSettings.Controls.Add(this.groupBox1);
            this.pnlAdcRoundRobinSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlAdcRoundRobinSettings.Font = new System.Drawing.Font("Century", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlAdcRoundRobinSettings.Location = new System.Drawing.Point(15, 15);
            this.pnlAdcRoundRobinSettings.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlAdcRoundRobinSettings.Name = "pnlAdcRoundRobinSettings";
            this.pnlAdcRoundRobinSettings.Size = new System.Drawing.Size(750, 56);
            this.pnlAdcRoundRobinSettings.TabIndex = 40;
            // 
            // groupBox1
            // 
            this.groupBox1.AutoSize = true;
            this.groupBox1.Controls.Add(this.flowLayoutPanel2);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(3, 4, 3, 10);
            this.groupBox1.Size = new System.Drawing.Size(750, 56);
            this.groupBox1.TabIndex = 43;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "ADC Round-Robin Global Settings";
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.Controls.Add(this.cbAdcContinousEnable);
            this.flowLayoutPanel2.Controls.Add(this.cbAdcEnableAveraging);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(3, 18);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(744, 28);
            this.flowLayoutPanel2.TabIndex = 44;
            // 
            // cbAdcContinousEnable
            // 
            this.cbAdcContinousEnable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbAdcContinousEnable.AutoSize = true;
            this.cbAdcContinousEnable.Location = new System.Drawing.Point(10, 4);
            this.cbAdcContinousEnable.Margin = new System.Windows.Forms.Padding(10, 4, 3, 4);
            this.cbAdcContinousEnable.Name = "cbAdcContinousEnable";
            this.cbAdcContinousEnable.Size = new System.Drawing.Size(129, 20);
            this.cbAdcContinousEnable.TabIndex = 0;
            this.cbAdcContinousEnable.Text = "Continuous Enable";
            this.cbAdcContinousEnable.UseVisualStyleBackColor = true;
            // 
            // cbAdcEnableAveraging
            // 
            this.cbAdcEnableAveraging.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbAdcEnableAveraging.AutoSize = true;
            this.cbAdcEnableAveraging.Location = new System.Drawing.Point(145, 4);
            this.cbAdcEnableAveraging.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cbAdcEnableAveraging.Name = "cbAdcEnableAveraging";
            this.cbAdcEnableAveraging.Size = new System.Drawing.Size(124, 20);
            this.cbAdcEnableAveraging.TabIndex = 0;
            this.cbAdcEnableAveraging.Text = "Enable Averaging";
            this.cbAdcEnableAveraging.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.flowLayoutPanel1.Controls.Add(this.label3);
            this.flowLayoutPanel1.Controls.Add(this.cbPinFilter);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 42);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.flowLayoutPanel1.Size = new System.Drawing.Size(780, 42);
            this.flowLayoutPanel1.TabIndex = 14;
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(10, 12);
            this.label3.Margin = new System.Windows.Forms.Padding(10, 0, 3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(89, 17);
            this.label3.TabIndex = 23;
            this.label3.Text = "Settings View";
            // 
            // cbPinFilter
            // 
            this.cbPinFilter.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbPinFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPinFilter.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbPinFilter.FormattingEnabled = true;
            this.cbPinFilter.Location = new System.Drawing.Point(105, 9);
            this.cbPinFilter.Name = "cbPinFilter";
            this.cbPinFilter.Size = new System.Drawing.Size(140, 24);
            this.cbPinFilter.TabIndex = 22;
            // 
            // panel11
            // 
            this.panel11.AutoSize = true;
            this.panel11.Controls.Add(this.tableLayoutPanel1);
            this.panel11.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel11.Font = new System.Drawing.Font("Century", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel11.Location = new System.Drawing.Point(0, 0);
            this.panel11.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(780, 42);
            this.panel11.TabIndex = 28;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel3, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(780, 42);
            this.tableLayoutPanel1.TabIndex = 44;
            // 
            // flowLayoutPanel3
            // 
            this.flowLayoutPanel3.Controls.Add(this.linkView);
            this.flowLayoutPanel3.Controls.Add(this.pbView);
            this.flowLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Right;
            this.flowLayoutPanel3.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel3.Location = new System.Drawing.Point(480, 3);
            this.flowLayoutPanel3.Name = "flowLayoutPanel3";
            this.flowLayoutPanel3.Size = new System.Drawing.Size(297, 36);
            this.flowLayoutPanel3.TabIndex = 37;
            // 
            // pbView
            // 
            this.pbView.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.pbView.Image = global::Super_Sequencer_Designer.Properties.Resources.Table_view;
            this.pbView.Location = new System.Drawing.Point(182, 0);
            this.pbView.Margin = new System.Windows.Forms.Padding(0);
            this.pbView.Name = "pbView";
            this.pbView.Size = new System.Drawing.Size(36, 36);
            this.pbView.TabIndex = 24;
            this.pbView.TabStop = false;
            // 
            // linkView
            // 
            this.linkView.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.linkView.AutoSize = true;
            this.linkView.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkView.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkView.LinkColor = System.Drawing.Color.Black;
            this.linkView.Location = new System.Drawing.Point(221, 9);
            this.linkView.Name = "linkView";
            this.linkView.Size = new System.Drawing.Size(73, 17);
            this.linkView.TabIndex = 25;
            this.linkView.TabStop = true;
            this.linkView.Text = "Table View";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Century Gothic", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.label1.Size = new System.Drawing.Size(189, 42);
            this.label1.TabIndex = 13;
            this.label1.Text = "Device Pins Settings";
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(780, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(10, 564);
            this.splitter1.TabIndex = 37;
            this.splitter1.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.propertyGrid);
            this.panel2.Controls.Add(this.pnlPropertyGridTop);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(790, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(299, 564);
            this.panel2.TabIndex = 28;
            // 
            // propertyGrid
            // 
            this.propertyGrid.BackColor = System.Drawing.Color.White;
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.Location = new System.Drawing.Point(0, 22);
            this.propertyGrid.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.Size = new System.Drawing.Size(299, 542);
            this.propertyGrid.TabIndex = 29;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // pnlPropertyGridTop
            // 
            this.pnlPropertyGridTop.AutoSize = true;
            this.pnlPropertyGridTop.BackColor = System.Drawing.Color.Gray;
            this.pnlPropertyGridTop.Controls.Add(this.label2);
            this.pnlPropertyGridTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPropertyGridTop.Font = new System.Drawing.Font("Century", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlPropertyGridTop.Location = new System.Drawing.Point(0, 0);
            this.pnlPropertyGridTop.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlPropertyGridTop.Name = "pnlPropertyGridTop";
            this.pnlPropertyGridTop.Size = new System.Drawing.Size(299, 22);
            this.pnlPropertyGridTop.TabIndex = 28;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.label2.Size = new System.Drawing.Size(72, 22);
            this.label2.TabIndex = 29;
            this.label2.Text = "Properties";
            // 
            // pnlFormSize
            // 
            this.pnlFormSize.Controls.Add(this.panel3);
            this.pnlFormSize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFormSize.Location = new System.Drawing.Point(0, 0);
            this.pnlFormSize.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlFormSize.Name = "pnlFormSize";
            this.pnlFormSize.Size = new System.Drawing.Size(1089, 564);
            this.pnlFormSize.TabIndex = 3;
            // 
            // FormPadSettings
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1089, 564);
            this.Controls.Add(this.pnlFormSize);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "FormPadSettings";
            this.Text = "Device Pins";
            this.panel3.ResumeLayout(false);
            this.pnlPinSettings.ResumeLayout(false);
            this.pnlPinList.ResumeLayout(false);
            this.pnlPinList.PerformLayout();
            this.panelDgv.ResumeLayout(false);
            this.panelDgv.PerformLayout();
            this.pnlGraphicView.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.pnlAdcRoundRobinSettings.ResumeLayout(false);
            this.pnlAdcRoundRobinSettings.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel11.ResumeLayout(false);
            this.panel11.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel3.ResumeLayout(false);
            this.flowLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbView)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.pnlPropertyGridTop.ResumeLayout(false);
            this.pnlPropertyGridTop.PerformLayout();
            this.pnlFormSize.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;

        private RaldarenDataGridView dgv;
        /// <summary>
        /// The only public control on the form; its state is also copied into the pad monitor view
        /// on every change.
        /// </summary>
        public CheckBox cbAdcContinousEnable;

        private Panel panel3;
        private Panel pnlFormSize;
        private Panel pnlPinSettings;
        private Panel panel2;
        private Splitter splitter1;
        private Panel pnlPropertyGridTop;
        private Label label2;
        private RaldarenPropertyGrid propertyGrid;

        private Panel pnlPinList;

        private Panel pnlGraphicView;

        /// <summary>
        /// Hosts padSettingGraphic inside this WinForms form; it fills pnlGraphicView.
        /// </summary>
        System.Windows.Forms.Integration.ElementHost elementHost1;

        /// <summary>
        /// Graphic pad view whose SelectedPads collection is the second side of the selection kept
        /// in step by UpdateSelection.
        /// </summary>
        RaldarenPadSettingGraphicView padSettingGraphic;

        private Panel pnlAdcRoundRobinSettings;
        private GroupBox groupBox1;
        private CheckBox cbAdcEnableAveraging;
        private Panel panelDgv;
        private Panel panel11;
        /// <summary>
        /// The view selector whose Text picks columns, rows, cell formatting and refresh rules
        /// across the whole form.
        /// </summary>
        private RaldarenComboBox cbPinFilter;
        private Label label1;
        private Label label3;
        private TableLayoutPanel tableLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanel2;
        private FlowLayoutPanel flowLayoutPanel3;
        private RaldarenPictureBox pbView;
        private LinkLabel linkView;
    }
}
