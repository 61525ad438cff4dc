using System;
using System.Collections.Generic;
using System.IO;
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

            var adm1266 = Device(0x40).GetAdmChipInfoFromHw(true);
            Assert.Equal(DeviceType.ADM1266, adm1266.DeviceType);
            Assert.Equal(new byte[] { 1, 14, 3 }, adm1266.Adm1266FWRev);
            Assert.True(adm1266.IsSupported);
            Assert.Equal("Address 0x40, Device ADM1266 1A, Firmware v1.14.3.A", adm1266.ToString());

            var adm1260 = Device(0x34).GetAdmChipInfoFromHw(true);
            Assert.Equal(DeviceType.ADM1260, adm1260.DeviceType);
            Assert.Equal("Rev.C", adm1260.Adm1260HwRev);
            Assert.True(adm1260.IsSupported);
            // Detecting a Rev.C sets bit 0 of its register 0x90.
            byte[] reg90;
            Device(0x34).SmbusRead(0x90, 1, out reg90);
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

            ClassDongle.SelectedDongle = Device(0x40).i2cDongle;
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

        // A compiled project programmed with the calls ProgramDevices makes (it can't run itself
        // without the main window), then read back as Open Project From Device reads it.
        [Fact]
        public void ProgrammedAdm1266ProjectIsStoredOnTheChipAndReadsBack()
        {
            Scan();
            var wrapper = ClassStatic.DbWrapper;
            // Created offline: the adapter also holds an ADM1260, which a new project refuses.
            TestDevices.NewProject();
            ClassDongle.SelectedDongle = Device(0x40).i2cDongle;
            try
            {
                var prj = wrapper.DsPrj;
                prj.Project[0].ProjectFile = Path.Combine(Path.GetTempPath(), "board.ssp");
                var dev = wrapper.AddDevice(TestDevices.Adm1266, 0x40);
                dev.MFR_ID = "Test maker";
                dev.USER_DATA = "board 7";
                List<byte[,]> data;
                Assert.True(ClassCompiler.CompileProject(out data, GenerateHexFiles.NotGenerate, false, true));

                ClassAdmChip.Set1266TimeStamp(dev, DateTime.UtcNow);
                ClassAdmChip.PauseSequence(prj, true, false);
                Assert.True(ClassAdmChip.Program1266(0, 0x40, data));
                ClassAdmChip.RestartSequence(prj, false, false);

                byte[] sequence;
                ClassAdmChip.Read1266SequenceFromFlash(0x40, out sequence);
                Assert.Equal(TestDevices.Bytes(data[1], 0, 3, data[1][0, 0] | (data[1][0, 1] << 8) | (data[1][0, 2] << 16)), sequence);
                byte[] config;
                DataSetPrj.DeviceRow[] devices;
                string name;
                ClassAdmChip.Read1266SysConfigFromFlash(out config, out devices, out name);
                int configLength = data[3][0, 0] | (data[3][0, 1] << 8);
                Assert.Equal(TestDevices.Bytes(data[3], 0, ClassAdmChip.Adm1266_CommonConfigSize, configLength - ClassAdmChip.Adm1266_CommonConfigSize - 1), config);
                Assert.Equal(new[] { dev }, devices);
                Assert.Equal("board", name);
                byte[] userData;
                ClassAdmChip.Read1266UserDataFromFlash(0x40, out userData);
                Assert.Equal(TestDevices.Bytes(data[2], 0, 2, (data[2][0, 0] | (data[2][0, 1] << 8)) - 3), userData);
                dev.MFR_ID = string.Empty;
                ClassAdmChip.Read1266ManufactureInfoFromFlash(new[] { dev });
                Assert.Equal("Test maker", dev.MFR_ID);
            }
            finally
            {
                ClassDongle.SelectedDongle = null;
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

        private static ClassI2cDevice Device(int address)
        {
            return ClassDongle.i2cDevices.Single(d => d.address == address);
        }

        // Scans the example bus over the whole ADM126x address range.
        private static void Scan()
        {
            TestDevices.ScanBus("bus-example.txt", ClassAdmChip.Adm126xAddressRange.Select(b => (int)b).ToArray());
        }
    }
}
