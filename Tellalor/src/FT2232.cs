using System;

namespace Tellalor
{
    /// <summary>
    /// Bundles four independent wrappers. Each keeps its own native handle, so opening one does not
    /// open the others.
    /// </summary>
    public class FT2232
    {
        public cFTD2xx FTD2xx;
        public cFTCI2C FTCI2C;
        public cFTCSPI FTCSPI;
        public cFTCJTAG FTCJTAG;

        /// <summary>
        /// Creates all four wrappers up front. None of them opens a device until one of its open
        /// calls is made.
        /// </summary>
        public FT2232()
        {
            FTD2xx = new cFTD2xx();
            FTCI2C = new cFTCI2C();
            FTCSPI = new cFTCSPI();
            FTCJTAG = new cFTCJTAG();
        }

        ~FT2232()
        {
        }

        /// <summary>
        /// Reports this wrapper's own fixed version string, not a driver version.
        /// </summary>
        public void GetDllVersion(ref string sversion)
        {
            sversion = "0.0.0.1";
        }


        public class cFTD2xx
        {
            /// <summary>
            /// Member order gives each status its numeric value, 0 through 18, and these must equal
            /// the codes the native library returns. Inserting or reordering members changes what
            /// every later code means.
            /// </summary>
            public enum FT_STATUS
            {
                FT_OK = 0,
                FT_INVALID_HANDLE,
                FT_DEVICE_NOT_FOUND,
                FT_DEVICE_NOT_OPENED,
                FT_IO_ERROR,
                FT_INSUFFICIENT_RESOURCES,
                FT_INVALID_PARAMETER,
                FT_INVALID_BAUD_RATE,
                FT_DEVICE_NOT_OPENED_FOR_ERASE,
                FT_DEVICE_NOT_OPENED_FOR_WRITE,
                FT_FAILED_TO_WRITE_DEVICE,
                FT_EEPROM_READ_FAILED,
                FT_EEPROM_WRITE_FAILED,
                FT_EEPROM_ERASE_FAILED,
                FT_EEPROM_NOT_PRESENT,
                FT_EEPROM_NOT_PROGRAMMED,
                FT_INVALID_ARGS,
                FT_NOT_SUPPORTED,
                FT_OTHER_ERROR
            };

            /// <summary>
            /// Numeric values come from position (BM = 0 ... 232R = 5) and are what the driver
            /// writes into lpftDevice.
            /// </summary>
            public enum FT_DEVICE
            {
                FT_DEVICE_BM,           /* Original FT8U232AM or FT8U245AM */
                FT_DEVICE_AM,
                FT_DEVICE_100AX,        /* Original FT8U100AX */
                FT_DEVICE_UNKNOWN,
                FT_DEVICE_2232C,        /* Dual channel device */
                FT_DEVICE_232R          /* Single channel device */
            };

            /// <summary>
            /// Same bit values as the FT_FLOW_* constants below, so either form can be passed after
            /// a cast.
            /// </summary>
            public enum FlowControl
            {
                None = 0x0000,
                RtsCts = 0x0100,
                DtrDsr = 0x0200,
                XonXoff = 0x0400
            };

            public const UInt32 FT_BAUD_300 = 300;
            public const UInt32 FT_BAUD_600 = 600;
            public const UInt32 FT_BAUD_1200 = 1200;
            public const UInt32 FT_BAUD_2400 = 2400;
            public const UInt32 FT_BAUD_4800 = 4800;
            public const UInt32 FT_BAUD_9600 = 9600;
            public const UInt32 FT_BAUD_14400 = 14400;
            public const UInt32 FT_BAUD_19200 = 19200;
            public const UInt32 FT_BAUD_38400 = 38400;
            public const UInt32 FT_BAUD_57600 = 57600;
            public const UInt32 FT_BAUD_115200 = 115200;
            public const UInt32 FT_BAUD_230400 = 230400;
            public const UInt32 FT_BAUD_460800 = 460800;
            public const UInt32 FT_BAUD_921600 = 921600;

            // Word Lengths
            public const byte FT_BITS_8 = 8;
            public const byte FT_BITS_7 = 7;
            public const byte FT_BITS_6 = 6;
            public const byte FT_BITS_5 = 5;

            // Stop Bits
            public const byte FT_STOP_BITS_1 = 0;
            public const byte FT_STOP_BITS_1_5 = 1;
            public const byte FT_STOP_BITS_2 = 2;

            // Parity
            public const byte FT_PARITY_NONE = 0;
            public const byte FT_PARITY_ODD = 1;
            public const byte FT_PARITY_EVEN = 2;
            public const byte FT_PARITY_MARK = 3;
            public const byte FT_PARITY_SPACE = 4;

            // Flow Control
            public const UInt16 FT_FLOW_NONE = 0x0000;
            public const UInt16 FT_FLOW_RTS_CTS = 0x0100;
            public const UInt16 FT_FLOW_DTR_DSR = 0x0200;
            public const UInt16 FT_FLOW_XON_XOFF = 0x0400;

            // Purge rx and tx buffers
            public const UInt32 FT_PURGE_RX = 1;
            public const UInt32 FT_PURGE_TX = 2;

            // Events
            public const UInt32 FT_EVENT_RXCHAR = 1;
            public const UInt32 FT_EVENT_MODEM_STATUS = 2;

            // Flags for FT_ListDevices
            public const UInt32 FT_LIST_NUMBER_ONLY = 0x80000000;
            public const UInt32 FT_LIST_BY_INDEX = 0x40000000;
            public const UInt32 FT_LIST_ALL = 0x20000000;

            // Flags for FT_OpenEx
            public const UInt32 FT_OPEN_BY_SERIAL_NUMBER = 0x00000001;
            public const UInt32 FT_OPEN_BY_DESCRIPTION = 0x00000002;
            public const UInt32 FT_OPEN_BY_LOCATION = 0x00000004;

            // Default values for USB timeouts

            public const UInt32 FT_DEFAULT_RX_TIMEOUT = 300; // ms
            public const UInt32 FT_DEFAULT_TX_TIMEOUT = 300; // ms

            // Port Handle
            private UInt32 m_hPort = 0;

            // FTD2xx DLL
            #region "DLL ENTRY POINT FUNCTIONS"

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_Open(UInt32 deviceNumber, ref UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll", SetLastError = true)]
            private unsafe static extern cFTD2xx.FT_STATUS FT_OpenEx(void* pArg1, UInt32 Flags, ref UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private unsafe static extern cFTD2xx.FT_STATUS FT_ListDevices(void* pArg1, void* pArg2, UInt32 Flags);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_Close(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private unsafe static extern cFTD2xx.FT_STATUS FT_Read(UInt32 ftHandle, void* lpBuffer, UInt32 nBufferSize, ref UInt32 lpBytesReturned);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private unsafe static extern cFTD2xx.FT_STATUS FT_Write(UInt32 ftHandle, void* lpBuffer, UInt32 BufferSize, ref UInt32 lpBytesWritten);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private unsafe static extern cFTD2xx.FT_STATUS FT_IoCtl(UInt32 ftHandle, UInt32 dwIoControlCode, void* lpInBuf, UInt32 nInBufSize, void* lpOutBuf, UInt32 nOutBufSize, ref UInt32 lpBytesReturned, void* lpOverlapped);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetBaudRate(UInt32 ftHandle, UInt32 BaudRate);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetDivisor(UInt32 ftHandle, char Divisor);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetDataCharacteristics(UInt32 ftHandle, byte WordLength, byte StopBits, byte Parity);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetFlowControl(UInt32 ftHandle, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char FlowControl, byte XonChar, byte XoffChar);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_ResetDevice(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetDtr(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_ClrDtr(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetRts(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_ClrRts(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_GetModemStatus(UInt32 ftHandle, ref UInt32 pModemStatus);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetChars(UInt32 ftHandle, byte EventChar, byte EventCharEnabled, byte ErrorChar, byte ErrorCharEnabled);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_Purge(UInt32 ftHandle, UInt32 Mask);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetTimeouts(UInt32 ftHandle, UInt32 ReadTimeout, UInt32 WriteTimeout);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_GetQueueStatus(UInt32 ftHandle, ref UInt32 RxBytes);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private unsafe static extern cFTD2xx.FT_STATUS FT_SetEventNotification(UInt32 ftHandle, UInt32 Mask, void* Param);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_GetStatus(UInt32 ftHandle, ref UInt32 dwRxBytes, ref UInt32 dwTxBytes, ref UInt32 dwEventDWord);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetBreakOn(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetBreakOff(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetWaitMask(UInt32 ftHandle, UInt32 Mask);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_WaitOnMask(UInt32 ftHandle, ref UInt32 Mask);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_GetEventStatus(UInt32 ftHandle, ref UInt32 dwEventDWord);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_ReadEE(UInt32 ftHandle, UInt32 dwWordOffset, ref UInt16 lpwValue);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS WriteEE(UInt32 ftHandle, UInt32 dwWordOffset, UInt16 wValue);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_EraseEE(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private unsafe static extern cFTD2xx.FT_STATUS FT_EE_Program(UInt32 ftHandle, void* pData);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private unsafe static extern cFTD2xx.FT_STATUS FT_EE_ProgramEx(UInt32 ftHandle, void* pData, byte* Manufacturer, byte* ManufacturerId, byte* Description, byte* SerialNumber);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private unsafe static extern cFTD2xx.FT_STATUS FT_EE_Read(UInt32 ftHandle, void* pData);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private unsafe static extern cFTD2xx.FT_STATUS FT_EE_ReadEx(UInt32 ftHandle, void* pData, byte* Manufacturer, byte* ManufacturerId, byte* Description, byte* SerialNumber);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_EE_UASize(UInt32 ftHandle, ref UInt32 lpdwSize);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_EE_UAWrite(UInt32 ftHandle, ref Byte pucData, UInt32 dwDataLen);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_EE_UARead(UInt32 ftHandle, ref Byte pucData, UInt32 dwDataLen, ref UInt32 lpdwBytesRead);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetLatencyTimer(UInt32 ftHandle, Byte ucLatency);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_GetLatencyTimer(UInt32 ftHandle, ref Byte pucLatency);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetBitMode(UInt32 ftHandle, Byte ucMask, Byte ucEnable);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            public static extern cFTD2xx.FT_STATUS FT_GetBitMode(UInt32 ftHandle, ref Byte pucMode);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetUSBParameters(UInt32 ftHandle, UInt32 dwInTransferSize, UInt32 dwOutTransferSize);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetDeadmanTimeout(UInt32 ftHandle, UInt32 ulDeadmanTimeout);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private unsafe static extern cFTD2xx.FT_STATUS FT_GetDeviceInfo(UInt32 ftHandle, ref cFTD2xx.FT_DEVICE lpftDevice, ref UInt32 lpdwID, ref byte SerialNumber, ref byte Description, void* Dummy);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_StopInTask(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_RestartInTask(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_SetResetPipeRetryCount(UInt32 ftHandle, UInt32 dwCount);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_ResetPort(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_CyclePort(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_CreateDeviceInfoList(ref UInt32 lpdwNumDevs);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private unsafe static extern cFTD2xx.FT_STATUS FT_GetDeviceInfoDetail(UInt32 index, out UInt32 flags, out UInt32 type, out UInt32 id, out UInt32 locId, void* serialNumber, void* description, out UInt32 handle);

            [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
            private static extern cFTD2xx.FT_STATUS FT_Rescan();
            #endregion

            // Public Properties

            public UInt32 HPort
            {
                get
                {
                    return m_hPort;
                }

                set
                {
                    m_hPort = value;
                }
            }

            public cFTD2xx()
            {
            }
            ~cFTD2xx()
            {
            }

            /// <summary>
            /// Device is a zero-based index into the currently attached devices.
            /// </summary>
            public cFTD2xx.FT_STATUS Open(UInt32 Device)
            {
                return FT_Open(Device, ref m_hPort);
            }


            /// <summary>
            /// SerialNumber and Description are refs to the first byte of caller-owned buffers. The
            /// driver writes NUL-terminated text past that byte, so the buffers must be pinned
            /// arrays that are large enough.
            /// </summary>
            public unsafe cFTD2xx.FT_STATUS GetDeviceInfo(ref FT_DEVICE lpftDevice, ref UInt32 lpdwID, ref byte SerialNumber, ref byte Description, void* Dummy)
            {
                return FT_GetDeviceInfo(m_hPort, ref lpftDevice, ref lpdwID, ref SerialNumber, ref Description, Dummy);
            }

            public cFTD2xx.FT_STATUS Close()
            {
                return FT_Close(m_hPort);
            }

            public cFTD2xx.FT_STATUS SetBaudRate(UInt32 BaudRate)
            {
                return FT_SetBaudRate(m_hPort, BaudRate);
            }


            public cFTD2xx.FT_STATUS SetBitMode(Byte Mask, Byte Mode)
            {
                return FT_SetBitMode(m_hPort, Mask, Mode);
            }

            /// <summary>
            /// Zeroes the out value so the caller gets 0 if the native call leaves it untouched.
            /// </summary>
            public cFTD2xx.FT_STATUS GetBitMode(out Byte pucMode)
            {
                pucMode = 0x00;
                return FT_GetBitMode(m_hPort, ref pucMode);
            }

            /// <summary>
            /// Sends the whole array. BytesWritten reports how many bytes the driver accepted,
            /// which can be fewer than the length after a timeout.
            /// </summary>
            public unsafe cFTD2xx.FT_STATUS Write(Byte[] Buffer, ref UInt32 BytesWritten)
            {
                // Pins the array for the duration of the native call. An empty array gives a null
                // pointer, and the length passed is then 0.
                fixed (Byte* pBuffer = Buffer)
                {
                    return FT_Write(m_hPort, pBuffer, (UInt32)Buffer.Length, ref BytesWritten);
                }
            }

            /// <summary>
            /// Requests up to Buffer.Length bytes. BytesReturned tells how many are valid, and the
            /// rest of the buffer keeps its previous contents.
            /// </summary>
            public unsafe cFTD2xx.FT_STATUS Read(ref Byte[] Buffer, ref UInt32 BytesReturned)
            {
                fixed (Byte* pBuffer = Buffer)
                {
                    return FT_Read(m_hPort, pBuffer, (UInt32)Buffer.Length, ref BytesReturned);
                }
            }

            public cFTD2xx.FT_STATUS Purge(UInt32 Mask)
            {
                return FT_Purge(m_hPort, Mask);
            }

            public cFTD2xx.FT_STATUS SetLatencyTimer(Byte Latency)
            {
                return FT_SetLatencyTimer(m_hPort, Latency);
            }

            public cFTD2xx.FT_STATUS GetLatencyTimer(ref Byte latency)
            {
                return FT_GetLatencyTimer(m_hPort, ref latency);
            }


            /// <summary>
            /// Copies the name into a zero-filled array one byte longer than the string, which
            /// leaves a trailing NUL for the native side. For example, a 6-character name becomes 7
            /// bytes with byte 6 = 0. LocationID is passed through as the open-flags argument.
            /// </summary>
            public unsafe cFTD2xx.FT_STATUS OpenEx(ref string DeviceName, UInt32 LocationID)
            {
                cFTD2xx.FT_STATUS ftStatus;

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                Byte[] TempStr = ascii.GetBytes(DeviceName);
                // new Byte[] starts zeroed, so the extra final byte is always the terminator as
                // long as every character encodes to one byte.
                Byte[] DevStr = new Byte[DeviceName.Length + 1];
                System.Array.Copy(TempStr, DevStr, TempStr.Length);

                // The fixed block keeps the garbage collector from moving the array while native
                // code reads it. The pointer is valid only inside the block.
                fixed (Byte* pStr = DevStr)
                {
                    ftStatus = FT_OpenEx(pStr, LocationID, ref m_hPort);
                }

                return ftStatus;
            }

            /// <summary>
            /// Opens by serial number and stores the handle in this instance's HPort. The name is
            /// passed the same NUL-terminated way as in OpenEx.
            /// </summary>
            public unsafe cFTD2xx.FT_STATUS OpenEx2(string serialNumber)
            {
                cFTD2xx.FT_STATUS ftStatus;

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                Byte[] TempStr = ascii.GetBytes(serialNumber);
                Byte[] DevStr = new Byte[serialNumber.Length + 1];
                System.Array.Copy(TempStr, DevStr, TempStr.Length);

                fixed (Byte* pStr = DevStr)
                {
                    ftStatus = FT_OpenEx(pStr, FT_OPEN_BY_SERIAL_NUMBER, ref m_hPort);
                }

                return ftStatus;
            }

            public cFTD2xx.FT_STATUS SetTimeouts(UInt32 readTimeout, UInt32 writeTimeout)
            {
                cFTD2xx.FT_STATUS ftStatus = FT_SetTimeouts(m_hPort, readTimeout, writeTimeout);
                return ftStatus;
            }

            /// <summary>
            /// All three outputs are zeroed first because C# requires out parameters to be assigned
            /// before they are passed by ref.
            /// </summary>
            public cFTD2xx.FT_STATUS GetStatus(out UInt32 rxBytes, out UInt32 txBytes, out UInt32 eventDWord)
            {
                rxBytes = 0x00;
                txBytes = 0x00;
                eventDWord = 0x00;
                return FT_GetStatus(m_hPort, ref rxBytes, ref txBytes, ref eventDWord);
            }

            /// <summary>
            /// Static form that returns the handle to the caller instead of storing it in an
            /// instance. cFTCSPI.OpenEx2 uses it to fill its own handle.
            /// </summary>
            public static unsafe cFTD2xx.FT_STATUS OpenEx2(string serialNumber, out UInt32 handle)
            {
                cFTD2xx.FT_STATUS ftStatus;

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                Byte[] TempStr = ascii.GetBytes(serialNumber);
                Byte[] DevStr = new Byte[serialNumber.Length + 1];
                System.Array.Copy(TempStr, DevStr, TempStr.Length);

                // An out parameter must be assigned before it can be passed by ref to the native
                // call.
                handle = 0x00;

                fixed (Byte* pStr = DevStr)
                {
                    ftStatus = FT_OpenEx(pStr, FT_OPEN_BY_SERIAL_NUMBER, ref handle);
                }

                return ftStatus;
            }


            /// <summary>
            /// Builds the driver's internal device list and returns its size. The list must be
            /// rebuilt before GetDeviceInfoDetail indexes reflect newly attached or removed
            /// devices.
            /// </summary>
            public static cFTD2xx.FT_STATUS CreateDeviceInfoList(out UInt32 numberOfDevicesConnected)
            {
                // Assigned first because out values must be set before they are passed by ref.
                numberOfDevicesConnected = 0x00;
                cFTD2xx.FT_STATUS ftStatus = FT_CreateDeviceInfoList(ref numberOfDevicesConnected);
                return ftStatus;
            }

            public static unsafe cFTD2xx.FT_STATUS ListDevicesBySerialNumber(out string[] devices)
            {
                cFTD2xx.FT_STATUS ftStatus;
                // Stays null if the driver returns anything other than FT_OK.
                devices = null;
                int i;

                // Pins a 21-entry pointer table for the driver's list call. The first 20 entries
                // each get a 64-byte unmanaged buffer and the last stays null, so the table is
                // null-terminated. Each name the driver returns must fit in 64 bytes including its
                // NUL.
                fixed (Char** devA = new Char*[21])
                {
                    // Receives the device count the driver writes. It is read back as a single
                    // 32-bit value.
                    fixed (UInt32* num = new UInt32[1])
                    {
                        for (i = 0; i < 20; ++i)
                            devA[i] = (Char*)System.Runtime.InteropServices.Marshal.AllocHGlobal(64);
                        // After the loop i is 20, so this nulls the 21st slot.
                        devA[i] = null;

                        // FT_LIST_ALL with the serial-number flag asks for every attached device's
                        // serial string, written into the buffers above.
                        ftStatus = FT_ListDevices(devA, num, FT_LIST_ALL | FT_OPEN_BY_SERIAL_NUMBER);

                        if (ftStatus == cFTD2xx.FT_STATUS.FT_OK)
                        {
                            // The array takes the full reported count. Only the first 20 entries
                            // are filled, so with more than 20 devices the later entries stay
                            // null.
                            devices = new String[(int)(*num)];
                            // Stops at the reported count or 20, whichever is smaller. This keeps
                            // the loop inside the pointer table. For example, 3 devices fill
                            // entries 0 to 2 and 25 devices fill entries 0 to 19.
                            for (int j = 0; j < *num && j < 20; ++j)
                                devices[j] = System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)(*(devA + j)));
                        }
                    }
                }

                return ftStatus;
            }

            /// <summary>
            /// Reads one entry from the list built by CreateDeviceInfoList. Index runs from 0 to
            /// count-1.
            /// </summary>
            public static unsafe cFTD2xx.FT_STATUS GetDeviceInfoDetail(UInt32 index, out UInt32 flags, out UInt32 type, out UInt32 id, out UInt32 locId, out string serialNumber, out string description, out UInt32 handle)
            {
                cFTD2xx.FT_STATUS ftStatus = cFTD2xx.FT_STATUS.FT_OK;
                serialNumber = "";
                description = "";

                // 16 chars = 32 bytes and 64 chars = 128 bytes of pinned space that the driver
                // fills with single-byte NUL-terminated strings.
                fixed (Char* ser = new Char[16])
                {
                    fixed (Char* desc = new Char[64])
                    {
                        ftStatus = FT_GetDeviceInfoDetail(index, out flags, out type, out id, out locId, ser, desc, out handle);
                        // Both strings stay empty on failure. The numeric out values are whatever
                        // the native call wrote.
                        if (ftStatus == cFTD2xx.FT_STATUS.FT_OK)
                        {
                            // PtrToStringAnsi reads single-byte text up to the first NUL, so it
                            // ignores the Char typing of the buffer.
                            serialNumber = System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)ser);
                            description = System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)desc);
                        }
                    }
                }
                return ftStatus;

            }

            /// <summary>
            /// Serial-only wrapper over GetDeviceInfoDetail. The other detail values are discarded.
            /// </summary>
            public static cFTD2xx.FT_STATUS GetDeviceSerial(UInt32 index, out string serialNumber)
            {
                serialNumber = "";
                UInt32 flags, type, id, locId, handle;
                string desc;

                return GetDeviceInfoDetail(index, out flags, out type, out id, out locId, out serialNumber, out desc, out handle);
            }

            public static cFTD2xx.FT_STATUS Rescan()
            {
                return FT_Rescan();
            }


            public cFTD2xx.FT_STATUS SetUSBParameters(UInt32 inTransferSize, UInt32 outTransferSize)
            {
                return FT_SetUSBParameters(m_hPort, inTransferSize, outTransferSize);
            }


            public cFTD2xx.FT_STATUS ResetPort()
            {
                return FT_ResetPort(m_hPort);
            }

            public cFTD2xx.FT_STATUS ResetDevice()
            {
                return FT_ResetDevice(m_hPort);
            }


            public cFTD2xx.FT_STATUS SetChars(Byte eventChar, Byte eventCharEnabled, Byte errorChar, Byte errorCharEnabled)
            {
                return FT_SetChars(m_hPort, eventChar, eventCharEnabled, errorChar, errorCharEnabled);
            }

            /// <summary>
            /// FlowControl values are 16-bit masks. Casting to char keeps all 16 bits, and the
            /// native parameter is marshalled as an unsigned 16-bit value.
            /// </summary>
            public cFTD2xx.FT_STATUS SetFlowControl(FlowControl flowControl, byte xonChar, byte xoffChar)
            {
                char fc = (char)flowControl;
                return FT_SetFlowControl(m_hPort, fc, xonChar, xoffChar);
            }


            // Structures
            
            public struct ft_program_data
            {

                public UInt32 Signature1;
                public UInt32 Signature2;
                public UInt32 Version;              //  (0-1077)
                public UInt16 VendorId;
                public UInt16 ProductId;

                /// <summary>
                /// Each pointer must point at a caller-supplied buffer of the size noted. The
                /// struct does not own these buffers.
                /// </summary>
                public unsafe Byte* Manufacturer;   //[32];
                public unsafe Byte* ManufacturerId; //[16];
                public unsafe Byte* Description;    //[64];
                public unsafe Byte* SerialNumber;   //[16];

                public UInt16 MaxPower;
                public UInt16 PnP;                  // 0 - FALSE, NZ - TRUE
                public UInt16 SelfPowered;          // 0 - FALSE, NZ - TRUE
                public UInt16 RemoteWakeup;         // 0 - FALSE, NZ - TRUE


                // Rev4 extensions
                public Byte Rev4;                   // non-zero if Rev4 chip, zero otherwise
                public Byte IsoIn;                  // non-zero if in endpoint is isochronous
                public Byte IsoOut;                 // non-zero if out endpoint is isochronous
                public Byte PullDownEnable;         // non-zero if pull down enabled
                public Byte SerNumEnable;           // non-zero if serial number to be used
                public Byte USBVersionEnable;       // non-zero if chip uses USBVersion
                /// <summary>
                /// BCD encoding: 0x0200 reads as 2.00 and 0x0110 as 1.10.
                /// </summary>
                public UInt16 USBVersion;           // BCD (0x0200 => USB2)


                // Rev 5 (FT2232) extensions
                public Byte Rev5;                   // non-zero if Rev5 chip,  zero otherwise
                public Byte IsoInA;                 // non-zero if in endpoint is isochronous
                public Byte IsoInB;                 // non-zero if in endpoint is isochronous
                public Byte IsoOutA;                // non-zero if out endpoint is isochronous
                public Byte IsoOutB;                // non-zero if out endpoint is isochronous
                public Byte PullDownEnable5;        // non-zero if pull down enabled
                public Byte SerNumEnable5;          // non-zero if serial number to be used
                public Byte USBVersionEnable5;      // non-zero if chip uses USBVersion
                public UInt16 USBVersion5;          // BCD (0x0200 => USB2)
                public Byte AIsHighCurrent;         // non-zero if interface is high current
                public Byte BIsHighCurrent;         // non-zero if interface is high current
                public Byte IFAIsFifo;              // non-zero if interface is 245 FIFO
                public Byte IFAIsFifoTar;           // non-zero if interface is 245 FIFO CPU target
                public Byte IFAIsFastSer;           // non-zero if interface is Fast serial
                public Byte AIsVCP;                 // non-zero if interface is to use VCP drivers
                public Byte IFBIsFifo;              // non-zero if interface is 245 FIFO
                public Byte IFBIsFifoTar;           // non-zero if interface is 245 FIFO CPU target
                public Byte IFBIsFastSer;           // non-zero if interface is Fast serial
                public Byte BIsVCP;                 // non-zero if interface is to use VCP drivers

                // Rev 6 (231XB) extensions
                public Byte UseExtOsc;              // Use External Oscillator
                public Byte HighDriveIOs;           // High Drive I/Os
                public Byte EndpointSize;           // Endpoint size

                // Rev 7 (FT-232R Extensions)
                public Byte PullDownEnableR;        // non-zero if pull down enabled
                public Byte SerNumEnableR;          // non-zero if serial number to be used
                public Byte InvertTXD;              // non-zero if invert TXD
                public Byte InvertRXD;              // non-zero if invert RXD
                public Byte InvertRTS;              // non-zero if invert RTS
                public Byte InvertCTS;              // non-zero if invert CTS
                public Byte InvertDTR;              // non-zero if invert DTR
                public Byte InvertDSR;              // non-zero if invert DSR
                public Byte InvertDCD;              // non-zero if invert DCD
                public Byte InvertRI;               // non-zero if invert RI
                public Byte Cbus0;                  // Cbus Mux control
                public Byte Cbus1;                  // Cbus Mux control
                public Byte Cbus2;                  // Cbus Mux control
                public Byte Cbus3;                  // Cbus Mux control
                public Byte Cbus4;                  // Cbus Mux control
                public Byte RIsVCP;                 // non-zero if using VCP driver
            };
        }

        /// <summary>
        /// Wraps FTCI2C.dll. Every instance method uses the handle stored by Open or OpenEx.
        /// </summary>
        public class cFTCI2C
        {
            // FTC_STATUS contains enumerated values indicating the function status. 
            public enum FTC_STATUS
            {
                FTC_SUCCESS = 0,// The function was successful. 
                FTC_INVALID_HANDLE,// The handle passed to the function was invalid. 
                FTC_DEVICE_NOT_FOUND,//The device could not be found. 
                FTC_DEVICE_NOT_OPENED,//The device was not opened. 
                FTC_IO_ERROR, //An input/output error occurred. 
                FTC_INSUFFICIENT_RESOURCES,//Insufficient resources are available. 
                FTC_FAILED_TO_COMPLETE_COMMAND = 20,//The function failed to complete the requested command.
                FTC_FAILED_TO_SYNCHRONIZE_DEVICE_MPSSE, //The function failed to synchronize with the I2C device.
                FTC_INVALID_DEVICE_NAME_INDEX,//The device name index passed to the function was invalid.
                FTC_NULL_DEVICE_NAME_BUFFER_POINTER,//The device name buffer pointer passed to the function was NULL.
                FTC_DEVICE_NAME_BUFFER_TOO_SMALL,//The device name buffer passed to the function was not big enough.
                FTC_INVALID_DEVICE_NAME,//The device name passed to the function was invalid.
                FTC_INVALID_LOCATION_ID,//The location ID passed to the function was invalid.
                FTC_DEVICE_IN_USE,//The device is already in use.
                FTC_TOO_MANY_DEVICES,//The device name passed to the function was invalid
                FTC_EXTERNAL_DEVICE_NOT_FOUND,//No I2C device was found at the location passed to either the FT2232C I2C_Read or I2C_Write function
                FTC_INVALID_CLOCK_DIVISOR,//The clock divisor passed to the function was invalid.
                FTC_NULL_CONTROL_DATA_BUFFER_POINTER,//The control data buffer pointer passed to the function was NULL.
                FTC_INVALID_NUMBER_CONTROL_BYTES,//The number of control bytes to write passed to the function was invalid.
                FTC_CONTROL_ACKNOWLEDGE_TIMEOUT,//The acknowledge for the control byte(s) written timed out.
                FTC_NULL_WRITE_DATA_BUFFER_POINTER,//The write data buffer pointer passed to the function was NULL.
                FTC_INVALID_NUMBER_DATA_BYTES_WRITE,//The number of data bytes to send passed to the function was invalid.
                FTC_DATA_ACKNOWLEDGE_TIMEOUT,//The acknowledge for the data byte(s) written timed out.                                        
                FTC_INVALID_WRITE_TYPE,//The write type passed to the function was invalid.
                FTC_NUMBER_BYTES_TOO_SMALL_PAGE_WRITE,//to specify the page number the data is to be written to (1 control byte), 
                                                      //at least one data byte (to specify the EEPROM device's bit 8) 
                                                      //and to have at least 2 bytes per page (even though the max page size is 64 for the 16F32).
                FTC_NULL_PAGE_WRITE_BUFFER_POINTER,//The page write data buffer pointer passed to the function was NULL.
                FTC_NULL_READ_DATA_BUFFER_POINTER,//The read data buffer pointer passed to the function was NULL.
                FTC_INVALID_NUMBER_DATA_BYTES_READ,//The number of data bytes to read passed to the function was invalid.
                FTC_INVALID_READ_TYPE,//The read type passed to the function was invalid.
                FTC_INVALID_COMMS_MODE,//The communications mode passed to the function was invalid.
                FTC_NULL_DLL_VERSION_BUFFER_POINTER,//The DLL version buffer pointer passed to the function was NULL.
                FTC_DLL_VERSION_BUFFER_TOO_SMALL,//The DLL version buffer was not large enough to hold the returned version string.
                FTC_NULL_LANGUAGE_CODE_BUFFER_POINTER,//The language code buffer pointer passed to the function was NULL.
                FTC_NULL_ERROR_MESSAGE_BUFFER_POINTER,//The error message buffer pointer passed to the function was NULL.
                FTC_ERROR_MESSAGE_BUFFER_TOO_SMALL,//The error message buffer was not large enough.
                FTC_INVALID_LANGUAGE_CODE,//The language code passed to the function was not valid.
                FTC_INVALID_STATUS_CODE,//The status code passed to the function was invalid.
            };
            // Used with I2C_Write function to specify number of pages the host will write to and the size in bytes of those pages.
            public struct FTC_Page_Write_Data
            {
                public UInt32 dwNumPages; //Number of pages the host will write to.
                public UInt32 dwNumBytesPerPage;//Number of bytes per page.
            }


            // Port Handle
            private UInt32 m_hPort = 0;

            //Static Const
            public const UInt32 NO_WRITE_TYPE = 0;
            public const UInt32 BYTE_WRITE_TYPE = 1;
            public const UInt32 PAGE_WRITE_TYPE = 2;
            public const UInt32 BYTE_READ_TYPE = 1;
            public const UInt32 BLOCK_READ_TYPE = 2;
            public const UInt32 STANDARD_MODE = 1;
            public const UInt32 FAST_MODE = 2;
            /// <summary>
            /// Upper limits for the buffer lengths the native calls accept. A longer array passes a
            /// length the library rejects.
            /// </summary>
            public const UInt32 MAX_WRITE_CONTROL_BYTES_BUFFER_SIZE = 256;
            public const UInt32 MAX_WRITE_DATA_BYTES_BUFFER_SIZE = 65536;
            public const UInt32 MAX_READ_DATA_BYTES_BUFFER_SIZE = 65536;

            #region "DLL ENTRY POINT FUNCTIONS"

            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private static extern FTC_STATUS I2C_GetNumDevices(ref UInt32 lpdwNumDevices);

            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private unsafe static extern FTC_STATUS I2C_GetDeviceNameLocID(UInt32 dwDeviceNameIndex, void* lpDeviceNameBuffer, UInt32 dwBufferSize, ref UInt32 lpdwLocationID);


            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private unsafe static extern FTC_STATUS I2C_OpenEx(void* lpDeviceName, UInt32 dwLocationID, ref UInt32 pftHandle);

            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private static extern FTC_STATUS I2C_Open(ref UInt32 pftHandle);

            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private static extern FTC_STATUS I2C_Close(UInt32 ftHandle);


            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private static extern FTC_STATUS I2C_InitDevice(UInt32 ftHandle, UInt32 dwClockDivisor);

            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private static extern FTC_STATUS I2C_GetClock(UInt32 dwClockDivisor, ref UInt32 lpdwClockFrequencyHz);

            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private static extern FTC_STATUS I2C_SetClock(UInt32 ftHandle, UInt32 dwClockDivisor, ref UInt32 lpdwClockFrequencyHz);

            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private static extern FTC_STATUS I2C_SetLoopback(UInt32 ftHandle, bool bLoopbackState);

            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private static extern FTC_STATUS I2C_SetMode(UInt32 ftHandle, UInt32 dwCommsMode);


            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private unsafe static extern FTC_STATUS I2C_Write(UInt32 ftHandle, void* pWriteControlBuffer, UInt32 dwNumControlBytesToWrite, bool bControlAcknowledge, UInt32 dwControlAckTimeoutmSecs, bool bStopCondition, UInt32 dwDataWriteTypes, void* pWriteDataBuffer, UInt32 dwNumDataBytesToWrite, bool bDataAcknowledge, UInt32 dwDataAckTimeoutmSecs, ref FTC_Page_Write_Data pPageWriteData);

            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private unsafe static extern FTC_STATUS I2C_Read(UInt32 ftHandle, void* pWriteControlBuffer, UInt32 dwNumControlBytesToWrite, bool bControlAcknowledge, UInt32 dwControlAckTimeoutmSecs, UInt32 dwDataReadTypes, void* pReadDataBuffer, UInt32 dwNumDataBytesToRead);


            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private unsafe static extern FTC_STATUS I2C_GetDllVersion(void* lpDllVersionBuffer, UInt32 dwBufferSize);

            [System.Runtime.InteropServices.DllImport("FTCI2C.dll")]
            private unsafe static extern FTC_STATUS I2C_GetErrorCodeString(void* lpLanguage, FTC_STATUS StatusCode, void* lpErrorMessageBuffer, UInt32 dwBufferSize);

            #endregion

            // Public Properties

            // Number of ms to wait for the acknowledge of any byte written to the control registers of the I2C slave device.
            public UInt32 ControlAckTimeoutmSecs
            {
                get { return mControlAckTimeoutmSecs; }
                set { mControlAckTimeoutmSecs = value; }
            }
            private UInt32 mControlAckTimeoutmSecs;

            // Number of ms to wait for the acknowledge of any data byte written to the I2C slave device.
            public UInt32 DataAckTimeoutmSecs
            {
                get { return mDataAckTimeoutmSecs; }
                set { mDataAckTimeoutmSecs = value; }
            }
            private UInt32 mDataAckTimeoutmSecs;

            public cFTCI2C()
            {
            }
            ~cFTCI2C()
            {
            }


            public FTC_STATUS GetNumDevices(ref UInt32 NumDevices)
            {
                return I2C_GetNumDevices(ref NumDevices);
            }

            // *** COULD BE BROKEN DUE TO MARSHALLING *** Use carefully
            public unsafe FTC_STATUS GetDeviceNameLocID(UInt32 DeviceNameIndex, ref string DeviceNameBuffer, ref UInt32 LocationID)
            {
                FTC_STATUS ftStatus;
                Byte[] DevName = new Byte[50];

                fixed (Byte* pDevName = DevName)
                {
                    ftStatus = I2C_GetDeviceNameLocID(DeviceNameIndex, pDevName, (UInt32)DevName.Length, ref LocationID);
                }

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                // The zero-filled buffer decodes with trailing NUL characters, which the Trim
                // below removes. Bytes above 0x7F decode as '?'.
                DeviceNameBuffer = ascii.GetString(DevName);
                // Trim removes NULs from both ends of the string, but not NULs in the middle.
                DeviceNameBuffer = DeviceNameBuffer.Trim(new char[1] { (char)0x000 }); // null character

                return ftStatus;
            }


            /// <summary>
            /// The name is passed as a NUL-terminated byte string in the same way as
            /// cFTD2xx.OpenEx.
            /// </summary>
            public unsafe FTC_STATUS OpenEx(ref string DeviceName, UInt32 LocationID)
            {
                FTC_STATUS ftStatus;

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                Byte[] TempStr = ascii.GetBytes(DeviceName);
                Byte[] DevStr = new Byte[DeviceName.Length + 1];
                System.Array.Copy(TempStr, DevStr, TempStr.Length);

                fixed (Byte* pStr = DevStr)
                {
                    ftStatus = I2C_OpenEx(pStr, LocationID, ref m_hPort);
                }

                return ftStatus;
            }

            public FTC_STATUS Open()
            {
                return I2C_Open(ref m_hPort);
            }


            public FTC_STATUS Close()
            {
                return I2C_Close(m_hPort);
            }


            /// <summary>
            /// Must follow a successful open. The divisor sets the bus clock, and GetClock returns
            /// the resulting frequency without touching a device.
            /// </summary>
            public FTC_STATUS InitDevice(UInt32 ClockDivisor)
            {
                return I2C_InitDevice(m_hPort, ClockDivisor);
            }

            public FTC_STATUS GetClock(UInt32 ClockDivisor, ref UInt32 ClockFrequencyHz)
            {
                return I2C_GetClock(ClockDivisor, ref ClockFrequencyHz);
            }

            public FTC_STATUS SetClock(UInt32 ClockDivisor, ref UInt32 ClockFrequencyHz)
            {
                return I2C_SetClock(m_hPort, ClockDivisor, ref ClockFrequencyHz);
            }

            public FTC_STATUS SetLoopback(bool LoopbackState)
            {
                return I2C_SetLoopback(m_hPort, LoopbackState);
            }

            public FTC_STATUS SetMode(UInt32 CommsMode)
            {
                return I2C_SetMode(m_hPort, CommsMode);
            }

            /// <summary>
            /// The number of control bytes comes from WriteControlBuffer.Length and the number of
            /// bytes read from ReadDataBuffer.Length. Size both arrays exactly.
            /// </summary>
            public unsafe FTC_STATUS Read(Byte[] WriteControlBuffer, bool ControlAcknowledge, UInt32 DataReadTypes, ref Byte[] ReadDataBuffer)
            {
                FTC_STATUS ftStatus;

                fixed (Byte* pWriteControlBuffer = WriteControlBuffer)
                {
                    fixed (Byte* pReadDataBuffer = ReadDataBuffer)
                    {
                        ftStatus = I2C_Read(m_hPort,
                                             pWriteControlBuffer,
                                             (UInt32)WriteControlBuffer.Length,
                                             ControlAcknowledge,
                                             mControlAckTimeoutmSecs,
                                             DataReadTypes,
                                             pReadDataBuffer,
                                             (UInt32)ReadDataBuffer.Length);
                    }
                }
                return ftStatus;
            }

            /// <summary>
            /// Control and data byte counts are the array lengths. PageWriteData is read only for
            /// page writes but must always be passed.
            /// </summary>
            public unsafe FTC_STATUS Write(Byte[] WriteControlBuffer, bool ControlAcknowledge, bool StopCondition, UInt32 DataWriteTypes, Byte[] WriteDataBuffer, bool DataAcknowledge, ref FTC_Page_Write_Data PageWriteData)
            {
                FTC_STATUS ftStatus;

                fixed (Byte* pWriteControlBuffer = WriteControlBuffer)
                {
                    fixed (Byte* pWriteDataBuffer = WriteDataBuffer)
                    {
                        ftStatus = I2C_Write(m_hPort,
                                              pWriteControlBuffer,
                                              (UInt32)WriteControlBuffer.Length,
                                              ControlAcknowledge,
                                              ControlAckTimeoutmSecs,
                                              StopCondition,
                                              DataWriteTypes,
                                              pWriteDataBuffer,
                                              (UInt32)WriteDataBuffer.Length,
                                              DataAcknowledge,
                                              DataAckTimeoutmSecs,
                                              ref PageWriteData);
                    }
                }

                return ftStatus;
            }


            /// <summary>
            /// The version text is read into a fixed 50-byte buffer. A text that does not fit shows
            /// up in the returned status.
            /// </summary>
            public unsafe FTC_STATUS GetDllVersion(ref string DllVersionBuffer)
            {
                FTC_STATUS ftStatus;
                Byte[] DLLver = new Byte[50];

                fixed (Byte* pDLLver = DLLver)
                {
                    ftStatus = I2C_GetDllVersion(pDLLver, (UInt32)DLLver.Length);
                }

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                DllVersionBuffer = ascii.GetString(DLLver);
                DllVersionBuffer = DllVersionBuffer.Trim(new char[1] { (char)0x000 }); // null character

                return ftStatus;
            }


            public unsafe FTC_STATUS GetErrorCodeString(FTC_STATUS StatusCode, ref string ErrorMessageBuffer)
            {
                FTC_STATUS ftStatus;
                // 100-byte buffer for the message text.
                Byte[] DevName = new Byte[100];
                // Two-byte language code followed by a NUL terminator, as the native call expects
                // a C string.
                Byte[] language = new Byte[3];
                language[0] = 0x045;
                language[1] = 0x04E;
                language[2] = 0x000;

                fixed (Byte* pDevName = DevName)
                {
                    fixed (Byte* pLanguage = language)
                    {
                        ftStatus = I2C_GetErrorCodeString(pLanguage, StatusCode, pDevName, (UInt32)DevName.Length);
                    }
                }

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                ErrorMessageBuffer = ascii.GetString(DevName);
                ErrorMessageBuffer = ErrorMessageBuffer.Trim(new char[1] { (char)0x000 }); // null character

                return ftStatus;
            }
        }

        /// <summary>
        /// Wraps FTCSPI.dll. Every instance method uses the handle stored by Open, OpenEx or
        /// OpenEx2.
        /// </summary>
        public class cFTCSPI
        {
            // FTC_STATUS contains enumerated values indicating the function status. 
            public enum FTC_STATUS
            {
                FTC_SUCCESS = 0,//, The function was successful. 
                FTC_INVALID_HANDLE,//, The handle passed to the function was invalid. 
                FTC_DEVICE_NOT_FOUND,//, The device could not be found. 
                FTC_DEVICE_NOT_OPENED,//, The device was not opened. 
                FTC_IO_ERROR,//, An input/output error occurred. 
                FTC_INSUFFICIENT_RESOURCES,//, Insufficient resources are available. 
                FTC_FAILED_TO_COMPLETE_COMMAND = 20,//, The function failed to complete the requested command.
                FTC_FAILED_TO_SYNCHRONIZE_DEVICE_MPSSE,//, The function failed to synchronize with the serial peripheral device.
                FTC_INVALID_DEVICE_NAME_INDEX,//, The device name index passed to the function was invalid.
                FTC_NULL_DEVICE_NAME_BUFFER_POINTER,//, The device name buffer pointer passed to the function was NULL.
                FTC_DEVICE_NAME_BUFFER_TOO_SMALL,//, The device name buffer passed to the function was not big enough.
                FTC_INVALID_DEVICE_NAME,//, The device name passed to the function was invalid.
                FTC_INVALID_LOCATION_ID,//, The location ID passed to the function was invalid.
                FTC_DEVICE_IN_USE,//, The device is already in use.
                FTC_TOO_MANY_DEVICES,//, The device name passed to the function was invalid
                FTC_INVALID_CLOCK_DIVISOR,//, The clock divisor passed to the function was invalid.
                FTC_NULL_INPUT_BUFFER_POINTER,//, The input buffer pointer passed to the function was NULL.
                FTC_NULL_CHIP_SELECT_BUFFER_POINTER,//, The chip select buffer pointer passed to the function was NULL.
                FTC_NULL_INPUT_OUTPUT_BUFFER_POINTER,//, The input/output buffer pointer passed to the function was NULL.
                FTC_NULL_OUTPUT_PINS_BUFFER_POINTER,//, The output pins buffer pointer passed to the function was NULL.
                FTC_NULL_INITIAL_CONDITION_BUFFER_POINTER,//, The initial conditions buffer pointer passed to the function was NULL.
                FTC_NULL_WRITE_CONTROL_BUFFER_POINTER,//, The write control buffer pointer passed to the function was NULL.
                FTC_NULL_WRITE_DATA_BUFFER_POINTER,//, The write data buffer pointer passed to the function was NULL.
                FTC_NULL_WAIT_DATA_WRITE_BUFFER_POINTER,//, The wait data write buffer pointer passed to the function was NULL.
                FTC_NULL_READ_DATA_BUFFER_POINTER,//, The read data buffer pointer passed to the function was NULL.
                FTC_NULL_READ_CMDS_DATA_BUFFER_POINTER,//, The read commands data buffer pointer passed to the function was NULL.
                FTC_INVALID_NUMBER_CONTROL_BITS,//, The number of control bits to write passed to the function was invalid.
                FTC_INVALID_NUMBER_CONTROL_BYTES,//, The number of control bytes to write passed to the function was invalid.
                FTC_NUMBER_CONTROL_BYTES_TOO_SMALL,//,The number of bytes passed to the function to send the command was too small.
                FTC_INVALID_NUMBER_WRITE_DATA_BITS,//, The number of control bits to write passed to the function was invalid.
                FTC_INVALID_NUMBER_WRITE_DATA_BYTES,//, The number of data bytes to send passed to the function was invalid.
                FTC_NUMBER_WRITE_DATA_BYTES_TOO_SMALL,//, The number of exra bytes passed to the fucntion was too few to accommodate the expected return.
                FTC_INVALID_NUMBER_READ_DATA_BITS,//, The number of data bits to read passed to the function was invalid.
                FTC_INVALID_INIT_CLOCK_PIN_STATE,//, The initial clock pin state passed to the function was invalid.
                FTC_INVALID_FT2232C_CHIP_SELECT_PIN,//, The FT2232 chip select pin passed to the function was invalid.
                FTC_INVALID_FT2232C_DATA_WRITE_COMPLETE_PIN,//, The FT2232 data write complete pin passed to the function was invalid.
                FTC_DATA_WRITE_COMPLETE_TIMEOUT,//, The function timed out waiting for the write complete pin state.
                FTC_INVALID_CONFIGURATION_HIGHER_GPIO_PIN,//, The higher input/output pin passed to the function was invalid.
                FTC_COMMAND_SEQUENCE_BUFFER_FULL,//, The command sequence buffer is full. Execute the command sequence buffer then add more commands.
                FTC_NO_COMMAND_SEQUENCE,//, No commands are currently buffered.
                FTC_NULL_DLL_VERSION_BUFFER_POINTER,//, The DLL version buffer pointer passed to the function was NULL.
                FTC_DLL_VERSION_BUFFER_TOO_SMALL,//, The DLL version buffer was not large enough to hold the returned version string.
                FTC_NULL_LANGUAGE_CODE_BUFFER_POINTER,//, The language code buffer pointer passed to the function was NULL.
                FTC_NULL_ERROR_MESSAGE_BUFFER_POINTER,//, The error message buffer pointer passed to the function was NULL.
                FTC_ERROR_MESSAGE_BUFFER_TOO_SMALL,//, The error message buffer was not large enough.
                FTC_INVALID_LANGUAGE_CODE,//, The language code passed to the function was not valid.
                FTC_INVALID_STATUS_CODE//,The status code passed to the function was invalid.
            };
            //The FT_Chip_Select_Pins structure stores the high chip select and GPIO_L0 pins
            //state when not active for the next SPI_Write or SPI_Read command.
            public struct Ft_Chip_Select_Pins
            {
                public bool bADBUS3ChipSelectPinState;//High chip select state when not active
                public bool bADBUS4GPIOL1PinState;//High GPIO_L1 state when not active
                public bool bADBUS5GPIOL2PinState;//High GPIO_L2 state when not active
                public bool bADBUS6GPIOL3PinState;////High GPIO_L3 state when not active
                public bool bADBUS7GPIOL4PinState;//High GPIO_L4 state when not active
            };
            //The FT_Init_Condition structure stores the signal line states before the next
            //read / write operation.
            public struct Ft_Init_Condition
            {
                public bool bClockPinState;//FT2232H SK pin state, true for high, false for low
                public bool bDataOutPinState;//FT2232H DO pin state, true for high, false for low
                public bool bChipSelectPinState;//FT2232H select pin state, true for high, false for low
                /// <summary>
                /// Use one of the ADBUS*ChipSelect/GPIOL constants, 0 to 4.
                /// </summary>
                public UInt32 dwChipSelectPin;//FT2232H select pin ADBUS3 .. ADBUS7
            };
            //The FT_Higher_Pins structure contains data for the higher input/output pins.
            //Structure used in the read and write functions to specify the active state used at the end of each operation. 
            //The pins can be used as user defined GPIO pins if the GPIOH configuration is selected for the FT2232H
            //GPIO pins. The state of only those pins configured for input / output will be specified.
            public struct Ft_Higher_Output_Pins
            {
                public bool bPin1State;//State of the pin (high or low) during the write / read procedures
                public bool bPin1ActiveState;//Active state of the pin (high or low) after the procedure has 
                                            //completed (select or deselect active state)
                public bool bPin2State;
                public bool bPin2ActiveState;
                public bool bPin3State;
                public bool bPin3ActiveState;
                public bool bPin4State;
                public bool bPin4ActiveState;
            };
            //The FT_Input_Output_Pins structure contains the configuration settings for the 
            //input / output pins of the FT2232H GPIO Low and GPIO High port.
            public struct Ft_Input_Output_Pins
            {
                public bool bPin1InputOutputState;//Input (true) or output (false) configuration for the pin
                public bool bPin1LowHighState;//Pin state is low or high
                public bool bPin2InputOutputState;
                public bool bPin2LowHighState;
                public bool bPin3InputOutputState;
                public bool bPin3LowHighState;
                public bool bPin4InputOutputState;
                public bool bPin4LowHighState;
            };
            //The FT_Low_High_Pins structure stores the state of the GPIO Low / GPIO High port pins.
            public struct Ft_Low_High_Pins
            {
                public bool bPin1LowHighState;//Pin state is low or high. Used when reading device input or setting device output.
                public bool bPin2LowHighState;
                public bool bPin3LowHighState;
                public bool bPin4LowHighState;
            };
            //The FT_Wait_Data_Write structure stores the data write complete pin details 
            //used to set up the waiting for data write complete.
            public struct Ft_Wait_Data_Write
            {
                public bool bWaitDataWriteComplete;//Specify if a wait is required.
                /// <summary>
                /// Expects a pin constant from ADBUS4GPIOL1 to ADBUS7GPIOL4, that is 1 to 4.
                /// </summary>
                public UInt32 dwWaitDataWritePin;//Specify the wait pin, expecting ADBUS4 to ADBUS7
                public bool bDataWriteCompleteState;//State the wait pin will go to when data write is complete.
                public UInt32 dwDataWriteTimeoutmSecs;//Number of ms to wait for the data write complete acknowledge
                                                    //from the serial peripheral interface device.
            };
 
            // Port Handle
            private UInt32 m_hPort = 0;

            //Static Const
            public const UInt32 ADBUS3ChipSelect = 0;
            public const UInt32 ADBUS4GPIOL1 = 1;
            public const UInt32 ADBUS5GPIOL2 = 2;
            public const UInt32 ADBUS6GPIOL3 = 3;
            public const UInt32 ADBUS7GPIOL4 = 4;
            public const UInt32 ADBUS2DataIn = 0;
            public const UInt32 ACBUS0GPIOH1 = 1;
            public const UInt32 ACBUS1GPIOH2 = 2;
            public const UInt32 ACBUS2GPIOH3 = 3;
            public const UInt32 ACBUS3GPIOH4 = 4;
            public const UInt32 MAX_WRITE_CONTROL_BYTES_BUFFER_SIZE = 256;
            public const UInt32 MAX_WRITE_DATA_BYTES_BUFFER_SIZE = 65536;
            public const UInt32 MAX_READ_DATA_BYTES_BUFFER_SIZE = 65536;
            /// <summary>
            /// 131071 = 2 * 65536 - 1, the upper bound for a read-command sequence buffer.
            /// </summary>
            public const UInt32 MAX_READ_CMDS_DATA_BYTES_BUFFER_SIZE = 131071;

            #region "DLL ENTRY POINT FUNCTIONS"

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private static extern FTC_STATUS SPI_GetNumDevices(ref UInt32 lpdwNumDevices);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private unsafe static extern FTC_STATUS SPI_GetDeviceNameLocID(UInt32 dwDeviceNameIndex, void* lpDeviceNameBuffer, UInt32 dwBufferSize, ref UInt32 lpdwLocationID);


            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private unsafe static extern FTC_STATUS SPI_OpenEx(void* lpDeviceName, UInt32 dwLocationID, ref UInt32 pftHandle);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private static extern FTC_STATUS SPI_Open(ref UInt32 pftHandle);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private static extern FTC_STATUS SPI_Close(UInt32 ftHandle);


            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private static extern FTC_STATUS SPI_InitDevice(UInt32 ftHandle, UInt32 dwClockDivisor);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private static extern FTC_STATUS SPI_GetClock(UInt32 dwClockDivisor, ref UInt32 lpdwClockFrequencyHz);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private static extern FTC_STATUS SPI_SetClock(UInt32 ftHandle, UInt32 dwClockDivisor, ref UInt32 lpdwClockFrequencyHz);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private static extern FTC_STATUS SPI_SetLoopback(UInt32 ftHandle, bool bLoopbackState);


            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private static extern FTC_STATUS SPI_SetGPIOs(UInt32 ftHandle, ref Ft_Chip_Select_Pins pChipSelectsDisableStates, ref Ft_Input_Output_Pins pHighInputOutputPinsData);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private static extern FTC_STATUS SPI_GetGPIOs(UInt32 ftHandle, ref Ft_Low_High_Pins pHighPinsInputData);


            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private unsafe static extern FTC_STATUS SPI_Write(UInt32 ftHandle, ref Ft_Init_Condition pWriteStartCondition, bool bClockOutDataBitsMSBFirst, bool bClockOutDataBitsPosEdge, UInt32 dwNumControlBitsToWrite, void* pWriteControlBuffer, UInt32 dwNumControlBytesToWrite, bool bWriteDataBits, UInt32 dwNumDataBitsToWrite, void* pWriteDataBuffer, UInt32 dwNumDataBytesToWrite, ref Ft_Wait_Data_Write pWaitDataWriteComplete, ref Ft_Higher_Output_Pins pHighPinsWriteActiveStates);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private unsafe static extern FTC_STATUS SPI_Read(UInt32 ftHandle, ref Ft_Init_Condition pReadStartCondition, bool bClockOutControlBitsMSBFirst, bool bClockOutControlBitsPosEdge, UInt32 dwNumControlBitsToWrite, void* pWriteControlBuffer, UInt32 dwNumControlBytesToWrite, bool bClockInDataBitsMSBFirst, bool bClockInDataBitsPosEdge, UInt32 dwNumDataBitsToRead, void* pReadDataBuffer, ref UInt32 lpdwNumDataBytesReturned, ref Ft_Higher_Output_Pins pHighPinsReadActiveStates);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private static extern FTC_STATUS SPI_ClearDeviceCmdSequence(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private unsafe static extern FTC_STATUS SPI_AddDeviceWriteCmd(UInt32 ftHandle, void* pWriteStartCondition, bool bClockOutDataBitsMSBFirst, bool bClockOutDataBitsPosEdge, UInt32 dwNumControlBitsToWrite, void* pWriteControlBuffer, UInt32 dwNumControlBytesToWrite, bool bWriteDataBits, UInt32 dwNumDataBitsToWrite, void* pWriteDataBuffer, UInt32 dwNumDataBytesToWrite, void* pHighPinsWriteActiveStates);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private unsafe static extern FTC_STATUS SPI_AddDeviceReadCmd(UInt32 ftHandle, void* pReadStartCondition, bool bClockOutControlBitsMSBFirst, bool bClockOutControlBitsPosEdge, UInt32 dwNumControlBitsToWrite, void* pWriteControlBuffer, UInt32 dwNumControlBytesToWrite, bool bClockInDataBitsMSBFirst, bool bClockInDataBitsPosEdge, UInt32 dwNumDataBitsToRead, void* pHighPinsReadActiveStates);


            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private unsafe static extern FTC_STATUS SPI_ExecuteDeviceCmdSequence(UInt32 ftHandle, void* pReadCmdSequenceDataBuffer, ref UInt32 lpdwNumBytesReturned);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private unsafe static extern FTC_STATUS SPI_GetDllVersion(void* lpDllVersionBuffer, UInt32 dwBufferSize);

            [System.Runtime.InteropServices.DllImport("FTCSPI.dll")]
            private unsafe static extern FTC_STATUS SPI_GetErrorCodeString(void* lpLanguage, FTC_STATUS StatusCode, void* lpErrorMessageBuffer, UInt32 dwBufferSize);

            #endregion

            // Public Properties

            public UInt32 HPort
            {
                get
                {
                    return m_hPort;
                }

                set
                {
                    m_hPort = value;
                }
            }

            public cFTCSPI()
            {
            }
            ~cFTCSPI()
            {
            }

            public FTC_STATUS GetNumDevices(ref UInt32 NumDevices)
            {
                return SPI_GetNumDevices(ref NumDevices);
            }

            // *** COULD BE BROKEN DUE TO MARSHALLING *** Use carefully
            public unsafe FTC_STATUS GetDeviceNameLocID(UInt32 DeviceNameIndex, ref string DeviceNameBuffer, ref UInt32 LocationID)
            {
                FTC_STATUS ftStatus;
                Byte[] DevName = new Byte[50];

                fixed (Byte* pDevName = DevName)
                {
                    ftStatus = SPI_GetDeviceNameLocID(DeviceNameIndex, pDevName, (UInt32)DevName.Length, ref LocationID);
                }

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                DeviceNameBuffer = ascii.GetString(DevName);
                DeviceNameBuffer = DeviceNameBuffer.Trim(new char[1] { (char)0x000 }); // null character

                return ftStatus;
            }


            public unsafe FTC_STATUS OpenEx(ref string DeviceName, UInt32 LocationID)
            {
                FTC_STATUS ftStatus;

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                Byte[] TempStr = ascii.GetBytes(DeviceName);
                Byte[] DevStr = new Byte[DeviceName.Length + 1];
                System.Array.Copy(TempStr, DevStr, TempStr.Length);

                fixed (Byte* pStr = DevStr)
                {
                    ftStatus = SPI_OpenEx(pStr, LocationID, ref m_hPort);
                }

                return ftStatus;
            }

            /// <summary>
            /// Opens the channel through the D2XX library and keeps that handle. The D2XX status is
            /// cast numerically, so only codes 0 to 5 map to the same names. Other values fall on
            /// different members or on values with no member.
            /// </summary>
            public cFTCSPI.FTC_STATUS OpenEx2(string serialNumber)
            {
                return (cFTCSPI.FTC_STATUS)cFTD2xx.OpenEx2(serialNumber, out m_hPort);
            }


            public FTC_STATUS Open()
            {
                return SPI_Open(ref m_hPort);
            }


            public FTC_STATUS Close()
            {
                return SPI_Close(m_hPort);
            }


            public FTC_STATUS InitDevice(UInt32 ClockDivisor)
            {
                return SPI_InitDevice(m_hPort, ClockDivisor);
            }

            public FTC_STATUS GetClock(UInt32 ClockDivisor, ref UInt32 ClockFrequencyHz)
            {
                return SPI_GetClock(ClockDivisor, ref ClockFrequencyHz);
            }

            public FTC_STATUS SetClock(UInt32 ClockDivisor, ref UInt32 ClockFrequencyHz)
            {
                return SPI_SetClock(m_hPort, ClockDivisor, ref ClockFrequencyHz);
            }

            public FTC_STATUS SetLoopback(bool LoopbackState)
            {
                return SPI_SetLoopback(m_hPort, LoopbackState);
            }

            public FTC_STATUS SetGPIOs(ref Ft_Chip_Select_Pins ChipSelectsDisableStates, ref Ft_Input_Output_Pins HighInputOutputPinsData)
            {
                return SPI_SetGPIOs(m_hPort, ref ChipSelectsDisableStates, ref HighInputOutputPinsData);
            }

            public FTC_STATUS GetGPIOs(ref Ft_Low_High_Pins HighPinsInputData)
            {
                return SPI_GetGPIOs(m_hPort, ref HighPinsInputData);
            }

            /// <summary>
            /// The bit counts say how many bits are clocked. The byte counts come from the array
            /// lengths, so each array must hold at least enough bytes for its bit count. For
            /// example, 12 bits needs 2 bytes.
            /// </summary>
            public unsafe FTC_STATUS Write(ref Ft_Init_Condition WriteStartCondition, bool ClockOutDataBitsMSBFirst, bool ClockOutDataBitsPosEdge, UInt32 NumControlBitsToWrite, Byte[] WriteControlBuffer, bool WriteDataBits, UInt32 NumDataBitsToWrite, Byte[] WriteDataBuffer, ref Ft_Wait_Data_Write WaitDataWriteComplete, ref Ft_Higher_Output_Pins HighPinsWriteActiveStates)
            {
                FTC_STATUS ftStatus;

                fixed (Byte* pWriteControlBuffer = WriteControlBuffer)
                {
                    fixed (Byte* pWriteDataBuffer = WriteDataBuffer)
                    {
                        ftStatus = SPI_Write(m_hPort,
                                                    ref WriteStartCondition,
                                                    ClockOutDataBitsMSBFirst,
                                                    ClockOutDataBitsPosEdge,
                                                    NumControlBitsToWrite,
                                                    pWriteControlBuffer,
                                                    (UInt32)WriteControlBuffer.Length,
                                                    WriteDataBits,
                                                    NumDataBitsToWrite,
                                                    pWriteDataBuffer,
                                                    (UInt32)WriteDataBuffer.Length,
                                                    ref WaitDataWriteComplete,
                                                    ref HighPinsWriteActiveStates);
                    }
                }

                return ftStatus;
            }

            /// <summary>
            /// NumDataBytesReturned reports how many bytes of ReadDataBuffer were filled. The
            /// buffer must hold at least NumDataBitsToRead/8 bytes rounded up.
            /// </summary>
            public unsafe FTC_STATUS Read(ref Ft_Init_Condition ReadStartCondition, bool ClockOutControlBitsMSBFirst, bool ClockOutControlBitsPosEdge, UInt32 NumControlBitsToWrite, Byte[] WriteControlBuffer, bool ClockInDataBitsMSBFirst, bool ClockInDataBitsPosEdge, UInt32 NumDataBitsToRead, ref Byte[] ReadDataBuffer, ref UInt32 NumDataBytesReturned, ref Ft_Higher_Output_Pins HighPinsReadActiveStates)
            {
                FTC_STATUS ftStatus;

                fixed (Byte* pWriteControlBuffer = WriteControlBuffer)
                {
                    fixed (Byte* pReadDataBuffer = ReadDataBuffer)
                    {
                        ftStatus = SPI_Read(m_hPort,
                                                   ref ReadStartCondition,
                                                   ClockOutControlBitsMSBFirst,
                                                   ClockOutControlBitsPosEdge,
                                                   NumControlBitsToWrite,
                                                   pWriteControlBuffer,
                                                   (UInt32)WriteControlBuffer.Length,
                                                   ClockInDataBitsMSBFirst,
                                                   ClockInDataBitsPosEdge,
                                                   NumDataBitsToRead,
                                                   pReadDataBuffer,
                                                   ref NumDataBytesReturned,
                                                   ref HighPinsReadActiveStates);
                    }
                }

                return ftStatus;
            }


            public FTC_STATUS ClearDeviceCmdSequence()
            {
                return SPI_ClearDeviceCmdSequence(m_hPort);
            }


            // *** WOULD NEED MANAGED POINTERS ***
            public cFTCSPI.FTC_STATUS AddDeviceWriteCmd()
            {
                return FTC_STATUS.FTC_DEVICE_IN_USE;
            }

            // *** WOULD NEED MANAGED POINTERS ***
            public cFTCSPI.FTC_STATUS AddDeviceReadCmd()
            {
                return FTC_STATUS.FTC_DEVICE_IN_USE;
            }

            // *** WOULD NEED MANAGED POINTERS ***
            public cFTCSPI.FTC_STATUS ExecuteCmdSequence()
            {
                return FTC_STATUS.FTC_DEVICE_IN_USE;
            }

            /// <summary>
            /// Same 50-byte buffer and NUL trimming as the I2C version.
            /// </summary>
            public unsafe FTC_STATUS GetDllVersion(ref string DllVersionBuffer)
            {
                FTC_STATUS ftStatus;
                Byte[] DLLver = new Byte[50];

                fixed (Byte* pDLLver = DLLver)
                {
                    ftStatus = SPI_GetDllVersion(pDLLver, (UInt32)DLLver.Length);
                }

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                DllVersionBuffer = ascii.GetString(DLLver);
                DllVersionBuffer = DllVersionBuffer.Trim(new char[1] { (char)0x000 }); // null character

                return ftStatus;
            }


            public unsafe FTC_STATUS GetErrorCodeString(FTC_STATUS StatusCode, ref string ErrorMessageBuffer)
            {
                FTC_STATUS ftStatus;
                Byte[] DevName = new Byte[100];
                // Two-byte language code plus a NUL terminator, built the same way as for I2C.
                Byte[] language = new Byte[3];
                language[0] = 0x045;
                language[1] = 0x04E;
                language[2] = 0x000;

                fixed (Byte* pDevName = DevName)
                {
                    fixed (Byte* pLanguage = language)
                    {
                        ftStatus = SPI_GetErrorCodeString(pLanguage, StatusCode, pDevName, (UInt32)DevName.Length);
                    }
                }

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                ErrorMessageBuffer = ascii.GetString(DevName);
                ErrorMessageBuffer = ErrorMessageBuffer.Trim(new char[1] { (char)0x000 }); // null character

                return ftStatus;
            }
        }

        /// <summary>
        /// Wraps FTCJTAG.dll. Its methods return the status as a plain UInt32 rather than the enum.
        /// </summary>
        public class cFTCJTAG
        {
            // FTC_STATUS contains enumerated values indicating the function status. 
            public enum FTC_STATUS
            {
                FTC_SUCCESS = 0,//, The function was successful. 
                FTC_INVALID_HANDLE,//, The handle passed to the function was invalid. 
                FTC_DEVICE_NOT_FOUND,//, The device could not be found. 
                FTC_DEVICE_NOT_OPENED,//, The device was not opened. 
                FTC_IO_ERROR,//, An input/output error occurred. 
                FTC_INSUFFICIENT_RESOURCES,//, Insufficient resources are available. 
                FTC_FAILED_TO_COMPLETE_COMMAND = 20,//, The function failed to complete the requested command.
                FTC_FAILED_TO_SYNCHRONIZE_DEVICE_MPSSE,//, The function failed to synchronize with the serial peripheral device.
                FTC_INVALID_DEVICE_NAME_INDEX,//, The device name index passed to the function was invalid.
                FTC_NULL_DEVICE_NAME_BUFFER_POINTER,//, The device name buffer pointer passed to the function was NULL.
                FTC_DEVICE_NAME_BUFFER_TOO_SMALL,//, The device name buffer passed to the function was not big enough.
                FTC_INVALID_DEVICE_NAME,//, The device name passed to the function was invalid.
                FTC_INVALID_LOCATION_ID,//, The location ID passed to the function was invalid.
                FTC_DEVICE_IN_USE,//, The device is already in use.
                FTC_TOO_MANY_DEVICES,//, The device name passed to the function was invalid
                FTC_INVALID_CLOCK_DIVISOR,//, The clock divisor passed to the function was invalid.
                FTC_NULL_INPUT_OUTPUT_BUFFER_POINTER,//, The input/output buffer pointer passed to the function was NULL.
                FTC_INVALID_NUMBER_BITS,//, The number of bits to send passed to the function was invalid.
                FTC_NULL_WRITE_DATA_BUFFER_POINTER,//, The write data buffer pointer passed to the function was NULL.
                FTC_INVALID_NUMBER_BYTES,//, The number of bytes to send passed to the function was invalid.
                FTC_NUMBER_BYTES_TOO_SMALL,//, The number of bytes passed to the function to send the command was too small.
                FTC_INVALID_TAP_CONTROLLER_STATE,//, The TAP controller state number passed to the function was invalid.
                FTC_NULL_READ_DATA_BUFFER_POINTER,//, The read data buffer pointer passed to the function was NULL.
                FTC_COMMAND_SEQUENCE_BUFFER_FULL,//, The command sequence buffer is full. Execute the command sequence buffer then add more commands.
                FTC_NULL_READ_CMDS_DATA_BUFFER_POINTER,//, The read commands data buffer pointer passed to the function was NULL.
                FTC_NO_COMMAND_SEQUENCE,//, No commands are currently buffered.
                FTC_INVALID_NUMBER_CLOCK_PULSES,//, The number of clock pulses to output passed to the function was invalid.
                FTC_NULL_DLL_VERSION_BUFFER_POINTER,//, The DLL version buffer pointer passed to the function was NULL.
                FTC_DLL_VERSION_BUFFER_TOO_SMALL,//, The DLL version buffer was not large enough to hold the returned version string.
                FTC_NULL_LANGUAGE_CODE_BUFFER_POINTER,//, The language code buffer pointer passed to the function was NULL.
                FTC_NULL_ERROR_MESSAGE_BUFFER_POINTER,//, The error message buffer pointer passed to the function was NULL.
                FTC_ERROR_MESSAGE_BUFFER_TOO_SMALL,//, The error message buffer was not large enough.
                FTC_INVALID_LANGUAGE_CODE,//, The language code passed to the function was not valid.
                FTC_INVALID_STATUS_CODE//,The status code passed to the function was invalid.
            };
            //The FT_Input_Output_Pins structure contains the configuration settings for the 
            //input / output pins of the ACBUS and ADBUS ports.
            public struct Ft_Input_Output_Pins
            {
                bool bPin1InputOutputState;//Input (true) or output (false) configuration for the pin
                bool bPin1LowHighState;//Pin state is low or high
                bool bPin2InputOutputState;
                bool bPin2LowHighState;
                bool bPin3InputOutputState;
                bool bPin3LowHighState;
                bool bPin4InputOutputState;
                bool bPin4LowHighState;
            };
            //The FT_Low_High_Pins structure stores the state of the ADBUS / ACBUS ports pins.
            public struct Ft_Low_High_Pins
            {
                bool bPin1LowHighState;//Pin state is low or high. Used when reading device input or setting device output.
                bool bPin2LowHighState;
                bool bPin3LowHighState;
                bool bPin4LowHighState;
            };

            #region "DLL ENTRY POINT FUNCTIONS"

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_GetNumDevices(ref UInt32 lpdwNumDevices);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private unsafe static extern FTC_STATUS JTAG_GetDeviceNameLocID(UInt32 dwDeviceNameIndex, void* lpDeviceNameBuffer, UInt32 dwBufferSize, ref UInt32 lpdwLocationID);


            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private unsafe static extern FTC_STATUS JTAG_OpenEx(void* lpDeviceName, UInt32 dwLocationID, ref UInt32 pftHandle);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_Open(ref UInt32 pftHandle);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_Close(UInt32 ftHandle);


            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_InitDevice(UInt32 ftHandle, UInt32 dwClockDivisor);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_GetClock(UInt32 dwClockDivisor, ref UInt32 lpdwClockFrequencyHz);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_SetClock(UInt32 ftHandle, UInt32 dwClockDivisor, ref UInt32 lpdwClockFrequencyHz);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_SetLoopback(UInt32 ftHandle, bool bLoopbackState);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_SetGPIOs(UInt32 ftHandle, bool bControlLowInputOutputPins, ref Ft_Input_Output_Pins pLowInputOutputPinsData, bool bControlHighInputOutputPins, ref Ft_Input_Output_Pins pHighInputOutputPinsData);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_GetGPIOs(UInt32 ftHandle, bool bControlLowInputOutputPins, ref Ft_Low_High_Pins pLowPinsInputData, bool bControlHighInputOutputPins, ref Ft_Low_High_Pins pHighPinsInputData);


            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private unsafe static extern FTC_STATUS JTAG_Write(UInt32 ftHandle, bool bInstructionTestData, UInt32 dwNumBitsToWrite, void* pWriteDataBuffer, UInt32 dwNumBytesToWrite, UInt32 dwTapControllerState);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private unsafe static extern FTC_STATUS JTAG_Read(UInt32 ftHandle, bool bInstructionTestData, UInt32 dwNumBitsToRead, void* pReadDataBuffer, ref UInt32 lpdwNumBytesReturned, UInt32 dwTapControllerState);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private unsafe static extern FTC_STATUS JTAG_WriteRead(UInt32 ftHandle, bool bInstructionTestData, UInt32 dwNumBitsToWriteRead, void* pWriteDataBuffer, UInt32 dwNumBytesToWrite, void* pReadDataBuffer, ref UInt32 lpdwNumBytesReturned, UInt32 dwTapControllerState);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_GenerateClockPulses(UInt32 ftHandle, UInt32 dwNumClockPulses);


            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_ClearCmdSequence();

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private unsafe static extern FTC_STATUS JTAG_AddWriteCmd(bool bInstructionTestData, UInt32 dwNumBitsToWrite, void* pWriteDataBuffer, UInt32 dwNumBytesToWrite, UInt32 dwTapControllerState);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_AddReadCmd(bool bInstructionTestData, UInt32 dwNumBitsToRead, UInt32 dwTapControllerState);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private unsafe static extern FTC_STATUS JTAG_AddWriteReadCmd(bool bInstructionTestData, UInt32 dwNumBitsToWriteRead, void* pWriteDataBuffer, UInt32 dwNumBytesToWrite, UInt32 dwTapControllerState);


            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_ClearDeviceCmdSequence(UInt32 ftHandle);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private unsafe static extern FTC_STATUS JTAG_AddDeviceWriteCmd(UInt32 ftHandle, bool bInstructionTestData, UInt32 dwNumBitsToWrite, void* pWriteDataBuffer, UInt32 dwNumBytesToWrite, UInt32 dwTapControllerState);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_AddDeviceReadCmd(UInt32 ftHandle, bool bInstructionTestData, UInt32 dwNumBitsToRead, UInt32 dwTapControllerState);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private unsafe static extern FTC_STATUS JTAG_AddDeviceWriteReadCmd(UInt32 ftHandle, bool bInstructionTestData, UInt32 dwNumBitsToWriteRead, void* pWriteDataBuffer, UInt32 dwNumBytesToWrite, UInt32 dwTapControllerState);


            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private unsafe static extern FTC_STATUS JTAG_ExecuteCmdSequence(UInt32 ftHandle, void* pReadCmdSequenceDataBuffer, ref UInt32 lpdwNumBytesReturned);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private unsafe static extern FTC_STATUS JTAG_GetDllVersion(void* lpDllVersionBuffer, UInt32 dwBufferSize);

            [System.Runtime.InteropServices.DllImport("FTCJTAG.dll")]
            private static extern FTC_STATUS JTAG_GetErrorCodeString(string lpLanguage, FTC_STATUS StatusCode, string lpErrorMessageBuffer, UInt32 dwBufferSize);

            #endregion

            public cFTCJTAG()
            {
            }
            ~cFTCJTAG()
            {
            }

            /// <summary>
            /// Native handle, 0 until Open succeeds.
            /// </summary>
            UInt32 m_hPort;

            /// <summary>
            /// TAP state numbers passed as dwTapControllerState. They start at 1.
            /// </summary>
            public const UInt32 TEST_LOGIC_STATE = 1;
            public const UInt32 RUN_TEST_IDLE_STATE = 2;
            public const UInt32 PAUSE_TEST_DATA_REGISTER_STATE = 3;
            public const UInt32 PAUSE_INSTRUCTION_REGISTER_STATE = 4;
            public const UInt32 SHIFT_TEST_DATA_REGISTER_STATE = 5;
            public const UInt32 SHIFT_INSTRUCTION_REGISTER_STATE = 6;

            public const UInt32 MAX_WRITE_DATA_BYTES_BUFFER_SIZE = 65536;
            public const UInt32 MAX_READ_DATA_BYTES_BUFFER_SIZE = 65536;
            public const UInt32 MAX_READ_CMDS_DATA_BYTES_BUFFER_SIZE = 131071;


            public UInt32 GetNumDevices(ref UInt32 lpdwNumDevices)
            {
                // The cast keeps the numeric status, so compare it against (UInt32)FTC_STATUS
                // values.
                return (UInt32)JTAG_GetNumDevices(ref lpdwNumDevices);
            }

            public UInt32 GetDeviceNameLocID(UInt32 dwDeviceNameIndex, ref string DeviceNameBuffer, UInt32 dwBufferSize, ref UInt32 lpdwLocationID)
            {
                return 0;
            }

            public UInt32 OpenEx(ref string DeviceName, UInt32 LocationID)
            {
                return 0;
            }

            public UInt32 Open()
            {
                return (UInt32)JTAG_Open(ref m_hPort);
            }


            public UInt32 Close()
            {
                return (UInt32)JTAG_Close(m_hPort);
            }

            /// <summary>
            /// Fills the caller's string from a fixed 50-byte buffer with NULs trimmed, and returns
            /// the status as a number.
            /// </summary>
            public unsafe UInt32 GetDllVersion(ref string lpDllVersionBuffer)
            {
                FTC_STATUS ftStatus;
                Byte[] DLLver = new Byte[50];

                fixed (Byte* pDLLver = DLLver)
                {
                    ftStatus = JTAG_GetDllVersion(pDLLver, (UInt32)DLLver.Length);
                }

                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                lpDllVersionBuffer = ascii.GetString(DLLver);
                lpDllVersionBuffer = lpDllVersionBuffer.Trim(new char[1] { (char)0x000 }); // null character

                return (UInt32)ftStatus;
            }
        }
    }
}
