/*
 * Models a handle-value confirmation, which has no parameters after its opcode, so building and
 * parsing its parameters do nothing.
 */
namespace Ulpbt
{
    public class AttHandleValueConfirmation : AttPacket
    {
        public AttHandleValueConfirmation ()
        {
            OpCode = AttOpCode.HandleValueConfirmation; 
        }
        
        public AttHandleValueConfirmation (byte[] packet) : base(packet) {}
        
        // **** Public Methods ****
        // ---- Abstract Methods ----
        protected override void addAttributeParameters () {}
        protected override void parseAttributeParameters (byte[] packet) {}
    }
}
