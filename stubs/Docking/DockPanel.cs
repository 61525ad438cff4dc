// A stand-in for DockPanelSuite's DockPanel (WeifenLuo.WinFormsUI.Docking), written from the
// callers (FormMain.Designer.cs, FormMain.cs, FormTopMenuBar.cs). It shows its DockContents as
// the tabs of a TabControl, each content a non-top-level form filling its tab page, with one
// close button at the right end of the tab strip for the active content.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class DockPanel : Panel
    {
        private readonly TabControl tabs = new TabControl();
        private readonly Button btnClose = new Button();
        // Every content shown once keeps its tab page; hiding only takes the page out of the tabs.
        private readonly Dictionary<DockContent, TabPage> pages = new Dictionary<DockContent, TabPage>();
        private DockPanelSkin skin;

        public DockPanel()
        {
            tabs.Dock = DockStyle.Fill;
            tabs.Visible = false;
            tabs.SelectedIndexChanged += (s, e) => UpdateCloseButton();
            tabs.DrawItem += Tabs_DrawItem;

            btnClose.FlatStyle = FlatStyle.Flat;
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.Size = new Size(18, 18);
            btnClose.Location = new Point(Width - btnClose.Width - 2, 1);
            btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnClose.Visible = false;
            btnClose.Click += (s, e) => CloseContent(ActiveContent);
            // The cross is drawn, because a button this small clips its text under Mono.
            btnClose.Paint += (s, e) =>
            {
                using (Pen pen = new Pen(btnClose.Enabled ? btnClose.ForeColor : SystemColors.GrayText, 2))
                {
                    e.Graphics.DrawLine(pen, 5, 5, 12, 12);
                    e.Graphics.DrawLine(pen, 12, 5, 5, 12);
                }
            };

            Controls.Add(btnClose);
            Controls.Add(tabs);
        }

        /// <summary>
        /// The colour of the panel where no document is shown.
        /// </summary>
        public Color DockBackColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        /// <summary>
        /// Once set, the tabs are drawn with its document colours and text font.
        /// </summary>
        public DockPanelSkin Skin
        {
            get { return skin; }
            set
            {
                skin = value;
                tabs.Font = skin.DockPaneStripSkin.TextFont;
                tabs.DrawMode = TabDrawMode.OwnerDrawFixed;
                tabs.Invalidate();
            }
        }

        private DockContent ActiveContent
        {
            get { return tabs.SelectedTab == null ? null : (DockContent)tabs.SelectedTab.Tag; }
        }

        /// <summary>
        /// Shows the content as a tab (adding the tab again if it was hidden) and makes it the
        /// active one.
        /// </summary>
        internal void ShowContent(DockContent content)
        {
            TabPage page;
            if (!pages.TryGetValue(content, out page))
            {
                content.TopLevel = false;
                content.FormBorderStyle = FormBorderStyle.None;
                content.Dock = DockStyle.Fill;

                page = new TabPage(content.Text);
                page.Tag = content;
                page.Controls.Add(content);
                content.TextChanged += (s, e) => page.Text = content.Text;
                content.Disposed += (s, e) => RemoveContent(content);
                pages.Add(content, page);
            }

            if (!tabs.TabPages.Contains(page))
            {
                tabs.TabPages.Add(page);
            }
            content.Visible = true;
            tabs.SelectedTab = page;
            UpdateCloseButton();
            content.Focus();
        }

        /// <summary>
        /// Takes the content's tab away; the content stays alive and can be shown again.
        /// </summary>
        internal void HideContent(DockContent content)
        {
            TabPage page;
            if (pages.TryGetValue(content, out page) && tabs.TabPages.Contains(page))
            {
                tabs.TabPages.Remove(page);
                content.Visible = false;
                UpdateCloseButton();
            }
        }

        private void RemoveContent(DockContent content)
        {
            TabPage page;
            if (pages.TryGetValue(content, out page))
            {
                pages.Remove(content);
                tabs.TabPages.Remove(page);
                page.Dispose();
                UpdateCloseButton();
            }
        }

        /// <summary>
        /// The close button: a HideOnClose content is hidden, any other is closed (and so
        /// disposed, which removes its tab).
        /// </summary>
        private void CloseContent(DockContent content)
        {
            if (content.HideOnClose)
            {
                HideContent(content);
            }
            else
            {
                content.Close();
            }
        }

        internal void UpdateCloseButton()
        {
            DockContent content = ActiveContent;
            tabs.Visible = tabs.TabCount > 0;
            btnClose.Visible = content != null;
            btnClose.Enabled = content != null && content.CloseButton;
            btnClose.BringToFront();
        }

        private void Tabs_DrawItem(object sender, DrawItemEventArgs e)
        {
            DockPaneStripGradient documentGradient = skin.DockPaneStripSkin.DocumentGradient;
            TabGradient gradient = (e.Index == tabs.SelectedIndex) ? documentGradient.ActiveTabGradient : documentGradient.InactiveTabGradient;
            using (Brush brush = new LinearGradientBrush(e.Bounds, gradient.StartColor, gradient.EndColor, gradient.LinearGradientMode))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
            TextRenderer.DrawText(e.Graphics, tabs.TabPages[e.Index].Text, tabs.Font, e.Bounds, gradient.TextColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }
    }
}
