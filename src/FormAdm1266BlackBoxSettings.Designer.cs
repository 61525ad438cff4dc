namespace Super_Sequencer_Designer
{
    partial class FormAdm1266BlackBoxSettings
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
            this.propertyGrid = new Super_Sequencer_Designer.RaldarenPropertyGrid();
            this.pnlPropertyGridTop = new System.Windows.Forms.Panel();
            this.lblProperties = new System.Windows.Forms.Label();
            this.pnlPropertyGridTop.SuspendLayout();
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
            this.lblTitle.Text = "Memory && BlackBox";
            // 
            // propertyGrid
            // 
            this.propertyGrid.BackColor = System.Drawing.Color.White;
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.TabIndex = 2;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // pnlPropertyGridTop
            // 
            this.pnlPropertyGridTop.AutoSize = true;
            this.pnlPropertyGridTop.Controls.Add(this.lblProperties);
            this.pnlPropertyGridTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPropertyGridTop.Name = "pnlPropertyGridTop";
            this.pnlPropertyGridTop.TabIndex = 1;
            // 
            // lblProperties
            // 
            this.lblProperties.AutoSize = true;
            this.lblProperties.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProperties.ForeColor = System.Drawing.Color.White;
            this.lblProperties.Name = "lblProperties";
            this.lblProperties.Padding = new System.Windows.Forms.Padding(3);
            this.lblProperties.TabIndex = 0;
            this.lblProperties.Text = "Device Settings";
            // 
            // FormAdm1266BlackBoxSettings
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.pnlPropertyGridTop);
            this.Controls.Add(this.lblTitle);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormAdm1266BlackBoxSettings";
            this.Text = "Memory & BlackBox";
            this.pnlPropertyGridTop.ResumeLayout(false);
            this.pnlPropertyGridTop.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private RaldarenPropertyGrid propertyGrid;
        private System.Windows.Forms.Panel pnlPropertyGridTop;
        private System.Windows.Forms.Label lblProperties;
    }
}
