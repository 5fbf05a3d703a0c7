/*
 * Keeps a public target address entry; the base class prints its bytes as hex.
 */
namespace Ulpbt
{
    public class AdvPublicTargetAddress : AdvPacketData
    {
        public AdvPublicTargetAddress(byte[] data) : base(data)
        {}
    }
}
