/*
 * Callback receiving a raw packet and its parsed data packet.
 */
namespace Ulpbt
{
    public delegate void HciDataHandler(byte[] packet, HciDataPacket dataPacket);
}
