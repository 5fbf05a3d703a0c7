using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UlpbtUtils
{
    /// <summary>
    /// Reads and writes packet fields (little-endian, as on the air and over HCI), converts between
    /// bytes and hex or ASCII text, and turns the BLE interval units into milliseconds.
    /// </summary>
    public static class PackUnpack
    {
        public static byte GetByte(this byte[] packet, int index)
        {
            return packet[index];
        }

        /// <summary>
        /// Reads a 16-bit (double byte) field.
        /// </summary>
        public static ushort GetDouble(this byte[] packet, int index)
        {
            return (ushort)(packet[index] | (packet[index + 1] << 8));
        }

        public static ushort GetUshort(this byte[] packet, int index)
        {
            return GetDouble(packet, index);
        }

        public static ulong GetUlong(this byte[] packet, int index)
        {
            ulong value = 0;
            for (int i = 7; i >= 0; i--)
            {
                value = (value << 8) | packet[index + i];
            }
            return value;
        }

        public static byte[] GetRange(this byte[] packet, int index, int length)
        {
            byte[] range = new byte[length];
            Array.Copy(packet, index, range, 0, length);
            return range;
        }

        public static void AddByte(byte data, ref List<byte> content)
        {
            content.Add(data);
        }

        public static void AddDouble(ushort data, ref List<byte> content)
        {
            content.AddRange(GetByteArray(data));
        }

        public static void AddUlong(ulong data, ref List<byte> content)
        {
            content.AddRange(GetByteArray(data));
        }

        public static void AddRange(byte[] data, ref List<byte> content)
        {
            content.AddRange(data);
        }

        public static byte[] GetByteArray(ushort value)
        {
            return new byte[] { (byte)value, (byte)(value >> 8) };
        }

        public static byte[] GetByteArray(ulong value)
        {
            byte[] array = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                array[i] = (byte)(value >> (8 * i));
            }
            return array;
        }

        /// <summary>
        /// Reverses the byte order of the array.
        /// </summary>
        public static void ChangeEndianness(ref byte[] data)
        {
            data = data.Reverse().ToArray();
        }

        /// <summary>
        /// Two upper-case hex digits per byte, in array order, with no separators.
        /// </summary>
        public static string ConvertByteArrayToHexString(byte[] data)
        {
            return string.Concat(data.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Parses pairs of hex digits; white space and '-' are ignored.
        /// Throws FormatException on any other text or an odd number of digits.
        /// </summary>
        public static byte[] ConvertHexStringToByteArray(string hexString)
        {
            string digits = new string(hexString.Where(c => !char.IsWhiteSpace(c) && c != '-').ToArray());
            if (digits.Length % 2 != 0)
            {
                throw new FormatException("Odd number of hex digits");
            }
            byte[] data = new byte[digits.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(digits.Substring(2 * i, 2), 16);
            }
            return data;
        }

        public static byte[] ConvertAsciiStringToByteArray(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        /// <summary>
        /// ASCII text of the bytes; with replaceNonPrintable, bytes outside the printable range show as '.'.
        /// </summary>
        public static string ConvertByteArrayToAsciiString(byte[] data, bool replaceNonPrintable = false)
        {
            if (replaceNonPrintable)
            {
                return new string(data.Select(b => (b >= 0x20 && b < 0x7F) ? (char)b : '.').ToArray());
            }
            return Encoding.ASCII.GetString(data);
        }

        /// <summary>
        /// Scan interval and window: units of 0.625 ms.
        /// </summary>
        public static double ConvertScanIntervalToMs(int units)
        {
            return units * 0.625;
        }

        /// <summary>
        /// Advertising interval: units of 0.625 ms.
        /// </summary>
        public static double ConvertAdvIntervalToMs(int units)
        {
            return units * 0.625;
        }

        /// <summary>
        /// Connection interval: units of 1.25 ms.
        /// </summary>
        public static double ConvertConnIntervalToMs(int units)
        {
            return units * 1.25;
        }

        /// <summary>
        /// Supervision timeout: units of 10 ms.
        /// </summary>
        public static double ConvertSupervisionTimeoutToMs(int units)
        {
            return units * 10.0;
        }
    }
}
