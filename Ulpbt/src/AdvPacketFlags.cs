using System;

namespace Ulpbt
{
    /// <summary>
    /// ADV_IND flags
    /// </summary>
    [Flags]
    public enum AdvPacketFlags : byte
    {
        /// <summary>
        /// LE Limited Discoverable Mode.
        /// </summary>
        LimitedDiscoverable = 0x01,

        /// <summary>
        /// LE General Discoverable Mode.
        /// </summary>
        GeneralDiscoverable = 0x02,

        /// <summary>
        /// BR/EDR Not Supported. Bit 37 of LMP Extended Feature Bits Page 0.
        /// </summary>
        BrEdrNotSupported = 0x04,

        /// <summary>
        /// Simultaneous LE and BR/EDR to Same Device Capable (Controller).
        /// Bit 49 of LMP Extended Feature Bits Page 0.
        /// </summary>
        LeAndBrEdrCapableController = 0x08,

        /// <summary>
        /// Simultaneous LE and BR/EDR to Same Device Capable (Host).
        /// Bit 66 of LMP Extended Feature Bits Page 1.
        /// </summary>
        LeAndBrEdrCapableHost = 0x10
    }
}
