namespace Super_Sequencer_Designer
{
    partial class FormAdm1266MarginingSettings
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
            this.lblTitle = new System.Windows.Forms.Label();
            this.dgv = new Super_Sequencer_Designer.RaldarenDataGridView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlProperties = new System.Windows.Forms.Panel();
            this.pgRail = new Super_Sequencer_Designer.RaldarenPropertyGrid();
            this.pnlRailGridTop = new System.Windows.Forms.Panel();
            this.lblRailProperties = new System.Windows.Forms.Label();
            this.pgRamp = new Super_Sequencer_Designer.RaldarenPropertyGrid();
            this.pnlRampGridTop = new System.Windows.Forms.Panel();
            this.lblRampProperties = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.pnlProperties.SuspendLayout();
            this.pnlRailGridTop.SuspendLayout();
            this.pnlRampGridTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Century Gothic", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Padding = new System.Windows.Forms.Padding(3, 10, 0, 10);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Closed Loop Margining";
            // 
            // dgv
            // 
            this.dgv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv.Name = "dgv";
            this.dgv.TabIndex = 1;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(10, 469);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // pnlProperties
            // 
            this.pnlProperties.Controls.Add(this.pgRail);
            this.pnlProperties.Controls.Add(this.pnlRailGridTop);
            this.pnlProperties.Controls.Add(this.pgRamp);
            this.pnlProperties.Controls.Add(this.pnlRampGridTop);
            this.pnlProperties.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlProperties.Name = "pnlProperties";
            this.pnlProperties.Size = new System.Drawing.Size(320, 469);
            this.pnlProperties.TabIndex = 3;
            // 
            // pgRail
            // 
            this.pgRail.BackColor = System.Drawing.Color.White;
            this.pgRail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgRail.Name = "pgRail";
            this.pgRail.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.pgRail.TabIndex = 1;
            this.pgRail.ToolbarVisible = false;
            // 
            // pnlRailGridTop
            // 
            this.pnlRailGridTop.AutoSize = true;
            this.pnlRailGridTop.Controls.Add(this.lblRailProperties);
            this.pnlRailGridTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRailGridTop.Name = "pnlRailGridTop";
            this.pnlRailGridTop.TabIndex = 0;
            // 
            // lblRailProperties
            // 
            this.lblRailProperties.AutoSize = true;
            this.lblRailProperties.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRailProperties.ForeColor = System.Drawing.Color.White;
            this.lblRailProperties.Name = "lblRailProperties";
            this.lblRailProperties.Padding = new System.Windows.Forms.Padding(3);
            this.lblRailProperties.TabIndex = 0;
            this.lblRailProperties.Text = "Rail Properties";
            // 
            // pgRamp
            // 
            this.pgRamp.BackColor = System.Drawing.Color.White;
            this.pgRamp.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pgRamp.Name = "pgRamp";
            this.pgRamp.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.pgRamp.Size = new System.Drawing.Size(320, 150);
            this.pgRamp.TabIndex = 3;
            this.pgRamp.ToolbarVisible = false;
            // 
            // pnlRampGridTop
            // 
            this.pnlRampGridTop.AutoSize = true;
            this.pnlRampGridTop.Controls.Add(this.lblRampProperties);
            this.pnlRampGridTop.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlRampGridTop.Name = "pnlRampGridTop";
            this.pnlRampGridTop.TabIndex = 2;
            // 
            // lblRampProperties
            // 
            this.lblRampProperties.AutoSize = true;
            this.lblRampProperties.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRampProperties.ForeColor = System.Drawing.Color.White;
            this.lblRampProperties.Name = "lblRampProperties";
            this.lblRampProperties.Padding = new System.Windows.Forms.Padding(3);
            this.lblRampProperties.TabIndex = 0;
            this.lblRampProperties.Text = "Margin Ramp";
            // 
            // FormAdm1266MarginingSettings
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.dgv);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlProperties);
            this.Controls.Add(this.lblTitle);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormAdm1266MarginingSettings";
            this.Text = "Closed Loop Margining";
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.pnlProperties.ResumeLayout(false);
            this.pnlProperties.PerformLayout();
            this.pnlRailGridTop.ResumeLayout(false);
            this.pnlRailGridTop.PerformLayout();
            this.pnlRampGridTop.ResumeLayout(false);
            this.pnlRampGridTop.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private RaldarenDataGridView dgv;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel pnlProperties;
        private RaldarenPropertyGrid pgRail;
        private System.Windows.Forms.Panel pnlRailGridTop;
        private System.Windows.Forms.Label lblRailProperties;
        private RaldarenPropertyGrid pgRamp;
        private System.Windows.Forms.Panel pnlRampGridTop;
        private System.Windows.Forms.Label lblRampProperties;
    }
}
