/*
 * Stands in for Gpio when no hardware is present. Setup, wait and set calls return at once with no
 * effect, and the read calls give fixed answers rather than pin levels.
 */
using System;
using System.Text;

namespace WibreeSpi
{
    public class DummyGpio : Gpio
    {
        public DummyGpio() { }

        #region Gpio Members
        public void SetupPin(byte pin, Direction direction)
        {
        }

        public void WaitForState(byte pin, bool state)
        {
        }

        public void SetPinState(byte pin, bool state)
        {
        }

        /// <summary>
        /// Reports every pin as high, whichever pin is asked for.
        /// </summary>
        public bool GetPinState(byte pin)
        {
            return true;
        }

        public void SetupPins(Direction[] pinsDirections)
        {
            StringBuilder debug = new StringBuilder("SetupPins(");
            foreach (Direction dir in pinsDirections)
            {
                debug.Append(dir.ToString());
                debug.Append(",");
            }
            debug.Append(")");
        }

        public void SetPinsStates(bool[] pins)
        {
       
        }

        /// <summary>
        /// Returns null rather than an array, so callers must check for null before indexing the
        /// result.
        /// </summary>
        public bool[] GetPinsStates()
        {
            return null;
        }

        /// <summary>
        /// Throws on every call, so code that reads the packed pin byte cannot run against this
        /// class.
        /// </summary>
        public byte GetPinStates()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
