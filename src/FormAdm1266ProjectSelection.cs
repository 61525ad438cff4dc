using System;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Lets the user choose which of the projects stored in the online devices to open.
    /// </summary>
    public partial class FormAdm1266ProjectSelection : Form
    {
        public FormAdm1266ProjectSelection()
        {
            InitializeComponent();

            lbProjects.SelectedIndexChanged += (s, e) => { btnOk.Enabled = lbProjects.SelectedIndex >= 0; };
            lbProjects.DoubleClick += (s, e) =>
            {
                if (lbProjects.SelectedIndex >= 0)
                {
                    DialogResult = DialogResult.OK;
                }
            };
        }

        /// <summary>
        /// One line per project, in the order of the caller's lists; the first is selected.
        /// </summary>
        public void SetProjects(string[] projects)
        {
            lbProjects.Items.Clear();
            lbProjects.Items.AddRange(projects);
            lbProjects.SelectedIndex = projects.Length > 0 ? 0 : -1;
            btnOk.Enabled = lbProjects.SelectedIndex >= 0;
        }

        /// <summary>
        /// Index of the chosen project in the array given to SetProjects.
        /// </summary>
        public int SelectedIndex
        {
            get { return lbProjects.SelectedIndex; }
        }
    }
}
