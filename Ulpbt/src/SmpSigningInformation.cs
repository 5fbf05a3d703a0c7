using System;
using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// Smp signing information packet
    /// </summary>
    public class SmpSigningInformation : SmpPacket
    {
        #region Constants
        /// <summary>
        /// The key follows the opcode byte and always spans 16 bytes when parsed.
        /// </summary>
        private const int indexSignatureKey = 1;
        private const int lengthSignatureKey = 16;
        #endregion

        /// <summary>
        /// SignatureKey
        /// </summary>
        /// <value>
        /// The connection signature resolving key
        /// </value>
        public byte[] SignatureKey { get; set; }

        /// <summary>
        /// Default contructor
        /// </summary>
        public SmpSigningInformation() : base()
        {
            OpCode = SmpOpCode.SigningInformation;
        }
        /// <summary>
        /// Constructor for init with a packet
        /// </summary>
        /// <param name="packet">SMP command data</param>
        public SmpSigningInformation(byte[] packet) : base(packet)
        {
        }

        /// <summary>
        /// Adds parameters specific to this packet
        /// </summary>
        protected override void addParameters()
        {
            // The key is written exactly as set, with no length check, so any length other than 16
            // changes the packet size.
            addRange(SignatureKey);
        }

        /// <summary>
        /// Parses parameter specific to this packet
        /// </summary>
        /// <param name="packet">SMP command data</param>
        protected override void parseParameters(byte[] packet)
        {
            // Exactly 16 bytes are taken from offset 1, so the packet must be at least 17 bytes
            // long.
            SignatureKey = packet.GetRange(indexSignatureKey, lengthSignatureKey);
        }

        /// <summary>
        /// Returns a description of this packet
        /// </summary>
        /// <returns>a string describing this packet</returns>
        public override string ToString()
        {
            // BitConverter.ToString throws when SignatureKey was never set, for example on a
            // packet built with the default constructor.
            return String.Format("{0}, SignatureKey: {1}",
                base.ToString(), BitConverter.ToString(SignatureKey));
        }
    }
}
