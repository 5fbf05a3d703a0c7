using System;
using System.Collections.Generic;
using System.Threading;
using Tellalor;
using System.ComponentModel;
using UlpbtUtils;
using System.Runtime.InteropServices;


namespace WibreeSpi
{
    /// <summary>
    /// C# wrapper for the FTCSPI API. For more information about the API function parameters, please see the FTDI AN_135 document.
    /// This class utilizes the Tellalor connection system which makes it easy to connect directly via USB to multiple FTDI chips.
    /// 
    /// This class currently only accesses the FTCSPI part of the drivers. It uses the FTD2XX drivers only to look up information
    /// about the devices and make sure they are connected.
    /// </summary>
    public class FtcSpiImpl : SpiDevice
    {
        /// <summary>
        /// Bit masks on the low byte of the adapter's GPIO port; each matches the pin's bit
        /// position.
        /// </summary>
        private const byte PIN_SCK = 0x01;
        private const byte PIN_MOSI = 0x02;
        private const byte PIN_MISO = 0x04;
        private const byte PIN_CS = 0x08;
        private const byte PIN_SINT = 0x10;
        private const byte PIN_RESET = 0x20;
        private const byte PIN_PROG = 0x40;
        private const byte PIN_DEBUG = 0x80;

        /// <summary>
        /// Pins driven as outputs: clock, MOSI, chip select, reset and test-mode. MISO, SINT and
        /// DEBUG stay inputs. Value is 0x6B.
        /// </summary>
        private const byte DIRECTION = (byte)(PIN_SCK | PIN_MOSI | PIN_CS | PIN_RESET | PIN_PROG);


        #region private fields
        internal FT2232 ft2232;

        private bool isOpen = false;
        private Boolean msbFirst = true;
        /// <summary>
        /// Serialises write-then-read exchanges so one command's reply is never read by another
        /// caller.
        /// </summary>
        private Object ftdiLock = new Object();

        private int deviceNumber = -1;

        /// <summary>
        /// Byte values ORed into every GPIO write so reset stays at its idle level; set together by
        /// ResetIsActiveLow.
        /// </summary>
        private byte pinResetOn;
        private byte pinResetOff;

        private bool resetIsActiveLow;

        private bool spiWorkaroundEnabled { get; set; }
        #endregion


        #region properties
        public bool ResetIsActiveLow
        {
            get
            {
                bool retval;
                lock (this)
                {
                    retval = resetIsActiveLow;
                }
                return retval;
            }
            set
            {
                lock(this)
                {
                  resetIsActiveLow = value;

                  // Active low: 0 asserts reset and the pin bit releases it; active high is the
                  // reverse.
                  if (resetIsActiveLow)
                  {
                      pinResetOn = 0;
                      pinResetOff = PIN_RESET;
                  }
                  else
                  {
                      pinResetOn = PIN_RESET;
                      pinResetOff = 0;
                  }
                }
            }
        }

        /// <summary>
        /// Provides access to the byte order of SPI transactions with the BlueRadio. To be effective
        /// it must be set _BEFORE_ calling WriteRegister or ReadRegister.
        /// 
        /// true: MSB first
        /// false: LSB first
        /// </summary>
        public bool SpiEndiannessMSB { get; set; }
        #endregion


        #region constructors & destructors
        /// <summary>
        /// Constructor for this class. Any user wishing to use this class must specify the FT2232 instance defining the device
        /// they want to connect to. FT2232 instances can be created initializing the class:
        ///     
        ///     new FT2232(FT2232.DeviceType.Tellalor);
        ///     
        /// or the Tellalor instance can be requested.
        ///     
        ///     FT2232.getTellalor();
        /// </summary>
        /// <param name="ft2232">The ft2232 instance that defines the device to connect to. (ie. Tellalor)</param>
        /// <param name="isDataSentMsb">Defines the endianness of the data sent to the chip. True=MSB first, else LSB first.</param>
        public FtcSpiImpl(FT2232 ft2232, bool isDataSentMsb)
        {
            // Sets up the reset masks before any open, since setup() already writes pinResetOff.
            ResetIsActiveLow = true;
            this.ft2232 = ft2232;
            msbFirst = isDataSentMsb;
            SpiEndiannessMSB = isDataSentMsb;
            this.spiWorkaroundEnabled = true;
        }

        /// <summary>
        /// Constructor. Defaults to MSB first when sending data over the wire to the device.
        /// </summary>
        /// <param name="ft2232">The ft2232 instance that defines the device to connect to. (ie. Tellalor)</param>
        public FtcSpiImpl(FT2232 ft2232) : this(ft2232, true)
        {
        }

        /// <summary>
        /// Finalize method just makes sure everything is closed.
        /// </summary>
        ~FtcSpiImpl()
        {
            // Runs on the finalizer thread; Close can throw if the driver reports an error.
            try
            {
                Close();
            }
            catch { }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Error handler for FTD2xx driver return values. If the status variable is not zero (FT_OK) then isOpen is set to false and an Exception is thrown.
        /// </summary>
        /// <param name="status">The status returned from an FTD2xx function.</param>
        private void CheckStatus(FT2232.cFTD2xx.FT_STATUS status)
        {
            if( status != FT2232.cFTD2xx.FT_STATUS.FT_OK)
            {
                Type type = status.GetType();
                string statusAsString = Enum.GetName(type, status);
                // The last Win32 error may be stale; a "completed successfully" message is shown
                // as "None".
                Win32Exception e = new Win32Exception(Marshal.GetLastWin32Error());
                string errorString = e.Message;

                if (errorString.Contains("completed successfully"))
                {
                    errorString = "None";
                }

                // Marks the handle closed so the next Open() reopens it instead of returning
                // early.
                isOpen = false;
                throw new ApplicationException(String.Format("FTDI error: {0} LastWin32Error: {1}", statusAsString, errorString));
            }
        }

        /// <summary>
        /// Error handler for FTCSPI driver return values. If the status variable is not zero (FTC_OK) then isOpen is set to false and an Exception is thrown.
        /// </summary>
        /// <param name="status">The status returned from an FTCSPI function.</param>
        private void CheckStatus(FT2232.cFTCSPI.FTC_STATUS status)
        {
            if (status != FT2232.cFTCSPI.FTC_STATUS.FTC_OK)
            {
                Type type = status.GetType();
                string statusAsString = Enum.GetName(type, status);


                string errorString = "";
                ft2232.FTCSPI.GetErrorCodeString(status, ref errorString);

                // Same rule as the FTD2xx overload: any failure makes the next call reopen.
                isOpen = false;

                throw new ApplicationException(String.Format("FTDI error: {0} Message: {1}", statusAsString, errorString));
            }
        }
        #endregion

        #region SpiDevice implementation
        /// <summary>
        /// Looks up the number of device of any type currently connected to the host machine.
        /// </summary>
        /// <returns>The number of devices currently connected to the host machine.</returns>
        public uint GetNumberOfDevices()
        {
            uint number = 0;

            CheckStatus(FT2232.cFTD2xx.CreateDeviceInfoList(out number));

            return number;
        }

        /// <summary>
        /// Looks up the serial numbers of all devices connected to the host machine. An array of string objects is returned each
        /// containing the serial number.
        /// </summary>
        /// <returns>The array of strings containing the serial number.</returns>
        public string[] GetConnectedDeviceSerialNumbers()
        {
            string[] deviceNames = null;
            List<string> foundDevices = new List<string>();

            uint count = 0;
            // Rescan first so adapters plugged in since the last listing are counted.
            CheckStatus(FT2232.cFTD2xx.Rescan());
            CheckStatus(FT2232.cFTD2xx.CreateDeviceInfoList(out count));

            for (uint i = 0; i < count; i++)
            {
                string deviceSerial = "";
                CheckStatus(FT2232.cFTD2xx.GetDeviceSerial(i, out deviceSerial));
                // Entries with an empty serial are skipped, so the array can be shorter than the
                // device count.
                if (deviceSerial != "") foundDevices.Add(deviceSerial);
            }

            deviceNames = foundDevices.ToArray();

            return deviceNames;
        }

        /// <summary>
        /// Get Specific device description and location id.
        /// </summary>
        /// <param name="number">The device you are looking for, 0 to GetNumberOfDevices() - 1.</param>
        /// <param name="deviceName">The "description" of the USB device.</param>
        /// <param name="locationId">The "Location ID" that defines the port the device is plugged into.</param>
        public void GetDevice(uint number, out string deviceName, out uint locationId)
        {
            deviceName = "";
            locationId = 0;
            CheckStatus(ft2232.FTCSPI.GetDeviceNameLocID(number, ref deviceName, ref locationId));
        }

        /// <summary>
        /// Defines the Device you with to connect to based on a "connection" numbering scheme where
        /// a 0 is the first found Tellalor on the system, and 1 is the second, and so forth.
        /// 
        /// Note: this must be called _before_ the connection.Open() function is executed.
        /// </summary>
        /// <param name="deviceNumber">0 - GetNumberOfDevices-1</param>
        public void SetDeviceNumber(int deviceNumber)
        {
            // Close if connection is open
            if (isOpen) Close();
            this.deviceNumber = deviceNumber;
        }

        /// <summary>
        /// Open a connection to a Tellalor based on it's serial number. If open fails, makes sure port is closed to allow another connection attempt.
        /// </summary>
        /// <param name="serialNumber">The serial number that specifies which Tellalor to connect to.</param>
        public void Open(string serialNumber)
        {
            // Already open: returns at once, even if a different serial number is requested.
            if(isOpen) return;

            lock (this)
            {
                try
                {
                    // Empty serial opens by index, using deviceNumber; the default of -1 casts to
                    // uint.MaxValue.
                    if (serialNumber == String.Empty)
                    {
                        CheckStatus(ft2232.FTD2xx.Open((uint)deviceNumber));
                    }
                    else
                    {
                        CheckStatus(ft2232.FTD2xx.OpenEx2(serialNumber));
                    }
                }
                catch (Exception ex)
                {
                    // Closes whatever half-opened so a later attempt can open the port; close
                    // errors are ignored so the open error is rethrown.
                    try
                    {
                        ft2232.FTD2xx.Close();
                    }
                    catch { }

                    throw ex;
                }

                // Must be set before setup(), which returns at once while isOpen is false.
                isOpen = true;

                setup();
            }
        }

        /// <summary>
        /// This method just opens the FT2232 if it is not currently open.
        /// </summary>
        public void Open()
        {
            Open(String.Empty);
        }

        public void Open(int deviceNumber)
        {
            // The number is kept even if a handle is already open, in which case Open() does
            // nothing.
            this.deviceNumber = deviceNumber;
            Open();
        }

        /// <summary>
        /// Completes all initialization steps required to get SPI to function. This should only really need to be performed once.
        /// MSB/LSB mode is not chanegd by this function call.
        /// </summary>
        private void setup()
        {
            if (!isOpen) return;

            CheckStatus(ft2232.FTD2xx.ResetDevice());

            uint inTransferSize = 64; // If you read too slowly there is an assert inside ftdi driver
            uint outTransferSize = 64;
            CheckStatus(ft2232.FTD2xx.SetUSBParameters(inTransferSize, outTransferSize));

            byte eventChar = 0;
            byte eventCharEnable = 0;
            byte errorChar = 0;
            byte errorCharEnable = 0;
            CheckStatus(ft2232.FTD2xx.SetChars(eventChar, eventCharEnable, errorChar, errorCharEnable));

            uint readTimeout = 1000;
            uint writeTimeout = 1000;
            CheckStatus(ft2232.FTD2xx.SetTimeouts(readTimeout, writeTimeout));

            // 1 ms latency sends short MPSSE replies back at once instead of waiting for a full
            // USB packet.
            byte latency = 1;
            CheckStatus(ft2232.FTD2xx.SetLatencyTimer(latency));

            FT2232.cFTD2xx.FlowControl flowControl = 0;
            byte xonChar = 0;
            byte xoffChar = 0;
            CheckStatus(ft2232.FTD2xx.SetFlowControl(flowControl, xonChar, xoffChar));

            byte mask = DIRECTION;
            byte mode = 0x00;
            byte mpsseMode = 0x02;
            // Mode 0 resets the bit mode first; 0x02 then enables MPSSE with DIRECTION as outputs.
            CheckStatus(ft2232.FTD2xx.SetBitMode(mask, mode));
            CheckStatus(ft2232.FTD2xx.SetBitMode(mask, mpsseMode));

            // Make things happy. Set CS high and clocks low.
            uint bytesWritten = 0;
            // Drives CS high, reset released, clock and MOSI low, with DIRECTION as outputs.
            CheckStatus(ft2232.FTD2xx.Write(new byte[] { (byte)0x80, (byte)(PIN_CS | pinResetOff), (byte)DIRECTION }, ref bytesWritten));
            // Sets the clock divisor low byte to 4 and high byte to 0.
            CheckStatus(ft2232.FTD2xx.Write(new byte[] { (byte)0x86, (byte)0x04, (byte)0x00 }, ref bytesWritten));
            // Disconnects TDI/TDO loopback so MISO carries real data.
            CheckStatus(ft2232.FTD2xx.Write(new byte[] { (byte)0x85 }, ref bytesWritten));

            // Purges both RX and TX buffers so setup bytes are not taken as SPI replies.
            CheckStatus(ft2232.FTD2xx.Purge(3));
        }

        /// <summary>
        /// Closes a device if it is open, otherwise does nothing.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                if (isOpen)
                {
                    CheckStatus(ft2232.FTD2xx.Close());
                    isOpen = false;
                }
            }
        }

        /// <summary>
        /// Writes to the BlueRadio on the Tellalor board.
        /// </summary>
        /// <param name="register">The register on the BlueRadio to write to.</param>
        /// <param name="data">The data to be written in to the register. If you want to write multiple registers, specify a byte array with a length greater than 1.</param>
        public void WriteRegister(byte register, byte[] data)
        {
            lock (this)
            {
                bool statusIsOk = false;
                byte[] readBuffer = null;
                int commandRetries = 30;
                // Failed attempts; once it reaches commandRetries (30) the write is dropped and
                // only logged, no exception.
                int failasCount = 0;

                uint bytesWritten = 0;

                uint receivedSpiReadDataPackets = 0;

                // Opens on demand; does nothing if already open.
                Open();

                List<byte> spiWriteCommand = new List<byte>();
                // Drops CS (not in the value) while MOSI is high and reset stays released.
                spiWriteCommand.AddRange(new byte[] { 0x80, (byte)(PIN_MOSI | pinResetOff), (byte)DIRECTION });
                if (this.SpiEndiannessMSB == true)
                    spiWriteCommand.AddRange(new byte[] { 0x31, (byte)data.Length, 0x00 });
                else
                    spiWriteCommand.AddRange(new byte[] { 0x39, (byte)data.Length, 0x00 });


                spiWriteCommand.Add(register);
                spiWriteCommand.AddRange(data);
                // Raises CS to end the transaction.
                spiWriteCommand.AddRange(new byte[] { 0x80, (byte)(PIN_CS | pinResetOff), (byte)DIRECTION });

                // Reply holds one byte per clocked byte: the register slot as status plus one per
                // data byte. A 3-byte write reads 4.
                int totalBytes = data.Length + 1;  // one for the sendStatus
                readBuffer = new byte[totalBytes];

                while (statusIsOk != true)
                {
                    if (failasCount < commandRetries)
                    {
                        lock (ftdiLock)
                        {
                            // Resending repeats the whole sequence, CS framing included, so each
                            // retry is a full transaction.
                            CheckStatus(ft2232.FTD2xx.Write(spiWriteCommand.ToArray(), ref bytesWritten));

                            CheckStatus(ft2232.FTD2xx.Read(ref readBuffer, ref receivedSpiReadDataPackets));
                        }

                        // Empty data gives a 1-byte buffer, so readBuffer[1] throws
                        // IndexOutOfRangeException.
                        byte rawStatus = readBuffer[0];
                        byte firstByte = readBuffer[1];

                        Debugging.DebugEntry(String.Format("SPI write: 0x{0:X2}-{1} bytes_written: {3} status: 0x{2:X2}",
                            register, BitConverter.ToString(data), rawStatus, bytesWritten));


                        // A zero status byte means the chip did not accept the frame, so it is
                        // resent after a short pause.
                        if (rawStatus == 0)
                        {
                            Debugging.DebugEntry(String.Format("SPI status byte error. Retransmitting packet!"));
                            Thread.Sleep(1);
                            failasCount++;
                        }
                        else if ((firstByte == 0) && (spiWorkaroundEnabled == true))
                        {
                            Debugging.DebugEntry(String.Format("SPI error. First data byte is zero. Retransmitting packet!"));
                            Thread.Sleep(4); // This sleep interval seems to be enough to success when running
                            failasCount++;
                        }
                        else
                        {
                            statusIsOk = true;
                        }
                    }
                    else
                    {
                        Debugging.Entry("Reached limit of spi packet retransmits. Giving up on the packet!");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads from the BlueRadio on the Tellalor board.
        /// </summary>
        /// <param name="register">The register on the BlueRadio to read from.</param>
        /// <param name="data">A buffer to read the data into this needs to be the size of the register being read.</param>
        /// <param name="bytesRead">Output parameter with the total valid bytes stored into data.</param>
        public void ReadRegister(byte register, ref byte[] data, out uint bytesRead)
        {
            lock (this)
            {
                Open();

                uint bytesWritten = 0;
                bytesRead = 0;

                List<byte> spiReadCommand = new List<byte>();
                spiReadCommand.AddRange(new byte[] { 0x80, (byte)(PIN_MOSI | pinResetOff), (byte)DIRECTION });

                // Clocks data.Length bytes in only; the length byte wraps past 255.
                if (this.SpiEndiannessMSB == true)
                    spiReadCommand.AddRange(new byte[] { 0x20, (byte)data.Length, 0x00 });
                else
                    spiReadCommand.AddRange(new byte[] { 0x28, (byte)data.Length, 0x00 });

                spiReadCommand.AddRange(new byte[] { 0x80, (byte)(PIN_CS | pinResetOff), (byte)DIRECTION });

                // Reply is one status byte plus data.Length. A 2-byte read gives 3; the status
                // byte is dropped when copying.
                int totalBytes = data.Length + 1;
                byte[] buffer = new byte[totalBytes];

                lock (ftdiLock)
                {
                    CheckStatus(ft2232.FTD2xx.Write(spiReadCommand.ToArray(), ref bytesWritten));

                    CheckStatus(ft2232.FTD2xx.Read(ref buffer, ref bytesRead));
                }

                byte[] rxDataArray = new byte[data.Length];
                // If the device returned fewer bytes, the tail of data stays zero; bytesRead still
                // counts the status byte.
                Array.Copy(buffer, 1, rxDataArray, 0, rxDataArray.Length);
                data = rxDataArray;

                byte intRegister = buffer[0];

                if (Debugging.DebugPacketData == true)
                {
                    Debugging.Entry(String.Format("SPI read: 0x{0} status: 0x{1:X2}", BitConverter.ToString(data), intRegister));
                }
            }
        }


        /// <summary>
        /// Returns a byte containing all pin states as defined by the FT_Prog/EEPROM configuration of the chip.
        /// </summary>
        /// <returns>The byte containing all the chip pin states.</returns>
        private byte GetPinStatesFromHw()
        {
            Open();

            lock (ftdiLock)
            {
                uint bytesWritten = 0;
                // 0x81 reads the low GPIO byte; the reply holds all eight pin levels.
                CheckStatus(ft2232.FTD2xx.Write(new byte[] { (byte)0x81 }, ref bytesWritten));
                uint bytesRead = 0;
                byte[] buffer = new byte[1];
                CheckStatus(ft2232.FTD2xx.Read(ref buffer, ref bytesRead));

                if (bytesRead != 1) throw new ApplicationException("Did not receive pin state from FTDI device");

                return (byte)buffer[0];
            }
        }

        /// <summary>
        /// Returns the state of a specific pin.
        /// </summary>
        /// <param name="pin">The pin to query current state for.</param>
        /// <returns>The state of the requested pin. True=high, False=low.</returns>
        public bool GetPinState(byte pin)
        {
            // 1 is high, 0 is low
            byte state = (byte)GetPinStatesFromHw();

            bool pinState = false;

            // Pin is a bit index 0–7, not one of the PIN_ masks: PIN_CS (0x08) would test bit 8
            // and always read false.
            if ((state & (1 << (int)pin)) != 0)
            {
                pinState = true;
            }

            return pinState;
        }

        /// <summary>
        /// Returns an array of booleans representing the state of all pins.
        /// </summary>
        /// <returns>The array of boolean values. True=high, False=low.</returns>
        public bool[] GetPinsStates()
        {
            // Read in all device states
            byte state = (byte)GetPinStatesFromHw();

            // Set all pins to low
            bool[] states = new bool[4];
            for (int i = 0; i < states.Length; i++)
                states[i] = false;

            if ((state & 1) == 1)
                states[0] = true;
            if ((state & 2) == 2)
                states[1] = true;
            if ((state & 4) == 4)
                states[2] = true;
            if ((state & 8) == 8)
                states[3] = true;

            return states;
        }


        /// <summary>
        /// Returns a single byte containing the current pin states for all pins. This is faster
        /// than GetPinState(byte pin) and GetPinsStates() if you want to read a bunch of pin states
        /// at the same time.
        /// </summary>
        /// <returns>The byte containing all the pin states.</returns>
        public byte GetPinStates()
        {
            return GetPinStatesFromHw();
        }


        /// <summary>
        /// Returns the FtcSpiImpl library version information.
        /// </summary>
        /// <returns>String containing version information.</returns>
        public string LibraryInformation()
        {
            string spiLibVersion = "";
            CheckStatus(ft2232.FTCSPI.GetDllVersion(ref spiLibVersion));

            return String.Format("FtcSpi DLL version: {0}", spiLibVersion);
        }

        #endregion // SpiDevice implementation

        #region Spi implementation
        /// <summary>
        /// This function physically resets the Tellalor.
        /// </summary>
        public void Reset()
        {
            Open();

            uint bytesWritten = 0;

            lock (ftdiLock)
            {
                // Asserts reset with CS high, so no SPI transfer starts while the chip is in
                // reset.
                CheckStatus(ft2232.FTD2xx.Write(new byte[] { 0x80, (byte)(this.pinResetOn | PIN_CS), (byte)DIRECTION }, ref bytesWritten));
                Thread.Sleep(10); // Pull reset low or high for 10 milliseconds
                CheckStatus(ft2232.FTD2xx.Write(new byte[] { 0x80, (byte)(this.pinResetOff | PIN_CS), (byte)DIRECTION }, ref bytesWritten));
                // Gives the chip time after reset is released before the next command.
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// This function sends the adapter chip into a mode where it will read radio registers repeatedly and output the DSP firmware asserts.
        /// </summary>
        public string ReadAssertMessage()
        {
            Open();

            string assertMessage = "";
            // Each chunk is read as 64 bytes; its first two bytes are a header and the other 62
            // are text.
            byte[] readBuffer = new byte[64];
            byte[] clipped = new byte[readBuffer.Length];

            // Holds the instance lock over all eight exchanges so no other register access
            // interleaves.
            lock (this)
            {
                for (int subMsg = 0; subMsg < 8; subMsg++)
                {
                    // Asks for chunk subMsg, 0–7, through register 0xA5.
                    WriteRegister(0xA5, new byte[] { (byte)subMsg });

                    Thread.Sleep(500);
                    uint bytesRead;
                    ReadRegister(0x00, ref readBuffer, out bytesRead);
                    // A chunk is used only if the reply starts with 0xA5; other chunks are
                    // skipped.
                    if (readBuffer[0] == 0xA5)
                    {
                        // Array.Copy fills 62 bytes; the last two stay zero from when clipped was
                        // allocated.
                        Array.Copy(readBuffer, 2, clipped, 0, readBuffer.Length - 2);

                        try
                        {
                            // Conversion errors are logged and that chunk is lost; the rest go on.
                            assertMessage += PackUnpack.ConvertByteArrayToAsciiString(clipped);
                        }
                        catch (Exception ex)
                        {
                            Debugging.Entry("Error parsing assertion message. " + ex.Message);
                        }
                    }
                    Thread.Sleep(500);
                }

                string[] messageLines = assertMessage.Split('\n');
                foreach (string line in messageLines)
                {
                    Debugging.Entry("ASSERT MESSAGE: " + line.Replace("\n", "").Replace("\r", ""));
                }

                return assertMessage;
            }
        }

        public void EnableTestMode()
        {
            Open();

            uint bytesWritten = 0;

            lock (this)
            {
                // Holds SCK high while reset pulses; the clock level seen as reset is released is
                // what selects test mode.
                CheckStatus(ft2232.FTD2xx.Write(new byte[] { 0x80, (byte)(pinResetOn | PIN_SCK | PIN_CS), (byte)DIRECTION }, ref bytesWritten));
                Thread.Sleep(10); // Pull reset low or high for 10 milliseconds
                CheckStatus(ft2232.FTD2xx.Write(new byte[] { 0x80, (byte)(pinResetOff | PIN_SCK | PIN_CS), (byte)DIRECTION }, ref bytesWritten));
                Thread.Sleep(200);
                // Lowers SCK only after the 200 ms wait, so it stays high through reset release.
                CheckStatus(ft2232.FTD2xx.Write(new byte[] { 0x80, (byte)(pinResetOff | PIN_CS), (byte)DIRECTION }, ref bytesWritten));
            }
        }

        #endregion
    }
}
