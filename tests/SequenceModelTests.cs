using System;
using System.Linq;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The ADM1266 sequence model (DataSetPrj.Sequence.cs) in a new project of the shared wrapper.
    /// ActionMenuFactory's entries are WPF menu items, which don't exist under Mono, so the tests
    /// make the rows with the same table calls its entries make, and place them as
    /// GroupActionDesigner does, by setting the group as parent.
    /// </summary>
    public class SequenceModelTests : IDisposable
    {
        public void Dispose() => TestDevices.CloseProject();

        // "Enable Rail": the master, then its first detail.
        private static DataSetPrj.Adm1266ActionRow AddEnableRail(DataSetPrj prj)
        {
            var actionMaster = prj.Adm1266Action.NewActionRow(Adm1266ActionUIType.EnableMultipleRail);
            prj.Adm1266Action.AddAdm1266ActionRow(actionMaster);
            var actionDetail = prj.Adm1266Action.NewActionRow(Adm1266ActionUIType.EnableSingleRail, actionMaster);
            prj.Adm1266Action.AddAdm1266ActionRow(actionDetail);
            return actionMaster;
        }

        // "IF (A AND B AND ...) FOR ... MS ...": action, timer rule, logic rule under the timer rule,
        // then the IF-branch Goto.
        private static DataSetPrj.Adm1266ActionRow AddIfOkFor(DataSetPrj prj)
        {
            var action = prj.Adm1266Action.NewActionRow(Adm1266ActionUIType.IfForTimer);
            prj.Adm1266Action.AddAdm1266ActionRow(action);
            var timeRule = prj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.ForTimer, action);
            prj.Adm1266Rule.AddAdm1266RuleRow(timeRule);
            var logicRule = prj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Logic, timeRule: timeRule);
            prj.Adm1266Rule.AddAdm1266RuleRow(logicRule);
            var ifAction = prj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, action);
            ifAction.IsBelongToIf = true;
            prj.Adm1266Action.AddAdm1266ActionRow(ifAction);
            return action;
        }

        // "IF (...) ELSE ..." (Advanced, OR): both Gotos are made before either is added.
        private static DataSetPrj.Adm1266ActionRow AddIfOrElse(DataSetPrj prj)
        {
            var action = prj.Adm1266Action.NewActionRow(Adm1266ActionUIType.IfElse);
            prj.Adm1266Action.AddAdm1266ActionRow(action);
            var rule = prj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Logic, action);
            rule.LogicFlag = 1;
            prj.Adm1266Rule.AddAdm1266RuleRow(rule);
            var ifAction = prj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, action);
            ifAction.IsBelongToIf = true;
            var elseAction = prj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, action);
            elseAction.IsBelongToIf = false;
            prj.Adm1266Action.AddAdm1266ActionRow(ifAction);
            prj.Adm1266Action.AddAdm1266ActionRow(elseAction);
            return action;
        }

        private static DataSetPrj.Adm1266ActionRow AddGoto(DataSetPrj prj, DataSetPrj.Adm1266ActionRow group, DataSetPrj.Adm1266StepRow target)
        {
            var action = prj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto);
            prj.Adm1266Action.AddAdm1266ActionRow(action);
            action.Adm1266ActionRowParent = group;
            action.SeqStepId = target.Id;
            return action;
        }

        // ClassDataBaseWrapper.CreateProjectDataSet: beside the nameless placeholder, a new
        // project holds a selected main user sequence with one step, whose Enter, Loop and Exit
        // groups take the actions.
        [Fact]
        public void NewProjectSelectsAMainSequenceWithItsFirstStep()
        {
            var prj = TestDevices.NewProject();
            var seq = prj.Adm1266Sequence.UserSelectedSeq;

            Assert.NotNull(seq);
            Assert.True(seq.IsUserSequence && seq.IsMainSequence);
            Assert.False(prj.Adm1266Sequence.Single(s => s != seq).IsUserSequence);
            var step = seq.GetOrderedStepRows().Single();
            Assert.NotEqual(string.Empty, step.Name);
            Assert.Equal(new[] { Adm1266ActionGroupType.Enter, Adm1266ActionGroupType.Loop, Adm1266ActionGroupType.Exit },
                step.GetGroupActionRows().Select(g => (Adm1266ActionGroupType)g.GroupStatus).ToArray());
            Assert.All(step.GetGroupActionRows(), g => Assert.Equal(Adm1266ActionUIType.Group, g.ActionUIType));
        }

        // Rows added from the menus come back in the order they were added, each under its
        // owner, with the IF and ELSE branches apart.
        [Fact]
        public void ActionsAndRulesAddedFromTheMenusComeBackInOrder()
        {
            var prj = TestDevices.NewProject();
            var step = prj.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows().First();
            var enter = TestDevices.Group(step, Adm1266ActionGroupType.Enter);
            var loop = TestDevices.Group(step, Adm1266ActionGroupType.Loop);

            var rail = AddEnableRail(prj);
            rail.Adm1266ActionRowParent = enter;
            var ifFor = AddIfOkFor(prj);
            ifFor.Adm1266ActionRowParent = loop;
            var ifElse = AddIfOrElse(prj);
            ifElse.Adm1266ActionRowParent = loop;

            Assert.Equal(new[] { ifFor, ifElse }, loop.GetOrderedActionRows());
            Assert.Equal(Adm1266ActionUIType.EnableSingleRail, rail.GetOrderedActionRows().Single().ActionUIType);
            var timeRule = ifFor.GetRuleRow();
            Assert.Equal(Adm1266RuleUIType.ForTimer, timeRule.RuleUIType);
            Assert.Equal(Adm1266RuleUIType.Logic, timeRule.GetOrderedRuleRows().Single().RuleUIType);
            Assert.Equal(new[] { true, false }, ifElse.GetOrderedActionRows().Select(a => a.ValidIsBelongToIf));
            Assert.True(ifFor.CheckSubActionExits(Adm1266ActionUIType.Goto, true));
            Assert.False(ifFor.CheckSubActionExits(Adm1266ActionUIType.Goto, false));
            Assert.Equal(new[]
                {
                    Adm1266ActionUIType.Group, Adm1266ActionUIType.EnableMultipleRail, Adm1266ActionUIType.EnableSingleRail,
                    Adm1266ActionUIType.Group, Adm1266ActionUIType.IfForTimer, Adm1266ActionUIType.Goto,
                    Adm1266ActionUIType.IfElse, Adm1266ActionUIType.Goto, Adm1266ActionUIType.Goto,
                    Adm1266ActionUIType.Group
                },
                step.GetAllActions().Select(a => a.ActionUIType).ToArray());
        }

        // Paste (GroupActionDesigner.PasteExecuted): the copy brings its own rule and branches,
        // lands after the group's actions, and leaves the original as it was.
        [Fact]
        public void PastedIfActionIsADeepCopyPlacedLast()
        {
            var prj = TestDevices.NewProject();
            var loop = TestDevices.Group(prj.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows().First(), Adm1266ActionGroupType.Loop);
            var original = AddIfOrElse(prj);
            original.Adm1266ActionRowParent = loop;
            var other = AddIfOkFor(prj);
            other.Adm1266ActionRowParent = loop;

            var copy = original.Copy();
            copy.Adm1266ActionRowParent = loop;

            Assert.Equal(new[] { original, other, copy }, loop.GetOrderedActionRows());
            Assert.NotSame(original.GetRuleRow(), copy.GetRuleRow());
            Assert.Equal(1u, copy.GetRuleRow().LogicFlag);
            Assert.Equal(new[] { true, false }, copy.GetOrderedActionRows().Select(a => a.ValidIsBelongToIf));
            Assert.Equal(2, original.GetOrderedActionRows().Length);
            Assert.Empty(original.GetOrderedActionRows().Intersect(copy.GetOrderedActionRows()));
        }

        // The report's Goto numbers (ClassCompiler.Get1266ActionHtml) must match the sequence
        // graph's edge labels, which count the Gotos of a step grouped by their target step.
        [Fact]
        public void GotoNumbersFollowTheGraphGroupingByTarget()
        {
            var prj = TestDevices.NewProject();
            var seq = prj.Adm1266Sequence.UserSelectedSeq;
            var first = seq.GetOrderedStepRows().First();
            var second = prj.Adm1266Step.AddStepRow(seq);
            var enter = TestDevices.Group(first, Adm1266ActionGroupType.Enter);

            var toSecond = AddGoto(prj, enter, second);
            var toFirst = AddGoto(prj, enter, first);
            var toSecondAgain = AddGoto(prj, enter, second);

            Assert.Equal(new[] { first, second }, seq.GetOrderedStepRows());
            Assert.Same(second, toSecond.SeqStepRow);
            Assert.Equal(0, toSecond.GetGotoActionIndex());
            Assert.Equal(1, toSecondAgain.GetGotoActionIndex());
            Assert.Equal(2, toFirst.GetGotoActionIndex());
        }

        // A logic tree made as RaldarenLogicView.AddLogic makes it: an output whose inputs are an
        // AND gate (with two inputs) and a rail input.
        [Fact]
        public void LogicTreeReportsItsRootDepthAndBreadth()
        {
            var prj = TestDevices.NewProject();
            DataSetPrj.Adm1266LogicRow Add(Adm1266LogicType type, DataSetPrj.Adm1266LogicRow parent)
            {
                var row = prj.Adm1266Logic.NewAdm1266LogicRow();
                row.Type = (int)type;
                if (parent != null) { row.Adm1266LogicRowParent = parent; }
                prj.Adm1266Logic.AddAdm1266LogicRow(row);
                return row;
            }
            var output = Add(Adm1266LogicType.PdioGpioOutput, null);
            var gate = Add(Adm1266LogicType.AndGate, output);
            var pin = Add(Adm1266LogicType.PdioGpioInput, gate);
            var varInput = Add(Adm1266LogicType.VarInput, gate);
            var rail = Add(Adm1266LogicType.RailInput, output);
            // Rows made this way keep Order 0 until UpdateOrder numbers them.
            prj.Adm1266Logic.UpdateOrder();

            Assert.Same(output, varInput.GetLogicRoot());
            Assert.Equal(3, varInput.GetDepth());
            Assert.Equal(3, output.GetSubTreeDepth());
            Assert.Equal(3, output.GetSubTreeBreadth());
            Assert.Equal(2, gate.GetSubTreeBreadth());
            Assert.Equal(new[] { gate, rail }, output.GetOrderedLogicRow());
            Assert.Equal(new[] { pin, varInput }, gate.GetOrderedLogicRow());
            Assert.Equal(5, prj.Adm1266Logic.Select(r => r.Order).Where(o => o != 0).Distinct().Count());
            Assert.True(output.IsOutput && gate.IsGate && rail.IsInput && !gate.IsInput);
        }
    }
}
