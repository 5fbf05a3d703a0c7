/*
 * Partial list of 128-bit service UUIDs; AdvServicesUuid128 does the parsing and formatting.
 */
namespace Ulpbt
{
    public class AdvServicesMoreAvailableUuid128 : AdvServicesUuid128
    {
        public AdvServicesMoreAvailableUuid128(byte[] data) : base(data)
        {}
    }
}
