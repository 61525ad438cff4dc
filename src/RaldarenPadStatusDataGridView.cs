/*
 * A read-only status grid whose six columns are built in code at run time: pad user name, hardware
 * name, fault, warning, ADC limit warning and digital input status. Each column binds by
 * DataPropertyName to a ClassObjectProperty name. Formatting turns the status enum values into
 * text through ClassStatic.ToDisplayString and colours the three supply-status columns by their
 * flags. In design mode no columns are created, so the column fields and accessors stay null.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    public class RaldarenPadStatusDataGridView : RaldarenDataGridView
    {
        /// <summary>
        /// Width of the user name and fault columns. The other columns set their own width, except
        /// Warning, which keeps the default.
        /// </summary>
        public const int BaseWidth = 100;
        private DataGridViewTextBoxColumn columnPadUserName;
        private DataGridViewTextBoxColumn columnPadHwName;
        private DataGridViewTextBoxColumn columnFaultStatus;
        private DataGridViewTextBoxColumn columnInputStatus;
        private DataGridViewTextBoxColumn columnAdcWarningStatus;
        private DataGridViewTextBoxColumn columnWarningStatus;

        public RaldarenPadStatusDataGridView()
        {
            if (!HostedDesignMode)
            {
                // The base constructor has already applied its styling by this point. This
                // constructor then enables multi-row selection and adds the columns.
                MultiSelect = true;
                // Calls this class's own private Init, not the base one, which has already run.
                Init();
            }
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.Value != null)
            {
                // e.Value is cast to SupplyPadDisplayStatus, so the bound properties behind these
                // three columns must hold that type.
                if (e.ColumnIndex == columnFaultStatus.Index || e.ColumnIndex == columnWarningStatus.Index || e.ColumnIndex == columnAdcWarningStatus.Index)
                {
                    SupplyPadDisplayStatus status = (SupplyPadDisplayStatus)e.Value;
                    // OK is tested first, so a value carrying both OK and UV or OV shows green.
                    // Only a value exactly equal to NA turns black, and any other value keeps the
                    // style's colour.
                    if (ClassStatic.HasFlag<SupplyPadDisplayStatus>(status, SupplyPadDisplayStatus.OK))
                    {
                        e.CellStyle.ForeColor = Color.Green;
                    }
                    else if (ClassStatic.HasFlag<SupplyPadDisplayStatus>(status, SupplyPadDisplayStatus.UV) || ClassStatic.HasFlag<SupplyPadDisplayStatus>(status, SupplyPadDisplayStatus.OV))
                    {
                        e.CellStyle.ForeColor = Color.Red;
                    }
                    else if (status == SupplyPadDisplayStatus.NA)
                    {
                        e.CellStyle.ForeColor = Color.Black;
                    }
                    e.Value = ClassStatic.ToDisplayString(status);
                    e.FormattingApplied = true;
                }
                else if (e.ColumnIndex == columnInputStatus.Index)
                {
                    // The input column's bound value must be a DigitalPadDisplayStatus. It is
                    // converted to text without any colour change.
                    DigitalPadDisplayStatus inputStatus = (DigitalPadDisplayStatus)e.Value;
                    e.Value = ClassStatic.ToDisplayString(inputStatus);
                    e.FormattingApplied = true;
                }
                // Keeps the status colour visible on selected rows. It runs for every non-null
                // value in any column, including ones whose colour was not changed.
                e.CellStyle.SelectionForeColor = e.CellStyle.ForeColor;
            }
        }

        private void Init()
        {
            columnPadUserName = new DataGridViewTextBoxColumn() { Name = "PadUserName", Width = BaseWidth, HeaderText = ClassObjectProperty.PAD_USERNAME.DisplayName, ReadOnly = true, DataPropertyName = ClassObjectProperty.PAD_USERNAME.Name };
            columnPadHwName = new DataGridViewTextBoxColumn() { Name = "PadHwName", Width = 66, HeaderText = ClassObjectProperty.PAD_HWNAME.DisplayName, ReadOnly = true, DataPropertyName = ClassObjectProperty.PAD_HWNAME.Name };
            columnFaultStatus = new DataGridViewTextBoxColumn() { Name = "Fault", Width = BaseWidth, HeaderText = ClassObjectProperty.BlackBoxPadStatus_FaultStatus.DisplayName, ReadOnly = true, DataPropertyName = ClassObjectProperty.BlackBoxPadStatus_FaultStatus.Name };
            // Unlike the others, this column has no Width and uses a fixed header text instead of
            // a property display name.
            columnWarningStatus = new DataGridViewTextBoxColumn() { Name = "Warning", HeaderText = "Warning", ReadOnly = true, DataPropertyName = ClassObjectProperty.BlackBoxPadStatus_WarningStatus.Name };
            columnAdcWarningStatus = new DataGridViewTextBoxColumn() { Name = "AdcLimitWarning", Width = 120, HeaderText = ClassObjectProperty.BlackBoxPadStatus_LimitWarningStatus.DisplayName, ReadOnly = true, DataPropertyName = ClassObjectProperty.BlackBoxPadStatus_LimitWarningStatus.Name };
            columnInputStatus = new DataGridViewTextBoxColumn() { Name = "InputStatus", Width = 66, HeaderText = ClassObjectProperty.BlackBoxPadStatus_InputStatus.DisplayName, ReadOnly = true, DataPropertyName = ClassObjectProperty.BlackBoxPadStatus_InputStatus.Name };
            // The order here sets the display order, so warning and ADC warning appear before
            // input status.
            Columns.AddRange(new DataGridViewColumn[] { columnPadUserName, columnPadHwName, columnFaultStatus, columnWarningStatus, columnAdcWarningStatus, columnInputStatus });
        }

        public DataGridViewTextBoxColumn ColumnPadUserName
        {
            get { return columnPadUserName; }
        }

        public DataGridViewTextBoxColumn ColumnPadHwName
        {
            get { return columnPadHwName; }
        }

        public DataGridViewTextBoxColumn ColumnFaultStatus
        {
            get { return columnFaultStatus; }
        }

        public DataGridViewTextBoxColumn ColumnDigitalInputStatus
        {
            get { return columnInputStatus; }
        }

        public DataGridViewTextBoxColumn ColumnADCWarningStatus
        {
            get { return columnAdcWarningStatus; }
        }

        public DataGridViewTextBoxColumn ColumnWarningStatus
        {
            get { return columnWarningStatus; }
        }
    }
}
