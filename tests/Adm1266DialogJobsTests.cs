using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The jobs behind the ADM1266 dialogs (Update Password, Update Firmware in FormTopMenuBar),
    /// through ClassAdmChip on the simulated bus of data/bus-adm1266-dialogs.txt. The dialogs
    /// themselves are modal and only hand over what the user chose.
    /// </summary>
    public class Adm1266DialogJobsTests
    {
        // What FormAdm1266Password hands over, made 16 bytes long as the menu does: the control's
        // default old password (16 x 0xFF) and a text password "abcd".
        private static readonly byte[] OldPassword = Enumerable.Repeat((byte)0xFF, 16).ToArray();
        private static readonly byte[] NewPassword = Encoding.UTF8.GetBytes("abcd").Concat(new byte[12]).ToArray();

        // PASSWORD (0xFD) frames: count 17, the 16 password bytes, the password command.
        private static byte[] Frame(byte[] password, Adm1266PwdCmdType command)
        {
            return new byte[] { 17 }.Concat(password).Concat(new[] { (byte)command }).ToArray();
        }

        [Fact]
        public void UpdatePasswordSendsTheNewPasswordAfterUnlocking()
        {
            WithDevice(0x40, device =>
            {
                ClassAdmChip.Update1266Password(device, OldPassword, NewPassword);

                Assert.Equal(Frame(NewPassword, Adm1266PwdCmdType.ChangePassword), LastWrite(device, 0xFD, 18));
            });
        }

        // The new password is only sent once the old one has unlocked the part.
        [Fact]
        public void UpdatePasswordOnAPartThatStaysLockedSendsOnlyTheOldPassword()
        {
            WithDevice(0x42, device =>
            {
                Assert.False(ClassAdmChip.Update1266Password(device, OldPassword, NewPassword));

                Assert.Equal(Frame(OldPassword, Adm1266PwdCmdType.UnlockPart), LastWrite(device, 0xFD, 18));
            });
        }

        // The device takes a 512-byte header (CRC of the firmware, its length) and the file, in
        // blocks written at their offsets.
        [Fact]
        public void UpdateFirmwareWritesTheFileToADeviceInBootMode()
        {
            byte[] firmware = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();
            string file = Path.Combine(Path.GetTempPath(), "adm1266-" + Guid.NewGuid() + ".bin");
            File.WriteAllBytes(file, firmware);
            try
            {
                WithDevice(0x41, device =>
                {
                    Assert.True(ClassAdmChip.Update1266Firmware(device, file));

                    byte[] image = new byte[512 + firmware.Length];
                    image[0] = ClassStatic.crc8(firmware, true, false, 0);
                    image[1] = (byte)firmware.Length;
                    image[2] = (byte)(firmware.Length >> 8);
                    firmware.CopyTo(image, 512);
                    Assert.Equal(image, ReadFirmwareImage(device, image.Length));
                });
            }
            finally
            {
                File.Delete(file);
            }
        }

        // The device on the bus's Aardvark, found as a scan finds it and selected, as the menu
        // jobs expect.
        private static void WithDevice(int address, Action<ClassI2cDevice> test)
        {
            var dongle = TestDevices.OpenAardvark("bus-adm1266-dialogs.txt");
            var device = new ClassI2cDevice { i2cDongle = dongle, address = address };
            ClassDongle.i2cDevices.Add(device);
            ClassDongle.SelectedDongle = dongle;
            try
            {
                Assert.Equal(DeviceType.ADM1266, device.GetAdmChipInfoFromHw(false).DeviceType);
                test(device);
            }
            finally
            {
                ClassDongle.SelectedDongle = null;
                ClassDongle.i2cDevices.Remove(device);
                dongle.Close();
            }
        }

        // The data of the last write of a command, as the bus kept it.
        private static byte[] LastWrite(ClassI2cDevice device, ushort command, int length)
        {
            byte[] data;
            Assert.True(device.PmbusRead(command, length, out data));
            return data;
        }

        // Block reads of the firmware image from its offsets (command, count 3, length, offset).
        private static byte[] ReadFirmwareImage(ClassI2cDevice device, int length)
        {
            var image = new byte[length];
            for (int offset = 0; offset < length; offset += 128)
            {
                int chunk = Math.Min(128, length - offset);
                byte[] data;
                Assert.True(device.PmbusRead(0xFC, chunk, out data, new byte[] { 0xFC, 3, (byte)chunk, (byte)offset, (byte)(offset >> 8) }));
                data.CopyTo(image, offset);
            }
            return image;
        }
    }
}
