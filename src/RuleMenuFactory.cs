using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Builds the "add rule" menu entries of a condition, as ActionMenuFactory does for actions.
    /// Each entry carries its work in Tag as a Func that creates and adds the rule only when it is
    /// invoked; the caller then gives the new rule its parent.
    /// </summary>
    public static class RuleMenuFactory
    {
        /// <summary>
        /// Entries are yielded lazily in the order of RuleMenuFlag, one for each flag set.
        /// </summary>
        public static IEnumerable<MenuItem> CreateAddRuleMenu(RuleMenuFlag flag)
        {
            // AND and OR are Logic groups; LogicFlag 0 joins the sub-rules with AND, 1 with OR.
            if (ClassStatic.HasFlag(flag, RuleMenuFlag.And))
                yield return CreateMenuItem(RuleMenuFlag.And, "AND (...)", Adm1266RuleUIType.Logic, 0);
            if (ClassStatic.HasFlag(flag, RuleMenuFlag.Or))
                yield return CreateMenuItem(RuleMenuFlag.Or, "OR (...)", Adm1266RuleUIType.Logic, 1);
            if (ClassStatic.HasFlag(flag, RuleMenuFlag.Rail))
                yield return CreateMenuItem(RuleMenuFlag.Rail, "Rail", Adm1266RuleUIType.Rail);
            if (ClassStatic.HasFlag(flag, RuleMenuFlag.Timeout))
                yield return CreateMenuItem(RuleMenuFlag.Timeout, "Timer", Adm1266RuleUIType.Timer);
            if (ClassStatic.HasFlag(flag, RuleMenuFlag.Var))
                yield return CreateMenuItem(RuleMenuFlag.Var, "Var", Adm1266RuleUIType.Var);
            if (ClassStatic.HasFlag(flag, RuleMenuFlag.PdioGpio))
                yield return CreateMenuItem(RuleMenuFlag.PdioGpio, "Pdio/Gpio", Adm1266RuleUIType.GpioPdio);
            if (ClassStatic.HasFlag(flag, RuleMenuFlag.Signal))
                yield return CreateMenuItem(RuleMenuFlag.Signal, "Signal", Adm1266RuleUIType.Signal);
        }

        private static MenuItem CreateMenuItem(RuleMenuFlag flag, string header, Adm1266RuleUIType ruleType, uint? logicFlag = null)
        {
            return new MenuItem()
            {
                Name = flag.ToString(),
                Header = header,
                Tag = new Func<DataSetPrj.Adm1266RuleRow>(() =>
                {
                    var rule = ClassStatic.DbWrapper.DsPrj.Adm1266Rule.NewRuleRow(ruleType);
                    if (logicFlag != null)
                        rule.LogicFlag = logicFlag.Value;
                    ClassStatic.DbWrapper.DsPrj.Adm1266Rule.AddAdm1266RuleRow(rule);
                    return rule;
                }),
            };
        }
    }
}
