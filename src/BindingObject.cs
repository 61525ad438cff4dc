using System.ComponentModel;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// A binding source holding one value. Bindings use the path DataPropertyName and follow every
    /// assignment to Data.
    /// </summary>
    public class BindingObject : INotifyPropertyChanged
    {
        public const string DataPropertyName = "Data";

        private object m_data;

        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };

        public object Data
        {
            get { return m_data; }
            set
            {
                m_data = value;
                PropertyChanged(this, new PropertyChangedEventArgs(DataPropertyName));
            }
        }
    }
}
