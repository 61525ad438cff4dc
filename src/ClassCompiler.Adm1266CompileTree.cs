/*
 * Builds and rewrites a tree of ADM1266 sequence rows to prepare them for compiling.
 * CreateAdm1266CompileTree walks the project rows breadth-first from a main sequence: sequences
 * hold sub-sequences and steps, steps hold actions, and actions hold rules and nested actions.
 * TransformAdm1266CompileTree then rewrites that tree in place in three passes. First it turns
 * Signal rules into pad rules. Next, when more than one device is used, it wraps per-device rule
 * groups in sync If actions. Last, it expands multi-target actions into single pad actions.
 */
namespace Super_Sequencer_Designer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;

    public partial class ClassCompiler
    {
        /// <summary>
        /// Each dequeued node gets its children added by the row's type, and those children are
        /// queued in turn, so the whole hierarchy is built level by level from the one root.
        /// </summary>
        static TreeNode<DataRow> CreateAdm1266CompileTree(DataSetPrj.Adm1266SequenceRow mainSequenceRow)
        {
            TreeNode<DataRow> root = new TreeNode<DataRow>(mainSequenceRow);
            Queue<TreeNode<DataRow>> queue = new Queue<TreeNode<DataRow>>();
            queue.Enqueue(root);

            while (queue.Count > 0)
            {
                var node = queue.Dequeue();

                if (node.Value is DataSetPrj.Adm1266SequenceRow)
                {
                    var sequence = (DataSetPrj.Adm1266SequenceRow)node.Value;

                    // Only the main sequence adds sub-sequence nodes, and it adds them ahead of
                    // its own steps.
                    if (sequence.IsMainSequence) queue.EnqueueRange(node.AddChildren(sequence.GetAdm1266SequenceRows()));

                    queue.EnqueueRange(node.AddChildren(sequence.GetOrderedStepRows()));
                }
                else if (node.Value is DataSetPrj.Adm1266StepRow)
                {
                    var step = (DataSetPrj.Adm1266StepRow)node.Value;

                    queue.EnqueueRange(node.AddChildren(step.GetGroupActionRows()));
                }
                else if (node.Value is DataSetPrj.Adm1266ActionRow)
                {
                    var action = (DataSetPrj.Adm1266ActionRow)node.Value;

                    if (action.IsRuleAction)
                    {
                        // A rule action gets a node for only the first of its rule rows; nested
                        // rules come in later through that rule's own ordered rule rows.
                        queue.Enqueue(node.AddChild(action.GetAdm1266RuleRows().First()));
                    }

                    // For IfElse, the actions with IsBelongToIf come first and the rest follow, so
                    // the If branch always sits ahead of the else branch among the children,
                    // whatever their stored order.
                    if (action.ActionUIType == Adm1266ActionUIType.IfElse)
                    {
                        queue.EnqueueRange(node.AddChildren(action.GetOrderedActionRows().Where(r => r.IsBelongToIf).ToArray()));
                        queue.EnqueueRange(node.AddChildren(action.GetOrderedActionRows().Where(r => !r.IsBelongToIf).ToArray()));
                    }
                    else
                    {
                        queue.EnqueueRange(node.AddChildren(action.GetOrderedActionRows()));
                    }
                }
                else if (node.Value is DataSetPrj.Adm1266RuleRow)
                {
                    var ruleRows = ((DataSetPrj.Adm1266RuleRow)node.Value).GetOrderedRuleRows();

                    if (ruleRows.Any()) queue.EnqueueRange(node.AddChildren(ruleRows));
                }
            }

            return root;
        }


        /// <summary>
        /// Returns false only when a step needs too many sync conditions; otherwise it returns true
        /// after rewriting the tree in place.
        /// </summary>
        static bool TransformAdm1266CompileTree(TreeNode<DataRow> virtualSequence,
                                                out DataSetPrj.DeviceRow[] orderedUsedDevices,
                                                out DataSetPrj.DeviceRow tokenDev)
        {
            tokenDev = null;

            var ds = virtualSequence.Value.Table.DataSet as DataSetPrj;
            var usedDevices = new List<DataSetPrj.DeviceRow>();
            // The first pass over the whole tree fills the device list, and tokenDev may be set
            // through ref.
            usedDevices.AddRange(GetUsedDevices(virtualSequence, true, true, ref tokenDev));
            orderedUsedDevices = usedDevices.ToArray();

            // Use Signal rule on external control pad
            foreach (var node in virtualSequence.GetBfsFlattenNodes(n => n))
            {
                var ruleSignal = node.Value as DataSetPrj.Adm1266RuleRow;

                // A Signal rule is replaced at the same child index by a GpioPdio rule on the
                // supply rail's ENABLE pad, keeping its DigitalStatus.
                if (ruleSignal != null && ruleSignal.RuleUIType == Adm1266RuleUIType.Signal)
                {
                    var parent = node.Parent;
                    var index = parent.Children.IndexOf(node);
                    var newRule = ds.Adm1266Rule.NewAdm1266RuleRow();
                    newRule.RuleUIType = Adm1266RuleUIType.GpioPdio;
                    newRule.PadRow = ruleSignal.SupplyRailRow.PadRowByENABLE_PAD;
                    newRule.DigitalStatus = ruleSignal.DigitalStatus;

                    ruleSignal = newRule;

                    parent.RemoveChild(node);
                    parent.InsertChild(index, ruleSignal);
                }
            }

            // Create Sync IfElseRules for AndOrRules containing multiple conditions belong to multiple orderedUsedDevices
            foreach (var node in virtualSequence.GetBfsFlattenNodes(n => n).Where(n => n.Value is DataSetPrj.Adm1266StepRow))
            {
                // Sync indexes restart at 0 for each step, so they are unique only within a step.
                int syncIndex = 0;
                // A snapshot list of the step's subtree; it is edited by hand below as nodes are
                // moved.
                var nodes = node.GetBfsFlattenNodes(n => n).ToList();

                for (var i = 0; i < nodes.Count; i++)
                {
                    var currNode = nodes[i];
                    var parentNode = currNode.Parent;
                    var nodeIndex = parentNode == null ? -1 : parentNode.Children.IndexOf(currNode);

                    var ruleRow = currNode.Value as DataSetPrj.Adm1266RuleRow;

                    // ForTimer, Logic and Monitor rules are never grouped by device.
                    if (ruleRow != null && 
                        ruleRow.RuleUIType != Adm1266RuleUIType.ForTimer && 
                        ruleRow.RuleUIType != Adm1266RuleUIType.Logic &&
                        ruleRow.RuleUIType != Adm1266RuleUIType.Monitor)
                    {
                        var contextNode = currNode;

                        // Climbs past nested rules to the nearest non-rule ancestor, the action or
                        // step that owns this rule chain.
                        while (contextNode.Value is DataSetPrj.Adm1266RuleRow)
                        {
                            contextNode = contextNode.Parent;
                        }

                        // The return value is unused here; the call only passes tokenDev by ref.
                        GetUsedDevices(contextNode, false, true, ref tokenDev);
                        var targetDevice = ruleRow.GetDevice();

                        // With a single used device no grouping is needed, so the rules stay as
                        // they are.
                        if (orderedUsedDevices.Length > 1)
                        {
                            // Add if action to contain rules containing specific target device
                            var deviceNodes = (
                                from n in parentNode.Children
                                where n.Value is DataSetPrj.Adm1266RuleRow && ((n.Value as DataSetPrj.Adm1266RuleRow).GetDevice() == targetDevice)
                                select n)
                                .ToArray();

                            // The new node reuses the parent's row and collects every sibling rule
                            // on the same device as the current rule, including the current rule
                            // itself.
                            var ifNode = new TreeNode<DataRow>(parentNode.Value);
                            ifNode.AddChildren(deviceNodes);

                            foreach (var deviceNode in deviceNodes)
                            {
                                parentNode.RemoveChild(deviceNode);
                                nodes.Remove(deviceNode);
                            }

                            // The current node was removed from the list with its device siblings,
                            // so stepping back makes the loop look at the node that moved into
                            // slot i.
                            i--;


                            var ifAction = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.If);
                            ifAction.RuleActionSyncValid = true;
                            ifAction.RuleActionSyncIndex = syncIndex;

                            // The sync If action goes just before the owning action or step, so it
                            // runs before the condition that waits on it.
                            var ifIndex = contextNode.Parent.Children.IndexOf(contextNode);
                            contextNode.Parent.InsertChild(ifIndex, ifAction).AddChild(ifNode);

                            var syncRuleIndex = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Sync);
                            syncRuleIndex.SyncId = syncIndex;
                            // A Sync rule with the same index goes in the moved rules' old place,
                            // tying the parent condition to the If action's result.
                            parentNode.InsertChild(nodeIndex, syncRuleIndex);

                            syncIndex++;

                            // The check runs after the increment, so sync indexes 0 to 31 pass and
                            // the 33rd group in one step ends compiling with an error event raised
                            // for the step's row.
                            if (syncIndex > 32)
                            {
                                ClassCompiler.Adm1266SequenceCompileError(null, new ClassCompiler.Adm1266SequenceCompileErrorEventArgs(node.Value, "Too many conditions!"));
                                return false;
                            }
                        }
                    }
                }

                // Rebuilt because the pass above moved nodes around in the tree.
                nodes = node.GetBfsFlattenNodes(n => n).ToList();

                // Transform SetMultiple action to set single actions
                for (var i = 0; i < nodes.Count; i++)
                {
                    var currNode = nodes[i];
                    var actionRow = currNode.Value as DataSetPrj.Adm1266ActionRow;

                    if (actionRow != null)
                    {
                        var parentNode = currNode.Parent;
                        var index = parentNode == null ? -1 : parentNode.Children.IndexOf(currNode);

                        // Each child action of these four types becomes its own SetSinglePdioGpio
                        // action at the old node's place.
                        if (actionRow.ActionUIType == Adm1266ActionUIType.EnableMultipleRail ||
                            actionRow.ActionUIType == Adm1266ActionUIType.DisableMultipleRail ||
                            actionRow.ActionUIType == Adm1266ActionUIType.SetMultiplePdioGpio ||
                            actionRow.ActionUIType == Adm1266ActionUIType.SetMultipleSignal)
                        {
                            parentNode.RemoveChild(currNode);

                            var actionRows = (
                                from actionNode in currNode.Children
                                let actionRow2 = actionNode.Value as DataSetPrj.Adm1266ActionRow
                                where actionRow2 != null
                                select actionRow2)
                                .ToArray();

                            // Children are inserted at the same index in reverse, so they end in
                            // their first order. For example, children A, B and C are inserted as
                            // C, then B, then A, which leaves A, B, C.
                            for (var j = actionRows.Length - 1; j >= 0; j--)
                            {
                                DataSetPrj.PadRow padRow;
                                int portions;
                                Adm1266DigitalPadStatus digitalStatus;

                                GetAdm1266PdioGpioInfo(actionRows[j], out padRow, out portions, out digitalStatus);
                                var newActionRow = ds.Adm1266Action.NewAdm1266ActionRow();
                                var newActionNode = parentNode.InsertChild(index, newActionRow);

                                // The new node is added to the list, so the loop also visits it;
                                // as a single action it is not expanded again.
                                nodes.Add(newActionNode);

                                // Copying IsBelongToIf keeps each new action in the same If or
                                // else branch as the action it replaces.
                                if (!actionRow.IsIsBelongToIfNull()) { newActionRow.IsBelongToIf = actionRow.IsBelongToIf; }

                                newActionRow.ActionUIType = Adm1266ActionUIType.SetSinglePdioGpio;
                                newActionRow.PadRow = padRow;
                                newActionRow.Output = (int)digitalStatus;
                            }
                        }
                    }
                }
            }

            return true;
        }
    }
}
