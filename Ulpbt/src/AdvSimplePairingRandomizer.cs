/*
 * Keeps a simple pairing randomizer entry; the base class prints its bytes as hex.
 */
namespace Ulpbt
{
    public class AdvSimplePairingRandomizer : AdvPacketData
    {
        public AdvSimplePairingRandomizer(byte[] data) : base(data)
        {}
    }
}
