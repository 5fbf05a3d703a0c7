/*
 * Reuses the notification's handle-and-value layout unchanged and only sets a different opcode.
 */
namespace Ulpbt
{
    public class AttHandleValueIndication : AttHandleValueNotification
    {
        public AttHandleValueIndication ()
        {
            OpCode = AttOpCode.HandleValueIndication; 
        }
        
        public AttHandleValueIndication (byte[] packet) : base(packet){}
    }
}
