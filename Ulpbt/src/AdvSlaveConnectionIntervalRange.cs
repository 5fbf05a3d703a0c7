/*
 * Keeps a connection interval range entry; the base class prints its bytes as hex.
 */
namespace Ulpbt
{
    public class AdvSlaveConnectionIntervalRange : AdvPacketData
    {
        public AdvSlaveConnectionIntervalRange(byte[] data) : base(data)
        {}
    }
}
