using System;

namespace Ulpbt
{
    /// <summary>
    /// Represents the possible combination of key distribution and generation.
    /// </summary>
    [Flags]
    public enum SmpKeyDistribution : byte
    {
        /// <summary>
        /// Request encryption key.
        /// </summary>
        EncKey = 0x01,
        
        /// <summary>
        /// Request IRK for IdAddrInfo and BDADDR for IdAddrInfo.
        /// </summary>
        IdKey = 0x02,
        
        /// <summary>
        /// Request CSRK signature.
        /// </summary>
        Sign = 0x04
    }
}
