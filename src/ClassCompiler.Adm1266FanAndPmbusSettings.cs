/*
 * Converts between the project's ADM1266 fan-setting rows and the fixed-size per-device byte
 * blocks carried in PMBus data, and builds and prints PMBus command trees.
 * Generate1266FanSettingsData packs each fan row into a block and groups the blocks by the device
 * that owns the PWM pad. It then pads every device up to the fan count and flattens the result
 * into one row per device. Recover1266FanSettings reads such blocks back, replacing all fan and
 * multi-step rows. PushTo1266PmbusSettingsTree files commands under the root, under Page nodes or
 * into shared block nodes, Get1266PmbusSettingsHexData walks that tree depth-first into hex record
 * lines, and DumpCompileNode writes a DataRow tree as nested XML.
 */
namespace Super_Sequencer_Designer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Xml;

    public partial class ClassCompiler
    {
        /// <summary>
        /// The position in this array is the 2-bit fan type code in byte 0 of a fan block.
        /// Recover1266FanSettings indexes the same array, so reordering it changes the encoding
        /// both ways.
        /// </summary>
        static Adm1266FanType[] FanTypes = { Adm1266FanType.TwoWire, Adm1266FanType.ThreeWire, Adm1266FanType.FourWire, Adm1266FanType.VariableThreeWire };
        /// <summary>
        /// The position in this array is the speed mode code in bits 3-4 of byte 0: 0 is Fixed, 1
        /// is OnOff and 2 is MultiStep.
        /// </summary>
        static Adm1266FanSpeedMode[] FanSpeedModes = { Adm1266FanSpeedMode.Fixed, Adm1266FanSpeedMode.OnOff, Adm1266FanSpeedMode.MultiStep };

        /// <summary>
        /// Generate ADM1266 PMBus data payload from the user's fan settings.
        /// </summary>
        /// <returns>The ADM1266 PMBus data payload, which is in the format of two-dimensional byte array [deviceIndex, 16 * {FanSettingsMemoryBlock}].
        /// It returns <see langword="null"/> for any error.</returns>
        public static byte[,] Generate1266FanSettingsData()
        {
            var prj = ClassStatic.DbWrapper.DsPrj;
            // Collects each device's blocks in the order its fan rows appear in the table.
            var fanSettings = new Dictionary<DataSetPrj.DeviceRow, List<byte[]>>();
            foreach (var fanSetting in prj.Adm1266FanSetting)
            {
                var pwmPad = fanSetting.PadRowByFK_Pad_Adm1266FanSettingPwm;
                var tachPad = fanSetting.PadRowByFK_Pad_Adm1266FanSettingTach;
                // The device comes from the PWM pad, so a fan's block goes into the list of the
                // device that owns its PWM pin.
                var device = pwmPad.DeviceRow;
                var fanTypeIndex = Array.IndexOf(FanTypes, fanSetting.FanTypeTyped);
                var speedModeIndex = Array.IndexOf(FanSpeedModes, fanSetting.SpeedModeTyped);
                // Any validation failure aborts the whole generation with null, so no partial
                // payload is returned.
                if (!pwmPad.IsDevicePad)
                {
                    AppMessage.Raise(AppMessageType.InstantError, Properties.Resources.ErrMsgFanSettingPwmEmpty);
                    return null;
                }
                // Only two-wire fans may leave the tach pad empty; their tach index is written as
                // 0.
                if ((fanSetting.FanTypeTyped != Adm1266FanType.TwoWire) && !tachPad.IsDevicePad)
                {
                    AppMessage.Raise(AppMessageType.InstantError, Properties.Resources.ErrMsgFanSettingTachEmpty);
                    return null;
                }
                var pwmPdioGpioIndex = pwmPad.GetPdioGpioIndex();
                var tachPdioGpioIndex = (byte)((fanSetting.FanTypeTyped != Adm1266FanType.TwoWire) ? tachPad.GetPdioGpioIndex() : 0);
                // 0 means internal; any other source is stored as 1, and recovery reads any
                // nonzero value as FwdRev.
                var temperatureSensorSource = (byte)((fanSetting.TemperatureSensorSourceTyped == Adm1266FanTemperatureSensorSource.Internal) ? 0 : 1);
                var data = new byte[ClassAdmChip.Adm1266_FanConfigDataSize];

                // Byte 0 layout: bit 0 marks the block as in use, bits 1-2 hold the fan type
                // index, bits 3-4 hold the speed mode index, and bit 6 is always set. For example,
                // FourWire (2) with MultiStep (2) gives 0x01|0x04|0x10|0x40 = 0x55.
                data[0] |= 0x01;
                data[0] |= (byte)(fanTypeIndex << 1);
                data[0] |= (byte)(speedModeIndex << 3);
                data[0] |= 1 << 6;
                // The PWM index goes in the low nibble and the tach index in the high nibble, so
                // PWM 3 with tach 5 gives 0x53.
                data[1] = pwmPdioGpioIndex;
                data[1] |= (byte)(tachPdioGpioIndex << 4);
                data[2] = temperatureSensorSource;
                // PwmFrequency is stored little-endian in bytes 4-7, and byte 3 stays zero.
                data[4] = (byte)fanSetting.PwmFrequency;
                data[5] = (byte)(fanSetting.PwmFrequency >> 8);
                data[6] = (byte)(fanSetting.PwmFrequency >> 16);
                data[7] = (byte)(fanSetting.PwmFrequency >> 24);
                // Bytes from 8 onward depend on the speed mode, and any bytes a mode doesn't use
                // stay zero.
                if (fanSetting.SpeedModeTyped == Adm1266FanSpeedMode.Fixed)
                {
                    // The fixed speed is stored as 16 bits, little-endian.
                    data[8] = (byte)fanSetting.FixedSpeed;
                    data[9] = (byte)(fanSetting.FixedSpeed >> 8);
                }
                else if (fanSetting.SpeedModeTyped == Adm1266FanSpeedMode.OnOff)
                {
                    data[8] = (byte)fanSetting.OnTemperature;
                    data[9] = (byte)fanSetting.OffTemperature;
                }
                else if (fanSetting.SpeedModeTyped == Adm1266FanSpeedMode.MultiStep)
                {
                    // LINQ sorting is stable, so the second sort keeps temperature order within
                    // each group: enabled steps come first by ascending temperature, then disabled
                    // ones. For example, enabled 60, disabled 30 and enabled 40 become 40, 60, 30
                    // with a count of 2. Recovery marks the first count steps as enabled, which
                    // relies on this order.
                    var multiSteSettings = fanSetting.GetAdm1266FanMultiStepSettingRows()
                        .OrderBy(r => r.Temperature).OrderByDescending(r => r.IsEnabled).ToArray();
                    for (var i = 0; i < multiSteSettings.Length; i++)
                    {
                        // Byte 8 counts the enabled steps, temperatures start at byte 9, and RPMs
                        // are 16-bit little-endian pairs from byte 14. Five steps fill bytes 9-13
                        // and 14-23.
                        data[8] += (byte)(multiSteSettings[i].IsEnabled ? 1 : 0);
                        data[9 + i] = (byte)multiSteSettings[i].Temperature;
                        data[14 + i * 2] = (byte)multiSteSettings[i].Rpm;
                        data[14 + i * 2 + 1] = (byte)(multiSteSettings[i].Rpm >> 8);
                    }
                }
                {
                    List<byte[]> settings1266List;
                    if (!fanSettings.TryGetValue(device, out settings1266List))
                    {
                        settings1266List = new List<byte[]>();
                        fanSettings.Add(device, settings1266List);
                    }
                    settings1266List.Add(data);
                }
            }
            // Every device in the table gets a list, even one with no fans, padded with all-zero
            // blocks up to Adm1266_FanCount. The padding blocks have bit 0 clear, so recovery
            // skips them, and the flattening lookup below finds an entry for every device.
            foreach (var device in prj.Device)
            {
                List<byte[]> settings1266List;
                if (!fanSettings.TryGetValue(device, out settings1266List))
                {
                    settings1266List = new List<byte[]>();
                    fanSettings.Add(device, settings1266List);
                }
                for (var i = settings1266List.Count; i < ClassAdmChip.Adm1266_FanCount; ++i)
                {
                    settings1266List.Add(new byte[ClassAdmChip.Adm1266_FanConfigDataSize]);
                }
            }
            {
                // Row order follows prj.Device, so the first index is the device position in that
                // table.
                var settings = new byte[prj.Device.Count, ClassAdmChip.Adm1266_FanCount * ClassAdmChip.Adm1266_FanConfigDataSize];
                for (var di = 0; di < prj.Device.Count; ++di)
                {
                    List<byte[]> deviceSettings = fanSettings[prj.Device[di]];
                    for (int fi = 0, l = deviceSettings.Count; fi < l; ++fi)
                    {
                        for (var bi = 0; bi < ClassAdmChip.Adm1266_FanConfigDataSize; ++bi)
                        {
                            // Fan fi of device di starts at offset fi * Adm1266_FanConfigDataSize
                            // in that device's row.
                            settings[di, fi * ClassAdmChip.Adm1266_FanConfigDataSize + bi] = deviceSettings[fi][bi];
                        }
                    }
                }
                return settings;
            }
        }

        /// <summary>
        /// Recover ADM1266 fan settings from the PMBus data payload.
        /// </summary>
        /// <param name="fanSettings">The ADM1266 fan settings</param>
        public static void Recover1266FanSettings(Dictionary<DataSetPrj.DeviceRow, List<byte[]>> fanSettings)
        {
            var prj = ClassStatic.DbWrapper.DsPrj;
            // Child multi-step rows are cleared before their parent fan rows. All existing fan
            // settings are replaced, including those of devices absent from the dictionary.
            prj.Adm1266FanMultiStepSetting.Clear();
            prj.Adm1266FanSetting.Clear();
            foreach (var kvp in fanSettings)
            {
                var device = kvp.Key;
                foreach (var fanSettingData in kvp.Value)
                {
                    // Blocks with bit 0 clear, such as the zero padding, produce no fan row.
                    if ((fanSettingData[0] & 0x01) != 0)
                    {
                        // These masks mirror the byte 0 and byte 1 bit layout used by
                        // Generate1266FanSettingsData.
                        var fanType = FanTypes[(fanSettingData[0] >> 1) & 0x03];
                        var speedMode = FanSpeedModes[(fanSettingData[0] >> 3) & 0x03];
                        var pwmmPdioGpioIdx = fanSettingData[1] & 0x0F;
                        var tachPdioGpioIdx = (fanSettingData[1] >> 4);
                        var temperatureSensorSource = (fanSettingData[2] == 0x00)
                            ? Adm1266FanTemperatureSensorSource.Internal
                            : Adm1266FanTemperatureSensorSource.FwdRev;
                        var pwmFrequency = (int)fanSettingData[4];
                        pwmFrequency |= (int)fanSettingData[5] << 8;
                        pwmFrequency |= (int)fanSettingData[6] << 16;
                        pwmFrequency |= (int)fanSettingData[7] << 24;

                        var fan = prj.Adm1266FanSetting.NewFanSettingRow();
                        fan.FanTypeTyped = fanType;
                        fan.SpeedModeTyped = speedMode;
                        // Pad index 0 maps to "PDIO1". A two-wire fan is written with tach index
                        // 0, so its recovered tach pad is PDIO1.
                        fan.PadRowByFK_Pad_Adm1266FanSettingPwm = device.GetPadRow("PDIO" + (pwmmPdioGpioIdx + 1));
                        fan.PadRowByFK_Pad_Adm1266FanSettingTach = device.GetPadRow("PDIO" + (tachPdioGpioIdx + 1));
                        fan.TemperatureSensorSourceTyped = temperatureSensorSource;
                        fan.PwmFrequency = pwmFrequency;

                        // BeginLoadData suspends constraint checking on the multi-step table while
                        // its rows are added before the fan row joins its own table. EndLoadData
                        // runs only after the fan row is added, so the re-enabled constraints can
                        // find the parent.
                        prj.Adm1266FanMultiStepSetting.BeginLoadData();
                        if (speedMode == Adm1266FanSpeedMode.Fixed)
                        {
                            fan.FixedSpeed = fanSettingData[8];
                            fan.FixedSpeed |= fanSettingData[9] << 8;
                        }
                        else if (speedMode == Adm1266FanSpeedMode.OnOff)
                        {
                            fan.OnTemperature = fanSettingData[8];
                            fan.OffTemperature = fanSettingData[9];
                        }
                        // Five step rows are created for every fan whatever its mode; outside
                        // MultiStep they keep their column defaults.
                        for (var i = 0; i < 5; ++i)
                        {
                            var multiStepSetting = prj.Adm1266FanMultiStepSetting.NewAdm1266FanMultiStepSettingRow();
                            multiStepSetting.Adm1266FanSettingRow = fan;
                            if (speedMode == Adm1266FanSpeedMode.MultiStep)
                            {
                                // The first byte-8 steps are marked enabled, which matches the
                                // enabled-first order used when packing.
                                multiStepSetting.IsEnabled = (i < fanSettingData[8]);
                                multiStepSetting.Temperature = fanSettingData[9 + i];
                                multiStepSetting.Rpm = fanSettingData[14 + i * 2];
                                multiStepSetting.Rpm |= fanSettingData[14 + i * 2 + 1] << 8;
                            }
                            prj.Adm1266FanMultiStepSetting.AddAdm1266FanMultiStepSettingRow(multiStepSetting);
                        }
                        prj.Adm1266FanSetting.AddAdm1266FanSettingRow(fan);
                        prj.Adm1266FanMultiStepSetting.EndLoadData();
                    }
                }
            }
        }

        private static void DumpCompileNode(TreeNode<DataRow> compileNode, XmlWriter xmlWriter = null)
        {
            // Only the call that creates the writer closes it. Recursive calls pass the writer
            // down, so all nested elements go into one document.
            var ownsWriter = xmlWriter == null;
            if (xmlWriter == null)
            {
                var xmlWriterSettings = new XmlWriterSettings
                {
                    Indent = true,
                    Encoding = new UTF8Encoding(false),
                    NewLineChars = Environment.NewLine
                };
                // The relative path resolves against the current working directory.
                xmlWriter = XmlWriter.Create("compile.xml", xmlWriterSettings);
            }
            var row = compileNode.Value;
            xmlWriter.WriteStartElement(row.Table.TableName);
            for (var i = 0; i < row.Table.Columns.Count; i++)
            {
                // Null columns are omitted rather than written as empty attributes.
                if (row.ItemArray[i] != DBNull.Value)
                {
                    xmlWriter.WriteAttributeString(row.Table.Columns[i].ColumnName, row.ItemArray[i].ToString());
                }
            }
            // Adds derived values that are not table columns for action and rule rows.
            if (compileNode.Value is DataSetPrj.Adm1266ActionRow)
            {
                var actionRow = (DataSetPrj.Adm1266ActionRow)compileNode.Value;
                xmlWriter.WriteAttributeString("ActionUIType", actionRow.ActionUIType.ToString());
                if (actionRow.RuleActionSyncValid)
                {
                    xmlWriter.WriteAttributeString("SyncId", actionRow.RuleActionSyncIndex.ToString());
                }
            }
            else if (compileNode.Value is DataSetPrj.Adm1266RuleRow)
            {
                var ruleRow = (DataSetPrj.Adm1266RuleRow)compileNode.Value;
                xmlWriter.WriteAttributeString("RuleUIType", ruleRow.RuleUIType.ToString());
                if (ruleRow.RuleUIType == Adm1266RuleUIType.Sync)
                {
                    xmlWriter.WriteAttributeString("SyncId", ruleRow.SyncId.ToString());
                }
            }
            // Depth-first recursion nests each child's element inside its parent's element.
            foreach (var compileSubNode in compileNode.Children)
            {
                DumpCompileNode(compileSubNode, xmlWriter);
            }
            xmlWriter.WriteEndElement();
            if (ownsWriter)
            {
                xmlWriter.Close();
            }
        }

        private static void DumpCompileNode(TreeNode<DataRow> compileNode, String fileName)
        {
            // This writer uses default settings, so the output is not indented. Because a writer
            // is passed in, the inner call doesn't close it, and this method closes it instead.
            var xmlWriter = XmlWriter.Create(fileName);
            DumpCompileNode(compileNode, xmlWriter);
            xmlWriter.Close();
        }

        private static void PushTo1266PmbusSettingsTree(
            TreeNode<KeyValuePair<Adm1266PmbusCmdCode, byte[]>> settingsTree,
            UInt16 command, byte[] data
        )
        {
            // Takes a breadth-first snapshot of all nodes below the root before anything is added.
            // The Page and block searches below look through it, so they match nodes at any depth.
            var pages = settingsTree.GetBfsFlattenNodes(n => n).Where(n => n != settingsTree).ToArray();
            var cmd = (byte)(command & 0xFF);
            var cmdExt = (byte)(command >> 8);
            // The command code is the high byte when it is nonzero; otherwise it is the low byte.
            var cmdCode = (Adm1266PmbusCmdCode)((cmdExt != 0x00) ? cmdExt : cmd);
            // A manufacturer command has a nonzero high byte and a low byte with bit 7 clear, and
            // its low byte is then a page address. For example, 0x0305 files code 0x03 under Page
            // 5.
            var useMfrCmd = (cmdExt > 0) && ((cmd & 0x80) == 0);

            // Single-byte commands are appended directly under the root.
            if (command <= 0xFF)
            {
                settingsTree.AddChild(new KeyValuePair<Adm1266PmbusCmdCode, byte[]>(cmdCode, data));
                return;
            }
            if (useMfrCmd) // MFR Command
            {
                var pageAddr = cmd;
                // Reuses a Page node whose first data byte matches the address, so commands for
                // the same page share one node.
                var pageNode = pages.FirstOrDefault(n =>
                    (n.Value.Key == Adm1266PmbusCmdCode.Page) && (n.Value.Value[0] == pageAddr)
                );
                if (pageNode == null)
                {
                    pageNode = settingsTree.AddChild(new KeyValuePair<Adm1266PmbusCmdCode, byte[]>(
                        Adm1266PmbusCmdCode.Page, new byte[] { pageAddr })
                    );
                }
                pageNode.AddChild(new KeyValuePair<Adm1266PmbusCmdCode, byte[]>(cmdCode, data));
            }
            else
            {
                // The low seven bits select the instance of an indexed command.
                var cmdIndex = (int)(cmd & 0x7F);
                var cmpSize = 0;
                TreeNode<KeyValuePair<Adm1266PmbusCmdCode, byte[]>> cmdNode;
                switch (cmdCode)
                {
                    case Adm1266PmbusCmdCode.PdioCfg:
                        cmpSize = 2;
                        break;

                    case Adm1266PmbusCmdCode.DacCfg:
                        cmpSize = 2;
                        break;
                }
                // PdioCfg and DacCfg instances are merged into one shared block of 2-byte entries
                // per code: 16 entries for PdioCfg and 9 for DacCfg.
                if (cmpSize != 0)
                {
                    var numInstPerBlock = 0;
                    switch (cmdCode)
                    {
                        case Adm1266PmbusCmdCode.PdioCfg:
                            numInstPerBlock = 16;
                            break;

                        case Adm1266PmbusCmdCode.DacCfg:
                            numInstPerBlock = 9;
                            break;
                    }
                    cmdNode = pages
                        .Where(n => n.Value.Key == cmdCode)
                        .FirstOrDefault();
                    if (cmdNode == null)
                    {
                        // Block layout: byte 0 is the count of bytes after it, byte 1 is 0x00,
                        // then the entries follow. For PdioCfg that is 34 bytes, with byte 0 set
                        // to 33.
                        var blockData = new byte[2 + cmpSize * numInstPerBlock];
                        blockData[0] = (byte)(1 + cmpSize * numInstPerBlock);
                        blockData[1] = 0x00;
                        cmdNode = settingsTree.AddChild(new KeyValuePair<Adm1266PmbusCmdCode, byte[]>(cmdCode, blockData));
                    }
                    // Instance 3 lands at offset 2 + 3 * 2 = 8.
                    int idx = 2 + cmdIndex * cmpSize;
                    data.CopyTo(cmdNode.Value.Value, idx);
                }
                else
                {
                    // Other indexed commands each get their own node: byte 0 is the data length
                    // plus 1, byte 1 is the index, then the data. For example, two data bytes at
                    // index 5 give 03 05 d0 d1.
                    var cmdData = new byte[data.Length + 2];
                    cmdData[0] = (byte)(data.Length + 1);
                    cmdData[1] = (byte)cmdIndex;
                    data.CopyTo(cmdData, 2);
                    settingsTree.AddChild(new KeyValuePair<Adm1266PmbusCmdCode, byte[]>(cmdCode, cmdData));
                }
            }
        }

        private static string Get1266PmbusSettingsHexData(
            TreeNode<KeyValuePair<Adm1266PmbusCmdCode, byte[]>> settings
        )
        {
            var sb = new StringBuilder();
            // Depth-first order emits each Page record immediately before the records nested under
            // it.
            foreach (var child in settings.GetDfsFlattenNodes(n => n).Where(n => n != settings))
            {
                var cmdCode = child.Value.Key;
                var data = child.Value.Value;
                // The checksum makes length + code + data bytes sum to 0 mod 256; the byte cast
                // keeps only the low 8 bits. For example, length 2, code 0x10 and data 01 02 sum
                // to 21, giving 235 (0xEB).
                var cks = (byte)(256 - (data.Length + (byte)cmdCode + data.Sum(b => (long)b)));

                // Each line is ':', the length, the code as four hex digits, "00", the data, then
                // the checksum. The example above gives ":020010000102EB".
                sb.AppendFormat(
                    ":{0:X2}{1:X4}00{2:X2}{3:X2}",
                    data.Length, (byte)cmdCode, string.Concat(data.Select(b => $"{b:X2}").ToArray()), cks
                );
                sb.AppendLine();
            }
            return sb.ToString();
        }
    }
}
