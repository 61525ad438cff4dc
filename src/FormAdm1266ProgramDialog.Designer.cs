namespace Super_Sequencer_Designer
{
    partial class FormAdm1266ProgramDialog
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
            this.flpMain = new System.Windows.Forms.FlowLayoutPanel();
            this.PasswordControl = new Adm1266PasswordControl();
            this.gbMemory = new System.Windows.Forms.GroupBox();
            this.rbMain = new System.Windows.Forms.RadioButton();
            this.rbBackup = new System.Windows.Forms.RadioButton();
            this.rbBoth = new System.Windows.Forms.RadioButton();
            this.cbSeamless = new System.Windows.Forms.CheckBox();
            this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.flpMain.SuspendLayout();
            this.gbMemory.SuspendLayout();
            this.flpButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // flpMain
            // 
            this.flpMain.AutoSize = true;
            this.flpMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpMain.Controls.Add(this.PasswordControl);
            this.flpMain.Controls.Add(this.gbMemory);
            this.flpMain.Controls.Add(this.cbSeamless);
            this.flpMain.Controls.Add(this.flpButtons);
            this.flpMain.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpMain.Location = new System.Drawing.Point(0, 0);
            this.flpMain.Name = "flpMain";
            this.flpMain.Padding = new System.Windows.Forms.Padding(9);
            this.flpMain.TabIndex = 0;
            this.flpMain.WrapContents = false;
            // 
            // PasswordControl
            // 
            this.PasswordControl.Name = "PasswordControl";
            this.PasswordControl.TabIndex = 0;
            // 
            // gbMemory
            // 
            this.gbMemory.Controls.Add(this.rbMain);
            this.gbMemory.Controls.Add(this.rbBackup);
            this.gbMemory.Controls.Add(this.rbBoth);
            this.gbMemory.Name = "gbMemory";
            this.gbMemory.Size = new System.Drawing.Size(568, 50);
            this.gbMemory.TabIndex = 1;
            this.gbMemory.TabStop = false;
            this.gbMemory.Text = "Project Memory";
            // 
            // rbMain
            // 
            this.rbMain.AutoSize = true;
            this.rbMain.Checked = true;
            this.rbMain.Location = new System.Drawing.Point(12, 20);
            this.rbMain.Name = "rbMain";
            this.rbMain.TabIndex = 0;
            this.rbMain.TabStop = true;
            this.rbMain.Text = "Main";
            // 
            // rbBackup
            // 
            this.rbBackup.AutoSize = true;
            this.rbBackup.Location = new System.Drawing.Point(120, 20);
            this.rbBackup.Name = "rbBackup";
            this.rbBackup.TabIndex = 1;
            this.rbBackup.Text = "Backup";
            // 
            // rbBoth
            // 
            this.rbBoth.AutoSize = true;
            this.rbBoth.Location = new System.Drawing.Point(228, 20);
            this.rbBoth.Name = "rbBoth";
            this.rbBoth.TabIndex = 2;
            this.rbBoth.Text = "Main and Backup";
            // 
            // cbSeamless
            // 
            this.cbSeamless.AutoSize = true;
            this.cbSeamless.Name = "cbSeamless";
            this.cbSeamless.TabIndex = 2;
            this.cbSeamless.Text = "Seamless update (hitless reset)";
            // 
            // flpButtons
            // 
            this.flpButtons.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.flpButtons.AutoSize = true;
            this.flpButtons.Controls.Add(this.btnCancel);
            this.flpButtons.Controls.Add(this.btnOk);
            this.flpButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flpButtons.Name = "flpButtons";
            this.flpButtons.TabIndex = 3;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 26);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOk
            // 
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 26);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            // 
            // FormAdm1266ProgramDialog
            // 
            this.AcceptButton = this.btnOk;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.flpMain);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAdm1266ProgramDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Program Device(s)";
            this.gbMemory.ResumeLayout(false);
            this.gbMemory.PerformLayout();
            this.flpButtons.ResumeLayout(false);
            this.flpMain.ResumeLayout(false);
            this.flpMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public Adm1266PasswordControl PasswordControl;
        private System.Windows.Forms.FlowLayoutPanel flpMain;
        private System.Windows.Forms.GroupBox gbMemory;
        private System.Windows.Forms.RadioButton rbMain;
        private System.Windows.Forms.RadioButton rbBackup;
        private System.Windows.Forms.RadioButton rbBoth;
        private System.Windows.Forms.CheckBox cbSeamless;
        private System.Windows.Forms.FlowLayoutPanel flpButtons;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
    }
}
