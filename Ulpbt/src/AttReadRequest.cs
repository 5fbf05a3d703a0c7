/*
 * Models a read request that carries only a 2-byte attribute handle. The handle is appended when
 * building and read from index 1 when parsing, and ToString prints it as four hex digits.
 */
using System;
using UlpbtUtils;
namespace Ulpbt
{
    public class AttReadRequest : AttPacket
    {
        /// <summary>
        /// Bytes after the handle are not read.
        /// </summary>
        private const int attributeHandleIndex = 1;

        public UInt16 AttributeHandle;
        
        public AttReadRequest ()
        {
            OpCode = AttOpCode.ReadRequest;
        }

        public AttReadRequest (byte[] packet) : base(packet) {}
        
        protected override void addAttributeParameters ()
        {
            addUshort (AttributeHandle);
        }
        
        protected override void parseAttributeParameters (byte[] packet)
        {
            AttributeHandle = PackUnpack.GetDouble (packet, attributeHandleIndex);
        }
        
        public override string ToString ()
        {
            return string.Format("{0}, Handle: 0x{1:X4}", base.ToString(), AttributeHandle);
        }
    }
}
