/*
 * Models a find-information response: a format byte followed by handle and UUID pairs whose UUID
 * width the format selects. Building writes the format, then for each pair its handle and either
 * the 16-bit or the 128-bit UUID. Parsing reads the format at index 1, derives the pair count from
 * the remaining bytes, and has AttHandleUuid decode each pair at its offset. ToString lists the
 * format and every pair.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UlpbtUtils;
namespace Ulpbt
{
    public class AttFindInformationResponse : AttPacket
    { 
        private const int formatIndex = 1;
        private const int informationDataStartIndex = 2;
        
        public AttFormat Format { get; set; }
        /// <summary>
        /// Building and ToString enumerate this list, so it must be set before either is called.
        /// </summary>
        public List<AttHandleUuid> InformationData { get; set; } 

        // **** Constructors ****
        public AttFindInformationResponse() 
        {
            OpCode = AttOpCode.FindInformationResponse;
        }
        
        public AttFindInformationResponse(byte[] packet) : base(packet)
        {
        }

        // **** Public Methods ****
        // ---- Abstract Methods ----
        protected override void addAttributeParameters ()
        {
            addByte((byte)Format);
            
            foreach(AttHandleUuid handleUuid in InformationData)
            {
                addUshort(handleUuid.Handle);                  
                // The UUID width follows Format, not each pair's own UUID, so every pair is
                // written at the same width.
                switch(Format)
                {
                    case AttFormat.HandleAnd16BitUuid:
                        addUshort(handleUuid.Uuid.Uuid16bit);
                        break;
                    
                    case AttFormat.HandleAnd128BitUuid:
                        addRange(handleUuid.Uuid.Uuid128bit);
                        break;           
                }
            }
        }
        
        protected override void parseAttributeParameters (byte[] packet)
        {
            // A 16-bit entry is 2 handle bytes plus 2 UUID bytes; a 128-bit entry is 2 handle
            // bytes plus 16 UUID bytes.
            const int lengthOf16bitUuidFormat = 4;
            const int lengthOf128bitUuidFormat = 18;
            
            Format = (AttFormat)PackUnpack.GetByte (packet, formatIndex);
            int handleUuidDataLength = packet.Length - informationDataStartIndex;            
            int byteNum, numOfHandleUuid;
            AttHandleUuid handleUuid = null;
            
            switch(Format)
            {
                case AttFormat.HandleAnd16BitUuid:
                    // Integer division gives the pair count, so 8 data bytes give 2 pairs.
                    numOfHandleUuid = handleUuidDataLength / lengthOf16bitUuidFormat;
                    byteNum = lengthOf16bitUuidFormat;
                    break;
                    
                case AttFormat.HandleAnd128BitUuid:
                    numOfHandleUuid = handleUuidDataLength / lengthOf128bitUuidFormat;
                    // The 128-bit list has to divide evenly: a 38-byte packet leaves 36 data
                    // bytes, which is two pairs, while 37 data bytes throw.
                    if(handleUuidDataLength % lengthOf128bitUuidFormat != 0)
                    {
                        throw new ArgumentException("Invalid handle-uuid list");
                    }
                    byteNum = lengthOf128bitUuidFormat;
                    break;
                    
                // An unknown format byte throws after Format has been stored but before
                // InformationData is replaced.
                default:
                    throw new ArgumentException("Invalid AttFormat value");
            }
                        
            List<AttHandleUuid> handleUuidList = new List<AttHandleUuid>();                            
            for(int handleUuidIndex = 0; handleUuidIndex < numOfHandleUuid; handleUuidIndex++)
            {
                // Pair i starts at 2 + byteNum*i, so with the 128-bit format the second pair
                // starts at index 20.
                int startPacketIndex = informationDataStartIndex + byteNum * handleUuidIndex; 
                handleUuid = AttHandleUuid.CreateHandleUuid(packet, startPacketIndex, Format);
                handleUuidList.Add(handleUuid);
            }
            
            InformationData = handleUuidList;
        }
        
        public override string ToString()
        {
            StringBuilder handleUuidsText = new StringBuilder();                            
            foreach(AttHandleUuid handleUuid in InformationData)
            {
                handleUuidsText.AppendFormat("{0}, ", handleUuid.ToString());
            }        
            removeTrailingComma(ref handleUuidsText);
            
            return string.Format("{0}, Format: {1}, {2}", 
                base.ToString(), Format.ToString(), handleUuidsText.ToString());
        }
    }
}
