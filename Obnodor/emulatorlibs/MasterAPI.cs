/*
 * Runs a Bluetooth low energy central on an HCI driver opened over a serial port, and gives Python
 * callers open, close, scan, connect and link-setting methods that take and return dictionaries
 * and tuples. Driver events reach OnHciEvent on the driver's thread. There they update shared
 * state: the discovered-device table, the connected flag and handle, and the per-handle L2cap,
 * AttEngine and Gatt links. They also queue callbacks in pendingCallbacks, and only Run hands
 * those to the callback fields, on the caller's thread. Connect and Disconnect block on
 * connectionChanged until an event handler sets it or a timeout passes. Calls that touch hci need
 * GetDriver to have built it first, which EnumerateUsb, Open and the Driver property do.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using IronPython.Runtime;
using Ulpbt;
using UlpbtUtils;

namespace masteremulator
{
    /// <summary>
    /// The engine behind Obnodor.MasterEmulator, which imports it through IronPython, binds its methods by
    /// name and sets its callback fields. It composes Ulpbt over a J-Link probe's serial port: the HCI driver,
    /// Hci, HciDataController and, per connection, L2cap, AttEngine and Gatt. Stack events are queued and
    /// handed to the callbacks by Run; the main window hears the same through GattResponse.
    /// </summary>
    public partial class MasterAPI
    {
        #region Callbacks set by MasterEmulator
        /// <summary>
        /// The callbacks raised in this code are checked for null inside the queued action, when
        /// Run executes it, so a field assigned after the event was queued still receives it.
        /// </summary>
        public Action<string> LogMessageEvent;
        public Action ConnectedEvent;
        public Action<int> DisconnectedEvent;
        public Action<PythonTuple> DeviceDiscoveredEvent;
        public Action<int, PythonList> DataReceivedEvent;
        public Func<int, PythonList, PythonTuple> DataRequestedEvent;
        public Action<PythonTuple> ConnectionUpdateRequestEvent;
        public Action<int, int> PipeErrorEvent;
        public Action<PythonDictionary> PasskeyRequestEvent;
        public Action<PythonDictionary> OobKeyRequestEvent;
        public Action<int> DisplayPasskeyEvent;
        public Action<bool, bool> SecurityRequestEvent;
        #endregion

        /// <summary>
        /// DeviceDiscovery returns early once this many devices are found.
        /// </summary>
        private const int MaxDevicesFound = 5;
        /// <summary>
        /// The wait on connectionChanged used by Connect and Disconnect; Connect can wait twice, so
        /// it may block for up to 10 seconds.
        /// </summary>
        private const int EventTimeoutMs = 5000;
        /// <summary>
        /// Applied to the serial port in the constructor; SetSerialPortBaudRate replaces it.
        /// </summary>
        private const int DefaultBaudRate = 1000000;
        /// <summary>
        /// At 0 Log discards every line; at LogHigh (2) SetLogLevel also turns on packet data in
        /// the stack's log.
        /// </summary>
        private const int LogOff = 0;
        private const int LogHigh = 2;
        /// <summary>
        /// Shared by all instances and incremented with Interlocked, so each instance in a process
        /// gets its own log file name.
        /// </summary>
        private static int instanceCount;

        /// <summary>
        /// Created once per instance; GetDriver builds the driver over it when first needed.
        /// </summary>
        private readonly UlpbtSerialPort serialPort = new UlpbtSerialPort();
        /// <summary>
        /// The driver, hci and dataController are created together in GetDriver and never replaced
        /// afterwards.
        /// </summary>
        private HciJLinkDriver driver;
        private Hci hci;
        private HciDataController dataController;
        /// <summary>
        /// These three point at the current link's stack; after a disconnect they keep pointing at
        /// the last link.
        /// </summary>
        private L2cap l2cap;
        private AttEngine attEngine;
        private Gatt gatt;
        /// <summary>
        /// Keyed by connection handle. Entries are never removed, so a handle the controller hands
        /// out again gets its earlier stack back.
        /// </summary>
        private readonly Dictionary<ushort, Tuple<L2cap, AttEngine, Gatt>> links = new Dictionary<ushort, Tuple<L2cap, AttEngine, Gatt>>();
        /// <summary>
        /// The local database, kept across connections.
        /// </summary>
        private readonly AttDb attDb = new AttDb();
        /// <summary>
        /// Receives state changes, log lines and update requests directly on the calling thread,
        /// not through the callback queue.
        /// </summary>
        private readonly GattResponse gattResponse = new GattResponse();

        /// <summary>
        /// A concurrent queue, because the driver's event thread and any logging thread add to it
        /// while Run drains it on the caller's thread.
        /// </summary>
        private readonly ConcurrentQueue<Action> pendingCallbacks = new ConcurrentQueue<Action>();
        /// <summary>
        /// Keyed by the address text and guarded by locking the dictionary itself. Callers only
        /// ever get copies of its values.
        /// </summary>
        private readonly Dictionary<string, PythonDictionary> devicesFound = new Dictionary<string, PythonDictionary>();
        /// <summary>
        /// Manual reset: Connect and Disconnect reset it before sending their command, and the
        /// connection event handlers set it.
        /// </summary>
        private readonly ManualResetEvent connectionChanged = new ManualResetEvent(false);
        /// <summary>
        /// Volatile because the event thread writes these flags while DeviceDiscovery polls them
        /// and callers read them from other threads.
        /// </summary>
        private volatile bool discovering;
        private volatile bool connected;
        /// <summary>
        /// Set from IsOpen on every Run and cleared by Close, so IsRunning turns true only after
        /// Run has been called while open.
        /// </summary>
        private bool running;
        /// <summary>
        /// Handle of the current or last link. Disconnect, UpdateConnParams and ReadRssi send it,
        /// and OnConnectionTerminated ignores terminations for any other handle.
        /// </summary>
        private ushort connectionHandle;
        /// <summary>
        /// Kept here so GetDriver can apply it to a dataController created after the setter was
        /// called.
        /// </summary>
        private int dataBufferWaitTimeoutMs = HciDataController.DefaultBufferWaitTimeoutMs;

        private int logLevel = LogOff;
        private readonly string logFilePath;
        private StreamWriter logFile;
        private readonly LogListener logListener;

        public MasterAPI()
        {
            serialPort.BaudRate = DefaultBaudRate;
            // For example, the first instance in process 4312 logs to MasterEmulator.4312.1.log in
            // the temp folder; the file is created only when the first line is logged at a nonzero
            // level.
            logFilePath = Path.Combine(Path.GetTempPath(), string.Format("MasterEmulator.{0}.{1}.log",
                Process.GetCurrentProcess().Id, Interlocked.Increment(ref instanceCount)));
            // The listener also serves as the lock object for logFile in Log and CloseLogFile.
            logListener = new LogListener(this);
        }

        #region Run and state
        /// <summary>
        /// Execution pulse: hands what the stack has queued to the callbacks, on the caller's thread.
        /// </summary>
        public void Run()
        {
            running = IsOpen();
            Action callback;
            // Drains until the queue is empty, so callbacks queued while an earlier one runs are
            // delivered in the same pulse. An exception from a callback leaves Run and keeps the
            // rest queued.
            while (pendingCallbacks.TryDequeue(out callback))
            {
                callback();
            }
        }

        public bool IsOpen()
        {
            return driver != null && driver.IsOpen;
        }

        public bool IsRunning()
        {
            return IsOpen() && running;
        }

        public bool IsDeviceDiscoveryOngoing()
        {
            return discovering;
        }

        public bool IsConnected()
        {
            return connected;
        }

        /// <summary>
        /// Only enqueues; nothing reaches the callback fields until the next Run.
        /// </summary>
        private void Raise(Action callback)
        {
            pendingCallbacks.Enqueue(callback);
        }

        private void CheckOpen()
        {
            if (!IsOpen())
            {
                throw new InvalidOperationException("The master emulator is not open.");
            }
        }
        #endregion

        #region Settings and log
        public int GetLogLevel()
        {
            return logLevel;
        }

        /// <summary>
        /// Off (0) writes no log at all; Medium (1) and High (2) set the stack's verbosity, High with packets.
        /// </summary>
        public void SetLogLevel(int level)
        {
            // The level is stored even for Off, but turning logging off leaves the stack's
            // Debugging settings as they were; Log's early return is what silences it.
            logLevel = level;
            if (level != LogOff)
            {
                // The integer is cast straight to LogVerbosity, so 1 and 2 become the verbosity
                // values with those numbers.
                Debugging.LogLevel = (LogVerbosity)level;
                Debugging.DebugPacketData = level >= LogHigh;
            }
        }

        public string GetLogFilePath()
        {
            // Empty while logging is off, even if a file was written earlier.
            return logLevel == LogOff ? string.Empty : logFilePath;
        }

        public int GetSerialPortBaudRate()
        {
            return serialPort.BaudRate;
        }

        public void SetSerialPortBaudRate(int baudRate)
        {
            serialPort.BaudRate = baudRate;
        }

        public int GetDataBufferWaitTimeoutMs()
        {
            return dataBufferWaitTimeoutMs;
        }

        public void SetDataBufferWaitTimeoutMs(int timeoutMs)
        {
            dataBufferWaitTimeoutMs = timeoutMs;
            // Applied at once if the controller exists; otherwise GetDriver applies the stored
            // value when it creates one.
            if (dataController != null)
            {
                dataController.BufferWaitTimeoutMs = timeoutMs;
            }
        }

        /// <summary>
        /// A log line of the stack: into the log file and to LogMessageEvent and GattResponse.
        /// </summary>
        private void Log(string line)
        {
            if (logLevel == LogOff)
            {
                return;
            }
            // Trace can call in from several threads, and CloseLogFile closes the writer under the
            // same lock, so a line is never written to a closed file.
            lock (logListener)
            {
                if (logFile == null)
                {
                    // Opened lazily in append mode with AutoFlush, so each line reaches the disk
                    // at once. After CloseLogFile the next line reopens the same path and appends
                    // to it.
                    logFile = new StreamWriter(logFilePath, true) { AutoFlush = true };
                }
                logFile.WriteLine(line);
            }
            // Queued for the Python callback, while gattResponse gets the line right away on the
            // logging thread.
            Raise(() => { if (LogMessageEvent != null) LogMessageEvent(line); });
            gattResponse.LogMessage(line);
        }

        private void CloseLogFile()
        {
            lock (logListener)
            {
                if (logFile != null)
                {
                    logFile.Close();
                    // Cleared so the next Log call opens the file again.
                    logFile = null;
                }
            }
        }

        /// <summary>
        /// Takes the stack's log (Debugging writes to Trace) while the engine is open.
        /// </summary>
        private class LogListener : TraceListener
        {
            private readonly MasterAPI owner;

            public LogListener(MasterAPI owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Write and WriteLine both pass the text to Log, which writes it as a whole line, so
            /// fragments sent through Write become separate lines.
            /// </summary>
            public override void Write(string message)
            {
                owner.Log(message);
            }

            public override void WriteLine(string message)
            {
                owner.Log(message);
            }
        }
        #endregion

        #region Device
        /// <summary>
        /// Lists the serial numbers of the J-Link probes that have a serial port.
        /// </summary>
        public IList<string> EnumerateUsb(int deviceType)
        {
            var serialNumbers = new List<string>();
            // Creates the driver on first use. Each device's Description is reported as its serial
            // number, and Open matches on the same field.
            foreach (HciDevice device in GetDriver().GetDevices())
            {
                serialNumbers.Add(device.Description);
            }
            return serialNumbers;
        }

        /// <summary>
        /// Opens the probe with the given serial number and resets its controller.
        /// </summary>
        public void Open(string usbSerialNumber)
        {
            // Exact text match against the Description values listed by EnumerateUsb.
            HciDevice device = GetDriver().GetDevices().Find(d => d.Description == usbSerialNumber);
            if (device == null)
            {
                throw new ArgumentException(string.Format("No master emulator with serial number {0} found.", usbSerialNumber));
            }
            // GetDriver in the line above guarantees that driver is not null here.
            driver.Open(device);
            // The listener is added before ResetController so that the reset's log lines reach the
            // file and the callbacks.
            Trace.Listeners.Add(logListener);
            ResetController();
            Debugging.Entry(string.Format("Master emulator {0} opened on {1}", usbSerialNumber, device.Identifier));
        }

        public void Close()
        {
            if (!IsOpen())
            {
                return;
            }
            // Failures while disconnecting or stopping the scan are logged and swallowed, so the
            // driver is still closed.
            try
            {
                Disconnect();
                StopDeviceDiscovery();
            }
            catch (Exception e)
            {
                Debugging.Entry(e.Message);
            }
            // The finally block removes the listener, closes the log file and reports idle even if
            // driver.Close throws.
            try
            {
                driver.Close();
            }
            finally
            {
                running = false;
                Trace.Listeners.Remove(logListener);
                CloseLogFile();
                gattResponse.StateChange(GattResponse.State.StateIdle);
            }
        }

        /// <summary>
        /// Resets the probe's chip and its controller; closes the log file.
        /// </summary>
        public void Reset()
        {
            CheckOpen();
            // Resets the chip first, then the controller state through ResetController, which
            // clears the flags and rereads the buffer size and own address.
            driver.Reset();
            ResetController();
            CloseLogFile();
        }

        public string ReadBDAddress()
        {
            try
            {
                // Any failure, including not being open, yields an empty string instead of an
                // exception.
                CheckOpen();
                ReadOwnAddress();
                return ownAddress.ToString();
            }
            catch (Exception e)
            {
                Debugging.Entry(string.Format("Could not read the device address: {0}", e.Message));
                return string.Empty;
            }
        }

        /// <summary>
        /// Gives the controller a new public address (the vendor set-address command).
        /// </summary>
        public void SetBDAddress(string address)
        {
            CheckOpen();
            // Parse rejects malformed text before any command is sent; the address is then read
            // back so ownAddress matches the controller.
            hci.NrfSetBDAddr(WbDeviceAddress.Parse(address));
            ReadOwnAddress();
        }

        /// <summary>
        /// The HCI driver under the engine: the main window reads advertising reports from it and sends its own
        /// advertising and connection commands through it.
        /// </summary>
        public HciJLinkDriver Driver
        {
            get { return GetDriver(); }
        }

        private HciJLinkDriver GetDriver()
        {
            // Built once. The HciEvent handler is attached only here, so it is never attached
            // twice.
            if (driver == null)
            {
                driver = new HciJLinkDriver(serialPort);
                driver.HciEvent += OnHciEvent;
                hci = new Hci(driver);
                dataController = new HciDataController(driver);
                dataController.BufferWaitTimeoutMs = dataBufferWaitTimeoutMs;
            }
            return driver;
        }

        private void ResetController()
        {
            // Flags are cleared before HciReset without raising DisconnectedEvent, so a link lost
            // through a reset produces no disconnect callback.
            discovering = false;
            connected = false;
            hci.HciReset();
            hci.HciReadBufferSize();
            ReadOwnAddress();
            gattResponse.StateChange(GattResponse.State.StateIdle);
        }

        private void OnHciEvent(object sender, bool interruptTriggered, byte[] packet, HciEvent hciEvent, HciDataPacket dataPacket)
        {
            // Dispatches on the event's runtime type; any other event type is ignored here.
            if (hciEvent is HciAdvPacketReportEvent)
            {
                OnAdvertisingReport((HciAdvPacketReportEvent)hciEvent);
            }
            else if (hciEvent is HciLLConnectionCreatedEvent)
            {
                OnConnectionCreated((HciLLConnectionCreatedEvent)hciEvent);
            }
            else if (hciEvent is HciLLConnectionTerminationEvent)
            {
                OnConnectionTerminated((HciLLConnectionTerminationEvent)hciEvent);
            }
            else if (hciEvent is HciConnectionParametersUpdateCompleteEvent)
            {
                // Parameter updates are only logged; no callback is raised for them.
                var update = (HciConnectionParametersUpdateCompleteEvent)hciEvent;
                Debugging.Entry(string.Format("Connection parameters now: interval {0}ms, latency {1}, timeout {2}ms",
                    update.GetConnIntervalMs(), update.GetConnLatency(), update.GetConnTimeoutMs()));
            }
        }
        #endregion

        #region Discovery
        public bool StartDeviceDiscovery(PythonDictionary scanParameters)
        {
            CheckOpen();
            if (discovering)
            {
                throw new InvalidOperationException("Device discovery is already ongoing.");
            }
            // Any scanType other than the active value gives a passive scan.
            bool active = Convert.ToInt32(scanParameters["scanType"]) == (int)hci_coder.btle_scan_types_t.BTLE_SCAN_TYPE_ACTIVE;
            // Scan interval and window are read as milliseconds and may be fractional.
            double intervalMs = Convert.ToDouble(scanParameters["scanInterval"]);
            double windowMs = Convert.ToDouble(scanParameters["scanWindow"]);
            // Cleared before scanning so devices from a previous discovery do not count toward
            // MaxDevicesFound.
            lock (devicesFound)
            {
                devicesFound.Clear();
            }
            hci.HciSetScanParameters(active, (byte)hci_coder.btle_address_type_t.PUBLIC, intervalMs, windowMs, 0);
            hci.HciWriteScanMode(true);
            // Set only after scanning is enabled, so reports that arrive before this line are
            // dropped by OnAdvertisingReport.
            discovering = true;
            gattResponse.StateChange(GattResponse.State.StateScanning);
            return true;
        }

        public bool StopDeviceDiscovery()
        {
            // Returns false when idle, which lets Close and Connect call it unconditionally.
            if (!discovering)
            {
                return false;
            }
            // Cleared before scanning is disabled so that late reports are ignored.
            discovering = false;
            hci.HciWriteScanMode(false);
            gattResponse.StateChange(GattResponse.State.StateIdle);
            return true;
        }

        /// <summary>
        /// Discovers for the given seconds, or until MaxDevicesFound devices are found or discovery is stopped.
        /// </summary>
        /// <returns>Each device's address, with its address type and advertising data by DeviceInfoType.</returns>
        public PythonDictionary DeviceDiscovery(int durationSeconds, PythonDictionary scanParameters)
        {
            // Throws if a discovery is already running.
            StartDeviceDiscovery(scanParameters);
            var stopwatch = Stopwatch.StartNew();
            // Polls every 10 ms until a stop from another thread, the time limit, or five devices.
            // For example, 3 seconds gives a limit of 3000 ms; zero or a negative duration ends
            // almost at once. The 1000L keeps the product from overflowing int.
            while (discovering && stopwatch.ElapsedMilliseconds < durationSeconds * 1000L && CountDevicesFound() < MaxDevicesFound)
            {
                Thread.Sleep(10);
            }
            StopDeviceDiscovery();
            var devices = new PythonDictionary();
            lock (devicesFound)
            {
                foreach (KeyValuePair<string, PythonDictionary> device in devicesFound)
                {
                    // Copies keep later reports from changing dictionaries the caller holds.
                    devices[device.Key] = CopyDeviceInfo(device.Value);
                }
            }
            return devices;
        }

        private int CountDevicesFound()
        {
            lock (devicesFound)
            {
                return devicesFound.Count;
            }
        }

        private void OnAdvertisingReport(HciAdvPacketReportEvent report)
        {
            if (!discovering)
            {
                return;
            }
            // Only the first report in the event (index 0) is read.
            string address = report.GetDeviceAddress(0).ToString();
            PythonDictionary newDevice = null;
            lock (devicesFound)
            {
                PythonDictionary info;
                // A new address gets a fresh dictionary; a known one is updated in place, and
                // later values for a key replace earlier ones.
                if (!devicesFound.TryGetValue(address, out info))
                {
                    info = new PythonDictionary();
                    devicesFound[address] = info;
                    newDevice = info;
                }
                info["AddressType"] = (int)report.GetAddressType(0);
                // A report without advertising data only refreshes AddressType.
                foreach (AdvPacketData adData in report.GetAdvPacketData(0) ?? new List<AdvPacketData>())
                {
                    AddDeviceInfo(info, adData);
                }
                if (newDevice != null)
                {
                    // Snapshot taken inside the lock, so the callback sees the device as it was
                    // after this first report.
                    newDevice = CopyDeviceInfo(info);
                }
            }
            if (newDevice != null)
            {
                // Raised only for the first report of each address in a discovery; later reports
                // update the table silently.
                Raise(() => { if (DeviceDiscoveredEvent != null) DeviceDiscoveredEvent(new PythonTuple(new object[] { address, newDevice })); });
            }
        }

        /// <summary>
        /// Keys an advertising data item by its AD type (Obnodor.DeviceInfoType): a shortened name counts as the
        /// local name unless the complete one is known; the slave connection interval range gives its minimum
        /// and, 0x100 above, its maximum, in milliseconds.
        /// </summary>
        private static void AddDeviceInfo(PythonDictionary info, AdvPacketData adData)
        {
            int type = (int)adData.GetPacketType();
            switch (adData.GetPacketType())
            {
                case AdvPacketDataType.ShortenedLocalName:
                    // Stored under the CompleteLocalName key, but skipped if that key is already
                    // there. A complete name, or an earlier shortened one, therefore stays, while
                    // a complete name arriving later overwrites a shortened one.
                    type = (int)AdvPacketDataType.CompleteLocalName;
                    if (info.ContainsKey(type))
                    {
                        return;
                    }
                    break;
                case AdvPacketDataType.SlaveConnectionIntervalRange:
                    // Two 16-bit values at content offsets 0 and 2 give the minimum and maximum,
                    // stored as invariant-culture strings; for a type value t the maximum goes
                    // under t + 256.
                    info[type] = PackUnpack.ConvertConnIntervalToMs(adData.Content.GetUshort(0)).ToString(CultureInfo.InvariantCulture);
                    info[type + 0x100] = PackUnpack.ConvertConnIntervalToMs(adData.Content.GetUshort(2)).ToString(CultureInfo.InvariantCulture);
                    return;
            }
            // Other AD types are stored as their content text, and a later item of the same type
            // replaces the earlier one.
            info[type] = adData.GetContentAsString();
        }

        private static PythonDictionary CopyDeviceInfo(PythonDictionary info)
        {
            // Shallow copy; the values stored in this code are ints and strings.
            var copy = new PythonDictionary();
            foreach (KeyValuePair<object, object> item in (IDictionary<object, object>)info)
            {
                copy[item.Key] = item.Value;
            }
            return copy;
        }
        #endregion

        #region Connection
        /// <summary>
        /// Connects as central (role 1, the only one) and waits for the link.
        /// </summary>
        /// <param name="connectionParameters">addressTypePeer, scanInterval, scanWindow, connIntervalMin,
        /// connIntervalMax, connLatency and connTimeout, in controller units.</param>
        /// <returns>True once connected; false if the link did not come up.</returns>
        public bool Connect(string peerAddress, int role, PythonDictionary connectionParameters)
        {
            CheckOpen();
            // Already connected: returns false without sending a command.
            if (connected)
            {
                return false;
            }
            // Stops scanning first; this does nothing when no scan is running.
            StopDeviceDiscovery();
            // Reset before the command so that a signal left over from an earlier event cannot end
            // the wait.
            connectionChanged.Reset();
            gattResponse.StateChange(GattResponse.State.StateConnecting);
            hci.HciCreateLLConnection(
                (ushort)Convert.ToInt32(connectionParameters["scanInterval"]),
                (ushort)Convert.ToInt32(connectionParameters["scanWindow"]),
                0,
                (byte)Convert.ToInt32(connectionParameters["addressTypePeer"]),
                WbDeviceAddress.Parse(peerAddress),
                (byte)hci_coder.btle_address_type_t.PUBLIC,
                (ushort)Convert.ToInt32(connectionParameters["connIntervalMin"]),
                (ushort)Convert.ToInt32(connectionParameters["connIntervalMax"]),
                (ushort)Convert.ToInt32(connectionParameters["connLatency"]),
                (ushort)Convert.ToInt32(connectionParameters["connTimeout"]),
                0, 0, 0);
            // On timeout the connection attempt is cancelled, then the code waits again for the
            // controller's outcome; a created event with an error status also sets
            // connectionChanged.
            if (!connectionChanged.WaitOne(EventTimeoutMs))
            {
                Debugging.Entry(string.Format("No connection to {0}; connecting cancelled.", peerAddress));
                hci.HciStopLLConnectionCreation();
                connectionChanged.WaitOne(EventTimeoutMs);
            }
            if (!connected)
            {
                gattResponse.StateChange(GattResponse.State.StateIdle);
            }
            // Returns the flag itself, so a link that came up during the second wait still counts
            // as connected.
            return connected;
        }

        /// <summary>
        /// Terminates the link and waits for it to end.
        /// </summary>
        /// <returns>True if the request was sent; false when not connected.</returns>
        public bool Disconnect()
        {
            if (!connected)
            {
                return false;
            }
            connectionChanged.Reset();
            hci.HciTerminateLLConnection(connectionHandle);
            // Waits up to 5 seconds but returns true whether or not the termination event arrived
            // in time.
            connectionChanged.WaitOne(EventTimeoutMs);
            return true;
        }

        /// <summary>
        /// Asks the controller for new connection parameters (connInterval and connTimeout in ms).
        /// </summary>
        public bool UpdateConnParams(PythonDictionary connectionParameters)
        {
            // Reads connInterval and connTimeout as milliseconds and connLatency as a count.
            return UpdateConnParams(Convert.ToDouble(connectionParameters["connInterval"]),
                Convert.ToInt32(connectionParameters["connLatency"]),
                Convert.ToDouble(connectionParameters["connTimeout"]));
        }

        /// <summary>
        /// The same, with plain arguments, as the main window's script command gives them.
        /// </summary>
        public bool UpdateConnParams(double connIntervalMs, int connLatency, double connTimeoutMs)
        {
            CheckOpen();
            if (!connected)
            {
                return false;
            }
            const double minimumEventLengthMs = 0.625;
            // connIntervalMs is passed twice, and 0.625 ms goes in the position between the
            // timeout and the second interval.
            hci.HciUpdateLLConnectionParameters(connectionHandle, connIntervalMs, connLatency, connTimeoutMs,
                minimumEventLengthMs, connIntervalMs);
            return true;
        }

        /// <summary>
        /// Sets the data channels in use: bit n is channel n (37 bits).
        /// </summary>
        public bool UpdateChannelMap(long channelMap)
        {
            CheckOpen();
            // The low five bytes, most significant first, as Hci takes them.
            hci.HciSetHostChannelClassification(PackUnpack.GetByteArray((ulong)channelMap).Take(5).Reverse().ToArray());
            return true;
        }

        public int ReadRssi()
        {
            CheckOpen();
            if (!connected)
            {
                throw new InvalidOperationException("Not connected.");
            }
            // The returned event is cast to HciReadRssiEvent and its Rssi value is returned.
            return ((HciReadRssiEvent)hci.HciReadRssi(connectionHandle)).Rssi;
        }

        /// <summary>
        /// Answers the peer's connection parameter update request (ConnectionUpdateRequestEvent).
        /// </summary>
        /// <param name="response">0 accepted, 1 rejected.</param>
        public void SendConnectionUpdateResponse(int identifier, int response)
        {
            // Checks only the connected flag; the response goes out on the current link's l2cap.
            if (!connected)
            {
                throw new InvalidOperationException("Not connected.");
            }
            var updateResponse = new L2capConnectionParameterUpdateResponse();
            updateResponse.Identifier = (byte)identifier;
            // The integer is cast straight to L2capConnectionParameterUpdateResult.
            updateResponse.Result = (L2capConnectionParameterUpdateResult)response;
            l2cap.Send(updateResponse);
        }

        private void OnConnectionCreated(HciLLConnectionCreatedEvent created)
        {
            // A failed attempt still sets connectionChanged so Connect stops waiting; connected
            // stays false.
            if (created.GetStatus() != hci_coder.btle_status_codes_t.BTLE_NO_ERROR)
            {
                Debugging.Entry(string.Format("Connection not established: {0}", created.GetStatus()));
                connectionChanged.Set();
                return;
            }
            connectionHandle = created.GetConnectionID();
            // An L2cap, and the AttEngine on it, listen to the driver for good: one per handle, used again.
            Tuple<L2cap, AttEngine, Gatt> link;
            if (!links.TryGetValue(connectionHandle, out link))
            {
                var newL2cap = new L2cap(connectionHandle, driver, dataController);
                // The guard forwards signaling only while this L2cap is the current link, so
                // stacks kept for earlier handles stay silent.
                newL2cap.SignalingEvent += sdu => { if (l2cap == newL2cap) OnSignaling(sdu); };
                // Every link's AttEngine is built over the local database returned by GetLocalDb.
                var newAttEngine = new AttEngine(newL2cap, GetLocalDb(), new SduTimer());
                link = Tuple.Create(newL2cap, newAttEngine, new Gatt(newAttEngine));
                links[connectionHandle] = link;
            }
            l2cap = link.Item1;
            attEngine = link.Item2;
            gatt = link.Item3;
            // Runs after the link stack is selected and before connected is set or ConnectedEvent
            // is queued.
            StartSecurity(created);
            // Set before connectionChanged so that Connect reads true when it wakes.
            connected = true;
            Debugging.Entry(string.Format("Connected to 0x{0}", created.GetPeerAddress()));
            Raise(() => { if (ConnectedEvent != null) ConnectedEvent(); });
            gattResponse.StateChange(GattResponse.State.StateConnected);
            connectionChanged.Set();
        }

        private void OnConnectionTerminated(HciLLConnectionTerminationEvent terminated)
        {
            // Terminations for another handle, or arriving while not connected, are ignored.
            if (!connected || terminated.GetConnectionID() != connectionHandle)
            {
                return;
            }
            connected = false;
            // Captured in a local so the queued lambda uses this event's reason.
            int reason = (int)terminated.GetReason();
            Debugging.Entry(string.Format("Disconnected: reason 0x{0:X2}", reason));
            Raise(() => { if (DisconnectedEvent != null) DisconnectedEvent(reason); });
            gattResponse.StateChange(GattResponse.State.StateIdle);
            connectionChanged.Set();
        }

        private void OnSignaling(L2capSdu sdu)
        {
            // Only connection parameter update requests are handled; other signaling packets are
            // dropped here.
            var request = sdu as L2capConnectionParameterUpdateRequest;
            if (request == null)
            {
                return;
            }
            // The fields are copied to locals before queuing, so the callback does not read the
            // request object later.
            int identifier = request.Identifier;
            double intervalMinMs = request.GetIntervalMinMs();
            double intervalMaxMs = request.GetIntervalMaxMs();
            int latency = request.SlaveLatency;
            int timeoutMs = request.GetTimeoutMs();
            Debugging.Entry(request.ToString());
            Raise(() =>
            {
                if (ConnectionUpdateRequestEvent != null)
                {
                    // Tuple order is identifier, minimum and maximum interval in ms, latency, then
                    // timeout in ms converted to double.
                    ConnectionUpdateRequestEvent(new PythonTuple(new object[] { identifier, intervalMinMs, intervalMaxMs, latency, (double)timeoutMs }));
                }
            });
            // gattResponse gets the same request at once on the event thread, with the timeout
            // still as an integer.
            gattResponse.ConnectionUpdateRequest(identifier, intervalMinMs, intervalMaxMs, latency, timeoutMs);
        }
        #endregion
    }
}
