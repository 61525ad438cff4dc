namespace Super_Sequencer_Designer
{
    partial class FormDongleSelection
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
            this.lblDongles = new System.Windows.Forms.Label();
            this.lbDongles = new System.Windows.Forms.ListBox();
            this.lblDevices = new System.Windows.Forms.Label();
            this.lbDevices = new System.Windows.Forms.ListBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblDongles
            // 
            this.lblDongles.AutoSize = true;
            this.lblDongles.Location = new System.Drawing.Point(12, 12);
            this.lblDongles.Name = "lblDongles";
            this.lblDongles.TabIndex = 0;
            this.lblDongles.Text = "Adapters:";
            // 
            // lbDongles
            // 
            this.lbDongles.FormattingEnabled = true;
            this.lbDongles.IntegralHeight = false;
            this.lbDongles.Location = new System.Drawing.Point(12, 32);
            this.lbDongles.Name = "lbDongles";
            this.lbDongles.Size = new System.Drawing.Size(200, 180);
            this.lbDongles.TabIndex = 1;
            // 
            // lblDevices
            // 
            this.lblDevices.AutoSize = true;
            this.lblDevices.Location = new System.Drawing.Point(224, 12);
            this.lblDevices.Name = "lblDevices";
            this.lblDevices.TabIndex = 2;
            this.lblDevices.Text = "Devices:";
            // 
            // lbDevices
            // 
            this.lbDevices.FormattingEnabled = true;
            this.lbDevices.IntegralHeight = false;
            this.lbDevices.Location = new System.Drawing.Point(224, 32);
            this.lbDevices.Name = "lbDevices";
            this.lbDevices.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.lbDevices.Size = new System.Drawing.Size(400, 180);
            this.lbDevices.TabIndex = 3;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(12, 232);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.TabIndex = 4;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(468, 226);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 26);
            this.btnOk.TabIndex = 5;
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(549, 226);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 26);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            // 
            // FormDongleSelection
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(636, 264);
            this.Controls.Add(this.lblDongles);
            this.Controls.Add(this.lbDongles);
            this.Controls.Add(this.lblDevices);
            this.Controls.Add(this.lbDevices);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDongleSelection";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Dongle";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblDongles;
        private System.Windows.Forms.ListBox lbDongles;
        private System.Windows.Forms.Label lblDevices;
        private System.Windows.Forms.ListBox lbDevices;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
    }
}
