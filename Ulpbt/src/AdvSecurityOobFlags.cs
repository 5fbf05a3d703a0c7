/*
 * Keeps a security OOB flags entry; the base class prints its bytes as hex.
 */
namespace Ulpbt
{
    public class AdvSecurityOobFlags : AdvPacketData
    {
        public AdvSecurityOobFlags(byte[] data) : base(data)
        {}
    }
}
