using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// The ADM1266 Sequence Wizard: the options of Adm1266SequenceGenerateOptions in a property
    /// grid, and Generate, which replaces the states of the selected sequence with the ones the
    /// options describe for the project's supply rails.
    /// </summary>
    public partial class FormAdm1266SequenceWizard : DockContent
    {
        private Adm1266SequenceGenerateOptions options = new Adm1266SequenceGenerateOptions();

        public FormAdm1266SequenceWizard()
        {
            InitializeComponent();
            HideOnClose = true;

            pnlPropertyGridTop.BackColor = ClassStatic.MENU_BG_COLOR;
            ClassStatic.ApplyUnifiedStyle(propertyGrid, false);
            propertyGrid.SelectedObject = options;

            llGenerate.LinkClicked += (s, e) => Generate();
        }

        private void Generate()
        {
            try
            {
                var seqRow = ClassStatic.DbWrapper.DsPrj == null ? null : ClassStatic.DbWrapper.DsPrj.Adm1266Sequence.UserSelectedSeq;
                if (seqRow == null)
                {
                    AppMessage.Raise(AppMessageType.InstantError, "No sequence is selected.");      //LNG
                    return;
                }
                if (AppMessage.Raise(AppMessageType.InstantYesNo, "The states of \"" + seqRow.Name + "\" will be replaced by the generated ones. Continue?") != AppMessageResult.Yes)      //LNG
                {
                    return;
                }
                if (GenerateSequence(seqRow, options))
                {
                    ClassStatic.ShowOrActivate(ClassStatic.MainWindow.fmAdm1266Sequence, DockState.Document);
                }
            }
            catch (Exception ex)
            {
                ClassStatic.ShowException(ex);
            }
        }

        /// <summary>
        /// Replaces the states of seqRow with the ones the options call for, for the supply rails
        /// (not the signals) that have a control pin and a monitor pin, in their display order:
        /// <list type="bullet">
        /// <item>"Power Up [rail]" for each rail enables the rail on entry and goes on to the next
        /// state (after the last one, "Power Good") once the rail has been OK for
        /// TO_RailHoldOnTime. It watches the rails already up for OV and UV, and the rail itself
        /// for OV with OVFO_MonitorRailDuringEnable; with TO_TimeoutForEachState it goes to the
        /// timeout state after TO_TimeoutAfter.</item>
        /// <item>"Power Good", the power-good state of the sequence, watches every rail.</item>
        /// <item>The fault states: "Fault" for OV and UV alike (FO_OvUvResponse Same), or "OV
        /// Fault" and "UV Fault" (Different), and "Timeout" with TO_TimeoutForEachState; with
        /// FO_NumberOfFaultStates Multiple, one of each per rail ("Fault [rail]"), for the rail
        /// whose fault leads there. Each records the black box when its option says so and
        /// disables the rails as its DisableRails option says: before the jump (Immediately), on
        /// entry (FaultState) or through the power-down states (SequenceDown); a timeout disables
        /// them on entry (TO_Goto FaultState) or through the power-down states (SequenceDown).
        /// With FO_FailureRetry a fault state starts the sequence again after FO_GotoState1After
        /// (a timeout state after TO_RetryAfter).</item>
        /// <item>When a fault sequences down, "Power Down [rail]" for each rail in reverse order
        /// disables the rail on entry and goes on once the rail has been under voltage for
        /// SDO_TransitionTime (SDO_IntelligentSequenceDown) or else after SDO_TransitionTime,
        /// watching the rails still up for OV with SDO_MonitorOv (an OV disables them all and ends
        /// the power-down); then "Power Off" starts the sequence again after FO_GotoState1After
        /// with FO_FailureRetry.</item>
        /// </list>
        /// Returns false, with an error raised, when there is no such rail.
        /// </summary>
        public static bool GenerateSequence(DataSetPrj.Adm1266SequenceRow seqRow, Adm1266SequenceGenerateOptions options)
        {
            return new SequenceGenerator((DataSetPrj)seqRow.Table.DataSet, options).Generate(seqRow);
        }

        private class FaultKind
        {
            public string Name;
            // The rail status the fault is; 0 for the timeout.
            public Adm1266SfdRuleStatus Status;
            public Adm1266SequenceGenerateOptions.DisableRails DisableRails;
            public bool Blackbox;
            public double RetryAfter;
        }

        private class SequenceGenerator
        {
            private readonly DataSetPrj prj;
            private readonly Adm1266SequenceGenerateOptions options;
            private readonly DataSetPrj.SupplyRailRow[] rails;
            // The rails with fault states of their own; with a single fault state of each kind,
            // just null (no rail).
            private readonly DataSetPrj.SupplyRailRow[] faultRails;
            private readonly List<FaultKind> railFaults = new List<FaultKind>();
            private readonly FaultKind timeout;
            private readonly Dictionary<string, DataSetPrj.Adm1266StepRow> faultSteps = new Dictionary<string, DataSetPrj.Adm1266StepRow>();
            private DataSetPrj.Adm1266StepRow[] powerUpSteps;
            private DataSetPrj.Adm1266StepRow powerGoodStep;
            private DataSetPrj.Adm1266StepRow[] powerDownSteps;
            private DataSetPrj.Adm1266StepRow powerOffStep;

            public SequenceGenerator(DataSetPrj prj, Adm1266SequenceGenerateOptions options)
            {
                this.prj = prj;
                this.options = options;
                // With no rail an error is raised here, and Generate does nothing.
                rails = prj.SupplyRail.GetSequencableRails();
                faultRails = options.FO_NumberOfFaultStates == Adm1266SequenceGenerateOptions.GenerateFaultStates.Single ? new DataSetPrj.SupplyRailRow[] { null } : rails;

                if (options.FO_OvUvResponse == Adm1266SequenceGenerateOptions.OvUvResponse.Same)
                {
                    railFaults.Add(new FaultKind { Name = "Fault", Status = Adm1266SfdRuleStatus.Ov | Adm1266SfdRuleStatus.Uv,
                        DisableRails = options.FO_DisableRail, Blackbox = options.FO_Blackbox, RetryAfter = options.FO_GotoState1After });
                }
                else
                {
                    railFaults.Add(new FaultKind { Name = "OV Fault", Status = Adm1266SfdRuleStatus.Ov,
                        DisableRails = options.OVFO_DisableRails, Blackbox = options.OVFO_Blackbox, RetryAfter = options.FO_GotoState1After });
                    railFaults.Add(new FaultKind { Name = "UV Fault", Status = Adm1266SfdRuleStatus.Uv,
                        DisableRails = options.UVFO_DisableRails, Blackbox = options.UVFO_Blackbox, RetryAfter = options.FO_GotoState1After });
                }
                if (options.TO_TimeoutForEachState)
                {
                    timeout = new FaultKind { Name = "Timeout",
                        DisableRails = options.TO_Goto == Adm1266SequenceGenerateOptions.Goto.SequenceDown
                            ? Adm1266SequenceGenerateOptions.DisableRails.SequenceDown : Adm1266SequenceGenerateOptions.DisableRails.FaultState,
                        Blackbox = options.TO_Blackbox, RetryAfter = options.TO_RetryAfter };
                }
            }

            private IEnumerable<FaultKind> FaultKinds
            {
                get { return timeout == null ? railFaults : railFaults.Concat(new[] { timeout }); }
            }

            public bool Generate(DataSetPrj.Adm1266SequenceRow seqRow)
            {
                if (rails.Length == 0)
                {
                    return false;
                }

                foreach (var stepRow in seqRow.GetOrderedStepRows())
                {
                    prj.Adm1266Step.RemoveStepRow(stepRow);
                }

                // Every state is made first, so the jumps can name any of them.
                powerUpSteps = rails.Select(r => AddStep(seqRow, "Power Up " + r.NAME)).ToArray();
                powerGoodStep = AddStep(seqRow, "Power Good");
                foreach (var kind in FaultKinds)
                {
                    foreach (var rail in faultRails)
                    {
                        faultSteps[FaultName(kind, rail)] = AddStep(seqRow, FaultName(kind, rail));
                    }
                }
                if (FaultKinds.Any(k => k.DisableRails == Adm1266SequenceGenerateOptions.DisableRails.SequenceDown))
                {
                    powerDownSteps = new DataSetPrj.Adm1266StepRow[rails.Length];
                    for (int i = rails.Length - 1; i >= 0; i--)
                    {
                        powerDownSteps[i] = AddStep(seqRow, "Power Down " + rails[i].NAME);
                    }
                    powerOffStep = AddStep(seqRow, "Power Off");
                }
                seqRow.PowerGoodStepId = powerGoodStep.Id;

                for (int i = 0; i < rails.Length; i++)
                {
                    var step = powerUpSteps[i];
                    AddRailAction(Group(step, Adm1266ActionGroupType.Enter), true, new[] { rails[i] }, false);

                    var loop = Group(step, Adm1266ActionGroupType.Loop);
                    var watched = rails.Take(i).Select(r => Watch(r, Adm1266SfdRuleStatus.Ov | Adm1266SfdRuleStatus.Uv)).ToList();
                    if (options.OVFO_MonitorRailDuringEnable)
                    {
                        watched.Add(Watch(rails[i], Adm1266SfdRuleStatus.Ov));
                    }
                    AddFaultMonitors(loop, watched);
                    if (timeout != null)
                    {
                        AddAfter(loop, options.TO_TimeoutAfter, FaultStep(timeout, rails[i]), TimerPad(rails[i]));
                    }
                    AddWhenRailFor(loop, rails[i], Adm1266SfdRuleStatus.Nv, options.TO_RailHoldOnTime, i + 1 < rails.Length ? powerUpSteps[i + 1] : powerGoodStep);
                }

                AddFaultMonitors(Group(powerGoodStep, Adm1266ActionGroupType.Loop),
                    rails.Select(r => Watch(r, Adm1266SfdRuleStatus.Ov | Adm1266SfdRuleStatus.Uv)));

                foreach (var kind in FaultKinds)
                {
                    foreach (var rail in faultRails)
                    {
                        FillFaultStep(kind, FaultStep(kind, rail));
                    }
                }

                if (powerDownSteps != null)
                {
                    for (int i = rails.Length - 1; i >= 0; i--)
                    {
                        var step = powerDownSteps[i];
                        AddRailAction(Group(step, Adm1266ActionGroupType.Enter), false, new[] { rails[i] }, false);

                        var loop = Group(step, Adm1266ActionGroupType.Loop);
                        if (options.SDO_MonitorOv && i > 0)
                        {
                            var ifAction = AddIfMonitor(loop, rails.Take(i).Select(r => Watch(r, Adm1266SfdRuleStatus.Ov)));
                            AddRailAction(ifAction, false, rails.Take(i), true);
                            AddGoto(ifAction, powerOffStep);
                        }
                        var next = i > 0 ? powerDownSteps[i - 1] : powerOffStep;
                        if (options.SDO_IntelligentSequenceDown)
                        {
                            AddWhenRailFor(loop, rails[i], Adm1266SfdRuleStatus.Uv, options.SDO_TransitionTime, next);
                        }
                        else
                        {
                            AddAfter(loop, options.SDO_TransitionTime, next, TimerPad(rails[i]));
                        }
                    }
                    if (options.FO_FailureRetry)
                    {
                        AddAfter(Group(powerOffStep, Adm1266ActionGroupType.Loop), options.FO_GotoState1After, powerUpSteps[0], TimerPad(null));
                    }
                }
                return true;
            }

            private DataSetPrj.Adm1266StepRow AddStep(DataSetPrj.Adm1266SequenceRow seqRow, string name)
            {
                var stepRow = prj.Adm1266Step.AddStepRow(seqRow);
                stepRow.Name = name;
                return stepRow;
            }

            private static DataSetPrj.Adm1266ActionRow Group(DataSetPrj.Adm1266StepRow stepRow, Adm1266ActionGroupType type)
            {
                return stepRow.GetGroupActionRows().First(r => r.GroupStatus == (int)type);
            }

            /// <summary>
            /// The name of the fault state a fault of the kind on the rail leads to: the kind's
            /// name, followed by the rail's with a fault state for each rail.
            /// </summary>
            private string FaultName(FaultKind kind, DataSetPrj.SupplyRailRow rail)
            {
                return options.FO_NumberOfFaultStates == Adm1266SequenceGenerateOptions.GenerateFaultStates.Single ? kind.Name : kind.Name + " " + rail.NAME;
            }

            private DataSetPrj.Adm1266StepRow FaultStep(FaultKind kind, DataSetPrj.SupplyRailRow rail)
            {
                return faultSteps[FaultName(kind, rail)];
            }

            /// <summary>
            /// The timer of the device that controls the rail; of the first rail's device for none.
            /// </summary>
            private DataSetPrj.PadRow TimerPad(DataSetPrj.SupplyRailRow rail)
            {
                return (rail ?? rails[0]).PadRowByENABLE_PAD.DeviceRow.GetPadRow("Timer");
            }

            /// <summary>
            /// Watches each rail for the statuses given with it: one "IF (Monitor)" for each fault
            /// state the statuses lead to, whose branch disables the rails first when that fault
            /// disables them immediately. A rail is given once.
            /// </summary>
            private void AddFaultMonitors(DataSetPrj.Adm1266ActionRow loop, IEnumerable<KeyValuePair<DataSetPrj.SupplyRailRow, Adm1266SfdRuleStatus>> watched)
            {
                foreach (var kind in railFaults)
                {
                    var groups = watched.Where(w => (w.Value & kind.Status) != 0).GroupBy(w => FaultName(kind, w.Key)).ToArray();
                    foreach (var group in groups)
                    {
                        var ifAction = AddIfMonitor(loop, group.Select(w => Watch(w.Key, w.Value & kind.Status)));
                        if (kind.DisableRails == Adm1266SequenceGenerateOptions.DisableRails.Immediately)
                        {
                            AddRailAction(ifAction, false, rails, true);
                        }
                        AddGoto(ifAction, faultSteps[group.Key]);
                    }
                }
            }

            private void FillFaultStep(FaultKind kind, DataSetPrj.Adm1266StepRow step)
            {
                var enter = Group(step, Adm1266ActionGroupType.Enter);
                if (kind.Blackbox)
                {
                    NewAction(Adm1266ActionUIType.EnableBlackBox, enter);
                }
                if (kind.DisableRails == Adm1266SequenceGenerateOptions.DisableRails.FaultState)
                {
                    AddRailAction(enter, false, rails, false);
                }

                var loop = Group(step, Adm1266ActionGroupType.Loop);
                if (kind.DisableRails == Adm1266SequenceGenerateOptions.DisableRails.SequenceDown)
                {
                    AddAfter(loop, options.SDO_TransitionTime, powerDownSteps[rails.Length - 1], TimerPad(null));
                }
                else if (options.FO_FailureRetry)
                {
                    AddAfter(loop, kind.RetryAfter, powerUpSteps[0], TimerPad(null));
                }
            }

            private static KeyValuePair<DataSetPrj.SupplyRailRow, Adm1266SfdRuleStatus> Watch(DataSetPrj.SupplyRailRow rail, Adm1266SfdRuleStatus status)
            {
                return new KeyValuePair<DataSetPrj.SupplyRailRow, Adm1266SfdRuleStatus>(rail, status);
            }

            /// <summary>
            /// "IF (A OR B OR ...)" on each rail with its status; the branch is left to the caller.
            /// </summary>
            private DataSetPrj.Adm1266ActionRow AddIfMonitor(DataSetPrj.Adm1266ActionRow loop, IEnumerable<KeyValuePair<DataSetPrj.SupplyRailRow, Adm1266SfdRuleStatus>> watched)
            {
                var ifAction = NewAction(Adm1266ActionUIType.IfMonitor, loop);
                var monitorRule = NewRule(Adm1266RuleUIType.Monitor, ifAction, null);
                foreach (var w in watched)
                {
                    var railRule = NewRule(Adm1266RuleUIType.Rail, null, monitorRule);
                    railRule.SupplyRailRow = w.Key;
                    railRule.SfdStatus = (int)w.Value;
                }
                return ifAction;
            }

            /// <summary>
            /// "IF (rail status) FOR time MS": goes to target once the rail has had the status for
            /// the time.
            /// </summary>
            private void AddWhenRailFor(DataSetPrj.Adm1266ActionRow loop, DataSetPrj.SupplyRailRow rail, Adm1266SfdRuleStatus status, double time, DataSetPrj.Adm1266StepRow target)
            {
                var ifAction = NewAction(Adm1266ActionUIType.IfForTimer, loop);
                var timeRule = NewRule(Adm1266RuleUIType.ForTimer, ifAction, null);
                timeRule.TimeoutValue = time;
                var logicRule = NewRule(Adm1266RuleUIType.Logic, null, timeRule);
                var railRule = NewRule(Adm1266RuleUIType.Rail, null, logicRule);
                railRule.SupplyRailRow = rail;
                railRule.SfdStatus = (int)status;
                AddGoto(ifAction, target);
            }

            /// <summary>
            /// "IF (timer TIMEOUT time MS)": goes to target once the state has run for the time.
            /// </summary>
            private void AddAfter(DataSetPrj.Adm1266ActionRow loop, double time, DataSetPrj.Adm1266StepRow target, DataSetPrj.PadRow timerPad)
            {
                var ifAction = NewAction(Adm1266ActionUIType.If, loop);
                var logicRule = NewRule(Adm1266RuleUIType.Logic, ifAction, null);
                var timerRule = NewRule(Adm1266RuleUIType.Timer, null, logicRule);
                timerRule.PadRow = timerPad;
                timerRule.TimeoutValue = time;
                AddGoto(ifAction, target);
            }

            private void AddGoto(DataSetPrj.Adm1266ActionRow ifAction, DataSetPrj.Adm1266StepRow target)
            {
                var gotoAction = prj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, ifAction);
                gotoAction.IsBelongToIf = true;
                gotoAction.SeqStepId = target.Id;
                prj.Adm1266Action.AddAdm1266ActionRow(gotoAction);
            }

            /// <summary>
            /// "Enable Rail" or "Disable Rail" with a detail for each rail, as the action menu
            /// makes them.
            /// </summary>
            private void AddRailAction(DataSetPrj.Adm1266ActionRow parent, bool enable, IEnumerable<DataSetPrj.SupplyRailRow> railRows, bool inIfBranch)
            {
                var master = prj.Adm1266Action.NewActionRow(enable ? Adm1266ActionUIType.EnableMultipleRail : Adm1266ActionUIType.DisableMultipleRail, parent);
                if (inIfBranch)
                {
                    master.IsBelongToIf = true;
                }
                prj.Adm1266Action.AddAdm1266ActionRow(master);
                foreach (var rail in railRows)
                {
                    var detail = prj.Adm1266Action.NewActionRow(enable ? Adm1266ActionUIType.EnableSingleRail : Adm1266ActionUIType.DisableSingleRail, master);
                    detail.SupplyRailRow = rail;
                    prj.Adm1266Action.AddAdm1266ActionRow(detail);
                }
            }

            private DataSetPrj.Adm1266ActionRow NewAction(Adm1266ActionUIType type, DataSetPrj.Adm1266ActionRow parent)
            {
                var actionRow = prj.Adm1266Action.NewActionRow(type, parent);
                prj.Adm1266Action.AddAdm1266ActionRow(actionRow);
                return actionRow;
            }

            private DataSetPrj.Adm1266RuleRow NewRule(Adm1266RuleUIType type, DataSetPrj.Adm1266ActionRow action, DataSetPrj.Adm1266RuleRow parent)
            {
                var ruleRow = prj.Adm1266Rule.NewRuleRow(type, action, parent);
                prj.Adm1266Rule.AddAdm1266RuleRow(ruleRow);
                return ruleRow;
            }
        }
    }
}
