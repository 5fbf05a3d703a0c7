/*
 * Models a read response whose whole parameter part is the attribute value. Building appends the
 * value bytes when AttributeValue is not null, and parsing takes every byte from index 1 to the
 * end. The blob response reuses this layout.
 */
using System;
using UlpbtUtils;
namespace Ulpbt
{
    public class AttReadResponse : AttPacket
    { 
        private const int attributeValueIndex = 1;
        
        public byte[] AttributeValue = new byte[0];
        // **** Constructors ****
        public AttReadResponse ()
        {
            OpCode = AttOpCode.ReadResponse;
        }

        public AttReadResponse (byte[] packet) : base(packet) {}
        
        // **** Public Methods ****
        // ---- Abstract ----
        protected override void addAttributeParameters ()
        {
            if(AttributeValue != null)
            {
                addRange(AttributeValue);
            }            
        }

        protected override void parseAttributeParameters (byte[] packet)
        {
            // A 1-byte packet parses to an empty value, and a 5-byte packet gives a 4-byte value.
            int attributeValueLength = packet.Length - attributeValueIndex;            
            AttributeValue = PackUnpack.GetRange(packet, attributeValueIndex, attributeValueLength);    
        }
        
        public override string ToString()
        {
            return string.Format("{0}, AttributeValue: {1}", base.ToString(), 
                BitConverter.ToString(AttributeValue));
        }
    }
}
