using System;
using System.Globalization;
using System.Windows.Input;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// A TextBoxEx for numbers: only digits, a decimal point (unless IntOnly) and a minus sign
    /// (when MinValue is negative) can be typed, and before the text goes to the binding source it
    /// is rounded to an integer when IntOnly and clamped to [MinValue, MaxValue].
    /// </summary>
    public class NumberTextBox : TextBoxEx
    {
        public NumberTextBox()
        {
            MinValue = double.MinValue;
            MaxValue = double.MaxValue;
        }

        public bool IntOnly { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                if (!(char.IsDigit(c) || (c == '.' && !IntOnly) || (c == '-' && MinValue < 0)))
                {
                    e.Handled = true;
                    break;
                }
            }
            base.OnPreviewTextInput(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // The Text binding updates its source when focus is lost, so the text is put right
            // first.
            TrimValue();
            base.OnLostKeyboardFocus(e);
        }

        /// <summary>
        /// Text that is not a number is left as it is, so the binding refuses it.
        /// </summary>
        protected override void TrimValue()
        {
            double value;
            if (!double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return;

            if (IntOnly)
                value = Math.Round(value, MidpointRounding.AwayFromZero);
            if (value < MinValue)
                value = MinValue;
            if (value > MaxValue)
                value = MaxValue;

            string text = value.ToString(CultureInfo.InvariantCulture);
            if (text != Text)
                Text = text;
        }
    }
}
