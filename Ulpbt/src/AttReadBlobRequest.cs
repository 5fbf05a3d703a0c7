/*
 * Models a read-blob request of two 2-byte fields, an attribute handle and an offset. They are
 * written in that order and read back from indexes 1 and 3; bytes after index 4 are not read.
 */
using UlpbtUtils;
namespace Ulpbt
{
    public class AttReadBlobRequest : AttPacket
    {
        private const int attributeHandleIndex = 1;
        private const int offsetIndex = 3;
        
        public ushort AttributeHandle;
        public ushort Offset;
        
        public AttReadBlobRequest ()
        {
            OpCode = AttOpCode.ReadBlobRequest; 
        }
        
        public AttReadBlobRequest (byte[] packet) : base(packet) {}
        
        protected override void addAttributeParameters()
        {
            addUshort(AttributeHandle);
            addUshort(Offset);            
        }
        
        protected override void parseAttributeParameters (byte[] packet)
        {
            AttributeHandle = PackUnpack.GetDouble (packet, attributeHandleIndex);
            Offset = PackUnpack.GetDouble (packet, offsetIndex);
        }
        
        public override string ToString ()
        {
            // The offset is printed in decimal while the handle is printed as four hex digits.
            return string.Format("{0}, Handle: 0x{1:X4}, Offset: {2}", 
                base.ToString(), AttributeHandle, Offset);
        }
    }
}
