/*
 * Complete list of 16-bit service UUIDs; AdvServicesUuid16 does the parsing and formatting.
 */
namespace Ulpbt
{
    public class AdvServicesCompleteListUuid16 : AdvServicesUuid16
    {
        public AdvServicesCompleteListUuid16(byte[] data) : base(data)
        {}
    }
}
