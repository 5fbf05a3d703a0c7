using System;
using System.Collections.Generic;
using System.Text;

namespace Ulpbt
{
    /// <summary>
    /// Shared parsing for the three kinds of 16-bit service list.
    /// </summary>
    public abstract class AdvServicesUuid16 : AdvPacketData
    {
        public AdvServicesUuid16(byte[] data) : base(data)
        {}

        /// <summary>
        /// Function to get services
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ushort> GetServicesUuid16()
        {
            var listToReturn = getListOfUuid16(Content);
            return listToReturn;
        }

        /// <summary>
        /// Override function to get data as a string
        /// </summary>
        /// <returns></returns>
        public override string GetContentAsString()
        {
            //convert content to a string
            var contentAsString = new StringBuilder();

            var listOfUuid16 = GetServicesUuid16();
            foreach (var uuid16 in listOfUuid16)
            {
                // Printed most significant first. The trailing comma is trimmed below.
                contentAsString.Append(String.Format("0x{0:X4},", uuid16));
            }
            if (contentAsString.Length > 0)
            {
                contentAsString.Remove(contentAsString.Length - 1, 1);
            }

            return contentAsString.ToString();
        }
    }
}
