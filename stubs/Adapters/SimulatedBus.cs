// Stand-in: the simulated I2C/PMBus bus behind the adapter stand-ins (sdpApi1 in SdpApi.cs,
// TotalPhase in AardvarkApi.cs), written from the callers (ClassDongle, ClassI2cDongle,
// ClassAdmChip, ClassAdmChipInfo). No hardware library is used.
//
// The bus is described by a plain-text file named by the environment variable SSD_SIMULATED_BUS:
// the adapters present and, per adapter, the chips that answer and their starting bytes. Writes
// are kept and read back; an address with no chip does not answer. The file is read when the bus
// is first used and again whenever the variable names another file; written values last until
// then. File format (one statement a line, numbers in hex unless said otherwise, '#' starts a
// comment, indentation is free):
//
//   aardvark <unique id, decimal> <port, decimal>    an Aardvark adapter
//   sdp <unique id, decimal> <daughter-board id>     an SDP board; SdpManager keeps only boards
//                                                    whose daughter-board id is the one the
//                                                    program asks for
//   chip <address> smbus|pmbus                       a chip on the last adapter
//
//   smbus chips (byte registers, register pointer with auto-increment):
//   wide <first> <last>           a first byte in first..last starts a 16-bit register address
//   reg <register> <bytes...>     starting bytes of register, register + 1, ...
//
//   pmbus chips (one store per command; the PAGE command 00 selects the page of paged commands):
//   paged <commands...>           commands stored per page
//   offset <commands...>          block writes carry a 16-bit offset: count, offset low, offset
//                                 high, data; the data is stored at that offset
//   indexed <commands...>         block writes carry an index: count, index, data; the data is
//                                 stored under that index
//   cmd <command>[.<page>] <bytes...>       the bytes a plain read of the command returns
//                                           (a block command's answer starts with its count)
//   cmd <command>[.<page>]/<index> <bytes...>   the data stored under an index
//   cmd <command>[.<page>]@<offset> <bytes...>  the data stored from an offset
//
// A PMBus write of a command with data also becomes the command's plain answer; the command
// alone (send byte) stores nothing. A read that first writes parameters (command, count,
// parameters) is answered with a count byte and the stored data: a count of 3 gives (length,
// offset low, offset high) and reads from an offset (a command of neither kind serves its block
// data, its plain answer without the count byte); any other count names an index in the first
// parameter. Bytes never written read as 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace AdapterStandIns
{
    internal static class SimulatedBus
    {
        public const string FileVariable = "SSD_SIMULATED_BUS";

        private static string m_loadedFile = null;
        private static List<SimulatedAdapter> m_adapters = new List<SimulatedAdapter>();

        /// <summary>
        /// The adapters of the bus file now named by SSD_SIMULATED_BUS (none when it is unset).
        /// </summary>
        public static List<SimulatedAdapter> Adapters
        {
            get
            {
                var file = Environment.GetEnvironmentVariable(FileVariable) ?? String.Empty;
                if (file != m_loadedFile)
                {
                    m_adapters = file == String.Empty ? new List<SimulatedAdapter>() : Load(file);
                    m_loadedFile = file;
                }
                return m_adapters;
            }
        }

        private static List<SimulatedAdapter> Load(string file)
        {
            var adapters = new List<SimulatedAdapter>();
            SimulatedAdapter adapter = null;
            SimulatedChip chip = null;
            var lineNumber = 0;
            foreach (var rawLine in File.ReadAllLines(file))
            {
                lineNumber++;
                var line = rawLine.Split('#')[0].Trim();
                if (line == String.Empty)
                    continue;
                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (words[0])
                    {
                        case "aardvark":
                            adapter = new SimulatedAdapter { IsAardvark = true, UniqueId = ulong.Parse(words[1]), Port = int.Parse(words[2]) };
                            adapters.Add(adapter);
                            chip = null;
                            break;
                        case "sdp":
                            adapter = new SimulatedAdapter { IsAardvark = false, UniqueId = ulong.Parse(words[1]), DaughterBoardId = words[2] };
                            adapters.Add(adapter);
                            chip = null;
                            break;
                        case "chip":
                            chip = new SimulatedChip(Hex(words[1]), words[2] == "pmbus");
                            adapter.Chips.Add(chip.Address, chip);
                            break;
                        case "wide":
                            chip.WideFirst = Hex(words[1]);
                            chip.WideLast = Hex(words[2]);
                            break;
                        case "reg":
                            var register = Hex(words[1]);
                            foreach (var b in Bytes(words, 2))
                                chip.Registers[register++] = b;
                            break;
                        case "paged":
                            chip.Paged.UnionWith(words.Skip(1).Select(Hex));
                            break;
                        case "offset":
                            chip.Offset.UnionWith(words.Skip(1).Select(Hex));
                            break;
                        case "indexed":
                            chip.Indexed.UnionWith(words.Skip(1).Select(Hex));
                            break;
                        case "cmd":
                            // <command>[.<page>] then optionally /<index> or @<offset>
                            var key = words[1].Split('/', '@');
                            var commandAndPage = key[0].Split('.');
                            var command = Hex(commandAndPage[0]);
                            var page = commandAndPage.Length > 1 ? Hex(commandAndPage[1]) : 0;
                            var data = Bytes(words, 2);
                            if (words[1].Contains('/'))
                                chip.Store(command, page, Hex(key[1])).AddRange(data);
                            else if (words[1].Contains('@'))
                                chip.Put(chip.Store(command, page, 0), Hex(key[1]), data);
                            else
                                chip.Store(command, page, SimulatedChip.Plain).AddRange(data);
                            break;
                        default:
                            throw new FormatException("unknown statement '" + words[0] + "'");
                    }
                }
                catch (Exception ex)
                {
                    throw new FormatException(String.Format("{0}:{1}: {2}", file, lineNumber, ex.Message), ex);
                }
            }
            return adapters;
        }

        private static int Hex(string text)
        {
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(2);
            return int.Parse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
        }

        private static IEnumerable<byte> Bytes(string[] words, int start)
        {
            return words.Skip(start).Select(w => (byte)Hex(w));
        }
    }

    internal class SimulatedAdapter
    {
        public bool IsAardvark;
        public ulong UniqueId;
        public int Port;
        public string DaughterBoardId;
        /// <summary>Aardvark handle while the adapter is open, else 0.</summary>
        public int Handle;
        public Dictionary<int, SimulatedChip> Chips = new Dictionary<int, SimulatedChip>();

        /// <summary>The chip answering at a 7-bit address, or null when none does.</summary>
        public SimulatedChip Chip(int address)
        {
            SimulatedChip chip;
            return Chips.TryGetValue(address, out chip) ? chip : null;
        }
    }

    /// <summary>
    /// One chip: transfers addressed to it are a write (a stop follows) or a write followed by a
    /// read (repeated start), both as sent on the bus.
    /// </summary>
    internal class SimulatedChip
    {
        public const int Plain = -1;

        public readonly int Address;
        public readonly bool IsPmbus;

        // smbus
        public int WideFirst = -1, WideLast = -1;
        private int m_pointer;
        public readonly Dictionary<int, byte> Registers = new Dictionary<int, byte>();

        // pmbus
        public readonly HashSet<int> Paged = new HashSet<int>();
        public readonly HashSet<int> Offset = new HashSet<int>();
        public readonly HashSet<int> Indexed = new HashSet<int>();
        private int m_command;
        // (command, page, index) -> bytes; index Plain holds what a plain read returns.
        private readonly Dictionary<Tuple<int, int, int>, List<byte>> m_store = new Dictionary<Tuple<int, int, int>, List<byte>>();

        public SimulatedChip(int address, bool isPmbus)
        {
            Address = address;
            IsPmbus = isPmbus;
        }

        public void Write(byte[] data)
        {
            if (data.Length == 0)
                return;
            if (!IsPmbus)
            {
                var start = SetPointer(data);
                for (var i = start; i < data.Length; i++)
                    Registers[m_pointer++] = data[i];
                return;
            }

            m_command = data[0];
            // A lone command byte (send byte) stores nothing.
            if (data.Length == 1)
                return;
            var page = PageOf(m_command);
            var plain = Store(m_command, page, Plain);
            plain.Clear();
            plain.AddRange(data.Skip(1));
            if (Offset.Contains(m_command) && data.Length >= 4)
                Put(Store(m_command, page, 0), data[2] | (data[3] << 8), data.Skip(4));
            else if (Indexed.Contains(m_command) && data.Length >= 3)
            {
                var stored = Store(m_command, page, data[2]);
                stored.Clear();
                stored.AddRange(data.Skip(3));
            }
        }

        public byte[] Read(int length)
        {
            var answer = new byte[length];
            if (!IsPmbus)
            {
                for (var i = 0; i < length; i++)
                {
                    byte value;
                    Registers.TryGetValue(m_pointer++, out value);
                    answer[i] = value;
                }
            }
            else
                Copy(Store(m_command, PageOf(m_command), Plain), 0, answer, 0);
            return answer;
        }

        public byte[] WriteRead(byte[] data, int length)
        {
            if (!IsPmbus)
            {
                SetPointer(data);
                return Read(length);
            }
            if (data.Length == 1)
            {
                m_command = data[0];
                return Read(length);
            }

            // Block write - block read: command, count, parameters; the answer is a count byte
            // followed by the data.
            var command = data[0];
            var page = PageOf(command);
            var answer = new byte[length];
            if (length == 0)
                return answer;
            answer[0] = (byte)(length - 1);
            if (data.Length >= 5 && data[1] == 3)
            {
                var offset = data[3] | (data[4] << 8);
                if (Offset.Contains(command) || Indexed.Contains(command))
                    Copy(Store(command, page, 0), offset, answer, 1);
                else
                    Copy(Store(command, page, Plain), offset + 1, answer, 1);
            }
            else if (data.Length >= 3)
                Copy(Store(command, page, data[2]), 0, answer, 1);
            return answer;
        }

        // Sets the register pointer from the address bytes at the start of data and returns how
        // many bytes the address took.
        private int SetPointer(byte[] data)
        {
            if (data[0] >= WideFirst && data[0] <= WideLast && data.Length >= 2)
            {
                m_pointer = (data[0] << 8) | data[1];
                return 2;
            }
            m_pointer = data[0];
            return 1;
        }

        private int PageOf(int command)
        {
            if (!Paged.Contains(command))
                return 0;
            var page = Store(0x00, 0, Plain);
            return page.Count > 0 ? page[0] : 0;
        }

        public List<byte> Store(int command, int page, int index)
        {
            var key = Tuple.Create(command, page, index);
            List<byte> bytes;
            if (!m_store.TryGetValue(key, out bytes))
                m_store[key] = bytes = new List<byte>();
            return bytes;
        }

        public void Put(List<byte> store, int offset, IEnumerable<byte> data)
        {
            foreach (var b in data)
            {
                while (store.Count <= offset)
                    store.Add(0);
                store[offset++] = b;
            }
        }

        private static void Copy(List<byte> from, int offset, byte[] to, int start)
        {
            for (var i = start; i < to.Length && offset < from.Count; i++, offset++)
                to[i] = from[offset];
        }
    }
}
