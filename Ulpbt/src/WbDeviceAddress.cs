using System;
using System.Text.RegularExpressions;

namespace Ulpbt
{
    public class WbDeviceAddress : WbAddress
    {
        #region Static methods
        /// <summary>
        /// Parses a string and returns a WbDeviceAddress
        /// </summary>
        /// <param name="address">a 12 character hex string</param>
        /// <returns>The newly parsed WbDeviceAddress</returns>
        public static WbDeviceAddress Parse(string address)
        {
            return new WbDeviceAddress(address);
        }

        /// <summary>
        /// Initializes a new instance of the WbDeviceAddress class by parsing an address string
        /// </summary>
        /// <param name="address">a 12 character hex string</param>
        private WbDeviceAddress(string address)
            : base(ParseAddress(address))
        {
        }

        /// <summary>
        /// Constructs a WbDeviceAddress from a number
        /// </summary>
        /// <param name="address"></param>
        private WbDeviceAddress(long address)
            : base(address)
        {
        }

        /// <summary>
        /// Ties to parse a string to a WbDeviceAddress
        /// </summary>
        /// <param name="addressString">a 12 character hex string</param>
        /// <param name="value">The newly parsed WbDeviceAddress</param>
        /// <returns>Returns true if the parse was a success. False, otherwise.</returns>
        public static bool TryParse(string addressString, out WbDeviceAddress value)
        {
            bool retValue = false;

            value = null;

            if (IsValidAddress(addressString))
            {
                // Success
                retValue = true;
                value = new WbDeviceAddress(addressString);
            }

            return retValue;
        }
        #endregion

        #region Regular expression definitions
        /// <summary>
        /// Needs 12 hex digits (48 bits); the pattern has no anchors, so surrounding text is
        /// ignored.
        /// </summary>
        private static Regex addressRegex = new Regex(@"(([a-f]|[A-F]|[0-9]){12})");
        #endregion

        #region Private methods
        /// <summary>
        /// Check is the address is a valid 48 bit addressation
        /// </summary>
        /// <param name="address">The address to be checked. Ie. 112233445566.</param>
        /// <returns>Returns true if the address is valid. False otherwise</returns>
        public static bool IsValidAddress(string address)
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

                address = Int64.Parse(captures[0].Value, System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                throw new ArgumentException("Address has an illegal format");
            }

            return address;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets the representation of the address in a byte array
        /// </summary>
        /// <returns>A Byte array representing the address</returns>
        public byte[] GetAddressBytes()
        {
            // Keeps the low 6 bytes and reverses them; for example, 0x112233445566 gives 11 22 33
            // 44 55 66.
            byte[] bAddress = BitConverter.GetBytes(this.address);
            byte[] bValue = new byte[6];

            Array.Copy(bAddress, bValue, 6);
            Array.Reverse(bValue);

            return bValue;
        }

        /// <summary>
        /// Create an address from a packet
        /// </summary>
        /// <param name="packet">packet from which to parse the address</param>
        /// <param name="indexInPacket">index of the address in the packet</param>
        /// <returns>address</returns>
        public static WbDeviceAddress CreateAddress(byte[] packet, int indexInPacket)
        {
            byte[] tempAddress = new byte[6];
            // The packet must hold 6 bytes from indexInPacket, or Array.Copy throws.
            Array.Copy(packet, indexInPacket, tempAddress, 0, 6);
            // The byte at indexInPacket becomes the most significant; for example, 11 22 33 44 55
            // 66 gives 0x112233445566.
            Array.Reverse(tempAddress);

            // The top two bytes stay zero, so the result is always a non-negative 48-bit value.
            byte[] intAddress = new byte[8];
            Array.Copy(tempAddress, 0, intAddress, 0, 6);
            long deviceAddress = BitConverter.ToInt64(intAddress, 0);

            return new WbDeviceAddress(deviceAddress);
        }

        /// <summary>
        /// Create an address from a little endian packet
        /// </summary>
        /// <param name="packet">packet from which to parse the address</param>
        /// <param name="indexInPacket">index of the address in the packet</param>
        /// <returns>address</returns>
        public static WbDeviceAddress CreateAddressLtlEnd(byte[] packet, int indexInPacket)
        {
            byte[] tempAddress = new byte[6];
            // No reverse here: the first byte is least significant, so 11 22 33 44 55 66 gives
            // 0x665544332211.
            Array.Copy(packet, indexInPacket, tempAddress, 0, 6);

            byte[] intAddress = new byte[8];
            Array.Copy(tempAddress, 0, intAddress, 0, 6);
            long deviceAddress = BitConverter.ToInt64(intAddress, 0);

            return new WbDeviceAddress(deviceAddress);
        }


        /// <summary>
        /// Create an address from a string
        /// </summary>
        /// <param name="address">address</param>
        /// <returns>a WbDeviceAddress</returns>
        public static WbDeviceAddress CreateAddress(string address)
        {
            return new WbDeviceAddress(address);
        }

        /// <summary>
        /// Create a Big Endian address from a string
        /// </summary>
        /// <param name="address">Big Endian address</param>
        /// <returns>a WbDeviceAddress</returns>
        public static WbDeviceAddress CreateAddressBigEnd(string address)
        {
            WbDeviceAddress beAddress = new WbDeviceAddress(address);
            // The most-significant-first bytes are read least significant first, so the byte order
            // is reversed; for example, "112233445566" gives 0x665544332211.
            WbDeviceAddress addressReplica = CreateAddressLtlEnd(beAddress.GetAddressBytes(), 0);
            
            return addressReplica;
        }
        #endregion

        #region Overridden methods
        public override string ToString()
        {
            // Always 12 uppercase digits with leading zeros, unlike the unpadded lowercase form of
            // the base class.
            return BitConverter.ToString(this.GetAddressBytes()).Replace("-", "");
        }

        /// <summary>
        /// Least significant byte first; for example, 0x112233445566 gives "665544332211".
        /// </summary>
        public string ToStringReversed()
        {
            byte[] bAddress = BitConverter.GetBytes(this.address);
            byte[] bValue = new byte[6];

            Array.Copy(bAddress, bValue, 6);

            return BitConverter.ToString(bValue).Replace("-", "");
        }
        #endregion
    }
}
