using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The Sequencing panels' jobs: the sequence wizards' generation (FormAdm1266SequenceWizard,
    /// FormAdm1260SequenceOptions) in projects made offline as the program makes them, compiled
    /// by Generate Hex Files (ClassCompiler.CompileProject). The ADM1266 sequence panel hosts a
    /// WPF view and can't be made under Mono; FormAdm1260Sequence and the wizards are WinForms.
    /// </summary>
    [Collection("Simulated bus")]
    public class SequenceFormsTests
    {
        private static DataSetPrj NewProject(DataSetDev dsDev, byte address, string folder)
        {
            var wrapper = ClassStatic.DbWrapper;
            TestDevices.NewProject();
            wrapper.AddDevice(dsDev, address);
            // A saved project: the hex files go beside it.
            Directory.CreateDirectory(folder);
            wrapper.DsPrj.Project[0].ProjectFile = Path.Combine(folder, "board.ssp");
            File.WriteAllText(wrapper.DsPrj.Project[0].ProjectFile, string.Empty);
            return wrapper.DsPrj;
        }

        private static void AddRail(DataSetPrj prj, string name, int order, string enablePad, string monitorPad)
        {
            var rail = prj.SupplyRail.NewRailRow();
            rail.NAME = name;
            rail.DISPLAY_ORDER = order;
            rail.PadRowByENABLE_PAD = prj.Pad.FindByUSERNAME(enablePad);
            rail.PadRowByMONITOR_PAD = prj.Pad.FindByUSERNAME(monitorPad);
            prj.SupplyRail.AddSupplyRailRow(rail);
        }

        private static string Describe(DataSetPrj.Adm1266ActionRow action)
        {
            var subActions = action.GetOrderedActionRows();
            switch (action.ActionUIType)
            {
                case Adm1266ActionUIType.EnableMultipleRail:
                case Adm1266ActionUIType.DisableMultipleRail:
                    return (action.ActionUIType == Adm1266ActionUIType.EnableMultipleRail ? "Enable(" : "Disable(") +
                        string.Join(",", subActions.Select(a => a.SupplyRailRow.NAME)) + ")";
                case Adm1266ActionUIType.Goto:
                    return "Goto " + action.SeqStepRow.Name;
                case Adm1266ActionUIType.EnableBlackBox:
                    return "BlackBox";
            }
            return "If " + Describe(action.GetRuleRow()) + " Then(" + string.Join(", ", subActions.Select(Describe)) + ")";
        }

        private static string Describe(DataSetPrj.Adm1266RuleRow rule)
        {
            string subRules = string.Join(", ", rule.GetOrderedRuleRows().Select(Describe));
            switch (rule.RuleUIType)
            {
                case Adm1266RuleUIType.Logic:
                    return "And(" + subRules + ")";
                case Adm1266RuleUIType.Monitor:
                    return "Any(" + subRules + ")";
                case Adm1266RuleUIType.ForTimer:
                    return "For" + rule.TimeoutValue + "(" + subRules + ")";
                case Adm1266RuleUIType.Rail:
                    return rule.SupplyRailRow.NAME + "=" + (Adm1266SfdRuleStatus)rule.SfdStatus;
                case Adm1266RuleUIType.Timer:
                    return rule.PadRow.USERNAME + ">" + rule.TimeoutValue;
            }
            return rule.RuleUIType.ToString();
        }

        private static string Describe(DataSetPrj.Adm1266StepRow step)
        {
            return step.Name + ": " + string.Join(" | ", step.GetGroupActionRows()
                .Select(g => (Adm1266ActionGroupType)g.GroupStatus + "[" + string.Join(", ", g.GetOrderedActionRows().Select(Describe)) + "]"));
        }

        private static void AssertSequenceCompiles()
        {
            var errors = new List<string>();
            ClassCompiler.Adm1266SequenceCompileErrorHandler onError = (s, e) => errors.Add(e.Message);
            ClassCompiler.Adm1266SequenceCompileError += onError;
            try
            {
                List<byte[,]> data;
                Assert.True(ClassCompiler.CompileProject(out data, GenerateHexFiles.NotGenerate, false, true));
                Assert.Empty(errors);
                Assert.NotNull(data[1]);
            }
            finally
            {
                ClassCompiler.Adm1266SequenceCompileError -= onError;
            }
        }

        // Three rails in display order, OV and UV answered apart (OV disables at once, UV
        // sequences down), a timeout for each state, retry after a fault: the states the options
        // call for replace the project's first state, and the sequence compiles.
        [Fact]
        public void Adm1266SequenceGeneratedForThreeRailsHasTheStatesTheOptionsCallForAndCompiles()
        {
            var prj = NewProject(TestDevices.Adm1266, 0x40, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            try
            {
                AddRail(prj, "C", 3, "PDIO3@40", "VH1@40");
                AddRail(prj, "A", 1, "PDIO1@40", "VP1@40");
                AddRail(prj, "B", 2, "PDIO2@40", "VP2@40");
                var options = new Adm1266SequenceGenerateOptions();
                options.FO_OvUvResponse = Adm1266SequenceGenerateOptions.OvUvResponse.Different;
                options.OVFO_DisableRails = Adm1266SequenceGenerateOptions.DisableRails.Immediately;
                options.OVFO_Blackbox = true;
                options.UVFO_DisableRails = Adm1266SequenceGenerateOptions.DisableRails.SequenceDown;
                options.FO_FailureRetry = true;
                options.SDO_MonitorOv = true;
                var seq = prj.Adm1266Sequence.UserSelectedSeq;

                Assert.True(FormAdm1266SequenceWizard.GenerateSequence(seq, options));

                var steps = seq.GetOrderedStepRows();
                Assert.Equal(new[]
                    {
                        "Power Up A", "Power Up B", "Power Up C", "Power Good", "OV Fault", "UV Fault", "Timeout",
                        "Power Down C", "Power Down B", "Power Down A", "Power Off"
                    },
                    steps.Select(s => s.Name).ToArray());
                Assert.Equal(steps[3].Id, seq.PowerGoodStepId);
                Assert.Equal(new[]
                    {
                        "Power Up B: Enter[Enable(B)] | Loop[If Any(A=Ov, B=Ov) Then(Disable(A,B,C), Goto OV Fault), If Any(A=Uv) Then(Goto UV Fault), " +
                            "If And(Timer@40>20) Then(Goto Timeout), If For5(And(B=Nv)) Then(Goto Power Up C)] | Exit[]",
                        "OV Fault: Enter[BlackBox] | Loop[If And(Timer@40>20) Then(Goto Power Up A)] | Exit[]",
                        "UV Fault: Enter[] | Loop[If And(Timer@40>10) Then(Goto Power Down C)] | Exit[]",
                        "Timeout: Enter[Disable(A,B,C)] | Loop[If And(Timer@40>20) Then(Goto Power Up A)] | Exit[]",
                        "Power Down B: Enter[Disable(B)] | Loop[If Any(A=Ov) Then(Disable(A), Goto Power Off), If For10(And(B=Uv)) Then(Goto Power Down A)] | Exit[]",
                        "Power Off: Enter[] | Loop[If And(Timer@40>20) Then(Goto Power Up A)] | Exit[]",
                    },
                    new[] { steps[1], steps[4], steps[5], steps[6], steps[8], steps[10] }.Select(Describe).ToArray());

                AssertSequenceCompiles();
            }
            finally
            {
                TestDevices.CloseProject();
            }
        }

        // One fault state per rail: each rail's fault leads to its own state, the rails disabled
        // before the jump. Generating again replaces the states made before.
        [Fact]
        public void Adm1266SequenceWithAFaultStatePerRailLeadsEachRailToItsOwnState()
        {
            var prj = NewProject(TestDevices.Adm1266, 0x40, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            try
            {
                AddRail(prj, "A", 1, "PDIO1@40", "VP1@40");
                AddRail(prj, "B", 2, "PDIO2@40", "VP2@40");
                var seq = prj.Adm1266Sequence.UserSelectedSeq;
                Assert.True(FormAdm1266SequenceWizard.GenerateSequence(seq, new Adm1266SequenceGenerateOptions()));
                var options = new Adm1266SequenceGenerateOptions();
                options.FO_NumberOfFaultStates = Adm1266SequenceGenerateOptions.GenerateFaultStates.Multiple;
                options.FO_DisableRail = Adm1266SequenceGenerateOptions.DisableRails.Immediately;
                options.TO_TimeoutForEachState = false;

                Assert.True(FormAdm1266SequenceWizard.GenerateSequence(seq, options));

                var steps = seq.GetOrderedStepRows();
                Assert.Equal(new[] { "Power Up A", "Power Up B", "Power Good", "Fault A", "Fault B" }, steps.Select(s => s.Name).ToArray());
                Assert.Equal("Power Good: Enter[] | Loop[If Any(A=Ov, Uv) Then(Disable(A,B), Goto Fault A), If Any(B=Ov, Uv) Then(Disable(A,B), Goto Fault B)] | Exit[]",
                    Describe(steps[2]));
                Assert.Equal(steps.Sum(s => s.GetAllActions().Count()), prj.Adm1266Action.Count);

                AssertSequenceCompiles();
            }
            finally
            {
                TestDevices.CloseProject();
            }
        }

        // Two rails: the generated states power them up in order and compile to the device's hex
        // file; the ADM1260 sequence panel keeps the compiled tables.
        [Fact]
        public void Adm1260StatesGeneratedForTwoRailsCompileToHexFiles()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var panel = new FormAdm1260Sequence();
            var prj = NewProject(TestDevices.Adm1260, 0x4A, folder);
            try
            {
                AddRail(prj, "R2", 2, "PDO2@4A", "VP2@4A");
                AddRail(prj, "R1", 1, "PDO1@4A", "VP1@4A");

                Assert.True(FormAdm1260SequenceOptions.GenerateStates(prj, 0x9, true, 0xD, true));

                List<byte[,]> data;
                Assert.True(ClassCompiler.CompileProject(out data, GenerateHexFiles.ForAllDevices, false, true));
                Assert.True(File.Exists(Path.Combine(folder, "board-device@4A.hex")));

                var table = Assert.Single(panel.devSeqTables);
                Assert.Equal(new[] { ClassAdmChip.Adm1260_SystemFault, "Power Up R1", "Power Up R2", "Power Good" }, table.Select(r => r.VS_NAME).ToArray());
                var powerUpR2 = table[2];
                Assert.Equal("1100000000", powerUpR2.OUTPUT);
                Assert.Equal("VP2@4A", powerUpR2.SEQ_COND);
                Assert.Equal("Power Good", powerUpR2.SEQ_EXIT);
                Assert.Equal(ClassAdmChip.Adm1260_SystemFault, powerUpR2.TO_EXIT);
                // VH, VP1, VP2, ...: VP1 (up already) OK, the rest don't care.
                Assert.Equal("2022222222", powerUpR2.MO_CONDITION);
                Assert.Equal("0000000000", table[0].OUTPUT);
            }
            finally
            {
                TestDevices.CloseProject();
            }
            Assert.Null(panel.devSeqTables);
        }
    }
}
