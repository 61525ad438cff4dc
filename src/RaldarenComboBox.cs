/*
 * A combo box that widens its drop-down list to fit the widest item text each time the list opens.
 * The width is only ever raised, never lowered, and a scroll bar's width is added when the list is
 * long enough to scroll.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    internal class RaldarenComboBox : ComboBox
    {
        public RaldarenComboBox()
        {
            DropDown += new EventHandler(RaldarenComboBox_DropDown);
        }

        private void RaldarenComboBox_DropDown(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            int width = comboBox.DropDownWidth;
            Graphics graphics = comboBox.CreateGraphics();
            Font font = comboBox.Font;
            // A scroll bar appears only when the list holds more items than MaxDropDownItems, so
            // only then is its width added to each measured item.
            int scrollBarWidth = comboBox.Items.Count > comboBox.MaxDropDownItems ? SystemInformation.VerticalScrollBarWidth : 0;
            int itemWidth;
            foreach (object item in comboBox.Items)
            {
                itemWidth = (int)graphics.MeasureString(comboBox.GetItemText(item), font).Width + scrollBarWidth;
                width = width < itemWidth ? itemWidth : width;
            }
            comboBox.DropDownWidth = width;
        }
    }
}
