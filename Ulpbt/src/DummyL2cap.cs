/*
 * Test double for the L2CAP layer. Send only stores the SDU in PacketSentByAtt and transmits
 * nothing. The Inject methods raise AttEvent or SmpEvent so that a test can simulate incoming
 * traffic.
 */
namespace Ulpbt
{
    public class DummyL2cap:IL2cap
    {
        public event L2capAttHandler AttEvent;
        public event L2capSmpHandler SmpEvent;


        public L2capSdu PacketSentByAtt { get; private set; }

        public void Send(L2capSdu sdu)
        {
            PacketSentByAtt = sdu;
        }

        public void InjectIncomingAtt(L2capSdu sdu)
        {
            if (AttEvent != null)
            {
                AttEvent(sdu);
            }
        }

        public void InjectIncomingSmp(L2capSdu sdu) {
            if (SmpEvent != null)
            {
                SmpEvent(sdu);
            }
        }
    }
}
