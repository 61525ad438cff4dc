namespace Super_Sequencer_Designer
{
    partial class FormAdm1266DacCodeSettings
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
            this.cbDacPad = new Super_Sequencer_Designer.RaldarenComboBox();
            this.llAdd = new System.Windows.Forms.LinkLabel();
            this.llRemove = new System.Windows.Forms.LinkLabel();
            this.llRead = new System.Windows.Forms.LinkLabel();
            this.dgv = new Super_Sequencer_Designer.RaldarenDataGridView();
            this.flpActions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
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
            this.lblTitle.Text = "Open Loop Margining";
            // 
            // flpActions
            // 
            this.flpActions.AutoSize = true;
            this.flpActions.BackColor = System.Drawing.Color.WhiteSmoke;
            this.flpActions.Controls.Add(this.cbDacPad);
            this.flpActions.Controls.Add(this.llAdd);
            this.flpActions.Controls.Add(this.llRemove);
            this.flpActions.Controls.Add(this.llRead);
            this.flpActions.Dock = System.Windows.Forms.DockStyle.Top;
            this.flpActions.Name = "flpActions";
            this.flpActions.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.flpActions.TabIndex = 1;
            // 
            // cbDacPad
            // 
            this.cbDacPad.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbDacPad.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDacPad.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.cbDacPad.Name = "cbDacPad";
            this.cbDacPad.Size = new System.Drawing.Size(140, 24);
            this.cbDacPad.TabIndex = 0;
            // 
            // llAdd
            // 
            this.llAdd.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.llAdd.AutoSize = true;
            this.llAdd.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.llAdd.Name = "llAdd";
            this.llAdd.TabIndex = 1;
            this.llAdd.TabStop = true;
            this.llAdd.Text = "Add DAC";
            // 
            // llRemove
            // 
            this.llRemove.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.llRemove.AutoSize = true;
            this.llRemove.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.llRemove.Name = "llRemove";
            this.llRemove.TabIndex = 2;
            this.llRemove.TabStop = true;
            this.llRemove.Text = "Remove DAC";
            // 
            // llRead
            // 
            this.llRead.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.llRead.AutoSize = true;
            this.llRead.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.llRead.Name = "llRead";
            this.llRead.TabIndex = 3;
            this.llRead.TabStop = true;
            this.llRead.Text = "Read from Device(s)";
            // 
            // dgv
            // 
            this.dgv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv.Name = "dgv";
            this.dgv.TabIndex = 2;
            // 
            // FormAdm1266DacCodeSettings
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.dgv);
            this.Controls.Add(this.flpActions);
            this.Controls.Add(this.lblTitle);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormAdm1266DacCodeSettings";
            this.Text = "Open Loop Margining";
            this.flpActions.ResumeLayout(false);
            this.flpActions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.FlowLayoutPanel flpActions;
        private RaldarenComboBox cbDacPad;
        private System.Windows.Forms.LinkLabel llAdd;
        private System.Windows.Forms.LinkLabel llRemove;
        private System.Windows.Forms.LinkLabel llRead;
        private RaldarenDataGridView dgv;
    }
}
