/*
 * Models a write response with no parameters after its opcode, so adding and parsing parameters
 * both do nothing.
 */
namespace Ulpbt
{
    public class AttWriteResponse : AttPacket
    {
        public AttWriteResponse ()
        {
            OpCode = AttOpCode.WriteResponse;
        }
        
        public AttWriteResponse (byte[] packet) : base(packet) {}
        
        // **** Public Methods ****
        // ---- Abstract Methods ----
        protected override void addAttributeParameters () {}
        protected override void parseAttributeParameters (byte[] packet) {}
    }
}
