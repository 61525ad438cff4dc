namespace Super_Sequencer_Designer
{
    partial class FormBlackBoxMonitor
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
            this.flpTop = new System.Windows.Forms.FlowLayoutPanel();
            this.btnRead = new System.Windows.Forms.Button();
            this.btnErase = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnImport = new System.Windows.Forms.Button();
            this.dgvRecords = new RaldarenDataGridView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.dgvPadStatus = new RaldarenPadStatusDataGridView();
            this.flpTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRecords)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPadStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // flpTop
            // 
            this.flpTop.AutoSize = true;
            this.flpTop.Controls.Add(this.btnRead);
            this.flpTop.Controls.Add(this.btnErase);
            this.flpTop.Controls.Add(this.btnExport);
            this.flpTop.Controls.Add(this.btnImport);
            this.flpTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.flpTop.Location = new System.Drawing.Point(0, 0);
            this.flpTop.Name = "flpTop";
            this.flpTop.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.flpTop.Size = new System.Drawing.Size(894, 42);
            this.flpTop.TabIndex = 0;
            // 
            // btnRead
            // 
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(85, 26);
            this.btnRead.TabIndex = 0;
            this.btnRead.Text = "Read";
            // 
            // btnErase
            // 
            this.btnErase.Name = "btnErase";
            this.btnErase.Size = new System.Drawing.Size(85, 26);
            this.btnErase.TabIndex = 1;
            this.btnErase.Text = "Erase";
            // 
            // btnExport
            // 
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(85, 26);
            this.btnExport.TabIndex = 2;
            this.btnExport.Text = "Export";
            // 
            // btnImport
            // 
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(85, 26);
            this.btnImport.TabIndex = 3;
            this.btnImport.Text = "Import";
            // 
            // dgvRecords
            // 
            this.dgvRecords.Dock = System.Windows.Forms.DockStyle.Left;
            this.dgvRecords.Name = "dgvRecords";
            this.dgvRecords.ReadOnly = true;
            this.dgvRecords.Size = new System.Drawing.Size(460, 469);
            this.dgvRecords.TabIndex = 1;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Left;
            this.splitter1.Name = "splitter1";
            this.splitter1.Width = 5;
            // 
            // dgvPadStatus
            // 
            this.dgvPadStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvPadStatus.Name = "dgvPadStatus";
            this.dgvPadStatus.ReadOnly = true;
            this.dgvPadStatus.TabIndex = 2;
            // 
            // FormBlackBoxMonitor
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.dgvPadStatus);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.dgvRecords);
            this.Controls.Add(this.flpTop);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HideOnClose = true;
            this.Name = "FormBlackBoxMonitor";
            this.Text = "BlackBox";
            this.flpTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvRecords)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPadStatus)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flpTop;
        private System.Windows.Forms.Button btnRead;
        private System.Windows.Forms.Button btnErase;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Button btnImport;
        private RaldarenDataGridView dgvRecords;
        private System.Windows.Forms.Splitter splitter1;
        private RaldarenPadStatusDataGridView dgvPadStatus;
    }
}
