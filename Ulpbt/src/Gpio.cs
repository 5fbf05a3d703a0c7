namespace Ulpbt
{
    /// <summary>
    /// Interface defining the functionality for the embedded control over GPIO.
    /// </summary>
    public interface Gpio
    {
        #region Methods
        /// <summary>
        /// Method to setup a I/O pin.
        /// </summary>
        /// <param name="pin">The pin that shall be setup.</param>
        /// <param name="direction">Whether the pin shall be an input or output.</param>
        void SetupPin(byte pin, Direction direction);

        /// <summary>
        /// Method to setup all I/O pins.
        /// </summary>
        /// <param name="directions">The direction of each pin.</param>
        void SetupPins(Direction[] directions);

        /// <summary>
        /// Method to wait for a specific input pin state.
        /// </summary>
        /// <param name="pin">A byte identifier such as P10.</param>
        /// <param name="state">The required state.</param>
        void WaitForState(byte pin, bool state);

        /// <summary>
        /// Method to set the value of a pin.
        /// </summary>
        /// <param name="pin">The pin to set.</param>
        /// <param name="state">The state that the pin shall be set to.</param>
        void SetPinState(byte pin, bool state);

        /// <summary>
        /// Method to get the state of a pin.
        /// </summary>
        /// <param name="pin">The pin to get the state of.</param>
        /// <returns>True if the state is 1, false otherwise.</returns>
        bool GetPinState(byte pin);

        /// <summary>
        /// Method to set the value for all the pins.
        /// </summary>
        /// <param name="pins">A boolean value of true if 1 and false otherwise.</param>
        void SetPinsStates(bool[] pins);

        /// <summary>
        /// Method to get the value of all the pins.
        /// </summary>
        /// <returns>A bool array where true means the pin is 1 and false means 0.</returns>
        bool[] GetPinsStates();

        /// <summary>
        /// Method to get the state of all the pins.
        /// </summary>
        /// <returns>A byte value where bit 0 means P0 is 1, 1 means P1 is 1.</returns>
        byte GetPinStates();
        #endregion
    }
}
