/*
 * Provides a text cell that is edited through an owner-drawn combo box, a column whose cell
 * template is that cell, and an image cell that draws its Tag as text over the image. The column's
 * EditingDataSource, EditingDisplayMember and EditingValueMember write into its cell template.
 * Clone carries them to each new cell, and InitializeEditingControl hands them to the combo box
 * when editing starts. Changing them on the column writes only the template.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    public class RaldarenDataGridViewTextBoxCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// List binding for the editing combo box. Clone copies it to each new cell, and
        /// InitializeEditingControl passes it to the editor.
        /// </summary>
        private object m_editingDataSource;
        private string m_editingDisplayMember;
        private string m_editingValueMember;

        public override void DetachEditingControl()
        {
            base.DetachEditingControl();
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            // If the grid's editing control is another type, only the base setup runs and no list
            // binding is applied.
            RaldarenDataGridViewComboBoxEditingControl editingControl = this.DataGridView.EditingControl as RaldarenDataGridViewComboBoxEditingControl;
            if (editingControl == null)
            {
                return;
            }
            editingControl.DataSource = EditingDataSource;
            editingControl.DisplayMember = EditingDisplayMember;
            editingControl.ValueMember = EditingValueMember;
            // The cast requires the formatted value to be a string or null, matching
            // FormattedValueType. It is set after the data source so the bound list is already in
            // place.
            editingControl.Text = (string)initialFormattedValue;
        }

        public override object Clone()
        {
            // The three editing fields are copied here so that cells cloned from the column
            // template keep the list binding.
            RaldarenDataGridViewTextBoxCell cell = base.Clone() as RaldarenDataGridViewTextBoxCell;
            cell.EditingDataSource = m_editingDataSource;
            cell.EditingDisplayMember = m_editingDisplayMember;
            cell.EditingValueMember = m_editingValueMember;
            return cell;
        }

        /// <summary>
        /// Tells the grid which editing control to create, and it is the type
        /// InitializeEditingControl checks for.
        /// </summary>
        public override Type EditType
        {
            get { return typeof(RaldarenDataGridViewComboBoxEditingControl); }
        }

        public override Type FormattedValueType
        {
            get { return typeof(string); }
        }

        public object EditingDataSource
        {
            get { return m_editingDataSource; }
            set { m_editingDataSource = value; }
        }

        public string EditingDisplayMember
        {
            get { return m_editingDisplayMember; }
            set { m_editingDisplayMember = value; }
        }

        public string EditingValueMember
        {
            get { return m_editingValueMember; }
            set { m_editingValueMember = value; }
        }
    }

    public class RaldarenDataGridViewComboBoxEditingControl : DataGridViewComboBoxEditingControl
    {
        public RaldarenDataGridViewComboBoxEditingControl()
        {
            // DropDownList limits entry to the listed items. OwnerDrawFixed makes OnDrawItem paint
            // every item.
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            e.DrawBackground();
            // The index is negative when there is no item to draw, and then only the background is
            // painted.
            if (e.Index >= 0)
            {
                StringFormat format = new StringFormat() { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Center };
                // Selected items use the highlight text brush over the highlight background
                // painted by DrawBackground. Other items use the control's fore colour.
                Brush brush = (e.State & DrawItemState.Selected) == DrawItemState.Selected ? SystemBrushes.HighlightText : new SolidBrush(this.ForeColor);
                object item = this.Items[e.Index];
                string text = this.GetItemText(item);
                e.Graphics.DrawString(text, this.Font, brush, e.Bounds, format);
            }
        }

        /// <summary>
        /// Widens the list to fit the longest item the same way RaldarenComboBox does, and never
        /// shrinks it.
        /// </summary>
        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            int width = this.DropDownWidth;
            Graphics graphics = this.CreateGraphics();
            int scrollBarWidth = this.Items.Count > this.MaxDropDownItems ? SystemInformation.VerticalScrollBarWidth : 0;
            int itemWidth;
            foreach (object item in this.Items)
            {
                itemWidth = (int)graphics.MeasureString(this.GetItemText(item), this.Font).Width + scrollBarWidth;
                width = width < itemWidth ? itemWidth : width;
            }
            this.DropDownWidth = width;
        }
    }

    public class RaldarenDataGridViewTextBoxColumn : DataGridViewColumn
    {
        public RaldarenDataGridViewTextBoxColumn()
        {
            // Cells in this column are cloned from this template, so the editing settings stored
            // on it reach new cells.
            CellTemplate = new RaldarenDataGridViewTextBoxCell();
        }

        public object EditingDataSource
        {
            get { return ComboBoxCellTemplate.EditingDataSource; }
            set { ComboBoxCellTemplate.EditingDataSource = value; }
        }

        public string EditingDisplayMember
        {
            get { return ComboBoxCellTemplate.EditingDisplayMember; }
            set { ComboBoxCellTemplate.EditingDisplayMember = value; }
        }

        public string EditingValueMember
        {
            get { return ComboBoxCellTemplate.EditingValueMember; }
            set { ComboBoxCellTemplate.EditingValueMember = value; }
        }

        private RaldarenDataGridViewTextBoxCell ComboBoxCellTemplate
        {
            // The cast holds only while CellTemplate is still a RaldarenDataGridViewTextBoxCell.
            get { return (RaldarenDataGridViewTextBoxCell)CellTemplate; }
        }
    }

    /// <summary>
    /// An image cell that paints its image normally, then writes its Tag's text centred in green on
    /// top of it.
    /// </summary>
    public class RaldarenTextAndImageCell : DataGridViewImageCell
    {
        public override object Clone()
        {
            RaldarenTextAndImageCell cell = base.Clone() as RaldarenTextAndImageCell;
            // Tag is copied so that cloned cells keep their overlay text.
            cell.Tag = this.Tag;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            if (this.Tag != null)
            {
                StringFormat format = new StringFormat();
                format.LineAlignment = StringAlignment.Center;
                format.Alignment = StringAlignment.Center;
                // Uses the inherited style's font, so the overlay text follows the column and grid
                // fonts.
                graphics.DrawString(this.Tag.ToString(), this.InheritedStyle.Font, Brushes.Green, cellBounds, format);
            }
        }
    }
}
