/*
 * Shows the actions of one sequencer step inside a scroll viewer. Setting StepRow raises
 * OnPropertyChanged, which calls LoadStep to put that step's action list into the content control.
 * Each step's list is built once by GetOrCreateActionList and cached, so switching back to a step
 * reuses it. A cache entry is dropped when its step row is deleted, and the whole cache is cleared
 * when the project closes. Mouse-down and Escape clear selections in the child lists, except the
 * group list under the pointer.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Windows.Controls;
using System.ComponentModel;

namespace Super_Sequencer_Designer
{
    public class Adm1266ActionView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private ScrollViewer scrollView = new ScrollViewer();
        private ContentControl scrollViewContent = new ContentControl();
        /// <summary>
        /// One list per step row, so going back to a step reuses its list instead of rebuilding it.
        /// </summary>
        private Dictionary<DataSetPrj.Adm1266StepRow, GroupActionListBoxEx> actionCache = new Dictionary<DataSetPrj.Adm1266StepRow, GroupActionListBoxEx>();
    
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(DataSetPrj.Adm1266StepRow), typeof(Adm1266ActionView));

        public Adm1266ActionView()
        {
            {
                // Local overrides of the system highlight brushes make selected items light grey
                // with black text. ControlBrushKey gets the same brush, so an unfocused selection
                // looks the same as a focused one.
                Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush(Color.FromRgb(0xee, 0xee, 0xee)));
                Resources.Add(SystemColors.ControlBrushKey, FindResource(SystemColors.HighlightBrushKey));
                Resources.Add(SystemColors.HighlightTextBrushKey, Brushes.Black);
                FontFamily = new FontFamily("Consolas");
                SnapsToDevicePixels = true;

                Content = scrollView;
                scrollView.Content = scrollViewContent;
                // Starts empty until a step is set.
                LoadStep(null);
               
                DataRowChangeEventHandler stepDeletedHandler = (s, e) => actionCache.Remove((e.Row as DataSetPrj.Adm1266StepRow));
                // The step table is read from DsPrj when each project opens and again when it
                // closes, so the delete handler is attached to and removed from that project's
                // table.
                ClassStatic.DbWrapper.projectOpened += () => ClassStatic.DbWrapper.DsPrj.Adm1266Step.RowDeleted += stepDeletedHandler;
                ClassStatic.DbWrapper.projectClosing += () =>
                {
                    ClassStatic.DbWrapper.DsPrj.Adm1266Step.RowDeleted -= stepDeletedHandler;
                    actionCache.Clear();
                    // The shared row cache is cleared together with the step cache, so lists from
                    // the closed project do not outlive it.
                    ObservableDataRow.CleanCache();
                };
                ClassStatic.DbWrapper.PropertyChanged += (s, e) =>
                {
                    // While debugging on hardware, the whole action list is disabled so it cannot
                    // be edited.
                    if (e.PropertyName == ClassStatic.DbWrapper.IsDebuggingOnHardwarePropertyName)
                        scrollViewContent.IsEnabled = !ClassStatic.DbWrapper.IsDebuggingOnHardware;
                };
            }
        }

        public ListBoxEx GetOrCreateActionList(DataSetPrj.Adm1266StepRow stepRow)
        {
            GroupActionListBoxEx ret;
            if (!actionCache.TryGetValue(stepRow, out ret))
            {
                ret = new GroupActionListBoxEx();
                ret.WrapAlways = true;
                ret.ItemConverter = new DesignerBaseConverter();
                ret.ItemContainerStyle.Setters.Add(new Setter(PaddingProperty, new Thickness(0, 5, 10, 5)));
                ret.Margin = new Thickness(20, 0, 0, 0);
                ret.AllowSelection = false;
                ret.AllowDragItem = false;
                // The filter keeps actions of this step only. It hides rows with GroupStatus 2
                // unless ENABLE_ADM1266_SEQUENCE_EXIT_ACTION is set.
                ret.ItemsSource = new ObservableDataTable(ClassStatic.DbWrapper.DsPrj.Adm1266Action,
                    null,
                    r =>
                    {
                        var row = r as DataSetPrj.Adm1266ActionRow;

                        return row.Adm1266StepRow == stepRow && (ClassStatic.ENABLE_ADM1266_SEQUENCE_EXIT_ACTION || row.GroupStatus != 2);
                    });
                actionCache.Add(stepRow, ret);
            }
            return ret;
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only a change of Step reloads the content. Other property changes pass through.
            if (e.Property == StepProperty)
                LoadStep(StepRow);
        }
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            ListBoxEx excludedList = null;
            // Walks up from the clicked element. The first ListBoxEx whose data context wraps an
            // action row of UI type Group is kept out of the clearing, so its selection survives.
            foreach (DependencyObject obj in (e.OriginalSource as DependencyObject).GetUpTree())
                if (obj is ListBoxEx)
                {
                    var x = obj as ListBoxEx;
                    if (!(x.DataContext is ObservableDataRow))
                        continue;
                    
                    var actionRow = (x.DataContext as ObservableDataRow).DataRow as DataSetPrj.Adm1266ActionRow;
                    if (actionRow != null && actionRow.ActionUIType == Adm1266ActionUIType.Group)
                    {
                        excludedList = obj as ListBoxEx;
                        break;
                    }
                }
                // allow group selection if mouse down on an adorner
                else if ((obj is AdornerLayer
                    || obj.ToString().EndsWith("PopupRoot")
                    || (obj is ImageButton))
                    || (e.OriginalSource is Visual
                        && scrollViewContent.Content != null
                        && !(scrollViewContent.Content as Visual).IsAncestorOf(e.OriginalSource as DependencyObject)))
                    return;
            // Runs after the walk: with no excluded list, every child list is cleared.
            CleanSelection(excludedList);
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Escape)
                CleanSelection();
        }
        private void CleanSelection(ListBoxEx exclude = null)
        {
            // With no step loaded the content is null, and nothing is cleared.
            var currentList = scrollViewContent.Content as ListBoxEx;

            if (currentList != null)
                foreach (var item in currentList.Items)
                {
                    var target = currentList.ItemContainerGenerator.ContainerFromItem(item);
                    // Takes the first ListBoxEx found in each item container's subtree as that
                    // item's child list.
                    var childList = target.GetSubTreeFlat()
                        .Select(o => o as ListBoxEx)
                        .FirstOrDefault(o => o != null);
                    if (childList != null && childList != exclude)
                        childList.UnselectAll();
                }
                
        }
        public void LoadStep(DataSetPrj.Adm1266StepRow stepRow)
        {
            // A null step clears the view. Any other step shows its cached list, creating it on
            // first use.
            scrollViewContent.Content = stepRow == null ? null : GetOrCreateActionList(stepRow);
        }

        public DataSetPrj.Adm1266StepRow StepRow
        {
            get { return (DataSetPrj.Adm1266StepRow)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }
    }
}
