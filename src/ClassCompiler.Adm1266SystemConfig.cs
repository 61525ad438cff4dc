/*
 * Converts the project's ADM1266 system configuration to and from a compact binary blob.
 * Serialization gathers the project GUID, renamed pads, the supply-rail tree, the selected
 * sequence's step names and the signals into sections keyed 1 to 6. Each section is a key node
 * under an empty root with one payload child, and the tree is written breadth-first as value
 * length, value bytes and child count per node. Deserialization rebuilds the tree in the same
 * order, finds sections by key, and writes the GUID, pad names and new rail and signal rows back
 * into the shared project dataset. Pads are addressed by a storage index: the device's position in
 * an I2C-address-ordered device array, shifted left by 8, plus the pad index. Both sides must
 * therefore use the same device order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Super_Sequencer_Designer
{
    public partial class ClassCompiler
    {
        /// <summary>
        /// Builds the blob from ClassStatic.DbWrapper.DsPrj. The First calls on Project and on the
        /// user-selected Adm1266Sequence throw when no such row exists.
        /// </summary>
        public static byte[] Serialize1266SystemConfig()
        {
            DataSetPrj ds = ClassStatic.DbWrapper.DsPrj;

            // The root carries an empty value, and each section hangs under it as a key node whose
            // single child is the payload. The deserializer looks sections up in exactly this
            // shape.
            var rootNode = new TreeNode<byte[]>(new byte[0]);
            const int CURRENT_HEXDATAVERSION = 2560;

            rootNode.AddChild(ClassStatic.Get7BitsEncodedBytes(1))
                .AddChild(ClassStatic.Get7BitsEncodedBytes(CURRENT_HEXDATAVERSION));

            // Guid(string) throws FormatException if the stored project GUID is not a valid GUID
            // string.
            Guid signalDesignerGuid = new Guid(ds.Project.First().Guid);

            rootNode.AddChild(ClassStatic.Get7BitsEncodedBytes(2))
                .AddChild(signalDesignerGuid.ToByteArray());

            // A device's position in this array becomes the high part of every storage index.
            // Deserialize1266SystemConfig resolves that position against its own orderedDevices
            // array, so both must list the devices in the same order.
            DataSetPrj.DeviceRow[] orderedDevices =
                ds.Device.OrderBy(d => d.I2C_ADDRESS).ToArray();

            List<byte> padData = new List<byte>();
            int nonEmptyPadCount = 0;

            for (int i = 0; i < orderedDevices.Length; ++i)
            {
                foreach (var p in orderedDevices[i].GetPadRows())
                {
                    // Pads without a device pad row cannot be addressed. A pad still named
                    // SWName@XX (address as two uppercase hex digits, e.g. "X@4A") is also
                    // skipped, so only renamed pads are stored.
                    if (p.DevicePadRow == null) continue;
                    if (p.USERNAME == p.SWName + "@" + p.DeviceRow.I2C_ADDRESS.ToString("X2")) continue;

                    // Example: pad index 5 on the second ordered device (i = 1) gives 5 + 256 =
                    // 261. The decoder splits this back with >> 8 and & 255, so pad indices must
                    // fit in 8 bits.
                    int writeStorageIndex = p.DevicePadRow.PadIndex + (i << 8);
                    byte[] padUserNameData = Encoding.UTF8.GetBytes(p.USERNAME);

                    padData.AddRange(ClassStatic.Get7BitsEncodedBytes(writeStorageIndex));
                    // Each entry is the index, then the name as a length prefix followed by UTF-8
                    // bytes. The decoder consumes this layout with BinaryReader.ReadString.
                    padData.AddRange(ClassStatic.Get7BitsEncodedBytes(padUserNameData.Length));
                    padData.AddRange(padUserNameData);
                    ++nonEmptyPadCount;
                }
            }

            // The count is known only after the loop, so it is prepended rather than written
            // first.
            padData.InsertRange(0, ClassStatic.Get7BitsEncodedBytes(nonEmptyPadCount));

            rootNode.AddChild(ClassStatic.Get7BitsEncodedBytes(3))
                .AddChild(padData.ToArray());



            // Rails

            var rootRails = ds.SupplyRail
                .Where(r => r.IsSignal == false && r.NAME != string.Empty && r.PARENT_ID == 0)
                .ToArray();

            // Only the root count is written. The decoder learns the total by adding each rail's
            // sub-rail count as it reads.
            var railData = new List<byte>();

            railData.AddRange(ClassStatic.Get7BitsEncodedBytes(rootRails.Length));

            // Breadth-first walk: roots first, then each rail's children in GetSupplyRailRows
            // order. The decoder assigns parents from a queue in exactly this order, so any other
            // traversal would attach sub-rails to the wrong parents.
            var railQueue = new Queue<DataSetPrj.SupplyRailRow>();

            ClassStatic.EnqueueRange(railQueue, rootRails);

            while (railQueue.Count > 0)
            {
                var r = railQueue.Dequeue();

                var subRails = r.GetSupplyRailRows();

                ClassStatic.EnqueueRange(railQueue, subRails);

                bool isControlPadEmpty = r.EnablePadIsEmpty;
                bool isMonitorPadEmpty = r.MonitorPadIsEmpty;
                bool isDacPadEmpty = r.DacPadIsEmpty;

                var nameData = Encoding.UTF8.GetBytes(r.NAME);

                // An empty pad is written as 0, and the decoder treats a low byte of 0 as empty.
                // An assigned pad therefore must not have pad index 0.
                var writeStorageIndex = isControlPadEmpty ? 0 : (r.PadRowByENABLE_PAD.DevicePadRow.PadIndex + (Array.IndexOf(orderedDevices, r.PadRowByENABLE_PAD.DeviceRow) << 8));
                var monitorStorageIndex = isMonitorPadEmpty ? 0 : (r.PadRowByMONITOR_PAD.DevicePadRow.PadIndex + (Array.IndexOf(orderedDevices, r.PadRowByMONITOR_PAD.DeviceRow) << 8));
                var dacStorageIndex = isDacPadEmpty ? 0 : (r.PadRowByMARGIN_DAC_PAD.DevicePadRow.PadIndex + (Array.IndexOf(orderedDevices, r.PadRowByMARGIN_DAC_PAD.DeviceRow) << 8));

                // Polarity goes in bit 0 and the sub-rail count above it. For example, polarity
                // true with 3 sub-rails gives 1 | 6 = 7, and the decoder recovers these with & 1
                // and >> 1.
                int subRailCountAndPolarity = (r.Polarity ? 1 : 0) | (subRails.Length << 1);

                railData.AddRange(ClassStatic.Get7BitsEncodedBytes(nameData.Length));
                railData.AddRange(nameData);
                railData.AddRange(ClassStatic.Get7BitsEncodedBytes(writeStorageIndex));
                railData.AddRange(ClassStatic.Get7BitsEncodedBytes(monitorStorageIndex));
                railData.AddRange(ClassStatic.Get7BitsEncodedBytes(dacStorageIndex));
                railData.AddRange(ClassStatic.Get7BitsEncodedBytes(r.DISPLAY_ORDER));
                railData.AddRange(ClassStatic.Get7BitsEncodedBytes(subRailCountAndPolarity));
            }

            rootNode.AddChild(ClassStatic.Get7BitsEncodedBytes(4))
                .AddChild(railData.ToArray());

            // Steps

            var steps = ds.Adm1266Sequence
                .First(s => s.IsUserSelected)
                .GetOrderedStepRows();

            var stepData = new List<byte>();

            // Only step names are stored, in GetOrderedStepRows order. On import they are returned
            // to the caller rather than written into the dataset.
            stepData.AddRange(ClassStatic.Get7BitsEncodedBytes(steps.Length));

            for (int i = 0; i < steps.Length; ++i)
            {
                var s = steps[i];
                var nameData = Encoding.UTF8.GetBytes(s.Name);
                stepData.AddRange(ClassStatic.Get7BitsEncodedBytes(nameData.Length));
                stepData.AddRange(nameData);
            }

            rootNode.AddChild(ClassStatic.Get7BitsEncodedBytes(5))
                .AddChild(stepData.ToArray());

            // Signals

            var signals = ds.SupplyRail.Where(r => r.IsSignal).ToArray();

            var signalData = new List<byte>();

            signalData.AddRange(ClassStatic.Get7BitsEncodedBytes(signals.Length));

            foreach (var s in signals)
            {
                var nameData = Encoding.UTF8.GetBytes(s.NAME);

                // Signals carry a single storage index taken from the enable pad, with the same
                // 0-for-empty rule as rails.
                int writeStorageIndex = s.EnablePadIsEmpty ? 0 : s.PadRowByENABLE_PAD.DevicePadRow.PadIndex + (Array.IndexOf(orderedDevices, s.PadRowByENABLE_PAD.DeviceRow) << 8);

                signalData.AddRange(ClassStatic.Get7BitsEncodedBytes(nameData.Length));
                signalData.AddRange(nameData);
                signalData.AddRange(ClassStatic.Get7BitsEncodedBytes(writeStorageIndex));
                // The cast keeps only the low 8 bits of the direction value, and the decoder reads
                // back exactly one byte.
                signalData.Add((byte)s.SignalDirection);
            }

            rootNode.AddChild(ClassStatic.Get7BitsEncodedBytes(6))
                .AddChild(signalData.ToArray());

            byte[] data;
            using (var ms = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(ms);

                // Each node is written as value length, value bytes and child count. No end marker
                // follows; the reader stops when its queue of expected nodes empties.
                Queue<TreeNode<byte[]>> tns = new Queue<TreeNode<byte[]>>();
                tns.Enqueue(rootNode);

                while (tns.Count > 0)
                {
                    TreeNode<byte[]> n = tns.Dequeue();
                    // Children are queued before this node is written but come out after every
                    // node already queued, which produces level order.
                    ClassStatic.EnqueueRange(tns, n.Children);
                    byte[] bytes = n.Value;
                    writer.Write(ClassStatic.Get7BitsEncodedBytes(bytes.Length));
                    writer.Write(bytes);
                    writer.Write(ClassStatic.Get7BitsEncodedBytes(n.Children.Count));
                }

                writer.Flush();
                data = ms.ToArray();
            }

            return data;
        }

        /// <summary>
        /// Parses a blob made by Serialize1266SystemConfig, applies it to the project dataset and
        /// returns the stored step names in order. orderedDevices must match the order used at
        /// serialization. When generateDebugData is set, an XML trace of everything read is also
        /// written under the Settings folder of APP_DATA_PATH.
        /// </summary>
        public static string[] Deserialize1266SystemConfig(byte[] data, DataSetPrj.DeviceRow[] orderedDevices, bool generateDebugData)
        {
            var ds = ClassStatic.DbWrapper.DsPrj;

            var automatchedSteps = new List<string>();



            TreeNode<byte[]> rootNode = new TreeNode<byte[]>();
            Queue<TreeNode<byte[]>> tns = new Queue<TreeNode<byte[]>>();
            tns.Enqueue(rootNode);
            XmlWriter xw = null;

            if (generateDebugData)
            {
                // The file name joins a local timestamp and each device's address as two hex
                // digits, separated by underscores.
                xw = XmlWriter.Create(ClassStatic.APP_DATA_PATH + @"\Settings\SystemConfig_" + DateTime.Now.ToString("yyyyMMddhhmmss") + "_" + String.Join("_", orderedDevices.Select(d => d.I2C_ADDRESS.ToString("X2")).ToArray()) + ".xml");
                xw.WriteStartElement("SystemConfig");
            }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                // Mirrors the serializer's level-order walk. Each dequeued node reads its length,
                // bytes and child count, then queues that many empty children to be filled by
                // later reads.
                while (tns.Count > 0)
                {
                    TreeNode<byte[]> n = tns.Dequeue();
                    int byteCount = ClassStatic.Read7BitsEncodedInt(ms);
                    // Rejects negative lengths and lengths past the end before ReadBytes, which
                    // would otherwise return a short array without error.
                    if (byteCount < 0 || byteCount > ms.Length - ms.Position)
                        throw new InvalidDataException();
                    byte[] bytes = reader.ReadBytes(byteCount);
                    int subNodeCount = ClassStatic.Read7BitsEncodedInt(ms);
                    // every pending node occupies at least two bytes (length and child count)
                    if ((long)tns.Count + subNodeCount > (ms.Length - ms.Position) / 2)
                        throw new InvalidDataException();
                    n.Value = bytes;
                    while (subNodeCount-- > 0)
                    {
                        var child = n.AddChild(new TreeNode<byte[]>());
                        tns.Enqueue(child);
                    }
                }
            }

            // Sections are found by comparing these encoded key bytes with the value of each root
            // child, since keys are stored as raw encoded integers.
            byte[] hexDataVersionKey = ClassStatic.Get7BitsEncodedBytes(1);
            byte[] systemGuidKey = ClassStatic.Get7BitsEncodedBytes(2);
            byte[] padKey = ClassStatic.Get7BitsEncodedBytes(3);
            byte[] railKey = ClassStatic.Get7BitsEncodedBytes(4);
            byte[] stepKey = ClassStatic.Get7BitsEncodedBytes(5);
            byte[] signalKey = ClassStatic.Get7BitsEncodedBytes(6);

            var systemGuidNode = rootNode.Children.FirstOrDefault(n => n.Value.SequenceEqual(systemGuidKey));
            var CURRENT_HEXDATAVERSIONNode = rootNode.Children.FirstOrDefault(n => n.Value.SequenceEqual(hexDataVersionKey));
            var padNode = rootNode.Children.FirstOrDefault(n => n.Value.SequenceEqual(padKey));
            var railNode = rootNode.Children.FirstOrDefault(n => n.Value.SequenceEqual(railKey));
            var stepNode = rootNode.Children.FirstOrDefault(n => n.Value.SequenceEqual(stepKey));
            var signalNode = rootNode.Children.FirstOrDefault(n => n.Value.SequenceEqual(signalKey));

            // A shared placeholder pad for any slot whose stored pad index is 0. First throws if
            // the dataset has no empty pad row.
            var emptyPad = ds.Pad.First(p => p.IsEmptyPad);

            // Only the version section is required; every other section is skipped when absent.
            if (CURRENT_HEXDATAVERSIONNode == null)
                throw new Exception(Properties.Resources.ErrMsgHexDataVersionUnknown);

            // Reads the key node's payload child; First throws if that node has no child.
            int dataVersion = ClassStatic.Get7BitsEncodedInt(CURRENT_HEXDATAVERSIONNode.Children.First().Value);

            string dataVersionStr = dataVersion.ToString();

            if (generateDebugData)
            {
                xw.WriteAttributeString("HexDataVersion", dataVersionStr);
            }

            if (systemGuidNode != null)
            {
                string systemGuidStr = new Guid(systemGuidNode.Children.First().Value).ToString();
                // Replaces the project GUID with the stored one.
                ds.Project.First().Guid = systemGuidStr;

                if (generateDebugData)
                {
                    xw.WriteAttributeString("SystemGuid", systemGuidStr);
                }
            }

            if (padNode != null)
            {
                if (generateDebugData)
                {
                    xw.WriteStartElement("Pad");
                }
                using (MemoryStream ms = new MemoryStream(padNode.Children.First().Value))
                {
                    BinaryReader reader = new BinaryReader(ms);

                    // The number of stored pad entries, each followed by its index and name pair.
                    int emptyPadCount = ClassStatic.Read7BitsEncodedInt(ms);
                    for (int i = 0; i < emptyPadCount; ++i)
                    {
                        int writeStorageIndex = ClassStatic.Read7BitsEncodedInt(ms);

                        string padUserName = reader.ReadString();

                        // The high part is a position in orderedDevices, not an address: 261 gives
                        // position 1 and pad index 5. GetOrderedDevice rejects positions outside
                        // the array.
                        int writeStorageI2CAddress = writeStorageIndex >> 8;

                        var padIndex = writeStorageIndex & 255;

                        var devRow = GetOrderedDevice(orderedDevices, writeStorageI2CAddress);

                        // First throws if the device has no pad with this index.
                        var dataBasePad = devRow.GetPadRows()
                            .First(p => p.DevicePadRow != null && p.DevicePadRow.PadIndex == padIndex);

                        // Keeps pad user names unique. Any other pad already holding the incoming
                        // name is renamed to a new GUID string before the name is assigned here.
                        var defaultUserNamePadRow = ds.Pad
                            .FirstOrDefault(p => p != dataBasePad && p.USERNAME == padUserName);

                        if (defaultUserNamePadRow != null) defaultUserNamePadRow.USERNAME = Guid.NewGuid().ToString();

                        dataBasePad.USERNAME = padUserName;

                        if (generateDebugData)
                        {
                            xw.WriteStartElement("Pad"); xw.WriteAttributeString("NAME", dataBasePad.HWNAME + "@" + devRow.I2C_ADDRESS.ToString("X2")); xw.WriteAttributeString("USERNAME", padUserName); xw.WriteEndElement();
                        }
                    }
                }
                if (generateDebugData)
                {
                    xw.WriteEndElement();
                }
            }

            if (railNode != null)
            {
                if (generateDebugData)
                {
                    xw.WriteStartElement("Rail");
                }
                using (MemoryStream ms = new MemoryStream(railNode.Children.First().Value))
                {
                    BinaryReader reader = new BinaryReader(ms);
                    // The parent queue is seeded with the parentless rail row once per root rail.
                    // Each rail read dequeues its parent and enqueues itself once per sub-rail,
                    // reproducing the serializer's breadth-first order.
                    int rootRailCount = ClassStatic.Read7BitsEncodedInt(ms);
                    var railParentQueue = new Queue<DataSetPrj.SupplyRailRow>();

                    // Root rails are attached to the row whose PARENT_ID is null; First throws if
                    // there is none.
                    var emptyAsParent = ds.SupplyRail.First(r => r.IsPARENT_IDNull());
                    for (int i = 0; i < rootRailCount; ++i) railParentQueue.Enqueue(emptyAsParent);

                    int totalRailCount = rootRailCount;

                    // The bound grows inside the loop. For example, 2 roots, where the first has 3
                    // childless sub-rails, run 2 + 3 = 5 iterations.
                    for (int i = 0; i < totalRailCount; ++i)
                    {
                        var railName = reader.ReadString();

                        var controlPad = ClassStatic.Read7BitsEncodedInt(ms);
                        var monitorPad = ClassStatic.Read7BitsEncodedInt(ms);
                        var dacPad = ClassStatic.Read7BitsEncodedInt(ms);
                        var displayOrder = ClassStatic.Read7BitsEncodedInt(ms);
                        var subRailCountAndPolarity = ClassStatic.Read7BitsEncodedInt(ms);
                        var polarity = ((subRailCountAndPolarity & 1) == 1);
                        var subRailCount = subRailCountAndPolarity >> 1;

                        // Every rail still owed needs at least one byte. Counts above the
                        // remaining bytes mark corrupt data and stop the loop bound from growing
                        // without limit.
                        if ((long)railParentQueue.Count + subRailCount > ms.Length - ms.Position)
                            throw new InvalidDataException();

                        // Control
                        int controlI2C = controlPad >> 8;
                        int controlPadIndex = controlPad & 255;
                        // The device lookup runs even for an empty slot, where the high part is 0.
                        // It then needs orderedDevices to hold at least one device.
                        var controlRow = GetOrderedDevice(orderedDevices, controlI2C);
                        // Emptiness is judged by the low byte being 0, matching the serializer's 0
                        // for an empty pad. First throws if no pad has the index.
                        var controlPadRow = controlPadIndex == 0 ? emptyPad : controlRow.GetPadRows().First(p => p.DevicePadRow != null && p.DevicePadRow.PadIndex == controlPadIndex);

                        // Monitor
                        int monitorI2C = monitorPad >> 8;
                        int monitorPadIndex = monitorPad & 255;
                        var monitorRow = GetOrderedDevice(orderedDevices, monitorI2C);
                        var monitorPadRow = monitorPadIndex == 0 ? emptyPad : monitorRow.GetPadRows().First(p => p.DevicePadRow != null && p.DevicePadRow.PadIndex == monitorPadIndex);

                        // Dac
                        int dacI2C = dacPad >> 8;
                        int dacPadIndex = dacPad & 255;
                        var dacRow = GetOrderedDevice(orderedDevices, dacI2C);
                        var dacPadRow = dacPadIndex == 0 ? emptyPad : dacRow.GetPadRows().First(p => p.DevicePadRow != null && p.DevicePadRow.PadIndex == dacPadIndex);

                        var r = ds.SupplyRail.NewRailRow();
                        r.NAME = railName;
                        r.PadRowByENABLE_PAD = controlPadRow;
                        r.PadRowByMONITOR_PAD = monitorPadRow;
                        r.PadRowByMARGIN_DAC_PAD = dacPadRow;
                        r.DISPLAY_ORDER = displayOrder;
                        r.Polarity = polarity;

                        // The dequeue order pairs this rail with its parent in the same order the
                        // serializer visited them.
                        r.SupplyRailRowParent = railParentQueue.Dequeue();

                        ds.SupplyRail.AddSupplyRailRow(r);

                        // Extends the loop bound so this rail's children are read later in the
                        // same loop.
                        totalRailCount += subRailCount;

                        for (int j = 0; j < subRailCount; j++) railParentQueue.Enqueue(r);

                        if (generateDebugData)
                        {
                            xw.WriteStartElement("Rail"); xw.WriteAttributeString("Name", railName); xw.WriteAttributeString("Control", controlPadRow.NAMEWITHDEVNAMEADDR); xw.WriteAttributeString("Monitor", monitorPadRow.NAMEWITHDEVNAMEADDR); xw.WriteAttributeString("Dac", dacPadRow.NAMEWITHDEVNAMEADDR); xw.WriteEndElement();
                        }
                    }
                }
                if (generateDebugData)
                {
                    xw.WriteEndElement();
                }
            }

            if (stepNode != null)
            {
                if (generateDebugData)
                {
                    xw.WriteStartElement("Step");
                }
                using (MemoryStream ms = new MemoryStream(stepNode.Children.First().Value))
                {
                    BinaryReader reader = new BinaryReader(ms);
                    var stepCount = ClassStatic.Read7BitsEncodedInt(ms);

                    for (int i = 0; i < stepCount; ++i)
                    {
                        var stepName = reader.ReadString();
                        // Names are only collected for the return value; no step rows are created
                        // here.
                        automatchedSteps.Add(stepName);

                        if (generateDebugData)
                        {
                            xw.WriteStartElement("Step"); xw.WriteValue(stepName); xw.WriteEndElement();
                        }
                    }
                }
                if (generateDebugData)
                {
                    xw.WriteEndElement();
                }
            }

            if (signalNode != null)
            {
                if (generateDebugData)
                {
                    xw.WriteStartElement("Signal");
                }
                using (MemoryStream ms = new MemoryStream(signalNode.Children.First().Value))
                {
                    BinaryReader reader = new BinaryReader(ms);
                    var signalCount = ClassStatic.Read7BitsEncodedInt(ms);

                    for (int i = 0; i < signalCount; ++i)
                    {
                        var signalName = reader.ReadString();
                        var controlPad = ClassStatic.Read7BitsEncodedInt(ms);

                        // The direction is one raw byte cast to SignalDirection, with no range
                        // check.
                        var direction = (SignalDirection)reader.ReadByte();

                        // Control
                        int controlI2C = controlPad >> 8;
                        int controlPadIndex = controlPad & 255;

                        var controlRow = GetOrderedDevice(orderedDevices, controlI2C);

                        var controlPadRow = controlPadIndex == 0 ? emptyPad : controlRow.GetPadRows().First(p => p.DevicePadRow != null && p.DevicePadRow.PadIndex == controlPadIndex);

                        // Each signal becomes a new row in SupplyRail, the same table the
                        // serializer filtered by IsSignal.
                        var r = ds.SupplyRail.NewSignalRow();
                        r.NAME = signalName;
                        r.PadRowByENABLE_PAD = controlPadRow;
                        r.SignalDirection = (int)direction;
                        ds.SupplyRail.AddSupplyRailRow(r);

                        if (generateDebugData)
                        {
                            xw.WriteStartElement("Signal"); xw.WriteAttributeString("Name", signalName); xw.WriteAttributeString("Control", controlPadRow.NAMEWITHDEVNAMEADDR); xw.WriteAttributeString("Direction", direction.ToString()); xw.WriteEndElement();
                        }
                    }
                }
                if (generateDebugData)
                {
                    xw.WriteEndElement();
                }
            }

            if (generateDebugData)
            {
                // Closes the SystemConfig element and flushes so the trace reaches the file.
                xw.WriteEndElement(); // Root
                xw.Flush();
            }

            return automatchedSteps.ToArray();
        }

        /// <summary>
        /// Maps a device position taken from a storage index to its row. A position outside the
        /// array throws InvalidDataException, so bad data fails the same way as the other format
        /// checks.
        /// </summary>
        private static DataSetPrj.DeviceRow GetOrderedDevice(DataSetPrj.DeviceRow[] orderedDevices, int index)
        {
            if (index < 0 || index >= orderedDevices.Length)
                throw new InvalidDataException();
            return orderedDevices[index];
        }
    }
}
