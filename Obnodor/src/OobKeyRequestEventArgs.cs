using System;

namespace Obnodor
{
    /// <summary>
    /// Class for oob key request event args
    /// </summary>
    public class OobKeyRequestEventArgs : EventArgs
    {
        /// <summary>
        /// The required length of key
        /// </summary>
        public const int RequiredKeyLength = 16;

        /// <summary>
        /// Starts as 16 zero bytes if no handler sets a key.
        /// </summary>
        private byte[] oobKeyValue = new byte[RequiredKeyLength];

        /// <summary>
        /// The byte array must be of size RequiredKeyLength
        /// </summary>
        public byte[] OobKey
        {
            internal get
            {
                return oobKeyValue;
            }
            set
            {
                if (!isValidKey(value))
                {
                    throw new ArgumentException(String.Format(
                        "Oob key array must be exactly of length {0}",
                        RequiredKeyLength));
                }
                // The array is stored without a copy.
                this.oobKeyValue = value;
            }
        }

        /// <summary>
        /// Indicates if the request is rejected
        /// </summary>
        public bool RejectKeyRequest { internal get; set; }

        /// <summary>
        /// Method used to check if key is valid
        /// </summary>
        private bool isValidKey(byte[] value)
        {
            // A null key is rejected, so the getter never returns null.
            if (value == null)
            {
                return false;
            }
            if (value.Length != RequiredKeyLength)
            {
                return false;
            }
            return true;
        }
    }
}
