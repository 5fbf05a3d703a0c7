using System;
using System.Collections.Generic;
using System.Text;

namespace Ulpbt
{
    /// <summary>
    /// Shared parsing for the three kinds of 128-bit service list.
    /// </summary>
    public abstract class AdvServicesUuid128 : AdvPacketData
    {
        public AdvServicesUuid128(byte[] data) : base(data)
        {}

        /// <summary>
        /// Function to get services
        /// </summary>
        /// <returns></returns>
        public IEnumerable<byte[]> GetServicesUuid128()
        {
            var listToReturn = getListOfUuid128(content);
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

            var listOfUuid128 = GetServicesUuid128();
            foreach (var uuid128 in listOfUuid128)
            {
                //write in a big endian format for now
                contentAsString.Append("0x");
                // Walks backwards to print the little-endian wire bytes in big-endian order.
                for (var i = uuid128.Length - 1; i >= 0; i--)
                {
                    contentAsString.Append(String.Format("{0:X2}",uuid128[i]));
                }
                contentAsString.Append(",");
            }
            if (contentAsString.Length > 0)
            {
                contentAsString.Remove(contentAsString.Length - 1, 1);
            }

            return contentAsString.ToString();
        }
    }
}
