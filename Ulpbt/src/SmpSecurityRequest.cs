using System;
using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// Smp security request packet
    /// </summary>
    public class SmpSecurityRequest : SmpPacket
    {
        #region Constants
        /// <summary>
        /// The single parameter byte follows the opcode at offset 0.
        /// </summary>
        private const int indexAuthRequirements = 1;
        #endregion

        /// <summary>
        /// AuthRequirements
        /// </summary>
        /// <value>
        /// The connection security request authentication requirements
        /// </value>
        public SmpAuthRequirements AuthRequirements { get; set; }

        /// <summary>
        /// Default contructor
        /// </summary>
        public SmpSecurityRequest() : base()
        {
            // Only the default constructor sets the opcode; a parsed packet takes it from the base
            // class.
            OpCode = SmpOpCode.SecurityRequest;
        }

        /// <summary>
        /// Constructor for init with a packet
        /// </summary>
        /// <param name="packet">SMP command data</param>
        public SmpSecurityRequest(byte[] packet) : base(packet)
        {
        }

        /// <summary>
        /// Adds parameters specific to this packet
        /// </summary>
        protected override void addParameters()
        {
            // The enum is one byte wide, so the cast writes exactly one parameter byte.
            addByte((byte)AuthRequirements);
        }

        /// <summary>
        /// Parses parameter specific to this packet
        /// </summary>
        /// <param name="packet">SMP command data</param>
        protected override void parseParameters(byte[] packet)
        {
            // No validation is done, so flag combinations with no named member pass through as
            // unnamed values.
            AuthRequirements = (SmpAuthRequirements)packet.GetByte(indexAuthRequirements);
        }

        /// <summary>
        /// Returns a description of this packet
        /// </summary>
        /// <returns>a string describing this packet</returns>
        public override string ToString()
        {
            return String.Format("{0}, AuthRequirements: {1}",
                base.ToString(), AuthRequirements.ToString());
        }
    }
}
