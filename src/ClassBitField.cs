/*
 * Wraps one device bit field, as reached through a UI view-map row, for a property grid. It
 * exposes category, name, description, editor, value and visibility as ValueExpression objects and
 * converts between stored binary text and engineering units. Instances are cached in a static list
 * keyed by view-map row and device row, so GetOrCreate returns the same object for a given pair.
 * Init hooks project events so open or added devices get their expressions compiled on the idle
 * queue. BinaryValue reads and writes the setting row's VALUE text on every access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Super_Sequencer_Designer
{
    public class ClassBitField
    {
        /// <summary>
        /// Shared by all devices. It is filled only by the constructor and emptied on device
        /// deletion and project close; unlike the visibility cache, it is not locked.
        /// </summary>
        private static List<ClassBitField> m_instances = new List<ClassBitField>();

        public ValueExpression CategoryExpression;

        public ValueExpression DescriptionExpression;

        public ValueExpression DisplayNameExpression;

        public ValueExpression IsReadOnlyExpression;

        public ValueExpression EditorTypeExpression;

        /// <summary>
        /// Three cases. Enum options give the list editor type, built once. No options but a
        /// BinaryToEU formula give the tracker editor with a nested array {MinBinaryValue,
        /// MaxBinaryValue, string.Empty}; this expression tree is rebuilt on every get and reads
        /// min and max through this instance's getters when evaluated. Otherwise the result is a
        /// null parameter array, built once. With options and an existing cached value, the second
        /// test fails and the third leaves the cache as it is.
        /// </summary>
        public ValueExpression EditorParametersExpression
        {
            get
            {
                var parameters = (object[])null;

                if (this.editorParametersExpression == null && this.ValueOptions.Any())
                {
                    parameters = new object[] { typeof(RaldarenPropertyListEditor) };
                    this.editorParametersExpression = ValueExpression.Create(parameters);
                }
                else if (!this.ValueOptions.Any() && !this.DevUiViewMapRow.IsBinaryToEUNull())
                {
                    this.editorParametersExpression = ValueExpression.Create(Expression.Lambda<Func<object[]>>(Expression.NewArrayInit(
                        typeof(object),
                        
                            Expression.Constant(typeof(RaldarenPropertyTrackerEditor), typeof(Type)),
                            Expression.NewArrayInit(
                                typeof(object),
                                Expression.Convert(Expression.Property(Expression.Constant(this), typeof(ClassBitField).GetMethod("get_MinBinaryValue")), typeof(Object)),
                                Expression.Convert(Expression.Property(Expression.Constant(this), typeof(ClassBitField).GetMethod("get_MaxBinaryValue")), typeof(Object)),
                                Expression.Field(null, typeof(string).GetField("Empty"))))));
                }
                else if (this.editorParametersExpression == null)
                {
                    this.editorParametersExpression = ValueExpression.Create(parameters);
                }

                return this.editorParametersExpression;
            }
        }

        public ValueExpression ValueExpression;

        public ValueExpression ValueFormatterExpression;

        public ValueExpression OrderExpression;

        public DataSetDev.UIViewMapRow DevUiViewMapRow { get; private set; }

        public DataSetPrj.DeviceRow PrjDevRow { get; private set; }

        /// <summary>
        /// Must run before a project opens to take effect for it. On open, the deletion handler is
        /// attached to the current device table and each device is queued for compilation. Closing
        /// detaches the handler before the closed event clears the instance cache. Added devices
        /// are compiled as well.
        /// </summary>
        public static void Init()
        {
            ClassStatic.DbWrapper.projectOpened +=
                () =>
                {
                    ClassStatic.DbWrapper.DsPrj.Device.DeviceRowDeleted += Device_DeviceRowDeleted;
                    foreach (var prjDevRow in ClassStatic.DbWrapper.DsPrj.Device)
                    {
                        CompileBitfieldExpression(prjDevRow);
                    }
                };

            ClassStatic.DbWrapper.projectClosing += () =>
            {
                ClassStatic.DbWrapper.DsPrj.Device.DeviceRowDeleted -= Device_DeviceRowDeleted;
            };

            ClassStatic.DbWrapper.projectClosed += () =>
            {
                m_instances.Clear();
            };

            ClassStatic.DbWrapper.deviceAdded += (DataSetPrj.DeviceRow devRow) =>
            {
                CompileBitfieldExpression(devRow);
            };
        }

        /// <summary>
        /// Holds one visibility expression per pad, built lazily under a lock in
        /// GetVisibleExpression.
        /// </summary>
        private Dictionary<DataSetPrj.PadRow, ValueExpression> m_visibleCache = new Dictionary<DataSetPrj.PadRow, ValueExpression>();
        /// <summary>
        /// Category, description and read-only state are captured as values at construction, while
        /// the value expression is a lambda that reads BinaryValue each time it runs. DisplayName
        /// falls back to "-" when the property name is empty or unknown to ClassObjectProperty.
        /// OrderExpression stays null unless the property has an order other than int.MinValue. The
        /// dropdown editor applies when there are enum options or a BinaryToEU formula.
        /// </summary>
        private ClassBitField(DataSetDev.UIViewMapRow uiViewMapRow, DataSetPrj.DeviceRow prjDevRow)
        {
            this.DevUiViewMapRow = uiViewMapRow;
            this.PrjDevRow = prjDevRow;

            this.CategoryExpression = ValueExpression.Create(this.ObjectMap);
            this.DescriptionExpression = ValueExpression.Create(Description);
            this.IsReadOnlyExpression = ValueExpression.Create(IsReadOnly);

            if (string.IsNullOrEmpty(this.ObjectProperty))
            {
                this.DisplayNameExpression = ValueExpression.Create("-");
            }
            else
            {
                var prop = ClassObjectProperty.Get(ObjectProperty);
                if (prop == null)
                {
                    this.DisplayNameExpression = ValueExpression.Create("-");
                }
                else
                {
                    this.DisplayNameExpression = ValueExpression.Create(prop.DisplayName);
                    if (prop.Order != int.MinValue) this.OrderExpression = ValueExpression.Create(prop.Order);
                }
            }

            Type editorType = null;
            if (this.ValueOptions.Any() || !this.DevUiViewMapRow.IsBinaryToEUNull()) editorType = typeof(PropertyDropDownEditor);

            this.EditorTypeExpression = ValueExpression.Create(editorType);
            this.ValueExpression = ValueExpression.Create(() => this.BinaryValue);
            this.ValueFormatterExpression = ValueExpression.Create(new BitFieldValueFormatter(this));
            // Because registration happens here, any direct constructor call adds an entry, so
            // GetOrCreate searches the list first.
            m_instances.Add(this);
        }

        public static ClassBitField GetOrCreate(DataSetDev.UIViewMapRow uiViewMapRow, DataSetPrj.DeviceRow prjDevRow)
        {
            // Linear search by reference equality on both rows; the first instance found for the
            // pair is returned.
            var r = m_instances.FirstOrDefault(i => i.DevUiViewMapRow == uiViewMapRow && i.PrjDevRow == prjDevRow);
            if (r == null) r = new ClassBitField(uiViewMapRow, prjDevRow);
            return r;
        }

        public static ClassBitField GetOrCreate(DataSetPrj.PadRow prjPadRow, string objectMap, ClassObjectProperty objectProperty, bool ignoreEnableSettings = false)
        {
            DataSetPrj.BitFieldSettingRow devBitFieldSettingRow;
            if (!GetBitFieldSettingRow(prjPadRow, objectMap, objectProperty, out devBitFieldSettingRow, ignoreEnableSettings)) return null;
            // ignoreEnableSettings picks the setting row's first view map instead of its first
            // enabled one; the instance is keyed on the pad's device row.
            return GetOrCreate(ignoreEnableSettings ? devBitFieldSettingRow.FirstUiViewMap : devBitFieldSettingRow.FirstEnabledUiViewMap, prjPadRow.DeviceRow);
        }

        public ValueExpression GetVisibleExpression(DataSetPrj.PadRow padRow)
        {
            lock (this.m_visibleCache)
            {
                ValueExpression result;
                if (!this.m_visibleCache.TryGetValue(padRow, out result))
                {
                    // The lambda re-evaluates enable, visibility, read-only state and the pad
                    // match each time it runs; a field shows on a pad only if the view map's
                    // PadMap equals that pad's HWNAME.
                    result = ValueExpression.Create(() => this.IsUiViewMapEnable && this.IsUiViewMapVisible && !this.IsReadOnly && this.DevUiViewMapRow.PadMap.Equals(padRow.HWNAME));
                    this.m_visibleCache.Add(padRow, result);
                }
                return result;
            }
        }

        /// <summary>
        /// Picks the first view-map row for the object map and property whose bit field is enabled,
        /// creating a cached instance for each row it tests. It returns true once such a row is
        /// found, even when the indexer gives a null setting row.
        /// </summary>
        public static bool GetBitFieldSettingRow(DataSetPrj.DeviceRow prjDevRow, string objectMap, ClassObjectProperty objectProperty, out DataSetPrj.BitFieldSettingRow bfSettingRow)
        {
            bfSettingRow = null;
            var devUiRow = prjDevRow.DataSetDevice.UIViewMap.FindAll(objectMap, objectProperty)
                .FirstOrDefault(r =>
                {
                    var bitfield = GetOrCreate(r, prjDevRow);
                    return bitfield.IsUiViewMapEnable;
                });

            if (devUiRow == null) return false;
            bfSettingRow = ((DataSetPrj)prjDevRow.Table.DataSet).BitFieldSetting[prjDevRow.ID, devUiRow.BitFieldRow.FullName];
            return true;
        }

        public static bool GetBitFieldSettingRow(DataSetPrj.PadRow prjPadRow, string objectMap, ClassObjectProperty objectProperty, out DataSetPrj.BitFieldSettingRow bfSettingRow, bool ignoreEnableSettings = false)
        {
            bfSettingRow = null;
            if (prjPadRow == null) return false;

            // The search is narrowed to the pad's device pad. The non-short-circuit | still
            // evaluates IsUiViewMapEnable, including any equation, even when ignoreEnableSettings
            // is true.
            var devUiRow = prjPadRow.DeviceRow.DataSetDevice.UIViewMap.FindAll(objectMap, objectProperty, prjPadRow.DevicePadRow)
                .FirstOrDefault(
                    r =>
                    {
                        var bitField = GetOrCreate(r, prjPadRow.DeviceRow);
                        return bitField.IsUiViewMapEnable | ignoreEnableSettings;
                    }
                );

            if (devUiRow == null) return false;

            bfSettingRow = ((DataSetPrj)prjPadRow.DeviceRow.Table.DataSet).BitFieldSetting[prjPadRow.DeviceRow.ID, devUiRow.BitFieldRow.FullName];
            // Unlike the device overload, this returns false when no setting row exists for the
            // chosen bit field.
            return bfSettingRow != null;
        }

        public static bool? GetBitFieldSettingBoolValue(DataSetPrj.PadRow prjPadRow, string objectMap, ClassObjectProperty objectProperty)
        {
            bool? r = null;
            DataSetPrj.BitFieldSettingRow prjBfSettingRow;
            if (ClassBitField.GetBitFieldSettingRow(prjPadRow, objectMap, objectProperty, out prjBfSettingRow))
            {
                // Only the exact text "1" is true and any other stored value is false; a missing
                // setting row gives null.
                r = prjBfSettingRow.VALUE == "1" ? true : false;
            }
            return r;
        }

        /// <summary>
        /// Returns an int when there are enum options, no BinaryToEU formula, or a failed
        /// evaluation (after logging a warning); otherwise it returns a double. The bit field's
        /// full name in the formula is replaced by the value with ".0" appended: 5 becomes "5.0",
        /// so the formula "F*0.5", with F as the full name, evaluates to 2.5.
        /// </summary>
        public object BinaryToEu(int bitFieldBinaryValue)
        {
            object bitFieldActualValue;

            if (!this.ValueOptions.Any() && !this.DevUiViewMapRow.IsBinaryToEUNull() && !string.IsNullOrEmpty(this.DevUiViewMapRow.BinaryToEU))
            {
                var tempBfValue = string.Format("{0}.0", bitFieldBinaryValue);
                var evaluableStr = this.DevUiViewMapRow.BinaryToEU.Replace(this.PrjBitFieldSettingRow.BITFIELD_FULLNAME, tempBfValue);

                try
                {
                    bitFieldActualValue = double.Parse(ClassEquationParser.Evaluate(this.PrjDevRow, evaluableStr).ToString());
                }
                catch (Exception ex)
                {
                    Log.Warn(ex.ToString());
                    bitFieldActualValue = bitFieldBinaryValue;
                }
            }
            else
            {
                return bitFieldBinaryValue;
            }

            return bitFieldActualValue;
        }

        public int EuToBinary(double bitFieldActualValue)
        {
            // Without enum options and an EUToBinary formula, the input is only cast, truncating
            // toward zero, so 3.9 gives 3.
            if (!this.ValueOptions.Any() && !this.DevUiViewMapRow.IsEUToBinaryNull() && !string.IsNullOrEmpty(this.DevUiViewMapRow.EUToBinary))
            {
                // The input is written in fixed point with a '.' (0.00001 as "0.00001", not
                // "1E-05"), and a plain integer gets a ".0" suffix, so 3 becomes "3.0". The same
                // rule applies as for BinaryToEu.
                var euValue = bitFieldActualValue.ToString("0.###############", System.Globalization.CultureInfo.InvariantCulture);
                if (!euValue.Contains('.')) euValue += ".0";

                var evaluableStr = this.DevUiViewMapRow.EUToBinary.Replace(this.PrjBitFieldSettingRow.BITFIELD_FULLNAME, euValue);
                // Evaluation errors propagate from here, unlike in BinaryToEu, which catches them.
                bitFieldActualValue = double.Parse(ClassEquationParser.Evaluate(this.PrjDevRow, evaluableStr).ToString());

                // The formula result is clamped to the field's range before rounding; for example,
                // 300 for an unsigned 8-bit field becomes 255.
                if (bitFieldActualValue > this.MaxBinaryValue) bitFieldActualValue = this.MaxBinaryValue;
                if (bitFieldActualValue < this.MinBinaryValue) bitFieldActualValue = this.MinBinaryValue;

                // Rounds up only when the fraction exceeds 0.5: 2.6 gives 3 and 2.5 gives 2. For a
                // negative result the fraction is not positive, so -2.7 gives -2.
                bitFieldActualValue = (int)bitFieldActualValue + ((bitFieldActualValue - (int)bitFieldActualValue > 0.5) ? 1 : 0);
            }

            return (int)bitFieldActualValue;
        }

        /// <summary>
        /// Enum labels take precedence: the first label whose value equals the binary value is
        /// returned, otherwise the converted number's ToString.
        /// </summary>
        public string GetBitFieldEuValue(int binaryValue)
        {
            foreach (var option in this.ValueOptions)
            {
                if (option.Value.Equals(binaryValue))
                {
                    return option.Key.ToString();
                }
            }

            return this.BinaryToEu(binaryValue).ToString();
        }

        public int GetBitFieldBinaryValue(string euValue)
        {
            foreach (var option in this.ValueOptions)
            {
                // The label match is exact and case-sensitive.
                if (option.Key.Equals(euValue))
                {
                    return option.Value;
                }
            }

            // A text value that is not an enum label must parse as a double, with '.' or ',' as
            // the decimal separator, or a FormatException is thrown.
            return this.EuToBinary(double.Parse(euValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture));
        }

        private static void Device_DeviceRowDeleted(object sender, DataSetPrj.DeviceRowChangeEvent e)
        {
            // ToArray snapshots the matches so that removing from m_instances does not modify the
            // list being enumerated.
            foreach (var r in m_instances.Where(r => r.PrjDevRow == e.Row).ToArray())
            {
                m_instances.Remove(r);
            }
        }

        /// <summary>
        /// Inactive devices are skipped. Each pad gets its own idle action, and the Added row-state
        /// test runs when the action executes, not when it is queued, so a device accepted before
        /// then is not compiled.
        /// </summary>
        private static void CompileBitfieldExpression(DataSetPrj.DeviceRow prjDevRow)
        {
            if (!ClassStatic.IsActive(prjDevRow)) return;

            foreach (var prjPadRow in prjDevRow.GetPadsThatHaveProperties())
            {
                ClassStatic.IdleActionQueue.Enqueue(() =>
                {
                    if (prjDevRow.RowState == DataRowState.Added)
                    {
                        foreach (ClassBitField bitField in prjPadRow.BitFields)
                        {
                            bitField.CategoryExpression.Compile();
                            bitField.DescriptionExpression.Compile();
                            bitField.DisplayNameExpression.Compile();
                            bitField.IsReadOnlyExpression.Compile();
                            bitField.EditorTypeExpression.Compile();
                            // Reading EditorParametersExpression also creates its cached value
                            // when needed, before Compile is called on it.
                            bitField.EditorParametersExpression.Compile();
                            bitField.ValueExpression.Compile();
                            bitField.ValueFormatterExpression.Compile();
                            bitField.GetVisibleExpression(prjPadRow).Compile();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Returns the text unchanged; each description and enum label passes through here.
        /// </summary>
        private static string GetTranslatedString(string text)
        {
            return text;
        }

        private const string TrueString = "True";

        private const string FalseString = "False";

        private ValueExpression editorParametersExpression;

        /// <summary>
        /// The Enabled column holds either the literal "True" or "False" (case-sensitive) or an
        /// equation evaluated against the device row; the equation's result must be a boxed bool or
        /// the cast throws.
        /// </summary>
        public bool IsUiViewMapEnable
        {
            get
            {
                if (this.DevUiViewMapRow.Enabled.Equals(TrueString)) return true;
                if (this.DevUiViewMapRow.Enabled.Equals(FalseString)) return false;
                return (bool)ClassEquationParser.Evaluate(this.PrjDevRow, this.DevUiViewMapRow.Enabled);
            }
        }

        public bool IsUiViewMapVisible
        {
            get
            {
                // A null Visible column means visible; otherwise only the exact text "True"
                // counts.
                if (this.DevUiViewMapRow.IsVisibleNull()) return true;
                return this.DevUiViewMapRow.Visible.Equals(TrueString);
            }
        }

        public string EuValue
        {
            get
            {
                return this.GetBitFieldEuValue(this.BinaryValue);
            }

            set
            {
                this.BinaryValue = this.GetBitFieldBinaryValue(value);
            }
        }

        public string TruncatedEuValue
        {
            get
            {
                if (!this.ValueOptions.Any() && !this.DevUiViewMapRow.IsBinaryToEUNull())
                    return ClassStatic.ToTruncatedString(Convert.ToDouble(this.EuValue), 3);
                else
                    return this.EuValue;
            }
        }

        /// <summary>
        /// The getter parses the stored text each time and throws if the setting row is missing or
        /// the text is not an integer.
        /// </summary>
        public int BinaryValue
        {
            get
            {
                return int.Parse(this.PrjBitFieldSettingRow.VALUE);
            }

            set
            {
                var val = value.ToString();
                // Writing only on a change leaves the row untouched when the same value is set
                // again.
                if (this.PrjBitFieldSettingRow.VALUE != val)
                {
                    this.PrjBitFieldSettingRow.VALUE = val;
                }
            }
        }

        /// <summary>
        /// Looked up by device ID and bit field full name in the current project's BitFieldSetting
        /// table on every access; the result is null if no setting exists.
        /// </summary>
        public DataSetPrj.BitFieldSettingRow PrjBitFieldSettingRow
        {
            get
            {
                return ClassStatic.DbWrapper.DsPrj.BitFieldSetting.FindByDEVICE_IDBITFIELD_FULLNAME(
                    this.PrjDevRow.ID, this.DevUiViewMapRow.BitFieldFullName);
            }
        }

        public string Description
        {
            get
            {
                return GetTranslatedString(this.DevUiViewMapRow.BitFieldRow.SWDescription);
            }
        }

        public bool EnabledIsEquation
        {
            get
            {
                // True whenever Enabled is not exactly "True" or "False", which is the case where
                // IsUiViewMapEnable evaluates it as an equation.
                return this.DevUiViewMapRow.Enabled != TrueString && this.DevUiViewMapRow.Enabled != FalseString;
            }
        }

        public DataSetDev.BitFieldRow DevBitFieldRow { get => this.DevUiViewMapRow.BitFieldRow; }

        public string ObjectMap { get => this.DevUiViewMapRow.ObjectMap; }

        public string ObjectProperty { get => this.DevUiViewMapRow.ObjectProperty; }

        /// <summary>
        /// Built as a new dictionary on each access, mapping each enum label to its integer value.
        /// A duplicate label makes Add throw, and an empty result means the field is numeric.
        /// </summary>
        public Dictionary<string, int> ValueOptions
        {
            get
            {
                var valueOption = new Dictionary<string, int>();
                var enums = this.DevUiViewMapRow.BitFieldRow.EnumElementRows;
                if(enums != null)
                {
                    foreach (var row in enums)
                    {
                        valueOption.Add(GetTranslatedString(row.SWName), int.Parse(row.Value));
                    }
                }
                return valueOption;
            }
        }

        public bool IsReadOnly { get => !this.DevBitFieldRow.CanWrite; }

        /// <summary>
        /// Signed fields take a two's-complement range from the width, so width 8 gives -128;
        /// unsigned fields start at 0.
        /// </summary>
        public int MinBinaryValue
        {
            get
            {
                int min = 0;
                if (this.DevBitFieldRow.UIDataFormat.Equals("Signed"))
                {
                    min = -(1 << (int.Parse(this.DevBitFieldRow.Width) - 1));
                }
                return min;
            }
        }

        /// <summary>
        /// A signed width of 8 gives 127; an unsigned width of 8 gives 2^8 - 1 = 255.
        /// </summary>
        public int MaxBinaryValue
        {
            get
            {
                int max = 0;
                int width = int.Parse(this.DevUiViewMapRow.BitFieldRow.Width);

                if (this.DevBitFieldRow.UIDataFormat.Equals("Signed"))
                {
                    max = (1 << (int.Parse(this.DevBitFieldRow.Width) - 1)) - 1;
                }
                else
                {
                    max = (int)Math.Pow(2, width) - 1;
                }

                return max;
            }
        }

        public string Unit
        {
            get
            {
                // A units text of "None" is shown as no unit.
                if(!this.DevUiViewMapRow.BitFieldRow.UIUnits.Equals("None"))
                {
                    return this.DevUiViewMapRow.BitFieldRow.UIUnits;
                } else
                {
                    return string.Empty;
                }
            }
        }
    }
}
