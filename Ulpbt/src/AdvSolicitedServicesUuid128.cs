/*
 * Solicited 128-bit service UUIDs; AdvServicesUuid128 does the parsing and formatting.
 */
namespace Ulpbt
{
    public class AdvSolicitedServicesUuid128 : AdvServicesUuid128
    {
        public AdvSolicitedServicesUuid128(byte[] data) : base(data)
        {}
    }
}
