using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The Project menu's jobs (FormTopMenuBar: New, Save, Close, Open) through the shared
    /// ClassDataBaseWrapper, offline, with the test device definitions. A project holds devices of
    /// one model (FormDeviceSettings adds no other), so each model gets its own project.
    /// </summary>
    public class ProjectFileTests
    {
        [Theory]
        [InlineData("ADM1266", 0x40)]
        [InlineData("ADM1260", 0x34)]
        public void SavedProjectOpensAgainWithTheSameDevicesPadsAndRails(string model, byte address)
        {
            var wrapper = ClassStatic.DbWrapper;
            var dsDev = model == "ADM1266" ? TestDevices.Adm1266 : TestDevices.Adm1260;

            TestDevices.RunWithSettingsRestored(row =>
            {
                wrapper.CreateProject(false, ClassStatic.GenerateDebugData);
                var dev = wrapper.AddDevice(dsDev, address);
                wrapper.AddDevice(dsDev, (byte)(address + 1));
                var rail = wrapper.DsPrj.SupplyRail.NewRailRow();
                rail.NAME = "VCORE";
                rail.PadRowByMONITOR_PAD = dev.GetPadRows().First(p => p.IsDeviceSupplyPad);
                rail.PadRowByENABLE_PAD = dev.GetPadRows().First(p => p.IsPdoPad);
                rail.DISPLAY_ORDER = 1;
                wrapper.DsPrj.SupplyRail.AddSupplyRailRow(rail);

                // Save on a new project: the file dialog asks for the file, which is then written.
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ssp");
                using (TestDevices.AnswerSaveDialog(file))
                {
                    wrapper.SaveProjectDataSet();
                }
                Assert.False(wrapper.ProjectChangedAfterLastSave);
                string[] devices = Devices(wrapper.DsPrj), pads = Pads(wrapper.DsPrj), rails = Rails(wrapper.DsPrj);

                // Nothing is left to save, so closing asks nothing.
                Assert.True(wrapper.CloseProject(false));
                Assert.Null(wrapper.DsPrj);

                wrapper.OpenProject(file);

                Assert.Equal(file, wrapper.DsPrj.Project.First().ProjectFile);
                Assert.False(wrapper.ProjectChangedAfterLastSave);
                Assert.Equal(devices, Devices(wrapper.DsPrj));
                Assert.All(wrapper.DsPrj.Device, d => Assert.Same(dsDev, d.DataSetDevice));
                Assert.Equal(pads, Pads(wrapper.DsPrj));
                Assert.Equal(rails, Rails(wrapper.DsPrj));
            });
        }

        // A hex file without the project written into it is no project: OpenProject reports it
        // (the menu shows it under "Failed to open project.") and leaves no project open.
        [Fact]
        public void OpeningAFileThatIsNotAProjectReportsInvalidProjectFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".hex");
            File.WriteAllText(file, ":020000040000FA\r\n:00000001FF\r\n");
            TestDevices.RunWithSettingsRestored(row =>
            {
                var ex = Assert.Throws<Exception>(() => ClassStatic.DbWrapper.OpenProject(file));

                Assert.Equal(Properties.Resources.ErrMsgInvalidProjectFile, ex.Message);
                Assert.Null(ClassStatic.DbWrapper.DsPrj);
            });
        }

        // Closing with unsaved changes, answered Yes, whose file dialog is then cancelled: nothing
        // was saved, so the close is cancelled and the project stays open with its changes.
        [Fact]
        public void CloseAnsweredYesWhoseSaveIsCancelledKeepsTheProject()
        {
            TestDevices.RunWithSettingsRestored(row =>
            {
                var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x40);
                Assert.True(ClassStatic.DbWrapper.ProjectChangedAfterLastSave);

                using (TestDevices.AnswerDialogs("Yes", "Cancel"))
                {
                    Assert.False(ClassStatic.DbWrapper.CloseProject(false));
                }

                Assert.Same(prj, ClassStatic.DbWrapper.DsPrj);
                Assert.True(ClassStatic.DbWrapper.ProjectChangedAfterLastSave);
            });
        }

        private static string[] Devices(DataSetPrj prj)
        {
            return prj.Device.Select(d => d.MODEL + "@" + d.I2C_ADDRESS.ToString("X2") + " " + d.PACKAGE).ToArray();
        }

        private static string[] Pads(DataSetPrj prj)
        {
            return prj.Pad.OrderBy(p => p.ID).Select(p => string.Join("|", p.ID, p.IsDEVICE_IDNull() ? "" : p.DEVICE_ID.ToString(),
                p.HWNAME, p.USERNAME, p.NAMEWITHDEVNAMEADDR, p.OBJECT_MAPS, p.IsCOLORNull() ? "" : p.COLOR.ToString())).ToArray();
        }

        private static string[] Rails(DataSetPrj prj)
        {
            return prj.SupplyRail.OrderBy(r => r.ID).Select(r => string.Join("|", r.ID, r.NAME, r.IsPARENT_IDNull() ? "" : r.PARENT_ID.ToString(), r.ENABLE_PAD, r.MONITOR_PAD,
                r.MARGIN_DAC_PAD, r.IsSignal, r.DISPLAY_ORDER)).ToArray();
        }
    }
}
