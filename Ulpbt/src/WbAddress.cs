/*
 * Base for addresses stored as a single long. Subclasses parse their own formats and pass the
 * number to the internal constructor. Equality, hashing and the default ToString all use only that
 * number.
 */
using System;

namespace Ulpbt
{
    public class WbAddress
    {
        #region Constructors
        /// <summary>
        /// Protected so subclasses can read it directly when building bytes and strings.
        /// </summary>
        protected long address;

        /// <summary>
        /// Used by WbAddress subclasses to create an address from a number.
        /// </summary>
        /// <param name="address"></param>
        internal WbAddress(long address)
        {
            this.address = address;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Method to convert a value into LSB first
        /// </summary>
        /// <param name="value">a byte value to convert</param>
        /// <returns>The bit reversed value of value</returns>
        public static byte ConvertToLsbFirst(byte value)
        {
            byte returnValue = 0;
            for (byte i = 0; i < 8; i++)
            {
                if ((value & (1 << i)) != 0)
                {
                    // Bit i moves to bit 7-i, e.g. 0x01 becomes 0x80, and 0x06 (bits 1 and 2)
                    // becomes 0x60 (bits 6 and 5).
                    returnValue |= (byte)(1 << (7 - i));
                }
            }
            return returnValue;
        }
        public override string ToString()
        {
            // Unpadded lowercase hex, e.g. 0x0A1B prints as "a1b".
            return String.Format("{0:x}", address);
        }
        #endregion

        #region Operators
        public static bool operator ==(WbAddress addressA, WbAddress addressB)
        {
            // Two nulls compare equal; exactly one null gives false.
            if (ReferenceEquals(addressA, addressB))
            {
                return true;
            }

            if (((object)addressA == null) || ((object)addressB == null))
            {
                return false;
            }

            // Only the number is compared, so different subclasses holding the same value are
            // equal.
            return (addressA.address == addressB.address);
        }
        public static bool operator !=(WbAddress addressA, WbAddress addressB)
        {
            return !(addressA == addressB);
        }
        #endregion

        #region Overloaded methods
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            WbAddress wbAddress = obj as WbAddress;

            if ((object)wbAddress == null)
            {
                return false;
            }

            return (this.address == wbAddress.address);
        }
        public bool Equals(WbAddress addressA)
        {
            // Unlike Equals(object), a null argument throws NullReferenceException here.
            return (this.address == addressA.address);
        }
        public override int GetHashCode()
        {
            return address.GetHashCode();
        }
        #endregion
    }
}
