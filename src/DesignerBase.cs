/*
 * Draws one sequencer action row, with its nested sub-actions and rules, as wrapped pseudo-code
 * text in OnRender. In edit mode it also lays a shared combo box, a number box and add/delete
 * image buttons over the text on a canvas. A recursive iterator walks the row tree and yields
 * break points. RenderBlock runs it twice in lock-step, measuring each segment before drawing it,
 * so a segment that is too wide moves to an indented new line. Edit-mode drawing records every
 * block and editor field in a UiRect tree, which hit testing, editor and button placement and
 * automation peers read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ButtonBase = System.Windows.Controls.Primitives.ButtonBase;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Content is a canvas that holds the editing overlays, and OnRender draws the text beneath
    /// that transparent canvas. The layout state in uiInfoTreeNode and totalLines is rebuilt on
    /// every measure or render pass, so anything that reads it sees the result of the latest pass.
    /// </summary>
    public class DesignerBase : ContentControl, IDisposable
    {
        /// <summary>
        /// One recorded region of the drawn text. It is either a block (an action or a rule)
        /// running from StartLine/StartX to EndLine/EndX, or a single editor field on one line.
        /// Instances live in the uiInfoTreeNode tree that WriteUiRect builds.
        /// </summary>
        public class UiRect
        {
            // 包括数据行对应的editor对象，例如ComboBox、NumberBox等
            private object data;
            /// <summary>
            /// Holds an object[]. A block stores { row }, and an editor field stores { row,
            /// editorCreator, width }. The code that reads it tells the two apart by array length:
            /// one item means a block, more than one means an editor field.
            /// </summary>
            public object Data
            {
                get { return data; }
                set { data = value; }
            }

            private string name;
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            /// <summary>
            /// Right limit for hit testing the first line of a multi-line block. For a block this
            /// is the client width when the block started; for an editor field it is the field's
            /// own width.
            /// </summary>
            private double maxWidth;
            public double MaxWidth
            {
                get { return maxWidth; }
                set { maxWidth = value; }
            }

            /// <summary>
            /// Zero-based line index; multiplying it by LineHeight gives the y coordinate.
            /// </summary>
            private int startLine;
            public int StartLine
            {
                get { return startLine; }
                set { startLine = value; }
            }

            private int endLine;
            public int EndLine
            {
                get { return endLine; }
                set { endLine = value; }
            }

            /// <summary>
            /// X coordinate in control pixels where the region starts on StartLine. EndX is where
            /// the region stops on EndLine.
            /// </summary>
            private double startX;
            public double StartX
            {
                get { return startX; }
                set { startX = value; }
            }

            private double endX;
            public double EndX
            {
                get { return endX; }
                set { endX = value; }
            }
        }

        /// <summary>
        /// Mutable cursor that every level of the recursive RenderBlock iterator shares. X and Line
        /// move forward as text is emitted, and ClientWidth is narrowed in places to leave room for
        /// add buttons.
        /// </summary>
        public class DrawResult
        {
            public DrawResult(double clientWidth, int line, double x)
            {
                this.ClientWidth = clientWidth;
                this.Line = line;
                this.X = x;
            }

            public double ClientWidth { get; set; }
            public int Line { get; set; }
            public double X { get; set; }
        }

        /// <summary>
        /// When true, each direct child of a Group or rule action has its hex id drawn at x 0, and
        /// PaddingLeft widens to eight characters to make room.
        /// </summary>
        private static readonly bool DisplayActionId = false;
        /// <summary>
        /// Display text for rule SFD status values; the combined Ov|Uv flag value is a key of its
        /// own. The map is also a combo box ItemsSource through its Key and Value paths, so its
        /// entries are the choices offered.
        /// </summary>
        public static readonly Dictionary<Adm1266SfdRuleStatus, string> SfdStatuMaps = new Dictionary<Adm1266SfdRuleStatus, string>
        {
            { Adm1266SfdRuleStatus.Ov | Adm1266SfdRuleStatus.Uv, RuleTextSfdFault },
            { Adm1266SfdRuleStatus.Ov, RuleTextSfdOv },
            { Adm1266SfdRuleStatus.Uv, RuleTextSfdUv },
            { Adm1266SfdRuleStatus.Nv, RuleTextSfdOk },
        };

        /// <summary>
        /// Text for a digital pad level. Drawing looks values up here, and output and status combo
        /// boxes bind to it as their list of choices.
        /// </summary>
        public static readonly Dictionary<Adm1266DigitalPadStatus, string> OutputMaps = new Dictionary<Adm1266DigitalPadStatus, string>
        {
            { Adm1266DigitalPadStatus.High,DigitalStatusHigh},
            { Adm1266DigitalPadStatus.Low, DigitalStatusLow}
        };

        /// <summary>
        /// Operators offered for a SetVar action. The lookup during drawing uses the dictionary
        /// indexer, so the row's stored operator must be one of these keys.
        /// </summary>
        public static readonly Dictionary<Adm1266VarActionOperator, string> VarActionOperators = new Dictionary<Adm1266VarActionOperator, string>
        {
            { Adm1266VarActionOperator.Assign,"=" },
            { Adm1266VarActionOperator.Increase,"+=" },
            { Adm1266VarActionOperator.Decrease,"-=" }
        };

        /// <summary>
        /// Comparisons offered for a Var rule, used in the same way as VarActionOperators.
        /// </summary>
        public static readonly Dictionary<Adm1266VarRuleOperation, string> VarRuleOperations = new Dictionary<Adm1266VarRuleOperation, string>
        {
            { Adm1266VarRuleOperation.Equal,"==" },
            { Adm1266VarRuleOperation.Greater,">" },
            { Adm1266VarRuleOperation.Less,"<" }
        };

        /// <summary>
        /// Built in the constructor after ApplyAdm1266CodingStyle, so it reflects the applied font.
        /// Every FormattedText in DrawText uses this typeface.
        /// </summary>
        private readonly Typeface DefaultTypeFace;

        /// <summary>
        /// Width of one space in the control font. Every text width is computed as character count
        /// times this value, so the layout treats the font as fixed-width.
        /// </summary>
        public readonly double CharWidth;
        public readonly double CharHeight;

        /// <summary>
        /// With CharWidth 7 this is 14, and an indented sub-line starts at 14 + IndentWidth 28 =
        /// 42. LineHeight is DesignerMinHeight (27) while editing so editors fit, and CharHeight +
        /// 6 otherwise.
        /// </summary>
        public double PaddingLeft => DisplayActionId ? this.CharWidth * 8 : this.CharWidth * 2;
        /// <summary>
        /// 缩进宽度
        /// </summary>
        public double IndentWidth => this.CharWidth * 4;
        /// <summary>
        /// 每行高度
        /// </summary>
        public double LineHeight => this.IsEditing ? DesignerMinHeight : this.CharHeight + 6;

        /// <summary>
        /// Root of the UiRect tree from the last drawing pass. Each RenderBlock call sets it to
        /// null, and only drawing in edit mode fills it again. After a measure pass it therefore
        /// stays null until the next render.
        /// </summary>
        public TreeNode<UiRect> uiInfoTreeNode = null;
        /// <summary>
        /// Line count from the last RenderBlock pass. DrawText reads it while the current pass is
        /// still running, so a one-line result from the previous pass makes the text use
        /// DesignerMinHeight as its line height.
        /// </summary>
        private int totalLines = 0;

        /// <summary>
        /// 是否是编辑状态
        /// </summary>
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }
        /// <summary>
        /// Registered as an attached property owned by DesignerBase. The change callback turns
        /// every change of value into an IsEditingChanged routed event on the element.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.RegisterAttached(nameof(IsEditing), typeof(bool), typeof(DesignerBase), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, IsEditing_Changed));

        /// <summary>
        /// Raises the event only when the target is a UIElement; DesignerBase handles it in
        /// OnIsEditingChanged.
        /// </summary>
        private static void IsEditing_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UIElement)?.RaiseEvent(new RoutedEventArgs(IsEditingChangedEvent));
        }

        /// <summary>
        /// Direct routing means only handlers on the element whose IsEditing changed receive the
        /// event.
        /// </summary>
        public static readonly RoutedEvent IsEditingChangedEvent = EventManager.RegisterRoutedEvent("IsEditingChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DesignerBase));

        /// <summary>
        /// Names that mark add buttons. OnMenuItemClick reads the If name to choose the branch a
        /// new sub-action joins, and FillAddButtonControl matches these names when it clears old
        /// buttons.
        /// </summary>
        private const string ButtonNameAddRule = "BtnAddRule";
        private const string ButtonNameAddIfSubAction = "BtnAddIfSubAction";
        private const string ButtonNameAddElseSubAction = "BtnAddElseSubAction";

        /// <summary>
        /// Extra height that MeasureOverride adds below a block spanning more than one line.
        /// </summary>
        public const double DesignerLineSpace = 5;
        public const double DesignerMinHeight = 27;
        /// <summary>
        /// Size of an add button. RenderBlock reserves this much horizontal space wherever
        /// FillAddButtonControl later places one.
        /// </summary>
        public const double ButtonSizeAdd = 25;
        /// <summary>
        /// Size of a delete button. When editing, RenderBlock adds this width after each deletable
        /// block, so UpdateEditingControl can place the button at EndX minus this size.
        /// </summary>
        public const double ButtonSizeDelete = 12;
        public const double EditorHeight = 19;
        public const double ComboBoxWidthDigitalStatus = 40;
        public const double ComboBoxWidthGoto = 100;
        public const double ComboBoxWidthPdioName = 100;
        public const double ComboBoxWidthRailName = 100;
        public const double ComboBoxWidthSfdStatus = 52;
        public const double ComboBoxWidthTimerName = 70;
        public const double ComboBoxWidthVarName = 65;
        public const double ComboBoxWidthVarOperator = 40;
        public const double NumberBoxWidthTimeout = 50;
        public const double NumberBoxWidthVarOperand = 50;
        public const string ActionTextAssign = "=";
        public const string ActionTextDecrease = "-=";
        public const string ActionTextDisable = "DISABLE ";
        public const string ActionTextEnable = "ENABLE ";
        public const string ActionTextBlackBox = "BlackBox";
        public const string ActionTextGoto = "GOTO ";
        public const string ActionTextIf = "IF ";
        public const string ActionTextIncrease = "+=";
        public const string ActionTextElse = "ELSE";
        public const string ActionTextSet = "SET ";
        public const string ActionTextStart = "START ";
        public const string ActionTextStop = "STOP ";
        public const string ActionTextSeperator = ", ";
        public const string DigitalStatusHigh = "HIGH";
        public const string DigitalStatusLow = "LOW";
        public const string RuleBriefLeft = "(";
        public const string RuleBriefRight = ")";
        public const string RuleTextEquals = "==";
        public const string RuleTextFor = "FOR ";
        public const string RuleTextGreater = ">";
        public const string RuleTextLess = "<";
        public const string RuleTextSfdFault = "FAULT";
        public const string RuleTextSfdOk = "OK";
        public const string RuleTextSfdOv = "OV";
        public const string RuleTextSfdUv = "UV";
        public const string RuleTextTimeout = " > ";
        public const string RuleSeperatorAnd = " AND ";
        public const string RuleSeperatorOr = " OR ";
        public const string TimerTextMs = " ms";

        /// <summary>
        /// Assigned in the static constructor. Buttons are later recognised by comparing their
        /// NormalImage with these exact instances, so every add or delete button has to be created
        /// with them.
        /// </summary>
        private static readonly ImageSource NormalAddImageSource = null;
        private static readonly ImageSource HoverAddImageSource = null;

        private static readonly ImageSource NormalDeleteImageSource = null;
        private static readonly ImageSource HoverDeleteImageSource = null;
        /// <summary>
        /// The one combo box shared by all combo editor fields. Each editor creator lambda resets
        /// its item source, display and value paths and binding before it is shown.
        /// </summary>
        private FlatComboBox cbEditing = new FlatComboBox();
        /// <summary>
        /// The one number box shared by all timeout and operand fields. Each creator resets its
        /// integer mode, range and binding.
        /// </summary>
        private NumberTextBox numberBox = new NumberTextBox();

        /// <summary>
        /// Dashed outline shown while the mouse is over a delete button; it traces the block that
        /// button would delete.
        /// </summary>
        private Path path = new Path();

        /// <summary>
        /// Overlay canvas set as Content. It holds the outline path, the two shared editors and the
        /// add/delete buttons created while editing.
        /// </summary>
        private Canvas editingCanvas = new Canvas();

        public DesignerBase()
        {
            this.ApplyAdm1266CodingStyle();
            // The typeface is built from the control's font properties as they stand after the
            // style is applied.
            this.DefaultTypeFace = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
            FormattedText fmText = new FormattedText(" ", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize, Brushes.Black);
            // A single space is measured. Its WidthIncludingTrailingWhitespace gives CharWidth,
            // because plain Width leaves trailing spaces out.
            this.CharWidth = fmText.WidthIncludingTrailingWhitespace;
            this.CharHeight = fmText.Height;

            RenderOptions.SetEdgeMode(path, EdgeMode.Aliased);
            this.MinHeight = DesignerMinHeight;

            numberBox.SetViewMode(ControlViewMode.Edit);

            path.SnapsToDevicePixels = false;
            path.Stroke = Brushes.OrangeRed;
            // A dash array of { 6 } gives equal dashes and gaps, six stroke-thickness units each,
            // on the 1-pixel OrangeRed stroke.
            path.StrokeDashArray = new DoubleCollection(new List<double>() { 6 });
            path.StrokeThickness = 1;

            editingCanvas.Background = Brushes.Transparent;
            editingCanvas.Children.Add(path);
            editingCanvas.Children.Add(cbEditing);
            editingCanvas.Children.Add(numberBox);

            // UpdateView runs after Content is set, so the default IsEditing value of false hides
            // the overlay at once.
            this.Content = editingCanvas;
            this.UpdateView();
            // One handler on ButtonBase.ClickEvent catches clicks from every button inside the
            // canvas, including image buttons added later, so no button needs its own handler.
            this.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
            this.AddHandler(IsEditingChangedEvent, new RoutedEventHandler(OnIsEditingChanged));

            // Any change to sequence data re-measures and redraws the control. The handler holds
            // the control weakly, so the static event does not keep it alive.
            var weakThis = new WeakReference<DesignerBase>(this);
            ClassStatic.DbWrapper.SequenceRelatedRowChanged += e =>
            {
                DesignerBase designer;
                if (weakThis.TryGetTarget(out designer))
                {
                    designer.InvalidateMeasure();
                    designer.InvalidateVisual();
                }
            };
        }

        /// <summary>
        /// Loads the four button images once for all instances. OnButtonClick, FillAddButtonControl
        /// and CleanEditingControl compare buttons against these object identities.
        /// </summary>
        static DesignerBase()
        {
            NormalAddImageSource = Properties.Resources.Add_Circle.ToImageSource();
            HoverAddImageSource = Properties.Resources.Add_mo.ToImageSource();

            NormalDeleteImageSource = Properties.Resources.delete_row.ToImageSource();
            HoverDeleteImageSource = Properties.Resources.delete_row_hl.ToImageSource();
        }

        /// <summary>
        /// Finalizer path: Dispose(false) only sets the disposed flag and skips OnDestory.
        /// </summary>
        ~DesignerBase()
        {
            this.Dispose(false);
        }

        #region override Control
        /// <summary>
        /// Height comes from a measure-only RenderBlock at the available width: totalLines ×
        /// LineHeight, plus DesignerLineSpace when there is more than one line. For example, three
        /// lines while editing give 3 × 27 + 5 = 86. Width stays as the base ContentControl
        /// measured it.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size sz = base.MeasureOverride(constraint);

            if (NeedRender)
            {
                sz.Height = RenderBlock(null, constraint.Width);
                if (totalLines > 1)
                {
                    sz.Height += DesignerLineSpace;
                }
            }
            return sz;
        }

        /// <summary>
        /// True only when DataContext is an ObservableDataRow wrapping an Adm1266ActionRow whose UI
        /// type is not Group. A Group row is neither measured nor drawn here.
        /// </summary>
        private bool NeedRender
        {
            get
            {
                ObservableDataRow dataRow0 = this.DataContext as ObservableDataRow;
                if (dataRow0 != null)
                {
                    DataSetPrj.Adm1266ActionRow dataRow = dataRow0.DataRow as DataSetPrj.Adm1266ActionRow;
                    if (dataRow != null)
                    {
                        // 对于Group，不直接显示
                        if (dataRow.ActionUIType != Adm1266ActionUIType.Group)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Draws at the arranged width, which also rebuilds the UiRect tree in edit mode. The add
        /// buttons are then placed from that fresh tree, so they follow every render.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (NeedRender)
            {
                double clientWidth = this.RenderSize.Width;
                RenderBlock(drawingContext, clientWidth);

                if (this.IsEditing)
                {
                    FillAddButtonControl();
                }
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new DesignerAutomationPeer(this);
        }

        // DesignerBase根节点
        protected class DesignerAutomationPeer : FrameworkElementAutomationPeer
        {
            public DesignerAutomationPeer(DesignerBase designer) : base(designer)
            {

            }

            /// <summary>
            /// Returns GroupSubAction_ followed by the action row id when DataContext is a row
            /// wrapper; the wrapped row is cast directly to an action row.
            /// </summary>
            protected override string GetAutomationIdCore()
            {
                DesignerBase designer = (DesignerBase)Owner;
                ObservableDataRow dataRow0 = designer.DataContext as ObservableDataRow;
                if (dataRow0 != null)
                {
                    DataSetPrj.Adm1266ActionRow dataRow = (DataSetPrj.Adm1266ActionRow)dataRow0.DataRow;
                    return $"GroupSubAction_{dataRow.Id}";
                }
                return base.GetAutomationIdCore();
            }

            protected override string GetClassNameCore()
            {
                return "Designer";
            }

            /// <summary>
            /// Exposes the canvas children (editors and buttons) first, then one DrawItem peer for
            /// each child of the UiRect root; the root block itself gets no peer. If an exception
            /// occurs, the walk stops and the peers gathered so far are returned.
            /// </summary>
            protected override List<AutomationPeer> GetChildrenCore()
            {
                var rect = new List<AutomationPeer>();

                try
                {
                    DesignerBase designer = (DesignerBase)Owner;
                    foreach (var child in designer.editingCanvas.Children)
                    {
                        var automationPeer = UIElementExtension.CreateAutomationPeer((UIElement)child);
                        if (automationPeer != null)
                        {
                            rect.Add(automationPeer);
                        }
                    }

                    // The tree is null until an edit-mode render has run, so at other times only
                    // the canvas children are reported.
                    if (designer.uiInfoTreeNode != null)
                    {
                        DrawItemAutomationPeer drawItem = new DrawItemAutomationPeer(designer, designer.uiInfoTreeNode);
                        var childrenNode = drawItem.GetChildren();
                        rect.AddRange(childrenNode);
                    }

                }
                catch
                {
                }

                return rect;
            }
        }

        // 根节点的所有子节点
        protected class DrawItemAutomationPeer : AutomationPeer
        {
            /// <summary>
            /// Identity, name and screen rectangle are all computed once, in the constructor, from
            /// the node's UiRect as it is at that moment.
            /// </summary>
            private DesignerBase designer;
            private TreeNode<UiRect> uiNode;
            private string automationId;
            private string name;
            private Rect rect;

            /// <summary>
            /// Builds the peer for one UiRect node. Nothing is set when the node's Data is not a
            /// non-empty object[].
            /// </summary>
            public DrawItemAutomationPeer(DesignerBase designer, TreeNode<UiRect> uiNode)
            {
                this.designer = designer;
                this.uiNode = uiNode;

                var _object = this.uiNode.Value.Data as object[];
                if (_object != null && _object.Length > 0)
                {
                    DataRow data = _object[0] as DataRow;
                    // An editor field shares its row with its parent block node, so its id becomes
                    // its index among the parent's children, such as "0" or "1".
                    if (this.uiNode.Parent != null)
                    {
                        var parent = this.uiNode.Parent.Value.Data as object[];
                        if (parent != null && parent[0] == data)
                        {
                            automationId = this.uiNode.Parent.Children.IndexOf(this.uiNode).ToString();
                        }
                    }
                    // Block nodes, and fields whose parent holds a different row, get Action_{Id}
                    // or Rule_{Id}. Rows of any other type leave the id null.
                    if (automationId == null)
                    {
                        DataSetPrj.Adm1266ActionRow action = data as DataSetPrj.Adm1266ActionRow;
                        DataSetPrj.Adm1266RuleRow rule = data as DataSetPrj.Adm1266RuleRow;
                        if (action != null)
                            automationId = $"Action_{action.Id}";
                        else if (rule != null)
                            automationId = $"Rule_{rule.Id}";
                    }

                    name = uiNode.Value.Name;

                    var x = this.uiNode.Value.StartX;
                    var y = this.uiNode.Value.StartLine * this.designer.LineHeight + (this.designer.LineHeight - EditorHeight) / 2;
                    var point = this.designer.PointToScreen(new Point(x, y));

                    var width = 0.0;
                    var height = EditorHeight;
                    // Editor fields, whose Data has three items, take their width from Data[2] and
                    // their height from EditorHeight.
                    if (_object.Length > 1)
                    {
                        width = (double)_object[2];
                    }
                    else
                    {
                        if (this.uiNode.Value.StartLine != this.uiNode.Value.EndLine)
                        {
                            width = this.designer.RenderSize.Width;
                        }
                        else
                        {
                            width = this.uiNode.Value.EndX - this.uiNode.Value.StartX;
                        }
                        height = (this.uiNode.Value.EndLine - this.uiNode.Value.StartLine + 1) * designer.LineHeight;
                    }
                    rect = new Rect(point.X, point.Y, width, height);
                }
            }

            protected override string GetAcceleratorKeyCore()
            {
                return null;
            }

            protected override string GetAccessKeyCore()
            {
                return null;
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                return AutomationControlType.Custom;
            }

            protected override string GetAutomationIdCore()
            {
                return this.automationId;
            }

            protected override Rect GetBoundingRectangleCore()
            {
                return rect;
            }

            /// <summary>
            /// Child peers are created anew on every call from the node's current children.
            /// </summary>
            protected override List<AutomationPeer> GetChildrenCore()
            {
                var childrenPeer = new List<AutomationPeer>();
                foreach (var child in uiNode.Children)
                {
                    DrawItemAutomationPeer drawItem = new DrawItemAutomationPeer(designer, child);
                    childrenPeer.Add(drawItem);
                }
                return childrenPeer;
            }

            protected override string GetClassNameCore()
            {
                return "DrawItem";
            }

            /// <summary>
            /// The clickable point is the centre of the bounding rectangle.
            /// </summary>
            protected override Point GetClickablePointCore()
            {
                var boundingRectangle = this.GetBoundingRectangleCore();
                return new Point(boundingRectangle.Right - boundingRectangle.Width / 2, boundingRectangle.Bottom - boundingRectangle.Height / 2);
            }

            /// <summary>
            /// Help text repeats the node's Name. For editor fields that is the displayed text; for
            /// blocks it is null.
            /// </summary>
            protected override string GetHelpTextCore()
            {
                return this.GetNameCore();
            }

            protected override string GetItemStatusCore()
            {
                return null;
            }

            protected override string GetItemTypeCore()
            {
                return null;
            }

            protected override AutomationPeer GetLabeledByCore()
            {
                return null;
            }

            protected override string GetNameCore()
            {
                return this.name;
            }

            protected override AutomationOrientation GetOrientationCore()
            {
                return AutomationOrientation.None;
            }

            public override object GetPattern(PatternInterface patternInterface)
            {
                return null;
            }

            protected override bool HasKeyboardFocusCore()
            {
                return false;
            }

            protected override bool IsContentElementCore()
            {
                return false;
            }

            protected override bool IsControlElementCore()
            {
                return true;
            }

            protected override bool IsEnabledCore()
            {
                return true;
            }

            protected override bool IsKeyboardFocusableCore()
            {
                return false;
            }

            protected override bool IsOffscreenCore()
            {
                return false;
            }

            protected override bool IsPasswordCore()
            {
                return false;
            }

            protected override bool IsRequiredForFormCore()
            {
                return false;
            }

            protected override void SetFocusCore()
            {
            }
        }
        #endregion

        /// <summary>
        /// Disposes the control when it leaves a visual parent and the new parent chain contains no
        /// DesignerBase. Moving between positions inside another designer keeps it alive.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            var designerParent1 = GetParentDesigner(oldParent as DependencyObject);
            var designerParent2 = GetParentDesigner(this.VisualParent as DependencyObject);

            if (oldParent != null && designerParent2 == null)
            {
                Dispose();
            }
        }

        /// <summary>
        /// Walks the sequence that GetUpTree returns for parent and returns the first DesignerBase
        /// found, or null if there is none.
        /// </summary>
        protected static DesignerBase GetParentDesigner(DependencyObject parent)
        {
            DesignerBase parentDesigner = null;
            foreach (var o in parent.GetUpTree())
            {
                if (o is DesignerBase)
                {
                    parentDesigner = (DesignerBase)o;
                    break;
                }
            }
            return parentDesigner;
        }

        /// <summary>
        /// Draws or only measures one piece of text at (line, x) and returns how far X advances. In
        /// edit mode with an editorCreator, it paints an editor-style box of editorWidth and
        /// records an editor UiRect; otherwise it draws plain text. A null drawingContext draws and
        /// records nothing but returns the same width.
        /// </summary>
        private double DrawText(DrawingContext drawingContext, Brush color, string text, int line, double x, double editorWidth = 0, DataRow dataRow = null, Func<Control> editorCreator = null)
        {
            // Outside editor fields an empty value is shown as a red "[]". Editor fields keep the
            // empty text and mark it with a red border instead.
            if (!this.IsEditing || editorCreator == null)
            {
                if (string.IsNullOrEmpty(text))
                {
                    text = "[]";
                    color = Brushes.Red;
                }
            }

            // Advance is character count × CharWidth; for example, "GOTO " with CharWidth 7 gives
            // 35.
            double textWidth = text.Length * CharWidth;
            FormattedText fmText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, this.DefaultTypeFace, this.FontSize, color);
            var lineHeight = this.LineHeight;
            // When the previous pass produced a single line, the text uses DesignerMinHeight, the
            // control's minimum height, as its line height.
            if (totalLines == 1)
            {
                lineHeight = DesignerMinHeight;
            }
            var top = line * lineHeight;
            double y = top + ((lineHeight - CharHeight) / 2);

            // Editor fields advance by their fixed editorWidth rather than by text length, so the
            // layout is the same whatever value is shown.
            if (this.IsEditing && editorCreator != null)
            {
                textWidth = editorWidth;
                if (drawingContext != null)
                {
                    // The box is EditorHeight tall and centred in the line, the same spot where
                    // UpdateEditingControl later places the real editor.
                    var top1 = top + ((lineHeight - EditorHeight) / 2);
                    Rect rect = new Rect(x, top1, textWidth, EditorHeight);
                    drawingContext.DrawRectangle(Brushes.White, new Pen(new SolidColorBrush(Color.FromRgb(221, 221, 221)), 1), rect);
                    if (string.IsNullOrEmpty(text))
                    {
                        drawingContext.DrawRoundedRectangle(null, new Pen(Brushes.Red, 0.5), rect, 1, 1);
                    }
                    // Text is clipped 3 pixels short of the box's right edge and drawn 5 pixels in
                    // from its left, so a long value cannot cross the border.
                    var rect1 = rect;
                    rect1.Width -= 3;
                    drawingContext.PushClip(new RectangleGeometry(rect1));
                    drawingContext.DrawText(fmText, new Point(x + 5, y));
                    drawingContext.Pop();

                    UiRect ui = new UiRect();
                    // Data holds the row, the creator delegate and the width. UpdateEditingControl
                    // calls the delegate to configure the shared editor and positions it over this
                    // box.
                    ui.Data = new object[] { dataRow, editorCreator, textWidth };
                    ui.Name = text;
                    ui.StartLine = line;
                    ui.EndLine = line;
                    ui.StartX = x;
                    ui.EndX = x + textWidth;
                    ui.MaxWidth = textWidth;

                    WriteUiRect(ui);
                }
            }
            else
            {
                if (drawingContext != null)
                    drawingContext.DrawText(fmText, new Point(x, y));
            }

            return textWidth;
        }

        /// <summary>
        /// Runs the row iterator twice in lock-step. A measuring enumerator with its own cursor
        /// advances to the next break point (a yielded true) to learn the segment's width. The
        /// drawing enumerator then advances the same number of steps. If that segment starts
        /// mid-line and would pass the client width, the drawing cursor first moves to a new line
        /// at PaddingLeft + IndentWidth. Returns totalLines × LineHeight, or 0 when DataContext is
        /// not a row wrapper.
        /// </summary>
        private double RenderBlock(DrawingContext drawingContext, double clientWidth)
        {
            // Cleared so the tree reflects only this pass; only drawing in edit mode fills it
            // again.
            this.uiInfoTreeNode = null;
            double totalHeight = 0;
            ObservableDataRow dataRow0 = this.DataContext as ObservableDataRow;
            if (dataRow0 != null)
            {
                DataSetPrj.Adm1266ActionRow dataRow = (DataSetPrj.Adm1266ActionRow)dataRow0.DataRow;


                DrawResult drawResult = new DrawResult(clientWidth, 0, 0);
                // Drawing starts at the left padding. The measuring cursor starts at 0 because it
                // only needs widths relative to the segment start.
                drawResult.X = PaddingLeft;
                {

                    var itor = RenderBlock(drawingContext, dataRow, drawResult).GetEnumerator();


                    DrawResult drawResult1 = new DrawResult(clientWidth, 0, 0);
                    // Measuring pass over the same row and width but with no drawing context, so
                    // it draws nothing and writes no UiRect.
                    var itor1 = RenderBlock(null, dataRow, drawResult1).GetEnumerator();
                    // True while the drawing cursor is at the start of a line, where wrapping
                    // would gain nothing. It is cleared after the first segment and set again
                    // after each wrap.
                    bool leftStraight = true;
                    while (true)
                    {
                        // Resetting Line and X to 0 makes drawResult1.X equal to the width of the
                        // next segment, as long as that segment stays on one line.
                        drawResult1.Line = 0;
                        drawResult1.X = 0;
                        int i = 0;
                        // Counts steps up to and including the next true; each false inside a
                        // segment is simply counted. For example, yields of false, false, true
                        // give i = 3.
                        while (itor1.MoveNext())
                        {
                            i++;
                            if (itor1.Current)
                                break;
                        }

                        // Zero steps means the measuring iterator has finished. One more MoveNext
                        // on the drawing enumerator runs its code after the last yield, such as
                        // setting the closing block's EndLine and EndX. Without it, the last
                        // UiRect would keep default end values.
                        if (i == 0)
                        {
                            itor.MoveNext();
                            break;
                        }

                        // Only a segment that stayed on one line can trigger a wrap. Example:
                        // ClientWidth 400, cursor at 360 and a segment 50 wide give 410 > 400, so
                        // the segment starts on the next line at PaddingLeft + IndentWidth.
                        if (drawResult1.Line == 0)
                        {
                            if (!leftStraight && drawResult.X + drawResult1.X > drawResult.ClientWidth)
                            {
                                drawResult.Line++;
                                drawResult.X = PaddingLeft + this.IndentWidth;
                                leftStraight = true;
                            }
                        }
                        // Advancing exactly i steps keeps both enumerators aligned. They must
                        // produce the same sequence of yields for the measured widths to match the
                        // drawn text.
                        for (int j = 0; j < i; j++)
                        {
                            itor.MoveNext();
                        }
                        leftStraight = false;
                    }

                    // Line is zero-based, so the line count is the last line index plus one.
                    this.totalLines = drawResult.Line + 1;
                    totalHeight = this.totalLines * this.LineHeight;
                }
            }
            return totalHeight;
        }

        /// <summary>
        /// Recursive iterator that emits one action or rule row, and all of its children, into
        /// drawResult. Each yield marks progress for the lock-step driver: false means the segment
        /// continues, true means a wrap may follow. Child rows are rendered by nesting this
        /// iterator and passing on every value it yields, so the caller sees one flat sequence.
        /// </summary>
        private IEnumerable<bool> RenderBlock(DrawingContext drawingContext, DataRow dataRow, DrawResult drawResult)
        {
            UiRect ui = null;

            // Blocks are recorded only when drawing in edit mode. The UiRect is written before any
            // child, so WriteUiRect can find this node as the children's parent.
            if (this.IsEditing && drawingContext != null)
            {
                ui = new UiRect();
                ui.Data = new object[] { dataRow };
                ui.StartLine = drawResult.Line;
                ui.StartX = drawResult.X;
                ui.MaxWidth = drawResult.ClientWidth;
                this.WriteUiRect(ui);
            }

            DataSetPrj.Adm1266ActionRow actionRow = dataRow as DataSetPrj.Adm1266ActionRow;
            DataSetPrj.Adm1266RuleRow ruleRow = dataRow as DataSetPrj.Adm1266RuleRow;

            // Width reserved at the end of deletable blocks while editing. UpdateEditingControl
            // puts the delete button at EndX − ButtonSizeDelete.
            var buttonWidth = 0.0;
            if (this.IsEditing)
            {
                buttonWidth = ButtonSizeDelete;
            }
            else
            {
                buttonWidth = 0;
            }

            #region 显示Action
            if (actionRow != null)
            {
                Adm1266ActionUIType actionUiType = actionRow.ActionUIType;
                // Direct children of a Group or a rule action get their id drawn at x 0 when
                // DisplayActionId is on.
                if (DesignerBase.DisplayActionId && (actionRow.Adm1266ActionRowParent.ActionUIType == Adm1266ActionUIType.Group || actionRow.Adm1266ActionRowParent.IsRuleAction))
                {
                    string actionId = null;
                    // Uses four hex digits when every id in the table fits in 16 bits and eight
                    // otherwise; for example, id 0x1A becomes "001A".
                    if (actionRow.Table is DataSetPrj.Adm1266ActionDataTable && ((DataSetPrj.Adm1266ActionDataTable)actionRow.Table).Max(a => a.Id) <= 0xFFFF)
                    {
                        actionId = actionRow.Id.ToString("X4");
                    }
                    else
                    {
                        actionId = actionRow.Id.ToString("X8");
                    }
                    DrawText(drawingContext, Brushes.Black, actionId, drawResult.Line, 0);
                }

                // IF actions put the condition on the first line and each IF sub-action on its own
                // indented line. For IfElse, an ELSE line at the left padding follows, then the
                // else sub-actions.
                if (actionRow.IsRuleAction)
                {
                    drawResult.X += DrawText(drawingContext, Brushes.Blue, DesignerBase.ActionTextIf, drawResult.Line, drawResult.X);

                    // The condition rule is rendered right after "IF " on the same line.
                    yield return false;

                    {
                        DataSetPrj.Adm1266RuleRow rule = actionRow.GetRuleRow();

                        var itor1 = RenderBlock(drawingContext, rule, drawResult).GetEnumerator();
                        while (itor1.MoveNext())
                        {
                            yield return itor1.Current;
                        }
                    }

                    // Sub-actions are split into the IF branch (ValidIsBelongToIf) and, for IfElse
                    // only, the rest as the ELSE branch.
                    var subActions = actionRow.GetOrderedActionRows();

                    var groups = new List<IEnumerable<DataSetPrj.Adm1266ActionRow>>();
                    groups.Add(subActions.Where(a => a.ValidIsBelongToIf));
                    if (actionUiType == Adm1266ActionUIType.IfElse)
                        groups.Add(subActions.Where(a => !a.ValidIsBelongToIf));
                    for (int k = 0; k < groups.Count; k++)
                    {
                        foreach (DataSetPrj.Adm1266ActionRow o in groups[k])
                        {
                            drawResult.Line++;
                            drawResult.X = PaddingLeft + IndentWidth;
                            var itor1 = RenderBlock(drawingContext, o, drawResult).GetEnumerator();
                            while (itor1.MoveNext())
                            {
                                yield return itor1.Current;
                            }
                        }

                        // An empty branch still takes one line, holding a red "[]" placeholder.
                        // This matches the one line FillAddButtonControl counts for an empty ELSE
                        // branch.
                        if (groups[k].Count() == 0)
                        {
                            drawResult.Line++;
                            drawResult.X = PaddingLeft + IndentWidth;
                            this.DrawText(drawingContext, Brushes.Red, string.Empty, drawResult.Line, drawResult.X);
                            yield return true;
                        }

                        // The ELSE keyword gets its own line at PaddingLeft after the IF branch.
                        if (k == 0 && actionUiType == Adm1266ActionUIType.IfElse)
                        {
                            drawResult.Line++;
                            drawResult.X = PaddingLeft;
                            this.DrawText(drawingContext, Brushes.Blue, ActionTextElse, drawResult.Line, drawResult.X);
                            yield return true;
                        }
                    }
                }
                else if (actionUiType == Adm1266ActionUIType.DisableMultipleRail
                    || actionUiType == Adm1266ActionUIType.EnableMultipleRail
                    || actionUiType == Adm1266ActionUIType.SetMultiplePdioGpio
                    || actionUiType == Adm1266ActionUIType.SetMultipleSignal)
                {
                    // Multi-target actions reserve ButtonSizeAdd at the right for their add button
                    // while their targets render; the width is restored afterwards.
                    drawResult.ClientWidth -= ButtonSizeAdd;
                    var action = string.Empty;
                    switch (actionUiType)
                    {
                        case Adm1266ActionUIType.EnableMultipleRail:
                            action = DesignerBase.ActionTextEnable;
                            break;
                        case Adm1266ActionUIType.DisableMultipleRail:
                            action = DesignerBase.ActionTextDisable;
                            break;
                        case Adm1266ActionUIType.SetMultiplePdioGpio:
                        case Adm1266ActionUIType.SetMultipleSignal:
                            action = DesignerBase.ActionTextSet;
                            break;
                    }
                    drawResult.X += DrawText(drawingContext, Brushes.Blue, action, drawResult.Line, drawResult.X);

                    yield return false;

                    var subActions = actionRow.GetOrderedActionRows();
                    // Targets are drawn inline and separated by commas. A break point follows each
                    // target, so a long list wraps between targets.
                    for (int k = 0; k < subActions.Length; k++)
                    {
                        var itor1 = RenderBlock(drawingContext, subActions[k], drawResult).GetEnumerator();
                        while (itor1.MoveNext())
                        {
                            yield return itor1.Current;
                        }
                        if (k < subActions.Length - 1)
                        {
                            drawResult.X += DrawText(drawingContext, Brushes.Blue, ActionTextSeperator, drawResult.Line, drawResult.X);
                        }
                        yield return true;
                    }

                    // With no targets, a red "[]" is drawn after the keyword.
                    if (subActions.Length == 0)
                        drawResult.X += DrawText(drawingContext, Brushes.Black, string.Empty, drawResult.Line, drawResult.X);

                    drawResult.ClientWidth += ButtonSizeAdd;
                }
                else if (actionUiType == Adm1266ActionUIType.DisableSingleRail || actionUiType == Adm1266ActionUIType.EnableSingleRail)
                {
                    // Single-rail enable and disable actions show only the rail name field. Its
                    // combo lists the rails and binds its text to the row's RailName.
                    drawResult.X += DrawText(drawingContext, Brushes.Black, actionRow.RailName, drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthRailName, dataRow, () =>
                    {
                        cbEditing.SelectedValuePath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
                        cbEditing.DisplayMemberPath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
                        cbEditing.ItemsSource = ClassStatic.DbWrapper.Rails;
                        var binding = ClassStatic.CreateBinding(actionRow, ClassObjectProperty.Adm1266Action_RailName.Name);
                        cbEditing.SetBinding(ComboBox.TextProperty, binding);
                        return cbEditing;
                    });

                    yield return false;
                }
                else if (actionUiType == Adm1266ActionUIType.SetSingleSignal)
                {
                    drawResult.X += DrawText(drawingContext, Brushes.Black, actionRow.RailName, drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthRailName, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(actionRow, ClassObjectProperty.Adm1266Action_RailName.Name);
                        cbEditing.DisplayMemberPath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
                        cbEditing.SelectedValuePath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
                        cbEditing.ItemsSource = ClassStatic.DbWrapper.Signals;
                        cbEditing.SetBinding(ComboBox.TextProperty, binding);
                        return cbEditing;
                    });
                    drawResult.X += DrawText(drawingContext, Brushes.Black, " = ", drawResult.Line, drawResult.X);
                    // The row's Output is cast to the pad status enum and looked up in OutputMaps,
                    // so it must be one of the map's keys. The combo binds SelectedValue to Output
                    // through an IntEnumConverter.
                    drawResult.X += DrawText(drawingContext, Brushes.Black, DesignerBase.OutputMaps[(Adm1266DigitalPadStatus)actionRow.Output], drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthRailName, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(actionRow, ClassObjectProperty.Adm1266Action_Output.Name);
                        binding.Converter = new IntEnumConverter<Adm1266DigitalPadStatus>();
                        cbEditing.DisplayMemberPath = "Value";
                        cbEditing.SelectedValuePath = "Key";
                        cbEditing.ItemsSource = OutputMaps;
                        cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                        return cbEditing;
                    });
                }
                else if (actionUiType == Adm1266ActionUIType.SetSinglePdioGpio)
                {
                    drawResult.X += DrawText(drawingContext, Brushes.Black, actionRow.PadUserName, drawResult.Line, drawResult.X, ComboBoxWidthPdioName, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(actionRow, ClassObjectProperty.Adm1266Action_PadUserName.Name);
                        cbEditing.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
                        cbEditing.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;
                        cbEditing.ItemsSource = ClassStatic.DbWrapper.PdoPads;
                        cbEditing.SetBinding(ComboBox.TextProperty, binding);
                        return cbEditing;
                    });

                    drawResult.X += DrawText(drawingContext, Brushes.Black, " = ", drawResult.Line, drawResult.X);
                    drawResult.X += DrawText(drawingContext, Brushes.Black, DesignerBase.OutputMaps[(Adm1266DigitalPadStatus)actionRow.Output], drawResult.Line, drawResult.X, ComboBoxWidthPdioName, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(actionRow, ClassObjectProperty.Adm1266Action_Output.Name);
                        binding.Converter = new IntEnumConverter<Adm1266DigitalPadStatus>();
                        cbEditing.DisplayMemberPath = "Value";
                        cbEditing.SelectedValuePath = "Key";
                        cbEditing.ItemsSource = OutputMaps;
                        cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                        return cbEditing;
                    });

                    yield return false;
                }
                else if (actionUiType == Adm1266ActionUIType.SetTimer || actionUiType == Adm1266ActionUIType.StartTimer || actionUiType == Adm1266ActionUIType.StopTimer)
                {
                    // Timer actions show the keyword and a timer name field. SetTimer alone adds "
                    // = ", a value field and " ms".
                    var action = string.Empty;
                    switch (actionUiType)
                    {
                        case Adm1266ActionUIType.StartTimer:
                            action = DesignerBase.ActionTextStart;
                            break;
                        case Adm1266ActionUIType.SetTimer:
                            action = DesignerBase.ActionTextSet;
                            break;
                        case Adm1266ActionUIType.StopTimer:
                            action = DesignerBase.ActionTextStop;
                            break;
                    }
                    drawResult.X += DrawText(drawingContext, Brushes.Blue, action, drawResult.Line, drawResult.X);

                    yield return false;

                    {
                        drawResult.X += DrawText(drawingContext, Brushes.Black, actionRow.PadUserName, drawResult.Line, drawResult.X, ComboBoxWidthTimerName, dataRow, () =>
                        {
                            var binding = ClassStatic.CreateBinding(actionRow, ClassObjectProperty.Adm1266Action_PadUserName.Name);
                            cbEditing.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
                            cbEditing.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;
                            cbEditing.ItemsSource = ClassStatic.DbWrapper.Timers;
                            cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                            return cbEditing;
                        });

                        yield return false;

                        if (actionUiType == Adm1266ActionUIType.SetTimer)
                        {
                            drawResult.X += DrawText(drawingContext, Brushes.Black, " = ", drawResult.Line, drawResult.X);
                            yield return false;

                            {
                                var v = actionRow.TimerValue;
                                string value = v.ToString();
                                // The timer value field uses the number box with decimals allowed,
                                // limited to TimerValueConverter's MinValue and MaxValue, with the
                                // same converter on the binding.
                                drawResult.X += DrawText(drawingContext, Brushes.Black, value, drawResult.Line, drawResult.X, DesignerBase.NumberBoxWidthTimeout, dataRow, () =>
                                {
                                    var binding = ClassStatic.CreateBinding(actionRow, ClassObjectProperty.Adm1266Action_TimerValue.Name);
                                    binding.Converter = new TimerValueConverter.ValueConverter();
                                    numberBox.IntOnly = false;
                                    numberBox.MinValue = TimerValueConverter.MinValue;
                                    numberBox.MaxValue = TimerValueConverter.MaxValue;
                                    numberBox.SetBinding(TextBox.TextProperty, binding);
                                    return numberBox;
                                });

                                yield return true;
                                {
                                    drawResult.X += DrawText(drawingContext, Brushes.Black, DesignerBase.TimerTextMs, drawResult.Line, drawResult.X);
                                    yield return true;
                                }
                            }
                        }
                    }
                }
                else if (actionUiType == Adm1266ActionUIType.SetVar)
                {
                    // SetVar draws SET, the variable name field, the operator field and the
                    // operand field; the operand box accepts whole numbers from 0 to 255.
                    drawResult.X += DrawText(drawingContext, Brushes.Blue, DesignerBase.ActionTextSet, drawResult.Line, drawResult.X);
                    yield return false;

                    {
                        drawResult.X += DrawText(drawingContext, Brushes.Black, actionRow.PadUserName, drawResult.Line, drawResult.X, ComboBoxWidthVarName, dataRow, () =>
                        {
                            cbEditing.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
                            cbEditing.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;
                            cbEditing.ItemsSource = ClassStatic.DbWrapper.VarPads;
                            cbEditing.SetBinding(Selector.SelectedValueProperty, ClassStatic.CreateBinding(actionRow, ClassObjectProperty.Adm1266Action_PadUserName.Name));
                            return cbEditing;
                        });

                        yield return false;

                        drawResult.X += DrawText(drawingContext, Brushes.Black, " ", drawResult.Line, drawResult.X);
                        drawResult.X += DrawText(drawingContext, Brushes.Black, VarActionOperators[(Adm1266VarActionOperator)actionRow.VarOperator], drawResult.Line, drawResult.X, ComboBoxWidthVarOperator, dataRow, () =>
                        {
                            var binding = ClassStatic.CreateBinding(actionRow, ClassObjectProperty.Adm1266Action_VarOperator.Name);
                            binding.Converter = new IntEnumConverter<Adm1266VarActionOperator>();
                            cbEditing.DisplayMemberPath = "Value";
                            cbEditing.SelectedValuePath = "Key";
                            cbEditing.ItemsSource = VarActionOperators;
                            cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                            return cbEditing;
                        });

                        drawResult.X += DrawText(drawingContext, Brushes.Black, " ", drawResult.Line, drawResult.X);

                        yield return false;

                        drawResult.X += DrawText(drawingContext, Brushes.Black, actionRow.VarOperand.ToString(), drawResult.Line, drawResult.X, NumberBoxWidthVarOperand, dataRow, () =>
                        {
                            var binding = ClassStatic.CreateBinding(actionRow, ClassObjectProperty.Adm1266Action_VarOperand.Name);
                            numberBox.IntOnly = true;
                            numberBox.MinValue = 0;
                            numberBox.MaxValue = 255;
                            numberBox.SetBinding(TextBox.TextProperty, binding);
                            return numberBox;
                        });

                        yield return false;
                    }
                }
                else if (actionUiType == Adm1266ActionUIType.Goto)
                {
                    drawResult.X += DrawText(drawingContext, Brushes.Blue, ActionTextGoto, drawResult.Line, drawResult.X);
                    yield return false;

                    {
                        // Shows the name of the linked step, or an empty field when no step is
                        // linked.
                        drawResult.X += DrawText(drawingContext, Brushes.Black, actionRow.SeqStepRow != null ? actionRow.SeqStepRow.Name : string.Empty, drawResult.Line, drawResult.X, ComboBoxWidthGoto, dataRow, () =>
                        {
                            // Climbs to the top-level action, whose step row leads to the sequence
                            // this GOTO belongs to.
                            DataSetPrj.Adm1266ActionRow targetActionRow = actionRow;
                            while (targetActionRow.Adm1266ActionRowParent != null)
                            {
                                targetActionRow = targetActionRow.Adm1266ActionRowParent;
                            }
                            // 只能选择本Sequence的Step，以及在本Sequence还没有被使用过的Step
                            var currentSequenceRow = targetActionRow.Adm1266StepRow.Adm1266SequenceRow;
                            // The choices are step rows whose sequence is the current one or has
                            // an empty name. The combo binds SelectedValue, the step Id, to the
                            // row's SeqStepId.
                            ObservableDataTable data = new ObservableDataTable(ClassStatic.DbWrapper.DsPrj.Adm1266Step, null, r =>
                            {
                                var sequenceRow = ((DataSetPrj.Adm1266StepRow)r).Adm1266SequenceRow;
                                return sequenceRow == currentSequenceRow || sequenceRow.Name == string.Empty;
                            });

                            var binding = ClassStatic.CreateBinding(actionRow, ClassObjectProperty.Adm1266Action_SeqStepId.Name);
                            cbEditing.SelectedValuePath = ClassObjectProperty.Adm1266Step_Id.Name;
                            cbEditing.DisplayMemberPath = ClassObjectProperty.Adm1266Step_Name.Name;

                            cbEditing.ItemsSource = data;
                            cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                            return cbEditing;
                        });
                        yield return true;
                    }
                }
                else if (actionUiType == Adm1266ActionUIType.EnableBlackBox)
                {
                    drawResult.X += DrawText(drawingContext, Brushes.Blue, DesignerBase.ActionTextEnable, drawResult.Line, drawResult.X);
                    drawResult.X += DrawText(drawingContext, Brushes.Black, DesignerBase.ActionTextBlackBox, drawResult.Line, drawResult.X);

                    // Shows ENABLE BlackBox followed by the index from GetBlackBoxActionIndex in
                    // brackets, for example " [2]".
                    var index = actionRow.GetBlackBoxActionIndex();
                    drawResult.X += DrawText(drawingContext, Brushes.Black, " [" + index + "]", drawResult.Line, drawResult.X);
                    yield return true;
                }

                // Reserves the delete button width after each sub-action that is not directly
                // under a Group; buttonWidth is 0 outside edit mode.
                if (actionRow.Adm1266ActionRowParent != null && actionRow.Adm1266ActionRowParent.ActionUIType != Adm1266ActionUIType.Group)
                {
                    drawResult.X += buttonWidth;
                }
                // Sub-actions of a rule action end at the client width. On their line the hit
                // region therefore reaches that width, which covers where UpdateEditingControl
                // puts their delete button.
                if (actionRow.Adm1266ActionRowParent != null && actionRow.Adm1266ActionRowParent.IsRuleAction)
                {
                    drawResult.X = drawResult.ClientWidth;
                }
            }
            #endregion
            #region 显示Rule
            else if (ruleRow != null)
            {
                var ruleUiType = ruleRow.RuleUIType;
                bool isLogicRule = ruleUiType == Adm1266RuleUIType.Logic;
                bool isMonitorRule = ruleUiType == Adm1266RuleUIType.Monitor;
                // Logic and Monitor rules draw their sub-rules inside parentheses, joined by AND
                // or OR.
                if (isLogicRule || isMonitorRule)
                {
                    drawResult.X += DrawText(drawingContext, Brushes.Black, DesignerBase.RuleBriefLeft, drawResult.Line, drawResult.X);

                    yield return false;

                    // AND is used only for a Logic rule with LogicFlag 0. Any other flag value,
                    // and every Monitor rule, uses OR.
                    string ruleSeperator = isLogicRule && ruleRow.LogicFlag == 0 ? RuleSeperatorAnd : RuleSeperatorOr;
                    {
                        // A top-level group, or one directly under a ForTimer rule, has its add
                        // button at the right edge. While editing, the width left for its
                        // sub-rules shrinks by ButtonSizeAdd.
                        double addButtonWidth = this.IsEditing ? ButtonSizeAdd : 0;
                        if (ruleRow.Adm1266RuleRowParent == null || ruleRow.Adm1266RuleRowParent.RuleUIType == Adm1266RuleUIType.ForTimer)
                        {
                            drawResult.ClientWidth -= addButtonWidth;
                        }
                        DataSetPrj.Adm1266RuleRow[] subRules = ruleRow.GetOrderedRuleRows();
                        for (int i = 0; i < subRules.Length; i++)
                        {
                            var itor1 = RenderBlock(drawingContext, subRules[i], drawResult).GetEnumerator();
                            while (itor1.MoveNext())
                            {
                                yield return itor1.Current;
                            }
                            if (i < subRules.Length - 1)
                            {
                                // A break point follows each separator, so a long condition wraps
                                // between sub-rules.
                                drawResult.X += DrawText(drawingContext, Brushes.Blue, ruleSeperator, drawResult.Line, drawResult.X);
                                yield return true;
                            }
                        }

                        // An empty group is shown as "([])", with the placeholder in red.
                        if (!subRules.Any())
                        {
                            drawResult.X += DrawText(drawingContext, Brushes.Black, string.Empty, drawResult.Line, drawResult.X);
                        }

                        // A nested group instead leaves room for its add button just before ")".
                        // FillAddButtonControl places that button at EndX − ButtonSizeAdd −
                        // ButtonSizeDelete − CharWidth, counting back past the delete space and
                        // the bracket.
                        if (ruleRow.Adm1266RuleRowParent != null && ruleRow.Adm1266RuleRowParent.RuleUIType != Adm1266RuleUIType.ForTimer)
                        {
                            drawResult.X += addButtonWidth;
                        }
                        drawResult.X += DrawText(drawingContext, Brushes.Black, DesignerBase.RuleBriefRight, drawResult.Line, drawResult.X);
                    }
                    // Only a top-level group, or one under ForTimer, ends a segment here. A nested
                    // group's closing bracket yields false and stays part of the enclosing
                    // segment.
                    yield return ruleRow.Adm1266RuleRowParent == null || ruleRow.Adm1266RuleRowParent.RuleUIType == Adm1266RuleUIType.ForTimer;
                }
                else if (ruleUiType == Adm1266RuleUIType.ForTimer)
                {
                    // ForTimer renders its first sub-rule, then FOR, the timeout and ms on the
                    // next line. First throws on an empty list, so at least one sub-rule is
                    // required.
                    DataSetPrj.Adm1266RuleRow rule0 = ruleRow.GetOrderedRuleRows().First();
                    string timeStr = ruleRow.TimeoutValue.ToString();

                    var itor1 = RenderBlock(drawingContext, rule0, drawResult).GetEnumerator();
                    while (itor1.MoveNext())
                    {
                        yield return itor1.Current;
                    }

                    // The FOR line is indented three characters past PaddingLeft: 14 + 21 = 35
                    // with CharWidth 7.
                    drawResult.X = this.PaddingLeft + this.CharWidth * 3;
                    drawResult.Line++;
                    drawResult.X += DrawText(drawingContext, Brushes.Blue, DesignerBase.RuleTextFor, drawResult.Line, drawResult.X);

                    yield return false;

                    drawResult.X += DrawText(drawingContext, Brushes.Black, timeStr, drawResult.Line, drawResult.X, DesignerBase.NumberBoxWidthTimeout, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Rule_TimeoutValue.Name);
                        binding.Converter = new TimerValueConverter.ValueConverter();
                        numberBox.IntOnly = false;
                        numberBox.MinValue = TimerValueConverter.MinValue;
                        numberBox.MaxValue = TimerValueConverter.MaxValue;
                        numberBox.SetBinding(TextBox.TextProperty, binding);
                        return numberBox;
                    });

                    yield return false;

                    drawResult.X += DrawText(drawingContext, Brushes.Black, DesignerBase.TimerTextMs, drawResult.Line, drawResult.X);

                    yield return true;
                }
                else if (ruleUiType == Adm1266RuleUIType.Rail)
                {
                    drawResult.X += DrawText(drawingContext, Brushes.Black, ruleRow.RailName, drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthRailName, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Rule_RailName.Name);
                        cbEditing.DisplayMemberPath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
                        cbEditing.SelectedValuePath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
                        cbEditing.ItemsSource = ClassStatic.DbWrapper.Rails;
                        cbEditing.SetBinding(Selector.SelectedValueProperty, binding);

                        return cbEditing;
                    });

                    yield return false;

                    drawResult.X += DrawText(drawingContext, Brushes.Black, " ", drawResult.Line, drawResult.X);
                    drawResult.X += DrawText(drawingContext, Brushes.Black, DesignerBase.RuleTextEquals, drawResult.Line, drawResult.X);
                    drawResult.X += DrawText(drawingContext, Brushes.Black, " ", drawResult.Line, drawResult.X);

                    yield return false;

                    // SfdStatus is cast to the status enum and looked up in SfdStatuMaps. The
                    // combo shows the map's values and binds its keys.
                    drawResult.X += DrawText(drawingContext, Brushes.Black, SfdStatuMaps[(Adm1266SfdRuleStatus)ruleRow.SfdStatus], drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthSfdStatus, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Rule_SfdStatus.Name);
                        binding.Converter = new IntEnumConverter<Adm1266SfdRuleStatus>();
                        cbEditing.DisplayMemberPath = "Value";
                        cbEditing.SelectedValuePath = "Key";
                        cbEditing.ItemsSource = SfdStatuMaps;
                        cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                        return cbEditing;
                    });

                    yield return false;
                }
                else if (ruleUiType == Adm1266RuleUIType.Timer)
                {
                    drawResult.X += DrawText(drawingContext, Brushes.Black, ruleRow.PadUserName, drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthTimerName, dataRow, () =>
                    {
                        cbEditing.ItemsSource = ClassStatic.DbWrapper.Timers;
                        cbEditing.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
                        cbEditing.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;
                        var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Action_PadUserName.Name);
                        cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                        return cbEditing;
                    });

                    yield return false;

                    drawResult.X += DrawText(drawingContext, Brushes.Black, DesignerBase.RuleTextTimeout, drawResult.Line, drawResult.X);

                    yield return false;

                    {
                        var timeout = ruleRow.TimeoutValue;
                        string timeStr = timeout.ToString();
                        drawResult.X += DrawText(drawingContext, Brushes.Black, timeStr, drawResult.Line, drawResult.X, DesignerBase.NumberBoxWidthTimeout, dataRow, () =>
                        {
                            var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Rule_TimeoutValue.Name);
                            binding.Converter = new TimerValueConverter.ValueConverter();
                            numberBox.IntOnly = false;
                            numberBox.MinValue = TimerValueConverter.MinValue;
                            numberBox.MaxValue = TimerValueConverter.MaxValue;
                            numberBox.SetBinding(TextBox.TextProperty, binding);
                            return numberBox;
                        });

                        yield return false;

                        drawResult.X += DrawText(drawingContext, Brushes.Black, DesignerBase.TimerTextMs, drawResult.Line, drawResult.X);

                        yield return false;
                    }
                }
                else if (ruleUiType == Adm1266RuleUIType.Signal)
                {
                    // Signal rules draw the signal name field, then "==", then a HIGH/LOW field;
                    // the two combos list the signals and the OutputMaps entries.
                    drawResult.X += DrawText(drawingContext, Brushes.Black, ruleRow.RailName, drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthRailName, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Rule_RailName.Name);
                        cbEditing.DisplayMemberPath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
                        cbEditing.SelectedValuePath = ClassObjectProperty.SUPPLYRAIL_NAME.Name;
                        cbEditing.ItemsSource = ClassStatic.DbWrapper.Signals;
                        cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                        return cbEditing;
                    });

                    yield return false;

                    drawResult.X += DrawText(drawingContext, Brushes.Black, " ", drawResult.Line, drawResult.X);
                    drawResult.X += DrawText(drawingContext, Brushes.Black, DesignerBase.RuleTextEquals, drawResult.Line, drawResult.X);
                    drawResult.X += DrawText(drawingContext, Brushes.Black, " ", drawResult.Line, drawResult.X);

                    yield return false;

                    drawResult.X += DrawText(drawingContext, Brushes.Black, OutputMaps[(Adm1266DigitalPadStatus)ruleRow.DigitalStatus], drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthSfdStatus, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Rule_DigitalStatus.Name);
                        binding.Converter = new IntEnumConverter<Adm1266DigitalPadStatus>();
                        cbEditing.ItemsSource = OutputMaps;
                        cbEditing.SelectedValuePath = "Key";
                        cbEditing.DisplayMemberPath = "Value";
                        cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                        return cbEditing;
                    });

                    yield return false;
                }
                else if (ruleUiType == Adm1266RuleUIType.GpioPdio)
                {
                    drawResult.X += DrawText(drawingContext, Brushes.Black, ruleRow.PadUserName, drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthTimerName, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Action_PadUserName.Name);
                        cbEditing.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
                        cbEditing.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;
                        cbEditing.ItemsSource = ClassStatic.DbWrapper.PdoPads;
                        cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                        return cbEditing;
                    });

                    yield return false;

                    drawResult.X += DrawText(drawingContext, Brushes.Black, " == ", drawResult.Line, drawResult.X);

                    yield return false;

                    drawResult.X += DrawText(drawingContext, Brushes.Black, OutputMaps[(Adm1266DigitalPadStatus)ruleRow.DigitalStatus], drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthDigitalStatus, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Rule_DigitalStatus.Name);
                        binding.Converter = new IntEnumConverter<Adm1266DigitalPadStatus>();
                        cbEditing.ItemsSource = OutputMaps;
                        cbEditing.SelectedValuePath = "Key";
                        cbEditing.DisplayMemberPath = "Value";
                        cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                        return cbEditing;
                    });

                    yield return false;
                }
                else if (ruleUiType == Adm1266RuleUIType.Var)
                {
                    drawResult.X += DrawText(drawingContext, Brushes.Black, ruleRow.PadUserName, drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthTimerName, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Action_PadUserName.Name);
                        cbEditing.DisplayMemberPath = ClassObjectProperty.PAD_USERNAME.Name;
                        cbEditing.SelectedValuePath = ClassObjectProperty.PAD_USERNAME.Name;
                        cbEditing.ItemsSource = ClassStatic.DbWrapper.VarPads;
                        cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                        return cbEditing;
                    });

                    yield return false;

                    drawResult.X += DrawText(drawingContext, Brushes.Black, " ", drawResult.Line, drawResult.X);
                    drawResult.X += DrawText(drawingContext, Brushes.Black, VarRuleOperations[(Adm1266VarRuleOperation)ruleRow.VarOperation], drawResult.Line, drawResult.X, DesignerBase.ComboBoxWidthVarOperator, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Rule_VarOperation.Name);
                        binding.Converter = new IntEnumConverter<Adm1266VarRuleOperation>();
                        cbEditing.SelectedValuePath = "Key";
                        cbEditing.DisplayMemberPath = "Value";
                        cbEditing.ItemsSource = VarRuleOperations;
                        cbEditing.SetBinding(Selector.SelectedValueProperty, binding);
                        return cbEditing;
                    });
                    drawResult.X += DrawText(drawingContext, Brushes.Black, " ", drawResult.Line, drawResult.X);

                    yield return false;

                    // The operand box accepts whole numbers from 0 to 255, as for SetVar.
                    drawResult.X += DrawText(drawingContext, Brushes.Black, ruleRow.VarOperand.ToString(), drawResult.Line, drawResult.X, DesignerBase.NumberBoxWidthVarOperand, dataRow, () =>
                    {
                        var binding = ClassStatic.CreateBinding(ruleRow, ClassObjectProperty.Adm1266Rule_VarOperand.Name);
                        numberBox.IntOnly = true;
                        numberBox.MinValue = 0;
                        numberBox.MaxValue = 255;
                        numberBox.SetBinding(TextBox.TextProperty, binding);
                        return numberBox;
                    });

                    yield return false;
                }

                // Same delete-button reserve as for actions, applied to nested rules that are not
                // directly under ForTimer, while editing.
                if (ruleRow.Adm1266RuleRowParent != null && ruleRow.Adm1266RuleRowParent.RuleUIType != Adm1266RuleUIType.ForTimer)
                {
                    drawResult.X += buttonWidth;
                }
            }

            #endregion

            // The end position is set only after all children have rendered, which is why the
            // driver advances the drawing enumerator once more after the last yield.
            if (ui != null)
            {
                ui.EndLine = drawResult.Line;
                ui.EndX = drawResult.X;
            }
        }

        /// <summary>
        /// Adds a UiRect to the tree, and the first call makes it the root. Later calls search the
        /// tree breadth-first for the parent: a node holding the new rect's own row wins at once,
        /// so an editor field joins its block. Otherwise the last node found holding the parent row
        /// is used. Blocks are written before their children, so the parent block is already in the
        /// tree.
        /// </summary>
        private void WriteUiRect(UiRect uiRect)
        {
            if (this.uiInfoTreeNode == null)
            {
                this.uiInfoTreeNode = new TreeNode<UiRect>(uiRect);
            }
            else
            {
                var data = uiRect.Data as object[];
                DataSetPrj.Adm1266RuleRow ruleRow = data[0] as DataSetPrj.Adm1266RuleRow;
                DataSetPrj.Adm1266ActionRow actionRow = data[0] as DataSetPrj.Adm1266ActionRow;
                DataRow parentRow = null;
                // A rule without a parent rule hangs under the action it belongs to.
                if (ruleRow != null)
                {
                    parentRow = ruleRow.Adm1266RuleRowParent;
                    if (parentRow == null)
                        parentRow = ruleRow.Adm1266ActionRow;
                }
                else
                {
                    parentRow = actionRow.Adm1266ActionRowParent;
                }

                TreeNode<UiRect> parentTreeNode = null;

                Queue<TreeNode<UiRect>> queue = new Queue<TreeNode<UiRect>>();
                queue.Enqueue(this.uiInfoTreeNode);
                while (queue.Count > 0)
                {
                    var node = queue.Dequeue();
                    foreach (var child in node.Children)
                    {
                        queue.Enqueue(child);
                    }

                    object[] obj = node.Value.Data as object[];
                    // Rows are compared by reference identity.
                    if (obj[0] == parentRow)
                    {
                        parentTreeNode = node;
                    }
                    else if (obj[0] == data[0])
                    {
                        parentTreeNode = node;
                        break;
                    }
                }
                parentTreeNode.AddChild(new TreeNode<UiRect>(uiRect));
            }
        }

        /// <summary>
        /// Hook for subclasses, called once from Dispose(true).
        /// </summary>
        protected virtual void OnDestory()
        {

        }

        /// <summary>
        /// Returns the deepest UiRect under the point, or null when none is hit or no tree exists.
        /// </summary>
        public TreeNode<UiRect> HitTest(Point point)
        {
            return HitTest(this.uiInfoTreeNode, point);
        }

        private TreeNode<UiRect> HitTest(TreeNode<UiRect> uiInfoNode, Point point)
        {
            if (uiInfoNode == null || point.X < 0 || point.Y < 0)
            {
                return null;
            }

            int startLine = uiInfoNode.Value.StartLine;
            double startX = uiInfoNode.Value.StartX;
            int endLine = uiInfoNode.Value.EndLine;
            double endX = uiInfoNode.Value.EndX;

            bool hit = false;

            // Truncation maps y to a zero-based line; negative coordinates were rejected above.
            int line = (int)(point.Y / this.LineHeight);
            if (line >= startLine && line <= endLine)
            {
                if (line == startLine)
                {
                    double maxWidth = startLine == endLine ? endX : uiInfoNode.Value.MaxWidth;
                    hit = point.X >= startX && point.X <= maxWidth;
                }
                else if (line == endLine)
                {
                    hit = point.X >= PaddingLeft && point.X <= endX;
                }
                else
                {
                    hit = true;
                }
            }

            if (hit)
            {
                foreach (var child in uiInfoNode.Children)
                {
                    var node = HitTest(child, point);
                    if (node != null)
                    {
                        return node;
                    }
                }
                return uiInfoNode;
            }
            return null;
        }


        /// <summary>
        /// Remeasures and redraws, because LineHeight and the reserved button widths depend on
        /// IsEditing, then shows or hides the overlay.
        /// </summary>
        protected virtual void OnIsEditingChanged(object sender, RoutedEventArgs e)
        {
            this.InvalidateMeasure();
            this.InvalidateVisual();
            this.UpdateView();
        }

        /// <summary>
        /// Node the overlay was last built for; further mouse moves over the same node leave the
        /// overlay alone.
        /// </summary>
        private TreeNode<UiRect> lastestFocusedItem;

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            UpdateEditingControl(e);
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateEditingControl(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            UpdateEditingControl(e);
        }

        /// <summary>
        /// Rebuilds the overlay for the node under the mouse: the shared editor for a field node,
        /// plus delete buttons for that node and each deletable ancestor. Runs only in edit mode
        /// and only when the runtime type is exactly DesignerBase, so subclasses get no automatic
        /// editors.
        /// </summary>
        private void UpdateEditingControl(MouseEventArgs e)
        {
            if (!this.IsEditing || this.GetType() != typeof(DesignerBase))
                return;

            // A press counts only when the left button is down outside both editors. Clicking away
            // from a focused number box pushes its text to the source first.
            var isMouseDown = e.LeftButton == MouseButtonState.Pressed && !numberBox.IsAncestorOf(e.Source as DependencyObject) && !cbEditing.IsAncestorOf(e.Source as DependencyObject);
            if (isMouseDown && numberBox.IsFocused)
            {
                numberBox.UpdateSource();
            }

            // While the number box has focus without an outside press, or the combo drop-down is
            // open, the overlay is left as it is so the current edit is not interrupted.
            if (!isMouseDown && numberBox.IsFocused || cbEditing.IsDropDownOpen)
                return;

            var point = e.GetPosition(this);
            var uiRect = this.HitTest(point);

            // Outside every region the overlay is cleared. The comparison that follows then
            // returns early, because both values are null.
            if (uiRect == null)
            {
                this.lastestFocusedItem = null;
                CleanEditingControl();
            }

            if (this.lastestFocusedItem == uiRect)
            {
                return;
            }

            this.lastestFocusedItem = uiRect;

            CleanEditingControl();

            // Only editor fields, whose Data has more than one item, get an editor.
            var d = uiRect.Value.Data as object[];
            if (d != null && d.Length > 1)
            {
                System.Windows.Data.BindingOperations.ClearAllBindings(cbEditing);
                // Highlights the combo while its own text is empty, through a one-way binding from
                // its Text property.
                Binding colorBinding = ClassStatic.CreateBinding(cbEditing, ComboBox.TextProperty.Name, BindingMode.OneWay, null);
                colorBinding.Converter = new LambdaConverter((value, type, parameter) => string.IsNullOrEmpty(value.ToString()), null);

                cbEditing.SetBinding(FlatComboBox.ShowHighlighterProperty, colorBinding);

                // Old bindings on both shared editors are removed before the creator binds the one
                // it needs.
                System.Windows.Data.BindingOperations.ClearAllBindings(numberBox);
                var x = uiRect.Value.StartX;
                var y = (uiRect.Value.StartLine * this.LineHeight) + (this.LineHeight - EditorHeight) / 2;
                var editorCreator = d[1] as Func<Control>;
                var elementWidth = (double)d[2];
                // The creator configures and returns one of the two shared editors, which is then
                // sized to the recorded width and shown. The other editor stays hidden from
                // CleanEditingControl.
                var target = editorCreator();
                target.Width = elementWidth;
                target.Height = EditorHeight;

                Canvas.SetLeft(target, x);
                Canvas.SetTop(target, y);

                target.Visibility = Visibility.Visible;
            }

            // Walks from the hit node up to the root. Each block node that can be deleted gets a
            // delete button tagged with its UiRect: an action whose parent exists and is not a
            // Group, or a rule whose parent exists and is not ForTimer.
            for (var wt = uiRect; wt != null; wt = wt.Parent)
            {
                var d1 = wt.Value.Data as object[];
                if (d1.Length == 1)
                {
                    DataSetPrj.Adm1266ActionRow actionRow = d1[0] as DataSetPrj.Adm1266ActionRow;
                    DataSetPrj.Adm1266RuleRow ruleRow = d1[0] as DataSetPrj.Adm1266RuleRow;
                    if (actionRow != null && actionRow.Adm1266ActionRowParent != null && actionRow.Adm1266ActionRowParent.ActionUIType != Adm1266ActionUIType.Group
                        || ruleRow != null && ruleRow.Adm1266RuleRowParent != null && ruleRow.Adm1266RuleRowParent.RuleUIType != Adm1266RuleUIType.ForTimer)
                    {
                        // New buttons are created each time the hit node changes;
                        // CleanEditingControl removes them before the next set is built.
                        ImageButton imageButton1 = new ImageButton();
                        imageButton1.Width = ButtonSizeDelete;
                        imageButton1.Height = ButtonSizeDelete;
                        imageButton1.NormalImage = NormalDeleteImageSource;
                        imageButton1.HoverImage = HoverDeleteImageSource;
                        imageButton1.Tag = wt.Value;
                        imageButton1.MouseEnter += DeleteButtonMouseEnter;
                        imageButton1.MouseLeave += DeleteButtonMouseLeave;
                        editingCanvas.Children.Add(imageButton1);

                        double deleteLeft = 0, deleteTop = 0;
                        bool ruleAction0 = (actionRow != null && actionRow.Adm1266ActionRowParent != null && actionRow.Adm1266ActionRowParent.IsRuleAction);
                        // Sub-actions of a rule action put the button just left of the add-button
                        // column, on their first line. Other blocks put it in the space reserved
                        // at EndX on their last line.
                        if (ruleAction0)
                        {
                            deleteLeft = this.RenderSize.Width - ButtonSizeAdd - ButtonSizeDelete;
                            deleteTop = wt.Value.StartLine * this.LineHeight;
                        }
                        else
                        {
                            deleteLeft = wt.Value.EndX - ButtonSizeDelete;
                            deleteTop = wt.Value.EndLine * this.LineHeight;
                        }
                        // Centred vertically: (27 − 12) / 2 = 7.5 while editing.
                        deleteTop += (this.LineHeight - ButtonSizeDelete) / 2;

                        Canvas.SetLeft(imageButton1, deleteLeft);
                        Canvas.SetTop(imageButton1, deleteTop);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the dashed outline of the block the hovered delete button would remove. It runs
        /// along the first line from StartX to the right limit, down to the last line, back to
        /// EndX, down one line, left to the left limit, up, and back to StartX. A single-line block
        /// uses StartX and EndX as its limits and gets a plain rectangle; a multi-line block uses
        /// PaddingLeft and MaxWidth.
        /// </summary>
        private void DeleteButtonMouseEnter(object sender, RoutedEventArgs e)
        {
            var wt = (sender as ImageButton).Tag as UiRect;
            var left = wt.StartX;
            var right = wt.EndX;
            if (wt.StartLine != wt.EndLine)
            {
                left = this.PaddingLeft;
                right = wt.MaxWidth;
            }

            PathGeometry pathGeometry = new PathGeometry();
            path.Data = pathGeometry;

            var height = (wt.EndLine - wt.StartLine + 1) * this.LineHeight;

            var a = new Point(wt.StartX, wt.StartLine * this.LineHeight);
            LineGeometry p1 = new LineGeometry(a, new Point(right, a.Y));
            LineGeometry p2 = new LineGeometry(p1.EndPoint, new Point(p1.EndPoint.X, p1.EndPoint.Y + height - this.LineHeight));
            LineGeometry p3 = new LineGeometry(p2.EndPoint, new Point(wt.EndX > wt.StartX ? wt.EndX : wt.StartX, p2.EndPoint.Y));
            LineGeometry p4 = new LineGeometry(new Point(wt.EndX, p3.EndPoint.Y), new Point(wt.EndX, p3.EndPoint.Y + this.LineHeight));
            LineGeometry p5 = new LineGeometry(p4.EndPoint, new Point(left, p4.EndPoint.Y));
            LineGeometry p6 = new LineGeometry(p5.EndPoint, new Point(p5.EndPoint.X, p5.EndPoint.Y - height + this.LineHeight));
            LineGeometry p7 = new LineGeometry(p6.EndPoint, new Point(wt.EndX > wt.StartX ? wt.StartX : wt.EndX, a.Y + this.LineHeight));
            LineGeometry p8 = new LineGeometry(new Point(a.X, p7.EndPoint.Y), p1.StartPoint);

            pathGeometry.AddGeometry(p1);
            pathGeometry.AddGeometry(p2);
            pathGeometry.AddGeometry(p3);
            pathGeometry.AddGeometry(p4);
            pathGeometry.AddGeometry(p5);
            pathGeometry.AddGeometry(p6);
            pathGeometry.AddGeometry(p7);
            pathGeometry.AddGeometry(p8);

            path.Visibility = Visibility.Visible;
        }

        private void DeleteButtonMouseLeave(object sender, RoutedEventArgs e)
        {
            path.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Handles every button click that bubbles out of the control. Add buttons are recognised
        /// by NormalAddImageSource and carry their row as Tag; delete buttons are recognised by
        /// NormalDeleteImageSource and carry their UiRect. The event is marked handled in every
        /// case.
        /// </summary>
        protected virtual void OnButtonClick(object sender, RoutedEventArgs e)
        {
            ImageButton imageButton = e.OriginalSource as ImageButton;
            if (imageButton != null)
            {
                if (imageButton.NormalImage == NormalAddImageSource)
                {
                    DataSetPrj.Adm1266ActionRow actionRow = imageButton.Tag as DataSetPrj.Adm1266ActionRow;
                    DataSetPrj.Adm1266RuleRow ruleRow = imageButton.Tag as DataSetPrj.Adm1266RuleRow;
                    if (actionRow != null)
                    {
                        // Rule actions open a menu of action kinds. EnableBlackBox and Goto are
                        // disabled when the branch, chosen by the button name, already holds one.
                        if (actionRow.IsRuleAction)
                        {
                            ContextMenu menu = new ContextMenu();

                            bool isIfAdd = imageButton.Name == ButtonNameAddIfSubAction;
                            var menuList = ActionMenuFactory.CreateAddActionMenu(ActionMenuFlag.All).ToArray();
                            foreach (MenuItem m in menuList)
                            {
                                if (m.Name == ActionMenuFlag.EnableBlackBox.ToString())
                                {
                                    m.IsEnabled = !actionRow.CheckSubActionExits(Adm1266ActionUIType.EnableBlackBox, isIfAdd);
                                }
                                else if (m.Name == ActionMenuFlag.Goto.ToString())
                                {
                                    m.IsEnabled = !actionRow.CheckSubActionExits(Adm1266ActionUIType.Goto, isIfAdd);
                                }
                            }
                            menu.ItemsSource = menuList;
                            menu.Tag = imageButton;
                            menu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnMenuItemClick));
                            menu.IsOpen = true;
                        }
                        else if (actionRow.ActionUIType == Adm1266ActionUIType.DisableMultipleRail)
                        {
                            // Multi-target actions add one single-target child row of the matching
                            // kind straight away, without a menu.
                            DataSetPrj.Adm1266ActionRow row = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.DisableSingleRail, actionRow);
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(row);
                        }
                        else if (actionRow.ActionUIType == Adm1266ActionUIType.EnableMultipleRail)
                        {
                            DataSetPrj.Adm1266ActionRow row = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.EnableSingleRail, actionRow);
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(row);
                        }
                        else if (actionRow.ActionUIType == Adm1266ActionUIType.SetMultiplePdioGpio)
                        {
                            DataSetPrj.Adm1266ActionRow row = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.SetSinglePdioGpio, actionRow);
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(row);
                        }
                        else if (actionRow.ActionUIType == Adm1266ActionUIType.SetMultipleSignal)
                        {
                            DataSetPrj.Adm1266ActionRow row = ClassStatic.DbWrapper.DsPrj.Adm1266Action.NewActionRow(Adm1266ActionUIType.SetSingleSignal, actionRow);
                            ClassStatic.DbWrapper.DsPrj.Adm1266Action.AddAdm1266ActionRow(row);
                        }
                    }
                    else if (ruleRow != null)
                    {
                        // Default choices for adding a sub-rule under a rule.
                        RuleMenuFlag ruleMenuFlag = RuleMenuFlag.Rail | RuleMenuFlag.Timeout | RuleMenuFlag.Var | RuleMenuFlag.PdioGpio | RuleMenuFlag.Signal;

                        DataSetPrj.Adm1266RuleRow parentRuleRow = ruleRow;
                        // Counts rule levels up to the top; depth 1 means this rule has no parent
                        // rule.
                        int ruleDepth = 1;
                        while (parentRuleRow.Adm1266RuleRowParent != null)
                        {
                            parentRuleRow = parentRuleRow.Adm1266RuleRowParent;
                            ruleDepth++;
                        }

                        // 只有顶层Rule且父Action为If或IfElse时，才显示And/Or
                        if (ruleDepth == 1 && (parentRuleRow.Adm1266ActionRow.ActionUIType == Adm1266ActionUIType.If || parentRuleRow.Adm1266ActionRow.ActionUIType == Adm1266ActionUIType.IfElse))
                        {
                            ruleMenuFlag = RuleMenuFlag.And | RuleMenuFlag.Or;
                        }
                        else if (ruleRow.Adm1266RuleRowParent != null && ruleRow.Adm1266RuleRowParent.RuleUIType == Adm1266RuleUIType.ForTimer)
                        {
                            // Under ForTimer, only rail and signal conditions can be added.
                            ruleMenuFlag = RuleMenuFlag.Rail | RuleMenuFlag.Signal;
                        }

                        ContextMenu menu = new ContextMenu();
                        var menus = RuleMenuFactory.CreateAddRuleMenu(ruleMenuFlag);
                        menu.ItemsSource = menus;
                        menu.Tag = imageButton;

                        menu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnMenuItemClick));
                        menu.IsOpen = true;
                    }
                }
                else if (imageButton.NormalImage == NormalDeleteImageSource)
                {
                    (((imageButton.Tag as UiRect).Data as object[])[0] as DataRow).Delete();
                    // The row behind the button's UiRect has just been deleted. The button is
                    // removed, and the dataset change event triggers the redraw.
                    editingCanvas.Children.Remove(imageButton);
                }
            }
            e.Handled = true;
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: OnDestory runs only on an explicit Dispose, and only the first
        /// time.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    this.OnDestory();
                }
                this.disposed = true;
            }
        }

        private bool disposed = false;
        #endregion

        #region 编辑相关
        /// <summary>
        /// Add buttons must use NormalAddImageSource so the later identity checks recognise them.
        /// </summary>
        private ImageButton CreateAddButton()
        {
            ImageButton imageButton = ImageButton.Create(DesignerBase.NormalAddImageSource, DesignerBase.HoverAddImageSource);
            imageButton.Width = ButtonSizeAdd;
            imageButton.Height = ButtonSizeAdd;
            return imageButton;
        }

        // 填充编辑Control
        private void FillAddButtonControl()
        {
            // Removes the add buttons from the previous render, then walks the new UiRect tree
            // breadth-first and places fresh ones at right edges or in reserved gaps. The index
            // advances only when nothing was removed at that position.
            for (int i = 0; i < editingCanvas.Children.Count;)
            {
                ImageButton ib = editingCanvas.Children[i] as ImageButton;
                if (ib != null && (ib.NormalImage == DesignerBase.NormalAddImageSource || ib.Name == ButtonNameAddIfSubAction || ib.Name == ButtonNameAddElseSubAction))
                {
                    editingCanvas.Children.RemoveAt(i);
                    continue;
                }
                i++;
            }

            Queue<TreeNode<UiRect>> queue = new Queue<TreeNode<UiRect>>();
            queue.Enqueue(this.uiInfoTreeNode);
            while (queue.Count > 0)
            {
                var node = queue.Dequeue();
                ClassStatic.EnqueueRange(queue, node.Children);

                object[] obj = node.Value.Data as object[];
                // Only block nodes, whose Data has one item, get add buttons.
                if (obj.Length == 1)
                {
                    DataSetPrj.Adm1266ActionRow actionRow = obj[0] as DataSetPrj.Adm1266ActionRow;
                    DataSetPrj.Adm1266RuleRow ruleRow = obj[0] as DataSetPrj.Adm1266RuleRow;
                    if (actionRow != null)
                    {
                        Adm1266ActionUIType actionUIType = actionRow.ActionUIType;
                        if (actionRow.IsRuleAction)
                        {
                            // The IF add button goes at the right edge on the line after the
                            // condition, which is the first child node; this is the first IF
                            // sub-action line.
                            var line = node.Children.FirstOrDefault().Value.EndLine + 1;
                            var y = this.LineHeight * line + (this.LineHeight - ButtonSizeAdd) / 2;

                            Func<double> renderIfButton = () =>
                            {
                                ImageButton imageButton = CreateAddButton();
                                imageButton.Name = ButtonNameAddIfSubAction;
                                imageButton.Tag = actionRow;
                                editingCanvas.Children.Add(imageButton);
                                // The button's left edge is at RenderSize.Width − 25, so it sits
                                // flush with the right edge.
                                Canvas.SetLeft(imageButton, this.RenderSize.Width - ButtonSizeAdd);
                                Canvas.SetTop(imageButton, y);
                                return imageButton.Width;
                            };
                            renderIfButton();

                            if (actionRow.ActionUIType == Adm1266ActionUIType.IfElse)
                            {
                                var elseCount = actionRow.GetOrderedActionRows().Count(r => !r.ValidIsBelongToIf);
                                var line1 = node.Value.EndLine + 1 - (elseCount > 0 ? elseCount : 1);
                                var y1 = this.LineHeight * line1 + (this.LineHeight - ButtonSizeAdd) / 2;

                                Func<double> renderElseButton = () =>
                                {
                                    ImageButton imageButton = CreateAddButton();
                                    imageButton.Name = ButtonNameAddElseSubAction;
                                    imageButton.Tag = actionRow;
                                    editingCanvas.Children.Add(imageButton);
                                    Canvas.SetLeft(imageButton, this.RenderSize.Width - ButtonSizeAdd);
                                    Canvas.SetTop(imageButton, y1);
                                    return imageButton.Width;
                                };
                                renderElseButton();
                            }

                        }
                        else if (actionUIType == Adm1266ActionUIType.DisableMultipleRail
                            || actionUIType == Adm1266ActionUIType.EnableMultipleRail
                            || actionUIType == Adm1266ActionUIType.SetMultiplePdioGpio
                            || actionUIType == Adm1266ActionUIType.SetMultipleSignal)
                        {
                            // Multi-target actions put their button at the right of their first
                            // line, moved left by a fixed offset when the parent is a rule action.
                            double buttonOffset = actionRow.Adm1266ActionRowParent.IsRuleAction ? 37 : 0;
                            var y = node.Value.StartLine * this.LineHeight + (this.LineHeight - ButtonSizeAdd) / 2;
                            var right = this.RenderSize.Width - buttonOffset;


                            Func<double> renderAddButton = () =>
                            {
                                ImageButton imageButton = CreateAddButton();
                                imageButton.Name = ButtonNameAddElseSubAction;
                                imageButton.Tag = actionRow;
                                editingCanvas.Children.Add(imageButton);
                                Canvas.SetLeft(imageButton, right - imageButton.Width);
                                Canvas.SetTop(imageButton, y);
                                return imageButton.Width;
                            };
                            renderAddButton();
                        }
                    }
                    else if (ruleRow != null)
                    {
                        double x = 0, y = 0;
                        // Logic and Monitor groups get an add button at the right edge of their
                        // first line when they are top-level or under ForTimer. Otherwise the
                        // button goes into the gap reserved before their ")" on the last line.
                        if (ruleRow.RuleUIType == Adm1266RuleUIType.Logic || ruleRow.RuleUIType == Adm1266RuleUIType.Monitor)
                        {
                            Func<double> renderAddButton = () =>
                            {
                                ImageButton imageButton = CreateAddButton();
                                imageButton.Name = ButtonNameAddRule;
                                imageButton.Tag = ruleRow;
                                var buttonWidth = 0.0;
                                if (ruleRow.Adm1266RuleRowParent == null || ruleRow.Adm1266RuleRowParent.RuleUIType == Adm1266RuleUIType.ForTimer)
                                {
                                    buttonWidth = imageButton.Width;
                                    x = this.RenderSize.Width - buttonWidth;
                                    y = (node.Value.StartLine) * this.LineHeight;
                                }
                                else
                                {
                                    buttonWidth = imageButton.Width;
                                    x = node.Value.EndX - buttonWidth - ButtonSizeDelete - DesignerBase.RuleBriefRight.Length * CharWidth;
                                    y = (node.Value.EndLine) * this.LineHeight;
                                }
                                editingCanvas.Children.Add(imageButton);
                                Canvas.SetLeft(imageButton, x);
                                Canvas.SetTop(imageButton, y);

                                return imageButton.Width;
                            };
                            renderAddButton();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides both shared editors and removes every delete button; add buttons stay in place.
        /// </summary>
        private void CleanEditingControl()
        {
            cbEditing.Visibility = Visibility.Hidden;
            numberBox.Visibility = Visibility.Hidden;

            for (int i = 0; i < editingCanvas.Children.Count;)
            {
                ImageButton ib = editingCanvas.Children[i] as ImageButton;
                if (ib != null && ib.NormalImage == DesignerBase.NormalDeleteImageSource)
                {
                    editingCanvas.Children.Remove(ib);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Shows the overlay in edit mode; otherwise hides both the canvas and the combo.
        /// </summary>
        private void UpdateView()
        {
            if (this.IsEditing)
            {
                editingCanvas.Visibility = Visibility.Visible;
            }
            else
            {
                editingCanvas.Visibility = Visibility.Hidden;
                cbEditing.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Completes an add. ContextMenu.Tag holds the add button, and the clicked MenuItem's Tag
        /// is a factory that creates the new row. The new row is then parented under the row stored
        /// on that button.
        /// </summary>
        protected virtual void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            var menu = sender as ContextMenu;
            MenuItem menuItem = e.OriginalSource as MenuItem;
            Button button = menu.Tag as Button;
            DataSetPrj.Adm1266ActionRow actionRow = button.Tag as DataSetPrj.Adm1266ActionRow;
            DataSetPrj.Adm1266RuleRow ruleRow = button.Tag as DataSetPrj.Adm1266RuleRow;
            if (actionRow != null)
            {
                DataSetPrj.Adm1266ActionRow newActionRow = (menuItem.Tag as Func<DataSetPrj.Adm1266ActionRow>)();
                if (actionRow.IsRuleAction)
                {
                    // For rule actions, the button name decides whether the new action joins the
                    // IF branch or the ELSE branch.
                    bool isIfAdd = button.Name == ButtonNameAddIfSubAction;
                    newActionRow.IsBelongToIf = isIfAdd;
                }
                newActionRow.Adm1266ActionRowParent = actionRow;
                // Keeps EnableBlackBox actions first and Goto actions last among the children.
                if (actionRow.IsRuleAction)
                {
                    MoveActionToFirst(actionRow, Adm1266ActionUIType.EnableBlackBox);
                    MoveActionToLast(actionRow, Adm1266ActionUIType.Goto);
                }
            }
            else if (ruleRow != null)
            {
                DataSetPrj.Adm1266RuleRow newRuleRow = (menuItem.Tag as Func<DataSetPrj.Adm1266RuleRow>)();
                newRuleRow.Adm1266RuleRowParent = ruleRow;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves each child of actionType into the first position held by a child of another type,
        /// by rotating Order values. Example: A=10, B=20, X=30 with X of the type: A gets 20, B
        /// gets 30 and X gets 10, giving X, A, B. Nothing changes when X is already ahead or every
        /// child is of the type.
        /// </summary>
        protected static void MoveActionToFirst(DataSetPrj.Adm1266ActionRow actionRowParent, Adm1266ActionUIType actionType)
        {
            var orderedRows = actionRowParent.GetOrderedActionRows();
            // The loop enumerates the array taken at the start. orderedRows is read again inside
            // the loop after each move, so positions use the updated Order values.
            foreach (DataSetPrj.Adm1266ActionRow actionRow in orderedRows.Where(a => a.ActionUIType == actionType))
            {
                if (orderedRows == null)
                {
                    orderedRows = actionRowParent.GetOrderedActionRows();
                }
                int srcPos = Array.IndexOf(orderedRows, actionRow);

                // 取得第一个非已选择UiType的位置
                var dstActionRow = orderedRows.FirstOrDefault(r => r.ActionUIType != actionType);
                if (dstActionRow == null)
                {
                    return;
                }
                var dstOrder = dstActionRow.Order;
                var dstPos = Array.IndexOf(orderedRows, dstActionRow);
                for (var i = dstPos; i < srcPos; i++)
                {
                    orderedRows[i].Order = orderedRows[i + 1].Order;
                }
                if (dstPos < srcPos)
                {
                    actionRow.Order = dstOrder;
                }
                orderedRows = null;
            }
        }
        /// <summary>
        /// Mirror of MoveActionToFirst: each child of actionType takes the Order of the last child
        /// of another type, and the rows in between shift back by one. Example: X=10, A=20, B=30
        /// gives A 10, B 20 and X 30, so the order becomes A, B, X.
        /// </summary>
        protected static void MoveActionToLast(DataSetPrj.Adm1266ActionRow actionRowParent, Adm1266ActionUIType actionType)
        {
            var orderedRows = actionRowParent.GetOrderedActionRows();
            foreach (DataSetPrj.Adm1266ActionRow actionRow in orderedRows.Where(a => a.ActionUIType == actionType))
            {
                if (orderedRows == null)
                {
                    orderedRows = actionRowParent.GetOrderedActionRows();
                }
                int srcPos = Array.IndexOf(orderedRows, actionRow);

                // 取得最后一个非已选择UiType的位置
                var dstActionRow = orderedRows.LastOrDefault(r => r.ActionUIType != actionType);
                if (dstActionRow == null)
                {
                    return;
                }
                var dstOrder = dstActionRow.Order;
                var dstPos = Array.IndexOf(orderedRows, dstActionRow);
                for (var i = dstPos; i > srcPos; i--)
                {
                    orderedRows[i].Order = orderedRows[i - 1].Order;
                }
                if (dstPos > srcPos)
                {
                    actionRow.Order = dstOrder;
                }
                orderedRows = null;
            }
        }
        #endregion
    }
}
