using System;
using System.IO;
using System.Linq;
using Xunit;

// The tests share ClassStatic.DbWrapper, its project and the simulated bus: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The tests' device definitions. The program reads its definitions only from hidden
    /// embedded resources (ClassDataBaseWrapper's constructor); the tests use their own small
    /// ones instead, data/ADM1266.xml and data/ADM1260.xml, read into the shared
    /// ClassStatic.DbWrapper.DsDevList once.
    /// </summary>
    public static class TestDevices
    {
        private static DataSetDev s_adm1266;
        private static DataSetDev s_adm1260;

        public static DataSetDev Adm1266 { get { Load(); return s_adm1266; } }

        public static DataSetDev Adm1260 { get { Load(); return s_adm1260; } }

        public static void Load()
        {
            lock (typeof(TestDevices))
            {
                if (s_adm1266 != null) { return; }
                s_adm1266 = Read("ADM1266.xml");
                s_adm1260 = Read("ADM1260.xml");
                ClassStatic.DbWrapper.DsDevList.Add(s_adm1266);
                ClassStatic.DbWrapper.DsDevList.Add(s_adm1260);
            }
        }

        /// <summary>
        /// Closes the shared wrapper's project without the save question, which nobody could
        /// answer here.
        /// </summary>
        public static void CloseProject()
        {
            ClassStatic.DbWrapper.ProjectChangedAfterLastSave = false;
            ClassStatic.DbWrapper.CloseProject(true);
        }

        /// <summary>
        /// A new offline project of the shared wrapper, as the Project menu makes it.
        /// </summary>
        public static DataSetPrj NewProject()
        {
            Load();
            CloseProject();
            ClassStatic.DbWrapper.CreateProject(false, false);
            return ClassStatic.DbWrapper.DsPrj;
        }

        /// <summary>
        /// Runs a test offline, with no adapter selected and no project, and puts back the shared
        /// settings row (recent files, scan addresses) and the user's settings file, which saving
        /// and opening write.
        /// </summary>
        public static void RunWithSettingsRestored(Action<DataSetAppSettings.AppSettingsRow> test)
        {
            var settings = ClassStatic.DbWrapper.DsAppSettings;
            var row = settings.AppSettings.First();
            object[] before = row.ItemArray;
            ClassDongle.SelectedDongle = null;
            CloseProject();
            try
            {
                test(row);
            }
            finally
            {
                CloseProject();
                row.ItemArray = before;
                settings.WriteXml(ClassStatic.APP_DATA_PATH + "\\Settings\\" + ClassStatic.APP_SETTING_FILE);
            }
        }

        private static DataSetDev Read(string fileName)
        {
            var dsDev = new DataSetDev();
            dsDev.ReadXml(Path.Combine(Path.GetDirectoryName(typeof(TestDevices).Assembly.Location), "data", fileName));
            return dsDev;
        }
    }
}
