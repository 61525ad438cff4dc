/*
 * Marks a field with the position and width of a bit range. The start is stored as one absolute
 * bit offset, from which the byte index and the bit within that byte are derived.
 */
using System;

namespace Super_Sequencer_Designer
{
    #region Attribute
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class BitFieldAttribute : Attribute
    {
        int startBitOffset;
        int bitsLength;

        public BitFieldAttribute(int offset, int length)
        {
            this.startBitOffset = offset;
            this.bitsLength = length;
        }

        /// <summary>
        /// Example: byte 2, bit 3 gives offset 19. StartByteIndex is then 19 &gt;&gt; 3 = 2, and
        /// StartBitIndexInStartByte is 19 &amp; 7 = 3.
        /// </summary>
        public BitFieldAttribute(int startByteIndex, int bitIndex, int length)
        {
            this.startBitOffset = startByteIndex * 8 + bitIndex;
            this.bitsLength = length;
        }

        public int StartBitOffset { get { return this.startBitOffset; } }
        public int BitsLength { get { return this.bitsLength; } }
        public int StartByteIndex { get { return this.startBitOffset >> 3; } }
        public int StartBitIndexInStartByte { get { return this.startBitOffset & 0x7; } }
    }
    #endregion
}
