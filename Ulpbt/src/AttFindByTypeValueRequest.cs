/*
 * Models a find-by-type-value request: a handle range, a 16-bit attribute type and a value of any
 * length. Building appends the start handle, end handle, type and then each value byte. Parsing
 * reads the three fixed fields at indexes 1, 3 and 5 and takes every byte from index 7 to the end
 * of the packet as the value.
 */
using System;
using UlpbtUtils;
namespace Ulpbt    
{
    public class AttFindByTypeValueRequest : AttPacket
    {
        private const int startingHandleIndex = 1;
        private const int endingHandleIndex = 3;
        private const int attributeTypeIndex = 5;
        /// <summary>
        /// The value has no length field; its length is whatever follows index 7, so a 10-byte
        /// packet yields a 3-byte value.
        /// </summary>
        private const int attributeValueIndex = 7;
        
        public ushort StartingHandle { get; set; }
        public ushort EndingHandle { get; set; }
        public BtUuid AttributeType { get; set; }
        public byte[] AttributeValue { get; set; }
        
        // **** Constructors ****
        public AttFindByTypeValueRequest()
        {
            OpCode = AttOpCode.FindByTypeValueRequest;
        }
        
        public AttFindByTypeValueRequest(byte[] packet) : base(packet)
        {
        }
        
        // **** Public Methods ****
        // ---- Abstract Methods ----
        protected override void addAttributeParameters()
        {
            addUshort(StartingHandle);
            addUshort(EndingHandle);
            addUshort(AttributeType.Uuid16bit); // Only 16-bit UUID is supported for the type
            
            // Value bytes are appended one at a time, and this loop reads AttributeValue.Length,
            // so the value has to be set before building.
            for(int i = 0; i < AttributeValue.Length; i++)
            {
                addByte(AttributeValue[i]);
            }
        }
        
        protected override void parseAttributeParameters (byte[] packet)
        {
            StartingHandle = PackUnpack.GetDouble (packet, startingHandleIndex);
            EndingHandle = PackUnpack.GetDouble (packet, endingHandleIndex);
            AttributeType = BtUuid.CreateUuidFrom16bit(packet, attributeTypeIndex);
            
            int attributeLength = packet.Length;      
            // A packet of exactly 7 bytes gives an empty value; a shorter one makes valueLength
            // negative, and creating the array throws.
            int valueLength = attributeLength - attributeValueIndex;
            byte[] attributeValue = new byte[valueLength];
            Array.Copy(packet, attributeValueIndex, attributeValue, 0, valueLength);
            AttributeValue = attributeValue;
        }
        
        public override string ToString ()
        {
            return string.Format("{0}, StartHandle: 0x{1:X4}, EndHandle: 0x{2:X4}, " + "AttributeType: 0x{3}, AttributeValue: {4}", base.ToString(),
                StartingHandle, EndingHandle, AttributeType.ToString(), BitConverter.ToString(AttributeValue));            
        }
    }
}
