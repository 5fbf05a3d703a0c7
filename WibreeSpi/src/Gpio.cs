/*
 * Declares pin control: setting directions, driving or waiting on one pin, and reading pins
 * singly, as booleans, or packed into one byte.
 */
namespace WibreeSpi
{
    public interface Gpio
    {
        void SetupPin(byte pin, Direction direction);
        void SetupPins(Direction[] directions);

        void WaitForState(byte pin, bool state);

        void SetPinState(byte pin, bool state);

        bool GetPinState(byte pin);

        void SetPinsStates(bool[] pins);

        bool[] GetPinsStates();

        byte GetPinStates();

    }
}
