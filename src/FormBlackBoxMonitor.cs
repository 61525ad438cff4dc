using System;
using System.Data;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// BlackBox (ADM1260): the project's black box records, and the pad status of the selected
    /// record. Read and Erase work on the online devices; Export writes the records report and
    /// Import loads records saved in a data file.
    /// </summary>
    public partial class FormBlackBoxMonitor : DockContent
    {
        /// <summary>
        /// The selected record's pad status rows with their pad names, the columns the pad status
        /// grid binds to.
        /// </summary>
        private readonly DataTable m_padStatus = new DataTable();

        public FormBlackBoxMonitor()
        {
            InitializeComponent();
            HideOnClose = true;

            dgvRecords.AutoGenerateColumns = false;
            dgvRecords.ColumnHeadersHeight = (int)(40 * ClassStatic.DpiScaler);
            dgvRecords.MultiSelect = false;
            AddRecordColumn("Device", "DEVICE_ID");
            AddRecordColumn(ClassObjectProperty.BlackBox_RecordId.DisplayName, ClassObjectProperty.BlackBox_RecordId.Name);
            AddRecordColumn(ClassObjectProperty.BlackBox_TimeStamp.DisplayName, ClassObjectProperty.BlackBox_TimeStamp.Name);
            AddRecordColumn(ClassObjectProperty.BlackBox_RecordStatus.DisplayName, ClassObjectProperty.BlackBox_RecordStatus.Name);
            dgvRecords.CellFormatting += dgvRecords_CellFormatting;
            dgvRecords.SelectionChanged += (s, e) => { ShowPadStatus(); };

            m_padStatus.Columns.Add(ClassObjectProperty.PAD_USERNAME.Name, typeof(string));
            m_padStatus.Columns.Add(ClassObjectProperty.PAD_HWNAME.Name, typeof(string));
            m_padStatus.Columns.Add(ClassObjectProperty.BlackBoxPadStatus_FaultStatus.Name, typeof(int));
            m_padStatus.Columns.Add(ClassObjectProperty.BlackBoxPadStatus_WarningStatus.Name, typeof(int));
            m_padStatus.Columns.Add(ClassObjectProperty.BlackBoxPadStatus_LimitWarningStatus.Name, typeof(int));
            m_padStatus.Columns.Add(ClassObjectProperty.BlackBoxPadStatus_InputStatus.Name, typeof(int));
            dgvPadStatus.AutoGenerateColumns = false;
            dgvPadStatus.ColumnHeadersHeight = (int)(40 * ClassStatic.DpiScaler);
            dgvPadStatus.DataSource = m_padStatus;

            ClassStatic.DbWrapper.projectOpened += () =>
            {
                dgvRecords.DataSource = new DataView(ClassStatic.DbWrapper.DsPrj.BlackBox, string.Empty,
                    ClassObjectProperty.BlackBox_RecordId.Name + ", DEVICE_ID", DataViewRowState.CurrentRows);
                ShowPadStatus();
            };
            // The grids are unbound before the project data goes away.
            ClassStatic.DbWrapper.projectClosing += () =>
            {
                dgvRecords.DataSource = null;
                m_padStatus.Clear();
            };

            btnRead.Enabled = btnErase.Enabled = ClassDongle.IsOnlineMode;
            ClassDongle.OnlineModeChanged += (isOnline) => { btnRead.Enabled = btnErase.Enabled = isOnline; };

            btnRead.Click += (s, e) => { RunRecordsJob(ClassStatic.DbWrapper.ReadBlackboxRecords, "Failed to read blackbox records"); };
            btnErase.Click += (s, e) => { RunRecordsJob(ClassStatic.DbWrapper.EraseBlackboxRecords, "Failed to erase blackbox records"); };
            btnExport.Click += (s, e) => { RunRecordsJob(ClassStatic.DbWrapper.ExportBlackboxRecords, "Failed to export blackbox records"); };
            btnImport.Click += (s, e) => { RunRecordsJob(ClassStatic.DbWrapper.ImportBlackboxRecords, "Failed to import blackbox records"); };
        }

        /// <summary>
        /// A record column bound to a BlackBox column.
        /// </summary>
        protected void AddRecordColumn(string headerText, string dataPropertyName)
        {
            dgvRecords.AddBoundColumn<DataGridViewTextBoxColumn>(headerText, dataPropertyName, true).ReadOnly = true;
        }

        /// <summary>
        /// The pad status grid is refilled after the job, because a record row is added (and
        /// selected) before its pad status rows.
        /// </summary>
        private void RunRecordsJob(Action job, string failure)
        {
            ClassStatic.RunWithMessages(failure, () =>
            {
                job();
                ShowPadStatus();
            });
        }

        private void ShowPadStatus()
        {
            m_padStatus.Clear();
            DataSetPrj.BlackBoxRow bbRow = dgvRecords.CurrentBoundRow<DataSetPrj.BlackBoxRow>();
            if (bbRow == null || !ClassStatic.IsActive(bbRow))
            {
                return;
            }
            foreach (DataSetPrj.BlackBoxPadStatusRow statusRow in bbRow.GetBlackBoxPadStatusRows())
            {
                m_padStatus.Rows.Add(statusRow.PadRow.USERNAME, statusRow.PadRow.HWNAME, statusRow.FaultStatus,
                    statusRow.WarningStatus, statusRow.LimitWarningStatus, statusRow.DigitalInStatus);
            }
        }

        /// <summary>
        /// The device is shown by model and address, the status by name.
        /// </summary>
        private void dgvRecords_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.Value == null || e.Value == DBNull.Value)
            {
                return;
            }
            string columnName = dgvRecords.Columns[e.ColumnIndex].Name;
            if (columnName == "DEVICE_ID")
            {
                DataSetPrj.DeviceRow devRow = ClassStatic.DbWrapper.DsPrj.Device.FindByID((int)e.Value);
                if (devRow != null)
                {
                    e.Value = devRow.DisplayText;
                    e.FormattingApplied = true;
                }
            }
            else if (columnName == ClassObjectProperty.BlackBox_RecordStatus.Name)
            {
                e.Value = ((BlackBoxRecordStatus)(int)e.Value).ToDisplayString();
                e.FormattingApplied = true;
            }
        }
    }
}
