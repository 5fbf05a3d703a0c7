/*
 * Callback receiving a raw packet, its parsed command, and a data packet.
 */
namespace Ulpbt
{
    public delegate void HciCommandHandler(byte[] packet, HciCmdPacket hciCommand, HciDataPacket dataPacket);
}
