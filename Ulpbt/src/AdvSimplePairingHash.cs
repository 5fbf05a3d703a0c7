/*
 * Keeps a simple pairing hash entry; the base class prints its bytes as hex.
 */
namespace Ulpbt
{
    public class AdvSimplePairingHash : AdvPacketData
    {
        public AdvSimplePairingHash(byte[] data) : base(data)
        {}
    }
}
