using System;
using System.Text.RegularExpressions;

namespace Obnodor
{
    public class BtDeviceAddress
    {
        /// <summary>
        /// Bluetooth Device Address string
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Bluetooth Device Address type
        /// </summary>
        public BtDeviceAddressType AddressType { get; private set; }

        /// <summary>
        /// Unanchored, so any run of eight hex digits anywhere in the string passes; "0x1234ABCDzz"
        /// and longer strings are accepted.
        /// </summary>
        private Regex addressRegex = new Regex("(([a-f]|[A-F]|[0-9]){8})");

        /// <summary>
        /// 构造
        /// </summary>
        public BtDeviceAddress(string address)
        {
            // A null address throws from Regex.Match before this check can report it.
            bool validAddress = IsValidAddress(address);
            if (!validAddress)
            {
                throw new ArgumentException("Invalid address");
            }
            this.Value = address;
            // Without an explicit type the address is taken as random.
            this.AddressType = BtDeviceAddressType.Random;
        }

        /// <summary>
        /// 构造
        /// </summary>
        public BtDeviceAddress(string address, BtDeviceAddressType addressType)
            : this(address)
        {
            this.AddressType = addressType;
        }

        /// <summary>
        /// Check if the provided address is valid
        /// </summary>
        /// <param name="address">Address string</param>
        /// <returns>True if the address is valid, false otherwise</returns>
        public bool IsValidAddress(string address)
        {
            // Success only means eight hex digits appear somewhere; length and separators are not
            // checked.
            Match matchResult = addressRegex.Match(address);
            return matchResult.Success;
        }

        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// 是否相同
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            BtDeviceAddress address = obj as BtDeviceAddress;

            if ((object)address == null)
            {
                return false;
            }

            // Case-sensitive string comparison, so "abcd1234" and "ABCD1234" are different
            // addresses.
            if (address.Value == this.Value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否相同
        /// </summary>
        public bool Equals(BtDeviceAddress address)
        {
            if ((object)address == null)
            {
                return false;
            }

            if (address.Value == this.Value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 哈希值
        /// </summary>
        public override int GetHashCode()
        {
            // Must stay consistent with Equals, which compares Value alone.
            return this.Value.GetHashCode();
        }

        /// <summary>
        /// 是否相同
        /// </summary>
        public static bool operator ==(BtDeviceAddress a, BtDeviceAddress b)
        {
            // If both are null, or both are same instance, return true.
            if (Object.ReferenceEquals(a, b))
            {
                // Also covers both operands being null.
                return true;
            }

            // If one is null, but not the other, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.Value == b.Value;
        }

        /// <summary>
        /// 是否不相同
        /// </summary>
        public static bool operator !=(BtDeviceAddress a, BtDeviceAddress b)
        {
            return !(a == b);
        }


    }
}
