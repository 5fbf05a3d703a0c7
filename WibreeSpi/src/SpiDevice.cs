/*
 * Extends Spi register access with finding connected devices, opening one by current number,
 * serial number or index, closing it, reading pin states and resetting.
 */
namespace WibreeSpi
{
    public interface SpiDevice : Spi
    {
        uint GetNumberOfDevices();

        string[] GetConnectedDeviceSerialNumbers();

        void GetDevice(uint number, out string deviceName, out uint locationId);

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
