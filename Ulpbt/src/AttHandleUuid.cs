/*
 * Holds one handle and UUID pair and decodes it from a packet. CreateHandleUuid reads the handle
 * at the given index and the UUID starting two bytes later, in the width that the format names.
 */
using System;
using UlpbtUtils;
namespace Ulpbt
{                        
    public class AttHandleUuid
    {               
        public ushort Handle { get; set; }        
        public BtUuid Uuid { get; set; }
        
        public AttHandleUuid (ushort handle, BtUuid uuid)
        {
            Handle = handle;
            Uuid = uuid;
        }
                
        public static AttHandleUuid CreateHandleUuid(byte[] packet, int index, AttFormat uuidFormat)
        {
            ushort handle = PackUnpack.GetDouble(packet, index);
            // The handle takes 2 bytes, so the UUID begins right after it whether it is 16 or 128
            // bits wide.
            int uuidIndex = index + 2; 
            BtUuid uuid = null;
            
            switch(uuidFormat)
            {                             
                case AttFormat.HandleAnd16BitUuid:
                    uuid = BtUuid.CreateUuidFrom16bit(packet, uuidIndex);
                    break;               
                case AttFormat.HandleAnd128BitUuid:
                    uuid = BtUuid.CreateUuidFrom128bit(packet, uuidIndex);
                    break;
                // Any format other than the two UUID widths throws instead of producing a pair
                // with no UUID.
                default:
                    throw new ArgumentException("Invalid AttFormat value");
            }
                              
            return new AttHandleUuid(handle, uuid);
        }
        
        public override string ToString()
        {
            return string.Format("Handle: 0x{0:X4}, Uuid: 0x{1}", Handle, Uuid.ToString());
        }
    }
}
