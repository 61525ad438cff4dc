/*
 * A grid that visually merges cells vertically. A cell is blanked and its top border dropped when
 * its column is listed in SetAutoMerge and its value matches the cell above, or when MergeCell
 * listed it. Bottom borders are removed from all cells, so rows are separated only by top borders.
 * Row 0 is never merged by either handler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    public class RaldarenRegisterDataGridView : DataGridView
    {
        private int[] m_ColumnIndexesToMergeRows;
        /// <summary>
        /// Explicit merge list stored as {row, column} pairs. Duplicates are allowed and the list
        /// is never cleared.
        /// </summary>
        private List<int[]> m_CellsToMerge = new List<int[]>();

        public void SetAutoMerge(int[] columns)
        {
            m_ColumnIndexesToMergeRows = columns;
        }

        public void MergeCell(int row, int column)
        {
            m_CellsToMerge.Add(new int[] { row, column });
        }

        public bool CellNeedMerge(int rowIndex, int colIndex)
        {
            // Explicit entries are checked first, so they merge even in columns not listed for
            // auto merge.
            if (m_CellsToMerge.FirstOrDefault(r => r[0] == rowIndex && r[1] == colIndex) != null)
            {
                return true;
            }
            if (m_ColumnIndexesToMergeRows == null || !m_ColumnIndexesToMergeRows.Contains(colIndex))
            {
                return false;
            }
            DataGridViewCell cell = Rows[rowIndex].Cells[colIndex];
            // Reads the row above, so rowIndex must be at least 1. Both handlers return early for
            // row 0.
            DataGridViewCell previousCell = Rows[rowIndex - 1].Cells[colIndex];
            // Matches on the same reference, including two nulls, or on equal ToString text. Two
            // separately boxed 5s are different references but both give "5", so they merge.
            if (cell.Value == previousCell.Value || cell.Value != null && previousCell.Value != null && cell.Value.ToString().Equals(previousCell.Value.ToString()))
            {
                return true;
            }
            return false;
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.RowIndex < 1)
            {
                return;
            }
            if (CellNeedMerge(e.RowIndex, e.ColumnIndex))
            {
                // Only the displayed text is blanked. The cell value is unchanged, so the next row
                // still compares against it.
                e.Value = string.Empty;
                e.FormattingApplied = true;
            }
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            // Set before the early return, so every cell, including row 0 and header cells, loses
            // its bottom border.
            e.AdvancedBorderStyle.Bottom = DataGridViewAdvancedCellBorderStyle.None;
            if (e.RowIndex < 1 || e.ColumnIndex < 0)
            {
                return;
            }
            if (CellNeedMerge(e.RowIndex, e.ColumnIndex))
            {
                e.AdvancedBorderStyle.Top = DataGridViewAdvancedCellBorderStyle.None;
                return;
            }
            // Cells that are not merged get the grid's own top border style back.
            e.AdvancedBorderStyle.Top = AdvancedCellBorderStyle.Top;
        }
    }
}
