namespace Super_Sequencer_Designer
{
    partial class FormAdm1266Logic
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
            this.llAddPdioOutput = new System.Windows.Forms.LinkLabel();
            this.llAddSignalOutput = new System.Windows.Forms.LinkLabel();
            this.llAddVarOutput = new System.Windows.Forms.LinkLabel();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.logicScrollView = new Super_Sequencer_Designer.RaldarenLogicScrollView();
            this.flpActions.SuspendLayout();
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
            this.lblTitle.Text = "System Logic";
            // 
            // flpActions
            // 
            this.flpActions.AutoSize = true;
            this.flpActions.BackColor = System.Drawing.Color.WhiteSmoke;
            this.flpActions.Controls.Add(this.llAddPdioOutput);
            this.flpActions.Controls.Add(this.llAddSignalOutput);
            this.flpActions.Controls.Add(this.llAddVarOutput);
            this.flpActions.Dock = System.Windows.Forms.DockStyle.Top;
            this.flpActions.Name = "flpActions";
            this.flpActions.Padding = new System.Windows.Forms.Padding(7, 6, 0, 6);
            this.flpActions.TabIndex = 1;
            // 
            // llAddPdioOutput
            // 
            this.llAddPdioOutput.AutoSize = true;
            this.llAddPdioOutput.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.llAddPdioOutput.Name = "llAddPdioOutput";
            this.llAddPdioOutput.TabIndex = 0;
            this.llAddPdioOutput.TabStop = true;
            this.llAddPdioOutput.Text = "Add " + RaldarenLogicView.PdioOutputText;
            // 
            // llAddSignalOutput
            // 
            this.llAddSignalOutput.AutoSize = true;
            this.llAddSignalOutput.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.llAddSignalOutput.Name = "llAddSignalOutput";
            this.llAddSignalOutput.TabIndex = 1;
            this.llAddSignalOutput.TabStop = true;
            this.llAddSignalOutput.Text = "Add " + RaldarenLogicView.SignalOutputText;
            // 
            // llAddVarOutput
            // 
            this.llAddVarOutput.AutoSize = true;
            this.llAddVarOutput.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.llAddVarOutput.Name = "llAddVarOutput";
            this.llAddVarOutput.TabIndex = 2;
            this.llAddVarOutput.TabStop = true;
            this.llAddVarOutput.Text = "Add " + RaldarenLogicView.VarOutputText;
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.TabIndex = 2;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.logicScrollView;
            // 
            // FormAdm1266Logic
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.elementHost1);
            this.Controls.Add(this.flpActions);
            this.Controls.Add(this.lblTitle);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormAdm1266Logic";
            this.Text = "System Logic";
            this.flpActions.ResumeLayout(false);
            this.flpActions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.FlowLayoutPanel flpActions;
        private System.Windows.Forms.LinkLabel llAddPdioOutput;
        private System.Windows.Forms.LinkLabel llAddSignalOutput;
        private System.Windows.Forms.LinkLabel llAddVarOutput;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private RaldarenLogicScrollView logicScrollView;
    }
}
