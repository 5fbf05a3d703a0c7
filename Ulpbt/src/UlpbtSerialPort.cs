/*
 * Wraps System.IO.Ports.SerialPort behind virtual members so a test double can replace opening,
 * closing, reading, writing and the byte count, while the settings properties pass straight
 * through to the inner port. Open subscribes the port's DataReceived to OnDataReceived, which
 * re-raises it as the parameterless UlpbtSerialDataReceived event; on Mono a background thread
 * polls for waiting bytes and raises the same event. Close unsubscribes before closing.
 * GetPortNames merges the system's port names with Linux pseudo-terminals and keeps only
 * serial-looking names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace Ulpbt
{
    public class UlpbtSerialPort : IDisposable
    {
        private SerialPort serialPort;
        private bool _isOpen = false;
        private Thread pollThread;

        public string PortName
        {
            get
            {
                return serialPort.PortName;
            }
            set
            {
                serialPort.PortName = value;
            }
        }

        public int BaudRate
        {
            get
            {
                return serialPort.BaudRate;
            }
            set
            {
                serialPort.BaudRate = value;
            }
        }

        public Parity Parity
        {
            get
            {
                return serialPort.Parity;
            }
            set
            {
                serialPort.Parity = value;
            }
        }

        public int DataBits
        {
            get
            {
                return serialPort.DataBits;
            }
            set
            {
                serialPort.DataBits = value;
            }
        }

        public StopBits StopBits
        {
            get
            {
                return serialPort.StopBits;
            }
            set
            {
                serialPort.StopBits = value;
            }
        }

        public Handshake Handshake
        {
            get
            {
                return serialPort.Handshake;
            }
            set
            {
                serialPort.Handshake = value;
            }
        }

        public bool DtrEnabled
        {
            get
            {
                return serialPort.DtrEnable;
            }
            set
            {
                serialPort.DtrEnable = value;
            }
        }

        public int ReadTimeout
        {
            get
            {
                return serialPort.ReadTimeout;
            }
            set
            {
                serialPort.ReadTimeout = value;
            }
        }

        public int WriteTimeout
        {
            get
            {
                return serialPort.WriteTimeout;
            }
            set
            {
                serialPort.WriteTimeout = value;
            }
        }

        public int ReadBufferSize
        {
            get
            {
                return serialPort.ReadBufferSize;
            }
            set
            {
                serialPort.ReadBufferSize = value;
            }
        }

        public int WriteBufferSize
        {
            get
            {
                return serialPort.WriteBufferSize;
            }
            set
            {
                serialPort.WriteBufferSize = value;
            }
        }

        /// <summary>
        /// A proxy to the SerialPort property IsOpen.
        /// </summary>
        public virtual bool IsOpen
        {
            get
            {
                // Refreshes the field from the inner port on every read, so in this class a value
                // given to the protected setter is overwritten by the next get; only an override,
                // such as DummyUlpbtSerialPort's, makes the setter matter.
                _isOpen = serialPort.IsOpen;
                return _isOpen;
            }
            protected set
            {
                _isOpen = value;
            }
        }

        #region Constructors

        public UlpbtSerialPort()
        {
            serialPort = new SerialPort();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the inner port exists before PortName
        /// forwards to it.
        /// </summary>
        public UlpbtSerialPort(string portName) : this()
        {
            PortName = portName;
        }

        public UlpbtSerialPort(string portName, int baudRate) : this()
        {
            PortName = portName;
            this.BaudRate = baudRate;
        }

        #endregion

        #region Methods

        #region Open, Close, Dispose

        public virtual void Open()
        {
            serialPort.Open();
            // Empties both buffers right after opening so bytes left from before the open are not
            // reported as new data.
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            // Removing before adding keeps exactly one subscription even when Open is called again
            // without Close, so each arrival raises the event once.
            serialPort.DataReceived -= new SerialDataReceivedEventHandler(OnDataReceived);
            serialPort.DataReceived += new SerialDataReceivedEventHandler(OnDataReceived);
            // Mono's SerialPort never raises DataReceived, so there a thread watches for arriving bytes.
            if (Type.GetType("Mono.Runtime") != null)
            {
                pollThread = new Thread(PollDataReceived);
                pollThread.IsBackground = true;
                pollThread.Start();
            }
        }

        /// <summary>
        /// Raises the data event while bytes wait, until the port closes or is opened again.
        /// </summary>
        private void PollDataReceived()
        {
            // The thread check ends an older poller once a later Open has replaced pollThread, so
            // repeated opens leave only one loop running.
            while (serialPort.IsOpen && pollThread == Thread.CurrentThread)
            {
                int bytesWaiting = 0;
                try
                {
                    bytesWaiting = serialPort.BytesToRead;
                }
                catch (Exception)
                {
                    // The port closed between the check and the call.
                }
                if (bytesWaiting > 0)
                {
                    // Fires on every pass while bytes remain, so the event repeats after each
                    // one-millisecond sleep until a handler reads them.
                    OnDataReceived(serialPort, null);
                }
                Thread.Sleep(1);
            }
        }

        public virtual void Close()
        {
            // Unsubscribes first so no event reaches handlers while the buffers are cleared and
            // the port closes; the Mono poller stops on its own once IsOpen turns false.
            serialPort.DataReceived -= new SerialDataReceivedEventHandler(OnDataReceived);
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            serialPort.Close();
        }

        public void Dispose()
        {
            serialPort.Dispose();
        }

        #endregion

        /// <summary>
        /// 
        /// Proxy to the static member GetPortNames().
        /// 
        /// </summary>
        /// <returns>
        /// 
        /// A sorted list of the legal "COM" ports in the system.
        /// 
        /// </returns>
        public virtual List<string> GetPortNames()
        {
            string[] portNamesArray = SerialPort.GetPortNames();
            List<string> portNamesList = new List<string>(portNamesArray);
            // On Linux the ports are /dev/tty*, and pseudo-terminals (as the stand-in device's) /dev/pts/N.
            if (Directory.Exists("/dev/pts"))
            {
                portNamesList.AddRange(Directory.GetFiles("/dev/pts"));
            }
            // Matching ignores case, so "com3" is kept, and names without a port prefix are dropped.
            List<string> comPortNamesList = portNamesList.FindAll(StartsWithCom);
            // Sorts with the default string comparer, character by character rather than by port
            // number, so "COM10" comes before "COM3".
            comPortNamesList.Sort();
            return comPortNamesList;
        }

        private bool StartsWithCom(string name)
        {
            // "/dev/tty" and "/dev/pts/" are matched case-sensitively, and a pts entry counts only
            // when it ends in a digit, so "/dev/pts/3" is kept and "/dev/pts/ptmx" dropped; the
            // prefix guarantees the name is long enough to index its last character.
            if (name.StartsWith("COM", true, null) || name.StartsWith("/dev/tty")
                || (name.StartsWith("/dev/pts/") && char.IsDigit(name[name.Length - 1])))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A proxy to the SerialPort method Read().
        /// </summary>
        public virtual int Read(byte[] buffer, int offset, int count)
        {
            // SerialPort.Read may return fewer bytes than count, so callers must use the returned
            // number rather than count.
            int bytesRead = serialPort.Read(buffer, offset, count);
            return bytesRead;
        }

        /// <summary>
        /// A proxy to the SerialPort method Write().
        /// </summary>
        public virtual void Write(byte[] buffer, int offset, int count)
        {
            serialPort.Write(buffer, offset, count);
        }

        /// <summary>
        /// A proxy to the SerialPort property BytesToRead.
        /// </summary>
        public virtual int BytesToRead()
        {
            return serialPort.BytesToRead;
        }

        public void DiscardInBuffer()
        {
            serialPort.DiscardInBuffer();
        }

        public void DiscardOutBuffer()
        {
            serialPort.DiscardOutBuffer();
        }

        #endregion

        #region Events

        public virtual event UlpbtSerialDataReceivedEventHandler UlpbtSerialDataReceived;

        /// <summary>
        /// Drops the sender and the SerialDataReceivedEventArgs, so handlers learn only that data
        /// arrived and must ask BytesToRead how much; the null check makes arrivals with no
        /// subscriber harmless.
        /// </summary>
        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (UlpbtSerialDataReceived != null)
            {
                UlpbtSerialDataReceived();
            }
        }


        #endregion
    }
}
