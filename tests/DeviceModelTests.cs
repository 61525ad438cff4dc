using System;
using System.Linq;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The device model (DataSetPrj.Devices.cs) in projects of the shared wrapper, made offline as
    /// the program makes them (CreateProject, then AddDevice as FormDeviceSettings adds a device),
    /// with the test device definitions.
    /// </summary>
    public class DeviceModelTests : IDisposable
    {
        // Each test leaves no project open, so no later job is asked to save it.
        public void Dispose() => TestDevices.CloseProject();

        private static string[] Sorted(params string[] names)
        {
            return names.OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        private static string[] HwNames(DataSetPrj.DeviceRow dev, Func<DataSetPrj.PadRow, bool> filter)
        {
            return Sorted(dev.GetPadRows().Where(filter).Select(p => p.HWNAME).ToArray());
        }

        [Fact]
        public void DeviceAddedOfflineGetsItsPadsRegistersAndBitFieldSettings()
        {
            foreach (var dsDev in new[] { TestDevices.Adm1266, TestDevices.Adm1260 })
            {
                var prj = TestDevices.NewProject(dsDev, 0x4A);
                var dev = prj.Device[0];
                bool is1266 = dsDev == TestDevices.Adm1266;
                Assert.Equal(is1266 ? DeviceType.ADM1266 : DeviceType.ADM1260, ClassStatic.DbWrapper.FirstDevType);

                var extraPads = is1266 ? new[] { "Var0", "Var1", "Var2", "Var3", "Timer" } : new string[0];
                Assert.Equal(Sorted(dsDev.Pad.Select(p => p.Name).Concat(extraPads).ToArray()), HwNames(dev, p => true));
                foreach (var pad in dev.GetPadRows())
                {
                    Assert.Equal(pad.SWName + "@4A", pad.USERNAME);
                    Assert.Equal(extraPads.Contains(pad.HWNAME), pad.DevicePadRow == null);
                }

                var registers = dev.GetRegisterRows();
                Assert.Equal(Sorted(dsDev.Register.Where(r => r.Width != "0").Select(r => r.FullName).ToArray()), Sorted(registers.Select(r => r.FULL_NAME).ToArray()));
                Assert.All(registers, r => Assert.Equal(int.Parse(r.DevRegisterRow.ResetValue).ToString("X"), r.VALUE));

                var settings = dev.GetBitFieldSettingRows();
                Assert.Equal(Sorted(dsDev.BitField.Select(b => b.FullName).ToArray()), Sorted(settings.Select(s => s.BITFIELD_FULLNAME).ToArray()));
                Assert.All(settings, s => Assert.Equal(s.DevBitFieldRow.DefaultValue, s.VALUE));

                if (is1266)
                {
                    Assert.Equal(HwNames(dev, p => p.HWNAME.StartsWith("PDIO")), HwNames(dev, p => p.IsDeviceDigitalOutputPad));
                    Assert.Equal(HwNames(dev, p => p.HWNAME.StartsWith("VH") || p.HWNAME.StartsWith("VP")), HwNames(dev, p => p.IsDeviceSupplyPad));
                    Assert.Equal(HwNames(dev, p => p.HWNAME.StartsWith("DAC")), HwNames(dev, p => p.IsDeviceDacPad));
                    Assert.Equal(HwNames(dev, p => p.HWNAME.StartsWith("GPIO")), HwNames(dev, p => p.IsGpioPad));
                }
                else
                {
                    // The System Fault state and a nameless one come with the first ADM1260; each
                    // state watches every input and supply pad.
                    Assert.Single(prj.VirtualState, s => s.IsAdm1260PredefinedState);
                    Assert.Equal(3, prj.VirtualState.Count);
                    var watchedPads = dev.GetPadRows().Where(p => p.isDeviceDigitalInputPad || p.IsDeviceSupplyPad).ToArray();
                    Assert.Equal(dsDev.Pad.Count(p => p.ObjectMaps.Contains("SUPPLY_MONITOR")), watchedPads.Length);
                    Assert.All(watchedPads, p => Assert.Equal(3, p.GetMonitorConditionRows().Length));
                }
            }
        }

        // As the pad property grid writes a setting: through its ClassBitField (VP1's fault type).
        // SFDV1CFG holds SEL (bits 0-1) and GF (bits 2-4); its reset value 4 is GF = 1, which
        // the change keeps.
        [Fact]
        public void ChangingABitFieldSettingUpdatesItsRegisterAndKeepsTheOtherFields()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1260, 0x4A);
            var dev = prj.Device[0];

            ClassBitField.GetOrCreate(dev.GetPadRow("VP1"), ClassObjectProperty.OBJECTMAP_SUPPLY, ClassObjectProperty.PAD_FAULT_TYPE).BinaryValue = 2;

            Assert.Equal("6", prj.Register.FindByDEVICE_IDFULL_NAME(dev.ID, "CONFIG_REGISTERS:SFDV1CFG").VALUE);
        }

        // As the register view stores a typed value (RaldarenRegisterViewTabPage.CellValuePushed).
        [Fact]
        public void EditingARegisterValueUpdatesItsBitFieldSettings()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1260, 0x4A);
            var dev = prj.Device[0];

            prj.Register.FindByDEVICE_IDFULL_NAME(dev.ID, "CONFIG_REGISTERS:SFDX1CFG").VALUE = 0x13.ToString("X");

            Assert.Equal("3", prj.BitFieldSetting[dev.ID, "CONFIG_REGISTERS:SFDX1CFG:SEL"].VALUE);
            Assert.Equal("4", prj.BitFieldSetting[dev.ID, "CONFIG_REGISTERS:SFDX1CFG:GF"].VALUE);
        }

        // As FormDeviceSettings applies an edited address: UpdatePadsUserName, then LastI2cAddress.
        [Fact]
        public void ChangingADeviceAddressRenamesItsPads()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x4A);
            var dev = prj.Device[0];
            dev.GetPadRow("VH1").USERNAME = "Main";
            var rail = prj.SupplyRail.NewRailRow();
            rail.NAME = "3V3";
            rail.PadRowByENABLE_PAD = dev.GetPadRow("PDIO1");
            rail.PadRowByMONITOR_PAD = dev.GetPadRow("VH1");
            prj.SupplyRail.AddSupplyRailRow(rail);

            dev.I2C_ADDRESS = 0x4B;
            dev.UpdatePadsUserName();
            dev.LastI2cAddress = dev.I2C_ADDRESS;

            var pdio1 = dev.GetPadRow("PDIO1");
            Assert.Equal("PDIO1@4B", pdio1.USERNAME);
            Assert.Equal("ADM1266@4B.PDIO1", pdio1.NAMEWITHDEVNAMEADDR);
            Assert.Equal("Timer@4B", dev.GetPadRow("Timer").USERNAME);
            Assert.Equal("Main", dev.GetPadRow("VH1").USERNAME);
            Assert.Equal("ADM1266@4B.VH1", dev.GetPadRow("VH1").NAMEWITHDEVNAMEADDR);
            Assert.Equal("PDIO1@4B", rail.ENABLE_PAD);
            Assert.Equal("Main", rail.MONITOR_PAD);
            Assert.DoesNotContain(prj.Pad, p => p.USERNAME.EndsWith("@4A"));
        }

        // The status poll (ClassDataBaseWrapper.ReadPadStatus) over the simulated bus of
        // data/bus-monitor.txt: STATUS_MFR 0x04 (part locked) and PDIO_STATUS 0x0005.
        [Fact]
        public void ReadingPadStatusStoresTheChipStatusWhereTheViewsReadIt()
        {
            TestDevices.WithChipProject("bus-monitor.txt", false, dev =>
            {
                var prj = ClassStatic.DbWrapper.DsPrj;

                ClassStatic.DbWrapper.ReadPadStatus();

                // FormAdm1266DebugByPmbus reads the MFR bits from the bit field settings.
                Assert.Equal("1", prj.BitFieldSetting[dev.ID, ClassAdmChip.Adm1266_MfrPartLockedBfName].VALUE);
                Assert.Equal("0", prj.BitFieldSetting[dev.ID, ClassAdmChip.Adm1266_MfrTestModeEnableBfName].VALUE);
                // The rail views read the levels from the pads.
                Assert.Equal(DigitalPadDisplayStatus.HIGH, dev.GetPadRow("PDIO1").GetDigitalStatus());
                Assert.Equal(DigitalPadDisplayStatus.LOW, dev.GetPadRow("PDIO2").GetDigitalStatus());
                Assert.Equal(DigitalPadDisplayStatus.HIGH, dev.GetPadRow("PDIO3").GetDigitalStatus());
                Assert.Equal(DigitalPadDisplayStatus.LOW, dev.GetPadRow("GPIO1").GetDigitalStatus());
            });
        }
    }
}
