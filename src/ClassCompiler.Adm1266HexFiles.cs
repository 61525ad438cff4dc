/*
 * Turns each ADM1266 device of the project into a text file of checksummed command records.
 * GenerateAdm1266HexFiles loops over the project's devices and opens a .hex file named after the
 * project and the device's I2C address. It passes the writer, the device index and the shared
 * section arrays in devsData to Generate1266HexFile. That method reads the project dataset from
 * ClassStatic.DbWrapper and writes PMBus register values, encoded pad resistor values, identity
 * strings, fan and DAC settings, then the ee, fw, logic and code sections. The caller ends each
 * file with an end record, @ key lines and the project XML, then copies a chosen firmware file
 * beside them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Super_Sequencer_Designer
{
    public partial class ClassCompiler
    {
        // ADM1266
        public static bool Generate1266HexFile(StreamWriter hexFile, int devIndex, List<byte[,]> devsData)
        {
            // Any exception below is logged and turns into false, for example row text that won't
            // parse, a pad flagged for a rail with no rail row, or a section shorter than its
            // stored length. Lines already written to hexFile stay there.
            try
            {
                DataSetPrj prj = ClassStatic.DbWrapper.DsPrj;

                // Register and pad settings are collected in this tree first, and
                // Get1266PmbusSettingsHexData turns the whole tree into text in one call further
                // down.
                TreeNode<KeyValuePair<Adm1266PmbusCmdCode, byte[]>> rootNode = new TreeNode<KeyValuePair<Adm1266PmbusCmdCode, byte[]>>();
                // devsData is read by position: 1 code, 2 fw, 3 ee, 4 logic, 5 fan, 6 snap.
                // Element 0 is not read here, and the first index of each array picks the device.
                byte[,] codeSection = devsData[1];
                byte[,] fwSection = devsData[2];
                byte[,] eeSection = devsData[3];
                byte[,] logicSection = devsData[4];
                byte[,] fanSection = devsData[5];
                byte[,] snapSection = devsData[6];
                // Only registers whose command code is in this list are written, in list order,
                // not every register row of the device.
                List<int> excludedRegs = new List<int>() {
                    0x20,
                    0x29,
                    0xDA,
                    0x2A,
                    0xD2,
                    0x40,//0x40 = 64
                    0x44,//0x44 = 68
                    0xD0,//0xd0 = 208
                    0xD1,//0xd1 = 209
                    0x42,//0x42 = 66
                    0x43,//0x43 = 67
                    0x22,//0x22 = 34
                    0x01,//0x01 = 1
                    0x21,//0x21 = 33
                    0x25,//0x25 = 37
                    0x26,//0x26 = 38
                    0xD4,//0xd4 = 212
                    0xE1,//0xe1 = 225
                    0xD5,//0xd5 = 213
                    0xD3,//0xd3 = 211
                    0xDB,//0xdb = 219
                    0xEC,//0xec = 236
                    0xEE,//0xee = 238
                    0xF4,//0xf4 = 244
                };
                //Pmbus
                foreach (int num in excludedRegs)
                {
                    int address = num;
                    // ADDRESS is parsed as decimal text; the device's rows of the command and of its
                    // pages or instances (the command in the high byte) are each pushed separately.
                    foreach (DataSetPrj.RegisterRow row in prj.Device[devIndex].GetRegisterRows().Where(
                         delegate (DataSetPrj.RegisterRow item) { return Int32.Parse(item.ADDRESS) == address || Int32.Parse(item.ADDRESS) >> 8 == address; }))
                    {
                        // VALUE is hex text stored little-endian in WIDTH/8 bytes: VALUE "1234"
                        // with WIDTH "16" gives { 0x34, 0x12 }, while WIDTH "8" keeps only 0x34.
                        int i = int.Parse(row.VALUE, NumberStyles.HexNumber);
                        byte[] dataArray = new byte[byte.Parse(row.WIDTH) >> 3];
                        for (int j = 0; j < dataArray.Length; j++)
                        {
                            dataArray[j] = (byte)i;
                            i >>= 8;
                        }
                        PushTo1266PmbusSettingsTree(rootNode, UInt16.Parse(row.ADDRESS), dataArray);
                    }
                }

                // ICB location
                List<DataSetPrj.PadRow> padRows = new List<DataSetPrj.PadRow>();
                // A pad of the device not found adds a null, so list positions keep their fixed
                // meaning; nulls are skipped below.
                for (int i = 1; i <= 4; i++) // 4 VH
                {
                    DataSetPrj.PadRow padRow = prj.Device[devIndex].GetPadRow("VH" + i);
                    padRows.Add(padRow);
                }
                for (int i = 1; i <= 13; i++) // 13 VP
                {
                    DataSetPrj.PadRow padRow = prj.Device[devIndex].GetPadRow("VP" + i);
                    padRows.Add(padRow);
                }
                for (int i = 0; i < padRows.Count(); ++i)
                {
                    DataSetPrj.PadRow padRow = padRows[i];
                    if (padRow != null)
                    {
                        // IcbPinInfo
                        byte[] icbInfo = new byte[16 + 1];
                        // Byte 0 holds the count of bytes that follow (16) and byte 1 stays 0.
                        // Five 3-byte fields then fill bytes 2 to 16.
                        icbInfo[0] = 16;
                        icbInfo[1] = 0;
                        // The five resistor values are the pad's own top and bottom, then the
                        // rail's feedback top and bottom and the margin DAC pad's series resistor.
                        // For a pad not assigned to a rail monitor, the last three stay 0.
                        double[] vals = new double[5];
                        vals[0] = padRow.EXT_RTOP;// top value for { toppad.FB, padmon }
                        vals[1] = padRow.EXT_RBOT;//bottom value for { toppad.FB, padmon }
                        if (padRow.IsNotAssignedToRailMonitor == false)// Feedback  has FEEDBACK_TOP/BOTTOM
                        {
                            // First() throws when the pad has no rail row, which ends the whole
                            // method with false through the catch.
                            DataSetPrj.SupplyRailRow railRow = padRow.GetSupplyRailRowsByMONITOR_PAD().First();
                            vals[2] = railRow.FEEDBACK_TOP_R;//top value for bottompad mtgin
                            vals[3] = railRow.FEEDBACK_BOTTOM_R;//bottom value for bottompad mtgin
                                                               // Margin(Bottom Pad) is optional
                            vals[4] = railRow.DacPadIsEmpty ? 0 : railRow.PadRowByMARGIN_DAC_PAD.SERIES_R;//top value margin Dac12
                        }
                        // Each value becomes a 14-bit mantissa and a power-of-two exponent so that
                        // mantissa * 2^exponent is the smallest step at or above the value. The
                        // exponent is the lowest one, counting up from -16, for which 0x3FFF *
                        // 2^exponent still reaches the value, which keeps the most precision.
                        for (int j = 0; j < vals.Length; ++j)
                        {
                            double maxvalue = 0x3fff;
                            int Bits = -16;
                            int value = 0;
                            int final_value = 0;
                            Bits = -16;//the maximum number of bit is -16
                            for (; Bits < 15; ++Bits)//the maximum number of bit is 15
                            {
                                // 2^Bits is built from an integer shift, so negative exponents
                                // give exact binary fractions.
                                double v1 = Bits >= 0 ? (1 << Bits) : 1.0 / (1 << -Bits);
                                if (maxvalue * v1 >= vals[j])
                                {
                                    value = 0;
                                    // A linear search finds the smallest mantissa with mantissa *
                                    // 2^Bits >= value, which rounds up. Example: 4.7 fails up to
                                    // Bits -12 (0x3FFF/4096 is just under 4.0), so Bits is -11 and
                                    // value is ceil(4.7 * 2048) = 9626 = 0x259A.
                                    for (; value <= maxvalue; value++)
                                    {
                                        if (value * v1 >= vals[j])
                                        {
                                            if (j == 0)// for top pin
                                            {
                                                // Bit 15 of the top-resistor field flags a resistor
                                                // divider. It stays 0 for a direct connection or
                                                // when the pad does not monitor a rail. The mantissa
                                                // never exceeds 0x3FFF, so it never reaches this
                                                // bit.
                                                final_value = (padRow.IsNotAssignedToRailMonitor ? 0 :
                                                               ((padRow.EXT_RES_DIV == "Direct Connection") ?
                                                                0 // direct connection
                                                                : (1 << 15))// resistor divider
                                                              ) + value;
                                            }
                                            else
                                            {
                                                final_value = value;
                                            }
                                            break;
                                        }
                                    }
                                    // Stop at the first exponent that fits.
                                    break;
                                }

                            }
                            // If no exponent below 15 fits, the value is too large: the mantissa
                            // is written as 0 and the exponent byte holds 15. A value of 0 fits at
                            // once and is stored as mantissa 0 with exponent -16.
                            final_value = Bits < 15 && value <= maxvalue ? final_value : 0;
                            // Field layout is mantissa low byte, mantissa high byte, then the
                            // exponent as a two's complement byte, so -11 is written as 0xF5.
                            icbInfo[2 + 3 * j] = (byte)final_value;
                            icbInfo[2 + 3 * j + 1] = (byte)(final_value >> 8);
                            icbInfo[2 + 3 * j + 2] = (byte)(Bits);
                        }
                        // Setting code is 0xE500 plus the pad's position in the list: 0 to 3 are
                        // VH1 to VH4, 4 to 16 VP1 to VP13. A missing pad leaves a gap instead of
                        // shifting later codes.
                        int index = 0xE500 + i;
                        PushTo1266PmbusSettingsTree(rootNode, (UInt16)index, icbInfo);
                    }
                }
                // With a null writer, all parsing and encoding still runs, so the return value
                // still reports bad data, but nothing is written.
                if (hexFile != null)
                {
                    hexFile.Write(Get1266PmbusSettingsHexData(rootNode));
                }
                // The two lists run in step: entry n of cmdCodeList is the command for payload n
                // of dataList, and records are written in the order they were added.
                List<Adm1266PmbusCmdCode> cmdCodeList = new List<Adm1266PmbusCmdCode>();
                List<byte[]> dataList = new List<byte[]>();
                cmdCodeList.Add(Adm1266PmbusCmdCode.IcbCfg);
                // Only the low 4 bits of the device's ICB address go into the first byte; the
                // remaining bytes are fixed.
                dataList.Add(new byte[] { (byte)(0x10 + ((prj.Device[devIndex].IcbAddress) & 0x0F)), 0x1C, 0xC0, 0x01, 0x10, 0x00, 0x07, 0x07 });//ADM1266 - Adm1266IcbConfig

                cmdCodeList.Add(Adm1266PmbusCmdCode.MfrID);
                // Identity strings are UTF-8 encoded, cut to the field size and zero-padded. Field
                // sizes are 32 bytes for ID, model and serial, 8 for revision, 48 for location and
                // 16 for the date.
                byte[] id = new byte[32];
                byte[] ids = Encoding.UTF8.GetBytes(prj.Device[devIndex].MFR_ID).Take(32).ToArray();
                Array.Copy(ids, id, ids.Length);
                dataList.Add(id);

                cmdCodeList.Add(Adm1266PmbusCmdCode.MfrModel);
                id = new byte[32];
                ids = Encoding.UTF8.GetBytes(prj.Device[devIndex].MFR_MODEL).Take(32).ToArray();
                Array.Copy(ids, id, ids.Length);
                dataList.Add(id);

                cmdCodeList.Add(Adm1266PmbusCmdCode.MfrRev);
                id = new byte[8];
                ids = Encoding.UTF8.GetBytes(prj.Device[devIndex].MFR_REVISION).Take(8).ToArray();
                Array.Copy(ids, id, ids.Length);
                dataList.Add(id);

                cmdCodeList.Add(Adm1266PmbusCmdCode.MfrLocation);
                id = new byte[48];
                ids = Encoding.UTF8.GetBytes(prj.Device[devIndex].MFR_LOCATION).Take(48).ToArray();
                Array.Copy(ids, id, ids.Length);
                dataList.Add(id);

                cmdCodeList.Add(Adm1266PmbusCmdCode.MfrSerial);
                id = new byte[32];
                ids = Encoding.UTF8.GetBytes(prj.Device[devIndex].MFR_SERIAL).Take(32).ToArray();
                Array.Copy(ids, id, ids.Length);
                dataList.Add(id);

                cmdCodeList.Add(Adm1266PmbusCmdCode.MfrDate);
                id = new byte[16];
                // The date becomes six ASCII digits in yyMMdd order, which leaves the last 10
                // bytes of its field 0.
                ids = Encoding.UTF8.GetBytes(prj.Device[devIndex].MFR_DATE.Date
                    .ToString("yyMMdd")
                    .Take(16)
                    .ToArray());
                Array.Copy(ids, id, ids.Length);
                dataList.Add(id);

                // Each fan gets one FanCfg record: a fan index byte, then that fan's slice of the
                // device's fan row, starting at fan index times the config size.
                if (ClassStatic.ENABLE_ADM1266_FAN && fanSection != null)
                {
                    for (int i = 0; i < ClassAdmChip.Adm1266_FanCount; ++i)
                    {
                        byte[] fanDataPack = new byte[1 + ClassAdmChip.Adm1266_FanConfigDataSize];
                        fanDataPack[0] = (byte)i;
                        for (int j = 0; j < ClassAdmChip.Adm1266_FanConfigDataSize; ++j)
                        {
                            fanDataPack[1 + j] = fanSection[devIndex, i * ClassAdmChip.Adm1266_FanConfigDataSize + j];
                        }
                        cmdCodeList.Add(Adm1266PmbusCmdCode.FanCfg);
                        dataList.Add(fanDataPack);
                    }
                }
                // Only pads with at least one DAC code row get a DacCodeCfg record. Its payload is
                // 18 bytes: the DAC index, a packed control byte, then 16 codes.
                foreach(DataSetPrj.PadRow dacPadRow in prj.Device[devIndex].GetPadRows().Where(
                    delegate(DataSetPrj.PadRow item) {return item.GetAdm1266DacCodeRows().Length > 0; })
                    )
                {
                    byte dacIndex = dacPadRow.GetDacIndex();
                    byte[] dacData = new byte[1 + 1 + 16];
                    dacData[0] = dacIndex;
                    DataSetPrj.Adm1266DacCodeRow adm1266DacCodeRow = dacPadRow.GetAdm1266DacCodeRows().FirstOrDefault();
                    if (adm1266DacCodeRow != null)
                    {
                        // The control byte packs enable in bit 0, Range from bit 1 and
                        // SelectedCodeIndex minus 1 from bit 4. Example: enabled, Range 2,
                        // SelectedCodeIndex 3 gives 0x01 | 0x04 | 0x20 = 0x25. Only the pad's
                        // first code row is used.
                        byte Code0 = 0;
                        Code0 |= (byte)(adm1266DacCodeRow.Enable ? 1 : 0);
                        Code0 |= (byte)(adm1266DacCodeRow.Range << 1);
                        Code0 |= (byte)((adm1266DacCodeRow.SelectedCodeIndex - 1) << 4);
                        dacData = new byte[] { dacIndex,Code0,
                            adm1266DacCodeRow.Code1, adm1266DacCodeRow.Code2, adm1266DacCodeRow.Code3, adm1266DacCodeRow.Code4,
                            adm1266DacCodeRow.Code5, adm1266DacCodeRow.Code6, adm1266DacCodeRow.Code7, adm1266DacCodeRow.Code8,
                            adm1266DacCodeRow.Code9, adm1266DacCodeRow.Code10, adm1266DacCodeRow.Code11, adm1266DacCodeRow.Code12,
                            adm1266DacCodeRow.Code13, adm1266DacCodeRow.Code14, adm1266DacCodeRow.Code15, adm1266DacCodeRow.Code16 };
                    }
                    cmdCodeList.Add(Adm1266PmbusCmdCode.DacCodeCfg);
                    dataList.Add(dacData);
                }
                for (int i = 0; i < dataList.Count; ++i)
                {
                    // Each payload is prefixed with its own length, so the record is one byte
                    // longer than the payload: the 8-byte revision field becomes a 9-byte record.
                    byte[] dataPack = new byte[dataList[i].Length + 1];
                    dataPack[0] = (byte)dataList[i].Length;
                    Array.Copy(dataList[i], 0, dataPack, 1, dataList[i].Length);
                    if (hexFile != null)
                    {
                        // The 16-bit command code fills the record's address field, high byte
                        // first, and the record type is always 00.
                        byte CCL = (byte)((int)cmdCodeList[i] & 0xff);
                        byte CCM = (byte)(((int)cmdCodeList[i] & 0xff00) >> 8);
                        // The checksum is the two's complement of the low byte of the sum of
                        // length, command bytes and data, so all record bytes including it add up
                        // to 0 mod 256. Example: a low byte of 0x37 gives 0xC9, and a low byte of
                        // 0 gives 0x100, which the byte cast turns into 0.
                        byte CMD = (byte)(0x100 - (byte)(dataPack.Length + CCM + CCL + dataPack.Sum(x => (long)x)));
                        // Record text is ':', length, command high, command low, type 00, data,
                        // then checksum, each as two uppercase hex digits.
                        hexFile.WriteLine(":" + (dataPack.Length.ToString("X2") +
                           CCM.ToString("X2") +
                           CCL.ToString("X2") +
                           "00" + // device address
                           dataPack.Select(x => x.ToString("X2")).ToArray().Aggregate((x, y) => x + y) +
                            CMD.ToString("X2")
                         ));
                    }
                }
                if (devIndex >= 0 && eeSection != null)
                {
                    // The ee section is indexed by the device's rank when devices are sorted by
                    // I2C address, not by devIndex as the other sections are.
                    int eeDevIndex = Array.IndexOf(prj.Device.OrderBy(item => (int)item.I2C_ADDRESS).ToArray(), prj.Device[devIndex]);
                    // The first two bytes of the device's ee row hold a little-endian length.
                    int eeLength = eeSection[eeDevIndex, 0] + (eeSection[eeDevIndex, 1] << 8);
                    int eeStart = 0;
                    // The row goes out in chunks of at most 128 bytes. Each payload is a count
                    // (chunk length + 2), the 16-bit start offset with the low byte first, then
                    // the chunk. Example: a length of 300 gives chunks of 128, 128 and 44 bytes at
                    // offsets 0, 128 and 256.
                    while (eeLength > 0)
                    {
                        int tmpLength = eeLength >= 0x80 ? 0x80 : eeLength;//128
                        byte[] dataPack = new byte[tmpLength + 3];
                        dataPack[0] = (byte)(tmpLength + 2);//addr; cmd,length

                        dataPack[1] = (byte)(eeStart & 0xff);
                        dataPack[2] = (byte)(eeStart >> 8);
                        for (int i = 0; i < tmpLength; i++)
                        {
                            dataPack[i + 3] = eeSection[eeDevIndex, i + eeStart];
                        }
                        if (hexFile != null)
                        {
                            byte CCL = 0xD7;
                            byte CCM = 0x00;
                            byte CMD = (byte)(0x100 - (byte)(dataPack.Length + CCL + CCM + dataPack.Sum(x => (long)x)));
                            hexFile.WriteLine(":" + (dataPack.Length.ToString("X2") +
                               CCM.ToString("X2") +
                               CCL.ToString("X2") +
                               "00" /*device*/ + dataPack.Select(x => x.ToString("X2")).ToArray().Aggregate((x, y) => x + y) +
                                CMD.ToString("X2")
                             ));
                        }
                        eeStart += tmpLength;
                        eeLength -= tmpLength;
                    }
                }
                // The fw section is split the same way as the ee section, but under command 0xE3
                // and indexed by devIndex.
                if (devIndex >= 0 && fwSection != null)
                {
                    int fwLength = fwSection[devIndex, 0] + (fwSection[devIndex, 1] << 8);
                    int fwStart = 0;
                    while (fwLength > 0)
                    {
                        int tmpLength = fwLength >= 0x80 ? 0x80 : fwLength;//128
                        byte[] dataPack = new byte[tmpLength + 3];
                        dataPack[0] = (byte)(tmpLength + 2);//addr; cmd,length

                        dataPack[1] = (byte)(fwStart & 0xff);
                        dataPack[2] = (byte)(fwStart >> 8);
                        for (int i = 0; i < tmpLength; i++)
                        {
                            dataPack[i + 3] = fwSection[devIndex, i + fwStart];
                        }
                        if (hexFile != null)
                        {
                            byte CCL = 0xE3;
                            byte CCM = 0x00;
                            byte CMD = (byte)(0x100 - (byte)(dataPack.Length + CCL + CCM + dataPack.Sum(x => (long)x)));
                            hexFile.WriteLine(":" + (dataPack.Length.ToString("X2") +
                               CCM.ToString("X2") +
                               CCL.ToString("X2") +
                               "00" /*device*/ + dataPack.Select(x => x.ToString("X2")).ToArray().Aggregate((x, y) => x + y) +
                                CMD.ToString("X2")
                             ));
                        }
                        fwStart += tmpLength;
                        fwLength -= tmpLength;
                    }
                }
                // The logic section uses the same chunking under command 0xE0, and only when the
                // logic feature flag is on.
                if (ClassStatic.ENABLE_ADM1266_LOGIC && devIndex >= 0 && logicSection != null)
                {
                    int lgLength = logicSection[devIndex, 0] + (logicSection[devIndex, 1] << 8);
                    int lgStart = 0;
                    while (lgLength > 0)
                    {
                        int tmpLength = lgLength >= 0x80 ? 0x80 : lgLength;//128
                        byte[] dataPack = new byte[tmpLength + 3];
                        dataPack[0] = (byte)(tmpLength + 2);//addr; cmd,length

                        dataPack[1] = (byte)(lgStart & 0xff);
                        dataPack[2] = (byte)(lgStart >> 8);
                        for (int i = 0; i < tmpLength; i++)
                        {
                            dataPack[i + 3] = logicSection[devIndex, i + lgStart];
                        }
                        if (hexFile != null)
                        {
                            byte CCL = 0xE0;
                            byte CCM = 0x00;
                            byte CMD = (byte)(0x100 - (byte)(dataPack.Length + CCL + CCM + dataPack.Sum(x => (long)x)));
                            hexFile.WriteLine(":" + (dataPack.Length.ToString("X2") +
                               CCM.ToString("X2") +
                               CCL.ToString("X2") +
                               "00" /*device*/ + dataPack.Select(x => x.ToString("X2")).ToArray().Aggregate((x, y) => x + y) +
                                CMD.ToString("X2")
                             ));
                        }
                        lgStart += tmpLength;
                        lgLength -= tmpLength;
                    }
                }
                if (devIndex >= 0)
                {
                    // The code section's length takes three little-endian bytes, and its data
                    // starts at element 3, after that header.
                    int codeLen = codeSection[devIndex, 0] + (codeSection[devIndex, 1] << 8) + (codeSection[devIndex, 2] << 16);
                    // This is one more than the number of whole 512-byte blocks in the code,
                    // capped at 128: a length of 1000 gives 1000/512 + 1 = 2.
                    int lastAddressToFetch = (codeLen) / 512 + 1;
                    lastAddressToFetch = lastAddressToFetch > 0x80 ? 0x80 : lastAddressToFetch;//128
                                                                                               // Destination Memory Start/End
                    byte[] tcbA = new byte[] { 0x03, 0xFF, 0xFF, (byte)(lastAddressToFetch) };

                    // This header record and the code chunks after it share command 0xD6, and the
                    // header must come first.
                    if (hexFile != null)
                    {
                        byte CCL = 0xD6;
                        byte CCM = 0x00;
                        byte CMD = (byte)(0x100 - (byte)(tcbA.Length + CCL + CCM + tcbA.Sum(x => (long)x)));
                        hexFile.WriteLine(":" + (tcbA.Length.ToString("X2") +
                               CCM.ToString("X2") +
                               CCL.ToString("X2") +
                               "00" /*device*/ + tcbA.Select(x => x.ToString("X2")).ToArray().Aggregate((x, y) => x + y) +
                                CMD.ToString("X2")
                             ));
                    }

                    int lenA = codeLen;
                    int tcbAAddr = 0;
                    while (lenA > 0)
                    {
                        int tmpLength = lenA >= 0x80 ? 0x80 : lenA;//128
                        byte[] tcbLoadInstruction = new byte[tmpLength + 3];
                        tcbLoadInstruction[0] = (byte)(tmpLength + 2);//addr; cmd,length
                        tcbLoadInstruction[1] = (byte)(tcbAAddr & 0xff);
                        tcbLoadInstruction[2] = (byte)(tcbAAddr >> 8);
                        for (int i = 0; i < tmpLength; i++)
                        {
                            // The + 3 skips the length header, while the offset put in the record
                            // counts from the first code byte.
                            tcbLoadInstruction[i + 3] = codeSection[devIndex, i + 3 + tcbAAddr];
                        }
                        if (hexFile != null)
                        {
                            byte CCL = 0xD6;
                            byte CCM = 0x00;
                            byte CMD = (byte)(0x100 - (byte)(tcbLoadInstruction.Length + CCL + CCM + tcbLoadInstruction.Sum(x => (long)x)));
                            hexFile.WriteLine(":" + (tcbLoadInstruction.Length.ToString("X2") +
                               CCM.ToString("X2") +
                               CCL.ToString("X2") +
                               "00" /*device*/ + tcbLoadInstruction.Select(x => x.ToString("X2")).ToArray().Aggregate((x, y) => x + y) +
                                CMD.ToString("X2")
                             ));
                        }
                        tcbAAddr += tmpLength;
                        lenA -= tmpLength;
                    }
                }

                // This record is written as fixed text: length 04, command 0xF8, type 00, the byte
                // 0x03, then the device's first three snap bytes. Its checksum adds the same
                // values.
                if (ClassStatic.ENABLE_ADM1266_AB_MEMORY && hexFile != null)
                {
                    byte CCL = 0xF8;
                    byte CCM = 0x00;
                    byte CMD = (byte)(0x100 - (byte)(0x04 + CCM + CCL + 0x03 + snapSection[devIndex, 0]
                                                         + snapSection[devIndex, 1]
                                                         + snapSection[devIndex, 2]));
                    hexFile.WriteLine(":04" + CCM.ToString("X2") + CCL.ToString("X2") + "0003" +
                       snapSection[devIndex, 0].ToString("X2") + snapSection[devIndex, 1].ToString("X2") + snapSection[devIndex, 2].ToString("X2") +
                       CMD.ToString("X2")
                        );
                }

                if (hexFile != null)
                {
                    //Right after the last CCL=F8
                    byte CCL = 0x15; //START_SYNC_MEMORY = 0x15, 
                    byte CCM = 0x00;
                    // With no data, the checksum covers only the command, so this line is always
                    // ':00001500EB'.
                    byte CMD = (byte)(0x100 - (byte)(CCL + CCM));
                    hexFile.WriteLine(":00" + CCM.ToString("X2")
                                       + CCL.ToString("X2") + "00"
                                       + CMD.ToString("X2"));
                }
            }
            catch (Exception e)
            {
                // Only the message is logged; the caller reports the failure for the device.
                Log.Error("Generate1266HexFile() error: {0}", e.Message);
                return false;
            }
            return true;
        }

        //<summary>
        //Generate a hex file for each device and copy the selected firmware file to the output directory</summary>
        private static bool GenerateAdm1266HexFiles(List<byte[,]> devsData, GenerateHexFiles generateHexFiles)
        {
            DataSetPrj prj = ClassStatic.DbWrapper.DsPrj;
            // Output files are named after the project file without its extension.
            string projectName = System.IO.Path.GetFileNameWithoutExtension(prj.Project.First().ProjectFile);
            string outputDir = GetOutputDir();

            // Each device gets its own file. Failing to open or generate a file skips only that
            // device, while a false from DeleteFile stops the whole run.
            for (int k = 0; k < prj.Device.Count; k++)
            {
                // This is checked inside the loop, so without a saved project file no device file
                // is written, yet the firmware copy below still runs and true is returned.
                if (File.Exists(prj.Project.First().ProjectFile))
                {

                    // For "Write each device to a separate .hex file" mode, only modified devices will be updated
                    if (generateHexFiles == GenerateHexFiles.ForModifiedDevices)
                    {
                        DataSetPrj.DeviceRow deviceRow = prj.Device[k];
                        // In this mode, DevicesWithRegChanged decides which devices are rewritten;
                        // other devices keep whatever file already exists.
                        if (!ClassStatic.DbWrapper.DevicesWithRegChanged.Contains(deviceRow))
                        {
                            continue;
                        }
                    }

                    string fileName = Path.Combine(outputDir,
                                                   projectName + "-device@" + prj.Device[k].I2C_ADDRESS.ToString("X2") + ".hex");
                    StreamWriter writer;
                    try
                    {
                        // The old file is removed before CreateText. A false here abandons all
                        // remaining devices and skips the firmware copy.
                        if (!DeleteFile(fileName))
                        {
                            return false;
                        }

                        writer = File.CreateText(fileName);
                    }
                    catch (Exception e)
                    {
                        AppMessage.Raise(AppMessageType.InstantError, e.Message);
                        continue;
                    }

                    // On failure, the writer is closed without the end record or trailer, leaving
                    // any records already written.
                    if (Generate1266HexFile(writer, k, devsData) == false)
                    {
                        AppMessage.Raise(AppMessageType.InstantError, string.Format("Failed to generate hex file for device@{0:X2}", prj.Device[k].I2C_ADDRESS));
                        writer.Close();
                        continue;
                    }
                    else
                    {
                        // This is the Intel HEX end-of-file record, written only after a
                        // successful generation. Everything after it is # comment lines, @ key
                        // lines or XML.
                        writer.WriteLine(":00000001FF");
                    }

                    // "for Device" option
                    DataSetPrj.ProjectRow prow = prj.Project.First();
                    writer.WriteLine("");
                    writer.WriteLine("#Additional Information");
                    writer.WriteLine("#Manually editing any information might corrupt the configuration file");
                    writer.WriteLine("@Device:ADM1266");
                    writer.WriteLine("@Device Address:0x" + prj.Device[k].I2C_ADDRESS.ToString("X2"));
                    writer.WriteLine("@Project File:" + prow.ProjectFile);
                    writer.WriteLine("@GUI Version:" + prow.EditedbySWVersion);
                    string addressOfDevices = string.Empty;
                    foreach (DataSetPrj.DeviceRow deviceRow in prj.Device)
                    {
                        // Joins every device's address into one list, e.g. "@Number of Devices:2
                        // (0x40,0x41)" for two devices.
                        addressOfDevices += addressOfDevices.Equals(string.Empty) ? "0x" : ",0x";
                        addressOfDevices += deviceRow.I2C_ADDRESS.ToString("X2");
                    }
                    addressOfDevices = " (" + addressOfDevices + ")";
                    writer.WriteLine("@Number of Devices:" + prj.Device.Count.ToString() + addressOfDevices);
                    writer.WriteLine("@Project GUID:" + prow.Guid);
                    writer.WriteLine("@Sequence Data GUID:" + prow.SeqGuid);
                    writer.WriteLine("@Configuration Data GUID:" + prow.RegGuid);
                    // The current time is used only when the project has no saved date.
                    if (prow.IsLastSavedDateNull())
                    {
                        writer.WriteLine("@Timestamp:" + DateTime.Now.ToString());
                    }
                    else
                    {
                        writer.WriteLine("@Timestamp:" + prow.LastSavedDate);
                    }
                    writer.WriteLine("");
                    writer.WriteLine("#Generated by following project");
                    // Each device file ends with the whole project dataset, written without
                    // schema.
                    prj.WriteXml(writer, XmlWriteMode.IgnoreSchema);
                    writer.Close();
                }
            }
            // After all devices, a firmware file chosen through the dialog service, if any, is
            // copied into the output directory, replacing an existing one when DeleteFile allows.
            string raldaren1266File = DialogService.Instance.GetFirmwareSelection(false);
            if (raldaren1266File != null)
            {
                string destinationFilePath = Path.Combine(outputDir, Path.GetFileName(raldaren1266File));
                if (DeleteFile(destinationFilePath))
                {
                    File.Copy(raldaren1266File, destinationFilePath, true);
                }
            }
            // Returns true even if some devices were skipped; those were already reported through
            // AppMessage.
            return true;
        }
    }
}
