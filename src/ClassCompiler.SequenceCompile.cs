using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Super_Sequencer_Designer
{
    public partial class ClassCompiler
    {
        #region Adm1260 Sequence

        /// <summary>
        /// Builds each device's sequence table from the virtual states, one row per state (the
        /// NONE state, which is only the empty exit choice, is left out), in the same order for
        /// every device, as GenerateAdm1260HexData and Write1260DotFile read them side by side.
        /// The sequence condition of a state is evaluated by the device whose pad it names (the
        /// token device; the first device for a condition on no device pad). With more than one
        /// device the token device broadcasts its sequence transition and the others wait for the
        /// broadcast. Returns null when there is no state to start from.
        /// </summary>
        private static List<DataSetPrj.DeviceSequenceDataTable> CompileAdm1260Sequence()
        {
            BeginAdm1260SequenceCompile(null, EventArgs.Empty);

            List<DataSetPrj.DeviceSequenceDataTable> devSeqTables = null;
            try
            {
                DataSetPrj ds = ClassStatic.DbWrapper.DsPrj;
                DataSetPrj.VirtualStateRow[] states = ds.VirtualState.Where(r => r.IsNAMENull() || r.NAME != string.Empty).ToArray();

                // The hex data starts from the first state other than "System Fault".
                if (!states.Any(r => r.IsNAMENull() || r.NAME != ClassAdmChip.Adm1260_SystemFault))
                {
                    AppMessage.Raise(AppMessageType.InstantError, "Sequence has no state!");      //LNG
                    return null;
                }

                // MO_CONDITION holds one character per supply pad in this order, and OUTPUT one per
                // PDO pad.
                string[] monitorPadNames = { "VH", "VP1", "VP2", "VP3", "VP4", "VX1", "VX2", "VX3", "VX4", "VX5" };
                string[] outputPadNames = { "PDO1", "PDO2", "PDO3", "PDO4", "PDO5", "PDO6", "PDO7", "PDO8", "PDO9", "PDO10" };

                var tables = ds.Device.Select(r => new DataSetPrj.DeviceSequenceDataTable()).ToList();
                foreach (DataSetPrj.VirtualStateRow state in states)
                {
                    DataSetPrj.PadRow seqCondPad = ds.Pad.FindByUSERNAME(state.SEQ_COND);
                    DataSetPrj.DeviceRow tokenDevRow = (seqCondPad != null && seqCondPad.DeviceRow != null) ? seqCondPad.DeviceRow : ds.Device.FirstOrDefault();
                    bool broadcast = state.SEQ_ENABLE && ds.Device.Count > 1;
                    string seqExit = state.GetExitName(ds.SequenceExit);
                    string toExit = state.GetExitName(ds.TimeOutExit);
                    string moExit = state.GetExitName(ds.MonitorExit);
                    DataSetPrj.MonitorConditionRow[] monitorRows = state.GetMonitorConditionRows();
                    DataSetPrj.OutputSettingsRow[] outputRows = state.GetOutputSettingsRows();

                    for (int d = 0; d < ds.Device.Count; d++)
                    {
                        DataSetPrj.DeviceRow devRow = ds.Device[d];
                        bool isToken = devRow == tokenDevRow;

                        DataSetPrj.DeviceSequenceRow row = tables[d].NewDeviceSequenceRow();
                        row.VS_NAME = state.IsNAMENull() ? string.Empty : state.NAME;
                        row.TOKEN = tokenDevRow.I2C_ADDRESS;
                        row.DUPLICATED = false;
                        row.DUPLICATED_VSNAME = string.Empty;
                        row.BBWRITE_ENABLE = state.BBWRITE_ENABLE;
                        row.ADCRR_ENABLE = state.ADCRR_ENABLE;
                        row.ISPING = false;
                        row.ENABLE_TX_SEQ_P2P = false;
                        row.ENABLE_RX_SEQ_P2P = false;
                        row.SEQ_P2P_ADDR = 0;
                        row.ENABLE_TX_SEQ_BC = broadcast && isToken;
                        row.ENABLE_RX_SEQ_BC = broadcast && !isToken;

                        row.SEQ_ENABLE = state.SEQ_ENABLE && isToken;
                        row.SEQ_COND = row.SEQ_ENABLE ? state.SEQ_COND : string.Empty;
                        row.SEQ_VALUE = state.SEQ_VALUE;
                        row.SEQ_DELAY = state.SEQ_DELAY;
                        row.SEQ_EXIT = seqExit;

                        row.TO_ENABLE = state.TIMEOUT_ENABLE;
                        row.TO_DELAY = state.TO_DELAY;
                        row.TO_EXIT = toExit;

                        row.MO_ENABLE = state.MONITOR_ENABLE;
                        row.MO_ADC_WARNING = state.ADC_WARNING;
                        row.MO_EXIT = moExit;
                        // '0' OK (or LOW), '1' FAULT (or HIGH), '2' DON'T CARE; a pad without a
                        // condition is not cared for. With monitoring off the string stays empty,
                        // which the hex data reads as nothing monitored.
                        row.MO_CONDITION = string.Empty;
                        if (state.MONITOR_ENABLE)
                        {
                            foreach (string padName in monitorPadNames)
                            {
                                DataSetPrj.PadRow padRow = devRow.GetPadRow(padName);
                                DataSetPrj.MonitorConditionRow monRow = padRow == null ? null : monitorRows.FirstOrDefault(r => r.MON_PAD_USERNAME == padRow.USERNAME);
                                row.MO_CONDITION += monRow == null ? "2" : monRow.MON_PAD_VALUE.ToString();
                            }
                        }

                        row.OUTPUT = string.Empty;
                        foreach (string padName in outputPadNames)
                        {
                            DataSetPrj.PadRow padRow = devRow.GetPadRow(padName);
                            DataSetPrj.OutputSettingsRow outRow = padRow == null ? null : outputRows.FirstOrDefault(r => r.PDO_PAD_USERNAME == padRow.USERNAME);
                            row.OUTPUT += (outRow != null && outRow.PDO_PAD_VALUE == 1) ? "1" : "0";
                        }

                        tables[d].AddDeviceSequenceRow(row);
                    }
                }

                devSeqTables = tables;
                return devSeqTables;
            }
            finally
            {
                // The sender is the compiled tables, or null when nothing compiled.
                EndAdm1260SequenceCompile(devSeqTables, EventArgs.Empty);
            }
        }

        #endregion

        #region Adm1266 Sequence

        /// <summary>
        /// The device's compile tree TrimAdm1266CompileTree is trimming, where
        /// Adm1266ActionRow.GetParentRuleOnActionTreeNodeOnRuleActionLevel finds an action's rule.
        /// </summary>
        internal static TreeNode<DataRow> Adm1266TrimmedTree;

        /// <summary>
        /// Compiles the sequence into each project device's sequence data, in the format
        /// RecoverAdm1266SequenceTreeNode reads back:
        /// an 8-byte header (sequence count, sub-sequence count, then the step, action and rule
        /// counts, 16 bits each), one 8-byte entry per sequence (step count &lt;&lt; 2 with the low
        /// bits set for a redundant sequence, its first step, its power-good step number), one
        /// 6-byte entry per step (bit 2 set on devices that do not hold the token, the top-level
        /// action count &lt;&lt; 3, the step's first action and first rule), then the 4-byte
        /// actions and the 4-byte rules. Step 0 of each sequence is the entry before its first
        /// step and has no action. Indices inside actions and rules count from the step's first
        /// action or rule.
        /// Every device gets data, with the same steps. Returns null when the sequence does not
        /// compile; the errors are raised as Adm1266SequenceCompileError.
        /// </summary>
        private static IDictionary<DataSetPrj.DeviceRow, byte[]> CompileAdm1266Sequence(DataSetPrj.Adm1266SequenceRow mainSequenceRow)
        {
            BeginAdm1266SequenceCompile(null, EventArgs.Empty);

            var devsData = new Dictionary<DataSetPrj.DeviceRow, byte[]>();
            try
            {
                var compileTree = CreateAdm1266CompileTree(mainSequenceRow);

                var errors = ValidateAdm1266Sequence(compileTree);
                if (errors.Any())
                {
                    foreach (var error in errors)
                    {
                        Adm1266SequenceCompileError(null, error);
                    }
                    return null;
                }

                DataSetPrj.DeviceRow[] orderedUsedDevices;
                DataSetPrj.DeviceRow tokenDevRow;
                if (!TransformAdm1266CompileTree(compileTree, out orderedUsedDevices, out tokenDevRow))
                {
                    return null;
                }

                foreach (DataSetPrj.DeviceRow devRow in ClassStatic.DbWrapper.DsPrj.Device)
                {
                    // Each device trims its own copy; the rows stay shared.
                    var deviceTree = Adm1266TrimmedTree = (TreeNode<DataRow>)compileTree.Clone();
                    TrimAdm1266CompileTree(deviceTree, devRow, tokenDevRow);
                    devsData.Add(devRow, GetAdm1266SequenceData(deviceTree, devRow == tokenDevRow));

                    // Set only on a change, so compiling alone does not mark the project changed.
                    if (devRow.IsFirstToken != (devRow == tokenDevRow))
                    {
                        devRow.IsFirstToken = devRow == tokenDevRow;
                    }
                }

                return devsData;
            }
            finally
            {
                // The sender is the data of every compiled device, empty when nothing compiled.
                EndAdm1266SequenceCompile(devsData, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Lays out one device's trimmed compile tree as sequence data (see
        /// CompileAdm1266Sequence).
        /// </summary>
        private static byte[] GetAdm1266SequenceData(TreeNode<DataRow> sequenceNode, bool isTokenDevice)
        {
            var sequenceNodes = GetAdm1266SequenceNodes(sequenceNode);
            // Goto actions jump to a step by its number in the step table.
            var tableSteps = GetAdm1266TableSteps(sequenceNode);

            byte permanentStep = (byte)(isTokenDevice ? 0 : 1 << 2);
            var sequenceData = new List<byte>();
            var stepData = new List<byte>();
            var actionData = new List<byte[]>();
            var ruleData = new List<byte[]>();

            foreach (var seqNode in sequenceNodes)
            {
                var seqRow = (DataSetPrj.Adm1266SequenceRow)seqNode.Value;
                var stepNodes = seqNode.Children.Where(n => n.Value is DataSetPrj.Adm1266StepRow).ToArray();

                int seqInfo = ((stepNodes.Length + 1) << 2) | (seqNode == sequenceNode ? 0 : 1);
                int firstStep = stepData.Count / 6;
                // The power-good step is numbered from 1 within the sequence; 0 is none.
                int powerGoodStep = seqRow.IsPowerGoodStepIdNull() ? 0 : Array.FindIndex(stepNodes, n => ((DataSetPrj.Adm1266StepRow)n.Value).Id == seqRow.PowerGoodStepId) + 1;
                sequenceData.AddRange(new byte[] { (byte)seqInfo, (byte)(seqInfo >> 8), (byte)firstStep, (byte)(firstStep >> 8), (byte)powerGoodStep, (byte)(powerGoodStep >> 8), 0, 0 });

                // Step 0
                stepData.AddRange(new byte[] { permanentStep, 0, (byte)actionData.Count, (byte)(actionData.Count >> 8), (byte)ruleData.Count, (byte)(ruleData.Count >> 8) });

                foreach (var stepNode in stepNodes)
                {
                    var actions = new List<byte[]>();
                    var rules = new List<byte[]>();
                    // IF ... FOR timers are numbered per step from 1; timer 0 is the Timer pad.
                    int forTimerIndex = 0;

                    var groupNodes = stepNode.Children.Where(n => n.Value is DataSetPrj.Adm1266ActionRow).ToArray();
                    actions.AddRange(new byte[groupNodes.Length][]);
                    for (int i = 0; i < groupNodes.Length; i++)
                    {
                        AddAdm1266ActionData(actions, rules, i, groupNodes[i], tableSteps, ref forTimerIndex);
                    }

                    stepData.AddRange(new byte[] { (byte)(permanentStep | (groupNodes.Length << 3)), 0, (byte)actionData.Count, (byte)(actionData.Count >> 8), (byte)ruleData.Count, (byte)(ruleData.Count >> 8) });
                    actionData.AddRange(actions);
                    ruleData.AddRange(rules);
                }
            }

            int stepCount = stepData.Count / 6;
            var data = new List<byte>
            {
                (byte)sequenceNodes.Length, (byte)(sequenceNodes.Length - 1),
                (byte)stepCount, (byte)(stepCount >> 8),
                (byte)actionData.Count, (byte)(actionData.Count >> 8),
                (byte)ruleData.Count, (byte)(ruleData.Count >> 8)
            };
            data.AddRange(sequenceData);
            data.AddRange(stepData);
            data.AddRange(actionData.SelectMany(a => a));
            data.AddRange(ruleData.SelectMany(r => r));
            return data.ToArray();
        }

        /// <summary>
        /// Writes the action of node at its slot in the step's actions; the sub-actions of a group
        /// and the branches of an IF get slots of their own at the end, each block in a row.
        /// </summary>
        private static void AddAdm1266ActionData(List<byte[]> actions, List<byte[]> rules, int slot, TreeNode<DataRow> node,
                                                 List<DataSetPrj.Adm1266StepRow> tableSteps, ref int forTimerIndex)
        {
            var actionRow = (DataSetPrj.Adm1266ActionRow)node.Value;
            var subActionNodes = node.Children.Where(n => n.Value is DataSetPrj.Adm1266ActionRow).ToArray();

            if (actionRow.ActionUIType == Adm1266ActionUIType.Group)
            {
                AddAdm1266GroupActionData(actions, rules, slot, actionRow.GroupStatus, subActionNodes, tableSteps, ref forTimerIndex);
            }
            else if (actionRow.IsRuleAction)
            {
                int ruleSlot = rules.Count;
                rules.Add(null);
                AddAdm1266RuleData(rules, ruleSlot, node.Children.First(n => n.Value is DataSetPrj.Adm1266RuleRow), ref forTimerIndex);

                // Each branch is one group: the IF branch first, then the ELSE branch.
                var branches = new[]
                {
                    subActionNodes.Where(n => ((DataSetPrj.Adm1266ActionRow)n.Value).ValidIsBelongToIf).ToArray(),
                    subActionNodes.Where(n => !((DataSetPrj.Adm1266ActionRow)n.Value).ValidIsBelongToIf).ToArray()
                };
                int info = 0;
                if (actionRow.RuleActionSyncValid)
                {
                    info |= 0x20 | (actionRow.RuleActionSyncIndex & 0x1f);
                }
                if (branches[0].Any())
                {
                    info |= 0x40;
                }
                if (branches[1].Any())
                {
                    info |= 0x80;
                }

                var usedBranches = branches.Where(b => b.Any()).ToArray();
                int branchSlot = actions.Count;
                actions[slot] = new byte[] { (byte)Adm1266ActionType.Rule, (byte)ruleSlot, (byte)branchSlot, (byte)info };
                actions.AddRange(new byte[usedBranches.Length][]);
                for (int i = 0; i < usedBranches.Length; i++)
                {
                    AddAdm1266GroupActionData(actions, rules, branchSlot + i, (int)Adm1266ActionGroupType.Common, usedBranches[i], tableSteps, ref forTimerIndex);
                }
            }
            else if (actionRow.ActionUIType == Adm1266ActionUIType.MultiplePdioGpio)
            {
                actions[slot] = new byte[] { (byte)actionRow.FirmwareActionType, actionRow.MultiPdioGpioStartIndex, actionRow.MultiplePdioGpioOutput, actionRow.MultiplePdioGpioMask };
            }
            else if (actionRow.ActionUIType == Adm1266ActionUIType.SetSinglePdioGpio ||
                     actionRow.ActionUIType == Adm1266ActionUIType.SetSingleSignal ||
                     actionRow.ActionUIType == Adm1266ActionUIType.EnableSingleRail ||
                     actionRow.ActionUIType == Adm1266ActionUIType.DisableSingleRail)
            {
                DataSetPrj.PadRow padRow;
                int padIndex;
                Adm1266DigitalPadStatus output;
                GetAdm1266PdioGpioInfo(actionRow, out padRow, out padIndex, out output);
                actions[slot] = new byte[] { (byte)(padRow.IsGpioPad ? Adm1266ActionType.SingleGpio : Adm1266ActionType.SinglePdio), (byte)padIndex, (byte)output, 0 };
            }
            else if (actionRow.ActionUIType == Adm1266ActionUIType.SetVar)
            {
                actions[slot] = new byte[] { (byte)Adm1266ActionType.Var, actionRow.PadRow.GetVarIndex(), (byte)actionRow.VarOperator, (byte)actionRow.VarOperand };
            }
            else if (actionRow.ActionUIType == Adm1266ActionUIType.StopTimer ||
                     actionRow.ActionUIType == Adm1266ActionUIType.StartTimer ||
                     actionRow.ActionUIType == Adm1266ActionUIType.SetTimer)
            {
                // The high nibble is the operation: 0 stop, 1 start, 2 set. A set carries the scale
                // index in its low 4 bits and the count above, as in the timer word of a rule.
                int timerAct = actionRow.ActionUIType == Adm1266ActionUIType.StopTimer ? 0 : actionRow.ActionUIType == Adm1266ActionUIType.StartTimer ? 1 : 2;
                int countAndFreq = 0;
                if (actionRow.ActionUIType == Adm1266ActionUIType.SetTimer)
                {
                    int freq;
                    double freqFactor;
                    int freqPow;
                    TimerValueConverter.GetScaleValue(actionRow.TimerValue, out freq, out freqFactor, out freqPow);
                    countAndFreq = (freqPow << 4) | freq;
                }
                actions[slot] = new byte[] { (byte)Adm1266ActionType.Timer, (byte)(timerAct << 4), (byte)countAndFreq, (byte)(countAndFreq >> 8) };
            }
            else if (actionRow.ActionUIType == Adm1266ActionUIType.EnableBlackBox)
            {
                actions[slot] = new byte[] { (byte)Adm1266ActionType.EnableBlackBox, (byte)actionRow.GetBlackBoxActionIndex(), 0, 0 };
            }
            else if (actionRow.ActionUIType == Adm1266ActionUIType.Goto)
            {
                // A missing step (or none) jumps to step 0.
                int targetStep = Math.Max(0, tableSteps.IndexOf(actionRow.SeqStepRow));
                actions[slot] = new byte[] { (byte)Adm1266ActionType.Jump, (byte)actionRow.GetGotoActionIndex(), (byte)targetStep, (byte)(targetStep >> 8) };
            }
            else
            {
                throw new NotSupportedException("Action type: " + actionRow.ActionUIType.ToString() + " is not supported!");
            }
        }

        private static void AddAdm1266GroupActionData(List<byte[]> actions, List<byte[]> rules, int slot, int groupStatus, TreeNode<DataRow>[] subActionNodes,
                                                      List<DataSetPrj.Adm1266StepRow> tableSteps, ref int forTimerIndex)
        {
            int offset = actions.Count;
            actions[slot] = new byte[] { (byte)Adm1266ActionType.Group, (byte)groupStatus, (byte)subActionNodes.Length, (byte)offset };
            actions.AddRange(new byte[subActionNodes.Length][]);
            for (int i = 0; i < subActionNodes.Length; i++)
            {
                AddAdm1266ActionData(actions, rules, offset + i, subActionNodes[i], tableSteps, ref forTimerIndex);
            }
        }

        /// <summary>
        /// Writes the rule of node at its slot in the step's rules; the sub-rules of a Logic or
        /// Monitor rule get slots in a row at the end, as does the condition of an IF ... FOR.
        /// </summary>
        private static void AddAdm1266RuleData(List<byte[]> rules, int slot, TreeNode<DataRow> node, ref int forTimerIndex)
        {
            var ruleRow = (DataSetPrj.Adm1266RuleRow)node.Value;
            var subRuleNodes = node.Children.Where(n => n.Value is DataSetPrj.Adm1266RuleRow).ToArray();

            switch (ruleRow.RuleUIType)
            {
                case Adm1266RuleUIType.Rail:
                    rules[slot] = new byte[] { (byte)Adm1266RuleType.Sfd, (byte)(ruleRow.SupplyRailRow.PadRowByMONITOR_PAD.Get1266VxUnifiedIndex() - 1), (byte)ruleRow.SfdStatus, 0 };
                    break;

                case Adm1266RuleUIType.GpioPdio:
                    // Signal rules are GpioPdio rules on their control pad by now
                    // (TransformAdm1266CompileTree).
                    rules[slot] = new byte[] { (byte)(ruleRow.PadRow.IsGpioPad ? Adm1266RuleType.Gpio : Adm1266RuleType.Pdio), ruleRow.PadRow.GetPdioGpioIndex(), (byte)ruleRow.DigitalStatus, 0 };
                    break;

                case Adm1266RuleUIType.Var:
                    rules[slot] = new byte[] { (byte)Adm1266RuleType.Var, ruleRow.PadRow.GetVarIndex(), (byte)ruleRow.VarOperation, (byte)ruleRow.VarOperand };
                    break;

                case Adm1266RuleUIType.Sync:
                    rules[slot] = new byte[] { (byte)Adm1266RuleType.Sync, (byte)ruleRow.SyncId, 0, 0 };
                    break;

                case Adm1266RuleUIType.Timer:
                    rules[slot] = CreateRuleTimerData(null, 0, ruleRow.TimeoutValue);
                    break;

                case Adm1266RuleUIType.ForTimer:
                    {
                        int conditionSlot = rules.Count;
                        rules.Add(null);
                        rules[slot] = CreateRuleTimerData((byte)conditionSlot, (byte)++forTimerIndex, ruleRow.TimeoutValue);
                        AddAdm1266RuleData(rules, conditionSlot, subRuleNodes.First(), ref forTimerIndex);
                    }
                    break;

                case Adm1266RuleUIType.Logic:
                case Adm1266RuleUIType.Monitor:
                    {
                        int offset = rules.Count;
                        if (ruleRow.RuleUIType == Adm1266RuleUIType.Logic)
                        {
                            // Bit 0 is the logic flag (1 for OR), bit 1 the NOT flag.
                            rules[slot] = new byte[] { (byte)Adm1266RuleType.Logic, (byte)((ruleRow.LogicFlag & 0x1) | ((ruleRow.LogicNotFlag & 0x1) << 1)), (byte)subRuleNodes.Length, (byte)offset };
                        }
                        else
                        {
                            rules[slot] = new byte[] { (byte)Adm1266RuleType.Monitor, (byte)subRuleNodes.Length, (byte)offset, 0 };
                        }
                        rules.AddRange(new byte[subRuleNodes.Length][]);
                        for (int i = 0; i < subRuleNodes.Length; i++)
                        {
                            AddAdm1266RuleData(rules, offset + i, subRuleNodes[i], ref forTimerIndex);
                        }
                    }
                    break;

                case Adm1266RuleUIType.MultipleSfd:
                case Adm1266RuleUIType.MultipleGpio:
                case Adm1266RuleUIType.MultiplePdio:
                case Adm1266RuleUIType.MultipleSync:
                    // The 32 bits TrimAdm1266CompileTree packed, low byte first; the low nibble is
                    // already the rule type.
                    rules[slot] = new byte[] { (byte)ruleRow.CompileData, (byte)(ruleRow.CompileData >> 8), (byte)(ruleRow.CompileData >> 16), (byte)(ruleRow.CompileData >> 24) };
                    break;

                default:
                    throw new NotSupportedException("Rule type: " + ruleRow.RuleUIType.ToString() + " is not supported!");
            }
        }

        /// <summary>
        /// Merges the sequence trees recovered from each device into one: the first device's tree
        /// takes the actions of the others' trees, group by group of the same step, without their
        /// copies of Enable BlackBox (every device holds one). Goto actions are pointed at the
        /// step they jump to (their SequenceJumpIndex numbers the steps as CompileAdm1266Sequence
        /// lays them out).
        /// </summary>
        private static TreeNode<DataRow> MergeAdm1266SequenceTree(TreeNode<DataRow>[] trees, DataSetPrj.DeviceRow[] devices, bool generateDebugData)
        {
            var root = trees[0];
            var rootSequenceNodes = GetAdm1266SequenceNodes(root);

            for (int t = 1; t < trees.Length; t++)
            {
                var sequenceNodes = GetAdm1266SequenceNodes(trees[t]);
                for (int s = 0; s < sequenceNodes.Length && s < rootSequenceNodes.Length; s++)
                {
                    var stepNodes = sequenceNodes[s].Children.Where(n => n.Value is DataSetPrj.Adm1266StepRow).ToArray();
                    var rootStepNodes = rootSequenceNodes[s].Children.Where(n => n.Value is DataSetPrj.Adm1266StepRow).ToArray();
                    for (int j = 0; j < stepNodes.Length && j < rootStepNodes.Length; j++)
                    {
                        for (int g = 0; g < stepNodes[j].Children.Count && g < rootStepNodes[j].Children.Count; g++)
                        {
                            foreach (var actionNode in stepNodes[j].Children[g].Children.ToArray())
                            {
                                if ((actionNode.Value as DataSetPrj.Adm1266ActionRow).ActionUIType != Adm1266ActionUIType.EnableBlackBox)
                                {
                                    rootStepNodes[j].Children[g].AddChild(actionNode);
                                }
                            }
                        }
                    }
                }
            }

            var tableSteps = GetAdm1266TableSteps(root);
            foreach (var actionRow in root.GetBfsFlattenNodes(n => n.Value as DataSetPrj.Adm1266ActionRow).Where(r => r != null && r.ActionUIType == Adm1266ActionUIType.Goto))
            {
                if (actionRow.SequenceJumpIndex < tableSteps.Count && tableSteps[actionRow.SequenceJumpIndex] != null)
                {
                    actionRow.SeqStepId = tableSteps[actionRow.SequenceJumpIndex].Id;
                }
            }

            if (generateDebugData)
            {
                DumpCompileNode(root);
            }

            return root;
        }

        /// <summary>
        /// A recovered tree's sequence, then its redundant sequences.
        /// </summary>
        private static TreeNode<DataRow>[] GetAdm1266SequenceNodes(TreeNode<DataRow> tree)
        {
            var sequenceNodes = new List<TreeNode<DataRow>> { tree };
            sequenceNodes.AddRange(tree.Children.Where(n => n.Value is DataSetPrj.Adm1266SequenceRow));
            return sequenceNodes.ToArray();
        }

        /// <summary>
        /// The steps of a tree in step table order, with the step 0 of each sequence as null; a
        /// step's index is its step number.
        /// </summary>
        private static List<DataSetPrj.Adm1266StepRow> GetAdm1266TableSteps(TreeNode<DataRow> tree)
        {
            var tableSteps = new List<DataSetPrj.Adm1266StepRow>();
            foreach (var sequenceNode in GetAdm1266SequenceNodes(tree))
            {
                tableSteps.Add(null);
                tableSteps.AddRange(sequenceNode.Children.Select(n => n.Value).OfType<DataSetPrj.Adm1266StepRow>());
            }
            return tableSteps;
        }

        /// <summary>
        /// A rail rule (not yet added) on the rail that monitors the device's VH or VP pad at
        /// portIndex (VH1-4 are 0-3, VP1 is 4).
        /// </summary>
        private static DataSetPrj.Adm1266RuleRow CreateAdm1266RailRule(DataSetPrj.DeviceRow prjDevRow, byte portIndex, Adm1266SfdRuleStatus status)
        {
            var prjDs = ClassStatic.DbWrapper.DsPrj;
            DataSetPrj.PadRow padRow = portIndex < ClassAdmChip.Adm1266_VH_PadsNumber
                ? prjDevRow.GetPadRow("VH" + (portIndex + 1))
                : prjDevRow.GetPadRow("VP" + (portIndex - ClassAdmChip.Adm1266_VH_PadsNumber + 1));

            var ruleRow = prjDs.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Rail);
            ruleRow.SupplyRailRow = prjDs.SupplyRail.FirstOrDefault(r => !r.IsSignal && r.PadRowByMONITOR_PAD == padRow);
            ruleRow.SfdStatus = (int)status;
            return ruleRow;
        }

        /// <summary>
        /// A rule (not yet added) on a PDIO or GPIO; when the pad is the control pin of a signal,
        /// a rule on the signal, as CompileAdm1266Sequence compiles both the same way.
        /// </summary>
        private static DataSetPrj.Adm1266RuleRow CreateAdm1266GpioPdioOrSignalRule(DataSetPrj.PadRow padRow, Adm1266DigitalPadStatus status)
        {
            var prjDs = ClassStatic.DbWrapper.DsPrj;
            var signalRow = prjDs.SupplyRail.FirstOrDefault(r => r.IsSignal && r.PadRowByENABLE_PAD == padRow);

            DataSetPrj.Adm1266RuleRow ruleRow;
            if (signalRow == null)
            {
                ruleRow = prjDs.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.GpioPdio);
                ruleRow.PadRow = padRow;
            }
            else
            {
                ruleRow = prjDs.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Signal);
                ruleRow.SupplyRailRow = signalRow;
            }
            ruleRow.DigitalStatus = (int)status;
            return ruleRow;
        }

        #endregion

        #region Adm1266 Logic

        /// <summary>
        /// The logic data of each device, a row per device in Device order: two length bytes (low
        /// first, counting themselves, the logic data and the CRC), the data CompileAdm1266Logic
        /// gives, then the CRC-8 of the bytes before it. Null when the logic does not compile.
        /// </summary>
        private static byte[,] Generate1266LogicData()
        {
            Dictionary<DataSetPrj.DeviceRow, byte[]> devsLogic;
            string errMsg;
            if (!CompileAdm1266Logic(out devsLogic, out errMsg))
            {
                AppMessage.Raise(AppMessageType.InstantError, errMsg);
                return null;
            }

            var devices = ClassStatic.DbWrapper.DsPrj.Device;
            byte[,] data = new byte[devices.Count, devsLogic.Values.Max(d => d.Length) + 3];
            for (int i = 0; i < devices.Count; i++)
            {
                byte[] logic = devsLogic[devices[i]];
                int length = logic.Length + 3;
                data[i, 0] = (byte)(length & 0xFF);
                data[i, 1] = (byte)((length >> 8) & 0xFF);
                for (int j = 0; j < logic.Length; j++)
                {
                    data[i, j + 2] = logic[j];
                }
                data[i, length - 1] = ClassStatic.crc8(data, i, true, true, length - 1);
            }
            return data;
        }

        #endregion
    }
}
