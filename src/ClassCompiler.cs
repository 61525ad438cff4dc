/*
 * Builds the programming data for the current project and returns it to the caller as a list of
 * byte arrays: firmware register image, configuration data and debug data. CompileProject picks
 * the ADM1260 or ADM1266 path from the first device type. The ADM1260 path first builds a 256-byte
 * register image per device from the Register table. It then compiles the sequence and may ask the
 * user to save. After that it produces hex data and, on request, hex files, reporting progress
 * through ClassStatic throughout. A helper also searches the usual install folders for the
 * Graphviz dot executable.
 */
namespace Super_Sequencer_Designer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using Super_Sequencer_Designer.Properties;

    public partial class ClassCompiler
    {
        private const string OutputFolderSuffix = ".files";

        /// <summary>
        /// Reports success only when both the firmware and configuration arrays are non-null. If
        /// the first device type matches neither chip family, data stays as three nulls and the
        /// result is false. The device-specific methods replace the list through their own out
        /// parameter.
        /// </summary>
        public static bool CompileProject(out List<byte[,]> data, GenerateHexFiles generateHexFiles, bool generateDebugData, bool forceCompile = false)
        {
            data = new List<byte[,]>() { null, null, null };

            if (ClassAdmChip.isAdm1260Compatible(ClassStatic.DbWrapper.FirstDevType))
            {
                CompileAdm1260Project(out data, generateHexFiles, generateDebugData, forceCompile);
            }
            else if (ClassAdmChip.isAdm1266Compatible(ClassStatic.DbWrapper.FirstDevType))
            {
                CompileAdm1266Project(out data, generateHexFiles, generateDebugData, forceCompile);
            }

            if (data[0] != null && data[1] != null) 
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Probes Graphviz versions 2.16 through 2.38 in Program Files and Program Files (x86),
        /// including point releases .0 to .4. Returns an empty string when no dot.exe is found.
        /// </summary>
        private static string GraphvizExePath()
        {
            string graphvizExePath = string.Empty;

            for (int i = 16; i <= 38; i++)
            {
                if (File.Exists(@"C:\Program Files\Graphviz2." + i + @"\bin\dot.exe"))
                {
                    graphvizExePath = @"C:\Program Files\Graphviz2." + i + @"\bin\dot.exe";
                    break;
                }

                for (int subnum = 0; subnum < 5; subnum++)
                {
                    if (File.Exists(@"C:\Program Files\Graphviz2." + i + "." + subnum + @"\bin\dot.exe"))
                    {
                        graphvizExePath = @"C:\Program Files\Graphviz2." + i + "." + subnum + @"\bin\dot.exe";
                        break;
                    }
                }

                if (File.Exists(@"C:\Program Files (x86)\Graphviz2." + i + @"\bin\dot.exe"))
                {
                    graphvizExePath = @"C:\Program Files (x86)\Graphviz2." + i + @"\bin\dot.exe";
                    break;
                }

                for (int subnum = 0; subnum < 5; subnum++)
                {
                    if (File.Exists(@"C:\Program Files (x86)\Graphviz2." + i + "." + subnum + @"\bin\dot.exe"))
                    {
                        graphvizExePath = @"C:\Program Files (x86)\Graphviz2." + i + "." + subnum + @"\bin\dot.exe";
                        break;
                    }
                }
            }

            return graphvizExePath;
        }

        #region Adm1260
        /// <summary>
        /// Progress is set up for three steps. On an early return, such as a failed sequence
        /// compile or a refused save prompt, the finally block still hides progress and packs the
        /// arrays. The caller then sees nulls, which CompileProject turns into false.
        /// </summary>
        private static void CompileAdm1260Project(out List<byte[,]> data, GenerateHexFiles generateHexFiles, bool generateDebugData, bool forceCompile)
        {
            var ds = ClassStatic.DbWrapper.DsPrj;
            byte[,] fwData = null;
            byte[,] cfgData = null;
            byte[,] debugData = null;

            try
            {
                int iProgress = 0;
                ClassStatic.InitProgress(iProgress++, 3, "Compiling sequence ...");

                fwData = GenerateAdm1260RegValues();

                ClassStatic.SetProgressValue(iProgress++);

                // Check if device is Rev. C, to remove incompatible commands
                ClassI2cDevice dev = ClassDongle.IsOnlineMode ? ClassDongle.GetSelectedAdmDevices().FirstOrDefault() : null;
                // Without online mode or a selected device, the code assumes Rev. C, so the
                // sequence compile drops the commands that Rev. C cannot use.
                ClassAdmChip.Adm1260_isAdm1260RevC = dev != null ? dev.GetAdmChipInfoFromHw(false).Adm1260HwRev.Equals("Rev.C") : true;

                List<DataSetPrj.DeviceSequenceDataTable> devicesWithoutSequence = CompileAdm1260Sequence();

                if (devicesWithoutSequence == null)
                {
                    return;
                }

                ClassStatic.SetProgressValue(iProgress++);

                // Prompts only when hex files are requested, the project has unsaved changes and
                // the compile is not forced. Declining leaves cfgData null.
                if (
                    (generateHexFiles != GenerateHexFiles.NotGenerate)
                    && ClassStatic.DbWrapper.ProjectChangedAfterLastSave
                    && !forceCompile
                    )
                {
                    if (AppMessage.Raise(AppMessageType.InstantYesNo, Resources.MsgProjectNeedsSaveBeforeGenerateHex) != AppMessageResult.Yes)
                    {
                        return;
                    }

                    ClassStatic.DbWrapper.SaveProjectDataSet(false);
                }

                if (GenerateAdm1260HexData(devicesWithoutSequence, fwData, out debugData, out cfgData, generateDebugData))
                {
                    if (generateHexFiles != GenerateHexFiles.NotGenerate)
                    {
                        // Addresses are taken in Device row order, which matches the row index of
                        // fwData, so each address lines up with its register image.
                        GenerateAdm1260HexFiles(ds.Device.Select(r => (byte)r.I2C_ADDRESS).ToArray(), fwData, debugData, cfgData, generateHexFiles, false);
                    }
                }

                ClassStatic.SetProgressValue(iProgress++);
            }
            finally
            {
                ClassStatic.HideProgress(true);
                data = new List<byte[,]> { fwData, cfgData, debugData };
            }
        }

        /// <summary>
        /// Returns one 256-byte row per Device row, indexed in the same order, or null when the
        /// project is not ADM1260-compatible.
        /// </summary>
        private static byte[,] GenerateAdm1260RegValues()
        {
            if (!ClassAdmChip.isAdm1260Compatible(ClassStatic.DbWrapper.FirstDevType))
            {
                return null;
            }

            var ds = ClassStatic.DbWrapper.DsPrj;
            byte[,] result = new byte[ds.Device.Rows.Count, 256];

            for (int devIndex = 0; devIndex < ds.Device.Rows.Count; devIndex++)
            {
                var devRow = ds.Device[devIndex];

                // Write registers
                foreach (var regRow in ds.Register.Where(r => (r.DEV_ADDR.Split(';').Contains(devRow.I2C_ADDRESS.ToString()))))
                {
                    int size = int.Parse(regRow.WIDTH);
                    int regAddr = int.Parse(regRow.ADDRESS);
                    string value = regRow.VALUE;

                    // The hex string is used from its end, two digits per byte, so the least
                    // significant byte lands at the lowest address. The byte count comes from
                    // WIDTH, which is shifted right by 8 each pass. For example, WIDTH 65535 with
                    // value "1A2B" writes 0x2B at ADDRESS and 0x1A at ADDRESS+1. Digits that run
                    // out give 0.
                    while (size > 0)
                    {
                        byte valueByte = 0;

                        if (value.Length > 0)
                        {
                            valueByte = byte.Parse(value.Last().ToString(), NumberStyles.HexNumber);
                            value = value.Remove(value.Length - 1);
                        }

                        if (value.Length > 0)
                        {
                            valueByte += (byte)(byte.Parse(value.Last().ToString(), NumberStyles.HexNumber) << 4);
                            value = value.Remove(value.Length - 1);
                        }

                        // Addresses beyond the image are dropped, but regAddr still advances for
                        // the remaining bytes.
                        if (regAddr < 256)
                            result[devIndex, regAddr] = valueByte;

                        regAddr++;

                        size = size >> 8;
                    }
                }

                // The ICB address is the 1-based device index. It is stored both in the row and in
                // register 0x56 so the two stay the same. The fixed writes below override whatever
                // the Register table set for these addresses.
                devRow.IcbAddress = (devIndex + 1);
                result[devIndex, 0x56] = (byte)(devIndex + 1);   // ICB_ADDR
                result[devIndex, 0x57] = 0x01;                   // ICB_EN
                result[devIndex, 0x5E] = 0x3F;                   // TEMP_CONFIG
                result[devIndex, 0x81] |= 0x1C;                  // F1/2/3_LCORR_OUT
                result[devIndex, 0x90] |= 0x01;                  // ON_OVERRIDE
                result[devIndex, 0x93] &= 0xFE;                  // GROUP_EN
                result[devIndex, 0x94] = 0x00;
                result[devIndex, 0x95] = 0x00;
                result[devIndex, 0x96] = 0x00;
                result[devIndex, 0x97] = 0x00;
                result[devIndex, 0x98] = 0x00;
                result[devIndex, 0x99] = 0x00;
                result[devIndex, 0x9A] = 0x00;
                result[devIndex, 0x9B] = 0x00;

                // These defaults remain in place when the revision cannot be parsed in the try
                // block below.
                result[devIndex, 0x9D] = 153;
                result[devIndex, 0x9E] = 153;
                result[devIndex, 0x9F] = 153;

                try
                {
                    // Packs MFR_REVISION "XXXX.YY" as BCD across three bytes. For example, "12.5"
                    // pads to "0012" and "05", giving 0x9D=0x05, 0x9E=0x12 and 0x9F=0x00. A
                    // revision without a '.' throws on configVersion[1] and falls into the catch.
                    string[] configVersion = devRow.MFR_REVISION.Split('.');
                    configVersion[0] = configVersion[0].Trim().PadLeft(4, '0');
                    configVersion[1] = configVersion[1].Trim().PadLeft(2, '0');
                    result[devIndex, 0x9D] = (byte)(((configVersion[1][0] - '0') << 4) + (configVersion[1][1] - '0'));
                    result[devIndex, 0x9E] = (byte)(((configVersion[0][2] - '0') << 4) + (configVersion[0][3] - '0'));
                    result[devIndex, 0x9F] = (byte)(((configVersion[0][0] - '0') << 4) + (configVersion[0][1] - '0'));
                }
                catch
                {
                    // The error is shown for each device whose revision fails to parse, and the
                    // loop continues with the remaining devices.
                    AppMessage.Raise(AppMessageType.InstantError, "Error configuration version format." +
                        "\nCorrect Format: XXXX.YY, XXXX <= 9999, YY <= 99.");
                }
            }

            return result;
        }
        #endregion
    }
}
