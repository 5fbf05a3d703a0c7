using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ulpbt
{
    /// <summary>
    /// Base class for any L2cap packet.
    /// </summary>
    public abstract class L2capSdu
    {
        /// <summary>
        /// Default SDU package constructor.
        /// </summary>
        protected L2capSdu() { }

        /// <summary>
        /// The channel identifier that the L2cap data will be send on.
        /// </summary>
        public L2capChannelId ChannelId { get; set; }

        /// <summary>
        /// Holder of data content.
        /// </summary>
        protected List<byte> content = new List<byte>();

        /// <summary>
        /// Builds packet to a receivable format.
        /// </summary>
        protected abstract void buildPacket();

        /// <summary>
        /// Get SDU packet in a Bluetooth transmittable format.
        /// </summary>
        /// <returns>Array of bytes. Bluetooth transmittable format.</returns>
        public byte[] GetPacket()
        {
            // Content is rebuilt from the current properties on every call, so the array reflects
            // any property changed since the last call.
            buildPacket();
            return content.ToArray();
        }

        public override string ToString()
        {
            // Formatting calls GetPacket, which rebuilds content as a side effect.
            return string.Format("{0}, {1}", GetType().Name, BitConverter.ToString(GetPacket()));
        }
    }

    /// <summary>
    /// Base class for any ATT packet.
    /// </summary>
    public abstract class AttPacket : L2capSdu
    {
        #region Members

        /// <summary>
        /// The opcode is always byte 0; derived classes index their parameters from 1.
        /// </summary>
        protected const int opCodeIndex = 0;

        /// <summary>
        /// Port: Attribute Mtu length constant.
        /// </summary>
        public const int attMtu = 23;
        
        /// <summary>
        /// Opcode to use when building and parsing packet.
        /// </summary>
        public AttOpCode OpCode { get; protected set; }

        #endregion

        #region Construction & seriealization
        public AttPacket()
        {
            // Both constructors pass through here, so parsed packets also get the ATT channel id.
            ChannelId = L2capChannelId.AttributeProtocol;
        }

        /// <summary>
        /// Construct packet object from incoming received packet.
        /// </summary>
        /// <param name="packet">Received packet.</param>
        public AttPacket(byte[] packet)
            : this()
        {
            // Parsing runs inside the base constructor, before any derived constructor body. Such
            // a body would overwrite parsed values if it assigned them.
            parse(packet);
        }

        #region content Add packing Methods
        /// <summary>
        /// Adds a single byte to content data. Used to build packet.
        /// </summary>
        protected void addByte(byte data)
        {
            UlpbtUtils.PackUnpack.AddByte(data, ref content);
        }

        /// <summary>
        /// Adds an unshort to content data. Used to build packet.
        /// </summary>
        protected void addUshort(ushort data)
        {
            UlpbtUtils.PackUnpack.AddDouble(data, ref content);
        }

        /// <summary>
        /// Adds a byte array to content data. Used to build packet.
        /// </summary>
        protected void addRange(byte[] data)
        {
            UlpbtUtils.PackUnpack.AddRange(data, ref content);
        }

        protected void addOpCode(AttOpCode code)
        {
            addByte((byte)code);
        }
        #endregion

        #region Construction & Deconstruction
        /// <summary>
        /// Constructs a packet in a well formatted Bluetooth Att packet.
        /// </summary>
        protected override void buildPacket()
        {
            // Clearing first stops repeated GetPacket calls from appending a second copy. The
            // order opcode, parameters, signature gives the byte layout.
            clearPacket();
            addOpCode(OpCode);
            addAttributeParameters();
            addAuthenticationSignature();
        }

        private void clearPacket()
        {
            content.Clear();
        }

        /// <summary>
        /// An array of Bytes is converted into a Att packet.
        /// </summary>
        /// <param name="packet">Att packet converted to bytes</param>
        private void parse(byte[] packet)
        {
            // Parse packet and fill-up AttPacket properties.
            parseOpcode(packet);
            // Receives the whole packet, opcode included, so derived offsets are absolute and
            // start at 1.
            parseAttributeParameters(packet);
            parseAuthenticationSignature(packet);
        }

        private void parseOpcode(byte[] packet)
        {
            // OpCode comes from byte 0 whatever the derived type, since the parsing constructors
            // never set it.
            OpCode = (AttOpCode)packet[opCodeIndex];
        }

        /// <summary>
        /// Appends authentication signature.
        /// </summary>
        private void addAuthenticationSignature()
        {
            // As we are using AES-CMAC, we omit Att signatures and rely
            // on the standards defined in 3.5. 
        }

        /// <summary>
        /// Parses authentication signature.
        /// </summary>
        protected virtual void parseAuthenticationSignature(byte[] packet) { }
        #endregion
        #endregion
        
        #region packetLogic
        /// <summary>
        /// Method that Derivates can override to add their own data.
        /// </summary>
        protected abstract void addAttributeParameters();

        /// <summary>
        /// Method that derivates can override to parse their own data.
        /// </summary>
        /// <param name="packet">Full packet that the attribute parameters might need.</param>
        protected abstract void parseAttributeParameters(byte[] packet);

        /// <summary>
        /// Removes a comma only at the second-to-last position, e.g. "a, b, " (length 6) becomes
        /// "a, b ". A one-character text gives startIndex -1, which Replace rejects.
        /// </summary>
        protected void removeTrailingComma(ref StringBuilder text)
        {
            if (text.Length > 0)
            {
                string oldValue = ",";
                string newValue = "";
                int startIndex = text.Length - 2;
                int count = oldValue.Length;
                text.Replace(oldValue, newValue, startIndex, count);
            }
        }
        #endregion
    }
}
