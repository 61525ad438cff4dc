using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Members of the ADM1266 sequence, logic and fan tables of the project dataset that its
    /// schema (DataSetPrj.xsd) cannot generate.
    /// </summary>
    public partial class DataSetPrj
    {
        /// <summary>
        /// Copies every column value except the auto-increment ones (the copy keeps its own Id).
        /// </summary>
        private static void CopyRowValues(DataRow source, DataRow target)
        {
            foreach (DataColumn column in source.Table.Columns)
            {
                if (!column.AutoIncrement)
                {
                    target[column] = source[column];
                }
            }
        }

        public partial class Adm1266SequenceDataTable
        {
            /// <summary>
            /// New user sequence: it has a name (the empty name is the placeholder sequence) and is
            /// not selected. The caller adds it.
            /// </summary>
            public Adm1266SequenceRow NewSeqRow()
            {
                Adm1266SequenceRow row = NewAdm1266SequenceRow();
                row.Name = "Sequence";
                return row;
            }

            /// <summary>
            /// The sequence selected by the user, or null; a null selection flag counts as false.
            /// </summary>
            public Adm1266SequenceRow UserSelectedSeq
            {
                get { return this.FirstOrDefault(r => !r.IsIsUserSelectedNull() && r.IsUserSelected); }
            }
        }

        public partial class Adm1266SequenceRow
        {
            /// <summary>
            /// Sequences made by the user have a name; the placeholder sequence of a new project,
            /// which holds the empty step, has none.
            /// </summary>
            public bool IsUserSequence
            {
                get { return Name != string.Empty; }
            }

            /// <summary>
            /// A top-level sequence; the redundant sequences below it have it as parent.
            /// </summary>
            public bool IsMainSequence
            {
                get { return Adm1266SequenceRowParent == null; }
            }

            public Adm1266StepRow[] GetOrderedStepRows()
            {
                return GetAdm1266StepRows().OrderBy(r => r.Order).ToArray();
            }
        }

        public partial class Adm1266StepDataTable
        {
            /// <summary>
            /// Creates and adds a step at the end of the sequence, with its Enter, Loop and Exit
            /// action groups, which are where actions get added.
            /// </summary>
            public Adm1266StepRow AddStepRow(Adm1266SequenceRow seq)
            {
                Adm1266StepRow stepRow = NewAdm1266StepRow();
                stepRow.Name = "State " + (seq.GetAdm1266StepRows().Length + 1).ToString();
                stepRow.Order = (Count > 0 ? this.Max(r => r.Order) : 0) + 1;
                stepRow.Adm1266SequenceRow = seq;
                AddAdm1266StepRow(stepRow);

                Adm1266ActionDataTable actionTable = ((DataSetPrj)DataSet).Adm1266Action;
                foreach (Adm1266ActionGroupType groupType in new[] { Adm1266ActionGroupType.Enter, Adm1266ActionGroupType.Loop, Adm1266ActionGroupType.Exit })
                {
                    Adm1266ActionRow groupRow = actionTable.NewActionRow(Adm1266ActionUIType.Group);
                    groupRow.GroupStatus = (int)groupType;
                    groupRow.Adm1266StepRow = stepRow;
                    actionTable.AddAdm1266ActionRow(groupRow);
                }
                return stepRow;
            }

            /// <summary>
            /// Removes a step; its actions and rules go with it through the relations. A sequence
            /// whose power-good state it was has none afterwards.
            /// </summary>
            public void RemoveStepRow(Adm1266StepRow stepRow)
            {
                Adm1266SequenceRow seqRow = stepRow.Adm1266SequenceRow;
                if (seqRow != null && !seqRow.IsPowerGoodStepIdNull() && seqRow.PowerGoodStepId == stepRow.Id)
                {
                    seqRow.SetPowerGoodStepIdNull();
                }
                RemoveAdm1266StepRow(stepRow);
            }
        }

        public partial class Adm1266StepRow
        {
            /// <summary>
            /// The top-level actions of the step, which are its action groups.
            /// </summary>
            public Adm1266ActionRow[] GetGroupActionRows()
            {
                return GetAdm1266ActionRows().OrderBy(r => r.Order).ToArray();
            }

            /// <summary>
            /// Every action of the step, groups included, in reading order: each action is
            /// followed by its own sub-actions.
            /// </summary>
            public IEnumerable<Adm1266ActionRow> GetAllActions()
            {
                Stack<Adm1266ActionRow> stack = new Stack<Adm1266ActionRow>(GetGroupActionRows().Reverse());
                while (stack.Count > 0)
                {
                    Adm1266ActionRow actionRow = stack.Pop();
                    yield return actionRow;
                    foreach (Adm1266ActionRow subActionRow in actionRow.GetOrderedActionRows().Reverse())
                    {
                        stack.Push(subActionRow);
                    }
                }
            }
        }

        public partial class Adm1266ActionDataTable
        {
            /// <summary>
            /// New action of the given type under the given parent, placed after every action in
            /// the table. The caller adds it.
            /// </summary>
            public Adm1266ActionRow NewActionRow(Adm1266ActionUIType type, Adm1266ActionRow parent = null)
            {
                Adm1266ActionRow row = NewAdm1266ActionRow();
                row.ActionUIType = type;
                row.Order = NextOrder();
                if (parent != null)
                {
                    row.Adm1266ActionRowParent = parent;
                }
                return row;
            }

            private int lastOrder;

            /// <summary>
            /// An Order above every row of the table and every Order given before, so rows made
            /// together before they are added (an IF with its branches) never share one.
            /// </summary>
            internal int NextOrder()
            {
                lastOrder = System.Math.Max(lastOrder, Count > 0 ? this.Max(r => r.Order) : 0) + 1;
                return lastOrder;
            }
        }

        public partial class Adm1266ActionRow
        {
            public Adm1266ActionUIType ActionUIType
            {
                get { return (Adm1266ActionUIType)Type; }
                set { Type = (int)value; }
            }

            /// <summary>
            /// The IF actions, which own a rule and hold the actions of their branches.
            /// </summary>
            public bool IsRuleAction
            {
                get
                {
                    Adm1266ActionUIType type = ActionUIType;
                    return type == Adm1266ActionUIType.If || type == Adm1266ActionUIType.IfElse ||
                        type == Adm1266ActionUIType.IfMonitor || type == Adm1266ActionUIType.IfForTimer;
                }
            }

            /// <summary>
            /// IsBelongToIf, with an unset flag read as false (the ELSE branch).
            /// </summary>
            public bool ValidIsBelongToIf
            {
                get { return !IsIsBelongToIfNull() && IsBelongToIf; }
            }

            // Values the compiler works with while it builds the firmware data; they are not
            // saved with the project.
            public Adm1266ActionType FirmwareActionType { get; set; }
            public bool RuleActionSyncValid { get; set; }
            public int RuleActionSyncIndex { get; set; }
            public int SequenceJumpIndex { get; set; }
            public byte MultiPdioGpioStartIndex { get; set; }
            public byte MultiplePdioGpioMask { get; set; }
            public byte MultiplePdioGpioOutput { get; set; }

            /// <summary>
            /// The step a Goto action jumps to (SeqStepId), or null when none is chosen.
            /// </summary>
            public Adm1266StepRow SeqStepRow
            {
                get { return IsSeqStepIdNull() ? null : ((DataSetPrj)Table.DataSet).Adm1266Step.FindById(SeqStepId); }
            }

            public Adm1266ActionRow[] GetOrderedActionRows()
            {
                return GetAdm1266ActionRows().OrderBy(r => r.Order).ToArray();
            }

            /// <summary>
            /// The rule of an IF action, or null when it has none.
            /// </summary>
            public Adm1266RuleRow GetRuleRow()
            {
                return GetAdm1266RuleRows().FirstOrDefault();
            }

            /// <summary>
            /// Number (from 1) of this Enable BlackBox action among those of its sequence, in step
            /// order.
            /// </summary>
            public int GetBlackBoxActionIndex()
            {
                List<Adm1266ActionRow> blackBoxRows = GetOwnerStepRow().Adm1266SequenceRow.GetOrderedStepRows()
                    .SelectMany(s => s.GetAllActions())
                    .Where(r => r.ActionUIType == Adm1266ActionUIType.EnableBlackBox)
                    .ToList();
                return blackBoxRows.IndexOf(this) + 1;
            }

            /// <summary>
            /// Index (from 0) of this Goto action among the Gotos of its step, numbered as the
            /// sequence graph numbers them: Gotos to the same step are counted together.
            /// </summary>
            public int GetGotoActionIndex()
            {
                List<Adm1266ActionRow> gotoRows = GetOwnerStepRow().GetAllActions()
                    .Where(r => r.ActionUIType == Adm1266ActionUIType.Goto)
                    .GroupBy(r => r.SeqStepRow)
                    .SelectMany(g => g)
                    .ToList();
                return gotoRows.IndexOf(this);
            }

            /// <summary>
            /// Whether a sub-action of the given type exists; with isIf given, only in that branch
            /// (true: IF, false: ELSE).
            /// </summary>
            public bool CheckSubActionExits(Adm1266ActionUIType type, bool? isIf)
            {
                return GetAdm1266ActionRows().Any(r => r.ActionUIType == type && (isIf == null || r.ValidIsBelongToIf == isIf.Value));
            }

            /// <summary>
            /// The device whose pin the action drives: its pad's device, or for a rail or signal
            /// the device of the enable pad. Actions that drive no pin (Goto, groups, IF) run on
            /// the token device.
            /// </summary>
            public DeviceRow GetDeviceThatActionIsUsing(DeviceRow tokenDevice)
            {
                switch (ActionUIType)
                {
                    case Adm1266ActionUIType.SetSinglePdioGpio:
                    case Adm1266ActionUIType.SetVar:
                    case Adm1266ActionUIType.StartTimer:
                    case Adm1266ActionUIType.StopTimer:
                    case Adm1266ActionUIType.SetTimer:
                        return PadRow == null ? null : PadRow.DeviceRow;
                    case Adm1266ActionUIType.EnableSingleRail:
                    case Adm1266ActionUIType.DisableSingleRail:
                    case Adm1266ActionUIType.SetSingleSignal:
                        return SupplyRailRow == null || SupplyRailRow.PadRowByENABLE_PAD == null ? null : SupplyRailRow.PadRowByENABLE_PAD.DeviceRow;
                    default:
                        return tokenDevice;
                }
            }

            /// <summary>
            /// The node of this action's rule in the compile tree being trimmed
            /// (ClassCompiler.Adm1266TrimmedTree); null for an action with no rule.
            /// </summary>
            public TreeNode<DataRow> GetParentRuleOnActionTreeNodeOnRuleActionLevel()
            {
                return ClassCompiler.Adm1266TrimmedTree.GetBfsFlattenNodes(n => n).First(n => n.Value == this).Children.FirstOrDefault(c => c.Value is Adm1266RuleRow);
            }

            /// <summary>
            /// Adds a copy of this action, with copies of its rules and sub-actions, after every
            /// action in the table. The copy keeps this action's parent until the caller moves it.
            /// </summary>
            public Adm1266ActionRow Copy()
            {
                return CopyInto(null);
            }

            private Adm1266ActionRow CopyInto(Adm1266ActionRow parentRow)
            {
                Adm1266ActionDataTable actionTable = (Adm1266ActionDataTable)Table;
                Adm1266ActionRow copyRow = actionTable.NewAdm1266ActionRow();
                CopyRowValues(this, copyRow);
                copyRow.Order = actionTable.NextOrder();
                if (parentRow != null)
                {
                    copyRow.Adm1266ActionRowParent = parentRow;
                }
                actionTable.AddAdm1266ActionRow(copyRow);

                foreach (Adm1266RuleRow ruleRow in GetAdm1266RuleRows())
                {
                    ruleRow.CopyInto(copyRow, null);
                }
                foreach (Adm1266ActionRow subActionRow in GetOrderedActionRows())
                {
                    subActionRow.CopyInto(copyRow);
                }
                return copyRow;
            }

            /// <summary>
            /// Only top-level actions (the groups) are linked to a step; the others are found
            /// through their parents. Null when the chain ends without a step or reaches a row in
            /// no table (one the compiler made).
            /// </summary>
            public Adm1266StepRow GetOwnerStepRow()
            {
                Adm1266ActionRow actionRow = this;
                while (actionRow != null && actionRow.RowState != DataRowState.Detached && actionRow.Adm1266StepRow == null)
                {
                    actionRow = actionRow.Adm1266ActionRowParent;
                }
                return actionRow != null && actionRow.RowState != DataRowState.Detached ? actionRow.Adm1266StepRow : null;
            }
        }

        public partial class Adm1266RuleDataTable
        {
            /// <summary>
            /// New rule of the given type, owned by the action (top rule of an IF) or by a parent
            /// rule. The caller adds it.
            /// </summary>
            public Adm1266RuleRow NewRuleRow(Adm1266RuleUIType type, Adm1266ActionRow action = null, Adm1266RuleRow timeRule = null)
            {
                Adm1266RuleRow row = NewAdm1266RuleRow();
                row.RuleUIType = type;
                if (action != null)
                {
                    row.Adm1266ActionRow = action;
                }
                if (timeRule != null)
                {
                    row.Adm1266RuleRowParent = timeRule;
                }
                return row;
            }
        }

        public partial class Adm1266RuleRow
        {
            public Adm1266RuleUIType RuleUIType
            {
                get { return (Adm1266RuleUIType)Type; }
                set { Type = (int)value; }
            }

            // Values the compiler works with while it builds the firmware data; they are not
            // saved with the project.
            public int SyncId { get; set; }
            public uint CompileData { get; set; }

            /// <summary>
            /// The action that holds the rule: its own, or that of the top rule above it. Null when
            /// the chain ends without one or reaches a row in no table (one the compiler made).
            /// </summary>
            public Adm1266ActionRow GetOwnerActionRow()
            {
                Adm1266RuleRow ruleRow = this;
                while (ruleRow != null && ruleRow.RowState != DataRowState.Detached && ruleRow.Adm1266ActionRow == null)
                {
                    ruleRow = ruleRow.Adm1266RuleRowParent;
                }
                return ruleRow != null && ruleRow.RowState != DataRowState.Detached ? ruleRow.Adm1266ActionRow : null;
            }

            /// <summary>
            /// The sub-rules, in the order they were added.
            /// </summary>
            public Adm1266RuleRow[] GetOrderedRuleRows()
            {
                return GetAdm1266RuleRows().OrderBy(r => r.Id).ToArray();
            }

            /// <summary>
            /// The device the rule reads: the monitor pad's device for a rail, the enable pad's
            /// for a signal, the pad's for a pin, timer or var; null for rules that only group
            /// others.
            /// </summary>
            public DeviceRow GetDevice()
            {
                switch (RuleUIType)
                {
                    case Adm1266RuleUIType.Rail:
                        return SupplyRailRow == null || SupplyRailRow.PadRowByMONITOR_PAD == null ? null : SupplyRailRow.PadRowByMONITOR_PAD.DeviceRow;
                    case Adm1266RuleUIType.Signal:
                        return SupplyRailRow == null || SupplyRailRow.PadRowByENABLE_PAD == null ? null : SupplyRailRow.PadRowByENABLE_PAD.DeviceRow;
                    case Adm1266RuleUIType.GpioPdio:
                    case Adm1266RuleUIType.Timer:
                    case Adm1266RuleUIType.Var:
                        return PadRow == null ? null : PadRow.DeviceRow;
                    default:
                        return null;
                }
            }

            internal void CopyInto(Adm1266ActionRow actionRow, Adm1266RuleRow parentRuleRow)
            {
                Adm1266RuleDataTable ruleTable = (Adm1266RuleDataTable)Table;
                Adm1266RuleRow copyRow = ruleTable.NewAdm1266RuleRow();
                CopyRowValues(this, copyRow);
                if (actionRow != null)
                {
                    copyRow.Adm1266ActionRow = actionRow;
                }
                else
                {
                    copyRow.Adm1266RuleRowParent = parentRuleRow;
                }
                ruleTable.AddAdm1266RuleRow(copyRow);

                foreach (Adm1266RuleRow subRuleRow in GetOrderedRuleRows())
                {
                    subRuleRow.CopyInto(null, copyRow);
                }
            }
        }

        public partial class Adm1266LogicDataTable
        {
            /// <summary>
            /// Gives every row whose Order is still 0 the next free Order, in table order, so each
            /// row has its own place.
            /// </summary>
            public void UpdateOrder()
            {
                int order = Count > 0 ? this.Max(r => r.Order) : 0;
                foreach (Adm1266LogicRow row in this.Where(r => r.Order == 0).ToArray())
                {
                    row.Order = ++order;
                }
            }
        }

        public partial class Adm1266LogicRow
        {
            public Adm1266LogicType LogicType
            {
                get { return (Adm1266LogicType)Type; }
                set { Type = (int)value; }
            }

            public bool IsInput
            {
                get
                {
                    Adm1266LogicType type = LogicType;
                    return type == Adm1266LogicType.RailInput || type == Adm1266LogicType.PdioGpioInput ||
                        type == Adm1266LogicType.SignalInput || type == Adm1266LogicType.VarInput;
                }
            }

            public bool IsOutput
            {
                get
                {
                    Adm1266LogicType type = LogicType;
                    return type == Adm1266LogicType.PdioGpioOutput || type == Adm1266LogicType.SignalOutput ||
                        type == Adm1266LogicType.VarOutput;
                }
            }

            public bool IsGate
            {
                get { return LogicType == Adm1266LogicType.AndGate || LogicType == Adm1266LogicType.OrGate; }
            }

            /// <summary>
            /// The inputs of this logic, in order.
            /// </summary>
            public Adm1266LogicRow[] GetOrderedLogicRow()
            {
                return GetAdm1266LogicRows().OrderBy(r => r.Order).ToArray();
            }

            /// <summary>
            /// The output at the top of this logic's tree.
            /// </summary>
            public Adm1266LogicRow GetLogicRoot()
            {
                Adm1266LogicRow row = this;
                while (row.Adm1266LogicRowParent != null)
                {
                    row = row.Adm1266LogicRowParent;
                }
                return row;
            }

            /// <summary>
            /// The pin of the logic: a rail input's monitor pad, a signal's enable pad, otherwise
            /// the pad itself.
            /// </summary>
            public PadRow GetRelatedPadRow()
            {
                switch (LogicType)
                {
                    case Adm1266LogicType.RailInput:
                        return SupplyRailRow == null ? null : SupplyRailRow.PadRowByMONITOR_PAD;
                    case Adm1266LogicType.SignalInput:
                    case Adm1266LogicType.SignalOutput:
                        return SupplyRailRow == null ? null : SupplyRailRow.PadRowByENABLE_PAD;
                    default:
                        return PadRow;
                }
            }

            /// <summary>
            /// Number of leaves in the subtree: the rows it takes in the logic view.
            /// </summary>
            public int GetSubTreeBreadth()
            {
                Adm1266LogicRow[] children = GetAdm1266LogicRows();
                return children.Length == 0 ? 1 : children.Sum(r => r.GetSubTreeBreadth());
            }

            /// <summary>
            /// Number of levels in the subtree, this row included: the columns it takes.
            /// </summary>
            public int GetSubTreeDepth()
            {
                Adm1266LogicRow[] children = GetAdm1266LogicRows();
                return 1 + (children.Length == 0 ? 0 : children.Max(r => r.GetSubTreeDepth()));
            }

            /// <summary>
            /// Level of this row counted from its root, which is at 1.
            /// </summary>
            public int GetDepth()
            {
                int depth = 1;
                for (Adm1266LogicRow row = Adm1266LogicRowParent; row != null; row = row.Adm1266LogicRowParent)
                {
                    depth++;
                }
                return depth;
            }
        }

        public partial class Adm1266FanSettingDataTable
        {
            /// <summary>
            /// New fan setting with a valid type, speed mode and sensor (the column value 0 matches
            /// none). The caller adds it.
            /// </summary>
            public Adm1266FanSettingRow NewFanSettingRow()
            {
                Adm1266FanSettingRow row = NewAdm1266FanSettingRow();
                row.FanTypeTyped = Adm1266FanType.TwoWire;
                row.SpeedModeTyped = Adm1266FanSpeedMode.Fixed;
                row.TemperatureSensorSourceTyped = Adm1266FanTemperatureSensorSource.Internal;
                return row;
            }
        }

        public partial class Adm1266FanSettingRow
        {
            public Adm1266FanType FanTypeTyped
            {
                get { return (Adm1266FanType)FanType; }
                set { FanType = (int)value; }
            }

            public Adm1266FanSpeedMode SpeedModeTyped
            {
                get { return (Adm1266FanSpeedMode)SpeedMode; }
                set { SpeedMode = (int)value; }
            }

            public Adm1266FanTemperatureSensorSource TemperatureSensorSourceTyped
            {
                get { return (Adm1266FanTemperatureSensorSource)TemperatureSensorSource; }
                set { TemperatureSensorSource = (int)value; }
            }
        }
    }
}
