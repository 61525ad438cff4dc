using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Build Sequence (ADM1260): the states of the virtual sequence with their sequence, timeout
    /// and monitor settings, and for the selected state its exits, monitor conditions and outputs.
    /// </summary>
    public partial class FormAdm1260Sequence : DockContent
    {
        /// <summary>
        /// The per-device sequence tables of the last ADM1260 sequence compile (null when it did
        /// not compile or none ran for the open project), one per device in Device order; their
        /// rows get their PhyStateIndex when the hex data is made. The black-box records name
        /// their states from them.
        /// </summary>
        public List<DataSetPrj.DeviceSequenceDataTable> devSeqTables;

        public FormAdm1260Sequence()
        {
            InitializeComponent();
            HideOnClose = true;

            pnlHeader.BackColor = ClassStatic.MENU_BG_COLOR;

            foreach (DataGridView dgv in new DataGridView[] { dgvStates, dgvMonitor, dgvOutputs })
            {
                ClassStatic.ApplyUnifiedStyle(dgv);
                dgv.ColumnHeadersHeight = (int)(40.0 * ClassStatic.DpiScaler);
                dgv.AutoGenerateColumns = false;
                // Values the lists do not hold (a pad renamed since) are shown empty.
                dgv.DataError += (s, e) => { e.ThrowException = false; };
            }

            AddTextColumn(dgvStates, ClassObjectProperty.VS_NAME, false);
            AddCheckBoxColumn(dgvStates, ClassObjectProperty.VS_BBWRITE_ENABLE);
            AddCheckBoxColumn(dgvStates, ClassObjectProperty.VS_ADCRR_ENABLE);
            AddCheckBoxColumn(dgvStates, ClassObjectProperty.VS_SEQ_ENABLE);
            dgvStates.AddBoundColumn<DataGridViewComboBoxColumn>(ClassObjectProperty.VS_SEQ_COND.DisplayName, ClassObjectProperty.VS_SEQ_COND.Name, true).FlatStyle = FlatStyle.Flat;
            AddOptionsColumn(dgvStates, ClassObjectProperty.VS_SEQ_VALUE, ClassAdmChip.Adm1260_SeqSupplyOptions);
            AddOptionsColumn(dgvStates, ClassObjectProperty.VS_SEQ_DELAY, ClassAdmChip.Adm1260_SeqDelayOptions);
            AddCheckBoxColumn(dgvStates, ClassObjectProperty.VS_TO_ENABLE);
            AddOptionsColumn(dgvStates, ClassObjectProperty.VS_TO_DELAY, ClassAdmChip.Adm1260_TimeoutOptions);
            AddCheckBoxColumn(dgvStates, ClassObjectProperty.VS_MON_ENABLE);
            AddOptionsColumn(dgvStates, ClassObjectProperty.VS_ADC_WARNING, ClassAdmChip.Adm1260_AdcWarningOptions);

            AddTextColumn(dgvMonitor, ClassObjectProperty.MON_PAD_USERNAME, true);
            AddOptionsColumn(dgvMonitor, ClassObjectProperty.MON_PAD_VALUE, ClassAdmChip.Adm1260_MonSupplyOptions);
            AddTextColumn(dgvOutputs, ClassObjectProperty.PDO_PAD_USERNAME, true);
            AddOptionsColumn(dgvOutputs, ClassObjectProperty.PDO_PAD_VALUE, ClassAdmChip.Adm1260_SeqDigitalOptions);

            // A digital input's conditions read LOW and HIGH instead of OK and FAULT.
            dgvStates.DataBindingComplete += (s, e) =>
            {
                foreach (DataGridViewRow row in dgvStates.Rows)
                {
                    UpdateSeqValueCell(row);
                }
            };
            // Exits name their state, so a renamed state takes its exits along. The predefined
            // "System Fault" keeps its name.
            string nameBeforeEdit = null;
            dgvStates.CellBeginEdit += (s, e) =>
            {
                if (dgvStates.Columns[e.ColumnIndex].Name == ClassObjectProperty.VS_NAME.Name)
                {
                    var stateRow = StateRowAt(e.RowIndex);
                    e.Cancel = stateRow.IsAdm1260PredefinedState;
                    nameBeforeEdit = stateRow.IsNAMENull() ? null : stateRow.NAME;
                }
            };
            dgvStates.CellValueChanged += (s, e) =>
            {
                if (e.RowIndex >= 0 && dgvStates.Columns[e.ColumnIndex].Name == ClassObjectProperty.VS_SEQ_COND.Name)
                {
                    UpdateSeqValueCell(dgvStates.Rows[e.RowIndex]);
                }
                else if (e.RowIndex >= 0 && dgvStates.Columns[e.ColumnIndex].Name == ClassObjectProperty.VS_NAME.Name)
                {
                    var stateRow = StateRowAt(e.RowIndex);
                    ClassStatic.DbWrapper.DsPrj.VirtualState.RenameExits(nameBeforeEdit, stateRow.IsNAMENull() ? string.Empty : stateRow.NAME);
                    LoadExitOptions();
                }
            };
            dgvMonitor.DataBindingComplete += (s, e) =>
            {
                foreach (DataGridViewRow row in dgvMonitor.Rows)
                {
                    var monRow = (row.DataBoundItem as DataRowView).Row as DataSetPrj.MonitorConditionRow;
                    if (monRow.PadRow != null && !monRow.PadRow.IsDeviceSupplyPad)
                    {
                        SetOptions(row.Cells[ClassObjectProperty.MON_PAD_VALUE.Name] as DataGridViewComboBoxCell, ClassAdmChip.Adm1260_MonDigitalOptions);
                    }
                }
            };
            // Check boxes are written as soon as they are clicked.
            dgvStates.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (dgvStates.CurrentCell is DataGridViewCheckBoxCell)
                {
                    dgvStates.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            };
            dgvStates.SelectionChanged += (s, e) => LoadSelectedState();

            cbSeqExit.SelectionChangeCommitted += (s, e) => SetExit(ClassStatic.DbWrapper.DsPrj.SequenceExit, cbSeqExit);
            cbTimeoutExit.SelectionChangeCommitted += (s, e) => SetExit(ClassStatic.DbWrapper.DsPrj.TimeOutExit, cbTimeoutExit);
            cbMonitorExit.SelectionChangeCommitted += (s, e) => SetExit(ClassStatic.DbWrapper.DsPrj.MonitorExit, cbMonitorExit);

            llAddState.LinkClicked += (s, e) =>
            {
                var prj = ClassStatic.DbWrapper.DsPrj;
                if (prj == null)
                {
                    return;
                }
                int n = 1;
                while (prj.VirtualState.Any(r => !r.IsNAMENull() && r.NAME == "State " + n))
                {
                    n++;
                }
                prj.VirtualState.addState("State " + n);
                LoadExitOptions();
            };
            llRemoveState.LinkClicked += (s, e) =>
            {
                var stateRow = SelectedStateRow;
                // The predefined "System Fault" state stays.
                if (stateRow == null || stateRow.IsAdm1260PredefinedState)
                {
                    return;
                }
                ClassStatic.DbWrapper.DsPrj.VirtualState.RemoveStateRow(stateRow);
                LoadExitOptions();
            };

            ClassCompiler.BeginAdm1260SequenceCompile += (s, e) =>
            {
                // Cells still being edited are committed, so the compile reads them.
                dgvStates.EndEdit();
                dgvMonitor.EndEdit();
                dgvOutputs.EndEdit();
            };
            ClassCompiler.EndAdm1260SequenceCompile += (s, e) =>
            {
                devSeqTables = s as List<DataSetPrj.DeviceSequenceDataTable>;
            };

            ClassStatic.DbWrapper.projectOpened += LoadStates;
            ClassStatic.DbWrapper.projectRecovered += LoadStates;
            ClassStatic.DbWrapper.deviceAdded += (devRow) => LoadStates();
            ClassStatic.DbWrapper.deviceDeleted += LoadStates;
            ClassStatic.DbWrapper.projectClosing += () =>
            {
                devSeqTables = null;
                dgvStates.DataSource = null;
                dgvMonitor.DataSource = null;
                dgvOutputs.DataSource = null;
            };
        }

        private static void AddTextColumn(DataGridView dgv, ClassObjectProperty property, bool readOnly)
        {
            dgv.AddBoundColumn<DataGridViewTextBoxColumn>(property.DisplayName, property.Name, true).ReadOnly = readOnly;
        }

        private static void AddCheckBoxColumn(DataGridView dgv, ClassObjectProperty property)
        {
            dgv.AddBoundColumn<DataGridViewCheckBoxColumn>(property.DisplayName, property.Name, true);
        }

        private static void AddOptionsColumn(DataGridView dgv, ClassObjectProperty property, Dictionary<int, string> options)
        {
            DataGridViewComboBoxColumn column = dgv.AddBoundColumn<DataGridViewComboBoxColumn>(property.DisplayName, property.Name, true);
            column.FlatStyle = FlatStyle.Flat;
            column.DataSource = options.ToList();
            column.DisplayMember = "Value";
            column.ValueMember = "Key";
        }

        private static void SetOptions(DataGridViewComboBoxCell cell, Dictionary<int, string> options)
        {
            cell.DataSource = options.ToList();
            cell.DisplayMember = "Value";
            cell.ValueMember = "Key";
        }

        private void UpdateSeqValueCell(DataGridViewRow row)
        {
            var stateRow = StateRowAt(row.Index);
            if (stateRow == null)
            {
                return;
            }
            var padRow = ClassStatic.DbWrapper.DsPrj.Pad.FindByUSERNAME(stateRow.SEQ_COND);
            SetOptions(row.Cells[ClassObjectProperty.VS_SEQ_VALUE.Name] as DataGridViewComboBoxCell,
                padRow != null && padRow.IsDevicePad && !padRow.IsDeviceSupplyPad ? ClassAdmChip.Adm1260_SeqDigitalOptions : ClassAdmChip.Adm1260_SeqSupplyOptions);
        }

        private DataSetPrj.VirtualStateRow SelectedStateRow
        {
            get { return dgvStates.CurrentBoundRow<DataSetPrj.VirtualStateRow>(); }
        }

        private DataSetPrj.VirtualStateRow StateRowAt(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= dgvStates.Rows.Count)
            {
                return null;
            }
            var rowView = dgvStates.Rows[rowIndex].DataBoundItem as DataRowView;
            return rowView == null ? null : rowView.Row as DataSetPrj.VirtualStateRow;
        }

        private void LoadStates()
        {
            var prj = ClassStatic.DbWrapper.DsPrj;
            if (prj == null || !ClassAdmChip.isAdm1260Compatible(ClassStatic.DbWrapper.FirstDevType))
            {
                dgvStates.DataSource = null;
                return;
            }

            // The sequence condition is a supply or digital input pin, or SMBus Jump; empty is none.
            var seqCondOptions = new List<string>();
            seqCondOptions.Add(string.Empty);
            seqCondOptions.AddRange(prj.Pad.Where(p => p.IsDeviceSupplyPad || p.isDeviceDigitalInputPad).Select(p => p.USERNAME));
            seqCondOptions.Add(ClassAdmChip.Adm1260_SmbusJump);
            var seqCondColumn = (DataGridViewComboBoxColumn)dgvStates.Columns[ClassObjectProperty.VS_SEQ_COND.Name];
            seqCondColumn.DataSource = null;
            seqCondColumn.DataSource = seqCondOptions.ToList();

            LoadExitOptions();
            // The NONE state (an empty name) is only the empty exit choice.
            dgvStates.DataSource = new DataView(prj.VirtualState, "ISNULL(" + ClassObjectProperty.VS_NAME.Name + ", '*') <> ''", string.Empty, DataViewRowState.CurrentRows);
            LoadSelectedState();
        }

        private void LoadExitOptions()
        {
            var exitOptions = new List<string>();
            exitOptions.Add(string.Empty);
            exitOptions.AddRange(ClassStatic.DbWrapper.DsPrj.VirtualState.Where(r => !r.IsNAMENull() && r.NAME != string.Empty).Select(r => r.NAME));
            foreach (ComboBox cb in new[] { cbSeqExit, cbTimeoutExit, cbMonitorExit })
            {
                cb.Items.Clear();
                cb.Items.AddRange(exitOptions.ToArray());
            }
            LoadSelectedState();
        }

        private void LoadSelectedState()
        {
            var stateRow = SelectedStateRow;
            pnlDetails.Enabled = stateRow != null;
            if (stateRow == null)
            {
                dgvMonitor.DataSource = null;
                dgvOutputs.DataSource = null;
                return;
            }
            var prj = ClassStatic.DbWrapper.DsPrj;
            dgvMonitor.DataSource = new DataView(prj.MonitorCondition, "VS_ID = " + stateRow.ID, string.Empty, DataViewRowState.CurrentRows);
            dgvOutputs.DataSource = new DataView(prj.OutputSettings, "VS_ID = " + stateRow.ID, string.Empty, DataViewRowState.CurrentRows);
            cbSeqExit.SelectedItem = stateRow.GetExitName(prj.SequenceExit);
            cbTimeoutExit.SelectedItem = stateRow.GetExitName(prj.TimeOutExit);
            cbMonitorExit.SelectedItem = stateRow.GetExitName(prj.MonitorExit);
        }

        private void SetExit(DataTable exitTable, ComboBox cb)
        {
            var stateRow = SelectedStateRow;
            if (stateRow != null)
            {
                ClassStatic.DbWrapper.DsPrj.VirtualState.SetExit(exitTable, stateRow, (string)cb.SelectedItem ?? string.Empty);
            }
        }
    }
}
