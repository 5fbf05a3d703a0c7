/*
 * Adapts the H4 serial driver to boards reached through J-Link probes. Devices are found by
 * opening the nrfjprog library, listing probe serial numbers, and mapping each one to its COM port
 * through SeggerComport. The decimal serial is kept as the device description, so Reset can map
 * the current port back to its probe and pin-reset the target through nrfjprog. The library stays
 * open for one operation at a time, under a static lock shared by every instance.
 */
using System;
using System.Collections.Generic;
using UlpbtUtils;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;


namespace Ulpbt
{
    public class HciJLinkDriver : HciH4Driver
    {
        /// <summary>
        /// Set by the second constructor or taken from NrfjprogWrapper.GetInstance; every library
        /// call goes through it.
        /// </summary>
        private NrfjprogWrapper nrfjprog=null;
        private readonly int jlinkArmVid = 0x1366;
        private readonly int jlinkArmPid = 0x105;
        /// <summary>
        /// Cached once found. Empty means no path has been found yet.
        /// </summary>
        private string jlinkArmDllPath = string.Empty;

        /// <summary>
        /// Extracts the embedded libraries and fetches the shared wrapper. The other constructor
        /// takes a ready wrapper and extracts nothing.
        /// </summary>
        public HciJLinkDriver(UlpbtSerialPort serialPort)
            : base(serialPort)
        {
            Initialize();
            InitializeNrfjprog();
        }

        public HciJLinkDriver(UlpbtSerialPort serialPort,NrfjprogWrapper nrfjprog) : 
            base(serialPort)
        {
            Initialize();
            this.nrfjprog = nrfjprog;
        }

        /// <summary>
        /// Both constructors call this, so an override in a derived class runs before that class's
        /// own constructor body. Turning DTR on is the only setup here.
        /// </summary>
        protected virtual void Initialize()
        {
            EnableDtr(serialPort);
        }

        private void EnableDtr(UlpbtSerialPort serialPort)
        {
            serialPort.DtrEnabled = true;
        }

        /// <summary>
        /// Writes the three embedded resources, each named "Ulpbt." plus its file name, out through
        /// EmbeddedDll. Only the nrfjprog path is returned, and InitializeNrfjprog checks it.
        /// </summary>
        private string ExtractNrfjprogDlls()
        {
            var nrfjprogDll="nrfjprog.dll";
            var msvcr100Dll="msvcr100.dll";
            var msvcp100Dll="msvcp100.dll";
            var nrfjprogDllResource=string.Format("Ulpbt.{0}",nrfjprogDll);
            var msvcr100DllResource=string.Format("Ulpbt.{0}",msvcr100Dll);
            var msvcp100DllResource=string.Format("Ulpbt.{0}",msvcp100Dll);
            var assembly=System.Reflection.Assembly.GetExecutingAssembly();
            var nrfDllPath = EmbeddedDll.ExtractEmbeddedDlls(nrfjprogDll, nrfjprogDllResource, assembly);
            EmbeddedDll.ExtractEmbeddedDlls(msvcr100Dll, msvcr100DllResource, assembly);
            EmbeddedDll.ExtractEmbeddedDlls(msvcp100Dll, msvcp100DllResource, assembly);
            return nrfDllPath;
        }

        /// <summary>
        /// Throws ArgumentException when the path is empty. Otherwise the path is set on
        /// NrfjprogWrapper before GetInstance is called.
        /// </summary>
        private void InitializeNrfjprog()
        {
            var nrfjprogPath = ExtractNrfjprogDlls();
            if (nrfjprogPath == string.Empty)
            {
                throw new ArgumentException("Could not find nrfjprog path.");
            }
            LogDllVersion(nrfjprogPath);
            NrfjprogWrapper.NrfjprogDllPath = nrfjprogPath;
            nrfjprog = NrfjprogWrapper.GetInstance();
        }

        /// <summary>
        /// Looks up the path only while jlinkArmDllPath is empty, so an empty result is retried on
        /// the next call and a found path is reused.
        /// </summary>
        private void LoookupJlinkArmDllPath()
        {
            var isSet=jlinkArmDllPath!=string.Empty;
            if (isSet)
            {
                return;
            }
            var jlinkArmDllDefaultPath = AccessorMethods.GetJlinkArmLibraryPath(45007);
			jlinkArmDllPath = jlinkArmDllDefaultPath;
            LogDllVersion(jlinkArmDllPath);
        }

        private static void LogDllVersion(string path)
        {
            try
            {
                string dllname = Path.GetFileName(path);
                string version = AccessorMethods.GetDllVersion(path);
                Debugging.Entry(string.Format("{0} {1}", dllname, version));
            }
            catch
            {
                //Only used for debug entry
            }
        }

        /// <summary>
        /// Opens nrfjprog's own library first, then resolves the J-Link library path and opens it
        /// through the wrapper. CloseNrfjprog closes them in reverse order.
        /// </summary>
        private void OpenNrfjprog()
        {
            nrfjprog.OpenNrfjprogDll();
            LoookupJlinkArmDllPath();
            nrfjprog.OpenDll(jlinkArmDllPath);
        }

        private void CloseNrfjprog()
        {
            nrfjprog.CloseDll();
            nrfjprog.CloseNrfjprogDll();
        }

        /// <summary>
        /// Only ports of connected probes are listed, identified by COM port name; GetDevicesNames
        /// draws on the same list.
        /// </summary>
        public override List<HciDevice> GetDevices()
        {
            List<HciDevice> jlinkDevices = GetJLinkDevices();
            return jlinkDevices;
        }

        public override List<string> GetDevicesNames()
        {
            var hciDevices = GetJLinkDevices();
            var names = new List<string>();
            foreach (HciDevice device in hciDevices)
            {
                names.Add(device.Identifier);
            }
            return names;
        }

        /// <summary>
        /// The library is open only while serial numbers are listed. The finally block closes it
        /// and releases the lock even if listing fails. Each serial becomes a decimal string
        /// (123456 gives "123456"), which is used to find its COM port and kept as the description.
        /// A probe with no port, or whose port the system does not list, is skipped.
        /// </summary>
        protected List<HciDevice> GetJLinkDevices()
        {
            ICollection<uint> serials;
            try
            {
                System.Threading.Monitor.Enter(lockObject);
                OpenNrfjprog();
                serials = nrfjprog.EnumUsbEmuSerialNumbers();
            }
            finally
            {
                CloseNrfjprog();
                System.Threading.Monitor.Exit(lockObject);
            }
            var devices = new List<HciDevice>();
            if (serials.Count == 0)
            {
                Debugging.DebugEntry("No JLink devices found.");
                return devices;
            }
            var seggerComport = new SeggerComport();
            var availablePorts = GetAvailableComPorts();
            foreach (uint sn in serials)
            {
                string usbSerial = string.Format("{0}", sn);
                string comPort = seggerComport.SerialNumberToComport(usbSerial);
                Debugging.DebugEntry(string.Format("{0} - {1}", usbSerial, comPort));
                if (comPort == string.Empty)
                {
                    continue;
                }
                if (!availablePorts.Contains(comPort))
                {
                    Debugging.Entry(string.Format("Serial port {0} for JLink device {1} could not be found. Try re-plugging the usb device.",comPort,usbSerial));
                    continue;
                }
                string description = string.Format("{0}", sn);
                var dev = new HciDevice(comPort,jlinkArmPid,jlinkArmVid,description);
                devices.Add(dev);
            }
            return devices;
        }

        /// <summary>
        /// If no probe is found for the current port, the reset is skipped with a log entry instead
        /// of an exception. When the port is open, buffered bytes in both directions are discarded
        /// before the reset.
        /// </summary>
        public override void Reset()
        {
            string comPort = serialPort.PortName;
            uint serial=0;
            try
            {
                serial = FindJLinkSerial(comPort);
            }
            catch (ArgumentException e)
            {
                Debugging.Entry(e.Message);
                return;
            }
            if (serialPort.IsOpen)
            {
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
            }
            ResetJLink(serial);
        }

        /// <summary>
        /// Under the shared lock: selects the probe by serial, pin-resets the target, halts it,
        /// runs FlushJLinkUart while it is halted, then lets it run again.
        /// </summary>
        private void ResetJLink(uint serial)
        {
            try
            {
                System.Threading.Monitor.Enter(lockObject);
                nrfjprog.OpenNrfjprogDll();
                OpenNrfjprog();
                nrfjprog.SelectEmu(serial);
                nrfjprog.PinReset();
                nrfjprog.Halt();
                FlushJLinkUart();
                nrfjprog.Go();
            }
            finally
            {
                nrfjprog.CloseDll();
                System.Threading.Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Writes pinMask to the two addresses held in the locals, then waits 100 ms. Within this
        /// class it runs only while the target is halted.
        /// </summary>
        private void FlushJLinkUart()
        {
            uint GPIO_DIRSET = 0x50000518;
            uint GPIO_OUTCLR = 0x5000050C;
            uint pinMask = 0x101;
            nrfjprog.UncheckedWriteU32(GPIO_DIRSET, pinMask);
            nrfjprog.UncheckedWriteU32(GPIO_OUTCLR, pinMask);
            System.Threading.Thread.Sleep(100);
        }

        /// <summary>
        /// Lists devices again, so it takes the shared lock, and parses the decimal serial kept in
        /// Description. A missing port and an unparsable serial both throw ArgumentException, which
        /// Reset catches.
        /// </summary>
        private uint FindJLinkSerial(string comPort)
        {
            var devices = GetDevices();
            foreach (HciDevice device in devices)
            {
                if (device.Identifier == comPort)
                {
                    string strSerial = device.Description;
                    uint resultSerial;
                    bool result=uint.TryParse(strSerial, out resultSerial);
                    if (!result)
                    {
                        throw new ArgumentException("Not valid serial: {0}", strSerial);
                    }
                    return resultSerial;
                }
            }
            throw new ArgumentException(string.Format("No serial found for comport {0}", comPort));
        }

        /// <summary>
        /// Static, so library access is serialised across every driver instance, not per object.
        /// </summary>
        private static object lockObject = new object();

    }
}
