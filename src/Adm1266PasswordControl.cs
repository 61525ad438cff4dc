/*
 * Lets a user enter an old password, and optionally a new one with a confirmation, either as text
 * or as comma-separated hex bytes, and returns them as byte arrays. The three string fields always
 * hold the hex form. In text mode each box is converted to hex through UTF-8 as it changes, and
 * switching modes rewrites the boxes from those fields. A mute flag stops those rewrites from
 * feeding back into the fields. ValidateForm parses the fields and checks length and matching
 * before callers read the byte properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    public class Adm1266PasswordControl : UserControl
    {
        #region Constants

        private const string OldPasswordText = "Old Password:";
        private const string PasswordText = "Password:";

        private const string TextPasswordString = "Text Password (abcd)";
        private const string BinaryPasswordString = "Binary Password (0x10, 0x11)";

        #endregion

        #region Controls

        private TableLayoutPanel tableLayoutPanel1;
        private TextBox tbNewPassword;
        private Label lbNewPassword;
        private Label lbOldPassword;
        private TextBox tbOldPassword;
        private TextBox tbConfirmPassword;
        private Label lbConfirmPassword;
        private RaldarenComboBox cbPasswordType;

        #endregion

        #region Variables

        /// <summary>
        /// Hex form of the old password, used by both modes. It starts as sixteen 0xFF entries and
        /// is shown in the old box at startup.
        /// </summary>
        private string oldBinaryPassword = "0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF"; //16 bytes
        private string newBinaryPassword = string.Empty;
        private string confirmBinaryPassword = string.Empty;

        /// <summary>
        /// Set while cbPasswordType_TextChanged rewrites the boxes, so Password_TextChanged does
        /// not convert the displayed text back into the fields.
        /// </summary>
        private bool mutePasswordChangedEvent = false;

        private bool onePasswordOnly = false;

        #endregion

        #region Constructor

        public Adm1266PasswordControl()
        {
            //design
            InitializeComponent();

            // Runs the OnePasswordOnly setter, so the new and confirm rows start visible and the
            // old label reads OldPasswordText.
            OnePasswordOnly = false;

            cbPasswordType.Items.AddRange(new object[] { TextPasswordString, BinaryPasswordString });
            // Selected before the TextChanged handler is attached, so no conversion runs during
            // construction.
            cbPasswordType.SelectedIndex = 1; //binary

            cbPasswordType.TextChanged += cbPasswordType_TextChanged;

            // Filled before the box handlers are attached, so the field is not rewritten from its
            // own value.
            tbOldPassword.Text = oldBinaryPassword;
            tbOldPassword.TextChanged += Password_TextChanged;
            tbNewPassword.TextChanged += Password_TextChanged;
            tbConfirmPassword.TextChanged += Password_TextChanged;
        }

        #endregion

        #region Designer

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tbNewPassword = new TextBox();
            this.lbNewPassword = new Label();
            this.tbOldPassword = new TextBox();
            this.tbConfirmPassword = new TextBox();
            this.lbConfirmPassword = new Label();
            this.cbPasswordType = new RaldarenComboBox();
            this.lbOldPassword = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.tbNewPassword, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lbNewPassword, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tbOldPassword, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.tbConfirmPassword, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.lbConfirmPassword, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.cbPasswordType, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lbOldPassword, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(568, 111);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tbNewPassword
            // 
            this.tbNewPassword.Dock = DockStyle.Fill;
            this.tbNewPassword.Location = new System.Drawing.Point(115, 60);
            this.tbNewPassword.Name = "tbNewPassword";
            this.tbNewPassword.Size = new System.Drawing.Size(450, 21);
            this.tbNewPassword.TabIndex = 3;
            // 
            // lbNewPassword
            // 
            this.lbNewPassword.AutoSize = true;
            this.lbNewPassword.Location = new System.Drawing.Point(3, 62);
            this.lbNewPassword.Margin = new Padding(3, 5, 3, 0);
            this.lbNewPassword.Name = "lbNewPassword";
            this.lbNewPassword.Size = new System.Drawing.Size(90, 16);
            this.lbNewPassword.TabIndex = 2;
            this.lbNewPassword.Text = "New Password:";
            // 
            // tbOldPassword
            // 
            this.tbOldPassword.Dock = DockStyle.Fill;
            this.tbOldPassword.Location = new System.Drawing.Point(115, 33);
            this.tbOldPassword.Name = "tbOldPassword";
            this.tbOldPassword.Size = new System.Drawing.Size(450, 21);
            this.tbOldPassword.TabIndex = 1;
            // 
            // tbConfirmPassword
            // 
            this.tbConfirmPassword.Dock = DockStyle.Fill;
            this.tbConfirmPassword.Location = new System.Drawing.Point(115, 87);
            this.tbConfirmPassword.Name = "tbConfirmPassword";
            this.tbConfirmPassword.Size = new System.Drawing.Size(450, 21);
            this.tbConfirmPassword.TabIndex = 5;
            // 
            // lbConfirmPassword
            // 
            this.lbConfirmPassword.AutoSize = true;
            this.lbConfirmPassword.Location = new System.Drawing.Point(3, 89);
            this.lbConfirmPassword.Margin = new Padding(3, 5, 3, 0);
            this.lbConfirmPassword.Name = "lbConfirmPassword";
            this.lbConfirmPassword.Size = new System.Drawing.Size(106, 16);
            this.lbConfirmPassword.TabIndex = 4;
            this.lbConfirmPassword.Text = "Confirm Password:";
            // 
            // cbPasswordType
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.cbPasswordType, 2);
            this.cbPasswordType.Dock = DockStyle.Fill;
            this.cbPasswordType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbPasswordType.FormattingEnabled = true;
            this.cbPasswordType.Location = new System.Drawing.Point(3, 3);
            this.cbPasswordType.Name = "cbPasswordType";
            this.cbPasswordType.Size = new System.Drawing.Size(562, 24);
            this.cbPasswordType.TabIndex = 9;
            // 
            // lbOldPassword
            // 
            this.lbOldPassword.AutoSize = true;
            this.lbOldPassword.Location = new System.Drawing.Point(3, 35);
            this.lbOldPassword.Margin = new Padding(3, 5, 3, 0);
            this.lbOldPassword.Name = "lbOldPassword";
            this.lbOldPassword.Size = new System.Drawing.Size(85, 16);
            this.lbOldPassword.TabIndex = 0;
            this.lbOldPassword.Text = OldPasswordText;
            // 
            // Adm1266PasswordControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Century Gothic", 8.25F);
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "Adm1266PasswordControl";
            this.Size = new System.Drawing.Size(568, 111);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Methods

        private void cbPasswordType_TextChanged(object sender, EventArgs e)
        {
            mutePasswordChangedEvent = true;

            // Binary mode restores the stored hex strings. Text mode decodes whatever the boxes
            // held, which is the hex form shown just before the switch.
            if (this.IsBinaryMode)
            {
                tbOldPassword.Text = oldBinaryPassword;
                tbNewPassword.Text = newBinaryPassword;
                tbConfirmPassword.Text = confirmBinaryPassword;


            }
            else //text
            {
                // For example "0x61,0x62" becomes "ab". Input that fails to parse or decode is
                // left as it was.
                tbOldPassword.Text = GetTextPasswordString(tbOldPassword.Text);
                tbNewPassword.Text = GetTextPasswordString(tbNewPassword.Text);
                tbConfirmPassword.Text = GetTextPasswordString(tbConfirmPassword.Text);
            }
            mutePasswordChangedEvent = false;
        }

        private void Password_TextChanged(object sender, EventArgs e)
        {
            if (mutePasswordChangedEvent)
                return;

            // In binary mode the box text is stored as typed. In text mode it is encoded first, so
            // "ab" is stored as "0x61,0x62".
            var tb = sender as TextBox;
            if (this.IsBinaryMode)
            {
                if (tb == tbOldPassword)
                    oldBinaryPassword = tbOldPassword.Text;
                else if (tb == tbNewPassword)
                    newBinaryPassword = tbNewPassword.Text;
                else if (tb == tbConfirmPassword)
                    confirmBinaryPassword = tbConfirmPassword.Text;

            }
            else //text
            {
                if (tb == tbOldPassword)
                    oldBinaryPassword = GetBinaryPasswordString(tbOldPassword.Text);
                else if (tb == tbNewPassword)
                    newBinaryPassword = GetBinaryPasswordString(tbNewPassword.Text);
                else if (tb == tbConfirmPassword)
                    confirmBinaryPassword = GetBinaryPasswordString(tbConfirmPassword.Text);
            }
        }

        private string GetTextPasswordString(string hex)
        {
            // Empty entries from doubled or trailing commas are dropped, so "0x61,,0x62," still
            // gives two parts.
            var stringParts = hex.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            try
            {
                var decoded = stringParts.Select(h => ClassStatic.ParseHex(h)).ToArray();

                return Encoding.UTF8.GetString(decoded);
            }
            catch
            {
                // Any exception from parsing or decoding lands here, so the box keeps its hex
                // text.
                return hex; // the raw value
            }
        }

        private string GetBinaryPasswordString(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);

            var hexBytes = bytes.Select(b => "0x" + b.ToString("X2")).ToArray();

            // Joined with commas and no spaces, which is the form GetPasswordBytes splits on.
            var result = string.Join(",", hexBytes); //0x11,0x11,0x11,...

            return result;
        }

        private byte[] GetPasswordBytes(string rawPassword)
        {
            // Each comma-separated piece goes through ClassStatic.ParseHex. An empty string yields
            // an empty array.
            return rawPassword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                              .Select(h => ClassStatic.ParseHex(h)).ToArray();
        }
        #endregion

        #region Public methods

        public bool ValidateForm()
        {
            try
            {
                // Reading the properties parses the stored hex, so a malformed entry throws and
                // the catch below reports it as a format error.
                var oldP = this.OldPassword;
                var ne = this.NewPassword;
                var con = this.ConfirmPassword;

                // With OnePasswordOnly set, only the old password is length-checked. Otherwise the
                // new one is checked too, and the confirmation is covered by the match test.
                if (oldP.Length > ClassAdmChip.Adm1266_PasswordBytes || (!OnePasswordOnly && ne.Length > ClassAdmChip.Adm1266_PasswordBytes))
                {
                    AppMessage.Raise(AppMessageType.InstantError, string.Format("Password max length in bytes is {0}!",
                                                                                ClassAdmChip.Adm1266_PasswordBytes));
                    return false;
                }

                // Compares the byte arrays element by element, so a password typed as "ab" in text
                // mode matches "0x61,0x62" typed in binary mode.
                if (!OnePasswordOnly && !ne.SequenceEqual(con))
                {
                    AppMessage.Raise(AppMessageType.InstantError, "New passwords do not match!");
                    return false;
                }


            }
            catch
            {
                AppMessage.Raise(AppMessageType.InstantError, "Incorrect password format!");
                return false;
            }

            return true;
        }

        #endregion

        #region Properties

        public bool IsBinaryMode
        {
            // The mode is read from the combo's displayed text, not from its index.
            get { return cbPasswordType.Text == BinaryPasswordString; }
            set { cbPasswordType.Text = value ? BinaryPasswordString : TextPasswordString; }
        }

        public bool OnePasswordOnly
        {
            // The single-password state is kept in its own field, and the label visibility
            // follows it.
            get { return onePasswordOnly; }
            set
            {
                onePasswordOnly = value;
                lbNewPassword.Visible = !value;
                tbNewPassword.Visible = !value;
                lbConfirmPassword.Visible = !value;
                tbConfirmPassword.Visible = !value;

                // In single-password mode the first row is labelled PasswordText, since it holds
                // the only password.
                lbOldPassword.Text = value ? PasswordText : OldPasswordText;
            }
        }

        /// <summary>
        /// Each read parses the stored hex again and can throw on malformed entries. ValidateForm
        /// catches that case.
        /// </summary>
        public byte[] OldPassword { get { return GetPasswordBytes(oldBinaryPassword); } }
        public byte[] NewPassword { get { return GetPasswordBytes(newBinaryPassword); } }
        public byte[] ConfirmPassword { get { return GetPasswordBytes(confirmBinaryPassword); } }


        #endregion
    }
}
