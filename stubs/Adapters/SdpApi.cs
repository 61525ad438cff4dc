// Stand-in for the SDP USB controller board API (namespace sdpApi1), written from its callers
// (ClassDongle, ClassI2cDongle): only the members they use, over the simulated bus of
// SimulatedBus.cs. SdpManager's non-public static members are the ones ClassDongle reaches by
// reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using AdapterStandIns;

namespace sdpApi1.Descriptor
{
    /// <summary>Daughter-board descriptor: the id a board must carry to be listed.</summary>
    public class SdpDaughterDesc
    {
        internal readonly string id;

        public SdpDaughterDesc(string id)
        {
            this.id = id;
        }
    }
}

namespace sdpApi1
{
    public static class Generic
    {
        /// <summary>A controller board found on USB.</summary>
        public abstract class CsaController
        {
        }
    }

    public enum SdpConnector
    {
        ID1,
    }

    public static class SdpManager
    {
        private static Descriptor.SdpDaughterDesc db1_ = new Descriptor.SdpDaughterDesc("");
        private static Descriptor.SdpDaughterDesc db2_ = new Descriptor.SdpDaughterDesc("");
        private static List<Generic.CsaController> devList = new List<Generic.CsaController>();
        private static List<Generic.CsaController> filteredDevList = new List<Generic.CsaController>();

        // Enumerates the boards present.
        private static void refreshDevices()
        {
            devList = SimulatedBus.Adapters.Where(a => !a.IsAardvark).Select(a => (Generic.CsaController)new SdpBase(a)).ToList();
        }

        // Keeps the boards whose daughter board is one of the descriptors db1_, db2_ (an empty id
        // matches none).
        private static void filterDeviceList()
        {
            filteredDevList = devList.Where(d =>
            {
                var id = ((SdpBase)d).board.DaughterBoardId;
                return (db1_.id != "" && id == db1_.id) || (db2_.id != "" && id == db2_.id);
            }).ToList();
        }
    }

    public class SdpBase : Generic.CsaController
    {
        internal readonly SimulatedAdapter board;

        internal SdpBase(SimulatedAdapter board)
        {
            this.board = board;
        }

        public SdpConnector ID1Connector
        {
            get { return SdpConnector.ID1; }
        }

        public int readUniqueId(out ulong id)
        {
            id = board.UniqueId;
            return 0;
        }

        /// <summary>
        /// Opens an I2C session with one slave on a connector; bus, bitrate (kHz) and timeout are
        /// accepted as given. Nothing is sent.
        /// </summary>
        public int newI2c(SdpConnector connector, int bus, byte slaveAddress, int bitrateKhz, int timeout, out I2c i2c)
        {
            i2c = new I2c(board, slaveAddress);
            return 0;
        }
    }

    /// <summary>
    /// I2C session with one slave. Every transfer throws when no chip answers at the address.
    /// </summary>
    public class I2c
    {
        private readonly SimulatedAdapter m_board;

        internal I2c(SimulatedAdapter board, byte slaveAddress)
        {
            m_board = board;
            this.slaveAddress = slaveAddress;
        }

        public byte slaveAddress { get; private set; }

        public bool repeatStart { get; set; }

        public void readRegAddress8(byte regAddress, int length, out byte[] data)
        {
            data = Chip().WriteRead(new byte[] { regAddress }, length);
        }

        public void readRegAddress16(ushort regAddress, int length, out byte[] data)
        {
            data = Chip().WriteRead(new byte[] { (byte)(regAddress >> 8), (byte)regAddress }, length);
        }

        public void read(int length, out byte[] data)
        {
            data = Chip().Read(length);
        }

        public int write(byte[] data)
        {
            Chip().Write(data);
            return 0;
        }

        public int writeRead(byte[] writeData, ushort readLength, out byte[] readData)
        {
            readData = Chip().WriteRead(writeData, readLength);
            return 0;
        }

        private SimulatedChip Chip()
        {
            var chip = m_board.Chip(slaveAddress);
            if (chip == null)
                throw new InvalidOperationException("No acknowledge from I2C address 0x" + slaveAddress.ToString("X2"));
            return chip;
        }
    }
}
