using System;
using System.Collections.Generic;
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
    public class SequenceFormsTests : IDisposable
    {
        public void Dispose() => TestDevices.CloseProject();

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
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40);
            TestDevices.SaveInTempFolder();
            TestDevices.AddRail(prj, "C", "PDIO3@40", "VH1@40", order: 3);
            TestDevices.AddRail(prj, "A", "PDIO1@40", "VP1@40", order: 1);
            TestDevices.AddRail(prj, "B", "PDIO2@40", "VP2@40", order: 2);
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
                new[] { steps[1], steps[4], steps[5], steps[6], steps[8], steps[10] }.Select(TestDevices.Describe).ToArray());

            AssertSequenceCompiles();
        }

        // One fault state per rail: each rail's fault leads to its own state, the rails disabled
        // before the jump. Generating again replaces the states made before.
        [Fact]
        public void Adm1266SequenceWithAFaultStatePerRailLeadsEachRailToItsOwnState()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40);
            TestDevices.SaveInTempFolder();
            TestDevices.AddRail(prj, "A", "PDIO1@40", "VP1@40", order: 1);
            TestDevices.AddRail(prj, "B", "PDIO2@40", "VP2@40", order: 2);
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
                TestDevices.Describe(steps[2]));
            Assert.Equal(steps.Sum(s => s.GetAllActions().Count()), prj.Adm1266Action.Count);

            AssertSequenceCompiles();
        }

        // Rails on two devices: the sequence generated with the default options compiles.
        [Fact]
        public void Adm1266SequenceGeneratedForRailsOnTwoDevicesCompiles()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40, 0x41);
            TestDevices.SaveInTempFolder();
            TestDevices.AddRail(prj, "A", "PDIO1@40", "VP1@40", order: 1);
            TestDevices.AddRail(prj, "B", "PDIO1@41", "VP1@41", order: 2);

            Assert.True(FormAdm1266SequenceWizard.GenerateSequence(prj.Adm1266Sequence.UserSelectedSeq, new Adm1266SequenceGenerateOptions()));

            AssertSequenceCompiles();
        }

        // Two rails: the generated states power them up in order and compile; the ADM1260
        // sequence panel keeps the compiled tables until the project is closed.
        [Fact]
        public void Adm1260StatesGeneratedForTwoRailsCompileIntoThePanelsTables()
        {
            var panel = new FormAdm1260Sequence();
            var prj = TestDevices.NewProject(TestDevices.Adm1260, 0x4A);
            TestDevices.SaveInTempFolder();
            TestDevices.AddRail(prj, "R2", "PDO2@4A", "VP2@4A", order: 2);
            TestDevices.AddRail(prj, "R1", "PDO1@4A", "VP1@4A", order: 1);

            Assert.True(FormAdm1260SequenceOptions.GenerateStates(prj, 0x9, true, 0xD, true));

            List<byte[,]> data;
            Assert.True(ClassCompiler.CompileProject(out data, GenerateHexFiles.NotGenerate, false, true));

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

            TestDevices.CloseProject();
            Assert.Null(panel.devSeqTables);
        }
    }
}
