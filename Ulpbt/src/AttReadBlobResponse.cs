/*
 * Reuses the read response's raw value layout and only changes the opcode.
 */
namespace Ulpbt
{
    public class AttReadBlobResponse : AttReadResponse
    {
        public AttReadBlobResponse ()
        {
            OpCode = AttOpCode.ReadBlobResponse; 
        }
        
        public AttReadBlobResponse (byte[] packet) : base(packet){}
    }
}
