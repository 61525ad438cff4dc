/*
 * Mirrors the rows of a DataTable that pass a predicate as an ObservableCollection of items,
 * sorted by an integer order column when there is one. The constructor fills the collection and
 * then subscribes to table events. Row adds, changes, deletes and clears then insert or remove
 * items, and edits to the order value of Added rows move items. In the other direction, a Move on
 * the collection rewrites order values across the shifted range. A row-to-item dictionary kept in
 * OnCollectionChanged lets changed rows find their item, and two mute flags stop each side's
 * reaction from retriggering the other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Data;

namespace Super_Sequencer_Designer
{
    public class ObservableDataTable<T> : ObservableCollection<T>, IDisposable
    {
        /// <summary>
        /// Keyed by the row that fetcher returns and updated only in OnCollectionChanged; two items
        /// that map to the same row make Dictionary.Add throw.
        /// </summary>
        private Dictionary<DataRow, T> maps = new Dictionary<DataRow, T>();

        private const string DefaultOrderColumnName = "Order";

        private bool disposed = false;

        private DataTable dataTable;
        private Predicate<DataRow> predicate;
        private DataColumn orderColumn;
        private Func<DataRow, T> creator;

        private Func<T, DataRow> fetcher;

        private bool muteCollectionChanged = false;
        private bool muteColumnChanged = false;

        public ObservableDataTable(DataTable dataTable, DataColumn orderColumn, Predicate<DataRow> predicate, Func<DataRow, T> creator, Func<T,DataRow> fetcher)
        {
            this.dataTable = dataTable;
            this.orderColumn = orderColumn;
            this.predicate = predicate;
            this.creator = creator;
            this.fetcher = fetcher;

            // The column named "Order" is used only when no order column was passed in.
            if (this.orderColumn == null && this.dataTable.Columns.Contains(DefaultOrderColumnName))
            {
                this.orderColumn = dataTable.Columns[DefaultOrderColumnName];
            }

            // The mute flag is read only by the Move branch, so these inserts still add entries to
            // maps.
            this.muteCollectionChanged = true;
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    if (predicate(row))
                    {
                        int index = Count;
                        if (this.orderColumn != null)
                        {
                            // Inserts before the first item with a strictly larger order, so equal
                            // orders keep table order; e.g. orders 1,5 plus a row with 3 insert at
                            // index 1, giving 1,3,5. A non-int order value throws
                            // InvalidCastException.
                            T p = this.FirstOrDefault(t => (int)this.fetcher(t)[this.orderColumn] > (int)row[this.orderColumn]);
                            if (p != null) index = this.IndexOf(p);
                        }
                        this.Insert(index, creator(row));
                    }
                }
            }
            this.muteCollectionChanged = false;

            // Subscribing after the fill keeps the fill from seeing its own events.
            this.dataTable.ColumnChanged += new DataColumnChangeEventHandler(dataTable_ColumnChanged);
            this.dataTable.RowChanged += new DataRowChangeEventHandler(dataTable_RowChanged);
            // Deletes share the RowChanged handler, which tells them apart by
            // DataRowAction.Delete.
            this.dataTable.RowDeleted += new DataRowChangeEventHandler(dataTable_RowChanged);
            this.dataTable.TableCleared += new DataTableClearEventHandler(dataTable_TableCleared);
        }

        ~ObservableDataTable()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Handlers are detached only on an explicit Dispose; the finalizer path just sets
                // the flag.
                if (disposing)
                {
                    this.dataTable.ColumnChanged -= new DataColumnChangeEventHandler(dataTable_ColumnChanged);
                    this.dataTable.RowChanged -= new DataRowChangeEventHandler(dataTable_RowChanged);
                    this.dataTable.RowDeleted -= new DataRowChangeEventHandler(dataTable_RowChanged);
                    this.dataTable.TableCleared -= new DataTableClearEventHandler(dataTable_TableCleared);
                }

                this.disposed = true;
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // ObservableCollection raises one event per item, so only index 0 is read.
                maps.Add(fetcher((T)e.NewItems[0]), (T)e.NewItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                maps.Remove(fetcher((T)e.OldItems[0]));
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                maps.Remove(fetcher((T)e.OldItems[0]));
                maps.Add(fetcher((T)e.NewItems[0]), (T)e.NewItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                maps.Clear();
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // A Move raised from dataTable_ColumnChanged is muted here, because the table
                // already holds the new order.
                if (muteCollectionChanged) return;
                if (e.NewStartingIndex == e.OldStartingIndex) return;
                if (this.orderColumn == null) throw new NotSupportedException("Order column doesn't exist!");

                try
                {
                    // The moved item still holds its old order, and that value ends up at the far
                    // end of the range. E.g. orders A1,B2,C3,D4 with D moved from 3 to 1 give
                    // A,D,B,C; newOrder is 4, D takes 2, B takes 3 and C takes 4.
                    int newOrder = (int)fetcher(this[e.NewStartingIndex])[orderColumn];
                    bool increaseCur = e.OldStartingIndex > e.NewStartingIndex;

                    // Muted so these writes are not handled again as column changes that would
                    // move items.
                    this.muteColumnChanged = true;
                    {
                        if (increaseCur)
                        {
                            for (int i = e.NewStartingIndex; i < e.OldStartingIndex; i++)
                            {
                                DataRow r0 = fetcher(this[i]);
                                DataRow r1 = fetcher(this[i + 1]);
                                r0[orderColumn] = r1[orderColumn];
                            }
                            fetcher(this[e.OldStartingIndex])[orderColumn] = newOrder;
                        }
                        else
                        {
                            for (int i = e.NewStartingIndex; i > e.OldStartingIndex; i--)
                            {
                                DataRow r0 = fetcher(this[i]);
                                DataRow r1 = fetcher(this[i - 1]);
                                r0[orderColumn] = r1[orderColumn];
                            }
                            fetcher(this[e.OldStartingIndex])[orderColumn] = newOrder;
                        }
                    }
                    this.muteColumnChanged = false;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed, and the collection keeps its new
                    // position.
                    Log.Trace(ex.Message);
                }
            }
        }

        void dataTable_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (muteColumnChanged) return;
            // Only rows in the Added state are repositioned; order edits to other rows leave the
            // collection as it is.
            if (e.Row.RowState != DataRowState.Added) return;
            if (e.Column != orderColumn) return;
            if (predicate(e.Row) == false) return;

            // Skips whenever any two items share an order value.
            if (this.Select(r=>fetcher(r)[orderColumn]).Distinct().Count() != this.Count) return;

            T item = this.FirstOrDefault(t => fetcher(t) == e.Row);
            int newOrder = (int)e.ProposedValue;

            int source = this.IndexOf(item);
            if (source != -1)
            {
                int des = this.Count - 1;
                // The first other item with order at least newOrder marks the target. If the
                // target lies after the source, it is decremented because removing the source
                // shifts it. E.g. orders A1,B2,C3,D4 with A set to 3 give target C at 2, then 1.
                // With no match the item goes last.
                T p = this.FirstOrDefault(t => t.Equals(item) == false && (int)fetcher(t)[orderColumn] >= newOrder);
                if (p != null) { des = this.IndexOf(p); if (des > source) des--; }
                des = des == -1 ? 0 : des;
                if (des >= 0)
                {
                    if (des != source)
                    {
                        // Muted so the Move branch of OnCollectionChanged does not rewrite the
                        // order values.
                        muteCollectionChanged = true;
                        this.Move(source, des);
                        muteCollectionChanged = false;
                    }                   
                }
            }
        }

        void dataTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Changes re-run the predicate: rows that now pass are added, rows that no longer pass
            // are removed through maps. Order edits are not repositioned here.
            muteCollectionChanged = true;

            if (e.Action == DataRowAction.Add)
            {
                if (predicate(e.Row))
                {
                    AddItem(e.Row);
                }
            }
            else if (e.Action == DataRowAction.Change)
            {
                if (predicate(e.Row))
                {
                    if (this.Any(t => fetcher(t) == e.Row) == false)
                    {
                        AddItem(e.Row);
                    }
                }
                else
                {
                    T old;
                    if (maps.TryGetValue(e.Row, out old))
                    {
                        this.Remove(old);
                    }
                }
            }
            else if (e.Action == DataRowAction.Delete)
            {
                T p = this.Items.FirstOrDefault(t => fetcher(t) == e.Row);
                this.Remove(p);
            }

            muteCollectionChanged = false;
        }

        void dataTable_TableCleared(object sender, DataTableClearEventArgs e)
        {
            // Clear raises Reset, which also empties maps.
            this.Clear();
        }

        private void AddItem(DataRow dataRow)
        {
            // Uses the same strict greater-than placement as the constructor, so a new row goes
            // after items with an equal order.
            T d = creator(dataRow);
            int index = Count;
            if (this.orderColumn != null)
            {
                int order = (int)dataRow[orderColumn];
                T p = this.FirstOrDefault(t => (int)this.fetcher(t)[orderColumn] > order);
                if (p != null) index = this.IndexOf(p);
            }
            this.Insert(index, d);
        }
    }

    /// <summary>
    /// Fixes T to ObservableDataRow, creating items with GetOrCreate and reading the row back
    /// through its DataRow property.
    /// </summary>
    public class ObservableDataTable : ObservableDataTable<ObservableDataRow>
    {
        public ObservableDataTable(DataTable dataTable, DataColumn orderColumn, Predicate<DataRow> predicate)
            : base(dataTable, orderColumn, predicate, r => ObservableDataRow.GetOrCreate(r), r => r.DataRow)
        {
        }
    }
}
