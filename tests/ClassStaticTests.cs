using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The shared rules of ClassStatic that other jobs rest on. The expected CRC values were
    /// computed apart from the program: CRC-8 with polynomial 0x07 and initial value 0 (check
    /// value 0xF4 for "123456789") and CRC-16 with polynomial 0x1021 and initial value 0 (Python's
    /// binascii.crc_hqx, check value 0x31C3).
    /// </summary>
    public class ClassStaticTests
    {
        // The system config stores each name as Get7BitsEncodedBytes(length) and its UTF-8 bytes,
        // and its reader takes the names back with BinaryReader.ReadString.
        [Fact]
        public void SevenBitLengthAndNameAreReadBackByBinaryReader()
        {
            string name = string.Concat(Enumerable.Repeat("Rail Ω ", 30));
            byte[] nameData = Encoding.UTF8.GetBytes(name);
            byte[] stored = ClassStatic.Get7BitsEncodedBytes(nameData.Length).Concat(nameData).ToArray();

            using (var reader = new BinaryReader(new MemoryStream(stored)))
            {
                Assert.Equal(name, reader.ReadString());
            }
            Assert.Equal(new byte[] { 0x80, 0x14 }, ClassStatic.Get7BitsEncodedBytes(2560));
            foreach (int value in new[] { 0, 127, 128, 2560, int.MaxValue })
            {
                Assert.Equal(value, ClassStatic.Get7BitsEncodedInt(ClassStatic.Get7BitsEncodedBytes(value)));
            }
        }

        // A length whose continuation byte is the last byte of the data ends the stream early;
        // the reader must see that as corrupt data.
        [Fact]
        public void TruncatedSystemConfigIsRejected()
        {
            Assert.Throws<InvalidDataException>(() =>
                ClassCompiler.Deserialize1266SystemConfig(new byte[] { 0x85 }, new DataSetPrj.DeviceRow[0], false));
        }

        // The compiler writes a block's CRC over its first length bytes of a table row; the
        // device read takes the stored block and checks every byte but the last against the last.
        [Fact]
        public void Crc8CoversTheRangesTheCallersPass()
        {
            Assert.Equal(0xF4, ClassStatic.crc8(Encoding.ASCII.GetBytes("123456789"), true, false, 0));

            byte[] text = Encoding.UTF8.GetBytes("Rail board");
            var userData = new byte[2, 512];
            userData[1, 0] = (byte)(text.Length + 3);
            for (int i = 0; i < text.Length; i++)
            {
                userData[1, i + 2] = text[i];
            }
            userData[1, 100] = 0x55;
            userData[1, text.Length + 2] = ClassStatic.crc8(userData, 1, true, true, text.Length + 2);
            Assert.Equal(0x29, userData[1, text.Length + 2]);

            byte[] stored = TestDevices.Bytes(userData, 1, 0, text.Length + 3);
            Assert.Equal(stored.Last(), ClassStatic.crc8(stored));
        }

        // ADM1260: the register CRC covers bytes 0..159 of a 256-byte row and the sequence CRC the
        // whole 512-byte row; the device check recomputes both from what it reads back.
        [Fact]
        public void Crc16CoversTheRangesTheCallersPass()
        {
            Assert.Equal(0x31C3, ClassStatic.crc16(Encoding.ASCII.GetBytes("123456789")));

            var reg = new byte[1, 256];
            var seq = new byte[1, 512];
            for (int i = 0; i < 256; i++)
            {
                reg[0, i] = i < 160 ? (byte)i : (byte)0xFF;
            }
            for (int i = 0; i < 512; i++)
            {
                seq[0, i] = (byte)(i * 7);
            }

            Assert.Equal(0xB6A1, ClassStatic.crc16(0, reg, 0, 160));
            Assert.Equal(0xB20C, ClassStatic.crc16(0, seq));
            Assert.Equal(ClassStatic.crc16(0, reg, 0, 160), ClassStatic.crc16(Enumerable.Range(0, 160).Select(i => (byte)i).ToArray()));
        }

        // AppMessage routes InstantYesNoCancel (0x21) and InstantYesNo (0x11) apart: a flag
        // counts only when all its bits are set. SFD status bits are plain ints.
        [Fact]
        public void HasFlagNeedsEveryBitOfACombinedFlag()
        {
            Assert.True(ClassStatic.HasFlag(AppMessageType.InstantYesNoCancel, AppMessageType.Instant));
            Assert.False(ClassStatic.HasFlag(AppMessageType.InstantYesNoCancel, AppMessageType.InstantYesNo));
            Assert.True(ClassStatic.HasFlag(AppMessageType.InstantYesNoCancel, AppMessageType.InstantYesNoCancel));
            Assert.True(ClassStatic.HasFlag(0x5, 0x4));
            Assert.False(ClassStatic.HasFlag(0x1, 0x5));
        }

        // Values are cut, not rounded, to the formatter's precision; a value whose binary form
        // lies just under it (0.29) keeps its last digit.
        [Theory]
        [InlineData(1.9999, 3, "1.999 V")]
        [InlineData(0.29, 2, "0.29 V")]
        public void DecimalFormatterTruncates(double value, int precision, string expected)
        {
            Assert.Equal(expected, new DecimalFormatter(precision, "V").GetFormattedString(value));
        }
    }
}
