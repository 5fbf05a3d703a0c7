using System;
using System.Linq;

namespace Ulpbt
{
    /// <summary>
    /// Implemenation of the Error Response.
    /// </summary>
    public class AttErrorResponse : AttPacket
    {
        #region Members

        #region Indexing
        /// <summary>
        /// Offsets are into the whole packet, not just the parameters. Byte 0 holds the opcode and
        /// the handle fills bytes 2..3, so the error code sits at 4.
        /// </summary>
        private const int reqOpcodeInErrorIndex = 1;
        private const int reqHandleInErrorIndex = 2;
        private const int errorCodeIndex = 4;
        #endregion

        /// <summary>
        /// Value from the request opcode that resulted in this error response.
        /// </summary>
        public AttOpCode RequestOpcodeInError { get; set; }

        /// <summary>
        /// Attribute handle from the request which resulted in this error response.
        /// </summary>
        public ushort RequestHandleInError { get; set; }

        /// <summary>
        /// Error code from BT4.0 spec page 1484
        /// </summary>
        public AttErrorCode ErrorCode { get; set; }
        #endregion

        #region Constructors/Destructors
        /// <summary>
        /// Creates a packet structure that is ready to be sent over the Att connection.
        /// </summary>
        public AttErrorResponse()
        {
            // Only the building constructor sets OpCode. The parsing constructor takes it from
            // byte 0 of the received packet.
            OpCode = AttOpCode.ErrorResponse;
        }

        /// <summary>
        /// Whole packet is parsed into its object structure.
        /// </summary>
        /// <param name="packet">Attribute Protocol packet</param>
        public AttErrorResponse(byte[] packet)
            :base(packet)
        {
        }
        #endregion
        
        protected override void addAttributeParameters()
        {
            // The write order must match the index constants above: opcode byte, then two-byte
            // handle, then error code byte.
            addByte((byte)RequestOpcodeInError);
            addUshort(RequestHandleInError);
            addByte((byte)ErrorCode);
        }

        protected override void parseAttributeParameters(byte[] packet)
        {
            RequestOpcodeInError = (AttOpCode)UlpbtUtils.PackUnpack.GetByte(packet, reqOpcodeInErrorIndex);
            // The handle is two bytes, so the next field starts at offset 4.
            RequestHandleInError = UlpbtUtils.PackUnpack.GetDouble(packet, reqHandleInErrorIndex);
            ErrorCode = (AttErrorCode)UlpbtUtils.PackUnpack.GetByte(packet, errorCodeIndex);
        }

        public override string ToString()
        {
            string s = "{0}, OpCode: {1}, Handle: 0x{2:X4}, ErrorCode: {3}";
            object[] aVari = { base.ToString(), RequestOpcodeInError.ToString(), RequestHandleInError, ErrorCode.ToString() };
            return string.Format(s, aVari);
        }
    }
}
