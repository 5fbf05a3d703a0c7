/*
 * Complete list of 128-bit service UUIDs; AdvServicesUuid128 does the parsing and formatting.
 */
namespace Ulpbt
{
    public class AdvServicesCompleteListUuid128 : AdvServicesUuid128
    {
        public AdvServicesCompleteListUuid128(byte[] data) : base(data)
        {}
    }
}
