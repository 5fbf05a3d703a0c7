/*
 * Provides an SpiDevice with no hardware behind it that records what it is asked to do. Open,
 * Close and Reset set flags. The Open overloads also store the serial or device number they
 * receive. Reads return whatever was put into the settable properties beforehand. Callers set
 * those inputs, make their calls, and then inspect the flags and WrittenData.
 */
using System;

namespace WibreeSpi
{
    public class DummySpiDevice : SpiDevice
    {
        #region Dummy Properties
        public uint NumberOfDevices { get; set; }
        public int DeviceNumber { get; set; }
        public string DeviceName { get; set; }
        public uint LocationId { get; set; }
        /// <summary>
        /// Only Open(string) sets this, so until then GetConnectedDeviceSerialNumbers returns a
        /// one-element array holding null.
        /// </summary>
        public string SerialNumber { get; private set; }
        /// <summary>
        /// This flag and the two below only ever go from false to true; nothing clears them.
        /// </summary>
        public bool WasOpened { get; private set; }
        public bool WasClosed { get; private set; }
        public bool WasReset { get; private set; }
        /// <summary>
        /// Holds the last pin passed to GetPinState.
        /// </summary>
        public byte Pin { get; private set; }
        public bool PinState { get; private set; }
        public bool[] PinsStates { get; set; }
        public byte PinStates { get; set; }
        public bool SpiEndiannessMSB { get; set; }

        public bool ResetIsActiveLow { get; set; }
        public byte WrittenRegister { get; private set; }
        public byte[] WrittenData { get; private set; }
        #endregion

        #region SpiDevice implementation
        public uint GetNumberOfDevices()
        {
            return NumberOfDevices;
        }

        public string[] GetConnectedDeviceSerialNumbers()
        {
            return new string[] { SerialNumber };
        }

        /// <summary>
        /// Ignores number and returns the same DeviceName and LocationId for every index.
        /// </summary>
        public void GetDevice(uint number, out string deviceName, out uint locationId)
        {
            deviceName = DeviceName;
            locationId = LocationId;
        }

        public void SetDeviceNumber(int deviceNumber)
        {
            DeviceNumber = deviceNumber;
        }

        public void Open()
        {
            WasOpened = true;
        }

        public void Open(string serialNumber)
        {
            SerialNumber = serialNumber;
            WasOpened = true;
        }

        public void Open(int deviceNumber)
        {
            DeviceNumber = deviceNumber;
            WasOpened = true;
        }

        public void Close()
        {
            WasClosed = true;
        }

        public bool GetPinState(byte pin)
        {
            Pin = pin;
            return PinState;
        }

        public bool[] GetPinsStates()
        {
            return PinsStates;
        }

        public byte GetPinStates()
        {
            return PinStates;
        }

        public void Reset()
        {
            WasReset = true;
        }

        public string LibraryInformation()
        {
            return String.Empty;
        }

        /// <summary>
        /// Leaves data untouched and reports zero bytes read.
        /// </summary>
        public void ReadRegister(byte register, ref byte[] data, out uint bytesRead)
        {
            bytesRead = 0;
        }

        public void WriteRegister(byte register, byte[] data)
        {
            // Copies the array so later changes the caller makes to it do not alter the recorded
            // bytes; for { 0x01, 0xAB } the console shows "01-AB".
            WrittenData = (byte[])data.Clone();
            Console.WriteLine(BitConverter.ToString(data));
        }

        #endregion
    }
}
