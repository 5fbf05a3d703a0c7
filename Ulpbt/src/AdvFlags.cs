using System;

namespace Ulpbt
{
    /// <summary>
    /// The field's first content byte is read as the flag set.
    /// </summary>
    public class AdvFlags : AdvPacketData
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data"></param>
        public AdvFlags(byte[] data) : base(data)
        {}

        /// <summary>
        /// Function to get flags
        /// </summary>
        /// <returns></returns>
        public AdvPacketFlags GetFlags()
        {
            var flag = (AdvPacketFlags)0;
            if (Content.Length > 0)
            {
                // Any further content bytes are ignored.
                flag = (AdvPacketFlags)Content[0];
            }
            return flag;
        }

        /// <summary>
        /// Override function to get flags as a string
        /// </summary>
        /// <returns></returns>
        public override string GetContentAsString()
        {
            // ToString() already produces a string, so the X2 format has no effect. The output is
            // the flag names, or a number for unnamed bits.
            return String.Format("{0:X2}", GetFlags().ToString());
        }
    }
}
