/*
 * Shows one Enter, Loop or Exit group of sequencer actions as a titled, editable list. Setting
 * DataContext to the group's ObservableDataRow picks the title and the add-menu action set, then
 * binds the list to the action table filtered to that group's child rows. The add button, context
 * menus and keyboard commands all add, paste, move or delete child rows. After each change the
 * EnableBlackBox and Goto rows are passed to MoveActionToFirst and MoveActionToLast. A static
 * copied row is shared by every instance and is cleared when the project dataset is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Super_Sequencer_Designer.Properties;
using static Super_Sequencer_Designer.DataSetPrj;
using System.Windows.Controls;

namespace Super_Sequencer_Designer
{
    public class GroupActionDesigner : DesignerBase
    {
        /// <summary>
        /// Shared by all group designers, so a row copied in one group can be pasted into another;
        /// the static constructor resets it whenever the DsPrj property changes.
        /// </summary>
        public static Adm1266ActionRow CopyActionRow;

        private StackPanel stackPanel = new StackPanel();
        private ListBoxEx actionListBox = new ListBoxEx();
        private ContentControlEx lbGroupName = new ContentControlEx();
        /// <summary>
        /// Child rows of the current group; rebuilt on each DataContext change and disposed in
        /// OnDestory.
        /// </summary>
        private ObservableDataTable actionRows;

        /// <summary>
        /// Opened by the add button; holds only add-action items.
        /// </summary>
        private ContextMenu ctDropDown;
        /// <summary>
        /// Right-click menu of the list: an Insert submenu followed by Copy, Paste and Delete.
        /// </summary>
        private ContextMenu ctActionMenu;

        private MenuItem insertMenuItem;
        private ColumnDefinition textColumn = new ColumnDefinition();
        private static readonly ImageSource NormalAddImage;
        private static readonly ImageSource HoverAddImage;

        CommandBinding copyBinding;
        CommandBinding pasteBinding;
        CommandBinding deleteBinding;
        CommandBinding addBlackBoxBinding;
        CommandBinding addGotoBinding;
        
        static GroupActionDesigner()
        {
            NormalAddImage = Properties.Resources.Add_Circle.ToImageSource();
            HoverAddImage = Properties.Resources.Add_mo.ToImageSource();

            // A copied row from an earlier dataset could otherwise still be offered for pasting
            // after the project changes.
            ClassStatic.DbWrapper.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == ClassStatic.DbWrapper.DsPrjPropertyName)
                {
                    CopyActionRow = null;
                }
            };
        }

        public GroupActionDesigner()
        {
            this.AllowDrop = false;

            copyBinding = new CommandBinding(ApplicationCommands.Copy, new ExecutedRoutedEventHandler(CopyExecuted), new CanExecuteRoutedEventHandler(CanCopyDeleteExecute));
            pasteBinding = new CommandBinding(ApplicationCommands.Paste, new ExecutedRoutedEventHandler(PasteExecuted), new CanExecuteRoutedEventHandler(CanPasteExecute));
            deleteBinding = new CommandBinding(ApplicationCommands.Delete, new ExecutedRoutedEventHandler(DeleteExecuted), new CanExecuteRoutedEventHandler(CanCopyDeleteExecute));
            // Custom commands only used to enable or disable the EnableBlackBox and Goto add
            // items; the actual row is created by OnMenuItemClicked through the menu item's Tag.
            addBlackBoxBinding = CreateCommandBinding("Enable BlackBox", "EnableBlackBox",
                (s, e) =>
                {
                },
                (s, e) =>
                {
                    // Disabled while this group already holds an EnableBlackBox sub-action.
                    e.CanExecute = !GroupActionRow.CheckSubActionExits(Adm1266ActionUIType.EnableBlackBox, null);
                });
            addGotoBinding = CreateCommandBinding("Goto...", "Goto",
                (s, e) =>
                {
                },
                (s, e) =>
                {
                    e.CanExecute = !GroupActionRow.CheckSubActionExits(Adm1266ActionUIType.Goto, null);
                });

            actionListBox.SeperatorStyle = null;
            actionListBox.Name = "ActionListBox";
            actionListBox.WrapAlways = true;
            actionListBox.ItemConverter = new DesignerBaseConverter();
            actionListBox.ItemContainerStyle.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(0, 2, 0, 2)));
            actionListBox.Margin = new Thickness(0, 0, 0, 0);
            actionListBox.SelectionChanged += actionListBox_SelectionChanged;

            // Three columns: the group title, the add button (at most 30 wide) and a stretched
            // one-pixel separator line.
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(textColumn);
            grid.ColumnDefinitions.Add(new ColumnDefinition() { MaxWidth = 30 });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            
            lbGroupName.FontSize = 14;
            lbGroupName.HorizontalAlignment = HorizontalAlignment.Left;
            lbGroupName.VerticalAlignment = VerticalAlignment.Center;
            lbGroupName.Foreground = new SolidColorBrush(Color.FromRgb(80, 160, 170));
            lbGroupName.SetValue(Grid.ColumnProperty, 0);
            grid.Children.Add(lbGroupName);
            
            ImageButton btnAdd = new ImageButton();
            btnAdd.Name = "BtnAdd";
            btnAdd.NormalImage = NormalAddImage;
            btnAdd.HoverImage = HoverAddImage;
            btnAdd.Click += (s, e) =>
            {
                ctDropDown.IsOpen = true;
            };
            Grid.SetColumn(btnAdd, 1);

            Rectangle line = new Rectangle();
            line.Fill = new SolidColorBrush(Color.FromRgb(93, 93, 93));
            line.Margin = new Thickness(0, 1, 0, 0);
            line.Height = 1;
            line.SetValue(Grid.ColumnProperty, 2);
            grid.Children.Add(line);            
            // Added after the line so the button is drawn above it where they overlap.
            grid.Children.Add(btnAdd);
            
            stackPanel.Children.Add(grid);
            stackPanel.Children.Add(actionListBox);

            ctDropDown = new ContextMenu();
            ctActionMenu = new ContextMenu();

            insertMenuItem = new MenuItem();
            insertMenuItem.Header = "Insert";
            ctActionMenu.Items.Add(insertMenuItem);

            // A null flag produces no add items here; the Insert submenu gets its items later,
            // once the group type is known.
            foreach (var item in this.CreateMenuItems(null, true, true, true))
            {
                ctActionMenu.Items.Add(item);
            }

            actionListBox.ContextMenu = ctActionMenu;
            // Registered with handledEventsToo set to true so clicks still reach OnMenuItemClicked
            // after a menu item's command has marked the event handled.
            ctDropDown.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnMenuItemClicked), true);
            ctActionMenu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnMenuItemClicked), true);
            this.AddHandler(ListBoxEx.ItemMovingEvent, new ListBoxEx.ItemMovingHandler(OnItemMoving));
            this.Loaded += GroupActionDesigner_Loaded;
            this.Unloaded += GroupActionDesigner_Unloaded;
            this.Content = stackPanel;
        }

        private static CommandBinding CreateCommandBinding(string text, string name, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            return new CommandBinding(new RoutedUICommand(text, name, typeof(GroupActionDesigner)), executed, canExecute);
        }

        protected override void OnDestory()
        {
            if (actionRows != null)
            {
                actionRows.Dispose();
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ContentAutomationPeer(this)
            {
                AutomationIdCallBack = () => lbGroupName.Content.ToString()
            };
        }

        void GroupActionDesigner_Loaded(object sender, RoutedEventArgs e)
        {
            // Context menus live in their own popup tree, so command routing from their items does
            // not pass through this control; each menu needs its own bindings. The control itself
            // only needs Copy, Paste and Delete for keyboard use.
            ctDropDown.CommandBindings.AddRange(new CommandBinding[] { copyBinding, pasteBinding, deleteBinding, addBlackBoxBinding, addGotoBinding });
            ctActionMenu.CommandBindings.AddRange(new CommandBinding[] { copyBinding, pasteBinding, deleteBinding, addBlackBoxBinding, addGotoBinding });
            this.CommandBindings.AddRange(new CommandBinding[] { copyBinding, pasteBinding, deleteBinding });
        }

        void GroupActionDesigner_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing on unload stops a later Loaded from adding the same bindings a second time.
            ctDropDown.CommandBindings.Clear();
            ctActionMenu.CommandBindings.Clear();
            this.CommandBindings.Clear();
        }

        void CanCopyDeleteExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = actionListBox.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Paste is allowed only for a still-active copied row that fits this group. Rows from a
        /// Loop group go only into a Loop group. Other rows go only into Enter or Exit groups.
        /// EnableBlackBox and Goto rows are never allowed in Exit, and are allowed in Enter only if
        /// that type is not already present. Example: copying a Goto into an Enter group that
        /// already has a Goto leaves Paste disabled.
        /// </summary>
        void CanPasteExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CopyActionRow != null && ClassStatic.IsActive(CopyActionRow))
            {
                if (CopyActionRow.Adm1266ActionRowParent.GroupStatus == (int)Adm1266ActionGroupType.Loop)
                {
                    e.CanExecute = GroupActionRow.GroupStatus == (int)Adm1266ActionGroupType.Loop;
                }
                else
                {
                    e.CanExecute = GroupActionRow.GroupStatus == (int)Adm1266ActionGroupType.Enter ||
                                    GroupActionRow.GroupStatus == (int)Adm1266ActionGroupType.Exit;

                    if (e.CanExecute && (CopyActionRow.ActionUIType == Adm1266ActionUIType.EnableBlackBox || CopyActionRow.ActionUIType == Adm1266ActionUIType.Goto))
                    {
                        if (CopyActionRow.ActionUIType == Adm1266ActionUIType.EnableBlackBox || CopyActionRow.ActionUIType == Adm1266ActionUIType.Goto)
                        {
                            if (GroupActionRow.GroupStatus == (int)Adm1266ActionGroupType.Exit)
                            {
                                e.CanExecute = false;
                                return;
                            }
                        }

                        // ActionRows holds only this group's children, so this checks for a
                        // duplicate type within the target group alone.
                        bool exits = ActionRows.Any(r => (r.DataRow as Adm1266ActionRow).ActionUIType == CopyActionRow.ActionUIType);
                        e.CanExecute = !exits;
                    }
                }
            }
            else
            {
                e.CanExecute = false;
            }
        }
        
        void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Removing the selected row drops it from the filtered list, so the next selected item
            // comes up. The loop ends once nothing is selected.
            while (actionListBox.SelectedItem != null)
            {
                Adm1266ActionRow actionRow = (actionListBox.SelectedItem as ObservableDataRow).DataRow as Adm1266ActionRow;
                ClassStatic.DbWrapper.DsPrj.Adm1266Action.RemoveAdm1266ActionRow(actionRow);
            }
        }

        void PasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The copy is re-parented to this group, which makes it match the filter of ActionRows
            // so it can be found and moved.
            Adm1266ActionRow actionRow = CopyActionRow.Copy();
            actionRow.Adm1266ActionRowParent = GroupActionRow;

            // Only a paste from the right-click menu with a selection inserts at the selected
            // index. Pastes from the keyboard or the drop-down keep the position the table gives
            // the new row.
            if (sender == ctActionMenu && actionListBox.SelectedItem != null)
            {
                int index = ActionRows.IndexOf(ObservableDataRow.GetOrCreate(actionRow));
                int newIndex = actionListBox.SelectedIndex;
                ActionRows.Move(index, newIndex);
            }
            // Run after every insertion so that any placement just made is followed by the
            // EnableBlackBox and Goto ordering calls.
            MoveActionToFirst(GroupActionRow, Adm1266ActionUIType.EnableBlackBox);
            MoveActionToLast(GroupActionRow, Adm1266ActionUIType.Goto);
            
        }

        void CopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (actionListBox.SelectedItem != null)
            {
                CopyActionRow = (actionListBox.SelectedItem as ObservableDataRow).DataRow as Adm1266ActionRow;
            }
        }

        /// <summary>
        /// Drag reordering inside the list is applied to the underlying table, then the
        /// EnableBlackBox/Goto ordering calls run again. The event is marked handled so the list
        /// box does not move the item itself.
        /// </summary>
        void OnItemMoving(object sender, ListBoxEx.ItemMovingRoutedEventArgs e)
        {
            if (e.OriginalSource == actionListBox)
            {
                actionRows.Move(e.OldIndex, e.NewIndex);
                MoveActionToFirst(GroupActionRow, Adm1266ActionUIType.EnableBlackBox);
                MoveActionToLast(GroupActionRow, Adm1266ActionUIType.Goto);
                
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keeps each item's designer in editing mode exactly while its container is selected;
        /// nothing happens while the list disallows selection.
        /// </summary>
        protected void actionListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (actionListBox.AllowSelection)
            {
                for (int i = 0; i < actionListBox.Items.Count; i++)
                {
                    ObservableDataRow item = actionListBox.Items[i] as ObservableDataRow;

                    ListBoxItem listBoxItem = actionListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                    DesignerBase itemDesigner = actionListBox.GetContainer<DesignerBase>(item);
                    if (itemDesigner != null)
                    {
                        itemDesigner.IsEditing = listBoxItem.IsSelected;
                    }
                }
            }
        }

        void OnMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // Only add-action items carry a factory in Tag. Copy, Paste, Delete and the Insert
            // header have none, so they fall through here and act through their commands.
            Func<Adm1266ActionRow> func = (e.OriginalSource as MenuItem).Tag as Func<Adm1266ActionRow>;
            if (func != null)
            {
                Adm1266ActionRow actionRow =  func();                                

                // Parenting the new row to this group is what makes it appear in ActionRows, which
                // the following IndexOf relies on.
                actionRow.Adm1266ActionRowParent = GroupActionRow;

                // A click inside the Insert submenu reports insertMenuItem as Source, so the new
                // row is moved to the selected position. The drop-down leaves it where the table
                // placed it.
                if (e.Source == insertMenuItem && actionListBox.SelectedIndex >= 0)
                {                                        
                    int newIndex = actionListBox.SelectedIndex;
                    int index = ActionRows.IndexOf(ObservableDataRow.GetOrCreate(actionRow));
                    ActionRows.Move(index, newIndex);
                }
                MoveActionToFirst(GroupActionRow, Adm1266ActionUIType.EnableBlackBox);
                MoveActionToLast(GroupActionRow, Adm1266ActionUIType.Goto);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                // DataContext is expected to wrap an Adm1266ActionRow. Its GroupStatus must be
                // Enter, Loop or Exit; any other value throws below.
                Adm1266ActionRow groupActionRow = (Adm1266ActionRow)(System.Data.DataRow)(ObservableDataRow)this.DataContext;
                if (groupActionRow != null)
                {
                    Adm1266ActionGroupType type = (Adm1266ActionGroupType)groupActionRow.GroupStatus;

                    string groupName = null;
                    if (type == Adm1266ActionGroupType.Enter)
                    {
                        groupName = "Enter Action";
                    }
                    else if (type == Adm1266ActionGroupType.Loop)
                    {
                        groupName = "Loop Action";
                    }
                    else if (type == Adm1266ActionGroupType.Exit)
                    {
                        groupName = "Exit Action";
                    }
                    else 
                    {
                        throw new InvalidOperationException();
                    }

                    // Loop groups get only the If* flags. Enter and Exit groups replace them with
                    // rail, GPIO/PDIO, variable, timer and signal actions, and Enter alone adds
                    // EnableBlackBox.
                    ActionMenuFlag menuFlag = ActionMenuFlag.IfAnd | ActionMenuFlag.IfOr | ActionMenuFlag.IfMonitor | ActionMenuFlag.IfOkFor;
                    if (type != Adm1266ActionGroupType.Loop)
                    {
                        menuFlag = ActionMenuFlag.EnableRail | ActionMenuFlag.DisableRail | ActionMenuFlag.SetGpioPdio |
                                    ActionMenuFlag.SetVar | ActionMenuFlag.SetTimer | ActionMenuFlag.StartTimer | ActionMenuFlag.StopTimer | ActionMenuFlag.SetSignal;

                        if (type == Adm1266ActionGroupType.Enter)
                        {
                            menuFlag |= ActionMenuFlag.EnableBlackBox;
                        }
                    }

                    // The drop-down also lists Copy, Paste and Delete. The Insert submenu gets
                    // only the add items, since the right-click menu already shows those three
                    // commands.
                    ctDropDown.ItemsSource = CreateMenuItems(menuFlag, true, true, true);
                    insertMenuItem.ItemsSource = CreateMenuItems(menuFlag, false, false, false);
                    lbGroupName.Content = groupName;
                    lbGroupName.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    // The title column is fixed at 100 units whatever the measured title width is.
                    textColumn.Width = new GridLength(100);
                    
                    // The filter compares each row's parent with this group row, so the list shows
                    // exactly this group's children.
                    actionRows = new ObservableDataTable(ClassStatic.DbWrapper.DsPrj.Adm1266Action, null,
                                                                r => (r as Adm1266ActionRow).Adm1266ActionRowParent == groupActionRow);

                    actionListBox.ItemsSource = actionRows;
                }
            }
        }

        /// <summary>
        /// Lazy iterator: add-action items for the given flags first, then the optional Copy, Paste
        /// and Delete items in that order. EnableBlackBox and Goto items get the custom commands so
        /// their enabled state follows the group's existing sub-actions.
        /// </summary>
        IEnumerable<MenuItem> CreateMenuItems(ActionMenuFlag? menuFlag, bool copy, bool paste, bool delete)
        {
            if (menuFlag != null)
            {
                foreach (var item in ActionMenuFactory.CreateAddActionMenu(menuFlag.Value))
                {
                    if (item.Name == ActionMenuFlag.EnableBlackBox.ToString())
                    {
                        item.Command = this.addBlackBoxBinding.Command;
                    }
                    else if (item.Name == ActionMenuFlag.Goto.ToString())
                    {
                        item.Command = this.addGotoBinding.Command;
                    }
                    yield return item;
                }
            }

            if (copy)
            {
                MenuItem menuItem = new MenuItem();
                menuItem.Header = "Copy";
                menuItem.Command = ApplicationCommands.Copy;
                yield return menuItem;
            }

            if (paste)
            {
                MenuItem menuItem = new MenuItem();
                menuItem.Header = "Paste";
                menuItem.Command = ApplicationCommands.Paste;
                yield return menuItem;
            }

            if (delete)
            {
                MenuItem menuItem = new MenuItem();
                menuItem.Header = "Delete";
                menuItem.Command = ApplicationCommands.Delete;
                yield return menuItem;
            }
        }

        /// <summary>
        /// Requires DataContext to be an ObservableDataRow that wraps an Adm1266ActionRow.
        /// </summary>
        public Adm1266ActionRow GroupActionRow
        {
            get
            {
                return (Adm1266ActionRow)(this.DataContext as ObservableDataRow).DataRow;
            }
        }

        public ObservableDataTable ActionRows
        {
            get { return actionRows; }
            set { actionRows = value; }
        }
    }
}
