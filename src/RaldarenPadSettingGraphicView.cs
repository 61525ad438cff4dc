using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// The chip pictures of the open project, one RaldarenPadSettingGraphicControl per device,
    /// side by side. SelectedPads holds the pads selected in the picture: a click on a pad selects
    /// it alone, a Ctrl+click adds or removes it, a click elsewhere clears the selection. Changes
    /// made to SelectedPads from outside show in the picture as well.
    /// </summary>
    public class RaldarenPadSettingGraphicView : UserControl, IDisposable
    {
        private ScrollViewer scrollViewer = new ScrollViewer();
        private WrapPanel devicePanel = new WrapPanel();
        private bool m_disposed;

        public RaldarenPadSettingGraphicView()
        {
            SelectedPads = new ObservableCollection<DataSetPrj.PadRow>();
            SelectedPads.CollectionChanged += SelectedPads_CollectionChanged;

            scrollViewer.Background = System.Windows.Media.Brushes.White;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.Content = devicePanel;
            scrollViewer.PreviewMouseLeftButtonDown += scrollViewer_PreviewMouseLeftButtonDown;
            this.Content = scrollViewer;

            // These events hold a reference to this view until Dispose unhooks them.
            ClassStatic.DbWrapper.projectOpened += ReloadDevices;
            ClassStatic.DbWrapper.projectClosing += ClearDevices;
            ClassStatic.DbWrapper.deviceAdded += DbWrapper_deviceAdded;
            ClassStatic.DbWrapper.deviceDeleted += ReloadDevices;

            ReloadDevices();
        }

        ~RaldarenPadSettingGraphicView()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    ClassStatic.DbWrapper.projectOpened -= ReloadDevices;
                    ClassStatic.DbWrapper.projectClosing -= ClearDevices;
                    ClassStatic.DbWrapper.deviceAdded -= DbWrapper_deviceAdded;
                    ClassStatic.DbWrapper.deviceDeleted -= ReloadDevices;
                    ClearDevices();
                }
                m_disposed = true;
            }
        }

        public ObservableCollection<DataSetPrj.PadRow> SelectedPads { get; private set; }

        private void DbWrapper_deviceAdded(DataSetPrj.DeviceRow devRow)
        {
            ReloadDevices();
        }

        /// <summary>
        /// Builds the pictures again for the active devices of the open project, and drops pads
        /// of devices that are gone from the selection.
        /// </summary>
        private void ReloadDevices()
        {
            ClearPictures();
            if (ClassStatic.DbWrapper.DsPrj == null)
                return;

            foreach (DataSetPrj.DeviceRow devRow in ClassStatic.DbWrapper.DsPrj.Device.Where(d => ClassStatic.IsActive(d)))
            {
                var picture = new RaldarenPadSettingGraphicControl(devRow);
                picture.Margin = new Thickness(10);
                devicePanel.Children.Add(picture);
            }

            foreach (var padRow in SelectedPads.Where(p => GetPicture(p) == null).ToArray())
                SelectedPads.Remove(padRow);
            ShowSelection();
        }

        private void ClearDevices()
        {
            ClearPictures();
            SelectedPads.Clear();
        }

        private void ClearPictures()
        {
            foreach (RaldarenPadSettingGraphicControl picture in devicePanel.Children)
                picture.Dispose();
            devicePanel.Children.Clear();
        }

        private RaldarenPadSettingGraphicControl GetPicture(DataSetPrj.PadRow padRow)
        {
            return devicePanel.Children.OfType<RaldarenPadSettingGraphicControl>()
                .FirstOrDefault(c => c.PrjDeviceRow.GetPadsThatHaveProperties().Contains(padRow));
        }

        private void SelectedPads_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowSelection();
        }

        /// <summary>
        /// Makes each picture's highlighters match SelectedPads. Pads the pictures do not draw are
        /// skipped.
        /// </summary>
        private void ShowSelection()
        {
            foreach (RaldarenPadSettingGraphicControl picture in devicePanel.Children)
            {
                var drawnPads = picture.PrjDeviceRow.GetPadsThatHaveProperties().ToArray();
                var shown = picture.GetSelections().ToArray();
                var wanted = SelectedPads.Where(p => drawnPads.Contains(p)).ToArray();
                foreach (var padRow in shown.Except(wanted))
                    picture.RemoveSelection(padRow);
                foreach (var padRow in wanted.Except(shown))
                    picture.AddSelection(padRow);
            }
        }

        private void scrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press on a scroll bar lies outside the viewport and leaves the selection alone.
            var location = e.GetPosition(scrollViewer);
            if (location.X > scrollViewer.ViewportWidth || location.Y > scrollViewer.ViewportHeight)
                return;

            var screenPoint = scrollViewer.PointToScreen(location);
            DataSetPrj.PadRow hitPad = null;
            foreach (RaldarenPadSettingGraphicControl picture in devicePanel.Children)
            {
                Rect bound;
                if (picture.HitTest(screenPoint, out hitPad, out bound))
                    break;
            }

            bool isCtrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            if (isCtrl)
            {
                if (hitPad == null)
                    return;
                if (SelectedPads.Contains(hitPad))
                    SelectedPads.Remove(hitPad);
                else
                    SelectedPads.Add(hitPad);
                return;
            }

            // Only the difference is changed, so a click on the one selected pad changes nothing.
            foreach (var padRow in SelectedPads.Where(p => p != hitPad).ToArray())
                SelectedPads.Remove(padRow);
            if (hitPad != null && !SelectedPads.Contains(hitPad))
                SelectedPads.Add(hitPad);
        }
    }
}
