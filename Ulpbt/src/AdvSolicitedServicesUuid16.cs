/*
 * Solicited 16-bit service UUIDs; AdvServicesUuid16 does the parsing and formatting.
 */
namespace Ulpbt
{
    public class AdvSolicitedServicesUuid16 : AdvServicesUuid16
    {
        public AdvSolicitedServicesUuid16(byte[] data) : base(data)
        {}
    }
}
