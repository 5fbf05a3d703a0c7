using System;

namespace Obnodor
{
    /// <summary>
    /// Class for defining device scan parameters
    /// </summary>
    public class BtScanParameters
    {
        public const double ScanIntervalMsMin = 2.5;
        public const double ScanIntervalMsMax = 10240.0;
        public const double ScanIntervalMsDefault = 250.0;

        public const double ScanWindowMsMin = 2.5;
        public const double ScanWindowMsMax = 10240.0;
        public const double ScanWindowMsDefault = 200.0;

        /// <summary>
        /// One air unit is 0.625 ms, so 250 ms becomes 400 and 200 ms becomes 320.
        /// </summary>
        internal const double ScanIntervalConversionFactor = 0.625;
        internal const double ScanWindowConversionFactor = 0.625;

        /// <summary>
        /// 4 units is 2.5 ms and 16384 units is 10240 ms, matching the millisecond limits.
        /// </summary>
        internal const int ScanIntervalAirFormatMin = 4;
        internal const int ScanIntervalAirFormatMax = 16384;

        internal const int ScanWindowAirFormatMin = 4;
        internal const int ScanWindowAirFormatMax = 16384;

        /// <summary>
        /// Scan type (passive or active scanning)
        /// </summary>
        public BtScanType ScanType { get; set; }

        /// <summary>
        /// Backing fields are set directly in the constructor, skipping the range checks, so
        /// defaults must stay within range.
        /// </summary>
        private double scanInterval;
        private double scanWindow;

        /// <summary>
        /// Scan interval in milliseconds.
        /// </summary>
        public double ScanIntervalMs
        {
            get
            {
                return scanInterval;
            }

            set
            {
                if (value < ScanIntervalMsMin ||
                    value > ScanIntervalMsMax)
                {
                    throw new ArgumentException("Invalid scan interval value");
                }
                scanInterval = value;
            }
        }

        /// <summary>
        /// Scan window in milliseconds.
        /// </summary>
        public double ScanWindowMs
        {
            get
            {
                return scanWindow;
            }

            set
            {
                if (value < ScanWindowMsMin ||
                    value > ScanWindowMsMax)
                {
                    throw new ArgumentException("Invalid scan window value");
                }
                scanWindow = value;
            }
        }

        /// <summary>
        /// Scan interval in value sent to MCP BLE driver format.
        /// </summary>
        internal int ScanIntervalAirFormat
        {
            get
            {
                // Convert from ms to rawValue
                double scanIntervalSpecFormatVal = (double)(scanInterval / ScanIntervalConversionFactor);
                // The cast truncates toward zero, so 3.0 ms gives 4.8 and then 4, not 5.
                int scanIntervalSpecFormat = (int)scanIntervalSpecFormatVal;

                // Clip at min value
                if (scanIntervalSpecFormat < ScanIntervalAirFormatMin)
                {
                    scanIntervalSpecFormat = ScanIntervalAirFormatMin;
                }
                // Clip at max value
                else if (scanIntervalSpecFormat > ScanIntervalAirFormatMax)
                {
                    scanIntervalSpecFormat = ScanIntervalAirFormatMax;
                }

                return scanIntervalSpecFormat;
            }

            private set
            {
                // Read-only in practice; the value is always derived from the millisecond field.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Scan window in value sent to MCP BLE driver format.
        /// </summary>
        internal int ScanWindowAirFormat
        {
            get
            {
                // Convert from ms to raw
                double scanWindowSpecFormatVal = (double)(scanWindow / ScanWindowConversionFactor);
                // Truncates like the interval, so 2.9 ms gives 4.64 and then 4.
                int scanWindowSpecFormat = (int)scanWindowSpecFormatVal;

                // Clip at min value
                if (scanWindowSpecFormat < ScanWindowAirFormatMin)
                {
                    scanWindowSpecFormat = ScanWindowAirFormatMin;
                }
                // Clip at max value
                else if (scanWindowSpecFormat > ScanWindowAirFormatMax)
                {
                    scanWindowSpecFormat = ScanWindowAirFormatMax;
                }

                return scanWindowSpecFormat;
            }

            private set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Constructor for class
        /// </summary>
        public BtScanParameters()
        {
            scanInterval = ScanIntervalMsDefault;
            scanWindow = ScanWindowMsDefault;
            // Passive scanning is the default scan type.
            ScanType = BtScanType.PassiveScanning;
        }
    }
}
