namespace Super_Sequencer_Designer
{
    partial class FormAdm1260SequenceOptions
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
            this.tlpOptions = new System.Windows.Forms.TableLayoutPanel();
            this.lblSeqDelay = new System.Windows.Forms.Label();
            this.cbSeqDelay = new System.Windows.Forms.ComboBox();
            this.chkTimeout = new System.Windows.Forms.CheckBox();
            this.cbTimeout = new System.Windows.Forms.ComboBox();
            this.chkMonitor = new System.Windows.Forms.CheckBox();
            this.llGenerate = new System.Windows.Forms.LinkLabel();
            this.pnlHeader.SuspendLayout();
            this.tlpOptions.SuspendLayout();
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
            this.lblTitle.Text = "Sequence Options";
            // 
            // tlpOptions
            // 
            this.tlpOptions.AutoSize = true;
            this.tlpOptions.ColumnCount = 2;
            this.tlpOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.tlpOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
            this.tlpOptions.Controls.Add(this.lblSeqDelay, 0, 0);
            this.tlpOptions.Controls.Add(this.cbSeqDelay, 1, 0);
            this.tlpOptions.Controls.Add(this.chkTimeout, 0, 1);
            this.tlpOptions.Controls.Add(this.cbTimeout, 1, 1);
            this.tlpOptions.Controls.Add(this.chkMonitor, 0, 2);
            this.tlpOptions.Controls.Add(this.llGenerate, 0, 3);
            this.tlpOptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.tlpOptions.Location = new System.Drawing.Point(0, 40);
            this.tlpOptions.Name = "tlpOptions";
            this.tlpOptions.Padding = new System.Windows.Forms.Padding(15);
            this.tlpOptions.RowCount = 4;
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.TabIndex = 1;
            // 
            // lblSeqDelay
            // 
            this.lblSeqDelay.AutoSize = true;
            this.lblSeqDelay.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.lblSeqDelay.Name = "lblSeqDelay";
            this.lblSeqDelay.TabIndex = 0;
            this.lblSeqDelay.Text = "Delay after each rail is OK";
            // 
            // cbSeqDelay
            // 
            this.cbSeqDelay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbSeqDelay.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSeqDelay.Name = "cbSeqDelay";
            this.cbSeqDelay.TabIndex = 1;
            // 
            // chkTimeout
            // 
            this.chkTimeout.AutoSize = true;
            this.chkTimeout.Checked = true;
            this.chkTimeout.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkTimeout.Name = "chkTimeout";
            this.chkTimeout.TabIndex = 2;
            this.chkTimeout.Text = "Timeout for each rail";
            this.chkTimeout.UseVisualStyleBackColor = true;
            // 
            // cbTimeout
            // 
            this.cbTimeout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbTimeout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTimeout.Name = "cbTimeout";
            this.cbTimeout.TabIndex = 3;
            // 
            // chkMonitor
            // 
            this.chkMonitor.AutoSize = true;
            this.chkMonitor.Checked = true;
            this.chkMonitor.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tlpOptions.SetColumnSpan(this.chkMonitor, 2);
            this.chkMonitor.Name = "chkMonitor";
            this.chkMonitor.TabIndex = 4;
            this.chkMonitor.Text = "Monitor the rails that are up";
            this.chkMonitor.UseVisualStyleBackColor = true;
            // 
            // llGenerate
            // 
            this.llGenerate.AutoSize = true;
            this.llGenerate.Font = new System.Drawing.Font("Century Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.llGenerate.Margin = new System.Windows.Forms.Padding(3, 15, 3, 0);
            this.llGenerate.Name = "llGenerate";
            this.llGenerate.TabIndex = 5;
            this.llGenerate.TabStop = true;
            this.llGenerate.Text = "Generate States";
            // 
            // FormAdm1260SequenceOptions
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.tlpOptions);
            this.Controls.Add(this.pnlHeader);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormAdm1260SequenceOptions";
            this.Text = "Sequence Wizard";
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.tlpOptions.ResumeLayout(false);
            this.tlpOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.TableLayoutPanel tlpOptions;
        private System.Windows.Forms.Label lblSeqDelay;
        private System.Windows.Forms.ComboBox cbSeqDelay;
        private System.Windows.Forms.CheckBox chkTimeout;
        private System.Windows.Forms.ComboBox cbTimeout;
        private System.Windows.Forms.CheckBox chkMonitor;
        private System.Windows.Forms.LinkLabel llGenerate;
    }
}
