/*
 * Named numeric codes for the ADM1266 sequencer model and the designer around it. They cover logic
 * element kinds, stored object keys, PMBus command bytes, rule kinds and their UI counterparts,
 * plus application choices for messages, logging, hex generation and pad display states. Most
 * enums set only a first value and let later members count up from it, so inserting or reordering
 * a member shifts every later value. Several enums reuse names with different numbers, so values
 * must be translated by name rather than cast from one enum to another.
 */
using System;

namespace Super_Sequencer_Designer
{
    public enum Adm1266LogicType
    {
        /// <summary>
        /// Values 3 and 5 have no name here; OrGate is 2, and the members after RailInput count up
        /// to VarOutput = 11.
        /// </summary>
        AndGate = 1,
        OrGate,
        PdioGpioOutput = 4,
        RailInput = 6,
        PdioGpioInput,
        SignalInput,
        SignalOutput,
        VarInput,
        VarOutput,
    }

    public enum Adm1266ObjectKey
    {
        HexDataVersion = 1,
        SystemGuid,
        Pad,
        Rail,
        Step,
        Signal,
    }

    public enum Adm1266PdioDirection
    {
        Disable = 0,
        Output = 1,
        Input = 2,
        Inout = 3,
    }

    /// <summary>
    /// Codes up to 0x9E match the standard PMBus command numbers, and 0xD0 and above lie in the
    /// PMBus manufacturer-specific range. Members are not listed in numeric order: PdioLevel and
    /// GpioLevel (0xF0 and 0xF1) come after 0xFB.
    /// </summary>
    public enum Adm1266PmbusCmdCode
    {
        Page = 0x00,
        Operation = 0x01,
        OnOffCfg = 0x02,
        ClearFaults = 0x03,
        StoreUserAll = 0x15,
        RestoreUserAll = 0x16,

        Capability = 0x19,

        VoutMode = 0x20,
        VoutCmd = 0x21,

        VoutTrim = 0x22,
        VoutMaginHigh = 0x25,
        VoutMaginLow = 0x26,

        VoutScaleLoop = 0x29,
        VoutScaleMonitor = 0x2A,

        VoutOvFaultLimit = 0x40,
        VoutOvWarnLimit = 0x42,
        VoutUvWarnLimit = 0x43,
        VoutUvFaultLimit = 0x44,

        StatusByte = 0x78,
        StatusWord = 0x79,
        StatusVout = 0x7A,

        StatusCml = 0x7E,
        StatusMfr = 0x80,

        VoutValue = 0x8B,

        MfrID = 0x99,
        MfrModel = 0x9A,
        MfrRev = 0x9B,
        MfrLocation = 0x9C,
        MfrDate = 0x9D,
        MfrSerial = 0x9E,

        DeviceId = 0xAD,
        DeviceRev = 0xAE,

        VoutOvHystLimit = 0xD0,
        VoutUvHystLimit = 0xD1,
        VoutCfg = 0xD2,
        BlackboxCfg = 0xD3,
        PdioCfg = 0xD4,
        DacCfg = 0xD5,
        SeqCfg = 0xD6,
        SysCfg = 0xD7,
        GoCmd = 0xD8,
        ReadStep = 0xD9,
        VoutMarginLoop = 0xDA,
        VoutMarginRampStep = 0xDB,

        SetBreakPoints = 0xDC,
        IcbCfg = 0xDD,
        ReadBlackbox = 0xDE,
        UpdateTimeStamp = 0xDF,

        LogicCfg = 0xE0,
        GpioCfg = 0xE1,
        FanCfg = 0xE2,
        UserData = 0xE3,
        PowerUpCounter = 0xE4,
        VoutResistors = 0xE5,
        BlackboxInfo = 0xE6,
        StatusAllVout = 0xE7,
        ValueAllVout = 0xE8,
        PdioStatus = 0xE9,
        GpioStatus = 0xEA,
        DacCodeCfg = 0xEB,
        RtsCfg = 0xEC,
        Status2Mfr = 0xED,
        WdtConfiguration = 0xEE,

        RefreshCfg = 0xF4,
        RefreshFlash = 0xF5,
        HitlessTimeout = 0xF6,
        VarValue = 0xF7,

        AbCfg = 0xF8,
        ReCalcCRC = 0xF9,
        SelectProject = 0xFA,
        EraseProject = 0xFB,

        PdioLevel = 0xF0,
        GpioLevel = 0xF1,
        UpdateFirmware = 0xFC,
        FwPassword = 0xFD,

        /// <summary>
        /// The only member whose value (0xFE02) does not fit in one byte, so it cannot be sent as a
        /// single command byte.
        /// </summary>
        UpdateFirmwareExt = 0xFE02,
    }

    public enum Adm1266PwdCmdType
    {
        ChangePassword = 0x1,
        UnlockPart,
        LockPart
    }

    /// <summary>
    /// Single-source kinds run from 1 to 11, the Multiple variants take 12 to 15, and None = 0 is
    /// the default value.
    /// </summary>
    public enum Adm1266RuleType
    {
        None = 0,
        Sfd = 1,
        Icb = 2,
        Timeout = 3,
        Monitor = 4,
        Uart = 5,

        Pdio = 6,
        Logic = 7,
        Var = 8,

        Sync = 9,
        I2c = 10,
        Gpio = 11,

        MultipleSfd = 12,
        MultiplePdio = 13,
        MultipleGpio = 14,
        MultipleSync = 15,
    }

    /// <summary>
    /// Counts up from Rail = 1, so MultipleSfd is 10 here but 12 in Adm1266RuleType, and casting
    /// between the two enums does not map one kind to the other.
    /// </summary>
    public enum Adm1266RuleUIType
    {
        Rail = 1,
        Timer,
        ForTimer,
        GpioPdio,
        Var,
        Monitor,
        Logic,
        Signal,

        Sync,

        MultipleSfd,
        MultipleGpio,
        MultiplePdio,
        MultipleSync,
    }

    /// <summary>
    /// Bits combine, e.g. Ov | Uv = 0x05.
    /// </summary>
    [Flags]
    public enum Adm1266SfdRuleStatus
    {
        Ov = 0x01,
        Nv = 0x02,
        Uv = 0x04,
    }

    public enum Adm1266SyncMode
    {
        HiZ = 0,
        AsSyncIn,
        AsSyncOut
    }

    public enum Adm1266VarActionOperator
    {
        Assign = 0,
        Increase,
        Decrease
    }

    public enum Adm1266VarRuleOperation
    {
        Equal = 0,
        Greater,
        Less
    }

    public enum AppMessageResult
    {
        None = 0,
        Yes,
        No,
        Cancel,
        Retry
    }

    /// <summary>
    /// Bit 0x1 marks an instant message and is OR-ed with one kind bit, so InstantError = 0x3 and
    /// InstantRetryCancel = 0x41; 0x40 on its own has no name.
    /// </summary>
    public enum AppMessageType
    {
        /* For instant AppMessage */
        Instant             = 0x1,

        /* For mandatory AppMessage */
        Error               = 0x2,
        Warn                = 0x4,
        Info                = 0x8,

        YesNo               = 0x10,
        YesNoCancel         = 0x20,

        InstantError        = Instant | Error,
        InstantWarn         = Instant | Warn,
        InstantInfo         = Instant | Info,
        InstantYesNo        = Instant | YesNo,
        InstantYesNoCancel  = Instant | YesNoCancel,

        InstantRetryCancel  = Instant | 0x40
    }

    /// <summary>
    /// Numbering starts at 1, so the default value 0 has no name.
    /// </summary>
    public enum BlackBoxRecordStatus
    {
        NA = 1,
        Good = 0x2,
        Corrupted = 0x3,
    }

    public enum ControlViewMode
    {
        Display = 0,
        Edit
    }

    public enum DeviceType
    {
        Unknown = 0,
        ADM1260 = 1,
        ADM1266 = 2,
    }

    public enum DigitalPadDisplayStatus
    {
        NA = 1,
        LOW = 0x2,
        HIGH = 0x3,
    }

    public enum DongleChangedAction
    {
        Add = 0,
        Remove = 1
    }

    public enum GenerateHexFiles
    {
        NotGenerate = 0,
        ForAllDevices,
        ForModifiedDevices,
    }

    /// <summary>
    /// Numbered 0 to 4 in alphabetical order, so numeric comparisons do not rank severity: Trace
    /// (3) is above Error (1).
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Error,
        Fault,
        Trace,
        Warn
    }
    
    /// <summary>
    /// Every member except None is a separate bit, so statuses can be OR-combined, e.g. UvFault |
    /// UvWarning = 0x11, although the enum has no Flags attribute.
    /// </summary>
    public enum PadStatus
    {
        UvFault = 0x1,
        OvFault = 0x2,

        UvLimitWarning = 0x4,
        OvLimitWarning = 0x8,

        UvWarning = 0x10,
        OvWarning = 0x20,

        Off = 0x40,
        High = 0x80,
        Low = 0x100,
        Ok = 0x200,

        None = 0x00,
    }

    [Flags]
    public enum RuleMenuFlag
    {
        And = 0x1,
        Or = 0x2,
        Rail = 0x4,
        Timeout = 0x8,
        Var = 0x10,
        PdioGpio = 0x20,
        Signal = 0x40,
    }

    /// <summary>
    /// Output is 0, Input 1 and Inout 2, whereas Adm1266PdioDirection uses 1, 2 and 3 for the same
    /// names.
    /// </summary>
    public enum SignalDirection
    {
        Output = 0,
        Input,
        Inout,
    }
    
    /// <summary>
    /// NA is 1, while OK, UV and OV are the bits 0x2, 0x4 and 0x8.
    /// </summary>
    public enum SupplyPadDisplayStatus
    {
        NA = 1,
        OK = 0x2,
        UV = 0x4,
        OV = 0x8,
    }

}
