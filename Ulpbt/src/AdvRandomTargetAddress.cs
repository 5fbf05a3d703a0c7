/*
 * Keeps a random target address entry; the base class prints its bytes as hex.
 */
namespace Ulpbt
{
    public class AdvRandomTargetAddress : AdvPacketData
    {
        public AdvRandomTargetAddress(byte[] data) : base(data)
        {}
    }
}
