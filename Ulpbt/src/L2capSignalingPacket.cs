/*
 * Abstract base for LE signaling-channel SDUs, with ChannelId fixed to that channel. The
 * overridden buildPacket empties the shared content list, writes the one-byte command code, then
 * lets the subclass append its fields. Parsing reads the command code from byte 0 and hands the
 * same array to the subclass, so subclass offsets count from the start of the signaling payload.
 */
using System.Collections.Generic;

using UlpbtUtils;

namespace Ulpbt
{
    public abstract class L2capSignalingPacket: L2capSdu
    {
        protected const int codeIndex = 0;
        protected const int identifierIndex = 1;

        public L2capSignalingCommandCode CommandCode { get; protected set; }
        public byte Identifier { get; set; }

        public L2capSignalingPacket()
        {
            ChannelId = L2capChannelId.LeL2capSignalingChannel;
        }

        /// <summary>
        /// Chains to the parameterless constructor first so that ChannelId is set, then parses. The
        /// subclass parseDataParameters therefore runs before the subclass constructor body.
        /// </summary>
        public L2capSignalingPacket(byte[] packet)
            : this()
        {
            parse(packet);
        }

        protected void addByte(byte data)
        {
            content.Add(data);
        }

        protected void addUshort(ushort data)
        {
            PackUnpack.AddDouble(data, ref content);
        }

        protected void addRange(byte[] data)
        {
            PackUnpack.AddRange(data, ref content);
        }

        protected void addCommandCode()
        {
            addByte((byte)CommandCode);
        }

        protected abstract void addDataParameters();
        protected abstract void parseDataParameters(byte[] packet);

        protected override void buildPacket()
        {
            clearPacket();
            addCommandCode();
            addDataParameters();
        }

        private void clearPacket()
        {
            content.Clear();
        }

        private void parse(byte[] packet)
        {
            parseCommandCode(packet);
            parseDataParameters(packet);
        }

        private void parseCommandCode(byte[] packet)
        {
            CommandCode = (L2capSignalingCommandCode)PackUnpack.GetByte(packet, codeIndex);
        }
    }
}
