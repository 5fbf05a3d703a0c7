using System;
using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// The content holds a 2-byte appearance value, which is decoded by PackUnpack.
    /// </summary>
    public class AdvAppearance : AdvPacketData
    {
        private readonly int appearanceIndex    = 0;
        private readonly int lengthOfAppearance = 2;

        public AdvAppearance(byte[] data) : base(data)
        {}

        /// <summary>
        /// Function to get appearance
        /// </summary>
        /// <returns></returns>
        public ushort GetAppearance()
        {
            // Content shorter than 2 bytes returns 0.
            if (content.Length < lengthOfAppearance)
                return 0;

            var appearance = PackUnpack.GetUshort(content, appearanceIndex);
            return appearance;
        }

        /// <summary>
        /// Function to get data as a string
        /// </summary>
        /// <returns></returns>
        public override string GetContentAsString()
        {
            return String.Format("0x{0:X4}", GetAppearance());
        }
    }
}
