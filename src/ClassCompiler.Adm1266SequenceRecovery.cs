/*
 * Rebuilds the project's sequence, step, action and rule rows from one binary sequence image per
 * device, alongside helpers that encode a timer descriptor, collect the devices a subtree uses,
 * and resolve the pad and level of a pad action. RecoverAdm1266Sequence decodes each image with
 * RecoverAdm1266SequenceTreeNode, which walks the header and sequence entries and passes each
 * step's actions to AddAdm1266Action. That method recurses into groups and If branches and calls
 * AddAdm1266Rule, which recurses into nested rules. The per-device trees are merged, named rows
 * already in the shared dataset at ClassStatic.DbWrapper.DsPrj are removed, and the merged tree is
 * added breadth-first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlTypes;
using System.Windows.Forms;
using System.Resources;
using System.Threading;

namespace Super_Sequencer_Designer
{
    public partial class ClassCompiler
    {
        /// <summary>
        /// Builds a 4-byte timer descriptor. Byte 0 is 3 and byte 1 is the rule index, or 0 when
        /// none is given. Bytes 2-3 hold a little-endian word: bit 0 is set when ruleIndex is
        /// non-null, timerIndex starts at bit 1, and (freqPow &lt;&lt; 4 | freq) starts at bit 6.
        /// The Timeout branch of AddAdm1266Rule reads this word back. Example: freq 2, freqPow 5,
        /// ruleIndex 0 and timerIndex 0 give countAndFreq 0x52 and word 0x1481, so the result is 03
        /// 00 81 14.
        /// </summary>
        private static byte[] CreateRuleTimerData(byte? ruleIndex = null, byte timerIndex=0, double timeout=0)
        {
            int freq;
            double freqFactor;
            int freqPow;

            TimerValueConverter.GetScaleValue(timeout, out freq, out freqFactor, out freqPow);
            int countAndFreq = (freqPow << 4) | freq;

            byte[] data = new byte[4];
            data[0] = 3; //constant value for timer

            ushort word = 0;
            if (ruleIndex!=null) {
                data[1] = (byte)ruleIndex;
                word |= 1; //set LSB=1 to indicate we will use Timer Rule branch
            }

            word |= (ushort)(timerIndex << 1);
            // The ushort cast keeps 16 bits, so only bits 0-9 of countAndFreq survive: freq in
            // bits 6-9 and the low 6 bits of freqPow in bits 10-15.
            word |= (ushort)(countAndFreq << 6);
            data[2] = (byte)(word);
            data[3] = (byte)(word >> 8);

            return data;
        }

        /// <summary>
        /// Returns the distinct devices that a subtree's rules and actions refer to, sorted by I2C
        /// address, and may fill in tokenDevice. Any EnableBlackBox action in the subtree makes it
        /// return every project device, regardless of includeRule and includeAction. Otherwise
        /// rules contribute when includeRule is set and actions contribute when includeAction is
        /// set, and null results and repeated devices are dropped.
        /// </summary>
        private static DataSetPrj.DeviceRow[] GetUsedDevices(TreeNode<DataRow> node, bool includeRule, bool includeAction, ref DataSetPrj.DeviceRow tokenDevice)
        {
            var devList = new List<DataSetPrj.DeviceRow>();
            // case for "Enable Blackbox"
            if (node.GetBfsFlattenNodes(n => n.Value as DataSetPrj.Adm1266ActionRow).Any(r => r != null && r.ActionUIType == Adm1266ActionUIType.EnableBlackBox))
            {
                devList.AddRange(ClassStatic.DbWrapper.DsPrj.Device.OrderBy(d => d.I2C_ADDRESS));
            }
            else
            {
                // obtain used devices
                foreach (var r in node.GetBfsFlattenNodes(n => n.Value))
                {
                    DataSetPrj.DeviceRow devRow = null;
                    if (includeRule && r is DataSetPrj.Adm1266RuleRow)
                    {
                        devRow = (r as DataSetPrj.Adm1266RuleRow).GetDevice();
                    }
                    else if (includeAction && r is DataSetPrj.Adm1266ActionRow)
                    {
                        devRow = (r as DataSetPrj.Adm1266ActionRow).GetDeviceThatActionIsUsing(tokenDevice);
                    }
                    if (devRow != null && !devList.Contains(devRow))
                    {
                        devList.Add(devRow);
                    }
                }
            }
            // order devices by I2C address
            devList = devList.OrderBy(r => r.I2C_ADDRESS).ToList();

            // If there is no Device in the list (e.g. Timer Seq), add the device with the lowest I2C address.
            if (tokenDevice == null)
            {
                // Only when nothing was found and the subtree contains a Goto is the project's
                // lowest-address device added, so a jump-only subtree still gets a device. A
                // tokenDevice passed in non-null is left unchanged; a null one becomes the first,
                // lowest-address entry or stays null.
                if (devList.Count == 0)
                {
                    if (node.GetBfsFlattenNodes(n => n.Value as DataSetPrj.Adm1266ActionRow).Any(r => r != null && r.ActionUIType == Adm1266ActionUIType.Goto))
                    {
                        var lowestI2C = ClassStatic.DbWrapper.DsPrj.Device.OrderBy(d => d.I2C_ADDRESS).FirstOrDefault();
                        if (lowestI2C != null)
                            devList.Add(lowestI2C);
                    }
                }
                tokenDevice = devList.FirstOrDefault();
            }
            return devList.ToArray();
        }

        /// <summary>
        /// Resolves the pad row, its PDIO/GPIO index and the level to drive for a pad-setting
        /// action. SetSinglePdioGpio uses the action's own pad and Output, and SetSingleSignal uses
        /// the rail's enable pad with Output. Every other UI type is treated as a rail enable or
        /// disable on that enable pad, and the level is derived from the rail polarity.
        /// </summary>
        private static void GetAdm1266PdioGpioInfo(DataSetPrj.Adm1266ActionRow actionRow, out DataSetPrj.PadRow padRow, out int index, out Adm1266DigitalPadStatus output)
        {
            padRow = null;
            index = 0;
            output = Adm1266DigitalPadStatus.Low;
            if (actionRow.ActionUIType == Adm1266ActionUIType.SetSinglePdioGpio)
            {
                padRow = actionRow.PadRow;
                output = (Adm1266DigitalPadStatus)actionRow.Output;
            }
            else if (actionRow.ActionUIType == Adm1266ActionUIType.SetSingleSignal)
            {
                padRow = actionRow.SupplyRailRow.PadRowByENABLE_PAD;
                output = (Adm1266DigitalPadStatus)actionRow.Output;
            }
            else
            {
                padRow = actionRow.SupplyRailRow.PadRowByENABLE_PAD; ;
                bool enable = actionRow.ActionUIType == Adm1266ActionUIType.EnableSingleRail;
                // Enabling a rail whose Polarity is true, or disabling one whose Polarity is
                // false, drives High; the other two combinations drive Low.
                output = (enable == actionRow.SupplyRailRow.Polarity) ? Adm1266DigitalPadStatus.High : Adm1266DigitalPadStatus.Low;
            }

            index = padRow.GetPdioGpioIndex();
        }

        public static void RecoverAdm1266Sequence(IDictionary<DataSetPrj.DeviceRow, Byte[]> sequenceData, string[] stepNames, bool generateDebugData)
        {
            // step1: read hex data and build TreeNodes
            var treeList = new List<TreeNode<DataRow>>();
            var prjDevList = new List<DataSetPrj.DeviceRow>();
            foreach (var pair in sequenceData)
            {
                // A null tree means the image declares zero sequences. prjDevList is filled in
                // step with treeList, so index n of both lists refers to the same device when they
                // are merged.
                var tree = RecoverAdm1266SequenceTreeNode(pair.Value, pair.Key, stepNames);
                if (tree == null) continue;
                treeList.Add(tree);
                prjDevList.Add(pair.Key);
            }
            if (treeList.Count == 0)
            {
                return;
            }

            //Clear old data
            // Steps and sequences are cleared only after at least one tree was decoded.
            for (int i = 0; i < ClassStatic.DbWrapper.DsPrj.Adm1266Step.Count; )
            {
                var stepRow = ClassStatic.DbWrapper.DsPrj.Adm1266Step[i];
                // Rows with an empty name are kept. i advances only past a kept row, because
                // removing a row moves the next one into position i; the sequence loop below works
                // the same way.
                if (stepRow.Name != string.Empty)
                {
                    ClassStatic.DbWrapper.DsPrj.Adm1266Step.RemoveAdm1266StepRow(stepRow);
                }
                else
                {
                    i++;
                }
            }
            for (int i = 0; i < ClassStatic.DbWrapper.DsPrj.Adm1266Sequence.Count; )
            {
                var seqRow = ClassStatic.DbWrapper.DsPrj.Adm1266Sequence[i];
                if (seqRow.Name != string.Empty)
                {
                    ClassStatic.DbWrapper.DsPrj.Adm1266Sequence.RemoveAdm1266SequenceRow(seqRow);
                }
                else
                {
                    i++;
                }
            }
            // step2: merge trees and add to database
            var newRoot = MergeAdm1266SequenceTree(treeList.ToArray(), prjDevList.ToArray(), generateDebugData);
            var prjDs = ((newRoot.Value as DataSetPrj.Adm1266SequenceRow).Table.DataSet as DataSetPrj);
            var seqTreeNodeList = new List<TreeNode<DataRow>>();
            // do bfs to append the rest
            {
                // Both counters run over the whole tree, not per parent, so Order follows
                // breadth-first visiting order. Example: a step with actions X (a group) and Y,
                // where the group holds Z, gives X, Y, Z the Orders 1, 2, 3.
                int stepOrder = 1;
                int actionOrder = 1;

                var queue = new Queue<TreeNode<DataRow>>();
                queue.Enqueue(newRoot);
                while (queue.Count > 0)
                {
                    var node = queue.Dequeue();

                    // Each row is linked to its parent row before it is added. Children are
                    // enqueued only after their parent has been handled, so a parent row is
                    // already in its table when its children are linked to it.
                    var seqRow = node.Value as DataSetPrj.Adm1266SequenceRow;
                    if (seqRow != null)
                    {
                        seqTreeNodeList.Add(node);
                        // set value
                        if (node.Parent != null)
                        {
                            seqRow.Adm1266SequenceRowParent = node.Parent.Value as DataSetPrj.Adm1266SequenceRow;
                        }
                        prjDs.Adm1266Sequence.AddAdm1266SequenceRow(seqRow);
                    }
                    else
                    {
                        var stepRow = node.Value as DataSetPrj.Adm1266StepRow;
                        if (stepRow!=null)
                        {
                            // append step
                            stepRow.Adm1266SequenceRow = node.Parent.Value as DataSetPrj.Adm1266SequenceRow;
                            stepRow.Order = stepOrder++;
                            prjDs.Adm1266Step.AddAdm1266StepRow(stepRow);
                        }
                        else
                        {
                            var actionRow = node.Value as DataSetPrj.Adm1266ActionRow;
                            if (actionRow !=null)
                            {
                                // append action
                                var parentStepRow = node.Parent.Value as DataSetPrj.Adm1266StepRow;
                                var parentActionRow = node.Parent.Value as DataSetPrj.Adm1266ActionRow;
                                if (parentStepRow != null)
                                {
                                    actionRow.Adm1266StepRow = parentStepRow;
                                }
                                else
                                {
                                    actionRow.Adm1266ActionRowParent = parentActionRow;
                                }
                                actionRow.Order = actionOrder++;
                                prjDs.Adm1266Action.AddAdm1266ActionRow(actionRow);
                            }
                            else
                            {
                                var ruleRow = node.Value as DataSetPrj.Adm1266RuleRow;
                                // Nodes of any other row type are skipped, and because of continue
                                // their children are never enqueued.
                                if (ruleRow == null) //should not happen
                                    continue;
                                //append rule
                                var parentActionRow = node.Parent.Value as DataSetPrj.Adm1266ActionRow;
                                var parentRuleRow = node.Parent.Value as DataSetPrj.Adm1266RuleRow;
                                if (parentActionRow != null)
                                {
                                    ruleRow.Adm1266ActionRow = parentActionRow;
                                }
                                else
                                {
                                    ruleRow.Adm1266RuleRowParent = parentRuleRow;
                                }
                                prjDs.Adm1266Rule.AddAdm1266RuleRow(ruleRow);
                            }
                        }
                    }
                    ClassStatic.EnqueueRange(queue, node.Children);
                }
                //append states power good
                foreach (var node in seqTreeNodeList)
                {
                    // Tag holds the 1-based power-good step number from the sequence entry. It is
                    // applied to the sequence's steps sorted by Order, which only works once every
                    // step has been added above. Example: Tag 3 stores the Id of the third ordered
                    // step.
                    if (node.Tag!=null)
                    {
                        int nStepIdx = (int)node.Tag;
                        if (nStepIdx>0)
                        {
                            var seqRow = node.Value as DataSetPrj.Adm1266SequenceRow;
                            seqRow.PowerGoodStepId = seqRow.GetOrderedStepRows()[nStepIdx - 1].Id;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes one device's image into a tree: a root sequence row, a child sequence row for
        /// each redundant entry, then step rows with their action and rule rows. The image starts
        /// with an 8-byte header and one 8-byte entry per sequence, followed by the step, action
        /// and rule descriptor lists back to back. Step, action and rule rows are created with the
        /// typed New…Row methods, and RecoverAdm1266Sequence adds them to their tables later. As a
        /// side effect, prjDevRow.IsFirstToken is written from each entry's first step read.
        /// </summary>
        public static TreeNode<DataRow> RecoverAdm1266SequenceTreeNode(byte[] data, DataSetPrj.DeviceRow prjDevRow, string[] stepNames)
        {
            var prjDs = ClassStatic.DbWrapper.DsPrj;
            var seqRow = prjDs.Adm1266Sequence.NewSeqRow();
            seqRow.IsUserSelected = true;
            var seqTree = new TreeNode<DataRow>(seqRow);

            int nSeqNum = data[0];
            if (nSeqNum == 0)
                return null;

            //skip powerup seq status and power down seq status
            int nPowerupStatus = data[1];

            //get offset
            int stepListOffset = 8 + 8* nSeqNum;
            // Header bytes 2-3 and 4-5 are little-endian counts of step and action descriptors.
            // Example: 2 sequences put the step list at 8 + 16 = 24, and 10 steps put the action
            // list at 24 + 10 × Adm1266_StepDescriptorSize.
            int actionListOffset = stepListOffset + ClassAdmChip.Adm1266_StepDescriptorSize * (data[2]+(data[3]<<8));
            int ruleListOffset = actionListOffset + ClassAdmChip.Adm1266_ActionDescriptorSize * (data[4] + (data[5] << 8));
            int nPowerupStep = data[6];
            int nPowerdownStep = data[7];

            //add steps
            for(int i=0;i<nSeqNum;i++)
            {
                // In entry i, bytes 0-1 form a little-endian word whose low 2 bits flag a
                // redundant sequence and whose remaining bits are the step count. Example: 0x0015
                // is redundant and has 5 steps. Bytes 4-5 hold the power-good step number, where 0
                // means none and leaves Tag unset.
                int seqNodeOffset = 8 + 8 * i;
                
                int seqInfo = data[seqNodeOffset] + (data[seqNodeOffset+1]<<8);
                bool isRedundant = ((seqInfo&0x3)!=0);
                int nSeqStepNum = seqInfo >> 2;

                var seqNode = seqTree;
                // A redundant entry gets its own child sequence under the root, named from the
                // root name plus "_" and the entry index and not user-selected. Its steps hang
                // under that child instead of under the root.
                if (isRedundant)
                {
                    var redOutputSeqRow = prjDs.Adm1266Sequence.NewAdm1266SequenceRow();
                    seqNode = seqTree.AddChild(redOutputSeqRow);
                    redOutputSeqRow.Adm1266SequenceRowParent = seqRow;
                    redOutputSeqRow.Name = seqRow.Name + "_" + i.ToString();
                    redOutputSeqRow.IsUserSelected = false;
                }

                int powergoodStepNo = seqNodeOffset + 4;
                int stepNo = data[powergoodStepNo] + (data[powergoodStepNo+1] << 8);
                if (stepNo > 0)
                {
                    seqNode.Tag = stepNo;
                }

                // Descriptors are read at position j counted from the start of the step list, for
                // j from 1 up to the entry's step count minus one. Descriptor 0 never becomes a
                // step.
                for (int j=1;j< nSeqStepNum; j++)
                {
                    //add step
                    int stepOffset = stepListOffset + ClassAdmChip.Adm1266_StepDescriptorSize * j;
                    // In a step descriptor, byte 0 bit 2 is the permanent flag and bits 3-7 are
                    // the action count. Bytes 2-3 and 4-5 are little-endian indexes of the step's
                    // first action and first rule.
                    byte stepinfo = data[stepOffset + 0];
                    bool permanentStep = ((stepinfo >> 2) & 0x1) == 1;
                    int stepActionNum = stepinfo >> 3;
                    int actionIndex = data[stepOffset + 2] + (data[stepOffset + 3] << 8);
                    int ruleIndex = data[stepOffset + 4] + (data[stepOffset + 5] << 8);

                    if (j==1)
                    {
                        prjDevRow.IsFirstToken = !permanentStep;
                    }

                    var stepRow = prjDs.Adm1266Step.NewAdm1266StepRow();
                    var stepNode = seqNode.AddChild(stepRow);
                    // A non-empty stepNames supplies the name at position j-1; otherwise the name
                    // is "State j", such as "State 1".
                    stepRow.Name = stepNames == null || stepNames.Length==0?"State " + j.ToString():stepNames[j-1];
                    stepRow.Adm1266SequenceRow = seqNode.Value as DataSetPrj.Adm1266SequenceRow;
                    for (int k =0;k<stepActionNum;k++)
                    {
                        int actionStepOffset = actionListOffset + ClassAdmChip.Adm1266_ActionDescriptorSize * actionIndex;
                        int ruleStepOffset = ruleListOffset + ClassAdmChip.Adm1266_RuleDescriptorSize * ruleIndex;
                        // The first-action and first-rule offsets stay fixed, and k selects the
                        // k-th consecutive action descriptor after the first one.
                        AddAdm1266Action(stepNode, data, actionStepOffset, ruleStepOffset, k, prjDevRow);
                    }
                }
            }
            return seqTree;
        }

        /// <summary>
        /// Decodes the action descriptor at stepFirstActionOffset + actionIndex ×
        /// Adm1266_ActionDescriptorSize, whose byte 0 is the type, and appends one or more action
        /// rows under node. Group and Rule descriptors address their children relative to the same
        /// step-level offsets, so the recursion passes those offsets on unchanged. Unknown action
        /// types throw NotSupportedException.
        /// </summary>
        private static void AddAdm1266Action(TreeNode<DataRow> node, byte[] data, int stepFirstActionOffset, int stepFirstRuleOffset, int actionIndex, DataSetPrj.DeviceRow prjDevRow)
        {
            var prjDs = node.Value.Table.DataSet as DataSetPrj;
            int actionOffset = stepFirstActionOffset + ClassAdmChip.Adm1266_ActionDescriptorSize * actionIndex;
            Adm1266ActionType actionType = (Adm1266ActionType)data[actionOffset];
            if (actionType == Adm1266ActionType.SinglePdio || actionType == Adm1266ActionType.SingleGpio)
            {
                // Byte 1 is a zero-based pad index, so 0 names "PDIO1" or "GPIO1"; byte 2 is the
                // level.
                byte u16Index = data[actionOffset + 1];
                Adm1266DigitalPadStatus output = (Adm1266DigitalPadStatus)data[actionOffset + 2];

                var actionRow = prjDs.Adm1266Action.NewAdm1266ActionRow();
                string pdioOrGpio = actionType == Adm1266ActionType.SinglePdio ? "PDIO" : "GPIO";
                var padRow = prjDevRow.GetPadRow(pdioOrGpio + (u16Index + 1).ToString());
                actionRow.ActionUIType = Adm1266ActionUIType.SetSinglePdioGpio;
                actionRow.PadRow = padRow;
                node.AddChild(actionRow);
                actionRow.Output = (int)output;
            }
            else if (actionType == Adm1266ActionType.MultiPdio || actionType == Adm1266ActionType.MultiGpio)
            {
                bool isGpio = actionType == Adm1266ActionType.MultiGpio;

                // The low nibble of byte 1 is a base index, byte 2 holds the level bits and byte 3
                // the enable bits, and bit 0 maps to pad number base+1. Example: base 2, enable
                // 0b101 and levels 0b100 give PDIO3 at 0 and PDIO5 at 1.
                byte padFirstIndex = (byte)(data[actionOffset + 1] & 0xf);
                byte outputArray = data[actionOffset + 2];
                byte enableArray = data[actionOffset + 3];

                int i = 1;
                // Both masks shift together, so the loop ends once no enable bits remain. Each
                // enabled bit becomes its own single-pad action.
                while (enableArray > 0)
                {
                    if ((enableArray & 0x1) > 0)
                    {
                        int padIndex = padFirstIndex + i;
                        int output = outputArray & 0x01;
                        string pdioOrGpio = isGpio ? "GPIO" : "PDIO";
                        var padRow = prjDevRow.GetPadRow(pdioOrGpio + padIndex.ToString());

                        var actionRow = prjDs.Adm1266Action.NewAdm1266ActionRow();
                        node.AddChild(actionRow);
                        actionRow.ActionUIType = Adm1266ActionUIType.SetSinglePdioGpio;
                        actionRow.PadRow = padRow;
                        actionRow.Output = output;
                    }
                    enableArray >>= 1;
                    outputArray >>= 1;
                    i++;
                }
            }
            else if (actionType == Adm1266ActionType.AllPdio)
            {
                // Bit n of the 16-bit mask is the level for the n-th PDIO pad of this device in
                // table order. The pad is assigned to the new row.
                Int16 outputArray = (Int16)(data[actionOffset + 1] | (data[actionOffset + 2]<<8));
                int step = 0;
                foreach (var padRow in prjDs.Pad.Where(p => p.HWNAME.StartsWith("PDIO") && p.DeviceRow == prjDevRow) )
                {
                    var newActionRow = prjDs.Adm1266Action.NewAdm1266ActionRow();
                    node.AddChild(newActionRow);
                    newActionRow.ActionUIType = Adm1266ActionUIType.SetSinglePdioGpio;
                    newActionRow.PadRow = padRow;
                    // Example: mask 0x0005 sets the first and third PDIO pads to 1 and every other
                    // one to 0.
                    newActionRow.Output = (outputArray& (1<<step))>>step;
                    step++;
                }
            }
            else if (actionType == Adm1266ActionType.Timer)
            {
                // The high nibble of byte 1 is the command: 0 is stop, 1 is start and 2 is set.
                // Any other value throws.
                int timerAct=data[actionOffset + 1] >> 4;
                var padRow = prjDevRow.GetPadRow("Timer");

                DataSetPrj.Adm1266ActionRow newActionRow = null;
                if (timerAct ==0)
                {
                    newActionRow = prjDs.Adm1266Action.NewActionRow(Adm1266ActionUIType.StopTimer);
                }
                else if(timerAct==1)
                {
                    newActionRow = prjDs.Adm1266Action.NewActionRow(Adm1266ActionUIType.StartTimer);
                }
                else if (timerAct == 2)
                {
                    newActionRow = prjDs.Adm1266Action.NewActionRow(Adm1266ActionUIType.SetTimer);
                    // Bytes 2-3 form a little-endian word whose low 4 bits index
                    // Adm1266_TimerScales and whose upper 12 bits are the count. Example: 0x0053
                    // gives TimerValue = Adm1266_TimerScales[3] × 5.
                    int u16VerCntFreq = data[actionOffset + 2] | (data[actionOffset + 3] << 8);
                    int freq = u16VerCntFreq & 0xf;
                    int count = u16VerCntFreq >> 4;

                    double timerValue = ClassAdmChip.Adm1266_TimerScales[freq] * count;
                    newActionRow.TimerValue = timerValue;
                }
                else
                {
                    throw new Exception("Sequence data incorrent!");
                }
                newActionRow.PadRow = padRow;
                node.AddChild(newActionRow);
            }
            else if (actionType == Adm1266ActionType.Var)
            {

                // Byte 1 goes into the pad name as is, so 0 gives "Var0" with no +1 as PDIO/GPIO
                // get. Bytes 2 and 3 are the operator and operand.
                byte varInd = data[actionOffset + 1];
                byte op = data[actionOffset + 2];
                byte varOperand = data[actionOffset + 3];

                var newActionRow = prjDs.Adm1266Action.NewAdm1266ActionRow();
                node.AddChild(newActionRow);
                newActionRow.ActionUIType = Adm1266ActionUIType.SetVar;
                newActionRow.PadRow = prjDevRow.GetPadRow("Var"+varInd.ToString());
                newActionRow.VarOperator = op;
                newActionRow.VarOperand = varOperand;
            }
            else if (actionType == Adm1266ActionType.EnableBlackBox)
            {
                var newActionRow = prjDs.Adm1266Action.NewAdm1266ActionRow();
                node.AddChild(newActionRow);
                newActionRow.ActionUIType = Adm1266ActionUIType.EnableBlackBox;
            }
            else if (actionType == Adm1266ActionType.Jump)
            {
                byte id = data[actionOffset + 1];
                int seqIndex = data[actionOffset + 2];
                seqIndex |= data[actionOffset + 3]<<8;

                var newActionRow = prjDs.Adm1266Action.NewAdm1266ActionRow();
                node.AddChild(newActionRow);
                newActionRow.ActionUIType = Adm1266ActionUIType.Goto;
                newActionRow.SequenceJumpIndex = seqIndex;
            }
            else if (actionType == Adm1266ActionType.Group)
            {
                // Byte 1 is the group status, byte 2 the child count, and byte 3 the first child's
                // index relative to the step's first action. Example: offset 4 with count 2
                // decodes descriptors 4 and 5 under the group node.
                Adm1266ActionGroupType statusType = (Adm1266ActionGroupType)data[actionOffset + 1];
                byte childNum = data[actionOffset + 2];
                byte offset = data[actionOffset + 3];

                var newActionRow = prjDs.Adm1266Action.NewAdm1266ActionRow();
                var seqNode = node.AddChild(newActionRow);

                newActionRow.ActionUIType = Adm1266ActionUIType.Group;
                newActionRow.GroupStatus = (int)statusType;

                for (int i=0;i< childNum;i++)
                {
                    AddAdm1266Action(seqNode, data, stepFirstActionOffset, stepFirstRuleOffset, offset + i, prjDevRow);
                }
            }
            else if (actionType == Adm1266ActionType.Rule)
            {
                // Byte 1 indexes the rule from the step's first rule, and byte 2 indexes the first
                // branch action from the step's first action. Byte 3 packs the sync id in bits
                // 0-4, a sync-valid flag in bit 5 and two branch flags in bits 6 and 7.
                byte ruleIndex = data[actionOffset + 1];
                byte actIndex = data[actionOffset + 2];

                byte info = data[actionOffset + 3];
                int syncId = info & 0x1f;
                bool hasSyncId = (info & 0x20) > 0;
                bool hasElse = (info & 0x40)>0;
                bool hasGoto = (info & 0x80) > 0;

                var ruleRow = prjDs.Adm1266Action.NewAdm1266ActionRow();
                var ruleNode = node.AddChild(ruleRow);

                ruleRow.ActionUIType = Adm1266ActionUIType.If;
                ruleRow.RuleActionSyncIndex = syncId;
                ruleRow.RuleActionSyncValid = hasSyncId;
                // The rule subtree becomes the If node's first child before any branch is added,
                // so it is already part of each branch's snapshot.
                AddAdm1266Rule(ruleNode, data, stepFirstRuleOffset, ruleIndex, prjDevRow);

                int k = 0;
                var actionBranch = new List<bool>();
                // Bit 6 adds a branch marked IsBelongToIf = true and bit 7 a branch marked false.
                // Branch actions sit at consecutive indexes, so with both bits set the true branch
                // is at actIndex and the false branch at actIndex + 1.
                if (hasElse)
                {
                    actionBranch.Add(true);
                }
                if (hasGoto)
                {
                    actionBranch.Add(false);
                }
                foreach (var branch in actionBranch)
                {
                    // The snapshot lets Except find the node that the recursive call added.
                    var childList = ruleNode.Children.ToArray();
                    AddAdm1266Action(ruleNode, data, stepFirstActionOffset, stepFirstRuleOffset, actIndex + k, prjDevRow);
                    ++k;
                    var newActRow = ruleNode.Children.Except(childList).First();
                    // A Group in a branch is unwrapped: its node is removed and its children are
                    // re-attached directly under the If node, each carrying the branch flag.
                    if ((newActRow.Value as DataSetPrj.Adm1266ActionRow).ActionUIType == Adm1266ActionUIType.Group)
                    {
                        ruleNode.RemoveChild(newActRow);
                        foreach(var child in newActRow.Children)
                        {
                            (child.Value as DataSetPrj.Adm1266ActionRow).IsBelongToIf = branch;
                            ruleNode.AddChild(child);
                        }
                    }
                    else
                    {
                        (newActRow.Value as DataSetPrj.Adm1266ActionRow).IsBelongToIf = branch;
                    }
                }
            }
            else
            {
                throw new NotSupportedException("Action type:{0}" + actionType.ToString() + " is not support");
            }
        }

        /// <summary>
        /// Decodes the rule descriptor at stepFirstRuleOffset + ruleIndex ×
        /// Adm1266_RuleDescriptorSize, whose type is the low nibble of byte 0, and appends rule
        /// rows under node. Timeout, Monitor and Logic rules add a node and recurse for nested
        /// rules, using indexes relative to the same step-level offset. The Multiple… types expand
        /// one descriptor into one rule per enabled bit. Unknown rule types throw
        /// NotSupportedException.
        /// </summary>
        private static void AddAdm1266Rule(TreeNode<DataRow> node, byte[] data, int stepFirstRuleOffset, int ruleIndex, DataSetPrj.DeviceRow prjDevRow)
        {

            var prjDs = node.Value.Table.DataSet as DataSetPrj;
            int ruleOffset = stepFirstRuleOffset + ClassAdmChip.Adm1266_RuleDescriptorSize * ruleIndex;
            Adm1266RuleType ruleType = (Adm1266RuleType)(data[ruleOffset]&0xf);
            if (ruleType == Adm1266RuleType.Sfd)
            {
                byte portIndex = data[ruleOffset + 1];
                var status = (Adm1266SfdRuleStatus)(data[ruleOffset + 2]);

                var ruleRow = CreateAdm1266RailRule(prjDevRow, portIndex, status);
                node.AddChild(ruleRow);
            }
            else if (ruleType == Adm1266RuleType.Timeout)
            {
                // This is the word layout that CreateRuleTimerData writes: bit 0 flags a nested
                // rule whose index is in byte 1, bits 6-9 index Adm1266_TimerScales, and bits
                // 10-15 are the count. Example: 0x1481 has a nested rule, scale index 2 and count
                // 5.
                UInt16 u16VerCntFreq = (UInt16)(data[ruleOffset + 2] | (data[ruleOffset + 3]<<8));
                bool hasRuleSfd = (u16VerCntFreq & 0x1) == 1;
                int freq = (u16VerCntFreq >> 6) & 0xf;
                int count = u16VerCntFreq >> 10;

                double timeoutValue = ClassAdmChip.Adm1266_TimerScales[freq] * count;

                var padRow = prjDevRow.GetPadRow("Timer");

                // A nested rule turns the timer into ForTimer with that rule as its child; without
                // one it is a plain Timer rule.
                var templScheme = hasRuleSfd ? Adm1266RuleUIType.ForTimer : Adm1266RuleUIType.Timer;
                var ruleRow = prjDs.Adm1266Rule.NewAdm1266RuleRow();
                var ruleNode = node.AddChild(ruleRow);
                ruleRow.RuleUIType = templScheme;
                ruleRow.PadRow = padRow;

                if (hasRuleSfd)
                {
                    int ruleSfdIndex = data[ruleOffset + 1];
                    AddAdm1266Rule(ruleNode, data, stepFirstRuleOffset, ruleSfdIndex, prjDevRow);
                }
                ruleRow.TimeoutValue = timeoutValue;
            }
            else if (ruleType == Adm1266RuleType.Monitor)
            {
                // Byte 1 is the number of nested rules and byte 2 the index of the first one, so
                // the children are read at offset, offset+1 and so on.
                byte u16Cnt = data[ruleOffset + 1];
                byte offset = data[ruleOffset + 2];

                var ruleRow = prjDs.Adm1266Rule.NewAdm1266RuleRow();
                var ruleNode = node.AddChild(ruleRow);
                ruleRow.RuleUIType = Adm1266RuleUIType.Monitor;
                for (int i = 0; i < u16Cnt; i++)
                {
                    AddAdm1266Rule(ruleNode, data, stepFirstRuleOffset, offset + i, prjDevRow);
                }
            }
            else if (ruleType == Adm1266RuleType.Logic)
            {
                // In byte 1, bit 0 is the AND flag and bit 1 the NOT flag. Byte 2 is the operand
                // count and byte 3 the first operand's index.
                byte bAnd = (byte)(data[ruleOffset + 1] & 0x01);
                byte bNotFlag = (byte)((data[ruleOffset + 1]>>1) & 0x01);
                byte bCnt = data[ruleOffset + 2];
                byte offset = data[ruleOffset + 3];

                var ruleRow = prjDs.Adm1266Rule.NewAdm1266RuleRow();
                var ruleNode = node.AddChild(ruleRow);
                ruleRow.RuleUIType = Adm1266RuleUIType.Logic;
                ruleRow.LogicFlag = bAnd;
                ruleRow.LogicNotFlag = bNotFlag;

                for (int i = 0; i < bCnt; i++)
                {
                    AddAdm1266Rule(ruleNode, data, stepFirstRuleOffset, offset + i, prjDevRow);
                }
            }
            else if (ruleType == Adm1266RuleType.Var)
            {
                byte varInd = data[ruleOffset + 1];
                byte op = data[ruleOffset + 2];
                byte varOperand = data[ruleOffset + 3];

                var padRow = prjDevRow.GetPadRow("Var" + varInd.ToString());
                var ruleRow = prjDs.Adm1266Rule.NewAdm1266RuleRow();
                ruleRow.RuleUIType = Adm1266RuleUIType.Var;
                ruleRow.PadRow = padRow;
                ruleRow.VarOperation = op;
                ruleRow.VarOperand = varOperand;
                node.AddChild(ruleRow);
            }
            else if (ruleType == Adm1266RuleType.Sync)
            {
                int syncId = data[ruleOffset + 1];
                var ruleRow = prjDs.Adm1266Rule.NewAdm1266RuleRow();
                node.AddChild(ruleRow);
                ruleRow.RuleUIType = Adm1266RuleUIType.Sync;
                ruleRow.SyncId = syncId;
            }
            else if (ruleType == Adm1266RuleType.Pdio || ruleType == Adm1266RuleType.Gpio)
            {
                // Byte 1 is a zero-based pin index, so 0 gives "PDIO1" or "GPIO1"; byte 2 is the
                // expected level.
                byte pinIndex = data[ruleOffset + 1];
                var status = (Adm1266DigitalPadStatus)(data[ruleOffset + 2]);
                string pdioOrGpio = ruleType == Adm1266RuleType.Pdio ? "PDIO" : "GPIO";
                var padRow = prjDevRow.GetPadRow(pdioOrGpio + (pinIndex + 1).ToString());
                var ruleRow = CreateAdm1266GpioPdioOrSignalRule(padRow, status);
                node.AddChild(ruleRow);
            }
            else if (ruleType == Adm1266RuleType.MultipleSfd)
            {
                // The descriptor is read as a little-endian 32-bit value. Bit 4 clear selects
                // ports 0-8 and set selects ports 9-17, followed by 9-bit masks for enable (bits
                // 5-13), entry (bits 14-22) and exit (bits 23-31).
                int data32 = data[ruleOffset + 0] | (data[ruleOffset + 1] << 8) | (data[ruleOffset + 2] << 16) | (data[ruleOffset + 3] << 24);
                bool isPdio      = (data32 & (1 << 4)) == 0;
                int enableArray = (data32 >> 5) & 0x1ff;
                int entryArray  = (data32 >> 14) & 0x1ff;
                int exitArray   = (data32 >> 23) & 0x1ff;

                for (byte i = 0; i < 9; i++)
                {
                    if ((enableArray & (1 << i)) > 0)
                    {
                        bool entry = (entryArray & (1 << i)) > 0;
                        bool exit = (exitArray & (1 << i)) > 0;

                        // Entry sets status bit 0 and exit sets bit 2, so entry alone gives 1,
                        // exit alone gives 4, and both give 5.
                        var status = (Adm1266SfdRuleStatus)((entry ? 1 : 0) | (exit ? 1<<2 : 0));
                        // Entry and exit both clear (no transition) is stored as Nv.
                        if(status== 0)
                        {
                            status = Adm1266SfdRuleStatus.Nv;
                        }

                        var ruleRow = CreateAdm1266RailRule(prjDevRow, (byte)(isPdio ? i : i + 9), status);
                        node.AddChild(ruleRow);
                    }
                }
            }
            else if (ruleType == Adm1266RuleType.MultipleGpio)
            {
                int data32 = data[ruleOffset + 0] | (data[ruleOffset + 1] << 8) | (data[ruleOffset + 2] << 16) | (data[ruleOffset + 3] << 24);
                // Bits 4-17 enable GPIO1 to GPIO14, and the bits from 18 up hold their levels; bit
                // i of each mask belongs to GPIO(i+1).
                uint enArray = (uint)((data32>>4) & 0x3fff);
                uint statusArray = (uint)(data32>>18);

                for (byte i = 0; i < 14; i++)
                {
                    if ((enArray & (1 << i)) > 0)
                    {
                        var padRow = prjDevRow.GetPadRow("GPIO" + (i + 1).ToString());
                        var status = (Adm1266DigitalPadStatus)((statusArray & (1 << i))>0 ? 1 : 0);
                        var ruleRow = CreateAdm1266GpioPdioOrSignalRule(padRow, status);
                        node.AddChild(ruleRow);
                    }
                }
            }
            else if (ruleType == Adm1266RuleType.MultiplePdio)
            {
                byte data8 = data[ruleOffset + 0];
                byte enArray = data[ruleOffset + 1];
                byte statusArray = data[ruleOffset + 2];
                // Byte 0 bit 4 clear selects PDIO1-8 and set selects PDIO9-16. Byte 1 holds the
                // enables and byte 2 the levels, bit i per pad. Example: with bit 4 set, enable
                // bit 0 gives PDIO9.
                bool isLow = (data8 & (1 << 4)) == 0;

                for (byte i = 0; i < 8; i++)
                {
                    if ((enArray & (1 << i)) > 0)
                    {
                        int pin = isLow ? i : i + 8;
                        var padRow = prjDevRow.GetPadRow("PDIO" + (pin + 1).ToString());
                        var status = (Adm1266DigitalPadStatus)((statusArray & (1 << i)) > 0 ? 1 : 0);
                        var ruleRow = CreateAdm1266GpioPdioOrSignalRule(padRow, status);
                        node.AddChild(ruleRow);
                    }
                }
            }
            else if (ruleType == Adm1266RuleType.MultipleSync)
            {
                // With byte 0 bit 4 clear, enable bit i from the little-endian bytes 2-3 becomes
                // sync id i; with it set, the id is i + 16.
                bool isLow = (data[ruleOffset + 0] & (1 << 4)) == 0;
                int syncEn = data[ruleOffset + 2];
                syncEn |= data[ruleOffset + 3] << 8;

                for (byte i = 0; i < 16; i++)
                {
                    if ((syncEn & (1 << i)) > 0)
                    {
                        var ruleRow = prjDs.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Sync);
                        ruleRow.SyncId = isLow ? i : i + 16;
                        node.AddChild(ruleRow);
                    }
                }
            }
            else
            {
                throw new NotSupportedException("Rule type: " + ruleType.ToString() + " not support!");
            }
        }
    }
}
