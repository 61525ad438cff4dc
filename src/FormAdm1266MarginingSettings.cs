using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Dockable panel for closed-loop margining. The table lists the supply rails with the DAC
    /// that margins each one; the rail's monitor and DAC pad settings and its feedback resistors
    /// show in the property grid, and each ADM1266 device's margin ramp below it.
    /// </summary>
    public partial class FormAdm1266MarginingSettings : DockContent
    {
        public FormAdm1266MarginingSettings()
        {
            InitializeComponent();
            HideOnClose = true;

            pnlRailGridTop.BackColor = ClassStatic.MENU_BG_COLOR;
            pnlRampGridTop.BackColor = ClassStatic.MENU_BG_COLOR;
            ClassStatic.ApplyUnifiedStyle(pgRail, true);
            ClassStatic.ApplyUnifiedStyle(pgRamp, true);

            dgv.AutoGenerateColumns = false;
            dgv.ColumnHeadersHeight = (int)(40 * ClassStatic.DpiScaler);
            dgv.MultiSelect = false;

            dgv.AddBoundColumn<DataGridViewTextBoxColumn>(ClassObjectProperty.SUPPLYRAIL_NAME.DisplayName, ClassObjectProperty.SUPPLYRAIL_NAME.Name).ReadOnly = true;
            dgv.AddBoundColumn<DataGridViewTextBoxColumn>(ClassObjectProperty.SUPPLYRAIL_MONITOR_PAD.DisplayName, ClassObjectProperty.SUPPLYRAIL_MONITOR_PAD.Name).ReadOnly = true;

            clmDacPad = dgv.AddBoundColumn<DataGridViewComboBoxColumn>(ClassObjectProperty.SUPPLYRAIL_MARGIN_DAC_PAD.DisplayName, ClassObjectProperty.SUPPLYRAIL_MARGIN_DAC_PAD.Name);
            clmDacPad.ValueMember = "USERNAME";
            clmDacPad.DisplayMember = "USERNAME";
            clmDacPad.FlatStyle = FlatStyle.Flat;

            // A margin DAC chosen in the table shows its settings at once (the text columns are
            // read-only).
            dgv.CommitNonTextEdits();
            dgv.CellValueChanged += (s, e) => { BindRailPropertyGrid(); };
            dgv.SelectionChanged += (s, e) => { BindRailPropertyGrid(); };

            ClassStatic.DbWrapper.projectOpened += Bind;
            ClassStatic.DbWrapper.projectClosing += Unbind;
            ClassStatic.DbWrapper.deviceDeleting += Unbind;
            ClassStatic.DbWrapper.deviceDeleted += Bind;
            ClassStatic.DbWrapper.deviceAdded += (devRow) => { Bind(); };
        }

        private DataGridViewComboBoxColumn clmDacPad;

        private void Bind()
        {
            DataSetPrj prj = ClassStatic.DbWrapper.DsPrj;
            clmDacPad.DataSource = GetMarginDacPads(prj);
            dgv.DataSource = new DataView(prj.SupplyRail, "IsSignal = false AND NAME <> ''", "DISPLAY_ORDER", DataViewRowState.CurrentRows);
            pgRamp.SelectedObject = CreateMarginRampProperties(prj);
            pgRamp.ExpandAllGridItems();
            BindRailPropertyGrid();
        }

        private void Unbind()
        {
            dgv.DataSource = null;
            pgRail.SelectedObject = null;
            pgRamp.SelectedObject = null;
        }

        private void BindRailPropertyGrid()
        {
            DataSetPrj.SupplyRailRow railRow = dgv.CurrentBoundRow<DataSetPrj.SupplyRailRow>();
            if (railRow == null)
            {
                pgRail.SelectedObject = null;
                return;
            }

            ClassStatic.AddRailsProperties(pgRail, new List<DataSetPrj.SupplyRailRow> { railRow });
            pgRail.ExpandAllGridItems();
        }

        /// <summary>
        /// The choices for a rail's margin DAC: none (the NONE pad) and every DAC pad of the
        /// project's devices.
        /// </summary>
        public static DataSetPrj.PadRow[] GetMarginDacPads(DataSetPrj prj)
        {
            return prj.Pad.Where(p => p.IsEmptyPad || p.IsDeviceDacPad).ToArray();
        }

        /// <summary>
        /// The margin ramp step and interval of every ADM1266 device, each device under its own
        /// category.
        /// </summary>
        public static ClassCustom CreateMarginRampProperties(DataSetPrj prj)
        {
            return ClassStatic.CreateAdm1266DeviceProperties(prj, ClassAdmChip.Adm1266_MarginRampStepBfName, ClassAdmChip.Adm1266_MarginRampIntervalBfName);
        }
    }
}
