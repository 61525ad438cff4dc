namespace Super_Sequencer_Designer
{
    partial class FormAdm1260Sequence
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
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.flpStateButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.llAddState = new System.Windows.Forms.LinkLabel();
            this.llRemoveState = new System.Windows.Forms.LinkLabel();
            this.dgvStates = new RaldarenDataGridView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlDetails = new System.Windows.Forms.Panel();
            this.dgvOutputs = new RaldarenDataGridView();
            this.dgvMonitor = new RaldarenDataGridView();
            this.tlpExits = new System.Windows.Forms.TableLayoutPanel();
            this.lblSeqExit = new System.Windows.Forms.Label();
            this.cbSeqExit = new System.Windows.Forms.ComboBox();
            this.lblTimeoutExit = new System.Windows.Forms.Label();
            this.cbTimeoutExit = new System.Windows.Forms.ComboBox();
            this.lblMonitorExit = new System.Windows.Forms.Label();
            this.cbMonitorExit = new System.Windows.Forms.ComboBox();
            this.pnlHeader.SuspendLayout();
            this.flpStateButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvStates)).BeginInit();
            this.pnlDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvOutputs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMonitor)).BeginInit();
            this.tlpExits.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(894, 40);
            this.pnlHeader.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Century Gothic", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Location = new System.Drawing.Point(10, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "States";
            // 
            // flpStateButtons
            // 
            this.flpStateButtons.AutoSize = true;
            this.flpStateButtons.Controls.Add(this.llAddState);
            this.flpStateButtons.Controls.Add(this.llRemoveState);
            this.flpStateButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.flpStateButtons.Name = "flpStateButtons";
            this.flpStateButtons.Padding = new System.Windows.Forms.Padding(5);
            this.flpStateButtons.TabIndex = 1;
            // 
            // llAddState
            // 
            this.llAddState.AutoSize = true;
            this.llAddState.Name = "llAddState";
            this.llAddState.TabIndex = 0;
            this.llAddState.TabStop = true;
            this.llAddState.Text = "Add State";
            // 
            // llRemoveState
            // 
            this.llRemoveState.AutoSize = true;
            this.llRemoveState.Name = "llRemoveState";
            this.llRemoveState.TabIndex = 1;
            this.llRemoveState.TabStop = true;
            this.llRemoveState.Text = "Remove State";
            // 
            // dgvStates
            // 
            this.dgvStates.AllowUserToAddRows = false;
            this.dgvStates.AllowUserToDeleteRows = false;
            this.dgvStates.AllowUserToResizeRows = false;
            this.dgvStates.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvStates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvStates.MultiSelect = false;
            this.dgvStates.Name = "dgvStates";
            this.dgvStates.TabIndex = 2;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(894, 3);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // pnlDetails
            // 
            this.pnlDetails.Controls.Add(this.dgvOutputs);
            this.pnlDetails.Controls.Add(this.dgvMonitor);
            this.pnlDetails.Controls.Add(this.tlpExits);
            this.pnlDetails.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlDetails.Name = "pnlDetails";
            this.pnlDetails.Size = new System.Drawing.Size(894, 230);
            this.pnlDetails.TabIndex = 4;
            // 
            // dgvOutputs
            // 
            this.dgvOutputs.AllowUserToAddRows = false;
            this.dgvOutputs.AllowUserToDeleteRows = false;
            this.dgvOutputs.AllowUserToResizeRows = false;
            this.dgvOutputs.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvOutputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvOutputs.Name = "dgvOutputs";
            this.dgvOutputs.TabIndex = 2;
            // 
            // dgvMonitor
            // 
            this.dgvMonitor.AllowUserToAddRows = false;
            this.dgvMonitor.AllowUserToDeleteRows = false;
            this.dgvMonitor.AllowUserToResizeRows = false;
            this.dgvMonitor.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvMonitor.Dock = System.Windows.Forms.DockStyle.Left;
            this.dgvMonitor.Name = "dgvMonitor";
            this.dgvMonitor.Size = new System.Drawing.Size(320, 230);
            this.dgvMonitor.TabIndex = 1;
            // 
            // tlpExits
            // 
            this.tlpExits.ColumnCount = 1;
            this.tlpExits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpExits.Controls.Add(this.lblSeqExit, 0, 0);
            this.tlpExits.Controls.Add(this.cbSeqExit, 0, 1);
            this.tlpExits.Controls.Add(this.lblTimeoutExit, 0, 2);
            this.tlpExits.Controls.Add(this.cbTimeoutExit, 0, 3);
            this.tlpExits.Controls.Add(this.lblMonitorExit, 0, 4);
            this.tlpExits.Controls.Add(this.cbMonitorExit, 0, 5);
            this.tlpExits.Dock = System.Windows.Forms.DockStyle.Left;
            this.tlpExits.Name = "tlpExits";
            this.tlpExits.Padding = new System.Windows.Forms.Padding(10, 5, 10, 5);
            this.tlpExits.RowCount = 7;
            this.tlpExits.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpExits.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpExits.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpExits.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpExits.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpExits.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpExits.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpExits.Size = new System.Drawing.Size(220, 230);
            this.tlpExits.TabIndex = 0;
            // 
            // lblSeqExit
            // 
            this.lblSeqExit.AutoSize = true;
            this.lblSeqExit.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lblSeqExit.Name = "lblSeqExit";
            this.lblSeqExit.TabIndex = 0;
            this.lblSeqExit.Text = "Sequence Exit";
            // 
            // cbSeqExit
            // 
            this.cbSeqExit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbSeqExit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSeqExit.Name = "cbSeqExit";
            this.cbSeqExit.TabIndex = 1;
            // 
            // lblTimeoutExit
            // 
            this.lblTimeoutExit.AutoSize = true;
            this.lblTimeoutExit.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lblTimeoutExit.Name = "lblTimeoutExit";
            this.lblTimeoutExit.TabIndex = 2;
            this.lblTimeoutExit.Text = "TimeOut Exit";
            // 
            // cbTimeoutExit
            // 
            this.cbTimeoutExit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbTimeoutExit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTimeoutExit.Name = "cbTimeoutExit";
            this.cbTimeoutExit.TabIndex = 3;
            // 
            // lblMonitorExit
            // 
            this.lblMonitorExit.AutoSize = true;
            this.lblMonitorExit.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lblMonitorExit.Name = "lblMonitorExit";
            this.lblMonitorExit.TabIndex = 4;
            this.lblMonitorExit.Text = "Monitor Exit";
            // 
            // cbMonitorExit
            // 
            this.cbMonitorExit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbMonitorExit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMonitorExit.Name = "cbMonitorExit";
            this.cbMonitorExit.TabIndex = 5;
            // 
            // FormAdm1260Sequence
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.dgvStates);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlDetails);
            this.Controls.Add(this.flpStateButtons);
            this.Controls.Add(this.pnlHeader);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormAdm1260Sequence";
            this.Text = "Build Sequence";
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.flpStateButtons.ResumeLayout(false);
            this.flpStateButtons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvStates)).EndInit();
            this.pnlDetails.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvOutputs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMonitor)).EndInit();
            this.tlpExits.ResumeLayout(false);
            this.tlpExits.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.FlowLayoutPanel flpStateButtons;
        private System.Windows.Forms.LinkLabel llAddState;
        private System.Windows.Forms.LinkLabel llRemoveState;
        private RaldarenDataGridView dgvStates;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel pnlDetails;
        private RaldarenDataGridView dgvOutputs;
        private RaldarenDataGridView dgvMonitor;
        private System.Windows.Forms.TableLayoutPanel tlpExits;
        private System.Windows.Forms.Label lblSeqExit;
        private System.Windows.Forms.ComboBox cbSeqExit;
        private System.Windows.Forms.Label lblTimeoutExit;
        private System.Windows.Forms.ComboBox cbTimeoutExit;
        private System.Windows.Forms.Label lblMonitorExit;
        private System.Windows.Forms.ComboBox cbMonitorExit;
    }
}
