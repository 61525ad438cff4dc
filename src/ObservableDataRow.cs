/*
 * Wraps DataRow objects so that edits made through their tables raise PropertyChanged events named
 * after the changed columns. GetOrCreate returns the live wrapper for a row from a static list of
 * weak references, or builds a new one. The first wrapper for each table hooks that table's
 * events. Changed columns are recorded in a shared list, and the next RowChanged of kind Change
 * raises one event per recorded column of that table. The descriptor members expose the row's
 * properties instead of the wrapper's.
 */
namespace Super_Sequencer_Designer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public class ObservableDataRow : ICustomTypeDescriptor, INotifyPropertyChanged, IDisposable 
    {
        private static readonly object defaultOwner = new object();
        /// <summary>
        /// Weak references let unused wrappers be collected, and GetOrCreate skips entries whose
        /// target is gone.
        /// </summary>
        private static List<WeakReference> instanceRefs = new List<WeakReference>();
        /// <summary>
        /// Tables whose handlers are already attached, so each table is hooked only once until
        /// CleanCache runs.
        /// </summary>
        private static List<DataTable> registeredTable = new List<DataTable>();
        /// <summary>
        /// Columns changed since the last matching RowChanged. The list is shared by all tables and
        /// holds each column once.
        /// </summary>
        private static List<DataColumn> lastChangedColumns = new List<DataColumn>();

        private DataRow dataRow;

        private ObservableDataRow(DataRow dataRow) {
            this.dataRow = dataRow;
            
            // Only the first wrapper for a table subscribes to its events. Later wrappers on the
            // same table rely on the static handlers already attached.
            if (!registeredTable.Contains(dataRow.Table)) {
                dataRow.Table.ColumnChanging += Table_ColumnChanging;
                dataRow.Table.ColumnChanged += Table_ColumnChanged;
                dataRow.Table.RowChanged += Table_RowChanged;
                registeredTable.Add(dataRow.Table);
            }

            lock (instanceRefs) {
                instanceRefs.Add(new WeakReference(this));
            }
        }


        private static void Table_RowChanged(object sender, DataRowChangeEventArgs e) {
            if (e.Action == DataRowAction.Change) {
                // If no live wrapper exists for the changed row, one is created here, and its
                // handler list holds only the empty default.
                var obRow = GetOrCreate(e.Row);
                if (obRow != null) {
                    // The index advances only when nothing is removed, because RemoveAt shifts the
                    // next item into slot i. For example, with [T.A, U.X, T.B] and table T, events
                    // fire for A and B and only U.X remains.
                    for (int i = 0; i < lastChangedColumns.Count; ) {
                        var col = lastChangedColumns[i];
                        if (col.Table == e.Row.Table) {
                            // PropertyChanged starts with an empty handler, so it is not null
                            // here.
                            obRow.PropertyChanged(obRow, new PropertyChangedEventArgs(col.ColumnName));
                            lastChangedColumns.RemoveAt(i);
                        } else {
                            ++i;
                        }
                    }
                }
            }
        }

        #region IDisposable Support
        private bool disposed = false; // To detect redundant calls

        ~ObservableDataRow() {
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            if (!disposed) {
                if (disposing) {
                    lock (instanceRefs) {
                        // Entries are compared by reference, so only this instance's entry is
                        // removed. On the finalizer path disposing is false and the list is left
                        // untouched.
                        var refEntry = instanceRefs.FirstOrDefault(r => r.IsAlive && ((ObservableDataRow)r.Target) == this);
                        if (refEntry != null) {
                            instanceRefs.Remove(refEntry);
                        }
                    }
                }

                disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Unhooks every registered table and empties the registry, so the next wrapper made for a
        /// table hooks it again. The wrapper list and pending columns are kept.
        /// </summary>
        public static void CleanCache() {
            while (registeredTable.Count > 0) {
                registeredTable[0].ColumnChanging -= Table_ColumnChanging;
                registeredTable[0].ColumnChanged -= Table_ColumnChanged;
                registeredTable[0].RowChanged -= Table_RowChanged;
                registeredTable.RemoveAt(0);
            }
        }

        /// <summary>
        /// Looks under the lock for a live wrapper that holds the same DataRow object. If none is
        /// found, the new wrapper's constructor adds itself to the list.
        /// </summary>
        public static ObservableDataRow GetOrCreate(DataRow dataRow) {
            ObservableDataRow obRow = null;
            lock (instanceRefs) {
                for (int i = 0; i < instanceRefs.Count; i++) {
                    var refEntry = instanceRefs[i];
                    if (refEntry.IsAlive) {
                        var r = (ObservableDataRow)refEntry.Target;
                        if (r != null && r.DataRow == dataRow) {
                            obRow = (ObservableDataRow)refEntry.Target;
                            break;
                        }
                    }
                }
            }

            if (obRow == null) {
                obRow = new ObservableDataRow(dataRow);
            }

            return obRow;
        }

        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { return; };

        private static void Table_ColumnChanged(object sender, DataColumnChangeEventArgs e) {
            // A column edited several times before the row change is recorded once, so it raises a
            // single event.
            if (!lastChangedColumns.Contains(e.Column)) {
                lastChangedColumns.Add(e.Column);
            }
        }

        private static void Table_ColumnChanging(object sender, DataColumnChangeEventArgs e) {

        }

        public AttributeCollection GetAttributes() {
            return TypeDescriptor.GetAttributes(this, true);
        }
        public string GetClassName() {
            return TypeDescriptor.GetClassName(this, true);
        }
        public string GetComponentName() {
            return TypeDescriptor.GetComponentName(this, true);
        }
        public TypeConverter GetConverter() {
            return TypeDescriptor.GetConverter(this, true);
        }
        public EventDescriptor GetDefaultEvent() {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }
        public PropertyDescriptor GetDefaultProperty() {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }
        public object GetEditor(Type editorBaseType) {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        public EventDescriptorCollection GetEvents() {
            return TypeDescriptor.GetEvents(this, true);
        }
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
            // Properties come from the wrapped DataRow, not from this wrapper, so binding sees the
            // row's members.
            return TypeDescriptor.GetProperties(this.dataRow, attributes);
        }
        public PropertyDescriptorCollection GetProperties() {
            return GetProperties(null);
        }
        public object GetPropertyOwner(PropertyDescriptor pd) {
            // Descriptors from the row's property set are owned by the row, so reads and writes
            // act on it. Any other descriptor gets the shared placeholder object.
            if (GetProperties().Contains(pd)) {
                return dataRow;
            } else {
                return defaultOwner;
            }
        }

        public DataRow DataRow {
            get { return dataRow; }
        }

        public static implicit operator DataRow(ObservableDataRow ob) {
            return ob.DataRow;
        }
    }
}
