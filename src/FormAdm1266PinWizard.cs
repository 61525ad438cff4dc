using System;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Dockable wizard that builds the system rails from the devices' supply pins: naming a pin's
    /// rail makes a rail monitored by that pin, and its control pin and margin DAC are picked on
    /// the same row. The rail view beside it shows the rails as they are made.
    /// </summary>
    public partial class FormAdm1266PinWizard : DockContent
    {
        private bool m_loading;

        public FormAdm1266PinWizard()
        {
            InitializeComponent();
            HideOnClose = true;

            railView.RailView = RaldarenRailControl.RaldarenRailView.SetupView;
            railView.EnableContextMenu = false;
            railView.IsReadonly = true;

            dgv.ColumnHeadersHeight = (int)(40 * ClassStatic.DpiScaler);
            dgv.MultiSelect = false;

            clmPin = new DataGridViewTextBoxColumn();
            clmPin.ReadOnly = true;
            clmPin.HeaderText = ClassObjectProperty.SUPPLYRAIL_MONITOR_PAD.DisplayName;
            dgv.Columns.Add(clmPin);

            clmRailName = new DataGridViewTextBoxColumn();
            clmRailName.HeaderText = ClassObjectProperty.SUPPLYRAIL_NAME.DisplayName;
            dgv.Columns.Add(clmRailName);

            clmEnablePad = new DataGridViewComboBoxColumn();
            clmEnablePad.HeaderText = ClassObjectProperty.SUPPLYRAIL_ENABLE_PAD.DisplayName;
            clmEnablePad.FlatStyle = FlatStyle.Flat;
            dgv.Columns.Add(clmEnablePad);

            clmDacPad = new DataGridViewComboBoxColumn();
            clmDacPad.HeaderText = ClassObjectProperty.SUPPLYRAIL_MARGIN_DAC_PAD.DisplayName;
            clmDacPad.FlatStyle = FlatStyle.Flat;
            dgv.Columns.Add(clmDacPad);

            // The choices take effect when picked (the other cells are text).
            dgv.CommitNonTextEdits();
            dgv.CellValueChanged += dgv_CellValueChanged;

            ClassStatic.DbWrapper.projectOpened += LoadPins;
            ClassStatic.DbWrapper.projectClosing += () => { dgv.Rows.Clear(); };
            ClassStatic.DbWrapper.deviceAdded += (devRow) => { LoadPins(); };
            ClassStatic.DbWrapper.deviceDeleted += LoadPins;
            // Rails may have changed in another panel meanwhile.
            VisibleChanged += (s, e) =>
            {
                if (Visible)
                {
                    LoadPins();
                }
            };
        }

        private DataGridViewTextBoxColumn clmPin;
        private DataGridViewTextBoxColumn clmRailName;
        private DataGridViewComboBoxColumn clmEnablePad;
        private DataGridViewComboBoxColumn clmDacPad;

        /// <summary>
        /// One row per supply pin, with the rail it monitors, if any.
        /// </summary>
        private void LoadPins()
        {
            m_loading = true;
            dgv.Rows.Clear();
            DataSetPrj prj = ClassStatic.DbWrapper.DsPrj;
            if (prj != null)
            {
                // The empty choice is the NONE pad.
                clmEnablePad.DataSource = prj.Pad.Where(p => p.IsPdoPad).Select(p => p.USERNAME).ToArray();
                clmDacPad.DataSource = FormAdm1266MarginingSettings.GetMarginDacPads(prj).Select(p => p.USERNAME).ToArray();

                foreach (DataSetPrj.PadRow pad in prj.Pad.Where(p => p.IsDeviceSupplyPad))
                {
                    DataSetPrj.SupplyRailRow rail = GetPadRail(pad);
                    int index = rail == null
                        ? dgv.Rows.Add(pad.USERNAME, string.Empty, string.Empty, string.Empty)
                        : dgv.Rows.Add(pad.USERNAME, rail.NAME, rail.ENABLE_PAD, rail.MARGIN_DAC_PAD);
                    dgv.Rows[index].Tag = pad;
                    // A pin's control and DAC belong to its rail, so they wait for a rail name.
                    dgv.Rows[index].Cells[clmEnablePad.Index].ReadOnly = rail == null;
                    dgv.Rows[index].Cells[clmDacPad.Index].ReadOnly = rail == null;
                }
            }
            m_loading = false;
        }

        private void dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_loading || e.RowIndex < 0)
            {
                return;
            }

            DataSetPrj.PadRow pad = (DataSetPrj.PadRow)dgv.Rows[e.RowIndex].Tag;
            string value = ((dgv[e.ColumnIndex, e.RowIndex].Value as string) ?? string.Empty).Trim();
            try
            {
                if (e.ColumnIndex == clmRailName.Index)
                {
                    SetPadRail(ClassStatic.DbWrapper.DsPrj, pad, value);
                }
                else
                {
                    DataSetPrj.SupplyRailRow rail = GetPadRail(pad);
                    if (e.ColumnIndex == clmEnablePad.Index)
                    {
                        rail.ENABLE_PAD = value;
                    }
                    else if (e.ColumnIndex == clmDacPad.Index)
                    {
                        rail.MARGIN_DAC_PAD = value;
                    }
                }
            }
            catch (Exception ex)
            {
                // For example a rail name another rail has.
                ClassStatic.ShowException(ex);
            }
            // The rows are rebuilt after the grid has finished with the edit.
            BeginInvoke((Action)LoadPins);
        }

        /// <summary>
        /// The rail the supply pad monitors, or null.
        /// </summary>
        public static DataSetPrj.SupplyRailRow GetPadRail(DataSetPrj.PadRow monitorPad)
        {
            return ClassStatic.GetValidRows(monitorPad.GetSupplyRailRowsByMONITOR_PAD()).FirstOrDefault();
        }

        /// <summary>
        /// Names the supply pad's rail: a new top rail monitored by the pad when it has none, or
        /// its rail renamed. An empty name deletes its rail.
        /// </summary>
        public static DataSetPrj.SupplyRailRow SetPadRail(DataSetPrj prj, DataSetPrj.PadRow monitorPad, string railName)
        {
            DataSetPrj.SupplyRailRow rail = GetPadRail(monitorPad);
            if (railName == string.Empty)
            {
                if (rail != null)
                {
                    rail.Delete();
                }
                return null;
            }

            if (rail == null)
            {
                rail = prj.SupplyRail.NewRailRow();
                rail.NAME = railName;
                rail.PadRowByMONITOR_PAD = monitorPad;
                prj.SupplyRail.AddSupplyRailRow(rail);
            }
            else
            {
                rail.NAME = railName;
            }
            return rail;
        }
    }
}
