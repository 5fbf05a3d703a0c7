using System;
using System.Collections.Generic;
using System.Linq;

using UlpbtUtils;

namespace Ulpbt {
    /// <summary>
    /// Returns null for channels with no parser here and for unknown ids, so callers must handle a
    /// null SDU.
    /// </summary>
    public class L2capSduFactory {
        /// <summary>
        /// Instantiates the correct L2cap Service Data Unit (SDU) based on the channel id.
        /// </summary>
        /// <param name="packet">
        /// The complete packet as it was read from the underlying layers, i.e. HCI. The length
        /// and channel id is thus included at the front of the packet.
        /// </param>
        /// <returns>
        /// A L2capSdu object according to the chnneld id in the packet.
        /// </returns>
        public static L2capSdu Instantiate(byte[] packet) {
            L2capSdu newSdu = null;

            // A 4-byte header with no payload byte is rejected, as each sub-factory reads at least
            // the first payload byte.
            if (packet.Length < 5)
            {
                throw new ArgumentException("Invalid packet length");
            }
            List<byte> contentPacket = new List<byte>(packet);
            // Drops the length and channel id so sub-factories see offset 0 as the first payload
            // byte.
            contentPacket.RemoveRange(0, 4);
            byte[] content = contentPacket.ToArray();
 
            // The channel id is read from the original packet, since the header was already
            // stripped from the copy.
            ushort numChannelId = PackUnpack.GetDouble(packet, 2);
            L2capChannelId channelId = (L2capChannelId)numChannelId;
            switch (channelId) {
                case L2capChannelId.AttributeProtocol:
                    newSdu = AttPacketFactory.Instantiate(content);
                    break;
                case L2capChannelId.SecurityManagerProtocol:
                    newSdu = SmpPacketFactory.Instantiate(content);
                    break;
                case L2capChannelId.LeL2capSignalingChannel:
                    newSdu = L2capSignalingPacketFactory.Instantiate(content);
                    break;
                // These channels are recognised but not parsed, and they return null without a log
                // entry.
                case L2capChannelId.NullIdentifier: break;
                case L2capChannelId.L2capSignalingChannel: break;
                case L2capChannelId.ConnectionlessChannel: break;
                case L2capChannelId.AmpManagerProtocol: break;
                default:
                    // Logs the raw id as four hex digits, e.g. 0x0040.
                    Debugging.Entry(String.Format("Unknown L2CAP channel ID: 0x{0:X4}", (int)numChannelId));
                    break;
            }

            return newSdu;
        }
    }
}
