using System;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Drop-down editor with a track bar over a whole-number range. EditorParameters is
    /// { editor type, { min, max, text } } (ClassBitField builds it from the bit field's binary
    /// limits); the text is not used here. The value follows the bar, shown through the value
    /// formatter, and releasing the mouse or pressing Enter ends the edit.
    /// </summary>
    public class RaldarenPropertyTrackerEditor : RaldarenPropertyGenericEditor
    {
        private TrackBar trackBar = new TrackBar();
        private Label lbValue = new Label();

        public RaldarenPropertyTrackerEditor()
        {
            trackBar.Dock = DockStyle.Top;
            trackBar.TickStyle = TickStyle.None;
            trackBar.ValueChanged += (s, e) =>
            {
                Value = trackBar.Value;
                lbValue.Text = ValueFormatter.GetFormattedString(Value);
            };
            trackBar.MouseUp += (s, e) => RaiseEditDone();
            trackBar.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    RaiseEditDone();
            };

            lbValue.Dock = DockStyle.Fill;
            lbValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            Controls.Add(lbValue);
            Controls.Add(trackBar);
            Height = trackBar.Height + lbValue.PreferredHeight;
        }

        /// <summary>
        /// The limits are set before the value, which the bar accepts only inside its range.
        /// </summary>
        public override void InitEditor()
        {
            var limits = (object[])((object[])EditorParameters)[1];
            trackBar.Minimum = Convert.ToInt32(limits[0]);
            trackBar.Maximum = Convert.ToInt32(limits[1]);
            trackBar.LargeChange = Math.Max(1, (trackBar.Maximum - trackBar.Minimum) / 10);
            trackBar.Value = Convert.ToInt32(Value);
            lbValue.Text = ValueFormatter.GetFormattedString(Value);
        }
    }
}
