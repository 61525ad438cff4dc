/*
 * Carries the DataTable objects affected by a bulk update to event handlers, exposing the same
 * array passed to the constructor.
 */
using System;
using System.Data;

namespace Super_Sequencer_Designer
{
    public class BulkUpdateEventArgs : EventArgs
    {
        private DataTable[] m_effectedTables = null;
        public BulkUpdateEventArgs(params DataTable[] effectedTables)
        {
            m_effectedTables = effectedTables;
        }

        public DataTable[] EffectedTables
        {
            get{return m_effectedTables;}
        }

    }
}
