// A stand-in for DockPanelSuite's DockContent (WeifenLuo.WinFormsUI.Docking), written from the
// callers (FormMain, FormTopMenuBar and the DockContent forms). A content with a DockPanel is
// shown as a document tab of that panel; without one it is an ordinary top-level form.
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public enum DockState
    {
        Document
    }

    public class DockContent : Form
    {
        private DockPanel dockPanel;
        private bool closeButton = true;

        /// <summary>
        /// The panel the content is shown in by Show(), Activate() and Hide(). Setting it does not
        /// show the content.
        /// </summary>
        public DockPanel DockPanel
        {
            get { return dockPanel; }
            set { dockPanel = value; }
        }

        /// <summary>
        /// When true, closing the document tab only hides the content, so it can be shown again;
        /// otherwise the tab closes the form.
        /// </summary>
        public bool HideOnClose { get; set; }

        /// <summary>
        /// Whether the panel's close button may close (or hide) this content.
        /// </summary>
        public bool CloseButton
        {
            get { return closeButton; }
            set
            {
                closeButton = value;
                if (dockPanel != null)
                {
                    dockPanel.UpdateCloseButton();
                }
            }
        }

        public void Show(DockPanel dockPanel, DockState dockState)
        {
            this.dockPanel = dockPanel;
            dockPanel.ShowContent(this);
        }

        public new void Show()
        {
            if (dockPanel == null)
            {
                base.Show();
            }
            else
            {
                dockPanel.ShowContent(this);
            }
        }

        public new void Hide()
        {
            if (dockPanel == null)
            {
                base.Hide();
            }
            else
            {
                dockPanel.HideContent(this);
            }
        }

        /// <summary>
        /// Brings the content's tab to the front, showing it again if it was hidden.
        /// </summary>
        public new void Activate()
        {
            if (dockPanel == null)
            {
                base.Activate();
            }
            else
            {
                dockPanel.ShowContent(this);
            }
        }
    }
}
