using System;
using System.Windows.Forms;

namespace Super_Sequencer_Designer {
    /// <summary>
    /// Classic throwable service-locator instance.
    /// </summary>
    public class DialogService {
        /// <summary>
        /// Fills Instance before first use, so callers get the form-backed service until Instance
        /// is replaced.
        /// </summary>
        static DialogService() {
            Instance = new DialogService();
        }
        /// <summary>
        /// Shows the firmware form modally, owned by the main window, after
        /// UpdateFirmwareList(isBin) fills its list.
        /// </summary>
        public virtual string GetFirmwareSelection(bool isBin) {
            using (var ff = new FormAdm1266FirmwareSelection()) {
                ff.UpdateFirmwareList(isBin);
                if (ff.ShowDialog(ClassStatic.MainWindow) == DialogResult.OK)
                    return ff.SelectedFirmwarePath;
            }
            // Any result other than OK yields null, so callers must treat null as no selection.
            return null;
        }
        /// <summary>
        /// Instance of the dialog service to be used. Simple throwable service-locator
        /// </summary>
        public static DialogService Instance { get; set; }
    }

    /// <summary>
    /// Can be assigned to Instance so firmware requests are answered by a delegate instead of a
    /// dialog.
    /// </summary>
    public class CallBackDialogService : DialogService {
        private readonly Func<bool, string> _fwSelector;
        public CallBackDialogService(Func<bool, string> fwSelector) {
            _fwSelector = fwSelector;
        }
        /// <summary>
        /// Passes isBin straight to the delegate and returns its result unchanged.
        /// </summary>
        public override string GetFirmwareSelection(bool isBin) {
            return _fwSelector.Invoke(isBin);
        }
    }
}
