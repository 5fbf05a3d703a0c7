using System;
using System.Collections.Generic;
using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// Base record for one advertising field. data holds the raw bytes, while content holds the
    /// bytes after the length and type bytes.
    /// </summary>
    public class AdvPacketData
    {
        protected int       length;   //length of the packet;
        protected byte[]    content;  //content of the packet
        protected byte[]    data;     //raw data

        private readonly int sizeOfUuid16     = 2;
        private readonly int sizeOfUuid128    = 16;

        /// <summary>
        /// Content of the packet
        /// </summary>
        public byte[] Content
        {
            get { return content;}
            private set { content = value;}
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="pktData"></param>
        protected AdvPacketData(byte[] pktData)
        {
            // For null or empty input, content and data stay null, and the accessors in derived
            // classes would then throw.
            if (pktData != null && pktData.Length != 0)
            {
                //get variables
                length = pktData[0];

                //get data
                data = pktData;

                //get content
                //remove header and length field
                content = new byte[pktData.Length - 2];

                //copy here
                //length byte               = 1 byte
                //type                      = 1 byte
                //content bytes             = (length - 1) bytes
                Array.Copy(pktData, 2, content, 0, content.Length);
            }
        }

        /// <summary>
        /// Function to get a list of 16 bit UUIDs from advertising data
        /// </summary>
        /// <param name="listData"></param>
        /// <returns></returns>
        protected IEnumerable<ushort> getListOfUuid16(byte[] listData)
        {
            var listToReturn    = new List<ushort>();

            // A list with an odd byte count returns an empty list rather than partial results.
            if (listData.Length % sizeOfUuid16 == 0)
            {
                var howManyUuid = listData.Length / sizeOfUuid16;

                //process every pair
                for (var i = 0; i < (howManyUuid * sizeOfUuid16); i += 2)
                {
                    // Little-endian. For example, the bytes 0D 18 give 0x180D.
                    var uuid = (ushort) (listData[i] | (listData[i + 1] << 8));
                    listToReturn.Add(uuid);
                }
            }
            return listToReturn;
        }

        /// <summary>
        /// Function to get a list of 128 bit UUIDs from advertising data
        /// </summary>
        /// <param name="listData"></param>
        /// <returns></returns>
        protected IEnumerable<byte[]> getListOfUuid128(byte[] listData)
        {
            var listToReturn = new List<byte[]>();
            // A length that is not a multiple of 16 returns an empty list.
            if (listData.Length % sizeOfUuid128 == 0)
            {
                var howManyUuid = listData.Length / sizeOfUuid128;

                //process every 16 bytes
                for (var i = 0; i < (howManyUuid * sizeOfUuid128); i += sizeOfUuid128)
                {
                    var uuid = new byte[sizeOfUuid128];
                    // Each UUID keeps its wire byte order, which is least significant byte first.
                    Array.Copy(listData, i, uuid, 0, sizeOfUuid128);
                    listToReturn.Add(uuid);
                }
            }

            return listToReturn;
        }

        /// <summary>
        /// Function to get a packet's data type
        /// </summary>
        /// <returns></returns>
        public virtual AdvPacketDataType GetPacketType()
        {
            // Read from the raw bytes, so a subclass that treats two type values the same way
            // still reports the exact one.
            return (AdvPacketDataType)data[1];
        }

        /// <summary>
        /// Function to get a packet's data as a string
        /// </summary>
        /// <returns></returns>
        public virtual String GetContentAsString()
        {
            //convert content to a string
            string contentAsString = "";
            if (data != null)
            {
                // Formats as hyphenated hex pairs, for example "02-0A".
                contentAsString = BitConverter.ToString(content);
            }
            return contentAsString;
        }

        /// <summary>
        /// Fuction to ToString
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            return String.Format("{0}:{1}", GetPacketType().ToString(), GetContentAsString());
        }
    }
}
