/*
 * Models an execute-write response that carries nothing after its opcode, so building and parsing
 * its parameters both do nothing.
 */
namespace Ulpbt
{
    public class AttExecuteWriteResponse : AttPacket
    {
        public AttExecuteWriteResponse ()
        {
            OpCode = AttOpCode.ExecuteWriteResponse;
        }
        
        public AttExecuteWriteResponse (byte[] packet) : base(packet) {}
        
        // **** Public Methods ****
        // ---- Abstract Methods ----
        protected override void addAttributeParameters () {}
        protected override void parseAttributeParameters (byte[] packet) {}
    }
}
