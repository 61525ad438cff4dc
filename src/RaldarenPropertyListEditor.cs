using System;
using System.Linq;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Drop-down editor that lists the value formatter's options, each shown through the
    /// formatter. A click or Enter on an entry makes that option the value and ends the edit.
    /// </summary>
    public class RaldarenPropertyListEditor : RaldarenPropertyGenericEditor
    {
        private const int MaxVisibleItems = 10;

        private ListBox listBox = new ListBox();

        public RaldarenPropertyListEditor()
        {
            listBox.Dock = DockStyle.Fill;
            listBox.BorderStyle = BorderStyle.None;
            listBox.IntegralHeight = false;
            listBox.FormattingEnabled = true;
            // Entries are the raw options; the list shows their formatted text.
            listBox.Format += (s, e) => { e.Value = ValueFormatter.GetFormattedString(e.ListItem); };
            listBox.Click += (s, e) => Pick();
            listBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    Pick();
            };
            Controls.Add(listBox);
        }

        /// <summary>
        /// The option equal to the current value starts selected.
        /// </summary>
        public override void InitEditor()
        {
            var options = ValueFormatter.Options;
            listBox.Items.Clear();
            listBox.Items.AddRange(options);
            listBox.SelectedItem = options.FirstOrDefault(o => o.Equals(Value));
            Height = listBox.ItemHeight * Math.Max(1, Math.Min(options.Length, MaxVisibleItems));
        }

        private void Pick()
        {
            if (listBox.SelectedItem == null)
                return;

            // The option itself, not its text, becomes the value: for a bit field this is the
            // binary value behind the label.
            Value = listBox.SelectedItem;
            RaiseEditDone();
        }
    }
}
