using System;
using System.Linq;
using System.Text.RegularExpressions;
using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// The value is kept as 16 bytes, least significant first, while hex strings read and written
    /// here put the most significant digit first.
    /// </summary>
    [Serializable]
    public class Uint128
    {
        #region Properties
        public string ValueHexString
        {
            get { return GetHexString(); }
        }

        public byte[] ValueByteArray
        {
            get { return GetBytes(); }
        }
        #endregion

        #region Variables
        private byte[] _value;
        #endregion

        #region Regular expression definitions
        /// <summary>
        /// The pattern has no anchors, so it accepts the first run of 32 hex digits anywhere in a
        /// longer string and ignores everything else.
        /// </summary>
        private Regex numberRegex = new Regex(@"(([a-f]|[A-F]|[0-9]){32})");
        #endregion

        #region Private methods
        /// <summary>
        /// Check is the address is a valid 128 addressation
        /// </summary>
        /// <param name="number">The number to be checked</param>
        /// <returns>Returns true if the number is valid. False otherwise</returns>
        private bool IsValidNumber(string number)
        {
            Match match = numberRegex.Match(number);
            return match.Success;
        }

        /// <summary>
        /// Parse a string into a byte array
        /// </summary>
        /// <param name="hexString">The string to be parsed</param>
        /// <returns>A byte array containing the parsed value. An exception is thrown otherwise.</returns>
        private byte[] ParseNumber(string hexString)
        {
            byte[] bytes = new byte[16];

            if (IsValidNumber(hexString))
            {
                Match match = numberRegex.Match(hexString);
                CaptureCollection captures = match.Captures;

                // captures[0] is the whole 32-digit match, which gives 16 bytes in string order.
                bytes = PackUnpack.ConvertHexStringToByteArray(captures[0].Value);
            }
            else
            {
                throw new ArgumentException("Number has illegal format");
            }

            // The array is reversed so that byte 0 is least significant; for example, "000…0001"
            // gives bytes[0] = 0x01.
            Array.Reverse(bytes);

            return bytes;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Sets up a Uint128 to 0
        /// </summary>
        public Uint128()
            : this("00000000000000000000000000000000")
        {
        }
        /// <summary>
        /// Parses a byte array and sets up a Uint128 with the parsed contents
        /// </summary>
        /// <param name="value">The bye array to be parsed</param>
        public Uint128(byte[] value)
        {
            // The array is kept by reference without a length check, so later changes the caller
            // makes to it show up in this value.
            _value = value;
        }
        /// <summary>
        /// Parses a string and sets up a Uint128 with the parsed contents
        /// </summary>
        /// <param name="hexString">The string to be parsed</param>
        public Uint128(string hexString)
        {
            _value = ParseNumber(hexString);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets the hex string of the current instance
        /// </summary>
        /// <returns>A string representing the current instance</returns>
        public string GetHexString()
        {
            // Cloning keeps the in-place Reverse from changing the stored bytes.
            byte[] value = (byte[])_value.Clone();

            Array.Reverse(value);

            string hexString = UlpbtUtils.PackUnpack.ConvertByteArrayToHexString(value);

            return hexString;
        }

        /// <summary>
        /// Copies the contents of the Uint128 in a byte array
        /// </summary>
        /// <returns>A byte array representing the current instance</returns>
        public byte[] GetBytes()
        {
            // A copy is returned so callers cannot change the stored value.
            return (byte[])_value.Clone();
        }
        #endregion
        /// <summary>
        /// Overrides the functionality of the Object.Equals methods
        /// </summary>
        /// <param name="obj">The object to be compared against</param>
        /// <returns>True if the objects are considered equal, false otherwise</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Uint128 i128 = obj as Uint128;

            if ((object)i128 == null)
            {
                return false;
            }

            // Arrays of different lengths never compare equal, even when the extra bytes are zero.
            if (_value.Length != i128._value.Length)
            {
                return false;
            }

            for (int i = 0; i < _value.Length; i++)
            {
                if (_value[i] != i128._value[i])
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Overrides the functionality of the Object.GethashCode
        /// </summary>
        /// <returns>The current object's hash code</returns>
        public override int GetHashCode()
        {
            int hash = 17;

            foreach (byte b in _value)
            {
                hash = unchecked(hash * 31 + b);
            }

            return hash;
        }
        #region Operators
        /// <summary>
        /// Two nulls count as equal, and one null never equals a value.
        /// </summary>
        public static bool operator ==(Uint128 a, Uint128 b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }
        public static bool operator !=(Uint128 a, Uint128 b)
        {
            return !(a == b);
        }
        #endregion
    }
}
