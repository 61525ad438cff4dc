/*
 * Runs SMBus and PMBus register transfers to one bus address, either through an sdpApi1 I2c object
 * or through a TotalPhase Aardvark handle held by the owning ClassI2cDongle. The SMBus methods
 * hand the transfer to ClassDongle when i2c is set. Otherwise they drive the Aardvark directly,
 * but only while aardvarkHandle is above zero. The PMBus methods use only the Aardvark path.
 * Register and command values above 255 go on the wire as two bytes, high byte first. On an
 * Aardvark failure the device is reported as removed through ClassDongle.TriggerDevChanged, and
 * the method then throws (SMBus) or returns false (PMBus).
 */
using System;
using sdpApi1;
using TotalPhase;

namespace Super_Sequencer_Designer
{        
    
    /// <summary>
    /// Identifies an adapter and holds either an SdpBase connection or an Aardvark handle; the
    /// methods of ClassI2cDevice treat a handle above zero as the Aardvark being usable.
    /// </summary>
    public class ClassI2cDongle
    {     
        public string id = null;
        public SdpBase sdp = null;
        public int aardvarkHandle = 0;

        /// <summary>
        /// Only the Aardvark handle is closed, and only when no SdpBase is attached; an SDP-backed
        /// dongle is left open here.
        /// </summary>
        public void Close()
        {
            if (sdp == null)
                AardvarkApi.aa_close(aardvarkHandle);
        }
    }

    public class ClassI2cDevice
    {
        public ClassI2cDongle i2cDongle = null;
        public I2c i2c = null;
        public int address = 0;

        /// <summary>
        /// Chip info cache, filled the first time it is requested and replaced whenever a hardware
        /// re-read is asked for.
        /// </summary>
        ClassAdmChipInfo info = null;
        /// <summary>
        /// Builds a new ClassAdmChipInfo from this device when nothing is cached or readHardware is
        /// true; otherwise it returns the cached object without touching the bus.
        /// </summary>
        public ClassAdmChipInfo GetAdmChipInfoFromHw(bool readHardware = false)
        {
            if (info == null || readHardware)
                info = new ClassAdmChipInfo(this);
            return info;
        }

        /// <summary>
        /// Compares cached chip info of both devices, so hardware is read only for a device whose
        /// info has not been fetched yet.
        /// </summary>
        public bool IsSameAs(ClassI2cDevice i2cDev)
        {
            return GetAdmChipInfoFromHw(false).IsSameAs(i2cDev.GetAdmChipInfoFromHw(false));
        }

        /// <summary>
        /// Writes each byte of data to consecutive registers and overwrites it with the value read
        /// back, so on return data holds the readback. If neither i2c nor a positive handle is
        /// available, data is left unchanged.
        /// </summary>
        public void SmbusWriteReadback(ushort startRegAddress, ref byte[] data)
        {
            if (i2c != null)
                ClassDongle.SmbusWriteReadback(i2c, startRegAddress, ref data);

            else if (i2cDongle.aardvarkHandle > 0)
            {
                byte[] readData = new byte[1];
                ushort numBytesWritten = 0;
                ushort numBytesRead = 0;

                for (int i = 0; i < data.Length; i++)
                {
                    // The address is cast to ushort per byte, so a run can cross into two-byte
                    // addressing. For example, start 0xFE with i = 2 gives 0x100, which takes the
                    // three-byte write path.
                    ushort reg = (ushort)(startRegAddress + i);
                    try
                    {
                        if (reg <= 255)
                        {
                            // One-byte form writes [reg, value], then writes reg alone and reads
                            // one byte back.
                            AardvarkApi.aa_i2c_write(i2cDongle.aardvarkHandle, (ushort)address, AardvarkI2cFlags.AA_I2C_NO_FLAGS, 2, new byte[] { (byte)reg, data[i] });
                            AardvarkApi.aa_i2c_write_read(i2cDongle.aardvarkHandle, (ushort)address, AardvarkI2cFlags.AA_I2C_NO_FLAGS, 1, new byte[] { (byte)reg }, ref numBytesWritten, 1, readData, ref numBytesRead);
                        }
                        else
                        {
                            // Two-byte form sends the register high byte first, e.g. 0x0123 goes
                            // out as 0x01, 0x23, followed by the value.
                            AardvarkApi.aa_i2c_write(i2cDongle.aardvarkHandle, (ushort)address, AardvarkI2cFlags.AA_I2C_NO_FLAGS, 3, new byte[] { (byte)(reg >> 8), (byte)reg, data[i] });
                            AardvarkApi.aa_i2c_write_read(i2cDongle.aardvarkHandle, (ushort)address, AardvarkI2cFlags.AA_I2C_NO_FLAGS, 2, new byte[] { (byte)(reg >> 8), (byte)reg }, ref numBytesWritten, 1, readData, ref numBytesRead);
                        }
                        data[i] = readData[0];
                    }
                    catch
                    {
                        // Any exception on this register stops the loop, marks the device removed,
                        // and is replaced by a new exception naming the address in hex. Bytes
                        // already processed keep their readback values.
                        ClassDongle.TriggerDevChanged(DongleChangedAction.Remove, this);
                        throw new Exception("Connection Lost. Failed to write & read device @" + address.ToString("X2"));
                    }
                }
            }
        }

        /// <summary>
        /// Reads length consecutive registers one byte per transfer. data stays null when neither
        /// path is available, and a length of 0 yields an empty array on the Aardvark path.
        /// </summary>
        public void SmbusRead(ushort startRegAddress, int length, out byte[] data)
        {
            data = null;

            if (i2c != null)
                ClassDongle.SmbusRead(i2c, startRegAddress, length, out data);

            else if (i2cDongle.aardvarkHandle > 0)
            {
                data = new byte[length];
                byte[] readData = new byte[1];

                // The try covers the whole loop, so the first failure abandons the remaining
                // registers and data is never returned partially filled.
                try
                {
                    for (int i = 0; i < length; i++)
                    {
                        ushort reg = (ushort)(startRegAddress + i);
                        ushort numBytesWritten = 0;
                        ushort numBytesRead = 0;
                        // Clearing the buffer keeps the previous register's byte from being copied
                        // if nothing is read into it.
                        readData[0] = 0;

                        if (reg <= 255)
                            AardvarkApi.aa_i2c_write_read(i2cDongle.aardvarkHandle, (ushort)address, AardvarkI2cFlags.AA_I2C_NO_FLAGS, 1, new byte[] { (byte)reg }, ref numBytesWritten, 1, readData, ref numBytesRead);
                        else
                            AardvarkApi.aa_i2c_write_read(i2cDongle.aardvarkHandle, (ushort)address, AardvarkI2cFlags.AA_I2C_NO_FLAGS, 2, new byte[] { (byte)(reg >> 8), (byte)reg }, ref numBytesWritten, 1, readData, ref numBytesRead);

                        data[i] = readData[0];
                    }
                }
                catch
                {
                    ClassDongle.TriggerDevChanged(DongleChangedAction.Remove, this);
                    throw new Exception("Connection Lost. Failed to read device @" + address.ToString("X2"));
                }
            }
        }

        /// <summary>
        /// Sends a bare value with no data byte: one byte when it fits in 8 bits, otherwise two
        /// bytes, e.g. 0x1234 is sent as 0x12, 0x34.
        /// </summary>
        public void SmbusWrite(ushort data)
        {
            if (i2c != null)
                ClassDongle.SmbusWrite(i2c, data);

            else if (i2cDongle.aardvarkHandle > 0)
            {
                try
                {
                    byte[] sendData = data <= 255 ? new byte[] { (byte)(data) } : new byte[] { (byte)(data >> 8), (byte)(data) };
                    AardvarkApi.aa_i2c_write(i2cDongle.aardvarkHandle, (ushort)address, AardvarkI2cFlags.AA_I2C_NO_FLAGS, (ushort)sendData.Length, sendData);
                }
                catch
                {
                    ClassDongle.TriggerDevChanged(DongleChangedAction.Remove, this);
                    throw new Exception("Connection Lost. Failed to write device @" + address.ToString("X2"));
                }
            }
        }

        /// <summary>
        /// Writes one data byte to a register as [reg, data], or as [high, low, data] for addresses
        /// above 255.
        /// </summary>
        public void SmbusWrite(ushort regAddress, byte data)
        {
            if (i2c != null)
                ClassDongle.SmbusWrite(i2c, regAddress, data);

            else if (i2cDongle.aardvarkHandle > 0)
            {
                try
                {
                    byte[] sendData = regAddress <= 255 ? new byte[] { (byte)(regAddress), data } : new byte[] { (byte)(regAddress >> 8), (byte)(regAddress), data };
                    AardvarkApi.aa_i2c_write(i2cDongle.aardvarkHandle, (ushort)address, AardvarkI2cFlags.AA_I2C_NO_FLAGS, (ushort)sendData.Length, sendData);
                }
                catch
                {
                    ClassDongle.TriggerDevChanged(DongleChangedAction.Remove, this);
                    throw new Exception("Connection Lost. Failed to write device @" + address.ToString("X2"));
                }
            }
        }

        /// <summary>
        /// Succeeds only if exactly length bytes were obtained. Any shortfall throws internally, is
        /// caught, reports the device as removed, and returns false with data null.
        /// </summary>
        public bool PmbusRead(ushort command, int length, out byte[] data, byte[] writeData = null)
        {
            data = null;
            bool result = false;

            if (i2cDongle.aardvarkHandle > 0)
            {
                byte[] readData = new byte[length];
                ushort readLength = 0;
                ushort writeLength = 0;
                AardvarkI2cFlags flags = AardvarkI2cFlags.AA_I2C_NO_FLAGS;

                try
                {
                    // With caller-supplied writeData, length + 1 bytes are read and the first is
                    // dropped. For example, length 4 reads 5 bytes and returns bytes 1 to 4.
                    // readLength stays 0 unless exactly length + 1 bytes arrived, which makes the
                    // final check fail.
                    if (writeData != null)  // do block read for direct read
                    {
                        ushort r = 0;
                        byte[] anotherReadData = new byte[length + 1];
                        AardvarkApi.aa_i2c_write_read(i2cDongle.aardvarkHandle, (ushort)address, flags, (ushort)writeData.Length, writeData, ref writeLength, (ushort)(length + 1), anotherReadData, ref r);
                       
                        if (r == (length + 1))
                        {
                            readLength = (ushort)length;
                            Array.Copy(anotherReadData, 1, readData, 0, length);
                        }
                    }
                    else
                    {
                        if (command <= 255)
                        {
                            // Commands 0xE9 and 0xEA get the same length + 1 read with the leading
                            // byte discarded; other one-byte commands read length bytes directly.
                            if (command == 0xE9 || command == 0xEA)  // add read-length as well
                            {
                                ushort r = 0;
                                byte[] anotherReadData = new byte[length + 1];
                                AardvarkApi.aa_i2c_write_read(i2cDongle.aardvarkHandle, (ushort)address, flags, 1, new byte[] { (byte)command }, ref writeLength, (ushort)(length + 1), anotherReadData, ref r);
                                if (r == (length + 1))
                                {
                                    readLength = (ushort)length;
                                    Array.Copy(anotherReadData, 1, readData, 0, length);
                                }
                            }
                            else
                                AardvarkApi.aa_i2c_write_read(i2cDongle.aardvarkHandle, (ushort)address, flags, 1, new byte[] { (byte)command }, ref writeLength, (ushort)length, readData, ref readLength);
                        }
                        else     // Indirect read
                        {
                            // The high byte of a wide command is the register to access, and the
                            // low byte's bit 7 and low seven bits decide paging. For example,
                            // 0x2103 has bit 7 clear and piaa 0x21 below 0xFE, so 0x03 is written
                            // to command 0 before reading register 0x21.
                            byte piaa = (byte)((command >> 8));
                            byte saa = (byte)((command));
                            byte pgidx = (byte)(command & 0x7f);

                            if ((command & 0x80) == 0 && piaa < 0xFE) // if merged direct addressing
                            {
                                // The result of this page write is not checked here; a failure
                                // inside PmbusWrite reports the removal itself, while the read
                                // still proceeds.
                                PmbusWrite(0, new byte[1] { pgidx });
                                AardvarkApi.aa_i2c_write_read(i2cDongle.aardvarkHandle, (ushort)address, flags, 1, new byte[] { piaa }, ref writeLength, (ushort)length, readData, ref readLength);
                            }
                            else
                            {
                                // Only these registers get a block read of length + 1 with the
                                // first byte dropped, using [piaa, 0x01, pgidx] as the write.
                                switch (piaa)   // direct register with non-merged indirect page
                                {
                                    case 0xD4:
                                    case 0xE1:
                                    case 0xD5:
                                    case 0xF4:
                                    case 0xF0:
                                    case 0xF1:
                                        ushort r = 0;
                                        byte[] anotherReadData = new byte[length + 1];
                                        
                                        byte[] writeBytes = (piaa >= 0xFE) ? new byte[] { piaa, (byte)(command) } : new byte[] { piaa, 0x01, pgidx, };
                                        AardvarkApi.aa_i2c_write_read(i2cDongle.aardvarkHandle, (ushort)address, flags, (ushort)writeBytes.Length, writeBytes, ref writeLength, (ushort)(length + 1), anotherReadData, ref r);
                                        if (r != (length + 1)) break;

                                        readLength = (ushort)length;
                                        Array.Copy(anotherReadData, 1, readData, 0, length);
                                        break;
                                    // Other registers perform no transfer, yet readLength is set
                                    // to length, so the call returns true with data all zeros.
                                    default:
                                        readLength = (ushort)length;
                                        break;
                                }
                            }
                        }
                    }

                    if (readLength == length)
                    {
                        data = readData;
                        result = true;
                    }
                    else
                        throw new Exception();
                }
                catch
                {
                    ClassDongle.TriggerDevChanged(DongleChangedAction.Remove, this);
                }
            }

            return result;
        }

        /// <summary>
        /// stop = false selects AA_I2C_NO_STOP, so every write in this call omits the stop
        /// condition and the bus is left for a following transfer. Returns true only when the
        /// Aardvark reports as many bytes written as were sent.
        /// </summary>
        public bool PmbusWrite(ushort command, byte[] data, bool stop = true)
        {
            if (i2cDongle.aardvarkHandle > 0)
            {
                int ret = 0;
                int retData = 0;
                AardvarkI2cFlags flags = stop ? AardvarkI2cFlags.AA_I2C_NO_FLAGS : AardvarkI2cFlags.AA_I2C_NO_STOP;

                try
                {
                    if (command <= 255)
                    {
                        // Direct commands are sent as [command, data...].
                        byte[] writeData = new byte[1 + data.Length];
                        writeData[0] = (byte)command;
                        Array.Copy(data, 0, writeData, 1, data.Length);
                        ret = AardvarkApi.aa_i2c_write(i2cDongle.aardvarkHandle, (ushort)address, flags, (ushort)writeData.Length, writeData);
                        retData = writeData.Length;
                    }
                    else
                    {
                        byte piaa = (byte)((command >> 8));
                        byte saa = (byte)((command));
                        // Uses the same paging rule as PmbusRead: bit 7 clear and piaa below 0xFE
                        // mean the page index is written to command 0 first.
                        bool combinePaging = ((command & 0x80) == 0 && piaa < 0xFE);
                        byte pgidx = (byte)(command & 0x7f);

                        if (combinePaging)
                        {
                            // This write's return value is overwritten by the next one, so only
                            // the second write is checked against retData.
                            ret = AardvarkApi.aa_i2c_write(i2cDongle.aardvarkHandle, (ushort)address, flags, 2, new byte[] { 0x00, pgidx });

                            byte[] writeData = new byte[1 + data.Length];
                            writeData[0] = piaa;
                            Array.Copy(data, 0, writeData, 1, data.Length);
                            ret = AardvarkApi.aa_i2c_write(i2cDongle.aardvarkHandle, (ushort)address, flags, (ushort)writeData.Length, writeData);
                            retData = writeData.Length;
                        }
                        else // cannot combine block, use non combined
                        {
                            byte[] writeData = null;

                            if (piaa < 0xFE)
                            {
                                // Non-merged paging sends [piaa, data.Length + 1, pgidx, data...].
                                // For example, command 0x2185 with data {0xAA, 0xBB} has bit 7 set
                                // and page 0x05, and sends 0x21, 0x03, 0x05, 0xAA, 0xBB.
                                writeData = new byte[1 + 1 + 1 + data.Length]; // address, length, page index, real data                      
                                writeData[0] = piaa;
                                writeData[1] = (byte)(data.Length + 1);
                                writeData[2] = pgidx;
                                Array.Copy(data, 0, writeData, 3, data.Length);
                            }
                            else
                            {
                                
                                // For piaa 0xFE or 0xFF, the low byte is sent unchanged after it,
                                // ahead of the data.
                                writeData = new byte[1 + 1 + data.Length]; // address, saa, real data                      
                                writeData[0] = piaa;
                                writeData[1] = saa;
                                Array.Copy(data, 0, writeData, 2, data.Length);
                            }
                            ret = AardvarkApi.aa_i2c_write(i2cDongle.aardvarkHandle, (ushort)address, flags, (ushort)writeData.Length, writeData);
                            retData = writeData.Length;
                        } 
                    }                
                    if (ret != retData)
                        throw new Exception();
                    else return true;
                }
                catch
                {
                    ClassDongle.TriggerDevChanged(DongleChangedAction.Remove, this);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the number of bytes written. On the Aardvark path this is the library result
        /// cast to ushort. Through i2c, a nonzero status returns 0, and otherwise the full length
        /// is assumed.
        /// </summary>
        public ushort Write(byte[] writeData)
        {
            if (i2cDongle.aardvarkHandle > 0)
                return (ushort)AardvarkApi.aa_i2c_write(i2cDongle.aardvarkHandle, (ushort)address, AardvarkI2cFlags.AA_I2C_NO_FLAGS, (ushort)writeData.Length, writeData);
            else
            {
                if(i2c.write(writeData) != 0)
                    return 0;
                return (ushort)writeData.Length;
            }
        }

        /// <summary>
        /// Packs the write count into the low 16 bits and the read count into the high 16 bits,
        /// e.g. 2 written and 4 read gives 0x00040002. On the i2c path a nonzero status returns 0;
        /// success reports writeData.Length and readData.Length rather than counts from the bus.
        /// </summary>
        public int WriteRead(byte[] writeData, ushort readLength, out byte[] readData)
        {
            if (i2cDongle.aardvarkHandle > 0)
            {
                ushort writeResult = 0;
                ushort readResult = 0;
                // The buffer is always readLength bytes long, even if the Aardvark returns fewer;
                // the actual count appears only in the upper half of the result.
                readData = new byte[readLength];
                AardvarkApi.aa_i2c_write_read(i2cDongle.aardvarkHandle, (ushort)address, AardvarkI2cFlags.AA_I2C_NO_FLAGS, (ushort)writeData.Length, writeData, ref writeResult, readLength, readData, ref readResult);
                return (writeResult & 0xFFFF) | (readResult << 16);
            }
            else
            {
                if (i2c.writeRead(writeData, readLength, out readData) != 0)
                    return 0;
                return ((ushort)writeData.Length) | (readData.Length << 16);
            }
        }
    }
    
}
