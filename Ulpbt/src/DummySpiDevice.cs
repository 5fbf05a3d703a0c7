/*
 * Records how it is called instead of driving hardware, so a test can check afterwards whether the
 * device was opened, closed or reset, which pin was queried, and which register and bytes were
 * last written. Query methods return whatever the public settable properties hold.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace Ulpbt
{
    public class DummySpiDevice : SpiDevice, Spi
    {
        public uint NumberOfDevices { get; set; }
        public int DeviceNumber { get; set; }
        public string DeviceName { get; set; }
        public uint LocationId { get; set; }

        public string SerialNumber { get; private set; }

        public bool WasOpened { get; private set; }

        public bool WasClosed { get; private set; }

        public bool WasReset { get; private set; }

        public byte Pin { get; private set; }

        public bool PinState { get; private set; }

        public bool[] PinsStates { get; set; }

        public byte PinStates { get; set; }

        public bool SpiEndiannessMSB { get; set; }

        public bool ResetIsActiveLow { get; set; }

        public byte WrittenRegister { get; private set; }

        public byte[] WrittenData { get; private set; }

        public uint GetNumberOfDevices()
        {
            return NumberOfDevices;
        }

        /// <summary>
        /// Holds one element, which is null until Open(string) has set SerialNumber.
        /// </summary>
        public string[] GetConnectedDeviceSerialNumbers()
        {
            return new string[] { SerialNumber };
        }

        public List<FtDevice> GetConnectedDevices()
        {
            return new List<FtDevice>();
        }

        /// <summary>
        /// Ignores number and hands back the same DeviceName and LocationId for any index.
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

        /// <summary>
        /// Remembers the requested pin in Pin; the returned PinState has a private setter that
        /// nothing here assigns, so it stays false.
        /// </summary>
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
            return string.Empty;
        }

        /// <summary>
        /// Leaves data untouched and reports zero bytes read.
        /// </summary>
        public void ReadRegister(byte register, ref byte[] data, out uint bytesRead)
        {
            bytesRead = 0;
        }

        /// <summary>
        /// Clones the bytes so later changes to the caller's array do not alter WrittenData, and
        /// traces them as hyphen-separated hex, e.g. { 0x1A, 0x02 } is written as "1A-02".
        /// </summary>
        public void WriteRegister(byte register, byte[] data)
        {
            WrittenRegister = register;
            WrittenData = (byte[])data.Clone();
            Trace.WriteLine(BitConverter.ToString(data));
        }
    }
}
