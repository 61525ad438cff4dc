using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// Generate Hex Files (ClassCompiler.CompileProject) on projects made offline as the program
    /// makes them: CreateProject and AddDevice with the test device definitions, rails as the rail
    /// settings add them, actions and rules with the table calls of ActionMenuFactory's and
    /// RuleMenuFactory's entries (WPF menu items, which don't exist under Mono), placed as
    /// GroupActionDesigner places them. What the chip would hold is read back with the program's
    /// recover code, as Open Project From Device does.
    /// </summary>
    public class CompilerTests : IDisposable
    {
        public void Dispose() => TestDevices.CloseProject();

        private static DataSetPrj.Adm1266ActionRow AddAction(DataSetPrj prj, DataSetPrj.Adm1266ActionRow parent, Adm1266ActionUIType type)
        {
            var action = prj.Adm1266Action.NewActionRow(type);
            prj.Adm1266Action.AddAdm1266ActionRow(action);
            action.Adm1266ActionRowParent = parent;
            return action;
        }

        // "Enable Rail", "Disable Rail", "Set Pdio/Gpio": the master, then a detail per target,
        // each detail given its rail or pin.
        private static DataSetPrj.Adm1266ActionRow AddMultiple(DataSetPrj prj, DataSetPrj.Adm1266ActionRow group, Adm1266ActionUIType master, Adm1266ActionUIType detail, params Action<DataSetPrj.Adm1266ActionRow>[] targets)
        {
            var actionMaster = AddAction(prj, group, master);
            foreach (var target in targets)
            {
                var actionDetail = prj.Adm1266Action.NewActionRow(detail, actionMaster);
                prj.Adm1266Action.AddAdm1266ActionRow(actionDetail);
                target(actionDetail);
            }
            return actionMaster;
        }

        private static DataSetPrj.Adm1266ActionRow AddGoto(DataSetPrj prj, DataSetPrj.Adm1266ActionRow ifAction, bool isIf, DataSetPrj.Adm1266StepRow target)
        {
            var action = prj.Adm1266Action.NewActionRow(Adm1266ActionUIType.Goto, ifAction);
            action.IsBelongToIf = isIf;
            action.SeqStepId = target.Id;
            prj.Adm1266Action.AddAdm1266ActionRow(action);
            return action;
        }

        // A rule from the "add rule" menu, given its parent rule.
        private static DataSetPrj.Adm1266RuleRow AddRule(DataSetPrj prj, DataSetPrj.Adm1266RuleRow parent, Adm1266RuleUIType type)
        {
            var rule = prj.Adm1266Rule.NewRuleRow(type);
            prj.Adm1266Rule.AddAdm1266RuleRow(rule);
            rule.Adm1266RuleRowParent = parent;
            return rule;
        }

        private static string DescribeLogic(DataSetPrj.Adm1266LogicRow logic)
        {
            string target = logic.SupplyRailRow != null ? logic.SupplyRailRow.NAME : logic.PadRow != null ? logic.PadRow.USERNAME : string.Empty;
            return logic.LogicType + " " + target + " " + logic.PdioStatus + " " + logic.RailStatus + " " + logic.Inverter +
                "(" + string.Join(", ", logic.GetOrderedLogicRow().Select(DescribeLogic)) + ")";
        }

        // What the device's flash holds, as Read1266SequenceFromFlash returns it: the sequence and
        // its CRC, without the 3 length bytes of the hex data row.
        private static byte[] SequenceInFlash(byte[,] sequenceData, int devIndex)
        {
            int length = sequenceData[devIndex, 0] | (sequenceData[devIndex, 1] << 8) | (sequenceData[devIndex, 2] << 16);
            var bytes = TestDevices.Bytes(sequenceData, devIndex, 3, length);
            // Read1266SequenceFromFlash reads as many bytes as the header counts and checks the CRC.
            int counted = 8 + bytes[0] * 8 + (bytes[2] | bytes[3] << 8) * 6 + ((bytes[4] | bytes[5] << 8) + (bytes[6] | bytes[7] << 8)) * 4;
            Assert.Equal(counted + 1, length);
            Assert.Equal(ClassStatic.crc8(bytes), bytes.Last());
            return bytes;
        }

        // Two steps over two rails, with a logic output; it compiles to a hex file, and what the
        // device would hold recovers to the same steps, actions, rules and logic, with rails as the
        // levels of their control pins.
        [Fact]
        public void Adm1266ProjectCompilesToHexFilesAndRecoversToTheSameDesign()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40);
            string folder = TestDevices.SaveInTempFolder();
            var dev = prj.Device[0];
            var r1 = TestDevices.AddRail(prj, "R1", "PDIO1@40", "VP1@40", polarity: true);
            var r2 = TestDevices.AddRail(prj, "R2", "GPIO3@40", "VH2@40", polarity: false);

            var seq = prj.Adm1266Sequence.UserSelectedSeq;
            var step1 = seq.GetOrderedStepRows().Single();
            var step2 = prj.Adm1266Step.AddStepRow(seq);

            AddMultiple(prj, TestDevices.Group(step1, Adm1266ActionGroupType.Enter), Adm1266ActionUIType.EnableMultipleRail, Adm1266ActionUIType.EnableSingleRail,
                a => a.SupplyRailRow = r1, a => a.SupplyRailRow = r2);
            // "IF ((...) AND (...)) ELSE ...", with a Set Var added to the ELSE branch.
            var ifElse = AddAction(prj, TestDevices.Group(step1, Adm1266ActionGroupType.Loop), Adm1266ActionUIType.IfElse);
            var logicRule = prj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Logic, ifElse);
            logicRule.LogicFlag = 0;
            prj.Adm1266Rule.AddAdm1266RuleRow(logicRule);
            var railRule = AddRule(prj, logicRule, Adm1266RuleUIType.Rail);
            railRule.SupplyRailRow = r1;
            railRule.SfdStatus = (int)Adm1266SfdRuleStatus.Nv;
            var pinRule = AddRule(prj, logicRule, Adm1266RuleUIType.GpioPdio);
            pinRule.PadRow = TestDevices.Pad(prj, "GPIO2@40");
            pinRule.DigitalStatus = (int)Adm1266DigitalPadStatus.High;
            AddGoto(prj, ifElse, true, step2);
            AddGoto(prj, ifElse, false, step1);
            var setVar = prj.Adm1266Action.NewActionRow(Adm1266ActionUIType.SetVar, ifElse);
            setVar.IsBelongToIf = false;
            setVar.PadRow = TestDevices.Pad(prj, "Var1@40");
            setVar.VarOperand = 3;
            prj.Adm1266Action.AddAdm1266ActionRow(setVar);
            var setTimer = AddAction(prj, TestDevices.Group(step1, Adm1266ActionGroupType.Exit), Adm1266ActionUIType.SetTimer);
            setTimer.PadRow = TestDevices.Pad(prj, "Timer@40");
            setTimer.TimerValue = 50;

            AddAction(prj, TestDevices.Group(step2, Adm1266ActionGroupType.Enter), Adm1266ActionUIType.EnableBlackBox);
            AddAction(prj, TestDevices.Group(step2, Adm1266ActionGroupType.Enter), Adm1266ActionUIType.StartTimer).PadRow = TestDevices.Pad(prj, "Timer@40");
            // "IF (A OR B OR ...) ...", its Goto pointed at the first step.
            var ifMonitor = AddAction(prj, TestDevices.Group(step2, Adm1266ActionGroupType.Loop), Adm1266ActionUIType.IfMonitor);
            var monitorRule = prj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Monitor, ifMonitor);
            prj.Adm1266Rule.AddAdm1266RuleRow(monitorRule);
            var uvRule = AddRule(prj, monitorRule, Adm1266RuleUIType.Rail);
            uvRule.SupplyRailRow = r2;
            uvRule.SfdStatus = (int)Adm1266SfdRuleStatus.Uv;
            var lowRule = AddRule(prj, monitorRule, Adm1266RuleUIType.GpioPdio);
            lowRule.PadRow = TestDevices.Pad(prj, "PDIO4@40");
            lowRule.DigitalStatus = (int)Adm1266DigitalPadStatus.Low;
            AddGoto(prj, ifMonitor, true, step1);
            // "IF (A AND B AND ...) FOR ... MS ...": the timer rule, its logic rule, the Goto.
            var ifFor = AddAction(prj, TestDevices.Group(step2, Adm1266ActionGroupType.Loop), Adm1266ActionUIType.IfForTimer);
            var timeRule = prj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.ForTimer, ifFor);
            timeRule.TimeoutValue = 20;
            prj.Adm1266Rule.AddAdm1266RuleRow(timeRule);
            var forLogicRule = prj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Logic, timeRule: timeRule);
            prj.Adm1266Rule.AddAdm1266RuleRow(forLogicRule);
            var okRule = AddRule(prj, forLogicRule, Adm1266RuleUIType.Rail);
            okRule.SupplyRailRow = r1;
            okRule.SfdStatus = (int)Adm1266SfdRuleStatus.Nv;
            AddGoto(prj, ifFor, true, step1);
            AddMultiple(prj, TestDevices.Group(step2, Adm1266ActionGroupType.Exit), Adm1266ActionUIType.DisableMultipleRail, Adm1266ActionUIType.DisableSingleRail,
                a => a.SupplyRailRow = r1);

            // PDIO5 = PDIO6 high AND R1 OK
            var output = prj.Adm1266Logic.NewAdm1266LogicRow();
            output.LogicType = Adm1266LogicType.PdioGpioOutput;
            output.PadRow = TestDevices.Pad(prj, "PDIO5@40");
            prj.Adm1266Logic.AddAdm1266LogicRow(output);
            var gate = prj.Adm1266Logic.NewAdm1266LogicRow();
            gate.LogicType = Adm1266LogicType.AndGate;
            gate.Adm1266LogicRowParent = output;
            prj.Adm1266Logic.AddAdm1266LogicRow(gate);
            var pinInput = prj.Adm1266Logic.NewAdm1266LogicRow();
            pinInput.LogicType = Adm1266LogicType.PdioGpioInput;
            pinInput.PadRow = TestDevices.Pad(prj, "PDIO6@40");
            pinInput.PdioStatus = 1;
            pinInput.Adm1266LogicRowParent = gate;
            prj.Adm1266Logic.AddAdm1266LogicRow(pinInput);
            var railInput = prj.Adm1266Logic.NewAdm1266LogicRow();
            railInput.LogicType = Adm1266LogicType.RailInput;
            railInput.SupplyRailRow = r1;
            railInput.RailStatus = (int)Adm1266LogicSfdStatus.Nv;
            railInput.Adm1266LogicRowParent = gate;
            prj.Adm1266Logic.AddAdm1266LogicRow(railInput);
            prj.Adm1266Logic.UpdateOrder();
            string logicDesign = DescribeLogic(output);

            List<byte[,]> data;
            Assert.True(ClassCompiler.CompileProject(out data, GenerateHexFiles.ForAllDevices, false, true));

            string hexFile = Path.Combine(folder, "board.files", "board-device@40.hex");
            Assert.True(File.Exists(hexFile));
            Assert.Contains(":00000001FF", File.ReadAllLines(hexFile));
            Assert.True(dev.IsFirstToken);

            string[] stepNames = seq.GetOrderedStepRows().Select(s => s.Name).ToArray();
            ClassCompiler.RecoverAdm1266Sequence(new Dictionary<DataSetPrj.DeviceRow, byte[]> { { dev, SequenceInFlash(data[1], 0) } }, stepNames, false);

            Assert.Equal(new[]
                {
                    "State 1: Enter[Set PDIO1@40=1, Set GPIO3@40=0] | Loop[If And(R1=Nv, GPIO2@40=High) Then(Goto State 2) Else(Goto State 1, Var Var1@40 0 3)] | Exit[SetTimer Timer@40=50]",
                    "State 2: Enter[BlackBox, StartTimer Timer@40] | Loop[If Any(R2=Uv, PDIO4@40=Low) Then(Goto State 1), If For20(And(R1=Nv)) Then(Goto State 1)] | Exit[Set PDIO1@40=0]",
                },
                prj.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows().Select(TestDevices.Describe).ToArray());

            // The logic row: 2 length bytes counting themselves and the CRC, the logic, the CRC.
            byte[,] logicData = data[4];
            int logicLength = logicData[0, 0] | (logicData[0, 1] << 8);
            Assert.Equal(ClassStatic.crc8(logicData, 0, true, true, logicLength - 1), logicData[0, logicLength - 1]);
            var logic = TestDevices.Bytes(logicData, 0, 2, logicLength - 3);
            foreach (var row in prj.Adm1266Logic.Where(r => r.Adm1266LogicRowParent == null).ToArray())
            {
                prj.Adm1266Logic.RemoveAdm1266LogicRow(row);
            }
            ClassCompiler.RecoverAdm1266Logic(dev, logic);
            Assert.Equal(logicDesign, DescribeLogic(prj.Adm1266Logic.Single(r => r.Adm1266LogicRowParent == null)));
        }

        // A device whose flash holds no sequence (a count of 0) recovers nothing: the project
        // keeps its sequence and its steps.
        [Fact]
        public void RecoveringDevicesWithoutASequenceKeepsTheSteps()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40);
            string[] steps = prj.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows().Select(TestDevices.Describe).ToArray();

            ClassCompiler.RecoverAdm1266Sequence(new Dictionary<DataSetPrj.DeviceRow, byte[]> { { prj.Device[0], new byte[9] } }, new string[0], false);

            Assert.Equal(steps, prj.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows().Select(TestDevices.Describe).ToArray());
        }

        // Over two devices each device's data holds the actions on its own pins and the rules it
        // reads; the Goto and the holding of the token go to the lowest address used, and the
        // condition on one device is shared with the other as a sync point. Recovering both
        // devices' data merges their actions back into the steps.
        [Fact]
        public void SequenceOverTwoDevicesGivesEachItsOwnPartAndMergesBack()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40, 0x41);
            TestDevices.SaveInTempFolder("pair");
            var dev40 = prj.Device[0];
            var dev41 = prj.Device[1];
            var seq = prj.Adm1266Sequence.UserSelectedSeq;
            var step1 = seq.GetOrderedStepRows().Single();
            var step2 = prj.Adm1266Step.AddStepRow(seq);

            AddMultiple(prj, TestDevices.Group(step1, Adm1266ActionGroupType.Enter), Adm1266ActionUIType.SetMultiplePdioGpio, Adm1266ActionUIType.SetSinglePdioGpio,
                a => { a.PadRow = TestDevices.Pad(prj, "PDIO1@40"); a.Output = 1; },
                a => { a.PadRow = TestDevices.Pad(prj, "PDIO2@41"); a.Output = 1; });
            var ifAction = AddAction(prj, TestDevices.Group(step1, Adm1266ActionGroupType.Loop), Adm1266ActionUIType.If);
            var logicRule = prj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Logic, ifAction);
            prj.Adm1266Rule.AddAdm1266RuleRow(logicRule);
            var pinRule = AddRule(prj, logicRule, Adm1266RuleUIType.GpioPdio);
            pinRule.PadRow = TestDevices.Pad(prj, "GPIO1@41");
            pinRule.DigitalStatus = (int)Adm1266DigitalPadStatus.High;
            AddGoto(prj, ifAction, true, step2);
            AddMultiple(prj, TestDevices.Group(step2, Adm1266ActionGroupType.Enter), Adm1266ActionUIType.SetMultiplePdioGpio, Adm1266ActionUIType.SetSinglePdioGpio,
                a => { a.PadRow = TestDevices.Pad(prj, "PDIO2@41"); a.Output = 0; });

            List<byte[,]> data;
            Assert.True(ClassCompiler.CompileProject(out data, GenerateHexFiles.NotGenerate, false, true));
            Assert.True(dev40.IsFirstToken);
            Assert.False(dev41.IsFirstToken);

            string[] stepNames = seq.GetOrderedStepRows().Select(s => s.Name).ToArray();
            var flash40 = SequenceInFlash(data[1], 0);
            var flash41 = SequenceInFlash(data[1], 1);
            var tree40 = ClassCompiler.RecoverAdm1266SequenceTreeNode(flash40, dev40, stepNames);
            var tree41 = ClassCompiler.RecoverAdm1266SequenceTreeNode(flash41, dev41, stepNames);
            Func<TreeNode<System.Data.DataRow>, string[]> pins = tree => tree.GetBfsFlattenNodes(n => n.Value as DataSetPrj.Adm1266ActionRow)
                .Where(a => a != null && a.ActionUIType == Adm1266ActionUIType.SetSinglePdioGpio).Select(TestDevices.Describe).ToArray();
            Assert.Equal(new[] { "Set PDIO1@40=1" }, pins(tree40));
            Assert.Equal(new[] { "Set PDIO2@41=1", "Set PDIO2@41=0" }, pins(tree41));
            Assert.DoesNotContain(tree41.GetBfsFlattenNodes(n => n.Value as DataSetPrj.Adm1266ActionRow), a => a != null && a.ActionUIType == Adm1266ActionUIType.Goto);

            ClassCompiler.RecoverAdm1266Sequence(new Dictionary<DataSetPrj.DeviceRow, byte[]> { { dev40, flash40 }, { dev41, flash41 } }, stepNames, false);

            Assert.Equal(new[]
                {
                    "State 1: Enter[Set PDIO1@40=1, Set PDIO2@41=1] | Loop[If And(Sync0) Then(Goto State 2), If And(GPIO1@41=High) Then()] | Exit[]",
                    "State 2: Enter[Set PDIO2@41=0] | Loop[] | Exit[]",
                },
                prj.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows().Select(TestDevices.Describe).ToArray());
            Assert.True(dev40.IsFirstToken);
            Assert.False(dev41.IsFirstToken);
        }

        // "IF (GPIO1@40 AND GPIO1@41) FOR 20 ms", beside a Goto in the same group: each device
        // reads its own pin in an IF that sets a sync point, and the token device's IF ... FOR
        // waits on both sync points.
        [Fact]
        public void IfForOverTwoDevicesCompilesIntoEachDevicesPartOfTheSyncedRule()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40, 0x41);
            TestDevices.SaveInTempFolder("pair");
            var step = prj.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows().Single();
            var loop = TestDevices.Group(step, Adm1266ActionGroupType.Loop);
            AddAction(prj, loop, Adm1266ActionUIType.Goto).SeqStepId = step.Id;
            var ifFor = AddAction(prj, loop, Adm1266ActionUIType.IfForTimer);
            var timeRule = prj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.ForTimer, ifFor);
            timeRule.TimeoutValue = 20;
            prj.Adm1266Rule.AddAdm1266RuleRow(timeRule);
            var andRule = prj.Adm1266Rule.NewRuleRow(Adm1266RuleUIType.Logic, timeRule: timeRule);
            prj.Adm1266Rule.AddAdm1266RuleRow(andRule);
            foreach (string pin in new[] { "GPIO1@40", "GPIO1@41" })
            {
                var pinRule = AddRule(prj, andRule, Adm1266RuleUIType.GpioPdio);
                pinRule.PadRow = TestDevices.Pad(prj, pin);
                pinRule.DigitalStatus = (int)Adm1266DigitalPadStatus.High;
            }
            AddGoto(prj, ifFor, true, step);

            List<byte[,]> data;
            Assert.True(ClassCompiler.CompileProject(out data, GenerateHexFiles.ForAllDevices, false, true));

            // Each device's rule actions (Rule, rule index, branches, 0x20 | the sync point it
            // sets) and its rules (Logic, Gpio, the timer of IF ... FOR, Sync ...), 4 bytes each
            // after the header, the sequence and the steps.
            Func<int, string> part = dev =>
            {
                var flash = SequenceInFlash(data[1], dev);
                int actions = flash[4] | flash[5] << 8;
                var entries = Enumerable.Range(0, actions + (flash[6] | flash[7] << 8)).Select(i => BitConverter.ToString(flash, 8 + flash[0] * 8 + (flash[2] | flash[3] << 8) * 6 + i * 4, 4));
                return string.Join(" ", entries.Where((e, i) => i >= actions || e.StartsWith("04")));
            };
            // 0x40 reads GPIO1@40 into sync point 0 and times its IF ... FOR on sync points 0 and
            // 1; 0x41 reads GPIO1@41 into sync point 1.
            Assert.Equal("04-00-06-20 04-02-06-40 07-00-01-01 0B-00-01-00 03-03-43-50 07-00-02-04 09-00-00-00 09-01-00-00", part(0));
            Assert.Equal("04-00-04-21 07-00-01-01 0B-00-01-00", part(1));
        }

        // An Enable Rail whose rail is not chosen: the sequence is not compiled, the error names
        // the action, and no hex file is written.
        [Fact]
        public void SequenceTheValidatorRejectsRaisesItsErrorsAndWritesNoFile()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40);
            string folder = TestDevices.SaveInTempFolder();
            var errors = new List<ClassCompiler.Adm1266SequenceCompileErrorEventArgs>();
            ClassCompiler.Adm1266SequenceCompileErrorHandler onError = (sender, e) => errors.Add(e);
            ClassCompiler.Adm1266SequenceCompileError += onError;
            try
            {
                var step = prj.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows().Single();
                var enableRail = AddMultiple(prj, TestDevices.Group(step, Adm1266ActionGroupType.Enter), Adm1266ActionUIType.EnableMultipleRail, Adm1266ActionUIType.EnableSingleRail,
                    a => { });

                List<byte[,]> data;
                Assert.False(ClassCompiler.CompileProject(out data, GenerateHexFiles.ForAllDevices, false, true));

                var error = Assert.Single(errors);
                Assert.Equal(enableRail.GetOrderedActionRows().Single(), error.Target);
                Assert.Equal("Supply rail is not assigned!", error.Message);
                Assert.Null(data[1]);
                Assert.Empty(Directory.GetFiles(folder, "*.hex", SearchOption.AllDirectories));
            }
            finally
            {
                ClassCompiler.Adm1266SequenceCompileError -= onError;
            }
        }

        // ADM1260 states: from power-up, when VP1 is OK the outputs go on, and a VP1 fault goes
        // to System Fault. The states compile to hex files, each row of the sequence table
        // carrying the state's outputs, condition and exits as physical state numbers.
        [Fact]
        public void Adm1260ProjectWithStatesCompilesToHexFiles()
        {
            string name = "adm1260-" + Guid.NewGuid().ToString("N");
            var prj = TestDevices.NewProject(TestDevices.Adm1260, 0x4A);
            string folder = TestDevices.SaveInTempFolder(name);
            List<DataSetPrj.DeviceSequenceDataTable> compiled = null;
            EventHandler onEnd = (sender, e) => compiled = sender as List<DataSetPrj.DeviceSequenceDataTable>;
            ClassCompiler.EndAdm1260SequenceCompile += onEnd;
            try
            {
                // AddDevice made "System Fault" and a state without a name.
                var powerUp = prj.VirtualState.Single(s => s.IsNAMENull());
                powerUp.NAME = "PowerUp";
                prj.VirtualState.addState("On");
                var on = prj.VirtualState.Single(s => !s.IsNAMENull() && s.NAME == "On");

                powerUp.SEQ_ENABLE = true;
                powerUp.SEQ_COND = "VP1@4A";
                powerUp.SEQ_VALUE = 0;
                powerUp.SEQ_DELAY = 5;
                var seqExit = prj.SequenceExit.NewSequenceExitRow();
                seqExit.VS_ID = powerUp.ID;
                seqExit.EXIT_VS_NAME = "On";
                prj.SequenceExit.AddSequenceExitRow(seqExit);
                prj.OutputSettings.Single(o => o.VS_ID == powerUp.ID && o.PDO_PAD_USERNAME == "PDO1@4A").PDO_PAD_VALUE = 1;

                prj.OutputSettings.Single(o => o.VS_ID == on.ID && o.PDO_PAD_USERNAME == "PDO1@4A").PDO_PAD_VALUE = 1;
                prj.OutputSettings.Single(o => o.VS_ID == on.ID && o.PDO_PAD_USERNAME == "PDO2@4A").PDO_PAD_VALUE = 1;
                on.MONITOR_ENABLE = true;
                prj.MonitorCondition.Single(m => m.VS_ID == on.ID && m.MON_PAD_USERNAME == "VP1@4A").MON_PAD_VALUE = 1;
                var monitorExit = prj.MonitorExit.NewMonitorExitRow();
                monitorExit.VS_ID = on.ID;
                monitorExit.EXIT_VS_NAME = ClassAdmChip.Adm1260_SystemFault;
                prj.MonitorExit.AddMonitorExitRow(monitorExit);

                List<byte[,]> data;
                Assert.True(ClassCompiler.CompileProject(out data, GenerateHexFiles.ForAllDevices, false, true));

                // The hex file goes beside the project, named after it (MONO_IOMAP maps its
                // backslash).
                Assert.True(File.Exists(Path.Combine(folder, name + "-device@4A.hex")));

                var table = Assert.Single(compiled);
                Assert.Equal(new[] { ClassAdmChip.Adm1260_SystemFault, "PowerUp", "On" }, table.Select(r => r.VS_NAME).ToArray());
                Assert.Equal(new[] { 63, 2, 3 }, table.Select(r => r.PhyStateIndex).ToArray());

                // 8 bytes per physical state: outputs in bits 0-9, supply conditions in 10-29,
                // sequence input in 35-38, exits in 44-49 (monitor), 50-55 (timeout), 56-61
                // (sequence).
                byte[,] seq = data[1];
                Func<int, ulong> state = index => Enumerable.Range(0, 8).Aggregate(0UL, (v, i) => v | ((ulong)seq[0, index * 8 + i] << (8 * i)));
                Assert.Equal(1UL, state(2) & 0x3FF);
                Assert.Equal(1UL, (state(2) >> 35) & 0xF);
                Assert.Equal(3UL, (state(2) >> 56) & 0x3F);
                Assert.Equal(3UL, state(3) & 0x3FF);
                Assert.Equal(3UL, (state(3) >> 10) & 0x3);
                Assert.Equal(63UL, (state(3) >> 44) & 0x3F);
                Assert.Equal(0UL, state(63) & 0x3FF);
            }
            finally
            {
                ClassCompiler.EndAdm1260SequenceCompile -= onEnd;
            }
        }
    }
}
