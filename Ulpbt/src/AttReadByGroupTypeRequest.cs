/*
 * Uses the read-by-type request's handle range and type layout unchanged, setting only its own
 * opcode.
 */
namespace Ulpbt
{
    public class AttReadByGroupTypeRequest : AttReadByTypeRequest
    {
        public AttReadByGroupTypeRequest ()
        {
            OpCode = AttOpCode.ReadByGroupTypeRequest; 
        }
        
        public AttReadByGroupTypeRequest (byte[] packet) : base(packet)
        {
        }
    }
}
