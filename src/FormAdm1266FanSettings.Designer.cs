namespace Super_Sequencer_Designer
{
    partial class FormAdm1266FanSettings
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
            this.flpActions = new System.Windows.Forms.FlowLayoutPanel();
            this.llAdd = new System.Windows.Forms.LinkLabel();
            this.llDelete = new System.Windows.Forms.LinkLabel();
            this.dgvFans = new Super_Sequencer_Designer.RaldarenDataGridView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlSteps = new System.Windows.Forms.Panel();
            this.dgvSteps = new Super_Sequencer_Designer.RaldarenDataGridView();
            this.pnlStepsTop = new System.Windows.Forms.Panel();
            this.lblSteps = new System.Windows.Forms.Label();
            this.flpActions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFans)).BeginInit();
            this.pnlSteps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSteps)).BeginInit();
            this.pnlStepsTop.SuspendLayout();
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
            this.lblTitle.Text = "Device Fans";
            // 
            // flpActions
            // 
            this.flpActions.AutoSize = true;
            this.flpActions.BackColor = System.Drawing.Color.WhiteSmoke;
            this.flpActions.Controls.Add(this.llAdd);
            this.flpActions.Controls.Add(this.llDelete);
            this.flpActions.Dock = System.Windows.Forms.DockStyle.Top;
            this.flpActions.Name = "flpActions";
            this.flpActions.Padding = new System.Windows.Forms.Padding(7, 6, 0, 6);
            this.flpActions.TabIndex = 1;
            // 
            // llAdd
            // 
            this.llAdd.AutoSize = true;
            this.llAdd.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.llAdd.Name = "llAdd";
            this.llAdd.TabIndex = 0;
            this.llAdd.TabStop = true;
            this.llAdd.Text = "Add Fan";
            // 
            // llDelete
            // 
            this.llDelete.AutoSize = true;
            this.llDelete.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.llDelete.Name = "llDelete";
            this.llDelete.TabIndex = 1;
            this.llDelete.TabStop = true;
            this.llDelete.Text = "Delete Fan";
            // 
            // dgvFans
            // 
            this.dgvFans.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvFans.Name = "dgvFans";
            this.dgvFans.TabIndex = 2;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(894, 10);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // pnlSteps
            // 
            this.pnlSteps.Controls.Add(this.dgvSteps);
            this.pnlSteps.Controls.Add(this.pnlStepsTop);
            this.pnlSteps.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlSteps.Name = "pnlSteps";
            this.pnlSteps.Size = new System.Drawing.Size(894, 200);
            this.pnlSteps.TabIndex = 4;
            // 
            // dgvSteps
            // 
            this.dgvSteps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvSteps.Name = "dgvSteps";
            this.dgvSteps.TabIndex = 1;
            // 
            // pnlStepsTop
            // 
            this.pnlStepsTop.AutoSize = true;
            this.pnlStepsTop.Controls.Add(this.lblSteps);
            this.pnlStepsTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlStepsTop.Name = "pnlStepsTop";
            this.pnlStepsTop.TabIndex = 0;
            // 
            // lblSteps
            // 
            this.lblSteps.AutoSize = true;
            this.lblSteps.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSteps.ForeColor = System.Drawing.Color.White;
            this.lblSteps.Name = "lblSteps";
            this.lblSteps.Padding = new System.Windows.Forms.Padding(3);
            this.lblSteps.TabIndex = 0;
            this.lblSteps.Text = "Multi-Step Speed";
            // 
            // FormAdm1266FanSettings
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.dgvFans);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlSteps);
            this.Controls.Add(this.flpActions);
            this.Controls.Add(this.lblTitle);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormAdm1266FanSettings";
            this.Text = "Device Fans";
            this.flpActions.ResumeLayout(false);
            this.flpActions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFans)).EndInit();
            this.pnlSteps.ResumeLayout(false);
            this.pnlSteps.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSteps)).EndInit();
            this.pnlStepsTop.ResumeLayout(false);
            this.pnlStepsTop.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.FlowLayoutPanel flpActions;
        private System.Windows.Forms.LinkLabel llAdd;
        private System.Windows.Forms.LinkLabel llDelete;
        private RaldarenDataGridView dgvFans;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel pnlSteps;
        private RaldarenDataGridView dgvSteps;
        private System.Windows.Forms.Panel pnlStepsTop;
        private System.Windows.Forms.Label lblSteps;
    }
}
