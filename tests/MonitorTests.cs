using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The jobs of the monitor and register panels through the shared ClassDataBaseWrapper and
    /// ClassAdmChip, with an ADM1266 at 0x40 on the simulated bus of data/bus-monitor.txt (the
    /// register view online: two ADM1266 on data/bus-two-adm1266.txt).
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

        // The BlackBox panel's Read with an ADM1260 that stopped answering after it was found: its
        // black box can't be halted, and the read fails instead of retrying for ever.
        [Fact]
        public void ReadingBlackboxRecordsOfAnAdm1260ThatNoLongerAnswersFails()
        {
            TestDevices.ScanBus("bus-example.txt", 0x34);
            ClassDongle.SelectedDongle = TestDevices.Chip(0x34).i2cDongle;
            TestDevices.NewProject(TestDevices.Adm1260, 0x34);
            ClassDongle.IsOnlineMode = true;
            try
            {
                Environment.SetEnvironmentVariable("SSD_SIMULATED_BUS", null);
                var read = Task.Run(() => ClassStatic.DbWrapper.ReadBlackboxRecords());

                Assert.Equal(0, Task.WaitAny(new Task[] { read }, TimeSpan.FromSeconds(10)));
                Assert.Equal(string.Format(Properties.Resources.ErrMsgFailedToReadBlackboxFrom, 0x34), read.Exception?.InnerException.Message);
            }
            finally
            {
                ClassDongle.IsOnlineMode = false;
                ClassDongle.SelectedDongle = null;
            }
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

        // The register view online with two ADM1266 (data/bus-two-adm1266.txt): a value typed for
        // a register of 0x40 is written to that chip only. Its Read All loads PDIO_CONFIG_PDIO1
        // from the chip and writes nothing back: a block written to that indexed command would be
        // what a plain read of it returns.
        [Fact]
        public void RegisterValueTypedOnlineIsWrittenToItsChipAndValuesReadAreNotWrittenBack()
        {
            using (var view = new FormRegister())
            {
                TestDevices.ScanBus("bus-two-adm1266.txt", 0x40, 0x41);
                ClassDongle.SelectedDongle = TestDevices.Chip(0x40).i2cDongle;
                var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40, 0x41);
                ClassDongle.IsOnlineMode = true;
                try
                {
                    view.Show();
                    var page40 = TestDevices.Controls(view).OfType<RaldarenRegisterViewTabPage>().First();
                    TestDevices.Controls(page40).OfType<RaldarenRegisterDataGridView>().Single().Rows.Cast<DataGridViewRow>()
                        .First(r => ((DataSetDev.RegisterRow)r.Cells[0].Tag).FullName == "PMBUS:VOUT_OV_FAULT_LIMIT_VH1")
                        .Cells[RaldarenRegisterViewTabPage.ColumnHexName].Value = "1234";

                    Assert.Equal(new byte[] { 0x34, 0x12 }, Read(0x40, 0x4000, 2));
                    Assert.Equal(new byte[2], Read(0x41, 0x4000, 2));

                    TestDevices.Controls(page40).OfType<Button>().Single(b => b.Text == "Read All").PerformClick();

                    Assert.Equal("4", prj.Register.FindByDEVICE_IDFULL_NAME(prj.Device[0].ID, "PMBUS:PDIO_CONFIG_PDIO1").VALUE);
                    Assert.Equal(new byte[4], Read(0x40, 0xD4, 4));
                }
                finally
                {
                    ClassDongle.IsOnlineMode = false;
                }
            }
        }

        // The pad monitor's wave graph (0 to 100 here) painting a sample below its Minimum, as a
        // negative reading gives: the trace is drawn on the bottom row of its wave panel.
        [Fact]
        public void WaveSampleBelowTheMinimumIsDrawnOnTheBottomRow()
        {
            using (var graph = new RaldarenWaveGraphControl { Size = new Size(150, 110), Minimum = 0, Maximum = 100 })
            using (var bitmap = new Bitmap(150, 110))
            {
                int wave = graph.NewWave(ValueExpression.Create(Color.Red));
                graph.SetWaveValue(wave, -50);
                graph.SetWaveValue(wave, -50);

                var panel = graph.Controls.Cast<Control>().Single(c => c.Dock == DockStyle.Fill);
                panel.DrawToBitmap(bitmap, new Rectangle(Point.Empty, panel.Size));

                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(panel.Width - 1, panel.Height - 1).ToArgb());
            }
        }

        private static byte[] Read(int address, ushort command, int length)
        {
            byte[] data;
            Assert.True(TestDevices.Chip(address).PmbusRead(command, length, out data));
            return data;
        }
    }
}
