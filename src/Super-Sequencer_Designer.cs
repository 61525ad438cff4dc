/*
 * Defines the constant sets a sequencer designer uses for menu actions, action kinds, black-box,
 * fan, GPIO and logic-rule settings, plus one fixed-layout black-box record. Two enums carry the
 * Flags attribute, so their values combine with bitwise OR. Several others start at one, so a
 * field's zero default matches none of their members.
 */
namespace Super_Sequencer_Designer {
    using System;
    
    
    /// <summary>
    /// Apart from All, each of the sixteen members is a distinct power of two from 1 to 32768. All
    /// is their sum, 65535, so it includes every action, but a new flag at 65536 would fall outside
    /// it.
    /// </summary>
    [Flags()]
    public enum ActionMenuFlag {
        
        EnableRail = 1,
        
        DisableRail = 2,
        
        SetGpioPdio = 4,
        
        SetVar = 8,
        
        SetTimer = 16,
        
        StartTimer = 32,
        
        StopTimer = 64,
        
        EnableBlackBox = 128,
        
        SetSignal = 256,
        
        Goto = 512,
        
        IfAnd = 1024,
        
        IfOr = 2048,
        
        IfMonitor = 4096,
        
        IfAndElse = 8192,
        
        IfOrElse = 16384,
        
        IfOkFor = 32768,
        
        All = 65535,
    }
    
    public enum Adm1260BlackBoxExitCondition {
        
        NA = 1,
        
        Sequence = 2,
        
        Monitor = 4,
        
        Timeout = 8,
    }
    
    /// <summary>
    /// The values are powers of two but the enum lacks the Flags attribute, so ToString prints a
    /// combined value such as 6 as a number rather than as joined names.
    /// </summary>
    public enum Adm1260BlackBoxTriggerSources {
        
        NA = 1,
        
        SupplyFaultComparators = 2,
        
        LimitWarning = 4,
        
        SMBusJump = 8,
        
        ICBMessage = 16,
    }
    
    public enum Adm1266ActionGroupType {
        
        Enter,
        
        Loop,
        
        Exit,
        
        Common,
    }
    
    public enum Adm1266ActionType {
        
        None,
        
        SinglePdio,
        
        Icb,
        
        Var,
        
        Rule,
        
        Sync,
        
        Jump,
        
        Group,
        
        MultiPdio,
        
        AllPdio,
        
        Timer,
        
        Delay,
        
        I2c,
        
        SingleGpio,
        
        EnableBlackBox,
        
        MultiGpio,
    }
    
    /// <summary>
    /// Values are explicit and not in declaration order: If through Group (8 to 13) and
    /// MultiplePdioGpio (14) come after SetSingleSignal (21), and no member has 15, so sorting by
    /// value changes the listed order.
    /// </summary>
    public enum Adm1266ActionUIType {
        
        DisableSingleRail = 1,
        
        EnableSingleRail = 2,
        
        StartTimer = 3,
        
        SetSinglePdioGpio = 4,
        
        SetTimer = 5,
        
        SetVar = 6,
        
        StopTimer = 7,
        
        EnableMultipleRail = 16,
        
        DisableMultipleRail = 17,
        
        SetMultiplePdioGpio = 18,
        
        EnableBlackBox = 19,
        
        SetMultipleSignal = 20,
        
        SetSingleSignal = 21,
        
        If = 8,
        
        IfElse = 9,
        
        IfMonitor = 10,
        
        IfForTimer = 11,
        
        Goto = 12,
        
        Group = 13,
        
        MultiplePdioGpio = 14,
    }
    
    public enum Adm1266BlackBoxJumpType {
        
        NA = 1,
        
        SequenceAction = 2,
        
        JumpCommand = 3,
        
        IDBMessage = 4,
    }

    /// <summary>
    /// The attribute arguments fit a reading of byte offset, starting bit and bit width. Byte 2
    /// splits into widths 1+1+4+2 = 8 bits, and time_stamp's 64 bits run from byte 24 to 32. The
    /// 240 bits of resv2 are 30 bytes (15 ushorts) reaching byte 62, and crc closes the record at
    /// byte 63, giving 64 bytes in all.
    /// </summary>
    public struct Adm1266BlackBoxRecord
    {
        [BitField(0, 0, 16)]
        public ushort id;
        [BitField(2, 0, 1)]
        public byte empty;
        [BitField(2, 1, 1)]
        public byte resv1;
        [BitField(2, 2, 4)]
        public byte page;
        [BitField(2, 6, 2)]
        public byte jump_type;
        [BitField(3, 0, 8)]
        public byte action_index;
        [BitField(4, 0, 8)]
        public byte rule_index;
        [BitField(5, 0, 4)]
        public byte vh_ov_status;
        [BitField(5, 4, 4)]
        public byte vh_uv_status;
        [BitField(6, 0, 16)]
        public ushort current_step;
        [BitField(8, 0, 16)]
        public ushort last_step;
        [BitField(10, 0, 16)]
        public ushort vp_ov_status;
        [BitField(12, 0, 16)]
        public ushort vp_uv_status;
        [BitField(14, 0, 16)]
        public ushort gpio_in_status;
        [BitField(16, 0, 16)]
        public ushort gpio_out_status;
        [BitField(18, 0, 16)]
        public ushort pdio_in_status;
        [BitField(20, 0, 16)]
        public ushort pdio_out_status;
        [BitField(22, 0, 16)]
        public ushort powerup_counter;
        [BitField(24, 0, 64)]
        public ulong time_stamp;
        [BitField(32, 0, 240)]
        public ushort[] resv2;
        [BitField(62, 0, 8)]
        public byte resv3;
        [BitField(63, 0, 8)]
        public byte crc;
    }

    public enum Adm1266DigitalPadStatus {
        
        Low,
        
        High,
    }

    /// <summary>
    /// Fixed is set to 1, so OnOff and MultiStep take 2 and 3.
    /// </summary>
    public enum Adm1266FanSpeedMode {

        Fixed = 1,

        OnOff,

        MultiStep,
    }

    public enum Adm1266FanTemperatureSensorSource {
        
        Internal = 1,
        
        FwdRev,
    }

    public enum Adm1266FanType
    {

        TwoWire = 1,

        ThreeWire,

        FourWire,

        VariableThreeWire,
    }

    public enum Adm1266GpioDirection {

        Disable,

        Input,

        Output,

        Inout,
    }

    /// <summary>
    /// And is 0, so a rule flag that is never set defaults to And, even though Or is declared
    /// first.
    /// </summary>
    public enum Adm1266LogicRuleFlag {

        Or = 1,

        And = 0,

    }

    public enum Adm1266LogicRuleNotFlag {

        Disable,

        Enable = 1,

    }

    [Flags()]
    public enum Adm1266LogicSfdStatus {
        
        Ov = 1,
        
        Nv = 2,
        
        Uv = 4,
        
        OvWarn = 8,
        
        UvWarn = 16,
    }
}
