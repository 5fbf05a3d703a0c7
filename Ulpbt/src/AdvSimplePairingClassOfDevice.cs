/*
 * Keeps a class-of-device entry; the base class prints its bytes as hex.
 */
namespace Ulpbt
{
    public class AdvSimplePairingClassOfDevice : AdvPacketData
    {
        public AdvSimplePairingClassOfDevice(byte[] data) : base(data)
        {}
    }
}
