/*
 * Reshapes one device's ADM1266 compile tree in four passes over the same tree, which is edited in
 * place. First, each timer rule that holds Sync rules is moved under the matching Sync action of a
 * chosen source device. Next, nodes that do not concern deviceRow are pruned bottom-up. Then
 * single PDIO/GPIO set actions under each group or rule action are merged into multi-pad actions
 * that carry a mask byte and an output byte. Last, Rail, GpioPdio and Sync children of Monitor
 * rules are folded into combined rule rows whose CompileData holds one bit per pad or sync id; new
 * rows come from ClassStatic.DbWrapper.DsPrj.
 */
namespace Super_Sequencer_Designer
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	using static DataSetPrj;
    
	public partial class ClassCompiler
	{
		/// <summary>Trims the ADM1266 compile tree. </summary>
		/// <param name="virtualSequenceNode">The virtual sequence node.</param>
		/// <param name="deviceRow">The device row.</param>
		/// <param name="tokenDeviceRow">The token device row.</param>
		private static void TrimAdm1266CompileTree(TreeNode<DataRow> virtualSequenceNode, DeviceRow deviceRow, DeviceRow tokenDeviceRow)
		{
			#region Change Sync Node to Timer Node If Applicable
			// The candidate list is built with ToList before the loop, so the tree edits made
			// inside the loop do not change which timer rules are visited.
			foreach (var timerRuleNode in virtualSequenceNode.GetBfsFlattenNodes(n => n).Where(n => (n.Value as Adm1266RuleRow)?.RuleUIType == Adm1266RuleUIType.ForTimer).ToList())
			{
				#region Get Sync Rule Children If Applicable
				var timerRuleSyncNodes = timerRuleNode.GetBfsFlattenNodes(n => n).Where(n => (n.Value as Adm1266RuleRow).RuleUIType == Adm1266RuleUIType.Sync).ToList();
				// A timer rule with no Sync descendants has nothing to link to across devices, so
				// it is left where it is.
				if (timerRuleSyncNodes.Count == 0) continue;
				#endregion

				var syncIds = timerRuleSyncNodes.Select(n => (n.Value as Adm1266RuleRow).SyncId).ToList();

				#region Get Timer Rule Parent and Find Sibling(s) of Same Sync Id as Timer Rule
				// Climbs past every rule node to reach the nearest ancestor that is not a rule
				// row, which is the action that owns the timer rule.
				TreeNode<DataRow> timerRuleParent = timerRuleNode;
				while (timerRuleParent.Value is Adm1266RuleRow) timerRuleParent = timerRuleParent.Parent;

				// Keeps the siblings of that action whose owning rule is a Sync rule and whose
				// first rule child carries one of the timer's sync ids.
				var timerRuleParentChildren = timerRuleParent.Parent.Children.Where(n => ((Adm1266RuleRow)(n.Value as Adm1266ActionRow).GetParentRuleOnActionTreeNodeOnRuleActionLevel()?.Value)?.RuleUIType == Adm1266RuleUIType.Sync
																												 && ((syncIds.Contains((n.Children.First(c => c.Value is Adm1266RuleRow).Value as Adm1266RuleRow).SyncId)))).ToList();
				#endregion

				#region Get Timer Action Source Device From Orphan or Orphans's First Child
				DeviceRow timerSourceDevice;
				{
					// Devices used by the timer's non-Sync rules, sorted by I2C address, so the
					// lowest address is preferred.
					var loneGPIO_Or_Standalone_RuleActionNodes = timerRuleNode.GetBfsFlattenNodes(n => n)
									.Select(n => (n.Value as Adm1266RuleRow)).Where(r => r != null && r.RuleUIType != Adm1266RuleUIType.Sync)
									.Select(r => r.GetDevice()).Where(d => d != null).OrderBy(d => d.I2C_ADDRESS);

					var loneGPIO_Or_Standalone_RuleActionNode = loneGPIO_Or_Standalone_RuleActionNodes.FirstOrDefault();

					// Used only when the timer has no non-Sync rule with a device: the
					// lowest-address device found under the first child of each matching sibling.
					var firstSyncNodeChild = timerRuleParentChildren.SelectMany(
						n => n.Children.First()
									   .GetBfsFlattenNodes(n2 => n2)
									   .Select(n3 => (n3.Value as Adm1266RuleRow).GetDevice()))
									   .Where(d => d != null).Distinct().OrderBy(d => d.I2C_ADDRESS);

					var firstSyncNodeChildFirstDevice = firstSyncNodeChild.FirstOrDefault();

					timerSourceDevice = loneGPIO_Or_Standalone_RuleActionNode ?? firstSyncNodeChildFirstDevice;
				}
				#endregion

				// Picks the sibling whose first rule's first action runs on the source device; if
				// there is none, the timer rule is not moved.
				TreeNode<DataRow> syncActionNodeInTimerSourceDevice = timerRuleParentChildren.FirstOrDefault(n => ((Adm1266ActionRow)n.Children.First(c => c.Value is Adm1266RuleRow).Children.First(c => c.Value is Adm1266ActionRow).Value).GetDeviceThatActionIsUsing(tokenDeviceRow) == timerSourceDevice);
				if (syncActionNodeInTimerSourceDevice == null) continue;
				
				// The timer's Sync node whose id equals the sync id of the first matching sibling;
				// it replaces the timer rule under the owning action.
				var timerRuleParentCommonChild = timerRuleSyncNodes.First(n => ((Adm1266RuleRow)n.Value).SyncId == (timerRuleParentChildren.First().Children.First(c => c.Value is Adm1266RuleRow).Value as Adm1266RuleRow).SyncId);
				
				timerRuleParent.RemoveChild(timerRuleNode);
				timerRuleParent.AddChild(timerRuleParentCommonChild);

				#region Move To Source Device Sync Action Node in Timer and Sync Nodes 
				// Only the source device's tree receives the timer rule itself; other devices keep
				// only the Sync node that was put in its place.
				if (deviceRow == timerSourceDevice)
				{
					var syncRuleNodeInTimerSourceDevice = timerRuleNode.Children.First();
					// The old position is recorded so that the sibling's rule children are
					// inserted at that same spot, in their original order.
					int syncActionNodeInTimerSourceDeviceIdx = syncRuleNodeInTimerSourceDevice.Children.IndexOf(timerRuleParentCommonChild);
					syncRuleNodeInTimerSourceDevice.RemoveChild(timerRuleParentCommonChild);

					foreach (var numberOfChildren in syncActionNodeInTimerSourceDevice.Children.First().Children)
						syncRuleNodeInTimerSourceDevice.InsertChild(syncActionNodeInTimerSourceDeviceIdx++, numberOfChildren);

					// The sibling's first child is swapped for the timer rule, so the timer now
					// sits under the source device's Sync action.
					syncActionNodeInTimerSourceDevice.RemoveChild(syncActionNodeInTimerSourceDevice.Children.First());
					syncActionNodeInTimerSourceDevice.AddChild(timerRuleNode);
				}
				#endregion
			}
			#endregion

			// Builds breadth-first order by appending each node's children while the list is being
			// walked; reversing it puts the deepest nodes first.
			var orderedNodes = new List<TreeNode<DataRow>> { virtualSequenceNode };
			for (int orderedNodeIdx = 0; orderedNodeIdx < orderedNodes.Count; orderedNodeIdx++)
				orderedNodes.AddRange(orderedNodes[orderedNodeIdx].Children);
			// Children are visited before their parents. A parent emptied by earlier removals then
			// has zero children and can be pruned in the same sweep.
			orderedNodes.Reverse();

			foreach (var orderedNode in orderedNodes)
			{
				var orderedNodeParent = orderedNode.Parent;
				var actionNode = orderedNode.Value as Adm1266ActionRow;
				var ruleNode = orderedNode.Value as Adm1266RuleRow;

				if (actionNode != null)
				{
					// A leaf action for another device is dropped. Group and EnableBlackBox
					// actions are kept even when they are empty.
					if (actionNode.ActionUIType != Adm1266ActionUIType.Group && actionNode.ActionUIType != Adm1266ActionUIType.EnableBlackBox && orderedNode.Children.Count == 0 && actionNode.GetDeviceThatActionIsUsing(tokenDeviceRow) != deviceRow)
						orderedNodeParent.RemoveChild(orderedNode);
					else if (actionNode.IsRuleAction)
					{
						// A rule action with no action children is removed if its sync is not
						// valid or its subtree does not use deviceRow.
						if (orderedNode.Children.FirstOrDefault(n => n.Value is Adm1266ActionRow) == null
							 && (!actionNode.RuleActionSyncValid
								 || !GetUsedDevices(orderedNode, true, false, ref tokenDeviceRow).Contains(deviceRow)))
							orderedNodeParent.RemoveChild(orderedNode);
					}
				}
				else if (ruleNode != null)
				{
					// A leaf rule bound to another device is dropped; Sync rules stay even when
					// they are empty.
					if (orderedNode.Children.Count == 0 && ruleNode.RuleUIType != Adm1266RuleUIType.Sync && ruleNode.GetDevice() != deviceRow)
						orderedNodeParent.RemoveChild(orderedNode);
				}
			}

			#region Conglomorize Group Nodes Or Nodes In IF Statement That Try to Use The Same Device
			// ToArray takes a snapshot, so inserting multi-pad actions and removing single ones
			// does not disturb the loop.
			foreach (var nodeToAlter in virtualSequenceNode.GetBfsFlattenNodes(n => n)
													       .Where(n => (n.Value as Adm1266ActionRow) is Adm1266ActionRow actionRow
																	&& (actionRow.ActionUIType == Adm1266ActionUIType.Group || actionRow.IsRuleAction)).ToArray())
			{
				// Created anew for each parent, so a multi-pad action only ever gathers siblings
				// that share the same parent.
				Dictionary<Adm1266ActionRow, Adm1266ActionRow> multiplePdioGpioParents = new Dictionary<Adm1266ActionRow, Adm1266ActionRow>();

				var mainRuleActionBlock = nodeToAlter.Value as Adm1266ActionRow;

				// Sorting by pad index makes the first pad of each group its start index. Later
				// pads then fall in the range start to start+7.
				foreach (var action in nodeToAlter.Children.Where(n => (n.Value is Adm1266ActionRow cra && cra.ActionUIType == Adm1266ActionUIType.SetSinglePdioGpio)).OrderBy(n => (n.Value as Adm1266ActionRow).PadRow.GetPdioGpioIndex()).ToArray())
				{
					var actionBlock = action.Value as Adm1266ActionRow;
					var isBelongToIf = mainRuleActionBlock.IsRuleAction ? (bool?)actionBlock.ValidIsBelongToIf : null;
					GetAdm1266PdioGpioInfo(actionBlock, out var actionBlockPadRow, out var actionBlockPadIndex, out var digitalStatus);
					int actionBlockIndex = nodeToAlter.Children.IndexOf(action);

					Adm1266ActionRow newMultiGpioAction = null;
					// Reuses a multi action only if it is the same kind as the pad (GPIO or PDIO),
					// belongs to the same if-branch when under a rule action, and has a start
					// index within 7 below the pad.
					KeyValuePair<Adm1266ActionRow, Adm1266ActionRow> multiplePdioGpioParent = multiplePdioGpioParents.FirstOrDefault(n => !((
														   (n.Key.FirmwareActionType == Adm1266ActionType.MultiGpio) != actionBlockPadRow.IsGpioPad)
														|| (isBelongToIf != null && n.Key.ValidIsBelongToIf != isBelongToIf)
														|| (n.Key.MultiPdioGpioStartIndex > actionBlockPadIndex || n.Key.MultiPdioGpioStartIndex + 7 < actionBlockPadIndex)));

					if (multiplePdioGpioParent.Key == null)
					{
						newMultiGpioAction = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewAdm1266ActionRow();
						// The new multi action takes the slot of the first single action it
						// absorbs.
						nodeToAlter.InsertChild(actionBlockIndex, newMultiGpioAction);
						if (isBelongToIf != null)
							newMultiGpioAction.IsBelongToIf = (bool)isBelongToIf;
						newMultiGpioAction.ActionUIType = Adm1266ActionUIType.MultiplePdioGpio;
						newMultiGpioAction.FirmwareActionType = actionBlockPadRow.IsGpioPad ? Adm1266ActionType.MultiGpio : Adm1266ActionType.MultiPdio;
						newMultiGpioAction.MultiPdioGpioStartIndex = (byte)actionBlockPadIndex;

						multiplePdioGpioParent = new KeyValuePair<Adm1266ActionRow, Adm1266ActionRow>(newMultiGpioAction, mainRuleActionBlock);
						multiplePdioGpioParents.Add(multiplePdioGpioParent.Key, multiplePdioGpioParent.Value);
					}
					else newMultiGpioAction = multiplePdioGpioParent.Key;

					int mask = newMultiGpioAction.MultiplePdioGpioMask;
					int output = newMultiGpioAction.MultiplePdioGpioOutput;
					// Subtraction binds tighter than the shift. For example, start 3 and pad 5
					// give 1 << 2 = 0x04.
					byte actionIndex = (byte)(1 << actionBlockPadIndex - newMultiGpioAction.MultiPdioGpioStartIndex);
					mask |= actionIndex;

					// The pad's output bit is cleared first, then set only for High, so a later
					// action on the same pad overwrites an earlier one.
					if ((output & actionIndex) > 0) output ^= actionIndex;

					if (digitalStatus == Adm1266DigitalPadStatus.High)
						output |= actionIndex;
					newMultiGpioAction.MultiplePdioGpioMask = (byte)mask;
					newMultiGpioAction.MultiplePdioGpioOutput = (byte)output;
					// The single action is removed once its bit has been written into the multi
					// action.
					nodeToAlter.RemoveChild(action);
				}
			}
			#endregion

			#region Consolidate Pad Actions into Pad Operation Actions
			// Merges each Monitor rule's Rail, GpioPdio and Sync children into at most two
			// combined rows of each kind.
			foreach (var padActionNode in virtualSequenceNode.GetBfsFlattenNodes(n => n).Where(n => (n.Value as Adm1266RuleRow) is Adm1266RuleRow adm1266RuleRow && adm1266RuleRow.RuleUIType == Adm1266RuleUIType.Monitor))
			{
				TreeNode<DataRow> muliplePDIOGpioSfdNode = null;
				TreeNode<DataRow> multiGpioSfdNode = null;
				TreeNode<DataRow> multiplePdioNode = null;
				TreeNode<DataRow> multiGpioNode = null;
				TreeNode<DataRow> multiplePdioSyncNode = null;
				TreeNode<DataRow> multiGpioSyncNode = null;
				TreeNode<DataRow> multiplePdioGpioNode = null;

				// Iterates a snapshot, because children are removed and inserted during the walk.
				foreach (var ruleChild in padActionNode.Children.ToArray())
				{
					// The index is read before the child is removed, so a newly created combined
					// row takes the place of the first child it absorbs.
					int ruleChildIndex = padActionNode.Children.IndexOf(ruleChild);
					var ruleBlock = ruleChild.Value as Adm1266RuleRow;

					if (ruleBlock.RuleUIType == Adm1266RuleUIType.Rail)
					{
						padActionNode.RemoveChild(ruleChild);

						// Zero-based index. Indices 0 to 8 and those from 9 upward are stored in
						// separate combined rows; only the second row gets bit 0x10.
						int unifiedMonitorPadIdx = ruleBlock.SupplyRailRow.PadRowByMONITOR_PAD.Get1266VxUnifiedIndex() - 1;
						bool isPdio = unifiedMonitorPadIdx <= 8;
						var muliplePDIOGpioSfdNodeToUse = isPdio ? multiGpioSfdNode : muliplePDIOGpioSfdNode;

						if (muliplePDIOGpioSfdNodeToUse == null)
						{
							var muliplePDIOGpioSfdBlockToInsert = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.MultipleSfd, null, null);
							muliplePDIOGpioSfdBlockToInsert.CompileData = 0xC;
							muliplePDIOGpioSfdNodeToUse = padActionNode.InsertChild(ruleChildIndex, muliplePDIOGpioSfdBlockToInsert);

							if (isPdio) multiGpioSfdNode = muliplePDIOGpioSfdNodeToUse;
							else
							{
								muliplePDIOGpioSfdNode = muliplePDIOGpioSfdNodeToUse;
								muliplePDIOGpioSfdBlockToInsert.CompileData |= 0x10;
							}
						}

						var muliplePDIOGpioSfdBlockToUse = muliplePDIOGpioSfdNodeToUse.Value as Adm1266RuleRow;

						// Example: unified index 12 gives 11, so sfdIndex is 2 and the bit is 0x4.
						// The shifts by 5, 14 and 23 place it in three fields that are 9 bits
						// apart.
						int sfdIndex = isPdio ? unifiedMonitorPadIdx : unifiedMonitorPadIdx - 9;
						int andedSfdIndex = 0x1 << sfdIndex;

						muliplePDIOGpioSfdBlockToUse.CompileData |= (uint)(andedSfdIndex << 5);
						if (ClassStatic.HasFlag(ruleBlock.SfdStatus, 0x1))
							muliplePDIOGpioSfdBlockToUse.CompileData |= (uint)(andedSfdIndex << 14);
						if (ClassStatic.HasFlag(ruleBlock.SfdStatus, 0x4))
							muliplePDIOGpioSfdBlockToUse.CompileData |= (uint)(andedSfdIndex << 23);
					}
					else if (ruleBlock.RuleUIType == Adm1266RuleUIType.GpioPdio)
					{
						padActionNode.RemoveChild(ruleChild);

						int padIndex = ruleBlock.PadRow.GetPdioGpioIndex();
						if (ruleBlock.PadRow.IsGpioPad)
						{
							if (multiGpioNode == null)
							{
								var multiGpioBlockToInsert = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.MultipleGpio, null, null);
								multiGpioBlockToInsert.CompileData |= 0xE;
								multiGpioNode = padActionNode.InsertChild(ruleChildIndex, multiGpioBlockToInsert);
							}

							var multiGpioBlockToUse = multiGpioNode.Value as Adm1266RuleRow;

							// GPIO pads get an enable bit at padIndex+4. The state bit sits 14
							// positions higher and is set only when DigitalStatus is 1.
							multiGpioBlockToUse.CompileData |= (uint)(1 << (padIndex + 4));
							if (ruleBlock.DigitalStatus == 0x1)
								multiGpioBlockToUse.CompileData |= (uint)(1 << (padIndex + 4 + 14));
						}
						else
						{
							// PDIO indices 0 to 7 go to one combined row and 8 upward go to a
							// second row flagged with 0x10. Each index then maps to bit i within
							// 8-bit fields at offsets 8 and 16.
							bool isPdio = padIndex <= 7;
							var multiplePdioNodeToUse = isPdio ? multiplePdioNode : multiplePdioGpioNode;

							if (multiplePdioNodeToUse == null)
							{
								var multiplePdioBlockToInsert = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.MultiplePdio, null, null);
								multiplePdioBlockToInsert.CompileData |= 0xD;
								multiplePdioNodeToUse = padActionNode.InsertChild(ruleChildIndex, multiplePdioBlockToInsert);

								if (isPdio) multiplePdioNode = multiplePdioNodeToUse;
								else
								{
									multiplePdioGpioNode = multiplePdioNodeToUse;
									multiplePdioBlockToInsert.CompileData |= 0x10;
								}
							}

							var multiplePdioBlockToUse = multiplePdioNodeToUse.Value as Adm1266RuleRow;

							int sfdIndex = isPdio ? padIndex : padIndex - 8;
							int andedSfdIndex = 0x1 << sfdIndex;

							multiplePdioBlockToUse.CompileData |= (uint)(andedSfdIndex << 8);
							if (ruleBlock.DigitalStatus == 0x1)
								multiplePdioBlockToUse.CompileData |= (uint)(andedSfdIndex << 16);
						}
					}
					else if (ruleBlock.RuleUIType == Adm1266RuleUIType.Sync)
					{
						padActionNode.RemoveChild(ruleChild);

						// Sync ids 0 to 15 and 16 upward use separate combined rows. Example:
						// SyncId 18 goes to the second row as index 2, which sets bit 18.
						bool isPdio = ruleBlock.SyncId < 16;
						var multiplePdioGpioSyncNodeToUse = isPdio ? multiplePdioSyncNode : multiGpioSyncNode;

						if (multiplePdioGpioSyncNodeToUse == null)
						{
							var multiplePdioGpioSyncBlockToInsert = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.MultipleSync, null, null);
							multiplePdioGpioSyncBlockToInsert.CompileData = 0xF;
							multiplePdioGpioSyncNodeToUse = padActionNode.InsertChild(ruleChildIndex, multiplePdioGpioSyncBlockToInsert);

							if (isPdio) multiplePdioSyncNode = multiplePdioGpioSyncNodeToUse;
							else
							{
								multiGpioSyncNode = multiplePdioGpioSyncNodeToUse;
								multiplePdioGpioSyncBlockToInsert.CompileData |= 0x10;
							}
						}

						var muliplePdioGpioSyncBlockToUse = multiplePdioGpioSyncNodeToUse.Value as Adm1266RuleRow;

						int syncIndex = ruleBlock.SyncId;
						if (!isPdio) syncIndex -= 16;

						muliplePdioGpioSyncBlockToUse.CompileData |= (uint)(1 << (syncIndex + 16));
					}
				}
			}
			#endregion
		}
    }
}
