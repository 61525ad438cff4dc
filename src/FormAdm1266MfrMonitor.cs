using System.Data;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// MFR Status: the STATUS_MFR and STATUS2_MFR bits of every device, one row per bit and one
    /// column per device, as the pad status reads store them in the bit field settings.
    /// </summary>
    public partial class FormAdm1266MfrMonitor : DockContent
    {
        private static readonly string[] MfrBitFields = new string[]
        {
            ClassAdmChip.Adm1266_MfrSiliconCompatibleFaultBfName,
            ClassAdmChip.Adm1266_MfrPartCompatibleFaultBfName,
            ClassAdmChip.Adm1266_MfrPartLockedBfName,
            ClassAdmChip.Adm1266_MfrTestModeEnableBfName,
            ClassAdmChip.Adm1266_MfrRunningBackupProjectBfName,
            ClassAdmChip.Adm1266_MfrABSyncFaultBfName,
            ClassAdmChip.Adm1266_MfrAvddUvloFaultBfName,
            ClassAdmChip.Adm1266_MfrMainMiniIapCrcFaultBfName,
            ClassAdmChip.Adm1266_MfrBkupMiniIapCrcFaultBfName,
            ClassAdmChip.Adm1266_MfrMainIapCrcFaultBfName,
            ClassAdmChip.Adm1266_MfrBkupIapCrcFaultBfName,
            ClassAdmChip.Adm1266_MfrMainABConfigCrcFaultBfName,
            ClassAdmChip.Adm1266_MfrBkupABConfigCrcFaultBfName,
            ClassAdmChip.Adm1266_MfrMainFirmwareCrcFaultBfName,
            ClassAdmChip.Adm1266_MfrBkupFirmwareCrcFaultBfName,
            ClassAdmChip.Adm1266_MfrMainPwdCorruptedBfName,
            ClassAdmChip.Adm1266_MfrBkupPwdCorruptedBfName,
            ClassAdmChip.Adm1266_MfrMainProjectCrcFaultBfName,
            ClassAdmChip.Adm1266_MfrBkupProjectCrcFaultBfName,
        };

        public FormAdm1266MfrMonitor()
        {
            InitializeComponent();
            HideOnClose = true;

            dgv.ColumnHeadersHeight = (int)(40 * ClassStatic.DpiScaler);
            // The bit field name, without its register path, names the row.
            foreach (string bitField in MfrBitFields)
            {
                dgv.Rows[dgv.Rows.Add(ClassStatic.GetBitFieldShortName(bitField))].Tag = bitField;
            }
            dgv.CellFormatting += dgv_CellFormatting;

            ClassStatic.DbWrapper.projectOpened += () => { RebuildDeviceColumns(); };
            ClassStatic.DbWrapper.projectClosing += () => { ClearDeviceColumns(); };
            ClassStatic.DbWrapper.deviceAdded += (devRow) => { RebuildDeviceColumns(); };
            ClassStatic.DbWrapper.deviceDeleted += () => { RebuildDeviceColumns(); };
            ClassStatic.DbWrapper.padStatusUpdated += () => { dgv.Invalidate(); };
        }

        private void ClearDeviceColumns()
        {
            while (dgv.Columns.Count > 1)
            {
                dgv.Columns.RemoveAt(1);
            }
        }

        private void RebuildDeviceColumns()
        {
            ClearDeviceColumns();
            foreach (DataSetPrj.DeviceRow devRow in ClassStatic.GetValidRows(ClassStatic.DbWrapper.DsPrj.Device))
            {
                DataGridViewColumn column = new DataGridViewTextBoxColumn();
                column.HeaderText = devRow.DisplayText;
                column.Tag = devRow;
                dgv.Columns.Add(column);
            }
        }

        /// <summary>
        /// A device cell shows the stored bit value; empty when the device has no such bit field.
        /// </summary>
        private void dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataSetPrj.DeviceRow devRow = dgv.Columns[e.ColumnIndex].Tag as DataSetPrj.DeviceRow;
            if (e.RowIndex < 0 || devRow == null || !ClassStatic.IsActive(devRow))
            {
                return;
            }
            DataSetPrj.BitFieldSettingRow bfSettingRow = ClassStatic.DbWrapper.DsPrj.BitFieldSetting[devRow.ID, (string)dgv.Rows[e.RowIndex].Tag];
            e.Value = bfSettingRow == null ? string.Empty : bfSettingRow.VALUE;
            e.FormattingApplied = true;
        }
    }
}
