using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The Hardware Configure panels' settings (fans, closed- and open-loop margining) and the pin
    /// and pad settings as the forms store them, in ADM1266 projects of the shared wrapper made
    /// offline with the test definition, and what the compiler makes of them. The forms
    /// themselves hold WinForms controls and are not built here.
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
            Assert.Contains(":0200DB0005031B", CompileHexFiles()["40"]);
        }

        // DAC1 of each of two devices given its codes: each device's file carries its own codes,
        // for that DAC only.
        [Fact]
        public void DacCodesAddedInTheFormReachTheHexFileOfTheirDeviceForThatDacOnly()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40, 0x41);
            foreach (var dev in prj.Device)
            {
                var codes = FormAdm1266DacCodeSettings.AddDacCode(prj, dev.GetPadRow("DAC1"));
                codes.Enable = true;
                codes.Range = 2;
                codes.SelectedCodeIndex = 3;
                for (int i = 1; i <= 16; i++)
                {
                    codes["Code" + i] = (byte)(i + (dev.I2C_ADDRESS - 0x40) * 0x10);
                }
            }

            var hex = CompileHexFiles();

            // DAC_CODE_CONFIG (0xEB): length 18, DAC index 0, config 0x25 (enabled, range 2,
            // code 3), the 16 codes and the checksum.
            Assert.Equal(new[] { ":1300EB00120025" + "0102030405060708090A0B0C0D0E0F10" + "43" }, hex["40"].Where(l => l.StartsWith(":1300EB00")).ToArray());
            Assert.Equal(new[] { ":1300EB00120025" + "1112131415161718191A1B1C1D1E1F20" + "43" }, hex["41"].Where(l => l.StartsWith(":1300EB00")).ToArray());
        }

        // A VH1 over-voltage limit of 0x40 (paged command 0x40, page 0) and a PDIO1 pull-up of
        // 0x41 (PDIO_CONFIG 0xD4, instance 1) set in the pin settings reach their own device's
        // file only.
        [Fact]
        public void PinSettingsReachTheHexFileOfTheirDeviceOnly()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40, 0x41);
            prj.BitFieldSetting[prj.Device[0].ID, "PMBUS:VOUT_OV_FAULT_LIMIT_VH1:VOUT_OV_FAULT_LIMIT"].VALUE = 0x1234.ToString();
            prj.BitFieldSetting[prj.Device[1].ID, "PMBUS:PDIO_CONFIG_PDIO1:PULL_UP"].VALUE = "1";

            var hex = CompileHexFiles();

            string ovLimit = ":02004000341278";
            Assert.Equal(new[] { ":0100000000FF" }, PagesOf(hex["40"], ovLimit));
            Assert.Empty(PagesOf(hex["41"], ovLimit));
            // The 16 PDIO configurations in one block: 33 bytes follow, 0, then 2 bytes each.
            string pullUp = ":2200D4002100" + "0000" + "0400" + string.Concat(Enumerable.Repeat("0000", 14)) + "E5";
            Assert.Contains(pullUp, hex["41"]);
            Assert.DoesNotContain(pullUp, hex["40"]);
        }

        // External resistors of VH1@40 and VP2@41 go in their own device's resistor record
        // (VOUT_RESISTORS 0xE5 under page 0 for VH1, page 5 for VP2): 16 bytes follow, 0, then
        // top and bottom resistor as mantissa and exponent (10000 and 12000 at exponent 0), and
        // zero (exponent -16) for the three rail resistors.
        [Fact]
        public void ExternalResistorsReachTheHexFileOfTheirDeviceAndPad()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40, 0x41);
            foreach (var pad in new[] { TestDevices.Pad(prj, "VH1@40"), TestDevices.Pad(prj, "VP2@41") })
            {
                pad.EXT_RTOP = 10000;
                pad.EXT_RBOT = 12000;
            }

            var hex = CompileHexFiles();

            string resistors = ":1100E5001000" + "102700" + "E02E00" + "0000F00000F00000F0" + "E5";
            Assert.Equal(new[] { ":0100000000FF" }, PagesOf(hex["40"], resistors));
            Assert.Equal(new[] { ":0100000005FA" }, PagesOf(hex["41"], resistors));
        }

        // The page record (":01000000pp..") above each occurrence of the record in a file.
        private static string[] PagesOf(string[] lines, string record)
        {
            return lines.Select((l, i) => l == record ? lines.Take(i).Last(p => p.StartsWith(":01000000")) : null).Where(p => p != null).ToArray();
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
        /// first), with the project saved in a new temporary folder; the lines of each device's
        /// file, by its address ("40").
        /// </summary>
        private static Dictionary<string, string[]> CompileHexFiles()
        {
            string folder = TestDevices.SaveInTempFolder();
            try
            {
                List<byte[,]> data;
                Assert.True(ClassCompiler.CompileProject(out data, GenerateHexFiles.ForAllDevices, false, true));
                return ClassStatic.DbWrapper.DsPrj.Device.ToDictionary(d => d.I2C_ADDRESS.ToString("X2"),
                    d => File.ReadAllLines(Path.Combine(folder, "board.files", "board-device@" + d.I2C_ADDRESS.ToString("X2") + ".hex")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
