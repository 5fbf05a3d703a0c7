/*
 * Models a find-by-type-value response as a list of handle pairs, each a found attribute handle
 * and the end handle of its group. Building appends the two handles of each entry in list order.
 * Parsing splits everything after byte 0 into 4-byte entries, rejects a list whose length is not a
 * multiple of 4, and rebuilds the list. ToString joins the entries with ", " and trims the last
 * separator.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UlpbtUtils;
namespace Ulpbt
{
    /// <summary>
    /// Holds one 4-byte entry; CreateInstance just forwards to the constructor and is what the
    /// parser calls.
    /// </summary>
    public class AttHandlesInformation
    {
        public ushort FoundAttributeHandle { get; set; }
        public ushort GroupEndHandle { get; set; }
        
        public AttHandlesInformation (ushort foundAttributeHandle, ushort groupEndHandle)
        {
            FoundAttributeHandle = foundAttributeHandle;
            GroupEndHandle = groupEndHandle;
        }
        
        public static AttHandlesInformation CreateInstance (ushort foundAttributeHandle, ushort groupEndHandle)
        {
            return new AttHandlesInformation(foundAttributeHandle, groupEndHandle);
        }
        
        public override string ToString ()
        {
            return string.Format("FoundAttributeHandle: 0x{0:X4}, GroupEndHandle: 0x{1:X4}", FoundAttributeHandle, GroupEndHandle); 
        }
    }
    
    public class AttFindByTypeValueResponse : AttPacket
    {
        private const int handlesInformationIndex = 1;
        
        /// <summary>
        /// Building and ToString both enumerate this list, so it must be non-null for them; parsing
        /// always replaces it with a new list.
        /// </summary>
        public List<AttHandlesInformation> HandlesInformationList { get; set; }
        
        public AttFindByTypeValueResponse()
        {
            OpCode = AttOpCode.FindByTypeValueResponse; 
        }
        
        public AttFindByTypeValueResponse(byte[] packet) : base(packet)
        {
        }
    
        protected override void addAttributeParameters ()
        {
            foreach(AttHandlesInformation info in HandlesInformationList)
            {
                addUshort(info.FoundAttributeHandle);                 
                addUshort(info.GroupEndHandle);
            }
        }
        
        protected override void parseAttributeParameters (byte[] packet)
        {
            int attributeListLength = packet.Length - handlesInformationIndex;
            int groupEndHandleOffset = 2;
            int lengthOfHandlesInformation = 4;
            List<AttHandlesInformation> informationList = new List<AttHandlesInformation>();            
            // A 9-byte packet leaves 8 list bytes, which is two entries; a 10-byte packet leaves 9
            // and throws. A 1-byte packet leaves 0 and parses to an empty list.
            if(attributeListLength % lengthOfHandlesInformation != 0)
            {
                throw new ArgumentException("Invalid length of handles information list");
            }
            
            int numberOfAttributes = attributeListLength / lengthOfHandlesInformation;
            for(int infoIndex = 0; infoIndex < numberOfAttributes; infoIndex++)
            {
                // Entry i starts at 1 + 4*i, so the second entry's handles are read at indexes 5
                // and 7.
                int foundAttributeHandleIndex = handlesInformationIndex + infoIndex * lengthOfHandlesInformation;
                int groupEndHandleIndex = foundAttributeHandleIndex + groupEndHandleOffset;                                
                ushort foundAttributeHandle = PackUnpack.GetDouble(packet, foundAttributeHandleIndex);
                ushort groupEndHandle = PackUnpack.GetDouble(packet, groupEndHandleIndex);                
                
                AttHandlesInformation handlesInfo = AttHandlesInformation.CreateInstance(foundAttributeHandle, groupEndHandle);
                informationList.Add(handlesInfo);
            }
            HandlesInformationList = informationList; 
        }
        
        public override string ToString()
        {
            // Each entry is followed by ", ", and the last separator is trimmed after the loop.
            StringBuilder allInformationText = new StringBuilder();
            foreach(var info in HandlesInformationList)
            {
                allInformationText.AppendFormat("{0}, ", info.ToString());
            }
            removeTrailingComma(ref allInformationText);
            
            return string.Format("{0}, {1}",
                base.ToString(), allInformationText.ToString());
        }
    }
}
