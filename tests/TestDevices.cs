using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

// The tests share ClassStatic.DbWrapper, its project and the simulated bus: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The tests' device definitions. The program reads its definitions only from hidden
    /// embedded resources (ClassDataBaseWrapper's constructor); the tests use their own small
    /// ones instead, data/ADM1266.xml and data/ADM1260.xml, read into the shared
    /// ClassStatic.DbWrapper.DsDevList once. Also the setup the tests share: projects, the
    /// simulated bus, rails, and steps written out as text.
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
        /// A new offline project holding a device of the definition at each address, added as
        /// FormDeviceSettings adds a device.
        /// </summary>
        public static DataSetPrj NewProject(DataSetDev dsDev, params byte[] addresses)
        {
            var prj = NewProject();
            foreach (byte address in addresses)
            {
                ClassStatic.DbWrapper.AddDevice(dsDev, address);
            }
            return prj;
        }

        /// <summary>
        /// A saved project: names a new empty file name.ssp in a new temporary folder as the
        /// project's file, as Save Project As leaves it; the hex files go beside it. Returns the
        /// folder.
        /// </summary>
        public static string SaveInTempFolder(string name = "board")
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name + ".ssp");
            File.WriteAllText(file, string.Empty);
            ClassStatic.DbWrapper.DsPrj.Project[0].ProjectFile = file;
            return folder;
        }

        /// <summary>
        /// Answers the next dialog that the program shows as a user would: a file dialog by typing
        /// the file name into Mono's dialog and clicking Save, any other (an error box) by closing
        /// it, so that a test fails instead of waiting. Disposing stops waiting for one.
        /// </summary>
        public static IDisposable AnswerSaveDialog(string fileName)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null) { return; }
                timer.Stop();
                if (dialog.GetType().DeclaringType != typeof(CommonDialog))
                {
                    dialog.DialogResult = DialogResult.Cancel;
                    return;
                }
                dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                dialog.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Answers the program's next dialogs in turn as a user would, by clicking the button of
        /// the given text in each (a message box's "Yes", a file dialog's "Cancel").
        /// </summary>
        public static IDisposable AnswerDialogs(params string[] buttons)
        {
            var answers = new Queue<string>(buttons);
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                if (dialog == null || answers.Count == 0) { return; }
                string text = answers.Dequeue();
                Controls(dialog).OfType<Button>().First(b => b.Text.Replace("&", string.Empty) == text).PerformClick();
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// A control and all the controls within it.
        /// </summary>
        public static IEnumerable<Control> Controls(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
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

        /// <summary>
        /// The path of a file of the tests' data folder.
        /// </summary>
        public static string DataFile(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(TestDevices).Assembly.Location), "data", name);
        }

        private static DataSetDev Read(string fileName)
        {
            var dsDev = new DataSetDev();
            dsDev.ReadXml(DataFile(fileName));
            return dsDev;
        }

        /// <summary>
        /// Scans the simulated bus of the data file over the addresses; the shared settings row is
        /// put back as it was. SSD_SIMULATED_BUS keeps naming the file: the bus keeps what is
        /// written to it until the variable names another file.
        /// </summary>
        public static void ScanBus(string busFile, params int[] addresses)
        {
            Environment.SetEnvironmentVariable("SSD_SIMULATED_BUS", DataFile(busFile));
            var row = ClassStatic.DbWrapper.DsAppSettings.AppSettings.First();
            object[] before = row.ItemArray;
            try
            {
                row.SetScanAddresses(addresses);
                // An adapter left from an earlier test's bus is not open on a newly loaded bus, so
                // the first scan drops it, as an unplugged adapter; the next one finds it again,
                // as the program's listening timer would.
                ClassDongle.RefreshI2cDongles();
                ClassDongle.RefreshI2cDongles();
            }
            finally
            {
                row.ItemArray = before;
            }
        }

        /// <summary>
        /// The chip found at the address by the last scan.
        /// </summary>
        public static ClassI2cDevice Chip(int address)
        {
            return ClassDongle.i2cDevices.Single(d => d.address == address);
        }

        /// <summary>
        /// Runs the job with the ADM1266 at 0x40 of the bus file found and its adapter selected,
        /// in an offline project holding it (online if asked), then puts the bus variable, the
        /// adapter selection and the online mode back.
        /// </summary>
        public static void WithChipProject(string busFile, bool online, Action<DataSetPrj.DeviceRow> job)
        {
            string before = Environment.GetEnvironmentVariable("SSD_SIMULATED_BUS");
            try
            {
                ScanBus(busFile, 0x40);
                ClassDongle.SelectedDongle = Chip(0x40).i2cDongle;
                var dev = NewProject(Adm1266, 0x40).Device[0];
                if (online)
                {
                    ClassDongle.IsOnlineMode = true;
                }
                job(dev);
            }
            finally
            {
                if (online)
                {
                    // Going offline also clears the adapter selection.
                    ClassDongle.IsOnlineMode = false;
                }
                ClassDongle.SelectedDongle = null;
                Environment.SetEnvironmentVariable("SSD_SIMULATED_BUS", before);
            }
        }

        /// <summary>
        /// Runs the job with a main window, as jobs that disable it and show their progress in it
        /// need (ProgramDevices, an online CreateProject). FormMain's constructor can't run under
        /// Mono (its panels host WPF views), so the window gets only the Form constructor and
        /// FormMain's InitializeComponent: its status strip and progress bar.
        /// </summary>
        public static void WithMainWindow(Action job)
        {
            var window = (FormMain)FormatterServices.GetUninitializedObject(typeof(FormMain));
            typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(window, null);
            typeof(FormMain).GetMethod("InitializeComponent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, null);
            ClassStatic.MainWindow = window;
            try
            {
                job();
            }
            finally
            {
                ClassStatic.MainWindow = null;
                window.Dispose();
            }
        }

        /// <summary>
        /// The bus file's Aardvark on port 0, opened by hand as a scan opens it (no scan, so no
        /// chip is probed).
        /// </summary>
        public static ClassI2cDongle OpenAardvark(string busFile)
        {
            Environment.SetEnvironmentVariable("SSD_SIMULATED_BUS", DataFile(busFile));
            return new ClassI2cDongle { aardvarkHandle = TotalPhase.AardvarkApi.aa_open(0) };
        }

        /// <summary>
        /// length bytes of a row of a compiled table (or of any byte table), from start.
        /// </summary>
        public static byte[] Bytes(byte[,] table, int row, int start, int length)
        {
            var bytes = new byte[length];
            for (int i = 0; i < length; i++)
            {
                bytes[i] = table[row, start + i];
            }
            return bytes;
        }

        public static DataSetPrj.PadRow Pad(DataSetPrj prj, string userName)
        {
            return prj.Pad.FindByUSERNAME(userName);
        }

        /// <summary>
        /// A rail as the rail settings add it, its pins given by their user names; the order and
        /// the polarity are set before the row is added.
        /// </summary>
        public static DataSetPrj.SupplyRailRow AddRail(DataSetPrj prj, string name, string enablePad, string monitorPad, int order = 0, bool polarity = true)
        {
            var rail = prj.SupplyRail.NewRailRow();
            rail.NAME = name;
            rail.DISPLAY_ORDER = order;
            rail.PadRowByENABLE_PAD = Pad(prj, enablePad);
            rail.PadRowByMONITOR_PAD = Pad(prj, monitorPad);
            rail.Polarity = polarity;
            prj.SupplyRail.AddSupplyRailRow(rail);
            return rail;
        }

        /// <summary>
        /// The Enter, Loop or Exit group of a step, where GroupActionDesigner places actions.
        /// </summary>
        public static DataSetPrj.Adm1266ActionRow Group(DataSetPrj.Adm1266StepRow step, Adm1266ActionGroupType type)
        {
            return step.GetGroupActionRows().Single(g => g.GroupStatus == (int)type);
        }

        /// <summary>
        /// A step as text: its name, then each group's actions, rule actions with their rules and
        /// their IF and ELSE branches.
        /// </summary>
        public static string Describe(DataSetPrj.Adm1266StepRow step)
        {
            return step.Name + ": " + string.Join(" | ", step.GetGroupActionRows()
                .Select(g => (Adm1266ActionGroupType)g.GroupStatus + "[" + string.Join(", ", g.GetOrderedActionRows().Select(Describe)) + "]"));
        }

        public static string Describe(DataSetPrj.Adm1266ActionRow action)
        {
            var subActions = action.GetOrderedActionRows();
            switch (action.ActionUIType)
            {
                case Adm1266ActionUIType.EnableMultipleRail:
                case Adm1266ActionUIType.DisableMultipleRail:
                    return (action.ActionUIType == Adm1266ActionUIType.EnableMultipleRail ? "Enable(" : "Disable(") +
                        string.Join(",", subActions.Select(a => a.SupplyRailRow.NAME)) + ")";
                case Adm1266ActionUIType.SetSinglePdioGpio:
                    return "Set " + action.PadRow.USERNAME + "=" + action.Output;
                case Adm1266ActionUIType.SetVar:
                    return "Var " + action.PadRow.USERNAME + " " + action.VarOperator + " " + action.VarOperand;
                case Adm1266ActionUIType.Goto:
                    return "Goto " + action.SeqStepRow.Name;
                case Adm1266ActionUIType.EnableBlackBox:
                    return "BlackBox";
                case Adm1266ActionUIType.SetTimer:
                    return "SetTimer " + action.PadRow.USERNAME + "=" + action.TimerValue;
                case Adm1266ActionUIType.StartTimer:
                    return "StartTimer " + action.PadRow.USERNAME;
            }
            Assert.True(action.IsRuleAction, action.ActionUIType.ToString());
            string text = "If " + Describe(action.GetRuleRow()) + " Then(" + string.Join(", ", subActions.Where(a => a.ValidIsBelongToIf).Select(Describe)) + ")";
            var elseActions = subActions.Where(a => !a.ValidIsBelongToIf).ToArray();
            return elseActions.Any() ? text + " Else(" + string.Join(", ", elseActions.Select(Describe)) + ")" : text;
        }

        public static string Describe(DataSetPrj.Adm1266RuleRow rule)
        {
            string subRules = string.Join(", ", rule.GetOrderedRuleRows().Select(Describe));
            switch (rule.RuleUIType)
            {
                case Adm1266RuleUIType.Logic:
                    return (rule.LogicFlag == 0 ? "And(" : "Or(") + subRules + ")";
                case Adm1266RuleUIType.Monitor:
                    return "Any(" + subRules + ")";
                case Adm1266RuleUIType.ForTimer:
                    return "For" + rule.TimeoutValue + "(" + subRules + ")";
                case Adm1266RuleUIType.Rail:
                    return rule.SupplyRailRow.NAME + "=" + (Adm1266SfdRuleStatus)rule.SfdStatus;
                case Adm1266RuleUIType.GpioPdio:
                    return rule.PadRow.USERNAME + "=" + (Adm1266DigitalPadStatus)rule.DigitalStatus;
                case Adm1266RuleUIType.Timer:
                    return rule.PadRow.USERNAME + ">" + rule.TimeoutValue;
                case Adm1266RuleUIType.Sync:
                    return "Sync" + rule.SyncId;
            }
            return rule.RuleUIType.ToString();
        }
    }
}
