namespace Super_Sequencer_Designer
{
    partial class FormAdm1266SequenceWizard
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
            this.pnlPropertyGridTop = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.propertyGrid = new RaldarenPropertyGrid();
            this.flpGenerate = new System.Windows.Forms.FlowLayoutPanel();
            this.llGenerate = new System.Windows.Forms.LinkLabel();
            this.pnlPropertyGridTop.SuspendLayout();
            this.flpGenerate.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlPropertyGridTop
            // 
            this.pnlPropertyGridTop.Controls.Add(this.lblTitle);
            this.pnlPropertyGridTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPropertyGridTop.Location = new System.Drawing.Point(0, 0);
            this.pnlPropertyGridTop.Name = "pnlPropertyGridTop";
            this.pnlPropertyGridTop.Size = new System.Drawing.Size(894, 40);
            this.pnlPropertyGridTop.TabIndex = 0;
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
            // propertyGrid
            // 
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.Location = new System.Drawing.Point(0, 40);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this.propertyGrid.Size = new System.Drawing.Size(894, 431);
            this.propertyGrid.TabIndex = 1;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // flpGenerate
            // 
            this.flpGenerate.Controls.Add(this.llGenerate);
            this.flpGenerate.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flpGenerate.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flpGenerate.Location = new System.Drawing.Point(0, 471);
            this.flpGenerate.Name = "flpGenerate";
            this.flpGenerate.Padding = new System.Windows.Forms.Padding(10);
            this.flpGenerate.Size = new System.Drawing.Size(894, 40);
            this.flpGenerate.TabIndex = 2;
            // 
            // llGenerate
            // 
            this.llGenerate.AutoSize = true;
            this.llGenerate.Font = new System.Drawing.Font("Century Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.llGenerate.Name = "llGenerate";
            this.llGenerate.TabIndex = 0;
            this.llGenerate.TabStop = true;
            this.llGenerate.Text = "Generate Sequence";
            // 
            // FormAdm1266SequenceWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.flpGenerate);
            this.Controls.Add(this.pnlPropertyGridTop);
            this.Name = "FormAdm1266SequenceWizard";
            this.Text = "Sequence Wizard";
            this.pnlPropertyGridTop.ResumeLayout(false);
            this.pnlPropertyGridTop.PerformLayout();
            this.flpGenerate.ResumeLayout(false);
            this.flpGenerate.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel pnlPropertyGridTop;
        private System.Windows.Forms.Label lblTitle;
        private RaldarenPropertyGrid propertyGrid;
        private System.Windows.Forms.FlowLayoutPanel flpGenerate;
        private System.Windows.Forms.LinkLabel llGenerate;
    }
}
