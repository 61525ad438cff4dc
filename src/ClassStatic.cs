using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// The program's shared settings, instances and helpers. Several helpers are extension
    /// methods (EnqueueRange, ToDisplayString, ToTruncatedString, ApplyUnifiedStyle and the other
    /// grid helpers).
    /// </summary>
    public static class ClassStatic
    {
        #region Constants and flags

        public const string APP_NAME = "Super Sequencer Designer";

        public static readonly Size APP_SIZE = new Size(1280, 800);

        public static readonly Color DGV_HEADER_BG_COLOR = Color.FromArgb(221, 227, 235);
        public static readonly Color DGV_SEL_BACK_COLOR = Color.FromArgb(196, 220, 247);
        public static readonly Color DGV_SEL_FORE_COLOR = Color.Black;
        /// <summary>
        /// Dark, because the menu text is white.
        /// </summary>
        public static readonly Color MENU_BG_COLOR = Color.FromArgb(40, 56, 78);
        public static readonly Color MENU_SEL_ITEM_BG_COLOR = Color.FromArgb(66, 92, 126);
        public static readonly Color PROPERTYGRID_LINE_COLOR = Color.FromArgb(221, 227, 235);

        public const bool SUPPORT_ADM1260 = true;
        public const bool SUPPORT_ADM1266 = true;

        public const bool ENABLE_ADM1266_AB_MEMORY = true;
        public const bool ENABLE_ADM1266_BLACKBOX_SETTINGS = true;
        public const bool ENABLE_ADM1266_FAN = true;
        public const bool ENABLE_ADM1266_LOGIC = true;
        public const bool ENABLE_ADM1266_MARGINING = true;
        public const bool ENABLE_ADM1266_MFR = true;
        public const bool ENABLE_ADM1266_PASSWORD = true;
        public const bool ENABLE_ADM1266_REG_VIEW_MENU = true;
        public const bool ENABLE_ADM1266_SEQUENCE_EXIT_ACTION = true;

        /// <summary>
        /// Passed to the compiler by the hex menus; when true it also writes its debug files.
        /// </summary>
        public static readonly bool GenerateDebugData = false;

        /// <summary>
        /// ADM1266 firmware (major.minor) that this application version works with, keyed by
        /// Application.ProductVersion.
        /// </summary>
        public static readonly Dictionary<string, List<string>> SupportedAdm1266Firmware = new Dictionary<string, List<string>>()
        {
            { Application.ProductVersion, new List<string>() { "1.14" } },
        };

        /// <summary>
        /// The configuration data versions (byte 21 of the stored project) written by each
        /// application version. This version writes 0x0A.
        /// </summary>
        public static readonly Dictionary<string, List<int>> SupportedAdm1266HexData = new Dictionary<string, List<int>>()
        {
            { Application.ProductVersion, new List<int>() { 0x0A } },
        };

        private static float? m_dpiScaler;

        /// <summary>
        /// Screen DPI relative to 96, so 1.5 at 144 DPI. Read from the screen on first use, since
        /// static initialisers use it before any window exists.
        /// </summary>
        public static float DpiScaler
        {
            get
            {
                if (m_dpiScaler == null)
                {
                    using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        m_dpiScaler = g.DpiX / 96f;
                    }
                }
                return m_dpiScaler.Value;
            }
        }

        /// <summary>
        /// True while Ctrl, Alt and Shift are all held.
        /// </summary>
        public static bool CtlAltShiftPressed
        {
            get
            {
                Keys keys = Keys.Control | Keys.Alt | Keys.Shift;
                return (Control.ModifierKeys & keys) == keys;
            }
        }

        #endregion

        #region Paths

        /// <summary>
        /// The per-user data folder, without a trailing backslash. Callers add "\Settings" and
        /// "\Project".
        /// </summary>
        public static readonly string APP_DATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + APP_NAME;

        /// <summary>
        /// File name of the application settings in the Settings folder.
        /// </summary>
        public const string APP_SETTING_FILE = "AppSettings.xml";

        #endregion

        #region Idle queue

        /// <summary>
        /// Actions run one per Application.Idle (see Program.Main).
        /// </summary>
        public static readonly Queue<Action> IdleActionQueue = new Queue<Action>();

        /// <summary>
        /// Enqueues the item unless the queue already holds it; for delegates that means the same
        /// target and method.
        /// </summary>
        public static void EnqueueIfNotContained<T>(Queue<T> queue, T item)
        {
            if (!queue.Contains(item))
            {
                queue.Enqueue(item);
            }
        }

        public static void EnqueueRange<T>(this Queue<T> queue, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                queue.Enqueue(item);
            }
        }

        #endregion

        #region Instances

        /// <summary>
        /// Set by FormMain's constructor; null until then.
        /// </summary>
        public static FormMain MainWindow;

        #endregion

        #region Progress

        /// <summary>
        /// One progress level: a range, its value and its text.
        /// </summary>
        public class ProgressLevel
        {
            public int Min;
            public int Max;
            public int Value;
            public string Text;
        }

        /// <summary>
        /// The open progress levels, innermost on top. InitProgress opens a level and
        /// HideProgress(true) closes it and shows the level under it again, so a job that runs
        /// inside another (a compile during a project read) leaves the outer bar as it was.
        /// Cleared when a project closes.
        /// </summary>
        public static readonly Stack<ProgressLevel> ProgressItem = new Stack<ProgressLevel>();

        public static void InitProgress(int min, int max, string text)
        {
            ProgressLevel level = new ProgressLevel() { Min = min, Max = max, Value = min, Text = text };
            ProgressItem.Push(level);
            ShowProgressLevel(level);
        }

        public static void SetProgressText(string text)
        {
            if (ProgressItem.Count == 0)
            {
                return;
            }
            ProgressItem.Peek().Text = text;
            if (MainWindow != null)
            {
                MainWindow.SetProgressText(text);
            }
        }

        public static void SetProgressValue(int value)
        {
            if (ProgressItem.Count == 0)
            {
                return;
            }
            ProgressItem.Peek().Value = value;
            if (MainWindow != null)
            {
                MainWindow.SetProgressValue(value);
            }
        }

        /// <summary>
        /// Callers pass whether they opened a level; false does nothing. True closes the current
        /// level and shows the one under it, or hides the bar when none is left.
        /// </summary>
        public static void HideProgress(bool hide)
        {
            if (!hide)
            {
                return;
            }
            if (ProgressItem.Count > 0)
            {
                ProgressItem.Pop();
            }
            if (ProgressItem.Count > 0)
            {
                ShowProgressLevel(ProgressItem.Peek());
            }
            else if (MainWindow != null)
            {
                MainWindow.HideProgress();
            }
        }

        /// <summary>
        /// Invokes each handler of the event in turn, stepping the bar once per handler.
        /// </summary>
        public static void InvokeWithProgress(Delegate handlers, string text)
        {
            Delegate[] list = handlers.GetInvocationList();
            InitProgress(0, list.Length, text);
            try
            {
                for (int i = 0; i < list.Length; i++)
                {
                    try
                    {
                        list[i].DynamicInvoke();
                    }
                    catch (TargetInvocationException ex)
                    {
                        // The handler's own exception is passed on, not the reflection wrapper.
                        ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                    SetProgressValue(i + 1);
                }
            }
            finally
            {
                HideProgress(true);
            }
        }

        /// <summary>
        /// The bar belongs to the main window; without one (before FormMain exists) the levels are
        /// only tracked.
        /// </summary>
        private static void ShowProgressLevel(ProgressLevel level)
        {
            if (MainWindow == null)
            {
                return;
            }
            MainWindow.SetProgressRange(level.Min, level.Max);
            MainWindow.SetProgressValue(level.Value);
            MainWindow.ShowProgress(level.Text);
        }

        #endregion

        #region Binding helpers

        /// <summary>
        /// The member named by the selector, e.g. "PadUserName" for () => LogicRow.PadUserName.
        /// With fullPath the members are joined from the outermost one ("LogicRow.PadUserName").
        /// </summary>
        public static string GetPropertyPath<T>(Expression<Func<T>> selector, bool fullPath = false)
        {
            Expression body = selector.Body;
            if (body is UnaryExpression)
            {
                body = ((UnaryExpression)body).Operand;
            }
            MemberExpression member = (MemberExpression)body;
            string path = member.Member.Name;
            while (fullPath && member.Expression is MemberExpression)
            {
                member = (MemberExpression)member.Expression;
                path = member.Member.Name + "." + path;
            }
            return path;
        }

        public static System.Windows.PropertyPath CreatePropertyPath<T>(Expression<Func<T>> selector)
        {
            return new System.Windows.PropertyPath(GetPropertyPath(selector));
        }

        public static PropertyChangedEventArgs CreatePropertyChangedEventArgs<T>(Expression<Func<T>> selector, bool fullPath = false)
        {
            return new PropertyChangedEventArgs(GetPropertyPath(selector, fullPath));
        }

        /// <summary>
        /// BindingMode.Default lets the target property decide, so editor bindings such as
        /// ComboBox.Text write back.
        /// </summary>
        public static System.Windows.Data.Binding CreateBinding(object source, string path, System.Windows.Data.BindingMode mode = System.Windows.Data.BindingMode.Default, System.Windows.Data.IValueConverter converter = null)
        {
            return new System.Windows.Data.Binding(path)
            {
                Source = source,
                Mode = mode,
                Converter = converter
            };
        }

        public static System.Windows.Data.Binding CreateBinding<T>(object source, Expression<Func<T>> selector, bool fullPath = false, System.Windows.Data.BindingMode mode = System.Windows.Data.BindingMode.Default)
        {
            return CreateBinding(source, GetPropertyPath(selector, fullPath), mode);
        }

        #endregion

        #region Encoding and checks

        /// <summary>
        /// BinaryWriter's 7-bit format: 7 bits per byte, lowest group first, 0x80 on every byte but
        /// the last. 2560 gives 80 14. A length written this way before UTF-8 bytes is read back
        /// by BinaryReader.ReadString.
        /// </summary>
        public static byte[] Get7BitsEncodedBytes(int value)
        {
            List<byte> bytes = new List<byte>();
            uint v = (uint)value;
            while (v >= 0x80)
            {
                bytes.Add((byte)(v | 0x80));
                v >>= 7;
            }
            bytes.Add((byte)v);
            return bytes.ToArray();
        }

        /// <summary>
        /// Reads one 7-bit encoded number from the stream position. Returns -1 when the stream
        /// ends first; more than five bytes is not a 32-bit number.
        /// </summary>
        public static int Read7BitsEncodedInt(Stream stream)
        {
            uint value = 0;
            for (int shift = 0; shift < 35; shift += 7)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return -1;
                }
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                {
                    return (int)value;
                }
            }
            throw new InvalidDataException();
        }

        public static int Get7BitsEncodedInt(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                return Read7BitsEncodedInt(ms);
            }
        }

        /// <summary>
        /// CRC-8 of a stored block whose last byte is its CRC: covers every byte but the last.
        /// </summary>
        public static byte crc8(byte[] data)
        {
            return crc8(data, true, true, data.Length - 1);
        }

        /// <summary>
        /// CRC-8 with polynomial x^8+x^2+x+1 (0x07), initial value 0, most significant bit first
        /// (the SMBus PEC form). Covers the first length bytes, or the whole array without
        /// useLength. Every caller passes reset true: each CRC starts from the initial value and none
        /// is continued from an earlier call.
        /// </summary>
        public static byte crc8(byte[] data, bool reset, bool useLength, int length)
        {
            int count = useLength ? length : data.Length;
            byte crc = 0;
            for (int i = 0; i < count; i++)
            {
                crc = Crc8Byte(crc, data[i]);
            }
            return crc;
        }

        /// <summary>
        /// The same CRC-8 over one row of a table: its first length bytes, or the whole row.
        /// </summary>
        public static byte crc8(byte[,] data, int row, bool reset, bool useLength, int length)
        {
            int count = useLength ? length : data.GetLength(1);
            byte crc = 0;
            for (int i = 0; i < count; i++)
            {
                crc = Crc8Byte(crc, data[row, i]);
            }
            return crc;
        }

        private static byte Crc8Byte(byte crc, byte b)
        {
            crc ^= b;
            for (int bit = 0; bit < 8; bit++)
            {
                crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
            }
            return crc;
        }

        /// <summary>
        /// CRC-16 with polynomial x^16+x^12+x^5+1 (0x1021), initial value 0, most significant bit
        /// first. Covers the whole array.
        /// </summary>
        public static ushort crc16(byte[] data)
        {
            ushort crc = 0;
            for (int i = 0; i < data.Length; i++)
            {
                crc = Crc16Byte(crc, data[i]);
            }
            return crc;
        }

        /// <summary>
        /// The same CRC-16 over a whole row of a table.
        /// </summary>
        public static ushort crc16(int row, byte[,] data)
        {
            return crc16(row, data, 0, data.GetLength(1));
        }

        /// <summary>
        /// The same CRC-16 over bytes start to end - 1 of a row; (0, 160) covers the 160 register
        /// bytes that the device check reads back.
        /// </summary>
        public static ushort crc16(int row, byte[,] data, int start, int end)
        {
            ushort crc = 0;
            for (int i = start; i < end; i++)
            {
                crc = Crc16Byte(crc, data[row, i]);
            }
            return crc;
        }

        private static ushort Crc16Byte(ushort crc, byte b)
        {
            crc ^= (ushort)(b << 8);
            for (int bit = 0; bit < 8; bit++)
            {
                crc = (ushort)((crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1);
            }
            return crc;
        }

        /// <summary>
        /// One byte written as hex, e.g. "0xFF" or " 0x11"; the 0x is optional. Throws on anything
        /// else.
        /// </summary>
        public static byte ParseHex(string s)
        {
            string hex = s.Trim();
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                hex = hex.Substring(2);
            }
            return byte.Parse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Two hex digits per byte with no separators, as written by ToString("X2").
        /// </summary>
        public static byte[] HexToBytes(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        #endregion

        #region UI helpers

        /// <summary>
        /// Shows the panel as a document of the main dock panel and brings it to the front.
        /// </summary>
        public static void ShowOrActivate(DockContent content, DockState state)
        {
            content.Show(MainWindow.dockPanelMain, state);
            content.Activate();
        }

        /// <summary>
        /// Logs the exception and shows its messages. The box has no owner, so it can be shown
        /// before the main window exists and after it has gone.
        /// </summary>
        public static void ShowException(Exception ex)
        {
            Log.Exception(ex);
            System.Windows.Forms.MessageBox.Show(ex.GetSimpleExceptionText(), APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Runs a job between clearing and showing the application messages. An exception is
        /// shown wrapped in failure, or as it is without one.
        /// </summary>
        public static void RunWithMessages(string failure, Action job)
        {
            try
            {
                AppMessage.Clean();
                job();
                AppMessage.ShowMessages();
            }
            catch (Exception ex)
            {
                ShowException(failure == null ? ex : new Exception(failure, ex));
            }
        }

        public static DialogResult MessageBox(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return System.Windows.Forms.MessageBox.Show(MainWindow, text, APP_NAME, buttons, icon);
        }

        /// <summary>
        /// The grids' common look. Callers set their own sizes and cell styles afterwards.
        /// </summary>
        public static void ApplyUnifiedStyle(this DataGridView dgv)
        {
            dgv.BorderStyle = BorderStyle.None;
            dgv.BackgroundColor = Color.White;
            dgv.GridColor = Color.LightGray;
            // Without this the header colours below are ignored.
            dgv.EnableHeadersVisualStyles = false;
            dgv.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dgv.ColumnHeadersDefaultCellStyle.BackColor = DGV_HEADER_BG_COLOR;
            dgv.ColumnHeadersDefaultCellStyle.ForeColor = Color.Black;
            dgv.ColumnHeadersDefaultCellStyle.SelectionBackColor = DGV_HEADER_BG_COLOR;
            dgv.ColumnHeadersDefaultCellStyle.Font = new Font(dgv.Font, FontStyle.Bold);
            // A fixed header height, so the callers' ColumnHeadersHeight holds.
            dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dgv.RowHeadersVisible = false;
        }

        /// <summary>
        /// Adds a column of type T bound to the data property, with its header text; with named
        /// the column is named after the property, so it can be found by it. The caller sets the
        /// rest.
        /// </summary>
        public static T AddBoundColumn<T>(this DataGridView dgv, string headerText, string dataPropertyName, bool named = false) where T : DataGridViewColumn, new()
        {
            T column = new T();
            column.HeaderText = headerText;
            column.DataPropertyName = dataPropertyName;
            if (named)
            {
                column.Name = dataPropertyName;
            }
            dgv.Columns.Add(column);
            return column;
        }

        /// <summary>
        /// The data row of the grid's current row, or null when there is none or it is not a T.
        /// </summary>
        public static T CurrentBoundRow<T>(this DataGridView dgv) where T : DataRow
        {
            DataRowView view = dgv.CurrentRow == null ? null : dgv.CurrentRow.DataBoundItem as DataRowView;
            return view == null ? null : view.Row as T;
        }

        /// <summary>
        /// Choices and check boxes take effect when picked, not when the cell is left; text cells
        /// are committed as usual.
        /// </summary>
        public static void CommitNonTextEdits(this DataGridView dgv)
        {
            dgv.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (dgv.IsCurrentCellDirty && !(dgv.CurrentCell is DataGridViewTextBoxCell))
                {
                    dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            };
        }

        /// <summary>
        /// The property grids' common line colour. With refreshOnChange a changed value refreshes
        /// the grid and expands it again, so settings that show or hide with it follow.
        /// </summary>
        public static void ApplyUnifiedStyle(this PropertyGrid grid, bool refreshOnChange)
        {
            grid.LineColor = PROPERTYGRID_LINE_COLOR;
            if (refreshOnChange)
            {
                grid.PropertyValueChanged += (s, e) =>
                {
                    grid.Refresh();
                    grid.ExpandAllGridItems();
                };
            }
        }

        #endregion

        #region Rows, values and text

        /// <summary>
        /// True when every bit of flag is set in value; takes enums and integers.
        /// </summary>
        public static bool HasFlag<T>(T value, T flag)
        {
            long v = Convert.ToInt64(value);
            long f = Convert.ToInt64(flag);
            return (v & f) == f;
        }

        /// <summary>
        /// A row is active while it is in the open project and neither deleted nor detached; a
        /// row kept from a project that has since been closed is not.
        /// </summary>
        public static bool IsActive(DataRow row)
        {
            return row != null
                && row.RowState != DataRowState.Deleted
                && row.RowState != DataRowState.Detached
                && row.Table.DataSet == DbWrapper.DsPrj;
        }

        /// <summary>
        /// The rows that are neither deleted nor detached, as a snapshot.
        /// </summary>
        public static T[] GetValidRows<T>(IEnumerable<T> rows) where T : DataRow
        {
            return rows.Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached).ToArray();
        }

        /// <summary>
        /// The last part of a bit field's full name, without its register path.
        /// </summary>
        public static string GetBitFieldShortName(string fullName)
        {
            return fullName.Substring(fullName.LastIndexOf(':') + 1);
        }

        /// <summary>
        /// Cuts the text to at most maxLength characters.
        /// </summary>
        public static string GetTrimmedString(string s, int maxLength)
        {
            return s == null || s.Length <= maxLength ? s : s.Substring(0, maxLength);
        }

        /// <summary>
        /// The name of the value, or for a combination of flags the names of its single-bit flags,
        /// e.g. "UV, OV".
        /// </summary>
        public static string ToDisplayString(this Enum value)
        {
            Type type = value.GetType();
            if (Enum.IsDefined(type, value))
            {
                return value.ToString();
            }
            long bits = Convert.ToInt64(value);
            string[] names = Enum.GetValues(type).Cast<Enum>()
                .Where(f =>
                {
                    long flag = Convert.ToInt64(f);
                    return flag != 0 && (flag & (flag - 1)) == 0 && (bits & flag) == flag;
                })
                .Select(f => f.ToString()).ToArray();
            return names.Length > 0 ? string.Join(", ", names) : value.ToString();
        }

        /// <summary>
        /// The value with exactly the given number of decimals, cut rather than rounded: 1.23456
        /// gives "1.234" and -1.23456 gives "-1.234".
        /// </summary>
        public static string ToTruncatedString(this double value, int digits)
        {
            // An equation that divides by zero gives infinity or NaN, which has no digits to cut.
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }
            decimal scale = (decimal)Math.Pow(10, digits);
            decimal truncated = Math.Truncate((decimal)value * scale) / scale;
            return truncated.ToString("F" + digits, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Blocks for the given time between device operations.
        /// </summary>
        public static void Delay(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
        }

        #endregion

        #region Property grid objects

        /// <summary>
        /// Adds a property for each bit field of the pad. With a category they are all shown under
        /// it; without one each keeps its bit field's category (its object map). For a single
        /// selection every bit field is added and shown while it applies to the pad (its
        /// visibility can follow other settings). For several pads only the bit fields that apply
        /// now are added, named by object map and property alike for every pad, so Merge can match
        /// them.
        /// </summary>
        public static void AddPadProperties(ClassCustom target, DataSetPrj.PadRow pad, string category, bool singleSelection)
        {
            foreach (ClassBitField bitField in pad.BitFields)
            {
                ValueExpression visible = bitField.GetVisibleExpression(pad);
                if (!singleSelection && !(bool)visible.Value)
                {
                    continue;
                }
                target.Add(CreateBitFieldProperty(bitField, bitField.ObjectMap + "." + bitField.ObjectProperty,
                    category == null ? bitField.CategoryExpression : ValueExpression.Create(category),
                    bitField.DisplayNameExpression, singleSelection ? visible : null));
            }
        }

        /// <summary>
        /// Adds a property for each named bit field of the device that its definition maps to the
        /// view (bit fields without a view map are left out). The property edits the bit field's
        /// setting, and shows while the view map is enabled and visible. A bit field whose view
        /// map names a property ClassObjectProperty does not know is shown by the last part of its
        /// name.
        /// </summary>
        public static void AddBitFieldProperties(ClassCustom target, DataSetPrj.DeviceRow devRow, string category, params string[] bitFieldFullNames)
        {
            foreach (string fullName in bitFieldFullNames)
            {
                DataSetDev.UIViewMapRow mapRow = devRow.DataSetDevice.UIViewMap.FirstOrDefault(m => m.BitFieldFullName == fullName);
                if (mapRow == null)
                {
                    continue;
                }

                ClassBitField bitField = ClassBitField.GetOrCreate(mapRow, devRow);
                ValueExpression displayName = bitField.DisplayNameExpression;
                if (ClassObjectProperty.Get(bitField.ObjectProperty) == ClassObjectProperty.NOT_FOUND)
                {
                    displayName = ValueExpression.Create(GetBitFieldShortName(fullName));
                }

                // The name holds the device, so the same bit field of two devices gives two
                // properties.
                target.Add(CreateBitFieldProperty(bitField, devRow.ID + "." + fullName, ValueExpression.Create(category),
                    displayName, ValueExpression.Create(() => bitField.IsUiViewMapEnable && bitField.IsUiViewMapVisible)));
            }
        }

        /// <summary>
        /// The named bit fields of every ADM1266 device, each device under its own category.
        /// </summary>
        public static ClassCustom CreateAdm1266DeviceProperties(DataSetPrj prj, params string[] bitFieldFullNames)
        {
            ClassCustom prop = new ClassCustom();
            foreach (DataSetPrj.DeviceRow devRow in prj.Device.Where(d => d.isAdm1266Compatible()))
            {
                AddBitFieldProperties(prop, devRow, devRow.DisplayText, bitFieldFullNames);
            }
            return prop;
        }

        /// <summary>
        /// A property that shows and edits a bit field, under the given name, category, display
        /// name and visibility; the rest comes from the bit field.
        /// </summary>
        private static CustomPropertyDescriptor CreateBitFieldProperty(ClassBitField bitField, string name, ValueExpression category, ValueExpression displayName, ValueExpression visible)
        {
            return new CustomPropertyDescriptor(name)
            {
                CategoryExpression = category,
                DescriptionExpression = bitField.DescriptionExpression,
                DisplayNameExpression = displayName,
                IsReadOnlyExpression = bitField.IsReadOnlyExpression,
                EditorTypeExpression = bitField.EditorTypeExpression,
                EditorParametersExpression = bitField.EditorParametersExpression,
                ValueExpression = bitField.ValueExpression,
                ValueFormatterExpression = bitField.ValueFormatterExpression,
                OrderExpression = bitField.OrderExpression,
                VisibleExpression = visible
            };
        }

        /// <summary>
        /// Shows the rails in the grid: the rail name, its monitor pad's settings and, with a
        /// margin DAC, the DAC pad's settings and the feedback resistors. Several rails are merged
        /// to the settings they share.
        /// </summary>
        public static void AddRailsProperties(PropertyGrid grid, List<DataSetPrj.SupplyRailRow> rails)
        {
            bool singleSelection = rails.Count == 1;
            List<ClassCustom> objects = new List<ClassCustom>();
            foreach (DataSetPrj.SupplyRailRow rail in rails)
            {
                ClassCustom prop = new ClassCustom();
                if (singleSelection)
                {
                    prop.Add(new CustomPropertyDescriptor(ClassObjectProperty.SUPPLYRAIL_NAME.DisplayName)
                    {
                        CategoryExpression = ValueExpression.Create(ClassObjectProperty.OBJECTMAP_SUPPLY_RAIL),
                        DisplayNameExpression = ValueExpression.Create(ClassObjectProperty.SUPPLYRAIL_NAME.DisplayName),
                        IsReadOnlyExpression = ValueExpression.Create(true),
                        ValueExpression = ValueExpression.Create(() => rail.NAME),
                        OrderExpression = ValueExpression.Create(ClassObjectProperty.SUPPLYRAIL_NAME.Order)
                    });
                }
                if (!rail.MonitorPadIsEmpty)
                {
                    AddPadProperties(prop, rail.PadRowByMONITOR_PAD, null, singleSelection);
                }
                if (!rail.DacPadIsEmpty)
                {
                    DataSetPrj.PadRow dacPad = rail.PadRowByMARGIN_DAC_PAD;
                    AddPadProperties(prop, dacPad, null, singleSelection);
                    // The resistors sit with the DAC's settings (orders 500-504).
                    prop.Add(new CustomPropertyDescriptor(ClassObjectProperty.SUPPLYRAIL_FEEDBACK_TOP_R.DisplayName)
                    {
                        CategoryExpression = ValueExpression.Create(ClassObjectProperty.OBJECTMAP_VDAC),
                        DisplayNameExpression = ValueExpression.Create(ClassObjectProperty.SUPPLYRAIL_FEEDBACK_TOP_R.DisplayName),
                        IsReadOnlyExpression = ValueExpression.Create(false),
                        ValueExpression = ValueExpression.Create(() => rail.FEEDBACK_TOP_R),
                        OrderExpression = ValueExpression.Create(ClassObjectProperty.SUPPLYRAIL_FEEDBACK_TOP_R.Order)
                    });
                    prop.Add(new CustomPropertyDescriptor(ClassObjectProperty.SUPPLYRAIL_FEEDBACK_BOTTOM_R.DisplayName)
                    {
                        CategoryExpression = ValueExpression.Create(ClassObjectProperty.OBJECTMAP_VDAC),
                        DisplayNameExpression = ValueExpression.Create(ClassObjectProperty.SUPPLYRAIL_FEEDBACK_BOTTOM_R.DisplayName),
                        IsReadOnlyExpression = ValueExpression.Create(false),
                        ValueExpression = ValueExpression.Create(() => rail.FEEDBACK_BOTTOM_R),
                        OrderExpression = ValueExpression.Create(ClassObjectProperty.SUPPLYRAIL_FEEDBACK_BOTTOM_R.Order)
                    });
                    prop.Add(new CustomPropertyDescriptor(ClassObjectProperty.PAD_DAC_SERIES_R.DisplayName)
                    {
                        CategoryExpression = ValueExpression.Create(ClassObjectProperty.OBJECTMAP_VDAC),
                        DisplayNameExpression = ValueExpression.Create(ClassObjectProperty.PAD_DAC_SERIES_R.DisplayName),
                        IsReadOnlyExpression = ValueExpression.Create(false),
                        ValueExpression = ValueExpression.Create(() => dacPad.SERIES_R),
                        OrderExpression = ValueExpression.Create(ClassObjectProperty.PAD_DAC_SERIES_R.Order)
                    });
                }
                objects.Add(prop);
            }

            if (singleSelection)
            {
                grid.SelectedObject = objects[0];
            }
            else
            {
                Merge(objects);
                grid.SelectedObjects = objects.ToArray();
            }
        }

        /// <summary>
        /// Keeps in each object only the properties that every object holds (equal by
        /// CustomPropertyDescriptor.Equals), so the grid shows the settings they share.
        /// </summary>
        public static void Merge(List<ClassCustom> objects)
        {
            foreach (ClassCustom obj in objects)
            {
                foreach (PropertyDescriptor property in obj.ToArray())
                {
                    if (!objects.All(o => o.Contains(property)))
                    {
                        obj.Remove(property);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Created once, when ClassStatic is first used, before FormMain. Declared last: its
        /// constructor reads the paths and flags above, which are set by then.
        /// </summary>
        public static readonly ClassDataBaseWrapper DbWrapper = new ClassDataBaseWrapper();
    }
}
