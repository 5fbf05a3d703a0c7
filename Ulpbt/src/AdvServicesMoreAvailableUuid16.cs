/*
 * Partial list of 16-bit service UUIDs; AdvServicesUuid16 does the parsing and formatting.
 */
namespace Ulpbt
{
    public class AdvServicesMoreAvailableUuid16 : AdvServicesUuid16
    {
        public AdvServicesMoreAvailableUuid16(byte[] data) : base(data)
        {}
    }
}
