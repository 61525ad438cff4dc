using System;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Dockable panel with each ADM1266 device's black-box recording, flash auto-refresh, watchdog
    /// and real-time clock settings, edited as bit fields in a property grid.
    /// </summary>
    public partial class FormAdm1266BlackBoxSettings : DockContent
    {
        /// <summary>
        /// The device bit fields shown, in this order, under each device.
        /// </summary>
        private static readonly string[] BitFieldNames =
        {
            ClassAdmChip.Adm1266_BlackboxCyclicSettingsBfName,
            ClassAdmChip.Adm1266_AutoRefreshEnableBfName,
            ClassAdmChip.Adm1266_AutoRefreshIntervalBfName,
            ClassAdmChip.Adm1266_WdtEnableBfName,
            ClassAdmChip.Adm1266_WdtTimeoutBfName,
            ClassAdmChip.Adm1266_RtsEnBfName,
            ClassAdmChip.Adm1266_XtalEnBfName,
        };

        public FormAdm1266BlackBoxSettings()
        {
            InitializeComponent();
            HideOnClose = true;

            pnlPropertyGridTop.BackColor = ClassStatic.MENU_BG_COLOR;
            // An enable setting can show or hide the settings that depend on it.
            ClassStatic.ApplyUnifiedStyle(propertyGrid, true);

            ClassStatic.DbWrapper.projectOpened += BindPropertyGrid;
            ClassStatic.DbWrapper.projectClosing += () => { propertyGrid.SelectedObject = null; };
            ClassStatic.DbWrapper.deviceAdded += (devRow) => { BindPropertyGrid(); };
            ClassStatic.DbWrapper.deviceDeleted += BindPropertyGrid;
        }

        private void BindPropertyGrid()
        {
            propertyGrid.SelectedObject = ClassStatic.CreateAdm1266DeviceProperties(ClassStatic.DbWrapper.DsPrj, BitFieldNames);
            propertyGrid.ExpandAllGridItems();
        }
    }
}
