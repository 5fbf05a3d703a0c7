/*
 * Models a connection parameter update request on the LE signaling channel. Building writes the
 * command code through the base class and then the four 16-bit fields in order. Parsing reads the
 * fields back from fixed offsets in the signaling payload. Helpers convert the raw interval and
 * timeout counts into milliseconds for display, while SlaveLatency stays a raw count.
 */
using UlpbtUtils;

namespace Ulpbt
{
    public class L2capConnectionParameterUpdateRequest : L2capSignalingPacket
    {
        /// <summary>
        /// Byte offsets that parseDataParameters reads from in the payload it is given; each field
        /// is two bytes wide.
        /// </summary>
        private const int intervalMinIndex = 4;
        private const int intervalMaxIndex = 6;
        private const int slaveLatencyIndex = 8;
        private const int timeoutMultiplierIndex = 10;

        private const double intervalFactor = 1.250; // conversion factor to milliseconds
        private const int timeoutFactor = 10; // conversion factor to milliseconds

        public ushort IntervalMin { get; set; }
        public ushort IntervalMax { get; set; }
        public ushort SlaveLatency { get; set; }
        public ushort TimeoutMultiplier { get; set; }

        public L2capConnectionParameterUpdateRequest()
        {
            CommandCode = L2capSignalingCommandCode.ConnectionParameterUpdateRequest;
        }

        public L2capConnectionParameterUpdateRequest(byte[] packet)
            : base(packet)
        {
        }

        /// <summary>
        /// The base buildPacket calls this after writing the command code byte, so the order here
        /// fixes the wire layout.
        /// </summary>
        protected override void addDataParameters()
        {
            addUshort(IntervalMin);
            addUshort(IntervalMax);
            addUshort(SlaveLatency);
            addUshort(TimeoutMultiplier);
        }

        protected override void parseDataParameters(byte[] packet)
        {
            IntervalMin = PackUnpack.GetDouble(packet, intervalMinIndex);
            IntervalMax = PackUnpack.GetDouble(packet, intervalMaxIndex);
            SlaveLatency = PackUnpack.GetDouble(packet, slaveLatencyIndex);
            TimeoutMultiplier = PackUnpack.GetDouble(packet, timeoutMultiplierIndex);
        }

        /// <summary>
        /// Raw intervals count 1.25 ms steps. A value of 24 gives 30 ms, and 7 gives 8.75 ms.
        /// </summary>
        private double convertIntervalToMilliseconds(ushort interval)
        {
            return interval * intervalFactor;
        }

        public double GetIntervalMinMs()
        {
            return convertIntervalToMilliseconds(IntervalMin);
        }

        public double GetIntervalMaxMs()
        {
            return convertIntervalToMilliseconds(IntervalMax);
        }

        /// <summary>
        /// Timeout counts 10 ms steps, so 400 gives 4000 ms. Even 65535 × 10 fits in an int.
        /// </summary>
        public int GetTimeoutMs()
        {
            return TimeoutMultiplier * timeoutFactor;
        }

        public override string ToString()
        {
            // Prints at most three decimals and drops trailing zeros, so 8.75 prints as 8.75 and
            // 30.0 as 30.
            string frmt = "0.###";
            return string.Format("{0}, IntervalMin: {1}ms, IntervalMax: {2}ms, SlaveLatency: {3}, Timeout: {4}ms",
                base.ToString(), GetIntervalMinMs().ToString(frmt), GetIntervalMaxMs().ToString(frmt), SlaveLatency, GetTimeoutMs());
        }
    }
}
