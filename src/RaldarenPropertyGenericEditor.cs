using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    // Make editor controls derive from this class to simplify the interface to the
    // generic PropertyGrid and PropertyGridEditor classes.
    public class RaldarenPropertyGenericEditor : UserControl
    {
        // Connect value formatting and unit conversion between double and string representation
        public ValueFormatter ValueFormatter { get; set; }

        // Return the current value
        public object Value { get; set; }

        // Container for editor controls to pass in parameters they might need
        public object EditorParameters { get; set; }

        /// <summary>
        /// Empty by default; override it to set up controls from Value, EditorParameters or
        /// ValueFormatter.
        /// </summary>
        public virtual void InitEditor() { }

        public event EventHandler EditDone;

        /// <summary>
        /// Derived editors call this when an edit finishes; nothing is raised if no handler is
        /// attached.
        /// </summary>
        protected void RaiseEditDone()
        {
            if (EditDone != null)
                EditDone(this, EventArgs.Empty);
        }
    }
}
