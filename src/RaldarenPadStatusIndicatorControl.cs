using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// A small box that shows the status of one pad (PadRow). The flags given to the constructor
    /// choose which states count: over-voltage warning, limit warning and fault (isPlus, isLimit,
    /// isVmax), the same three on the under-voltage side (isMinus, isVbias, isPsrr), the digital
    /// level (isDigital), and whether fault states are shown at all (isFault). The content is
    /// built from PadStatus by the tag factory, or by the default PadStatusBrushConverter, and is
    /// built again whenever PadStatus is raised: on a PadRow change, after each pad status read,
    /// or through RaisePropertyChanged.
    /// </summary>
    public class RaldarenPadStatusIndicatorControl : ContentControlEx, IDisposable, INotifyPropertyChanged
    {
        public static readonly DependencyProperty PadRowProperty = DependencyProperty.Register("PadRow",
            typeof(DataSetPrj.PadRow), typeof(RaldarenPadStatusIndicatorControl), new PropertyMetadata(null, PadRow_Changed));

        private const string PadStatusPropertyName = "PadStatus";

        private bool m_disposed;
        private PadStatus m_shownStates = PadStatus.None;
        private Func<PadStatus, object> m_fillFactory;

        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };

        /// <summary>
        /// tag builds the content for a status; null takes the default converter, whose fill
        /// stretches over the whole box. isFromPadSettingUI is taken as the callers pass it and
        /// changes nothing here.
        /// </summary>
        public RaldarenPadStatusIndicatorControl(bool isPlus, bool isMinus, bool isVbias, bool isLimit, bool isPsrr, bool isVmax, bool isDigital, bool isFault, Func<PadStatus, object> tag, bool isFromPadSettingUI = false)
        {
            if (isPlus) m_shownStates |= PadStatus.OvWarning;
            if (isLimit) m_shownStates |= PadStatus.OvLimitWarning;
            if (isVmax && isFault) m_shownStates |= PadStatus.OvFault;
            if (isMinus) m_shownStates |= PadStatus.UvWarning;
            if (isVbias) m_shownStates |= PadStatus.UvLimitWarning;
            if (isPsrr && isFault) m_shownStates |= PadStatus.UvFault;
            if (isDigital) m_shownStates |= PadStatus.High | PadStatus.Low;

            m_fillFactory = tag ?? new PadStatusBrushConverter() { StretchContent = true }.GetFillContent;

            // A box gets a one-pixel border once a BorderBrush is given.
            BorderThickness = new Thickness(1);
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;

            SetBinding(ContentProperty, new Binding(PadStatusPropertyName)
            {
                Source = this,
                Mode = BindingMode.OneWay,
                Converter = new LambdaConverter((value, targetType, parameter) => m_fillFactory((PadStatus)value)),
            });

            ClassStatic.DbWrapper.padStatusUpdated += DbWrapper_padStatusUpdated;
        }

        ~RaldarenPadStatusIndicatorControl()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer path leaves ClassStatic and the bindings alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    ClassStatic.DbWrapper.padStatusUpdated -= DbWrapper_padStatusUpdated;
                    BindingOperations.ClearAllBindings(this);
                }
                m_disposed = true;
            }
        }

        public DataSetPrj.PadRow PadRow
        {
            get { return (DataSetPrj.PadRow)GetValue(PadRowProperty); }
            set { SetValue(PadRowProperty, value); }
        }

        /// <summary>
        /// The chosen states the pad is in, read from its last status read. A pad with no reading
        /// on any chosen part is Off, and one that is in none of the chosen states is Ok. None
        /// means there is no pad, or no state was chosen.
        /// </summary>
        public PadStatus PadStatus
        {
            get
            {
                var padRow = PadRow;
                if (padRow == null || m_shownStates == PadStatus.None)
                    return PadStatus.None;

                PadStatus status = PadStatus.None;
                bool isRead = false;
                if (HasAny(PadStatus.OvFault | PadStatus.UvFault))
                    status |= GetSupplyStatus(padRow.GetFaultStatus(), PadStatus.OvFault, PadStatus.UvFault, ref isRead);
                if (HasAny(PadStatus.OvLimitWarning | PadStatus.UvLimitWarning))
                    status |= GetSupplyStatus(padRow.GetAdcWarningStatus(), PadStatus.OvLimitWarning, PadStatus.UvLimitWarning, ref isRead);
                if (HasAny(PadStatus.OvWarning | PadStatus.UvWarning))
                    status |= GetSupplyStatus(padRow.GetWarningStatus(), PadStatus.OvWarning, PadStatus.UvWarning, ref isRead);
                if (HasAny(PadStatus.High | PadStatus.Low))
                {
                    var digitalStatus = padRow.GetDigitalStatus();
                    if (digitalStatus == DigitalPadDisplayStatus.HIGH)
                        status |= PadStatus.High;
                    else if (digitalStatus == DigitalPadDisplayStatus.LOW)
                        status |= PadStatus.Low;
                    if (digitalStatus != DigitalPadDisplayStatus.NA)
                        isRead = true;
                }

                status &= m_shownStates;
                if (!isRead)
                    return PadStatus.Off;
                return status == PadStatus.None ? PadStatus.Ok : status;
            }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool HasAny(PadStatus states)
        {
            return (m_shownStates & states) != PadStatus.None;
        }

        private static PadStatus GetSupplyStatus(SupplyPadDisplayStatus supplyStatus, PadStatus ov, PadStatus uv, ref bool isRead)
        {
            PadStatus status = PadStatus.None;
            if (supplyStatus != SupplyPadDisplayStatus.NA)
                isRead = true;
            if (ClassStatic.HasFlag(supplyStatus, SupplyPadDisplayStatus.OV))
                status |= ov;
            if (ClassStatic.HasFlag(supplyStatus, SupplyPadDisplayStatus.UV))
                status |= uv;
            return status;
        }

        private static void PadRow_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RaldarenPadStatusIndicatorControl).RaisePropertyChanged(PadStatusPropertyName);
        }

        private void DbWrapper_padStatusUpdated()
        {
            RaisePropertyChanged(PadStatusPropertyName);
        }

        /// <summary>
        /// Colours a status: red for a fault, orange for a limit warning, yellow for a warning,
        /// yellow-green for Ok or High, gray for Low or Off, nothing for None.
        /// </summary>
        public class PadStatusBrushConverter
        {
            private const double DotSize = 8;

            /// <summary>
            /// True: the fill covers the whole box. False: it is a small square in the middle.
            /// </summary>
            public bool StretchContent { get; set; }

            public object GetFillContent(PadStatus padStatus)
            {
                Brush brush;
                if (ClassStatic.HasFlag(padStatus, PadStatus.OvFault) || ClassStatic.HasFlag(padStatus, PadStatus.UvFault))
                    brush = Brushes.Red;
                else if (ClassStatic.HasFlag(padStatus, PadStatus.OvLimitWarning) || ClassStatic.HasFlag(padStatus, PadStatus.UvLimitWarning))
                    brush = Brushes.Orange;
                else if (ClassStatic.HasFlag(padStatus, PadStatus.OvWarning) || ClassStatic.HasFlag(padStatus, PadStatus.UvWarning))
                    brush = Brushes.Yellow;
                else if (ClassStatic.HasFlag(padStatus, PadStatus.Ok) || ClassStatic.HasFlag(padStatus, PadStatus.High))
                    brush = Brushes.YellowGreen;
                else if (ClassStatic.HasFlag(padStatus, PadStatus.Low) || ClassStatic.HasFlag(padStatus, PadStatus.Off))
                    brush = Brushes.Gray;
                else
                    brush = Brushes.Transparent;

                var fill = new ContentControlEx() { Background = brush };
                if (StretchContent)
                {
                    fill.HorizontalAlignment = HorizontalAlignment.Stretch;
                    fill.VerticalAlignment = VerticalAlignment.Stretch;
                }
                else
                {
                    fill.HorizontalAlignment = HorizontalAlignment.Center;
                    fill.VerticalAlignment = VerticalAlignment.Center;
                    fill.Width = DotSize;
                    fill.Height = DotSize;
                }
                return fill;
            }
        }
    }
}
