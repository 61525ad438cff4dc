using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Reflection;

using sdpApi1;

namespace Super_Sequencer_Designer
{
    public static class ClassDongle
    {
        public static List<ClassI2cDevice> i2cDevices = new List<ClassI2cDevice>();
        public static List<ClassI2cDongle> i2cDongles = new List<ClassI2cDongle>();

        static ClassDongle()
        {
            // Sets a private static field of SdpManager by reflection, so this depends on that
            // field name staying "db1_"; a rename makes GetField return null and the type
            // initializer throws.
            typeof(SdpManager).GetField("db1_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new sdpApi1.Descriptor.SdpDaughterDesc("6065710300000001"));
            typeof(SdpManager).GetField("db2_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new sdpApi1.Descriptor.SdpDaughterDesc(""));

            m_dongleCheckTimer.Enabled = false;
            m_dongleCheckTimer.Interval = 500; // 0.5s
            m_dongleCheckTimer.Tick += new EventHandler(delegate
            {
                ClassStatic.EnqueueIfNotContained(ClassStatic.IdleActionQueue, RefreshI2cDongles);
            });
        }

        public delegate void DongleChangedHandler(
            DongleChangedAction action,
            ClassI2cDongle dongle);
        public static event DongleChangedHandler DongleChanged = delegate { };

        public delegate void DongleScanFinishedHandler();
        public static event DongleScanFinishedHandler DongleScanFinished = delegate { };

        public delegate void I2cDeviceChangedHandler(
            DongleChangedAction action,
            ClassI2cDevice i2cDev);
        public static event I2cDeviceChangedHandler I2cDeviceChanged = delegate { };

        #region "Online/Offline"

        public delegate void OnlineModeChangedHandler(bool isOnline);
        public delegate void OnlineModeChangingHandler(bool isOnline);
        public delegate void ConnectionLostHandler();

        /// <summary>
        /// In online mode, write via I2c, and changes apply to device imediatly.
        /// In offline mode, write to register mapping only, not write to device.
        /// so initially, when DeviceInfo page loads DeviceRows, these values
        /// are yeilded from registers directly => paine at online/offline concision.
        /// To solve this, the current tab page should ignoring these changes.
        /// </summary>
        public static event OnlineModeChangedHandler OnlineModeChanged = delegate { }; // should be in main form UI
        public static event OnlineModeChangingHandler OnlineModeChanging = delegate { }; // should be in main form UI
        public static event ConnectionLostHandler ConnectionLost = delegate { }; // should be in main form UI

        private static bool m_isOnlineMode = false;
        public static bool IsOnlineMode
        {
            get { return m_isOnlineMode; }
            set
            {
                OnlineModeChanging(value);
                m_isOnlineMode = value;
                // Clearing the selection when going offline means the next online switch needs a
                // new selection. The Changing event still sees the old selection, the Changed
                // event the cleared one.
                m_selectedI2cDongle = m_isOnlineMode ? m_selectedI2cDongle : null; // to force to scan available I2C adapters
                OnlineModeChanged(m_isOnlineMode);
            }
        }

        #endregion

        private static object m_i2cAccessMutex = new object();
        private static ClassI2cDongle m_selectedI2cDongle = null;
        public static ClassI2cDongle SelectedDongle
        {
            get { return m_selectedI2cDongle; }
            set { m_selectedI2cDongle = value; }
        }

        public static ClassI2cDevice GetSelectedAdmDevice(Int32 address)
        {
            ClassI2cDevice dev = i2cDevices.FirstOrDefault((r) =>
                (r.i2cDongle == SelectedDongle && r.address == address));
            return dev;
        }

        public static Boolean GetSelectedAdmDevice(Int32 i2cAddress, out ClassI2cDevice i2cDev)
        {
            i2cDev = GetSelectedAdmDevice(i2cAddress);
            if (i2cDev != null) { return true; } else { return false; }
        }

        public static Boolean GetSelectedAdmDevice(DataSetPrj.DeviceRow device, out ClassI2cDevice i2cDev)
        {
            i2cDev = GetSelectedAdmDevice(device.I2C_ADDRESS);
            if (i2cDev != null) { return true; } else { return false; }
        }

        public static IEnumerable<ClassI2cDevice> GetSelectedAdmDevices()
        {
            return i2cDevices.Where((r) => (r.i2cDongle == SelectedDongle));
        }

        public static void ReleaseFreeDongles()
        {
            // Closes and forgets every dongle except the selected one, together with its devices.
            // No Remove events are raised, only DongleScanFinished.
            var removedDongles = i2cDongles.Where((r) => (r != SelectedDongle)).ToArray();
            for (int i = 0; i < removedDongles.Length; i++)
            {
                ClassI2cDongle unselectedDongle = removedDongles[i];
                unselectedDongle.Close();
                i2cDongles.Remove(unselectedDongle);
                var orphineDevices = i2cDevices.Where((r) => (r.i2cDongle == unselectedDongle)).ToArray();
                foreach (var dev in orphineDevices)
                {
                    i2cDevices.Remove(dev);
                }
            }
            DongleScanFinished();
        }

        public static void TriggerDongleChanged(DongleChangedAction action, ClassI2cDongle i2cDongle)
        {
            if (i2cDongle != null)
            {
                if (action == DongleChangedAction.Remove)
                {
                    // Removing the selected dongle forces offline mode. ConnectionLost is raised
                    // only if the app was online before.
                    if (m_selectedI2cDongle == i2cDongle)
                    {
                        var wasOnline = IsOnlineMode;
                        IsOnlineMode = false; // remote dongles has been changed, switching to offline
                        if (wasOnline) { ConnectionLost(); } //raise connectionlost event.
                    }
                }
                DongleChanged(action, i2cDongle);
            }
        }

        public static void TriggerDevChanged(DongleChangedAction action, ClassI2cDevice i2cDevice)
        {
            if (i2cDevice != null)
            {
                if (action == DongleChangedAction.Remove)
                {
                    if (m_selectedI2cDongle == i2cDevice.i2cDongle)
                    {
                        var wasOnline = IsOnlineMode;
                        IsOnlineMode = false; // remote devices has been changed, switching to offline
                        if (wasOnline) { ConnectionLost(); } //raise connectionlost event.
                    }
                }
                I2cDeviceChanged(action, i2cDevice);
            }
        }

        /// <summary>
        /// Runs on the UI thread through the idle queue: removes dongles that vanished, adds new
        /// SDP and Aardvark adapters, then probes every allowed address on every dongle.
        /// DongleScanFinished is raised only if the scan is not stopped part way.
        /// </summary>
        public static void RefreshI2cDongles()
        {
            var sdpUids = new UInt64[0];
            var aardvarkUids = new UInt32[16];
            var aardvarkPorts = new UInt16[16];
            var numFound = 0;

            try
            {
                // refresh darwin-sdp
                typeof(SdpManager).GetMethod("refreshDevices", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

                typeof(SdpManager).GetMethod("filterDeviceList", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            catch (Exception ex)
            {
                Log.Warn(ex.Message);
            }

            // Darwin-SDPs
            // ===============
            var filteredDevList = typeof(SdpManager).GetField("filteredDevList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) as List<Generic.CsaController>;
            // The "as" cast gives null for any controller that is not an SdpBase, and readUniqueId
            // on it would then throw.
            var sdps = filteredDevList.Select((csa) => csa as SdpBase).ToArray();
            sdpUids = new UInt64[sdps.GetLength(0)];
            for (int i = 0; i < sdps.GetLength(0); i++)
            {
                sdps[i].readUniqueId(out sdpUids[i]);
            }

            // Aardvarks
            // ================
            numFound = TotalPhase.AardvarkApi.aa_find_devices_ext(16, aardvarkPorts, 16, aardvarkUids);
            numFound = (numFound > 16) ? 16 : numFound;

            // start to update i2cDongles
            // removed Sdp
            List<ClassI2cDongle> removedSdpDongles = new List<ClassI2cDongle>();
            for (var i = 0; i < i2cDongles.Count; i++)
            {
                bool foundSdp = false;
                // An SDP id of 0 cannot be told apart from "not found", because FirstOrDefault on
                // UInt64 returns 0 for no match.
                if (sdpUids.FirstOrDefault((r) => (r.ToString() == i2cDongles[i].id)) != 0) { foundSdp = true; }
                // Every one of the 16 slots is checked, not only numFound. Unused slots stay 0 and
                // are skipped by the nonzero uid test.
                for (var j = 0; j < aardvarkUids.Length; j++)
                {
                    if ((aardvarkUids[j] != 0) && (aardvarkUids[j].ToString() == i2cDongles[i].id) && (aardvarkPorts[j] > 0)) { foundSdp = true; }
                }
                if (!foundSdp) //dongle are removed
                {
                    removedSdpDongles.Add(i2cDongles[i]);

                    // The Remove event is raised here, but the dongle stays in i2cDongles until
                    // its devices are cleared further down, so handlers still see it in the list.
                    TriggerDongleChanged(DongleChangedAction.Remove, i2cDongles[i]);
                }
            }

            // new Sdp
            for (var i = 0; i < sdps.GetLength(0); i++)
            {
                if (i2cDongles.FirstOrDefault((r) => r.id == sdpUids[i].ToString()) == null)
                {
                    ClassI2cDongle newDongle = new ClassI2cDongle();
                    newDongle.id = sdpUids[i].ToString();
                    newDongle.sdp = sdps[i];
                    newDongle.aardvarkHandle = 0;
                    i2cDongles.Add(newDongle);

                    TriggerDongleChanged(DongleChangedAction.Add, newDongle);
                }
            }
            // new Aardvark
            for (var i = 0; i < numFound; i++)
            {
                if (i2cDongles.FirstOrDefault((r) => r.id == aardvarkUids[i].ToString()) == null)
                {
                    ClassI2cDongle newDongle = new ClassI2cDongle();
                    newDongle.id = aardvarkUids[i].ToString();
                    newDongle.sdp = null;
                    newDongle.aardvarkHandle = TotalPhase.AardvarkApi.aa_open(aardvarkPorts[i]);

                    // A handle of zero or less is an error code from aa_open; that port is skipped
                    // and is tried again on the next tick, since no dongle with its id is added.
                    if (newDongle.aardvarkHandle > 0)
                    {
                        TotalPhase.AardvarkApi.aa_configure(newDongle.aardvarkHandle, TotalPhase.AardvarkConfig.AA_CONFIG_SPI_I2C);
                        // Bitrate is in kHz, so this is 100 kHz, with a 150 ms bus timeout. Pullup
                        // value 3 switches both SCL and SDA pullups on, 0 switches them off,
                        // following the app setting. Target power 3 turns on both power pins.
                        TotalPhase.AardvarkApi.aa_i2c_bitrate(newDongle.aardvarkHandle, 100);
                        TotalPhase.AardvarkApi.aa_i2c_bus_timeout(newDongle.aardvarkHandle, (UInt16)150);
                        Byte pullup = ClassStatic.DbWrapper.DsAppSettings.AppSettings.First().EnableI2cPullup ? (byte)3 : (byte)0;
                        TotalPhase.AardvarkApi.aa_i2c_pullup(newDongle.aardvarkHandle, pullup);
                        TotalPhase.AardvarkApi.aa_target_power(newDongle.aardvarkHandle, (byte)3);
                        i2cDongles.Add(newDongle);

                        TriggerDongleChanged(DongleChangedAction.Add, newDongle);
                    }
                }
            }
            // clear I2c device list before scan is done
            foreach (var dongle in removedSdpDongles)
            {
                var removedDevs = i2cDevices.Where((r) => (r.i2cDongle.id == dongle.id)).ToArray();
                for (var i = 0; i < removedDevs.Length; i++)
                {
                    var dev = removedDevs[i];
                    i2cDevices.Remove(dev);

                    TriggerDevChanged(DongleChangedAction.Remove, dev);
                }
                i2cDongles.Remove(dongle);
            }
            // clear I2c device list that has no dongle at all
            var orphineDevs = i2cDevices.Where((r) => (i2cDongles.FirstOrDefault((d) => (d == r.i2cDongle)) == null)).ToArray();
            foreach (var dev in orphineDevs)
            {
                i2cDevices.Remove(dev);

                TriggerDevChanged(DongleChangedAction.Remove, dev);
            }

            for (var i = 0; i < i2cDongles.Count; i++)
            {
                var allowedAddresses = ClassAdmChip.Adm126xAddressRange;
                for (int j = 0; j < allowedAddresses.Length; j++)
                {
                    var address = allowedAddresses[j];
                    bool found = false;
                    // Only addresses that are both in the chip's range and selected in the app
                    // settings are probed; the rest count as not found, so a known device there is
                    // dropped.
                    if (ClassStatic.DbWrapper.DsAppSettings.AppSettings.First().GetScanAddresses().Contains((int)address))
                    {
                        try
                        {
                            if (i2cDongles[i].sdp != null)
                            {
                                I2c i2c;
                                i2cDongles[i].sdp.newI2c(i2cDongles[i].sdp.ID1Connector, 0, (byte)address, 100, 50, out i2c);
                                i2c.repeatStart = true;

                                byte[] dat;
                                // The result of this dummy read is not used. Its purpose is to
                                // throw when nothing answers, which the empty catch turns into
                                // found = false.
                                i2c.readRegAddress8(0x0, 1, out dat);
                                var exisingDev = i2cDevices.FirstOrDefault((r) => (r.address == i2c.slaveAddress && r.i2cDongle.id == i2cDongles[i].id));
                                if (exisingDev != null)
                                {
                                    exisingDev.GetAdmChipInfoFromHw(true);
                                }
                                else
                                {
                                    ClassI2cDevice newDev = new ClassI2cDevice();
                                    newDev.address = i2c.slaveAddress;
                                    newDev.i2cDongle = i2cDongles[i];
                                    newDev.i2c = i2c;
                                    // Called twice: once on its own and once for the type test, so
                                    // the chip info is read from hardware two times.
                                    newDev.GetAdmChipInfoFromHw(false);
                                    if (newDev.GetAdmChipInfoFromHw(false).DeviceType != DeviceType.Unknown)
                                    {
                                        i2cDevices.Add(newDev);

                                        TriggerDevChanged(DongleChangedAction.Add, newDev);
                                    }
                                }
                                found = true;
                            }
                            else // use Aardvark bus
                            {
                                if (i2cDongles[i].aardvarkHandle > 0)
                                {
                                    byte[] retData = new byte[1]; // default Register Length is 1.
                                    UInt16 numWritten = 0; UInt16 numRead = 0;
                                    // Writes one zero byte as the register pointer and reads one
                                    // byte back. The device counts as present only if both
                                    // transfers fully complete.
                                    TotalPhase.AardvarkApi.aa_i2c_write_read(i2cDongles[i].aardvarkHandle, (UInt16)address, TotalPhase.AardvarkI2cFlags.AA_I2C_NO_FLAGS, 1, new byte[1], ref numWritten, 1, retData, ref numRead);
                                    if ((numWritten == 1) && (numRead == 1))
                                    {
                                        var exisingDev = i2cDevices.FirstOrDefault((r) => (r.address == address && r.i2cDongle.id == i2cDongles[i].id));
                                        if (exisingDev != null)
                                        {
                                            exisingDev.GetAdmChipInfoFromHw(true);
                                        }
                                        else
                                        {
                                            ClassI2cDevice newDev = new ClassI2cDevice();
                                            newDev.address = address;
                                            newDev.i2cDongle = i2cDongles[i];
                                            newDev.GetAdmChipInfoFromHw(false);
                                            if (newDev.GetAdmChipInfoFromHw(false).DeviceType != DeviceType.Unknown)
                                            {
                                                i2cDevices.Add(newDev);

                                                TriggerDevChanged(DongleChangedAction.Add, newDev);
                                            }
                                        }
                                        found = true;
                                    }
                                }
                            }
                        }
                        catch { } // just go through
                    }
                    // DoEvents below can run handlers that change i2cDongles, so the index may no
                    // longer be valid by the time this runs.
                    if (!found && i < i2cDongles.Count) // only when dongle exists, should ClearDevice
                    {
                        var exisingDev = i2cDevices.FirstOrDefault((r) => (r.address == address && r.i2cDongle.id == i2cDongles[i].id));
                        if (exisingDev != null)
                        {
                            i2cDevices.Remove(exisingDev);

                            TriggerDevChanged(DongleChangedAction.Remove, exisingDev);
                        }

                    }
                    if (m_dongleCheckTimer.Enabled)
                    {
                        // Pumping messages here lets the timer tick and StopListen run during the
                        // scan. The enqueue on tick uses EnqueueIfNotContained, so at most one
                        // scan is queued at a time.
                        Application.DoEvents(); // let the ui do something in case the scan has lasted so long time.
                        // Returning early skips DongleScanFinished, so listeners get no finish
                        // event for a scan that was stopped.
                        if (!m_dongleCheckTimer.Enabled) { return; } //explictly stoped by clients using ClassDongle.StopListen
                    }
                }
            }
            DongleScanFinished();
        }

        private static System.Windows.Forms.Timer m_dongleCheckTimer = new System.Windows.Forms.Timer();
        public static void StartListen()
        {
            if (!m_dongleCheckTimer.Enabled)
            {
                // The first scan runs at once and synchronously; after that, scans come every 500
                // ms from the timer.
                RefreshI2cDongles();
                m_dongleCheckTimer.Start();
            }
        }

        public static void StopListen()
        {
            m_dongleCheckTimer.Stop();
        }

        public static void Init()
        {
        }

        /// <summary>
        /// Writes each byte to successive registers and reads it back, replacing data[i] with what
        /// the chip returned. Register addresses above 0xFF use a two-byte big-endian address.
        /// startAddress + i wraps past 0xFFFF when cast to UInt16.
        /// </summary>
        public static void SmbusWriteReadback(this I2c i2c, UInt16 startAddress, ref Byte[] data)
        {
            lock (m_i2cAccessMutex)
            {
                try
                {
                    Byte[] dat = new Byte[1];
                    for (int i = 0; i < data.Length; i++)
                    {
                        UInt16 reg = (UInt16)(startAddress + i);
                        if (reg <= 0xff)
                        {
                            i2c.write(new byte[] { (Byte)(reg), data[i] });
                            i2c.readRegAddress8((Byte)(reg), 1, out dat);
                        }
                        else
                        {
                            i2c.write(new byte[] { (Byte)(reg >> 8), (Byte)(reg), data[i] });
                            i2c.readRegAddress16(reg, 1, out dat);
                        }

                        data[i] = dat[0];
                    }
                }
                catch
                {
                    // Any bus failure removes the device. If it belongs to the selected dongle,
                    // this also switches to offline and raises ConnectionLost before the exception
                    // is thrown.
                    TriggerDevChanged(DongleChangedAction.Remove, i2cDevices.FirstOrDefault((r) => (r.i2c == i2c)));
                    throw new Exception("Connection Lost. Failed to write & read device @" + i2c.slaveAddress.ToString("X2"));
                }
            }
        }

        public static void SmbusRead(this I2c i2c, UInt16 startAddress, Int32 length, out Byte[] data)
        {
            lock (m_i2cAccessMutex)
            {
                data = new Byte[length];
                Byte[] dat = null;
                try
                {
                    for (int i = 0; i < length; i++)
                    {
                        UInt16 reg = (UInt16)(startAddress + i);
                        if (reg <= 0xff)
                        {
                            i2c.readRegAddress8((Byte)(reg), 1, out dat);
                            data[i] = dat[0];
                        }
                        else
                        {
                            // For 16-bit register addresses, the address is written and then read
                            // in a separate transaction, not as a combined register read.
                            i2c.write(new byte[] { (Byte)(reg >> 8), (Byte)(reg) });
                            i2c.read(1, out dat);
                            data[i] = dat[0];
                        }
                    }
                }
                catch
                {
                    TriggerDevChanged(DongleChangedAction.Remove, i2cDevices.FirstOrDefault((r) => (r.i2c == i2c)));
                    throw new Exception("Failed to read device @" + i2c.slaveAddress.ToString("X2"));
                }
            }
        }

        public static void SmbusWrite(this I2c i2c, UInt16 data)
        {
            try
            {
                // A value up to 0xFF is sent as a single byte, so a 16-bit value whose high byte
                // is zero cannot be sent as two bytes.
                byte[] buf = (data <= 0xff) ?
                        new byte[] { (Byte)(data) } :
                        new byte[] { (Byte)(data >> 8), (Byte)(data) };
                SmbusWrite(i2c, buf);
            }
            catch
            {
                throw new Exception("Failed to write device @" + i2c.slaveAddress.ToString("X2") + " { " + data.ToString("X4") + " }");
            }
        }

        public static void SmbusWrite(this I2c i2c, UInt16 regAddress, Byte data)
        {
            try
            {
                byte[] buf = (regAddress <= 0xff) ?
                        new byte[] { (Byte)(regAddress), data } :
                        new byte[] { (Byte)(regAddress >> 8), (Byte)(regAddress), data };
                SmbusWrite(i2c, buf);
            }
            catch
            {
                throw new Exception("Failed to write device @" + i2c.slaveAddress.ToString("X2") + " { " + regAddress.ToString("X4") + "." + data.ToString("X2") + " }");
            }
        }

        private static void SmbusWrite(this I2c i2c, Byte[] data)
        {
            lock (m_i2cAccessMutex)
            {
                try
                {
                    i2c.write(data);
                }
                catch
                {
                    TriggerDevChanged(DongleChangedAction.Remove, i2cDevices.FirstOrDefault((r) => (r.i2c == i2c)));
                    throw;
                }
            }
        }
    }
}
