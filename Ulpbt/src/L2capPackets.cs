/*
 * Parses and builds LE L2CAP signaling packets. The factory picks a subclass by the command code
 * in byte 0 and returns null for codes it does not handle. The base class reads and writes the
 * four-byte header of code, identifier and two-byte length, and each subclass handles the
 * parameters that follow. When building, the header is written first, the subclass appends its
 * parameters, and the length is then patched to match.
 */
using System;
using System.Collections.Generic;
using hci_coder;
using UlpbtUtils;

namespace Ulpbt
{

    public class L2capSignalingPacketFactory
    {
        const int codeIndex = 0;
        /// <summary>
        /// An empty packet throws when the code is read. Any packet returned has ChannelId set to
        /// the LE signaling channel by the base constructor.
        /// </summary>
        public static L2capSignalingPacket Instantiate(byte[] packet)
        {
            L2capSignalingCommandCode code = (L2capSignalingCommandCode)packet[codeIndex];
            L2capSignalingPacket l2capSignalingPacket = null;
            switch (code)
            {
                case L2capSignalingCommandCode.CommandReject:
                    l2capSignalingPacket = new L2capCommandReject(packet);
                    break;
                case L2capSignalingCommandCode.ConnectionParameterUpdateRequest:
                    l2capSignalingPacket = new L2capConnectionParameterUpdateRequest(packet);
                    break;
                case L2capSignalingCommandCode.ConnectionParameterUpdateResponse:
                    l2capSignalingPacket = new L2capConnectionParameterUpdateResponse(packet);
                    break;
                default:
                    break;
            }

            return l2capSignalingPacket;
        }
    }

    public abstract class L2capSignalingPacket : L2capSdu
    {
        protected const int commandCodeIndex = 0;
        protected const int identifierIndex = 1;
        protected const int lengthIndex = 2;

        //CODE (1 octet)
        public L2capSignalingCommandCode CommandCode { get; protected set; }

        //IDENTIFIER (1 octet)
        public byte Identifier { get; set; }

        //LENGTH (2 octets)
        public UInt16 Length { get; set; }

        public L2capSignalingPacket()
            : base()
        {
            ChannelId = L2capChannelId.LeL2capSignalingChannel;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so ChannelId is set before parsing.
        /// Parsing runs inside this base constructor, so a subclass constructor body runs only
        /// after its parameters are parsed.
        /// </summary>
        public L2capSignalingPacket(byte[] packet)
            : this()
        {
            parse(packet);
        }

        protected abstract void addDataParameters();
        protected abstract void parseDataParameters(byte[] packet);

        protected void addByte(byte data)
        {
            PackUnpack.AddByte(data, ref content);
        }

        protected void addUshort(UInt16 data)
        {
            PackUnpack.AddDouble(data, ref content);
        }

        protected void addRange(byte[] data)
        {
            PackUnpack.AddRange(data, ref content);

        }

        protected void addCommandCode(L2capSignalingCommandCode code)
        {
            addByte(((byte)code));
        }

        protected void addIdentifier(byte identifier)
        {
            addByte(identifier);
        }

        protected void addLength(UInt16 length)
        {
           addUshort(length);
        }

        private void ClearPacket()
        {
            content.Clear();
        }

        /// <summary>
        /// ClearPacket lets repeated builds start fresh instead of appending. The length written
        /// first is only a placeholder. Once the parameters are in, it is recomputed and written
        /// low byte first. Example: a reject with a reason and 2 data bytes gives 8 bytes of
        /// content, so Length becomes 4 and content[2..3] become 04 00.
        /// </summary>
        protected override void buildPacket()
        {
            ClearPacket();
            addCommandCode(CommandCode);
            addIdentifier(Identifier);
            addLength(Length);
            addDataParameters();
            // The length counts the parameters after the 4-byte header.
            Length = (UInt16)(content.Count - 4);
            content[lengthIndex] = (byte)Length;
            content[lengthIndex + 1] = (byte)(Length >> 8);
        }

        private void parseCommandCode(byte[] packet)
        {
            CommandCode = (L2capSignalingCommandCode)packet[commandCodeIndex];
        }

        private void parseIdentifier(byte[] packet)
        {
            Identifier = packet[identifierIndex];
        }

        private void parseLength(byte[] packet)
        {
            Length = PackUnpack.GetDouble(packet, lengthIndex);
        }

        /// <summary>
        /// Header fields are read first because parseDataParameters may use Length;
        /// L2capCommandReject sizes its data from it.
        /// </summary>
        private void parse(byte[] packet)
        {
            parseCommandCode(packet);
            parseIdentifier(packet);
            parseLength(packet);
            parseDataParameters(packet);
        }


    }

    public class L2capCommandReject : L2capSignalingPacket
    {
        /// <summary>
        /// The reason follows the 4-byte header, and any data follows the 2-byte reason.
        /// </summary>
        private const int reasonIndex = 4;
        private const int dataIndex = 6;
        public L2capCommandRejectReasonCode Reason { get; set; }

        //DATA (0 to N octets)
        public byte[] Data { get; set; }

        /// <summary>
        /// A reject built with this constructor starts with empty Data. A parsed one never runs it,
        /// so its Data stays null when Length is 2 or less.
        /// </summary>
        public L2capCommandReject()
            : base()
        {
            CommandCode = L2capSignalingCommandCode.CommandReject;
            Data = new byte[]{};
        }

        public L2capCommandReject(byte[] packet)
            : base(packet)
        {

        }

        /// <summary>
        /// Null Data adds nothing after the reason, so a parsed reject with no data rebuilds with
        /// Length 2.
        /// </summary>
        protected override void addDataParameters()
        {
            addUshort((UInt16)Reason);
            if (Data != null)
            {
                addRange(Data);
            }
        }

        /// <summary>
        /// Data is everything the length counts beyond the 2-byte reason; for example, Length 6
        /// gives 4 bytes starting at index 6.
        /// </summary>
        protected override void parseDataParameters(byte[] packet)
        {
            Reason = (L2capCommandRejectReasonCode)PackUnpack.GetDouble(packet, reasonIndex);
            int dataLength = Length - 2;
            if (Length > 2)
            {
                Data = PackUnpack.GetRange(packet, dataIndex, dataLength);
            }
        }
    }
}
