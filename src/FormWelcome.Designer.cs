namespace Super_Sequencer_Designer
{
    partial class FormWelcome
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
            this.flpStart = new System.Windows.Forms.FlowLayoutPanel();
            this.lblStart = new System.Windows.Forms.Label();
            this.llNewProject = new System.Windows.Forms.LinkLabel();
            this.llOpenProject = new System.Windows.Forms.LinkLabel();
            this.llOpenFromDevices = new System.Windows.Forms.LinkLabel();
            this.lblRecent = new System.Windows.Forms.Label();
            this.flpRecentFiles = new System.Windows.Forms.FlowLayoutPanel();
            this.pnlHeader.SuspendLayout();
            this.flpStart.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(894, 60);
            this.pnlHeader.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Century Gothic", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Location = new System.Drawing.Point(20, 14);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(300, 30);
            this.lblTitle.TabIndex = 0;
            // 
            // flpStart
            // 
            this.flpStart.Controls.Add(this.lblStart);
            this.flpStart.Controls.Add(this.llNewProject);
            this.flpStart.Controls.Add(this.llOpenProject);
            this.flpStart.Controls.Add(this.llOpenFromDevices);
            this.flpStart.Controls.Add(this.lblRecent);
            this.flpStart.Controls.Add(this.flpRecentFiles);
            this.flpStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpStart.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpStart.Location = new System.Drawing.Point(0, 60);
            this.flpStart.Name = "flpStart";
            this.flpStart.Padding = new System.Windows.Forms.Padding(20, 10, 20, 10);
            this.flpStart.Size = new System.Drawing.Size(894, 451);
            this.flpStart.TabIndex = 1;
            this.flpStart.WrapContents = false;
            // 
            // lblStart
            // 
            this.lblStart.AutoSize = true;
            this.lblStart.Font = new System.Drawing.Font("Century Gothic", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStart.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.lblStart.Name = "lblStart";
            this.lblStart.TabIndex = 0;
            this.lblStart.Text = "Start";
            // 
            // llNewProject
            // 
            this.llNewProject.AutoSize = true;
            this.llNewProject.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.llNewProject.Name = "llNewProject";
            this.llNewProject.TabIndex = 1;
            this.llNewProject.TabStop = true;
            this.llNewProject.Text = "New Project";
            // 
            // llOpenProject
            // 
            this.llOpenProject.AutoSize = true;
            this.llOpenProject.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.llOpenProject.Name = "llOpenProject";
            this.llOpenProject.TabIndex = 2;
            this.llOpenProject.TabStop = true;
            this.llOpenProject.Text = "Open Project";
            // 
            // llOpenFromDevices
            // 
            this.llOpenFromDevices.AutoSize = true;
            this.llOpenFromDevices.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.llOpenFromDevices.Name = "llOpenFromDevices";
            this.llOpenFromDevices.TabIndex = 3;
            this.llOpenFromDevices.TabStop = true;
            this.llOpenFromDevices.Text = "Open Project from Device(s)";
            // 
            // lblRecent
            // 
            this.lblRecent.AutoSize = true;
            this.lblRecent.Font = new System.Drawing.Font("Century Gothic", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRecent.Margin = new System.Windows.Forms.Padding(3, 20, 3, 10);
            this.lblRecent.Name = "lblRecent";
            this.lblRecent.TabIndex = 4;
            this.lblRecent.Text = "Recent Projects";
            // 
            // flpRecentFiles
            // 
            this.flpRecentFiles.AutoSize = true;
            this.flpRecentFiles.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpRecentFiles.Name = "flpRecentFiles";
            this.flpRecentFiles.TabIndex = 5;
            this.flpRecentFiles.WrapContents = false;
            // 
            // FormWelcome
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.flpStart);
            this.Controls.Add(this.pnlHeader);
            this.Font = new System.Drawing.Font("Century Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormWelcome";
            this.Text = "Start Page";
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.flpStart.ResumeLayout(false);
            this.flpStart.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.FlowLayoutPanel flpStart;
        private System.Windows.Forms.Label lblStart;
        private System.Windows.Forms.LinkLabel llNewProject;
        private System.Windows.Forms.LinkLabel llOpenProject;
        private System.Windows.Forms.LinkLabel llOpenFromDevices;
        private System.Windows.Forms.Label lblRecent;
        private System.Windows.Forms.FlowLayoutPanel flpRecentFiles;
    }
}
