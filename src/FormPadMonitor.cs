using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Pin Status: the measured voltage of every ADC input pad, drawn as one wave per pad in the
    /// pad's colour and listed beside the waves. A sample is added on each pad status update.
    /// </summary>
    public partial class FormPadMonitor : DockContent
    {
        /// <summary>
        /// The waves are drawn in millivolts, from 0 to this value.
        /// </summary>
        private const int MaxMillivolts = 16000;

        /// <summary>
        /// The monitored pads and the wave handle of each.
        /// </summary>
        private readonly Dictionary<DataSetPrj.PadRow, int> m_waves = new Dictionary<DataSetPrj.PadRow, int>();

        public FormPadMonitor()
        {
            InitializeComponent();
            HideOnClose = true;

            waveGraph.Minimum = 0;
            waveGraph.Maximum = MaxMillivolts;
            // A scale label every fourth grid line.
            waveGraph.ScaleStep = 4;
            waveGraph.FormatScale += (millivolts) => (millivolts / 1000.0).ToString("0.0") + "V";

            dgvPads.ColumnHeadersHeight = (int)(40 * ClassStatic.DpiScaler);
            dgvPads.CellFormatting += dgvPads_CellFormatting;

            btnRead.Enabled = ClassDongle.IsOnlineMode;
            ClassDongle.OnlineModeChanged += (isOnline) => { btnRead.Enabled = isOnline; };
            btnRead.Click += btnRead_Click;

            // Unchecking stops a continuous read; checking only chooses how the next read runs.
            // FormPadSettings mirrors its ADC continuous setting into this box.
            cbContinueRead.CheckedChanged += (s, e) =>
            {
                if (!cbContinueRead.Checked)
                {
                    ClassStatic.DbWrapper.StopPadStatusUpdate();
                }
            };

            ClassStatic.DbWrapper.padStatusUpdating += (continous) =>
            {
                if (continous)
                {
                    btnRead.Text = "Stop";
                }
            };
            ClassStatic.DbWrapper.padStatusUpdateStopped += () => { btnRead.Text = "Read"; };
            ClassStatic.DbWrapper.padStatusUpdated += DbWrapper_padStatusUpdated;

            ClassStatic.DbWrapper.projectOpened += () => { RebuildWaves(); };
            ClassStatic.DbWrapper.projectClosing += () => { ClearWaves(); };
            ClassStatic.DbWrapper.deviceAdded += (devRow) => { RebuildWaves(); };
            ClassStatic.DbWrapper.deviceDeleted += () => { RebuildWaves(); };
        }

        private void ClearWaves()
        {
            foreach (int handle in m_waves.Values)
            {
                waveGraph.DeleteWave(handle);
            }
            m_waves.Clear();
            dgvPads.Rows.Clear();
            waveGraph.UpdateWaves();
        }

        private void RebuildWaves()
        {
            ClearWaves();
            foreach (DataSetPrj.PadRow padRow in ClassStatic.GetValidRows(ClassStatic.DbWrapper.DsPrj.Pad).Where(p => p.IsDeviceAdcInputPad))
            {
                DataSetPrj.PadRow pad = padRow;
                // The colour is read at each paint, so a changed pad colour shows at once.
                m_waves.Add(pad, waveGraph.NewWave(ValueExpression.Create(() => Color.FromArgb(pad.COLOR))));
                dgvPads.Rows[dgvPads.Rows.Add()].Tag = pad;
            }
        }

        private void DbWrapper_padStatusUpdated()
        {
            foreach (KeyValuePair<DataSetPrj.PadRow, int> wave in m_waves)
            {
                waveGraph.SetWaveValue(wave.Value, (int)(wave.Key.GetAdcVoltage() * 1000));
            }
            waveGraph.UpdateWaves();
            dgvPads.Invalidate();
        }

        /// <summary>
        /// The pad list is unbound: the name cell shows the pad's user name on its wave colour, the
        /// voltage cell its last measured voltage.
        /// </summary>
        private void dgvPads_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataSetPrj.PadRow padRow = dgvPads.Rows[e.RowIndex].Tag as DataSetPrj.PadRow;
            if (padRow == null || !ClassStatic.IsActive(padRow))
            {
                return;
            }
            if (e.ColumnIndex == clmPad.Index)
            {
                e.Value = padRow.USERNAME;
                e.CellStyle.BackColor = Color.FromArgb(padRow.COLOR);
                e.CellStyle.SelectionBackColor = e.CellStyle.BackColor;
            }
            else if (e.ColumnIndex == clmVoltage.Index)
            {
                e.Value = padRow.GetAdcVoltage().ToTruncatedString(3) + "V";
            }
            e.FormattingApplied = true;
        }

        /// <summary>
        /// Stops a running continuous read; otherwise reads continuously or once, as the check box
        /// says.
        /// </summary>
        private void btnRead_Click(object sender, EventArgs e)
        {
            ClassStatic.RunWithMessages("Failed to read back status", () =>
            {
                if (ClassStatic.DbWrapper.IsUpdatingStatus)
                {
                    ClassStatic.DbWrapper.StopPadStatusUpdate();
                }
                else if (ClassStatic.DbWrapper.DsPrj != null)
                {
                    if (cbContinueRead.Checked)
                    {
                        ClassStatic.DbWrapper.ReadPadStatusContinously();
                    }
                    else
                    {
                        ClassStatic.DbWrapper.ReadPadStatusForOneTime();
                    }
                }
            });
        }
    }
}
