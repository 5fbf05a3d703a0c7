#define LOGGING_DISABLED

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Tellalor;
using System.ComponentModel;
using UlpbtUtils;


namespace Ulpbt
{
    #region FTC SPI device driver

    public class FtcSpiImpl : SpiDevice, Spi
    {
        private const byte PIN_SCK = 1 << 0;
        private const byte PIN_MOSI = 1 << 1; //AKA SI
        private const byte PIN_MISO = 1 << 2;
        private const byte PIN_CS = 1 << 3;
        private const byte PIN_SINT = 1 << 4;
        private const byte PIN_RESET = 1 << 5;
        private const byte PIN_PROG = 1 << 6;
        private const byte PIN_DEBUG = 1 << 7;
        private const byte DIRECTION = PIN_SCK | PIN_MOSI | PIN_CS | PIN_RESET | PIN_PROG;
        internal FT2232 ft2232;

        private bool isOpen;
        private byte pinResetOn = 0;
        private byte pinResetOff = 0;
        private bool resetIsActiveLow;

        private bool spiWorkaroundEnabled { get; set; }

        #region FtcSpiImpl properties
        public bool ResetIsActiveLow
        {
            get
            {
                bool resetActiveLow;
                lock (this)
                {
                    resetActiveLow = resetIsActiveLow;
                }

                return resetActiveLow;
            }
            set
            {
                lock (this)
                {
                    resetIsActiveLow = value;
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
        /// Endianness of the bytes sent over the SPI
        /// If set to LSB - first byte out is bit 0 of the first byte in the array
        /// If set to MSB - first byte out is bit 7 of the first byte in the array
        /// </summary>
        public bool SpiEndiannessMSB { get; set; }
        #endregion FtcSpiImpl properties

        private bool msbFirst = true;
        private object ftdiLock = new object();
        private int deviceNumber = -1;

        /// <summary>
        /// Constructor to allow setting the endiannes of the SPI
        /// </summary>
        /// <param name="isDataSentMsb">Set endianness of the bytes sent over SPI
        ///  True - Data will be sent as most significant bit first
        ///  False - Data will be sent as least significant bit first.
        /// </param>
        public FtcSpiImpl(FT2232 ft2232, bool isDataSentMsb)
        {
            ResetIsActiveLow = true;
            this.ft2232 = ft2232;

            msbFirst = isDataSentMsb;
            SpiEndiannessMSB = isDataSentMsb;
            spiWorkaroundEnabled = true;
        }

        public FtcSpiImpl(FT2232 ft2232)
            : this(ft2232, true)
        {
        }


        ~FtcSpiImpl()
        {
            try
            {
                Close();
            }
            catch { }
        }

        #region Private helper methods
        private void CheckStatus(FT2232.cFTD2xx.FT_STATUS status)
        {
            if (status != FT2232.cFTD2xx.FT_STATUS.FT_OK)
            {
                Type statusType = status.GetType();
                string statusName = Enum.GetName(statusType, status);

                System.ComponentModel.Win32Exception e = new Win32Exception(Marshal.GetLastWin32Error());
                string errorCode = e.Message;
                if (errorCode.Contains("completed successfully"))
                {
                    errorCode = "None";
                }

                isOpen = false;
                throw new System.ApplicationException(string.Format("FTDI error: {0} LastWin32Error: {1}", statusName, errorCode));
            }
        }

        private void CheckStatus(FT2232.cFTCSPI.FTC_STATUS status)
        {
            if (status != FT2232.cFTCSPI.FTC_STATUS.FTC_SUCCESS)
            {
                Type statusType = status.GetType();
                string statusName = Enum.GetName(statusType, status);
                String msg = "";
                this.ft2232.FTCSPI.GetErrorCodeString(status, ref msg);
                isOpen = false;
                throw new System.ApplicationException(string.Format("FTDI error: {0} Message: {1}", statusName, msg));
            }
        }
        #endregion

        #region SpiDevice implementation
        public uint GetNumberOfDevices()
        {
            uint deviceCount = 0;
            CheckStatus(FT2232.cFTD2xx.CreateDeviceInfoList(out deviceCount));
            return deviceCount;
        }

        public string[] GetConnectedDeviceSerialNumbers()
        {
            this.GetConnectedDevices();
            
            string[] ret = null;

            List<string> serials = new List<string>();

            UInt32 deviceCount = 0;
            CheckStatus( FT2232.cFTD2xx.Rescan() );
            CheckStatus(FT2232.cFTD2xx.CreateDeviceInfoList(out deviceCount));
            for (UInt32 k = 0; k < deviceCount; k++)
            {
                string serial = "";
                CheckStatus(FT2232.cFTD2xx.GetDeviceSerial(k, out serial));

                if (serial != "")
                {
                    serials.Add(serial);                  
                }
            }
            ret = serials.ToArray();
             
            return ret;
        }
        

        public List<FtDevice> GetConnectedDevices()
        {   
            List<FtDevice> ftDevices = new List<FtDevice>();

            CheckStatus(FT2232.cFTD2xx.Rescan());

            UInt32 deviceCount = 0;
            CheckStatus(FT2232.cFTD2xx.CreateDeviceInfoList(out deviceCount));

            for (UInt32 k = 0; k < deviceCount; k++)
            {
                UInt32 deviceFlags, deviceType, deviceId, deviceLocid;
                string strDeviceSerialNumber, strDeviceDescriptionString;
                UInt32 deviceHandle;
                CheckStatus(FT2232.cFTD2xx.GetDeviceInfoDetail(
                    k,
                    out deviceFlags,
                    out deviceType,
                    out deviceId,
                    out deviceLocid,
                    out strDeviceSerialNumber,
                    out strDeviceDescriptionString,
                    out deviceHandle));

                uint deviceNumberFromId = deviceId & 0xFFFF;
                uint manFactureId = (deviceId >> 16) & 0xFFFF;

                FtDevice ftdevice = new FtDevice(strDeviceSerialNumber, (int)deviceNumberFromId, (int)manFactureId, (int)deviceLocid, strDeviceDescriptionString);
                ftDevices.Add(ftdevice);

            }

            return ftDevices;
        }

        public void GetDevice(UInt32 number, out string deviceName, out uint locationId)
        {
            deviceName = "";
            locationId = 0;
            CheckStatus(ft2232.FTCSPI.GetDeviceNameLocID(number, ref deviceName, ref locationId));
        }

        public void SetDeviceNumber(int deviceNumber)
        {
            if (isOpen)
            {
                Close();
            }

            this.deviceNumber = deviceNumber;
        }

        public void Open(string serialNumber)
        {
            if (isOpen)
                return;
            lock (this)
            {
                try
                {
                    if (serialNumber == string.Empty)
                    {
                        CheckStatus(ft2232.FTD2xx.Open((uint)this.deviceNumber));
                    }
                    else
                    {
                        CheckStatus(ft2232.FTD2xx.OpenEx2(serialNumber));
                    }
                }
                catch (Exception e)
                {
                    // Make sure everything is closed before we throw an exception
                    try
                    {
                        ft2232.FTD2xx.Close();
                    }
                    catch { }
                    throw e;
                }

                isOpen = true;
                this.setup();
            }
        }

        public void Open()
        {
            this.Open(string.Empty);
        }

        public void Open(int deviceNumber)
        {
            this.deviceNumber = deviceNumber;
            Open();
        }

        private void setup()
        {
            if (isOpen == false)
                return;

            CheckStatus(ft2232.FTD2xx.ResetDevice());

            UInt32 InTransferSize = 64;
            UInt32 OutTransferSize = 64;
            
            CheckStatus(ft2232.FTD2xx.SetUSBParameters(InTransferSize, OutTransferSize));

            byte EventChar = 0;
            byte EventCharEnabled = 0;
            byte ErrorChar = 0;
            byte ErrorCharEnabled = 0;
            CheckStatus(ft2232.FTD2xx.SetChars(EventChar,
                                               EventCharEnabled,
                                               ErrorChar,
                                               ErrorCharEnabled));

            UInt32 ReadTimeout = 1000;
            UInt32 WriteTimeout = 1000;
            CheckStatus(ft2232.FTD2xx.SetTimeouts(ReadTimeout, WriteTimeout));

            byte LatencyTimer = 1;
            CheckStatus(ft2232.FTD2xx.SetLatencyTimer(LatencyTimer));

            FT2232.cFTD2xx.FlowControl FlowControl = FT2232.cFTD2xx.FlowControl.None;
            byte Xon = 0;
            byte Xoff = 0;
            CheckStatus(ft2232.FTD2xx.SetFlowControl(FlowControl,
                                                     Xon,
                                                     Xoff));

            byte Mask = DIRECTION;
            byte Enable = 0x00;
            byte Mode = 0x02;
            CheckStatus(ft2232.FTD2xx.SetBitMode(Mask, Enable));
            CheckStatus(ft2232.FTD2xx.SetBitMode(Mask, Mode));

            UInt32 BytesWritten = 0;
            CheckStatus(ft2232.FTD2xx.Write(
                new byte[] { (byte)DeviceCmds.FTDI,
                             (byte)(PIN_CS | pinResetOff),
                             DIRECTION },
                             ref BytesWritten));

            CheckStatus(ft2232.FTD2xx.Write(
                new byte[] { (byte)DeviceCmds.SET_TCK_DIVISOR,
                             0x04,
                             0x00
                             },
                 ref BytesWritten));

            CheckStatus(ft2232.FTD2xx.Write(
                new byte[] { (byte)DeviceCmds.DISABLE_LOOPBACK },
                ref BytesWritten));

            CheckStatus(ft2232.FTD2xx.Purge(FT2232.cFTD2xx.FT_PURGE_RX | FT2232.cFTD2xx.FT_PURGE_TX));
        }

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

        public void WriteRegister(byte register, byte[] data)
        {
            lock (this)
            {
                bool isWriteSucessful = false;
                byte[] status = null;
                int MAX_PACKET_RETRANSMITS = 30;
                int packetRetransmitCount = 0;
                uint BytesWritten = 0;
                uint BytesRead = 0;

                Open();
                List<byte> buffer = new List<byte>();

                //enable the slave device from the FTDI side
                buffer.AddRange(new byte[] { (byte)DeviceCmds.FTDI,
                                                 (byte)(PIN_MOSI | pinResetOff),
                                                 DIRECTION });
                if (SpiEndiannessMSB)
                {
                    buffer.AddRange(new byte[] { (byte)DeviceCmds.FTDI_INOUT_FALLING_EDGE, 
                                                 (byte) (data.Length),
                                                 0x00 });
                }
                else
                {
                    buffer.AddRange(new byte[] { (byte)DeviceCmds.FTDI_INOUT_FALLING_EDGE_LSB, 
                                                 (byte) (data.Length),
                                                 0x00 });
                }
                buffer.Add(register);
                buffer.AddRange(data);
                buffer.AddRange(new byte[] {
                                             (byte)DeviceCmds.FTDI,
                                             (byte)(PIN_CS | pinResetOff),
                                             DIRECTION
                                 });

                status = new Byte[data.Length + 1];

                while (isWriteSucessful == false)
                {
                    if (packetRetransmitCount < MAX_PACKET_RETRANSMITS)
                    {
                        lock (ftdiLock)
                        {
                            CheckStatus(ft2232.FTD2xx.Write(buffer.ToArray(), ref BytesWritten));
                            CheckStatus(ft2232.FTD2xx.Read(ref status, ref BytesRead));
                        }

#if LOGGING_DISABLED
                        Debugging.DebugEntry(string.Format("SPI write: 0x{0:X2}-{1} bytes_written: {3} status: 0x{2:X2}", register, BitConverter.ToString(data), status[0], BytesWritten));
#endif

                        byte spiStatus = status[0];
                        byte spi0 = status[1];

                        // Check for packet error
                        if (spiStatus == 0x00)
                        {
                            Debugging.DebugEntry(string.Format("SPI status byte error. Retransmitting packet!"));
                            Thread.Sleep(1);
                            packetRetransmitCount++;
                            continue;
                        }
                        // Check for workaround feature enabled
                        if (spi0 == 0x00 && spiWorkaroundEnabled)
                        {
                            Debugging.DebugEntry(string.Format("SPI error. First data byte is zero. Retransmitting packet!"));
                            Thread.Sleep(4);
                            packetRetransmitCount++;
                            continue;
                        }

                        // If none of the corner cases or error conditions were hit, break out of loop
                        isWriteSucessful = true;
                    }
#if LOGGING_DISABLED
                    else
                    {
                        Debugging.DebugEntry("Reached limit of spi packet retransmits. Giving up on the packet!");
                        break;
                    }
#endif
                }
            }

        }


        public void ReadRegister(byte register, ref byte[] data, out uint bytesRead)
        {
            lock (this)
            {
                Open();
                uint BytesWritten = 0;
                bytesRead = 0;
                List<byte> buffer = new List<byte>();
                buffer.AddRange(
                                new byte[] { (byte)DeviceCmds.FTDI,
                                             (byte)(PIN_MOSI | pinResetOff),
                                             DIRECTION });

                if (SpiEndiannessMSB)
                {
                    buffer.AddRange(
                                new byte[] { (byte)DeviceCmds.FTDI_IN_RISING_EDGE, 
                                             (byte) (data.Length),
                                             0x00 });
                }
                else
                {
                    buffer.AddRange(
                                new byte[] { (byte)DeviceCmds.FTDI_IN_RISING_EDGE_LSB, 
                                             (byte) (data.Length),
                                             0x00 } );
                }

                buffer.AddRange(
                                new byte[] { (byte)DeviceCmds.FTDI,
                                             (byte)(PIN_CS | pinResetOff),
                                             DIRECTION });
                                             

                byte[] byteDump = new Byte[data.Length + 1];

                lock (ftdiLock)
                {
                    CheckStatus(ft2232.FTD2xx.Write(buffer.ToArray(), ref BytesWritten));
                    CheckStatus(ft2232.FTD2xx.Read(ref byteDump, ref bytesRead));
                }

                byte[] dataBuff = new byte[data.Length];
                Array.Copy(byteDump, 1, dataBuff, 0, dataBuff.Length);
                data = dataBuff;

                byte status = byteDump[0];

#if LOGGING_DISABLED
                if (Debugging.DebugPacketData)
                {
                    byte[] dataNoFF = removeTrailingFf(data);
                    Debugging.DebugEntry(string.Format("SPI read: 0x{0} status: 0x{1:X2}", BitConverter.ToString(dataNoFF), status));
                }
#endif
            }
        }

        private byte[] removeTrailingFf(byte[] data)
        {
            List<byte> dataList = new List<byte>(data);
            dataList.Reverse();
            int firstIndex = 1;
            int foundIndex = dataList.FindIndex(firstIndex, elementNotFf);
            if (foundIndex == -1)
            {
                foundIndex = dataList.Count - 1;
            }

            dataList.RemoveRange(0, foundIndex);
            dataList.Reverse();

            byte[] ret = dataList.ToArray();
            return ret;
        }

        private bool elementNotFf(byte element)
        {
            if (element == 0xFF)
            {
                return false;
            }
            return true;
        }
        #endregion SpiDevice implementation


        /// <summary>
        /// Private helper method to get the pin states directly from the hardware
        /// </summary>
        /// <returns></returns>
        private byte GetPinStatesFromHw()
        {
            Open();

            lock (ftdiLock)
            {
                uint bytesWritten = 0;
                CheckStatus(ft2232.FTD2xx.Write(new byte[] { (byte)DeviceCmds.GET_BITS_LOW_BYTE }, ref bytesWritten));
                uint bytesRead = 0;
                byte[] pinstates = new byte[1];
                CheckStatus(ft2232.FTD2xx.Read(ref pinstates, ref bytesRead));
                if (bytesRead != 1)
                {
                    throw new ApplicationException("Did not receive pin state from FTDI device");
                }

                return pinstates[0];
            }

        }

        public bool GetPinState(byte pin)
        {
            byte pinStates = GetPinStatesFromHw();

            bool ret = false;
            if ((pinStates & (1 << pin)) != 0)
            {
                ret = true;
            }

            return ret;
        }

        public bool[] GetPinsStates()
        {
            byte pinStates = GetPinStatesFromHw();

            bool[] ret = new bool[4];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = false;
            }

            if ((pinStates & PIN_SCK) == PIN_SCK)
            {
                ret[0] = true;
            }
            if ((pinStates & PIN_MOSI) == PIN_MOSI)
            {
                ret[1] = true;
            }
            if ((pinStates & PIN_MISO) == PIN_MISO)
            {
                ret[2] = true;
            }
            if ((pinStates & PIN_CS) == PIN_CS)
            {
                ret[3] = true;
            }

            return ret;
        }

        public byte GetPinStates()
        {
            return GetPinStatesFromHw();
        }

        public string LibraryInformation()
        {
            string version = "";
            CheckStatus(ft2232.FTCSPI.GetDllVersion(ref version));
            return String.Format("FtcSpi DLL version: {0}", version);
        }

        public void Reset()
        {
            Open();
            uint bytesWritten;

            lock (ftdiLock)
            {
                bytesWritten = 0;
                CheckStatus(ft2232.FTD2xx.Write(new byte[] {(byte)DeviceCmds.FTDI,
                                                      (byte)(pinResetOn | PIN_CS),
                                                      DIRECTION }, ref bytesWritten));
                Thread.Sleep(10);
                CheckStatus(ft2232.FTD2xx.Write(new byte[] { (byte)DeviceCmds.FTDI,
                                                      (byte)(pinResetOff | PIN_CS),
                                                      DIRECTION }, ref bytesWritten));
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Read and parse the assert messages from the device, if any
        /// </summary>
        /// <returns></returns>
        public string ReadAssertMessage()
        {
            Open();

            string assertMsg = "";
            byte[] registerValue = new byte[64];
            byte[] data = new byte[registerValue.Length];
            const byte TEST_REGISTER = 0xA5;


            lock (this)
            {
                for (int i = 0; i < 8; i++)
                {
                    WriteRegister(TEST_REGISTER, new byte[] { (byte)i });
                    Thread.Sleep(500);
                    uint bytesRead;
                    this.ReadRegister(0x00, ref registerValue, out bytesRead);
                    if (registerValue[0] == TEST_REGISTER)
                    {
                        Array.Copy(registerValue, 2, data, 0, registerValue.Length - 2);
                        try
                        {
                            assertMsg += PackUnpack.ConvertByteArrayToAsciiString(data, false);
                        }
                        catch (Exception e)
                        {
                            Debugging.Entry(String.Format("Error parsing assertion message. {0}", e.Message));
                        }
                    }
                    Thread.Sleep(500);
                }

                string[] messages = assertMsg.Split(new char[] { '\n' });
                foreach (string msg in messages)
                {
                    Debugging.Entry(String.Format("ASSERT MESSAGE: {0}", msg.Replace("\n", "").Replace("\r", "")));
                }

                return assertMsg;
            }
        }

        public void EnableTestMode()
        {
            Open();
            uint bytesWritten;

            lock (this)
            {
                bytesWritten = 0;
                CheckStatus(ft2232.FTD2xx.Write(new byte[]{(byte)DeviceCmds.FTDI,
                                                      (byte)(pinResetOn | PIN_SCK | PIN_CS),
                                                      DIRECTION }, ref bytesWritten));
                Thread.Sleep(10);
                CheckStatus(ft2232.FTD2xx.Write(new byte[] { (byte)DeviceCmds.FTDI,
                                                      (byte)(pinResetOff | PIN_SCK | PIN_CS),
                                                      DIRECTION }, ref bytesWritten));
                Thread.Sleep(200);
                CheckStatus(ft2232.FTD2xx.Write(new byte[] { (byte)DeviceCmds.FTDI,
                                                      (byte)(pinResetOff | PIN_CS),
                                                      DIRECTION }, ref bytesWritten));
            }
        }

        #region Raw API versions of non-GUI functionality 

        private enum DeviceCmds
        {
            SELF_TEST_MODE_ON = 0xFC,
            SELF_TEST_MODE_OFF = 0xFD,
            GET_BITS_LOW_BYTE = 0x81,
            FTDI = 0x80, // and | pins | states by this and next byte
            FTDI_OUT_RISING_EDGE = 0x10,
            SET_CLOCK_DIVISOR = 0x86,
            DISABLE_DIVIDE_5 = 0x8A,
            DISABLE_LOOPBACK = 0x85,
            FTDI_OUT_FALLING_EDGE = 0x11,
            FTDI_OUT_RISING_EDGE_LSB = 0x12,
            FTDI_OUT_FALLING_EDGE_LSB = 0x13,
            FTDI_INOUT_FALLING_EDGE = 0x31,
            FTDI_INOUT_FALLING_EDGE_LSB = 0x39,
            SET_TCK_DIVISOR = 0x86,

            FTDI_IN_RISING_EDGE = 0x20,
            FTDI_IN_FALLING_EDGE = 0x24,
            FTDI_IN_RISING_EDGE_LSB = 0x28,
            FTDI_IN_FALLING_EDGE_LSB = 0x26
        }

        #endregion
    }

    #endregion
}
