using System;
using System.Linq;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The jobs of the monitor and register panels through the shared ClassDataBaseWrapper and
    /// ClassAdmChip, with an ADM1266 at 0x40 on the simulated bus of data/bus-monitor.txt.
    /// </summary>
    public class MonitorTests : IDisposable
    {
        public void Dispose() => TestDevices.CloseProject();

        // The BlackBox panel's Read: every record of the chip into BlackBox, and the pad fields of
        // each record into its BlackBoxPadStatus rows, which the panel's pad status grid shows.
        [Fact]
        public void ReadingBlackboxRecordsFillsTheRecordsAndTheirPadStatus()
        {
            TestDevices.WithChipProject("bus-monitor.txt", true, dev =>
            {
                var prj = ClassStatic.DbWrapper.DsPrj;

                ClassStatic.DbWrapper.ReadBlackboxRecords();

                // All 32 records of 64 bytes are kept as text for export and import.
                Assert.Equal(32 * 64 * 2, dev.ADM1266BB.Length);
                var first = prj.BlackBox.Single(r => r.DEVICE_ID == dev.ID && r.RecordId == 1);
                var second = prj.BlackBox.Single(r => r.DEVICE_ID == dev.ID && r.RecordId == 2);
                Assert.Equal(5, first.PowerUpCounter);
                Assert.Equal(6, second.PowerUpCounter);
                Assert.Equal((int)BlackBoxRecordStatus.Good, first.RecordStatus);

                Func<DataSetPrj.BlackBoxRow, string, DataSetPrj.BlackBoxPadStatusRow> status =
                    (record, hwName) => record.GetBlackBoxPadStatusRows().Single(s => s.PadRow == dev.GetPadRow(hwName));
                Assert.Equal(3, first.GetBlackBoxPadStatusRows().Length);
                Assert.Equal((int)SupplyPadDisplayStatus.UV, status(first, "VH1").FaultStatus);
                Assert.Equal((int)SupplyPadDisplayStatus.OK, status(first, "VH2").FaultStatus);
                Assert.Equal((int)DigitalPadDisplayStatus.HIGH, status(first, "PDIO1").DigitalOutStatus);
                Assert.Equal((int)SupplyPadDisplayStatus.OK, status(second, "VH1").FaultStatus);
                Assert.Equal((int)SupplyPadDisplayStatus.OV, status(second, "VH2").FaultStatus);
                Assert.Equal((int)DigitalPadDisplayStatus.LOW, status(second, "PDIO1").DigitalOutStatus);
                // Fields the record does not hold stay NA.
                Assert.Equal((int)SupplyPadDisplayStatus.NA, status(first, "VH1").WarningStatus);
            });
        }

        // The register view's Read All (ClassAdmChip.ReadRegRam of its device): a paged register
        // is read after selecting its page, an indexed one by its index.
        [Fact]
        public void ReadAllBringsTheChipRegistersIntoTheProject()
        {
            TestDevices.WithChipProject("bus-monitor.txt", false, dev =>
            {
                var prj = ClassStatic.DbWrapper.DsPrj;

                ClassAdmChip.ReadRegRam(dev);

                Assert.Equal("1234", prj.Register.FindByDEVICE_IDFULL_NAME(dev.ID, "PMBUS:VOUT_OV_FAULT_LIMIT_VH1").VALUE);
                Assert.Equal("4", prj.Register.FindByDEVICE_IDFULL_NAME(dev.ID, "PMBUS:PDIO_CONFIG_PDIO1").VALUE);
                Assert.Equal("1", prj.BitFieldSetting[dev.ID, "PMBUS:PDIO_CONFIG_PDIO1:PULL_UP"].VALUE);
            });
        }
    }
}
