using System;

namespace Ulpbt
{
    /// <summary>
    /// A single signed byte that gives the power in dBm.
    /// </summary>
    public class AdvTxPowerLevel : AdvPacketData
    {
        public AdvTxPowerLevel(byte[] data) : base(data)
        {}

        /// <summary>
        /// Function to get TX power level
        /// </summary>
        /// <returns></returns>
        public sbyte GetTxPowerLevel()
        {
            var value       = Content[0];
            // Read as two's complement. For example, 0xF4 gives -12 dBm.
            var txpowerLevel= (sbyte)value;
            return txpowerLevel;
        }

        /// <summary>
        /// Override function to get data as a string
        /// </summary>
        /// <returns></returns>
        public override string GetContentAsString()
        {
            return String.Format("{0}dBm", GetTxPowerLevel());
        }
    }
}
