/*
 * Holds the one open sequencer project as a typed DataSet and runs its whole life: creating it
 * empty or from connected chips, opening .ssp or hex files through a chain of schema upgrades,
 * saving, closing, and programming or reading back the hardware. The constructor loads the
 * application settings and the encrypted device definitions into DsDevList. It then wires the open
 * and close handlers that build the filtered rail and pad views and hook the table events. Three
 * dirty flags and DevicesWithRegChanged are kept current by the per-table handlers from
 * RegisterProjectChanged and reset by save, open, create and program. CreateProject and
 * OpenProject close the current project first, then raise projectOpening and projectOpened in that
 * order, while a WinForms timer queues pad-status reads whenever continuous status updating is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Data;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Keeps the one open project in DsPrj and tells listeners about it through PropertyChanged and
    /// the project, device, pad-status and bulk-update events. Every event starts with an empty
    /// handler, so the Invoke calls throughout the class need no null check.
    /// </summary>
    public class ClassDataBaseWrapper : INotifyPropertyChanged
    {
        /// <summary>
        /// Application settings read from the settings XML in the constructor. Its first
        /// AppSettings row carries the last project folder and the scan addresses. Its first five
        /// columns hold the recent-file list, which UpdateRecentFileList rewrites and saves.
        /// </summary>
        public DataSetAppSettings DsAppSettings;
        /// <summary>
        /// Device definitions decoded from the embedded XML resources. AddDevice uses the entry it
        /// is given, and CreateProject picks one by DeviceType. OpenProjectDataSet binds each
        /// Device row to the entry whose first Properties name equals the row's MODEL.
        /// </summary>
        public List<DataSetDev> DsDevList = new List<DataSetDev>();

        /// <summary>
        /// Property names used in PropertyChanged arguments. They are resolved once near the end of
        /// the constructor from the property expressions, so the raised name stays in step with the
        /// property's actual name.
        /// </summary>
        public string DsPrjPropertyName;
        public string IsDebuggingOnHardwarePropertyName;
        public string ProjectChangedAfterLastSavePropertyName;
        public string ProjectChangedAfterLastProgramPropertyName;
        public string IsUpdatingStatusPropertyName;
        /// <summary>
        /// Devices whose Device, Register or BitFieldSetting rows changed since the project was
        /// created or opened. The RegisterProjectChanged handlers add each device only once, and
        /// CreateProjectDataSet and OpenProjectDataSet clear the list.
        /// </summary>
        public List<DataSetPrj.DeviceRow> DevicesWithRegChanged = new List<DataSetPrj.DeviceRow>();

        #region Event Define
        public delegate void ProjectOpeningEventHandler();
        public event ProjectOpeningEventHandler projectOpening = () => { };

        public delegate void ProjectOpenedEventHandler();
        public event ProjectOpenedEventHandler projectOpened = () => { };

        public delegate void ProjectClosingEventHandler();
        public event ProjectClosingEventHandler projectClosing = () => { };

        public delegate void ProjectClosedEventHandler();
        public event ProjectClosedEventHandler projectClosed = () => { };

        public delegate void ProjectSavedEventHandler();
        public event ProjectSavedEventHandler projectSaved = () => { };

        public delegate void ProjectSavingEventHandler();
        public event ProjectSavingEventHandler projectSaving = () => { };

        public delegate void ProjectRecoveredEventHandler();
        public event ProjectRecoveredEventHandler projectRecovered = () => { };

        public delegate void DeviceAddingEventHandler();
        public event DeviceAddingEventHandler deviceAdding = () => { };

        public delegate void DeviceAddedEventHandler(DataSetPrj.DeviceRow devRow);
        public event DeviceAddedEventHandler deviceAdded = (a) => { };

        public delegate void DeviceDeletingEventHandler();
        public event DeviceDeletingEventHandler deviceDeleting = () => { };
        
        public delegate void DeviceDeletedEventHandler();
        public event DeviceDeletedEventHandler deviceDeleted = () => { }; 

        public delegate void ProjectRecentFilesChangedEventHandler();
        public event ProjectRecentFilesChangedEventHandler projectRecentFilesChanged = () => { };

        /// <summary>
        /// The flag is true when ReadPadStatusContinously starts timed polling and false for the
        /// single read done by ReadPadStatusForOneTime.
        /// </summary>
        public delegate void PadStatusUpdatingEventHandler(bool continous);
        public event PadStatusUpdatingEventHandler padStatusUpdating = (a) => { };

        public delegate void PadStatusUpdatedEventHandler();
        public event PadStatusUpdatedEventHandler padStatusUpdated = () => { };

        public delegate void PadStatusUpdateStoppedEventHandler();
        public event PadStatusUpdateStoppedEventHandler padStatusUpdateStopped = () => { };

        /// <summary>
        /// Raised with the changed or deleted row from SupplyRail, Adm1266Rule, Adm1266Step or
        /// Adm1266Action while a project is open. The hooks are attached in the projectOpened
        /// handler and detached in projectClosing.
        /// </summary>
        public event Action<DataRow> SequenceRelatedRowChanged = delegate { };
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public delegate void ProjectTypeChangedEventHandler(DeviceType oldDeviceType, DeviceType newDeviceType);
        public event ProjectTypeChangedEventHandler ProjectTypeChanged = delegate { };
        /// <summary>
        /// The device type last passed to ProjectTypeChanged as the new type.
        /// RaiseProjectTypeChanged compares FirstDevType with it, so the event fires only on a real
        /// change.
        /// </summary>
        private DeviceType m_oldDeviceType;

        /// <summary>
        /// BeginBulkUpdate and EndBulkUpdate are raised only by RaiseBeginBulkUpdate and
        /// RaiseEndBulkUpdate, which also set IsBulkUpdating.
        /// </summary>
        public delegate void BulkUpdateEventHandler(object sender, BulkUpdateEventArgs args);
        public event BulkUpdateEventHandler BeginBulkUpdate = delegate { };
        public event BulkUpdateEventHandler EndBulkUpdate = delegate { };
        #endregion
        #region Property
        private DataSetPrj m_dsPrj;
        /// <summary>
        /// Null means no project is open. The setter notifies on every assignment, even of the same
        /// instance. CloseProject sets it to null between projectClosing and projectClosed.
        /// </summary>
        public DataSetPrj DsPrj
        {
            get
            {
                return m_dsPrj;
            }
            set
            {
                m_dsPrj = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs(this.DsPrjPropertyName));
            }
        }

        /// <summary>
        /// Treated as the family of the whole project. It is Unknown when no project is open or the
        /// project has no device; otherwise it is the type of the first Device row. That row stands
        /// for all devices because CreateProject refuses selections that mix ADM1260 and ADM1266
        /// compatible chips.
        /// </summary>
        public DeviceType FirstDevType
        {
            get
            {
                if (DsPrj == null) { return DeviceType.Unknown; }
                if (DsPrj.Device.Count == 0) { return DeviceType.Unknown; }
                return DsPrj.Device[0].DeviceType;
            }
        }

        bool m_isDebuggingOnHardware;
        /// <summary>
        /// Notifies only when the value actually changes. CloseProject forces it to false before
        /// raising projectClosing.
        /// </summary>
        public bool IsDebuggingOnHardware
        {
            get
            {
                return m_isDebuggingOnHardware;
            }
            set
            {
                if (m_isDebuggingOnHardware != value)
                {
                    m_isDebuggingOnHardware = value;
                    this.PropertyChanged(this, new PropertyChangedEventArgs(this.IsDebuggingOnHardwarePropertyName));
                }
            }
        }

        private bool m_isUpdatingStatus;
        public bool IsUpdatingStatus
        {
            get
            {
                return m_isUpdatingStatus;
            }
            set
            {
                if (m_isUpdatingStatus != value)
                {
                    m_isUpdatingStatus = value;
                    PropertyChanged(this, new PropertyChangedEventArgs(IsUpdatingStatusPropertyName));
                }
            }
        }

        private bool m_projectChangedAfterLastSave;
        /// <summary>
        /// Set by the RegisterProjectChanged handlers on any row change or delete, and cleared by a
        /// completed save. It decides whether WarnProjectDataSetChanged asks to save and whether
        /// SaveProjectDataSet renews the project Guid and save details.
        /// </summary>
        public bool ProjectChangedAfterLastSave
        {
            get { return m_projectChangedAfterLastSave; }
            set
            {
                if (m_projectChangedAfterLastSave != value)
                {
                    m_projectChangedAfterLastSave = value;
                    PropertyChanged(this, new PropertyChangedEventArgs(ProjectChangedAfterLastSavePropertyName));
                }
            }
        }

        private bool m_projectRegChangedAfterLastSave;
        /// <summary>
        /// Raises no PropertyChanged. It is set when Device, Register or BitFieldSetting rows
        /// change, and SaveProjectDataSet gives the project a new RegGuid while it is true.
        /// </summary>
        public bool ProjectRegChangedAfterLastSave
        {
            get { return m_projectRegChangedAfterLastSave; }
            set
            {
                if (m_projectRegChangedAfterLastSave != value)
                {
                    m_projectRegChangedAfterLastSave = value;
                }
            }
        }

        private bool m_projectSeqChangedAfterLastSave;
        /// <summary>
        /// Raises no PropertyChanged. It is set when sequence tables change, and by SupplyRail only
        /// in ADM1266 projects. SaveProjectDataSet gives a new SeqGuid while it is true, and
        /// OpenProjectDataSet requires hex files opened together to share that SeqGuid.
        /// </summary>
        public bool ProjectSeqChangedAfterLastSave
        {
            get { return m_projectSeqChangedAfterLastSave; }
            set
            {
                if (m_projectSeqChangedAfterLastSave != value)
                {
                    m_projectSeqChangedAfterLastSave = value;
                }
            }
        }

        private bool m_projectChangedAfterLastProgram;
        /// <summary>
        /// True when the project holds edits the connected devices do not have yet. Set by the
        /// change handlers; cleared when a project is created or opened, after recovery from
        /// hardware, and after ProgramDevices succeeds.
        /// </summary>
        public bool ProjectChangedAfterLastProgram
        {
            get { return m_projectChangedAfterLastProgram; }
            set
            {
                if (m_projectChangedAfterLastProgram != value)
                {
                    m_projectChangedAfterLastProgram = value;
                    PropertyChanged(this, new PropertyChangedEventArgs(ProjectChangedAfterLastProgramPropertyName));
                }
            }
        }

        private bool m_isBulkUpdating = false;
        /// <summary>
        /// Only RaiseBeginBulkUpdate and RaiseEndBulkUpdate change it. Being a plain bool, one end
        /// call clears it however many begin calls came before.
        /// </summary>
        public bool IsBulkUpdating { get { return m_isBulkUpdating; } }

        private ObservableDataTable m_rails;
        /// <summary>
        /// Rails and the five views below are rebuilt by UpdateBindingData each time a project
        /// opens. Every setter raises PropertyChanged, so bound controls switch to the new table.
        /// </summary>
        public ObservableDataTable Rails
        {
            get
            {
                return m_rails;
            }
            set
            {
                m_rails = value;
                PropertyChanged(this, ClassStatic.CreatePropertyChangedEventArgs<ObservableDataTable>(() => Rails, true));
            }
        }

        private ObservableDataTable m_signals;
        public ObservableDataTable Signals 
        {
            get
            {
                return m_signals; 
            }
            set
            {
                m_signals = value;
                PropertyChanged(this, ClassStatic.CreatePropertyChangedEventArgs<ObservableDataTable>(() => Signals, true));
            }
        }

        private ObservableDataTable m_monitorPads;
        public ObservableDataTable MonitorPads
        {
            get
            {
                return m_monitorPads; 
            }
            set
            {
                m_monitorPads = value;
                PropertyChanged(this, ClassStatic.CreatePropertyChangedEventArgs<ObservableDataTable>(() => MonitorPads, true));
            }
        }

        private ObservableDataTable m_pdoPads;
        public ObservableDataTable PdoPads
        {
            get
            {
                return m_pdoPads; 
            }
            set
            {
                m_pdoPads = value;
                PropertyChanged(this, ClassStatic.CreatePropertyChangedEventArgs<ObservableDataTable>(() => PdoPads, true));
            }
        }

        private ObservableDataTable m_timers;
        public ObservableDataTable Timers
        {
            get
            {
                return m_timers; 
            }
            set
            {
                m_timers = value;
                PropertyChanged(this, ClassStatic.CreatePropertyChangedEventArgs<ObservableDataTable>(() => Timers, true));
            }
        }

        private ObservableDataTable m_varPads;
        public ObservableDataTable VarPads
        {
            get
            {
                return m_varPads; 
            }
            set
            {
                m_varPads = value;
                PropertyChanged(this, ClassStatic.CreatePropertyChangedEventArgs<ObservableDataTable>(() => VarPads, true));
            }
        }

        #endregion

        /// <summary>
        /// Created in the constructor with a 500 ms interval. Enabled is the on/off switch for
        /// continuous pad-status reading, tested by ReadPadStatusContinously, StopPadStatusUpdate
        /// and the close and offline handlers.
        /// </summary>
        private System.Windows.Forms.Timer m_statusUpdateTimer;

        /// <summary>
        /// Prepares everything that does not need a project: settings, device definitions, cached
        /// property names, the status timer and the open and close handlers. Any exception that
        /// escapes shows a message and ends the process with exit code -1, so later code may assume
        /// these members are set.
        /// </summary>
        public ClassDataBaseWrapper()
        {
            try
            {
                #region Create AppSettings DataSet
                DsAppSettings = new DataSetAppSettings();
                string appSettingPath = ClassStatic.APP_DATA_PATH + "\\Settings\\" + ClassStatic.APP_SETTING_FILE;
                // A missing or unreadable settings file is tolerated. The empty case gets a
                // default row just below, so AppSettings always has at least one row afterwards.
                try
                {
                    if (File.Exists(appSettingPath)) 
                    { 
                        DsAppSettings.ReadXml(appSettingPath); 
                    }
                }
                catch { }
                // LastOpenedTime is stored as "short date, short time" text in the current
                // culture, the same format used for the project dates.
                if (DsAppSettings.AppSettings.Rows.Count == 0)
                {
                    DataSetAppSettings.AppSettingsRow appSettingsRow = DsAppSettings.AppSettings.NewAppSettingsRow();
                    appSettingsRow.LastOpenedTime = DateTime.Now.ToShortDateString() + ", " + DateTime.Now.ToShortTimeString();
                    appSettingsRow.LastProjectFolder = ClassStatic.APP_DATA_PATH + "\\Project";

                    DsAppSettings.AppSettings.AddAppSettingsRow(appSettingsRow);
                    Directory.CreateDirectory(appSettingsRow.LastProjectFolder);
                }
                else
                {
                    DataSetAppSettings.AppSettingsRow row = DsAppSettings.AppSettings.Rows[0] as DataSetAppSettings.AppSettingsRow;
                    row.LastOpenedTime = DateTime.Now.ToShortDateString() + ", " + DateTime.Now.ToShortTimeString();
                    // A remembered project folder that no longer exists is replaced by the default
                    // folder, which is then created. File dialogs therefore never start in a
                    // missing directory.
                    if (!Directory.Exists(row.LastProjectFolder))
                    {
                        row.LastProjectFolder = ClassStatic.APP_DATA_PATH + "\\Project";
                        Directory.CreateDirectory(row.LastProjectFolder);
                    }
                }

                bool needSetScanAddresses = false;
                // First() cannot fail here, because the block above adds a row whenever the table
                // was empty.
                DataSetAppSettings.AppSettingsRow firstRow = DsAppSettings.AppSettings.First();

                if (firstRow.IsScanAddressesNull())
                {
                    needSetScanAddresses = true;
                }
                else
                {
                    // GetScanAddresses throws when the stored value is in an older format. That
                    // case, like a null value, is reset to the full ADM126x address range.
                    try
                    {
                        firstRow.GetScanAddresses();
                    }
                    catch // column content is old version
                    {
                        needSetScanAddresses = true;
                    }
                }
                if (needSetScanAddresses)
                {
                    firstRow.SetScanAddresses(ClassAdmChip.Adm126xAddressRange.Select(b => (int)b));
                }

                #endregion

                #region Create PMBusSpecDataSet
                //-------------------> Initialize DataSetPMBusSpec


                foreach (string ddd in GetType().Assembly.GetManifestResourceNames())
                {

                    // Every embedded resource whose name ends in "xml" is read as a DES-encrypted
                    // device definition. It is decrypted while being read into a new DataSetDev,
                    // which may then be appended to DsDevList.
                    if (ddd.EndsWith("xml"))
                    {
                        Stream xmlFile = GetType().Module.Assembly.GetManifestResourceStream(ddd);
                        string PMBusSpecKey = "CHANGEME";   //Key must be same as encrypt key
                        // Decryption only works with the same key and IV bytes used when the
                        // resources were encrypted; here both are taken from one string.
                        ICryptoTransform desdecrypt = new DESCryptoServiceProvider { Key = Encoding.ASCII.GetBytes(PMBusSpecKey), IV = Encoding.ASCII.GetBytes(PMBusSpecKey) }.CreateDecryptor();
                        CryptoStream cs = new CryptoStream(xmlFile, desdecrypt, CryptoStreamMode.Read);
                        DataSetDev PMBusSpecDataSet = new DataSetDev();
                        PMBusSpecDataSet.ReadXml(cs);
                        // Each clause lets a definition through unless it is that model and its
                        // support flag is off. For a definition named ADM1266 with SUPPORT_ADM1266
                        // false, the second clause is false and the definition is dropped.
                        // Definitions of other models always pass.
                        if ((PMBusSpecDataSet.Properties.First().Name != DeviceType.ADM1260.ToString() || ClassStatic.SUPPORT_ADM1260) &&
                            (PMBusSpecDataSet.Properties.First().Name != DeviceType.ADM1266.ToString() || ClassStatic.SUPPORT_ADM1266))
                        {
                            DsDevList.Add(PMBusSpecDataSet);
                        }
                    }
                }

                #endregion

                // Resolved here, before any code path that raises PropertyChanged with these names
                // can run.
                DsPrjPropertyName = ClassStatic.GetPropertyPath<DataSetPrj>(() => DsPrj, false);
                IsDebuggingOnHardwarePropertyName = ClassStatic.GetPropertyPath<bool>(() => IsDebuggingOnHardware, false);
                ProjectChangedAfterLastSavePropertyName = ClassStatic.GetPropertyPath<bool>(() => ProjectChangedAfterLastSave, false);
                ProjectChangedAfterLastProgramPropertyName = ClassStatic.GetPropertyPath<bool>(() => ProjectChangedAfterLastProgram, false);
                IsUpdatingStatusPropertyName = ClassStatic.GetPropertyPath<bool>(() => IsUpdatingStatus, false);

                // A failed read stops continuous updating before rethrowing, so a lost connection
                // is not polled again on every tick.
                Action readPadsStatus = () =>
                {
                    try
                    {
                        ReadPadStatus();
                    }
                    catch
                    {
                        StopPadStatusUpdate();
                        throw;
                    }
                };
                m_statusUpdateTimer = new Timer();
                m_statusUpdateTimer.Interval = 500;
                // Each tick queues the single readPadsStatus delegate on the idle queue, and only
                // if it is not already waiting there. Because the same instance is queued each
                // time, reads slower than 500 ms do not pile up.
                m_statusUpdateTimer.Tick += (s, e) =>
                {
                    ClassStatic.EnqueueIfNotContained(ClassStatic.IdleActionQueue, readPadsStatus);
                };

                // Leaving online mode stops continuous status reading, since the reads need the
                // hardware.
                ClassDongle.OnlineModeChanging += (bool isOnline) =>
                {
                    if (!isOnline)
                    {
                        if (m_statusUpdateTimer.Enabled) { StopPadStatusUpdate(); }
                    }
                };

                // Subscribed in the constructor, so it runs before handlers attached after
                // construction. It rebuilds the filtered views for the new DsPrj, hooks the
                // sequence-related tables and the Device table, and reports a family change.
                projectOpened += () =>
                {
                    UpdateBindingData();
                    DsPrj.SupplyRail.RowChanged += SequenceRelated_RowChanged; DsPrj.SupplyRail.RowDeleted += SequenceRelated_RowChanged;
                    DsPrj.Adm1266Rule.RowChanged += SequenceRelated_RowChanged; DsPrj.Adm1266Rule.RowDeleted += SequenceRelated_RowChanged;
                    DsPrj.Adm1266Step.RowChanged += SequenceRelated_RowChanged; DsPrj.Adm1266Step.RowDeleted += SequenceRelated_RowChanged;
                    DsPrj.Adm1266Action.RowChanged += SequenceRelated_RowChanged; DsPrj.Adm1266Action.RowDeleted += SequenceRelated_RowChanged;
                    DsPrj.Device.DeviceRowChanged += Device_DeviceRowChanged; DsPrj.Device.DeviceRowDeleted += Device_DeviceRowChanged;
                    RaiseProjectTypeChanged();
                };
                // Unhooks the same tables from the project being closed. CloseProject raises
                // projectClosing while DsPrj still refers to that project, which these lines need.
                // Polling is stopped first so no read runs on a closing project.
                projectClosing += () =>
                {
                    if (m_statusUpdateTimer.Enabled) { StopPadStatusUpdate(); }
                    DsPrj.SupplyRail.RowChanged -= SequenceRelated_RowChanged; DsPrj.SupplyRail.RowDeleted -= SequenceRelated_RowChanged;
                    DsPrj.Adm1266Rule.RowChanged -= SequenceRelated_RowChanged; DsPrj.Adm1266Rule.RowDeleted -= SequenceRelated_RowChanged;
                    DsPrj.Adm1266Step.RowChanged -= SequenceRelated_RowChanged; DsPrj.Adm1266Step.RowDeleted -= SequenceRelated_RowChanged;
                    DsPrj.Adm1266Action.RowChanged -= SequenceRelated_RowChanged; DsPrj.Adm1266Action.RowDeleted -= SequenceRelated_RowChanged;
                    DsPrj.Device.DeviceRowChanged -= Device_DeviceRowChanged; DsPrj.Device.DeviceRowDeleted -= Device_DeviceRowChanged;
                };
                // By the time projectClosed is raised DsPrj is null, so FirstDevType is Unknown
                // and the previous chip type is reported as changed.
                projectClosed += () => { RaiseProjectTypeChanged(); };
            }
            catch (Exception ex)
            {
                // A failure anywhere in construction is fatal for the application.
                AppMessage.Raise(AppMessageType.InstantError, ex.Message);
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Replaces the open project with a new one. Offline it stays empty; online, a device row
        /// is added for each selected supported chip, and recoverProject reads registers, black
        /// box, user data and, for ADM1266, the full project back from the chips. With
        /// recoverProject and restartSequence both set, the ADM1266 flash is first searched for
        /// stored projects and the user picks one, whose chips and memory bank are then used.
        /// generateDebugData is passed on to the recovery routines.
        /// </summary>
        public void CreateProject(bool recoverProject, bool generateDebugData, bool restartSequence = false)
        {
            // Device types are read before the current project is touched. A selection that mixes
            // ADM1260 and ADM1266 compatible chips therefore throws while the old project is still
            // open.
            List<ClassI2cDevice> detectedAdmDevs = ClassDongle.GetSelectedAdmDevices().ToList();
            DeviceType[] selectedDeviceTypes = detectedAdmDevs.Select(d => d.GetAdmChipInfoFromHw(false).DeviceType).ToArray();
            if (selectedDeviceTypes.Any(t => ClassAdmChip.isAdm1260Compatible(t)))
            {
                if (selectedDeviceTypes.Any(t => ClassAdmChip.isAdm1266Compatible(t)))
                {
                    throw new Exception(Properties.Resources.NewProjectWithMixedDevicesInOnlineMode);
                }
            }
            if (ClassDongle.IsOnlineMode)
            {
                // IsDeviceCompatibleWithGui has already shown the reason, so an unsupported chip
                // just ends the call here.
                if (!IsDeviceCompatibleWithGui(detectedAdmDevs.ToArray())) { return; }
                // Both flags must be set. This branch chooses which stored ADM1266 project to
                // bring back, and the later recovery reads it from the bank selected at the end of
                // the branch.
                if (recoverProject & restartSequence)
                {
                    int primaryGuidCount = 0;
                    List<Guid> projectGuids = new List<Guid>();
                    List<string> projectNames = new List<string>();
                    List<ClassI2cDevice[]> projectDevsList = new List<ClassI2cDevice[]>();
                    // true selects the main memory bank. Its projects are listed first, and
                    // primaryGuidCount remembers how many list entries came from it.
                    ClassAdmChip.Switch1266ProjectMemory(detectedAdmDevs, true);
                    List<Guid> primaryGuids;
                    List<string> primaryProjectNames;
                    List<ClassI2cDevice[]> primaryProjectDevs;
                    List<ClassI2cDevice> errorDevs;
                    Get1266ProjectListFromHardware(detectedAdmDevs, out primaryGuids, out primaryProjectNames, out primaryProjectDevs, out errorDevs);
                    projectGuids.AddRange(primaryGuids);
                    primaryGuidCount = primaryGuids.Count;
                    // The bank suffix is shown only when A/B memory support is on; without it,
                    // only the main bank is read.
                    projectNames.AddRange(primaryProjectNames.Select(n => n + (ClassStatic.ENABLE_ADM1266_AB_MEMORY ? " [MAIN]" : string.Empty)));
                    projectDevsList.AddRange(primaryProjectDevs);
                    StringBuilder errMsg = new StringBuilder();
                    // Addresses print as two hex digits, so a chip at address 65 appears as 0x41.
                    if (errorDevs.Any())
                    {
                        string errDevAddrs = string.Join(", ", errorDevs.Select(d => string.Format("0x{0:X2}", d.address)).ToArray()) + (ClassStatic.ENABLE_ADM1266_AB_MEMORY ? " from [MAIN]" : string.Empty);
                        errDevAddrs = string.Format(Properties.Resources.ErrMsgInvalidSystemConfigFrom, errDevAddrs);
                        errMsg.AppendLine(errDevAddrs);
                    }
                    if (ClassStatic.ENABLE_ADM1266_AB_MEMORY)
                    {
                        // The same out variables are reused for the backup bank. The main-bank
                        // results have already been copied into the combined lists above.
                        ClassAdmChip.Switch1266ProjectMemory(detectedAdmDevs, false);
                        List<ClassI2cDevice> secondaryErrorDevs;
                        Get1266ProjectListFromHardware(detectedAdmDevs, out primaryGuids, out primaryProjectNames, out primaryProjectDevs, out secondaryErrorDevs);
                        projectGuids.AddRange(primaryGuids);
                        projectNames.AddRange(primaryProjectNames.Select(n => n + " [BACKUP]"));
                        projectDevsList.AddRange(primaryProjectDevs);
                        if (secondaryErrorDevs.Any())
                        {
                            // Backup errors are reported unless every chip failed in the backup
                            // bank while at least one succeeded in the main bank. For three chips:
                            // 1 main failure and 2 backup failures reports both lines; 1 main and
                            // 3 backup failures reports only the main line; 3 main failures always
                            // reports the backup failures.
                            if ((errorDevs.Count != detectedAdmDevs.Count && secondaryErrorDevs.Count != detectedAdmDevs.Count) || (errorDevs.Count == detectedAdmDevs.Count))
                            {
                                string errDevAddrs = string.Join(", ", secondaryErrorDevs.Select(d => string.Format("0x{0:X2}", d.address)).ToArray()) + " from [BACKUP]";
                                errDevAddrs = string.Format(Properties.Resources.ErrMsgInvalidSystemConfigFrom, errDevAddrs);
                                errMsg.AppendLine(errDevAddrs);
                            }
                        }
                        else
                        {
                            // When every chip failed in the main bank but the backup bank read
                            // without errors, the message tells the user that the projects offered
                            // come from the backup bank.
                            if (errorDevs.Count == detectedAdmDevs.Count)
                            {
                                errMsg.AppendLine("Valid project(s) found in selected device(s) from [BACKUP].");
                            }
                        }
                    }
                    // Errors alone do not stop the call while at least one project was found; they
                    // are shown and the user goes on with the valid ones. With no project at all,
                    // the collected errors become the exception text.
                    if (projectGuids.Any())
                    {
                        if (errMsg.Length > 0)
                        {
                            AppMessage.Raise(AppMessageType.InstantError, errMsg.ToString());
                        }
                    }
                    else
                    {
                        throw new Exception("No valid project found.\r\n" + errMsg.ToString());
                    }
                    int projectIdx = 0;
                    // The selection dialog appears only for two or more projects. Cancelling
                    // returns before CloseProject, so the current project stays open.
                    if (projectGuids.Count > 1)
                    {
                        FormAdm1266ProjectSelection projSelForm = new FormAdm1266ProjectSelection();
                        string[] projStrings = new string[projectGuids.Count];
                        for (int i = 0; i < projectGuids.Count; i++)
                        {
                            // A null slot is a device position the project expects but no selected
                            // chip reported; it is shown as "0x[]". A two-chip project with one
                            // chip found lists as, for example, "Board [MAIN] (0x40, 0x[])".
                            string[] devAddresses = projectDevsList[i].Select(d => d == null ? "0x[]" : ("0x" + d.address.ToString("X"))).ToArray();
                            string projectString = projectNames[i] + " (" + string.Join(", ", devAddresses) + ")";
                            projStrings[i] = projectString;
                        }
                        projSelForm.SetProjects(projStrings);
                        if (projSelForm.ShowDialog(ClassStatic.MainWindow) != DialogResult.OK) { return; } //User cancel opening project
                        projectIdx = projSelForm.SelectedIndex;
                    }
                    // From here on only the chips of the chosen project are used, in their stored
                    // position order, with missing ones dropped.
                    detectedAdmDevs = projectDevsList[projectIdx].Where(r => r != null).ToList();
                    ClassAdmChip.StopAndReset1266Devices(detectedAdmDevs);
                    // Main-bank entries come first in the list, so an index below primaryGuidCount
                    // means the main bank. With 2 main projects and 1 backup project, index 2
                    // selects the backup bank.
                    ClassAdmChip.Switch1266ProjectMemory(detectedAdmDevs, (projectIdx < primaryGuidCount));
                    ClassAdmChip.Restore1266UserAll(detectedAdmDevs);
                }
            }

            // A Cancel from the save prompt aborts before any new dataset is built.
            if (!CloseProject(false)) { return; }
            projectOpening.Invoke();
            
            // The empty dataset is opened before any device is added. The projectOpened hooks and
            // the change handlers from CreateProjectDataSet therefore already see each AddDevice.
            CreateProjectDataSet();
            projectOpened.Invoke();

            string projectPath = null;
            // Offline, the project keeps only its default rows.
            if (ClassDongle.IsOnlineMode)
            {
                try
                {
                    // The window is disabled for the whole hardware sequence. The finally block
                    // restores it and hides the progress bar even when a step throws.
                    ClassStatic.MainWindow.Enabled = false;

                    int progressVar = 0;
                    // The bar runs to 10, and progressVar is bumped once per stage. Stages that
                    // are skipped leave the bar short of the end before it is hidden.
                    ClassStatic.InitProgress(progressVar++, 10, Properties.Resources.StatusCreatingOnlineProject);
                    ClassStatic.SetProgressText(Properties.Resources.StatusAddingDevice);
                    ClassStatic.SetProgressValue(progressVar++);

                    for (int i = 0; i < detectedAdmDevs.Count(); i++)
                    {
                        ClassI2cDevice i2cDev = detectedAdmDevs.ElementAt(i);

                        ClassAdmChipInfo admInfo = i2cDev.GetAdmChipInfoFromHw(false);
                        // Chips of unknown type or in boot mode get no device row. A chip whose
                        // type has no loaded definition is skipped as well.
                        if (admInfo.DeviceType == DeviceType.Unknown || admInfo.IsInBootMode()) { continue; }   //Skip unknown device
                        DataSetDev dsDev = DsDevList.FirstOrDefault(r => r.DeviceType == admInfo.DeviceType);
                        if (dsDev != null)
                        {
                            AddDevice(dsDev, (byte)i2cDev.address);
                        }
                    }

                    //ADM1260 only, ask if to load existing project from device
                    if (ClassAdmChip.isAdm1260Compatible(FirstDevType))
                    {
                        // For ADM1260 projects the user decides: answering No to keeping default
                        // settings turns on the same read-back as recoverProject.
                        if (AppMessage.Raise(AppMessageType.InstantYesNo, Properties.Resources.MsgDefaultSettingOrReadback) == AppMessageResult.No)
                        {
                            recoverProject = true;
                        }
                    }

                    // Read-back order: register RAM, black box and user EEPROM for every device,
                    // then the ADM1260 configuration version or the ADM1266 project content.
                    if (recoverProject)
                    {
                        //Get Registers
                        ClassStatic.SetProgressText(Properties.Resources.StatusReadingRegister);
                        ClassStatic.SetProgressValue(progressVar++);
                        foreach (DataSetPrj.DeviceRow deviceRow in m_dsPrj.Device)
                        {
                            ClassAdmChip.ReadRegRam(deviceRow);
                        }

                        //Get Blackbox
                        ClassStatic.SetProgressText(Properties.Resources.StatusReadingBlackBox);
                        ClassStatic.SetProgressValue(progressVar++);
                        foreach (DataSetPrj.DeviceRow deviceRow in m_dsPrj.Device)
                        {
                            ClassAdmChip.ReadBlackBox(deviceRow);
                        }

                        //Get UserData
                        ClassStatic.SetProgressText(Properties.Resources.StatusReadingUserData);
                        ClassStatic.SetProgressValue(progressVar++);
                        foreach (DataSetPrj.DeviceRow deviceRow in m_dsPrj.Device)
                        {
                            ClassAdmChip.ReadUserDataEeprom(deviceRow);
                        }

                        //Get FwCheckSum
                        if (ClassAdmChip.isAdm1260Compatible(FirstDevType))
                        {
                            foreach (DataSetPrj.DeviceRow deviceRow in m_dsPrj.Device)
                            {
                                ClassAdmChip.Read1260ConfigurationVersion(deviceRow);
                            }
                        }

                        //Get Project
                        if (ClassAdmChip.isAdm1266Compatible(FirstDevType))
                        {
                            // Each ADM1266 stage wraps its failure in a stage-specific message
                            // with the original as inner exception, so the user sees which part of
                            // the recovery failed.
                            ClassStatic.SetProgressText(Properties.Resources.StatusRecoveringProjectAndSequence);
                            ClassStatic.SetProgressValue(progressVar++);
                            try
                            {
                                byte[] sysConfig;
                                DataSetPrj.DeviceRow[] devices;
                                // Besides the raw system configuration, this yields the device
                                // rows it covers and the project file path stored on the chip,
                                // which may be null.
                                ClassAdmChip.Read1266SysConfigFromFlash(out sysConfig, out devices, out projectPath);
                                // Deserialize1266SystemConfig returns the sequence names that
                                // RecoverAdm1266Sequence needs, together with each device's raw
                                // sequence bytes.
                                string[] seqNames = ClassCompiler.Deserialize1266SystemConfig(sysConfig, devices, generateDebugData);
                                Dictionary<DataSetPrj.DeviceRow, byte[]> devices1266Seqs = new Dictionary<DataSetPrj.DeviceRow, byte[]>();
                                // The sequence image is read per device by I2C address and stored
                                // under its device row.
                                foreach (var device in m_dsPrj.Device)
                                {
                                    byte[] seq1266;
                                    ClassAdmChip.Read1266SequenceFromFlash((byte)device.I2C_ADDRESS, out seq1266);
                                    devices1266Seqs.Add(device, seq1266);
                                }
                                ClassCompiler.RecoverAdm1266Sequence(devices1266Seqs, seqNames, generateDebugData);

                            }
                            catch (Exception ex)
                            {
                                throw new Exception(Properties.Resources.ErrMsgFailedToRecoverProjectSettingAndSequence, ex);
                            }

                            //Logic
                            ClassStatic.SetProgressText(Properties.Resources.StatusRecoveringLogic);
                            ClassStatic.SetProgressValue(progressVar++);
                            // Logic and fan recovery run only when those features are enabled. The
                            // MFR and resistor stages always run.
                            if (ClassStatic.ENABLE_ADM1266_LOGIC)
                            {
                                try
                                {
                                    foreach (var devRow in DsPrj.Device)
                                    {
                                        byte[] seqLogic;
                                        ClassAdmChip.Read1266LogicFromFlash((byte)devRow.I2C_ADDRESS, out seqLogic);
                                        ClassCompiler.RecoverAdm1266Logic(devRow, seqLogic);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(Properties.Resources.ErrMsgFailedToRecoverLogic, ex);
                                }
                            }

                            //Fan
                            ClassStatic.SetProgressText(Properties.Resources.StatusRecoveringFan);
                            ClassStatic.SetProgressValue(progressVar++);
                            if (ClassStatic.ENABLE_ADM1266_FAN)
                            {
                                try
                                {
                                    Dictionary<DataSetPrj.DeviceRow, List<byte[]>> devsFanLuts; 
                                    ClassAdmChip.Read1266FanSettingFromFlash(m_dsPrj.Device.ToArray(), out devsFanLuts);
                                    ClassCompiler.Recover1266FanSettings(devsFanLuts); //Will throw exception if failed
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(Properties.Resources.ErrMsgFailedToRecoverFanSetting, ex);
                                }
                            }
                            //MFRS
                            ClassStatic.SetProgressText(Properties.Resources.StatusRecoveringMfr);
                            ClassStatic.SetProgressValue(progressVar++);
                            try
                            {
                                ClassAdmChip.Read1266ManufactureInfoFromFlash(m_dsPrj.Device.ToArray());
                            }
                            catch (Exception ex)
                            {
                                throw new Exception(Properties.Resources.ErrMsgFailedToRecoverMfr, ex);
                            }
                            //Resistor
                            ClassStatic.SetProgressText(Properties.Resources.StatusRecoveringResistor);
                            ClassStatic.SetProgressValue(progressVar++);
                            try
                            {
                                ClassAdmChip.Read1266ResistorValuesFromFlash(m_dsPrj);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception(Properties.Resources.ErrMsgFailedToRecoverResistor, ex);
                            }
                            //Dac Code
                            foreach (var devRow in DsPrj.Device)
                            {
                                // Every pad that is a device DAC pad gets a new Adm1266DacCode
                                // row, whose code is read from the chip before the row is added.
                                foreach (var padRow in devRow.GetPadRows())
                                {
                                    if (padRow.IsDeviceDacPad)
                                    {
                                        DataSetPrj.Adm1266DacCodeRow dacCodeRow = DsPrj.Adm1266DacCode.NewAdm1266DacCodeRow();
                                        dacCodeRow.PadRow = padRow;
                                        ClassAdmChip.Read1266DacCode(dacCodeRow);
                                        // IsLoadingValueFromHw is true only while the row is added
                                        // to the table, and is cleared right after.
                                        dacCodeRow.IsLoadingValueFromHw = true;
                                        DsPrj.Adm1266DacCode.AddAdm1266DacCodeRow(dacCodeRow);
                                        dacCodeRow.IsLoadingValueFromHw = false;
                                    }
                                }
                            }

                            // restartSequence restarts the recovered sequence on the chips once
                            // every table is filled.
                            if (restartSequence)
                            {
                                ClassAdmChip.RestartSequence(DsPrj, false, true);
                            }

                            // Everything in the project now came from the chips, so nothing is
                            // pending programming.
                            ProjectChangedAfterLastProgram = false;

                            // When the chip stored a project file path, the project row points at
                            // that file and recovered listeners are notified. The project is then
                            // compiled without hex output to refresh the ADM1266 serial-trace
                            // data.
                            if (projectPath != null)
                            {
                                var row = ClassStatic.DbWrapper.DsPrj.Project.FirstOrDefault();
                                try
                                {
                                    string oldProjectName = Path.GetFileName(projectPath);
                                    row.ProjectFile = projectPath;
                                }
                                catch { }

                                projectRecovered();

                                //Update ser trace compiled information
                                List<byte[,]> devs1266SerTrace;
                                ClassCompiler.CompileProject(out devs1266SerTrace, GenerateHexFiles.NotGenerate, false, true);
                            }
                        }
                    }

                    ClassStatic.SetProgressValue(progressVar++);
                }
                finally
                {
                    // Runs for every outcome of the online path.
                    ClassStatic.MainWindow.Enabled = true;
                    ClassStatic.HideProgress(true);
                }
            }

        }
        /// <summary>
        /// Reads the common system configuration from each ADM1266-family chip and groups the chips
        /// by the project GUID stored there. The four out lists run in parallel: entry n gives a
        /// project's GUID, its name, and an array of chips indexed by their position in that
        /// project. Chips whose read or decode throws go to errorDevices. ADM1260-family chips are
        /// skipped without an entry in any list.
        /// </summary>
        private void Get1266ProjectListFromHardware(List<ClassI2cDevice> selectedDevices, 
            out List<Guid> guids, out List<string> projectNames, out List<ClassI2cDevice[]> projectDevices, out List<ClassI2cDevice> errorDevices)
        {
            guids = new List<Guid>();
            projectNames = new List<string>();
            projectDevices = new List<ClassI2cDevice[]>();
            errorDevices = new List<ClassI2cDevice>();
            foreach (ClassI2cDevice detectedAdmDev in selectedDevices)
            {
                if (!ClassAdmChip.isAdm1260Compatible(detectedAdmDev.GetAdmChipInfoFromHw(false).DeviceType))
                {
                    try
                    {
                        byte[] systemConfig;
                        ClassAdmChip.Read1266SysCommonConfigFromFlash(detectedAdmDev, out systemConfig);
                        // Byte 2 packs the chip's position in its project in the low nibble and
                        // the chip count minus one in the high nibble. 0x21 gives position 1 of 3
                        // chips.
                        byte deviceAddrIdx = (byte)(systemConfig[2] & 0x0F);
                        byte totalDevices = (byte)((systemConfig[2] >> 4) + 1);
                        // Bytes 3 to 18 hold the 16-byte project GUID that the grouping below
                        // uses.
                        byte[] projectGuidBytes = systemConfig.TakeRange<byte>(3, 16).ToArray();
                        byte[] regGuidBytes = systemConfig.TakeRange(20, 4).ToArray();
                        byte[] seqGuidBytes = systemConfig.TakeRange(24, 4).ToArray();
                        // Byte 28 is the name length, and the UTF-8 name follows from byte 29. A
                        // name that cannot be decoded is logged and left empty rather than failing
                        // the chip.
                        byte seqNameBytesLgth = systemConfig[28];
                        string seqName = string.Empty;
                        try
                        {
                            seqName = Encoding.UTF8.GetString(systemConfig, 29, seqNameBytesLgth);
                        }
                        catch (Exception ex) { Log.Exception(ex); }
                        // The first chip of a project creates its entry and sizes the array from
                        // its own chip count; later chips with the same GUID fill their slot. Two
                        // chips reporting positions 0 and 1 of 2 give one entry holding both.
                        Guid seqGuid = new Guid(projectGuidBytes);
                        int guidIdx = guids.IndexOf(seqGuid);
                        if (guidIdx == -1)
                        {
                            guids.Add(seqGuid);
                            projectNames.Add(seqName);
                            projectDevices.Add(new ClassI2cDevice[totalDevices]);
                            guidIdx = guids.Count - 1;
                        }

                        // A position outside the array throws. The chip is then listed as an
                        // error, and an entry created for it alone stays empty.
                        projectDevices[guidIdx][deviceAddrIdx] = detectedAdmDev;
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex);
                        errorDevices.Add(detectedAdmDev);
                    }
                }
            }

            //Remove empty projects
            List<int> indexToBeRemoved = new List<int>();
            // Entries with no chip at all, such as one created just before that throw, are
            // dropped.
            for (int i = 0; i < guids.Count; i++)
            {
                if (projectDevices[i].FirstOrDefault(r => r != null) == null)
                {
                    indexToBeRemoved.Add(i);
                }
            }

            if (indexToBeRemoved.Any())
            {
                // Removing from the highest index down keeps the lower indexes valid. For indexes
                // 0 and 2, entry 2 goes first, then entry 0.
                foreach (int idx in indexToBeRemoved.OrderByDescending(i => i))
                {
                    guids.RemoveAt(idx);
                    projectNames.RemoveAt(idx);
                    projectDevices.RemoveAt(idx);
                }
            }
        }

        /// <summary>
        /// Opens a project from fileName, or from a file dialog when it is null or empty. forceOpen
        /// upgrades an older schema without asking. When online, the project must then match the
        /// connected chips or it is closed again.
        /// </summary>
        public void OpenProject(string fileName = null, bool forceOpen = false)
        {
            // The current project is closed before the dialog, so cancelling the dialog leaves no
            // project open.
            if (!CloseProject(false)) { return; }

            List<string> fileNames = new List<string>();
            if (!string.IsNullOrEmpty(fileName))
            {
                fileNames.Add(fileName);
            }
            else
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Multiselect = true;
                ofd.Filter = "Project File |*.ssp|Hex File(s) |*.hex";
                ofd.InitialDirectory = this.DsAppSettings.AppSettings.Count > 0 ? this.DsAppSettings.AppSettings.First().LastProjectFolder : ofd.InitialDirectory;
                if (ofd.ShowDialog() != DialogResult.OK) { return; }

                //Multiple Selecting is allowed for hex files only
                if (ofd.FilterIndex == 1)
                {
                    // FilterIndex is 1-based. Filter 1 is .ssp, where only the first selected file
                    // is taken; the hex filter takes every selected file.
                    fileNames.Add(ofd.FileName);
                }
                else
                {
                    foreach (var name in ofd.FileNames)
                    {
                        fileNames.Add(name);
                    }
                }
            }

            try
            {
                // fileName now receives the file actually used, which for several hex files is the
                // one saved last.
                if (OpenProjectDataSet(fileNames, out fileName, forceOpen))
                {
                    if (ClassDongle.IsOnlineMode)
                    {
                        // If the project cannot be matched to the connected chips, it is closed
                        // without a save prompt.
                        if (!TryBringProjectOnline(true))
                        {
                            CloseProject(true);
                            return;
                        }
                    }
                    // projectOpened is raised only after the dataset is in place and, when online,
                    // matched to the hardware.
                    ClassStatic.InvokeWithProgress(projectOpened, Properties.Resources.StatusOpeningProject);

                    //Update compiled serial trace
                    if (ClassAdmChip.isAdm1266Compatible(FirstDevType))
                    {
                        List<byte[,]> devs1266SerTrace;
                        // The compile writes no hex files; it only refreshes the serial-trace data
                        // of ADM1266 projects.
                        ClassCompiler.CompileProject(out devs1266SerTrace, GenerateHexFiles.NotGenerate, false, true);
                    }
                }
            }
            catch
            {
                // On any failure the half-opened project is closed without asking to save, and the
                // original exception is passed on.
                CloseProject(true);
                throw;
            }
        }

        /// <summary>
        /// Returns true when work may continue with the project, either matched to the hardware or
        /// switched offline, and false to abort. For ADM1260 projects it compiles the project,
        /// compares the result with the chips' EEPROM and register RAM, and offers to program or
        /// write the differences.
        /// </summary>
        public bool TryBringProjectOnline(bool isOpeningProject = true)
        {
            bool isProgressVisible = false;
            try
            {
                // Without a project there is nothing to compare.
                if (DsPrj == null) { return true; }
                if (!IsDeviceCompatibleWithGui()) { return false; }
                ClassStatic.MainWindow.Enabled = false;

                //Check Device List
                if (!IsDeviceListMatched())
                {
                    // Offline, a project that does not match the chips is accepted as it is.
                    // Online while opening, the user may switch to offline mode and keep the
                    // project; otherwise the call fails.
                    if (ClassDongle.IsOnlineMode)
                    {
                        if (isOpeningProject)
                        {
                            if (AppMessageResult.Yes == AppMessage.Raise(AppMessageType.InstantYesNo, Properties.Resources.MsgProjectNotMatchedToOnlineDevice))
                            {
                                ClassDongle.IsOnlineMode = false;
                                return true;
                            }
                            return false;
                        }
                        else
                        {
                            AppMessage.Raise(AppMessageType.InstantError, Properties.Resources.ErrMsgProjectNotMatch);
                            return false;
                        }
                    }
                    return true;
                }

                //Check Device Config Compatiblity
                if (FirstDevType == DeviceType.ADM1266)  //If the first device is 1266, then assume all device in project are 1266.
                {
                    // ADM1266 projects stop here, without the compile and comparison below; the
                    // test looks only at the first device.
                    return true;    //Skip compiling, will use faster way than adm1260
                }
                List<byte[,]> devs1260SerTrace;
                // The compile yields three tables indexed by device position: register data at 0,
                // sequence data at 1 and DAC data at 2.
                if (!ClassCompiler.CompileProject(out devs1260SerTrace, GenerateHexFiles.NotGenerate, false, false)) { return false; }
                byte[,] devsReg = devs1260SerTrace[0];
                byte[,] devsSeq = devs1260SerTrace[1];
                byte[,] devsDac = devs1260SerTrace[2];

                // From here the progress bar is visible, and isProgressVisible tells the finally
                // block to hide it.
                ClassStatic.InitProgress(0, 100, Properties.Resources.StatusComparingDevicesEEPROMSettings);
                ClassStatic.SetProgressValue(20);
                isProgressVisible = true;
                //Check EEPROM configuration
                if (!IsDeviceHwConfigMatched(devsReg, devsSeq))
                {
                    // An EEPROM mismatch online offers to program every device and restart the
                    // sequence. A refusal or a failed programming returns false.
                    if (ClassDongle.IsOnlineMode)
                    {
                        if (AppMessageResult.Yes == AppMessage.Raise(AppMessageType.InstantYesNo, Properties.Resources.MsgProjectConfigNotMatchedToDevice))
                        {
                            if (ProgramDevices(devs1260SerTrace, true))  //After program, then restart
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        return false;   //User choose no, abort
                    }
                    return true;
                }

                ClassStatic.SetProgressValue(80);
                ClassStatic.SetProgressText(Properties.Resources.StatusComparingDevicesRegisterSettings);
                //Check RAM Register
                if (!IsDeviceRamRegMatched(devsReg)) 
                {
                    // A register RAM mismatch online lets the user either write the project's
                    // registers into each device's RAM and restart, or call ReadRegRam without
                    // writing. Offline, the mismatch is passed over.
                    if (ClassDongle.IsOnlineMode)
                    {
                        if (AppMessageResult.Yes == AppMessage.Raise(AppMessageType.InstantYesNo, Properties.Resources.MsgRegisterNotMatchedToDevice))
                        {
                            //Write register
                            for (int i = 0; i < ClassStatic.DbWrapper.DsPrj.Device.Count; i++)
                            {
                                // Device i of the project is paired with row i of devsReg, the
                                // same ordering the compile produced.
                                if (!ClassAdmChip.WriteRegRam(ClassStatic.DbWrapper.DsPrj.Device[i], i, devsReg)) { return false; }
                            }
                            if (!ClassAdmChip.RestartSequence(ClassStatic.DbWrapper.DsPrj, false, true)) { return false; }
                        }
                        else
                        {
                            ClassAdmChip.ReadRegRam();
                        }
                    }
                }

                ClassStatic.SetProgressValue(100);

                return true;
            }
            finally
            {
                // Runs on every return above, including the early ones before the progress bar was
                // shown.
                ClassStatic.MainWindow.Enabled = true;
                ClassStatic.HideProgress(isProgressVisible);
            }
        }

        /// <summary>
        /// Returns false only when the user cancels the save prompt and force is false. With force,
        /// the prompt is still shown for unsaved changes, but its answer cannot stop the close.
        /// </summary>
        public bool CloseProject(bool force=false)
        {
            if (DsPrj != null)
            {
                if (WarnProjectDataSetChanged() == AppMessageResult.Cancel && !force)
                {
                    return false;
                }

                // Debugging must end before the project goes away; the property notifies listeners
                // only if it was on.
                this.IsDebuggingOnHardware = false; //If project is debugging on hardware, stop it before close
                // The order matters: projectClosing handlers still use DsPrj, then DsPrj becomes
                // null, then projectClosed handlers see no project.
                this.projectClosing();

                DsPrj = null;
                ClassStatic.ProgressItem.Clear();
                this.projectClosed();
            }
            return true;
        }

        /// <summary>
        /// Raises ProjectTypeChanged with the old and the current family, then remembers the
        /// current one. Calling it again without a change does nothing.
        /// </summary>
        private void RaiseProjectTypeChanged()
        {
            if (m_oldDeviceType != FirstDevType)
            {
                this.ProjectTypeChanged(m_oldDeviceType, FirstDevType);
                m_oldDeviceType = FirstDevType;
            }
        }
        
        /// <summary>
        /// Builds six filtered views over SupplyRail and Pad, keyed by ID. A row appears in a view
        /// when its predicate returns true.
        /// </summary>
        private void UpdateBindingData()
        {
            Rails = new ObservableDataTable(DsPrj.SupplyRail, DsPrj.SupplyRail.IDColumn,
                r => !(r as DataSetPrj.SupplyRailRow).IsSignal);

            // Signals also take the rail with an empty name, which is the NONE rail created with
            // every project.
            Signals = new ObservableDataTable(DsPrj.SupplyRail, DsPrj.SupplyRail.IDColumn,
                r => ((DataSetPrj.SupplyRailRow)r).IsSignal || string.IsNullOrEmpty(((DataSetPrj.SupplyRailRow)r).NAME));

            // The NONE pad has ADC_INPUT appended to its object maps in CreateProjectDataSet, so
            // it appears among the monitor pads.
            MonitorPads = new ObservableDataTable(DsPrj.Pad, DsPrj.Pad.IDColumn, 
                r => (r as DataSetPrj.PadRow).TranslatedObjectMaps.Contains("ADC_INPUT"));

            PdoPads = new ObservableDataTable(DsPrj.Pad, DsPrj.Pad.IDColumn, 
                r => (r as DataSetPrj.PadRow).IsPdoPad || (r as DataSetPrj.PadRow).IsGpioPad);

            // Besides the pads whose object maps mark them as timer or variable, pads with an
            // empty USERNAME, such as the NONE pad, are kept in the Timers and VarPads views.
            Timers = new ObservableDataTable(DsPrj.Pad, DsPrj.Pad.IDColumn, 
                p => ((DataSetPrj.PadRow)p).TranslatedObjectMaps.Contains("NONE,TIMER") || ((DataSetPrj.PadRow)p).USERNAME == string.Empty); 
 
            VarPads = new ObservableDataTable(DsPrj.Pad, DsPrj.Pad.IDColumn,
                p => ((DataSetPrj.PadRow)p).TranslatedObjectMaps.Contains("NONE,VAR") || ((DataSetPrj.PadRow)p).USERNAME == string.Empty); 
        }

        /// <summary>
        /// Forwards changes and deletes in the sequence-related tables as
        /// SequenceRelatedRowChanged.
        /// </summary>
        private void SequenceRelated_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            SequenceRelatedRowChanged(e.Row);
        }

        /// <summary>
        /// Only two cases are passed on: the add that leaves the device table with one row, and the
        /// delete that leaves it empty. Those are the moments FirstDevType moves between Unknown
        /// and a chip type.
        /// </summary>
        private void Device_DeviceRowChanged(object sender, DataSetPrj.DeviceRowChangeEvent e)
        {
            DataSetPrj.DeviceDataTable devTable = sender as DataSetPrj.DeviceDataTable;
            if (e.Action == DataRowAction.Add && devTable.Count == 1 || 
                e.Action == DataRowAction.Delete && devTable.Count == 0)
            {
                RaiseProjectTypeChanged();
            }
        }

        #region Device Operation, Logic 
        /// <summary>
        /// Shows one error message listing unsupported chips, and returns true only when every
        /// checked chip is supported. Without an argument it checks the selected chips that also
        /// have a device row in the open project, or all selected chips when no project is open.
        /// </summary>
        private bool IsDeviceCompatibleWithGui(ClassI2cDevice[] devices = null)
        {
            if (devices == null)
            {
                devices = ClassDongle.GetSelectedAdmDevices().ToArray();
                if (DsPrj != null)
                {
                    devices = devices.Where(r => DsPrj.Device.FirstOrDefault(d => d.I2C_ADDRESS == r.address) != null).ToArray();
                }
            }

            string errMsg = null;
            foreach (var d in devices)
            {
                var admInfo = d.GetAdmChipInfoFromHw(false);
                if (!admInfo.IsSupported)
                {
                    // The general header is added once, before the first unsupported chip.
                    // Unsupported chips outside the ADM1266 family get only that header.
                    errMsg = errMsg == null ? Properties.Resources.ErrMsgDeviceNotSupportedByCurrentGui : errMsg;
                    if (ClassAdmChip.isAdm1266Compatible(admInfo.DeviceType))
                    {
                        // The required version is the chip's first two firmware revision numbers
                        // joined by a dot. Revisions 1 and 4 give "1.4", and each supported
                        // firmware entry whose version text starts with "1.4" names an application
                        // version to use.
                        string requiredFirmware = string.Format("{0}.{1}", admInfo.Adm1266FWRev[0], admInfo.Adm1266FWRev[1]);
                        string hexVersion = null;
                        foreach (var firmware in ClassStatic.SupportedAdm1266Firmware)
                        {
                            foreach (var firmwareVer in firmware.Value)
                            {
                                if (firmwareVer.StartsWith(requiredFirmware))
                                {
                                    // The break leaves only the inner loop, so each matching
                                    // application version is named once, and several are joined
                                    // with " or ".
                                    hexVersion = hexVersion == null ? firmware.Key : hexVersion + " or " + firmware.Key;
                                    break;
                                }
                            }
                        }
                        // With no matching application version, the message says whether the chip
                        // sits in boot mode or is known to none of the listed versions.
                        if (hexVersion == null)
                        {
                            if (admInfo.IsInBootMode())
                            {
                                errMsg += admInfo.ToString() + " is in boot mode. Please make sure firmware is programmed then power up again.\r\n\r\n";
                            }
                            else
                            {
                                errMsg += admInfo.ToString() + " is found but not supported by this application version. Please contact Contoso Instruments.\r\n\r\n";
                            }
                        }
                        else
                        {
                            errMsg += admInfo.ToString() + " is found but not supported by this application version. Please use v" + hexVersion + ".\r\n\r\n";
                        }
                    }
                }
            }
            if (errMsg != null)
            {
                AppMessage.Raise(AppMessageType.InstantError, errMsg);
            }
            return errMsg == null; //All supported
        }

        /// <summary>
        /// True only when the project has devices and each one has a selected chip at the same I2C
        /// address whose type name equals the row's MODEL. Extra selected chips that are not in the
        /// project do not cause a mismatch.
        /// </summary>
        private bool IsDeviceListMatched()
        {
            if (DsPrj.Device.Count == 0) { return false; }
            var detectedAdmDevs = ClassDongle.GetSelectedAdmDevices();
            foreach (var dev in DsPrj.Device)
            {
                var i2cDev = detectedAdmDevs.FirstOrDefault(r => r.address == dev.I2C_ADDRESS);
                if (i2cDev == null)
                {
                    return false;
                }
                if (i2cDev.GetAdmChipInfoFromHw(false).DeviceType.ToString() != dev.MODEL)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks, per device in table order, the register EEPROM, the user EEPROM and the sequence
        /// EEPROM, and returns false at the first mismatch. Device index i selects the matching row
        /// of devsReg and devsSeq.
        /// </summary>
        private bool IsDeviceHwConfigMatched(byte[,] devsReg, byte[,] devsSeq)
        {
            for (int i = 0; i < ClassStatic.DbWrapper.DsPrj.Device.Count; i++)
            {
                var devRow = ClassStatic.DbWrapper.DsPrj.Device[i];
                if (!ClassAdmChip.IsRegsEepromMatched(devRow, i, devsReg))
                {
                    return false;
                }
                if (!ClassAdmChip.IsUserEepromMatched(devRow))
                {
                    return false;
                }
                if (!ClassAdmChip.IsSequenceEepromMatched(devRow, i, devsSeq))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stops at the first device whose register RAM differs from its row of devsReg.
        /// </summary>
        private bool IsDeviceRamRegMatched(byte[,] devsReg)
        {
            bool isMatched = true;
            for (int i = 0; i < ClassStatic.DbWrapper.DsPrj.Device.Count; i++)
            {
                if (!ClassAdmChip.IsRegsRamMatched(ClassStatic.DbWrapper.DsPrj.Device[i], i, devsReg))
                {
                    isMatched = false;
                    break;
                }
            }
            return isMatched;
           
        }
        #endregion

        #region Project Operation
        /// <summary>
        /// Adds one chip to the open project: its device row, the per-device rows keyed by the new
        /// device ID, a setting for every bitfield, a pad for every definition pad, and a register
        /// row for every register with non-zero width. deviceAdding and deviceAdded bracket the
        /// work, and DsPrj must not be null.
        /// </summary>
        public DataSetPrj.DeviceRow AddDevice(DataSetDev dsDev, byte i2cAddress)
        {
            deviceAdding.Invoke();

            DataSetPrj.DeviceRow devRow = DsPrj.Device.NewDeviceRow();

            // MODEL comes from the definition's first Properties name, the same key
            // OpenProjectDataSet uses to bind definitions later.
            devRow.MODEL = dsDev.Properties.First().Name;
            devRow.PACKAGE = dsDev.Package.FirstOrDefault().Name;
            devRow.DataSetDevice = dsDev;

            devRow.I2C_ADDRESS = i2cAddress;
            devRow.InitManufactureInfo();

            // The per-device rows below take devRow.ID, which is read after the device row has
            // been added.
            DsPrj.Device.Rows.Add(devRow);

            DataSetPrj.BitFieldSettingsRow bitFieldSettingsRow = DsPrj.BitFieldSettings.NewBitFieldSettingsRow(); bitFieldSettingsRow.DEVICE_ID = devRow.ID; DsPrj.BitFieldSettings.AddBitFieldSettingsRow(bitFieldSettingsRow);
            DataSetPrj.PadsRow padsRow = DsPrj.Pads.NewPadsRow(); padsRow.DEVICE_ID = devRow.ID; DsPrj.Pads.AddPadsRow(padsRow);
            DataSetPrj.RegistersRow registersRow = DsPrj.Registers.NewRegistersRow(); registersRow.DEVICE_ID = devRow.ID; DsPrj.Registers.AddRegistersRow(registersRow);

            // Every bitfield setting starts at the definition's default value.
            foreach (var devBfRow in dsDev.BitField)
            {
                DataSetPrj.BitFieldSettingRow bfSettingRow = DsPrj.BitFieldSetting.NewBitFieldSettingRow();
                bfSettingRow.DEVICE_ID = devRow.ID;
                bfSettingRow.BITFIELD_FULLNAME = devBfRow.FullName;
                bfSettingRow.VALUE = devBfRow.DefaultValue;
                DsPrj.BitFieldSetting.AddBitFieldSettingRow(bfSettingRow);
            }

            foreach (var devPadRow in dsDev.Pad)
            {
                DataSetPrj.PadRow padRow = DsPrj.Pad.NewPadRow();
                padRow.DEVICE_ID = devRow.ID;
                padRow.HWNAME = devPadRow.Name;
                padRow.USERNAME = devPadRow.SWName + "@" + devRow.I2C_ADDRESS.ToString("X2");
                padRow.NAMEWITHDEVNAMEADDR = devRow.MODEL + "@" + devRow.I2C_ADDRESS.ToString("X2") + "." + devPadRow.SWName;
                padRow.OBJECT_MAPS = devPadRow.ObjectMaps;
                // Seeding with the current pad count makes each pad's colour repeatable for the
                // same project layout, while neighbouring pads get different colours.
                Random rnd = new Random(DsPrj.Pad.Rows.Count);
                // A random colour of fixed brightness is built in YUV, with Y 184 and U and V
                // between -112 and 106. It is converted with the integer BT.601 formulas below;
                // for U = V = 0, each channel is (298*184 + 128) >> 8 = 214, a light grey.
                int y = 184, u = rnd.Next(16, 235) - 128, v = rnd.Next(16, 235) - 128;
                int temp = 0;
                temp |= (byte)((298 * y + 409 * v + 128) >> 8) << 16; // red
                temp |= (byte)((298 * y - 100 * u - 208 * v + 128) >> 8) << 8; // green
                temp |= (byte)((298 * y + 516 * u + 128) >> 8); // blue
                // Adding 0xff000000 sets the alpha byte, so the stored ARGB colour is fully
                // opaque.
                padRow.COLOR = (int)(0xff000000 + temp);

                DsPrj.Pad.Rows.Add(padRow);

                // Inputs and supply pads get a monitor condition in every existing virtual state,
                // and digital outputs below get an output setting in each state. Sequence editing
                // therefore finds a row for every pad and state.
                if (padRow.isDeviceDigitalInputPad || padRow.IsDeviceSupplyPad)
                {
                    foreach (DataSetPrj.VirtualStateRow vsRow in DsPrj.VirtualState)
                    {
                        DataSetPrj.MonitorConditionRow monConRow = DsPrj.MonitorCondition.NewMonitorConditionRow();
                        monConRow.VS_ID = vsRow.ID;
                        monConRow.MON_PAD_USERNAME = padRow.USERNAME;
                        DsPrj.MonitorCondition.AddMonitorConditionRow(monConRow);
                    }
                }

                if (padRow.IsDeviceDigitalOutputPad)
                {
                    foreach (DataSetPrj.VirtualStateRow vsRow in DsPrj.VirtualState)
                    {
                        DataSetPrj.OutputSettingsRow outStsRow = DsPrj.OutputSettings.NewOutputSettingsRow();
                        outStsRow.VS_ID = vsRow.ID;
                        outStsRow.PDO_PAD_USERNAME = padRow.USERNAME;
                        DsPrj.OutputSettings.AddOutputSettingsRow(outStsRow);
                    }
                }
            }

            foreach (DataSetDev.RegisterRow devRegRow in dsDev.Register)
            {
                int width = 0;
                // A register is skipped only when its width parses to zero. A width of "8", or a
                // width that is not a number, keeps it.
                if ((!int.TryParse(devRegRow.Width, out width)) || width != 0)
                {
                    DataSetPrj.RegisterRow registerRow = DsPrj.Register.NewRegisterRow();
                    registerRow.DEVICE_ID = devRow.ID;
                    registerRow.ADDRESS = devRegRow.Address;
                    registerRow.FULL_NAME = devRegRow.FullName;
                    // Reset values are decimal text in the definition and are written as hex, so
                    // "255" becomes "FF".
                    registerRow.VALUE = int.Parse(devRegRow.ResetValue).ToString("X");
                    registerRow.WIDTH = devRegRow.Width;
                    DsPrj.Register.AddRegisterRow(registerRow);
                }
            }

            if (ClassAdmChip.isAdm1260Compatible(devRow))
            {
                // ADM1260 projects get a "System Fault" state and one unnamed state, added only
                // for the first such device.
                if (DsPrj.VirtualState.FirstOrDefault(r => r.NAME == "System Fault") == null)
                {
                    DsPrj.VirtualState.addState("System Fault");
                    DsPrj.VirtualState.addState(null);
                }
            }
            if (ClassAdmChip.isAdm1266Compatible(devRow))
            {
                // ADM1266 devices get four variable pads, Var0 to Var3, and one Timer pad. Their
                // object maps "NONE,VAR" and "NONE,TIMER" put them in the VarPads and Timers
                // views.
                for (int i = 0; i < 4; i++)
                {
                    DataSetPrj.PadRow varPadRow = DsPrj.Pad.NewPadRow();
                    varPadRow.DEVICE_ID = devRow.ID;
                    varPadRow.HWNAME = "Var" + i.ToString();
                    varPadRow.USERNAME = varPadRow.HWNAME + "@" + devRow.I2C_ADDRESS.ToString("X2");
                    varPadRow.NAMEWITHDEVNAMEADDR = devRow.MODEL + "@" + devRow.I2C_ADDRESS.ToString("X2") + "." + varPadRow.HWNAME;
                    varPadRow.OBJECT_MAPS = "NONE,VAR";
                    DsPrj.Pad.AddPadRow(varPadRow);
                }

                DataSetPrj.PadRow timerPadRow = DsPrj.Pad.NewPadRow();
                timerPadRow.DEVICE_ID = devRow.ID;
                timerPadRow.HWNAME = "Timer";
                timerPadRow.USERNAME = timerPadRow.HWNAME + "@" + devRow.I2C_ADDRESS.ToString("X2");
                timerPadRow.NAMEWITHDEVNAMEADDR = devRow.MODEL + "@" + devRow.I2C_ADDRESS.ToString("X2") + "." + timerPadRow.HWNAME;
                timerPadRow.OBJECT_MAPS = "NONE,TIMER";
                DsPrj.Pad.AddPadRow(timerPadRow);
            }

            // LastI2cAddress starts equal to the assigned address, as OpenProjectDataSet also does
            // for loaded devices.
            devRow.LastI2cAddress = devRow.I2C_ADDRESS;
            deviceAdded.Invoke(devRow);
            return devRow;
        }

        /// <summary>
        /// Does nothing without an open project; otherwise removes the device row between
        /// deviceDeleting and deviceDeleted.
        /// </summary>
        public void DeleteDevice(DataSetPrj.DeviceRow device)
        {
            if (DsPrj == null) { return; }
            deviceDeleting.Invoke();
            DsPrj.Device.RemoveDeviceRow(device);
            deviceDeleted.Invoke();
        }

        /// <summary>
        /// Replaces DsPrj with a new project holding only the placeholder rows the editors expect.
        /// It then sets the dirty flags for an unsaved new project and attaches the change
        /// handlers. Failures are shown as a message.
        /// </summary>
        private void CreateProjectDataSet()
        {
            try
            {
                DsPrj = new DataSetPrj();

                DataSetPrj.ProjectRow projectRow = DsPrj.Project.NewProjectRow();
                // The project, register and sequence GUIDs start fresh. SaveProjectDataSet renews
                // them when their tables change.
                projectRow.Guid = Guid.NewGuid().ToString();
                projectRow.RegGuid = Guid.NewGuid().ToString();
                projectRow.SeqGuid = Guid.NewGuid().ToString();
                // Dates are kept as "short date, short time" text in the current culture.
                projectRow.CreatedDate = DateTime.Now.ToShortDateString() + ", " + DateTime.Now.ToShortTimeString();
                projectRow.Creator = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                // 30 is the newest schema this code writes and the highest that OpenProjectDataSet
                // accepts, so a newly created project needs no upgrade when reopened.
                projectRow.SchemaVersion = 30.ToString();

                projectRow.OSVersion = Environment.OSVersion.ToString();
                projectRow.CreatedBySWVersion = Application.ProductVersion;
                projectRow.EditedbySWVersion = Application.ProductVersion;

                DsPrj.Project.Rows.Add(projectRow);

                //Create NONE pad
                DataSetPrj.PadRow padRow = DsPrj.Pad.NewPadRow();
                // The NONE pad has an empty USERNAME. ADC_INPUT, SUPPLY_RAIL, SUPPLY_MONITOR, VDAC
                // and PDO are appended to the OBJECT_MAPS a new row starts with, and ADC_INPUT
                // puts it in MonitorPads.
                padRow.USERNAME = string.Empty;
                padRow.NAMEWITHDEVNAMEADDR = string.Empty;
                padRow.OBJECT_MAPS += ",ADC_INPUT";     //1266 specific, entire group has same value for OBJECT_MAP
                padRow.OBJECT_MAPS += ",SUPPLY_RAIL";
                padRow.OBJECT_MAPS += ",SUPPLY_MONITOR";
                padRow.OBJECT_MAPS += ",VDAC";
                padRow.OBJECT_MAPS += ",PDO";
                DsPrj.Pad.AddPadRow(padRow);
                DataSetPrj.PadRow padRow2 = DsPrj.Pad.NewPadRow();
                // A second pad without a device, named "SMBus Jump", is created alongside the NONE
                // pad.
                padRow2.USERNAME = "SMBus Jump";
                padRow2.NAMEWITHDEVNAMEADDR = string.Empty;
                DsPrj.Pad.AddPadRow(padRow2);

                //Create NONE Rail
                DataSetPrj.SupplyRailRow railRow = DsPrj.SupplyRail.NewSupplyRailRow();
                // The NONE rail has an empty name and no parent. The schema upgrade points named
                // rails that lack a parent at ID 0.
                railRow.NAME = string.Empty;
                railRow.SetPARENT_IDNull();
                DsPrj.SupplyRail.AddSupplyRailRow(railRow);

                // add default virtual sequence
                DataSetPrj.VirtualSequenceRow vsRow = DsPrj.VirtualSequence.NewVirtualSequenceRow();
                // One virtual sequence is always present; the upgrade step for schema 18 reads
                // VirtualSequence[0].
                DsPrj.VirtualSequence.AddVirtualSequenceRow(vsRow);

                //Add NONE State
                DataSetPrj.VirtualStateRow virRow = DsPrj.VirtualState.NewVirtualStateRow();
                // The NONE state has an empty name.
                virRow.NAME = string.Empty;
                DsPrj.VirtualState.AddVirtualStateRow(virRow);

                //Add Adm1266 Step
                DataSetPrj.Adm1266SequenceRow seqRow = DsPrj.Adm1266Sequence.NewAdm1266SequenceRow();
                // An unnamed ADM1266 sequence with one unnamed step is added first. A further
                // sequence made by NewSeqRow follows; it is marked as the user's selected sequence
                // and given its step by AddStepRow.
                seqRow.Name = string.Empty;
                DsPrj.Adm1266Sequence.AddAdm1266SequenceRow(seqRow);
                
                DataSetPrj.Adm1266StepRow stepRow = DsPrj.Adm1266Step.NewAdm1266StepRow();
                stepRow.Name = string.Empty;
                stepRow.Adm1266SequenceRow = seqRow;
                DsPrj.Adm1266Step.AddAdm1266StepRow(stepRow);

                DataSetPrj.Adm1266SequenceRow newSeqRow = DsPrj.Adm1266Sequence.NewSeqRow();
                newSeqRow.IsUserSelected = true;
                DsPrj.Adm1266Sequence.AddAdm1266SequenceRow(newSeqRow);
                // This goes through ClassStatic.DbWrapper, which must be this same instance for
                // the step to land in the new dataset.
                ClassStatic.DbWrapper.DsPrj.Adm1266Step.AddStepRow(newSeqRow);

                // A new project counts as unsaved, so closing it prompts, but nothing is pending
                // programming yet.
                DevicesWithRegChanged.Clear();
                ProjectChangedAfterLastSave = true;
                ProjectRegChangedAfterLastSave = true;
                ProjectSeqChangedAfterLastSave = true;
                ProjectChangedAfterLastProgram = false;

                // Handlers are attached after the default rows exist, so building the defaults
                // does not fire them.
                RegisterProjectChanged();
            }
            catch (Exception ex)
            {
                AppMessage.Raise(AppMessageType.InstantError, ex.Message);
            }

        }

        /// <summary>
        /// Attaches RowChanged and RowDeleted handlers to every table of DsPrj, and ColumnChanged
        /// handlers to Device and Adm1266Step. They keep the three dirty flags and
        /// DevicesWithRegChanged current, and they are never removed.
        /// </summary>
        private void RegisterProjectChanged()
        {
            foreach (System.Data.DataTable dt in DsPrj.Tables)
            {
                dt.RowChanged += (sender, e) =>
                {
                    // Handlers of an earlier project stay attached to its old DataSet. Each
                    // handler therefore acts only when the changed row belongs to the project that
                    // is open now.
                    if (DsPrj != null && DsPrj == e.Row.Table.DataSet)      //In case an old project registered event when new project opened
                    {
                        ProjectChangedAfterLastSave = true;
                        // For the register tables, the owning device is found from the changed row
                        // and recorded once in DevicesWithRegChanged.
                        if (dt == m_dsPrj.Device || dt == m_dsPrj.Register || dt == m_dsPrj.BitFieldSetting)
                        {
                            ProjectRegChangedAfterLastSave = true;
                            DataSetPrj.DeviceRow devRow = null;
                            if (dt == m_dsPrj.Device)
                            {
                                devRow = (e.Row as DataSetPrj.DeviceRow);
                            }
                            else if (dt == m_dsPrj.Register)
                            {
                                devRow = (e.Row as DataSetPrj.RegisterRow).DeviceRow;
                            }
                            else if (dt == m_dsPrj.BitFieldSetting)
                            {
                                devRow = (e.Row as DataSetPrj.BitFieldSettingRow).DeviceRow;
                            }
                            if(!DevicesWithRegChanged.Contains(devRow)) { DevicesWithRegChanged.Add(devRow); }
                        }

                        
                        // These tables describe the sequence, so a change in any of them needs a
                        // new SeqGuid at the next save.
                        if (dt == m_dsPrj.VirtualState || dt == m_dsPrj.SequenceExit || dt == m_dsPrj.TimeOutExit || dt == m_dsPrj.MonitorExit ||
                            dt == m_dsPrj.MonitorCondition || dt == m_dsPrj.OutputSettings || dt == m_dsPrj.Adm1266Sequence || 
                            dt == m_dsPrj.Adm1266Action || dt == m_dsPrj.Adm1266Rule || dt == m_dsPrj.Adm1266Logic)
                        {
                            ProjectSeqChangedAfterLastSave = true;
                        }
                        // In ADM1266 projects the rail settings are compiled into the trace, so
                        // rail edits count as sequence changes too.
                        if (dt == m_dsPrj.SupplyRail && ClassAdmChip.isAdm1266Compatible(FirstDevType))   //Only 1266 project needs Rail settings to compile trace
                        {
                            ProjectSeqChangedAfterLastSave = true;
                        }
                        // A change in any listed sequence table marks the project as needing
                        // programming. A bitfield setting does so only when its definition
                        // bitfield can be written, so changing a read-only status field needs no
                        // reprogramming.
                        if (dt == m_dsPrj.BitFieldSetting || dt == m_dsPrj.VirtualState || dt == m_dsPrj.SequenceExit || dt == m_dsPrj.TimeOutExit || dt == m_dsPrj.MonitorExit ||
                            dt == m_dsPrj.MonitorCondition || dt == m_dsPrj.OutputSettings || dt == m_dsPrj.Adm1266Sequence || 
                            dt == m_dsPrj.Adm1266Action || dt == m_dsPrj.Adm1266Rule || dt == m_dsPrj.Adm1266Logic)
                        {
                            if (!ProjectChangedAfterLastProgram)
                            {
                                if (dt != m_dsPrj.BitFieldSetting)
                                {
                                    ProjectChangedAfterLastProgram = true;
                                }
                                else if ((e.Row as DataSetPrj.BitFieldSettingRow).DevBitFieldRow.CanWrite)
                                {
                                    ProjectChangedAfterLastProgram = true;
                                }
                            }
                        }
                    }
                };
                // Device and Adm1266Step are watched per column. Black box data stored on the
                // device row and step breakpoints can then change without marking the project as
                // needing programming.
                if (dt == m_dsPrj.Device || dt == m_dsPrj.Adm1266Step)
                {
                    dt.ColumnChanged += (s, e) =>
                    {
                        if (DsPrj != null && DsPrj == e.Row.Table.DataSet)   //In case an old project registered event when new project opened
                        {
                            if (e.Column != m_dsPrj.Device.ADM1260BBColumn && e.Column != m_dsPrj.Device.ADM1266BBColumn && e.Column != m_dsPrj.Adm1266Step.BreakPointColumn)
                            {
                                ProjectChangedAfterLastProgram = true;
                            }
                        }
                    };
                }
                // Deleting a row marks the same dirty flags; a removed device or step always needs
                // reprogramming.
                dt.RowDeleted += (s, e) =>
                {
                    if (DsPrj != null && DsPrj == e.Row.Table.DataSet)      //In case an old project registered event when new project opened
                    {
                        ProjectChangedAfterLastSave = true;
                        if (dt == m_dsPrj.Device || dt == m_dsPrj.Register || dt == m_dsPrj.BitFieldSetting)
                        {
                            ProjectRegChangedAfterLastSave = true;
                        }
                        if (dt == m_dsPrj.VirtualState || dt == m_dsPrj.SequenceExit || dt == m_dsPrj.TimeOutExit || dt == m_dsPrj.MonitorExit ||
                            dt == m_dsPrj.MonitorCondition || dt == m_dsPrj.OutputSettings || dt == m_dsPrj.Adm1266Sequence || 
                            dt == m_dsPrj.Adm1266Action || dt == m_dsPrj.Adm1266Rule || dt == m_dsPrj.Adm1266Logic)
                        {
                            ProjectSeqChangedAfterLastSave = true;
                        }
                        if (dt == m_dsPrj.Device || dt == m_dsPrj.VirtualState || dt == m_dsPrj.SequenceExit || dt == m_dsPrj.TimeOutExit || dt == m_dsPrj.MonitorExit ||
                            dt == m_dsPrj.MonitorCondition || dt == m_dsPrj.OutputSettings || dt == m_dsPrj.Adm1266Sequence || dt == m_dsPrj.Adm1266Step ||  
                            dt == m_dsPrj.Adm1266Action || dt == m_dsPrj.Adm1266Rule || dt == m_dsPrj.Adm1266Logic)
                        {
                            ProjectChangedAfterLastProgram = true;
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Reads one .ssp file, or one or more hex files carrying the project XML, into a temporary
        /// dataset, checks and upgrades it, and only then makes it DsPrj. Returns false when the
        /// user declines the upgrade, and throws for missing, invalid, corrupted or too-new files.
        /// fileName receives the file that was used.
        /// </summary>
        private bool OpenProjectDataSet(List<string> fileNames, out string fileName, bool forceOpen = false)
        {
            fileName = string.Empty;
            // All files are checked for existence before any is parsed.
            foreach (string fn in fileNames)
            {
                if (!File.Exists(fn)) { throw new Exception(string.Format(Properties.Resources.ErrMsgFileNotExist, fn)); }
            }

            DataSetPrj tempDs = null;
            // Holds the schema version read from the file; -1 means no version was found.
            int tempSchemaVersion = -1;
            foreach (string fn in fileNames)
            {
                try
                {
                    /******Get Design Version Start*******/
                    string fileContent = File.ReadAllText(fn);
                    // The version comes from the last SchemaVersion tag in the text. A plain "30"
                    // gives 30; an older dotted form such as "1.0.5" keeps its last part and
                    // lowers it by one, giving 4.
                    string schemaVersionStart = @"<SchemaVersion>", schemaVersionEnd = @"</SchemaVersion>";
                    if (fileContent.Contains(schemaVersionStart))
                    {
                        int startIdx = fileContent.LastIndexOf(schemaVersionStart) + schemaVersionStart.Length;
                        string endContent = fileContent.Substring(startIdx);
                        if (endContent.Contains(schemaVersionEnd))
                        {
                            string ver = endContent.Substring(0, endContent.IndexOf(schemaVersionEnd));
                            if (ver.Contains('.')) //Old version is x.x.x
                            {
                                ver = ver.Split('.').Last();
                                if (Int32.TryParse(ver, out tempSchemaVersion))
                                {
                                    tempSchemaVersion--;    //Later upgrade project proceduce will adjust it
                                }
                            }
                            else
                            {
                                Int32.TryParse(ver, out tempSchemaVersion);
                            }

                            // A tag whose content does not parse as a number leaves -1, and the
                            // file is refused as invalid.
                            if (tempSchemaVersion == -1)
                            {
                                throw new Exception(Properties.Resources.ErrMsgInvalidProjectFile);
                            }

                            // Files written with a schema newer than 30 are refused.
                            if (tempSchemaVersion > 30)
                            {
                                throw new Exception(Properties.Resources.ErrMsgOpenProjectCreatedByNewVersionGui);
                            }
                        }
                    }
                    /******Get Design Version Stop*******/
                    string fileExt = Path.GetExtension(fn).ToLower();
                    DataSetPrj tempDs1 = null;
                    // A hex file carries the project XML after its hex data. The text from the
                    // last "<DataSetPrj xmlns" to the end is read as the dataset.
                    if (fileExt == ".hex")
                    {
                        fileContent = File.ReadAllText(fn);
                        if (fileContent.Contains("<DataSetPrj xmlns"))
                        {
                            tempDs1 = new DataSetPrj();
                            tempDs1.ReadXml(XmlReader.Create(new StringReader(fileContent.Substring(fileContent.LastIndexOf("<DataSetPrj xmlns")))));
                        }
                        else
                        {
                            throw new Exception(Properties.Resources.ErrMsgInvalidProjectFile);
                        }
                    }
                    else
                    {
                        tempDs1 = new DataSetPrj();
                        tempDs1.ReadXml(fn);
                    }

                    // The first file is taken as it is. Each further hex file must have the same
                    // SeqGuid, and the one with the latest LastSavedDate wins; for two files saved
                    // at 10:00 and 11:30, the second is opened.
                    if (tempDs == null)
                    {
                        tempDs = tempDs1;
                        fileName = fn;
                    }
                    else
                    {
                        if (tempDs.Project.First().SeqGuid != tempDs1.Project.First().SeqGuid)  //Make sure all hex files have same GUID
                        {
                            throw new Exception(Properties.Resources.ErrMsgSequenceNotMatch);
                        }
                        if (Convert.ToDateTime(tempDs.Project.First().LastSavedDate) < Convert.ToDateTime(tempDs1.Project.First().LastSavedDate))   //Always open latest file
                        {
                            tempDs = tempDs1;
                            fileName = fn;
                        }
                    }
                }
                catch (Exception ex)
                {
                    bool hasError = false;
                    // If the failure left row errors in the dataset accepted so far, they are
                    // logged and the exception is reported as a corrupted project. Otherwise the
                    // original exception is rethrown.
                    if (tempDs != null)
                    {
                        foreach (System.Data.DataTable dt in tempDs.Tables)
                        {
                            if (dt.HasErrors)
                            {
                                DataRow[] rows = dt.GetErrors();
                                Log.Error("Table:{0} has {1} errors!", dt.TableName, rows.Length);
                                for (int i = 0; i < rows.Length; i++)
                                {
                                    Log.Error(rows[i].RowError);
                                }
                                hasError = true;
                            }
                        }
                    }
                    if (hasError)
                    {
                        throw new Exception(Properties.Resources.ErrMsgProjectFileCorrupted, ex);
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // The folder of the opened file becomes the start folder for later dialogs.
            if (DsAppSettings.AppSettings.Rows.Count > 0)
            {
                DsAppSettings.AppSettings.First().LastProjectFolder = Path.GetDirectoryName(fileName);
            }
            // Every device row is bound to the definition with the same model name. A model with
            // no loaded definition stops the open.
            foreach (DataSetPrj.DeviceRow devRow in tempDs.Device)
            {
                foreach (DataSetDev dsDev in DsDevList)
                {
                    if (devRow.MODEL == dsDev.Properties.First().Name)
                    {
                        devRow.DataSetDevice = dsDev;
                        break;
                    }
                }
                if (devRow.DataSetDevice == null) { throw new Exception(string.Format(Properties.Resources.ErrMsgDeviceModelNotFound, devRow.MODEL)); }
            }

            bool hasBeenUpgraded = false;
            {
                // Older files go through a chain of steps, one per schema version. Each step runs
                // when tempVer equals its number and then bumps tempVer, so the following steps
                // run in turn. A file at version 27 passes steps 27, 28 and 29 and ends at 30.
                if (tempSchemaVersion < 30)
                {
                    // forceOpen upgrades without asking. Declining returns false before anything
                    // from the file is opened.
                    hasBeenUpgraded = (forceOpen || AppMessage.Raise(AppMessageType.InstantYesNo, Properties.Resources.MsgUpgradeProject) == AppMessageResult.Yes);
                    if (hasBeenUpgraded)
                    {
                        int tempVer = tempSchemaVersion;
                        if (tempVer == 0) //www.1.26, no supply rail table
                        {
                            tempVer++;
                            // Step 0 adds the NONE rail with ID 0 if the file has none.
                            if (tempDs.SupplyRail.FirstOrDefault(r => r.ID == 0) == null)
                            {
                                DataSetPrj.SupplyRailRow newRow = tempDs.SupplyRail.NewSupplyRailRow();
                                newRow.ID = 0;
                                newRow.NAME = string.Empty;
                                tempDs.SupplyRail.AddSupplyRailRow(newRow);
                            }
                        }

                        if (tempVer == 1) //www.1.27, no System Fault state
                        {
                            tempVer++;
                            // Step 1 adds the "System Fault" state for ADM1260 projects.
                            if (tempDs.Device.Count > 0 && ClassAdmChip.isAdm1260Compatible(tempDs.Device.First()))
                            {
                                tempDs.VirtualState.addState("System Fault");
                            }
                        }

                        if (tempVer == 2)   //www.1.29, polarity column added for rail
                        {
                            tempVer++;
                            foreach (var railRow in tempDs.SupplyRail)
                            {
                                // Step 2 sets the Polarity column to true for every rail.
                                railRow.Polarity = true;
                            }
                        }
                        if (tempVer == 3)   //1.31 Add additional android support
                        {
                            tempVer++;

                            //Add supply pad , adc_input and supplyrail to NONE pad
                            DataSetPrj.PadRow nonePadRow = tempDs.Pad.FirstOrDefault(r => r.IsEmptyPad);
                            // Step 3 extends the NONE pad's object maps and makes sure one user
                            // main sequence is marked as selected. That is the first one already
                            // selected, or else the first user main sequence, which is then
                            // marked.
                            if (nonePadRow != null)
                            {
                                nonePadRow.OBJECT_MAPS += ",SUPPLY_RAIL,ADC_INPUT";
                            }

                            //Select an adm1266 sequence as default
                            DataSetPrj.Adm1266SequenceRow defaultSeqRow = null;
                            foreach (DataSetPrj.Adm1266SequenceRow seqRow in tempDs.Adm1266Sequence)
                            {
                                // A null IsUserSelected is set to false so the test below can read
                                // it.
                                if (seqRow.IsIsUserSelectedNull()) { seqRow.IsUserSelected = false; }
                                if (seqRow.IsUserSequence && seqRow.IsMainSequence && seqRow.IsUserSelected)
                                {
                                    defaultSeqRow = seqRow;
                                    break;
                                }
                            }
                            if (defaultSeqRow == null)
                            {
                                defaultSeqRow = tempDs.Adm1266Sequence.FirstOrDefault(r => r.IsUserSequence && r.IsMainSequence);
                                if (defaultSeqRow != null)
                                {
                                    defaultSeqRow.IsUserSelected = true;
                                }
                            }
                        }

                        if (tempVer == 4)   //1.32 Rail parent settings and blackbox table
                        {
                            tempVer++;
                            foreach (var railRow in tempDs.SupplyRail)
                            {
                                // Step 4: named rails without a parent get parent 0, the NONE
                                // rail, and the unnamed rail has its parent cleared.
                                if (railRow.IsPARENT_IDNull() && !railRow.NAME.Equals(string.Empty))
                                {
                                    railRow.PARENT_ID = 0;
                                }
                                else if(railRow.NAME == string.Empty) { railRow.SetPARENT_IDNull(); }
                            }
                            // The ADM1260 black box kept as a hex string on the device row is
                            // moved into the BlackBox table.
                            foreach (var aspDevRow in tempDs.Device.Where(d => !string.IsNullOrEmpty(d.ADM1260BB)))
                            {
                                //1. Decode the string bytes to actual byte
                                Queue<char> chArr = new Queue<char>(aspDevRow.ADM1260BB);
                                // Each byte is formed from two hex characters, so "0A1F" gives
                                // 0x0A and 0x1F.
                                byte[] recordLiveRow = new byte[aspDevRow.ADM1260BB.Length / 2];
                                for (int i = 0; i < recordLiveRow.Length; i++)
                                {
                                    recordLiveRow[i] = byte.Parse(chArr.Dequeue().ToString() + chArr.Dequeue().ToString(), System.Globalization.NumberStyles.HexNumber);
                                }

                                //1.1 Start decode bytes
                                byte[] bytes = new byte[8];
                                // Bytes 0 to 127 hold 16 records of 8 bytes each; record i goes in
                                // as number i + 1.
                                for (int i = 0; i < 16; i++) //16 record
                                {
                                    Array.Copy(recordLiveRow, i * 8, bytes, 0, 8);
                                    tempDs.BlackBox.AddOrUpdateAdm1260(aspDevRow, bytes, i + 1);
                                }

                                //Copy live reocrd to the bytes
                                Array.Copy(recordLiveRow, 128, bytes, 0, 8);
                                // Bytes 128 to 135 are the live status, stored as record 0 with
                                // the live flag.
                                tempDs.BlackBox.AddOrUpdateAdm1260(aspDevRow, bytes, 0, true);  //regNo == 0, live status
                            }
                        }
                        if (tempVer == 5)   //1.37 Mfr revision has never been updated
                        {
                            tempVer++;
                            foreach (var devRow in tempDs.Device)
                            {
                                // Step 5 re-runs InitManufactureInfo on every device.
                                devRow.InitManufactureInfo();
                            }
                        }
                        if (tempVer == 6)   //www.1.52
                        {
                            tempVer++;
                            // Step 6 replaces each single-rail or single-pin action with a
                            // multiple-rail or multiple-pin action under the same parent, and
                            // moves the old action underneath it. ToArray takes the matches first,
                            // because rows are added while looping.
                            foreach (var oldActRow in tempDs.Adm1266Action.Where(r =>
                                r.ActionUIType == Adm1266ActionUIType.EnableSingleRail ||
                                r.ActionUIType == Adm1266ActionUIType.DisableSingleRail ||
                                r.ActionUIType == Adm1266ActionUIType.SetSinglePdioGpio).ToArray())
                             {
                                 DataSetPrj.Adm1266ActionRow newActRow = null;
                                 switch (oldActRow.ActionUIType)
                                 {
                                     case Adm1266ActionUIType.EnableSingleRail:
                                         newActRow = tempDs.Adm1266Action.NewActionRow(Adm1266ActionUIType.EnableMultipleRail, oldActRow.Adm1266ActionRowParent);
                                         break;
                                     case Adm1266ActionUIType.DisableSingleRail:
                                         newActRow = tempDs.Adm1266Action.NewActionRow(Adm1266ActionUIType.DisableMultipleRail, oldActRow.Adm1266ActionRowParent);
                                         break;
                                     case Adm1266ActionUIType.SetSinglePdioGpio:
                                         newActRow = tempDs.Adm1266Action.NewActionRow(Adm1266ActionUIType.SetMultiplePdioGpio, oldActRow.Adm1266ActionRowParent);
                                         break;
                                 }
                                 tempDs.Adm1266Action.AddAdm1266ActionRow(newActRow);
                                 oldActRow.Adm1266ActionRowParent = newActRow;
                             }
                        }
                        if (tempVer == 7)   //www.1.53 Prepare for merge action, action inside if became optional
                        {
                            tempVer++;
                            foreach (var ifActRow in tempDs.Adm1266Action.Where(r => 
                                r.ActionUIType == Adm1266ActionUIType.IfForTimer ||
                                r.ActionUIType == Adm1266ActionUIType.IfMonitor
                                ))
                            {
                                foreach (var subActionRow in ifActRow.GetAdm1266ActionRows())
                                {
                                    // Step 7 marks every action directly under an "if timer" or
                                    // "if monitor" action as belonging to that if.
                                    subActionRow.IsBelongToIf = true;
                                }
                            }
                        }
                        if (tempVer == 8)   //www.1.54 top level actions become groups
                        {
                            tempVer++;
                            foreach (var actRow in tempDs.Adm1266Action.Where(r => r.Adm1266ActionRowParent == null))
                            {
                                // Step 8 turns every top-level action into a group.
                                actRow.ActionUIType = Adm1266ActionUIType.Group;
                            }
                        }
                        if (tempVer == 9)  //www.1.55 changed logic flag value
                        {
                            tempVer++;
                            foreach (var ruleRow in tempDs.Adm1266Rule.Where(r => r.RuleUIType == Adm1266RuleUIType.Logic))
                            {
                                // Step 9 inverts the logic flag of logic rules: 0 becomes 1, and
                                // any other value becomes 0.
                                ruleRow.LogicFlag = (uint)(ruleRow.LogicFlag == 0 ? 1 : 0);
                            }
                        }

                        if (tempVer == 10)  //www.2.0, GPIO can be configured to read back
                        {
                            tempVer++;
                            // Step 10, ADM1266 only: drops the DEVICE_REV, ON_OFF_CONFIG and GPIO
                            // register and bitfield rows. It rebuilds the GPIO rows from each
                            // device's definition with reset and default values, and resets pad
                            // object maps to the definition's.
                            if (tempDs.Device.Count > 0 && ClassAdmChip.isAdm1266Compatible(tempDs.Device[0]))
                            {
                                //Need to make sure Bitfield table is complete
                                List<DataSetPrj.RegisterRow> gpioRegRows = new List<DataSetPrj.RegisterRow>();
                                List<DataSetPrj.BitFieldSettingRow> gpioBfSettingRows = new List<DataSetPrj.BitFieldSettingRow>();
                                //Remove DEVICE_REV because it's readonly
                                gpioRegRows.Clear(); gpioBfSettingRows.Clear();
                                // Matches are collected first and removed afterwards, since a
                                // table cannot be changed while it is being enumerated.
                                foreach (var regRow in tempDs.Register)
                                {
                                    if (regRow.FULL_NAME.StartsWith("PMBUS:DEVICE_REV"))
                                    {
                                        gpioRegRows.Add(regRow);
                                    }
                                }
                                foreach (var regRow in gpioRegRows) { tempDs.Register.RemoveRegisterRow(regRow); }
                                foreach (var bfRow in tempDs.BitFieldSetting)
                                {
                                    if (bfRow.BITFIELD_FULLNAME.StartsWith("PMBUS:DEVICE_REV"))
                                    {
                                        gpioBfSettingRows.Add(bfRow);
                                    }
                                }
                                foreach (var bfSettingRow in gpioBfSettingRows) { tempDs.BitFieldSetting.RemoveBitFieldSettingRow(bfSettingRow); }

                                //Remove the GPIO related, re-construct
                                gpioRegRows.Clear(); gpioBfSettingRows.Clear();
                                foreach (var regRow in tempDs.Register)
                                {
                                    if (regRow.FULL_NAME.StartsWith("PMBUS:ON_OFF_CONFIG"))
                                    {
                                        gpioRegRows.Add(regRow);
                                    }
                                }
                                foreach (var regRow in gpioRegRows) { tempDs.Register.RemoveRegisterRow(regRow); }
                                foreach (var bfRow in tempDs.BitFieldSetting)
                                {
                                    if (bfRow.BITFIELD_FULLNAME.StartsWith("PMBUS:ON_OFF_CONFIG"))
                                    {
                                        gpioBfSettingRows.Add(bfRow);
                                    }
                                }
                                foreach (var bfSettingRow in gpioBfSettingRows) { tempDs.BitFieldSetting.RemoveBitFieldSettingRow(bfSettingRow); }

                                gpioRegRows.Clear(); gpioBfSettingRows.Clear();
                                foreach (var regRow in tempDs.Register)
                                {
                                    if (regRow.FULL_NAME.StartsWith("PMBUS:GPIO"))
                                    {
                                        gpioRegRows.Add(regRow);
                                    }
                                }
                                foreach (var regRow in gpioRegRows) { tempDs.Register.RemoveRegisterRow(regRow); }
                                foreach (var bfRow in tempDs.BitFieldSetting)
                                {
                                    if (bfRow.BITFIELD_FULLNAME.StartsWith("PMBUS:GPIO"))
                                    {
                                        gpioBfSettingRows.Add(bfRow);
                                    }
                                }
                                foreach (var bfSettingRow in gpioBfSettingRows) { tempDs.BitFieldSetting.RemoveBitFieldSettingRow(bfSettingRow); }

                                //Re-construct GPIO part
                                foreach (var devRow in tempDs.Device)
                                {
                                    // New register rows take the definition's address and width,
                                    // and its reset value converted from decimal to hex.
                                    foreach (var regRow in devRow.DataSetDevice.Register)
                                    {
                                        if (regRow.FullName.StartsWith("PMBUS:GPIO"))
                                        {
                                            DataSetPrj.RegisterRow newRow = tempDs.Register.NewRegisterRow();
                                            newRow.DEVICE_ID = devRow.ID;
                                            newRow.ADDRESS = regRow.Address;
                                            newRow.FULL_NAME = regRow.FullName;
                                            newRow.VALUE = int.Parse(regRow.ResetValue).ToString("X");
                                            newRow.WIDTH = regRow.Width;
                                            tempDs.Register.AddRegisterRow(newRow);
                                        }
                                    }
                                    foreach (var bitfieldRow in devRow.DataSetDevice.BitField)
                                    {
                                        if (bitfieldRow.FullName.StartsWith("PMBUS:GPIO"))
                                        {
                                            DataSetPrj.BitFieldSettingRow newRow = tempDs.BitFieldSetting.NewBitFieldSettingRow();
                                            newRow.DEVICE_ID = devRow.ID;
                                            newRow.BITFIELD_FULLNAME = bitfieldRow.FullName;
                                            newRow.VALUE = bitfieldRow.DefaultValue;
                                            tempDs.BitFieldSetting.AddBitFieldSettingRow(newRow);
                                        }
                                    }
                                }

                                //ObjectMaps change too, bascically changed pin control style
                                foreach (var padRow in tempDs.Pad)
                                {
                                    // Pads linked to a definition pad take that pad's object maps
                                    // when they differ.
                                    if (padRow.DevicePadRow != null && padRow.OBJECT_MAPS != padRow.DevicePadRow.ObjectMaps)
                                    {
                                        padRow.OBJECT_MAPS = padRow.DevicePadRow.ObjectMaps;
                                    }
                                }
                            }
                        }
                        if (tempVer == 11)  //www.2.1, added vout_trim command support
                        {
                            tempVer++;
                            // Step 11, ADM1266 only: adds register rows whose name ends in
                            // "_VOUT_TRIM" and bitfield settings whose name contains it, with the
                            // definition's defaults.
                            if (tempDs.Device.Count > 0 && ClassAdmChip.isAdm1266Compatible(tempDs.Device[0]))
                            {
                                foreach (var devRow in tempDs.Device)
                                {
                                    foreach (var regRow in devRow.DataSetDevice.Register)
                                    {
                                        if (regRow.FullName.EndsWith("_VOUT_TRIM"))
                                        {
                                            DataSetPrj.RegisterRow newRow = tempDs.Register.NewRegisterRow();
                                            newRow.DEVICE_ID = devRow.ID;
                                            newRow.ADDRESS = regRow.Address;
                                            newRow.FULL_NAME = regRow.FullName;
                                            newRow.VALUE = int.Parse(regRow.ResetValue).ToString("X");
                                            newRow.WIDTH = regRow.Width;
                                            tempDs.Register.AddRegisterRow(newRow);
                                        }
                                    }
                                    foreach (var bitfieldRow in devRow.DataSetDevice.BitField)
                                    {
                                        if (bitfieldRow.FullName.Contains("_VOUT_TRIM"))
                                        {
                                            DataSetPrj.BitFieldSettingRow newRow = tempDs.BitFieldSetting.NewBitFieldSettingRow();
                                            newRow.DEVICE_ID = devRow.ID;
                                            newRow.BITFIELD_FULLNAME = bitfieldRow.FullName;
                                            newRow.VALUE = bitfieldRow.DefaultValue;
                                            tempDs.BitFieldSetting.AddBitFieldSettingRow(newRow);
                                        }
                                    }
                                }
                            }
                        }
                        if (tempVer == 12)  //www.2.2, id guid, added design guid, etc
                        {
                            tempVer++;
                            DataSetPrj.ProjectRow prjRow = tempDs.Project.First();
                            // Step 12 gives the project new register and sequence GUIDs.
                            prjRow.RegGuid = Guid.NewGuid().ToString();
                            prjRow.SeqGuid = Guid.NewGuid().ToString();
                        }
                        if (tempVer == 13)  //www.2.3 Add soft reset before writing blackbox configuration
                        {
                            tempVer++;
                            // Step 13 clears the BlackBox table through SafeClean(false).
                            tempDs.BlackBox.SafeClean(false);
                        }
                        if (tempVer == 14)  //www.2.4 GPIO pads renamed
                        {
                            tempVer++;
                            // Step 14, ADM1266 only: pads named GPIO1_, GPIO2_ and GPIO3_ plus a
                            // suffix become GPIO1 to GPIO3, a pad starting with GPIO6 becomes
                            // SYNC, and USERNAME is rebuilt. "GPIO2_x" on chip 0x41 becomes
                            // "GPIO2@41".
                            if (tempDs.Device.Count > 0 && ClassAdmChip.isAdm1266Compatible(tempDs.Device.First()))
                            {
                                foreach (var padRow in tempDs.Pad)
                                {
                                    if (padRow.HWNAME.StartsWith("GPIO1_"))
                                    {
                                        padRow.HWNAME = "GPIO1";
                                        padRow.USERNAME = padRow.HWNAME + "@" + padRow.DeviceRow.I2C_ADDRESS.ToString("X2");
                                    }
                                    else if (padRow.HWNAME.StartsWith("GPIO2_"))
                                    {
                                        padRow.HWNAME = "GPIO2";
                                        padRow.USERNAME = padRow.HWNAME + "@" + padRow.DeviceRow.I2C_ADDRESS.ToString("X2");
                                    }
                                    else if (padRow.HWNAME.StartsWith("GPIO3_"))
                                    {
                                        padRow.HWNAME = "GPIO3";
                                        padRow.USERNAME = padRow.HWNAME + "@" + padRow.DeviceRow.I2C_ADDRESS.ToString("X2");
                                    }
                                    else if (padRow.HWNAME.StartsWith("GPIO6"))
                                    {
                                        padRow.HWNAME = "SYNC";
                                        padRow.USERNAME = padRow.HWNAME + "@" + padRow.DeviceRow.I2C_ADDRESS.ToString("X2");
                                    }
                                }
                            }
                        }

                        if (tempVer == 15)  //www.2.5 Disable blackbox write for predefined states
                        {
                            tempVer++;
                            // Step 15, ADM1260 only: black box writes are switched off for the
                            // predefined states.
                            if (tempDs.Device.Count > 0 && ClassAdmChip.isAdm1260Compatible(tempDs.Device.First()))
                            {
                                foreach (DataSetPrj.VirtualStateRow stateRow in tempDs.VirtualState.Where(r => r.IsAdm1260PredefinedState))
                                {
                                    stateRow.BBWRITE_ENABLE = false;
                                }
                            }
                        }
                        if (tempVer == 16)  //www.2.7 Now always check Glitch Filter bit to 1
                        {
                            tempVer++;
                            // Step 16, ADM1260 only: the GF bitfield of every SFD configuration
                            // register is set to 1 where it was 0.
                            if (tempDs.Device.Count > 0 && ClassAdmChip.isAdm1260Compatible(tempDs.Device.First()))
                            {
                                foreach (var aspBitFieldRow in tempDs.BitFieldSetting.Where(r => 
                                    r.BITFIELD_FULLNAME.StartsWith("CONFIG_REGISTERS:SFD") && 
                                    r.BITFIELD_FULLNAME.EndsWith("CFG:GF")))
                                {
                                    if (Int32.Parse(aspBitFieldRow.VALUE) == 0)
                                    {
                                        aspBitFieldRow.VALUE = "1";
                                    }
                                }
                            }
                        }
                        if (tempVer == 17)  //aardvark gui 2.8
                        {
                            tempVer++;
                            if (tempDs.Device.Count > 0 && ClassAdmChip.isAdm1260Compatible(tempDs.Device.First()))
                            {
                                List<DataSetPrj.RegisterRow> aspRegRows = tempDs.Register.Where(r => r.FULL_NAME.StartsWith("CONFIG_REGISTERS:SFDV") && r.FULL_NAME.EndsWith("CFG")).ToList();
                                aspRegRows.AddRange(tempDs.Register.Where(r => r.FULL_NAME.StartsWith("CONFIG_REGISTERS:SFDX") && r.FULL_NAME.EndsWith("CFG")).ToList());
                                foreach (var aspRegRow in aspRegRows)
                                {
                                    int regVal = Int32.Parse(aspRegRow.VALUE, System.Globalization.NumberStyles.HexNumber);
                                    // Step 17, ADM1260 only: in each SFDV or SFDX CFG register
                                    // whose bits 2 to 4 are all zero, bit 2 is set. "41" becomes
                                    // 0x45 and is stored as "45".
                                    if ((regVal & 0x1C) == 0)
                                    {
                                        regVal |= 4;
                                        aspRegRow.VALUE = regVal.ToString("X2");
                                    }
                                }
                            }
                        }
                        if (tempVer == 18)  //aardvark gui 2.9, remove enable rollcall default setting
                        {
                            tempVer++;
                            // Step 18 sets EnableRollCall to false on the first virtual sequence
                            // when it is null.
                            DataSetPrj.VirtualSequenceRow vsRow = tempDs.VirtualSequence[0];
                            if (vsRow.IsEnableRollCallNull())
                            {
                                vsRow.EnableRollCall = false;
                            }
                        }
                        if (tempVer == 19)  //aardvark gui 2.12, always include GPIO_STATUS and PDIO_STATUS
                        {
                            tempVer++;
                            // Step 19, ADM1266 only: adds the PDIO_STATUS and GPIO_STATUS
                            // registers and their bitfield settings from each device's definition.
                            if (tempDs.Device.Count > 0 && ClassAdmChip.isAdm1266Compatible(tempDs.Device.First()))
                            {
                                List<string> regNames = new List<string>();
                                regNames.Add("PMBUS:PDIO_STATUS");
                                regNames.Add("PMBUS:GPIO_STATUS");
                                foreach (var aspDevRow in tempDs.Device)
                                {
                                    foreach (var newRegName in regNames)
                                    {
                                        var devReg = aspDevRow.DataSetDevice.Register.FirstOrDefault(r => r.FullName.Equals(newRegName));
                                        if (devReg != null)
                                        {
                                            DataSetPrj.RegisterRow regRow = tempDs.Register.NewRegisterRow();
                                            regRow.DEVICE_ID = aspDevRow.ID;
                                            regRow.ADDRESS = devReg.Address;
                                            regRow.FULL_NAME = devReg.FullName;
                                            regRow.VALUE = int.Parse(devReg.ResetValue).ToString("X");
                                            regRow.WIDTH = devReg.Width;
                                            tempDs.Register.AddRegisterRow(regRow);

                                            foreach (var aspBfRow in aspDevRow.DataSetDevice.BitField.Where(r => r.FullName.StartsWith(newRegName)))
                                            {
                                                var newBfSettingRow = tempDs.BitFieldSetting.NewBitFieldSettingRow();
                                                newBfSettingRow.DEVICE_ID = aspDevRow.ID;
                                                newBfSettingRow.BITFIELD_FULLNAME = aspBfRow.FullName;
                                                newBfSettingRow.VALUE = aspBfRow.DefaultValue;
                                                tempDs.BitFieldSetting.AddBitFieldSettingRow(newBfSettingRow);
                                                
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (tempVer == 20)  //add BB_CONFIGURATION and MARGIN_RAMP_STEP
                        {
                            tempVer++;
                            // Step 20 does the same for BB_CONFIGURATION and MARGIN_RAMP_STEP.
                            if (tempDs.Device.Count > 0 && ClassAdmChip.isAdm1266Compatible(tempDs.Device.First()))
                            {
                                List<string> regNames = new List<string>();
                                regNames.Add("PMBUS:BB_CONFIGURATION");
                                regNames.Add("PMBUS:MARGIN_RAMP_STEP");
                                foreach (var aspDevRow in tempDs.Device)
                                {
                                    foreach (var newRegName in regNames)
                                    {
                                        var devReg = aspDevRow.DataSetDevice.Register.FirstOrDefault(r => r.FullName.Equals(newRegName));
                                        if (devReg != null)
                                        {
                                            DataSetPrj.RegisterRow regRow = tempDs.Register.NewRegisterRow();
                                            regRow.DEVICE_ID = aspDevRow.ID;
                                            regRow.ADDRESS = devReg.Address;
                                            regRow.FULL_NAME = devReg.FullName;
                                            regRow.VALUE = int.Parse(devReg.ResetValue).ToString("X");
                                            regRow.WIDTH = devReg.Width;
                                            tempDs.Register.AddRegisterRow(regRow);

                                            foreach (var aspBfRow in aspDevRow.DataSetDevice.BitField.Where(r => r.FullName.StartsWith(newRegName)))
                                            {
                                                var newBfSettingRow = tempDs.BitFieldSetting.NewBitFieldSettingRow();
                                                newBfSettingRow.DEVICE_ID = aspDevRow.ID;
                                                newBfSettingRow.BITFIELD_FULLNAME = aspBfRow.FullName;
                                                newBfSettingRow.VALUE = aspBfRow.DefaultValue;
                                                tempDs.BitFieldSetting.AddBitFieldSettingRow(newBfSettingRow);

                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (tempVer == 21)  //rebuild PDIO_STATUS and GPIO_STATUS bitfield settings
                        {
                            tempVer++;
                            // Step 21, ADM1266 only: for each device, removes its PDIO_STATUS and
                            // GPIO_STATUS bitfield settings when any register row of the project
                            // has that name. It then recreates them from the definition with
                            // default values.
                            if (tempDs.Device.Count > 0 && ClassAdmChip.isAdm1266Compatible(tempDs.Device.First()))
                            {
                                List<string> regNames = new List<string>();
                                regNames.Add("PMBUS:PDIO_STATUS");
                                regNames.Add("PMBUS:GPIO_STATUS");
                                foreach (var devRow in tempDs.Device)
                                {
                                    foreach (var newRegName in regNames)
                                    {
                                        //Remove existing bitfield settings of the register
                                        if (tempDs.Register.FirstOrDefault(r => r.FULL_NAME.StartsWith(newRegName)) != null)
                                        {
                                            foreach (var bfSettingRow in tempDs.BitFieldSetting.Where(r => 
                                                r.BITFIELD_FULLNAME.StartsWith(newRegName) && 
                                                r.DeviceRow == devRow).ToArray())
                                            {
                                                // ToArray fixes the list of rows before they are
                                                // removed from the table.
                                                tempDs.BitFieldSetting.Rows.Remove(bfSettingRow);
                                            }
                                        }
                                        //Restore them from device definition
                                        if (devRow.DataSetDevice.Register.FirstOrDefault(r => r.FullName.Equals(newRegName)) != null)
                                        {
                                            foreach (var aspBfRow in devRow.DataSetDevice.BitField.Where(r => r.FullName.StartsWith(newRegName)))
                                            {
                                                var newBfSettingRow = tempDs.BitFieldSetting.NewBitFieldSettingRow();
                                                newBfSettingRow.DEVICE_ID = devRow.ID;
                                                newBfSettingRow.BITFIELD_FULLNAME = aspBfRow.FullName;
                                                newBfSettingRow.VALUE = aspBfRow.DefaultValue;
                                                tempDs.BitFieldSetting.AddBitFieldSettingRow(newBfSettingRow);
                                            
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (tempVer == 22)  //renames TDO/TDI
                        {
                            tempVer++;

                            // Step 22 renames the TDI, TDO, TMS_SWD and TCK_SWCLK pads to GPIO9 to
                            // GPIO12; the last two also take the definition's object maps.
                            // USERNAME is left as it was.
                            foreach (var padRow in tempDs.Pad)
                            {
                                if (padRow.HWNAME == "TDI")
                                {
                                    padRow.HWNAME = "GPIO9";
                                }
                                else if (padRow.HWNAME == "TDO")
                                {
                                    padRow.HWNAME = "GPIO10";
                                }
                                else if (padRow.HWNAME == "TMS_SWD")
                                {
                                    padRow.HWNAME = "GPIO11";
                                    padRow.OBJECT_MAPS = padRow.DevicePadRow.ObjectMaps;
                                }
                                else if (padRow.HWNAME == "TCK_SWCLK")
                                {
                                    padRow.HWNAME = "GPIO12";
                                    padRow.OBJECT_MAPS = padRow.DevicePadRow.ObjectMaps;
                                }
                            }
                        }
                        if (tempVer == 23) //special for some schema ver that BitFieldSetting table is not correct
                        {
                            tempVer++;
                            // Steps 23, 25, 27, 28 and 29 resynchronise the register and bitfield
                            // tables with the definitions.
                            AutoUpdateRegAndBitfieldTables(tempDs);
                        }

                        if (tempVer == 24) //special for some schema ver that MFR Revision is not reset to default
                        {
                            tempVer++;
                            // Step 24, ADM1260 only: MFR_REVISION is reset to "0.00" on every
                            // device.
                            if (tempDs.Device.Any() && ClassAdmChip.isAdm1260Compatible(tempDs.Device.First()))
                            {
                                foreach (var devRow in tempDs.Device)
                                {
                                    devRow.MFR_REVISION = "0.00";
                                }
                            }
                        }
                        if (tempVer == 25) //www.2.17 Add BB_CONFIGURATION setting for 1266
                        {
                            tempVer++;
                            AutoUpdateRegAndBitfieldTables(tempDs);
                        }
                        if (tempVer == 26) //www.2.18 Change timer value
                        {
                            tempVer++;
                            // Step 26: stored timer values had a unit index in the low 2 bits and
                            // a count above them, and they become a plain value. 13 is unit 1
                            // (value 1) times 3, giving 3; 10 is unit 2 (value 5) times 2, giving
                            // 10.
                            double[] timerUnits = new double[] { 0.1, 1, 5, 20 };

                            foreach (var ruleRow in tempDs.Adm1266Rule.Where(r => r.RuleUIType == Adm1266RuleUIType.ForTimer || r.RuleUIType == Adm1266RuleUIType.Timer)) //look for timeout value
                            {
                                uint unit = (uint)ruleRow.TimeoutValue & 3;
                                uint mul = (uint)ruleRow.TimeoutValue >> 2;
                                ruleRow.TimeoutValue = timerUnits[unit] * mul;
                            }

                            foreach (var actionRow in tempDs.Adm1266Action.Where(r => r.ActionUIType == Adm1266ActionUIType.SetTimer)) //look for set timer value
                            {
                                uint unit = (uint)actionRow.TimerValue & 3;
                                uint mul = (uint)actionRow.TimerValue >> 2;
                                actionRow.TimerValue = timerUnits[unit] * mul;
                            }
                        }
                        if (tempVer == 27)  //www.2.21 added TIMERCFG bits in 1266, originally the 3 bits at bit 4..6 are wrong
                        {
                            tempVer++;
                            AutoUpdateRegAndBitfieldTables(tempDs);
                        }
                        if (tempVer == 28)  //www.2.23 added MFR and CML status bits in 1266
                        {
                            tempVer++;
                            AutoUpdateRegAndBitfieldTables(tempDs);
                        }
                        if (tempVer == 29)  //www.2.30 Fix SYSFAULT_CONFIGURATION box width
                        {
                            tempVer++;
                            AutoUpdateRegAndBitfieldTables(tempDs);
                        }

                        // Once upgraded, the file is stamped with the current schema, so the next
                        // save writes version 30.
                        DataSetPrj.ProjectRow projRow = tempDs.Project.First();   //Newly save should use current version
                        projRow.SchemaVersion = 30.ToString();

                    }
                    else
                    {
                        return false;
                    }
                }

                // LastI2cAddress starts equal to the stored address for each device.
                foreach (var devRow in tempDs.Device)
                {
                    devRow.LastI2cAddress = devRow.I2C_ADDRESS;
                }

                // projectOpening is raised only after parsing and upgrading succeeded, so a
                // declined upgrade or a bad file never disturbs listeners.
                projectOpening.Invoke();

                //Open project after all xml is readed in case user cancel opening on upgrading
                this.DsPrj = tempDs;

                DevicesWithRegChanged.Clear();
                // An upgraded project counts as unsaved, so the user is asked to save it in the
                // new schema. The register and sequence flags are cleared through their fields,
                // which has the same effect as their setters, since those raise nothing.
                ProjectChangedAfterLastSave = hasBeenUpgraded;
                m_projectRegChangedAfterLastSave = false;
                m_projectSeqChangedAfterLastSave = false;
                ProjectChangedAfterLastProgram = false;

                
                // Handlers are attached after the flags are reset.
                RegisterProjectChanged();
                
                // The path the file was read from replaces a stored path that differs, so a moved
                // file is saved back where it now lives.
                if (DsPrj.Project.First().ProjectFile != fileName)
                {
                    //Update datarow to avoid saving change
                    DsPrj.Project.First().ProjectFile = fileName;
                }
                // The opened file moves to the top of the recent list, which also writes the
                // settings file.
                UpdateRecentFileList(fileName, true);
                return true;
            }

        }

        /// <summary>
        /// Brings the Register and BitFieldSetting tables in line with the device definitions. Rows
        /// with no definition are removed, missing ones are added for every device, register
        /// addresses follow the definition, and bitfield values that an enumeration does not allow
        /// go back to the default. The first device's definition is used for all devices.
        /// </summary>
        private void AutoUpdateRegAndBitfieldTables(DataSetPrj _dsPrj)
        {

            //There's no fixed rule that can tell if a table needs update, simply regenerate all the tables
            if (_dsPrj.Device.Any())
            {
                //1. Remove invalid rows
                int idx = 0;
                // idx advances only when a row is kept, because removing a row shifts the next one
                // into the same index.
                while (idx < _dsPrj.Register.Count)
                {
                    DataSetPrj.RegisterRow regRow = _dsPrj.Register[idx];
                    if (regRow.DevRegisterRow == null) { _dsPrj.Register.RemoveRegisterRow(regRow); }
                    else { idx++; }
                }

                //2. Add missing rows
                foreach (var devRegRow in _dsPrj.Device.First().DataSetDevice.Register)
                {
                    // The same width rule as in AddDevice: only registers whose width parses to 0
                    // are left out.
                    int width = 0;
                    if ((!int.TryParse(devRegRow.Width, out width)) || width != 0)
                    {
                        foreach (var devRow in _dsPrj.Device)
                        {
                            // A register is added for a device only when that device has no row
                            // with the same full name, so running the method twice adds nothing.
                            if (!_dsPrj.Register.Any(r => r.DeviceRow == devRow && r.FULL_NAME == devRegRow.FullName))
                            {
                                DataSetPrj.RegisterRow newRow = _dsPrj.Register.NewRegisterRow();
                                newRow.DEVICE_ID = devRow.ID;
                                newRow.ADDRESS = devRegRow.Address;
                                newRow.FULL_NAME = devRegRow.FullName;
                                newRow.VALUE = int.Parse(devRegRow.ResetValue).ToString("X");
                                newRow.WIDTH = devRegRow.Width;
                                _dsPrj.Register.AddRegisterRow(newRow);
                            }
                        }
                    }
                }

                //3. Remove invalid rows
                {
                    int i = 0;
                    while (i < _dsPrj.BitFieldSetting.Count)
                    {
                        DataSetPrj.BitFieldSettingRow row = _dsPrj.BitFieldSetting[i];
                        if (row.DevBitFieldRow == null) { _dsPrj.BitFieldSetting.RemoveBitFieldSettingRow(row); }
                        else { i++; }
                    }
                }

                foreach (var devBfRow in _dsPrj.Device.First().DataSetDevice.BitField)
                {
                    int width = 0;
                    if ((!int.TryParse(devBfRow.Width, out width)) || width != 0)
                    {
                        //Add missing rows
                        foreach (var devRow in _dsPrj.Device)
                        {
                            // Bitfield settings are found by device ID and full name, so an
                            // existing setting keeps its value.
                            if (_dsPrj.BitFieldSetting.FindByDEVICE_IDBITFIELD_FULLNAME(devRow.ID, devBfRow.FullName) == null)
                            {
                                DataSetPrj.BitFieldSettingRow bfSettingRow = _dsPrj.BitFieldSetting.NewBitFieldSettingRow();
                                bfSettingRow.DEVICE_ID = devRow.ID;
                                bfSettingRow.BITFIELD_FULLNAME = devBfRow.FullName;
                                bfSettingRow.VALUE = devBfRow.DefaultValue;
                                _dsPrj.BitFieldSetting.AddBitFieldSettingRow(bfSettingRow);
                                bfSettingRow.UpdateRegisterValue(true);
                            }
                        }
                    }
                }

                //4. change register addr
                foreach (var regRow in _dsPrj.Register)
                {
                    // Register addresses follow the definition wherever they differ.
                    if (regRow.ADDRESS != regRow.DevRegisterRow.Address)
                    {
                        regRow.ADDRESS = regRow.DevRegisterRow.Address;
                    }
                }

                //5. change bitfield setting
                foreach (var bfSettingRow in _dsPrj.BitFieldSetting)
                {
                    var devBfRow = bfSettingRow.DevBitFieldRow;
                    var bfValRows = devBfRow.EnumElementRows;
                    if (bfValRows != null)
                    {
                        // Only bitfields with enumerated values are checked. A value outside the
                        // list that also differs from the default is reset; free-form bitfields
                        // keep any value.
                        if (!bfValRows.Any(r => r.Value == bfSettingRow.VALUE) &&
                            bfSettingRow.VALUE != devBfRow.DefaultValue)
                        {
                            bfSettingRow.VALUE = devBfRow.DefaultValue;
                            bfSettingRow.UpdateRegisterValue(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns Yes when there is nothing to save, so callers go ahead. Otherwise it returns the
        /// user's answer, after saving on Yes; a Yes whose save did not complete gives Cancel.
        /// </summary>
        private AppMessageResult WarnProjectDataSetChanged()
        {
            if (DsPrj != null && ProjectChangedAfterLastSave)
            {
                var result = AppMessage.Raise(AppMessageType.InstantYesNoCancel, Properties.Resources.MsgConfirmToSaveProject);
                if (result == AppMessageResult.Yes)
                {
                    SaveProjectDataSet(false);
                    // SaveProjectDataSet shows its own errors instead of throwing. A save that
                    // failed, or was cancelled in the file dialog, is therefore detected by the
                    // flag still being set.
                    if (ProjectChangedAfterLastSave) { return AppMessageResult.Cancel; }
                }
                return result;
            }
            return AppMessageResult.Yes;
        }

        /// <summary>
        /// Writes the open project to its .ssp file, asking for a path when the stored file does
        /// not exist or saveAs is set. GUIDs and editor details are renewed only for the kinds of
        /// change recorded since the last save. Errors are shown as a message rather than thrown.
        /// </summary>
        public void SaveProjectDataSet(bool saveAs = false)
        {
            try
            {
                if (DsPrj != null)
                {
                    // projectSaving is raised before the path check, so listeners run even when
                    // the user then cancels the dialog.
                    projectSaving.Invoke();

                    DataSetPrj.ProjectRow projRow = ClassStatic.DbWrapper.DsPrj.Project.Rows[0] as DataSetPrj.ProjectRow;
                    // Cancelling the dialog returns with all dirty flags still set.
                    if (!File.Exists(projRow.ProjectFile) || saveAs)
                    {
                        SaveFileDialog sfd = new SaveFileDialog()
                            {
                                Filter = "Super Sequencer Design File |*.ssp"
                            };
                        sfd.InitialDirectory = this.DsAppSettings.AppSettings.Count > 0 ? this.DsAppSettings.AppSettings.First().LastProjectFolder : sfd.InitialDirectory;
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            // ".ssp" is appended when missing, so "board" is saved as "board.ssp".
                            projRow.ProjectFile = sfd.FileName.EndsWith(".ssp") ? sfd.FileName : sfd.FileName + ".ssp"; //Project file extension
                            // The empty file is created at once; the XML is written into it below.
                            File.Create(projRow.ProjectFile).Close();
                            if (this.DsAppSettings.AppSettings.Rows.Count > 0)
                            {
                                this.DsAppSettings.AppSettings.First().LastProjectFolder = Path.GetDirectoryName(sfd.FileName);
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    // A new project Guid marks every saved change. RegGuid and SeqGuid change only
                    // with register or sequence edits, so saving after other edits keeps the same
                    // SeqGuid.
                    if (ProjectChangedAfterLastSave)
                    {
                        projRow.Guid = Guid.NewGuid().ToString();
                        projRow.LastSavedDate = DateTime.Now.ToShortDateString() + ", " + DateTime.Now.ToShortTimeString();
                        projRow.LastEditor = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                        projRow.EditedbySWVersion = Application.ProductVersion;
                    }

                    if (ProjectRegChangedAfterLastSave)
                    {
                        projRow.RegGuid = Guid.NewGuid().ToString();
                    }

                    if (ProjectSeqChangedAfterLastSave)
                    {
                        projRow.SeqGuid = Guid.NewGuid().ToString();
                    }

                    // The schema is left out of the file; only the data is written.
                    DsPrj.WriteXml(projRow.ProjectFile, XmlWriteMode.IgnoreSchema);
                    // The flags are cleared only after the file was written; an exception above
                    // leaves them set.
                    ProjectChangedAfterLastSave = false;
                    ProjectRegChangedAfterLastSave = false;
                    ProjectSeqChangedAfterLastSave = false;

                    projectSaved();

                    UpdateRecentFileList(projRow.ProjectFile, true);
                }
            }
            catch (Exception ex)
            {
                AppMessage.Raise(AppMessageType.InstantError, ex.Message);
            }
        }

        /// <summary>
        /// The first five columns of the settings row hold the recent-file list, newest first.
        /// Adding moves the file to the front: adding C to [A, B, C, D, E] gives [C, A, B, D, E].
        /// Removing B gives [A, C, D, E], with the fifth column emptied.
        /// </summary>
        private void UpdateRecentFileList(string file, bool isAddingFile)
        {
            var firstRow = this.DsAppSettings.AppSettings.FirstOrDefault();
            List<string> recentFiles = new List<string>() { firstRow[0].ToString(), firstRow[1].ToString(), firstRow[2].ToString(), firstRow[3].ToString(), firstRow[4].ToString() };
            if (recentFiles.Contains(file)) { recentFiles.Remove(file); }
            if (isAddingFile) { recentFiles.Insert(0, file); }
            else { firstRow[4] = string.Empty; }
            // After a removal only four entries remain, so only four columns are written back.
            int count = isAddingFile ? 5 : 4;
            for (int i = 0; i < count; i++) { firstRow[i] = recentFiles[i]; }
            projectRecentFilesChanged.Invoke();
            //Always save application setting to xml to keep it update
            string appSettingFolder = ClassStatic.APP_DATA_PATH + "\\Settings";
            if (!Directory.Exists(appSettingFolder)) { Directory.CreateDirectory(appSettingFolder); }
            string appSettingPath = appSettingFolder + "\\" + ClassStatic.APP_SETTING_FILE;
            // The settings file is written on every change of the list, and its folder is created
            // if needed.
            ClassStatic.DbWrapper.DsAppSettings.WriteXml(appSettingPath);
        }

        /// <summary>
        /// Programs each device of the open project from devsData, the per-device tables from a
        /// compile, then optionally restarts the sequence. It returns false at the first device
        /// that fails. After all succeed it returns true and clears ProjectChangedAfterLastProgram.
        /// </summary>
        public bool ProgramDevices(List<byte[,]> devsData, bool restart = true, bool restartWithDebug = false, bool hitlessReset = false)
        {
            try
            {
                ClassStatic.MainWindow.Enabled = false;
                if (ClassAdmChip.isAdm1266Compatible(FirstDevType))
                {
                    // ADM1266 chips receive the current UTC time through the first device before
                    // programming.
                    ClassAdmChip.Set1266TimeStamp(ClassStatic.DbWrapper.DsPrj.Device[0], DateTime.UtcNow);
                }
                // The sequence is paused before any device is written; hitlessReset is passed on
                // with the pause.
                ClassAdmChip.PauseSequence(ClassStatic.DbWrapper.DsPrj, true, hitlessReset);
                DataSetPrj.DeviceRow firstTokenDevRow = null;
                int firstTokenDevIdx = -1;
                // Keys are device indexes in the project table, which are also the device's row
                // indexes in devsData.
                Dictionary<int, DataSetPrj.DeviceRow> orderedDevRows = new Dictionary<int,DataSetPrj.DeviceRow>();
                for (int dev = 0; dev < ClassStatic.DbWrapper.DsPrj.Device.Count; dev++)
                {
                    DataSetPrj.DeviceRow devRow = ClassStatic.DbWrapper.DsPrj.Device[dev];
                    if (devRow.IsFirstToken)
                    {
                        firstTokenDevRow = devRow;
                        firstTokenDevIdx = dev;
                    }
                    else
                    {
                        orderedDevRows.Add(dev, devRow);
                    }
                }
                // The device marked as first token is added after all the others.
                if (firstTokenDevRow != null)
                {
                    orderedDevRows.Add(firstTokenDevIdx, firstTokenDevRow);
                }

                //Write sequencer
                foreach (var kvp in orderedDevRows)
                {
                	bool result = true;
                	if (ClassAdmChip.isAdm1260Compatible(kvp.Value))
                	{
                		result = ClassAdmChip.Program1260(kvp.Key, kvp.Value.I2C_ADDRESS, devsData);
                	}
                	else if (ClassAdmChip.isAdm1266Compatible(kvp.Value))
                	{
                		result = ClassAdmChip.Program1266(kvp.Key, kvp.Value.I2C_ADDRESS, devsData);
                	}
                	// A failed device ends the call after an error naming its address. Devices
                	// after it are not written, and the program-dirty flag stays set.
                	if (!result)
                	{
                		AppMessage.Raise(AppMessageType.InstantError, string.Format(Properties.Resources.ErrMsgFailedToProgramDevice, kvp.Value.I2C_ADDRESS));
                        return false;
                	}

                }

                // The restart shows a one-step progress bar and waits 50 ms before the bar is
                // hidden.
                if (restart)
                {
                    try
                    {
                        ClassStatic.InitProgress(0, 1, Properties.Resources.StatusRestartSequence);
                        ClassAdmChip.RestartSequence(ClassStatic.DbWrapper.DsPrj, restartWithDebug, false);
                        ClassStatic.SetProgressValue(1);
                        System.Threading.Thread.Sleep(50);
                    }
                    finally
                    {
                        ClassStatic.HideProgress(true);
                    }
                }
            }
            finally
            {
                ClassStatic.MainWindow.Enabled = true;
            }
            ProjectChangedAfterLastProgram = false;
            return true;
        }
        
        /// <summary>
        /// Clears the BlackBox table with SafeClean(true), then reads the records from each device
        /// row that ClassStatic.GetValidRows returns.
        /// </summary>
        public void ReadBlackboxRecords()
        {
            DsPrj.BlackBox.SafeClean(true);
            foreach (DataSetPrj.DeviceRow devRow in ClassStatic.GetValidRows(DsPrj.Device))
            {
                ClassAdmChip.ReadBlackBox(devRow);
            }
        }

        /// <summary>
        /// Clears the local black box tables and the hex copies on every device row, then erases
        /// the records on the chips.
        /// </summary>
        public void EraseBlackboxRecords()
        {
            this.DsPrj.BlackBoxPadStatus.Clear();
            this.DsPrj.BlackBox.Clear();
            foreach (DataSetPrj.DeviceRow devRow in DsPrj.Device)
            {
                devRow.ADM1260BB = string.Empty;
                devRow.ADM1266BB = string.Empty;
            }
            ClassAdmChip.EraseBlackboxRecords(DsPrj);
        }

        /// <summary>
        /// Writes the black box records as XML into an HTML template and saves the result as a .htm
        /// file. With a saved project the file goes next to the project file, "board.ssp" giving
        /// "board-blackbox.htm". Otherwise the user picks a folder and the name is built from the
        /// device addresses, chips 0x40 and 0x41 giving "blackbox-40_41.htm". Errors are shown as a
        /// message.
        /// </summary>
        public void ExportBlackboxRecords()
        {
            try
            {
                DeviceType devType = ClassStatic.DbWrapper.FirstDevType;
                string projFile = ClassStatic.DbWrapper.DsPrj.Project.First().ProjectFile;
                string exportFileName;
                if (File.Exists(projFile))
                {
                    Path.GetDirectoryName(projFile);
                    exportFileName = Path.Combine(Path.GetDirectoryName(projFile), Path.GetFileNameWithoutExtension(projFile) + "-blackbox");
                }
                else
                {
                    FolderBrowserDialog fbd = new FolderBrowserDialog();
                    if (fbd.ShowDialog() != DialogResult.OK) { return; }
                    string df = string.Join("_", ClassStatic.DbWrapper.DsPrj.Device.Select(d => d.I2C_ADDRESS.ToString("X2")).ToArray());
                    exportFileName = Path.Combine(fbd.SelectedPath, "blackbox-" + df);
                }

                StringBuilder recordXml = new StringBuilder();
                XmlWriter xmlWriter = XmlWriter.Create(recordXml);
                xmlWriter.WriteStartElement("Records");

                xmlWriter.WriteStartElement("Rails");
                // Rails appear in display order, and only rails with a monitor or enable pad are
                // written.
                foreach (var railRow in ClassStatic.DbWrapper.DsPrj.SupplyRail.OrderBy(r => r.DISPLAY_ORDER))
                {
                    if (!railRow.MonitorPadIsEmpty || !railRow.EnablePadIsEmpty)
                    {
                        xmlWriter.WriteStartElement("Rail");
                        xmlWriter.WriteAttributeString("Name", railRow.NAME);
                        xmlWriter.WriteAttributeString("IsSignal", railRow.IsSignal.ToString().ToLower());
                        xmlWriter.WriteAttributeString("Monitor", railRow.MONITOR_PAD);
                        xmlWriter.WriteAttributeString("Control", railRow.ENABLE_PAD);
                        xmlWriter.WriteAttributeString("Polarity", railRow.Polarity.ToString());
                        xmlWriter.WriteEndElement();
                    }
                }
                xmlWriter.WriteEndElement();    //End of Rails

                // Records are ordered by record ID and, within one ID, by device address.
                foreach (var bbRow in ClassStatic.DbWrapper.DsPrj.BlackBox.OrderBy(r => r.RecordId).ThenBy(r=>r.DeviceRow.I2C_ADDRESS))
                {
                    string exitState, exitOn, triggerSource;
                    bbRow.GetTriggerInformation(ClassStatic.MainWindow.fmAdm1260Sequence.devSeqTables, out exitState, out exitOn, out triggerSource);
                    xmlWriter.WriteStartElement("Record");
                    string recordId = bbRow.RecordId.ToString();
                    // ADM1260 records are numbered per device, so the ID carries the device
                    // address, as in "3@40".
                    if (ClassAdmChip.isAdm1260Compatible(devType)) { recordId += "@" + bbRow.DeviceRow.I2C_ADDRESS.ToString("X2"); }
                    string devAddr = "0x" + bbRow.DeviceRow.I2C_ADDRESS.ToString("X2");
                    xmlWriter.WriteAttributeString("RecordId", recordId);
                    xmlWriter.WriteAttributeString("DeviceAddress", devAddr);
                    // A timestamp is written for ADM1266 records and for live ADM1260 records.
                    if (ClassAdmChip.isAdm1266Compatible(devType) || bbRow.IsLive)
                    {
                        string tempTimeStamp;
                        // Timestamps in or before 2010 are taken as time elapsed since the 1970
                        // start and written as a duration. A value 2 days, 4 hours, 5 minutes and
                        // 6 seconds past that start is written "2d:4h:5m:6s".
                        if (bbRow.TimeStamp.Year <= 2010)
                        {
                            DateTime dt1 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                            var ts = bbRow.TimeStamp - dt1;
                            tempTimeStamp = string.Format("{0}d:{1}h:{2}m:{3}s", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
                        }
                        else
                        {
                            tempTimeStamp = string.Format("{0}", bbRow.TimeStamp);
                        }
                        xmlWriter.WriteAttributeString("TimeStamp", tempTimeStamp);
                    }
                    if (ClassAdmChip.isAdm1266Compatible(devType))
                    {
                        xmlWriter.WriteAttributeString("PowerUpCount", bbRow.PowerUpCounter.ToString());
                    }
                    xmlWriter.WriteAttributeString("Status", ((BlackBoxRecordStatus)bbRow.RecordStatus).ToDisplayString());
                    xmlWriter.WriteAttributeString("ExitState", exitState);
                    xmlWriter.WriteAttributeString("ExitCondition", exitOn);
                    xmlWriter.WriteAttributeString("TriggerSource", triggerSource);

                    var bbStatusRows = bbRow.GetBlackBoxPadStatusRows();
                    Dictionary<int, List<string[]>> bbStatusList = new Dictionary<int, List<string[]>>();
                    
                    // One Pin element is written per black box pad status row, with the fault,
                    // warning, ADC warning, input and output states as display text.
                    for (int padNo = 0; padNo < bbStatusRows.Length; padNo++)
                    {
                        var bbStatusRow = bbStatusRows[padNo];
                        xmlWriter.WriteStartElement("Pin");
                        xmlWriter.WriteAttributeString("HwName", bbStatusRow.PadRow.HWNAME);
                        xmlWriter.WriteAttributeString("UserName", bbStatusRow.PadRow.USERNAME);
                        xmlWriter.WriteAttributeString("Fault", ((SupplyPadDisplayStatus)bbStatusRow.FaultStatus).ToDisplayString());
                        xmlWriter.WriteAttributeString("Warning", ((SupplyPadDisplayStatus)bbStatusRow.WarningStatus).ToDisplayString());
                        xmlWriter.WriteAttributeString("AdcWarning", ((SupplyPadDisplayStatus)bbStatusRow.LimitWarningStatus).ToDisplayString());
                        xmlWriter.WriteAttributeString("InputStatus", ((DigitalPadDisplayStatus)bbStatusRow.DigitalInStatus).ToDisplayString());
                        xmlWriter.WriteAttributeString("OutputStatus", ((DigitalPadDisplayStatus)bbStatusRow.DigitalOutStatus).ToDisplayString());
                        xmlWriter.WriteEndElement();//</Pin>
                    }

                    xmlWriter.WriteEndElement();//</Record>
                }

                xmlWriter.WriteEndElement();//</Records>
                xmlWriter.Close();

                string export = recordXml.ToString();

                // The template chosen by the project family receives the XML in place of "{0}".
                string template = string.Empty;
                if (ClassAdmChip.isAdm1260Compatible(devType)) { template = Properties.Resources.ADM1260BlackBox; }
                else if (ClassAdmChip.isAdm1266Compatible(devType)) { template = Properties.Resources.ADM1266BlackBox_712.Replace("{0}", export); }
                string result = template.Replace("{0}", export);

                var htmlPath = Path.ChangeExtension(exportFileName, "htm");
                File.WriteAllText(htmlPath, result);
                AppMessage.Raise(AppMessageType.InstantInfo, "Export finished:\r\r" + htmlPath);
            }
            catch (Exception ex)
            {
                AppMessage.Raise(AppMessageType.InstantError, ex.Message);
            }
        }

        /// <summary>
        /// Loads black box data from a .dat file into the open project. The first line names the
        /// family; each further line holds one device. The two characters after the first give its
        /// hex address, and the text from the fifth character on is its record data in hex.
        /// </summary>
        public void ImportBlackboxRecords()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Data File(*.dat)|*.dat";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                using (StreamReader sr = new StreamReader(ofd.OpenFile()))
                {
                    string header = sr.ReadLine();
                    bool isAdm1260 = false;
                    bool isAdm1266 = false;
                    // The header is checked before the try block below, so a wrong header throws
                    // the incorrect-file error directly.
                    if (header.Equals("@ADM1260", StringComparison.OrdinalIgnoreCase))
                    {
                        isAdm1260 = true;
                    }
                    else if (header.Equals("@ADM1266", StringComparison.OrdinalIgnoreCase))
                    {
                        isAdm1266 = true;
                    }
                    else
                    {
                        throw new Exception(Properties.Resources.ErrMsgIncorrectBlackBoxFile);
                    }

                    try
                    {
                        Dictionary<DataSetPrj.DeviceRow, string> devicesAsp = new Dictionary<DataSetPrj.DeviceRow, string>();

                        while (!sr.EndOfStream)
                        {
                            string content = sr.ReadLine();
                            // For a line such as "#4F:0A1B..." the address is 0x4F and the data
                            // starts with "0A1B". The address must belong to a device of the open
                            // project.
                            string devStr = content.Substring(1, 2);
                            string content1 = content.Substring(4);
                            byte address = byte.Parse(devStr, System.Globalization.NumberStyles.HexNumber);
                            DataSetPrj.DeviceRow devRow = ClassStatic.DbWrapper.DsPrj.Device.FirstOrDefault(d => d.I2C_ADDRESS == address);
                            if (devRow == null)
                            {
                                throw new Exception("Current project does not contain device in blackbox record(s), please open original project that generates this record data.");
                            }
                            // Two lines for the same device make Add throw, which surfaces as the
                            // incorrect-file error.
                            devicesAsp.Add(devRow, content1);
                        }
                        sr.Close();

                        // Existing records are cleared only after the whole file has been read and
                        // matched.
                        ClassStatic.DbWrapper.DsPrj.BlackBox.SafeClean(false);

                        //3. Decode data and put them into datasettable
                        foreach (var devPair in devicesAsp)
                        {
                            DataSetPrj.DeviceRow devRow = devPair.Key;
                            string data = devPair.Value;

                            if (!string.IsNullOrEmpty(data))
                            {
                                byte[] bytes = ClassStatic.HexToBytes(data);

                                // For ADM1260, the 8 bytes from offset 128 are the live record and
                                // are passed along with the full data. The hex text is also stored
                                // on the device row.
                                if (isAdm1260)
                                {
                                    devRow.ADM1260BB = data;
                                    byte[] liveRecord = new byte[8];
                                    Array.Copy(bytes, 128, liveRecord, 0, liveRecord.Length);
                                    ClassStatic.DbWrapper.DsPrj.BlackBox.AddOrUpdateAdm1260All(devRow, bytes, liveRecord);
                                }
                                else if (isAdm1266)
                                {
                                    devRow.ADM1266BB = data;
                                    ClassStatic.DbWrapper.DsPrj.BlackBox.AddOrUpdateAdm1266All(devRow, bytes);
                                }
                            }
                        }
                        // Live records imported from a file have their timestamps cleared.
                        foreach (var bbRow in ClassStatic.DbWrapper.DsPrj.BlackBox.Where(b => b.IsLive)) { bbRow.SetTimeStampNull(); }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while reading or decoding is reported as an incorrect black
                        // box file, with the cause as inner exception.
                        throw new Exception(Properties.Resources.ErrMsgIncorrectBlackBoxFile, ex);
                    }
                }
            }
        }



        /*************************** Read Back ************************************/
        
        public void ReadPadStatus() //break one read loop into several ones, so loop lock is unlocked
        {
            // DsPrj is copied once, so the loop keeps iterating the same project even if DsPrj
            // changes during DoEvents.
            DataSetPrj dsPrj = this.DsPrj;
            foreach (var devRow in dsPrj.Device)
            {
                // ADM1266 devices are read register group by group. ADM1260 devices read ADC
                // voltage and statuses only for their active, read-back-enabled ADC input pads.
                if (ClassAdmChip.isAdm1266Compatible(devRow))
                {
                    devRow.Read1266PdioStatusFromHardware();
                    devRow.Read1266GpioStatusFromHardware();
                    devRow.Read1266MfrStatusFromHardware();
                    devRow.Read1266MfrStatus2FromHardware();
                    devRow.Read1266CmlStatusFromHardware();
                    devRow.Read1266AdcValuesFromHardware();
                    devRow.Read1266SupplyStatusFromHardware();
                    devRow.Read1266RefreshAndCrcErrorCounter();
                }
                if (ClassAdmChip.isAdm1260Compatible(devRow))
                {
                    foreach (var padRow in dsPrj.Pad.Where(p => ClassStatic.IsActive(p) && p.READ_BACK_ENABLE && p.IsDeviceAdcInputPad && p.DeviceRow == devRow))
                    {
                        padRow.GetAdcVoltage(true);
                        padRow.GetFaultStatus(true, true, true);
                        padRow.GetWarningStatus(true, true, true);
                        padRow.GetAdcWarningStatus(true, true, true);
                    }
                }

                // After each device, listeners are told and pending window messages are handled,
                // which keeps the window responsive between devices.
                padStatusUpdated.Invoke();
                Application.DoEvents();
                // If the project was closed while messages were handled, the remaining devices are
                // skipped.
                if(this.DsPrj == null) { return; } //User closes a project, stop and return
            }
            
        }
        
        public void ReadPadStatusForOneTime()
        {
            // Continuous updating is stopped first, and each device's ADC round robin is started.
            // One read then runs at once on the calling thread.
            StopPadStatusUpdate();
            padStatusUpdating.Invoke(false);
            foreach (var devRow in DsPrj.Device)
            {
                ClassAdmChip.StartAdcRoundRobin(devRow);
            }
            ReadPadStatus();
        }
        public void ReadPadStatusContinously()
        {
            // A second call while the timer runs does nothing. Otherwise the ADC round robin is
            // started on each device before polling begins.
            if (!m_statusUpdateTimer.Enabled)
            {
                padStatusUpdating.Invoke(true);
                foreach (var devRow in DsPrj.Device)
                {
                    ClassAdmChip.StartAdcRoundRobin(devRow);
                }
                ClassStatic.DbWrapper.IsUpdatingStatus = true;
                m_statusUpdateTimer.Enabled = true;
            }
        }

        public void StopPadStatusUpdate() 
        {
            // Does nothing when updating is already off. Otherwise it stops the timer, tells
            // listeners, and clears IsUpdatingStatus.
            if (m_statusUpdateTimer.Enabled)
            {
                m_statusUpdateTimer.Enabled = false;
                padStatusUpdateStopped.Invoke();
                ClassStatic.DbWrapper.IsUpdatingStatus = false;
            }
        }
        #endregion

        public void RaiseBeginBulkUpdate(object sender, BulkUpdateEventArgs args)
        {
            // The flag is set before the event is raised, so BeginBulkUpdate handlers already see
            // IsBulkUpdating as true.
            m_isBulkUpdating = true;
            BeginBulkUpdate.Invoke(sender, args);
        }

        public void RaiseEndBulkUpdate(object sender, BulkUpdateEventArgs args)
        {
            // The flag is cleared before the EndBulkUpdate handlers run.
            m_isBulkUpdating = false;
            EndBulkUpdate.Invoke(sender, args);
        }

    }
}
