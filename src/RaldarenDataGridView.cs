/*
 * A DataGridView with a fixed appearance: read-only row structure, no resizing, full-row
 * selection, centred text, alternating row colours and hidden row headers. The styling runs only
 * outside design-time hosting, so the designer shows the base grid with only the row height set.
 * Focus rectangles are drawn only when the public FocusCues field is set.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    public class RaldarenDataGridView : DataGridView
    {
        /// <summary>
        /// Read by the ShowFocusCues override, so it defaults to false and no focus rectangle is
        /// drawn.
        /// </summary>
        public bool FocusCues;

        public RaldarenDataGridView()
        {
            InitializeComponent();
            if (!HostedDesignMode)
            {
                Init();
            }
        }

        private void Init()
        {
            // The shared style is applied first, so each setting below overrides anything it set
            // for the same property.
            ClassStatic.ApplyUnifiedStyle(this);
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeColumns = false;
            AllowUserToResizeRows = false;
            AlternatingRowsDefaultCellStyle.BackColor = Color.WhiteSmoke;
            BackgroundColor = Color.White;
            CellBorderStyle = DataGridViewCellBorderStyle.None;
            RowsDefaultCellStyle.SelectionBackColor = ClassStatic.DGV_SEL_BACK_COLOR;
            RowsDefaultCellStyle.SelectionForeColor = ClassStatic.DGV_SEL_FORE_COLOR;
            RowsDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            DefaultCellStyle.BackColor = SystemColors.Window;
            DefaultCellStyle.ForeColor = SystemColors.ControlText;
            DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            DefaultCellStyle.SelectionForeColor = Color.White;
            DefaultCellStyle.WrapMode = DataGridViewTriState.False;
            EnableHeadersVisualStyles = false;
            RowHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        public bool HostedDesignMode
        {
            // LicenseManager.UsageMode reports Designtime while a designer is creating the
            // control, which is why the constructor checks it.
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }

        /// <summary>
        /// Runs in both design and run time, so the 24-pixel row template height applies even when
        /// Init is skipped.
        /// </summary>
        private void InitializeComponent()
        {
            ((ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            RowTemplate.Height = 24;
            ((ISupportInitialize)this).EndInit();
            this.ResumeLayout(false);
        }

        protected override bool ShowFocusCues
        {
            get { return FocusCues; }
        }
    }
}
