/*
 * Identifies a sequencer chip on an I2C device by probing it once in the constructor, and keeps
 * what it read in public fields. It first tries a PMBus device-ID read. If the ID bytes match and
 * the revision read succeeds, it records the ADM1266 firmware, bootloader and hardware revisions
 * and checks the firmware against the list held for the running application version. Otherwise it
 * falls back to an SMBus read that can identify an ADM1260 by revision. IsInBootMode, IsSameAs and
 * ToString then work only from the stored fields, with no further bus traffic.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// DeviceType stays Unknown unless one of the probes fully matches. IsSupported is set true
    /// only for an ADM1266 whose major.minor firmware is listed, or for an ADM1260 Rev.C.
    /// </summary>
    public class ClassAdmChipInfo
    {
        public DeviceType DeviceType;
        public bool IsSupported;
        public byte SlaveAddress;
        public byte Adm126xManID;
        public byte Adm1260RevID;
        public byte Adm1260Model;
        public String Adm1260HwRev;
        /// <summary>
        /// Length byte returned at the start of the revision read; ToString treats the value 8 as
        /// the signal to show the hardware revision text and the longer formats.
        /// </summary>
        public byte Adm1266RevsLen;
        public byte[] Adm1266FWRev = new byte[3]; // byte[0]-major, byte[1]-minor, byte[2]-patch
        public byte[] Adm1266BLRev = new byte[3]; // byte[0]-major, byte[1]-minor, byte[2]-patch
        public byte[] Adm1266HVRev = new byte[2]; // byte[0]-Character 'A' to 'Z', byte[1]-Hardware ID follow 'A' to 'Z'

        /// <summary>
        /// A null device leaves every field at its default, with DeviceType Unknown and
        /// SlaveAddress 0. Any exception during probing sets DeviceType back to Unknown, but fields
        /// already filled in keep their values.
        /// </summary>
        public ClassAdmChipInfo(ClassI2cDevice i2cDevice)
        {
            Adm126xManID = 0;
            Adm1260RevID = 0;
            Adm1266FWRev[0] = 0;
            Adm1266FWRev[1] = 0;
            Adm1266FWRev[2] = 0;
            this.DeviceType = DeviceType.Unknown;

            if (i2cDevice == null)
                return;

            // The byte cast keeps only the low 8 bits of the address.
            this.SlaveAddress = (byte)i2cDevice.address;
            byte[] buffer;

            try
            {
                // Read ADM1266 device ID
                if (i2cDevice.PmbusRead(0xAD, 4, out buffer))
                {
                    // The manufacturer byte must be one of two accepted values and the next two
                    // bytes must match the fixed device code; the SUPPORT_ADM1266 switch can turn
                    // ADM1266 detection off entirely.
                    if (buffer[1] == 0x41 || buffer[1] == 0x42)
                    {
                        if (buffer[2] == 0x12 && buffer[3] == 0x66 && ClassStatic.SUPPORT_ADM1266)
                        {
                            // ManID is stored before the revision read, so if that read fails the
                            // code falls through to the ADM1260 probe with this value in place
                            // until the SMBus read overwrites it.
                            this.Adm126xManID = buffer[1];

                            // Read ADM1266 Firmware Revision
                            if (i2cDevice.PmbusRead(0xAE, 9, out buffer))
                            {
                                // Byte 0 is the length reported by the device; bytes 1 to 8 fill
                                // the firmware, bootloader and hardware revisions in that order.
                                Adm1266RevsLen = buffer[0];
                                Adm1266FWRev[0] = buffer[1];
                                Adm1266FWRev[1] = buffer[2];
                                Adm1266FWRev[2] = buffer[3];
                                Adm1266BLRev[0] = buffer[4];
                                Adm1266BLRev[1] = buffer[5];
                                Adm1266BLRev[2] = buffer[6];
                                Adm1266HVRev[0] = buffer[7];
                                Adm1266HVRev[1] = buffer[8];

                                this.DeviceType = DeviceType.ADM1266;

                                // A zero firmware major byte is the same test IsInBootMode applies
                                // later.
                                if (Adm1266FWRev[0] == 0)
                                {
                                    // ADM1266 is in bootloader mode
                                    IsSupported = false;
                                }
                                else
                                {
                                    // Check if firmware version is supported
                                    IsSupported = false;
                                    // Only major.minor is compared, by prefix: firmware 2.5.0
                                    // gives "2.5", which matches a listed entry "2.5.1", so the
                                    // patch number is ignored. If the application version has no
                                    // list, the chip stays unsupported.
                                    String fw_major_minor_version = string.Format("{0}.{1}", Adm1266FWRev[0], Adm1266FWRev[1]);
                                    List<String> supported_fw;
                                    if (ClassStatic.SupportedAdm1266Firmware.TryGetValue(Application.ProductVersion, out supported_fw))
                                    {
                                        foreach (String fw in supported_fw)
                                        {
                                            if (fw.StartsWith(fw_major_minor_version))
                                            {
                                                IsSupported = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Returning here skips the ADM1260 probe once an ADM1266 has been
                                // identified; if the revision read failed, this line is not
                                // reached and the SMBus probe runs.
                                return;
                            }
                        }
                    }
                }

                // Read ADM1260 Manufacturer ID
                i2cDevice.SmbusRead(0xF4, 3, out buffer);
                // SmbusRead's return value is not checked; a null buffer means nothing is recorded
                // and the type stays Unknown.
                if (buffer != null)
                {
                    Adm126xManID = buffer[0];
                    Adm1260RevID = buffer[1];
                    // Only bit 0 of the third byte is kept as the model, and the test below
                    // requires it to be 0.
                    Adm1260Model = (byte)(buffer[2] & 0x01);

                    // The high nibble of the revision ID selects the ADM1260 family and the low
                    // nibble the silicon revision: 0, 1 and 2 map to Rev.A, Rev.B and Rev.C. Any
                    // other low nibble leaves DeviceType Unknown, even though ManID and RevID were
                    // already stored.
                    if (Adm126xManID == 0x41 && (Adm1260RevID & 0xF0) == 0x20 && Adm1260Model == 0x00 && ClassStatic.SUPPORT_ADM1260)
                    {
                        if ((Adm1260RevID & 0x0F) == 0)
                        {
                            IsSupported = false;
                            Adm1260HwRev = "Rev.A";
                            this.DeviceType = DeviceType.ADM1260;
                        }
                        else if ((Adm1260RevID & 0x0F) == 1)
                        {
                            IsSupported = false;
                            Adm1260HwRev = "Rev.B";
                            this.DeviceType = DeviceType.ADM1260;
                        }
                        else if ((Adm1260RevID & 0x0F) == 2)
                        {
                            IsSupported = true;
                            Adm1260HwRev = "Rev.C";
                            this.DeviceType = DeviceType.ADM1260;
                            // Only a Rev.C chip gets this register write during identification, so
                            // constructing the object has a side effect on that chip.
                            ClassAdmChip.Set1260RegBit(i2cDevice, 0x90, 0);
                        }
                    }
                }
            }
            catch
            {
                this.DeviceType = DeviceType.Unknown;
            }
        }

        /// <summary>
        /// True only for an ADM1266-compatible type whose firmware major byte is zero, matching the
        /// bootloader test in the constructor.
        /// </summary>
        public bool IsInBootMode()
        {
            return ClassAdmChip.isAdm1266Compatible(DeviceType) && Adm1266FWRev[0] == 0;
        }

        /// <summary>
        /// Identity is address, manufacturer ID and ADM1260 revision ID. Firmware revisions are not
        /// compared, so two ADM1266 chips at the same address with different firmware count as the
        /// same. A null argument throws.
        /// </summary>
        public bool IsSameAs(ClassAdmChipInfo info)
        {
            return this.SlaveAddress.Equals(info.SlaveAddress) && this.Adm126xManID.Equals(info.Adm126xManID) && this.Adm1260RevID.Equals(info.Adm1260RevID);
        }

        /// <summary>
        /// Returns an empty string for unknown types, and for an ADM1260-compatible type whose
        /// HwRev is none of Rev.A, Rev.B or Rev.C.
        /// </summary>
        public override String ToString()
        {
            if (ClassAdmChip.isAdm1260Compatible(this.DeviceType))
            {
                // Adm1260HwRev is set only by the ADM1260 probe; Rev.A and Rev.B show the revision
                // in the text, while Rev.C omits it.
                if (Adm1260HwRev.Equals("Rev.A") || Adm1260HwRev.Equals("Rev.B"))
                {
                    return string.Format(
                        "Address {0}, Device {1} {2}",
                        "0x" + this.SlaveAddress.ToString("X2"),
                        this.DeviceType.ToString(),
                        this.Adm1260HwRev
                        );
                }
                else if (Adm1260HwRev.Equals("Rev.C"))
                {
                    return string.Format(
                        "Address {0}, Device {1}",
                        "0x" + this.SlaveAddress.ToString("X2"),
                        this.DeviceType.ToString()
                        );
                }
            }
            else if (ClassAdmChip.isAdm1266Compatible(this.DeviceType))
            {
                // Hardware Version
                String adm1266_hw;
                // The hardware text is byte[1] followed by byte[0], each as a character, with "0"
                // for a zero byte; for example byte[0]='B' and byte[1]=0 give "0B".
                if(Adm1266HVRev[1] != 0)
                    adm1266_hw = Convert.ToChar(Adm1266HVRev[1]).ToString();
                else
                    adm1266_hw = "0";
                String revAB = Adm1266HVRev[0] != 0 ? Convert.ToChar(Adm1266HVRev[0]).ToString() : "0";
                adm1266_hw += revAB;

                // In boot mode the firmware bytes hold the version that is shown as Bootloader.
                if (IsInBootMode())
                {
                    // ADM1266 in Boot mode
                    if (Adm1266RevsLen == 8)
                    {
                        return string.Format(
                            "Address {0}, Device {1} {2}, Bootloader v{3}.{4}.{5}",
                            "0x" + this.SlaveAddress.ToString("X2"), this.DeviceType.ToString(), adm1266_hw,
                            Adm1266FWRev[0], Adm1266FWRev[1], Adm1266FWRev[2]
                            );
                    }
                    else
                    {
                        return string.Format(
                            "Address {0}, Device {1}, Bootloader v{2}.{3}.{4}",
                            "0x" + this.SlaveAddress.ToString("X2"), this.DeviceType.ToString(),
                            Adm1266FWRev[0], Adm1266FWRev[1], Adm1266FWRev[2]
                            );
                    }
                }
                else
                {
                    // ADM1266 in User Mode
                    if (Adm1266RevsLen == 8)
                    {
                        // When the bootloader major byte is zero, the bootloader triple is
                        // appended; otherwise only the firmware is shown. The manufacturer ID is
                        // added to the firmware version as a fourth part, rendered as a character.
                        if (Adm1266BLRev[0] == 0)
                        {
                            return string.Format(
                                "Address {0}, Device {1} {2}, Firmware v{3}.{4}.{5}.{6}, Bootloader v{7}.{8}.{9}",
                                "0x" + this.SlaveAddress.ToString("X2"), this.DeviceType.ToString(), adm1266_hw,
                                Adm1266FWRev[0], Adm1266FWRev[1], Adm1266FWRev[2], Convert.ToChar(Adm126xManID),
                                Adm1266BLRev[0], Adm1266BLRev[1], Adm1266BLRev[2]
                                );
                        }
                        else
                        {
                            return string.Format(
                                "Address {0}, Device {1} {2}, Firmware v{3}.{4}.{5}.{6}",
                                "0x" + this.SlaveAddress.ToString("X2"), this.DeviceType.ToString(), adm1266_hw,
                                Adm1266FWRev[0], Adm1266FWRev[1], Adm1266FWRev[2], Convert.ToChar(Adm126xManID)
                                );
                        }
                    }
                    else
                    {
                        // Without a length of 8, no hardware text is shown, only the three
                        // firmware bytes.
                        return string.Format(
                            "Address {0}, Device {1}, Firmware v{2}.{3}.{4}",
                            "0x" + this.SlaveAddress.ToString("X2"), this.DeviceType.ToString(),
                            Adm1266FWRev[0], Adm1266FWRev[1], Adm1266FWRev[2]
                            );
                    }
                }
            }
            return string.Empty;
        }
    }
}
