/*
 * Keeps a 32-bit UUID list unparsed; the base class prints its bytes as hex.
 */
namespace Ulpbt
{
    public class AdvServicesCompleteListUuid32 : AdvPacketData
    {
        public AdvServicesCompleteListUuid32(byte[] data) : base(data)
        {}
    }
}
