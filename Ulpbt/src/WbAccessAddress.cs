using System;
using System.Text.RegularExpressions;

namespace Ulpbt
{
    public class WbAccessAddress : WbAddress
    {
        /// <summary>
        /// The pattern has no anchors: it takes the first 8 hex digits anywhere, so "xxc200c200yy"
        /// parses.
        /// </summary>
        private static Regex addressRegex = new Regex(@"(([a-f]|[A-F]|[0-9]){8})");

        #region Static methods
        /// <summary>
        /// Parses a string and returns a WbAccessAddress
        /// </summary>
        /// <param name="address">an 8 character hex string</param>
        /// <returns>The newly parsed WbAccessAddress</returns>
        public static WbAccessAddress Parse(string address)
        {
            return new WbAccessAddress(address);
        }

        /// <summary>
        /// Ties to parse a string to a WbAccessAddress
        /// </summary>
        /// <param name="addressString">an 8 character hex string</param>
        /// <param name="address">The newly parsed WbAccessAddress</param>
        /// <returns>Returns true if the parse was a success. False, otherwise.</returns>
        public static bool TryParse(string addressString, out WbAccessAddress address)
        {
            bool retValue = false;

            // The out value is null whenever the result is false.
            address = null;

            if (IsValidAddress(addressString))
            {
                // Success
                retValue = true;
                // IsValidAddress has already passed, so Parse here cannot throw for a bad format.
                address = WbAccessAddress.Parse(addressString);
            }

            return retValue;
        }

        /// <summary>
        /// Check is the address is a valid 32 bit addressation
        /// </summary>
        /// <param name="address">The address to be checked. Ie. c200c200.</param>
        /// <returns>Returns true if the address is valid. False otherwise</returns>
        private static bool IsValidAddress(string address)
        {
            Match match = addressRegex.Match(address);
            return match.Success;
        }

        /// <summary>
        /// Parses a string into a number
        /// </summary>
        /// <param name="addressString">The string to be parsed</param>
        /// <returns>The parsed number. An exception is thrown otherwise.</returns>
        private static long ParseAddress(string addressString)
        {
            long address = 0;

            if (IsValidAddress(addressString))
            {
                Match match = addressRegex.Match(addressString);
                CaptureCollection captures = match.Captures;

                // Eight hex digits fit in 32 bits, so the long is never negative.
                address = Int64.Parse(captures[0].Value, System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                throw new ArgumentException("Address has an illegal format");
            }

            return address;
        }
        #endregion

        #region Constructors
        private WbAccessAddress(string address)
            : base(ParseAddress(address))
        {
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets the representation of the address in a byte array
        /// </summary>
        /// <returns>A Byte array representing the address</returns>
        public byte[] GetAddressBytes()
        {
            // BitConverter follows machine byte order; on little-endian hosts the first 4 bytes
            // are the low 32 bits.
            byte[] bAddress = BitConverter.GetBytes(this.address);
            byte[] bValue = new byte[4];

            Array.Copy(bAddress, bValue, 4);
            // The reverse puts the most significant byte first; for example, 0xc200c201 becomes C2
            // 00 C2 01.
            Array.Reverse(bValue);

            return bValue;
        }
        #endregion

        #region Overridden methods
        public override string ToString()
        {
            // No zero padding, so 0x0000abcd prints as "abcd".
            return String.Format("{0:x}", base.address);
        }
        #endregion
    }
}
