/*
 * Abstract base for SMP SDUs, with ChannelId fixed to the Security Manager channel. Building
 * clears the shared content list, writes the one-byte opcode, then lets the subclass append its
 * fields through the add helpers. Parsing reads the opcode from byte 0 and passes the same array
 * to the subclass, so subclass offsets count from the opcode.
 */
using System.Collections.Generic;

using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// Represents the base class for SMP packets (Security Manager Protocol)
    /// </summary>
    public abstract class SmpPacket : L2capSdu
    {
        protected const int opCodeIndex = 0;

        public SmpOpCode OpCode { get; protected set; }

        public SmpPacket()
        {
            ChannelId = L2capChannelId.SecurityManagerProtocol;
        }

        /// <summary>
        /// Runs the parameterless constructor first to set ChannelId, then parses. The subclass
        /// parseParameters therefore runs before the subclass constructor body.
        /// </summary>
        public SmpPacket(byte[] packet)
            : this()
        {
            parse(packet);
        }

        protected abstract void addParameters();
        protected abstract void parseParameters(byte[] packet);

        protected void addByte(byte data)
        {
            PackUnpack.AddByte(data, ref content);
        }

        protected void addUshort(ushort data)
        {
            PackUnpack.AddDouble(data, ref content);
        }

        protected void addUlong(ulong data)
        {
            PackUnpack.AddUlong(data, ref content);
        }

        protected void addRange(byte[] data)
        {
            PackUnpack.AddRange(data, ref content);
        }

        protected void addOpCode(SmpOpCode code)
        {
            addByte((byte)code);
        }

        protected override void buildPacket()
        {
            clearPacket();
            addOpCode(OpCode);
            addParameters();
        }

        private void clearPacket()
        {
            content.Clear();
        }

        private void parse(byte[] packet)
        {
            parseOpcode(packet);
            parseParameters(packet);
        }

        private void parseOpcode(byte[] packet)
        {
            // Reads index 0 directly, so an empty array throws IndexOutOfRangeException. The cast
            // is not range-checked.
            OpCode = (SmpOpCode)packet[0];
        }
    }
}
