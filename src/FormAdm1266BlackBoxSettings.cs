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
            propertyGrid.LineColor = ClassStatic.PROPERTYGRID_LINE_COLOR;
            // An enable setting can show or hide the settings that depend on it.
            propertyGrid.PropertyValueChanged += (s, e) =>
            {
                propertyGrid.Refresh();
                propertyGrid.ExpandAllGridItems();
            };

            ClassStatic.DbWrapper.projectOpened += BindPropertyGrid;
            ClassStatic.DbWrapper.projectClosing += () => { propertyGrid.SelectedObject = null; };
            ClassStatic.DbWrapper.deviceAdded += (devRow) => { BindPropertyGrid(); };
            ClassStatic.DbWrapper.deviceDeleted += BindPropertyGrid;
        }

        private void BindPropertyGrid()
        {
            propertyGrid.SelectedObject = CreateBlackBoxProperties(ClassStatic.DbWrapper.DsPrj);
            propertyGrid.ExpandAllGridItems();
        }

        /// <summary>
        /// The black-box, auto-refresh, watchdog and clock settings of every ADM1266 device, each
        /// device under its own category.
        /// </summary>
        public static ClassCustom CreateBlackBoxProperties(DataSetPrj prj)
        {
            ClassCustom prop = new ClassCustom();
            foreach (DataSetPrj.DeviceRow devRow in prj.Device.Where(d => d.isAdm1266Compatible()))
            {
                AddBitFieldProperties(prop, devRow, devRow.DisplayText, BitFieldNames);
            }
            return prop;
        }

        /// <summary>
        /// Adds a property for each named bit field of the device that its definition maps to the
        /// view (bit fields without a view map are left out). The property edits the bit field's
        /// setting, and shows while the view map is enabled and visible. A bit field whose view
        /// map names a property ClassObjectProperty does not know is shown by the last part of its
        /// name.
        /// </summary>
        public static void AddBitFieldProperties(ClassCustom target, DataSetPrj.DeviceRow devRow, string category, params string[] bitFieldFullNames)
        {
            foreach (string fullName in bitFieldFullNames)
            {
                DataSetDev.UIViewMapRow mapRow = devRow.DataSetDevice.UIViewMap.FirstOrDefault(m => m.BitFieldFullName == fullName);
                if (mapRow == null)
                {
                    continue;
                }

                ClassBitField bitField = ClassBitField.GetOrCreate(mapRow, devRow);
                ValueExpression displayName = bitField.DisplayNameExpression;
                if (ClassObjectProperty.Get(bitField.ObjectProperty) == ClassObjectProperty.NOT_FOUND)
                {
                    displayName = ValueExpression.Create(fullName.Substring(fullName.LastIndexOf(':') + 1));
                }

                // The name holds the device, so the same bit field of two devices gives two
                // properties.
                target.Add(new CustomPropertyDescriptor(devRow.ID + "." + fullName)
                {
                    CategoryExpression = ValueExpression.Create(category),
                    DescriptionExpression = bitField.DescriptionExpression,
                    DisplayNameExpression = displayName,
                    IsReadOnlyExpression = bitField.IsReadOnlyExpression,
                    EditorTypeExpression = bitField.EditorTypeExpression,
                    EditorParametersExpression = bitField.EditorParametersExpression,
                    ValueExpression = bitField.ValueExpression,
                    ValueFormatterExpression = bitField.ValueFormatterExpression,
                    OrderExpression = bitField.OrderExpression,
                    VisibleExpression = ValueExpression.Create(() => bitField.IsUiViewMapEnable && bitField.IsUiViewMapVisible)
                });
            }
        }
    }
}
