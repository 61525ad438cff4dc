using System.Data;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Register View: one tab per project device, each holding that device's
    /// RaldarenRegisterViewTabPage. The tabs are rebuilt when a project opens and when a device is
    /// added or deleted.
    /// </summary>
    public partial class FormRegister : DockContent
    {
        public FormRegister()
        {
            InitializeComponent();
            // The form hides instead of being disposed, so the handlers below are attached once.
            HideOnClose = true;

            ClassStatic.DbWrapper.projectOpened += () =>
            {
                ClassStatic.DbWrapper.DsPrj.Register.RegisterRowChanged += Register_RegisterRowChanged;
                ClassStatic.DbWrapper.DsPrj.Device.DeviceRowChanged += Device_DeviceRowChanged;
                RebuildPages();
            };
            // Detached from the same tables before DsPrj goes away.
            ClassStatic.DbWrapper.projectClosing += () =>
            {
                ClassStatic.DbWrapper.DsPrj.Register.RegisterRowChanged -= Register_RegisterRowChanged;
                ClassStatic.DbWrapper.DsPrj.Device.DeviceRowChanged -= Device_DeviceRowChanged;
                ClearPages();
            };
            ClassStatic.DbWrapper.deviceAdded += (devRow) => { RebuildPages(); };
            ClassStatic.DbWrapper.deviceDeleted += () => { RebuildPages(); };
        }

        private void ClearPages()
        {
            foreach (TabPage page in tabDevices.TabPages.Cast<TabPage>().ToArray())
            {
                page.Dispose();
            }
            tabDevices.TabPages.Clear();
        }

        private void RebuildPages()
        {
            ClearPages();
            foreach (DataSetPrj.DeviceRow devRow in ClassStatic.GetValidRows(ClassStatic.DbWrapper.DsPrj.Device))
            {
                TabPage page = new TabPage(devRow.DisplayText);
                page.Tag = devRow;
                RaldarenRegisterViewTabPage view = new RaldarenRegisterViewTabPage(devRow);
                view.Dock = DockStyle.Fill;
                page.Controls.Add(view);
                tabDevices.TabPages.Add(page);
            }
        }

        /// <summary>
        /// Values edited online go to the device at once; values just read from it do not go
        /// back. The register grids are in virtual mode, so a changed value (typed in the view or
        /// read from the chip) is shown only once its rows are redrawn.
        /// </summary>
        private void Register_RegisterRowChanged(object sender, DataSetPrj.RegisterRowChangeEvent e)
        {
            if (e.Action != DataRowAction.Change)
            {
                return;
            }
            if (ClassDongle.IsOnlineMode && !e.Row.IsLoadingValueFromHw)
            {
                ClassAdmChip.WriteRegRam(e.Row);
            }
            TabPage page = tabDevices.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == e.Row.DeviceRow);
            DataSetDev.RegisterRow devRegRow = e.Row.DevRegisterRow;
            if (page != null && devRegRow != null)
            {
                ((RaldarenRegisterViewTabPage)page.Controls[0]).UpdateRow(devRegRow);
            }
        }

        /// <summary>
        /// Keeps the tab texts on the devices' current addresses.
        /// </summary>
        private void Device_DeviceRowChanged(object sender, DataSetPrj.DeviceRowChangeEvent e)
        {
            foreach (TabPage page in tabDevices.TabPages)
            {
                DataSetPrj.DeviceRow devRow = (DataSetPrj.DeviceRow)page.Tag;
                if (ClassStatic.IsActive(devRow))
                {
                    page.Text = devRow.DisplayText;
                }
            }
        }
    }
}
