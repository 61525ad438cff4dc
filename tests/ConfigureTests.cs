using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The Hardware Configure panels' settings (fans, closed- and open-loop margining) as the
    /// forms store them, in an ADM1266 project of the shared wrapper made offline with the test
    /// definition, and what the compiler makes of them. The forms themselves hold WinForms
    /// controls and are not built here.
    /// </summary>
    public class ConfigureTests : IDisposable
    {
        public void Dispose() => TestDevices.CloseProject();

        [Fact]
        public void FanSettingsCompileToFanDataAndRecoverToTheSameSettings()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40);
            var dev = prj.Device[0];

            // As the fan table stores them: the enum columns hold the numbers, the pins pad IDs.
            var multiStep = FormAdm1266FanSettings.AddFanSetting(prj, dev.GetPadRow("PDIO1"));
            multiStep.FanType = (int)Adm1266FanType.FourWire;
            multiStep.TachPadId = dev.GetPadRow("PDIO2").ID;
            multiStep.SpeedMode = (int)Adm1266FanSpeedMode.MultiStep;
            multiStep.TemperatureSensorSource = (int)Adm1266FanTemperatureSensorSource.FwdRev;
            multiStep.PwmFrequency = 25000;
            // Enabled steps out of temperature order, disabled ones between them.
            int[,] steps = { { 1, 60, 4000 }, { 0, 90, 9000 }, { 1, 40, 2000 }, { 1, 50, 3000 }, { 0, 80, 8000 } };
            var stepRows = multiStep.GetAdm1266FanMultiStepSettingRows();
            Assert.Equal(FormAdm1266FanSettings.MultiStepCount, stepRows.Length);
            for (int i = 0; i < stepRows.Length; i++)
            {
                stepRows[i].IsEnabled = steps[i, 0] == 1;
                stepRows[i].Temperature = steps[i, 1];
                stepRows[i].Rpm = steps[i, 2];
            }

            var onOff = FormAdm1266FanSettings.AddFanSetting(prj, dev.GetPadRow("PDIO3"));
            onOff.FanType = (int)Adm1266FanType.ThreeWire;
            onOff.TachPadId = dev.GetPadRow("PDIO4").ID;
            onOff.SpeedMode = (int)Adm1266FanSpeedMode.OnOff;
            onOff.OnTemperature = 70;
            onOff.OffTemperature = 55;
            onOff.PwmFrequency = 100000;

            var fixedSpeed = FormAdm1266FanSettings.AddFanSetting(prj, dev.GetPadRow("PDIO16"));
            fixedSpeed.FanType = (int)Adm1266FanType.VariableThreeWire;
            fixedSpeed.TachPadId = dev.GetPadRow("PDIO15").ID;
            fixedSpeed.FixedSpeed = 0x1234;

            string[] entered = Fans(prj);
            byte[,] data = ClassCompiler.Generate1266FanSettingsData();

            // The device's 16 fan slots of 24 bytes, as they are read back from its flash.
            var slots = Enumerable.Range(0, 16).Select(f => TestDevices.Bytes(data, 0, f * 24, 24)).ToList();
            ClassCompiler.Recover1266FanSettings(new Dictionary<DataSetPrj.DeviceRow, List<byte[]>> { { dev, slots } });

            Assert.Equal(entered, Fans(prj));
        }

        [Fact]
        public void MarginRampSetInTheFormReachesTheHexFile()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40);
            ClassCustom ramp = FormAdm1266MarginingSettings.CreateMarginRampProperties(prj);

            Property(ramp, "MARGIN_RAMP_STEP").SetValue(ramp, 5);
            Property(ramp, "MARGIN_RAMP_INTERVAL").SetValue(ramp, 3);

            // VOUT_MARGIN_RAMP_STEP (0xDB): two bytes, the step then the interval.
            Assert.Contains(":0200DB0005031B", CompileHexLines());
        }

        [Fact]
        public void DacCodesAddedInTheFormReachTheHexFileForThatDacOnly()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40);
            var codes = FormAdm1266DacCodeSettings.AddDacCode(prj, prj.Device[0].GetPadRow("DAC2"));
            codes.Enable = true;
            codes.Range = 2;
            codes.SelectedCodeIndex = 3;
            byte[] values = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            for (int i = 0; i < 16; i++)
            {
                codes["Code" + (i + 1)] = values[i];
            }

            string[] dacRecords = CompileHexLines().Where(l => l.StartsWith(":1300EB00")).ToArray();

            // DAC_CODE_CONFIG (0xEB): length 18, DAC index 1, config 0x25 (enabled, range 2,
            // code 3), the 16 codes and the checksum.
            Assert.Equal(new[] { ":1300EB00120125" + "0102030405060708090A0B0C0D0E0F10" + "42" }, dacRecords);
        }

        private static PropertyDescriptor Property(ClassCustom properties, string displayName)
        {
            return properties.GetProperties().Cast<PropertyDescriptor>().Single(p => p.DisplayName == displayName);
        }

        private static string[] Fans(DataSetPrj prj)
        {
            return prj.Adm1266FanSetting.Select(f => string.Join("|",
                f.PadRowByFK_Pad_Adm1266FanSettingPwm.HWNAME, f.PadRowByFK_Pad_Adm1266FanSettingTach.HWNAME,
                f.FanTypeTyped, f.SpeedModeTyped, f.TemperatureSensorSourceTyped, f.PwmFrequency, f.FixedSpeed, f.OnTemperature, f.OffTemperature,
                string.Join(",", f.GetAdm1266FanMultiStepSettingRows().Select(s => s.IsEnabled + ":" + s.Temperature + ":" + s.Rpm).OrderBy(s => s, StringComparer.Ordinal))))
                .OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Generate Hex File for all devices, forced as a forced compile is (no question to save
        /// first), with the project saved in a new temporary folder; the lines of the device's
        /// file.
        /// </summary>
        private static string[] CompileHexLines()
        {
            string folder = TestDevices.SaveInTempFolder();
            try
            {
                List<byte[,]> data;
                Assert.True(ClassCompiler.CompileProject(out data, GenerateHexFiles.ForAllDevices, false, true));
                return File.ReadAllLines(Path.Combine(folder, "board.files", "board-device@40.hex"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
