/*
 * Reads and writes sequencer-chip registers, EEPROM, flash, blackbox records, passwords and
 * firmware over SMBus/PMBus for the devices of the current project, and copies the results into
 * DataSetPrj rows. Nearly every operation first turns a device row or address into a
 * ClassI2cDevice through ClassDongle.GetSelectedAdmDevice, then branches on device type. The 1260
 * path uses byte-addressed SmbusRead/SmbusWrite calls, often inside disposable scopes that set,
 * clear or restore register bits. The 1266 path sends PMBus block commands: a header read gives a
 * little-endian length, the body is fetched in chunks of at most 128 bytes, and the last byte is
 * checked with ClassStatic.crc8. Broadcasts pass true as PmbusWrite's third argument only for the
 * last device, and state is shared through ClassStatic.DbWrapper.DsPrj, ClassDongle.IsOnlineMode
 * and the ClassStatic progress bar.
 */
using Super_Sequencer_Designer.Properties;

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Holds only static members. Methods whose first parameter uses this, such as MaxDevices,
    /// isAdm1260Compatible and StartAdcRoundRobin, can be called as extension methods on
    /// DataSetDev, DeviceType, device rows and DataSetPrj.
    /// </summary>
    public static class ClassAdmChip
    {
        #region ================== static fileds ==================

        public const string Adm1260_SmbusJump = "SMBus Jump";

        public const string Adm1260_SystemFault = "System Fault";

        /// <summary>
        /// Bytes in one 1260 blackbox record. ReadBlackBox reads this many bytes from register
        /// 0xEA, and this size times Adm1260_EepromBlackBoxCount (8 × 16 = 128 bytes) from EEPROM
        /// at 0xF980.
        /// </summary>
        public const int Adm1260_BlackBoxSize = 8;

        /// <summary>
        /// Number of 1260 blackbox records kept in EEPROM. Sixteen 8-byte records fill the four
        /// 32-byte pages that EraseDeviceBlackboxRecord clears.
        /// </summary>
        public const int Adm1260_EepromBlackBoxCount = 16;

        public const int Adm1260_UserSettingsChars = 32;

        /// <summary>
        /// Two bytes per character, because the text is decoded with Encoding.Unicode (UTF-16), so
        /// 32 characters take 64 bytes. Read1260UserEeprom reads twice this size (128 bytes) from
        /// 0xF900, and the user text is taken from offset 64 for 64 bytes, which is the second half
        /// of that block.
        /// </summary>
        public const int Adm1260_UserSettingsSize = Adm1260_UserSettingsChars * 2;

        public const string Adm1260_Ping_State_NameEnd = ".PING.%$#@!";

        public const string Adm1260_RevC_WA_StateN1_NameEnd = ".N1.!@#$%";

        public const string Adm1260_RevC_WA_StateN2_NameEnd = ".N2.!@#$%";

        /// <summary>
        /// Bytes in one 1266 blackbox record as read by command 0xDE. With Adm1266_BlackBoxCount
        /// records, ReadBlackBox collects 32 × 64 = 2048 bytes, which become 4096 hex characters in
        /// ADM1266BB.
        /// </summary>
        public const int Adm1266_BlackBoxSize = 0x40;

        public const int Adm1266_BlackBoxCount = 32;

        /// <summary>
        /// The sizes here and below (8, 8, 6, 4 and 4) equal the literal multipliers used in
        /// Read1266SequenceFromFlash's length formula.
        /// </summary>
        public const int Adm1266_SequenceDescriptorSize = 8;

        public const int Adm1266_SubSequenceDescriptorSize = 8;

        public const int Adm1266_StepDescriptorSize = 6;

        public const int Adm1266_ActionDescriptorSize = 4;

        public const int Adm1266_RuleDescriptorSize = 4;

        public const int Adm1266_MaxIfForCount = 5;

        /// <summary>
        /// Used as a limit in two places. RestartSequence clamps its breakpoint loop end to this
        /// value, so step 1023 is the last one encoded. Read1266LogicFromFlash rejects stored logic
        /// lengths above 1024 bytes.
        /// </summary>
        public const int Adm1266_MaxStepCount = 1024;

        /// <summary>
        /// One less than Adm1266_MaxStepCount, that is 1023.
        /// </summary>
        public const int Adm1266_MaxUserStepCount = 1024 - 1;

        public const int Adm1266_MaxStepActionCount = 255;

        public const int Adm1266_MaxStepRuleCount = 255;

        public const int Adm1266_MaxActionCount = 65535;

        public const int Adm1266_MaxRuleCount = 65535;

        public const int Adm1266_MaxSyncActionCount = 32;

        /// <summary>
        /// 14 × 1024 = 14336 bytes. Read1266SequenceFromFlash checks the length derived from the
        /// header against this before it adds the trailing CRC byte.
        /// </summary>
        public const int Adm1266_MaxSequenceSize = 14 * 1024;

        public const int Adm1266_LogicDesciptorSize = 3;

        public const int Adm1266_LogicEquationSize = 3;

        public const int Adm1266_LogicOutputSize = 1;

        public const int Adm1266_LogicGateAndInputSize = 3;

        public const int Adm1266_Logic_SFD = 1;

        public const int Adm1266_Logic_PDIO = 2;

        public const int Adm1266_Logic_GPIO = 3;

        public const int Adm1266_Logic_GATE = 4;

        public const int Adm1266_Logic_VAR = 5;

        /// <summary>
        /// Fixed read size for each manufacturer-info command in Read1266ManufactureInfoFromFlash.
        /// The text is cut at its first zero byte, so shorter strings fit.
        /// </summary>
        public const int Adm1266_MfrInfo_Length = 0x40;

        public const int Adm1266_MfrId_length = 0x20;

        public const int Adm1266_MfrModel_length = 0x20;

        public const int Adm1266_MfrRev_length = 0x8;

        public const int Adm1266_MfrLocation_length = 0x30;

        public const int Adm1266_MfrSerial_length = 0x20;

        public const int Adm1266_MfrDate_length = 0x10;

        /// <summary>
        /// 0x40 = 64 bytes. This equals the stored user-data length limit 0x43 in
        /// Read1266UserDataFromFlash minus its 2-byte length prefix and 1-byte CRC.
        /// </summary>
        public const int Adm1266_UserSettingsSize = 0x40;

        /// <summary>
        /// The first 255 bytes of each device's 1266 system config.
        /// Read1266SysCommonConfigFromFlash reads exactly this many, a valid stored length must be
        /// larger than this, and Read1266SysConfigFromFlash drops these bytes from every device
        /// before joining the rest.
        /// </summary>
        public const int Adm1266_CommonConfigSize = 0xFF;

        /// <summary>
        /// Largest stored system-config length that is accepted, counting header bytes and the CRC.
        /// </summary>
        public const int Adm1266_MaxConfigSize = 2048;

        /// <summary>
        /// Bytes of settings per fan, read by command 0xE2 once for each of the Adm1266_FanCount
        /// (16) fans.
        /// </summary>
        public const int Adm1266_FanConfigDataSize = 0x18;

        public const int Adm1266_FanCount = 0x10;

        /// <summary>
        /// Pad counts used by Read1266ResistorValuesFromFlash. VH1-VH4 followed by VP1-VP13 make a
        /// 17-entry list, and each entry's index (0-16) is the page written before that pad's
        /// resistor read.
        /// </summary>
        public const int Adm1266_VH_PadsNumber = 4;

        public const int Adm1266_VP_PadsNumber = 13;

        /// <summary>
        /// Program1266Hex passes the delay values below to ClassStatic.Delay after the matching
        /// command. The erase variants apply when the command's offset bytes are zero, and the
        /// program variants apply otherwise.
        /// </summary>
        public const int Adm1266_GoCmdDelay = 0x64;

        public const int Adm1266_StoreUserAllDelay = 300;

        public const int Adm1266_EraseSysCfgDelay = 400;

        public const int Adm1266_EraseUserDataDelay = 100;

        public const int Adm1266_EraseLogicDataDelay = 200;

        public const int Adm1266_EraseABCfgDelay = 100;

        public const int Adm1266_ProgramSysCfgDelay =  40;

        public const int Adm1266_ProgramUserDataDelay = 40;

        public const int Adm1266_ProgramLogicDataDelay = 40;

        public const int Adm1266_ProgramSeqCfgDelay = 40;

        public const int Adm1266_HardResetDelayTimeout = 5 * 1000;

        /// <summary>
        /// Password length for 1266 lock commands. Write1266Password frames it as 18 bytes: a count
        /// byte of 17, the 16 password bytes, then the command type byte.
        /// </summary>
        public const int Adm1266_PasswordBytes = 16;

        /// <summary>
        /// 21 addresses: 0x34-0x37 and 0x40-0x50.
        /// </summary>
        public static readonly byte[] Adm126xAddressRange = new byte[]
        {
            0x34, 0x35, 0x36,0x37, 0x40, 0x41, 0x42,0x43, 0x44, 0x45, 0x46,0x47,
            0x48, 0x49, 0x4A, 0x4B, 0x4C, 0x4D, 0x4E,0x4F, 0x50,
        };

        /// <summary>
        /// Mutable static flag that starts true and is shared by every caller in the process.
        /// Nothing in this class changes it.
        /// </summary>
        public static bool Adm1260_isAdm1260RevC = true;

        /// <summary>
        /// Each option table maps the numeric code stored for a condition to its display text. The
        /// Mon tables add code 0x02 for a third choice that the Seq tables do not have.
        /// </summary>
        public static readonly Dictionary<int, string> Adm1260_AdcWarningOptions = new Dictionary<int, string>() { { 0x00, "DON'T CARE" }, { 0x01, "TRUE" }, };

        public static readonly Dictionary<int, string> Adm1260_SeqSupplyOptions = new Dictionary<int, string>() { { 0x00, "OK" }, { 0x01, "FAULT" }, };

        public static readonly Dictionary<int, string> Adm1260_SeqDigitalOptions = new Dictionary<int, string>() { { 0x00, "LOW" }, { 0x01, "HIGH" }, };

        public static readonly Dictionary<int, string> Adm1260_MonSupplyOptions = new Dictionary<int, string>() { { 0x00, "OK" }, { 0x01, "FAULT" }, { 0x02, "DON'T CARE" } };

        public static readonly Dictionary<int, string> Adm1260_MonDigitalOptions = new Dictionary<int, string>() { { 0x00, "LOW" }, { 0x01, "HIGH" }, { 0x02, "DON'T CARE" }, };

        /// <summary>
        /// Sixteen delay codes, 0x0-0xF, each mapped to its display text. The steps between codes
        /// grow roughly geometrically, not linearly.
        /// </summary>
        public static readonly Dictionary<int, string> Adm1260_SeqDelayOptions = new Dictionary<int, string>()
        {
            { 0x0, "0 ms" },
            { 0x1, "0.1 ms" },
            { 0x2, "0.2 ms" },
            { 0x3, "0.4 ms" },
            { 0x4, "0.7 ms" },
            { 0x5, "1 ms" },
            { 0x6, "2 ms" },
            { 0x7, "4 ms" },
            { 0x8, "7 ms" },
            { 0x9, "10 ms" },
            { 0xA, "20 ms" },
            { 0xB, "40 ms" },
            { 0xC, "70 ms" },
            { 0xD, "100 ms" },
            { 0xE, "200 ms" },
            { 0xF, "400 ms" }
        };

        /// <summary>
        /// Same codes and texts as Adm1260_SeqDelayOptions, except that code 0x0 has no entry.
        /// Looking up 0 with the indexer therefore throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<int, string> Adm1260_TimeoutOptions = new Dictionary<int, string>()
        {
            { 0x1, "0.1 ms" },
            { 0x2, "0.2 ms" },
            { 0x3, "0.4 ms" },
            { 0x4, "0.7 ms" },
            { 0x5, "1 ms" },
            { 0x6, "2 ms" },
            { 0x7, "4 ms" },
            { 0x8, "7 ms" },
            { 0x9, "10 ms" },
            { 0xA, "20 ms" },
            { 0xB, "40 ms" },
            { 0xC, "70 ms" },
            { 0xD, "100 ms" },
            { 0xE, "200 ms" },
            { 0xF, "400 ms" },
        };

        /// <summary>
        /// Eight scale codes, 0-7, each mapped to a multiplier.
        /// </summary>
        public static readonly Dictionary<int, double> Adm1266_TimerScales = new Dictionary<int, double>()
        {
            { 0x0, 0.1 },
            { 0x1, 1.0 },
            { 0x2, 5.0 },
            { 0x3, 20.0 },
            { 0x4, 100.0 },
            { 0x5, 500.0 },
            { 0x6, 2000.0 },
            { 0x7, 10000.0 },
        };

        /// <summary>
        /// Largest timer value, 63.
        /// </summary>
        public static readonly int Adm1266_TimerValueMax = 63;

        /// <summary>
        /// Bitfield lookup keys with three colon-separated parts. The first part is PMBUS, the
        /// middle part names a command and the last part names a field within it.
        /// </summary>
        public const string Adm1266_MarginRampStepBfName = "PMBUS:MARGIN_RAMP_STEP:MARGIN_RAMP_STEP";

        public const string Adm1266_MarginRampIntervalBfName = "PMBUS:MARGIN_RAMP_STEP:MARGIN_RAMP_INTERVAL";

        public const string Adm1266_BlackboxCyclicSettingsBfName = "PMBUS:BB_CONFIGURATION:BB_CYCLIC_ENABLE";

        public const string Adm1266_AutoRefreshEnableBfName = "PMBUS:AUTO_REFRESH_ENABLE:AUTO_REFRESH_ENABLE";

        public const string Adm1266_AutoRefreshIntervalBfName = "PMBUS:AUTO_REFRESH_INTERVAL:AUTO_REFRESH_INTERVAL";

        public const string Adm1266_MfrSiliconCompatibleFaultBfName = "PMBUS:STATUS_MFR:MFR_STATUS_SI_COMPATIBLE_FAULT";

        public const string Adm1266_MfrPartCompatibleFaultBfName = "PMBUS:STATUS_MFR:MFR_STATUS_PD_COMPATIBLE_FAULT";

        public const string Adm1266_MfrPartLockedBfName = "PMBUS:STATUS_MFR:MFR_STATUS_PART_LOCKED";

        public const string Adm1266_MfrTestModeEnableBfName = "PMBUS:STATUS_MFR:MFR_STATUS_TESTMODE_EN";

        public const string Adm1266_MfrRunningBackupProjectBfName = "PMBUS:STATUS2_MFR:RUNNING_BACKUP_MEMORY";

        public const string Adm1266_MfrABSyncFaultBfName = "PMBUS:STATUS2_MFR:AB_SYNC_FAULT";

        public const string Adm1266_MfrAvddUvloFaultBfName = "PMBUS:STATUS2_MFR:AVDD_UVLO_FAULT";

        public const string Adm1266_MfrMainMiniIapCrcFaultBfName = "PMBUS:STATUS2_MFR:MAIN_MINI_IAP_CRC_FAULT";

        public const string Adm1266_MfrBkupMiniIapCrcFaultBfName = "PMBUS:STATUS2_MFR:BKUP_MINI_IAP_CRC_FAULT";

        public const string Adm1266_MfrMainIapCrcFaultBfName = "PMBUS:STATUS2_MFR:MAIN_IAP_CRC_FAULT";

        public const string Adm1266_MfrBkupIapCrcFaultBfName = "PMBUS:STATUS2_MFR:BACKUP_IAP_CRC_FAULT";

        public const string Adm1266_MfrMainABConfigCrcFaultBfName = "PMBUS:STATUS2_MFR:AB_CONFIG_CRC_FAULT";

        public const string Adm1266_MfrBkupABConfigCrcFaultBfName = "PMBUS:STATUS2_MFR:BACKUP_AB_CONFIG_CRC_FAULT";

        public const string Adm1266_MfrMainFirmwareCrcFaultBfName = "PMBUS:STATUS2_MFR:FIRMWARE_CRC_FAULT";

        public const string Adm1266_MfrBkupFirmwareCrcFaultBfName = "PMBUS:STATUS2_MFR:BACKUP_FIRMWARE_CRC_FAULT";

        public const string Adm1266_MfrMainPwdCorruptedBfName = "PMBUS:STATUS2_MFR:MFR_STATUS_PWD_CORRUPTED";

        public const string Adm1266_MfrBkupPwdCorruptedBfName = "PMBUS:STATUS2_MFR:BACKUP_MFR_STATUS_PWD_CORRUPTED";

        public const string Adm1266_MfrMainProjectCrcFaultBfName = "PMBUS:STATUS2_MFR:MAIN_MEMORY_CRC_FAULT";

        public const string Adm1266_MfrBkupProjectCrcFaultBfName = "PMBUS:STATUS2_MFR:BACKUP_MEMORY_CRC_FAULT";

        public const string Adm1266_CmlScCrcErrBfName = "PMBUS:STATUS_CML:SC_CRC_ERR";

        public const string Adm1266_XtalEnBfName = "PMBUS:RTS_CONFIGURATION:XTAL_EN";

        public const string Adm1266_RtsEnBfName = "PMBUS:RTS_CONFIGURATION:RTS_EN";

        public const string Adm1266_WdtEnableBfName = "PMBUS:WDT_CONFIGURATION:WDT_ENABLE";

        public const string Adm1266_WdtTimeoutBfName = "PMBUS:WDT_CONFIGURATION:WDT_TIMEOUT";

        #endregion

        /// <summary>
        /// Returns 4 for the 1260 type and 16 for every other type, including the 1266 type.
        /// </summary>
        public static int MaxDevices(this DataSetDev dsDev)
        {
            if (dsDev.DeviceType.isAdm1260Compatible())
                return 4;
            else if (dsDev.DeviceType.isAdm1266Compatible())
                return 16;
            return 16;
        }

        /// <summary>
        /// Delegates to the DeviceType overloads. Each of those compares against exactly one enum
        /// value, so any other type is neither 1260- nor 1266-compatible.
        /// </summary>
        public static bool isAdm1260Compatible(this DataSetPrj.DeviceRow devRow)
        {
            return devRow.DeviceType.isAdm1260Compatible();
        }

        public static bool isAdm1266Compatible(this DataSetPrj.DeviceRow devRow)
        {
            return devRow.DeviceType.isAdm1266Compatible();
        }

        public static bool isAdm1260Compatible(this DeviceType type)
        {
            return type == DeviceType.ADM1260;
        }

        public static bool isAdm1266Compatible(this DeviceType type)
        {
            return type == DeviceType.ADM1266;
        }

        #region --------------- register ram operations ---------------

        /// <summary>
        /// With no argument, every device row in the project is processed; otherwise only the given
        /// row is. Each register row of the device is refreshed one at a time through the
        /// RegisterRow overload, so a failing 1266 read throws and stops the rest.
        /// </summary>
        public static void ReadRegRam(DataSetPrj.DeviceRow devRow = null)
        {
            // ToArray takes a snapshot of the device rows before any register value changes.
            var devRows = devRow == null ? ClassStatic.DbWrapper.DsPrj.Device.Select(dev => dev).ToArray() : new[] { devRow };
            for (var i = 0; i < devRows.Length; i++)
            {
                var dev = devRows[i];
                foreach (var regRow in ClassStatic.DbWrapper.DsPrj.Register.Where(r => r.DEVICE_ID == dev.ID))
                {
                    ReadRegRam(regRow);
                }
            }
        }

        /// <summary>
        /// WIDTH and ADDRESS are parsed as decimal strings, and a non-numeric value throws
        /// FormatException. VALUE is kept as uppercase hex with no leading zeros. Unsupported
        /// device types are logged and their rows are left untouched.
        /// </summary>
        public static void ReadRegRam(DataSetPrj.RegisterRow regRow)
        {
            uint value = 0;
            var bitWidth = byte.Parse(regRow.WIDTH);
            var regAddress = ushort.Parse(regRow.ADDRESS);
            // A register narrower than 8 bits would give a read length of zero bytes (width >> 3),
            // so it is skipped.
            if (bitWidth < 8)
                return;
            
            bool success;
            if (regRow.DeviceRow.isAdm1260Compatible())
            {
                success = Read1260RegRam((byte)regRow.DeviceRow.I2C_ADDRESS, regAddress, bitWidth, out value);
            }
            else if (regRow.DeviceRow.isAdm1266Compatible())
            {
                success = Read1266RegRam((byte)regRow.DeviceRow.I2C_ADDRESS, regAddress, bitWidth, out value);
            }
            else
            {
                Log.Error(regRow.DeviceRow.MODEL + " is not supported by current GUI!");
                return;
            }
            // The row is assigned only when the hex text differs, so an unchanged value raises no
            // change events. Example: bytes 0x12 then 0x34 from a 16-bit 1260 register give
            // 0x3412, stored as "3412".
            if (success && regRow.VALUE != value.ToString("X"))
            {
                // The flag surrounds the assignment so that change handlers on the row can tell
                // the new value came from hardware and not from the user.
                regRow.IsLoadingValueFromHw = true;
                regRow.VALUE = value.ToString("X");
                regRow.IsLoadingValueFromHw = false;
            }
        }

        /// <summary>
        /// Acts only when ClassDongle.IsOnlineMode is set. Each register named by the bitfield's
        /// refs is found in the project by device ID and register full name, then re-read whole.
        /// Returns true both online and offline.
        /// </summary>
        public static bool ReadRegRam(DataSetPrj.BitFieldSettingRow bfSettingRow)
        {
            if (ClassDongle.IsOnlineMode)
            {
                var bfRow = bfSettingRow.DevBitFieldRow;
                var dsDev = (DataSetDev)bfRow.Table.DataSet;
                ClassStatic.GetValidRows<DataSetDev.BitFieldRefRow>(dsDev.BitFieldRef);
                foreach (var bfRef in bfRow.GetBitFieldRefRows())
                {
                    var reg = bfRef.BitFieldRefsRow.RegisterRow;
                    var regRow = ((DataSetPrj)bfSettingRow.Table.DataSet).Register.FindByDEVICE_IDFULL_NAME(bfSettingRow.DeviceRow.ID, reg.FullName);
                    ReadRegRam(regRow);
                }
            }

            return true;
        }

        /// <summary>
        /// Handles only the 1260 family; any other device type returns false without writing.
        /// devIndex selects the row of devsReg that holds this device's register image.
        /// </summary>
        public static bool WriteRegRam(DataSetPrj.DeviceRow devRow, int devIndex, byte[,] devsReg)
        {
            var success = false;
            if (devRow.isAdm1260Compatible())
            {
                success = Write1260RegRam((byte)devRow.I2C_ADDRESS, devIndex, devsReg);
            }
            return success;
        }

        /// <summary>
        /// VALUE is parsed as hex and split into WIDTH / 8 little-endian bytes; for example, WIDTH
        /// "16" and VALUE "3412" send 0x12 then 0x34. The return value is the read-back value when
        /// the lower layer supplies one (the 1266 path reads back only when readAfterWriting is
        /// true), otherwise the parsed project value. The row itself is not updated, and
        /// unsupported types throw.
        /// </summary>
        public static uint WriteRegRam(DataSetPrj.RegisterRow regRow, bool readAfterWriting = true)
        {
            var regWidth = byte.Parse(regRow.WIDTH);
            var regAddress = ushort.Parse(regRow.ADDRESS);
            var regValue = uint.Parse(regRow.VALUE, NumberStyles.HexNumber);

            if (regRow.DeviceRow.isAdm1260Compatible())
                Write1260RegRam((byte)regRow.DeviceRow.I2C_ADDRESS, regAddress, regWidth, ref regValue);
            else if (regRow.DeviceRow.isAdm1266Compatible())
                Write1266RegRam((byte)regRow.DeviceRow.I2C_ADDRESS, regAddress, regWidth, ref regValue, readAfterWriting);
            else
                throw new Exception("Not supported device");
            return regValue;
        }

        /// <summary>
        /// Writes every register the bitfield spans and sends each register's full project value,
        /// not only the bitfield's bits. The read-back values returned by the RegisterRow overload
        /// are discarded.
        /// </summary>
        public static void WriteRegRam(DataSetPrj.BitFieldSettingRow bfRow)
        {
            var dsPrj = bfRow.Table.DataSet as DataSetPrj;
            var devRow = dsPrj.Device.FindByID(bfRow.DEVICE_ID);
            foreach (var bfRef in bfRow.DevBitFieldRow.GetBitFieldRefRows())
            {
                var fName = bfRef.BitFieldRefsRow.RegisterRow.FullName;
                WriteRegRam(dsPrj.Register.FindByDEVICE_IDFULL_NAME(devRow.ID, fName));
            }
        }

        /// <summary>
        /// For the 1260 family, compares the device's register RAM with row devIndex of devsReg;
        /// other families count as matched. The literal 0xF8 binds to the length parameter of the
        /// three-argument Read1260RegRam, so 248 bytes are read from address 0 and only the first
        /// 157 are compared. A device that cannot be selected gives false.
        /// </summary>
        public static bool IsRegsRamMatched(DataSetPrj.DeviceRow devRow, int devIndex, byte[,] devsReg)
        {
            var success = true;
            if (devRow.isAdm1260Compatible())
            {
                byte[] regData;
                success = Read1260RegRam((byte)devRow.I2C_ADDRESS, 0xF8, out regData);

                if (success)
                {
                    for (var j = 0; j < 157; j++)
                    {
                        if (devsReg[devIndex, j] != regData[j])
                        {
                            success = false;
                            break;
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Read1260RegEeprom already returns false on a CRC mismatch, so a corrupted EEPROM image
        /// reports a mismatch before any byte is compared. The 20 × 8 = 160 compared bytes make up
        /// the whole register EEPROM image. Non-1260 devices count as matched.
        /// </summary>
        public static bool IsRegsEepromMatched(DataSetPrj.DeviceRow devRow, int devIndex, byte[,] devsReg)
        {
            var success = true;
            if (devRow.isAdm1260Compatible())
            {
                byte[] regData;
                success = Read1260RegEeprom((byte)devRow.I2C_ADDRESS, out regData);

                if (success)
                {
                    for (var j = 0; j < 20 * 8; j++)
                    {
                        if (devsReg[devIndex, j] != regData[j])
                        {
                            success = false;
                            break;
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Unlike the other match checks, this one defaults to false, so a non-1260 device or a
        /// failed read reports a mismatch. The text is the UTF-16 second half of the 128-byte user
        /// block. Replace removes NUL characters anywhere in the text, not only at the end, and the
        /// comparison with USER_DATA is exact and case-sensitive.
        /// </summary>
        public static bool IsUserEepromMatched(DataSetPrj.DeviceRow devRow)
        {
            var success = false;
            if (devRow.isAdm1260Compatible())
            {
                byte[] data;
                if (Read1260UserEeprom((byte)devRow.I2C_ADDRESS, out data))
                {
                    var userData = Encoding.Unicode.GetString(data, Adm1260_UserSettingsSize, 64);
                    // Remove trailing ONDs
                    userData = userData.Replace("\0", String.Empty);

                    if (userData == devRow.USER_DATA)
                        success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// 32 × 16 = 512 bytes, matching the 0x200 bytes Read1260SeqEeprom reads from 0xFA00. A CRC
        /// mismatch makes that read fail, and the result is then false.
        /// </summary>
        public static bool IsSequenceEepromMatched(DataSetPrj.DeviceRow devRow, int devIndex, byte[,] devsSeq)
        {
            var success = true;
            if (devRow.isAdm1260Compatible())
            {
                byte[] seqData;
                success = Read1260SeqEeprom((byte)devRow.I2C_ADDRESS, out seqData);

                if (success)
                {
                    for (var j = 0; j < 32 * 16; j++)
                    {
                        if (devsSeq[devIndex, j] != seqData[j])
                        {
                            success = false;
                            break;
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Fills USER_DATA from hardware. The 1260 branch throws if the EEPROM read fails, and
        /// otherwise decodes the UTF-16 text at offset 64 with NULs removed. The 1266 branch
        /// decodes UTF-8 flash user data, which arrives already stripped of its length prefix and
        /// CRC. Other device types leave USER_DATA unchanged.
        /// </summary>
        public static void ReadUserDataEeprom(DataSetPrj.DeviceRow devRow)
        {
            if (devRow.isAdm1260Compatible())
            {
                byte[] data;
                if (!Read1260UserEeprom((byte)devRow.I2C_ADDRESS, out data))
                    throw new Exception(String.Format(Resources.ErrMsgFailedToReadUserData, devRow.I2C_ADDRESS));

                devRow.USER_DATA = Encoding.Unicode.GetString(data, Adm1260_UserSettingsSize, 64);
                devRow.USER_DATA = devRow.USER_DATA.Replace("\0", String.Empty);
            }
            else if (devRow.isAdm1266Compatible())
            {
                byte[] userData;
                // When no device is selected at this address, userData stays null and
                // Encoding.UTF8.GetString throws ArgumentNullException.
                Read1266UserDataFromFlash((byte)devRow.I2C_ADDRESS, out userData);
                devRow.USER_DATA = Encoding.UTF8.GetString(userData);
            }
        }

        /// <summary>
        /// Does nothing when offline. The 1260 branch stores one hex string, EEPROM records first
        /// and then the register record (128 + 8 bytes, 272 hex characters), and updates all
        /// blackbox rows at once. The 1266 branch reads the 32 records one at a time, updates a
        /// BlackBox row for each, and stores the joined hex in ADM1266BB.
        /// </summary>
        public static void ReadBlackBox(DataSetPrj.DeviceRow devRow)
        {
            if (ClassDongle.IsOnlineMode)
            {
                if (devRow.isAdm1260Compatible())
                {
                    byte[] eeprom;
                    byte[] register;
                    ReadBlackBox(devRow, true, 0, true, out eeprom, out register);

                    // SelectMany flattens the two-character X2 text of each byte into one
                    // character sequence, so byte 0x0A adds "0A".
                    devRow.ADM1260BB = new string(eeprom.SelectMany(d => d.ToString("X2")).ToArray());
                    devRow.ADM1260BB += new string(register.SelectMany(d => d.ToString("X2")).ToArray());

                    ClassStatic.DbWrapper.DsPrj.BlackBox.AddOrUpdateAdm1260All(devRow, eeprom, register);
                }
                else if (devRow.isAdm1266Compatible())
                {
                    byte[] eeprom;
                    byte[] register;
                    var sb = new StringBuilder();
                    for (var i = 0; i < Adm1266_BlackBoxCount; i++)
                    {
                        ReadBlackBox(devRow, true, (byte)i, false, out eeprom, out register);
                        sb.Append(new string(eeprom.SelectMany(d => d.ToString("X2")).ToArray()));
                        ClassStatic.DbWrapper.DsPrj.BlackBox.AddOrUpdateAdm1266(devRow, eeprom, false);
                    }
                    devRow.ADM1266BB = sb.ToString();
                }
            }
        }

        /// <summary>
        /// Read blackbox data from device.
        /// </summary>
        /// <param name="devRow">Which device to be read</param>
        /// <param name="eeprom">need data from eeprom or not</param>
        /// <param name="eepromRecordIndex">eeprom record index. Only available for ADM1266</param>
        /// <param name="register">need data from ram or not</param>
        /// <param name="eepromData">data from eeprom</param>
        /// <param name="regData">data from ram</param>
        private static void ReadBlackBox(DataSetPrj.DeviceRow devRow, bool eeprom, byte eepromRecordIndex, bool register, out byte[] eepromData, out byte[] regData)
        {
            // Both outputs start as null. Each stays null when the device is not selected or that
            // part was not requested, and the 1266 branch reads only the EEPROM record and ignores
            // register. Any exception is rethrown wrapped in a message that carries the device
            // address, with the original as the inner exception.
            eepromData = regData = null;

            try
            {
                ClassI2cDevice i2cDevice;
                if (ClassDongle.GetSelectedAdmDevice(devRow, out i2cDevice))
                {
                    if (devRow.isAdm1260Compatible())
                    {
                        #region ADM1260
                        // Both 1260 reads happen inside one Adm1260BBHalt scope, and its disposal
                        // runs even if a read throws. The register record comes from 0xEA and the
                        // 128 EEPROM bytes from 0xF980.
                        using (new Adm1260BBHalt(i2cDevice))
                        {
                            if (register)
                                i2cDevice.SmbusRead(0xEA, Adm1260_BlackBoxSize, out regData);
                            if (eeprom)
                                i2cDevice.SmbusRead(0xF980, Adm1260_BlackBoxSize * Adm1260_EepromBlackBoxCount, out eepromData);
                        }
                        #endregion ADM1260
                    }
                    else if (devRow.isAdm1266Compatible())
                    {
                        #region ADM1266
                        // Read EEPROM record by index
                        if (eeprom)
                        {
                            // The request bytes carry command 0xDE, then 0x01, then the record
                            // index, and the reply is one 64-byte record. A false return throws,
                            // and the catch below wraps that exception again.
                            if (!i2cDevice.PmbusRead(0xDE, Adm1266_BlackBoxSize, out eepromData, new byte[] { 0xDE, 0x01, eepromRecordIndex }))
                                throw new Exception("Failed to read record at index " + eepromRecordIndex + "!");
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(Resources.ErrMsgFailedToReadBlackboxFrom, devRow.I2C_ADDRESS), ex);
            }
        }

        /// <summary>
        /// The device family is taken from the first device row only, and an empty project returns
        /// at once. For the 1266 family, the erase is placed between PauseSequence, which sends
        /// normal reset code 1 because softReset is false, and RestartSequence with reset false.
        /// RestartSequence therefore skips the 0xD8 soft reset and sends only the resume write.
        /// Per-device results are not checked.
        /// </summary>
        public static void EraseBlackboxRecords(DataSetPrj dsprj)
        {
            var dev = dsprj.Device.FirstOrDefault();
            if (dev == null)
                return;

            if (dev.isAdm1260Compatible())
            {
                foreach (var devRow in dsprj.Device)
                {
                    EraseDeviceBlackboxRecord(devRow);
                }
            }
            else if (dev.isAdm1266Compatible())
            {
                PauseSequence(dsprj, false);
                foreach (var devRow in dsprj.Device)
                {
                    EraseDeviceBlackboxRecord(devRow);
                }
                RestartSequence(dsprj, false, false);
            }
        }

        /// <summary>
        /// Returns true without doing anything when offline, and false when the device cannot be
        /// selected. Otherwise it returns true, because neither branch checks its writes.
        /// </summary>
        private static bool EraseDeviceBlackboxRecord(DataSetPrj.DeviceRow device)
        {
            var success = true;
            if (ClassDongle.IsOnlineMode)
            {
                ClassI2cDevice i2cDevice;
                if (!ClassDongle.GetSelectedAdmDevice(device, out i2cDevice))
                    return false;

                if (device.isAdm1260Compatible())
                {
                    #region ADM1260
                    // The three scopes are disposed in reverse order: Adm1260BBHalt first, then
                    // bit 2 of register 0x90, then bit 0 of register 0x90.
                    using (new Adm1260BitSetRestore(i2cDevice, 0x90, 0))
                    {
                        using (new Adm1260BitSetRestore(i2cDevice, 0x90, 2))
                        {
                            using (new Adm1260BBHalt(i2cDevice))
                            {
                                // Four 32-byte pages starting at 0xF980 (0xF980, 0xF9A0, 0xF9C0,
                                // 0xF9E0) cover the 128 bytes that ReadBlackBox reads. Each page
                                // is addressed, sent 0xFE, and followed by ClassStatic.Delay(25).
                                // Program1260 uses the same per-page steps before it fills a page.
                                for (var i = 0; i < 4; i++)
                                {
                                    i2cDevice.SmbusWrite((ushort)(0xF980 + i * 32));
                                    i2cDevice.SmbusWrite(0xFE);
                                    ClassStatic.Delay(25);
                                }
                                // After the pages, register 0xD9 is written with 1 while all three
                                // scopes are still active.
                                i2cDevice.SmbusWrite(0xD9, 1);
                            }
                        }
                    }
                    #endregion ADM1260
                }
                else if (device.isAdm1266Compatible())
                {
                    #region ADM1266
                    // Erase all blackbox records
                    i2cDevice.PmbusWrite(0xDE, new byte[] { 0x02, 0xFE, 0x00 }, true);
                    // The write of 0xDE with payload 0x02 0xFE 0x00 above clears every 1266 record
                    // of this device. This wait holds the caller before the next device or the
                    // later RestartSequence.
                    ClassStatic.Delay(800);
                    #endregion
                }
            }
            return success;
        }

        /// <summary>
        /// Returns true in every case, including an empty project where nothing is sent. The family
        /// is taken from the first-token device, or the first row if there is none. The 1260 branch
        /// sets bit 0 of register 0x93 on every selectable device and ignores each Set1260RegBit
        /// result. The 1266 branch sends 0xD8 with a reset code to each device and then waits 100.
        /// </summary>
        public static bool PauseSequence(DataSetPrj project, bool softReset = true, bool hitlessReset = false)
        {
            var success = true;
            DataSetPrj.DeviceRow devRow = null;
            devRow = project.Device.FirstOrDefault(r => r.IsFirstToken);
            devRow = devRow == null ? project.Device.FirstOrDefault() : devRow;

            if (devRow != null)
            {
                ClassI2cDevice i2cDevice = null;
                if (devRow.isAdm1260Compatible())
                {
                    foreach (var dev in project.Device)
                    {
                        if (ClassDongle.GetSelectedAdmDevice(dev, out i2cDevice))
                            Set1260RegBit(i2cDevice, 0x93, 0);
                    }
                }
                else if (devRow.isAdm1266Compatible())
                {
                    #region ADM1266

                    // Order of precedence: hitlessReset wins over softReset, and normal reset (1)
                    // applies only when both are false. With the default arguments the code sent
                    // is 3.
                    byte resetValue = 1;        // Normal reset
                    if (hitlessReset)
                        resetValue = 0x10;       // Hitless reset
                    else if (softReset)
                        resetValue = 3;         // Soft reset


                    foreach (var dev in project.Device)
                    {
                        if (ClassDongle.GetSelectedAdmDevice(dev, out i2cDevice))
                            i2cDevice.PmbusWrite(0xD8, new byte[] { resetValue, 0 }, dev == project.Device.Last());
                    }
                    ClassStatic.Delay(100);
                    #endregion
                }
            }
            return success;
        }

        /// <summary>
        /// Resume sequence
        /// </summary>
        /// <param name="project">The project holding all device information</param>
        /// <param name="debug">Debug mode: run a snapshot of sequence from RAM (independently from the selected BB). Settings are ignored.</param>
        /// <param name="reset">Reset PMBus Interface, Flush Faults and StoreEvents</param>
        /// <returns>true if success</returns>
        public static bool RestartSequence(DataSetPrj project, bool debug = false, bool reset = true)
        {
            // Needs at least one device row; with none, devRow is null and the isAdm1260Compatible
            // extension dereferences it. For the 1260 family, success reflects only
            // Restart1260Sequence on devRow. The 1266 branch always returns true.
            var success = true;
            DataSetPrj.DeviceRow devRow = null;
            devRow = project.Device.FirstOrDefault(r => r.IsFirstToken);
            devRow = devRow == null ? project.Device.FirstOrDefault() : devRow;

            ClassI2cDevice i2cDevice = null;
            if (devRow.isAdm1260Compatible())
            {
                // Each 1260 device gets a soft reset while bit 0 of 0x90 is set and bit 0 of 0x93
                // is cleared, with both scopes limited to that device. The wait reuses
                // Adm1266_EraseLogicDataDelay, whose value is 200. Only after all devices are
                // reset is the sequence restarted, and only on devRow.
                foreach (var id in project.Device)
                {
                    if (ClassDongle.GetSelectedAdmDevice(id, out i2cDevice))
                    {
                        using (new Adm1260BitSetRestore(i2cDevice, 0x90, 0))
                        {
                            using (new Adm1260BitSetClr(i2cDevice, 0x93, 0))
                            {
                                // SOFT RESET
                                Set1260RegBit(i2cDevice, 0xD8, 0);
                                ClassStatic.Delay(Adm1266_EraseLogicDataDelay);
                            }
                        }
                    }
                }

                if (ClassDongle.GetSelectedAdmDevice(devRow, out i2cDevice))
                    success = Restart1260Sequence(i2cDevice);
            }
            else if (devRow.isAdm1266Compatible())
            {
                #region ADM1266
                // With reset true, every device gets 0xD8 code 3, the code PauseSequence sends for
                // a soft reset. This happens before the debug breakpoints and the resume write.
                if (reset)
                {
                    foreach (var dev in project.Device)
                    {
                        if (ClassDongle.GetSelectedAdmDevice(dev, out i2cDevice))
                            i2cDevice.PmbusWrite(0xD8, new byte[] { 3, 0 }, dev == project.Device.Last());
                    }
                    ClassStatic.Delay(100);
                }

                // Debug mode sends command 0xDC to every device with a breakpoint bitmap built
                // from the user-selected sequence. The bitmap does not depend on i, so it is the
                // same for all devices.
                if (debug)
                {
                    for (var i = 0; i < project.Device.Count; i++)
                    {
                        var steps = project.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows();
                        // Byte 0 holds the count of bytes that follow, 1 + steps / 8. Step number
                        // s, counting from 1, sets bit s & 7 of byte (s >> 3) + 1 when its row has
                        // BreakPoint > 0, and bit 0 of byte 1 is never set. Example: 10 steps give
                        // a 3-byte array with byte 0 = 2; steps 1-7 use bits 1-7 of byte 1, and
                        // steps 8-10 use bits 0-2 of byte 2.
                        var enableBits = new byte[2 + (steps.Count() >> 3)];
                        enableBits[0] = (byte)(1 + (steps.Count() >> 3));

                        var start = 1;
                        var end = steps.Count() + start;
                        // Clamping end to 1024 keeps s at or below 1023, so step rows after the
                        // 1023rd are left out of the bitmap.
                        end = end > Adm1266_MaxStepCount ? Adm1266_MaxStepCount : end;
                        for (var s = start; s < end; s++)
                        {
                            enableBits[(s >> 3) + 1] |= (byte)((steps[s - start].BreakPoint > 0 ? 1 : 0) << (s & 0b111));
                        }

                        if (ClassDongle.GetSelectedAdmDevice(project.Device[i], out i2cDevice))
                            i2cDevice.PmbusWrite(0xDC, enableBits, i == project.Device.Count - 1);
                    }
                }

                // The resume write sends 0xD8 code 0x08 in debug mode and 0 otherwise, and is
                // followed by a wait of 100.
                foreach (var devRow1 in project.Device)
                {
                    if (ClassDongle.GetSelectedAdmDevice(devRow1, out i2cDevice))
                        i2cDevice.PmbusWrite(0xD8, new byte[] { debug ? (byte)0x08 : (byte)0x0, 0 }, devRow1 == project.Device.Last());
                }
                ClassStatic.Delay(100);
                #endregion ADM1266
            }

            return success;
        }

        /// <summary>
        /// Handles only the 1260 family; other types, and any exception, give false. Register 0x90
        /// is written with the whole byte 0x01. Register 0x82 is then read and written back with
        /// bit 1 set and bit 3 cleared, so 0x08 becomes 0x02 and 0x05 becomes 0x07.
        /// </summary>
        public static bool StartAdcRoundRobin(this DataSetPrj.DeviceRow devRow)
        {
            var success = false;
            try
            {
                ClassI2cDevice i2cDevice;
                if (ClassDongle.GetSelectedAdmDevice(devRow, out i2cDevice))
                {
                    if (devRow.isAdm1260Compatible())
                    {
                        i2cDevice.SmbusWrite(0x90, 0x01);
                        byte[] data;
                        i2cDevice.SmbusRead(0x82, 1, out data);
                        data[0] |= 0x02;
                        data[0] &= 0xF7;
                        i2cDevice.SmbusWrite(0x82, data[0]);
                        success = true;
                    }
                }
            }
            catch
            {
                success = false;
            }

            return success;
        }

        #endregion ---------------register ram operations----------------
        

        /// <summary>
        /// With no project loaded, returns every device ClassDongle has selected. With a project,
        /// maps each project device's I2C address to its selected device and drops addresses that
        /// have none. The LINQ query is deferred, so the lookups run each time the result is
        /// enumerated.
        /// </summary>
        private static IEnumerable<ClassI2cDevice> GetOperationalAdmDevices()
        {
            if (ClassStatic.DbWrapper.DsPrj == null)
                return ClassDongle.GetSelectedAdmDevices();
            else
                return ClassStatic.DbWrapper.DsPrj.Device.Select(r => ClassDongle.GetSelectedAdmDevice(r.I2C_ADDRESS)).Where(d => d != null);
        }

        #region --------------- ADM1260 ---------------

        /// <summary>
        /// Reads length bytes starting at register address 0. Success means only that a device was
        /// selected at the address.
        /// </summary>
        private static bool Read1260RegRam(byte slaveAddress, int length, out byte[] data)
        {
            data = null;
            var success = false;
            ClassI2cDevice i2cDevice;
            if (ClassDongle.GetSelectedAdmDevice(slaveAddress, out i2cDevice))
            {
                i2cDevice.SmbusRead(0x0, length, out data);
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Addresses 0xF8 to 0xFE are not read: success is reported with value 0, which ReadRegRam
        /// then stores as "0". Other registers are read as regWidth / 8 bytes, so a width that is
        /// not a multiple of 8 loses its leftover bits; for example, width 12 reads one byte.
        /// </summary>
        private static bool Read1260RegRam(byte i2cAddress, ushort regAddress, byte regWidth, out uint value)
        {
            value = 0;
            var success = false;

            if (regAddress >= 0xF8 && regAddress <= 0xFE)
            {
                success = true;
                return success;
            }
            ClassI2cDevice i2cDevice;
            if (ClassDongle.GetSelectedAdmDevice(i2cAddress, out i2cDevice))
            {
                byte[] regValue = null;
                var length = regWidth >> 3;
                i2cDevice.SmbusRead(regAddress, length, out regValue);
                if (regValue != null)
                {
                    var shift = 0;
                    foreach (var one in regValue)
                    {
                        // For ADM1260 reads, the first byte received is the least significant.
                        // For example, bytes 0x12 0x34 give 0x3412.
                        value = value | ((uint)one << shift);
                        shift += 8;
                    }
                }

                success = true;
            }
            return success;
        }

        /// <summary>
        /// Copies the first 160 columns of row devIndex and writes them from address 0 with
        /// read-back. devsReg needs at least 160 columns; an IndexOutOfRangeException, like any
        /// other exception here, is swallowed and gives false.
        /// </summary>
        private static bool Write1260RegRam(byte slaveAddress, int devIndex, byte[,] devsReg)
        {
            var success = false;
            try
            {
                ClassI2cDevice i2cDevice;
                if (ClassDongle.GetSelectedAdmDevice(slaveAddress, out i2cDevice))
                {
                    var regData = new byte[160];
                    for (var i = 0; i < 160; i++)
                    {
                        regData[i] = devsReg[devIndex, i];
                    }
                    i2cDevice.SmbusWriteReadback(0, ref regData);
                    success = true;
                }
            }
            catch
            {
            }
            return success;
        }

        /// <summary>
        /// Splits value into regWidth / 8 little-endian bytes (16-bit 0x3412 sends 0x12, 0x34) and
        /// writes them with read-back. value is then rebuilt from regData, which the read-back may
        /// have replaced. On an exception, value keeps the caller's number and false is returned.
        /// </summary>
        private static bool Write1260RegRam(byte i2cAddress, ushort regAddress, byte regWidth, ref uint value)
        {
            var success = false;
            try
            {
                ClassI2cDevice i2cDevice;
                if (ClassDongle.GetSelectedAdmDevice(i2cAddress, out i2cDevice))
                {
                    var temp = value;
                    var regData = new byte[regWidth >> 3];
                    for (var i = 0; i < regData.Length; i++)
                    {
                        regData[i] = (byte)temp;
                        temp >>= 8;
                    }
                    i2cDevice.SmbusWriteReadback(regAddress, ref regData);

                    //Calc returned register data
                    var tt = 0u;
                    for (var i = 0; i < regData.Length; i++)
                    {
                        tt += (uint)regData[i] << (8 * i);
                    }
                    value = tt;

                    success = true;
                }
            }
            catch
            {
            }

            return success;
        }

        /// <summary>
        /// MFR_REVISION is built as version.revision in hex. Bytes 159 and 158 form a little-endian
        /// version and byte 157 is the revision, so 0x01, 0x02 and 0x03 in bytes 159, 158 and 157
        /// give "102.3". A failed or CRC-mismatched EEPROM read leaves the field unchanged.
        /// </summary>
        public static void Read1260ConfigurationVersion(DataSetPrj.DeviceRow device)
        {
            byte[] data;
            if (Read1260RegEeprom((byte)device.I2C_ADDRESS, out data))
            {
                var versionNum = (data[159] << 8) + data[158];
                var revisionNum = data[157];
                device.MFR_REVISION = versionNum.ToString("X") + "." + revisionNum.ToString("X");
            }
        }

        /// <summary>
        /// Reads the 160-byte register image at 0xF800 under Adm1260BBHalt and compares its crc16
        /// with the little-endian CRC stored at 0xF900-0xF901. Those two bytes are also the first
        /// bytes of the 128-byte block that Read1260UserEeprom reads and Program1260 writes from
        /// devsUserData. The next two bytes, 0xF902-0xF903, hold the sequence CRC that
        /// Read1260SeqEeprom checks.
        /// </summary>
        public static bool Read1260RegEeprom(byte slaveAddress, out byte[] data)
        {
            data = null;
            var success = false;
            ClassI2cDevice i2cDevice;
            if (ClassDongle.GetSelectedAdmDevice(slaveAddress, out i2cDevice))
            {
                using (new Adm1260BBHalt(i2cDevice))
                {
                    i2cDevice.SmbusRead(0xF800, 8 * 20, out data); //Read registers

                    var calcCRC = ClassStatic.crc16(data);

                    //Read CRC
                    byte[] crcBytes;
                    i2cDevice.SmbusRead(0xF900, 2, out crcBytes);
                    var oldCRC = (ushort)((crcBytes[1] << 8) + crcBytes[0]);

                    success = calcCRC == oldCRC;
                }
            }
            return success;
        }

        /// <summary>
        /// Reads 128 bytes from 0xF900. The first bytes hold the register and sequence CRCs, and
        /// bytes 64-127 hold the UTF-16 user text.
        /// </summary>
        public static bool Read1260UserEeprom(byte slaveAddress, out byte[] data)
        {
            data = null;
            var success = false;
            ClassI2cDevice i2cDevice;
            if (ClassDongle.GetSelectedAdmDevice(slaveAddress, out i2cDevice))
            {
                using (new Adm1260BBHalt(i2cDevice))
                {
                    i2cDevice.SmbusRead(0xF900, Adm1260_UserSettingsSize * 2, out data); //Read registers
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// Bit 0 of register 0x90 and bit 0 of register 0x93 stay set for the whole read and are
        /// restored on disposal, in reverse order. The 512-byte sequence image at 0xFA00 is hashed
        /// with crc16 and compared with the little-endian CRC at 0xF902-0xF903, which is read under
        /// a separate Adm1260BBHalt scope.
        /// </summary>
        public static bool Read1260SeqEeprom(byte slaveAddress, out byte[] data)
        {
            data = null;
            var success = false;
            ClassI2cDevice i2cDevice;
            if (ClassDongle.GetSelectedAdmDevice(slaveAddress, out i2cDevice))
            {
                using (new Adm1260BitSetRestore(i2cDevice, 0x90, 0))
                {
                    using (new Adm1260BitSetRestore(i2cDevice, 0x93, 0))
                    {
                        i2cDevice.SmbusRead(0xFA00, 0x200, out data);

                        // Calculate CRC
                        var calcCRC = ClassStatic.crc16(data);

                        using (new Adm1260BBHalt(i2cDevice))
                        {
                            //Read CRC
                            byte[] crcBytes;
                            i2cDevice.SmbusRead(0xF902, 2, out crcBytes);
                            var oldCRC = (ushort)((crcBytes[1] << 8) + crcBytes[0]);

                            success = calcCRC == oldCRC;
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// devsData must hold three tables in this order: register images, sequence images and user
        /// images, each indexed by devIndex. Returns false if the device is not selected or
        /// anything throws, and exceptions are swallowed. The progress bar is hidden in finally
        /// only if it was started.
        /// </summary>
        public static bool Program1260(int devIndex, int i2cDevAddress, List<byte[,]> devsData)
        {
            var success = false;
            var stopProgressBar = false;

            var devsReg = devsData[0];
            var devsSeq = devsData[1];
            var devsUserData = devsData[2];

            try
            {
                ClassI2cDevice i2cDev;
                if (!ClassDongle.GetSelectedAdmDevice(i2cDevAddress, out i2cDev))
                    return success;

                using (new Adm1260BitSetRestore(i2cDev, 0x90, 0))
                {
                    using (new Adm1260BitSetRestore(i2cDev, 0x90, 2))
                    {
                        using (new Adm1260BBHalt(i2cDev))
                        {
                            // The progress range 0-24 has 25 positions: register pages report 0-4,
                            // user pages 5-8 and sequence pages 9-24.
                            ClassStatic.InitProgress(0, 24, String.Format("Programming register EEPROM@{0:X2} ...", i2cDevAddress));
                            stopProgressBar = true;

                            // Each of the five 32-byte register pages (0xF800-0xF89F, 160 bytes)
                            // is addressed, sent 0xFE and given a delay of 25 before any byte is
                            // written. EraseDeviceBlackboxRecord uses the same per-page steps for
                            // the blackbox pages.
                            for (var page = 0; page < 5; page++)
                            {
                                i2cDev.SmbusWrite((ushort)(0xF800 + page * 32));
                                i2cDev.SmbusWrite(0xFE);

                                ClassStatic.Delay(25);
                            }

                            // Bytes are written one at a time at their full address, with a delay
                            // of 2 after each. Byte b of page r comes from column r * 32 + b.
                            for (var r = 0; r < 5; r++)
                            {
                                for (var b = 0; b < 32; b++)
                                {
                                    i2cDev.SmbusWrite((ushort)(0xF800 + r * 32 + b), devsReg[devIndex, (r * 32) + b]);
                                    ClassStatic.Delay(2);
                                }

                                ClassStatic.SetProgressValue(r);
                            }

                            // user set EEPROM
                            ClassStatic.SetProgressText(String.Format("Programming user EEPROM@{0:X2} ...", i2cDevAddress));
                            // Four 32-byte user pages starting at 0xF900 cover 128 bytes. They
                            // include 0xF900-0xF901, the CRC Read1260RegEeprom checks, and
                            // 0xF902-0xF903, the CRC Read1260SeqEeprom checks. Whatever
                            // devsUserData holds in columns 0-3 therefore becomes the CRCs those
                            // reads compare against.
                            for (var p = 0; p < 4; p++)
                            {
                                i2cDev.SmbusWrite((ushort)(0xF900 + p * 32));
                                i2cDev.SmbusWrite(0xFE);

                                ClassStatic.Delay(25);
                            }

                            for (var r = 0; r < 4; r++)
                            {
                                for (var b = 0; b < 32; b++)
                                {
                                    i2cDev.SmbusWrite((ushort)(0xF900 + r * 32 + b), devsUserData[devIndex, (r * 32) + b]);
                                    ClassStatic.Delay(2);
                                }
                                ClassStatic.SetProgressValue(5 + r);
                            }
                        }

                        // The sequence stage runs after the Adm1260BBHalt scope has ended, but
                        // still inside both 0x90 bit scopes, and with bit 0 of register 0x93
                        // cleared for its whole duration.
                        ClassStatic.SetProgressText(String.Format("Programming sequence EEPROM@{0:X2} ...", i2cDevAddress));
                        using (new Adm1260BitSetClr(i2cDev, 0x93, 0))
                        {
                            // 16 pages × 32 bytes = 512 bytes from 0xFA00, the same span
                            // Read1260SeqEeprom reads.
                            for (var page = 0; page < 16; page++)
                            {
                                i2cDev.SmbusWrite((ushort)(0xFA00 + page * 32));
                                i2cDev.SmbusWrite(0xFE);

                                ClassStatic.Delay(25);
                            }
                            for (var r = 0; r < 16; r++)
                            {
                                for (var b = 0; b < 32; b++)
                                {
                                    i2cDev.SmbusWrite((ushort)(0xFA00 + r * 32 + b), devsSeq[devIndex, (r * 32) + b]);
                                    ClassStatic.Delay(2);
                                }
                                ClassStatic.SetProgressValue(9 + r);
                            }
                        }
                    }
                }
                success = true;
            }
            catch
            {
                success = false;
            }
            finally
            {
                ClassStatic.HideProgress(stopProgressBar);
            }

            return success;
        }

        /// <summary>
        /// Sends a fixed series of byte writes to registers 0xDA, 0xDB and 0x93 while bit 0 of
        /// register 0x90 is set, then waits 100. The writes keep the order shown. Any exception is
        /// swallowed and gives false.
        /// </summary>
        private static bool Restart1260Sequence(ClassI2cDevice i2cDev)
        {
            bool success = false;
            try
            {
                // STOP SEQ_ON Disable Interrupt
                using (new Adm1260BitSetRestore(i2cDev, 0x90, 0))
                {
                    i2cDev.SmbusWrite(0xDA, 0x27);
                    i2cDev.SmbusWrite(0xDA, 0x10);
                    i2cDev.SmbusWrite(0xDB, 0x01);

                    // Auto-Reset off
                    i2cDev.SmbusWrite(0x93, 0x00);

                    // Restart
                    i2cDev.SmbusWrite(0xDA, 0x00);
                    ClassStatic.Delay(100);
                }
                success = true;
            }
            catch
            {
            }
            return success;
        }

        /// <summary>
        /// Send SMBus Jump message to all devices with write operation
        /// </summary>
        /// <param name="project">The project holding all device information</param>
        /// <returns>true if success</returns>
        public static bool Send1260SmbusJumpMessage(this DataSetPrj project)
        {
            // Only 1260 devices whose register 0x56 has low nibble 1 get bit 2 of register 0x93
            // set. The result is the outcome for the last such device, or false if none match. An
            // exception ends the loop, skips the remaining devices, and returns the result so far.
            var success = false;
            try
            {
                foreach (var devRow in project.Device)
                {
                    ClassI2cDevice i2cDev;
                    if (ClassDongle.GetSelectedAdmDevice(devRow, out i2cDev))
                    {
                        if (devRow.isAdm1260Compatible())
                        {
                            byte[] data;
                            i2cDev.SmbusRead(0x56, 1, out data);
                            if ((data[0] & 0x0F) == 0x01)
                                success = Set1260RegBit(i2cDev, 0x93, 2);
                        }
                    }
                }
            }
            catch
            {
            }
            return success;
        }

        /// <summary>
        /// Convenience overload that discards both captured register values.
        /// </summary>
        public static bool Set1260RegBit(ClassI2cDevice i2cDevice, int regAddress, int regBit)
        {
            byte regValueBeforeSet;
            byte regValueAfterSet;

            return Set1260RegBit(i2cDevice, regAddress, regBit, out regValueBeforeSet, out regValueAfterSet);
        }

        public static bool Set1260RegBit(ClassI2cDevice i2cDevice, int regAddress, int regBit, out byte regValueBeforeSet)
        {
            byte regValueAfterSet;

            return Set1260RegBit(i2cDevice, regAddress, regBit, out regValueBeforeSet, out regValueAfterSet);
        }

        /// <summary>
        /// Read-modify-write of a single byte. The original value is returned in regValueBeforeSet,
        /// the bit is ORed in and written with read-back, and regValueAfterSet holds what the
        /// device returned; for example, 0x04 with bit 0 becomes 0x05. Exceptions give false, and
        /// regValueBeforeSet then holds the read byte if the read succeeded, or 0 if it did not.
        /// </summary>
        public static bool Set1260RegBit(ClassI2cDevice i2cDevice, int regAddress, int regBit, out byte regValueBeforeSet, out byte regValueAfterSet)
        {
            var success = false;
            regValueBeforeSet = regValueAfterSet = 0;

            try
            {
                var regData = (byte[])null;
                i2cDevice.SmbusRead((ushort)regAddress, 1, out regData);
                regValueBeforeSet = regData[0];
                regData[0] |= (byte)(1 << regBit);
                i2cDevice.SmbusWriteReadback((ushort)regAddress, ref regData);

                regValueAfterSet = regData[0];

                success = true;
            }
            catch
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Does not read the register; it works from the caller's regValue by subtracting the
        /// masked bit. That clears the bit when it is set and leaves the byte unchanged when it is
        /// clear; for example, regValue 0x07 with bit 1 gives 0x05. A bit number of 8 or more masks
        /// nothing within a byte, so regValue is written unchanged.
        /// </summary>
        public static bool Clear1260RegBit(ClassI2cDevice i2cDev, int regAddress, int RegBit, byte regValue)
        {
            var success = false;

            try
            {
                var tempValue = (byte)((1 << RegBit) & regValue);
                var regData = new byte[1] { (byte)(regValue - tempValue) };
                i2cDev.SmbusWriteReadback((ushort)regAddress, ref regData);
                success = true;
            }
            catch
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Writes a whole byte back with read-back, such as a regValueBeforeSet captured by
        /// Set1260RegBit.
        /// </summary>
        public static bool Restore1260RegBit(ClassI2cDevice i2cDev, int regAddress, byte regValue)
        {
            var success = false;

            try
            {
                var regData = new byte[] { regValue };
                i2cDev.SmbusWriteReadback((ushort)regAddress, ref regData);
                success = true;
            }
            catch
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// CurrentPhysicalStateIndex is -1 when no device is selected, and otherwise the low six
        /// bits of register 0xE9 (0-63). Read exceptions are not caught, so the field stays at -1
        /// when one is thrown.
        /// </summary>
        public static void Get1260CurrentStateIndex(this DataSetPrj.DeviceRow devRow)
        {
            devRow.CurrentPhysicalStateIndex = -1;
            ClassI2cDevice i2cDevice;
            if (ClassDongle.GetSelectedAdmDevice(devRow, out i2cDevice))
            {
                byte[] data;
                i2cDevice.SmbusRead(0xE9, 1, out data);
                devRow.CurrentPhysicalStateIndex = data[0] & 0x3F;
            }
        }

        #endregion

        #region --------------- ADM1266 ---------------

        /// <summary>
        /// Returns false when no device is selected, and a failed PMBus read throws with the device
        /// address in the message. Bytes are combined least significant first, so a reply of 0x34
        /// then 0x12 for a 16-bit register gives 0x1234.
        /// </summary>
        private static bool Read1266RegRam(byte i2cAddress, ushort regAddress, byte regWidth, out uint value)
        {
            value = 0;
            ClassI2cDevice i2cDevice;
            if (ClassDongle.GetSelectedAdmDevice(i2cAddress, out i2cDevice))
            {
                var length = regWidth >> 3;
                byte[] regValue;
                if (!i2cDevice.PmbusRead(regAddress, length, out regValue))
                    throw new Exception(String.Format(Resources.ErrMsgFailedToReadRegisterFrom, i2cAddress));

                for (var i = 0; i < length; i++)
                {
                    value += (uint)regValue[i] << ((i) * 8);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same little-endian split as the 1260 writer. When readAfterWriting is false,
        /// the caller's value is left as it was sent. Any exception is swallowed and gives false
        /// without updating value.
        /// </summary>
        private static bool Write1266RegRam(byte i2cAddress, ushort regAddress, byte regWidth, ref uint value, bool readAfterWriting = true)
        {
            var success = false;
            try
            {
                ClassI2cDevice i2cDevice;
                if (ClassDongle.GetSelectedAdmDevice(i2cAddress, out i2cDevice))
                {
                    var temp = value;
                    var regData = new byte[regWidth >> 3];
                    for (var i = 0; i < regData.Length; i++)
                    {
                        regData[i] = (byte)temp;
                        temp >>= 8;
                    }

                    //Write register data
                    i2cDevice.PmbusWrite(regAddress, regData, true);

                    if (readAfterWriting)
                    {
                        //Read register data
                        i2cDevice.PmbusRead(regAddress, regWidth >> 3, out regData);

                        //Calc returned register data
                        var tt = 0u;
                        for (var i = 0; i < regData.Length; i++)
                        {
                            tt += (uint)regData[i] << (8 * i);
                        }
                        value = tt;
                    }

                    success = true;
                }
            }
            catch
            {
            }

            return success;
        }

        /// <summary>
        /// Read 1266 settings. We directly read flash. 
        /// </summary>
        /// <param name="device">The device's settings to be read</param>
        /// <param name="data">The settings</param>
        public static void Read1266SysCommonConfigFromFlash(ClassI2cDevice device, out byte[] data)
        {
            // Reads 255 bytes at flash offset 0 using command 215 (0xD7), with the header 0xD7,
            // 0x03, length, offset low, offset high. The first two bytes form the stored total
            // length, which must be above 255 and at most 2048, otherwise the method throws. The
            // 255 bytes read are returned as data.
            data = null;
            byte blockSize = Adm1266_CommonConfigSize;
            if (!device.PmbusRead(215, blockSize, out data, new byte[] { 0xD7, 0x03, blockSize, 0, 0 }))
                throw new Exception(String.Format("Failed to read system config header from 0x{0:X2}", device.address));

            //Check length
            int length = data[0] + (data[1] << 8);
            if (length > Adm1266_MaxConfigSize || length <= Adm1266_CommonConfigSize)
                throw new Exception(String.Format("System config length is invalid in 0x{0:X2}.", device.address));
        }

        /// <summary>
        /// Rebuilds one project image from the config flash of every project device. For each
        /// device, the 32-byte header is checked for length, format version and device count, and
        /// the full config is read in chunks and CRC-checked. Then the project name is taken from
        /// one device, and the config bodies are joined in chain order. orderedDevices maps each
        /// stored chain index to the device row it was read from.
        /// </summary>
        public static void Read1266SysConfigFromFlash(out byte[] data, out DataSetPrj.DeviceRow[] orderedDevices, out string fileName)
        {
            data = null;
            orderedDevices = new DataSetPrj.DeviceRow[ClassStatic.DbWrapper.DsPrj.Device.Count];
            fileName = null;
            var devsProjData = new Dictionary<int, byte[]>();

            byte[] readData = null;
            for (var i = 0; i < ClassStatic.DbWrapper.DsPrj.Device.Count; i++)
            {
                var devRow = ClassStatic.DbWrapper.DsPrj.Device[i];
                ClassI2cDevice device;
                if (ClassDongle.GetSelectedAdmDevice(devRow, out device))
                {
                    byte[] dataRead;
                    if (!device.PmbusRead(215, 32, out dataRead, new byte[] { 0xD7, 0x03, 32, 0, 0 }))
                        throw new Exception(String.Format("Failed to read configuration data from @{0:X2}.", device.address));

                    //Check length
                    int length = dataRead[0] + (dataRead[1] << 8);
                    if (length > Adm1266_MaxConfigSize || length <= Adm1266_CommonConfigSize)
                        throw new Exception(String.Format("Wrong configuration data length in device @{0:X2}.", device.address));

                    //Check version
                    var version = dataRead[21] << 8;
                    var curVersion = 0x0A00;
                    if (version != curVersion)
                    {
                        // Project version is older than the current one
                        if (version < curVersion)
                        {
                            var guiVersion = String.Empty;
                            foreach (var pair in ClassStatic.SupportedAdm1266HexData)
                            {
                                // >> binds tighter than &, so this expression is byte 21 again.
                                if (pair.Value.Contains(version >> 8 & 0xFF))
                                    guiVersion += guiVersion.Equals(String.Empty) ? pair.Key : ", " + pair.Key;
                            }

                            if (guiVersion.Equals(String.Empty))
                                throw new Exception(String.Format(Resources.ErrMsgRecoverGuiVersionEmptyProject, version));
                            else
                                throw new Exception(String.Format(Resources.ErrMsgRecoverOldProject, guiVersion));
                        }
                        else if (version > curVersion)
                        {
                            // Project version is newer than the current one
                            throw new Exception(String.Format(Resources.ErrMsgRecoverNewerProject, version));
                        }
                    }

                    //Check device number
                    int devNumber = (dataRead[2] >> 4) + 1;
                    if (devNumber > ClassStatic.DbWrapper.DsPrj.Device.Count)
                        throw new Exception(String.Format("There is {0} device(s) missing.", devNumber - ClassStatic.DbWrapper.DsPrj.Device.Count));
                    else if (devNumber < ClassStatic.DbWrapper.DsPrj.Device.Count)
                        throw new Exception(String.Format("Found {0} devices but saved device number is {1}", ClassStatic.DbWrapper.DsPrj.Device.Count, devNumber));

                    int devIndex = dataRead[2] & 0x0F;
                    orderedDevices[devIndex] = devRow;

                    readData = new byte[length];
                    int currentReadPos = 0;
                    // Reads in chunks of at most 128 bytes and sends each offset little-endian, so
                    // a 400-byte config takes 128, 128, 128 and 16. Afterwards, ClassStatic.crc8
                    // over the whole buffer must equal its last byte, or the config is reported as
                    // corrupted.
                    while (length > 0)
                    {
                        var readLength = length > 128 ? 128 : length;

                        if (!device.PmbusRead(215, readLength, out dataRead, new byte[] { 0xD7, 0x03, (byte)readLength, (byte)(currentReadPos & 0xFF), (byte)(currentReadPos >> 8) }))
                            throw new Exception(String.Format("Failed to read configuration data from @{0:X2}.", device.address));

                        Array.Copy(dataRead, 0, readData, currentReadPos, readLength);

                        currentReadPos += readLength;
                        length -= readLength;
                    }

                    //Data integrity check: check CRC
                    if (ClassStatic.crc8(readData) != readData.Last())
                        throw new Exception(String.Format("Corrupted configuration data in @{0:X2}.", device.address));

                    // Keyed by chain index, so two devices that report the same index make Add
                    // throw ArgumentException.
                    devsProjData.Add(readData[2] & 0x0F, readData);
                }
            }

            // The name comes from whichever entry the dictionary enumerates first. Byte 28 holds
            // the name's UTF-8 length, and the text starts at byte 29.
            foreach (var pair in devsProjData)
            {
                //Get project name
                var length = pair.Value[28];
                fileName = Encoding.UTF8.GetString(pair.Value, 29, length);
                break;
            }

            //Data length in bytes
            var dataLength = 0;
            // Each device contributes its stored length minus the 255 common bytes and the
            // trailing CRC byte. Example: lengths 400 and 300 give 144 + 44 = 188 bytes.
            foreach (var pair in devsProjData)
            {
                dataLength += pair.Value[0] + (pair.Value[1] << 8) - Adm1266_CommonConfigSize - 1 ; //remove the data for device number and CRC(1 byte)
            }
            data = new byte[dataLength];
            
            var byteOffset = 0;
            // Devices are copied in chain-index order from 0 to count - 1, so every index must be
            // present. A device that could not be selected leaves its index missing, and
            // devsProjData[i] then throws KeyNotFoundException.
            for (var i = 0; i < ClassStatic.DbWrapper.DsPrj.Device.Count; i++)
            {
                var configDataLength = devsProjData[i][0] + (devsProjData[i][1] << 8) - Adm1266_CommonConfigSize - 1;
                for (var j = 0; j < configDataLength; j++)
                {
                    data[byteOffset++] = devsProjData[i][j + Adm1266_CommonConfigSize];
                }
            }
        }

        public static void Read1266UserDataFromFlash(byte slaveAddress, out byte[] userData)
        {
            // Leaves userData null when no device is selected. The stored length includes a 2-byte
            // length prefix and a trailing CRC, and it may be at most 0x43. After the chunked read
            // and the CRC check, the prefix and CRC are dropped, so a length of 67 gives 64 bytes.
            // A stored length of 0 makes data.Last() throw InvalidOperationException.
            userData = null;

            ClassI2cDevice device;
            if (ClassDongle.GetSelectedAdmDevice(slaveAddress, out device))
            {
                byte[] dataRead;
                if (!device.PmbusRead(0xE3, 16, out dataRead, new byte[] { 0xE3, 0x03, 0x10, 0, 0 }))
                    throw new Exception(String.Format(Resources.ErrMsgFailedToReadUserData, device.address));

                //Check length
                int length = dataRead[0] + (dataRead[1] << 8);
                if (length > 0x43)
                    throw new Exception(String.Format("Wrong user data length in device @{0:X2}.", device.address));

                var data = new byte[length];
                int currentReadPos = 0;
                while (length > 0)
                {
                    var readLength = length > 128 ? 128 : length;

                    if (!device.PmbusRead(0xE3, readLength, out dataRead, new byte[] { 0xE3, 0x03, (byte)readLength, (byte)(currentReadPos & 0xFF), (byte)(currentReadPos >> 8) }))
                        throw new Exception(String.Format(Resources.ErrMsgFailedToReadUserData, device.address));

                    Array.Copy(dataRead, 0, data, currentReadPos, readLength);

                    currentReadPos += readLength;
                    length -= readLength;
                }
                //Data integrity check: check CRC
                if (ClassStatic.crc8(data) != data.Last())
                    throw new Exception(String.Format("Corrupted user data in @{0:X2}.", device.address));

                userData = new byte[data.Length - 3];
                Array.Copy(data, 2, userData, 0, userData.Length);
            }
        }

        /// <summary>
        /// Read configuration for logic block including soft fault and logic formulas
        /// </summary>
        /// <param name="slaveAddress">Device address</param><param name="logicData">Configuration data</param>
        public static void Read1266LogicFromFlash(byte slaveAddress, out byte[] logicData)
        {
            // Follows the same header, chunked-read and CRC pattern as the user data, but on
            // command 0xE0, with Adm1266_MaxStepCount (1024) as the length limit. The returned
            // logicData is the stored length minus 3 bytes, and it stays null when no device is
            // selected.
            logicData = null;

            ClassI2cDevice device;
            if (ClassDongle.GetSelectedAdmDevice(slaveAddress, out device))
            {
                byte[] dataRead;
                if (!device.PmbusRead(0xE0, 16, out dataRead, new byte[] { 0xE0, 0x03, 0x10, 0, 0 }))
                    throw new Exception(String.Format("Failed to read logic data from @{0:X2}", slaveAddress));

                //Check length
                int length = dataRead[0] + (dataRead[1] << 8);
                if (length > Adm1266_MaxStepCount)
                    throw new Exception(String.Format("Wrong logic data length in @{0:X2}", slaveAddress));

                var data = new byte[length];
                int currentReadPos = 0;
                while (length > 0)
                {
                    var readLength = length > 128 ? 128 : length;

                    if (!device.PmbusRead(0xE0, readLength, out dataRead, new byte[] { 0xE0, 0x03, (byte)readLength, (byte)(currentReadPos & 0xFF), (byte)(currentReadPos >> 8) }))
                        throw new Exception(String.Format("Failed to read logic data from @{0:X2}", slaveAddress));

                    Array.Copy(dataRead, 0, data, currentReadPos, readLength);

                    currentReadPos += readLength;
                    length -= readLength;
                }
                //Data integrity check: check CRC
                if (ClassStatic.crc8(data) != data.Last())
                    throw new Exception(String.Format("Corrupted logic data in @{0:X2}", slaveAddress));

                logicData = new byte[data.Length - 3];
                Array.Copy(data, 2, logicData, 0, logicData.Length);
            }
        }

        /// <summary>
        /// Read manufacture info from 1266 flash.
        /// </summary>
        /// <param name="devices">Devices the information to be read from.</param>
        public static void Read1266ManufactureInfoFromFlash(DataSetPrj.DeviceRow[] devices)
        {
            // For each selectable device, six commands are read as 64 bytes each. Any failed read
            // throws at once, leaving earlier devices and fields already updated. Each pass
            // changes only the column that matches its command; the other columns are assigned
            // their own values again.
            foreach (var deviceRow in devices)
            {
                ClassI2cDevice device;
                if (ClassDongle.GetSelectedAdmDevice(deviceRow, out device))
                {
                    var cmds = new List<Adm1266PmbusCmdCode>();
                    cmds.Add(Adm1266PmbusCmdCode.MfrID);
                    cmds.Add(Adm1266PmbusCmdCode.MfrDate);
                    cmds.Add(Adm1266PmbusCmdCode.MfrLocation);
                    cmds.Add(Adm1266PmbusCmdCode.MfrModel);
                    cmds.Add(Adm1266PmbusCmdCode.MfrRev);
                    cmds.Add(Adm1266PmbusCmdCode.MfrSerial);
                    foreach (var cmd in cmds)
                    {
                        byte[] dataRead;
                        if (device.PmbusRead((ushort)cmd, Adm1266_MfrInfo_Length, out dataRead, new byte[] { (byte)cmd, 0x03, Adm1266_MfrInfo_Length, 0, 0 }))
                        {
                            // Cutting at the first zero byte means a field of all zeros decodes to
                            // an empty string.
                            dataRead = dataRead.TakeWhile(r => r != 0).ToArray();
                            deviceRow.MFR_ID = cmd == Adm1266PmbusCmdCode.MfrID ? (dataRead == null ? String.Empty : Encoding.UTF8.GetString(dataRead)) : deviceRow.MFR_ID;
                            deviceRow.MFR_LOCATION = cmd == Adm1266PmbusCmdCode.MfrLocation ? (dataRead == null ? String.Empty : Encoding.UTF8.GetString(dataRead)) : deviceRow.MFR_LOCATION;
                            deviceRow.MFR_MODEL = cmd == Adm1266PmbusCmdCode.MfrModel ? (dataRead == null ? String.Empty : Encoding.UTF8.GetString(dataRead)) : deviceRow.MFR_MODEL;
                            deviceRow.MFR_REVISION = cmd == Adm1266PmbusCmdCode.MfrRev ? (dataRead == null ? String.Empty : Encoding.UTF8.GetString(dataRead)) : deviceRow.MFR_REVISION;
                            deviceRow.MFR_SERIAL = cmd == Adm1266PmbusCmdCode.MfrSerial ? (dataRead == null ? String.Empty : Encoding.UTF8.GetString(dataRead)) : deviceRow.MFR_SERIAL;

                            // The date is tried first as six-digit yyMMdd, then with general
                            // invariant parsing, and falls back to the current UTC time. The parse
                            // calls use AssumeUniversal without AdjustToUniversal, so a parsed
                            // value comes back converted to local time, while the fallbacks are in
                            // UTC.
                            if (cmd == Adm1266PmbusCmdCode.MfrDate)
                            {
                                if (dataRead == null)
                                    deviceRow.MFR_DATE = DateTime.Now.ToUniversalTime();
                                else
                                {
                                    var str = Encoding.UTF8.GetString(dataRead);
                                    try
                                    {
                                        deviceRow.MFR_DATE = DateTime.ParseExact(str, "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            deviceRow.MFR_DATE = DateTime.Parse(str, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                                        }
                                        catch
                                        {
                                            deviceRow.MFR_DATE = DateTime.Now.ToUniversalTime();
                                        }
                                    }
                                }
                            }
                        }
                        else
                            throw new Exception(String.Format("Failed to read back manufacture info from 0x{0:X2}", deviceRow.I2C_ADDRESS));
                    }
                }
            }
        }

        /// <summary>
        /// Read resister values from device, used in calculation for regulation
        /// </summary>
        /// <param name="project">Project including devices' information</param>
        public static void Read1266ResistorValuesFromFlash(DataSetPrj project)
        {
            // For every pad present on a device, selects its page, reads 15 bytes of command 0xE5,
            // and stores resistor values on the pad, its rail and the rail's margin DAC pad. A
            // failed read silently skips that pad. The page stays at the last pad processed.
            var devices = project.Device.ToArray();
            for (var j = 0; j < devices.Length; j++)
            {
                var device = devices[j];

                ClassI2cDevice i2cDevice;
                if (ClassDongle.GetSelectedAdmDevice(device, out i2cDevice))
                {
                    var pads = new List<DataSetPrj.PadRow>();
                    // The list always has 17 slots: VH1-VH4 at indices 0-3 and VP1-VP13 at 4-16.
                    // Pads missing from the project stay null, so each index still equals the page
                    // number written below.
                    for (int k = 1; k <= Adm1266_VH_PadsNumber; k++)
                    {
                        var pad = project.Pad.FirstOrDefault(r => r.HWNAME == "VH" + k && r.DEVICE_ID == device.ID);
                        pads.Add(pad);
                    }

                    for (int k = 1; k <= Adm1266_VP_PadsNumber; k++)
                    {
                        var pad = project.Pad.FirstOrDefault(r => r.HWNAME == "VP" + k && r.DEVICE_ID == device.ID);
                        pads.Add(pad);
                    }

                    for (int k = 0; k < pads.Count(); k++)
                    {
                        if (pads[k] == null)
                            continue;
                        
                        // Command 0x00 is the PMBus PAGE command; it selects pad k before the
                        // per-pad read.
                        i2cDevice.PmbusWrite(0x00, new byte[] { (byte)k }, true);

                        byte[] rxData;

                        if (i2cDevice.PmbusRead(0xE5, 15, out rxData, new byte[] { 0xE5, 0x03, 0xFF, 0, 0 }))
                        {
                            int value;
                            // Each value is a 15-bit little-endian mantissa scaled by 2 raised to
                            // the following byte read as signed. Example: bytes 0x10, 0x00, 0xFE
                            // give 16 × 2^-2 = 4. Bit 15 of the first word only chooses the
                            // EXT_RES_DIV text.
                            value = (rxData[0] | rxData[1] << 8);

                            pads[k].EXT_RES_DIV = (value & 0b1000_0000_0000_0000) == 0 ? "Direct Connection" : "Through a Resistor Divider";
                            value &= 0b0111_1111_1111_1111;
                            pads[k].EXT_RTOP = value * Math.Pow(2, (sbyte)rxData[2]);
                            value = (rxData[3] | rxData[4] << 8) & 0b0111_1111_1111_1111;
                            pads[k].EXT_RBOT = value * Math.Pow(2, (sbyte)rxData[5]);

                            if (!pads[k].IsNotAssignedToRailMonitor)
                            {
                                // First() throws if the pad is marked as monitoring a rail but no
                                // supply rail refers to it.
                                var supplyRail = pads[k].GetSupplyRailRowsByMONITOR_PAD().First();

                                // Bytes 6-8 and 9-11 hold the rail's feedback top and bottom
                                // resistors. Bytes 12-14 hold the margin DAC pad's series
                                // resistor, which is used only when the rail has a DAC pad.
                                value = (rxData[6] | rxData[7] << 8) & 0b0111_1111_1111_1111;
                                supplyRail.FEEDBACK_TOP_R = value * Math.Pow(2, (sbyte)rxData[8]);
                                value = (rxData[9] | rxData[10] << 8) & 0b0111_1111_1111_1111;
                                supplyRail.FEEDBACK_BOTTOM_R = value * Math.Pow(2, (sbyte)rxData[11]);



                                if (!supplyRail.DacPadIsEmpty)
                                {
                                    value = (rxData[12] | rxData[13] << 8) & 0b0111_1111_1111_1111;
                                    supplyRail.PadRowByMARGIN_DAC_PAD.SERIES_R = value * Math.Pow(2, (sbyte)rxData[14]);
                                }


                            }

                        }
                    }
                }
            }

        }

        /// <summary>
        /// Read fan setting from flash
        /// </summary>
        /// <param name="devices">Device list to be read.</param>
        /// <param name="fanSettings">Settings</param>
        public static void Read1266FanSettingFromFlash(DataSetPrj.DeviceRow[] devices, out Dictionary<DataSetPrj.DeviceRow, List<byte[]>> fanSettings)
        {
            // fanSettings stays null unless at least one device can be selected, so callers must
            // handle null. Each device gets 16 arrays of 24 bytes in fan order. A failed read
            // throws, and a device row listed twice makes Add throw ArgumentException.
            fanSettings = null;
            foreach (var device in devices)
            {
                var devSettings = new List<byte[]>();
                ClassI2cDevice i2cDevice;
                if (ClassDongle.GetSelectedAdmDevice(device, out i2cDevice))
                {
                    //Read setting for each fan
                    for (var i = 0; i < Adm1266_FanCount; i++)
                    {
                        byte[] dataRead;
                        // Unlike the flash reads, this request is four bytes: command 0xE2, 0x02,
                        // the fan index and 0x00.
                        if (i2cDevice.PmbusRead(0xE2, Adm1266_FanConfigDataSize, out dataRead, new byte[] { 0xE2, 0x02, (byte)i, 0x00 }))
                        {
                            devSettings.Add(dataRead);
                        }
                        else
                            throw new Exception(String.Format("Failed to fan settings data from @{0:X2}", i2cDevice.address));
                    }

                    fanSettings = fanSettings == null ? new Dictionary<DataSetPrj.DeviceRow, List<byte[]>>() : fanSettings;
                    fanSettings.Add(device, devSettings);
                }
            }
        }

        /// <summary>
        /// Read sequence. Sequencer, sub-sequencer, actions, steps, rules are included.
        /// </summary>
        /// <param name="slaveAddress">Device address.</param><param name="data">Configuration data</param>
        public static void Read1266SequenceFromFlash(byte slaveAddress, out byte[] data)
        {
            // Unlike the user and logic readers, the returned data keeps the 8-byte header and the
            // trailing CRC byte. data stays null when no device is selected.
            data = null;

            ClassI2cDevice device;
            if (ClassDongle.GetSelectedAdmDevice(slaveAddress, out device))
            {
                byte[] dataRead;
                if (!device.PmbusRead(0xD6, 16, out dataRead, new byte[] { 0xD6, 0x03, 0x10, 0, 0 }))
                    throw new Exception(String.Format("Failed to sequence data from @{0:X2}", device.address));

                //Check length
                int seqActionsCount = dataRead[0];
                int subSeqNumber = dataRead[1];
                int stepsCount = dataRead[2] + (dataRead[3] << 8);
                int rulesCount = dataRead[4] + (dataRead[5] << 8);
                int actionsCount = dataRead[6] + (dataRead[7] << 8);
                int length = 8 + seqActionsCount * 8 + stepsCount * 6 + rulesCount * 4 + actionsCount * 4;
                if (length > Adm1266_MaxSequenceSize)
                    throw new Exception(String.Format("Wrong sequence data length in @{0:X2}", device.address));

                //plus one byte for CRC
                length += 1;

                data = new byte[length];
                int currentReadPos = 0;
                while (length > 0)
                {
                    var readFrom = (ushort)currentReadPos;
                    var readLength = length > 128 ? 128 : length;

                    if (!device.PmbusRead(0xD6, readLength, out dataRead, new byte[] { 0xD6, 0x03, (byte)readLength, (byte)(readFrom & 0xFF), (byte)(readFrom >> 8) }))
                        throw new Exception(String.Format("Failed to sequence data from @{0:X2}", device.address));

                    Array.Copy(dataRead, 0, data, currentReadPos, readLength);

                    currentReadPos += readLength;
                    length -= readLength;
                }
                //Data integrity check: check CRC
                if (ClassStatic.crc8(data) != data.Last())
                    throw new Exception(String.Format("Corrupted sequence data in @{0:X2}", device.address));
            }
        }

        /// <summary>
        /// Returns -1 when no device is selected or the read fails. Otherwise returns the
        /// little-endian 16-bit value of command 0xD9.
        /// </summary>
        public static int Get1266CurrentStepIndex(byte i2cAddress)
        {
            byte[] regValue = null;
            var result = -1;
            ClassI2cDevice i2cDevice;
            if (ClassDongle.GetSelectedAdmDevice(i2cAddress, out i2cDevice))
            {
                if (i2cDevice.PmbusRead(0xD9, 2, out regValue))
                {
                    result = regValue[0] + (regValue[1] << 8);
                }
            }

            return result;
        }

        /// <summary>
        /// Refuses devices in boot mode, has ClassCompiler generate the device's hex image in
        /// memory, and programs it with Program1266Hex. Exceptions are logged and give false. The
        /// progress bar is started only once the image exists and is hidden in finally.
        /// </summary>
        public static bool Program1266(int devIndex, int i2cDevAddress, List<byte[,]> devsData)
        {
            var success = false;
            var stopProgressBar = false;

            try
            {
                ClassI2cDevice i2cDev;
                if (ClassDongle.GetSelectedAdmDevice(i2cDevAddress, out i2cDev))
                {
                    //First, check if device is in boot mode
                    if (i2cDev.GetAdmChipInfoFromHw(false).IsInBootMode())
                        return false;

                    var stream = new MemoryStream();
                    var streamWriter = new StreamWriter(stream);
                    if (!ClassCompiler.Generate1266HexFile(streamWriter, devIndex, devsData))
                        return false;
                    // Flush moves the buffered text into the MemoryStream, and setting Position to
                    // 0 rewinds it so the reader starts at the first line.
                    streamWriter.Flush();
                    stream.Position = 0;

                    ClassStatic.InitProgress(0, 100, String.Format("Writing register settings @{0:X2} ...", i2cDev.address));
                    stopProgressBar = true;

                    // p runs from 0 up to just below 1, giving progress 0-99. The text changes
                    // only for the listed commands; for any other command the last message stays.
                    Action<decimal, ushort> callback = (p, cmd) =>
                    {
                        ClassStatic.SetProgressValue((int)(p * 100));
                        string msg = null;
                        switch ((Adm1266PmbusCmdCode)cmd)
                        {
                            case Adm1266PmbusCmdCode.StoreUserAll:
                                msg = String.Format("Programming register settings @{0:X2}...", i2cDev.address);
                                break;
                            case Adm1266PmbusCmdCode.AbCfg:
                                msg = String.Format("Programming AB configuration @{0:X2}...", i2cDev.address);
                                break;
                            case Adm1266PmbusCmdCode.SysCfg:
                                msg = String.Format("Programming project configuration @{0:X2} ...", i2cDev.address);
                                break;
                            case Adm1266PmbusCmdCode.UserData:
                                msg = String.Format("Programming user setttings @{0:X2} ...", i2cDev.address);
                                break;
                            case Adm1266PmbusCmdCode.LogicCfg:
                                msg = String.Format("Programming logic setttings @{0:X2} ...", i2cDev.address);
                                break;
                            case Adm1266PmbusCmdCode.SeqCfg:
                                msg = String.Format("Programming sequence @{0:X2} ...", i2cDev.address);
                                break;
                        }

                        if (msg != null)
                            ClassStatic.SetProgressText(msg);

                    };
                    if (!Program1266Hex(new StreamReader(stream), i2cDev, callback))
                        return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Program1266() error: {0}", ex.Message);
                return false;
            }
            finally
            {
                ClassStatic.HideProgress(stopProgressBar);
            }

            return true;
        }

        /// <summary>
        /// Program ADM1266 hex data into device in bulk mode
        /// </summary>
        /// <param name="hexFile">The .hex file to be programmed</param>
        /// <param name="i2cDev">The device to be programmed</param>
        ///  <param name="callback">The callback method for process</param>
        /// <returns>true if success</returns>
        public static bool Program1266Hex(StreamReader hexFile, ClassI2cDevice i2cDev, Action<decimal, ushort> callback)
        {
            //First, we read all lines and put them into a list
            var lines = new List<string>();
            // Collects lines until the end-of-file record :00000001FF, an empty line, or the end
            // of the stream, where ReadLine returns null.
            while (true)
            {
                var line = hexFile.ReadLine();
                if (line == ":00000001FF" || String.IsNullOrEmpty(line))
                    break;
                lines.Add(line);
            }

            //Then we program one by one
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                //Extract data
                var length = int.Parse(line.Substring(1, 2), NumberStyles.HexNumber); //length not considering address and command
                // Each record is read as ':', length (2 characters), command (4), two skipped
                // characters, then length × 2 data characters. Anything after the data is ignored.
                // Example: :02D800000300 gives length 2, command 0xD8 and data 0x03 0x00.
                var command = ushort.Parse(line.Substring(3, 4), NumberStyles.HexNumber);
                var data = new byte[length];
                for (var j = 0; j < length; j++)
                {
                    data[j] = byte.Parse(line.Substring(9 + j * 2, 2), NumberStyles.HexNumber);
                }
                // Progress is reported before the write, so the callback sees each command as it
                // starts.
                callback((decimal)i / lines.Count, command);
                //Program
                if (!i2cDev.PmbusWrite(command, data, true))
                {
                    // The first failed write logs the command and its data in hex and stops.
                    // Records already written stay on the device.
                    Log.Error("Programming device 0x{0:X2} failed!", i2cDev.address);
                    Log.Error("Last CMD:0x{0:X2} DATA:{1}", command, String.Join(String.Empty, data.Select(b => b.ToString("X2")).ToArray()));
                    return false;
                }
                //Delay based on command type
                var delay = 0;
                switch (command)
                {
                    case 0xD8:  //GO_COMMAND
                        delay = Adm1266_GoCmdDelay;
                        break;
                    case 0x15:  //STORE_USER_ALL
                        delay = Adm1266_StoreUserAllDelay;
                        break;
                    case 0xD7:  //Flash config data
                        delay = (ushort)(data[1] | (data[2] << 8)) == 0 ? Adm1266_EraseSysCfgDelay : Adm1266_ProgramSysCfgDelay;
                        break;
                    case 0xE3:  //Flash user data
                        delay = (ushort)(data[1] | (data[2] << 8)) == 0 ? Adm1266_EraseUserDataDelay : Adm1266_ProgramUserDataDelay;
                        break;
                    case 0xE0:  //Flash logic data
                        delay = (ushort)(data[1] | (data[2] << 8)) == 0 ? Adm1266_EraseLogicDataDelay : Adm1266_ProgramLogicDataDelay;
                        break;
                    case 0xD6:  //Flash sequence
                        delay = (data[1] == 0xFF && data[2] == 0xFF) ? 100 + (data[3] - 1) * 30 : Adm1266_ProgramSeqCfgDelay;
                        break;
                    case 0xf8:  //mfr common
                        delay = Adm1266_GoCmdDelay;
                        break;
                }
                ClassStatic.Delay(delay);
            }
            return true;
        }

        /// <summary>
        /// Builds an image of a 512-byte header followed by the firmware file. Header byte 0 is a
        /// crc8 of the firmware and bytes 1-2 are its length, little-endian; the rest of the header
        /// is zero. Exceptions are swallowed and give false.
        /// </summary>
        private static bool Program1266Firmware(int devAddress, string firmwareFileToProgram)
        {
            var success = false;
            var stopProgressBar = false;
            try
            {
                ClassI2cDevice i2cDevice;
                if (ClassDongle.GetSelectedAdmDevice(devAddress, out i2cDevice))
                {
                    var fileStream = new FileStream(firmwareFileToProgram, FileMode.Open, FileAccess.Read);
                    var reader = new BinaryReader(fileStream);
                    var image = new byte[512 + fileStream.Length];
                    var firmware = reader.ReadBytes((int)fileStream.Length);
                    Array.Copy(firmware, 0L, image, 512L, fileStream.Length);
                    image[0] = ClassStatic.crc8(firmware, true, false, 0);
                    image[1] = (byte)(fileStream.Length & 0xFF);
                    image[2] = (byte)((fileStream.Length >> 8) & 0xFF);

                    ClassStatic.InitProgress(0, image.Length, String.Format("Updating device @{0:X2} firmware...", devAddress));
                    stopProgressBar = true;

                    var remaining = image.Length;
                    var offset = 0;
                    while (remaining > 0)
                    {
                        // Each 0xFC payload is a count byte (chunk + 2), the image offset
                        // little-endian, then up to 128 image bytes. Example: a 1000-byte file
                        // gives a 1512-byte image sent as 11 chunks of 128 and one of 104. The
                        // first chunk is followed by a delay of 2200, and later chunks by 10.
                        var chunkLength = remaining >= 128 ? 128 : remaining;
                        var payload = new byte[chunkLength + 3];
                        payload[0] = (byte)(chunkLength + 2);
                        payload[1] = (byte)(offset & 0xFF);
                        payload[2] = (byte)(offset >> 8);
                        Array.Copy(image, offset, payload, 3, chunkLength);

                        if (!i2cDevice.PmbusWrite(0xFC, payload, true))
                            throw new Exception("Failed to write firmware data payload.");

                        ClassStatic.Delay(offset == 0 ? 2200 : 10);

                        offset += chunkLength;
                        remaining -= chunkLength;
                        ClassStatic.SetProgressValue(offset);
                    }
                    fileStream.Close();
                    success = true;
                }
            }
            catch
            {
            }
            finally
            {
                ClassStatic.HideProgress(stopProgressBar);
            }

            return success;
        }

        /// <summary>
        /// Sends the lock command with 16 zero bytes as the password. Returns true when the status
        /// bit then reads as locked.
        /// </summary>
        public static bool Lock1266(ClassI2cDevice i2cDev)
        {
            Write1266Password(i2cDev, Adm1266PwdCmdType.LockPart, new byte[Adm1266_PasswordBytes]);
            return Is1266Locked(i2cDev);
        }

        /// <summary>
        /// The unlock command is sent twice, and Write1266Password sleeps 20 ms after each one.
        /// Success means the locked bit reads as clear afterwards.
        /// </summary>
        public static bool Unlock1266(ClassI2cDevice i2cDev, byte[] password)
        {
            Write1266Password(i2cDev, Adm1266PwdCmdType.UnlockPart, password);
            Write1266Password(i2cDev, Adm1266PwdCmdType.UnlockPart, password);
            return !Is1266Locked(i2cDev);
        }

        /// <summary>
        /// Locked means bit 2 (0x04) of the byte read from 0x80. A failed read counts as unlocked
        /// because &amp;&amp; short-circuits.
        /// </summary>
        public static bool Is1266Locked(ClassI2cDevice i2cDev)
        {
            byte[] status;
            return i2cDev.PmbusRead(0x80, 1, out status) && (status[0] & 0x04) > 0;
        }

        /// <summary>
        /// Unlocks with the old password, then sends the change-password command twice with 20 ms
        /// sleeps around each. Returns false if the unlock fails, and otherwise the locked state
        /// read at the end.
        /// </summary>
        public static bool Update1266Password(ClassI2cDevice i2cDev, byte[] oldPassword, byte[] newPassword)
        {
            if (!Unlock1266(i2cDev, oldPassword))
                return false;

            Thread.Sleep(20);
            Write1266Password(i2cDev, Adm1266PwdCmdType.ChangePassword, newPassword);
            Thread.Sleep(20);
            Write1266Password(i2cDev, Adm1266PwdCmdType.ChangePassword, newPassword);
            Thread.Sleep(20);
            return Is1266Locked(i2cDev);
        }

        /// <summary>
        /// password may be at most 16 bytes. A shorter one leaves zero bytes before the command
        /// byte. A 17-byte one has its last byte overwritten by the command at index 17, and a
        /// longer one makes Array.Copy throw. Unlock1266Devices resizes the password to 16 bytes
        /// before calling this.
        /// </summary>
        private static void Write1266Password(ClassI2cDevice i2cDev, Adm1266PwdCmdType cmd, byte[] password)
        {
            var data = new byte[Adm1266_PasswordBytes + 2];
            data[0] = Adm1266_PasswordBytes + 1;
            Array.Copy(password, 0, data, 1, password.Length);
            data[Adm1266_PasswordBytes + 1] = (byte)cmd;
            i2cDev.PmbusWrite(0xFD, data, true);
            Thread.Sleep(20);
        }

        /// <summary>
        /// If the device is not already in boot mode, sends command 0xFC with 0x02, 0, 0 and
        /// re-reads the chip info (passing true). If boot mode is still not reported, it tries
        /// command 0xFE02 with the same bytes; each attempt is followed by a wait of 200. If boot
        /// mode is still not reported, an error message is raised and false is returned before any
        /// firmware is sent.
        /// </summary>
        public static bool Update1266Firmware(ClassI2cDevice i2cDev, string firmwareFileToProgram)
        {
            if (!i2cDev.GetAdmChipInfoFromHw(false).IsInBootMode())
            {
                i2cDev.PmbusWrite(0xFC, new byte[] { 0x02, 0, 0 }, true);
                ClassStatic.Delay(200);

                //Check again
                if (!i2cDev.GetAdmChipInfoFromHw(true).IsInBootMode())
                {
                    i2cDev.PmbusWrite(0xFE02, new byte[] { 0x02, 0, 0 }, true);
                    ClassStatic.Delay(200);

                    if (!i2cDev.GetAdmChipInfoFromHw(true).IsInBootMode())
                    {
                        AppMessage.Raise(AppMessageType.InstantError, String.Format(Resources.ErrMsgFailedToPutDeviceIntoBootMode, i2cDev.address));
                        return false;
                    }
                }
            }

            if (!Program1266Firmware(i2cDev.address, firmwareFileToProgram))
            {
                AppMessage.Raise(AppMessageType.InstantError, String.Format(Resources.ErrMsgFailedToUpdateDeviceFirmware, i2cDev.address));
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Encodes t as whole seconds since the Unix epoch in a 9-byte payload: count byte 8, two
        /// zero bytes, then the seconds in six little-endian bytes. t is used as given, with no
        /// time-zone conversion, and the cast drops fractional seconds. Example: 0x12345678 seconds
        /// sends 78 56 34 12 00 00. Exceptions are logged and give false.
        /// </summary>
        public static bool Set1266TimeStamp(DataSetPrj.DeviceRow devRow, DateTime t)
        {
            var success = false;
            try
            {
                ClassI2cDevice i2cDevice;
                if (ClassDongle.GetSelectedAdmDevice(devRow, out i2cDevice))
                {
                    var timestamp = t - new DateTime(1970, 1, 1);
                    var data = new byte[9];
                    data[0] = (byte)(data.Length - 1);
                    data[1] = 0;
                    data[2] = 0;
                    data[3] = (byte)((long)timestamp.TotalSeconds & 0xFF);
                    data[4] = (byte)(((long)timestamp.TotalSeconds & 0xFF00) >> 8);
                    data[5] = (byte)(((long)timestamp.TotalSeconds & 0xFF0000) >> 16);
                    data[6] = (byte)(((long)timestamp.TotalSeconds & 0xFF000000) >> 24);
                    data[7] = (byte)(((long)timestamp.TotalSeconds & 0xFF00000000) >> 32);
                    data[8] = (byte)(((long)timestamp.TotalSeconds & 0xFF0000000000) >> 40);
                    i2cDevice.PmbusWrite(0xDF, data, true);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Stop all sequencer to reset device
        /// </summary>
        /// <param name="devices"></param>
        public static void StopAndReset1266Devices(List<ClassI2cDevice> devices)
        {
            // Code 3 is the value PauseSequence labels soft reset. An empty list sends nothing and
            // skips the wait.
            if (devices.Any())
            {
                foreach (var d in devices)
                {
                    d.PmbusWrite(0xD8, new byte[] { 3, 0 }, d == devices.Last());
                }
                ClassStatic.Delay(100);
            }
        }

        /// <summary>
        /// Same broadcast as StopAndReset1266Devices, but with reset code 4.
        /// </summary>
        public static void HardReset1266Devices(List<ClassI2cDevice> devices)
        {
            if (devices.Any())
            {
                foreach (var d in devices)
                {
                    d.PmbusWrite(0xD8, new byte[] { 4, 0 }, d == devices.Last());
                }

                ClassStatic.Delay(100);
            }
        }

        /// <summary>
        /// Lock results are not collected. Enumerating GetOperationalAdmDevices here is what runs
        /// the address lookups.
        /// </summary>
        public static void Lock1266Devices()
        {
            var i2cDevices = GetOperationalAdmDevices();
            //Send out the command
            foreach (var i2cDev in i2cDevices)
            {
                Lock1266(i2cDev);
            }
        }

        /// <summary>
        /// Unlock devices using password
        /// </summary>
        /// <param name="devices">Devices to unlock. If null is provided, all devices on the SMBus/I2C will be concerned</param>
        /// <param name="pwd">A 16-byte array of password</param>
        /// <returns>True if success</returns>
        public static bool Unlock1266Devices(IEnumerable<ClassI2cDevice> devices, byte[] pwd)
        {
            // A null devices argument means every operational device.
            if (devices == null)
                devices = GetOperationalAdmDevices();

            // Array.Resize pads with zeros or truncates to 16 bytes, and creates a zero-filled
            // array if pwd is null. It changes only this method's reference, not the caller's
            // array.
            Array.Resize(ref pwd, Adm1266_PasswordBytes);

            //Send out the command
            var failedAddresses = new List<int>();

            // Only devices that report the 1266 type are tried; others are skipped and do not
            // count as failures. The first failure, whether a false result or an exception, stops
            // the loop, so the error message lists one address.
            foreach (var i2cDevice in devices)
            {
                if (i2cDevice.GetAdmChipInfoFromHw(false).DeviceType.isAdm1266Compatible())
                {
                    try
                    {
                        if (!Unlock1266(i2cDevice, pwd))
                        {
                            failedAddresses.Add(i2cDevice.address);
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        failedAddresses.Add(i2cDevice.address);
                        break;
                    }
                }
            }

            if (failedAddresses.Any())
            {
                var failedMsg = String.Format(Resources.ErrMsgUnlockFailure, String.Join(",", failedAddresses.Select(d => "0x" + d.ToString("X2")).ToArray()));
                AppMessage.Raise(AppMessageType.InstantError, failedMsg);

                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Read DAC code set from 1266
        /// </summary>
        /// <param name="codeRow"></param>
        /// <returns></returns>
        public static void Read1266DacCode(DataSetPrj.Adm1266DacCodeRow codeRow)
        {
            // Returns silently when no device is selected or the read fails.
            ClassI2cDevice device;
            if (!ClassDongle.GetSelectedAdmDevice(codeRow.PadRow.DeviceRow, out device))
                return;

            byte[] dataRead;
            var dacIndex = codeRow.PadRow.GetDacIndex();
            // The request header carries 0xEB, 0x02, the pad's DAC index and 0x10. Of the 18 bytes
            // returned, byte 0 is the config byte and bytes 1-16 are the sixteen codes.
            if (!device.PmbusRead(0x00, 18, out dataRead, new byte[] { 0xEB, 0x02, dacIndex, 0x10 }))
                return;

            // Byte 0 unpacks as bit 0 enable, bits 1-3 range, and bits 4-7 the selected index
            // minus one; for example, 0x35 gives Enable true, Range 2, SelectedCodeIndex 4.
            // BeginEdit/EndEdit and the flag group the updates as one change that came from
            // hardware.
            codeRow.IsLoadingValueFromHw = true;
            codeRow.BeginEdit();
            codeRow.Enable = (dataRead[0] & 0x01) == 1;
            codeRow.Range = (byte)(dataRead[0] >> 1 & 0x07);
            codeRow.SelectedCodeIndex = (byte)((dataRead[0] >> 4) + 1);
            codeRow.Code1 = dataRead[1];
            codeRow.Code2 = dataRead[2];
            codeRow.Code3 = dataRead[3];
            codeRow.Code4 = dataRead[4];
            codeRow.Code5 = dataRead[5];
            codeRow.Code6 = dataRead[6];
            codeRow.Code7 = dataRead[7];
            codeRow.Code8 = dataRead[8];
            codeRow.Code9 = dataRead[9];
            codeRow.Code10 = dataRead[10];
            codeRow.Code11 = dataRead[11];
            codeRow.Code12 = dataRead[12];
            codeRow.Code13 = dataRead[13];
            codeRow.Code14 = dataRead[14];
            codeRow.Code15 = dataRead[15];
            codeRow.Code16 = dataRead[16];
            codeRow.EndEdit();
            codeRow.IsLoadingValueFromHw = false;
        }

        /// <summary>
        /// Switch project memory to main/backup
        /// </summary>
        /// <param name="devices">Devices to be impacted</param>
        /// <param name="selectMainProjectMemory">True if select main; false if backup</param>
        /// <returns></returns>
        public static void Switch1266ProjectMemory(IEnumerable<ClassI2cDevice> devices, bool selectMainProjectMemory)
        {
            // Command 0xFA with 1 then 0 selects the main project memory, and 1 then 1 selects the
            // backup. A null devices argument means every operational device.
            if (devices == null)
                devices = GetOperationalAdmDevices();

            foreach (var device in devices)
                device.PmbusWrite(0xFA, new byte[] { 1, selectMainProjectMemory ? (byte)0 : (byte)1 }, true);
        }

        /// <summary>
        /// Write DAC code to the device
        /// </summary>
        /// <param name="codeRow"></param>
        public static void Write1266DacCode(DataSetPrj.Adm1266DacCodeRow codeRow)
        {
            //Config byte
            byte config = 0;      //bit 0 is enable; bit 1-3 is range; bit4-7 is code index
            // Round-trips with Read1266DacCode: Enable true, Range 2 and SelectedCodeIndex 4 pack
            // to 0x35. Range must be 0-7 and SelectedCodeIndex 1-16 for each to stay in its own
            // bits; an index of 0 puts 0xF0 into the byte.
            config |= (byte)(codeRow.Enable ? 0x01 : 0x00);
            config |= (byte)(codeRow.Range << 1);
            config |= (byte)((codeRow.SelectedCodeIndex - 1) << 4);

            var dacIndex = (byte)codeRow.PadRow.GetDacIndex();

            // The payload is the byte count 0x12 (18), the DAC index, the config byte and the
            // sixteen codes, 19 bytes in all.
            var data = new byte[] { 
                0x12,   //Write Length
                dacIndex, 
                config, 
                codeRow.Code1, 
                codeRow.Code2, 
                codeRow.Code3, 
                codeRow.Code4, 
                codeRow.Code5, 
                codeRow.Code6,
                codeRow.Code7, 
                codeRow.Code8, 
                codeRow.Code9, 
                codeRow.Code10, 
                codeRow.Code11, 
                codeRow.Code12, 
                codeRow.Code13, 
                codeRow.Code14, 
                codeRow.Code15, 
                codeRow.Code16, 
            };
            ClassI2cDevice device;
            // The payload is built before the device lookup, and an unselected device is skipped
            // silently.
            if (!ClassDongle.GetSelectedAdmDevice(codeRow.PadRow.DeviceRow, out device))
                return;

            device.PmbusWrite(0xEB, data, true);
        }

        /// <summary>
        /// Restore all device to user settings
        /// </summary>
        /// <param name="devices">Devices to restore</param>
        public static void Restore1266UserAll(List<ClassI2cDevice> devices)
        {
            //Restore user settings
            if (devices.Any())
            {
                // Sends command 0x16 with an empty payload; it pairs with 0x15, which
                // Program1266Hex labels STORE_USER_ALL. An empty list sends nothing and skips the
                // wait.
                foreach (var d in devices)
                {
                    d.PmbusWrite(0x16, new byte[] { }, d == devices.Last());
                }

                ClassStatic.Delay(100);
            }
        }

        /// <summary>
        /// Sends 0xF9 with 1, 0 to every operational device, then blocks the calling thread for one
        /// second.
        /// </summary>
        public static void Calc1266Crc()
        {
            var devices = GetOperationalAdmDevices();

            //Send out the command
            foreach (var dev in devices)
            {
                dev.PmbusWrite(0xF9, new byte[] { 1, 0 }, true);
            }

            System.Threading.Thread.Sleep(1000);
        }

        /// <summary>
        /// Sends 0xF5 with 1, 1 to every operational device, then blocks the calling thread for one
        /// second.
        /// </summary>
        public static void Refresh1266Flash()
        {
            foreach (var dev in GetOperationalAdmDevices())
            {
                dev.PmbusWrite(0xF5, new byte[] { 0x01, 0x01 }, true);
            }

            Thread.Sleep(1000);
        }

        #endregion
    }
}
