/*
 * Holds pairing settings: IO capabilities, OOB availability and a range of encryption key sizes.
 * Each key size setter runs one shared range check before storing its value and checks only that
 * value, so the minimum and maximum are validated independently.
 */
using System;

namespace Obnodor
{
    public class SecurityParameters
    {
        public IoCapabilitiesEnum IoCapabilities { get; set; }
        public OobAvailibilityEnum OobAvailability { get; set; }

        private int minEncKeySize;
        public int MinimumEncryptionKeySize
        {
            get
            {
                return minEncKeySize;
            }
            set
            {
                validateEncryptionKeySize(value);
                minEncKeySize = value;
            }
        }

        private int maxEncKeySize;
        public int MaximumEncryptionKeySize
        {
            get
            {
                return maxEncKeySize;
            }
            set
            {
                validateEncryptionKeySize(value);
                maxEncKeySize = value;
            }
        }

        public const IoCapabilitiesEnum IoCapabilitiesDefault = IoCapabilitiesEnum.NoInputNoOutput;
        public const OobAvailibilityEnum OobAvailabilityDefault = OobAvailibilityEnum.OobNotAvailable;
        public const int MinimumEncryptionKeySizeDefault = 7;
        public const int MaximumEncryptionKeySizeDefault = 16;

        /// <summary>
        /// The defaults are assigned through the setters, so they pass the same range check as any
        /// caller's value.
        /// </summary>
        public SecurityParameters()
        {
            IoCapabilities = IoCapabilitiesDefault;
            OobAvailability = OobAvailabilityDefault;
            MinimumEncryptionKeySize = MinimumEncryptionKeySizeDefault;
            MaximumEncryptionKeySize = MaximumEncryptionKeySizeDefault;
        }

        /// <summary>
        /// The bounds are the two default constants, so editing those constants changes the
        /// accepted range. For example, 6 throws with "Minimum value is 7" and 17 throws with
        /// "Maximum value is 16", while 7 and 16 both pass.
        /// </summary>
        private void validateEncryptionKeySize(int keySize)
        {
            if (keySize < MinimumEncryptionKeySizeDefault)
            {
                throw new ArgumentException(String.Format("Invalid key size. Minimum value is {0}",MinimumEncryptionKeySizeDefault));
            }
            if (keySize > MaximumEncryptionKeySizeDefault)
            {
                throw new ArgumentException(String.Format("Invalid key size. Maximum value is {0}",MaximumEncryptionKeySizeDefault));
            }
        }
    }
}
