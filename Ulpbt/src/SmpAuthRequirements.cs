using System;

namespace Ulpbt
{
    /// <summary>
    /// Represents the possible combination of authentication requirements.
    /// </summary>
    public enum SmpAuthRequirements : byte
    {
        /// <summary>
        /// No bonding. Neither passkey nor OOB authentication is required.
        /// </summary>
        NoBonding = 0x00, 

        /// <summary>
        /// Bonding allowed. Neither passkey nor OOB authentication is required.
        /// </summary>
        Bonding = 0x01,

        /// <summary>
        /// No bonding, but authentication required.
        /// </summary>
        /// <remarks>
        /// At least one of the following is used to protect against MITM attacks:
        /// LE Legacy pairing using Passkey Entry or OOB; LE Secure Connections
        /// pairing using Passkey Entry or NO bonding allowed, LE Secure Connections
        /// pairing using SP OOB or Numeric Comparison; Out-of-band (OOB);
        /// LE Secure Connections pairing using Numeric Comparison.
        /// </remarks>
        MitmNoBonding = 0x04,

        /// <summary>
        /// Bonding and authentication required.
        /// </summary>
        MitmBonding = 0x05
    }
}
