/*
 * Models a read-by-type response: a length byte at index 1 followed by equal-size entries, each a
 * 2-byte handle and a value. Parsing requires the length to be at least 2 and to divide the
 * remaining bytes evenly, then cuts out each entry through AttAttributeData.CreateAttributeData.
 * Building writes the Length property and then each entry's handle and value bytes. The layout
 * matches the group-type response without the group end handle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UlpbtUtils;
namespace Ulpbt
{
    /// <summary>
    /// One entry; its value takes whatever the entry size leaves after the 2-byte handle.
    /// </summary>
    public class AttAttributeData
    {
        private int length;

        public ushort Handle { get; set; }
        public byte[] AttributeValue { get; set; }

        /// <summary>
        /// Recomputed on every read as 2 plus the value length, so a 3-byte value gives 5; a null
        /// value counts as 0.
        /// </summary>
        public int Length
        {
            get
            {
                const int handleLength = 2;
                int attributeValueLength = (AttributeValue != null) ? AttributeValue.Length : 0;
                int totalLength = handleLength + attributeValueLength;
                return totalLength;
            }

            private set { length = value; }
        }

        public AttAttributeData (ushort handle, byte[] attributeValue)
        {
            Handle = handle;
            AttributeValue = attributeValue;
        }

        /// <summary>
        /// attributeDataLength covers the handle too: with 5, the handle is read at the index and 3
        /// value bytes are copied from two bytes later.
        /// </summary>
        public static AttAttributeData CreateAttributeData (int attributeDataLength, byte[] packet,
                                                            int attributeDataIndex)
        {
            const int handleLength = 2;
            ushort handle = PackUnpack.GetDouble (packet, attributeDataIndex);
                                  
            byte[] attributeValue = new byte[attributeDataLength - handleLength];
            Array.Copy (packet, attributeDataIndex + handleLength, attributeValue, 0, 
                        attributeDataLength - handleLength);             
                        
            return new AttAttributeData (handle, attributeValue);
        }

        public override string ToString ()
        {
            return string.Format ("Handle: 0x{0:X4}, Value: {1}", Handle,
                                  BitConverter.ToString (AttributeValue));
        }      
    }

    public class AttReadByTypeResponse : AttPacket
    {
        protected const int lengthIndex = 1;
        protected const int attributeDataListStartIndex = 2;        
        /// <summary>
        /// Written on build exactly as set; after parsing it holds the size that every entry
        /// shares.
        /// </summary>
        public byte Length { get; set; }   
        public List<AttAttributeData> AttributeDataList { get; set; }        

        // **** Constructors ****
        public AttReadByTypeResponse ()
        {
            OpCode = AttOpCode.ReadByTypeResponse;
        }

        public AttReadByTypeResponse (byte[] packet) : base(packet) {}

        // **** Public Methods ****
        // ---- Abstract Methods ----

        protected override void addAttributeParameters ()
        {
            addByte (Length);
            addAttributeDataList ();
        }

        private void addAttributeDataList ()
        {
            foreach(AttAttributeData group in AttributeDataList)
            {
                addUshort(group.Handle);
                
                // Entries carry no length of their own, so when parsed back each entry is cut at
                // Length bytes no matter how long the written value was.
                addRange(group.AttributeValue);
            }
           
        }

        protected override void parseAttributeParameters (byte[] packet)
        {
            const int minimumAttributeDataLength = 2;
            Length = PackUnpack.GetByte(packet, lengthIndex);
            int attributeDataListLength = packet.Length - attributeDataListStartIndex;
            // A length byte of 0 or 1 fails the first test, which also keeps the modulo from
            // dividing by zero.
            if (Length < minimumAttributeDataLength || attributeDataListLength % Length != 0)
            {
                throw new ArgumentException ("Invalid attribute data list");
            }

            List<AttAttributeData> attributeDataList = 
                new List<AttAttributeData>();

            // For example, a 12-byte packet with length 5 leaves 10 bytes, which gives entries at
            // indexes 2 and 7.
            int groupsNumber = attributeDataListLength / Length;            
            for (int groupIndex = 0; groupIndex < groupsNumber; groupIndex++)
            {
                int attributeDataIndex = attributeDataListStartIndex + Length * groupIndex;
                AttAttributeData attributeData = AttAttributeData.CreateAttributeData(Length, packet, attributeDataIndex);
                
                attributeDataList.Add(attributeData);
            }
            
            AttributeDataList = attributeDataList;
        }
        
        public override string ToString ()
        {
            StringBuilder allAttributeDataText = new StringBuilder();            
            foreach(AttAttributeData attributeData in AttributeDataList)
            {
                allAttributeDataText.AppendFormat("{0}, ", attributeData.ToString());
            }
            removeTrailingComma(ref allAttributeDataText);
            
            return string.Format("{0}, Length: {1}, {2}", base.ToString(), Length, 
                                 allAttributeDataText);
        }
    }
}
