/*
 * Models a write command: a 2-byte attribute handle followed by the value. Building appends the
 * handle, then the value one byte at a time. Parsing reads the handle at index 1 and every byte
 * from index 3 onward as the value.
 */
using System;
using UlpbtUtils;
namespace Ulpbt
{
    public class AttWriteCommand : AttPacket
    {      
        private const int attributeHandleIndex = 1;
        private const int attributeValueIndex = 3;
        
        public UInt16 AttributeHandle;
        /// <summary>
        /// Empty by default, so a command built with no value set writes just the handle.
        /// </summary>
        public byte[] AttributeValue = new byte[0];
         
        // **** Constructors ****
        public AttWriteCommand ()
        {
            OpCode = AttOpCode.WriteCommand;
        }
        
        public AttWriteCommand (byte[] packet) : base(packet) {}
        
        // **** Public methods **** 
        // ------ Overridings ------
        protected override void addAttributeParameters()
        {
            addUshort(AttributeHandle);  
            // The loop reads AttributeValue.Length, so the value has to be non-null here.
            for(int i = 0; i < AttributeValue.Length; i++)
            {
                addByte(AttributeValue[i]);
            }
        }
        
        protected override void parseAttributeParameters (byte[] packet)
        {
            AttributeHandle = PackUnpack.GetDouble (packet, attributeHandleIndex);         
            int attributeValueLength = packet.Length - attributeValueIndex; 
            AttributeValue = PackUnpack.GetRange(packet, attributeValueIndex, attributeValueLength);
        }
        
        public override string ToString ()
        {
            return string.Format("{0}, Handle: 0x{1:X4}, Value: {2}", base.ToString(), 
                AttributeHandle, BitConverter.ToString(AttributeValue));
        }   
   }
}
