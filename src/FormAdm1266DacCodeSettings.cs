using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Dockable panel for open-loop margining: the DAC codes of the margin DACs, one table row per
    /// DAC. Online, an edited row is written to its device at once, and the codes can be read back
    /// from the devices.
    /// </summary>
    public partial class FormAdm1266DacCodeSettings : DockContent
    {
        public FormAdm1266DacCodeSettings()
        {
            InitializeComponent();
            HideOnClose = true;

            dgv.AutoGenerateColumns = false;
            dgv.ColumnHeadersHeight = (int)(40 * ClassStatic.DpiScaler);
            dgv.MultiSelect = false;

            clmDac = dgv.AddBoundColumn<DataGridViewComboBoxColumn>("DAC", "PadId");
            clmDac.ReadOnly = true;
            clmDac.ValueMember = "ID";
            clmDac.DisplayMember = "USERNAME";
            clmDac.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;

            dgv.AddBoundColumn<DataGridViewCheckBoxColumn>("Enable", "Enable");
            dgv.AddBoundColumn<DataGridViewTextBoxColumn>("Range", "Range");

            // The code index is 1-based, 1 to 16.
            DataGridViewComboBoxColumn indexColumn = dgv.AddBoundColumn<DataGridViewComboBoxColumn>("Selected Code", "SelectedCodeIndex");
            indexColumn.FlatStyle = FlatStyle.Flat;
            indexColumn.ValueType = typeof(int);
            for (int i = 1; i <= 16; i++)
            {
                indexColumn.Items.Add(i);
            }

            for (int i = 1; i <= 16; i++)
            {
                dgv.AddBoundColumn<DataGridViewTextBoxColumn>("Code " + i, "Code" + i);
            }

            dgv.CommitNonTextEdits();

            llAdd.LinkClicked += (s, e) =>
            {
                DataSetPrj.PadRow dacPad = cbDacPad.SelectedItem as DataSetPrj.PadRow;
                if (dacPad != null)
                {
                    AddDacCode(ClassStatic.DbWrapper.DsPrj, dacPad);
                    UpdateDacPadChoices();
                }
            };
            llRemove.LinkClicked += (s, e) =>
            {
                DataSetPrj.Adm1266DacCodeRow row = dgv.CurrentBoundRow<DataSetPrj.Adm1266DacCodeRow>();
                if (row != null)
                {
                    RemoveDacCode(row);
                    UpdateDacPadChoices();
                }
            };
            llRead.LinkClicked += (s, e) =>
            {
                ClassStatic.RunWithMessages(null, () =>
                {
                    foreach (DataSetPrj.Adm1266DacCodeRow row in ClassStatic.GetValidRows(ClassStatic.DbWrapper.DsPrj.Adm1266DacCode))
                    {
                        ClassAdmChip.Read1266DacCode(row);
                    }
                });
            };
            llRead.Enabled = ClassDongle.IsOnlineMode;
            ClassDongle.OnlineModeChanged += (isOnline) => { llRead.Enabled = isOnline; };

            ClassStatic.DbWrapper.projectOpened += () =>
            {
                ClassStatic.DbWrapper.DsPrj.Adm1266DacCode.Adm1266DacCodeRowChanged += DacCode_RowChanged;
                Bind();
            };
            ClassStatic.DbWrapper.projectClosing += () =>
            {
                ClassStatic.DbWrapper.DsPrj.Adm1266DacCode.Adm1266DacCodeRowChanged -= DacCode_RowChanged;
                Unbind();
            };
            ClassStatic.DbWrapper.deviceDeleting += Unbind;
            ClassStatic.DbWrapper.deviceDeleted += Bind;
            ClassStatic.DbWrapper.deviceAdded += (devRow) => { Bind(); };
        }

        private DataGridViewComboBoxColumn clmDac;

        private void Bind()
        {
            DataSetPrj prj = ClassStatic.DbWrapper.DsPrj;
            clmDac.DataSource = prj.Pad.Where(p => p.IsDeviceDacPad).ToArray();
            dgv.DataSource = new DataView(prj.Adm1266DacCode, string.Empty, "DAC_NUM", DataViewRowState.CurrentRows);
            UpdateDacPadChoices();
        }

        private void Unbind()
        {
            dgv.DataSource = null;
            cbDacPad.DataSource = null;
        }

        /// <summary>
        /// The DAC pads that have no codes yet.
        /// </summary>
        private void UpdateDacPadChoices()
        {
            DataSetPrj prj = ClassStatic.DbWrapper.DsPrj;
            var used = ClassStatic.GetValidRows(prj.Adm1266DacCode).Select(r => r.PadId).ToArray();
            cbDacPad.DataSource = prj.Pad.Where(p => p.IsDeviceDacPad && !used.Contains(p.ID)).ToArray();
            cbDacPad.DisplayMember = "USERNAME";
        }

        /// <summary>
        /// Codes edited online go to the device at once; codes just read from it do not go back.
        /// </summary>
        private void DacCode_RowChanged(object sender, DataSetPrj.Adm1266DacCodeRowChangeEvent e)
        {
            if (ClassDongle.IsOnlineMode && !e.Row.IsLoadingValueFromHw
                && (e.Action == DataRowAction.Change || e.Action == DataRowAction.Add))
            {
                ClassAdmChip.Write1266DacCode(e.Row);
            }
        }

        /// <summary>
        /// Gives the DAC pad its codes, all 0 and disabled with code 1 selected; the hex file
        /// carries the codes of the device's DAC pads that have them. The row carries the pad's
        /// DAC number, by which the table is sorted.
        /// </summary>
        public static DataSetPrj.Adm1266DacCodeRow AddDacCode(DataSetPrj prj, DataSetPrj.PadRow dacPad)
        {
            DataSetPrj.Adm1266DacCodeRow row = prj.Adm1266DacCode.NewAdm1266DacCodeRow();
            row.PadRow = dacPad;
            row.DAC_NUM = dacPad.GetDacIndex();
            row.SelectedCodeIndex = 1;
            prj.Adm1266DacCode.AddAdm1266DacCodeRow(row);
            return row;
        }

        /// <summary>
        /// Drops the DAC pad's codes.
        /// </summary>
        public static void RemoveDacCode(DataSetPrj.Adm1266DacCodeRow row)
        {
            row.Delete();
        }
    }
}
