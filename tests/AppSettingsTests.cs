using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    public class AppSettingsTests
    {
        // Opening a project saves the settings (ClassDataBaseWrapper.UpdateRecentFileList); a new
        // wrapper, as at the next start, reads them back.
        [Fact]
        public void SettingsSavedOnOpeningAProjectAreReadAtNextStart()
        {
            string project = WriteEmptyProject();
            TestDevices.RunWithSettingsRestored(row =>
            {
                row.SetScanAddresses(new[] { 0x40, 0x4F });
                ClassStatic.DbWrapper.OpenProject(project);

                var next = new ClassDataBaseWrapper().DsAppSettings.AppSettings.First();
                Assert.Equal(new[] { 0x40, 0x4F }, next.GetScanAddresses());
                Assert.Equal(Path.GetDirectoryName(project), next.LastProjectFolder);
                Assert.Equal(project, next[0]);
            });
        }

        // Scan addresses saved in an older form don't parse; the next start replaces them with the
        // whole ADM126x address range.
        [Fact]
        public void ScanAddressesInAnOlderFormAreResetAtNextStart()
        {
            string project = WriteEmptyProject();
            TestDevices.RunWithSettingsRestored(row =>
            {
                row.ScanAddresses = "64;65";
                ClassStatic.DbWrapper.OpenProject(project);

                var next = new ClassDataBaseWrapper().DsAppSettings.AppSettings.First();
                Assert.Equal(ClassAdmChip.Adm126xAddressRange.Select(b => (int)b), next.GetScanAddresses());
            });
        }

        // A project file with no device, in a folder of its own.
        private static string WriteEmptyProject()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string project = Path.Combine(folder, "empty.ssp");
            File.WriteAllText(project, "<DataSetPrj xmlns=\"http://tempuri.org/DataSetPrj.xsd\"><Project><ProjectFile>" + project +
                "</ProjectFile><SchemaVersion>30</SchemaVersion></Project></DataSetPrj>");
            return project;
        }
    }
}
