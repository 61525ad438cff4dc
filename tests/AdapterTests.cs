using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The adapter jobs on the simulated bus of data/bus-example.txt (stubs/Adapters): an Aardvark
    /// with an ADM1266 at 0x40 and an ADM1260 at 0x34, an SDP board with an ADM1260 at 0x35 and an
    /// SDP board with another daughter board.
    /// </summary>
    public class AdapterTests : IDisposable
    {
        public void Dispose() => TestDevices.CloseProject();

        // Two scans in a row: the second must keep the open Aardvark (reported in use) and the
        // chips it found.
        [Fact]
        public void ScanFindsEachChipOnItsAdapterAndNothingElse()
        {
            Scan();
            Scan();

            Assert.Equal(2, ClassDongle.i2cDongles.Count);
            var aardvark = ClassDongle.i2cDongles.Single(d => d.sdp == null);
            var sdp = ClassDongle.i2cDongles.Single(d => d.sdp != null);
            Assert.Equal("2237000001", aardvark.id);
            Assert.Equal("1001", sdp.id);
            Assert.Equal(new[] { 0x34, 0x40 }, ClassDongle.i2cDevices.Where(d => d.i2cDongle == aardvark).Select(d => d.address).OrderBy(a => a));
            Assert.Equal(new[] { 0x35 }, ClassDongle.i2cDevices.Where(d => d.i2cDongle == sdp).Select(d => d.address));
        }

        [Fact]
        public void ChipInfoReportsTypeAndFirmware()
        {
            Scan();

            var adm1266 = TestDevices.Chip(0x40).GetAdmChipInfoFromHw(true);
            Assert.Equal(DeviceType.ADM1266, adm1266.DeviceType);
            Assert.Equal(new byte[] { 1, 14, 3 }, adm1266.Adm1266FWRev);
            Assert.True(adm1266.IsSupported);
            Assert.Equal("Address 0x40, Device ADM1266 1A, Firmware v1.14.3.A", adm1266.ToString());

            var adm1260 = TestDevices.Chip(0x34).GetAdmChipInfoFromHw(true);
            Assert.Equal(DeviceType.ADM1260, adm1260.DeviceType);
            Assert.Equal("Rev.C", adm1260.Adm1260HwRev);
            Assert.True(adm1260.IsSupported);
            // Detecting a Rev.C sets bit 0 of its register 0x90.
            byte[] reg90;
            TestDevices.Chip(0x34).SmbusRead(0x90, 1, out reg90);
            Assert.Equal(1, reg90[0] & 0x01);
        }

        // Registers above 0xFF reach the chip through a page (0x4000, 0x4001) or an index (0xD481);
        // each keeps its own value.
        [Fact]
        public void RegisterWrittenThroughClassAdmChipReadsBack()
        {
            Scan();
            var prj = new DataSetPrj();
            var dev = prj.Device.NewDeviceRow();
            dev.MODEL = "ADM1266";
            dev.I2C_ADDRESS = 0x40;
            dev.DataSetDevice = TestDevices.Adm1266;
            prj.Device.AddDeviceRow(dev);
            var page0 = AddRegister(prj, dev, "PMBUS:VOUT_OV_FAULT_LIMIT_VH1", 0x4000, "1234");
            var page1 = AddRegister(prj, dev, "PMBUS:VOUT_OV_FAULT_LIMIT_VH2", 0x4001, "5678");
            var pdio1 = AddRegister(prj, dev, "PMBUS:PDIO_CONFIG_PDIO1", 0xD481, "ABC");

            ClassDongle.SelectedDongle = TestDevices.Chip(0x40).i2cDongle;
            try
            {
                Assert.Equal(0x1234u, ClassAdmChip.WriteRegRam(page0));
                Assert.Equal(0x5678u, ClassAdmChip.WriteRegRam(page1));
                Assert.Equal(0xABCu, ClassAdmChip.WriteRegRam(pdio1));

                foreach (var row in new[] { page0, page1, pdio1 })
                {
                    row.VALUE = "0";
                    ClassAdmChip.ReadRegRam(row);
                }
                Assert.Equal("1234", page0.VALUE);
                Assert.Equal("5678", page1.VALUE);
                Assert.Equal("ABC", pdio1.VALUE);
            }
            finally
            {
                ClassDongle.SelectedDongle = null;
            }
        }

        // Project > New online from two ADM1266, then Program Device(s) before any save: the menu
        // compiles the project and UnlockAndProgramDevices hands the data to ProgramDevices. Each
        // chip then holds its own sequence, its place in the stored system configuration and its
        // user data and manufacturer information.
        [Fact]
        public void NewUnsavedProjectIsProgrammedIntoBothChips()
        {
            TestDevices.Load();
            TestDevices.ScanBus("bus-two-adm1266.txt", 0x40, 0x41);
            ClassDongle.SelectedDongle = TestDevices.Chip(0x40).i2cDongle;
            ClassDongle.IsOnlineMode = true;
            try
            {
                TestDevices.WithMainWindow(() =>
                {
                    var wrapper = ClassStatic.DbWrapper;
                    wrapper.CreateProject(false, ClassStatic.GenerateDebugData);
                    var devs = wrapper.DsPrj.Device.ToArray();
                    devs[1].MFR_ID = "Test maker";
                    devs[1].USER_DATA = "board 7";
                    List<byte[,]> data;
                    Assert.True(ClassCompiler.CompileProject(out data, GenerateHexFiles.NotGenerate, false, false));

                    Assert.True(wrapper.ProgramDevices(data, true, false, false));

                    Assert.Equal(new byte[] { 0x40, 0x41 }, devs.Select(d => d.I2C_ADDRESS));
                    for (int i = 0; i < devs.Length; i++)
                    {
                        byte[] sequence;
                        ClassAdmChip.Read1266SequenceFromFlash(devs[i].I2C_ADDRESS, out sequence);
                        Assert.Equal(TestDevices.Bytes(data[1], i, 3, data[1][i, 0] | (data[1][i, 1] << 8) | (data[1][i, 2] << 16)), sequence);
                    }
                    byte[] config;
                    DataSetPrj.DeviceRow[] ordered;
                    string name;
                    ClassAdmChip.Read1266SysConfigFromFlash(out config, out ordered, out name);
                    Assert.Equal(devs, ordered);
                    byte[] userData;
                    ClassAdmChip.Read1266UserDataFromFlash(0x41, out userData);
                    Assert.Equal(TestDevices.Bytes(data[2], 1, 2, (data[2][1, 0] | (data[2][1, 1] << 8)) - 3), userData);
                    devs[1].MFR_ID = string.Empty;
                    ClassAdmChip.Read1266ManufactureInfoFromFlash(devs);
                    Assert.Equal("Test maker", devs[1].MFR_ID);
                });
            }
            finally
            {
                ClassDongle.IsOnlineMode = false;
            }
        }

        private static DataSetPrj.RegisterRow AddRegister(DataSetPrj prj, DataSetPrj.DeviceRow dev, string name, int address, string value)
        {
            var row = prj.Register.NewRegisterRow();
            row.DEVICE_ID = dev.ID;
            row.FULL_NAME = name;
            row.ADDRESS = address.ToString();
            row.WIDTH = "16";
            row.VALUE = value;
            prj.Register.AddRegisterRow(row);
            return row;
        }

        // Scans the example bus over the whole ADM126x address range.
        private static void Scan()
        {
            TestDevices.ScanBus("bus-example.txt", ClassAdmChip.Adm126xAddressRange.Select(b => (int)b).ToArray());
        }
    }
}
