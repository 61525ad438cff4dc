/*
 * Turns a project's sequencing data into two kinds of output: a Graphviz picture of an
 * ADM1260-style state table, and the per-device byte blocks for ADM1266 devices. Write1260DotFile
 * writes a dot file with one table node per state and coloured edges for the sequence, timeout and
 * monitor exits, then starts the Graphviz executable to render a PNG next to the project.
 * CompileAdm1266Project builds the user data, project settings, logic, fan, AB config and sequence
 * blocks. It stops when the settings, logic, fan or sequence block is missing, and can then write
 * hex files, debug files and an HTML dump. ValidateAdm1266Sequence walks a sequence tree and
 * collects an error record for each missing assignment or exceeded limit it finds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Super_Sequencer_Designer.Properties;
using System.Windows.Forms;
using sdpApi1;
using System.Diagnostics.Eventing.Reader;
using Super_Sequencer_Designer;


namespace Super_Sequencer_Designer
{
    public partial class ClassCompiler
    {

        /// <summary>
        /// Ezt hivogatjuk meg
        /// </summary>
        /// <param name="project">A projekt, amibol a grafot csinalja</param>
        /// <param name="dotFilename">A dot file neve</param>
        /// <param name="devSeqTable">Belole jon ki a projekt</param>
        /// <param name="devIndex">Melyik device legyen lerajzolva. Ha -1 akkor az osszes</param>
        private static void Write1260DotFile(DataSetPrj project, string dotFilename, List<DataSetPrj.DeviceSequenceDataTable> devSeqTable, int devIndex)
        {
            // GraphvizExePath returns an empty string when no dot executable is found; in that
            // case nothing is written, not even the .dot file.
            string dotPath = GraphvizExePath();
            if (dotPath == string.Empty)
            {
                return;
            }

            StreamWriter writer;
            int startDevIndex, startRowIndex, endDevIndex;

            // Creating the file and writing the graph header share one try, so a file that cannot
            // be created is reported through AppMessage and the method stops before the writer is
            // used.
            try
            {
                writer = File.CreateText(dotFilename);
                writer.WriteLine("digraph structs{");
                writer.WriteLine("node [shape=plaintext]");
            }
            catch (Exception ex)
            {
                AppMessage.Raise(AppMessageType.InstantError, ex.Message);     //LNG
                return;
            }

            // A devIndex of -1 makes every device a column; any other value draws only that
            // device. Example: devIndex 2 gives startDevIndex 2 and the column loop j = 2..2,
            // while -1 with three devices gives columns 0..2. The state rows always come from
            // devSeqTable[startDevIndex], so every other device's table must have at least as many
            // rows, because it is read with the same index i.
            if (devIndex == -1)
            {
                startDevIndex = 0;
                startRowIndex = 0;
                endDevIndex = project.Device.Count;
            }
            else
            {
                startDevIndex = devIndex;
                startRowIndex = devIndex;
                endDevIndex = devIndex + 1;
            }


            string str;
            string gotoStair = " GOTO ";
            /*--------------------------------------------------------------------*/
            for (int i = 0; i < devSeqTable[startDevIndex].Count; i++)
            {
                // One node is emitted for each state row i of the first selected device. The
                // System Fault state is never drawn, in either mode.
                if (devSeqTable[startDevIndex][i].VS_NAME == "System Fault")
                {
                    continue;
                }

                // When only one device is drawn, DUPLICATED rows are left out. In all-device mode
                // they stay, with a light blue cell and their ghost name.
                if (devIndex >= 0)
                {
                    if (devSeqTable[startDevIndex][i].DUPLICATED)
                    {
                        continue;
                    }
                }

                // The node id is the quoted state name, which the edge lines below reuse. The
                // label is an HTML-like Graphviz table whose first cell spans the five labelled
                // rows Device, Sequence, TimeOut, Monitor and Output.
                writer.WriteLine("\"" + devSeqTable[startDevIndex][i].VS_NAME + "\" [label=<<TABLE BORDER=\"1\" CELLBORDER=\"1\" CELLSPACING=\"0\">");
                writer.WriteLine("<TR>");
                // TOKEN is printed as two upper-case hex digits (10 gives 0A). The BB and RR flags
                // come from BBWRITE_ENABLE and ADCRR_ENABLE and print as 1 or 0.
                writer.WriteLine("    <TD ROWSPAN=\"5\"> " + devSeqTable[startDevIndex][i].VS_NAME + "<BR/>(Token " + devSeqTable[startDevIndex][i].TOKEN.ToString("X2") + ")" +
                                "<BR/>(BB = " + (devSeqTable[startDevIndex][i].BBWRITE_ENABLE ? "1" : "0") + ")" + "<BR/>(RR = " + (devSeqTable[startDevIndex][i].ADCRR_ENABLE ? "1" : "0") + ")" + "</TD>");
                writer.WriteLine("    <TD>Device</TD>");
                for (int j = startRowIndex; j < endDevIndex; j++)
                {
                    // The column header for each device is its model and its I2C address in hex;
                    // an address of 52 prints as 34.
                    writer.WriteLine("    <TD>" + project.Device[j].MODEL + "@" + project.Device[j].I2C_ADDRESS.ToString("X2") + "</TD>");
                }
                writer.WriteLine("</TR>");
                writer.WriteLine("<TR>");
                writer.WriteLine("    <TD>Sequence</TD>");
                for (int j = startRowIndex; j < endDevIndex; j++)
                {
                    var seqRow = devSeqTable[j][i];
                    // Cells of duplicated rows get a light blue background, so ghost states stand
                    // out from real ones.
                    str = seqRow.DUPLICATED ? ("    <TD BGCOLOR=\"lightblue\">") : ("    <TD>");
                    // The branches are tried in order, so a row with both the transmit and receive
                    // peer-to-peer flags shows only as a Ping. A broadcast wait shows only when
                    // neither peer-to-peer flag is set.
                    if (seqRow.ENABLE_TX_SEQ_P2P)
                    {
                        str += "Ping @" + seqRow.SEQ_P2P_ADDR.ToString("X2") + gotoStair + seqRow.SEQ_EXIT;
                    }
                    else if (seqRow.ENABLE_RX_SEQ_P2P)
                    {
                        // A receive-ping row is described only when it is flagged ISPING or when a
                        // single device is drawn; otherwise its cell stays empty.
                        if (seqRow.ISPING || devIndex >= 0)
                        {
                            str += "Wait Ping from @" + seqRow.SEQ_P2P_ADDR.ToString("X2") + gotoStair + seqRow.SEQ_EXIT;
                        }
                    }
                    else if (seqRow.ENABLE_RX_SEQ_BC)
                    {
                        str += "Wait for BC, EXIT = " + seqRow.SEQ_EXIT;
                    }
                    else if (seqRow.SEQ_ENABLE)
                    {
                        // SMBus Jump has no compared value, so it is shown as IF ... AFTER delay;
                        // other conditions show the compared value and FOR delay. SEQ_DELAY
                        // indexes Adm1260_SeqDelayOptions, so it must lie within that array. A
                        // trailing ", BC" marks a row that also transmits a broadcast.
                        if (seqRow.SEQ_COND == "SMBus Jump")
                        {
                            str += " IF " + seqRow.SEQ_COND + " AFTER " + ClassAdmChip.Adm1260_SeqDelayOptions[seqRow.SEQ_DELAY] + gotoStair + seqRow.SEQ_EXIT + (seqRow.ENABLE_TX_SEQ_BC ? ", BC" : string.Empty);
                        }
                        else
                        {
                            str += " IF " + seqRow.SEQ_COND + " = " + seqRow.SEQ_VALUE.ToString() + " FOR " + ClassAdmChip.Adm1260_SeqDelayOptions[seqRow.SEQ_DELAY] + gotoStair + seqRow.SEQ_EXIT + (seqRow.ENABLE_TX_SEQ_BC ? ", BC" : string.Empty);
                        }
                    }
                    else if (!seqRow.SEQ_ENABLE)
                    {
                        // A disabled sequence step still shows BC if it broadcasts; otherwise its
                        // cell is blank.
                        str += seqRow.ENABLE_TX_SEQ_BC ? "BC" : string.Empty;
                    }

                    // Ghost rows append DUPLICATED_VSNAME in brackets after whatever the branches
                    // above wrote.
                    if (seqRow.DUPLICATED)
                        str += "[Ghost = " + seqRow.DUPLICATED_VSNAME + "]";

                    str += "</TD>";
                    writer.WriteLine(str);
                }
                writer.WriteLine("</TR>");
                writer.WriteLine("<TR>");
                writer.WriteLine("    <TD>TimeOut</TD>");
                for (int j = startRowIndex; j < endDevIndex; j++)
                {
                    var seqRow = devSeqTable[j][i];
                    str = "    <TD>";
                    // With a timeout enabled, the cell describes the failing case: a failed ping,
                    // or the negated condition (IF NO for SMBus Jump, != value otherwise). It is
                    // empty when no condition applies. Then comes AFTER, with the delay that
                    // TO_DELAY picks from Adm1260_TimeoutOptions, and the GOTO target.
                    if (seqRow.TO_ENABLE)
                    {
                        if (seqRow.ENABLE_TX_SEQ_P2P)
                        {
                            str += " IF FAIL ";
                        }
                        else if (seqRow.SEQ_ENABLE && seqRow.SEQ_COND != string.Empty)
                        {
                            if (seqRow.SEQ_COND == "SMBus Jump")
                            {
                                str += " IF NO " + seqRow.SEQ_COND;
                            }
                            else
                            {
                                str += " IF " + seqRow.SEQ_COND + " != " + seqRow.SEQ_VALUE.ToString();
                            }
                        }
                        str += " AFTER " + ClassAdmChip.Adm1260_TimeoutOptions[seqRow.TO_DELAY] + gotoStair + seqRow.TO_EXIT;
                    }
                    else
                    {
                        // A disabled timeout still lists its exit, if it has one, as a plain EXIT
                        // = entry.
                        str += seqRow.TO_EXIT == string.Empty ? string.Empty : "EXIT = " + seqRow.TO_EXIT;
                    }
                    str += "</TD>";
                    writer.WriteLine(str);
                }
                writer.WriteLine("</TR>");
                writer.WriteLine("<TR>");
                writer.WriteLine("    <TD>Monitor</TD>");
                for (int j = startRowIndex; j < endDevIndex; j++)
                {
                    var seqRow = devSeqTable[j][i];
                    str = "    <TD>";
                    // An enabled monitor is shown as the ADC warning value ORed with MO_CONDITION,
                    // leading to MO_EXIT. A disabled one shows only a non-empty exit.
                    str += seqRow.MO_ENABLE ? ("IF ADC_WN = " + seqRow.MO_ADC_WARNING.ToString() + " OR [" + seqRow.MO_CONDITION + "]") + gotoStair + seqRow.MO_EXIT : (seqRow.MO_EXIT == string.Empty ? string.Empty : ("EXIT = " + seqRow.MO_EXIT));
                    str += "</TD>";
                    writer.WriteLine(str);
                }
                writer.WriteLine("</TR>");
                writer.WriteLine("<TR>");
                writer.WriteLine("    <TD>Output</TD>");
                for (int j = startRowIndex; j < endDevIndex; j++)
                {
                    var seqRow = devSeqTable[j][i];
                    // OUTPUT is written into the cell unchanged.
                    str = "    <TD>" + seqRow.OUTPUT + "</TD>";
                    writer.WriteLine(str);
                }
                writer.WriteLine("</TR>");
                writer.WriteLine("</TABLE>>];");
                // At most one edge of each kind is drawn per state. The loop overwrites, so with
                // several devices the last device in the range that has a non-empty exit decides
                // the edge, and the edge's source is that device row's VS_NAME.
                string exitSeq = string.Empty, exitTo = string.Empty, exitM = string.Empty;
                for (int j = startRowIndex; j < endDevIndex; j++)
                {
                    var seqRow = devSeqTable[j][i];
                    if (seqRow.SEQ_EXIT != string.Empty)
                    {
                        exitSeq = "\"" + seqRow.VS_NAME + "\"->\"" + seqRow.SEQ_EXIT + "\"";
                    }
                    if (seqRow.TO_EXIT != string.Empty)
                    {
                        exitTo = "\"" + seqRow.VS_NAME + "\"->\"" + seqRow.TO_EXIT + "\"";
                    }
                    if (seqRow.MO_EXIT != string.Empty)
                    {
                        exitM = "\"" + seqRow.VS_NAME + "\"->\"" + seqRow.MO_EXIT + "\"";
                    }
                }

                // Sequence edges are green, timeout edges red and monitor edges blue; each is
                // labelled with its kind.
                if (exitSeq != string.Empty)
                {
                    str = exitSeq + "[color=Green, label=Sequence];";
                    writer.WriteLine(str);
                }
                if (exitTo != string.Empty)
                {
                    str = exitTo + "[color=Red, label=TimeOut];";
                    writer.WriteLine(str);
                }
                if (exitM != string.Empty)
                {
                    str = exitM + "[color=Blue, label=Monitor];";
                    writer.WriteLine(str);
                }
            }
            /*--------------------------------------------------------------------*/
            writer.WriteLine("}");
            // The writer is closed before dot runs, so the file is complete on disk when it is
            // read.
            writer.Close();

            if (dotPath != string.Empty)
            {
                try
                {
                    // The PNG goes to a folder next to the project file, named after the project
                    // file plus OutputFolderSuffix. First() throws when the Project table is
                    // empty, and that exception is reported by the catch below.
                    string outputFolder = Path.GetDirectoryName(project.Project.First().ProjectFile) +
                            "\\" + Path.GetFileNameWithoutExtension(project.Project.First().ProjectFile) +
                            OutputFolderSuffix;

                    if (!Directory.Exists(outputFolder))
                    {
                        Directory.CreateDirectory(outputFolder);
                    }

                    Process proc = new Process();
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    proc.StartInfo.FileName = dotPath;
                    string picFileName = outputFolder + "\\" + Path.GetFileNameWithoutExtension(dotFilename) + ".png";

                    // Any older picture is deleted first, so a failed render cannot leave an old
                    // image that looks current.
                    if (File.Exists(picFileName)) File.Delete(picFileName);

                    // Both paths are quoted so spaces in them survive. -Tpng selects PNG output
                    // and -o names the output file.
                    proc.StartInfo.Arguments = "\"" + dotFilename + "\" -Tpng -o \"" + picFileName + "\"";

                    // The process is started but not awaited, so the PNG may appear after this
                    // method has returned.
                    proc.Start();
                }
                catch (Exception ex)
                {
                    AppMessage.Raise(AppMessageType.InstantError, ex.Message);     //LNG
                }
            }
        }

        /// <summary>
        /// Builds the seven per-device blocks and, unless generateHexFiles is NotGenerate, writes
        /// them out. data is assigned in the finally block in the order configuration, sequence,
        /// user data, project settings, logic, fan, AB config, so after an early return the blocks
        /// not yet built are null. forceCompile skips the unsaved-project prompt and answers file
        /// dialogs automatically. generateDebugData adds the MAC files after a successful hex
        /// write.
        /// </summary>
        private static void CompileAdm1266Project(out List<byte[,]> data, GenerateHexFiles generateHexFiles, bool generateDebugData, bool forceCompile)
        {
            DataSetPrj proj = ClassStatic.DbWrapper.DsPrj;
            byte[,] projectConfigurationData = null;
            byte[,] sequenceData = null;
            byte[,] userDataData = null;
            byte[,] projectSettingsData = null;
            byte[,] logicData = null;
            byte[,] fanData = null;
            byte[,] abConfigData = null;

            try
            {
                // The progress bar has three steps: blocks built, sequence packed, files written.
                // HideProgress in finally closes it on every return path.
                ClassStatic.InitProgress(0, 3, "Compiling project ...");

                // Each 2-D block is indexed [device, byte]. This configuration block is
                // zero-filled here and passed on unchanged.
                projectConfigurationData = new byte[proj.Device.Count, 128];

                // The user data row holds a two-byte little-endian length, at most 64 text bytes
                // and a CRC byte. Example: USER_DATA "abc" gives n 3, length bytes 06 00, the text
                // in bytes 2..4 and the CRC at byte 5; the stored 6 counts header, text and CRC.
                userDataData = new byte[proj.Device.Rows.Count, 512];

                for (int f_Ctr = 0; f_Ctr < proj.Device.Count; f_Ctr++)
                {
                    // Take(64) caps the UTF-8 bytes, so n stays within 0..64, the byte cast cannot
                    // overflow, and the data stays far inside the 512-byte row.
                    byte[] bytes = Encoding.UTF8.GetBytes(proj.Device[f_Ctr].USER_DATA).Take(64).ToArray();
                    byte n = (byte)bytes.Length;
                    userDataData[f_Ctr, 0] = (byte)((n + 3) & 0xff);
                    userDataData[f_Ctr, 1] = (byte)(((n + 3) >> 8) & 0xff);
                    for (int f_I = 0; f_I < n; f_I++)
                    {
                        userDataData[f_Ctr, f_I + 2] = bytes[f_I];
                    }
                    // crc8 is given this row of the 2-D array and n + 2 as the length, and its
                    // result is stored right after the text.
                    userDataData[f_Ctr, n + 2] = ClassStatic.crc8(userDataData, f_Ctr, true, true, n + 2);
                }

                // Each of these generators reports failure by returning null. The method then
                // stops, and the blocks not yet built stay null in data.
                projectSettingsData = Generate1266ProjectConfiguration();

                if (projectSettingsData == null)
                {
                    return;
                }

                logicData = Generate1266LogicData();
                if (logicData == null)
                {
                    return;
                }

                fanData = Generate1266FanSettingsData();
                if (fanData == null)
                {
                    return;
                }

                // The AB configuration result is not checked for null; it is passed on as
                // returned.
                abConfigData = GenerateAdm1266AbConfig();

                ClassStatic.SetProgressValue(1);

                // With no user-selected sequence, or when compilation yields no entries,
                // sequenceData stays null and the method returns below before any file is written.
                IDictionary<DataSetPrj.DeviceRow, byte[]> sequenceHex = proj.Adm1266Sequence.UserSelectedSeq != null ? CompileAdm1266Sequence(proj.Adm1266Sequence.UserSelectedSeq) : null;
                if ((sequenceHex != null) && sequenceHex.Any())
                {
                    // Sequence rows are 14339 bytes: three length bytes, up to 14335 sequence
                    // bytes and one CRC byte.
                    sequenceData = new byte[proj.Device.Count, 14339];
                    for (int j = 0; j < proj.Device.Count; j++)
                    {
                        // The dictionary is keyed by device row, so every device in the project
                        // needs an entry or the indexer throws.
                        byte[] dataSeq = sequenceHex[ClassStatic.DbWrapper.DsPrj.Device[j]];
                        int seqLenght = dataSeq.Count();

                        // Lengths of 14336 or more are rejected, which keeps seqLenght + 3 inside
                        // the 14339-byte row. The configuration and sequence blocks are then both
                        // cleared, so data shows the failure.
                        if (seqLenght >= 14336)
                        {
                            AppMessage.Raise(AppMessageType.InstantError,
                                "Failed to generate sequence data: sequence is too big to fit into device."); //LNG : 3.x
                            projectConfigurationData = null;
                            sequenceData = null;
                            return;
                        }

                        // The stored length is the sequence length plus the CRC byte, as three
                        // little-endian bytes. Example: 1000 bytes give 1001 = 0x0003E9, stored as
                        // E9 03 00.
                        sequenceData[j, 0] = (byte)((seqLenght + 1) & 0xFF);
                        sequenceData[j, 1] = (byte)(((seqLenght + 1) >> 8) & 0xFF);
                        sequenceData[j, 2] = (byte)(((seqLenght + 1) >> 16) & 0xFF);

                        for (int k = 0; k < seqLenght; k++)
                        {
                            sequenceData[j, k + 3] = dataSeq[k];
                        }
                        // Unlike the user data CRC, this one is computed over the compiled
                        // sequence bytes alone, not over the header.
                        sequenceData[j, seqLenght + 3] = ClassStatic.crc8(dataSeq, true, false, 0);
                    }
                }

                if (sequenceData == null)
                {
                    return;
                }

                ClassStatic.SetProgressValue(2);

                if (generateHexFiles != GenerateHexFiles.NotGenerate)
                {
                    // Before files are written, unsaved changes lead to a yes/no prompt. Any
                    // answer but Yes stops here; Yes saves the project first. forceCompile skips
                    // both the prompt and the save.
                    if (ClassStatic.DbWrapper.ProjectChangedAfterLastSave && !forceCompile)
                    {
                        var result = AppMessage.Raise(AppMessageType.InstantYesNo, Resources.MsgProjectNeedsSaveBeforeGenerateHex);        //LNG
                        if (result != AppMessageResult.Yes)
                        {
                            return;
                        }
                        ClassStatic.DbWrapper.SaveProjectDataSet(false);
                    }
                }


                if (generateHexFiles != GenerateHexFiles.NotGenerate)
                {
                    // A null output directory only skips creating the folder; generation still
                    // goes on.
                    string exportDir = GetOutputDir();

                    if (exportDir != null)
                    {
                        if (generateHexFiles != GenerateHexFiles.NotGenerate)
                        {
                            if (!Directory.Exists(exportDir))
                            {
                                Directory.CreateDirectory(exportDir);
                            }
                        }
                    }

                    // The current dialog service is kept so it can be put back after generation.
                    DialogService dlgService = DialogService.Instance;
                    if (forceCompile)
                    {
                        // In forced mode, file dialogs are answered by a callback. The flag picks
                        // .bin when true and .hex otherwise. The answer is the file in the
                        // application startup folder that matches adm126* with that extension and
                        // whose name sorts last, or null when there is none.
                        DialogService.Instance = new CallBackDialogService(
                            (x) =>
                            {
                                var ext = x ? ".bin" : ".hex";
                                var latestFile = Directory.GetFiles(Application.StartupPath, "adm126*" + ext)
                                            .OrderByDescending(f => f)
                                            .FirstOrDefault();
                                return latestFile;
                            }
                        );
                    }

                    // The blocks are passed in the same order as in data. Debug MAC files are
                    // written only when hex generation reports success.
                    if (GenerateAdm1266HexFiles(new List<byte[,]>() 
                    { projectConfigurationData, sequenceData, userDataData, projectSettingsData, logicData, fanData, abConfigData }, generateHexFiles))
                    {
                        if (generateDebugData)
                        {
                            GenerateAdm1266MacFiles(sequenceData);
                        }
                    }
                    else
                    {
                        AppMessage.Raise(AppMessageType.InstantError, "Failed to genereate .hex files.");       //LNG
                    }

                    // The previous dialog service is restored, so the callback applies only to
                    // this generation.
                    DialogService.Instance = dlgService;
                }

                ClassStatic.SetProgressValue(3);

                if (generateHexFiles != GenerateHexFiles.NotGenerate)
                {
                    // The HTML dump of the sequence is produced only in the modes that generate
                    // files.
                    Dump1266SequenceHtml();
                }
            }
            finally
            {
                ClassStatic.HideProgress(true);

                // Assigned here so the out parameter is set on every return path, including the
                // early returns above.
                data = new List<byte[,]>() { projectConfigurationData, sequenceData, userDataData, projectSettingsData, logicData, fanData, abConfigData }; 
            }
        }

        /// <summary>
        /// Checks a virtual sequence tree and returns a list of compile errors instead of stopping
        /// at the first one. Errors found on rule rows are attached to the nearest action that owns
        /// the rule.
        /// </summary>
        private static List<Adm1266SequenceCompileErrorEventArgs> ValidateAdm1266Sequence(TreeNode<DataRow> virtualSequence)
        {
            var seqCompileErrors = new List<Adm1266SequenceCompileErrorEventArgs>();
            // Counts IF ... FOR timer actions per step row, to enforce the limit of five per step.
            var actionVisitedCnt = new Dictionary<DataSetPrj.Adm1266StepRow, int>();

            // The tree is flattened breadth-first, so each node is visited once by the loops
            // below.
            var virtualSequenceNodes = virtualSequence.GetBfsFlattenNodes(n => n).ToList();

            // More than 1023 step rows is reported once, with no row attached.
            if (virtualSequenceNodes.Count(n => n.Value is DataSetPrj.Adm1266StepRow) > 1023)
            {
                seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(null, string.Format("Too many states (> {0})!", 1023)));       //LNG
            }

            foreach (var n in virtualSequenceNodes)
            {
                // Each node is an action row, a rule row or neither; nodes of any other type are
                // skipped.
                var actionRow = n.Value as DataSetPrj.Adm1266ActionRow;
                var ruleRow = n.Value as DataSetPrj.Adm1266RuleRow;

                if (actionRow != null)
                {
                    // Multi-target actions must list at least one sub-action; the message depends
                    // on the action type.
                    if ((actionRow.ActionUIType == Adm1266ActionUIType.DisableMultipleRail) ||
                        (actionRow.ActionUIType == Adm1266ActionUIType.EnableMultipleRail) ||
                        (actionRow.ActionUIType == Adm1266ActionUIType.SetMultiplePdioGpio) ||
                        (actionRow.ActionUIType == Adm1266ActionUIType.SetMultipleSignal))
                    {
                        if (actionRow.GetOrderedActionRows().Length == 0)
                        {
                            string msg = null;

                            switch (actionRow.ActionUIType)
                            {
                                case Adm1266ActionUIType.DisableMultipleRail:
                                    msg = "\"Disable Rail\" has no rail assigned!";        //LNG
                                    break;

                                case Adm1266ActionUIType.EnableMultipleRail:
                                    msg = "\"Enable Rail\" has no rail assigned!";        //LNG
                                    break;

                                case Adm1266ActionUIType.SetMultiplePdioGpio:
                                    msg = "\"Set Pdio or Gpio\" has no pin assigned!";    //LNG
                                    break;

                                case Adm1266ActionUIType.SetMultipleSignal:
                                    msg = "\"Set Signal\" is empty!";                    //LNG
                                    break;
                            }

                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow, msg));
                        }
                    }

                    // The single-target checks below form one chain, so an action matches at most
                    // one of them; the multi-target check above is separate.
                    if (actionRow.ActionUIType == Adm1266ActionUIType.SetSinglePdioGpio)
                    {
                        if ((actionRow.PadRow == null) || (actionRow.PadRow.IsEmptyPad))
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow, "Set Pdio or Gpio action has no pin assigned!"));    //LNG
                        }
                    }
                    else if (
                        (actionRow.ActionUIType == Adm1266ActionUIType.DisableSingleRail) || (actionRow.ActionUIType == Adm1266ActionUIType.EnableSingleRail)
                        )
                    {
                        // An unassigned rail is reported first, and only an assigned rail is
                        // checked for a control pin, so an action gets at most one of these two
                        // messages.
                        if (actionRow.SupplyRailRow == null || actionRow.SupplyRailRow.IsEmptyRail)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow, "Supply rail is not assigned!"));      //LNG
                        }
                        else if (actionRow.SupplyRailRow.EnablePadIsEmpty)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow, "Control pin of " + actionRow.SupplyRailRow.NAME + " is not assigned!"));  //LNG
                        }
                    }
                    else if (
                        (actionRow.ActionUIType == Adm1266ActionUIType.SetSingleSignal) 
                        )
                    {
                        // A signal uses the same supply-rail row as a rail, so the same two checks
                        // apply, with signal wording.
                        if (actionRow.SupplyRailRow == null || actionRow.SupplyRailRow.IsEmptyRail)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow, "Signal is not assigned!"));      //LNG
                        }
                        else if (actionRow.SupplyRailRow.EnablePadIsEmpty)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow, "Control pin of " + actionRow.SupplyRailRow.NAME + " is not assigned!"));  //LNG
                        }
                    }
                    else if (actionRow.IsRuleAction)
                    {
                        if ((actionRow.ActionUIType == Adm1266ActionUIType.IfForTimer))
                        {
                            var a = actionRow;
                            // Timer IF actions can sit below other actions. The walk climbs
                            // parents until it reaches one tied to a step row, and it relies on
                            // such an ancestor existing.
                            while (a.Adm1266StepRow == null)        //hierarchia alapján végigmegyün a redundáns sorokon
                            {
                                a = a.Adm1266ActionRowParent;       //mígnem olyat találunk amiben benne van a step_row.
                            }

                            //Ez az IF comand a step indexén belül hányszor szerepel?
                            int timerCmndsInSameStep;
                            // The per-step counter goes up on each visit, and the sixth and every
                            // later timer IF in the same step each add an error. Example: seven in
                            // one step give two errors.
                            if (actionVisitedCnt.TryGetValue(a.Adm1266StepRow, out timerCmndsInSameStep))
                            {
                                actionVisitedCnt[a.Adm1266StepRow]++;
                                timerCmndsInSameStep++;
                            }
                            else
                            {
                                actionVisitedCnt.Add(a.Adm1266StepRow, 1);
                                timerCmndsInSameStep = 1;
                            }

                            //Ha van 5-nél több IF command a step indexén belül akkor hibaüzenet...
                            if (timerCmndsInSameStep > 5)
                            {
                                seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow,
                                    "Action number of \"IF ... FOR... (ms)\" exceeds limit (" + 5 + ")!"));         //LNG
                            }
                        }

                        // Every rule action, timer or not, must have a rule and at least one
                        // sub-action; both problems can be reported for the same row.
                        var subActions = actionRow.GetOrderedActionRows();
                        if (actionRow.GetRuleRow() == null)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow, "Rule in IF statement is empty!"));         //LNG
                        }
                        if (!subActions.Any())
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow, "Action in IF statement is empty!"));      //LNG
                        }
                    }
                    else if (actionRow.ActionUIType == Adm1266ActionUIType.Goto)
                    {
                        // A GOTO needs a target step with a non-empty name.
                        if (actionRow.SeqStepRow == null || actionRow.SeqStepRow.Name == string.Empty)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow, "GOTO's exit is not assigned!"));          //LNG
                        }
                    }
                    else if (actionRow.ActionUIType == Adm1266ActionUIType.StopTimer ||
                            actionRow.ActionUIType == Adm1266ActionUIType.StartTimer ||
                            actionRow.ActionUIType == Adm1266ActionUIType.SetTimer)
                    {
                        // Timer actions keep their target timer in PadRow, so an unset or empty
                        // pad means no timer.
                        if (actionRow.PadRow == null || actionRow.PadRow.IsEmptyPad)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow, "Timer is not assigned!"));            //LNG
                        }
                    }
                    else if (actionRow.ActionUIType == Adm1266ActionUIType.SetVar)
                    {
                        if (actionRow.PadRow == null || actionRow.PadRow.IsEmptyPad)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(actionRow, "Var is not assigned!"));               //LNG
                        }
                    }
                }
                else if (ruleRow != null)
                {
                    // Rule rows are climbed up to the first one owned by an action, and every rule
                    // error is reported on that action.
                    var ancestor = ruleRow;
                    while (ancestor.Adm1266ActionRow == null)
                    {
                        ancestor = ancestor.Adm1266RuleRowParent;
                    }

                    if (ruleRow.RuleUIType == Adm1266RuleUIType.GpioPdio)
                    {
                        if (ruleRow.PadRow == null || ruleRow.PadRow.IsEmptyPad)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(ancestor.Adm1266ActionRow, "Pin is not assigned!"));     //LNG
                        }
                    }
                    else if (ruleRow.RuleUIType == Adm1266RuleUIType.Rail)
                    {
                        if (ruleRow.SupplyRailRow == null || ruleRow.SupplyRailRow.IsEmptyRail)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(ancestor.Adm1266ActionRow, "Supply rail is not assigned!"));      //LNG
                        }
                        else if (ruleRow.SupplyRailRow.MonitorPadIsEmpty)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(ancestor.Adm1266ActionRow, "Monitor pin of " + ruleRow.SupplyRailRow.NAME + " is not assigned!"));  //LNG

                        }
                        // Rail rules also need a status: an SfdStatus of 0 counts as unassigned
                        // and is reported in addition to any rail error.
                        if (ruleRow.SfdStatus == 0)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(ancestor.Adm1266ActionRow, "Rule's status is not assigned!"));       //LNG
                        }
                    }
                    else if (ruleRow.RuleUIType == Adm1266RuleUIType.Signal)
                    {
                        if (ruleRow.SupplyRailRow == null || ruleRow.SupplyRailRow.IsEmptyRail)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(ancestor.Adm1266ActionRow, "Signal is not assigned!"));     //LNG
                        }
                        else if (ruleRow.SupplyRailRow.EnablePadIsEmpty)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(ancestor.Adm1266ActionRow, "Control pin of " + ruleRow.SupplyRailRow.NAME + " is not assigned!"));      //LNG
                        }
                    }
                    else if (
                        (ruleRow.RuleUIType == Adm1266RuleUIType.ForTimer) ||
                        (ruleRow.RuleUIType == Adm1266RuleUIType.Monitor) ||
                        (ruleRow.RuleUIType == Adm1266RuleUIType.Logic) 
                        )
                    {
                        // Compound rules must contain at least one child rule.
                        if (!ruleRow.GetOrderedRuleRows().Any())
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(ancestor.Adm1266ActionRow, "Condition is empty!"));                   //LNG
                        }
                    }
                    else if (ruleRow.RuleUIType == Adm1266RuleUIType.Timer)
                    {
                        // Unlike the action checks, Timer and Var rules only test for a missing
                        // PadRow, not for an empty pad.
                        if (ruleRow.PadRow == null)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(ancestor.Adm1266ActionRow, "Timer is not assigned!"));              //LNG
                        }
                    }
                    else if (ruleRow.RuleUIType == Adm1266RuleUIType.Var)
                    {
                        if (ruleRow.PadRow == null)
                        {
                            seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(ancestor.Adm1266ActionRow, "Var is not assigned!"));                 //LNG
                        }
                    }
                }
            }

            // Check for complete pad usage: multiple "IF (Monitor)" cannot share same pin. Check for pad duplication in every Monitor rule set.
            foreach (var n in virtualSequenceNodes.Where(n => ((n.Value as DataSetPrj.Adm1266RuleRow)?.RuleUIType == Adm1266RuleUIType.Monitor)))
            {
                // For each Monitor rule, this gathers the pins read by its direct children: the
                // pad itself for pin rules, the monitor pad for rails and the enable pad for
                // signals. Unassigned ones are skipped, since they were reported above.
                var monitorPads = new List<DataSetPrj.PadRow>();

                // gather all pads
                foreach (var m in n.Children)
                {
                    var ruleRow = m.Value as DataSetPrj.Adm1266RuleRow;

                    if (ruleRow.RuleUIType == Adm1266RuleUIType.GpioPdio)
                    {
                        if (ruleRow.PadRow != null && !ruleRow.PadRow.IsEmptyPad)
                        {
                            monitorPads.Add(ruleRow.PadRow);
                        }
                    }
                    else if (ruleRow.RuleUIType == Adm1266RuleUIType.Rail)
                    {
                        if (ruleRow.SupplyRailRow != null && !ruleRow.SupplyRailRow.MonitorPadIsEmpty)
                        {
                            monitorPads.Add(ruleRow.SupplyRailRow.PadRowByMONITOR_PAD);
                        }
                    }
                    else if (ruleRow.RuleUIType == Adm1266RuleUIType.Signal)
                    {
                        if (ruleRow.SupplyRailRow != null && !ruleRow.SupplyRailRow.EnablePadIsEmpty)
                        {
                            monitorPads.Add(ruleRow.SupplyRailRow.PadRowByENABLE_PAD);
                        }
                    }
                }

                // check
                foreach (var p in monitorPads.GroupBy(p => p).SelectMany(group => group.Skip(1)))
                {
                    // Grouping by pad and skipping the first of each group yields every extra use,
                    // so a pin used three times gives two errors, attached to the Monitor rule
                    // node.
                    seqCompileErrors.Add(new Adm1266SequenceCompileErrorEventArgs(n.Value, string.Format("Pin {0} in \"IF ... (Monitor)\" can only be used for one time.", p.USERNAME)));       //LNG
                }
            }

            // The list is empty when the sequence passed every check.
            return seqCompileErrors;
        }
    }
}
