using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Members of the device, pad, register, bit field, rail and black box tables of the project
    /// dataset that its schema (DataSetPrj.xsd) cannot generate.
    /// </summary>
    public partial class DataSetPrj
    {
        /// <summary>
        /// True while bit field settings are being set from their register, so those changes are
        /// not written back into the register they came from.
        /// </summary>
        private bool m_isUpdatingBitFieldsFromRegister;

        private const string PdioStatusRegister = "PMBUS:PDIO_STATUS";
        private const string GpioStatusRegister = "PMBUS:GPIO_STATUS";
        private const string MfrStatusRegister = "PMBUS:STATUS_MFR";
        private const string MfrStatus2Register = "PMBUS:STATUS2_MFR";
        private const string CmlStatusRegister = "PMBUS:STATUS_CML";

        /// <summary>
        /// Reads width bits starting at bit offset (bit 0 is the lowest bit of the first byte).
        /// </summary>
        private static long ReadBits(byte[] data, int offset, int width)
        {
            long value = 0;
            for (int i = 0; i < width; i++)
            {
                int bit = offset + i;
                if (bit / 8 < data.Length && ((data[bit / 8] >> (bit % 8)) & 1) == 1)
                {
                    value |= 1L << i;
                }
            }
            return value;
        }

        /// <summary>
        /// A signed bit field keeps its top bit as the sign: 0x1F of a 5-bit field is -1.
        /// </summary>
        private static long ToBitFieldValue(DataSetDev.BitFieldRow bitField, long value)
        {
            int width = int.Parse(bitField.Width);
            if (bitField.UIDataFormat == "Signed" && width > 0 && (value & (1L << (width - 1))) != 0)
            {
                value -= 1L << width;
            }
            return value;
        }

        /// <summary>
        /// The value of a bit field from its slices, lowest bits first in the order of its
        /// register references; readSlice gives a slice (register reference, slice width).
        /// </summary>
        private static long ReadBitFieldValue(DataSetDev.BitFieldRow bitField, Func<DataSetDev.BitFieldRefRow, int, long> readSlice)
        {
            long value = 0;
            int shift = 0;
            foreach (DataSetDev.BitFieldRefRow refRow in bitField.GetBitFieldRefRows())
            {
                int sliceWidth = int.Parse(refRow.SliceWidth);
                value |= readSlice(refRow, sliceWidth) << shift;
                shift += sliceWidth;
            }
            return ToBitFieldValue(bitField, value);
        }

        public partial class DeviceRow
        {
            private DataSetDev m_dataSetDevice;
            private int m_currentPhysicalStateIndex = -1;

            /// <summary>
            /// The device definition of this device's model. It is not saved: AddDevice and
            /// opening a project set it; null means the definition is missing.
            /// </summary>
            public DataSetDev DataSetDevice
            {
                get { return m_dataSetDevice; }
                set { m_dataSetDevice = value; }
            }

            /// <summary>
            /// Unknown while no definition is linked.
            /// </summary>
            public DeviceType DeviceType
            {
                get { return DataSetDevice == null ? DeviceType.Unknown : DataSetDevice.DeviceType; }
            }

            public DeviceDataTable DeviceTable
            {
                get { return (DeviceDataTable)Table; }
            }

            /// <summary>
            /// Model and address, as in the pads' NAMEWITHDEVNAMEADDR: "ADM1266@40".
            /// </summary>
            public string DisplayText
            {
                get { return MODEL + "@" + I2C_ADDRESS.ToString("X2"); }
            }

            /// <summary>
            /// The address the pad user names were last made with; UpdatePadsUserName replaces it
            /// by I2C_ADDRESS. Not saved.
            /// </summary>
            public byte LastI2cAddress { get; set; }

            /// <summary>
            /// Sequencer state index last read from the chip; -1 when unknown. Not saved.
            /// </summary>
            public int CurrentPhysicalStateIndex
            {
                get { return m_currentPhysicalStateIndex; }
                set { m_currentPhysicalStateIndex = value; }
            }

            /// <summary>
            /// Inter-chip bus address given while compiling. Not saved.
            /// </summary>
            public int IcbAddress { get; set; }

            /// <summary>
            /// The pad of this device with that hardware name ("PDIO1", "VH2", "Var0", "Timer"), or
            /// null.
            /// </summary>
            public PadRow GetPadRow(string hwName)
            {
                return GetPadRows().FirstOrDefault(p => p.HWNAME == hwName);
            }

            /// <summary>
            /// The pads of the device definition, which carry the settings; the Var and Timer pads
            /// have none.
            /// </summary>
            public IEnumerable<PadRow> GetPadsThatHaveProperties()
            {
                return GetPadRows().Where(p => p.DevicePadRow != null);
            }

            /// <summary>
            /// Default manufacturer information: empty texts, revision "0.00" and today's date.
            /// </summary>
            public void InitManufactureInfo()
            {
                MFR_ID = string.Empty;
                MFR_MODEL = string.Empty;
                MFR_REVISION = "0.00";
                MFR_LOCATION = string.Empty;
                MFR_SERIAL = string.Empty;
                MFR_DATE = DateTime.Now.ToUniversalTime();
            }

            /// <summary>
            /// After I2C_ADDRESS changed, the pads whose user name still ends with the old address
            /// ("PDIO1@40") get the new one ("PDIO1@41"), and every pad's NAMEWITHDEVNAMEADDR
            /// follows. Rows that refer to a pad by user name follow through the relations. Names
            /// the user gave are kept.
            /// </summary>
            public void UpdatePadsUserName()
            {
                string oldSuffix = "@" + LastI2cAddress.ToString("X2");
                string newSuffix = "@" + I2C_ADDRESS.ToString("X2");
                if (oldSuffix == newSuffix) { return; }
                foreach (PadRow padRow in GetPadRows())
                {
                    if (padRow.USERNAME.EndsWith(oldSuffix))
                    {
                        padRow.USERNAME = padRow.USERNAME.Substring(0, padRow.USERNAME.Length - oldSuffix.Length) + newSuffix;
                    }
                    if (!padRow.IsNAMEWITHDEVNAMEADDRNull() && padRow.NAMEWITHDEVNAMEADDR.StartsWith(MODEL + oldSuffix + "."))
                    {
                        padRow.NAMEWITHDEVNAMEADDR = MODEL + newSuffix + padRow.NAMEWITHDEVNAMEADDR.Substring(MODEL.Length + oldSuffix.Length);
                    }
                }
            }

            /// <summary>
            /// Reads the register from the chip into its row (which sets its bit field settings)
            /// and returns the row's value; 0 when the project has no such register.
            /// </summary>
            private uint ReadRegisterFromHardware(string fullName)
            {
                RegisterRow regRow = ((DataSetPrj)Table.DataSet).Register.FindByDEVICE_IDFULL_NAME(ID, fullName);
                if (regRow == null) { return 0; }
                ClassAdmChip.ReadRegRam(regRow);
                return uint.Parse(regRow.VALUE, NumberStyles.HexNumber);
            }

            /// <summary>
            /// PDIO input levels into the PDIO_STATUS register row; GetDigitalStatus reads them.
            /// </summary>
            public void Read1266PdioStatusFromHardware()
            {
                ReadRegisterFromHardware(PdioStatusRegister);
            }

            /// <summary>
            /// GPIO input levels into the GPIO_STATUS register row; GetDigitalStatus reads them.
            /// </summary>
            public void Read1266GpioStatusFromHardware()
            {
                ReadRegisterFromHardware(GpioStatusRegister);
            }

            /// <summary>
            /// STATUS_MFR into its register row and bit field settings; returns the value.
            /// </summary>
            public uint Read1266MfrStatusFromHardware()
            {
                return ReadRegisterFromHardware(MfrStatusRegister);
            }

            /// <summary>
            /// STATUS2_MFR into its register row and bit field settings; returns the value.
            /// </summary>
            public uint Read1266MfrStatus2FromHardware()
            {
                return ReadRegisterFromHardware(MfrStatus2Register);
            }

            /// <summary>
            /// STATUS_CML into its register row and bit field settings; returns the value.
            /// </summary>
            public uint Read1266CmlStatusFromHardware()
            {
                return ReadRegisterFromHardware(CmlStatusRegister);
            }

            /// <summary>
            /// The measured voltage of every ADC input pad; GetAdcVoltage returns it.
            /// </summary>
            public void Read1266AdcValuesFromHardware()
            {
                foreach (PadRow padRow in GetPadRows().Where(p => p.IsDeviceAdcInputPad))
                {
                    padRow.GetAdcVoltage(true);
                }
            }

            /// <summary>
            /// The fault and warning status of every supply pad, when online; GetFaultStatus and
            /// GetWarningStatus return them. Each register behind those status bit fields is read
            /// once.
            /// </summary>
            public void Read1266SupplyStatusFromHardware()
            {
                if (!ClassDongle.IsOnlineMode) { return; }
                DataSetPrj ds = (DataSetPrj)Table.DataSet;
                ClassObjectProperty[] statusProperties = { ClassObjectProperty.SUPPLYRAIL_VOUT_UV_FAULT_STATUS, ClassObjectProperty.SUPPLYRAIL_VOUT_OV_FAULT_STATUS, ClassObjectProperty.SUPPLYRAIL_VOUT_UV_WARN_STATUS, ClassObjectProperty.SUPPLYRAIL_VOUT_OV_WARN_STATUS };
                HashSet<RegisterRow> readRegRows = new HashSet<RegisterRow>();
                foreach (PadRow padRow in GetPadRows().Where(p => p.IsDeviceSupplyPad && p.DevicePadRow != null))
                {
                    foreach (ClassObjectProperty property in statusProperties)
                    {
                        BitFieldSettingRow bfSettingRow;
                        if (!ClassBitField.GetBitFieldSettingRow(padRow, ClassObjectProperty.OBJECTMAP_SUPPLY, property, out bfSettingRow, true)) { continue; }
                        foreach (DataSetDev.BitFieldRefRow bfRefRow in bfSettingRow.DevBitFieldRow.GetBitFieldRefRows())
                        {
                            RegisterRow regRow = ds.Register.FindByDEVICE_IDFULL_NAME(ID, bfRefRow.BitFieldRefsRow.RegisterRow.FullName);
                            if (readRegRows.Add(regRow))
                            {
                                ClassAdmChip.ReadRegRam(regRow);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// The refresh and CRC error counters: the device's registers under the refresh
            /// configuration command.
            /// </summary>
            public void Read1266RefreshAndCrcErrorCounter()
            {
                foreach (RegisterRow regRow in GetRegisterRows().Where(r => (ushort.Parse(r.ADDRESS) >> 8) == (int)Adm1266PmbusCmdCode.RefreshCfg))
                {
                    ClassAdmChip.ReadRegRam(regRow);
                }
            }
        }

        public partial class PadRow
        {
            /// <summary>
            /// The definition pad of this pad (same hardware name); null for the NONE, "SMBus
            /// Jump", Var and Timer pads.
            /// </summary>
            public DataSetDev.PadRow DevicePadRow
            {
                get
                {
                    if (IsDEVICE_IDNull() || DeviceRow == null || DeviceRow.DataSetDevice == null) { return null; }
                    return DeviceRow.DataSetDevice.Pad.FirstOrDefault(p => p.Name == HWNAME);
                }
            }

            /// <summary>
            /// The bit fields the definition maps to this pad, one wrapper per view map row.
            /// </summary>
            public IEnumerable<ClassBitField> BitFields
            {
                get
                {
                    if (DevicePadRow == null) { return Enumerable.Empty<ClassBitField>(); }
                    DeviceRow devRow = DeviceRow;
                    return devRow.DataSetDevice.UIViewMap.Where(m => m.PadMap == HWNAME).Select(m => ClassBitField.GetOrCreate(m, devRow)).ToArray();
                }
            }

            /// <summary>
            /// OBJECT_MAPS with each item that names a bit field ("PMBUS:PDIO1_CFG:MODE", the
            /// items holding ':') replaced by the name of that bit field's current value, so the
            /// pad's mode decides its object maps.
            /// </summary>
            public string TranslatedObjectMaps
            {
                get
                {
                    if (!OBJECT_MAPS.Contains(':') || IsDEVICE_IDNull()) { return OBJECT_MAPS; }
                    DeviceRow devRow = DeviceRow;
                    return string.Join(",", OBJECT_MAPS.Split(',').Select(item =>
                    {
                        if (!item.Contains(':')) { return item; }
                        BitFieldSettingRow bfSettingRow = ((DataSetPrj)Table.DataSet).BitFieldSetting[DEVICE_ID, item];
                        if (bfSettingRow == null || devRow.DataSetDevice == null) { return item; }
                        DataSetDev.EnumElementRow enumRow = devRow.DataSetDevice.EnumElement.FirstOrDefault(r => r.BitFieldFullName == item && r.Value == bfSettingRow.VALUE);
                        return enumRow == null ? item : enumRow.SWName;
                    }).ToArray());
                }
            }

            private bool HasObjectMap(string objectMap)
            {
                return TranslatedObjectMaps.Split(',').Contains(objectMap);
            }

            /// <summary>
            /// The definition's name for the pad, which default user names are made of; Var and
            /// Timer pads use their hardware name.
            /// </summary>
            public string SWName
            {
                get { return DevicePadRow == null ? HWNAME : DevicePadRow.SWName; }
            }

            /// <summary>
            /// The NONE pad: an empty user name.
            /// </summary>
            public bool IsEmptyPad
            {
                get { return USERNAME == string.Empty; }
            }

            /// <summary>
            /// Any pad of a device, including its Var and Timer pads.
            /// </summary>
            public bool IsDevicePad
            {
                get { return !IsDEVICE_IDNull(); }
            }

            public bool IsGpioPad
            {
                get { return HWNAME.StartsWith("GPIO"); }
            }

            /// <summary>
            /// A pad with the PDO map; the NONE pad has it too, as the empty choice.
            /// </summary>
            public bool IsPdoPad
            {
                get { return HasObjectMap(ClassObjectProperty.OBJECTMAP_OUTPUT); }
            }

            public bool isDeviceDigitalInputPad
            {
                get { return IsDevicePad && HasObjectMap(ClassObjectProperty.OBJECTMAP_DIGITALINPUT); }
            }

            public bool IsDeviceSupplyPad
            {
                get { return IsDevicePad && HasObjectMap(ClassObjectProperty.OBJECTMAP_SUPPLY); }
            }

            public bool IsDeviceDigitalOutputPad
            {
                get { return IsDevicePad && HasObjectMap(ClassObjectProperty.OBJECTMAP_OUTPUT); }
            }

            public bool IsDeviceAdcInputPad
            {
                get { return IsDevicePad && HasObjectMap(ClassObjectProperty.OBJECTMAP_ADCINPUT); }
            }

            public bool IsDeviceDacPad
            {
                get { return IsDevicePad && HasObjectMap(ClassObjectProperty.OBJECTMAP_VDAC); }
            }

            /// <summary>
            /// No supply rail monitors this pad.
            /// </summary>
            public bool IsNotAssignedToRailMonitor
            {
                get { return GetSupplyRailRowsByMONITOR_PAD().Length == 0; }
            }

            /// <summary>
            /// A PDIO or GPIO of a device whose project holds that pads' status register.
            /// </summary>
            public bool HaveDigitalStatus
            {
                get { return GetDigitalStatusRegisterRow() != null; }
            }

            /// <summary>
            /// The number in the hardware name after its prefix: 12 for "PDIO12" with prefix length 4.
            /// </summary>
            private int GetHwNameNumber(int prefixLength)
            {
                return int.Parse(HWNAME.Substring(prefixLength));
            }

            /// <summary>
            /// Index of a PDIO or GPIO pad as the ADM1266 counts them, its number less one: PDIO1
            /// is 0, GPIO2 is 1.
            /// </summary>
            public byte GetPdioGpioIndex()
            {
                return (byte)(GetHwNameNumber(4) - 1);
            }

            /// <summary>
            /// VH and VP pads counted together from 1: VH1..VH4 are 1..4, VP1 is 5.
            /// </summary>
            public int Get1266VxUnifiedIndex()
            {
                if (HWNAME.StartsWith("VH")) { return GetHwNameNumber(2); }
                return GetHwNameNumber(2) + ClassAdmChip.Adm1266_VH_PadsNumber;
            }

            /// <summary>
            /// Index of a DAC pad, its number less one: DAC1 is 0.
            /// </summary>
            public byte GetDacIndex()
            {
                return (byte)(GetHwNameNumber(3) - 1);
            }

            /// <summary>
            /// Index of a Var pad: Var0 is 0.
            /// </summary>
            public byte GetVarIndex()
            {
                return (byte)GetHwNameNumber(3);
            }

            private RegisterRow GetDigitalStatusRegisterRow()
            {
                if (IsDEVICE_IDNull() || !(HWNAME.StartsWith("PDIO") || HWNAME.StartsWith("GPIO"))) { return null; }
                return ((DataSetPrj)Table.DataSet).Register.FindByDEVICE_IDFULL_NAME(DEVICE_ID, IsGpioPad ? GpioStatusRegister : PdioStatusRegister);
            }

            /// <summary>
            /// The level of a PDIO or GPIO from its bit in the status register the last read left
            /// (Read1266PdioStatusFromHardware, Read1266GpioStatusFromHardware); NA for other pads.
            /// </summary>
            public DigitalPadDisplayStatus GetDigitalStatus()
            {
                RegisterRow regRow = GetDigitalStatusRegisterRow();
                if (regRow == null) { return DigitalPadDisplayStatus.NA; }
                uint value = uint.Parse(regRow.VALUE, NumberStyles.HexNumber);
                return ((value >> GetPdioGpioIndex()) & 1) == 1 ? DigitalPadDisplayStatus.HIGH : DigitalPadDisplayStatus.LOW;
            }

            /// <summary>
            /// The pad's bit field of that object map and property, its registers read from the
            /// chip first when asked; null when the definition maps none to this pad.
            /// </summary>
            private ClassBitField GetStatusBitField(string objectMap, ClassObjectProperty property, bool readFromHardware)
            {
                if (DevicePadRow == null) { return null; }
                ClassBitField bitField = ClassBitField.GetOrCreate(this, objectMap, property, true);
                if (bitField != null && readFromHardware)
                {
                    ClassAdmChip.ReadRegRam(bitField.PrjBitFieldSettingRow);
                }
                return bitField;
            }

            /// <summary>
            /// Combines an under and an over voltage status bit of the supply map: NA when neither is
            /// mapped, OK when none is set, else UV and/or OV.
            /// </summary>
            private SupplyPadDisplayStatus GetSupplyStatus(ClassObjectProperty uvProperty, ClassObjectProperty ovProperty, bool readFromHardware, bool checkUv, bool checkOv)
            {
                ClassBitField uv = checkUv ? GetStatusBitField(ClassObjectProperty.OBJECTMAP_SUPPLY, uvProperty, readFromHardware) : null;
                ClassBitField ov = checkOv ? GetStatusBitField(ClassObjectProperty.OBJECTMAP_SUPPLY, ovProperty, readFromHardware) : null;
                if (uv == null && ov == null) { return SupplyPadDisplayStatus.NA; }
                SupplyPadDisplayStatus status = 0;
                if (uv != null && uv.BinaryValue != 0) { status |= SupplyPadDisplayStatus.UV; }
                if (ov != null && ov.BinaryValue != 0) { status |= SupplyPadDisplayStatus.OV; }
                return status == 0 ? SupplyPadDisplayStatus.OK : status;
            }

            private bool IsOnAdm1266
            {
                get { return !IsDEVICE_IDNull() && DeviceRow.isAdm1266Compatible(); }
            }

            /// <summary>
            /// Supply fault status of the pad (under/over voltage faults).
            /// </summary>
            public SupplyPadDisplayStatus GetFaultStatus(bool readFromHardware = false, bool checkUv = true, bool checkOv = true)
            {
                return IsOnAdm1266
                    ? GetSupplyStatus(ClassObjectProperty.SUPPLYRAIL_VOUT_UV_FAULT_STATUS, ClassObjectProperty.SUPPLYRAIL_VOUT_OV_FAULT_STATUS, readFromHardware, checkUv, checkOv)
                    : GetSupplyStatus(ClassObjectProperty.PAD_UV_FAULT_STATUS, ClassObjectProperty.PAD_OV_FAULT_STATUS, readFromHardware, checkUv, checkOv);
            }

            /// <summary>
            /// Supply warning status of the pad (under/over voltage warnings).
            /// </summary>
            public SupplyPadDisplayStatus GetWarningStatus(bool readFromHardware = false, bool checkUv = true, bool checkOv = true)
            {
                return IsOnAdm1266
                    ? GetSupplyStatus(ClassObjectProperty.SUPPLYRAIL_VOUT_UV_WARN_STATUS, ClassObjectProperty.SUPPLYRAIL_VOUT_OV_WARN_STATUS, readFromHardware, checkUv, checkOv)
                    : GetSupplyStatus(ClassObjectProperty.PAD_UV_WARNING_STATUS, ClassObjectProperty.PAD_OV_WARNING_STATUS, readFromHardware, checkUv, checkOv);
            }

            /// <summary>
            /// ADC limit warning of the pad. Its status bit has no direction, so a warning is
            /// reported as each direction asked for.
            /// </summary>
            public SupplyPadDisplayStatus GetAdcWarningStatus(bool readFromHardware = false, bool checkUv = true, bool checkOv = true)
            {
                ClassBitField warning = GetStatusBitField(ClassObjectProperty.OBJECTMAP_ADCINPUT, ClassObjectProperty.ADC_WARNING_STATUS, readFromHardware);
                if (warning == null) { return SupplyPadDisplayStatus.NA; }
                if (warning.BinaryValue == 0) { return SupplyPadDisplayStatus.OK; }
                SupplyPadDisplayStatus status = 0;
                if (checkUv) { status |= SupplyPadDisplayStatus.UV; }
                if (checkOv) { status |= SupplyPadDisplayStatus.OV; }
                return status;
            }

            /// <summary>
            /// The measured voltage, from the pad's ADC measurement bit field converted by its
            /// definition equation; 0 when the pad has none.
            /// </summary>
            public double GetAdcVoltage(bool readFromHardware = false)
            {
                ClassBitField measurement = GetStatusBitField(ClassObjectProperty.OBJECTMAP_ADCINPUT, ClassObjectProperty.ADC_CODE, readFromHardware);
                if (measurement == null) { return 0; }
                return Convert.ToDouble(measurement.BinaryToEu(measurement.BinaryValue));
            }
        }

        public partial class RegisterRow
        {
            /// <summary>
            /// Set while VALUE is being set from the chip (ClassAdmChip.ReadRegRam,
            /// UpdateRegisterValue); nothing reads it. Not saved.
            /// </summary>
            public bool IsLoadingValueFromHw { get; set; }

            /// <summary>
            /// The definition register of the same full name; null when the definition lacks it.
            /// </summary>
            public DataSetDev.RegisterRow DevRegisterRow
            {
                get
                {
                    if (DeviceRow == null || DeviceRow.DataSetDevice == null) { return null; }
                    return DeviceRow.DataSetDevice.Register.FirstOrDefault(r => r.FullName == FULL_NAME);
                }
            }

            /// <summary>
            /// Sets the device's bit field settings of this register from its value. A bit field
            /// spread over several registers takes its other slices from those registers' rows.
            /// </summary>
            internal void UpdateBitFieldSettings()
            {
                DataSetDev.RegisterRow devRegRow = DevRegisterRow;
                if (devRegRow == null) { return; }
                DataSetPrj ds = (DataSetPrj)Table.DataSet;
                foreach (DataSetDev.BitFieldRefsRow refsRow in devRegRow.GetBitFieldRefsRows())
                {
                    foreach (DataSetDev.BitFieldRefRow bfRefRow in refsRow.GetBitFieldRefRows())
                    {
                        DataSetDev.BitFieldRow bfRow = bfRefRow.BitFieldRow;
                        BitFieldSettingRow bfSettingRow = bfRow == null ? null : ds.BitFieldSetting[DEVICE_ID, bfRow.FullName];
                        if (bfSettingRow == null) { continue; }
                        string newValue = ReadBitFieldValue(bfRow, (sliceRow, sliceWidth) =>
                        {
                            RegisterRow sliceRegRow = ds.Register.FindByDEVICE_IDFULL_NAME(DEVICE_ID, sliceRow.BitFieldRefsRow.RegisterRow.FullName);
                            if (sliceRegRow == null) { return 0; }
                            long regValue = long.Parse(sliceRegRow.VALUE, NumberStyles.HexNumber);
                            return (regValue >> int.Parse(sliceRow.RegOffset)) & ((1L << sliceWidth) - 1);
                        }).ToString();
                        if (bfSettingRow.VALUE != newValue)
                        {
                            bfSettingRow.VALUE = newValue;
                        }
                    }
                }
            }
        }

        public partial class RegisterDataTable
        {
            /// <summary>
            /// A new register value, typed in or read from the chip, reaches its bit field
            /// settings.
            /// </summary>
            protected override void OnColumnChanged(DataColumnChangeEventArgs e)
            {
                base.OnColumnChanged(e);
                if (e.Column == VALUEColumn && e.Row.RowState != DataRowState.Detached && DataSet != null)
                {
                    DataSetPrj ds = (DataSetPrj)DataSet;
                    bool wasUpdating = ds.m_isUpdatingBitFieldsFromRegister;
                    ds.m_isUpdatingBitFieldsFromRegister = true;
                    try
                    {
                        ((RegisterRow)e.Row).UpdateBitFieldSettings();
                    }
                    finally
                    {
                        ds.m_isUpdatingBitFieldsFromRegister = wasUpdating;
                    }
                }
            }
        }

        public partial class BitFieldSettingRow
        {
            /// <summary>
            /// The definition bit field of the same full name; null when the definition lacks it.
            /// </summary>
            public DataSetDev.BitFieldRow DevBitFieldRow
            {
                get
                {
                    if (DeviceRow == null || DeviceRow.DataSetDevice == null) { return null; }
                    return DeviceRow.DataSetDevice.BitField.FirstOrDefault(r => r.FullName == BITFIELD_FULLNAME);
                }
            }

            private IEnumerable<DataSetDev.UIViewMapRow> UiViewMaps
            {
                get
                {
                    if (DeviceRow == null || DeviceRow.DataSetDevice == null) { return Enumerable.Empty<DataSetDev.UIViewMapRow>(); }
                    return DeviceRow.DataSetDevice.UIViewMap.Where(m => m.BitFieldFullName == BITFIELD_FULLNAME);
                }
            }

            /// <summary>
            /// The first view map row of this bit field, or null.
            /// </summary>
            public DataSetDev.UIViewMapRow FirstUiViewMap
            {
                get { return UiViewMaps.FirstOrDefault(); }
            }

            /// <summary>
            /// The first view map row of this bit field that is enabled for the device, or null.
            /// </summary>
            public DataSetDev.UIViewMapRow FirstEnabledUiViewMap
            {
                get
                {
                    DeviceRow devRow = DeviceRow;
                    return UiViewMaps.FirstOrDefault(m => ClassBitField.GetOrCreate(m, devRow).IsUiViewMapEnable);
                }
            }

            /// <summary>
            /// Writes VALUE into the slices of the register rows it occupies (RegOffset and
            /// SliceWidth of each of its register references, lowest bits first); the other bits
            /// of those registers are kept. isLoadingValueFromHw is what the register rows'
            /// IsLoadingValueFromHw holds during the change.
            /// </summary>
            public void UpdateRegisterValue(bool isLoadingValueFromHw)
            {
                DataSetDev.BitFieldRow bfRow = DevBitFieldRow;
                if (bfRow == null) { return; }
                DataSetPrj ds = (DataSetPrj)Table.DataSet;
                long value = long.Parse(VALUE);
                int shift = 0;
                foreach (DataSetDev.BitFieldRefRow bfRefRow in bfRow.GetBitFieldRefRows())
                {
                    int sliceWidth = int.Parse(bfRefRow.SliceWidth);
                    int regOffset = int.Parse(bfRefRow.RegOffset);
                    RegisterRow regRow = ds.Register.FindByDEVICE_IDFULL_NAME(DEVICE_ID, bfRefRow.BitFieldRefsRow.RegisterRow.FullName);
                    if (regRow != null)
                    {
                        long mask = ((1L << sliceWidth) - 1) << regOffset;
                        long regValue = long.Parse(regRow.VALUE, NumberStyles.HexNumber);
                        regValue = (regValue & ~mask) | (((value >> shift) << regOffset) & mask);
                        string newValue = regValue.ToString("X");
                        if (regRow.VALUE != newValue)
                        {
                            regRow.IsLoadingValueFromHw = isLoadingValueFromHw;
                            regRow.VALUE = newValue;
                            regRow.IsLoadingValueFromHw = false;
                        }
                    }
                    shift += sliceWidth;
                }
            }
        }

        public partial class BitFieldSettingDataTable
        {
            /// <summary>
            /// The setting of a device's bit field, or null.
            /// </summary>
            public BitFieldSettingRow this[int deviceId, string bitFieldFullName]
            {
                get { return FindByDEVICE_IDBITFIELD_FULLNAME(deviceId, bitFieldFullName); }
            }

            /// <summary>
            /// A bit field setting changed by the user reaches its register; one set from its
            /// register does not go back.
            /// </summary>
            protected override void OnColumnChanged(DataColumnChangeEventArgs e)
            {
                base.OnColumnChanged(e);
                if (e.Column == VALUEColumn && e.Row.RowState != DataRowState.Detached && DataSet != null
                    && !((DataSetPrj)DataSet).m_isUpdatingBitFieldsFromRegister)
                {
                    ((BitFieldSettingRow)e.Row).UpdateRegisterValue(false);
                }
            }
        }

        public partial class SupplyRailDataTable
        {
            /// <summary>
            /// A new supply rail row, not yet added.
            /// </summary>
            public SupplyRailRow NewRailRow()
            {
                return NewSupplyRailRow();
            }

            /// <summary>
            /// A new signal row, not yet added.
            /// </summary>
            public SupplyRailRow NewSignalRow()
            {
                SupplyRailRow row = NewSupplyRailRow();
                row.IsSignal = true;
                return row;
            }

            /// <summary>
            /// The supply rails (not the signals) that have a control pin and a monitor pin, in
            /// their display order, which the sequence generators power up. With none an error is
            /// raised.
            /// </summary>
            public SupplyRailRow[] GetSequencableRails()
            {
                SupplyRailRow[] rails = this
                    .Where(r => !r.IsSignal && !r.IsEmptyRail && !r.EnablePadIsEmpty && !r.MonitorPadIsEmpty)
                    .OrderBy(r => r.DISPLAY_ORDER).ThenBy(r => r.ID)
                    .ToArray();
                if (rails.Length == 0)
                {
                    AppMessage.Raise(AppMessageType.InstantError, "There is no supply rail with a control pin and a monitor pin to sequence.");      //LNG
                }
                return rails;
            }
        }

        public partial class SupplyRailRow
        {
            private static bool IsEmpty(PadRow padRow)
            {
                return padRow == null || padRow.IsEmptyPad;
            }

            /// <summary>
            /// The NONE rail: an empty name.
            /// </summary>
            public bool IsEmptyRail
            {
                get { return NAME == string.Empty; }
            }

            public bool EnablePadIsEmpty
            {
                get { return IsEmpty(PadRowByENABLE_PAD); }
            }

            public bool MonitorPadIsEmpty
            {
                get { return IsEmpty(PadRowByMONITOR_PAD); }
            }

            public bool DacPadIsEmpty
            {
                get { return IsEmpty(PadRowByMARGIN_DAC_PAD); }
            }
        }

        public partial class Adm1266DacCodeRow
        {
            /// <summary>
            /// True while the codes are being set from the chip. Not saved.
            /// </summary>
            public bool IsLoadingValueFromHw { get; set; }
        }

        public partial class VirtualStateDataTable
        {
            /// <summary>
            /// Adds an ADM1260 sequence state (name may be null) with a monitor condition for each
            /// device input or supply pad and an output setting for each device output pad, as
            /// AddDevice gives a new pad one per state. The predefined states do not write the
            /// black box. Returns the new state.
            /// </summary>
            public VirtualStateRow addState(string name)
            {
                DataSetPrj ds = (DataSetPrj)DataSet;
                VirtualStateRow vsRow = NewVirtualStateRow();
                if (name != null)
                {
                    vsRow.NAME = name;
                }
                vsRow.BBWRITE_ENABLE = !vsRow.IsAdm1260PredefinedState;
                AddVirtualStateRow(vsRow);
                foreach (PadRow padRow in ds.Pad)
                {
                    if (padRow.isDeviceDigitalInputPad || padRow.IsDeviceSupplyPad)
                    {
                        MonitorConditionRow monConRow = ds.MonitorCondition.NewMonitorConditionRow();
                        monConRow.VS_ID = vsRow.ID;
                        monConRow.MON_PAD_USERNAME = padRow.USERNAME;
                        ds.MonitorCondition.AddMonitorConditionRow(monConRow);
                    }
                    if (padRow.IsDeviceDigitalOutputPad)
                    {
                        OutputSettingsRow outStsRow = ds.OutputSettings.NewOutputSettingsRow();
                        outStsRow.VS_ID = vsRow.ID;
                        outStsRow.PDO_PAD_USERNAME = padRow.USERNAME;
                        ds.OutputSettings.AddOutputSettingsRow(outStsRow);
                    }
                }
                return vsRow;
            }

            /// <summary>
            /// Removes a state; its monitor conditions, outputs and exits go with it through the
            /// relations. Exits of other states that led to it lead nowhere afterwards.
            /// </summary>
            public void RemoveStateRow(VirtualStateRow stateRow)
            {
                RenameExits(stateRow.IsNAMENull() ? null : stateRow.NAME, string.Empty);
                RemoveVirtualStateRow(stateRow);
            }

            /// <summary>
            /// Sets the exit of stateRow in an exit table (SequenceExit, TimeOutExit or
            /// MonitorExit), adding its row on first use.
            /// </summary>
            public void SetExit(DataTable exitTable, VirtualStateRow stateRow, string exitStateName)
            {
                DataRow exitRow = stateRow.GetExitRow(exitTable);
                if (exitRow == null)
                {
                    exitRow = exitTable.NewRow();
                    exitRow["VS_ID"] = stateRow.ID;
                    exitRow["EXIT_VS_NAME"] = exitStateName;
                    exitTable.Rows.Add(exitRow);
                }
                else
                {
                    exitRow["EXIT_VS_NAME"] = exitStateName;
                }
            }

            /// <summary>
            /// Exits name their state: the exits of the three exit tables that lead to oldName
            /// lead to newName afterwards. Nothing for a null oldName.
            /// </summary>
            public void RenameExits(string oldName, string newName)
            {
                if (oldName == null)
                {
                    return;
                }
                DataSetPrj ds = (DataSetPrj)DataSet;
                foreach (DataTable exitTable in new DataTable[] { ds.SequenceExit, ds.TimeOutExit, ds.MonitorExit })
                {
                    foreach (DataRow exitRow in exitTable.Rows.Cast<DataRow>().Where(r => r["EXIT_VS_NAME"] as string == oldName).ToArray())
                    {
                        exitRow["EXIT_VS_NAME"] = newName;
                    }
                }
            }
        }

        public partial class VirtualStateRow
        {
            /// <summary>
            /// The "System Fault" state the ADM1260 projects have from the start.
            /// </summary>
            public bool IsAdm1260PredefinedState
            {
                get { return !IsNAMENull() && NAME == ClassAdmChip.Adm1260_SystemFault; }
            }

            /// <summary>
            /// The state's row in an exit table (SequenceExit, TimeOutExit or MonitorExit), or null.
            /// </summary>
            public DataRow GetExitRow(DataTable exitTable)
            {
                return exitTable.Rows.Cast<DataRow>().FirstOrDefault(r => r["VS_ID"] is int && (int)r["VS_ID"] == ID);
            }

            /// <summary>
            /// The name of the state an exit table leads to from this state, empty for none.
            /// </summary>
            public string GetExitName(DataTable exitTable)
            {
                DataRow exitRow = GetExitRow(exitTable);
                return exitRow == null || exitRow["EXIT_VS_NAME"] is DBNull ? string.Empty : (string)exitRow["EXIT_VS_NAME"];
            }
        }

        public partial class BlackBoxDataTable
        {
            /// <summary>
            /// Removes every record, its pad status rows first; with clearDeviceRecords the raw
            /// record text kept in the device rows is emptied as well.
            /// </summary>
            public void SafeClean(bool clearDeviceRecords)
            {
                DataSetPrj ds = (DataSetPrj)DataSet;
                ds.BlackBoxPadStatus.Clear();
                Clear();
                if (clearDeviceRecords)
                {
                    foreach (DeviceRow devRow in ds.Device)
                    {
                        devRow.ADM1260BB = string.Empty;
                        devRow.ADM1266BB = string.Empty;
                    }
                }
            }

            /// <summary>
            /// ADM1260 records: the 16 EEPROM records of 8 bytes (numbered 1 to 16), then the live
            /// record (number 0).
            /// </summary>
            public void AddOrUpdateAdm1260All(DeviceRow devRow, byte[] eeprom, byte[] liveRecord)
            {
                for (int i = 0; i < ClassAdmChip.Adm1260_EepromBlackBoxCount; i++)
                {
                    AddOrUpdateAdm1260(devRow, eeprom.Skip(i * ClassAdmChip.Adm1260_BlackBoxSize).Take(ClassAdmChip.Adm1260_BlackBoxSize).ToArray(), i + 1);
                }
                AddOrUpdateAdm1260(devRow, liveRecord, 0, true);
            }

            /// <summary>
            /// One ADM1260 record; the live record (number 0) gets the time it was read.
            /// </summary>
            public void AddOrUpdateAdm1260(DeviceRow devRow, byte[] record, int recordId, bool isLive = false)
            {
                BlackBoxRow bbRow = GetOrAddRow(devRow, recordId);
                if (isLive)
                {
                    bbRow.TimeStamp = DateTime.Now;
                }
                SetRecord(bbRow, record, DecodeRecord(devRow, record));
            }

            /// <summary>
            /// ADM1266 records, one per 64 bytes.
            /// </summary>
            public void AddOrUpdateAdm1266All(DeviceRow devRow, byte[] records)
            {
                for (int i = 0; i + ClassAdmChip.Adm1266_BlackBoxSize <= records.Length; i += ClassAdmChip.Adm1266_BlackBoxSize)
                {
                    AddOrUpdateAdm1266(devRow, records.Skip(i).Take(ClassAdmChip.Adm1266_BlackBoxSize).ToArray(), false);
                }
            }

            /// <summary>
            /// One ADM1266 record. Its number, power-up count and time (seconds since 1970) come
            /// from the record fields the device definition maps; without a number field the
            /// records are numbered in reading order. A live record is numbered 0.
            /// </summary>
            public void AddOrUpdateAdm1266(DeviceRow devRow, byte[] record, bool isLive)
            {
                Dictionary<DataSetDev.UIViewMapRow, long> fields = DecodeRecord(devRow, record);
                long? recordId = GetDeviceField(fields, ClassObjectProperty.BlackBox_RecordId);
                int id = isLive ? 0 : (int)(recordId ?? this.Count(r => r.DEVICE_ID == devRow.ID && r.RecordId != 0) + 1);
                BlackBoxRow bbRow = GetOrAddRow(devRow, id);
                bbRow.PowerUpCounter = (int)(GetDeviceField(fields, ClassObjectProperty.BlackBox_PowerUpCount) ?? 0);
                bbRow.TimeStamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(GetDeviceField(fields, ClassObjectProperty.BlackBox_TimeStamp) ?? 0);
                SetRecord(bbRow, record, fields);
            }

            private BlackBoxRow GetOrAddRow(DeviceRow devRow, int recordId)
            {
                BlackBoxRow bbRow = this.FirstOrDefault(r => r.DEVICE_ID == devRow.ID && r.RecordId == recordId);
                if (bbRow == null)
                {
                    bbRow = NewBlackBoxRow();
                    bbRow.DEVICE_ID = devRow.ID;
                    bbRow.RecordId = recordId;
                    AddBlackBoxRow(bbRow);
                }
                return bbRow;
            }

            internal static long? GetDeviceField(Dictionary<DataSetDev.UIViewMapRow, long> fields, ClassObjectProperty property)
            {
                foreach (KeyValuePair<DataSetDev.UIViewMapRow, long> field in fields)
                {
                    if (field.Key.PadMap == string.Empty && field.Key.ObjectProperty == property.Name) { return field.Value; }
                }
                return null;
            }

            /// <summary>
            /// The values of the record fields the device definition maps under the BBOX_RECORD
            /// object map. The record is the definition's registers of those fields one after
            /// another in address order, lowest bit first; a field takes its slices from them in
            /// the order of its register references.
            /// </summary>
            internal static Dictionary<DataSetDev.UIViewMapRow, long> DecodeRecord(DeviceRow devRow, byte[] record)
            {
                Dictionary<DataSetDev.UIViewMapRow, long> fields = new Dictionary<DataSetDev.UIViewMapRow, long>();
                if (devRow.DataSetDevice == null) { return fields; }
                DataSetDev.UIViewMapRow[] maps = devRow.DataSetDevice.UIViewMap.Where(m => m.ObjectMap == ClassObjectProperty.OBJECTMAP_BBOX_RECORD && m.BitFieldRow != null).ToArray();
                Dictionary<DataSetDev.RegisterRow, int> registerStart = new Dictionary<DataSetDev.RegisterRow, int>();
                int position = 0;
                foreach (DataSetDev.RegisterRow regRow in maps.SelectMany(m => m.BitFieldRow.GetBitFieldRefRows()).Select(r => r.BitFieldRefsRow.RegisterRow).Distinct().OrderBy(r => int.Parse(r.Address)))
                {
                    registerStart.Add(regRow, position);
                    position += int.Parse(regRow.Width);
                }
                foreach (DataSetDev.UIViewMapRow map in maps)
                {
                    fields.Add(map, ReadBitFieldValue(map.BitFieldRow, (refRow, sliceWidth) => ReadBits(record, registerStart[refRow.BitFieldRefsRow.RegisterRow] + int.Parse(refRow.RegOffset), sliceWidth)));
                }
                return fields;
            }

            /// <summary>
            /// Keeps the raw record and its status (an erased record, all 0xFF, is NA)
            /// and makes its pad status rows from the pad fields of the record (fields, as
            /// DecodeRecord gives them). A status no field tells stays NA.
            /// </summary>
            private void SetRecord(BlackBoxRow bbRow, byte[] record, Dictionary<DataSetDev.UIViewMapRow, long> fields)
            {
                DataSetPrj ds = (DataSetPrj)DataSet;
                bbRow.RawData = (byte[])record.Clone();
                bbRow.RecordStatus = (int)(record.All(b => b == 0xFF) ? BlackBoxRecordStatus.NA : BlackBoxRecordStatus.Good);
                foreach (BlackBoxPadStatusRow oldRow in bbRow.GetBlackBoxPadStatusRows())
                {
                    ds.BlackBoxPadStatus.RemoveBlackBoxPadStatusRow(oldRow);
                }
                foreach (IGrouping<string, KeyValuePair<DataSetDev.UIViewMapRow, long>> padFields in fields.Where(f => f.Key.PadMap != string.Empty).GroupBy(f => f.Key.PadMap))
                {
                    PadRow padRow = bbRow.DeviceRow.GetPadRow(padFields.Key);
                    if (padRow == null) { continue; }
                    BlackBoxPadStatusRow statusRow = ds.BlackBoxPadStatus.NewBlackBoxPadStatusRow();
                    statusRow.BlackBoxRow = bbRow;
                    statusRow.PadRow = padRow;
                    statusRow.FaultStatus = statusRow.WarningStatus = statusRow.LimitWarningStatus = (int)SupplyPadDisplayStatus.NA;
                    statusRow.DigitalInStatus = statusRow.DigitalOutStatus = (int)DigitalPadDisplayStatus.NA;
                    foreach (KeyValuePair<DataSetDev.UIViewMapRow, long> field in padFields)
                    {
                        string property = field.Key.ObjectProperty;
                        bool set = field.Value != 0;
                        if (property == ClassObjectProperty.PAD_UV_FAULT_STATUS.Name || property == ClassObjectProperty.SUPPLYRAIL_VOUT_UV_FAULT_STATUS.Name)
                            statusRow.FaultStatus = AddSupplyStatus(statusRow.FaultStatus, set, SupplyPadDisplayStatus.UV);
                        else if (property == ClassObjectProperty.PAD_OV_FAULT_STATUS.Name || property == ClassObjectProperty.SUPPLYRAIL_VOUT_OV_FAULT_STATUS.Name)
                            statusRow.FaultStatus = AddSupplyStatus(statusRow.FaultStatus, set, SupplyPadDisplayStatus.OV);
                        else if (property == ClassObjectProperty.PAD_UV_WARNING_STATUS.Name || property == ClassObjectProperty.SUPPLYRAIL_VOUT_UV_WARN_STATUS.Name)
                            statusRow.WarningStatus = AddSupplyStatus(statusRow.WarningStatus, set, SupplyPadDisplayStatus.UV);
                        else if (property == ClassObjectProperty.PAD_OV_WARNING_STATUS.Name || property == ClassObjectProperty.SUPPLYRAIL_VOUT_OV_WARN_STATUS.Name)
                            statusRow.WarningStatus = AddSupplyStatus(statusRow.WarningStatus, set, SupplyPadDisplayStatus.OV);
                        else if (property == ClassObjectProperty.ADC_WARNING_STATUS.Name)
                            statusRow.LimitWarningStatus = AddSupplyStatus(statusRow.LimitWarningStatus, set, SupplyPadDisplayStatus.UV | SupplyPadDisplayStatus.OV);
                        else if (property == ClassObjectProperty.BB_GPI_STATE.Name)
                            statusRow.DigitalInStatus = (int)(set ? DigitalPadDisplayStatus.HIGH : DigitalPadDisplayStatus.LOW);
                        else if (property == ClassObjectProperty.PAD_PIDO_OUTPUT_VALUE.Name || property == ClassObjectProperty.PAD_GPIO_OUTPUT_VALUE.Name)
                            statusRow.DigitalOutStatus = (int)(set ? DigitalPadDisplayStatus.HIGH : DigitalPadDisplayStatus.LOW);
                        else if (property == ClassObjectProperty.ADC_CODE.Name)
                            statusRow.AdcValue = field.Value;
                    }
                    ds.BlackBoxPadStatus.AddBlackBoxPadStatusRow(statusRow);
                }
            }

            /// <summary>
            /// A status told by a field is OK, with the flag added when the field is set.
            /// </summary>
            private static int AddSupplyStatus(int status, bool set, SupplyPadDisplayStatus flag)
            {
                SupplyPadDisplayStatus result = (SupplyPadDisplayStatus)status == SupplyPadDisplayStatus.NA ? SupplyPadDisplayStatus.OK : (SupplyPadDisplayStatus)status;
                if (set)
                {
                    result = (result & ~SupplyPadDisplayStatus.OK) | flag;
                }
                return (int)result;
            }
        }

        public partial class BlackBoxRow
        {
            /// <summary>
            /// The live status record (number 0), not one stored in EEPROM.
            /// </summary>
            public bool IsLive
            {
                get { return RecordId == 0; }
            }

            /// <summary>
            /// What the record tells of the sequence when it was taken. exitState is the state (or
            /// ADM1266 step) whose index the record's state field holds, named from the device's
            /// sequence table; triggerSource lists the pads the record shows in fault; exitOn is
            /// the kind of exit that fault means ("Monitor"), or empty.
            /// </summary>
            public void GetTriggerInformation(List<DeviceSequenceDataTable> devSeqTables, out string exitState, out string exitOn, out string triggerSource)
            {
                exitState = string.Empty;
                DeviceRow devRow = DeviceRow;
                DataSetPrj ds = (DataSetPrj)Table.DataSet;
                long? state = IsRawDataNull() ? null : BlackBoxDataTable.GetDeviceField(BlackBoxDataTable.DecodeRecord(devRow, RawData), ClassObjectProperty.PAD_VX_GPI_STATE);
                if (state != null && devRow.isAdm1260Compatible())
                {
                    int devIndex = ds.Device.Rows.IndexOf(devRow);
                    if (devSeqTables != null && devIndex >= 0 && devIndex < devSeqTables.Count)
                    {
                        DeviceSequenceRow seqRow = devSeqTables[devIndex].FirstOrDefault(r => !r.IsPhyStateIndexNull() && r.PhyStateIndex == state);
                        exitState = seqRow == null || seqRow.IsVS_NAMENull() ? string.Empty : seqRow.VS_NAME;
                    }
                }
                else if (state != null && ds.Adm1266Sequence.UserSelectedSeq != null)
                {
                    Adm1266StepRow[] steps = ds.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows();
                    exitState = state >= 0 && state < steps.Length ? steps[(int)state].Name : string.Empty;
                }
                string[] faultPads = GetBlackBoxPadStatusRows()
                    .Where(r => r.PadRow != null && (SupplyPadDisplayStatus)r.FaultStatus != SupplyPadDisplayStatus.NA && (SupplyPadDisplayStatus)r.FaultStatus != SupplyPadDisplayStatus.OK)
                    .Select(r => r.PadRow.USERNAME).ToArray();
                triggerSource = string.Join(", ", faultPads);
                exitOn = faultPads.Any() ? "Monitor" : string.Empty;
            }
        }
    }
}
