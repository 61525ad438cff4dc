using System.IO;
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

        private static DataSetDev Read(string fileName)
        {
            var dsDev = new DataSetDev();
            dsDev.ReadXml(Path.Combine(Path.GetDirectoryName(typeof(TestDevices).Assembly.Location), "data", fileName));
            return dsDev;
        }
    }
}
