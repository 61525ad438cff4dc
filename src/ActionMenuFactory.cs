/*
 * Builds the context-menu entries for adding sequencer actions. There is one entry for each kind
 * selected in an ActionMenuFlag value, and the four advanced IF kinds are grouped under an
 * Advanced submenu that comes last. Building the menu touches no data: each entry carries, in its
 * Tag, a factory delegate that the caller invokes when the entry is chosen. That delegate inserts
 * one new action row, plus any child action and rule rows the kind needs, into the project dataset
 * reached through ClassStatic.DbWrapper, and returns the top row. Each invocation inserts a fresh
 * set of rows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Super_Sequencer_Designer
{
    public static class ActionMenuFactory
    {
        /// <summary>
        /// Because this is an iterator, the flag tests run only while the caller enumerates the
        /// result, and each enumeration creates new MenuItem objects. Entries come out in a fixed
        /// order whatever bits are set. For example, a flag holding SetVar, Goto and IfOr yields
        /// "Set Var", then "Goto ...", then an Advanced submenu holding only the OR item. Each
        /// entry's Name is the text of its enum member, so a handler can tell entries apart without
        /// reading the Header.
        /// </summary>
        public static IEnumerable<MenuItem> CreateAddActionMenu(ActionMenuFlag flag)
        {
            // Each flag is tested on its own, so one call can offer any combination of kinds; when
            // no test passes, the sequence is empty.
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.EnableRail))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.EnableRail.ToString(),
                    Header = "Enable Rail",
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        // The rail kinds are stored as a pair: a multiple-rail master row and one
                        // single-rail detail row created with the master as its parent argument,
                        // so the new action starts with one detail entry under it.
                        var actionMaster = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.EnableMultipleRail);
                        // The master is added before the detail is created and added, so the row
                        // the detail refers to is already in the table.
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(actionMaster);


                        var actionDetail = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.EnableSingleRail, actionMaster);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(actionDetail);

                        // Only the master is returned; the detail row stays in the table alongside
                        // it.
                        return actionMaster;
                    }),
                };
            // Same master-plus-one-detail shape as Enable Rail, using the disable-rail row types.
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.DisableRail))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.DisableRail.ToString(),
                    Header = "Disable Rail",
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        var actionMaster = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.DisableMultipleRail);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(actionMaster);


                        var actionDetail = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.DisableSingleRail, actionMaster);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(actionDetail);

                        return actionMaster;
                    }),
                };
            // Same master-plus-one-detail shape as Enable Rail, using the multiple and single
            // signal row types.
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.SetSignal))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.SetSignal.ToString(),
                    Header = "Set Signal",
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        var actionMaster = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.SetMultipleSignal);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(actionMaster);


                        var actionDetail = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.SetSingleSignal, actionMaster);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(actionDetail);

                        return actionMaster;
                    }),
                };
            // Same master-plus-one-detail shape as Enable Rail, using the multiple and single
            // Pdio/Gpio row types.
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.SetGpioPdio))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.SetGpioPdio.ToString(),
                    Header = "Set Pdio/Gpio",
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        var actionMaster = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.SetMultiplePdioGpio);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(actionMaster);


                        var actionDetail = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.SetSinglePdioGpio, actionMaster);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(actionDetail);

                        return actionMaster;
                    }),
                };
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.SetVar))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.SetVar.ToString(),
                    Header = "Set Var",
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        // Set Var, the three timer kinds, Enable BlackBox and Goto each need only
                        // a single action row with no children.
                        var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.SetVar);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);

                        return action;
                    }),
                };
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.StartTimer))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.StartTimer.ToString(),
                    Header = "Start Timer",
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.StartTimer);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);

                        return action;
                    })
                };
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.SetTimer))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.SetTimer.ToString(),
                    Header = "Set Timer",
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.SetTimer);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);

                        return action;
                    })
                };
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.StopTimer))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.StopTimer.ToString(),
                    Header = "Stop Timer",
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.StopTimer);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);

                        return action;
                    })
                };
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.EnableBlackBox))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.EnableBlackBox.ToString(),
                    Header = "Enable BlackBox",
                    IsEnabled = true,
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.EnableBlackBox);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);

                        return action;
                    })
                };
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.Goto))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.Goto.ToString(),
                    Header = "Goto ...",
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        // Goto is also offered on its own here; the IF kinds below reuse Goto rows
                        // as their branch children.
                        var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);

                        return action;
                    })
                };
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.IfMonitor))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.IfMonitor.ToString(),
                    Header = "IF (A OR B OR ...) ...",
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        // IfMonitor creates three rows before inserting any: the action, one
                        // Monitor rule owned by the action, and a Goto child of the action.
                        var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.IfMonitor);
                        var rule = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Monitor, action);
                        var ifAction = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, action);
                        // This flag marks the Goto as belonging to the IF part. The ELSE kinds
                        // below add a second Goto with the flag false, and this flag is what tells
                        // the two children apart.
                        ifAction.IsBelongToIf = true;

                        // Insertion is parent first: the action goes in before the rule and the
                        // Goto that were created against it.
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Rule.AddAdm1266RuleRow(rule);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(ifAction);



                        return action;
                    })
                };
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.IfOkFor))
                yield return new MenuItem()
                {
                    Name = ActionMenuFlag.IfOkFor.ToString(),
                    Header = "IF (A AND B AND ...) FOR ... MS ...",
                    Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                    {
                        // The timed IF chains three levels. The action owns a ForTimer rule, and
                        // the Logic rule hangs off that timer rule, not off the action.
                        var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.IfForTimer);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);

                        var timeRule = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.ForTimer, action);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Rule.AddAdm1266RuleRow(timeRule);



                        // The named timeRule argument attaches the Logic rule to the timer rule;
                        // the timer rule was added just above, so it is already in the table.
                        var logicRule = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Logic, timeRule: timeRule);
                        ClassStatic.DbWrapper.DsPrj.Adm1266Rule.AddAdm1266RuleRow(logicRule);

                        // As with IfMonitor, there is one Goto child marked as the IF part and no
                        // ELSE child.
                        var ifAction = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, action);
                        ifAction.IsBelongToIf = true;
                        ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(ifAction);



                        return action;
                    })
                };
            // The submenu is built only when at least one of the four advanced flags is set, and
            // each of those flags adds one child, so it never appears empty.
            if (ClassStatic.HasFlag(flag, ActionMenuFlag.IfAnd) || ClassStatic.HasFlag(flag, ActionMenuFlag.IfAndElse)
                || ClassStatic.HasFlag(flag, ActionMenuFlag.IfOr) || ClassStatic.HasFlag(flag, ActionMenuFlag.IfOrElse))
            {
                // Its Name is a literal rather than an ActionMenuFlag member, and it has no Tag
                // delegate; only its child items carry factories.
                var advanced = new MenuItem()
                {
                    Name = "Advanced",
                    Header = "Advanced"
                };
                // Children are added in the order AND, OR, AND-ELSE, OR-ELSE, which differs from
                // the order of the flags in the test above.
                if (ClassStatic.HasFlag(flag, ActionMenuFlag.IfAnd))
                    advanced.Items.Add(new MenuItem()
                    {
                        Name = ActionMenuFlag.IfAnd.ToString(),
                        Header = "IF ((A OR/AND B OR/AND ...) AND (C OR/AND D ...)) ...",
                        IsEnabled = true,
                        Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                        {
                            var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.If);
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);

                            var rule = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Logic, action);
                            // IfAnd and IfOr create identical rows except for LogicFlag. It is 0
                            // here and in IfAndElse, and 1 in IfOr and IfOrElse, matching the AND
                            // or OR between groups in their headers.
                            rule.LogicFlag = 0;
                            ClassStatic.DbWrapper.DsPrj.Adm1266Rule.AddAdm1266RuleRow(rule);

                            var ifAction = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, action);
                            ifAction.IsBelongToIf = true;
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(ifAction);

                            return action;
                        })
                    });
                if (ClassStatic.HasFlag(flag, ActionMenuFlag.IfOr))
                    advanced.Items.Add(new MenuItem()
                    {
                        Name = ActionMenuFlag.IfOr.ToString(),
                        Header = "IF ((A OR/AND B OR/AND ...) OR (C OR/AND D ...)) ...",
                        IsEnabled = true,
                        Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                        {
                            var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.If);
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);

                            var rule = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Logic, action);
                            // Setting 1 instead of 0 is the only difference from the IfAnd factory
                            // above.
                            rule.LogicFlag = 1;
                            ClassStatic.DbWrapper.DsPrj.Adm1266Rule.AddAdm1266RuleRow(rule);

                            var ifAction = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, action);
                            ifAction.IsBelongToIf = true;
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(ifAction);

                            return action;
                        })
                    });
                if (ClassStatic.HasFlag(flag, ActionMenuFlag.IfAndElse))
                    advanced.Items.Add(new MenuItem()
                    {
                        Name = ActionMenuFlag.IfAndElse.ToString(),
                        Header = "IF ((A OR/AND B OR/AND ...) AND (C OR/AND D ...)) ELSE ...",
                        IsEnabled = true,
                        Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                        {
                            // The ELSE kinds use the IfElse action type and get two Goto children
                            // under the action instead of one.
                            var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.IfElse);
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);

                            var rule = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Logic, action);
                            rule.LogicFlag = 0;
                            ClassStatic.DbWrapper.DsPrj.Adm1266Rule.AddAdm1266RuleRow(rule);

                            var ifAction = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, action);
                            ifAction.IsBelongToIf = true;
                            // The second Goto has IsBelongToIf false, marking it as the ELSE part.
                            // Both Gotos are created before either is added, and the IF child is
                            // added first.
                            var elseAction = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, action);
                            elseAction.IsBelongToIf = false;

                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(ifAction);
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(elseAction);

                            return action;
                        })
                    });
                if (ClassStatic.HasFlag(flag, ActionMenuFlag.IfOrElse))
                    advanced.Items.Add(new MenuItem()
                    {
                        Name = ActionMenuFlag.IfOrElse.ToString(),
                        Header = "IF ((A OR/AND B OR/AND ...) OR (C OR/AND D ...)) ELSE ...",
                        IsEnabled = true,
                        Tag = new Func<DataSetPrj.Adm1266ActionRow>(() =>
                        {
                            // Same as IfAndElse except that LogicFlag is 1.
                            var action = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.IfElse);
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(action);

                            var rule = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Logic, action);
                            rule.LogicFlag = 1;
                            ClassStatic.DbWrapper.DsPrj.Adm1266Rule.AddAdm1266RuleRow(rule);

                            var ifAction = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, action);
                            ifAction.IsBelongToIf = true;
                            var elseAction = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, action);
                            elseAction.IsBelongToIf = false;

                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(ifAction);
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(elseAction);

                            return action;
                        })
                    });
                // The submenu is yielded after all top-level entries, so it is always the last
                // item in the sequence.
                yield return advanced;
            }
        }
    }
}
