using System;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Simple ADM1260 Class to set a well-known bit type on Start and restore it automatically on Disposal.
    /// </summary>
    class Adm1260BitSetRestore : IDisposable
    {
        private byte m_regValueBeforeSet;
        private int m_regAddress;
        private int m_bit;
        private ClassI2cDevice m_i2cDev;

        /// <summary>
        /// The bit is set here in the constructor, so it stays set from construction until Dispose.
        /// Create these in a using block so the register is put back even if the work throws.
        /// </summary>
        public Adm1260BitSetRestore(ClassI2cDevice i2cDev, int regAddress, int bit)
        {
            m_i2cDev = i2cDev;
            m_regAddress = regAddress;
            m_bit = bit;

            // Set the bit and remember the former register value

            ClassAdmChip.Set1260RegBit(m_i2cDev, m_regAddress, m_bit, out m_regValueBeforeSet);
        }

        /// <summary>
        /// Writes the whole saved register value back, so any other bit changed in this register
        /// meanwhile is also reverted.
        /// </summary>
        public void Dispose()
        {
            // Restore the former register value
            ClassAdmChip.Restore1260RegBit(m_i2cDev, m_regAddress, m_regValueBeforeSet);
        }
    }

    /// <summary>
    /// Simple ADM1260 Class to set a well-known bit on state and clear it on Disposal
    /// </summary>
    class Adm1260BitSetClr : IDisposable
    {
        private byte m_regValueBeforeSet;
        private int m_regAddress;
        private int m_bit;
        private ClassI2cDevice m_i2cDev;


        public Adm1260BitSetClr(ClassI2cDevice i2cDev, int regAddress, int bit)
        {
            m_i2cDev = i2cDev;
            m_regAddress = regAddress;
            m_bit = bit;
            // Set the bit and remember the former register value
            ClassAdmChip.Set1260RegBit(m_i2cDev, m_regAddress, m_bit, out m_regValueBeforeSet);
        }

        /// <summary>
        /// Only m_bit is cleared, not the whole register, even if that bit was already set before
        /// construction.
        /// </summary>
        public void Dispose()
        {
            // Clear the bit that we have set
            ClassAdmChip.Clear1260RegBit(m_i2cDev, m_regAddress, m_bit, m_regValueBeforeSet);
        }

    }

    /// <summary>
    /// Simple ADM1260 Class to halt Blackbox while reading it's content.
    /// </summary>

    class Adm1260BBHalt : IDisposable
    {
        private byte m_bbHaltBeforeSet;
        private ClassI2cDevice m_i2cDev;

        public Adm1260BBHalt(ClassI2cDevice i2cDev)
        {
            m_i2cDev = i2cDev;
            byte readBackValue = 0;

            // Retries until the read-back value is nonzero. A failed write is logged and attempted
            // again; after three attempts without the halt the constructor throws.
            var attempts = 0;
            while (readBackValue == 0)
            {
                if (attempts++ == 3)
                    throw new Exception(String.Format("Failed to set blackbox halt bit of device@{0:X}!", m_i2cDev.address));
                // Set blackbox halt and remember former state
                if (!ClassAdmChip.Set1260RegBit(m_i2cDev, 156, 0, out m_bbHaltBeforeSet, out readBackValue))
                {
                    Log.Error("Failed to set blackbox halt bit of device@{0:X}!", m_i2cDev.address);
                }
            } 

            
        }

        public void Dispose()
        {
            // Clears bit 0 of register 156 to resume the blackbox.
            ClassAdmChip.Clear1260RegBit(m_i2cDev, 156, 0, m_bbHaltBeforeSet);
        }

    }

}
