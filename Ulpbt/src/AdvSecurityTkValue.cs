/*
 * Keeps a security TK value entry; the base class prints its bytes as hex.
 */
namespace Ulpbt
{
    public class AdvSecurityTkValue : AdvPacketData
    {
        public AdvSecurityTkValue(byte[] data) : base(data)
        {}
    }
}
