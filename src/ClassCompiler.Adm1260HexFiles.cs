/*
 * Compiles each device's sequence table into binary images and writes them out as hex-record
 * files. GenerateAdm1260HexData walks every device's DeviceSequence rows and packs each
 * non-duplicated row into a 64-bit state word at its physical slot in seq. It also sets per-slot
 * bits in reg, builds the lead-in states in the first slots, and fills a 256-byte user block with
 * CRCs, address, timestamp, GUIDs and user text. GenerateAdm1260HexFiles takes reg, user and seq,
 * indexed by device position, and writes one file per device: register, user and sequence records,
 * an end record and a text trailer. The CRCs stored in user describe reg and seq as they stood
 * when the data step ran, so changing those arrays in between makes the stored values stale.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;
using Super_Sequencer_Designer.Properties;
using System.Collections;

namespace Super_Sequencer_Designer
{
	// Assumptions - No P2P communication to self in the design, devUnderTest should only have the same i2c address X 1
	// When there is a RX clock signal from the external pin, there must be at least 2 P2P communication
	public partial class ClassCompiler
	{
		/// <summary>
		/// Returns true once every device has been encoded. It returns false, after raising an
		/// error, as soon as a device's non-fault states would need slot 63, and then the output
		/// arrays are only partly filled. devSeqTable must hold one table per project device, in
		/// the same order as ds.Device. Each reg row must reach at least byte 160, because slot
		/// bits go into bytes 148 to 155 and the register CRC is taken over it.
		/// </summary>
		private static bool GenerateAdm1260HexData
		(
			List<DataSetPrj.DeviceSequenceDataTable> devSeqTable,
			byte[,] reg, out byte[,] user, out byte[,] seq, bool outputDebugInfo = false
		)
		{
            DataSetPrj ds = ClassStatic.DbWrapper.DsPrj;
            // user gets 256 bytes per device. seq gets 512 bytes, which is 64 state slots of 8
            // bytes, so slot n starts at byte n * 8.
            user = new byte[ds.Device.Count, 256];
			seq = new byte[ds.Device.Count, 512];

            // rollcall related:
            bool isRollCallAct = (ds.VirtualSequence[0].EnableRollCall && ds.Device.Count > 1);
            // Slots 0 up to seqTableOffset - 1 are reserved for generated lead-in states. That is
            // two slots normally and five when roll call is on with more than one device, and
            // designer states are numbered upward from this offset.
            int seqTableOffset = isRollCallAct ? 5 : 2;
            for (int seqDevIdx = 0, devTotalNum = ds.Device.Count; seqDevIdx < devTotalNum; seqDevIdx++)
			{
                // physicalStateIndexer is the next free slot for this device.
                // firstValidTokenInDevSeqTable keeps -1 until the first non-duplicated, non-fault
                // row supplies its TOKEN, which is later compared with the device's I2C address to
                // pick lead-in variants.
                int physicalStateIndexer = seqTableOffset;
                int firstValidTokenInDevSeqTable = -1;
                for (int rowIdxInSeqDevTbl = 0; rowIdxInSeqDevTbl < devSeqTable[seqDevIdx].Rows.Count; rowIdxInSeqDevTbl++)
				{
					// Bit n of the state word is bit n % 8 of byte n / 8, so bits 35 to 38 are the
					// top nibble of byte 4 and bit 39 is its top bit. The array starts all zero,
					// so any bit not written below stays clear.
					byte[] seqTblRow = new byte[8];
					BitArray seqTblRowBitArray = new BitArray(seqTblRow); // Modifying the bits here modifies the bytes above

					// Duplicated rows get no word of their own; the pass after this loop gives
					// them their target's slot. For the rest, OUTPUT must have at least ten
					// characters: a '1' sets the matching output bit, and any other character
					// leaves it clear.
					if (!devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].DUPLICATED)
                    {
                        // BIT 0-9 (10 bits)
                        seqTblRowBitArray[0] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].OUTPUT[0] == '1';
                        seqTblRowBitArray[1] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].OUTPUT[1] == '1';
                        seqTblRowBitArray[2] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].OUTPUT[2] == '1';
                        seqTblRowBitArray[3] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].OUTPUT[3] == '1';
                        seqTblRowBitArray[4] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].OUTPUT[4] == '1';
						seqTblRowBitArray[5] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].OUTPUT[5] == '1';
                        seqTblRowBitArray[6] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].OUTPUT[6] == '1';
                        seqTblRowBitArray[7] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].OUTPUT[7] == '1';
                        seqTblRowBitArray[8] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].OUTPUT[8] == '1';
                        seqTblRowBitArray[9] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].OUTPUT[9] == '1';

						// BIT 10 - 29 (20bits)
						// MO_CONDITION is 11 bit string type
						// UV(1), OV(1) for VP1
                        // UV(2), OV(2) for VP2
                        // UV(3), OV(3) for VP3
                        // UV(4), OV(4) for VP4
                        // UV(5), OV(5) for VH
                        // UV(6), OV(6) for VX1
                        // UV(7), OV(7) for VX2
                        // UV(8), OV(8) for VX3
                        // UV(9), OV(9) for VX4
                        // UV(10), OV(10) for VX5
						if (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION == string.Empty)
						{
							// Only the odd bits need clearing here, since the even bits of a fresh
							// row are already zero, so an empty condition leaves all twenty bits
							// 10 to 29 at 0.
							seqTblRowBitArray[19] = false;
							seqTblRowBitArray[11] = false;
							seqTblRowBitArray[13] = false;
							seqTblRowBitArray[15] = false;
							seqTblRowBitArray[17] = false;
							seqTblRowBitArray[21] = false;
							seqTblRowBitArray[23] = false;
							seqTblRowBitArray[25] = false;
							seqTblRowBitArray[27] = false;
							seqTblRowBitArray[29] = false;
						}
						else
						{
							// Each character fills one even/odd pair. '1' sets both bits, '2'
							// clears both, and any other character such as '0' sets only the odd
							// bit. Character 0 goes to bits 18 and 19, characters 1 to 4 to bits
							// 10 to 17, and characters 5 to 9 to bits 20 to 29. For example
							// "2100000000" clears 18 and 19, sets 10 and 11, and sets only the odd
							// bit of every other pair.
							seqTblRowBitArray[18] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[0] == '1';
							seqTblRowBitArray[19] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[0] != '2'; // The OV/UV bit are inverted

							seqTblRowBitArray[10] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[1] == '1';
							seqTblRowBitArray[11] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[1] != '2'; // The OV/UV bit are inverted

							seqTblRowBitArray[12] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[2] == '1';
							seqTblRowBitArray[13] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[2] != '2'; // The OV/UV bit are inverted

							seqTblRowBitArray[14] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[3] == '1';
							seqTblRowBitArray[15] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[3] != '2'; // The OV/UV bit are inverted

							seqTblRowBitArray[16] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[4] == '1';
							seqTblRowBitArray[17] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[4] != '2'; // The OV/UV bit are inverted

							seqTblRowBitArray[20] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[5] == '1';
							seqTblRowBitArray[21] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[5] != '2'; // The OV/UV bit are inverted

							seqTblRowBitArray[22] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[6] == '1';
							seqTblRowBitArray[23] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[6] != '2'; // The OV/UV bit are inverted

							seqTblRowBitArray[24] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[7] == '1';
							seqTblRowBitArray[25] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[7] != '2'; // The OV/UV bit are inverted

							seqTblRowBitArray[26] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[8] == '1';
							seqTblRowBitArray[27] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[8] != '2'; // The OV/UV bit are inverted

							seqTblRowBitArray[28] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[9] == '1';
							seqTblRowBitArray[29] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_CONDITION[9] != '2'; // The OV/UV bit are inverted
						}

						// BIT 30 (1 bit) -> front ADC warning
						seqTblRowBitArray[30] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_ADC_WARNING == 1;

						// BIT 31 - 34 (4 bits)
						if (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].TO_ENABLE)
                        {
                            // Only the low four bits of TO_DELAY are kept, and higher bits are
                            // dropped. For example 0x0B sets bits 31, 32 and 34.
                            seqTblRowBitArray[31] = (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].TO_DELAY & (ushort)0x0001) > 0 ? true : false;
                            seqTblRowBitArray[32] = (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].TO_DELAY & (ushort)0x0002) > 0 ? true : false;
                            seqTblRowBitArray[33] = (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].TO_DELAY & (ushort)0x0004) > 0 ? true : false;
                            seqTblRowBitArray[34] = (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].TO_DELAY & (ushort)0x0008) > 0 ? true : false;
                        }
                        else
                        {
                            seqTblRowBitArray[31] = false;
                            seqTblRowBitArray[32] = false;
                            seqTblRowBitArray[33] = false;
                            seqTblRowBitArray[34] = false;
                        }

                        // BIT 35 - 38 (4 bits)
                        if (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_ENABLE)
                        {
                            // Bit 39 is set only when sequencing is enabled and SEQ_VALUE is 0,
                            // and the "SMBus Jump" case below clears it again.
                            seqTblRowBitArray[39] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_VALUE == 0;
                        }
						// A SEQ_COND that names a pad whose IsDevicePad is true is replaced by
						// that device pad's Name. Any other SEQ_COND, whether it matches no pad or
						// a pad that is not a device pad, is matched as written.
						string padName = string.Empty;
						DataSetPrj.PadRow seqCondPadRow = ClassStatic.DbWrapper.DsPrj.Pad.FindByUSERNAME(devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_COND);
						if (seqCondPadRow == null)
						{
							padName = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_COND;
						}
						else
						{
							if (!seqCondPadRow.IsDevicePad)
								padName = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_COND; // sys fault
							else
								padName = seqCondPadRow.DevicePadRow.Name;
						}
                        // This writes a 4-bit condition code into bits 35 to 38. VP1 to VP4 give 1
                        // to 4, VH gives 5, VX1 to VX5 give 6 to 10, an empty name gives 0, and
                        // "SMBus Jump" gives 12 and clears bit 39. A name matching no case leaves
                        // the field at 0. For example, VH gives 5, which sets bits 35 and 37.
                        switch (padName)
                        {
                            case "":
                                seqTblRowBitArray[35] = false;
                                seqTblRowBitArray[36] = false;
                                seqTblRowBitArray[37] = false;
                                seqTblRowBitArray[38] = false;
                                break;

                            case "VP1":
                                seqTblRowBitArray[35] = true;
                                seqTblRowBitArray[36] = false;
                                seqTblRowBitArray[37] = false;
                                seqTblRowBitArray[38] = false;
                                break;

                            case "VP2":
                                seqTblRowBitArray[35] = false;
                                seqTblRowBitArray[36] = true;
                                seqTblRowBitArray[37] = false;
                                seqTblRowBitArray[38] = false;
                                break;

                            case "VP3":
                                seqTblRowBitArray[35] = true;
                                seqTblRowBitArray[36] = true;
                                seqTblRowBitArray[37] = false;
                                seqTblRowBitArray[38] = false;
                                break;

                            case "VP4":
                                seqTblRowBitArray[35] = false;
                                seqTblRowBitArray[36] = false;
                                seqTblRowBitArray[37] = true;
                                seqTblRowBitArray[38] = false;
                                break;

                            case "VH":
                                seqTblRowBitArray[35] = true;
                                seqTblRowBitArray[36] = false;
                                seqTblRowBitArray[37] = true;
                                seqTblRowBitArray[38] = false;
                                break;

                            case "VX1":
                                seqTblRowBitArray[35] = false;
                                seqTblRowBitArray[36] = true;
                                seqTblRowBitArray[37] = true;
                                seqTblRowBitArray[38] = false;
                                break;

                            case "VX2":
                                seqTblRowBitArray[35] = true;
                                seqTblRowBitArray[36] = true;
                                seqTblRowBitArray[37] = true;
                                seqTblRowBitArray[38] = false;
                                break;

                            case "VX3":
                                seqTblRowBitArray[35] = false;
                                seqTblRowBitArray[36] = false;
                                seqTblRowBitArray[37] = false;
                                seqTblRowBitArray[38] = true;
                                break;

                            case "VX4":
                                seqTblRowBitArray[35] = true;
                                seqTblRowBitArray[36] = false;
                                seqTblRowBitArray[37] = false;
                                seqTblRowBitArray[38] = true;
                                break;

                            case "VX5":
                                seqTblRowBitArray[35] = false;
                                seqTblRowBitArray[36] = true;
                                seqTblRowBitArray[37] = false;
                                seqTblRowBitArray[38] = true;
                                break;

                            case "SMBus Jump":
                                seqTblRowBitArray[35] = false;
                                seqTblRowBitArray[36] = false;
                                seqTblRowBitArray[37] = true;
                                seqTblRowBitArray[38] = true;
                                seqTblRowBitArray[39] = false;
                                break;
                        }

                        // Peer-to-peer settings override the pad code: transmit gives 14, and
                        // receive, point-to-point or broadcast, gives 15. Transmit is tested
                        // first, so it wins when both are set.
                        if (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].ENABLE_TX_SEQ_P2P)
                        {
                            seqTblRowBitArray[35] = false;
                            seqTblRowBitArray[36] = true;
                            seqTblRowBitArray[37] = true;
                            seqTblRowBitArray[38] = true;
                        }
                        else if (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].ENABLE_RX_SEQ_P2P || devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].ENABLE_RX_SEQ_BC)
                        {
                            seqTblRowBitArray[35] = true;
                            seqTblRowBitArray[36] = true;
                            seqTblRowBitArray[37] = true;
                            seqTblRowBitArray[38] = true;
                        }

						// BIT 40 - 43 (4 bits)
						if (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].ENABLE_TX_SEQ_P2P || devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].ENABLE_RX_SEQ_P2P)
                        {
							// The destination written is the 1-based position of the first device
							// whose I2C_ADDRESS equals SEQ_P2P_ADDR. The break stops the loop
							// right after the increment. Only four bits are kept, and with no
							// matching address the field stays 0. For example, a match at index 2
							// writes 3, setting bits 40 and 41.
							for (int tmpIdx = 0; tmpIdx < ClassStatic.DbWrapper.DsPrj.Device.Rows.Count; tmpIdx++)
							{
								if (ClassStatic.DbWrapper.DsPrj.Device[tmpIdx].I2C_ADDRESS == devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_P2P_ADDR)
								{
									tmpIdx++;
									// set destination address
									seqTblRowBitArray[40] = (tmpIdx & 0x000F & 0x0001) > 0 ? true : false;
									seqTblRowBitArray[41] = (tmpIdx & 0x000F & 0x0002) > 0 ? true : false;
									seqTblRowBitArray[42] = (tmpIdx & 0x000F & 0x0004) > 0 ? true : false;
									seqTblRowBitArray[43] = (tmpIdx & 0x000F & 0x0008) > 0 ? true : false;
									break;
								}
							}
                        }
                        else if (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].ENABLE_RX_SEQ_BC)
                        {
                            // RX for broadcast ignore this.
                            seqTblRowBitArray[40] = false;
                            seqTblRowBitArray[41] = false;
                            seqTblRowBitArray[42] = false;
                            seqTblRowBitArray[43] = false;
                        }
                        else
                        {
                            // Without peer-to-peer or broadcast receive, bits 40 to 43 carry the
                            // low four bits of SEQ_DELAY instead, so delay and destination share
                            // one field.
                            seqTblRowBitArray[40] = (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_DELAY & (ushort)0x0001) > 0 ? true : false;
                            seqTblRowBitArray[41] = (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_DELAY & (ushort)0x0002) > 0 ? true : false;
                            seqTblRowBitArray[42] = (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_DELAY & (ushort)0x0004) > 0 ? true : false;
                            seqTblRowBitArray[43] = (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_DELAY & (ushort)0x0008) > 0 ? true : false;
						}

						// An exit name that matches no counted state keeps the value 0.
						int seqExitIndex = 0, toExitIndex = 0, moExitIndex = 0;

						// 44-55 (12 bits), ENTRY listed below are all token index of states
						int exitStateIndexer = seqTableOffset;
						// This numbering follows the same rule as the slot assignment below. The
						// counter starts at the offset and counts non-duplicated, non-fault rows
						// in table order, so the k-th such row (counting from 0) maps to offset +
						// k. For example, with offset 2 an exit naming the third such row sees the
						// counter reach 5 and stores 4. An exit of "System Fault" becomes 0x3F,
						// the fault row's slot.
						for (int stateNameIdx = 0, tblCount = devSeqTable[seqDevIdx].Count; stateNameIdx < tblCount; stateNameIdx++)
						{
							if (!devSeqTable[seqDevIdx][stateNameIdx].DUPLICATED && devSeqTable[seqDevIdx][stateNameIdx].VS_NAME != "System Fault")
							{
								++exitStateIndexer;
								seqExitIndex = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_EXIT == devSeqTable[seqDevIdx][stateNameIdx].VS_NAME ? exitStateIndexer - 1 : seqExitIndex;
								toExitIndex = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].TO_EXIT == devSeqTable[seqDevIdx][stateNameIdx].VS_NAME ? exitStateIndexer - 1 : toExitIndex;
								moExitIndex = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_EXIT == devSeqTable[seqDevIdx][stateNameIdx].VS_NAME ? exitStateIndexer - 1 : moExitIndex;
								seqExitIndex = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].SEQ_EXIT == "System Fault" ? 0x3F : seqExitIndex;
								toExitIndex = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].TO_EXIT == "System Fault" ? 0x3F : toExitIndex;
								moExitIndex = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].MO_EXIT == "System Fault" ? 0x3F : moExitIndex;
							}
						}

						// The three exits take six bits each: monitor exit in bits 44 to 49,
						// timeout exit in 50 to 55, and sequence exit in 56 to 61.
						seqTblRowBitArray[44] = (moExitIndex & 0x001) > 0 ? true : false;
						seqTblRowBitArray[45] = (moExitIndex & 0x002) > 0 ? true : false;
						seqTblRowBitArray[46] = (moExitIndex & 0x004) > 0 ? true : false;
						seqTblRowBitArray[47] = (moExitIndex & 0x008) > 0 ? true : false;
						seqTblRowBitArray[48] = (moExitIndex & 0x010) > 0 ? true : false;
						seqTblRowBitArray[49] = (moExitIndex & 0x020) > 0 ? true : false;

						seqTblRowBitArray[50] = (toExitIndex & 0x001) > 0 ? true : false;
						seqTblRowBitArray[51] = (toExitIndex & 0x002) > 0 ? true : false;
						seqTblRowBitArray[52] = (toExitIndex & 0x004) > 0 ? true : false;
						seqTblRowBitArray[53] = (toExitIndex & 0x008) > 0 ? true : false;
						seqTblRowBitArray[54] = (toExitIndex & 0x010) > 0 ? true : false;
						seqTblRowBitArray[55] = (toExitIndex & 0x020) > 0 ? true : false;

						seqTblRowBitArray[56] = (seqExitIndex & 0x001) > 0 ? true : false;
						seqTblRowBitArray[57] = (seqExitIndex & 0x002) > 0 ? true : false;
						seqTblRowBitArray[58] = (seqExitIndex & 0x004) > 0 ? true : false;
						seqTblRowBitArray[59] = (seqExitIndex & 0x008) > 0 ? true : false;
						seqTblRowBitArray[60] = (seqExitIndex & 0x010) > 0 ? true : false;
						seqTblRowBitArray[61] = (seqExitIndex & 0x020) > 0 ? true : false;

						// 62-63 (2 bit)
						seqTblRowBitArray[62] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].ADCRR_ENABLE;
                        seqTblRowBitArray[63] = devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].ENABLE_TX_SEQ_BC;

                        // convert the bit array back to bytes element which will be used to re-assemble the the 16bit array to HEX file
                        seqTblRowBitArray.CopyTo(seqTblRow, 0);

                        // store the physical state index into DevSeqTable
                        if (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].VS_NAME == "System Fault")
                        {
                            // The fault row always sits in slot 63, the last 8 bytes (504 to 511)
                            // of the device's seq row.
                            devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].PhyStateIndex = 63;
                        }
                        else
                        {
                            // Other rows take the next free slot, and the word is stored at byte
                            // offset slot * 8. The limit is checked after the increment: slot 62
                            // is still accepted, but handing out slot 63, which belongs to the
                            // fault row, raises the error and stops the whole build.
                            devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].PhyStateIndex = physicalStateIndexer++;
                            firstValidTokenInDevSeqTable = firstValidTokenInDevSeqTable < 0 ? devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].TOKEN : firstValidTokenInDevSeqTable;
                            if (physicalStateIndexer > 0x3F)
                            {
                                AppMessage.Raise(AppMessageType.InstantError, string.Format(Resources.ErrMsg1260TooManyStates, ClassStatic.DbWrapper.DsPrj.Device[seqDevIdx].I2C_ADDRESS));
                                return false;
                            }
                        }
                        

                        // store the seq table row into buffer
                        seq[seqDevIdx, devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].PhyStateIndex << 3] = seqTblRow[0];
						seq[seqDevIdx, (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].PhyStateIndex << 3) + 1] = seqTblRow[1];
						seq[seqDevIdx, (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].PhyStateIndex << 3) + 2] = seqTblRow[2];
						seq[seqDevIdx, (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].PhyStateIndex << 3) + 3] = seqTblRow[3];
						seq[seqDevIdx, (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].PhyStateIndex << 3) + 4] = seqTblRow[4];
						seq[seqDevIdx, (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].PhyStateIndex << 3) + 5] = seqTblRow[5];
						seq[seqDevIdx, (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].PhyStateIndex << 3) + 6] = seqTblRow[6];
						seq[seqDevIdx, (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].PhyStateIndex << 3) + 7] = seqTblRow[7];

						// store BBWRITE_ENABLE to register
						int romBitAddress;
						// Bytes 148 to 155 of reg form a 64-bit mask with one BBWRITE bit per
						// slot, at byte 148 + slot / 8, bit slot % 8. The fault slot 63 maps to
						// byte 155, bit 7. Subtracting the masked value clears the bit whether or
						// not it was set.
						if (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].VS_NAME == "System Fault")
						{
							romBitAddress = 148 + (0x3F >> 3);
                            int romBitShift = 0x3F & 0x07;
                            if (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].BBWRITE_ENABLE)
                            {
                                reg[seqDevIdx, romBitAddress] |= (byte)(1 << romBitShift);
                            }
                            else
                            {
                                int reverseBitMask = reg[seqDevIdx, romBitAddress] & (1 << romBitShift);
                                reg[seqDevIdx, romBitAddress] -= (byte)(reverseBitMask);
                            }
                        }
						else
						{
                            // This is the slot just handed out. For example, slot 10 maps to byte
                            // 149, bit 2.
                            int stateIndex = physicalStateIndexer - 1;

                            romBitAddress = 148 + (stateIndex >> 3);
                            int romBitShift = stateIndex & 0x07;
                            if (devSeqTable[seqDevIdx][rowIdxInSeqDevTbl].BBWRITE_ENABLE)
                            {
                                reg[seqDevIdx, romBitAddress] |= (byte)(1 << romBitShift);
                            }
                            else
                            {
                                int reverseBitMask = reg[seqDevIdx, romBitAddress] & (1 << romBitShift);
                                reg[seqDevIdx, romBitAddress] -= (byte)(reverseBitMask);
                            }
						}
					}
				}

                // Process the duplicated state
                foreach (DataSetPrj.DeviceSequenceRow row in devSeqTable[seqDevIdx])
                {
                    // A duplicated row follows its DUPLICATED_VSNAME chain until it reaches a
                    // non-duplicated row and takes that row's slot. This runs only after every
                    // slot is assigned, so targets later in the table resolve too.
                    if (row.DUPLICATED)
                    {
                        DataSetPrj.DeviceSequenceRow tRow = row;
                        while (tRow.DUPLICATED)
                        {
                            tRow = (from r in devSeqTable[seqDevIdx] where r.VS_NAME == tRow.DUPLICATED_VSNAME select r).FirstOrDefault();
                        }
                        row.PhyStateIndex = tRow.PhyStateIndex;
                    }
                }

                // Process the empty state to the first valid token. No entry condition; NEXT-> state 25 (in this example), entry delay = 0, output = above
                // token:001 token:002 token:003 ... Token:025 token:026 ... !token:063
                // There is no state mapping information about physical state:000 - 0xff
                // rollCall has 2 states at the beginning: TX ->next->operating & RX
                var devSeqBaseForEmptyState = (from r in devSeqTable[seqDevIdx] where r.VS_NAME != "System Fault" select r).FirstOrDefault();
                // The base is the first non-fault row in table order, possibly a duplicated one,
                // whose slot the previous pass has already resolved. Each lead-in word starts as a
                // copy of that row's word, so outputs and the even condition bits carry over.
                int baseIdx = devSeqBaseForEmptyState.PhyStateIndex;
                for (int i = 0; i < seqTableOffset; i++)
				{
					byte[] seqTblRow = new byte[8];

					seqTblRow[0] = seq[seqDevIdx, baseIdx * 8];
					seqTblRow[1] = seq[seqDevIdx, baseIdx * 8 + 1];
					seqTblRow[2] = seq[seqDevIdx, baseIdx * 8 + 2];
					seqTblRow[3] = seq[seqDevIdx, baseIdx * 8 + 3];
					seqTblRow[4] = seq[seqDevIdx, baseIdx * 8 + 4];
					seqTblRow[5] = seq[seqDevIdx, baseIdx * 8 + 5];
					seqTblRow[6] = seq[seqDevIdx, baseIdx * 8 + 6];
					seqTblRow[7] = seq[seqDevIdx, baseIdx * 8 + 7];

					BitArray seqTblRowBitArray = new BitArray(seqTblRow);
                    // Clears the odd condition bits and the ADC warning bit; the even condition
                    // bits copied from the base row are kept.
                    seqTblRowBitArray[19] = false;
					seqTblRowBitArray[11] = false;
					seqTblRowBitArray[13] = false;
					seqTblRowBitArray[15] = false;
					seqTblRowBitArray[17] = false;
					seqTblRowBitArray[21] = false;
					seqTblRowBitArray[23] = false;
					seqTblRowBitArray[25] = false;
					seqTblRowBitArray[27] = false;
					seqTblRowBitArray[29] = false;
					seqTblRowBitArray[30] = false;

					// The timeout delay field is 0 in slot 0 and 5 in slots 2 and 3. Slot 1 gets 6
					// and slot 4 gets 1 only when this device's I2C address equals
					// firstValidTokenInDevSeqTable, and both get 0 otherwise.
					if (i == 0)
					{
						seqTblRowBitArray[31] = false;
						seqTblRowBitArray[32] = false;
						seqTblRowBitArray[33] = false;
						seqTblRowBitArray[34] = false;
					}
					else if (i == 1)
                    {
                        if (ClassStatic.DbWrapper.DsPrj.Device[seqDevIdx].I2C_ADDRESS == firstValidTokenInDevSeqTable)
                        {
                            seqTblRowBitArray[31] = false;
							seqTblRowBitArray[32] = true;
							seqTblRowBitArray[33] = true;
							seqTblRowBitArray[34] = false;
						}
                        else
                        {
							seqTblRowBitArray[31] = false;
							seqTblRowBitArray[32] = false;
							seqTblRowBitArray[33] = false;
							seqTblRowBitArray[34] = false;
						}
					}
					else if (i == 2 || i == 3)
					{
						seqTblRowBitArray[31] = true;
						seqTblRowBitArray[32] = false;
						seqTblRowBitArray[33] = true;
						seqTblRowBitArray[34] = false;
					}
					else if (i == 4)
					{
						if (ClassStatic.DbWrapper.DsPrj.Device[seqDevIdx].I2C_ADDRESS == firstValidTokenInDevSeqTable)
						{
							seqTblRowBitArray[31] = true;
							seqTblRowBitArray[32] = false;
							seqTblRowBitArray[33] = false;
							seqTblRowBitArray[34] = false;
						}
						else
						{
							seqTblRowBitArray[31] = false;
							seqTblRowBitArray[32] = false;
							seqTblRowBitArray[33] = false;
							seqTblRowBitArray[34] = false;
						}
					}

                    // The condition code is 13 in slot 0 and 0 in slots 1 and 4. When the address
                    // matches the first token, slot 2 gets 14 and slot 3 gets 15; otherwise slot 2
                    // gets 15 and slot 3 gets 14. These are the same values used above for
                    // transmit and receive.
                    if (i == 0)
                    {
                        seqTblRowBitArray[35] = true;
                        seqTblRowBitArray[36] = false;
                        seqTblRowBitArray[37] = true;
                        seqTblRowBitArray[38] = true;
                    }
                    else if (i == 1 || i == 4)
                    {
                        seqTblRowBitArray[35] = false;
                        seqTblRowBitArray[36] = false;
                        seqTblRowBitArray[37] = false;
                        seqTblRowBitArray[38] = false;
                    }
                    else if (i == 2)
                    {
                        if (ClassStatic.DbWrapper.DsPrj.Device[seqDevIdx].I2C_ADDRESS == firstValidTokenInDevSeqTable)
                        {
                            seqTblRowBitArray[35] = false;
                            seqTblRowBitArray[36] = true;
                            seqTblRowBitArray[37] = true;
                            seqTblRowBitArray[38] = true;
                        }
                        else
                        {
                            seqTblRowBitArray[35] = true;
                            seqTblRowBitArray[36] = true;
                            seqTblRowBitArray[37] = true;
                            seqTblRowBitArray[38] = true;
                        }
                    }
                    else if (i == 3)
                    {
                        if (ClassStatic.DbWrapper.DsPrj.Device[seqDevIdx].I2C_ADDRESS == firstValidTokenInDevSeqTable)
                        {
                            seqTblRowBitArray[35] = true;
                            seqTblRowBitArray[36] = true;
                            seqTblRowBitArray[37] = true;
                            seqTblRowBitArray[38] = true;
                        }
                        else
                        {
                            seqTblRowBitArray[35] = false;
                            seqTblRowBitArray[36] = true;
                            seqTblRowBitArray[37] = true;
                            seqTblRowBitArray[38] = true;
                        }
                    }

                    // Bit 39 is cleared in every lead-in word, whatever the base row held.
                    seqTblRowBitArray[39] = false;

					// Bits 40 to 43 are 2 in slot 0 and 0 in slots 1 and 4; slots 2 and 3 hold the
					// positions of the neighbouring devices.
					if (i == 0)
					{
						seqTblRowBitArray[40] = false;
                        seqTblRowBitArray[41] = true;
						seqTblRowBitArray[42] = false;
						seqTblRowBitArray[43] = false;
					}
					else if (i == 1 || i == 4)
					{
						seqTblRowBitArray[40] = false;
						seqTblRowBitArray[41] = false;
						seqTblRowBitArray[42] = false;
						seqTblRowBitArray[43] = false;
					}
					else if (i == 2)
					{
                        // Positions here are 1-based and wrap around the device count. A device
                        // whose address matches the first token targets the next position in slot
                        // 2 and the previous one in slot 3; other devices do the reverse. For
                        // example, with three devices and seqDevIdx 2 (position 3), a matching
                        // device writes 1 in slot 2 and 2 in slot 3, while a non-matching one
                        // writes 2 and 1.
                        int devIdxForSmbusInBroadcast = seqDevIdx + 1;
                        if (ClassStatic.DbWrapper.DsPrj.Device[seqDevIdx].I2C_ADDRESS == firstValidTokenInDevSeqTable)
                        {
                            devIdxForSmbusInBroadcast = devIdxForSmbusInBroadcast == ClassStatic.DbWrapper.DsPrj.Device.Count ? 1 : devIdxForSmbusInBroadcast + 1;
                        }
                        else
                        {
                            devIdxForSmbusInBroadcast = devIdxForSmbusInBroadcast == 1 ? ClassStatic.DbWrapper.DsPrj.Device.Count : devIdxForSmbusInBroadcast - 1;
                        }

                        seqTblRowBitArray[40] = (devIdxForSmbusInBroadcast & 0x01) > 0;
                        seqTblRowBitArray[41] = (devIdxForSmbusInBroadcast & 0x02) > 0;
                        seqTblRowBitArray[42] = (devIdxForSmbusInBroadcast & 0x04) > 0;
                        seqTblRowBitArray[43] = (devIdxForSmbusInBroadcast & 0x08) > 0;
                    }
                    else if (i == 3)
                    {
                        int devIdxForSmbusInBroadcast = seqDevIdx + 1;
                        if (ClassStatic.DbWrapper.DsPrj.Device[seqDevIdx].I2C_ADDRESS == firstValidTokenInDevSeqTable)
                        {
                            devIdxForSmbusInBroadcast = devIdxForSmbusInBroadcast == 1 ? ClassStatic.DbWrapper.DsPrj.Device.Count : devIdxForSmbusInBroadcast - 1;
                        }
                        else
                        {
                            devIdxForSmbusInBroadcast = devIdxForSmbusInBroadcast == ClassStatic.DbWrapper.DsPrj.Device.Count ? 1 : devIdxForSmbusInBroadcast + 1;
                        }

                        seqTblRowBitArray[40] = (devIdxForSmbusInBroadcast & 0x01) > 0;
						seqTblRowBitArray[41] = (devIdxForSmbusInBroadcast & 0x02) > 0;
						seqTblRowBitArray[42] = (devIdxForSmbusInBroadcast & 0x04) > 0;
						seqTblRowBitArray[43] = (devIdxForSmbusInBroadcast & 0x08) > 0;
					}

					// MOExit is ALWAYS exit to System Fault
					seqTblRowBitArray[44] = true;
					seqTblRowBitArray[45] = true;
					seqTblRowBitArray[46] = true;
					seqTblRowBitArray[47] = true;
					seqTblRowBitArray[48] = true;
					seqTblRowBitArray[49] = true;

					

					// The timeout exit is 63 in slots 0, 2 and 3. Slots 1 and 4 point at the base
					// row's slot, except slot 1 with roll call active, which points at slot 2.
					if (i == 0 || i == 2 || i == 3)
					{
						seqTblRowBitArray[50] = true;
						seqTblRowBitArray[51] = true;
						seqTblRowBitArray[52] = true;
						seqTblRowBitArray[53] = true;
						seqTblRowBitArray[54] = true;
						seqTblRowBitArray[55] = true;
					}
					else if (i == 1 || i == 4)
					{
						if (!isRollCallAct || i == 4)
						{
							seqTblRowBitArray[50] = (devSeqBaseForEmptyState.PhyStateIndex & 0x01) > 0 ? true : false;
							seqTblRowBitArray[51] = (devSeqBaseForEmptyState.PhyStateIndex & 0x02) > 0 ? true : false;
							seqTblRowBitArray[52] = (devSeqBaseForEmptyState.PhyStateIndex & 0x04) > 0 ? true : false;
							seqTblRowBitArray[53] = (devSeqBaseForEmptyState.PhyStateIndex & 0x08) > 0 ? true : false;
							seqTblRowBitArray[54] = (devSeqBaseForEmptyState.PhyStateIndex & 0x10) > 0 ? true : false;
							seqTblRowBitArray[55] = (devSeqBaseForEmptyState.PhyStateIndex & 0x20) > 0 ? true : false;
						}
						else
						{
							seqTblRowBitArray[50] = false;
							seqTblRowBitArray[51] = true;
							seqTblRowBitArray[52] = false;
							seqTblRowBitArray[53] = false;
							seqTblRowBitArray[54] = false;
							seqTblRowBitArray[55] = false;
						}
					}
					// MO and TO exit to SystemFault
					if (i == 0 || i == 1 || i == 4)
					{
						// The sequence exit is 63 in slots 0, 1 and 4, 3 in slot 2 (bits 56 and
						// 57) and 4 in slot 3 (bit 58). With roll call this chains slot 2 to 3 and
						// slot 3 to 4.
						seqTblRowBitArray[56] = true;
						seqTblRowBitArray[57] = true;
						seqTblRowBitArray[58] = true;
						seqTblRowBitArray[59] = true;
						seqTblRowBitArray[60] = true;
						seqTblRowBitArray[61] = true;
					}
					else if (i == 2)
					{
						seqTblRowBitArray[56] = true;
						seqTblRowBitArray[57] = true;
						seqTblRowBitArray[58] = false;
						seqTblRowBitArray[59] = false;
						seqTblRowBitArray[60] = false;
                        seqTblRowBitArray[61] = false;
                    }
					else if (i == 3)
					{
						seqTblRowBitArray[56] = false;
						seqTblRowBitArray[57] = false;
						seqTblRowBitArray[58] = true;
						seqTblRowBitArray[59] = false;
						seqTblRowBitArray[60] = false;
						seqTblRowBitArray[61] = false;
                    }

                    seqTblRowBitArray[62] = false;
                    seqTblRowBitArray[63] = false;


                    // convert the bit array back to bytes element which will be used to re-assemble the the 16bit array to HEX file
                    seqTblRowBitArray.CopyTo(seqTblRow, 0);
					// Lead-in words fill slots 0 to seqTableOffset - 1, at bytes i * 8. Nothing
					// designer-generated uses those slots, because numbering began at the offset.
					int initIndex = i * 8;
					seq[seqDevIdx, initIndex] = seqTblRow[0];
					seq[seqDevIdx, initIndex + 1] = seqTblRow[1];
					seq[seqDevIdx, initIndex + 2] = seqTblRow[2];
					seq[seqDevIdx, initIndex + 3] = seqTblRow[3];
					seq[seqDevIdx, initIndex + 4] = seqTblRow[4];
					seq[seqDevIdx, initIndex + 5] = seqTblRow[5];
					seq[seqDevIdx, initIndex + 6] = seqTblRow[6];
					seq[seqDevIdx, initIndex + 7] = seqTblRow[7];
				}

				// calc chksum
				ushort chksumReg = ClassStatic.crc16(seqDevIdx, reg, 0, 160);
				ushort chksumSeq = ClassStatic.crc16(seqDevIdx, seq);
                // These checksums are computed before user bytes 0-43, 64-127 and 128-255 are
                // filled in for this device. The user checksum is computed once those bytes are
                // written.

                user[seqDevIdx, 0] = (byte)(chksumReg & 0x00ff);
                user[seqDevIdx, 1] = (byte)((chksumReg & 0xff00) >> 8);
                user[seqDevIdx, 2] = (byte)(chksumSeq & 0x00ff);
                user[seqDevIdx, 3] = (byte)((chksumSeq & 0xff00) >> 8);
                user[seqDevIdx, 6] = (byte)ds.Device[seqDevIdx].I2C_ADDRESS;
				user[seqDevIdx, 7] = (byte)ds.Device.Count; // Used for page read
                DateTime timeStamp = DateTime.Now;
                // A saved project stamps its LastSavedDate, so rebuilding an unchanged saved
                // project repeats the same bytes; otherwise the current time is used.
                if (!ds.Project.First().IsLastSavedDateNull())
                {
                    timeStamp = Convert.ToDateTime(ds.Project.First().LastSavedDate);
                }
                // The year is stored low byte first, then month and day as one byte each; the time
                // of day is not stored.
                user[seqDevIdx, 8] = (byte)(timeStamp.Year & 0x00ff);
                user[seqDevIdx, 9] = (byte)(timeStamp.Year >> 8);
                user[seqDevIdx, 10] = (byte)timeStamp.Month;
                user[seqDevIdx, 11] = (byte)timeStamp.Day;

                // Each GUID string becomes 16 bytes through Guid.ToByteArray: RegGuid goes to
                // bytes 12 to 27 and SeqGuid to 28 to 43, and bytes 44 to 63 stay zero.
                Byte[] tmpGuidByte = new Guid(ds.Project.First().RegGuid).ToByteArray();
                Byte[] tmpSeqByte = new Guid(ds.Project.First().SeqGuid).ToByteArray();

                for (int i = 0; i < 16; i++)
                {
                    user[seqDevIdx, 12 + i] = tmpGuidByte[i];
                }
                for (int i = 0; i < 16; i++)
                {
                    user[seqDevIdx, 28 + i] = tmpSeqByte[i];
                }

                if (ds.Device[seqDevIdx].USER_DATA != string.Empty)
                {
					// At most the first 32 characters are stored, two bytes per character, low
					// byte first, in bytes 64 to 127, and shorter text leaves the rest zero. For
					// example "AB" becomes 41 00 42 00.
					for (int i = ds.Device[seqDevIdx].USER_DATA.Length > 32 ? 32 : ds.Device[seqDevIdx].USER_DATA.Length, j = 0; j < i; j++)
					{
                        ushort chkSum = ds.Device[seqDevIdx].USER_DATA[j];
                        user[seqDevIdx, 2 * j + 64] = (byte)(chkSum);
                        user[seqDevIdx, 2 * j + 65] = (byte)(chkSum >> 8);
                    }
                }
                // Bytes 128 to 255 are always 0xFF.
                for (int i = 128; i <= 255; i++)
                {
                    user[seqDevIdx, i] = 0xFF;
                }
                // The user CRC is computed with arguments 64 and 127, only after the text and
                // padding are written, and is stored low byte first in bytes 4 and 5.
                ushort chksumUser = ClassStatic.crc16(seqDevIdx, user, 64, 127);
                user[seqDevIdx, 4] = (byte)(chksumUser & 0x00ff);
                user[seqDevIdx, 5] = (byte)((chksumUser & 0xff00) >> 8);
            }

            // When requested and the project file exists, this writes "<project name>-states
            // mapping.csv" beside the project, listing the slot each state got on each device.
            // File.Open with FileMode.Create replaces any earlier copy.
            if (outputDebugInfo && File.Exists(ClassStatic.DbWrapper.DsPrj.Project.First().ProjectFile))
            {
                var writer = new StreamWriter(File.Open(Path.GetDirectoryName(ClassStatic.DbWrapper.DsPrj.Project.First().ProjectFile) + @"\" + Path.GetFileNameWithoutExtension(ClassStatic.DbWrapper.DsPrj.Project.First().ProjectFile) + "-states mapping.csv", FileMode.Create));
                string rec = @"VIRTUAL\PHYSICAL";
                for (int i = 0; i < ds.Device.Count; i++) rec += ",@" + ds.Device[i].I2C_ADDRESS.ToString("X2");
                writer.WriteLine(rec);

                // Rows are matched by position across devices, using device 0's row count and
                // state names.
                for (int i = 0; i < devSeqTable[0].Count; i++)
                {
                    rec = devSeqTable[0][i].VS_NAME;
                    for (int j = 0; j < ds.Device.Count; j++) rec += "," + devSeqTable[j][i].PhyStateIndex.ToString();
                    writer.WriteLine(rec);
                }
                writer.Close();
            }
            return true;
		}

		/// <summary>
		/// Position idx in addrs selects row idx of reg, user and seq, and names the file by that
		/// address. Nothing is returned; problems are reported through AppMessage and that device
		/// is skipped.
		/// </summary>
		public static void GenerateAdm1260HexFiles(byte[] addrs, byte[,] reg, byte[,] user, byte[,] seq, GenerateHexFiles generateHexFiles, bool dataIsFromHardware = false)
		{
			string defaultFilename = string.Empty;
			// The base name is the project's folder plus either "readback" or the project file
			// name without its extension.
			if (ClassStatic.DbWrapper.DsPrj != null)
			{
				if (File.Exists(ClassStatic.DbWrapper.DsPrj.Project.First().ProjectFile))
				{
					defaultFilename = Path.GetDirectoryName(ClassStatic.DbWrapper.DsPrj.Project.First().ProjectFile) + @"\";
					defaultFilename += dataIsFromHardware ? "readback" : Path.GetFileNameWithoutExtension(ClassStatic.DbWrapper.DsPrj.Project.First().ProjectFile);
				}
			}
            // With no project file on disk, hardware readback asks for a folder, and anything else
            // returns without writing.
            if (defaultFilename.Equals(string.Empty))
            {
                if (dataIsFromHardware)
                {
                    FolderBrowserDialog fb = new FolderBrowserDialog();
					if (fb.ShowDialog() == DialogResult.OK)
					{
						defaultFilename = fb.SelectedPath + "\\readback";
					}
					else
					{
						return;
					}
                }
                else
                {
                    return;
                }
            }
            for (int idx = 0, devIdx = addrs.Count(); idx <  devIdx; idx++)
			{
                // This filter assumes that position idx in addrs is the same device as row idx of
                // DsPrj.Device.
                if (generateHexFiles == GenerateHexFiles.ForModifiedDevices)
                {
                    var device = ClassStatic.DbWrapper.DsPrj.Device[idx];
                    if (!ClassStatic.DbWrapper.DevicesWithRegChanged.Contains(device))
                    {
                        continue;
                    }
                }

				string rec = string.Empty;
				// checkSumReg adds up the checksum bytes of the register, user and sequence
				// records in a 16-bit total and is reported as the master checksum.
				int address = 0, checkSum = 0, checkSumReg = 0;
				string filename = defaultFilename + "-device@" + addrs[idx].ToString("X2") + ".hex";

				StreamWriter deviceHexFile;
				try
				{
					// File.CreateText replaces an existing file. If it throws, the message is
					// shown and the loop moves to the next device.
					deviceHexFile = File.CreateText(filename); // will overwrite existing file

				}
				catch (Exception err)
				{
					AppMessage.Raise(AppMessageType.InstantError, err.Message);
					continue;
				}
				// Each record is ":", byte count 10, a 4-digit address, type 00, sixteen data
				// bytes and a checksum. The checksum is the two's complement of the low byte of
				// the sum of the count, both address bytes and the data. For example, at F800 with
				// data summing to 0x2A, the total is 0x132, so the checksum is 0x100 - 0x32 =
				// 0xCE.
				address = 0xF800;
				// header
				for (int j = 0; j < 10; j++)
				{
					rec = ":10" + address.ToString("X4") + "00";
					checkSum = 0x10 + (address & 0xFF) + ((address & 0xFF00) >> 8);

					for (int i = 0; i < 16; i++)
					{
						rec += reg[idx, j * 0x10 + i].ToString("X2");
						checkSum += reg[idx, j * 0x10 + i];
						address++;
					}

					// The final & 0xFF turns a low byte of 0 into checksum 0 instead of 0x100.
					checkSum = (0x100 - ((byte)(checkSum & 0xFF))) & 0xFF;
					checkSumReg = (ushort)(checkSumReg + checkSum);
					rec += checkSum.ToString("X2");
					deviceHexFile.WriteLine(rec);
				}
				// Wholesale -
				byte[] wholeSale = new byte[96];
				// Six records of 96 zero bytes start at F8E0, and their checksums are not added to
				// checkSumReg.
				address = 0xF8E0;
				for (int j = 0; j < 6; j++)
				{
					rec = ":10" + address.ToString("X4") + "00";
					checkSum = 0x10 + (address & 0xFF) + ((address & 0xFF00) >> 8);

					for (int i = 0; i < 16; i++)
					{
						rec += wholeSale[j * 0x10 + i].ToString("X2");
						checkSum += wholeSale[j * 0x10 + i];
						address++;
					}

					checkSum = (0x100 - ((byte)(checkSum & 0xFF))) & 0xFF;
					rec += checkSum.ToString("X2");
					deviceHexFile.WriteLine(rec);
				}

				// USER block
				address = 0xF900;
				// The 256 user bytes go out as 16 records covering F900 to F9FF.
				for (int j = 0; j < 16; j++)
				{
					rec = ":10" + address.ToString("X4") + "00";
					checkSum = 0x10 + (address & 0xFF) + ((address & 0xFF00) >> 8);

					for (int i = 0; i < 16; i++)
					{
						rec += user[idx, j * 0x10 + i].ToString("X2");
						
						checkSum += user[idx, j * 0x10 + i];
						address++;
					}
					
					checkSum = (0x100 - ((byte)(checkSum & 0xFF))) & 0xFF;
					checkSumReg = (ushort)(checkSumReg + checkSum);
					rec += checkSum.ToString("X2");
					deviceHexFile.WriteLine(rec);
				}

				// sequence
				address = 0xFA00;
				// i steps through state slots two at a time, so each record carries two 8-byte
				// words. The 32 records cover FA00 to FBFF, and the last, at i = 62, holds slots
				// 62 and 63, the fault slot.
				for (int i = 0; i < 64; i += 2)
				{
					int index = i << 3; // i * 8;
					checkSum = 0x10 + (address & 0xFF) + ((address & 0xFF00) >> 8);
					rec = ":10" + address.ToString("X4") + "00";

					for (int j = 0; j < 16; j++)
					{
						checkSum += seq[idx, index + j];
						rec += seq[idx, index + j].ToString("X2");
						address++;
					}

					checkSum = (0x100 - (checkSum & 0xFF)) & 0xFF;
					checkSumReg = (ushort)(checkSumReg + checkSum);
					rec += checkSum.ToString("X2");
					deviceHexFile.WriteLine(rec);
				}

				// The type 01 end-of-file record closes the hex data; everything written after it
				// is a text trailer.
				deviceHexFile.WriteLine(@":00000001FF");

                if (!dataIsFromHardware)
                {
                    var projectInfo = ClassStatic.DbWrapper.DsPrj.Project.First();
                    deviceHexFile.WriteLine(@"");
                    deviceHexFile.WriteLine(@"---------------------------------------------------------------------------------------");
                    deviceHexFile.WriteLine(@"#Additional Information");
                    deviceHexFile.WriteLine(@"#Manually editing any information might corrupt the configuration file");
                    deviceHexFile.WriteLine(@"#Device:ADM1260");
                    deviceHexFile.WriteLine(@"#Device Address:0x" + addrs[idx].ToString("X2"));
                    deviceHexFile.WriteLine(@"#Device Configuration Version: " + ClassStatic.DbWrapper.DsPrj.Device[idx].MFR_REVISION);
                    deviceHexFile.WriteLine(@"#Project File:" + projectInfo.ProjectFile);
                    deviceHexFile.WriteLine(@"#GUI Version:" + projectInfo.EditedbySWVersion);
                    var addrList = ClassStatic.DbWrapper.DsPrj.Device;
                    string deviceString = string.Empty;
                    foreach (var dev in addrList)
                    {
                        deviceString += deviceString.Equals(string.Empty) ? @"0x" : @",0x";
                        deviceString += dev.I2C_ADDRESS.ToString("X2");
                    }
                    deviceString = @" (" + deviceString + @")";
                    deviceHexFile.WriteLine(@"#Number of Devices:" + ClassStatic.DbWrapper.DsPrj.Device.Count + deviceString);
                    deviceHexFile.WriteLine(@"#Sequence Data GUID:" + projectInfo.SeqGuid);
                    deviceHexFile.WriteLine(@"#Configuration Data GUID:" + projectInfo.RegGuid);
                    // These CRCs are read back from user bytes 0 to 3, low byte first, as
                    // GenerateAdm1260HexData stored them.
                    ushort cfgChkSum = (ushort)((user[idx, 0] + (user[idx, 1] << 8)));
                    ushort seqtblChkSum = (ushort)((user[idx, 2] + (user[idx, 3] << 8)));
                    deviceHexFile.WriteLine(@"#Sequence Data Checksum:0x" + seqtblChkSum.ToString("X4"));
                    deviceHexFile.WriteLine(@"#Configuration Data Checksum:0x" + cfgChkSum.ToString("X4"));
                    deviceHexFile.WriteLine(@"#Master Checksum:0x" + checkSumReg.ToString("X4"));
					if (projectInfo.IsLastSavedDateNull())
                    {
						deviceHexFile.WriteLine(@"#Timestamp:" + DateTime.Now.ToString());
                    }
                    else
                    {
						deviceHexFile.WriteLine(@"#Timestamp:" + projectInfo.LastSavedDate);
                    }
					deviceHexFile.WriteLine(@"");
                    deviceHexFile.WriteLine(@"---------------------------------------------------------------------------------------");
                    deviceHexFile.WriteLine(@"#Generated by following project");
                    // The whole project dataset is appended as XML without schema after the
                    // trailer lines.
                    ClassStatic.DbWrapper.DsPrj.WriteXml(deviceHexFile, XmlWriteMode.IgnoreSchema);
				}
				else
                {
					// A hardware readback gets only a short trailer with the device address, since
					// no project data describes it.
					deviceHexFile.WriteLine(@"");
					deviceHexFile.WriteLine(@"---------------------------------------------------------------------------------------");
					deviceHexFile.WriteLine(@"#Additional Information");
					deviceHexFile.WriteLine(@"#Manually editing any information might corrupt the configuration file");
					deviceHexFile.WriteLine(@"#Device:ADM1260");
					deviceHexFile.WriteLine(@"#Device Address:0x" + addrs[idx].ToString("X2"));
				}
					// Each device's writer is closed before the next file is opened.
					deviceHexFile.Close();
			}
		}
	}
}
