namespace Super_Sequencer_Designer
{
    partial class FormDeviceSettings
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.lblDeviceList = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pnlDevices = new System.Windows.Forms.Panel();
            this.panelDgv = new System.Windows.Forms.Panel();
            this.dgv = new RaldarenDataGridView();
            this.flpAddDevice = new System.Windows.Forms.FlowLayoutPanel();
            this.llAddDevice = new System.Windows.Forms.LinkLabel();
            this.tbDeviceNumToAdd = new System.Windows.Forms.TextBox();
            this.cbDeviceToAdd = new RaldarenComboBox();
            this.panel6 = new System.Windows.Forms.Panel();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.linkNext = new System.Windows.Forms.LinkLabel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel5 = new System.Windows.Forms.Panel();
            this.propertyGrid = new RaldarenPropertyGrid();
            this.pnlPropertyGridTop = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlFmDevListBg = new System.Windows.Forms.Panel();
            this.pbAddDevice = new RaldarenPictureBox();
            this.pbNext = new RaldarenPictureBox();
            this.panel3.SuspendLayout();
            this.pnlDevices.SuspendLayout();
            this.panelDgv.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.flpAddDevice.SuspendLayout();
            this.panel6.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.panel5.SuspendLayout();
            this.pnlPropertyGridTop.SuspendLayout();
            this.pnlFmDevListBg.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbAddDevice)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbNext)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDeviceList
            // 
            this.lblDeviceList.AutoSize = true;
            this.lblDeviceList.Font = new System.Drawing.Font("Century Gothic", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceList.Location = new System.Drawing.Point(3, 0);
            this.lblDeviceList.Name = "lblDeviceList";
            this.lblDeviceList.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.lblDeviceList.Size = new System.Drawing.Size(73, 42);
            this.lblDeviceList.TabIndex = 13;
            this.lblDeviceList.Text = "Project";
            // 
            // panel3
            // 
            this.panel3.AutoScroll = true;
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.pnlDevices);
            this.panel3.Controls.Add(this.splitter1);
            this.panel3.Controls.Add(this.panel5);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(894, 511);
            this.panel3.TabIndex = 5;
            // 
            // pnlDevices
            // 
            this.pnlDevices.Controls.Add(this.panelDgv);
            this.pnlDevices.Controls.Add(this.flpAddDevice);
            this.pnlDevices.Controls.Add(this.panel6);
            this.pnlDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDevices.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlDevices.Location = new System.Drawing.Point(0, 0);
            this.pnlDevices.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlDevices.Name = "pnlDevices";
            this.pnlDevices.Size = new System.Drawing.Size(585, 511);
            this.pnlDevices.TabIndex = 19;
            // 
            // panelDgv
            // 
            this.panelDgv.Controls.Add(this.dgv);
            this.panelDgv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDgv.Location = new System.Drawing.Point(0, 84);
            this.panelDgv.Name = "panelDgv";
            this.panelDgv.Padding = new System.Windows.Forms.Padding(15);
            this.panelDgv.Size = new System.Drawing.Size(585, 427);
            this.panelDgv.TabIndex = 33;
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.dgv.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgv.BackgroundColor = System.Drawing.Color.White;
            this.dgv.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgv.ColumnHeadersHeight = 46;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgv.DefaultCellStyle = dataGridViewCellStyle3;
            this.dgv.EnableHeadersVisualStyles = false;
            this.dgv.Location = new System.Drawing.Point(227, 143);
            this.dgv.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.dgv.Name = "dgv";
            this.dgv.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.DarkGray;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dgv.RowHeadersVisible = false;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dgv.RowsDefaultCellStyle = dataGridViewCellStyle5;
            this.dgv.RowTemplate.Height = 24;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv.Size = new System.Drawing.Size(103, 87);
            this.dgv.TabIndex = 31;
            // 
            // flpAddDevice
            // 
            this.flpAddDevice.AutoSize = true;
            this.flpAddDevice.BackColor = System.Drawing.Color.WhiteSmoke;
            this.flpAddDevice.Controls.Add(this.pbAddDevice);
            this.flpAddDevice.Controls.Add(this.llAddDevice);
            this.flpAddDevice.Controls.Add(this.tbDeviceNumToAdd);
            this.flpAddDevice.Controls.Add(this.cbDeviceToAdd);
            this.flpAddDevice.Dock = System.Windows.Forms.DockStyle.Top;
            this.flpAddDevice.Location = new System.Drawing.Point(0, 42);
            this.flpAddDevice.Name = "flpAddDevice";
            this.flpAddDevice.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.flpAddDevice.Size = new System.Drawing.Size(585, 42);
            this.flpAddDevice.TabIndex = 32;
            // 
            // llAddDevice
            // 
            this.llAddDevice.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.llAddDevice.AutoSize = true;
            this.llAddDevice.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.llAddDevice.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.llAddDevice.LinkColor = System.Drawing.Color.Black;
            this.llAddDevice.Location = new System.Drawing.Point(59, 12);
            this.llAddDevice.Name = "llAddDevice";
            this.llAddDevice.Size = new System.Drawing.Size(43, 17);
            this.llAddDevice.TabIndex = 15;
            this.llAddDevice.TabStop = true;
            this.llAddDevice.Text = "Add  -";
            this.llAddDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbDeviceNumToAdd
            // 
            this.tbDeviceNumToAdd.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tbDeviceNumToAdd.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tbDeviceNumToAdd.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbDeviceNumToAdd.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbDeviceNumToAdd.Location = new System.Drawing.Point(108, 13);
            this.tbDeviceNumToAdd.Name = "tbDeviceNumToAdd";
            this.tbDeviceNumToAdd.Size = new System.Drawing.Size(28, 15);
            this.tbDeviceNumToAdd.TabIndex = 20;
            this.tbDeviceNumToAdd.Text = "1";
            this.tbDeviceNumToAdd.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // cbDeviceToAdd
            // 
            this.cbDeviceToAdd.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbDeviceToAdd.FormattingEnabled = true;
            this.cbDeviceToAdd.Location = new System.Drawing.Point(142, 9);
            this.cbDeviceToAdd.Name = "cbDeviceToAdd";
            this.cbDeviceToAdd.Size = new System.Drawing.Size(117, 24);
            this.cbDeviceToAdd.TabIndex = 21;
            // 
            // panel6
            // 
            this.panel6.AutoSize = true;
            this.panel6.Controls.Add(this.pnlHeader);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(585, 42);
            this.panel6.TabIndex = 28;
            // 
            // pnlHeader
            // 
            this.pnlHeader.AutoSize = true;
            this.pnlHeader.Controls.Add(this.tableLayoutPanel1);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(585, 42);
            this.pnlHeader.TabIndex = 17;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblDeviceList, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel2, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(585, 42);
            this.tableLayoutPanel1.TabIndex = 30;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.Controls.Add(this.pbNext);
            this.flowLayoutPanel2.Controls.Add(this.linkNext);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(504, 3);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(78, 36);
            this.flowLayoutPanel2.TabIndex = 15;
            // 
            // linkNext
            // 
            this.linkNext.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.linkNext.AutoSize = true;
            this.linkNext.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkNext.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkNext.LinkColor = System.Drawing.Color.Black;
            this.linkNext.Location = new System.Drawing.Point(39, 9);
            this.linkNext.Name = "linkNext";
            this.linkNext.Size = new System.Drawing.Size(36, 17);
            this.linkNext.TabIndex = 22;
            this.linkNext.TabStop = true;
            this.linkNext.Text = "Next";
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(585, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(10, 511);
            this.splitter1.TabIndex = 20;
            this.splitter1.TabStop = false;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.propertyGrid);
            this.panel5.Controls.Add(this.pnlPropertyGridTop);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel5.Location = new System.Drawing.Point(595, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(299, 511);
            this.panel5.TabIndex = 29;
            // 
            // propertyGrid
            // 
            this.propertyGrid.BackColor = System.Drawing.Color.White;
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.Location = new System.Drawing.Point(0, 22);
            this.propertyGrid.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.Size = new System.Drawing.Size(299, 489);
            this.propertyGrid.TabIndex = 29;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // pnlPropertyGridTop
            // 
            this.pnlPropertyGridTop.AutoSize = true;
            this.pnlPropertyGridTop.BackColor = System.Drawing.Color.Gray;
            this.pnlPropertyGridTop.Controls.Add(this.label2);
            this.pnlPropertyGridTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPropertyGridTop.Font = new System.Drawing.Font("Century", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlPropertyGridTop.Location = new System.Drawing.Point(0, 0);
            this.pnlPropertyGridTop.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlPropertyGridTop.Name = "pnlPropertyGridTop";
            this.pnlPropertyGridTop.Size = new System.Drawing.Size(299, 22);
            this.pnlPropertyGridTop.TabIndex = 28;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Margin = new System.Windows.Forms.Padding(3);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(3);
            this.label2.Size = new System.Drawing.Size(72, 22);
            this.label2.TabIndex = 29;
            this.label2.Text = "Properties";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlFmDevListBg
            // 
            this.pnlFmDevListBg.Controls.Add(this.panel3);
            this.pnlFmDevListBg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFmDevListBg.Location = new System.Drawing.Point(0, 0);
            this.pnlFmDevListBg.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlFmDevListBg.Name = "pnlFmDevListBg";
            this.pnlFmDevListBg.Size = new System.Drawing.Size(894, 511);
            this.pnlFmDevListBg.TabIndex = 1;
            // 
            // pbAddDevice
            // 
            this.pbAddDevice.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.pbAddDevice.Image = global::Super_Sequencer_Designer.Properties.Resources.Add_Circle;
            this.pbAddDevice.Location = new System.Drawing.Point(20, 3);
            this.pbAddDevice.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
            this.pbAddDevice.Name = "pbAddDevice";
            this.pbAddDevice.Size = new System.Drawing.Size(36, 36);
            this.pbAddDevice.TabIndex = 14;
            this.pbAddDevice.TabStop = false;
            // 
            // pbNext
            // 
            this.pbNext.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.pbNext.Image = global::Super_Sequencer_Designer.Properties.Resources.next;
            this.pbNext.Location = new System.Drawing.Point(0, 0);
            this.pbNext.Margin = new System.Windows.Forms.Padding(0);
            this.pbNext.Name = "pbNext";
            this.pbNext.Size = new System.Drawing.Size(36, 36);
            this.pbNext.TabIndex = 25;
            this.pbNext.TabStop = false;
            // 
            // FormDeviceSettings
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.CloseButton = false;
            this.Controls.Add(this.pnlFmDevListBg);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HideOnClose = true;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "FormDeviceSettings";
            this.Text = "Project";
            this.panel3.ResumeLayout(false);
            this.pnlDevices.ResumeLayout(false);
            this.pnlDevices.PerformLayout();
            this.panelDgv.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.flpAddDevice.ResumeLayout(false);
            this.flpAddDevice.PerformLayout();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.pnlPropertyGridTop.ResumeLayout(false);
            this.pnlPropertyGridTop.PerformLayout();
            this.pnlFmDevListBg.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbAddDevice)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbNext)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lblDeviceList;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel pnlDevices;
        private System.Windows.Forms.Panel pnlHeader;
        public System.Windows.Forms.Panel pnlFmDevListBg;
        private System.Windows.Forms.LinkLabel linkNext;
        private RaldarenPictureBox pbNext;
        private System.Windows.Forms.Panel panel5;
        private RaldarenPropertyGrid propertyGrid;
        private System.Windows.Forms.Panel pnlPropertyGridTop;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private RaldarenDataGridView dgv;
        private System.Windows.Forms.FlowLayoutPanel flpAddDevice;
        private RaldarenPictureBox pbAddDevice;
        private System.Windows.Forms.LinkLabel llAddDevice;
        private System.Windows.Forms.TextBox tbDeviceNumToAdd;
        private RaldarenComboBox cbDeviceToAdd;
        private System.Windows.Forms.Panel panelDgv;
    }
}
