/*
 * Turns the project's ADM1266 logic trees into a per-device byte image, rebuilds logic rows from
 * such an image, and builds the per-device configuration blocks. CompileAdm1266Logic groups root
 * logic rows by device and walks each tree breadth-first. It emits three-byte root entries,
 * three-byte input entries and one-byte output entries, and a gate's entries point at its
 * children's consecutive entries. RecoverAdm1266Logic reads the same layout back into new rows of
 * the shared ClassStatic.DbWrapper.DsPrj tables and then renumbers their Order.
 * GenerateAdm1266AbConfig and Generate1266ProjectConfiguration each fill one fixed-size row per
 * device in device-table order, ending in a CRC8 from ClassStatic.crc8.
 */
using System;
using System.Linq;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Helper class to compile design into sequencer data
    /// or recover design from sequencer data.
    /// </summary>
    public partial class ClassCompiler
    {
        #region Logic Compiler

        /// <summary>
        /// Compile all Logic design into sequencer data.
        /// </summary>
        /// <returns>true, success.
        /// false, logic design has incorrect connection.</returns>
        public static bool CompileAdm1266Logic(out System.Collections.Generic.Dictionary<DataSetPrj.DeviceRow, byte[]> data, out string errMsg)
        {
            //Seperate Logic design into different logic trees, which consists of a root/output and one or more input.
            //Root logic are not refered by other logic nodes.
            //Non-root logic are referenced by other logic nodes, as root's input, or non-root's input.
            //Note that: OR gate and AND gate can only have one output.
            //Each device can have many root logic, while in ADM1266 GUI tool all logic should connect as one.
            data = new System.Collections.Generic.Dictionary<DataSetPrj.DeviceRow, byte[]>();
            // The out values are set before any check, so a false return can still leave entries
            // in data for devices whose groups were finished before the failing one.
            errMsg = null;

            //Deal with each tree (root with unique output pin).
            foreach (System.Linq.IGrouping<int, DataSetPrj.Adm1266LogicRow> groupByDevice in ClassStatic.DbWrapper.DsPrj.Adm1266Logic.Where(r => r.Adm1266LogicRowParent == null).OrderBy(r => r.Order).GroupBy(r =>
            {
                // The group key is the root's device I2C address, or 0 when the root has no
                // related pad or that pad has no device. Roots arrive sorted by Order, so each
                // device's trees are emitted in grid order.
                DataSetPrj.PadRow fkPad = r.GetRelatedPadRow();
                if (fkPad != null && fkPad.DeviceRow != null)
                    return fkPad.DeviceRow.I2C_ADDRESS;
                else
                    return 0;
            }))
            {
                // Each device gets fresh buffers. Root entries are 3 bytes (output count, output
                // index, input entry index), input entries are 3 bytes, and output entries are 1
                // byte. Entry indexes count entries, not bytes, so byte offsets are divided by 3.
                System.Collections.Generic.List<byte> deviceHeadData = new System.Collections.Generic.List<byte>();
                System.Collections.Generic.List<byte> rootData = new System.Collections.Generic.List<byte>();
                System.Collections.Generic.List<byte> inputData = new System.Collections.Generic.List<byte>();
                System.Collections.Generic.List<byte> outputData = new System.Collections.Generic.List<byte>();

                #region Compile design to sequencer data

                // All roots of one device share these buffers, so each tree's entries follow those
                // of the previous tree.
                foreach (DataSetPrj.Adm1266LogicRow rootLogicRow in groupByDevice)
                {
                    //Tree root must be output.
                    if (rootLogicRow.IsInput)
                    {
                        // A root that is an input is rejected, because only output rows add a root
                        // entry.
                        errMsg = "Logic Error: logic has no output!";
                        return false;
                    }

                    //Queue to update child nodes.
                    System.Collections.Generic.Dictionary<DataSetPrj.Adm1266LogicRow, int> logic2CbInputIndex = new System.Collections.Generic.Dictionary<DataSetPrj.Adm1266LogicRow, int>();
                    // Breadth-first order matters. A node's children are enqueued together and so
                    // dequeued one after another, which puts their input entries next to each
                    // other. That is what lets a gate store only its first child's entry index
                    // plus a count.
                    System.Collections.Generic.Queue<DataSetPrj.Adm1266LogicRow> treeTraversal = new System.Collections.Generic.Queue<DataSetPrj.Adm1266LogicRow>();
                    treeTraversal.Enqueue(rootLogicRow);
                    while (treeTraversal.Count > 0)
                    {
                        DataSetPrj.Adm1266LogicRow currLogicRow = treeTraversal.Dequeue();
                        // Children are enqueued in GetOrderedLogicRow order, and that order
                        // decides which child is "first" in the gate back-patch below.
                        DataSetPrj.Adm1266LogicRow[] childRows = currLogicRow.GetOrderedLogicRow();
                        ClassStatic.EnqueueRange(treeTraversal, childRows);

                        // The tree's root is looked up for every node so that each input can be
                        // checked against the root pad's device, and so error texts can name the
                        // output.
                        DataSetPrj.Adm1266LogicRow rootRow = currLogicRow.GetLogicRoot();
                        DataSetPrj.PadRow rootPad = rootRow.GetRelatedPadRow();
                        //Only output directly assign to rail can have status.
                        string rootDescription = string.Empty;
                        if (rootRow.LogicType == Adm1266LogicType.PdioGpioOutput)
                        {
                            rootDescription = rootPad.USERNAME;
                        }
                        else if (rootRow.LogicType == Adm1266LogicType.SignalOutput)
                        {
                            rootDescription = rootRow.RailName;
                        }

                        // This records the byte offset where currLogicRow's entry would start. For
                        // input and gate rows it is their own entry. For an output root nothing is
                        // added to inputData, so the offset is that of its first child.
                        logic2CbInputIndex.Add(currLogicRow, inputData.Count);

                        //Non-root logic intended to reference current logic's node. Modify its input 2CB.
                        //Intent: for a AND/OR gate's 2CB, if input source is non-gate logic row, we set 2CB input index to parent gate row.
                        //If input source are gate logic, it's not affected.
                        //This will make a easier mapping from gate logic to its index in inputData.
                        DataSetPrj.Adm1266LogicRow parentRow = currLogicRow.Adm1266LogicRowParent;
                        if (parentRow != null)
                        {
                            // Only gate parents carry a child index. Output parents instead read
                            // the index of the next entry when the output itself is handled.
                            if (parentRow.LogicType == Adm1266LogicType.AndGate || parentRow.LogicType == Adm1266LogicType.OrGate)
                            {
                                // A gate's parent is always dequeued before its children, so its
                                // offset is already in the dictionary. Only the first ordered
                                // child patches byte 3 of the gate's entry, with this child's
                                // entry index. Example: gate at byte offset 0, first child
                                // arriving at inputData.Count 3, so byte 2 becomes 1.
                                if (parentRow.GetOrderedLogicRow().First() == currLogicRow)
                                {
                                    int parentInputIndex = logic2CbInputIndex[parentRow];
                                    inputData[parentInputIndex + 2] = (byte)(inputData.Count / 3);
                                }
                            }
                        }


                        //Value is converted according to 1266 GUI tool.
                        //Index in PDIO/GPIO is not hardware assignment, but less one. So PDIO0 = 0, GPIO2 = 1, etc.
                        //Var index is PadRow.USERNAME trim off last char.  Var1 = 1.
                        //Vx index in device data is hardware assignment minus one.
                        if (currLogicRow.LogicType == Adm1266LogicType.PdioGpioInput)
                        {
                            // A PDIO/GPIO input must have a pad with a hardware name, on the same
                            // device as the tree's root pad, since an image holds only one
                            // device's pins.
                            if (currLogicRow.PadRow == null || currLogicRow.PadRow.HWNAME == string.Empty)
                            {
                                errMsg = "Logic Error: PDIO/GPIO input is empty!";
                                return false;
                            }
                            else if (rootPad.DeviceRow != currLogicRow.PadRow.DeviceRow)
                            {
                                errMsg = "Logic Error: Logic with " + rootDescription + " output has PDIO/GPIO input from other device!";
                                return false;
                            }

                            byte padIndex = currLogicRow.PadRow.GetPdioGpioIndex();

                            // Header layout: bits 2-0 are the type (2 = PDIO, 3 = GPIO) and bit 3
                            // is the inverter. Example: an inverted GPIO gives 3 | 8 = 0x0B. Byte
                            // 2 is the pad index and byte 3 is the status.
                            int inputHeader = (currLogicRow.PadRow.IsGpioPad ? 3 : 2) | ((currLogicRow.Inverter ? 1 : 0) << 3);
                            inputData.Add((byte)inputHeader);
                            inputData.Add(padIndex);
                            inputData.Add((byte)currLogicRow.PdioStatus);
                        }
                        else if (currLogicRow.LogicType == Adm1266LogicType.SignalInput)
                        {
                            // A signal input is encoded like a PDIO/GPIO input, but it uses its
                            // rail's enable pad, and that pad must sit on the root's device.
                            if (currLogicRow.SupplyRailRow == null || string.IsNullOrEmpty(currLogicRow.SupplyRailRow.NAME))
                            {
                                errMsg = "Logic Error: Signal input is empty!";
                                return false;
                            }

                            DataSetPrj.PadRow railEnablePad = currLogicRow.SupplyRailRow.PadRowByENABLE_PAD;
                            if (railEnablePad == null || railEnablePad.HWNAME == string.Empty)
                            {
                                errMsg = "Logic Error: Signal \"" + currLogicRow.SupplyRailRow.NAME + "\" has no pin assigned!";
                                return false;
                            }
                            if (railEnablePad.DeviceRow != rootPad.DeviceRow)
                            {
                                errMsg = String.Format("Logic Error: Signal \"{0}\" and output \"{1}\" are from different devices!", currLogicRow.SupplyRailRow.NAME, rootDescription);
                                return false;
                            }

                            //USERNAME = PDIOn or GPIOn
                            byte padIndex = railEnablePad.GetPdioGpioIndex();

                            int inputHeader = (railEnablePad.IsGpioPad ? 3 : 2) | ((currLogicRow.Inverter ? 1 : 0) << 3);
                            inputData.Add((byte)inputHeader);
                            inputData.Add(padIndex);
                            inputData.Add((byte)currLogicRow.PdioStatus);
                        }
                        else if (currLogicRow.LogicType == Adm1266LogicType.RailInput)
                        {
                            if (currLogicRow.SupplyRailRow == null || string.IsNullOrEmpty(currLogicRow.SupplyRailRow.NAME))
                            {
                                errMsg = "Logic Error: Rail Input is empty!";
                                return false;
                            }
                            // A rail input is identified by its rail's monitor pad, which must be
                            // assigned and on the root's device.
                            DataSetPrj.PadRow railAdcPad = currLogicRow.SupplyRailRow.PadRowByMONITOR_PAD;
                            if (railAdcPad == null || railAdcPad.HWNAME == string.Empty)
                            {
                                errMsg = "Logic Error: Supply Rail \"" + currLogicRow.SupplyRailRow.NAME + "\" has no monitor pin assigned!";
                                return false;
                            }
                            else if (railAdcPad.DeviceRow != rootPad.DeviceRow)
                            {
                                errMsg = "Logic Error: Logic with \"" + rootDescription + "\" output has rail input from other device!";
                                return false;
                            }

                            // The unified Vx index is stored minus one. Recovery maps 0-3 back to
                            // VH1-VH4 and 4 and up to VP1 onwards.
                            byte padIndex = (byte)(railAdcPad.Get1266VxUnifiedIndex() - 1);

                            // Type 1 takes bits 2-0 and the pad index starts at bit 3. Unlike the
                            // other inputs, byte 2 holds the inverter flag as 0 or 1, and byte 3
                            // holds the rail status.
                            int inputHeader = 1 | (padIndex << 3);
                            inputData.Add((byte)inputHeader);
                            inputData.Add((byte)(currLogicRow.Inverter ? 1 : 0));
                            inputData.Add((byte)(currLogicRow.RailStatus));
                        }
                        else if (currLogicRow.LogicType == Adm1266LogicType.VarInput)
                        {
                            if (currLogicRow.PadRow.IsEmptyPad)
                            {
                                errMsg = "Logic Error: Var input is empty!";
                                return false;
                            }

                            //USERNAME = VarN.
                            byte padIndex = currLogicRow.PadRow.GetVarIndex();

                            // Type 5 with the inverter at bit 3 and the compare operator from bit
                            // 4. Recovery reads the operator back as two bits (bits 5-4). Byte 2
                            // is the var index and byte 3 is the compare value cast to a byte.
                            int inputHeader = 5 | ((currLogicRow.Inverter ? 1 : 0) << 3) | (currLogicRow.Operator << 4);
                            inputData.Add((byte)inputHeader);//header
                            inputData.Add(padIndex);// var index
                            inputData.Add((byte)currLogicRow.Value);//Compare value
                        }
                        else if (currLogicRow.LogicType == Adm1266LogicType.AndGate || currLogicRow.LogicType == Adm1266LogicType.OrGate)
                        {
                            //Value of input count is child row count.
                            int gateInputCnt = currLogicRow.GetAdm1266LogicRows().Length;
                            // The input count comes from GetAdm1266LogicRows, while traversal uses
                            // GetOrderedLogicRow. Zero children is rejected because the gate would
                            // point at no entries.
                            if (gateInputCnt == 0)
                            {
                                errMsg = "Logic Error: AND & OR gate must have input source!";
                                return false;
                            }
                            // Type 4, with bit 3 set for OR and clear for AND, and the inverter at
                            // bit 4. Example: an inverted OR gives 4 | 8 | 16 = 0x1C.
                            int inputHeader = 4 | ((currLogicRow.LogicType == Adm1266LogicType.AndGate ? 0 : 1) << 3) | ((currLogicRow.Inverter ? 1 : 0) << 4);
                            inputData.Add((byte)inputHeader);
                            inputData.Add((byte)gateInputCnt);
                            inputData.Add((byte)0);//2CB is not assigned. Will be later in logic compiling

                        }
                        else if (currLogicRow.LogicType == Adm1266LogicType.PdioGpioOutput)
                        {
                            // Output rows add one output byte and one root entry but no input
                            // entry.
                            if (currLogicRow.PadRow.IsEmptyPad)
                            {
                                errMsg = "Logic Error: PDIO/GPIO output has no pin assigned!";
                                return false;
                            }
                            // An output with no children is rejected because its root entry would
                            // point at an entry that does not belong to it.
                            if (currLogicRow.GetAdm1266LogicRows().Length == 0)
                            {
                                errMsg = "Logic Error: PDIO/GPIO output: " + currLogicRow.PadRow.USERNAME + " has no input source!";
                                return false;
                            }

                            byte padIndex = currLogicRow.PadRow.GetPdioGpioIndex();

                            // Output byte layout: bits 2-0 are the type (1 = PDIO, 2 = GPIO, 3 =
                            // Var), bits 6-3 are the pad index and bit 7 is the inverter. Recovery
                            // masks the index to 4 bits, so only indexes 0-15 round-trip.
                            int outputByte = (currLogicRow.PadRow.IsGpioPad ? 2 : 1) | (padIndex << 3) | ((currLogicRow.Inverter ? 1 : 0) << 7);
                            outputData.Add((byte)outputByte);

                            // The index of the output byte just added, since each output entry is
                            // one byte.
                            byte outputIndex = (byte)(outputData.Count / 1 - 1);
                            // This is the index of the next input entry to be added. The root is
                            // dequeued first and no other node is queued yet, so that next entry
                            // is the root's first child. Example: with 2 entries already from an
                            // earlier tree, the root entry points at entry 2.
                            byte logicCbIndex = (byte)(inputData.Count / 3);
                            // Each root entry always names exactly one output.
                            rootData.Add((byte)1);//Output count, output index and logic index
                            rootData.Add(outputIndex);
                            rootData.Add(logicCbIndex);
                        }
                        else if (currLogicRow.LogicType == Adm1266LogicType.SignalOutput)
                        {
                            if (currLogicRow.SupplyRailRow == null || string.IsNullOrEmpty(currLogicRow.SupplyRailRow.NAME))
                            {
                                errMsg = "Logic Error: Signal output is empty!";
                                return false;
                            }
                            DataSetPrj.PadRow railEnablePad = currLogicRow.SupplyRailRow.PadRowByENABLE_PAD;

                            if (railEnablePad == null || railEnablePad.HWNAME == string.Empty)
                            {
                                errMsg = "Logic Error: Signal \"" + currLogicRow.SupplyRailRow.NAME + "\" has no pin assigned!";
                                return false;
                            }

                            byte padIndex = railEnablePad.GetPdioGpioIndex();

                            // Same layout as the PDIO/GPIO output, using the enable pad of the
                            // signal's rail. Unlike signal inputs, no device check is made here.
                            int outputByte = (railEnablePad.IsGpioPad ? 2 : 1) | (padIndex << 3) | ((currLogicRow.Inverter ? 1 : 0) << 7);
                            outputData.Add((byte)outputByte);

                            byte outputIndex = (byte)(outputData.Count / 1 - 1);
                            byte logicCbIndex = (byte)(inputData.Count / 3);
                            rootData.Add((byte)1);//Output count, output index and logic index
                            rootData.Add(outputIndex);
                            rootData.Add(logicCbIndex);

                        }
                        else if (currLogicRow.LogicType == Adm1266LogicType.VarOutput)
                        {
                            if (currLogicRow.PadRow.IsEmptyPad)
                            {
                                errMsg = "Logic Error: Var output is empty!";
                                return false;
                            }

                            //Must be Var0-3 since this property grid only support virtual pad.
                            byte padIndex = currLogicRow.PadRow.GetVarIndex();

                            // Var outputs use type 3, with the var index in bits 6-3.
                            int outputByte = 3 | (padIndex << 3) | ((currLogicRow.Inverter ? 1 : 0) << 7);
                            outputData.Add((byte)outputByte);

                            byte outputIndex = (byte)(outputData.Count / 1 - 1);
                            byte logicCbIndex = (byte)(inputData.Count / 3);
                            rootData.Add((byte)1);//Output count, output index and logic index
                            rootData.Add(outputIndex);
                            rootData.Add(logicCbIndex);
                        }
                    }

                }


                //Max root logic is 255;
                int rootCnt = rootData.Count / 3;
                // Each count must fit in one header byte. Example: a device whose trees produce
                // 256 input entries is rejected even if the other counts are small.
                int outputCnt = outputData.Count / 1;
                int inputCnt = inputData.Count / 3;
                if (rootCnt > 255 || outputCnt > 255 || inputCnt > 255)
                {
                    errMsg = "Logic Error: Logic design is too big to place into device(s)!";
                    return false;
                }
                // Final image: three count bytes, then all root entries, then all input entries,
                // then all output bytes. Example: one PDIO output fed by an AND of two PDIO inputs
                // gives 3 + 3 + 9 + 1 = 16 bytes, with the AND entry pointing at entry 1.
                deviceHeadData.Add((byte)rootCnt);
                deviceHeadData.Add((byte)outputCnt);
                deviceHeadData.Add((byte)inputCnt);

                //Assemble data
                deviceHeadData.AddRange(rootData);
                // Input entries must follow the root entries directly, because recovery computes
                // their start from 3 + 3 × root count.
                deviceHeadData.AddRange(inputData);
                deviceHeadData.AddRange(outputData);

                #endregion

                //Complete compiling: Assign value to return variable
                data.Add(groupByDevice.First().GetRelatedPadRow().DeviceRow, deviceHeadData.ToArray());

            }

            //Assign empty data to unused devices.
            foreach (DataSetPrj.DeviceRow device in ClassStatic.DbWrapper.DsPrj.Device)
            {
                // Devices with no roots still get an image: three zero counts, so there are no
                // roots, inputs or outputs.
                if (!data.ContainsKey(device))
                {
                    data.Add(device, new byte[3] { 0, 0, 0 });
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds logic rows for prjDevRow from an image laid out as CompileAdm1266Logic writes
        /// it. Rows are added to ClassStatic.DbWrapper.DsPrj.Adm1266Logic, while rails are looked
        /// up in the dataset that owns prjDevRow.
        /// </summary>
        public static void RecoverAdm1266Logic(DataSetPrj.DeviceRow prjDevRow, byte[] data)
        {
            DataSetPrj prj = prjDevRow.DeviceTable.DataSet as DataSetPrj;
            int rootCnt = data[0];
            int outputCnt = data[1];
            int inputCnt = data[2];
            int rootDataStartIdx = 3;
            // Offsets follow the header. Example: 2 roots and 5 inputs put input entries at byte 9
            // and output bytes at byte 24.
            int inputDataStartIdx = rootDataStartIdx + 3 * rootCnt;
            int outputDataStartIdx = inputDataStartIdx + 3 * inputCnt;
            for (byte rootIdx = 0; rootIdx < rootCnt; rootIdx++)
            {
                // A root entry can name several consecutive output bytes starting at outputIdx.
                // Every output gets its own new root row, and each is expanded from the same
                // logicIdx.
                byte rootOutputCnt = data[rootDataStartIdx + 3 * rootIdx];
                byte outputIdx = data[rootDataStartIdx + 3 * rootIdx + 1];
                byte logicIdx = data[rootDataStartIdx + 3 * rootIdx + 2];
                for (byte outputIdxOffset = 0; outputIdxOffset < rootOutputCnt; outputIdxOffset++)
                {
                    #region HEADER

                    byte output_data = data[outputDataStartIdx + outputIdx + outputIdxOffset];
                    //Bit 2~0: output type, bit 6~3: pad index, bit 7: inverter
                    int outputType = output_data & 0x07;
                    // Four bits of pad index, matching the bits 6-3 written by the compiler.
                    int outputPadIndex = (output_data >> 3) & 0x0F;
                    bool inverter = (((output_data >> 7) & 0x01) != 0);

                    //1 -> PDIOn+1, 2 -> GPIOn+1, 3 -> VARn
                    DataSetPrj.PadRow outputPadRow = null;
                    // PDIO and GPIO indexes are stored one below the pad number, while Var indexes
                    // are used as stored. Example: type 2 with index 0 gives GPIO1. Any other type
                    // throws and stops the whole recovery.
                    if (outputType == 1)
                        outputPadRow = prjDevRow.GetPadRow("PDIO" + (outputPadIndex + 1));
                    else if (outputType == 2)
                        outputPadRow = prjDevRow.GetPadRow("GPIO" + (outputPadIndex + 1));
                    else if (outputType == 3)
                        outputPadRow = prjDevRow.GetPadRow("Var" + (outputPadIndex));
                    else
                        throw new System.Exception("Unknown logic output type!");


                    DataSetPrj.Adm1266LogicRow rootRow = ClassStatic.DbWrapper.DsPrj.Adm1266Logic.NewAdm1266LogicRow();
                    rootRow.Inverter = inverter;

                    //Find supply rail link with output pin.
                    DataSetPrj.SupplyRailRow relatedRow = prj.SupplyRail.Where((r) =>
                    {
                        // A PDIO/GPIO pin that is the enable pad of a signal rail becomes a
                        // SignalOutput linked to that rail, otherwise it stays a PdioGpioOutput on
                        // the pad. This reverses the compiler's two ways of encoding the same
                        // byte.
                        return r.IsSignal && r.PadRowByENABLE_PAD == outputPadRow;
                    }).FirstOrDefault();
                    if (outputType == 3)
                    {
                        rootRow.LogicType = Adm1266LogicType.VarOutput;
                        rootRow.PadRow = outputPadRow;
                    }
                    else
                    {
                        if (relatedRow == null)
                        {
                            rootRow.LogicType = Adm1266LogicType.PdioGpioOutput;
                            rootRow.PadRow = outputPadRow;
                        }else
                        {
                            rootRow.LogicType = Adm1266LogicType.SignalOutput;
                            rootRow.SupplyRailRow = relatedRow;
                        }
                    }

                    // The root row is added before its children are built, so each child can point
                    // at it as its parent.
                    ClassStatic.DbWrapper.DsPrj.Adm1266Logic.AddAdm1266LogicRow(rootRow);
                    #endregion

                    // Each queue item pairs the parent row with the input entry index to decode.
                    // The root itself is never re-decoded, only used as the parent of the entry at
                    // logicIdx.
                    System.Collections.Generic.Queue<System.Collections.Generic.KeyValuePair<DataSetPrj.Adm1266LogicRow, byte>> logicRowInQueue = new System.Collections.Generic.Queue<System.Collections.Generic.KeyValuePair<DataSetPrj.Adm1266LogicRow, byte>>();
                    logicRowInQueue.Enqueue(new System.Collections.Generic.KeyValuePair<DataSetPrj.Adm1266LogicRow, byte>(rootRow, logicIdx));
                    while (logicRowInQueue.Count > 0)
                    {
                        System.Collections.Generic.KeyValuePair<DataSetPrj.Adm1266LogicRow, byte> parentRowKv = logicRowInQueue.Dequeue();
                        byte logicCbIdx = parentRowKv.Value;
                        //Read from 2CB data.
                        int currLogicRowDataStartIdx = inputDataStartIdx + 3 * logicCbIdx;
                        // The low three bits choose the decoder below. Byte 3 is kept as a rule
                        // status, but it is only used for rail inputs.
                        byte input_type = (byte)(data[currLogicRowDataStartIdx] & 0x7);
                        Adm1266SfdRuleStatus ruleStatus = (Adm1266SfdRuleStatus)data[currLogicRowDataStartIdx + 2];

                        DataSetPrj.Adm1266LogicRow adm1266LogicRow = ClassStatic.DbWrapper.DsPrj.Adm1266Logic.NewAdm1266LogicRow();
                        // Any type code other than 1-5 leaves this row with only its parent set,
                        // and it is still added.
                        adm1266LogicRow.Adm1266LogicRowParent = parentRowKv.Key;

                        if (input_type == 1) //RAIL_MON
                        {
                            adm1266LogicRow.LogicType = Adm1266LogicType.RailInput;

                            // The whole upper part of the header is taken as the Vx index.
                            // Example: 4 maps to VP1 and 2 maps to VH3.
                            int uiSfdPadIndex = (data[currLogicRowDataStartIdx] >> 3);
                            DataSetPrj.PadRow sfdPadRow = null;
                            if (uiSfdPadIndex <= 3) //VH1-4 & VP1-4
                                sfdPadRow = prjDevRow.GetPadRow("VH" + (uiSfdPadIndex + 1));
                            else
                                sfdPadRow = prjDevRow.GetPadRow("VP" + (uiSfdPadIndex - 3));
                            // First throws if no rail uses that monitor pad, which stops the
                            // recovery.
                            DataSetPrj.SupplyRailRow relatedRailRow = prj.SupplyRail.Where(r =>
                            {
                                return r.PadRowByMONITOR_PAD == sfdPadRow;
                            }).First();
                            adm1266LogicRow.SupplyRailRow = relatedRailRow;
                            adm1266LogicRow.RailStatus = (int)ruleStatus;
                        }
                        else if (input_type == 2 || input_type == 3) //PDIO_GPIO
                        {
                            // PDIO and GPIO inputs share a layout: inverter at header bit 3, pad
                            // index in byte 2 and status in byte 3.
                            bool pdioInverter = (((data[currLogicRowDataStartIdx] >> 3) & 0x01) != 0);
                            byte uiPadIndex = data[currLogicRowDataStartIdx + 1];
                            byte pdioStatus = data[currLogicRowDataStartIdx + 2];

                            DataSetPrj.PadRow padRow = null;
                            if (input_type == 2)
                                padRow = prjDevRow.GetPadRow("PDIO" + (uiPadIndex + 1));
                            else if (input_type == 3)
                            {
                                // The GPIO pad is matched by the beginning of its hardware name,
                                // taking the first such pad in GetPadRows order.
                                foreach (DataSetPrj.PadRow padRowGpio in prjDevRow.GetPadRows())
                                {
                                    if (padRowGpio.HWNAME.StartsWith("GPIO" + (uiPadIndex + 1)))
                                    {
                                        padRow = padRowGpio;
                                        break;
                                    }
                                }
                            }

                            // As with outputs, a pad that is a signal rail's enable pad is rebuilt
                            // as a SignalInput on that rail.
                            DataSetPrj.SupplyRailRow relatedSignalRow = prj.SupplyRail.Where(r =>
                            {
                                return r.IsSignal && r.PadRowByENABLE_PAD == padRow;
                            }).FirstOrDefault();
                            if (relatedSignalRow == null)
                            {
                                adm1266LogicRow.LogicType = Adm1266LogicType.PdioGpioInput;
                                adm1266LogicRow.PadRow = padRow;
                            }
                            else
                            {
                                adm1266LogicRow.LogicType = Adm1266LogicType.SignalInput;
                                adm1266LogicRow.SupplyRailRow = relatedSignalRow;
                            }
                            adm1266LogicRow.Inverter = pdioInverter;
                            adm1266LogicRow.PdioStatus = pdioStatus;
                        }
                        else if (input_type == 5) //VAR_COMP
                        {
                            bool varInverter = (((data[currLogicRowDataStartIdx] >> 3) & 0x01) != 0);
                            // Two operator bits at 5-4, reversing the compiler's Operator << 4.
                            int boolCmp = (data[currLogicRowDataStartIdx] >> 4) & 3;
                            byte varIdx = data[currLogicRowDataStartIdx + 1];
                            byte compareValue = data[currLogicRowDataStartIdx + 2];
                            adm1266LogicRow.LogicType = Adm1266LogicType.VarInput;
                            adm1266LogicRow.PadRow = prjDevRow.GetPadRow("Var" + varIdx);
                            adm1266LogicRow.Inverter = varInverter;
                            adm1266LogicRow.Operator = boolCmp;
                            adm1266LogicRow.Value = (int)compareValue;
                        }
                        else if (input_type == 4) //AND_GATE or OR_GATE
                        {
                            // Clear bit 3 means AND and set bit 3 means OR, the same as the
                            // compiler's encoding.
                            bool isAnd = (((data[currLogicRowDataStartIdx] >> 3) & 0x01) == 0x00 ? true : false);
                            bool gateInverter = (((data[currLogicRowDataStartIdx] >> 4) & 0x01) != 0);
                            adm1266LogicRow.LogicType = (isAnd ? Adm1266LogicType.AndGate : Adm1266LogicType.OrGate);
                            adm1266LogicRow.Inverter = gateInverter;

                            byte gateInputCnt = data[currLogicRowDataStartIdx + 1];
                            byte inputStartIdx = data[currLogicRowDataStartIdx + 2];
                            // A gate's inputs are the gateInputCnt consecutive entries starting at
                            // inputStartIdx. They are queued with the gate as parent, so they are
                            // decoded breadth-first just as they were written.
                            for (byte inputIndex = 0; inputIndex < gateInputCnt; inputIndex++)
                            {
                                logicRowInQueue.Enqueue(new System.Collections.Generic.KeyValuePair<DataSetPrj.Adm1266LogicRow, byte>(adm1266LogicRow, (byte)(inputStartIdx + inputIndex)));
                            }
                        }

                        // The row is added after its type and fields are set. Its gate children
                        // are only created later, when their queue items come up.
                        ClassStatic.DbWrapper.DsPrj.Adm1266Logic.AddAdm1266LogicRow(adm1266LogicRow);
                    }


                }
            }
            //In ADM1266, we need to fix logic whose Order is set to 0.
            //This might happen when modifying multiple logic at the same time.
            //If Order field is not correct, it will be hard to get logic row's position in grid.
            ClassStatic.DbWrapper.DsPrj.Adm1266Logic.UpdateOrder();
        }

        #endregion

        #region AB Compiler

        /// <summary>
        /// Builds one 3-byte block per device in device-table order: a 16-bit header stored low
        /// byte first, then a CRC8 over those two bytes. Header bits 1-0 are always 3, the device
        /// count starts at bit 2, bit 7 is set for every device but the first, and the device index
        /// starts at bit 8. Example: with 2 devices, device 1 gets 3 | 8 | 128 | 256 = 0x18B,
        /// stored as 0x8B, 0x01 and then its CRC.
        /// </summary>
        private static byte[,] GenerateAdm1266AbConfig()
        {
            DataSetPrj.DeviceDataTable devTable = ClassStatic.DbWrapper.DsPrj.Device;
            byte[,] retValue = new byte[devTable.Count, 3];
            for (int i = 0; i < devTable.Count; i++)
            {
                int header = 3;
                header |= devTable.Count << 2;
                header |= (i == 0 ? 0 : 1) << 7;
                header |= i << 8;
                byte crc = ClassStatic.crc8(new byte[] { (byte)header, (byte)(header >> 8) }, true, false, 0);
                retValue[i, 0] = (byte)(header);
                retValue[i, 1] = (byte)(header >> 8);
                retValue[i, 2] = crc;
            }
            return retValue;
        }

        #endregion

        #region 1266 Configuration

        /// <summary>
        /// Returns one 2048-byte row per device holding a header, the project name and a share of
        /// the serialized system config, or null. It returns null when the first device type is not
        /// ADM1266-compatible, when the serialization is empty, or when the serialization is too
        /// big.
        /// </summary>
        public static byte[,] Generate1266ProjectConfiguration()
        {
            byte[,] data = null;
            if (ClassAdmChip.isAdm1266Compatible(ClassStatic.DbWrapper.FirstDevType))
            {
                byte[] fromSys = Serialize1266SystemConfig();
                DataSetPrj dsPrj = ClassStatic.DbWrapper.DsPrj;
                if (fromSys.Any())
                {
                    int deviceCnt = ClassStatic.DbWrapper.DsPrj.Device.Count;
                    //0x100-0x1FF
                    int assignMaxIdx = 0x100 - 1;
                    // The payload starts at index 255, so a full 1792-byte chunk ends at 2046 and
                    // its CRC lands on 2047, the last byte of the row.
                    int chunkLength = 2048 - 256;
                    // The config must be strictly shorter than 1792 bytes per device. Example:
                    // with 2 devices, 3583 bytes fit and 3584 do not.
                    if (fromSys.Length < deviceCnt * chunkLength)
                    {
                        int remainLength = fromSys.Length;
                        data = new byte[deviceCnt, 2048];
                        int dataIdx = 0;
                        for (int i = 0; i < deviceCnt; i++)
                        {
                            // Chunks are filled in device order, so later devices may get a short
                            // or empty chunk. Example: 2000 bytes over 2 devices gives 1792 and
                            // 208.
                            int currChunkLen = (remainLength > chunkLength) ? chunkLength : remainLength;
                            // Bytes 0-1 store, low byte first, 256 plus the chunk length, which is
                            // one past the CRC byte. The & binds after the additions. Example: a
                            // 208-byte chunk gives 464 = 0x1D0, stored as 0xD0, 0x01.
                            data[i, 0] = (byte)(assignMaxIdx + currChunkLen + 1 & 0xFF);
                            data[i, 1] = (byte)((assignMaxIdx + currChunkLen + 1 & 0xFF00) >> 8);
                            // The high nibble is the device count minus one and the low nibble is
                            // this device's index. Example: the second of three devices gives
                            // 0x21.
                            data[i, 2] = (byte)(((deviceCnt - 1) << 4) + i);
                            // Bytes 3-18 hold the project GUID in Guid.ToByteArray order, and byte
                            // 19 holds the device's I2C address.
                            byte[] projectGuidBytes = new System.Guid(dsPrj.Project.First().Guid).ToByteArray();
                            for (int guidIdxOffset = 0; guidIdxOffset < 16; guidIdxOffset++)
                            {
                                data[i, 3 + guidIdxOffset] = projectGuidBytes[guidIdxOffset];
                            }
                            data[i, 19] = (byte)ClassStatic.DbWrapper.DsPrj.Device[i].I2C_ADDRESS;
                            data[i, 20] = 0;
                            data[i, 21] = 10;
                            data[i, 22] = 0;
                            data[i, 23] = 10;
                            System.Version curVer = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                            // Bytes 24-27 hold the running assembly's version in the order major,
                            // minor, revision, build.
                            data[i, 24] = (byte)curVer.Major;
                            data[i, 25] = (byte)curVer.Minor;
                            data[i, 26] = (byte)curVer.Revision;
                            data[i, 27] = (byte)curVer.Build;
                            string projectName = ClassStatic.GetTrimmedString(System.IO.Path.GetFileNameWithoutExtension(ClassStatic.DbWrapper.DsPrj.Project.First().ProjectFile), 128);

                            byte[] projectNameBytes = System.Text.Encoding.UTF8.GetBytes(projectName);
                            // Byte 28 holds the UTF-8 byte length of the trimmed project file
                            // name, and the name bytes follow from byte 29.
                            data[i, 28] = (byte)projectNameBytes.Length;
                            for (int j = 0; j < projectNameBytes.Length; j++)
                            {
                                data[i, 29 + j] = projectNameBytes[j];
                            }

                            for (int chunkDataIdx = 0; chunkDataIdx < currChunkLen; chunkDataIdx++)
                            {
                                // The chunk is copied to index 255 onward, continuing from where
                                // the previous device's chunk stopped in fromSys.
                                data[i, assignMaxIdx + chunkDataIdx] = fromSys[dataIdx];
                                dataIdx++;
                            }
                            remainLength -= currChunkLen;

                            // The CRC8 for row i is written directly after the chunk. With an
                            // empty chunk it sits at index 255.
                            data[i, assignMaxIdx + currChunkLen] = ClassStatic.crc8(data, i, true, true, assignMaxIdx + currChunkLen);
                        }
                    }
                    else
                    {
                        // When the config is too big, an error message is raised instead, and data
                        // stays null.
                        AppMessage.Raise(AppMessageType.InstantError, Properties.Resources.ErrMsgProjectSettingTooBigToSave);
                    }
                }
            }
            return data;
        }

        #endregion
    }
}
