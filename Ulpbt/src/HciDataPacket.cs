using System;
using UlpbtUtils;
using System.Text;

namespace Ulpbt
{
    public class HciDataPacket
    {
        private HciDataPacket(byte[] packet)
        {
            this.pkt = packet;
        }

        public UInt16 GetConnectionId()
        {
            // The handle is the low byte plus the low four bits of byte 1. Bytes 0x34 and 0x12
            // give 0x234.
            return (UInt16)(pkt[0] + ((pkt[1] & 0x0f) << 8));
        }

        public byte GetPB()
        {
            // PB sits in bits 4 and 5 of byte 1 and BC in bits 6 and 7.
            return (byte)((pkt[1] >> 4) & 0x03);
        }

        public byte GetBC()
        {
            return (byte)((pkt[1] >> 6) & 0x03);
        }

        public UInt16 GetDataTotalLength()
        {
            const byte index = 2;
            // The data length is a little-endian 16-bit value in bytes 2 and 3.
            return (UInt16)(pkt[index] + (pkt[index + 1] << 8));
        }

        private byte[] pkt;

        /// <summary>
        /// Gets the data part of the packet
        /// </summary>
        /// <returns></returns>
        public byte[] GetData()
        {
            byte[] data = new byte[GetDataTotalLength()];
            // Retrieves the data starting after connection handle and length field with length of data
            Array.Copy(this.pkt, 4, data, 0, data.Length);
            return data;
        }

        /// <summary>
        /// Method to get the data as a utf-8 string.
        /// Trailing \0 characters are cut off before the conversion.
        /// </summary>
        /// <returns>string</returns>
        public string GetDataAsUtf8String()
        {
            byte[] data = GetData();

            // Cut off remaining \0's at the end
            int index = data.Length - 1;
            bool terminatedWithZero = true;
            while ((index >= 0) && (terminatedWithZero != false))
            {
                const int zeroVal = 0;
                if (data[index] == zeroVal)
                {
                    index--;
                    continue;
                }
                terminatedWithZero = false;
            }
            index++;
            string str;
            if (terminatedWithZero == true)
            {
                // Empty string
                str = "";
            }
            else
            {

                // Decodes only up to the last non-zero byte, so zeros inside the text are kept.
                char[] charArr = new char[Encoding.UTF8.GetCharCount(data, 0, index)];
                Encoding.UTF8.GetDecoder().GetChars(data, 0, index, charArr, 0);
                str = new string(charArr);
            }

            return str;
        }

        /// <summary>
        /// Gets the packet as a byte array.
        /// Excludes packet length at end of packet
        /// </summary>
        /// <returns></returns>
        public byte[] GetAsPacket()
        {
            const int headerLength = 4; // in bytes
            int overallLength = headerLength + this.GetDataTotalLength();
            byte[] packet = new byte[overallLength];
            const int start = 0;
            // Retrieves the data starting after connection handle and length field with length of data
            System.Array.Copy(this.pkt, start, packet, start, overallLength);
            return packet;
        }

        static public HciDataPacket Instantiate(byte[] packet)
        {
            return new HciDataPacket(packet);
        }

        static public HciDataPacket InstantiateWithData(UInt16 connectionId, byte pb, byte bc, byte[] data)
        {
            // PB and BC are two-bit fields, so values above 3 are rejected.
            if (pb > 0x03)
            {
                throw new ArgumentException("Illegal argument for pb");
            }
            if (bc > 0x03)
            {
                throw new ArgumentException("Illegal argument for bc");
            }

            // Header of HCI data packet consists of of connection Id and PB and BC flags and data length
            byte[] byteConnId = new byte[4 + data.Length];

            byteConnId[0] = (byte)(connectionId & 0x00FF);           // first byte of connection Id
            // Only 12 bits of the handle are stored. The upper four bits are dropped.
            byteConnId[1] = (byte)((connectionId >> 8) & 0x000F);    // move bits 8-11 of connection Id to byte 1

            byteConnId[1] |= (byte)((pb & 0x3) << 4); // bit 4-5 PB Flag
            byteConnId[1] |= (byte)((bc & 0x3) << 6); // bit 6-7 BC flag

            // The length is written little-endian. Lengths over 65535 are truncated.
            byteConnId[2] = (byte)(data.Length & 0x00ff);		  // length
            byteConnId[3] = (byte)(((data.Length >> 8) & 0xff));  // length

            Array.Copy(data, 0, byteConnId, 4, data.Length);

            return new HciDataPacket(byteConnId);
        }

        static public HciDataPacket InstantiateWithData(
            UInt16 connectionId,
            byte pb,
            byte bc,
            bool isUtf8,
            string data)
        {
            byte[] datagram;

            if (isUtf8 == false)
            {
                // not utf8, i.e. byte
                datagram = PackUnpack.ConvertHexStringToByteArray(data);
            }
            else
            {
                // Is utf8
                // See http://www.iana.org/assignments/character-sets
                datagram = new byte[Encoding.UTF8.GetByteCount(data)];
                // Encodes every character of the string into a buffer sized to the exact UTF-8
                // byte count.
                Encoding.UTF8.GetEncoder().GetBytes(data.ToCharArray(), 0, data.Length, datagram, 0, true);
            }

            return HciDataPacket.InstantiateWithData(connectionId, pb, bc, datagram);
        }

        /// <summary>
        /// converts a byte array to a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            byte[] data = this.GetAsPacket();
            string str = BitConverter.ToString(data);
            return  string.Format("DataPacket: {0}", str);
        }
    }

}
