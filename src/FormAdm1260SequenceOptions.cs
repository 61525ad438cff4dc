using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// The ADM1260 Sequence Wizard: the sequence delay, timeout and monitoring the generated
    /// states use, and Generate, which replaces the states with ones that power the supply rails
    /// up in order.
    /// </summary>
    public partial class FormAdm1260SequenceOptions : DockContent
    {
        public FormAdm1260SequenceOptions()
        {
            InitializeComponent();
            HideOnClose = true;

            pnlHeader.BackColor = ClassStatic.MENU_BG_COLOR;

            FillOptions(cbSeqDelay, ClassAdmChip.Adm1260_SeqDelayOptions, 0x9);
            FillOptions(cbTimeout, ClassAdmChip.Adm1260_TimeoutOptions, 0xD);
            chkTimeout.CheckedChanged += (s, e) => { cbTimeout.Enabled = chkTimeout.Checked; };

            llGenerate.LinkClicked += (s, e) => Generate();
        }

        private static void FillOptions(ComboBox cb, Dictionary<int, string> options, int selectedKey)
        {
            cb.DisplayMember = "Value";
            cb.Items.AddRange(options.Cast<object>().ToArray());
            cb.SelectedItem = options.First(o => o.Key == selectedKey);
        }

        private static int SelectedKey(ComboBox cb)
        {
            return ((KeyValuePair<int, string>)cb.SelectedItem).Key;
        }

        private void Generate()
        {
            try
            {
                var prj = ClassStatic.DbWrapper.DsPrj;
                if (prj == null)
                {
                    return;
                }
                if (AppMessage.Raise(AppMessageType.InstantYesNo, "The states other than \"" + ClassAdmChip.Adm1260_SystemFault + "\" will be replaced by the generated ones. Continue?") != AppMessageResult.Yes)      //LNG
                {
                    return;
                }
                if (GenerateStates(prj, SelectedKey(cbSeqDelay), chkTimeout.Checked, SelectedKey(cbTimeout), chkMonitor.Checked))
                {
                    ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1260Sequence, DockState.Document);
                }
            }
            catch (Exception ex)
            {
                ClassStatic.ShowException(ex);
            }
        }

        /// <summary>
        /// Replaces the states other than "System Fault" (and the empty NONE choice) with states
        /// that power up the supply rails (not the signals) that have a control pin and a monitor
        /// pin, one after another in their display order:
        /// <list type="bullet">
        /// <item>"Power Up [rail]" turns the control pins of the rail and the rails before it on
        /// (after their polarity) and goes on, once the rail's monitor pin is OK for the sequence
        /// delay (a key of Adm1260_SeqDelayOptions), to the next state, after the last rail to
        /// "Power Good". With the timeout it goes to "System Fault" when that does not happen
        /// within timeoutDelay (a key of Adm1260_TimeoutOptions); with monitoring a fault on a
        /// rail already up sends it to "System Fault".</item>
        /// <item>"Power Good" keeps the rails on and, with monitoring, watches them all.</item>
        /// </list>
        /// "System Fault" turns the rails off. Returns false, with an error raised, when there is
        /// no such rail.
        /// </summary>
        public static bool GenerateStates(DataSetPrj prj, int seqDelay, bool timeoutEnable, int timeoutDelay, bool monitorRails)
        {
            var rails = prj.SupplyRail.GetSequencableRails();
            if (rails.Length == 0)
            {
                return false;
            }

            foreach (var stateRow in prj.VirtualState.Where(r => r.IsNAMENull() || (r.NAME != string.Empty && !r.IsAdm1260PredefinedState)).ToArray())
            {
                prj.VirtualState.RemoveStateRow(stateRow);
            }

            var names = rails.Select(r => "Power Up " + r.NAME).Concat(new[] { "Power Good" }).ToArray();
            for (int i = 0; i <= rails.Length; i++)
            {
                var stateRow = prj.VirtualState.addState(names[i]);
                bool isPowerGood = i == rails.Length;

                SetOutputs(prj, stateRow, rails, rails.Take(i + 1));

                if (!isPowerGood)
                {
                    stateRow.SEQ_ENABLE = true;
                    stateRow.SEQ_COND = rails[i].MONITOR_PAD;
                    stateRow.SEQ_VALUE = 0;
                    stateRow.SEQ_DELAY = seqDelay;
                    prj.VirtualState.SetExit(prj.SequenceExit, stateRow, names[i + 1]);

                    stateRow.TIMEOUT_ENABLE = timeoutEnable;
                    stateRow.TO_DELAY = timeoutDelay;
                    prj.VirtualState.SetExit(prj.TimeOutExit, stateRow, timeoutEnable ? ClassAdmChip.Adm1260_SystemFault : string.Empty);
                }

                // OK (0) for the monitor pins of the rails already up, don't care (2) for the rest.
                var watched = rails.Take(isPowerGood ? rails.Length : i).Select(r => r.MONITOR_PAD).ToArray();
                stateRow.MONITOR_ENABLE = monitorRails && watched.Any();
                foreach (var monRow in prj.MonitorCondition.Where(r => r.VS_ID == stateRow.ID))
                {
                    monRow.MON_PAD_VALUE = stateRow.MONITOR_ENABLE && watched.Contains(monRow.MON_PAD_USERNAME) ? 0 : 2;
                }
                prj.VirtualState.SetExit(prj.MonitorExit, stateRow, stateRow.MONITOR_ENABLE ? ClassAdmChip.Adm1260_SystemFault : string.Empty);
            }

            var faultRow = prj.VirtualState.FirstOrDefault(r => r.IsAdm1260PredefinedState);
            if (faultRow != null)
            {
                SetOutputs(prj, faultRow, rails, new DataSetPrj.SupplyRailRow[0]);
            }
            return true;
        }

        /// <summary>
        /// Turns the control pins of the rails in railsOn on and those of the other rails off, after
        /// each rail's polarity (true: active high); other outputs stay low.
        /// </summary>
        private static void SetOutputs(DataSetPrj prj, DataSetPrj.VirtualStateRow stateRow, DataSetPrj.SupplyRailRow[] rails, IEnumerable<DataSetPrj.SupplyRailRow> railsOn)
        {
            foreach (var outRow in prj.OutputSettings.Where(r => r.VS_ID == stateRow.ID))
            {
                var rail = rails.FirstOrDefault(r => r.ENABLE_PAD == outRow.PDO_PAD_USERNAME);
                bool high = rail != null && (railsOn.Contains(rail) == rail.Polarity);
                outRow.PDO_PAD_VALUE = high ? 1 : 0;
            }
        }
    }
}
