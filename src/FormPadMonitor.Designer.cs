namespace Super_Sequencer_Designer
{
    partial class FormPadMonitor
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
            this.flpTop = new System.Windows.Forms.FlowLayoutPanel();
            this.btnRead = new System.Windows.Forms.Button();
            this.cbContinueRead = new System.Windows.Forms.CheckBox();
            this.waveGraph = new RaldarenWaveGraphControl();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.dgvPads = new RaldarenDataGridView();
            this.clmPad = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clmVoltage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.flpTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPads)).BeginInit();
            this.SuspendLayout();
            // 
            // flpTop
            // 
            this.flpTop.AutoSize = true;
            this.flpTop.Controls.Add(this.btnRead);
            this.flpTop.Controls.Add(this.cbContinueRead);
            this.flpTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.flpTop.Location = new System.Drawing.Point(0, 0);
            this.flpTop.Name = "flpTop";
            this.flpTop.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.flpTop.Size = new System.Drawing.Size(894, 42);
            this.flpTop.TabIndex = 0;
            // 
            // btnRead
            // 
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(85, 26);
            this.btnRead.TabIndex = 0;
            this.btnRead.Text = "Read";
            // 
            // cbContinueRead
            // 
            this.cbContinueRead.AutoSize = true;
            this.cbContinueRead.Checked = true;
            this.cbContinueRead.Margin = new System.Windows.Forms.Padding(10, 8, 3, 3);
            this.cbContinueRead.Name = "cbContinueRead";
            this.cbContinueRead.TabIndex = 1;
            this.cbContinueRead.Text = "Read Continuously";
            // 
            // waveGraph
            // 
            this.waveGraph.BackColor = System.Drawing.Color.Black;
            this.waveGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.waveGraph.Name = "waveGraph";
            this.waveGraph.TabIndex = 1;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Name = "splitter1";
            this.splitter1.Width = 5;
            // 
            // dgvPads
            // 
            this.dgvPads.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.clmPad,
            this.clmVoltage});
            this.dgvPads.Dock = System.Windows.Forms.DockStyle.Right;
            this.dgvPads.Name = "dgvPads";
            this.dgvPads.ReadOnly = true;
            this.dgvPads.Size = new System.Drawing.Size(240, 469);
            this.dgvPads.TabIndex = 2;
            // 
            // clmPad
            // 
            this.clmPad.HeaderText = "Pin";
            this.clmPad.Name = "clmPad";
            this.clmPad.Width = 130;
            // 
            // clmVoltage
            // 
            this.clmVoltage.HeaderText = "Voltage";
            this.clmVoltage.Name = "clmVoltage";
            this.clmVoltage.Width = 90;
            // 
            // FormPadMonitor
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(894, 511);
            this.Controls.Add(this.waveGraph);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.dgvPads);
            this.Controls.Add(this.flpTop);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HideOnClose = true;
            this.Name = "FormPadMonitor";
            this.Text = "Pin Status";
            this.flpTop.ResumeLayout(false);
            this.flpTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPads)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flpTop;
        private System.Windows.Forms.Button btnRead;
        /// <summary>
        /// Public: FormPadSettings sets it from its ADC continuous setting.
        /// </summary>
        public System.Windows.Forms.CheckBox cbContinueRead;
        private RaldarenWaveGraphControl waveGraph;
        private System.Windows.Forms.Splitter splitter1;
        private RaldarenDataGridView dgvPads;
        private System.Windows.Forms.DataGridViewTextBoxColumn clmPad;
        private System.Windows.Forms.DataGridViewTextBoxColumn clmVoltage;
    }
}
