/*
 * Defines the SPI access contract: Spi covers bit order, reset polarity and register reads and
 * writes, while SpiDevice adds listing, opening and closing devices, pin-state queries and reset.
 */
using System;
using System.Collections.Generic;


namespace Ulpbt
{
    public delegate void SpiAssertion(bool assertIsActive);

    public interface Spi
    {
        bool SpiEndiannessMSB {
            get;
            set;
        }

        bool ResetIsActiveLow {
            get;
            set;
        }

        void WriteRegister(byte register, byte[] data);

        /// <summary>
        /// The caller passes the buffer by ref, so the implementation may replace it, and bytesRead
        /// reports how many bytes were read.
        /// </summary>
        void ReadRegister(byte register, ref byte[] data, out UInt32 bytesRead);

        string LibraryInformation();
    }
    
    public interface SpiDevice : Spi
    {
        UInt32 GetNumberOfDevices();

        string[] GetConnectedDeviceSerialNumbers();

        List<FtDevice> GetConnectedDevices();

        void GetDevice(UInt32 number, out string deviceName, out UInt32 locationId);

        void SetDeviceNumber(int deviceNumber);

        void Open();

        void Open(string serialNumber);

        void Open(int deviceNumber);

        void Close();

        bool GetPinState(byte pin);

        bool[] GetPinsStates();

        byte GetPinStates();

        void Reset();
    }
}
