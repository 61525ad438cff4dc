/*
 * Shows one device's registers in a virtual-mode grid, with one row per register that has no bit
 * fields and one row per bit-field reference otherwise, next to a searchable list of bit-field
 * descriptions. The constructor builds the rows and tags their cells with register and bit-field
 * rows. The grid handlers read and write hex values through the project dataset's register rows
 * using those tags. The binary cell template paints per-bit boxes from the hex column's value and
 * toggles writable bits on click, while the hex template pads, parses and range-checks values by
 * register width. Selecting a search hit scrolls the grid to that field's row, and the dongle's
 * online-mode event enables or disables Read All until the control is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    public class RaldarenRegisterViewTabPage : UserControl
    {
        #region Fields
        /// <summary>
        /// Project device whose DataSetDevice supplies the register and bit-field definitions; it
        /// is also put in dgvRegister.Tag so the nested cell templates can reach it through their
        /// DataGridView.
        /// </summary>
        private DataSetPrj.DeviceRow m_dev;
        /// <summary>
        /// Column names are public constants because the nested cell templates find cells by name
        /// and hold no reference to the column fields; the constructor assigns them to the columns.
        /// </summary>
        public const string ColumnAddressName = "columnAddress";
        public const string ColumnNameName = "columnName";
        public const string ColumnBinaryName = "columnBinary";
        public const string ColumnHexName = "columnHex";
        public DataGridViewTextBoxColumn columnHex;
        public DataGridViewTextBoxColumn columnName;
        public DataGridViewTextBoxColumn columnAddress;
        private RaldarenRegisterDataGridView dgvRegister;
        private DataGridViewTextBoxColumn columnBinary;
        private Panel panel2;
        private Button btnReadAll;
        private Panel pnlRegViewTop;
        private Panel panelRegisterView;
        private Panel pnlSearchBottom;
        private DataGridView dgvSearch;
        /// <summary>
        /// Only column of dgvSearch; it is bound to the SWDescription field of each bit-field row.
        /// </summary>
        private DataGridViewTextBoxColumn columnSWDesc = new DataGridViewTextBoxColumn();
        private Button btnClear;
        private Label label1;
        private TextBox tbSearch;
        private Panel pnlSearchTop;
        private Splitter splitter1;
        private Panel pnlSearch;
        /// <summary>
        /// Its Filter is rewritten on every keystroke in tbSearch, over a DataView of all the
        /// device's bit fields.
        /// </summary>
        private BindingSource dgvSearchBindingSource = new BindingSource();
        private FlowLayoutPanel flowLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanel2;
        #endregion

        #region Constructors
        /// <summary>
        /// The order matters: InitializeComponent must create the controls before they are touched,
        /// and the cell templates are assigned before any row is added so every added row gets
        /// them.
        /// </summary>
        public RaldarenRegisterViewTabPage(DataSetPrj.DeviceRow dev)
        {
            m_dev = dev;
            InitializeComponent();
            dgvRegister.Tag = dev;

            // Width is stored as a string; the maximum over all registers needs at least one
            // register row, since Max throws on an empty sequence.
            int width = dev.DataSetDevice.Register.Max(r => int.Parse(r.Width));
            // The Tag holds the widest register's bit count, which Paint reads as maxbits so every
            // binary cell draws the same number of boxes and greys out those beyond its own
            // register.
            columnBinary.Tag = width;
            // Example with BitWidth 13: width 8 gives 8*15-2 = 118, plus 8/4*2 = 4, plus 8/8*2 =
            // 2, for 124 pixels.
            columnBinary.MinimumWidth = DataGirdViewBinaryTextBoxCellTemplate.GetCellWidth(width);

            this.BackColor = ClassStatic.DGV_HEADER_BG_COLOR;          
            // Initial state follows the current mode; later changes arrive through
            // ClassDongle_OnlineModeChanged.
            btnReadAll.Enabled = ClassDongle.IsOnlineMode;

            // The cell templates look cells up by these constant names, so the names must match
            // them.
            columnAddress.Name = ColumnAddressName;
            columnName.Name = ColumnNameName;
            columnBinary.Name = ColumnBinaryName;
            columnHex.Name = ColumnHexName;

            // datagridview settings
            columnAddress.SortMode = DataGridViewColumnSortMode.NotSortable;
            columnName.SortMode = DataGridViewColumnSortMode.NotSortable;
            columnBinary.SortMode = DataGridViewColumnSortMode.NotSortable;
            columnHex.SortMode = DataGridViewColumnSortMode.NotSortable;
            columnName.ReadOnly = true;
            columnAddress.ReadOnly = true;
            columnBinary.ReadOnly = true;
            // Binary cells draw bits instead of text, and hex cells pad, parse and range-check
            // values.
            columnBinary.CellTemplate = new DataGirdViewBinaryTextBoxCellTemplate();
            columnHex.CellTemplate = new DataGirdViewHexTexBoxCellTemplate();

            dgvRegister.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvRegister.SetAutoMerge(new int[] { columnAddress.Index });
            // In virtual mode cells keep no values; Address, Name and Hex come from
            // CellValueNeeded and Hex edits go out through CellValuePushed.
            dgvRegister.VirtualMode = true;
            dgvRegister.DataError += DgvRegister_DataError;

            dgvRegister.CellValueNeeded += dgvRegister_CellValueNeeded;
            dgvRegister.CellValuePushed += dgvRegister_CellValuePushed;
            dgvRegister.SelectionChanged += DgvRegister_SelectionChanged;

            tbSearch.TextChanged += tbSearch_TextChanged;
            dgvSearch.SelectionChanged += dgvSearch_SelectionChanged;
            btnClear.Click += btnClear_Click;

            btnReadAll.Click += btnReadAll_Click;

            // Sizes are fixed again at Load, overriding the designer. The register panel is docked
            // left and sized to the four column widths plus a vertical scroll bar and 10 pixels.
            Load += (sender, e) =>
            {
                pnlSearch.Width = 423;
                pnlSearchTop.Height = 52;
                tbSearch.Left = 3;
                tbSearch.Top = 21;
                tbSearch.Width = 213;
                btnClear.Left = 222;
                btnClear.Top = 20;
                btnClear.Width = 85;
                btnClear.Height = 26;
                splitter1.Width = 5;

                pnlRegViewTop.Height = 52;
                btnReadAll.Left = 3;
                btnReadAll.Top = 20;
                btnReadAll.Width = 85;
                btnReadAll.Height = 26;

                // Minimum widths are measured from sample text in the control's font; the hex
                // sample has eight digits, enough for a 32-bit value.
                columnAddress.MinimumWidth = TextRenderer.MeasureText("  Address  ", Font).Width;
                columnHex.MinimumWidth = TextRenderer.MeasureText("  00000000  ", Font).Width;
                dgvRegister.Dock = DockStyle.Fill;
                panelRegisterView.Dock = DockStyle.Left;
                panelRegisterView.Width = columnAddress.Width +
                    columnName.Width +
                    columnBinary.Width +
                    columnHex.Width +
                    SystemInformation.VerticalScrollBarWidth + 10;                
            };

            ClassDongle.OnlineModeChanged += ClassDongle_OnlineModeChanged;
            // The static event holds a delegate to this control, so it is detached when the
            // control is disposed.
            Disposed += (sender, e) => { ClassDongle.OnlineModeChanged -= ClassDongle_OnlineModeChanged; };

            ClassStatic.ApplyUnifiedStyle(dgvSearch);
            dgvSearch.ColumnHeadersVisible = false;
            dgvSearch.RowHeadersVisible = false;
            dgvSearch.AllowUserToAddRows = false;
            dgvSearch.AllowUserToDeleteRows = false;
            dgvSearch.AllowUserToResizeColumns = false;
            dgvSearch.AllowUserToResizeRows = false;
            dgvSearch.CellBorderStyle = DataGridViewCellBorderStyle.None;

            columnSWDesc.DataPropertyName = "SWDescription";
            columnSWDesc.ReadOnly = true;
            columnSWDesc.Width = 300;
            dgvSearch.Columns.Add(columnSWDesc);

            ClassStatic.ApplyUnifiedStyle(dgvRegister);
            dgvRegister.GridColor = Color.Gray;
            // Registers are added in numeric address order, with Address parsed as a decimal
            // integer.
            foreach (var regRow in m_dev.DataSetDevice.Register.OrderBy(r => int.Parse(r.Address)))
            {
                int regRowWidth = int.Parse(regRow.Width);
                // Registers of zero width get no row at all.
                if (regRowWidth == 0)
                    continue;
                int regRowAddress = int.Parse(regRow.Address);
                // Only the first BitFieldRefs group is used; without one the register is treated
                // as having no bit fields.
                DataSetDev.BitFieldRefsRow refRowsRow = regRow.GetBitFieldRefsRows().FirstOrDefault();
                DataSetDev.BitFieldRefRow[] refRows = refRowsRow?.GetBitFieldRefRows() ?? new DataSetDev.BitFieldRefRow[0];
                // Register
                if (!refRows.Any())
                {
                    // The row gets a register tag but no Name tag, so its Name cell stays empty.
                    var rowIndex = AddNewRow(regRow, null);
                }
                // Register + BitField
                else
                {
                    bool first = true;
                    foreach (var refRow in refRows)
                    {
                        // Every row of the same register shares one RegisterRow tag in its Address
                        // cell, which getRows and the templates rely on.
                        var rowIndex = AddNewRow(regRow, refRow);

                        // merge cell
                        byte bfWidth = byte.Parse(refRow.BitFieldRow.Width);
                        if (!dgvRegister.CellNeedMerge(rowIndex, columnName.Index))
                        {
                            for (; bfWidth > regRowWidth; bfWidth -= (byte)regRowWidth)
                            {
                                dgvRegister.MergeCell(rowIndex + 1, columnName.Index);
                            }
                        }
                        // Hex cells after a register's first row go to MergeCell, and the loop
                        // below makes read-only every Hex cell that CellNeedMerge reports.
                        if (!first)
                        {
                            dgvRegister.MergeCell(rowIndex, columnHex.Index);
                        }

                        first = false;
                    }
                }
            }
            foreach (DataGridViewRow row in dgvRegister.Rows)
            {
                if (dgvRegister.CellNeedMerge(row.Index, columnHex.Index))
                    row.Cells[columnHex.Index].ReadOnly = true;
            }

            // A DataView is used so the BindingSource can filter the bit-field table with a LIKE
            // expression.
            dgvSearchBindingSource.DataSource = new DataView(m_dev.DataSetDevice.BitField);
            dgvSearch.DataSource = dgvSearchBindingSource;
        }

        private void ClassDongle_OnlineModeChanged(bool isOnline)
        {
            btnReadAll.Enabled = isOnline;
        }

        /// <summary>
        /// Every row has a RegisterRow tag in its Address cell from AddNewRow, so regRow is set for
        /// every column.
        /// </summary>
        private void dgvRegister_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            DataGridViewRow row = dgvRegister.Rows[e.RowIndex];
            DataSetDev.RegisterRow regRow = row.Cells[columnAddress.Index].Tag as DataSetDev.RegisterRow;
            if (e.ColumnIndex == columnAddress.Index)
            {
                // Example: address 26 is shown as "1A"; at least two uppercase hex digits.
                e.Value = int.Parse(regRow.Address).ToString("X2");
            }
            else if (e.ColumnIndex == columnName.Index)
            {
                // Only bit-field rows carry a Name tag; register-only rows get no value here.
                if (row.Cells[columnName.Index].Tag is DataSetDev.BitFieldRefRow refRow)
                {
                    row.Cells[columnName.Index].Tag = refRow;
                    e.Value = refRow.BitFieldRow.SWDescription;
                }
            }
            else if (e.ColumnIndex == columnHex.Index)
            {
                // The project register is matched by device ID and the register's FullName; a
                // missing row shows as 0.
                var prjDevRow = m_dev.DeviceTable.DataSet as DataSetPrj;
                DataSetPrj.RegisterRow prjRegRow = prjDevRow.Register.FindByDEVICE_IDFULL_NAME(m_dev.ID, regRow.FullName);
                if (prjRegRow == null)
                {
                    e.Value = 0;
                    return;
                }
                // VALUE is stored as hex text, so "1F" becomes 31; the binary cells read this same
                // int through GetValue.
                e.Value = int.Parse(prjRegRow.VALUE, System.Globalization.NumberStyles.HexNumber);
            }
        }

        #endregion

        #region Public Method
        /// <summary>
        /// The button is disabled while the read runs, and a failure is wrapped and shown instead
        /// of propagating; finally re-enables the button whether or not the read succeeded.
        /// </summary>
        private void btnReadAll_Click(object sender, EventArgs e)
        {
            try
            {
                btnReadAll.Enabled = false;
                ClassAdmChip.ReadRegRam(m_dev);
            }
            catch (Exception err)
            {
                ClassStatic.ShowException(new Exception("Failed to read register!", err));
            }
            finally
            {
                btnReadAll.Enabled = true;
            }
        }

        /// <summary>
        /// Only the first selected search cell is used. Every grid row whose bit-field reference
        /// has the same UID is selected and scrolled to, so with several matches the last one stays
        /// selected.
        /// </summary>
        private void dgvSearch_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvSearch.SelectedCells.Count > 0)
            {
                DataGridViewCell selectedCell = dgvSearch.SelectedCells[0];
                foreach (DataGridViewRow row in dgvRegister.Rows)
                {
                    if (row.Cells[ColumnNameName].Tag is DataSetDev.BitFieldRefRow refRow)
                    {
                        if ((((selectedCell.OwningRow.DataBoundItem as DataRowView).Row) as DataSetDev.BitFieldRow).UID.Equals(refRow._BF_UID))
                        {
                            dgvRegister.ClearSelection();
                            row.Cells[ColumnAddressName].Selected = true;
                            dgvRegister.FirstDisplayedScrollingRowIndex = row.Index;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selection is forced onto the Address cell of the first selected row. The handler is
        /// detached around the change because setting Selected raises SelectionChanged again.
        /// </summary>
        private void DgvRegister_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvRegister.SelectedCells.Count > 0)
            {
                dgvRegister.SelectionChanged -= DgvRegister_SelectionChanged;
                var cell = dgvRegister.SelectedCells[0];
                cell.Selected = false;
                cell.OwningRow.Cells[columnAddress.Index].Selected = true;
                dgvRegister.SelectionChanged += DgvRegister_SelectionChanged;
            }
        }

        /// <summary>
        /// Rows are added empty because values come from virtual-mode events; the returned index
        /// lets the constructor merge cells relative to the new row.
        /// </summary>
        private int AddNewRow(DataSetDev.RegisterRow regRow, DataSetDev.BitFieldRefRow bfRefRow)
        {
            var rowIndex = dgvRegister.Rows.Add();
            DataGridViewRow row = dgvRegister.Rows[rowIndex];
            row.Cells[columnAddress.Index].Tag = regRow;
            if (bfRefRow != null)
            {
                row.Cells[columnName.Index].Tag = bfRefRow;
            }
            return rowIndex;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// e.Value is an int here because the hex template's SetValue turns typed text into an int
        /// first.
        /// </summary>
        private void dgvRegister_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.ColumnIndex == columnHex.Index)
            {
                DataGridViewRow row = dgvRegister.Rows[e.RowIndex];
                DataSetDev.RegisterRow regRow = row.Cells[ColumnAddressName].Tag as DataSetDev.RegisterRow;
                var prjDevRow = m_dev.Table.DataSet as DataSetPrj;
                // Unlike CellValueNeeded, this matches by device row and by comparing the ADDRESS
                // string to the register's Address string, and First throws if no row matches.
                var prjRegRow = prjDevRow.Register.First(r => r.DeviceRow == m_dev && r.ADDRESS.Equals(regRow.Address));
                // Stored as uppercase hex without padding, e.g. 255 becomes "FF".
                prjRegRow.VALUE = ((int)e.Value).ToString("X");
            }
        }

        /// <summary>
        /// With a handler attached the grid shows no default error dialog; only Hex column errors
        /// raise a message, and errors in other columns pass silently.
        /// </summary>
        private void DgvRegister_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if (e.ColumnIndex == columnHex.Index)
                AppMessage.Raise(AppMessageType.InstantError, Properties.Resources.ErrMsgHexStringIncorrect);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Matches by reference to the register row instance, so it returns the register's own row
        /// together with all of its bit-field rows.
        /// </summary>
        public IEnumerable<DataGridViewRow> getRows(DataSetDev.RegisterRow regRow)
        {
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            foreach (DataGridViewRow dgvRow in dgvRegister.Rows)
            {
                if (dgvRow.Cells[columnAddress.Index].Tag == regRow)
                    rows.Add(dgvRow);
            }
            return rows;
        }

        /// <summary>
        /// In virtual mode, invalidating the Binary and Hex cells makes them fetch and paint the
        /// register's current stored value again.
        /// </summary>
        public void UpdateRow(DataSetDev.RegisterRow regRow)
        {
            foreach (var row in getRows(regRow))
            {
                dgvRegister.InvalidateCell(columnBinary.Index, row.Index);
                dgvRegister.InvalidateCell(columnHex.Index, row.Index);
            }
        }
        private void tbSearch_TextChanged(object sender, EventArgs e)
        {
            // LIKE wildcards and brackets are wrapped in brackets and single quotes doubled, so
            // "50%" becomes "50[%]" and "a'b" becomes "a''b"; the pattern then matches the text
            // anywhere in SWDescription.
            string text = Regex.Replace(tbSearch.Text, @"[\[\]\*%]", "[$0]").Replace("'", "''");
            dgvSearchBindingSource.Filter = string.Format("SWDescription like '%{0}%'", text);
        }
        /// <summary>
        /// Clearing the text raises TextChanged, which sets the filter to like '%%', matching every
        /// non-null description.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            tbSearch.Clear();
        }
        #endregion

        #region UI Designer
        /// <summary>
        /// Designer-built layout with the search panel docked left, a splitter, and the register
        /// panel filling the rest; the Load handler afterwards overrides several of these sizes.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel2 = new System.Windows.Forms.Panel();
            this.dgvRegister = new Super_Sequencer_Designer.RaldarenRegisterDataGridView();
            this.columnAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnBinary = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnHex = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnReadAll = new System.Windows.Forms.Button();
            this.pnlRegViewTop = new System.Windows.Forms.Panel();
            this.panelRegisterView = new System.Windows.Forms.Panel();
            this.pnlSearchBottom = new System.Windows.Forms.Panel();
            this.dgvSearch = new System.Windows.Forms.DataGridView();
            this.btnClear = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbSearch = new System.Windows.Forms.TextBox();
            this.pnlSearchTop = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRegister)).BeginInit();
            this.pnlRegViewTop.SuspendLayout();
            this.panelRegisterView.SuspendLayout();
            this.pnlSearchBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSearch)).BeginInit();
            this.pnlSearchTop.SuspendLayout();
            this.pnlSearch.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.dgvRegister);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 52);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(724, 474);
            this.panel2.TabIndex = 8;
            // 
            // dgvRegister
            // 
            this.dgvRegister.AllowUserToAddRows = false;
            this.dgvRegister.AllowUserToDeleteRows = false;
            this.dgvRegister.AllowUserToResizeColumns = false;
            this.dgvRegister.AllowUserToResizeRows = false;
            this.dgvRegister.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnAddress,
            this.columnName,
            this.columnBinary,
            this.columnHex});
            this.dgvRegister.Dock = System.Windows.Forms.DockStyle.Left;
            this.dgvRegister.EnableHeadersVisualStyles = false;
            this.dgvRegister.Location = new System.Drawing.Point(0, 0);
            this.dgvRegister.Name = "dgvRegister";
            this.dgvRegister.RowHeadersVisible = false;
            this.dgvRegister.RowHeadersWidth = 300;
            this.dgvRegister.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            this.dgvRegister.RowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvRegister.Size = new System.Drawing.Size(650, 474);
            this.dgvRegister.TabIndex = 5;
            // 
            // columnAddress
            // 
            this.columnAddress.DataPropertyName = "Address";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.columnAddress.DefaultCellStyle = dataGridViewCellStyle2;
            this.columnAddress.FillWeight = 1E-45F;
            this.columnAddress.HeaderText = "Address";
            this.columnAddress.MinimumWidth = 60;
            this.columnAddress.Name = "columnAddress";
            this.columnAddress.ReadOnly = true;
            // 
            // columnName
            // 
            this.columnName.DataPropertyName = "Name";
            this.columnName.FillWeight = 300F;
            this.columnName.HeaderText = "Name";
            this.columnName.MinimumWidth = 300;
            this.columnName.Name = "columnName";
            this.columnName.ReadOnly = true;
            this.columnName.Width = 300;
            // 
            // columnBinary
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.columnBinary.DefaultCellStyle = dataGridViewCellStyle3;
            this.columnBinary.FillWeight = 1E-45F;
            this.columnBinary.HeaderText = "Data (Binary)";
            this.columnBinary.MinimumWidth = 129;
            this.columnBinary.Name = "columnBinary";
            this.columnBinary.Width = 129;
            // 
            // columnHex
            // 
            this.columnHex.DataPropertyName = "Value";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.columnHex.DefaultCellStyle = dataGridViewCellStyle4;
            this.columnHex.FillWeight = 1E-45F;
            this.columnHex.HeaderText = "Value";
            this.columnHex.MinimumWidth = 50;
            this.columnHex.Name = "columnHex";
            // 
            // btnReadAll
            // 
            this.btnReadAll.AutoSize = true;
            this.btnReadAll.Location = new System.Drawing.Point(3, 13);
            this.btnReadAll.Name = "btnReadAll";
            this.btnReadAll.Size = new System.Drawing.Size(75, 26);
            this.btnReadAll.TabIndex = 18;
            this.btnReadAll.Text = "Read All";
            this.btnReadAll.UseVisualStyleBackColor = true;
            // 
            // pnlRegViewTop
            // 
            this.pnlRegViewTop.Controls.Add(this.flowLayoutPanel1);
            this.pnlRegViewTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRegViewTop.Location = new System.Drawing.Point(0, 0);
            this.pnlRegViewTop.Name = "pnlRegViewTop";
            this.pnlRegViewTop.Size = new System.Drawing.Size(724, 52);
            this.pnlRegViewTop.TabIndex = 7;
            // 
            // panelRegisterView
            // 
            this.panelRegisterView.Controls.Add(this.panel2);
            this.panelRegisterView.Controls.Add(this.pnlRegViewTop);
            this.panelRegisterView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRegisterView.Location = new System.Drawing.Point(428, 0);
            this.panelRegisterView.Name = "panelRegisterView";
            this.panelRegisterView.Size = new System.Drawing.Size(724, 526);
            this.panelRegisterView.TabIndex = 6;
            // 
            // pnlSearchBottom
            // 
            this.pnlSearchBottom.Controls.Add(this.dgvSearch);
            this.pnlSearchBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSearchBottom.Location = new System.Drawing.Point(0, 52);
            this.pnlSearchBottom.Name = "pnlSearchBottom";
            this.pnlSearchBottom.Size = new System.Drawing.Size(423, 474);
            this.pnlSearchBottom.TabIndex = 23;
            // 
            // dgvSearch
            // 
            this.dgvSearch.AllowUserToAddRows = false;
            this.dgvSearch.AllowUserToDeleteRows = false;
            this.dgvSearch.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvSearch.Location = new System.Drawing.Point(0, 0);
            this.dgvSearch.Name = "dgvSearch";
            this.dgvSearch.ReadOnly = true;
            this.dgvSearch.Size = new System.Drawing.Size(423, 474);
            this.dgvSearch.TabIndex = 10;
            // 
            // btnClear
            // 
            this.btnClear.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnClear.AutoSize = true;
            this.btnClear.Location = new System.Drawing.Point(277, 13);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(75, 26);
            this.btnClear.TabIndex = 17;
            this.btnClear.Text = "Clear";
            this.btnClear.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            this.btnClear.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 16);
            this.label1.TabIndex = 16;
            this.label1.Text = "Search:";
            // 
            // tbSearch
            // 
            this.tbSearch.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tbSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbSearch.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbSearch.Location = new System.Drawing.Point(58, 14);
            this.tbSearch.MinimumSize = new System.Drawing.Size(0, 24);
            this.tbSearch.Name = "tbSearch";
            this.tbSearch.Size = new System.Drawing.Size(213, 24);
            this.tbSearch.TabIndex = 13;
            // 
            // pnlSearchTop
            // 
            this.pnlSearchTop.Controls.Add(this.flowLayoutPanel2);
            this.pnlSearchTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSearchTop.Location = new System.Drawing.Point(0, 0);
            this.pnlSearchTop.Name = "pnlSearchTop";
            this.pnlSearchTop.Size = new System.Drawing.Size(423, 52);
            this.pnlSearchTop.TabIndex = 22;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(423, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(5, 526);
            this.splitter1.TabIndex = 5;
            this.splitter1.TabStop = false;
            // 
            // pnlSearch
            // 
            this.pnlSearch.Controls.Add(this.pnlSearchBottom);
            this.pnlSearch.Controls.Add(this.pnlSearchTop);
            this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlSearch.Location = new System.Drawing.Point(0, 0);
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Size = new System.Drawing.Size(423, 526);
            this.pnlSearch.TabIndex = 4;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.btnReadAll);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.flowLayoutPanel1.Size = new System.Drawing.Size(724, 52);
            this.flowLayoutPanel1.TabIndex = 19;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.Controls.Add(this.label1);
            this.flowLayoutPanel2.Controls.Add(this.tbSearch);
            this.flowLayoutPanel2.Controls.Add(this.btnClear);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.flowLayoutPanel2.Size = new System.Drawing.Size(423, 52);
            this.flowLayoutPanel2.TabIndex = 18;
            // 
            // RaldarenRegisterViewTabPage
            // 
            this.Controls.Add(this.panelRegisterView);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlSearch);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "RaldarenRegisterViewTabPage";
            this.Size = new System.Drawing.Size(1152, 526);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvRegister)).EndInit();
            this.pnlRegViewTop.ResumeLayout(false);
            this.panelRegisterView.ResumeLayout(false);
            this.pnlSearchBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvSearch)).EndInit();
            this.pnlSearchTop.ResumeLayout(false);
            this.pnlSearchTop.PerformLayout();
            this.pnlSearch.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region Cell Template
        /// <summary>
        /// Draws a register value as a row of bit boxes, bit 0 at the right, taking the value from
        /// the same row's hex cell, and toggles writable bits when one is clicked.
        /// </summary>
        public class DataGirdViewBinaryTextBoxCellTemplate : DataGridViewTextBoxCell
        {
            /// <summary>
            /// BitWidth scales with the DPI factor; BitSpace separates boxes, and BitSpaceFour and
            /// BitSpaceEight add an extra gap after every 4 and every 8 bits.
            /// </summary>
            public static int BitWidth = (int)(13 * ClassStatic.DpiScaler);
            public static int BitHeight = 19;
            public static int BitSpace = 2;
            public static int BitSpaceFour = 2;
            public static int BitSpaceEight = 2;

            /// <summary>
            /// The total is width boxes with width-1 gaps, plus the extra group gaps;
            /// GetBitRectangles lays out boxes with the same spacing.
            /// </summary>
            public static int GetCellWidth(int width)
            {
                return width * (BitWidth + BitSpace) - BitSpace +
                    (width / 4 * BitSpaceFour) + (width / 8 * BitSpaceEight);
            }

            /// <summary>
            /// Returning null keeps the base Paint from drawing any text, so only the bit boxes
            /// appear.
            /// </summary>
            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
            {
                return null;
            }

            /// <summary>
            /// Reading the Hex cell's Value raises CellValueNeeded for the Hex column, so the
            /// binary column needs no value of its own.
            /// </summary>
            protected override object GetValue(int rowIndex)
            {
                return DataGridView[ColumnHexName, rowIndex].Value;
            }

            protected override void OnClick(DataGridViewCellEventArgs e)
            {
                base.OnClick(e);
                // The click is handled only in the binary column.
                if (e.ColumnIndex != DataGridView.Columns[ColumnBinaryName].Index)
                    return;

                // Cursor.Position is in screen coordinates, so each bit rectangle is converted
                // with RectangleToScreen before the hit test.
                Point pt = Cursor.Position;
                Rectangle bound = DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                DataSetDev.BitFieldRefRow refRow = DataGridView[ColumnNameName, e.RowIndex].Tag as DataSetDev.BitFieldRefRow;
                DataSetPrj.DeviceRow prjDevRow = DataGridView.Tag as DataSetPrj.DeviceRow;
                DataSetDev.RegisterRow devRegRow = DataGridView[ColumnAddressName, e.RowIndex].Tag as DataSetDev.RegisterRow;

                DataGridViewAdvancedBorderStyle bs = DataGridView.AdvancedCellBorderStyle;
                // The project register is found in the global project dataset by device row and
                // address string, and First throws if none matches.
                DataSetPrj.RegisterRow prjRegRow = ClassStatic.DbWrapper.DsPrj.Register.First(r => r.DeviceRow == prjDevRow && r.ADDRESS.Equals(devRegRow.Address));
                int value = int.Parse(prjRegRow.VALUE, System.Globalization.NumberStyles.HexNumber);

                int regWidth = byte.Parse(devRegRow.Width);
                // A bit toggles only if it lies in this row's bit-field slice and the field can be
                // written, so register-only rows, whose refRow is null, never change.
                for (byte i = 0; i < regWidth; i++)
                {
                    GetBitRectangles(bound, bs, i, out Rectangle border, out Rectangle bitRect);
                    border = DataGridView.RectangleToScreen(border);
                    bitRect = DataGridView.RectangleToScreen(bitRect);
                    if (border.Contains(pt))
                    {
                        GetBitFieldBitInfo(refRow, i, out bool isBFBit, out bool canRead, out bool canWrite);
                        if (canWrite)
                        {
                            // Example: value 0x05 with bit 1 clicked gives 5 ^ 2 = 7, stored as
                            // "07"; the loop stops at the first hit.
                            int v = 1 << i;
                            prjRegRow.VALUE = (value ^= v).ToString("X2");
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// After the base paint draws background and border, maxbits boxes are drawn from right
            /// to left.
            /// </summary>
            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

                if (value == null)
                    return;

                Font font = new Font(SystemFonts.DefaultFont.FontFamily.Name, 8.25f);

                DataSetDev.RegisterRow devReg = DataGridView[ColumnAddressName, rowIndex].Tag as DataSetDev.RegisterRow;
                DataSetDev.BitFieldRefRow devBFRef = DataGridView[ColumnNameName, rowIndex].Tag as DataSetDev.BitFieldRefRow;

                // The cast needs an int, which the hex column's CellValueNeeded supplies.
                int val = (int)value;
                Pen pen = new Pen(Color.FromArgb(127, 157, 187));

                int maxbits = (int)DataGridView.Columns[ColumnBinaryName].Tag;
                int regWidth = byte.Parse(devReg.Width);
                for (int i = 0; i < maxbits; i++)
                {
                    bool bitVal = ((val >> i) & 1) == 1;
                    GetBitRectangles(cellBounds, advancedBorderStyle, i, out Rectangle border, out Rectangle bitRect);

                    // DrawRectangle covers one pixel more than the width and height, so both are
                    // reduced; inner is the area inside the outline for the fill.
                    border.Width--;
                    border.Height--;

                    Rectangle inner = border;
                    inner.X++;
                    inner.Y++;
                    inner.Width--;
                    inner.Height--;

                    // Boxes beyond this register's width are drawn light grey with a diagonal line
                    // and no digit.
                    if (i >= regWidth)
                    {
                        pen.Color = Color.FromArgb(220, 220, 220);
                        graphics.DrawLine(pen, new Point(border.Right, border.Top), new Point(border.Left, border.Bottom));
                        graphics.DrawRectangle(pen, border);
                    }
                    else
                    {
                        graphics.DrawRectangle(pen, border);

                        GetBitFieldBitInfo(devBFRef, i, out bool isBFBit, out bool canRead, out bool canWrite);
                        Color color = Color.FromArgb(100, 100, 100);
                        Color colorBit = Color.FromArgb(255, 255, 150);
                        Color bgColor, fgColor;
                        // Bits outside the field or not readable get text the same dark grey as
                        // the fill, which hides the digit; read-only bits are pale yellow, and
                        // readable and writable bits are white.
                        if ((!isBFBit) || (isBFBit && (!canRead)))
                        {
                            bgColor = color;
                            fgColor = color;
                        }
                        else if (isBFBit && canRead && !canWrite)
                        {
                            bgColor = colorBit;
                            fgColor = Color.Black;
                        }
                        else
                        {
                            bgColor = Color.White;
                            fgColor = Color.Black;
                        }
                        graphics.FillRectangle(new SolidBrush(bgColor), inner);
                        cellStyle.ForeColor = fgColor;
                        // Moves the text down by half the spare height to centre it vertically in
                        // the box.
                        bitRect.Y += (bitRect.Height - font.Height) / 2;
                        TextRenderer.DrawText(graphics, (bitVal ? "1" : "0"), font, bitRect.Location, cellStyle.ForeColor);
                    }
                }
            }

            /// <summary>
            /// A bit belongs to the field when RegOffset &lt;= bit &lt; RegOffset + SliceWidth;
            /// e.g. offset 2 and width 3 cover bits 2, 3 and 4. With a null refRow all three flags
            /// stay false.
            /// </summary>
            private void GetBitFieldBitInfo(DataSetDev.BitFieldRefRow refRow, int bit, out bool isBFBit, out bool canRead, out bool canWrite)
            {
                isBFBit = false;
                canRead = false;
                canWrite = false;
                if (refRow != null)
                {
                    DataSetDev.BitFieldRow bitFieldRow = refRow.BitFieldRow;
                    byte regOffset = byte.Parse(refRow.RegOffset);
                    byte sliceWidth = byte.Parse(refRow.SliceWidth);

                    // Access flags come from the whole bit field, so every bit of the slice shares
                    // them.
                    if ((bit >= regOffset) && (bit < regOffset + sliceWidth))
                    {
                        isBFBit = true;
                        canRead = bitFieldRow.CanRead;
                        canWrite = bitFieldRow.CanWrite;
                    }
                }
            }

            /// <summary>
            /// Box positions are measured from the right edge of the cell's area inside its
            /// borders, so bit 0 is rightmost.
            /// </summary>
            private void GetBitRectangles(Rectangle cellBounds, DataGridViewAdvancedBorderStyle advancedBorderStyle, int bitIndex, out Rectangle borderRect, out Rectangle bitRect)
            {
                // BorderWidths gives left and top as the location, so the bounds move past them,
                // and Right and Bottom reduce the width and height.
                Rectangle dgcbBounds = this.BorderWidths(advancedBorderStyle);
                cellBounds.Offset(this.BorderWidths(advancedBorderStyle).Location);
                cellBounds.Width -= dgcbBounds.Right;
                cellBounds.Height -= dgcbBounds.Bottom;

                Rectangle bitRectangle = new Rectangle();
                bitRectangle.Width = BitWidth;
                bitRectangle.Height = BitHeight;
                // Example with BitWidth 13: bit 0 starts 15 pixels left of the right edge, bit 4
                // at 5*15+2 = 77, and bit 8 at 9*15+4+2 = 141.
                bitRectangle.X = cellBounds.Width - ((bitIndex + 1) * (bitRectangle.Width + BitSpace));
                bitRectangle.X -= (bitIndex / 4) * BitSpaceFour;
                bitRectangle.X -= (bitIndex / 8) * BitSpaceEight;
                bitRectangle.Y = (cellBounds.Height - bitRectangle.Height) / 2;

                borderRect = bitRectangle;
                bitRect = bitRectangle;
                borderRect.Offset(cellBounds.Location);
                bitRect.Offset(cellBounds.Location);
            }
        }
        #endregion

        #region Hex Cell Template
        /// <summary>
        /// Formats register values as hex padded to the register's width, and accepts typed hex
        /// only if it fits in that width.
        /// </summary>
        public class DataGirdViewHexTexBoxCellTemplate : DataGridViewTextBoxCell
        {
            /// <summary>
            /// Null or empty values give null, which leaves the cell blank.
            /// </summary>
            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
            {
                if (value == null || String.IsNullOrEmpty(value.ToString()))
                    return null;
                var val = base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
                if (val == null || String.IsNullOrEmpty(val.ToString()))
                    return null;
                // width/4 gives the minimum digit count: an 8-bit register shows 10 as "0A", a
                // 12-bit one as "00A".
                int width = int.Parse((this.OwningRow.Cells[ColumnAddressName].Tag as DataSetDev.RegisterRow).Width);
                int data = (int)value;
                return data.ToString("X" + (width / 4).ToString());
            }

            /// <summary>
            /// Returning false rejects the value; otherwise the base cell stores the parsed int.
            /// </summary>
            protected override bool SetValue(int rowIndex, object value)
            {
                if (value == null)
                    return false;
                if (value is string)
                {
                    string s = (value as string);
                    // An optional "0x" prefix is accepted in any case, so "0x1F" and "1f" both
                    // give 31.
                    if (s.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase))
                        s = s.Substring(2);
                    int num;
                    if (!int.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out num))
                        return false;
                    value = num;
                }

                int width = int.Parse((this.OwningRow.Cells[ColumnAddressName].Tag as DataSetDev.RegisterRow).Width);
                // max is 2^width-1, e.g. 255 for width 8; the uint cast turns negative ints such
                // as the result of "FFFFFFFF" into large values, so they pass only for 32-bit
                // registers.
                long max = (1L << width) - 1;
                if (unchecked((uint)(int)value) > max)
                    return false;
                return base.SetValue(rowIndex, value);
            }
        }
        #endregion
    }
}
