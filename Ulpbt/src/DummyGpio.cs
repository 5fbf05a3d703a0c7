/*
 * Gpio implementation that touches no hardware; most calls do nothing and reads return fixed
 * values.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace Ulpbt
{
	public class DummyGpio : Gpio
	{
		public DummyGpio()
		{
		}
		
		public void SetupPin(byte pin, Direction direction)
		{
		}

		public void WaitForState(byte pin, bool state)
		{
		}

		public void SetPinState(byte pin, bool state)
		{
		}

		public bool GetPinState(byte pin)
		{
			// Every pin reads as set.
			return true;
		}

		public void SetupPins(Direction[] pinsDirections)
		{
			var sb = new StringBuilder("SetupPins(");
			foreach (var direction in pinsDirections)
			{
				sb.Append(direction.ToString());
				sb.Append(",");
			}
			sb.Append(")");
			// Writes each direction name followed by a comma, trailing comma included.
			Debug.WriteLine(sb);
		}

		public void SetPinsStates(bool[] pins)
		{
		}

		public bool[] GetPinsStates()
		{
			// Callers get null, not an array.
			return null;
		}

		public byte GetPinStates()
		{
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
