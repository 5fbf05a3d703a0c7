/*
 * Models a read-by-type request: a start handle and an end handle followed by an attribute type.
 * Building writes the type as 2 bytes when HasBtBase is true and as 16 bytes otherwise. Parsing
 * tells the two widths apart only by the total packet length, 7 bytes for a 16-bit type and 21 for
 * a 128-bit one.
 */
using UlpbtUtils;
namespace Ulpbt
{
    public class AttReadByTypeRequest : AttPacket
    {
        private const int startingHandleIndex = 1;
        private const int endingHandleIndex = 3;
        private const int attributeTypeIndex = 5;
        /// <summary>
        /// The type starts at index 5, so a 2-byte type ends the packet at 7 bytes and a 16-byte
        /// type ends it at 21.
        /// </summary>
        private const int packetLength16bitUuid = 7;
        private const int packetLength128bitUuid = 21;
        
        public ushort StartingHandle { get; set; }
        public ushort EndingHandle { get; set; }
        public BtUuid AttributeType { get; set; }
        
        public AttReadByTypeRequest()
        {
            OpCode = AttOpCode.ReadByTypeRequest;
        }
        
        public AttReadByTypeRequest(byte[] packet) : base(packet)
        {
        }
        
        protected override void addAttributeParameters ()
        {
            addUshort(StartingHandle);
            addUshort(EndingHandle);
            // A 16-bit type goes as 2 octets, any other as its 128 bits.
            if (AttributeType.HasBtBase())
            {
                addUshort(AttributeType.Uuid16bit);
            }
            else
            {
                addRange(AttributeType.Uuid128bit);
            }
        }
        
        protected override void parseAttributeParameters (byte[] packet)
        {
            StartingHandle = PackUnpack.GetDouble (packet, startingHandleIndex);
            EndingHandle = PackUnpack.GetDouble (packet, endingHandleIndex);
            int packetLength = packet.Length;
            // The packet length alone decides the UUID width, since the request carries no format
            // byte.
            if(packetLength == packetLength16bitUuid)
            {                
                AttributeType = BtUuid.CreateUuidFrom16bit(packet, attributeTypeIndex);
            }
            else if(packetLength == packetLength128bitUuid)
            {
                AttributeType = BtUuid.CreateUuidFrom128bit(packet, attributeTypeIndex);
            }
        }
        
        public override string ToString ()
        {
            return string.Format("{0}, StartHandle: 0x{1:X4}, EndHandle: 0x{2:X4}, " +
                                 "AttributeType: 0x{3}", base.ToString(),
                                 StartingHandle, EndingHandle, AttributeType.ToString());
        }
    }
}
