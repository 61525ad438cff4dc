namespace Super_Sequencer_Designer
{
    partial class FormAdm1266Sequence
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
            this.pnlSteps = new System.Windows.Forms.Panel();
            this.dgvSteps = new RaldarenDataGridView();
            this.flpStepButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.llAddStep = new System.Windows.Forms.LinkLabel();
            this.llRemoveStep = new System.Windows.Forms.LinkLabel();
            this.pnlErrors = new System.Windows.Forms.Panel();
            this.lbErrors = new System.Windows.Forms.ListBox();
            this.lblErrors = new System.Windows.Forms.Label();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.actionView = new Adm1266ActionView();
            this.pnlHeader.SuspendLayout();
            this.pnlSteps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSteps)).BeginInit();
            this.flpStepButtons.SuspendLayout();
            this.pnlErrors.SuspendLayout();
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
            // pnlSteps
            // 
            this.pnlSteps.Controls.Add(this.dgvSteps);
            this.pnlSteps.Controls.Add(this.flpStepButtons);
            this.pnlSteps.Controls.Add(this.pnlErrors);
            this.pnlSteps.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlSteps.Location = new System.Drawing.Point(0, 40);
            this.pnlSteps.Name = "pnlSteps";
            this.pnlSteps.Size = new System.Drawing.Size(280, 471);
            this.pnlSteps.TabIndex = 1;
            // 
            // dgvSteps
            // 
            this.dgvSteps.AllowUserToAddRows = false;
            this.dgvSteps.AllowUserToDeleteRows = false;
            this.dgvSteps.AllowUserToResizeRows = false;
            this.dgvSteps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvSteps.MultiSelect = false;
            this.dgvSteps.Name = "dgvSteps";
            this.dgvSteps.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvSteps.TabIndex = 1;
            // 
            // flpStepButtons
            // 
            this.flpStepButtons.AutoSize = true;
            this.flpStepButtons.Controls.Add(this.llAddStep);
            this.flpStepButtons.Controls.Add(this.llRemoveStep);
            this.flpStepButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.flpStepButtons.Name = "flpStepButtons";
            this.flpStepButtons.Padding = new System.Windows.Forms.Padding(5);
            this.flpStepButtons.TabIndex = 0;
            // 
            // llAddStep
            // 
            this.llAddStep.AutoSize = true;
            this.llAddStep.Name = "llAddStep";
            this.llAddStep.TabIndex = 0;
            this.llAddStep.TabStop = true;
            this.llAddStep.Text = "Add State";
            // 
            // llRemoveStep
            // 
            this.llRemoveStep.AutoSize = true;
            this.llRemoveStep.Name = "llRemoveStep";
            this.llRemoveStep.TabIndex = 1;
            this.llRemoveStep.TabStop = true;
            this.llRemoveStep.Text = "Remove State";
            // 
            // pnlErrors
            // 
            this.pnlErrors.Controls.Add(this.lbErrors);
            this.pnlErrors.Controls.Add(this.lblErrors);
            this.pnlErrors.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlErrors.Name = "pnlErrors";
            this.pnlErrors.Size = new System.Drawing.Size(280, 150);
            this.pnlErrors.TabIndex = 2;
            // 
            // lbErrors
            // 
            this.lbErrors.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lbErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbErrors.ForeColor = System.Drawing.Color.Red;
            this.lbErrors.HorizontalScrollbar = true;
            this.lbErrors.IntegralHeight = false;
            this.lbErrors.Name = "lbErrors";
            this.lbErrors.TabIndex = 1;
            // 
            // lblErrors
            // 
            this.lblErrors.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblErrors.Name = "lblErrors";
            this.lblErrors.Padding = new System.Windows.Forms.Padding(5, 5, 0, 0);
            this.lblErrors.Size = new System.Drawing.Size(280, 22);
            this.lblErrors.TabIndex = 0;
            this.lblErrors.Text = "Compile Errors";
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(280, 40);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 471);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(283, 40);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(611, 471);
            this.elementHost1.TabIndex = 3;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.actionView;
            // 
            // FormAdm1266Sequence
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.elementHost1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlSteps);
            this.Controls.Add(this.pnlHeader);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormAdm1266Sequence";
            this.Text = "Build Sequence";
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.pnlSteps.ResumeLayout(false);
            this.pnlSteps.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSteps)).EndInit();
            this.flpStepButtons.ResumeLayout(false);
            this.flpStepButtons.PerformLayout();
            this.pnlErrors.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel pnlSteps;
        private RaldarenDataGridView dgvSteps;
        private System.Windows.Forms.FlowLayoutPanel flpStepButtons;
        private System.Windows.Forms.LinkLabel llAddStep;
        private System.Windows.Forms.LinkLabel llRemoveStep;
        private System.Windows.Forms.Panel pnlErrors;
        private System.Windows.Forms.ListBox lbErrors;
        private System.Windows.Forms.Label lblErrors;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        /// <summary>
        /// WPF view hosted in elementHost1: the actions of the selected state.
        /// </summary>
        private Adm1266ActionView actionView;
    }
}
