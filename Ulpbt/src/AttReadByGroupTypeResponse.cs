/*
 * Models a read-by-group-type response: a length byte at index 1, then fixed-size entries that
 * each hold a handle, a group end handle and a value. Parsing checks that the length is at least 4
 * and divides the remaining bytes evenly, then has AttGroupAttributeData cut each entry from the
 * packet at its offset. Building writes the Length property followed by every entry's two handles
 * and value bytes, so Length has to match each entry's size for the result to parse again.
 * ToString prints the length and all entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UlpbtUtils;
namespace Ulpbt
{    
    /// <summary>
    /// One entry of the response; its value length is the entry size minus the 4 handle bytes.
    /// </summary>
    public class AttGroupAttributeData
    {
        private int length;

        public ushort Handle { get; set; }
        public ushort EndGroupHandle { get; set; }
        public byte[] AttributeValue { get; set; }

        /// <summary>
        /// Computed on each read from the current value as 4 plus the value length, so a 2-byte
        /// value gives 6; a null value counts as zero bytes.
        /// </summary>
        public int Length
        {
            get
            {
                const int handleLength = 2;
                const int endGroupHandleLength = 2;
                int attributeValueLength = (AttributeValue != null) ? AttributeValue.Length : 0;
                int totalLength = handleLength + endGroupHandleLength + attributeValueLength;
                return totalLength;
            }

            private set { length = value; }
        }

        public AttGroupAttributeData (ushort handle, ushort endGroupHandle, byte[] attributeValue)
        {
            Handle = handle;
            EndGroupHandle = endGroupHandle;
            AttributeValue = attributeValue;
        }

        /// <summary>
        /// attributeDataLength is the whole entry size including both handles, as taken from the
        /// response's length byte.
        /// </summary>
        public static AttGroupAttributeData CreateAttributeData (int attributeDataLength, byte[] packet,
                                                                 int attributeDataIndex)
        {
            const int handleLength = 2;
            const int endGroupHandleLength = 2;
            ushort handle = PackUnpack.GetDouble(packet, attributeDataIndex);            
            int endGroupHandleIndex = attributeDataIndex + handleLength;            
            ushort endGroupHandle = PackUnpack.GetDouble(packet, endGroupHandleIndex);
                                  
            // With an entry size of 6 the value is 2 bytes long and starts 4 bytes after
            // attributeDataIndex.
            int attributeValueLength = attributeDataLength - (handleLength + endGroupHandleLength); 
            int attributeValueIndex = endGroupHandleIndex + endGroupHandleLength;           
            byte[] attributeValue = new byte[attributeValueLength];
            Array.Copy(packet, attributeValueIndex, attributeValue, 0, attributeValueLength);             
                        
            return new AttGroupAttributeData (handle, endGroupHandle, attributeValue);
        }

        public override string ToString ()
        {
            return string.Format ("Handle: 0x{0:X4}, EndGroupHandle: 0x{1:X4}, Value: {2}", Handle,
                                  EndGroupHandle, BitConverter.ToString (AttributeValue));
        }      
    }

    public class AttReadByGroupTypeResponse : AttPacket
    {
        protected const int lengthIndex = 1;
        protected const int attributeDataListStartIndex = 2;        
        /// <summary>
        /// Written exactly as set when building; after parsing it holds the size that every entry
        /// shares.
        /// </summary>
        public byte Length { get; set; }   
        public List<AttGroupAttributeData> AttributeDataList { get; set; }        

        // **** Constructors ****
        public AttReadByGroupTypeResponse ()
        {
            OpCode = AttOpCode.ReadByGroupTypeResponse;
        }

        public AttReadByGroupTypeResponse (byte[] packet)
            : base (packet)
        {
        }

        // **** Public Methods ****
        // ---- Abstract Methods ----

        protected override void addAttributeParameters ()
        {
            addByte(Length);
            addAttributeDataList();
        }

        private void addAttributeDataList ()
        {
            foreach(AttGroupAttributeData group in AttributeDataList)
            {
                addUshort(group.Handle);
                addUshort(group.EndGroupHandle);
                
                // The value bytes follow the two handles with no per-entry length, so each entry's
                // size comes only from Length.
                addRange(group.AttributeValue);
            }
           
        }

        protected override void parseAttributeParameters (byte[] packet)
        {
            const int minimumAttributeDataLength = 4;
            Length = PackUnpack.GetByte (packet, lengthIndex);
            int attributeDataListLength = packet.Length - attributeDataListStartIndex;
            // The first test also stops a length byte of 0 before the modulo runs, so there is no
            // division by zero.
            if (Length < minimumAttributeDataLength || attributeDataListLength % Length != 0)
            {
                throw new ArgumentException ("Invalid attribute data list");
            }

            List<AttGroupAttributeData> attributeDataList = 
                new List<AttGroupAttributeData>();

            // For example, a 14-byte packet with length 6 leaves 12 list bytes, which gives two
            // entries at indexes 2 and 8.
            int groupsNumber = attributeDataListLength / Length;            
            for (int groupIndex = 0; groupIndex < groupsNumber; groupIndex++)
            {
                int attributeDataIndex = attributeDataListStartIndex + Length * groupIndex;
                AttGroupAttributeData attributeData = AttGroupAttributeData.CreateAttributeData(Length, packet, attributeDataIndex);
                
                attributeDataList.Add(attributeData);
            }
            
            AttributeDataList = attributeDataList;
        }
        
        public override string ToString ()
        {
            StringBuilder allAttributeDataText = new StringBuilder();            
            foreach(AttGroupAttributeData attributeData in AttributeDataList)
            {
                allAttributeDataText.AppendFormat("{0}, ", attributeData.ToString());
            }
            removeTrailingComma(ref allAttributeDataText);
            
            return string.Format("{0}, Length: {1}, {2}", base.ToString(), Length, 
                                 allAttributeDataText.ToString());
        }
    }
}
