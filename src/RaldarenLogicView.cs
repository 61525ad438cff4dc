/*
 * Shows the project's Adm1266Logic rows as a right-to-left tree of logic controls on a canvas and
 * lets the user edit that tree. Rows without a parent are roots drawn at the right, and each row's
 * children are its inputs, laid out further left. UpdateLogic rebuilds every control from the data
 * set whenever rows change. MeasureOverride and ArrangeOverride then size and place the controls,
 * and OnRender draws the wires between them. Mouse handlers handle selection, rubber-band
 * selection and dragging an input onto an output to re-parent rows. Context-menu items add rows
 * through AddLogic, and Delete removes them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Super_Sequencer_Designer
{
    public class RaldarenLogicView : UserControl
    {
        /// <summary>
        /// Spacing between columns (horizontal) and rows (vertical). It is subtracted once from
        /// each computed extent, so the last column or row has no trailing gap.
        /// </summary>
        public const double LogicHorizontalInterval = 10;
        public const double LogicVerticalInterval = 10;

        /// <summary>
        /// Header texts for the context-menu items that create each kind of logic row.
        /// </summary>
        public const string RailInputText = "Rail Input";
        public const string PdioInputText = "PDIO/GPIO Input";
        public const string PdioOutputText = "PDIO/GPIO Output";
        public const string SignalInputText = "Signal Input";
        public const string SignalOutputText = "Signal Output";
        public const string VarInputText = "Var Input";
        public const string VarOutputText = "Var Output";
        public const string AndGateText = "AND Gate";
        public const string OrGateText = "OR Gate";

        const bool AllowMultipleSelection = false;

        /// <summary>
        /// Backing property for IsConnecting. It is true while exactly one input is selected and
        /// may be dragged onto an output. Each change raises IsConnectingChangedEvent through
        /// IsConnecting_Changed.
        /// </summary>
        public static readonly DependencyProperty IsConnectingProproty = DependencyProperty.Register(
            nameof(IsConnecting), typeof(bool), typeof(RaldarenLogicView),
            new PropertyMetadata(false, IsConnecting_Changed));

        public static readonly RoutedEvent IsConnectingChangedEvent = EventManager.RegisterRoutedEvent(
            "IsConnectingChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(RaldarenLogicView));

        /// <summary>
        /// One binding for ApplicationCommands.Delete, registered both on this view and on its
        /// context menu.
        /// </summary>
        CommandBinding m_deleteBinding;

        /// <summary>
        /// The control currently highlighted as a drop target (IsConnectingTo). It is remembered so
        /// the highlight can be cleared when the pointer leaves it or another control takes it
        /// over.
        /// </summary>
        RaldarenLogicControl m_connectingToLogic;

        /// <summary>
        /// Pointer position, relative to this view, of the last left-button press; null when no
        /// button is down. It is the fixed corner of the rubber-band rectangle.
        /// </summary>
        Point? m_startPosition;
        /// <summary>
        /// While true, row changes do not trigger UpdateLogic. This lets a batch of edits rebuild
        /// the view only once, in EndUpdateLogic.
        /// </summary>
        bool m_suspendUpdating;
        /// <summary>
        /// True once the pointer has moved with the left button held, so the move is treated as a
        /// rubber-band selection.
        /// </summary>
        bool m_isDragging;

        /// <summary>
        /// Converts the dependency-property change into the Direct routed event. This view handles
        /// that event itself to switch the cursor.
        /// </summary>
        static void IsConnecting_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RaldarenLogicView).RaiseEvent(new RoutedEventArgs(IsConnectingChangedEvent));
        }

        /// <summary>
        /// The canvas holds the selection border plus one RaldarenLogicControl per displayed row.
        /// UpdateLogic removes and re-adds only the logic controls.
        /// </summary>
        Canvas canvas = new Canvas();
        Border border = new Border();

        ContextMenu ctMenu = new ContextMenu();

        /// <summary>
        /// Submenu items whose Tag is object[] { isInput, logicType }. OnMenuItemClicked reads this
        /// pair and passes it to AddLogic.
        /// </summary>
        MenuItem menuItemAddInput = new MenuItem();
        MenuItem menuItemInputPdio = new MenuItem();
        MenuItem menuItemInputRail = new MenuItem();
        MenuItem menuItemInputAndLogic = new MenuItem();
        MenuItem menuItemInputOrLogic = new MenuItem();
        MenuItem menuItemInputSignal = new MenuItem();
        MenuItem menuItemInputVar = new MenuItem();

        MenuItem menuItemAddOutput = new MenuItem();
        MenuItem menuItemOutputSignal = new MenuItem();
        MenuItem menuItemOutputPdio = new MenuItem();
        MenuItem menuItemOutputAndLogic = new MenuItem();
        MenuItem menuItemOutputOrLogic = new MenuItem();
        MenuItem menuItemOutputVar = new MenuItem();

        MenuItem menuItemDelete = new MenuItem();

        public RaldarenLogicView()
        {
            m_deleteBinding = new CommandBinding(ApplicationCommands.Delete, DeleteExecuted, CanDeleteExecute);

            Focusable = true;
            IsTabStop = true;
            // A transparent background makes empty areas of the view hit-testable, so clicks and
            // drags there reach the mouse handlers.
            Background = Brushes.Transparent;

            // Content
            Content = canvas;

            // Bindings
            CommandBindings.Add(m_deleteBinding);

            // Border
            border.Visibility = Visibility.Collapsed;
            border.BorderBrush = Brushes.Blue;
            border.BorderThickness = new Thickness(1);
            border.Background = Brushes.LightBlue;
            border.Opacity = 0.5;
            // The maximum Z index keeps the rubber-band rectangle drawn above every logic control
            // on the canvas.
            border.SetValue(Panel.ZIndexProperty, int.MaxValue);
            canvas.Children.Add(border);

            // ContextMenu
            ContextMenu = ctMenu;

            // MenuItems
            menuItemAddInput.Header = "Add Input";

            menuItemInputPdio.Header = PdioInputText;
            // A true first element means the new row becomes an input (child) of the selected row.
            // A false first element means it becomes the output (parent) that the selected row
            // feeds.
            menuItemInputPdio.Tag = new object[] { true, Adm1266LogicType.PdioGpioInput };

            menuItemInputSignal.Header = SignalInputText;
            menuItemInputSignal.Tag = new object[] { true, Adm1266LogicType.SignalInput };

            menuItemInputRail.Header = RailInputText;
            menuItemInputRail.Tag = new object[] { true, Adm1266LogicType.RailInput };

            menuItemInputVar.Header = VarInputText;
            menuItemInputVar.Tag = new object[] { true, Adm1266LogicType.VarInput };

            menuItemInputAndLogic.Header = AndGateText;
            menuItemInputAndLogic.Tag = new object[] { true, Adm1266LogicType.AndGate };

            menuItemInputOrLogic.Header = OrGateText;
            menuItemInputOrLogic.Tag = new object[] { true, Adm1266LogicType.OrGate };

            menuItemAddOutput.Header = "Add Output";

            menuItemOutputPdio.Header = PdioOutputText;
            menuItemOutputPdio.Tag = new object[] { false, Adm1266LogicType.PdioGpioOutput };

            menuItemOutputSignal.Header = SignalOutputText;
            menuItemOutputSignal.Tag = new object[] { false, Adm1266LogicType.SignalOutput };

            menuItemOutputVar.Header = VarOutputText;
            menuItemOutputVar.Tag = new object[] { false, Adm1266LogicType.VarOutput };

            menuItemOutputAndLogic.Header = AndGateText;
            menuItemOutputAndLogic.Tag = new object[] { false, Adm1266LogicType.AndGate };

            menuItemOutputOrLogic.Header = OrGateText;
            menuItemOutputOrLogic.Tag = new object[] { false, Adm1266LogicType.OrGate };

            menuItemDelete.Header = "Delete";
            menuItemDelete.Command = ApplicationCommands.Delete;

            // ContextMenu
            ctMenu.Items.Add(menuItemAddInput);
            ctMenu.Items.Add(menuItemAddOutput);
            ctMenu.Items.Add(menuItemDelete);
            // The same delete binding is also added here, so the Delete item inside the context
            // menu's own popup finds a handler.
            ctMenu.CommandBindings.Add(m_deleteBinding);

            // MenuItem AddInput
            menuItemAddInput.Items.Add(menuItemInputAndLogic);
            menuItemAddInput.Items.Add(menuItemInputOrLogic);
            menuItemAddInput.Items.Add(menuItemInputRail);
            menuItemAddInput.Items.Add(menuItemInputSignal);
            menuItemAddInput.Items.Add(menuItemInputPdio);
            menuItemAddInput.Items.Add(menuItemInputVar);

            // MenuItem AddOutput
            menuItemAddOutput.Items.Add(menuItemOutputAndLogic);
            menuItemAddOutput.Items.Add(menuItemOutputOrLogic);
            menuItemAddOutput.Items.Add(menuItemOutputSignal);
            menuItemAddOutput.Items.Add(menuItemOutputPdio);
            menuItemAddOutput.Items.Add(menuItemOutputVar);

            // Handlers
            AddHandler(IsConnectingChangedEvent, new RoutedEventHandler(OnIsConnectingChanged));
            AddHandler(RaldarenLogicControl.IsConnectingToChangedEvent, new RoutedEventHandler(OnIsConnectingToChanged));
            AddHandler(RaldarenLogicControl.IsSelectedChangedEvent, new RoutedEventHandler(OnIsSelectedChanged));
            ctMenu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnMenuItemClicked));
            // While a project is open, every row change or deletion in Adm1266Logic rebuilds the
            // view. Opening subscribes and rebuilds at once; closing unsubscribes.
            ClassStatic.DbWrapper.projectOpened += delegate
            {
                ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Adm1266LogicRowChanged += LogicTable_LogicRowChanged;
                ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Adm1266LogicRowDeleted += LogicTable_LogicRowChanged;
                UpdateLogic();
            };
            ClassStatic.DbWrapper.projectClosing += delegate
            {
                ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Adm1266LogicRowChanged -= LogicTable_LogicRowChanged;
                ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Adm1266LogicRowDeleted -= LogicTable_LogicRowChanged;
            };
            // Builds the initial state. With no project loaded, this only clears the canvas.
            UpdateLogic();
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);

            // The canvas is given exactly its desired size at the origin. The logic controls are
            // then positioned directly by ArrangeLogicControl, not by the canvas's own Left/Top
            // layout.
            canvas.Arrange(new Rect(0, 0, canvas.DesiredSize.Width, canvas.DesiredSize.Height));

            if (ClassStatic.DbWrapper.DsPrj == null)
                return arrangeBounds;

            // Roots are placed in Order, and all of them share one breadth counter, so each root's
            // subtree is stacked below the previous one.
            var targetLogicRows = ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Where(l => l.Adm1266LogicRowParent == null).OrderBy(r => r.Order);

            int breadth = 0;

            foreach (var logicRow in targetLogicRows)
                ArrangeLogicControl(logicRow, ref breadth);

            // Redraws the connection lines, because OnRender reads the control positions that were
            // just set.
            InvalidateVisual();

            return arrangeBounds;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);

            if (ClassStatic.DbWrapper.DsPrj != null)
            {
                // Width & Height
                double width = 0;
                double height = 0;

                // Depth & Breadth
                int depth = 0;
                int breadth = 0;

                // Width comes from the deepest root subtree and height from the sum of all root
                // subtree breadths. The result does not depend on the order in which roots are
                // visited.
                var logicRows = ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Where(l => l.Adm1266LogicRowParent == null);

                foreach (var logicRow in logicRows)
                {
                    // Depth
                    int subDepth = logicRow.GetSubTreeDepth();
                    depth = subDepth > depth ? subDepth : depth;

                    // Breadth
                    int subBreadth = logicRow.GetSubTreeBreadth();
                    breadth += subBreadth;
                }

                // Each column is 102 units (50*2+2) and each leaf row is 62 units (30*2+2), minus
                // one trailing gap. For example, depth 2 and total breadth 3 give a width of
                // 204-10=194 and a height of 186-10=176. Empty data gives 0 by 0.
                double w = (50 * 2 + 2) * depth - (depth > 0 ? LogicHorizontalInterval : 0);
                width = w > width ? w : width;

                double h = (30 * 2 + 2) * breadth - (breadth > 0 ? LogicVerticalInterval : 0);
                height += h;

                size = new Size(width, height);
            }

            return size;
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // In read-only mode the menu is suppressed entirely.
            if ((bool)GetValue(ControlExtension.IsReadOnlyProperty))
            {
                e.Handled = true;
                return;
            }

            base.OnContextMenuOpening(e);

            // Clear Submenus
            menuItemInputSignal.Items.Clear();

            // Set IsEnabled
            bool accessibleToInput = true;
            bool accessibleToOutput = true;

            // Both add submenus need exactly one selected control, and gates allow both. A
            // non-gate input cannot take inputs. A non-gate output cannot feed anything, and it
            // accepts an input only while it has none. Any other non-gate row that already has a
            // parent cannot get a new output.
            if (SelectedLogicControls.Count != 1)
            {
                accessibleToInput = false;
                accessibleToOutput = false;
            }
            else if (!SelectedLogicControls.First().LogicRow.IsGate)
            {
                if (SelectedLogicControls.First().LogicRow.IsInput)
                {
                    accessibleToInput = false;
                }
                else if (SelectedLogicControls.First().LogicRow.IsOutput)
                {
                    if (SelectedLogicControls.First().LogicRow.GetAdm1266LogicRows().Length != 0)
                    {
                        accessibleToInput = false;
                    }
                    accessibleToOutput = false;
                }
                else if (SelectedLogicControls.First().LogicRow.Adm1266LogicRowParent != null)
                {
                    accessibleToOutput = false;
                }
            }

            menuItemAddInput.IsEnabled = accessibleToInput;
            menuItemAddOutput.IsEnabled = accessibleToOutput;
            // Delete works on any non-empty selection, including multiple controls.
            menuItemDelete.IsEnabled = SelectedLogicControls.Count > 0;

        }

        void CanDeleteExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Blocks Delete, from both the keyboard and the menu, while the view is read-only.
            e.CanExecute = !(bool)GetValue(ControlExtension.IsReadOnlyProperty);
        }

        void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Suspending updates keeps each row removal from rebuilding the view. EndUpdateLogic
            // then rebuilds once at the end.
            BeginUpdateLogic();

            // The selection is copied first. Each deletion raises a row event that deselects the
            // deleted control, and that removes it from SelectedLogicControls during the loop.
            foreach (var control in SelectedLogicControls.ToArray())
            {
                ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Rows.Remove(control.LogicRow);
            }
            EndUpdateLogic();
        }

        void OnMenuItemClicked(object sender, RoutedEventArgs e)
        {
            var menuItem = e.OriginalSource as MenuItem;
            var tag = menuItem.Tag as object[];

            // Only the leaf items carry a Tag. Clicks on "Add Input", "Add Output" or "Delete"
            // fall through here and do nothing.
            if (tag != null)
            {
                bool isInput = (bool)tag[0];
                var logicType = (Adm1266LogicType)tag[1];

                AddLogic(isInput, logicType);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Tab is marked handled so keyboard focus stays on this view.
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (ClassStatic.DbWrapper.DsPrj == null)
                return;

            Pen pen = new Pen(Brushes.Black, 1);
            // Walks the row forest breadth-first from the roots. For each parent it draws one wire
            // per ordered child.
            Queue<DataSetPrj.Adm1266LogicRow> logicRows = new Queue<DataSetPrj.Adm1266LogicRow>();
            logicRows.EnqueueRange(ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Where(l => l.Adm1266LogicRowParent == null));

            while (logicRows.Count > 0)
            {
                var logicRow = logicRows.Dequeue();
                var rows = logicRow.GetOrderedLogicRow();
                logicRows.EnqueueRange(rows);

                var output = GetLogicControl(logicRow);

                for (int i = 0; i < rows.Length; i++)
                {
                    RaldarenLogicControl input = GetLogicControl(rows[i]);

                    // The i-th ordered child connects to the parent's i-th input point. Only the X
                    // of that point is used, moved 3.5 units right.
                    Point start = output.TranslatePoint(output.InputPoints[i], this);
                    start.X += 3.5;

                    Point end = input.OutputPoint;
                    end = input.TranslatePoint(end, this);

                    // Each wire is a horizontal line at the child's output Y. It runs from 7 units
                    // left of the child's output point to the parent's input X.
                    drawingContext.DrawLine(pen, new Point(end.X - 7, end.Y), new Point(start.X, end.Y));
                }
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // Only the left button starts selection or dragging. The pointer must also lie within
            // this view's current bounds.
            if (e.ChangedButton != MouseButton.Left)
                return;

            Point p = e.GetPosition(canvas);

            Rect canvasRect = new Rect(0, 0, ActualWidth, ActualHeight);

            // Mouse is not in this canvas.
            if (!canvasRect.Contains(p))
                return;

            // Mouse is in the canvas.
            bool readOnly = (bool)GetValue(ControlExtension.IsReadOnlyProperty);

            DependencyObject ht = e.OriginalSource as DependencyObject;

            // Walks up the visual tree from the clicked element to the enclosing logic control, if
            // any. A click on empty canvas ends with null.
            for (; !(ht is RaldarenLogicControl) && ht != null; ht = VisualTreeHelper.GetParent(ht))
            {
            }

            RaldarenLogicControl control = ht as RaldarenLogicControl;
            bool hitTestSelectable = control != null && control.HitTestSelectable(e.GetPosition(control));

            // The selection is cleared when: the view is read-only, the click is not on a
            // selectable area, several controls are selected, or the single selected control is a
            // non-gate output. Otherwise a single selected input or gate stays selected, so a
            // press on another control can begin a connection drag.
            if (readOnly || !hitTestSelectable || (SelectedLogicControls.Count > 1)
                || (SelectedLogicControls.Count == 1 && SelectedLogicControls.First().LogicRow.IsOutput && !SelectedLogicControls.First().LogicRow.IsGate))
            {
                foreach (var c in SelectedLogicControls.ToArray())
                {
                    c.IsSelected = false;
                }
            }

            // The clicked control is selected only if nothing remained selected after the clearing
            // step above.
            if (hitTestSelectable)
            {
                if (SelectedLogicControls.Count == 0)
                {
                    control.IsSelected = true;
                }
            }

            // The drag origin is recorded even when the press did not hit a control, so a rubber
            // band can start on empty canvas.
            m_startPosition = e.GetPosition(this);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == ControlExtension.IsReadOnlyProperty)
            {
                // Entering read-only mode ends connecting. Leaving it restores connecting under
                // the same rule as OnIsSelectedChanged: exactly one selected input.
                if ((bool)e.NewValue)
                {
                    IsConnecting = false;
                }
                else if (SelectedLogicControls.Count == 1 && SelectedLogicControls.First().LogicRow.IsInput)
                {
                    IsConnecting = true;
                }
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            Point p = e.GetPosition(this);

            if (!(bool)GetValue(ControlExtension.IsReadOnlyProperty))
            {
                if (IsConnecting)
                {
                    // Check if the mouse cursor points the logic control which is able to connect.
                    // Or skip if the mouse cursor points the logic control which connected to to the dragging logic control.
                    RaldarenLogicControl control = GetHoverLogicControl();

                    // The hovered control is highlighted as a target only if it is not the source
                    // itself and the pointer is over its selectable area. Otherwise any earlier
                    // highlight is cleared.
                    if (control != null && SelectedLogicControls.First() != control
                            && control.HitTestSelectable(e.GetPosition(control)) && control.IsMouseOver)
                    {
                        control.IsConnectingTo = true;
                    }
                    else if (m_connectingToLogic != null)
                    {
                        m_connectingToLogic.IsConnectingTo = false;
                    }
                }
            }

            if (m_isDragging)
            {
                // Draw rectangle.
                Rect rect = new Rect(m_startPosition.Value, p);

                // Set border
                border.Visibility = Visibility.Visible;
                border.Arrange(rect);

                // Calc all nodes under the rectangle.
                foreach (var control in GetLogicControls())
                {
                    if (control != null)
                    {
                        Point _p = control.TransformToVisual(this).Transform(new Point());
                        Rect _rect = new Rect(_p, new Size(control.ActualWidth, control.ActualHeight));

                        bool _isSelected = rect.IntersectsWith(_rect);

                        if (control.IsSelected != _isSelected)
                        {
                            control.IsSelected = _isSelected;
                        }
                    }
                }
            }
            else if (e.MouseDevice.LeftButton == MouseButtonState.Pressed && m_startPosition.HasValue)
            {
                // A drag starts on the first move away from the press point. It is cancelled if
                // the pointer sits inside an adorner layer or a popup such as the open context
                // menu.
                if (p != m_startPosition)
                {
                    m_isDragging = true;

                    foreach (var v in (e.OriginalSource as DependencyObject).GetUpTree())
                    {
                        if (v is AdornerLayer || v.ToString().EndsWith("PopupRoot"))
                        {
                            m_isDragging = false;
                            break;
                        }
                    }

                   // Capturing the mouse on the canvas keeps move and up events arriving while the
                   // rubber band extends past the view.
                   if (m_isDragging)
                        canvas.CaptureMouse();
                }
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            // Every release ends the drag and clears the origin, whatever the mode.
            m_isDragging = false;
            canvas.ReleaseMouseCapture();

            m_startPosition = null;

            // Hide border.
            border.Visibility = Visibility.Collapsed;

            if (!IsConnecting)
                return;

            // Check if the mouse up points the logic control which is able to connect.
            RaldarenLogicControl control = GetHoverLogicControl();

            // A connection is made only when exactly one control is selected, the pointer is
            // released over a different control, that target is an output, and the source is an
            // input.
            if (control != null && SelectedLogicControls.First() != control && SelectedLogicControls.Count == 1)
            {
                DataSetPrj.Adm1266LogicRow source = SelectedLogicControls.First().LogicRow;

                if (control.LogicRow.IsOutput && source.IsInput)
                {
                    DataSetPrj.Adm1266LogicRow target = control.LogicRow;

                    // Checks whether there will be a loop if we connect the logics.
                    // Convert the ring to a linean if it has been a ring-shape.
                    DataSetPrj.Adm1266LogicRow r = target;

                    // Walks up from the target until it reaches a root or a row whose parent is
                    // the source. For example, with source S, S's child A and A's child T as
                    // target, the walk stops at A. A is then detached, so T leaves S's subtree and
                    // making S a child of T cannot form a cycle.
                    while (r.Adm1266LogicRowParent != null && r.Adm1266LogicRowParent != source && source != target)
                        r = r.Adm1266LogicRowParent;

                    if (r.Adm1266LogicRowParent == source)
                        r.Adm1266LogicRowParent = null;

                    // If the logic control has been already connected to others.
                    if (target.IsOutput && !target.IsGate)
                    {
                        foreach (DataSetPrj.Adm1266LogicRow row in target.GetAdm1266LogicRows())
                            row.Adm1266LogicRowParent = null;
                    }

                    // These parent changes raise row events. The resulting UpdateLogic clears the
                    // selection, which also ends connecting.
                    source.Adm1266LogicRowParent = target;
                }
            }
        }

        void OnIsConnectingToChanged(object sender, RoutedEventArgs e)
        {
            // The handler is removed while the previous highlight is cleared, because clearing it
            // raises this same event again. It is re-added afterwards.
            RemoveHandler(RaldarenLogicControl.IsConnectingToChangedEvent, new RoutedEventHandler(OnIsConnectingToChanged));

            var control = e.OriginalSource as RaldarenLogicControl;

            if (m_connectingToLogic != null)
            {
                m_connectingToLogic.IsConnectingTo = false;
            }
            // Only one control is remembered as the drop target, and only while its IsConnectingTo
            // is true.
            m_connectingToLogic = control.IsConnectingTo ? control : null;

            AddHandler(RaldarenLogicControl.IsConnectingToChangedEvent, new RoutedEventHandler(OnIsConnectingToChanged));
        }

        protected void OnIsSelectedChanged(object sender, RoutedEventArgs e)
        {
            // SelectedLogicControls is maintained purely from the controls' IsSelectedChanged
            // events. Setting IsSelected elsewhere is enough to update it.
            var control = e.OriginalSource as RaldarenLogicControl;

            if (control.IsSelected)
            {
                SelectedLogicControls.Add(control);
            }
            else
            {
                SelectedLogicControls.Remove(control);
            }

            // Connecting mode is active exactly when one control is selected and its row is an
            // input.
            IsConnecting = SelectedLogicControls.Count == 1 && SelectedLogicControls.First().LogicRow.IsInput;
        }

        void LogicTable_LogicRowChanged(object sender, DataSetPrj.Adm1266LogicRowChangeEvent e)
        {
            // While updates are suspended the old controls stay on the canvas. The Delete branch
            // below can then still find and deselect the control of a removed row.
            if (!m_suspendUpdating)
                UpdateLogic();

            if (e.Action == DataRowAction.Delete)
            {
                var deletedControl = GetLogicControl(e.Row);
                if (deletedControl != null)
                    deletedControl.IsSelected = false;
            }
        }

        IEnumerable<RaldarenLogicControl> GetLogicControls()
        {
            // Skips the selection border and yields only logic controls.
            foreach (var child in canvas.Children)
            {
                if (child is RaldarenLogicControl)
                    yield return child as RaldarenLogicControl;
            }
        }

        /// <summary>
        /// Callback for IsConnecting property changed.
        /// </summary>
        protected virtual void OnIsConnectingChanged(object sender, RoutedEventArgs e)
        {
            // Shows a crosshair while an input is selected and can be dragged onto an output.
            Cursor = IsConnecting ? Cursors.Cross : Cursors.Arrow;
        }

        public void AddLogic(bool? isInput, Adm1266LogicType logicType)
        {
            // Only RowChanged is detached while the new row is built, added and linked, so these
            // intermediate edits do not rebuild the view. A single UpdateLogic runs at the end
            // instead.
            ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Adm1266LogicRowChanged -= LogicTable_LogicRowChanged;
            var source = SelectedLogicControls.FirstOrDefault();
            var row = ClassStatic.DbWrapper.DsPrj.Adm1266Logic.NewAdm1266LogicRow();
            row.Type = (int)logicType;
            // Type-specific columns are initialized for the new row. Gates get no extra values.
            if (logicType == Adm1266LogicType.RailInput)
            {
                row.RailName = string.Empty;
                row.RailStatus = 2;
            }
            else if (logicType == Adm1266LogicType.PdioGpioInput)
            {
                row.PdioStatus = 1;
            }
            else if (logicType == Adm1266LogicType.SignalInput)
            {
                row.RailName = string.Empty;
                row.PdioStatus = 1;
            }
            else if (logicType == Adm1266LogicType.PdioGpioOutput)
            {
                row.PadUserName = string.Empty;
            }
            else if (logicType == Adm1266LogicType.SignalOutput)
            {
                row.RailName = string.Empty;

            }
            else if (logicType == Adm1266LogicType.VarInput)
            {
                row.PadUserName = string.Empty;

            }
            else if (logicType == Adm1266LogicType.VarOutput)
            {
                row.PadUserName = string.Empty;
            }

            if (isInput != null)
            {
                // With isInput true, the new row becomes a child (input) of the selected row. With
                // no selection, the row is never added.
                if (isInput.Value)
                {
                    if (source != null)
                    {
                        row.Adm1266LogicRowParent = source.LogicRow;
                        ClassStatic.DbWrapper.DsPrj.Adm1266Logic.AddAdm1266LogicRow(row);
                    }
                }
                else
                {
                    if (source != null)
                    {
                        // With isInput false, the new row takes the selected row's Order and
                        // becomes its parent. It takes the selected row's slot, but the selected
                        // row's own previous parent is not carried over to it.
                        ClassStatic.DbWrapper.DsPrj.Adm1266Logic.AddAdm1266LogicRow(row);
                        row.Order = source.LogicRow.Order;
                        source.LogicRow.Adm1266LogicRowParent = row;
                    }
                }
            }
            else
            {
                // A null isInput adds the row as a standalone root.
                ClassStatic.DbWrapper.DsPrj.Adm1266Logic.AddAdm1266LogicRow(row);
            }

            ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Adm1266LogicRowChanged += LogicTable_LogicRowChanged;

            if (!m_suspendUpdating)
                UpdateLogic();
        }

        /// <summary>
        /// Must be paired with EndUpdateLogic, or the view stops following row changes.
        /// </summary>
        public void BeginUpdateLogic()
        {
            m_suspendUpdating = true;
        }

        public void EndUpdateLogic()
        {
            m_suspendUpdating = false;
            // Performs the single rebuild that the suspended changes skipped.
            UpdateLogic();
        }

        /// <summary>
        /// Post-order placement: children are placed first, and every leaf takes the next 62-unit
        /// row slot and advances breadth. A parent is aligned with its first leaf. For example, a
        /// root with two leaf children starting at breadth 0 puts the leaves at tops 0 and 62, the
        /// root at top 0, and leaves breadth at 2.
        /// </summary>
        void ArrangeLogicControl(DataSetPrj.Adm1266LogicRow logicRow, ref int breadth)
        {
            var subTreeBreadth = breadth;
            var children = logicRow.GetOrderedLogicRow();

            foreach (var child in children)
            {
                ArrangeLogicControl(child, ref breadth);
            }

            // Top
            double top = 0;

            if (children.Length > 0)
            {
                top = 62 * (subTreeBreadth);
            }
            else
            {
                top = 62 * breadth;
                breadth++;
            }

            // Left
            int depth = logicRow.GetDepth();
            double left = (50 * 2 + 2) * depth - (depth > 0 ? LogicHorizontalInterval : 0);
            // Columns are counted from the right edge of the measured width, so deeper rows
            // (inputs) appear further left.
            left = DesiredSize.Width - left;

            // Arrange
            RaldarenLogicControl logicControl = GetLogicControl(logicRow);

            // Rows whose type created no control are skipped here.
            if (logicControl != null)
            {
                logicControl.Arrange(new Rect(left, top, logicControl.DesiredSize.Width, logicControl.DesiredSize.Height));
            }
        }

        RaldarenLogicControl GetHoverLogicControl()
        {
            // Get UIElement or hit test the mouse point.
            DependencyObject ht = InputHitTest(Mouse.GetPosition(this)) as DependencyObject;

            for (; !(ht is RaldarenLogicControl) && ht != null; ht = VisualTreeHelper.GetParent(ht))
            {
            }

            return ht as RaldarenLogicControl;
        }

        RaldarenLogicControl GetLogicControl(DataSetPrj.Adm1266LogicRow logicRow)
        {
            // Linear search by row reference. It returns null for rows that have no control, such
            // as rows of an unknown type.
            foreach (UIElement control in canvas.Children)
            {
                var logicControl = control as RaldarenLogicControl;

                if (logicControl != null && logicControl.LogicRow == logicRow)
                    return logicControl;
            }

            return null;
        }

        public ObservableCollection<RaldarenLogicControl> SelectedLogicControls
        {
            get { return m_selectedLogicControls; }
        }

        readonly ObservableCollection<RaldarenLogicControl> m_selectedLogicControls = new ObservableCollection<RaldarenLogicControl>();

        void UpdateLogic()
        {
            // Deselects every control before removing it, so SelectedLogicControls empties and
            // connecting mode ends through OnIsSelectedChanged.
            foreach (var control in SelectedLogicControls.ToArray())
            {
                control.IsSelected = false;
            }

            // The index advances only when nothing is removed, so every logic control is taken out
            // while the selection border stays.
            for (int i = 0; i < canvas.Children.Count;)
            {
                if (canvas.Children[i] is RaldarenLogicControl)
                    canvas.Children.RemoveAt(i);
                else
                    ++i;
            }

            if (ClassStatic.DbWrapper.DsPrj == null)
                return;

            var logicRows = ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Where(l => l.Adm1266LogicRowParent == null);
            Queue<DataSetPrj.Adm1266LogicRow> children = new Queue<DataSetPrj.Adm1266LogicRow>();

            children.EnqueueRange(logicRows);

            // Breadth-first from the roots, creating one control per row.
            while (children.Count > 0)
            {
                var logicRow = children.Dequeue();
                children.EnqueueRange(logicRow.GetOrderedLogicRow());
                RaldarenLogicControl control = null;

                switch (logicRow.LogicType)
                {
                    case Adm1266LogicType.AndGate:
                        control = new AndGate();
                        break;
                    case Adm1266LogicType.OrGate:
                        control = new OrGate();
                        break;
                    case Adm1266LogicType.PdioGpioOutput:
                        control = new PdioGpioOutputLogic();
                        break;
                    case Adm1266LogicType.PdioGpioInput:
                        control = new PdioGpioInputLogic();
                        break;
                    case Adm1266LogicType.RailInput:
                        control = new RailInputLogic();
                        break;
                    case Adm1266LogicType.SignalInput:
                        control = new SignalInputLogic();
                        break;
                    case Adm1266LogicType.SignalOutput:
                        control = new SignalOutputLogic();
                        break;
                    case Adm1266LogicType.VarInput:
                        control = new VarInputLogic();
                        break;
                    case Adm1266LogicType.VarOutput:
                        control = new VarOutputLogic();
                        break;
                    default:
                        // A row of an unrecognized type gets no control. Its children were already
                        // queued above, so they are still shown.
                        continue;
                }

                control.LogicRow = logicRow;
                canvas.Children.Add(control);
            }

            // Requests a new measure, arrange and render, so the fresh controls are sized, placed
            // and wired.
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Usually driven by selection and read-only changes. Setting it directly also switches the
        /// cursor through the changed event.
        /// </summary>
        public bool IsConnecting
        {
            get { return (bool)GetValue(IsConnectingProproty); }
            set { SetValue(IsConnectingProproty, value); }
        }

        /// <summary>
        /// CLR wrapper for the Direct routed event raised on every IsConnecting change.
        /// </summary>
        public event RoutedEventHandler IsConnectingChanged
        {
            add { AddHandler(IsConnectingChangedEvent, value); }
            remove { RemoveHandler(IsConnectingChangedEvent, value); }
        }
    }
}
