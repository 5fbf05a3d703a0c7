/*
 * Models an execute-write request whose only parameter is a one-byte flag. Building appends the
 * flag as a byte, and parsing reads the byte at index 1 back into the ExecuteWriteFlag enum.
 */
using System;
using UlpbtUtils;
namespace Ulpbt
{
    public class AttExecuteWriteRequest : AttPacket
    {
        /// <summary>
        /// Position of the flag byte; parsing reads nothing past it, so any later bytes are
        /// ignored.
        /// </summary>
        private const int attributeFlagsIndex = 1;
        
        public ExecuteWriteFlag AttributeFlags;
        
        public AttExecuteWriteRequest ()
        {
            OpCode = AttOpCode.ExecuteWriteRequest;
        }
        
        public AttExecuteWriteRequest (byte[] packet) : base(packet) {}
        
        protected override void addAttributeParameters()
        {
            addByte((byte)AttributeFlags);
        }
        
        protected override void parseAttributeParameters (byte[] packet)
        {
            AttributeFlags = (ExecuteWriteFlag)PackUnpack.GetByte (packet, attributeFlagsIndex);
        }
        
        public override string ToString ()
        {
            return string.Format("{0}, Flags: {1}", 
                base.ToString(), AttributeFlags.ToString());
        }
    }
}
