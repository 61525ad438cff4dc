using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Rail Status: the project's rails in the status view of RaldarenSupplyRailGraphicView,
    /// read-only. The view reloads its rails when a project opens, and its status indicators
    /// follow the pad status updates themselves.
    /// </summary>
    public partial class FormRailMonitor : DockContent
    {
        public FormRailMonitor()
        {
            InitializeComponent();
            HideOnClose = true;

            // The setup view and the Add and Delete items (hidden while read-only) are left out;
            // the context menu still switches between the status and detailed status views.
            railView.RailView = RaldarenRailControl.RaldarenRailView.StatusView;
            railView.IsReadonly = true;
            railView.EnableSetupView = false;
            railView.EnableContextMenu = true;
        }
    }
}
