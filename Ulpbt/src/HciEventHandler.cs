/*
 * Event callback: sender, interrupt flag, raw packet, parsed event, data packet.
 */
namespace Ulpbt
{
    public delegate void HciEventHandler(object sender, bool interruptTriggered, byte[] packet, HciEvent hciEvent, HciDataPacket datapkt);
}
