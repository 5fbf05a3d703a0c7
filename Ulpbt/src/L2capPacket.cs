/*
 * Frames an SDU with a basic L2CAP header: a 16-bit payload length, a 16-bit channel id, then the
 * SDU bytes. GetPacket rebuilds the byte list from scratch on each call. Parsing takes a whole
 * frame, derives Length from the array size and passes the full array to L2capSduFactory, which
 * chooses the SDU type.
 */
using System.Collections.Generic;
using System.Linq;

using UlpbtUtils;

namespace Ulpbt {
    public class L2capPacket {
        private List<byte> content = new List<byte>();

        private const int lengthIndex = 0;
        private const int channelIdIndex = 2;
        private const int payloadIndex = 4;

        private const int headerLength = 4;

        public L2capChannelId ChannelId { get; set; }
        public ushort Length { get; set; }
        public L2capSdu ServiceDataUnit { get; set; }

        public L2capPacket() {
        }

        public L2capPacket(byte[] packet) {
            parse(packet);
        }

        public byte[] GetPacket() {
            buildPacket();

            return content.ToArray();
        }

        private void buildPacket() {
            clearPacket();
            addLengthCidAndPayload();
        }

        private void clearPacket() {
            content.Clear();
        }

        protected void addUshort(ushort data) {
            PackUnpack.AddDouble(data, ref content);
        }

        /// <summary>
        /// Length and ChannelId are overwritten from the SDU, so values set on them beforehand are
        /// ignored. ServiceDataUnit must be set before GetPacket runs. For example, a 7-byte SDU
        /// produces a length field of 7.
        /// </summary>
        private void addLengthCidAndPayload() {
            byte[] sduPacket = ServiceDataUnit.GetPacket();
            Length = (ushort)sduPacket.Length;
            addUshort(Length);

            ChannelId = ServiceDataUnit.ChannelId;
            addUshort((ushort)ChannelId);

            content.AddRange(sduPacket);
        }

        private void parse(byte[] packet) {
            parseHeader(packet);
            parsePayload(packet);
        }

        private void parseHeader(byte[] packet) {
            // Length comes from the array size, not from the header field, so a 12-byte frame
            // gives 8.
            Length = (ushort)(packet.Length - headerLength);
            ChannelId = (L2capChannelId)PackUnpack.GetDouble(packet, channelIdIndex);
        }

        private void parsePayload(byte[] packet) {
            // The factory receives the whole frame, header included, and strips the first four
            // bytes itself. It may return null for channels it does not decode.
            ServiceDataUnit = L2capSduFactory.Instantiate(packet);
        }
    }
}
