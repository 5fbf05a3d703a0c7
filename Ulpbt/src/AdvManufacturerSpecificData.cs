/*
 * Holds manufacturer-specific advertising data; the base class prints its content bytes as hex.
 */
namespace Ulpbt
{
    public class AdvManufacturerSpecificData : AdvPacketData
    {
        public AdvManufacturerSpecificData(byte[] data) : base(data)
        {}
    }
}
