/*
 * Defines a fixed set of property descriptors, each pairing a lookup key (Name), a label
 * (DisplayName, which is null for some) and a numeric rank (Order). Every descriptor is a static
 * readonly field created through the private constructor, and the constructor appends each one to
 * a shared static list, so the list holds all of them in declaration order. Get searches that list
 * for the first descriptor whose Name matches and falls back to the NOT_FOUND sentinel. Several
 * descriptors share one key, so lookup by name only ever reaches the earliest of them. The string
 * constants at the top are not descriptors and are not in the list.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// The constructor is private and the class is not partial, so the only instances that can
    /// exist are the static fields below. Each is a singleton, and reference equality identifies a
    /// descriptor even when two of them share a Name.
    /// </summary>
    public class ClassObjectProperty
    {
        /// <summary>
        /// Plain const strings kept apart from the descriptor list, so Get never returns anything
        /// for them. C# inlines const values into the code that references them, so a caller
        /// compiled against an older value keeps that value until it is rebuilt.
        /// </summary>
        public const string OBJECTMAP_EMPTY = "";
        public const string OBJECTMAP_VDAC = "VDAC";
        public const string OBJECTMAP_GPIO = "GPIO";
        public const string OBJECTMAP_OUTPUT = "PDO";
        public const string OBJECTMAP_ADCINPUT = "ADC_INPUT";
        public const string OBJECTMAP_ADCONTROL = "ADC_CONTROL";
        public const string OBJECTMAP_SUPPLY = "SUPPLY_MONITOR";
        public const string OBJECTMAP_DIGITALINPUT = "DIGITAL_INPUT";
        public const string OBJECTMAP_SUPPLY_RAIL = "SUPPLY_RAIL";
        public const string OBJECTMAP_BBOX_CONTROL = "BBOX_CONTROL";
        public const string OBJECTMAP_BBOX_RECORD = "BBOX_RECORD";
        /// <summary>
        /// These three values contain spaces and mixed case. Any comparison against them must match
        /// exactly, including case and spacing.
        /// </summary>
        public const string OBJECTMAP_OV_VOLTAGE = "Over Voltage";
        public const string OBJECTMAP_UV_VOLTAGE = "Under Voltage";
        public const string OBJECTMAP_MARGIN = "Margin";
        /// <summary>
        /// Each of these two constants is a single string that happens to contain a comma. This
        /// class does not split it or treat it as a list.
        /// </summary>
        public const string OBJECTMAP_VAR = "NONE,VAR";
        public const string OBJECTMAP_TIMER = "NONE,TIMER";

        /// <summary>
        /// Registry filled only by the constructor and never cleared, so it lives for the whole
        /// process. C# runs static field initializers in textual order. This field must therefore
        /// stay above every descriptor field. If it were moved below them, the first constructor
        /// call would find the list still null, and type initialization would fail with a
        /// TypeInitializationException.
        /// </summary>
        private static List<ClassObjectProperty> instances = new List<ClassObjectProperty>();

        /// <summary>
        /// Carries a null DisplayName, so code that shows labels has to handle null here. The same
        /// holds for BB_HALT, the Adm1266Action and Adm1266Rule entries, Adm1266Step_Id and
        /// BlackBoxPadStatus_PadId.
        /// </summary>
        public static readonly ClassObjectProperty EMPTY = new ClassObjectProperty(String.Empty, null, int.MinValue);
        /// <summary>
        /// Get returns this sentinel when nothing matches. Its own Name is a single space, so Get("
        /// ") returns this same object, and that result looks the same to callers as a miss.
        /// </summary>
        public static readonly ClassObjectProperty NOT_FOUND = new ClassObjectProperty(" ", "Not Found", int.MinValue);
        public static readonly ClassObjectProperty DEVICE_PACKAGE = new ClassObjectProperty("PACKAGE", "Package", int.MinValue);
        public static readonly ClassObjectProperty DEVICE_MODEL = new ClassObjectProperty("MODEL", "Model", int.MinValue);
        public static readonly ClassObjectProperty DEVICE_I2C_ADDRESS = new ClassObjectProperty("I2C_ADDRESS", "I2C Address (Hex)", int.MinValue);
        public static readonly ClassObjectProperty DEVICE_USER_DATA = new ClassObjectProperty("USER_DATA", "User Data", int.MinValue);
        public static readonly ClassObjectProperty PAD_COLOR = new ClassObjectProperty("COLOR", "Color", int.MinValue);
        public static readonly ClassObjectProperty PAD_HWNAME = new ClassObjectProperty("HWNAME", "Hardware Name", int.MinValue);
        public static readonly ClassObjectProperty PAD_SWNAME = new ClassObjectProperty("SWNAME", "Name", int.MinValue);
        public static readonly ClassObjectProperty PAD_USERNAME = new ClassObjectProperty("USERNAME", "User Name", int.MinValue);
        /// <summary>
        /// First descriptor given an explicit rank. Fields passing int.MinValue carry no rank.
        /// int.MinValue is the smallest int, so in an ascending comparison on Order they come
        /// before every ranked descriptor.
        /// </summary>
        public static readonly ClassObjectProperty PAD_OBJECT_MAPS = new ClassObjectProperty("OBJECT_MAPS", "Mode", 51);
        public static readonly ClassObjectProperty PAD_GPIO_DIR = new ClassObjectProperty("GPIO_DIRECTION", "Direction", 52);
        public static readonly ClassObjectProperty PAD_GPIO_OUT_MODE = new ClassObjectProperty("GPIO_OUT_MODE", "Output Mode", 53);
        public static readonly ClassObjectProperty PAD_GPIO_OUTPUT_VALUE = new ClassObjectProperty("GPIO_LEVEL", "Output Level", int.MinValue);
        public static readonly ClassObjectProperty PAD_NAMEWITHDEVNAMEADDR = new ClassObjectProperty("NAMEWITHDEVNAMEADDR", "Pad", int.MinValue);
        public static readonly ClassObjectProperty PAD_DEVNAMEADDR = new ClassObjectProperty("DEVNAMEADDR", "Device", int.MinValue);
        public static readonly ClassObjectProperty PAD_DAC_OUTPUT_ENABLE = new ClassObjectProperty("OUTPUT_ENABLE", "Enabled", int.MinValue);
        public static readonly ClassObjectProperty PAD_DAC_V_RANGE = new ClassObjectProperty("V_RANGE", "DAC Range", int.MinValue);
        public static readonly ClassObjectProperty PAD_DAC_OUTPUT_V = new ClassObjectProperty("OUTPUT_V", "Margined Voltage", int.MinValue);
        /// <summary>
        /// The 500 to 504 ranks are spread across fields in different places. PAD_DAC_CODE is 500,
        /// PAD_DAC_CLOSEDLOOP_MODE is 501, SUPPLYRAIL_FEEDBACK_TOP_R is 502,
        /// SUPPLYRAIL_FEEDBACK_BOTTOM_R is 503 and this field is 504. Renumbering one of them needs
        /// a check of the others.
        /// </summary>
        public static readonly ClassObjectProperty PAD_DAC_SERIES_R = new ClassObjectProperty("SERIES_R", "Feedback R3", 504);
        public static readonly ClassObjectProperty PAD_DAC_CODE = new ClassObjectProperty("MARGIN_MODE", "Margin Mode", 500);
        public static readonly ClassObjectProperty PAD_DI_PULL_DOWN = new ClassObjectProperty("PULL_DOWN", "Pull-down", int.MinValue);
        public static readonly ClassObjectProperty PAD_DI_INVERT = new ClassObjectProperty("INVERT", "Invert", int.MinValue);
        public static readonly ClassObjectProperty PAD_DI_GLITCH_FILTER = new ClassObjectProperty("GLITCH_FILTER", "Glitch Filter", int.MinValue);
        public static readonly ClassObjectProperty PAD_DI_INT_EDGE = new ClassObjectProperty("INT_EDGE", "Interrupt Edge", int.MinValue);
        public static readonly ClassObjectProperty PAD_DI_DETECT = new ClassObjectProperty("DETECT", "Level or Edge Detect", int.MinValue);
        public static readonly ClassObjectProperty PAD_DI_PULSE_OUTPUT = new ClassObjectProperty("PULSE_OUTPUT", "Pulse Output Length", int.MinValue);
        public static readonly ClassObjectProperty PAD_PDIO_DIR = new ClassObjectProperty("PDIO_DIRECTION", "Direction", int.MinValue);
        public static readonly ClassObjectProperty PAD_PDO_CONTROL_SOURCE = new ClassObjectProperty("CONTROL_SOURCE", "Output Data", int.MinValue);
        public static readonly ClassObjectProperty PAD_PDO_PULL_UP = new ClassObjectProperty("PULL_UP", "Pull-up", int.MinValue);
        /// <summary>
        /// Shares the key "PULL_DOWN" with PAD_DI_PULL_DOWN, which is declared earlier.
        /// Get("PULL_DOWN") therefore returns PAD_DI_PULL_DOWN, and this field can only be reached
        /// directly.
        /// </summary>
        public static readonly ClassObjectProperty PAD_PDO_PULL_DOWN = new ClassObjectProperty("PULL_DOWN", "Pull-down", int.MinValue);
        public static readonly ClassObjectProperty PAD_PDO_PULL_UP_SUPPLY = new ClassObjectProperty("PULL_UP_SUPPLY", "Pull-up Supply", int.MinValue);
        public static readonly ClassObjectProperty PAD_PIDO_OUTPUT_VALUE = new ClassObjectProperty("PDIO_LEVEL", "Output Level", int.MinValue);
        public static readonly ClassObjectProperty PAD_READ_BACK_ENABLE = new ClassObjectProperty("READ_BACK_ENABLE", "Enable", int.MinValue);
        /// <summary>
        /// The ranks 99 to 108 interleave pad and supply-rail fields. The EXT entries here take 99,
        /// 100 and 101. SUPPLYRAIL_VX_DIFF_EN takes 102, the SENSED_VOUT_GAIN pair takes 103 and
        /// 104, and the next three fields take 106, 107 and 108. No field uses 105.
        /// </summary>
        public static readonly ClassObjectProperty PAD_EXT_RES_DIV = new ClassObjectProperty("EXT_RES_DIV", "Ext. Connection", 99);
        public static readonly ClassObjectProperty PAD_EXT_RTOP = new ClassObjectProperty("EXT_RTOP", "Ext. Divider Top", 100);
        public static readonly ClassObjectProperty PAD_EXT_RBOT = new ClassObjectProperty("EXT_RBOT", "Ext. Divider Bottom", 101);
        public static readonly ClassObjectProperty PAD_SUPPLY_RANGE = new ClassObjectProperty("SUPPLY_RANGE", "Ext. Range (Supply)", 106);
        public static readonly ClassObjectProperty PAD_RANGE = new ClassObjectProperty("RANGE", "Range", 107);
        public static readonly ClassObjectProperty PAD_VOUT_TRIM = new ClassObjectProperty("VOUT_TRIM", "Vout Trim", 108);

        public static readonly ClassObjectProperty PAD_FAULT_TYPE = new ClassObjectProperty("FAULT_TYPE", "Fault Type", int.MinValue);
        public static readonly ClassObjectProperty PAD_WARNING_TYPE = new ClassObjectProperty("WARNING_TYPE", "Warning Type", int.MinValue);
        /// <summary>
        /// Rank 204 follows the supply-rail OV block ranked 200 to 203 further down. Likewise
        /// PAD_UV_FAULT_GF's 304 follows the UV block ranked 300 to 303.
        /// </summary>
        public static readonly ClassObjectProperty PAD_OV_FAULT_GF = new ClassObjectProperty("OV_FAULT_GF", "OV Glitch Filter", 204);
        public static readonly ClassObjectProperty PAD_OV_FAULT_V = new ClassObjectProperty("OV_FAULT_V", "OV Fault Level", int.MinValue);
        public static readonly ClassObjectProperty PAD_OV_FAULT_HYST = new ClassObjectProperty("OV_FAULT_HYST", "OV Fault Hysteresis", int.MinValue);
        public static readonly ClassObjectProperty PAD_OV_WARNING_V = new ClassObjectProperty("OV_WARNING_V", "OV Warning", int.MinValue);
        public static readonly ClassObjectProperty PAD_UV_FAULT_GF = new ClassObjectProperty("UV_FAULT_GF", "UV Glitch Filter", 304);
        public static readonly ClassObjectProperty PAD_UV_FAULT_V = new ClassObjectProperty("UV_FAULT_V", "UV Fault Level", int.MinValue);
        public static readonly ClassObjectProperty PAD_UV_FAULT_HYST = new ClassObjectProperty("UV_FAULT_HYST", "UV Fault Hysteresis", int.MinValue);
        public static readonly ClassObjectProperty PAD_UV_WARNING_V = new ClassObjectProperty("UV_WARNING_V", "UV Warning", int.MinValue);
        public static readonly ClassObjectProperty PAD_OV_WARNING_HYST = new ClassObjectProperty("OV_WARNING_HYST", "OV Warning Hysteresis", int.MinValue);
        public static readonly ClassObjectProperty PAD_UV_WARNING_HYST = new ClassObjectProperty("UV_WARNING_HYST", "UV Warning Hysteresis", int.MinValue);
        public static readonly ClassObjectProperty PAD_UVOV_FAULT_STATUS = new ClassObjectProperty("UVOV_FAULT_STATUS", "UVOV Fault Status", int.MinValue);
        public static readonly ClassObjectProperty PAD_UVOV_FAULT_GF = new ClassObjectProperty("UVOV_FAULT_GF", "Fault Glitch Filter", int.MinValue);
        public static readonly ClassObjectProperty PAD_UVOV_WARNING_GF = new ClassObjectProperty("UVOV_WARNING_GF", "Warning Glitch Filter", int.MinValue);
        public static readonly ClassObjectProperty PAD_OV_FAULT_STATUS = new ClassObjectProperty("OV_FAULT_STATUS", "OV Fault Status", int.MinValue);
        public static readonly ClassObjectProperty PAD_UV_FAULT_STATUS = new ClassObjectProperty("UV_FAULT_STATUS", "UV Fault Status", int.MinValue);
        public static readonly ClassObjectProperty PAD_OV_WARNING_STATUS = new ClassObjectProperty("OV_WARNING_STATUS", "OV Warning Status", int.MinValue);
        public static readonly ClassObjectProperty PAD_UV_WARNING_STATUS = new ClassObjectProperty("UV_WARNING_STATUS", "UV Warning Status", int.MinValue);
        public static readonly ClassObjectProperty PAD_VX_GPI_STATE = new ClassObjectProperty("STATE", "GPI Status", int.MinValue);
        /// <summary>
        /// SUPPLYRAIL_NAME and SUPPLYRAIL_SIGNAL_NAME share both the key "NAME" and rank 0, and
        /// VS_NAME uses "NAME" too. Get("NAME") returns this field, because it is the first of the
        /// three in the list. A comparison on Order alone cannot tell the two rail entries apart.
        /// </summary>
        public static readonly ClassObjectProperty SUPPLYRAIL_NAME = new ClassObjectProperty("NAME", "Supply Name", 0);
        public static readonly ClassObjectProperty SUPPLYRAIL_SIGNAL_NAME = new ClassObjectProperty("NAME", "Signal Name", 0);
        /// <summary>
        /// Ranks 1 to 7 continue the supply-rail run begun by the two rank-0 name fields. The rail
        /// fields after MARGIN_MIN are unranked or use the 100s and 500s.
        /// </summary>
        public static readonly ClassObjectProperty SUPPLYRAIL_NOMINAL_V = new ClassObjectProperty("NOMINAL_V", "Nominal Voltage", 1);
        public static readonly ClassObjectProperty SUPPLYRAIL_MARGIN_SUPPLY_V = new ClassObjectProperty("MARGIN_SUPPLY_V", "Margined Voltage", 2);
        public static readonly ClassObjectProperty SUPPLYRAIL_FEEDBACK_V = new ClassObjectProperty("FEEDBACK_V", "Feedback Voltage", 3);
        public static readonly ClassObjectProperty SUPPLYRAIL_VIN = new ClassObjectProperty("VIN", "Vin", 4);
        public static readonly ClassObjectProperty SUPPLYRAIL_GROUP = new ClassObjectProperty("GROUP", "Supply Group", 5);
        public static readonly ClassObjectProperty SUPPLYRAIL_MARGIN_MAX = new ClassObjectProperty("MARGIN_MAX", "Max Margin Voltage", 6);
        public static readonly ClassObjectProperty SUPPLYRAIL_MARGIN_MIN = new ClassObjectProperty("MARGIN_MIN", "Min Margin Voltage", 7);
        /// <summary>
        /// These three rail fields take int.MinValue, even though they sit between ranked rail
        /// fields. Being in the same group does not give them a rank.
        /// </summary>
        public static readonly ClassObjectProperty SUPPLYRAIL_MONITOR_PAD = new ClassObjectProperty("MONITOR_PAD", "Supply Monitor", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_MARGIN_DAC_PAD = new ClassObjectProperty("MARGIN_DAC_PAD", "Margin DAC", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_ENABLE_PAD = new ClassObjectProperty("ENABLE_PAD", "Supply Control", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_FEEDBACK_TOP_R = new ClassObjectProperty("FEEDBACK_TOP_R", "Feedback R1", 502);
        public static readonly ClassObjectProperty SUPPLYRAIL_FEEDBACK_BOTTOM_R = new ClassObjectProperty("FEEDBACK_BOTTOM_R", "Feedback R2", 503);
        public static readonly ClassObjectProperty SUPPLYRAIL_DISPLAY_ORDER = new ClassObjectProperty("DISPLAY_ORDER", "Supply Order", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_Polarity = new ClassObjectProperty("Polarity", "Polarity", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_SignalDirection = new ClassObjectProperty("SignalDirection", "Signal Direction", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_RetryCount = new ClassObjectProperty("RetryCount", "Power Up Retry Count", int.MinValue);

        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_MODE_EXPONENT = new ClassObjectProperty("VOUT_MODE_EXPONENT", "Vout Exponent", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_MODE_FORMAT = new ClassObjectProperty("VOUT_MODE_FORMAT", "Vout Format", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_MANTISSA = new ClassObjectProperty("VOUT_MANTISSA", "Vout", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_GAIN_MANTISSA = new ClassObjectProperty("VOUT_GAIN_MANTISSA", "Loop Gain", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_GAIN_EXPONENT = new ClassObjectProperty("VOUT_GAIN_EXPONENT", "Loop Gain Exponent", int.MinValue);
        /// <summary>
        /// The key string is spelled differently from the field name. Lookups must use the key
        /// exactly as written here, and a Get call with any other spelling returns NOT_FOUND.
        /// </summary>
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_MARGIN_MANTISSA = new ClassObjectProperty("VOUT_MAEGIN_LOOP_MANTISSA", "Margin Loop Gain", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_MARGIN_EXPONENT = new ClassObjectProperty("VOUT_MARGIN_LOOP_EXPONENT", "Margin Loop Gain Exponent", int.MinValue);
        /// <summary>
        /// Ranked 103 and 104, inside the 99 to 108 run that also holds pad fields, unlike the
        /// unranked VOUT gain fields above.
        /// </summary>
        public static readonly ClassObjectProperty SUPPLYRAIL_SENSED_VOUT_GAIN_MANTISSA = new ClassObjectProperty("SENSED_VOUT_GAIN_MANTISSA", "Monitor Vout Gain", 103);
        public static readonly ClassObjectProperty SUPPLYRAIL_SENSED_VOUT_GAIN_EXPONENT = new ClassObjectProperty("SENSED_VOUT_GAIN_EXPONENT", "Monitor Vout Gain Exponent", 104);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_OV_FAULT_STATUS = new ClassObjectProperty("VOUT_OV_FAULT_STATUS", "OV Fault Status", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_UV_FAULT_STATUS = new ClassObjectProperty("VOUT_UV_FAULT_STATUS", "UV Fault Status", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_OV_WARNING_LIMIT = new ClassObjectProperty("VOUT_OV_WARNING_LIMIT", "OV Warning Level", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_UV_WARNING_LIMIT = new ClassObjectProperty("VOUT_UV_WARNING_LIMIT", "UV Warning Level", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_OV_WARN_STATUS = new ClassObjectProperty("VOUT_OV_WARN_STATUS", "OV Warning Status", int.MinValue);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_UV_WARN_STATUS = new ClassObjectProperty("VOUT_UV_WARN_STATUS", "UV Warning Status", int.MinValue);

        /// <summary>
        /// The OV block takes consecutive ranks 200 to 203. PAD_OV_FAULT_GF continues it at 204
        /// from much earlier in the class, so field position and rank do not match.
        /// </summary>
        public static readonly ClassObjectProperty SUPPLYRAIL_VX_OV_ENABLE = new ClassObjectProperty("VX_OV_ENABLE", "OV Fault Monitoring", 200);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_OV_FAULT_LIMIT = new ClassObjectProperty("VOUT_OV_FAULT_LIMIT", "OV Fault Level", 201);
        public static readonly ClassObjectProperty SUPPLYRAIL_VX_OV_ACTIVE_LEVEL = new ClassObjectProperty("VX_OV_ACTIVE_LEVEL", "OV Fault Active", 202);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_OV_HYST_LIMIT = new ClassObjectProperty("VOUT_OVHYST_LIMIT", "OV Hysteresis", 203);

        /// <summary>
        /// The UV block mirrors the OV block one hundred higher, with ranks 300 to 303 here and 304
        /// on PAD_UV_FAULT_GF.
        /// </summary>
        public static readonly ClassObjectProperty SUPPLYRAIL_VX_UV_ENABLE = new ClassObjectProperty("VX_UV_ENABLE", "UV Fault Monitoring", 300);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_UV_FAULT_LIMIT = new ClassObjectProperty("VOUT_UV_FAULT_LIMIT", "UV Fault Level", 301);
        public static readonly ClassObjectProperty SUPPLYRAIL_VX_UV_ACTIVE_LEVEL = new ClassObjectProperty("VX_UV_ACTIVE_LEVEL", "UV Fault Active", 302);
        public static readonly ClassObjectProperty SUPPLYRAIL_VOUT_UV_HYST_LIMIT = new ClassObjectProperty("VOUT_UVHYST_LIMIT", "UV Hysteresis", 303);
        /// <summary>
        /// Rank 102 puts this rail field between the pad EXT_RBOT entry at 101 and the SENSED gain
        /// fields at 103.
        /// </summary>
        public static readonly ClassObjectProperty SUPPLYRAIL_VX_DIFF_EN = new ClassObjectProperty("VX_DIFF_EN", "Monitor Type", 102);

        public static readonly ClassObjectProperty PAD_DAC_PRECHARGE_MODE = new ClassObjectProperty("DAC_PRECHARGE_MODE", "Enable Precharge Mode", int.MinValue);
        /// <summary>
        /// Rank 501 sits next to PAD_DAC_CODE at 500, while the neighbouring DAC fields on either
        /// side stay unranked.
        /// </summary>
        public static readonly ClassObjectProperty PAD_DAC_CLOSEDLOOP_MODE = new ClassObjectProperty("DAC_CLOSEDLOOP_MODE", "Closed Loop Mode", 501);
        public static readonly ClassObjectProperty PAD_DAC_MAPPING = new ClassObjectProperty("DAC_MAPPING", "Map to Input", int.MinValue);
        public static readonly ClassObjectProperty PAD_CLOSED_LOOP_ENABLE = new ClassObjectProperty("CLOSED_LOOP_ENABLE", "Closed Loop Margin", int.MinValue);
        /// <summary>
        /// Rank 600 is the highest explicit rank in the class, so in an ascending comparison on
        /// Order this descriptor comes after every other one.
        /// </summary>
        public static readonly ClassObjectProperty PAD_MARGIN_VOLTAGE = new ClassObjectProperty("MARGIN_VOLTAGE", "Margin Voltage", 600);
        public static readonly ClassObjectProperty PAD_MARGIN_HIGH = new ClassObjectProperty("VOUT_MARGIN_HIGH", "Margin High", int.MinValue);
        public static readonly ClassObjectProperty PAD_MARGIN_LOW = new ClassObjectProperty("VOUT_MARGIN_LOW", "Margin Low", int.MinValue);
        public static readonly ClassObjectProperty PAD_VOUT_COMMAND = new ClassObjectProperty("VOUT_COMMAND", "Normal Voltage", int.MinValue);

        public static readonly ClassObjectProperty ADC_CONTINUOUS_ENABLE = new ClassObjectProperty("CONTINUOUS_ENABLE", "Enable Continous ADC", int.MinValue);
        public static readonly ClassObjectProperty ADC_SINGLE_SHOT = new ClassObjectProperty("SINGLE_SHOT", "Run Sampling", int.MinValue);
        public static readonly ClassObjectProperty ADC_AVERAGING = new ClassObjectProperty("AVERAGING", "Enable Averaging", int.MinValue);
         /// <summary>
         /// The ADC fields are all unranked. Several of their labels repeat labels of pad fields,
         /// such as "Enabled" and "UV Warning Level", so a label does not identify a descriptor.
         /// </summary>
         public static readonly ClassObjectProperty ADC_CH_ENABLED = new ClassObjectProperty("CH_ENABLED", "Enabled", int.MinValue);
        public static readonly ClassObjectProperty ADC_CODE = new ClassObjectProperty("V_MEASUREMENT", "V_MEASUREMENT", int.MinValue);
        public static readonly ClassObjectProperty ADC_WARNING_TYPE = new ClassObjectProperty("WARNING_LIMIT_TYPE", "ADC Warning Type", int.MinValue);
        public static readonly ClassObjectProperty ADC_WARNING_STATUS = new ClassObjectProperty("WARNING_LIMIT_STATUS", "ADC Warning Status", int.MinValue);
        public static readonly ClassObjectProperty ADC_UV_WARNING_V = new ClassObjectProperty("UV_WARNING_LIMIT_V", "UV Warning Level", int.MinValue);
        public static readonly ClassObjectProperty ADC_OV_WARNING_V = new ClassObjectProperty("OV_WARNING_LIMIT_V", "OV Warning Level", int.MinValue);

        /// <summary>
        /// Null DisplayName. Code that builds labels from descriptors has to skip or handle this
        /// field.
        /// </summary>
        public static readonly ClassObjectProperty BB_HALT = new ClassObjectProperty("HALT", null, int.MinValue);
        public static readonly ClassObjectProperty BB_GPI_STATE = new ClassObjectProperty("GPI_STATE", "GPI STATE", int.MinValue);

        /// <summary>
        /// Uses the key "NAME", which two earlier rail fields also use, so Get("NAME") never
        /// returns this field.
        /// </summary>
        public static readonly ClassObjectProperty VS_NAME = new ClassObjectProperty("NAME", "State Name", int.MinValue);
        public static readonly ClassObjectProperty VS_BREAKPOINT = new ClassObjectProperty("BREAKPOINT", "BP", int.MinValue);

        /// <summary>
        /// "EXIT_VS_NAME" is shared by this field and by VS_TO_EXIT_VS_NAME and
        /// VS_MON_EXIT_VS_NAME. Get("EXIT_VS_NAME") returns this field, the earliest of the three,
        /// so the other two can only be reached directly.
        /// </summary>
        public static readonly ClassObjectProperty VS_SEQ_EXIT_VS_NAME = new ClassObjectProperty("EXIT_VS_NAME", "Sequence Exit", int.MinValue);
        public static readonly ClassObjectProperty VS_SEQ_ENABLE = new ClassObjectProperty("SEQ_ENABLE", "Enable", int.MinValue);
        public static readonly ClassObjectProperty VS_SEQ_COND = new ClassObjectProperty("SEQ_COND", "Sequence Condition", int.MinValue);
        public static readonly ClassObjectProperty VS_SEQ_VALUE = new ClassObjectProperty("SEQ_VALUE", "Sequence Value", int.MinValue);

        public static readonly ClassObjectProperty VS_BBWRITE_ENABLE = new ClassObjectProperty("BBWRITE_ENABLE", "BB", int.MinValue);
        public static readonly ClassObjectProperty VS_ADCRR_ENABLE = new ClassObjectProperty("ADCRR_ENABLE", "ADC", int.MinValue);

        /// <summary>
        /// VS_TO_ENABLE, VS_MON_ENABLE and VS_SEQ_ENABLE all carry the label "Enable" with
        /// different keys. Only the key or the field reference tells them apart.
        /// </summary>
        public static readonly ClassObjectProperty VS_TO_ENABLE = new ClassObjectProperty("TIMEOUT_ENABLE", "Enable", int.MinValue);
        public static readonly ClassObjectProperty VS_MON_ENABLE = new ClassObjectProperty("MONITOR_ENABLE", "Enable", int.MinValue);

        public static readonly ClassObjectProperty VS_TO_EXIT_VS_NAME = new ClassObjectProperty("EXIT_VS_NAME", "TimeOut Exit", int.MinValue);
        public static readonly ClassObjectProperty VS_MON_EXIT_VS_NAME = new ClassObjectProperty("EXIT_VS_NAME", "Monitor Exit", int.MinValue);
        public static readonly ClassObjectProperty VS_ADC_WARNING = new ClassObjectProperty("ADC_WARNING", "ADC Warning", int.MinValue);
        public static readonly ClassObjectProperty VS_GBL_CONDITION = new ClassObjectProperty("GBL_CONDITION", "Global Condition", int.MinValue);

        public static readonly ClassObjectProperty VS_SEQ_DELAY = new ClassObjectProperty("SEQ_DELAY", "Sequence Delay", int.MinValue);
        public static readonly ClassObjectProperty VS_TO_DELAY = new ClassObjectProperty("TO_DELAY", "TimeOut Delay", int.MinValue);

        public static readonly ClassObjectProperty MON_PAD_USERNAME = new ClassObjectProperty("MON_PAD_USERNAME", "Name", int.MinValue);
        public static readonly ClassObjectProperty MON_PAD_VALUE = new ClassObjectProperty("MON_PAD_VALUE", "Condition", int.MinValue);
        /// <summary>
        /// Its DisplayName is a string with no characters rather than null. Code that tests labels
        /// only for null still shows it as an empty label.
        /// </summary>
        public static readonly ClassObjectProperty MON_PAD_FLAG = new ClassObjectProperty("MON_PAD_FLAG", "", int.MinValue);
        public static readonly ClassObjectProperty PDO_PAD_USERNAME = new ClassObjectProperty("PDO_PAD_USERNAME", "Name", int.MinValue);
        public static readonly ClassObjectProperty PDO_PAD_VALUE = new ClassObjectProperty("PDO_PAD_VALUE", "Set", int.MinValue);

        /// <summary>
        /// The key "Name" differs from "NAME" only in case. Get compares ordinally, so the two do
        /// not match each other. Adm1266Step_Name reuses "Name", and Get("Name") returns this field
        /// because it comes first.
        /// </summary>
        public static readonly ClassObjectProperty Adm1266Seq_Name = new ClassObjectProperty("Name", "Sequence Name", int.MinValue);

        /// <summary>
        /// Null label, unlike the other step descriptors. Code reading DisplayName here must handle
        /// null.
        /// </summary>
        public static readonly ClassObjectProperty Adm1266Step_Id = new ClassObjectProperty("Id", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Step_Name = new ClassObjectProperty("Name", "State Name", int.MinValue);
        public static readonly ClassObjectProperty Adm1266Step_BP = new ClassObjectProperty("BreakPoint", "Break Point", int.MinValue);
        public static readonly ClassObjectProperty Adm1266Step_BB = new ClassObjectProperty("Blackbox", "Black Box", int.MinValue);

        /// <summary>
        /// Action and rule descriptors all have null labels. RailName, VarOperand and PadUserName
        /// appear in both groups, and Get returns the Action field for each because the Action
        /// fields are declared first.
        /// </summary>
        public static readonly ClassObjectProperty Adm1266Action_Output = new ClassObjectProperty("Output", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Action_PadUserName = new ClassObjectProperty("PadUserName", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Action_RailName = new ClassObjectProperty("RailName", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Action_SeqStepId = new ClassObjectProperty("SeqStepId", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Action_TimerValue = new ClassObjectProperty("TimerValue", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Action_VarOperand = new ClassObjectProperty("VarOperand", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Action_VarOperator = new ClassObjectProperty("VarOperator", null, int.MinValue);

        /// <summary>
        /// Rule descriptors are reachable through Get only where their key is unique, that is
        /// SfdStatus, TimeoutValue, VarOperation and DigitalStatus. For the shared keys Get returns
        /// the earlier Action fields.
        /// </summary>
        public static readonly ClassObjectProperty Adm1266Rule_SfdStatus = new ClassObjectProperty("SfdStatus", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Rule_RailName = new ClassObjectProperty("RailName", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Rule_TimeoutValue = new ClassObjectProperty("TimeoutValue", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Rule_VarOperand = new ClassObjectProperty("VarOperand", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Rule_VarOperation = new ClassObjectProperty("VarOperation", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Rule_PadUserName = new ClassObjectProperty("PadUserName", null, int.MinValue);
        public static readonly ClassObjectProperty Adm1266Rule_DigitalStatus = new ClassObjectProperty("DigitalStatus", null, int.MinValue);

        /// <summary>
        /// Black-box record descriptors are all unranked. Their keys are mixed case, so a lookup
        /// must match that case exactly.
        /// </summary>
        public static readonly ClassObjectProperty BlackBox_RecordId = new ClassObjectProperty("RecordId", "Record", int.MinValue);
        public static readonly ClassObjectProperty BlackBox_RecordStatus = new ClassObjectProperty("RecordStatus", "Status", int.MinValue);
        public static readonly ClassObjectProperty BlackBox_TimeStamp = new ClassObjectProperty("TimeStamp", "Time Stamp", int.MinValue);
        public static readonly ClassObjectProperty BlackBox_PowerUpCount = new ClassObjectProperty("PowerUpCounter", "PowerUp Counter", int.MinValue);

        /// <summary>
        /// PadId has a null label, while PadRow uses "Pad", the same label PAD_NAMEWITHDEVNAMEADDR
        /// uses.
        /// </summary>
        public static readonly ClassObjectProperty BlackBoxPadStatus_AdcValue = new ClassObjectProperty("AdcValue", "Voltage", int.MinValue);
        public static readonly ClassObjectProperty BlackBoxPadStatus_PadId = new ClassObjectProperty("PadId", null, int.MinValue);
        public static readonly ClassObjectProperty BlackBoxPadStatus_PadRow = new ClassObjectProperty("PadRow", "Pad", int.MinValue);
        public static readonly ClassObjectProperty BlackBoxPadStatus_FaultStatus = new ClassObjectProperty("FaultStatus", "Fault", int.MinValue);
        public static readonly ClassObjectProperty BlackBoxPadStatus_InputStatus = new ClassObjectProperty("DigitalInStatus", "Input", int.MinValue);
        public static readonly ClassObjectProperty BlackBoxPadStatus_OutputStatus = new ClassObjectProperty("DigitalOutStatus", "Output", int.MinValue);
        public static readonly ClassObjectProperty BlackBoxPadStatus_WarningStatus = new ClassObjectProperty("WarningStatus", "Warning", int.MinValue);
        public static readonly ClassObjectProperty BlackBoxPadStatus_LimitWarningStatus = new ClassObjectProperty("LimitWarningStatus", "ADC Warning", int.MinValue);

        /// <summary>
        /// Stores the three values and registers the new object in the shared list. Every call in
        /// this class passes order explicitly. The default only matters for a call that leaves it
        /// out, and that call would get the same int.MinValue the unranked fields pass.
        /// </summary>
        private ClassObjectProperty(string name, string displayName, int order = int.MinValue)
        {
            Name = name;
            DisplayName = displayName;
            Order = order;
            // Registration happens as a side effect of construction, so list order equals field
            // declaration order. That order is what decides which descriptor wins when keys are
            // duplicated.
            instances.Add(this);
        }

        /// <summary>
        /// Maps a key string back to its descriptor and never returns null.
        /// </summary>
        public static ClassObjectProperty Get(string name)
        {
            // Linear scan in declaration order that stops at the first match.
            // string.Equals(string) compares ordinally and is case-sensitive, so "name" does not
            // match "NAME". Every descriptor's Name is non-null, so the call on p.Name cannot
            // throw. A null argument matches nothing and leads to NOT_FOUND.
            var result = instances.FirstOrDefault(p => p.Name.Equals(name));
            // FirstOrDefault yields null only when no descriptor matched, because the list never
            // contains a null entry.
            if (result != null)
            {
                return result;
            }
            else
            {
                // Returns the sentinel instead of null, so callers can use the result without a
                // null check. They detect a miss by comparing the result against NOT_FOUND by
                // reference.
                return NOT_FOUND;
            }
        }

        /// <summary>
        /// Assigned only in the constructor, so a descriptor's key cannot change after the class is
        /// initialized.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// May be null for some descriptors and empty for one. It is fixed after construction, like
        /// Name.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Unlike Name and DisplayName, this has a public setter. Each descriptor is a shared
        /// singleton, so a new value is seen by every user of that field for the rest of the
        /// process. Fields created with int.MinValue keep that value until something sets them.
        /// </summary>
        public int Order
        {
            get;
            set;
        }
    }
}
