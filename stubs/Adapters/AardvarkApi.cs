// Stand-in for the Total Phase Aardvark I2C/SPI adapter binding (namespace TotalPhase), written
// from its callers (ClassDongle, ClassI2cDongle): only the functions they call, with the same
// signatures, over the simulated bus of SimulatedBus.cs instead of the adapter's library.
using System.Linq;
using AdapterStandIns;

namespace TotalPhase
{
    public enum AardvarkConfig
    {
        AA_CONFIG_SPI_I2C = 3,
    }

    public enum AardvarkI2cFlags
    {
        AA_I2C_NO_FLAGS = 0,
        AA_I2C_NO_STOP = 4,
    }

    public static class AardvarkApi
    {
        // A port in use (opened) is reported ORed with this.
        private const ushort PortInUse = 0x8000;
        // Returned by aa_open when the port can't be opened.
        private const int UnableToOpen = -7;
        // Status of a write-read whose address was not acknowledged.
        private const int AddressNack = 2;

        /// <summary>
        /// Lists up to num_devices adapters (ports, and unique ids up to num_ids) and returns how
        /// many there are.
        /// </summary>
        public static int aa_find_devices_ext(int num_devices, ushort[] devices, int num_ids, uint[] unique_ids)
        {
            var aardvarks = SimulatedBus.Adapters.Where(a => a.IsAardvark).ToArray();
            for (var i = 0; i < aardvarks.Length; i++)
            {
                if (i < num_devices)
                    devices[i] = (ushort)(aardvarks[i].Port | (aardvarks[i].Handle > 0 ? PortInUse : 0));
                if (i < num_ids)
                    unique_ids[i] = (uint)aardvarks[i].UniqueId;
            }
            return aardvarks.Length;
        }

        /// <summary>Returns a handle (> 0), or an error code when the port is absent or in use.</summary>
        public static int aa_open(int port_number)
        {
            var adapter = SimulatedBus.Adapters.FirstOrDefault(a => a.IsAardvark && a.Port == port_number);
            if (adapter == null || adapter.Handle > 0)
                return UnableToOpen;
            adapter.Handle = port_number + 1;
            return adapter.Handle;
        }

        public static int aa_close(int aardvark)
        {
            var adapter = Open(aardvark);
            if (adapter == null)
                return 0;
            adapter.Handle = 0;
            return 1;
        }

        public static int aa_configure(int aardvark, AardvarkConfig config)
        {
            return (int)config;
        }

        public static int aa_i2c_bitrate(int aardvark, int bitrate_khz)
        {
            return bitrate_khz;
        }

        public static int aa_i2c_bus_timeout(int aardvark, ushort timeout_ms)
        {
            return timeout_ms;
        }

        public static int aa_i2c_pullup(int aardvark, byte pullup_mask)
        {
            return pullup_mask;
        }

        public static int aa_target_power(int aardvark, byte power_mask)
        {
            return power_mask;
        }

        /// <summary>Returns the number of bytes written: 0 when no chip answers.</summary>
        public static int aa_i2c_write(int aardvark, ushort slave_addr, AardvarkI2cFlags flags, ushort num_bytes, byte[] data_out)
        {
            var chip = Chip(aardvark, slave_addr);
            if (chip == null)
                return 0;
            chip.Write(data_out.Take(num_bytes).ToArray());
            return num_bytes;
        }

        /// <summary>
        /// Writes out_num_bytes, then reads in_num_bytes after a repeated start; num_written and
        /// num_read are 0 when no chip answers.
        /// </summary>
        public static int aa_i2c_write_read(int aardvark, ushort slave_addr, AardvarkI2cFlags flags, ushort out_num_bytes, byte[] out_data, ref ushort num_written, ushort in_num_bytes, byte[] in_data, ref ushort num_read)
        {
            num_written = num_read = 0;
            var chip = Chip(aardvark, slave_addr);
            if (chip == null)
                return AddressNack;
            var answer = chip.WriteRead(out_data.Take(out_num_bytes).ToArray(), in_num_bytes);
            answer.CopyTo(in_data, 0);
            num_written = out_num_bytes;
            num_read = in_num_bytes;
            return 0;
        }

        private static SimulatedAdapter Open(int aardvark)
        {
            return aardvark > 0 ? SimulatedBus.Adapters.FirstOrDefault(a => a.IsAardvark && a.Handle == aardvark) : null;
        }

        private static SimulatedChip Chip(int aardvark, ushort slave_addr)
        {
            var adapter = Open(aardvark);
            return adapter == null ? null : adapter.Chip(slave_addr);
        }
    }
}
