/*
 * A grid whose selected rows can be dragged to a new position. Mouse down records the point, and
 * moving with the left button over a row starts a drag. While dragging, painting draws a gray
 * insertion line, and dropping raises RowMoving with the selected indexes in ascending order and a
 * target index. The grid never reorders rows itself; RowMoving handlers must do it. isDragging and
 * lastMouseDownPosition are shared between the handlers and cleared in OnQueryContinueDrag once
 * the drag is dropped or cancelled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Carries the ascending selected row indexes and the destination index, after the drop
    /// handler's adjustment.
    /// </summary>
    public class RowMovingEventArgs : EventArgs
    {
        private int[] srcIndexs;
        private int dstIndex;

        public RowMovingEventArgs(int[] srcIndexs, int dstIndex)
        {
            this.srcIndexs = srcIndexs;
            this.dstIndex = dstIndex;
        }

        public int[] SrcIndexs
        {
            get { return srcIndexs; }
        }

        public int DstIndex
        {
            get { return dstIndex; }
        }
    }

    public class RaldarenOrderableDataGridView : RaldarenDataGridView
    {
        private bool isDragging;
        private Point? lastMouseDownPosition;
        /// <summary>
        /// Starts with an empty handler, so Invoke in OnDragDrop has a delegate to call even with
        /// no subscribers.
        /// </summary>
        public event RowMovingHandler RowMoving = (sender, e) => { };
        private bool enableDrag = true;

        public RaldarenOrderableDataGridView()
        {
            this.AllowDrop = true;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            lastMouseDownPosition = new Point(e.X, e.Y);
        }

        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
        {
            base.OnQueryContinueDrag(qcdevent);
            if (qcdevent.Action != DragAction.Continue)
            {
                isDragging = false;
                lastMouseDownPosition = null;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            HitTestInfo hit = HitTest(e.X, e.Y);
            // Needs a recorded mouse-down and a changed position, so a plain click never starts a
            // drag. DoDragDrop runs until the drag ends.
            if (enableDrag && e.Button == MouseButtons.Left && hit.RowIndex >= 0 && lastMouseDownPosition.HasValue && lastMouseDownPosition.Value != new Point(e.X, e.Y))
            {
                isDragging = true;
                this.DoDragDrop(Rows[hit.RowIndex], DragDropEffects.Move);
            }
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            // Only drags started by this grid with a selection get the Move effect. Other data
            // gets no effect and cannot be dropped.
            if (isDragging && SelectedRows.Count > 0)
            {
                drgevent.Effect = DragDropEffects.Move;
            }
        }

        protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
        {
            base.OnGiveFeedback(gfbevent);
            // Repainting on every feedback lets OnPaint move the insertion line with the cursor.
            this.Refresh();
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            if (drgevent.Effect == DragDropEffects.Move)
            {
                int dropIndex;
                if (GetDragIndex(out dropIndex))
                {
                    int[] selected = GetOrderedSelectedIndexs();
                    // Example with rows 2 and 3 selected: a drop index of 6 becomes 5, and a drop
                    // index of 1 stays 1. One is subtracted whatever the number of selected rows.
                    dropIndex = dropIndex < selected.First() ? dropIndex : dropIndex - 1;
                    RowMoving.Invoke(this, new RowMovingEventArgs(selected, dropIndex));
                    this.Refresh();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!isDragging)
            {
                return;
            }
            int dropIndex;
            if (!GetDragIndex(out dropIndex))
            {
                return;
            }
            int width = this.ClientSize.Width;
            int y = 0;
            Pen pen;
            // dropIndex equals Rows.Count when the cursor is in the lower half of the last row, so
            // the line is drawn at that row's bottom edge.
            if (dropIndex >= Rows.Count)
            {
                Rectangle rect = GetRowDisplayRectangle(dropIndex - 1, true);
                y = rect.Y + rect.Height;
            }
            else
            {
                y = GetRowDisplayRectangle(dropIndex, true).Y;
            }
            pen = new Pen(Color.Gray, 2f);
            // Small arrowheads are drawn at both edges with a 2-pixel pen, joined by a 1-pixel
            // line across the client width.
            e.Graphics.DrawLines(pen, new Point[] { new Point(-1, y + 3), new Point(2, y), new Point(-1, y - 3) });
            e.Graphics.DrawLine(new Pen(Color.Gray, 1f), new Point(0, y), new Point(width, y));
            e.Graphics.DrawLines(pen, new Point[] { new Point(width, y - 3), new Point(width - 3, y), new Point(width, y + 3) });
        }

        private bool GetDragIndex(out int index)
        {
            index = 0;
            // Reads the current cursor position rather than event coordinates, so OnPaint and
            // OnDragDrop can both call it.
            Point cursor = this.PointToClient(Cursor.Position);
            int rowIndex = HitTest(cursor.X, cursor.Y).RowIndex;
            if (rowIndex < 0)
            {
                return false;
            }
            Rectangle rect = GetRowDisplayRectangle(rowIndex, true);
            // The lower half of a row maps to the gap below it. For a row at y 100 with height 24,
            // a cursor at y 113 is past 112, so the index becomes row + 1.
            if (cursor.Y > rect.Y + rect.Height / 2)
            {
                rowIndex++;
            }
            int[] selected = GetOrderedSelectedIndexs();
            // Rejects gaps from the first selected row through the one just after the last. For a
            // selection of 2 and 3, indexes 2, 3 and 4 return false. Only the first and last
            // indexes are used, so gaps inside a split selection are also rejected.
            if (selected.Length == 0 || rowIndex >= selected.First() && rowIndex <= selected.Last() + 1)
            {
                return false;
            }
            index = rowIndex;
            return true;
        }

        private int[] GetOrderedSelectedIndexs()
        {
            List<int> indexes = new List<int>();
            foreach (DataGridViewRow row in SelectedRows)
            {
                indexes.Add(row.Index);
            }
            indexes.Sort();
            return indexes.ToArray();
        }

        public bool EnableDrag
        {
            get { return enableDrag; }
            set { enableDrag = value; }
        }
    }
}
