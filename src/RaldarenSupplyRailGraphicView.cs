/*
 * Shows the project's supply rails as a tree of controls on a canvas, with top-level signal rails
 * stacked below it, all inside a scrolling view with its own selection and context menu. Rows from
 * the project's SupplyRail table become rail controls through AddRail, and UpdateRailLayout then
 * places them left to right by depth and draws orange connectors between each parent and child.
 * Project open and close events attach or detach the table's row events and rebuild or clear the
 * controls. The selected rows are held in SelectedRailRows, whose setter keeps each control's
 * IsSelected flag in step. Mouse clicks, keys and menu items change the selection or the view, or
 * raise Adding and Deleting for the host to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Linq.Expressions;
using static Super_Sequencer_Designer.DataSetPrj;

namespace Super_Sequencer_Designer
{
    public class RaldarenSupplyRailGraphicView : UserControl , IDisposable , INotifyPropertyChanged
    {
        #region 建構/解構

        public RaldarenSupplyRailGraphicView()
        {
            // Called before any rail control is created in this view.
            RaldarenRailControl.Initilize();

            // Aliased edges keep the one-pixel orange connector lines sharp.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            this.SnapsToDevicePixels = false;
            // Focusable and a tab stop so the keyboard handlers below can receive Insert and
            // Delete.
            this.Focusable = true;
            this.IsTabStop = true;

            railCanvas.HorizontalAlignment = HorizontalAlignment.Left;
            railCanvas.VerticalAlignment = VerticalAlignment.Top;
            // The bottom margin leaves a gap between the supply rail tree and the signal panel
            // beneath it.
            railCanvas.Margin = new Thickness(0, 0, 0, 10);

            signalPanel.HorizontalAlignment = HorizontalAlignment.Left ;
            signalPanel.VerticalAlignment= VerticalAlignment.Top ;

            stackPanel.Children.Add(railCanvas);
            stackPanel.Children.Add(signalPanel);

            scrollViewer.FocusVisualStyle = null;
            scrollViewer.Background = System.Windows.Media.Brushes.White;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            scrollViewer.Content = stackPanel;

            menuItemAdd.Header = "Add";
            menuItemDelete.Header = "Delete";
            menuItemView.Header = "View";
            menuItemSetupView.Header = "Setup View";
            menuItemStatusView.Header = "Status View";
            menuItemDetailStatusView.Header = "Detailed Status View";

            // Menu clicks are forwarded to the public Adding and Deleting events; the view itself
            // never adds or removes rows.
            menuItemAdd.Click += ((s, e) => Adding(s, e));
            menuItemDelete.Click += ((s, e) => Deleting(s, e));
            // All three view items share one handler, which tells them apart by comparing the
            // sender.
            menuItemSetupView.Click += new RoutedEventHandler(RailViewMenuItem_Click);
            menuItemStatusView.Click += new RoutedEventHandler(RailViewMenuItem_Click);
            menuItemDetailStatusView.Click += new RoutedEventHandler(RailViewMenuItem_Click);
            menuItemView.Items.Add(menuItemSetupView);
            menuItemView.Items.Add(menuItemStatusView);
            menuItemView.Items.Add(menuItemDetailStatusView);

            ctMenu.Items.Add(menuItemAdd);
            ctMenu.Items.Add(menuItemDelete);
            ctMenu.Items.Add(menuItemView);

             

            this.Content = scrollViewer;
            scrollViewer.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(scrollViewer_PreviewMouseDown);
            scrollViewer.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(scrollViewer_ContextMenuOpening);

            ClassStatic.DbWrapper.projectOpened += DbWrapper_projectOpened;
            ClassStatic.DbWrapper.projectClosing += DbWrapper_projectClosing;

            // When a project is already open, the row events are hooked and the rails loaded now;
            // otherwise ReloadRails only clears the selection and returns.
            if (ClassStatic.DbWrapper.DsPrj != null)
            {
                HandleProjectOpenedOrClosing(true);
            }
            else
            {
                ReloadRails();
            }
        }

        /// <summary>
        /// The finalizer path only marks the object disposed and leaves the event handlers alone.
        /// </summary>
        ~RaldarenSupplyRailGraphicView()
        {
            Dispose(false);
        }

        #endregion

        #region Dispose

        private bool m_disposed = false;

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// m_disposed makes repeated calls harmless. The project open and close handlers are
        /// detached only on an explicit Dispose, and only while a project is loaded.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (ClassStatic.DbWrapper.DsPrj != null)
                    {
                        ClassStatic.DbWrapper.projectOpened -= DbWrapper_projectOpened;
                        ClassStatic.DbWrapper.projectClosing -= DbWrapper_projectClosing;
                    }
                }

                m_disposed = true;
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = new PropertyChangedEventHandler((a, b) => { });


        #endregion

        #region Public Events

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event RoutedEventHandler Adding = new RoutedEventHandler((a, b) => { });
        public event RoutedEventHandler Deleting = new RoutedEventHandler((a, b) => { });

        #endregion

        #region Bind Members

        private RaldarenRailControl.RaldarenRailView railView = RaldarenRailControl.RaldarenRailView.SetupView;
        public RaldarenRailControl.RaldarenRailView RailView
        {
            get { return railView; }
            // Setting the same view again does nothing. A new view is pushed to every rail and
            // signal control, and the layout is rebuilt from the controls' current sizes.
            set
            {
                if (railView == value)
                {
                    return;
                }

                railView = value;

                foreach (var raldarenRailControl in GetRaldarenRailControls())
                {
                    raldarenRailControl.RailView = value;
                }

                UpdateRailLayout();
            }
        }

        private SupplyRailRow[] selectedRailRows = new SupplyRailRow[] { };
        public SupplyRailRow[] SelectedRailRows
        {

            get
            {
                return selectedRailRows;
            }
            // Only the difference between the old and new sets is applied: with old {A, B} and new
            // {B, C}, A is deselected, C is selected and B is left alone. Rows without a control
            // are skipped. PropertyChanged is raised even when the set is unchanged.
            set
            {
                // ToArray takes a snapshot of the rows being deselected before any control is
                // touched.
                foreach (var oldSelectedRailRow in selectedRailRows.Except(value).ToArray())
                {
                    var raldarenRailControl = FindRailControl(oldSelectedRailRow);

                    if (raldarenRailControl != null)
                    {
                        raldarenRailControl.IsSelected = false;
                    }
                }

                foreach (var newSelectedRailRow in value.Except(selectedRailRows))
                {
                    var raldarenRailControl = FindRailControl(newSelectedRailRow);

                    if (raldarenRailControl != null)
                    {
                        raldarenRailControl.IsSelected = true;
                    }
                }

                selectedRailRows = value;

                PropertyChanged(this, ClassStatic.CreatePropertyChangedEventArgs(()=> SelectedRailRows, true));
            }
        }

        /// <summary>
        /// The menu is attached to the scroll viewer, not to the user control, so it opens over the
        /// whole scrolling area.
        /// </summary>
        public bool EnableContextMenu
        {
            get
            {
                return scrollViewer.ContextMenu != null;
            }
            set
            {
                scrollViewer.ContextMenu = value ? ctMenu : null;
            }
        }


        /// <summary>
        /// Read when the context menu opens, to decide whether the View submenu is shown.
        /// </summary>
        private bool enableViewSwitch;
        public bool EnableViewSwitch
        {
            get
            {
                return enableViewSwitch;
            }
            set
            {
                enableViewSwitch = value;
            }
        }

        public bool IsReadonly
        {
            // Backed by the attached read-only property, so it can be bound or inherited like any
            // dependency property.
            get { return (bool)GetValue(ControlExtension.IsReadOnlyProperty); }
            set { SetValue(ControlExtension.IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Only hides or shows the Setup View menu item; the current RailView is unchanged.
        /// </summary>
        public bool EnableSetupView
        {
            get
            {

                return menuItemSetupView.Visibility == Visibility.Visible;
            }

            set
            {
                if (value)
                {
                    menuItemSetupView.Visibility = Visibility.Visible;
                }
                else
                {
                    menuItemSetupView.Visibility = Visibility.Collapsed;
                }
            }
        }

        #endregion

        #region Fields/Properties

        /// <summary>
        /// rail間的邊界留白
        /// </summary>
        public static readonly Thickness RailPadding = new Thickness(5);

        private ContextMenu ctMenu = new ContextMenu();
        private MenuItem menuItemAdd = new MenuItem();
        private MenuItem menuItemDelete = new MenuItem();
        private MenuItem menuItemView = new MenuItem();
        private MenuItem menuItemStatusView = new MenuItem();
        private MenuItem menuItemDetailStatusView = new MenuItem();
        private MenuItem menuItemSetupView = new MenuItem();

        private StackPanel stackPanel = new StackPanel();
        private Canvas railCanvas = new Canvas();

        /// <summary>
        /// 用來放置Signal rails
        /// </summary>
        private StackPanel signalPanel = new StackPanel();


        /// <summary>
        /// 用來放置rail graphic view
        /// </summary>
        private ScrollViewer scrollViewer = new ScrollViewer();
        #endregion

        #region private Methods ==========================================

        /// <summary>
        /// menu item switch view button action
        /// </summary>
        private void RailViewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Senders that are not menu items are ignored.
            MenuItem mi = sender as MenuItem;

            if (mi == null)
            {
                return;
            }

            if (mi == menuItemSetupView)
            {
                RailView = RaldarenRailControl.RaldarenRailView.SetupView;
            }
            else if (mi == menuItemStatusView)
            {
                RailView = RaldarenRailControl.RaldarenRailView.StatusView;
            }
            else if (mi == menuItemDetailStatusView)
            {
                RailView = RaldarenRailControl.RaldarenRailView.DetailStatusView;
            }
        }

        private void DbWrapper_projectClosing()
        {
            HandleProjectOpenedOrClosing(false);
        }

        private void DbWrapper_projectOpened()
        {
            HandleProjectOpenedOrClosing(true);
        }

        /// <summary>
        /// Opening attaches the row handlers and builds the controls. Closing detaches the
        /// handlers, disposes every control, empties both containers, shrinks the canvas to zero
        /// and clears the selection. RowDeleted goes to the same handler as RowChanged.
        /// </summary>
        private void HandleProjectOpenedOrClosing(bool opened)
        {
            if (opened)
            {
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowChanged += SupplyRail_SupplyRailRowChanged;
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowDeleting += SupplyRail_SupplyRailRowDeleting;
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowDeleted += SupplyRail_SupplyRailRowChanged;

                ReloadRails();
            }
            else
            {
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowChanged -= SupplyRail_SupplyRailRowChanged;
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowDeleting -= SupplyRail_SupplyRailRowDeleting;
                ClassStatic.DbWrapper.DsPrj.SupplyRail.SupplyRailRowDeleted -= SupplyRail_SupplyRailRowChanged;

                // ToArray snapshots the controls, because GetRaldarenRailControls enumerates the
                // live child collections.
                foreach (var raldarenRailControl in GetRaldarenRailControls().ToArray())
                {
                    raldarenRailControl.Dispose();
                }

                signalPanel.Children.Clear();
                railCanvas.Children.Clear();
                // With the canvas at zero size, the scroll viewer no longer reserves room for the
                // removed rails.
                railCanvas.Width = 0;
                railCanvas.Height = 0;

                SelectedRailRows = new SupplyRailRow[] { };
            }
        }

        /// <summary>
        /// The selection is cleared before any control exists, so every control created here starts
        /// unselected.
        /// </summary>
        private void ReloadRails()
        {
            SelectedRailRows = new SupplyRailRow[] { };

            if (ClassStatic.DbWrapper.DsPrj == null)
            {
                return;
            }

            // Row ID 0 is the root of the rail tree and gets no control; LayoutRail starts from
            // it, and its direct children draw no connector.
            foreach (SupplyRailRow railRow in
                ClassStatic.GetValidRows(ClassStatic.DbWrapper.DsPrj.SupplyRail).
                Where(r => r.ID != 0))
            {


                AddRail(railRow);
            }

            UpdateRailLayout();
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs each time the menu opens, so visibility follows the current read-only flag,
        /// selection and view-switch setting. Delete is offered only when something is selected.
        /// </summary>
        private void scrollViewer_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (IsReadonly)
            {
                menuItemAdd.Visibility = Visibility.Collapsed;
                menuItemDelete.Visibility = Visibility.Collapsed;
            }
            else
            {
                menuItemAdd.Visibility = Visibility.Visible;
                menuItemDelete.Visibility = SelectedRailRows.Any() ? Visibility.Visible : Visibility.Collapsed;
            }

            menuItemView.Visibility = EnableViewSwitch ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Left clicks only. The source is walked up the logical tree to the nearest rail control;
        /// a click on empty space leaves no control.
        /// </summary>
        private void scrollViewer_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
            {
                return;
            }

            ScrollViewer scrollViewer = (ScrollViewer)sender;
            FrameworkElement sourceElement = e.Source as FrameworkElement;

            while (sourceElement != null && (sourceElement is RaldarenRailControl) == false)
            {
                sourceElement = sourceElement.Parent as FrameworkElement;
            }

            Point location = System.Windows.Input.Mouse.GetPosition(scrollViewer);

            // Clicks past the viewport, such as on the scroll bars, change nothing.
            if (location.X > scrollViewer.ViewportWidth || location.Y > scrollViewer.ViewportHeight)
            {
                return;
            }

            RaldarenRailControl raldarenRailControl = sourceElement as RaldarenRailControl;
            
            // The point is converted into the rail control's own coordinates so it can be tested
            // against SelectableRect.
            location = System.Windows.Input.Mouse.GetPosition(raldarenRailControl);

            List<SupplyRailRow> newSelectedRails = SelectedRailRows.ToList();

            // The selection is kept only when Control alone is held; any other modifier
            // combination, or none, starts a new selection.
            if (System.Windows.Forms.Control.ModifierKeys != System.Windows.Forms.Keys.Control)
            {
                newSelectedRails.Clear();
            }

            // A hit inside SelectableRect toggles that row. A click on empty space, or on a
            // control outside its selectable area, leaves the selection cleared without Ctrl and
            // unchanged with it.
            if (raldarenRailControl != null)
            {
                if (raldarenRailControl.SelectableRect.Contains(location))
                {
                    SupplyRailRow railRow = (raldarenRailControl.ObservableRailRow.DataRow as SupplyRailRow);

                    if (newSelectedRails.Contains(railRow))
                    {
                        newSelectedRails.Remove(railRow);
                    }
                    else
                    {
                        newSelectedRails.Add(railRow);
                    }
                }
            }

            SelectedRailRows=newSelectedRails.ToArray();
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Tab is marked handled so handlers later in the bubbling KeyDown see it as consumed.
            if (e.Key == System.Windows.Input.Key.Tab)
            {
                e.Handled = true;
            }


            base.OnKeyDown(e);
        }

        /// <summary>
        /// Key repeats are ignored, so holding a key raises its event once. Both keys are marked
        /// handled even when nothing is raised.
        /// </summary>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (IsReadonly)
            {
                return;
            }

            if (e.Key == System.Windows.Input.Key.Insert && e.IsRepeat == false)
            {
                // Insert raises Adding only when a row is selected, unlike the context menu, which
                // offers Add with no selection.
                if (SelectedRailRows.Length > 0)
                {
                    Adding(this, EventArgs.Empty as RoutedEventArgs);
                }

                e.Handled = true;
                return;
            }

            if (e.Key == System.Windows.Input.Key.Delete && e.IsRepeat == false)
            {
                Deleting(this, EventArgs.Empty as RoutedEventArgs);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Removes the row from the selection before it is deleted, which also deselects its
        /// control.
        /// </summary>
        private void SupplyRail_SupplyRailRowDeleting(object sender, SupplyRailRowChangeEvent e)
        {
            if (SelectedRailRows.Contains(e.Row))
            {
                SelectedRailRows = SelectedRailRows.Where(r => r != e.Row).ToArray();
            }
        }

        /// <summary>
        /// Added rows get a control. Deleted rows lose their control, and the selection is reduced
        /// to rows ClassStatic.IsActive accepts. Every action, including those not handled here, is
        /// followed by a new layout.
        /// </summary>
        private void SupplyRail_SupplyRailRowChanged(object sender, SupplyRailRowChangeEvent e)
        {
            if (e.Action == System.Data.DataRowAction.Add)
            {
                AddRail(e.Row);
            }
            else if (e.Action == System.Data.DataRowAction.Delete)
            {
                DeleteRailControl(e.Row);

                SelectedRailRows = SelectedRailRows.Where(r => ClassStatic.IsActive(r)).ToArray();
            }

            UpdateRailLayout();
        }

        #endregion

        #region AddRail/DeleteRail/FindRail

        /// <summary>
        /// Non-signal rows go onto the canvas and are positioned later by LayoutRail. Signal rows
        /// get a control only when top-level (PARENT_ID 0), stacked in the signal panel with
        /// RailPadding as their margin; nested signals get none.
        /// </summary>
        private void AddRail(SupplyRailRow railRow)
        {
            RaldarenRailControl raldarenRailControl = null;

            if (railRow.IsSignal)
            {
                if (railRow.PARENT_ID == 0)
                {
                    raldarenRailControl = new RaldarenSignalControl();
                    raldarenRailControl.Margin = new Thickness(RailPadding.Left, RailPadding.Top, RailPadding.Right, RailPadding.Bottom);
                    signalPanel.Children.Add(raldarenRailControl);
                }
            }
            else
            {
                raldarenRailControl = new RaldarenSupplyRailControl();
                railCanvas.Children.Add(raldarenRailControl);
            }

            if (raldarenRailControl != null)
            {
                // ObservableDataRow.GetOrCreate wraps the row; FindRailControl later finds the
                // control by comparing this wrapper's DataRow with the row.
                raldarenRailControl.ObservableRailRow = ObservableDataRow.GetOrCreate(railRow);
                raldarenRailControl.RailView = RailView;
                raldarenRailControl.IsSelected = SelectedRailRows.Contains(railRow);
            }
        }

        /// <summary>
        /// Does nothing when no control shows the row, which happens for the root row and for
        /// nested signal rows.
        /// </summary>
        private void DeleteRailControl(SupplyRailRow railRow)
        {
            RaldarenRailControl raldarenRailControl = FindRailControl(railRow);

            if (raldarenRailControl != null)
            {
                DeleteRailControl(raldarenRailControl);
            }
        }

        /// <summary>
        /// The row leaves the selection first, through the setter, so listeners see the change
        /// before the control is removed and disposed.
        /// </summary>
        private void DeleteRailControl(RaldarenRailControl raldarenRailControl)
        {
            SupplyRailRow railRow = (raldarenRailControl.ObservableRailRow.DataRow as SupplyRailRow);

            if (SelectedRailRows.Contains(railRow))
            {
                SelectedRailRows = SelectedRailRows.Where(r => r != railRow).ToArray();
            }

            // Signal controls live in the signal panel and all others on the canvas, so the
            // control is removed from whichever holds it.
            if (signalPanel.Children.Contains(raldarenRailControl))
            {
                signalPanel.Children.Remove(raldarenRailControl);
            }
            else
            {
                railCanvas.Children.Remove(raldarenRailControl);
            }


            raldarenRailControl.Dispose();
        }

        #endregion

        #region UpdateRailLayout

        /// <summary>
        /// Canvas does not size itself to its children, so after layout its size is set to the
        /// union of all supply rail rectangles, which lets the scroll viewer scroll over the whole
        /// tree.
        /// </summary>
        protected virtual void UpdateRailLayout()
        {
            LayoutRail();

            // A default Rect starts at (0,0) with zero size, so the union always includes the
            // origin and the canvas reaches from 0 to the farthest right and bottom edges.
            Rect allOwnersRect = new Rect();

            foreach (UIElement uiElement in railCanvas.Children)
            {
                RaldarenSupplyRailControl raldarenControl = uiElement as RaldarenSupplyRailControl;

                if (raldarenControl != null)
                {
                    // Controls are placed by their Margin, so Margin.Left and Margin.Top are their
                    // canvas positions.
                    allOwnersRect.Union(new Rect(raldarenControl.Margin.Left, raldarenControl.Margin.Top, raldarenControl.Width, raldarenControl.Height));
                }
            }

            railCanvas.Width = allOwnersRect.Width;
            railCanvas.Height = allOwnersRect.Height;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Linear search over the canvas and then the signal panel; returns null when no control
        /// shows the row.
        /// </summary>
        private RaldarenRailControl FindRailControl(SupplyRailRow railRow)
        {
            foreach (var foundRailControl in GetRaldarenRailControls())
            {
                if (foundRailControl is RaldarenRailControl)
                {
                    RaldarenRailControl raldarenRailControl = foundRailControl as RaldarenRailControl;

                    if (raldarenRailControl.ObservableRailRow.DataRow == railRow)
                    {
                        return raldarenRailControl;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Lazy iterator over live children: canvas first, then the signal panel. Connector lines
        /// on the canvas are skipped. Callers that change the children while looping must take a
        /// snapshot first.
        /// </summary>
        private IEnumerable<RaldarenRailControl> GetRaldarenRailControls()
        {
            foreach (UIElement uiElement in railCanvas.Children)
            {
                if (uiElement is RaldarenRailControl)
                {
                    yield return uiElement as RaldarenRailControl;
                }
            }

            foreach (UIElement uiElement in signalPanel.Children)
            {
                if (uiElement is RaldarenRailControl)
                {
                    yield return uiElement as RaldarenRailControl;
                }
            }
        }

        #region Layout Functions



        /// <summary>
        /// Recursive depth-first layout. Each child sits at column x and row y, and its own
        /// children start one column to the right at the same y. The return value is the y where
        /// the next sibling goes. Every non-signal row except the root must already have a control,
        /// because FindRailControl's result is used without a null check.
        /// </summary>
        private double LayoutRail(SupplyRailRow railParentRow = null, double x = 0, double y = 0)
        {
            if (ClassStatic.DbWrapper.DsPrj == null)
            {
                return 0;
            }

            if (railParentRow == null)
            {
                // The top-level call starts from row ID 0 and first removes every Shape, meaning
                // the old connector lines, before new ones are drawn.
                railParentRow = ClassStatic.DbWrapper.DsPrj.SupplyRail.First(r => r.ID == 0);

                //去除舊有連結線
                for (int i = 0; i < railCanvas.Children.Count; i++)
                {
                    if (railCanvas.Children[i] is Shape)
                    {
                        railCanvas.Children.RemoveAt(i);
                        // Stepping back after RemoveAt keeps the element that moved into slot i
                        // from being skipped.
                        i--;
                    }
                }
            }


            foreach (SupplyRailRow childRailRow in railParentRow.GetSupplyRailRows().Where(r => r.IsSignal == false))
            {
                RaldarenRailControl raldarenRailControl = FindRailControl(childRailRow);

                raldarenRailControl.Margin = new Thickness(x, y, 0, 0);

                if (childRailRow.PARENT_ID != 0)
                {
                    RaldarenRailControl raldarenRailControlParent = FindRailControl(childRailRow.SupplyRailRowParent);

                    // The connector leaves from the parent's ConnectStartMargin pin and enters at
                    // the child's ConnectEndMargin, both centred on the pin height; the parent's
                    // PinSize is used for both ends.
                    Point point1 = new Point(raldarenRailControlParent.ConnectStartMargin.Left + raldarenRailControlParent.PinSize, raldarenRailControlParent.ConnectStartMargin.Top+raldarenRailControlParent.PinSize/2);
                    Point point2 = new Point(raldarenRailControl.ConnectEndMargin.Left + raldarenRailControlParent.PinSize/2, raldarenRailControl.ConnectStartMargin.Top + raldarenRailControlParent.PinSize / 2);

                    // Both points are local to their own control; adding each control's margin
                    // moves them into canvas coordinates.
                    point1.Offset(raldarenRailControlParent.Margin.Left, raldarenRailControlParent.Margin.Top);
                    point2.Offset(raldarenRailControl.Margin.Left, raldarenRailControl.Margin.Top);

                    // The vertical part of the connector sits RailPadding.Right past the parent's
                    // connection area. The three lines below go out from the parent, down or up to
                    // the child's height, then into the child.
                    double middleX = point1.X + raldarenRailControlParent.ConnectStartWidth + RailPadding.Right;

                    Line line = new Line();
                    line.Stroke = System.Windows.Media.Brushes.Orange;
                    line.StrokeThickness = 1.0;

                    line.X1 = point1.X + raldarenRailControlParent.PinSize;
                    line.Y1 = point1.Y;
                    line.X2 = middleX;
                    line.Y2 = point1.Y;

                    railCanvas.Children.Add(line);

                    line = new Line();
                    line.Stroke = System.Windows.Media.Brushes.Orange;
                    line.StrokeThickness = 1.0;

                    line.X1 = middleX;
                    line.Y1 = point1.Y;
                    line.X2 = middleX;
                    line.Y2 = point2.Y;

                    railCanvas.Children.Add(line);

                    line = new Line();
                    line.Stroke = System.Windows.Media.Brushes.Orange;
                    line.StrokeThickness = 1.0;

                    line.X1 = middleX;
                    line.Y1 = point2.Y;
                    line.X2 = point2.X - raldarenRailControlParent.PinSize / 2;
                    line.Y2 = point2.Y;

                    railCanvas.Children.Add(line);

                }

                // Children start at the parent's right edge plus the left and right padding, 10 in
                // total with RailPadding of 5. A row without children returns the y it was given.
                y = LayoutRail(childRailRow, raldarenRailControl.Margin.Left + raldarenRailControl.Width + RailPadding.Left + RailPadding.Right, y);

                // Worked example: a childless rail 40 high at y 0 moves y to 0 + 40 + 10 = 50. If
                // it has one childless child of height 40, the recursion returns 50, and y becomes
                // 50 + 40 + 10 - 40 = 60, so its height is not counted twice below its subtree.
                y += (raldarenRailControl.Height + RailPadding.Top + RailPadding.Bottom);

                if (childRailRow.GetSupplyRailRows().Any())
                {
                    y -= raldarenRailControl.Height;
                }
            }


            return y;
        }

        #endregion

        #endregion
    }
}
