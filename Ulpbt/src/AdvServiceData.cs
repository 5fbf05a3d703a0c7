using System;
using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// The content is laid out as a 2-byte little-endian UUID followed by the service payload.
    /// </summary>
    public class AdvServiceData : AdvPacketData
    {
        private readonly int serviceDataUuidIndex = 0;
        private readonly int serviceDataIndex     = 2;
        private readonly int lengthOfUuid         = 2;

        public AdvServiceData(byte[] data) : base(data)
        {}

        /// <summary>
        /// Function to get service data uuid
        /// </summary>
        /// <returns></returns>
        public ushort GetServiceDataUuid()
        {
            // Content shorter than a UUID returns 0 instead of throwing.
            if (content.Length < lengthOfUuid)
                return 0;

            var serviceDataUuid = (ushort)(content[serviceDataUuidIndex] | (content[serviceDataUuidIndex +1] << 8));
            return serviceDataUuid;
        }

        /// <summary>
        /// Function to get service data
        /// </summary>
        /// <returns></returns>
        public byte[] GetServiceData()
        {
            if (content.Length < lengthOfUuid)
                return null;

            // The payload is everything after the UUID, so exactly 2 content bytes give an empty
            // array.
            var serviceData = new byte[content.Length - lengthOfUuid];
            Array.Copy(content, serviceDataIndex, serviceData, 0, serviceData.Length);
            return serviceData;
        }

        /// <summary>
        /// Function to get data as a string
        /// </summary>
        /// <returns></returns>
        public override string GetContentAsString()
        {
            // If the content is shorter than 2 bytes, GetServiceData returns null and
            // the data is shown as empty.
            return String.Format("Uuid:0x{0:X4} Data:{1}", GetServiceDataUuid() , BitConverter.ToString(GetServiceData() ?? new byte[0]));
        }
    }
}
