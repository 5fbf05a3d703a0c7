using System;

namespace Obnodor
{
    /// <summary>
    /// Class for passkey request event args
    /// </summary>
    public class PasskeyRequestEventArgs : EventArgs
    {
        /// <summary>
        /// The leading zeros do not change the value, which is 0; passkeys below 100000 are still
        /// allowed.
        /// </summary>
        public const int minimumAllowedKeyValue = 000000;
        public const int maximumAllowedKeyValue = 999999;

        private int passkeyValue;

        /// <summary>
        /// Returns pass key information 
        /// This must be a 6 digit positive integer
        /// </summary>
        public int Passkey
        {
            internal get
            {
                return passkeyValue;
            }
            set
            {
                // Out-of-range values throw and the previous passkey is kept.
                if (!isValidKey(value))
                {
                    throw new ArgumentException(string.Format(
                        "Invalid key value. Must be between {0} and {1}.",
                        minimumAllowedKeyValue,
                        maximumAllowedKeyValue));
                }
                this.passkeyValue = value;
            }
        }

        /// <summary>
        /// Indicates if the request is rejected
        /// </summary>
        public bool RejectKeyRequest { internal get; set; }

        /// <summary>
        /// Method used to verify that the provided information is valid.
        /// </summary>
        /// <param name="value">Passkey value</param>
        /// <returns>True if key is valid, false otherwise</returns>
        private bool isValidKey(int value)
        {
            bool keyTooSmall = value < minimumAllowedKeyValue;
            bool keyTooLarge = value > maximumAllowedKeyValue;
            if (keyTooSmall || keyTooLarge)
            {
                return false;
            }
            return true;
        }
    }
}
