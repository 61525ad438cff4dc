using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Dockable panel for the fans the ADM1266 devices drive: one table row per fan with its pins,
    /// type, speed mode and sensor, and below it the five steps of the selected fan's multi-step
    /// speed table.
    /// </summary>
    public partial class FormAdm1266FanSettings : DockContent
    {
        /// <summary>
        /// Steps each fan has in its multi-step table; the fan data has room for five.
        /// </summary>
        public const int MultiStepCount = 5;

        public FormAdm1266FanSettings()
        {
            InitializeComponent();
            HideOnClose = true;

            pnlStepsTop.BackColor = ClassStatic.MENU_BG_COLOR;

            dgvFans.AutoGenerateColumns = false;
            dgvFans.ColumnHeadersHeight = (int)(40 * ClassStatic.DpiScaler);
            dgvFans.MultiSelect = false;
            clmPwmPad = AddPadColumn("PwmPadId", "PWM Pin");
            clmTachPad = AddPadColumn("TachPadId", "Tach Pin");
            AddEnumColumn(typeof(Adm1266FanType), "FanType", "Fan Type");
            AddEnumColumn(typeof(Adm1266FanSpeedMode), "SpeedMode", "Speed Mode");
            AddEnumColumn(typeof(Adm1266FanTemperatureSensorSource), "TemperatureSensorSource", "Temperature Sensor");
            dgvFans.AddBoundColumn<DataGridViewTextBoxColumn>("PWM Frequency (Hz)", "PwmFrequency");
            dgvFans.AddBoundColumn<DataGridViewTextBoxColumn>("Fixed Speed", "FixedSpeed");
            dgvFans.AddBoundColumn<DataGridViewTextBoxColumn>("On Temperature", "OnTemperature");
            dgvFans.AddBoundColumn<DataGridViewTextBoxColumn>("Off Temperature", "OffTemperature");

            dgvSteps.AutoGenerateColumns = false;
            dgvSteps.ColumnHeadersHeight = (int)(40 * ClassStatic.DpiScaler);
            dgvSteps.AddBoundColumn<DataGridViewCheckBoxColumn>("Enabled", "IsEnabled");
            dgvSteps.AddBoundColumn<DataGridViewTextBoxColumn>("Temperature", "Temperature");
            dgvSteps.AddBoundColumn<DataGridViewTextBoxColumn>("RPM", "Rpm");

            // Choices and check boxes take effect when picked, not when the cell is left.
            dgvFans.CommitNonTextEdits();
            dgvSteps.CommitNonTextEdits();

            dgvFans.SelectionChanged += (s, e) => { BindSteps(); };

            llAdd.LinkClicked += (s, e) =>
            {
                DataSetPrj prj = ClassStatic.DbWrapper.DsPrj;
                DataSetPrj.PadRow[] fanPads = prj == null ? new DataSetPrj.PadRow[0] : GetFanPads(prj);
                if (!fanPads.Any())
                {
                    return;
                }
                // The new fan takes the first pin no fan uses yet.
                var usedPadIds = ClassStatic.GetValidRows(prj.Adm1266FanSetting).SelectMany(f => new[] { f.PwmPadId, f.TachPadId }).ToArray();
                DataSetPrj.PadRow pwmPad = fanPads.FirstOrDefault(p => !usedPadIds.Contains(p.ID)) ?? fanPads.First();
                AddFanSetting(prj, pwmPad);
            };
            llDelete.LinkClicked += (s, e) =>
            {
                DataSetPrj.Adm1266FanSettingRow fan = SelectedFan;
                if (fan != null)
                {
                    fan.Delete();
                }
            };

            ClassStatic.DbWrapper.projectOpened += Bind;
            ClassStatic.DbWrapper.projectClosing += Unbind;
            ClassStatic.DbWrapper.deviceDeleting += Unbind;
            ClassStatic.DbWrapper.deviceDeleted += Bind;
            ClassStatic.DbWrapper.deviceAdded += (devRow) => { Bind(); };
        }

        private DataGridViewComboBoxColumn clmPwmPad;
        private DataGridViewComboBoxColumn clmTachPad;

        private DataGridViewComboBoxColumn AddPadColumn(string dataPropertyName, string headerText)
        {
            DataGridViewComboBoxColumn column = dgvFans.AddBoundColumn<DataGridViewComboBoxColumn>(headerText, dataPropertyName);
            column.ValueMember = "ID";
            column.DisplayMember = "USERNAME";
            column.FlatStyle = FlatStyle.Flat;
            return column;
        }

        /// <summary>
        /// A choice of the enum's values, stored in the column as their numbers.
        /// </summary>
        private void AddEnumColumn(Type enumType, string dataPropertyName, string headerText)
        {
            DataGridViewComboBoxColumn column = dgvFans.AddBoundColumn<DataGridViewComboBoxColumn>(headerText, dataPropertyName);
            column.DataSource = Enum.GetValues(enumType).Cast<object>()
                .Select(v => new { Name = v.ToString(), Value = (int)v }).ToArray();
            column.ValueMember = "Value";
            column.DisplayMember = "Name";
            column.FlatStyle = FlatStyle.Flat;
        }

        private DataSetPrj.Adm1266FanSettingRow SelectedFan
        {
            get { return dgvFans.CurrentBoundRow<DataSetPrj.Adm1266FanSettingRow>(); }
        }

        private void Bind()
        {
            DataSetPrj prj = ClassStatic.DbWrapper.DsPrj;
            DataSetPrj.PadRow[] fanPads = GetFanPads(prj);
            clmPwmPad.DataSource = fanPads;
            // A two-wire fan has no tach pin: the NONE pad stands for it.
            clmTachPad.DataSource = prj.Pad.Where(p => p.IsEmptyPad).Concat(fanPads).ToArray();
            dgvFans.DataSource = new DataView(prj.Adm1266FanSetting, string.Empty, "Id", DataViewRowState.CurrentRows);
            BindSteps();
        }

        private void Unbind()
        {
            dgvSteps.DataSource = null;
            dgvFans.DataSource = null;
        }

        private void BindSteps()
        {
            DataSetPrj.Adm1266FanSettingRow fan = SelectedFan;
            dgvSteps.DataSource = fan == null ? null :
                new DataView(ClassStatic.DbWrapper.DsPrj.Adm1266FanMultiStepSetting, "FanSettingId = " + fan.Id, string.Empty, DataViewRowState.CurrentRows);
        }

        /// <summary>
        /// The pins a fan can use: the PDIO pads of the project's devices (the fan data holds a
        /// pin as its PDIO index).
        /// </summary>
        public static DataSetPrj.PadRow[] GetFanPads(DataSetPrj prj)
        {
            return prj.Pad.Where(p => p.IsDevicePad && p.HWNAME.StartsWith("PDIO")).ToArray();
        }

        /// <summary>
        /// Adds a fan on the PWM pad: a two-wire fan at fixed speed with the internal sensor, no
        /// tach pin (the NONE pad), and its full multi-step table of disabled steps.
        /// </summary>
        public static DataSetPrj.Adm1266FanSettingRow AddFanSetting(DataSetPrj prj, DataSetPrj.PadRow pwmPad)
        {
            DataSetPrj.Adm1266FanSettingRow fan = prj.Adm1266FanSetting.NewFanSettingRow();
            fan.PadRowByFK_Pad_Adm1266FanSettingPwm = pwmPad;
            fan.PadRowByFK_Pad_Adm1266FanSettingTach = prj.Pad.First(p => p.IsEmptyPad);
            prj.Adm1266FanSetting.AddAdm1266FanSettingRow(fan);
            for (int i = 0; i < MultiStepCount; i++)
            {
                DataSetPrj.Adm1266FanMultiStepSettingRow step = prj.Adm1266FanMultiStepSetting.NewAdm1266FanMultiStepSettingRow();
                step.Adm1266FanSettingRow = fan;
                prj.Adm1266FanMultiStepSetting.AddAdm1266FanMultiStepSettingRow(step);
            }
            return fan;
        }
    }
}
