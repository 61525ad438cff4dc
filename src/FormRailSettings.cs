using System;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Dockable panel with the supply rails drawn in the rail view's setup view, where rails are
    /// added and deleted from its context menu (or Insert and Delete), and the selected rails'
    /// settings in the property grid.
    /// </summary>
    public partial class FormRailSettings : DockContent
    {
        public FormRailSettings()
        {
            InitializeComponent();
            HideOnClose = true;

            pnlPropertyGridTop.BackColor = ClassStatic.MENU_BG_COLOR;
            ClassStatic.ApplyUnifiedStyle(propertyGrid, true);

            railView.RailView = RaldarenRailControl.RaldarenRailView.SetupView;
            railView.EnableContextMenu = true;
            railView.EnableSetupView = true;
            railView.EnableViewSwitch = true;

            // Insert raises Adding only with a selection, the menu with or without one: a rail
            // added with a rail selected is fed by it.
            railView.Adding += (s, e) =>
            {
                AddRail(ClassStatic.DbWrapper.DsPrj, railView.SelectedRailRows.FirstOrDefault(r => !r.IsSignal));
            };
            railView.Deleting += (s, e) =>
            {
                DeleteRails(railView.SelectedRailRows);
            };
            railView.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "SelectedRailRows")
                {
                    BindPropertyGrid();
                }
            };
        }

        private void BindPropertyGrid()
        {
            DataSetPrj.SupplyRailRow[] rails = railView.SelectedRailRows.Where(r => ClassStatic.IsActive(r)).ToArray();
            if (rails.Length == 0)
            {
                propertyGrid.SelectedObject = null;
                return;
            }
            ClassStatic.AddRailsProperties(propertyGrid, rails.ToList());
            propertyGrid.ExpandAllGridItems();
        }

        /// <summary>
        /// Adds a rail named "Rail" and the lowest number no rail has, fed by the parent rail, or
        /// at the top with no parent.
        /// </summary>
        public static DataSetPrj.SupplyRailRow AddRail(DataSetPrj prj, DataSetPrj.SupplyRailRow parent)
        {
            string[] names = ClassStatic.GetValidRows(prj.SupplyRail).Select(r => r.NAME).ToArray();
            int number = 1;
            while (names.Contains("Rail" + number))
            {
                number++;
            }

            DataSetPrj.SupplyRailRow rail = prj.SupplyRail.NewRailRow();
            rail.NAME = "Rail" + number;
            rail.PARENT_ID = parent == null ? 0 : parent.ID;
            prj.SupplyRail.AddSupplyRailRow(rail);
            return rail;
        }

        /// <summary>
        /// Deletes the rails; the rails they fed move to the top.
        /// </summary>
        public static void DeleteRails(DataSetPrj.SupplyRailRow[] rails)
        {
            foreach (DataSetPrj.SupplyRailRow rail in rails.ToArray())
            {
                if (ClassStatic.IsActive(rail))
                {
                    rail.Delete();
                }
            }
        }
    }
}
