/*
 * Models a prepare-write response with the same layout as the request: handle, offset and value.
 * Building appends the handle and offset and, if AttributeValue is not null, its bytes. Parsing
 * reads the handle and offset at indexes 1 and 3 and every byte from index 5 onward as the value.
 */
using System;
using UlpbtUtils;
namespace Ulpbt
{
    public class AttPrepareWriteResponse : AttPacket
    {
        private const int attributeHandleIndex = 1;
        private const int attributeOffsetIndex = 3;
        private const int attributeValueIndex = 5;
        
        public UInt16 AttributeHandle;
        public UInt16 AttributeOffset;
        /// <summary>
        /// Empty by default, so a response built without a value carries only the handle and
        /// offset.
        /// </summary>
        public byte[] AttributeValue = new byte[0];
        
        public AttPrepareWriteResponse ()
        {
            OpCode = AttOpCode.PrepareWriteResponse;
        }
        
        public AttPrepareWriteResponse (byte[] packet) : base(packet) {}
        
        protected override void addAttributeParameters()
        {
            addUshort(AttributeHandle);            
            addUshort(AttributeOffset);
            if(AttributeValue != null)
            {
               addRange(AttributeValue);
            }
        }
        
        protected override void parseAttributeParameters (byte[] packet)
        {
            AttributeHandle = PackUnpack.GetDouble (packet, attributeHandleIndex);             
            AttributeOffset = PackUnpack.GetDouble (packet, attributeOffsetIndex);
            // The value length is the packet length minus 5, so a 5-byte packet parses to an empty
            // value.
            int attributeValueLength = packet.Length - attributeValueIndex; 
            AttributeValue = PackUnpack.GetRange(packet, attributeValueIndex, attributeValueLength);
        }
        
        public override string ToString ()
        {
            return string.Format("{0}, Handle: 0x{1:X4}, Offset: 0x{2:X4}, Value: {3}", base.ToString(), 
                AttributeHandle, AttributeOffset, BitConverter.ToString(AttributeValue));
        }    
    }
}
