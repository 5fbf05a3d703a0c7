using System;

namespace Obnodor
{
    /// <summary>
    /// Class for defining connection parameters
    /// </summary>
    public class BtConnectionParameters
    {
        /// <summary>
        /// These scan limits repeat those in BtScanParameters, which is what actually enforces
        /// them.
        /// </summary>
        public const double ScanIntervalMsMin = 2.5;
        public const double ScanIntervalMsMax = 10240.0;
        public const double ScanIntervalMsDefault = 250.0;

        public const double ScanWindowMsMin = 2.5;
        public const double ScanWindowMsMax = 10240.0;
        public const double ScanWindowMsDefault = 200.0;

        public const double ConnectionIntervalMsMin = 7.5;
        public const double ConnectionIntervalMsMax = 4000.0;
        public const double ConnectionIntervalMsDefault = 20.0;

        public const int SlaveLatencyMin = 0;
        public const int SlaveLatencyMax = 500;
        public const int SlaveLatencyDefault = 0;

        public const double SupervisionTimeoutMsMin = 100.0;
        public const double SupervisionTimeoutMsMax = 32000.0;
        public const double SupervisionTimeoutMsDefault = 3000.0;

        /// <summary>
        /// One unit is 1.25 ms, so the 20 ms default becomes 16 units.
        /// </summary>
        internal const double ConnectionIntervalConversionFactor = 1.25;
        /// <summary>
        /// One unit is 10 ms, so the 3000 ms default becomes 300 units.
        /// </summary>
        internal const double SupervisionTimeoutConversionFactor = 10.0;

        /// <summary>
        /// 6 units is 7.5 ms and 3200 units is 4000 ms.
        /// </summary>
        internal const int ConnectionIntervalAirFormatMin = 6;
        internal const int ConnectionIntervalAirformatMax = 3200;

        internal const int SlaveLatencyAirformatMin = 0;
        internal const int SlaveLatencyAirFormatMax = 500;

        /// <summary>
        /// 10 units is 100 ms and 3200 units is 32000 ms.
        /// </summary>
        internal const int SupervisionTimeoutAirFormatMin = 10;
        internal const int SupervisionTimeoutAirFormatMax = 3200;

        private double connectionInterval;
        private int slaveLatency;
        private double supervisionTimeout;

        /// <summary>
        /// Scan settings are delegated so the same validation and conversion are used as for
        /// scanning.
        /// </summary>
        private BtScanParameters scanParameters;

        /// <summary>
        /// Scan interval in milliseconds.
        /// Scan interval should be a number between 2.5ms and 10240ms.
        /// </summary>
        public double ScanIntervalMs
        {
            get
            {
                return scanParameters.ScanIntervalMs;
            }

            set
            {
                scanParameters.ScanIntervalMs = value;
            }
        }

        /// <summary>
        /// Scan window in milliseconds.
        /// Scan window should be a number between 2.5ms and 10240ms.
        /// </summary>
        public double ScanWindowMs
        {
            get
            {
                return scanParameters.ScanWindowMs;
            }

            set
            {
                scanParameters.ScanWindowMs = value;
            }
        }

        /// <summary>
        /// Connection interval in milliseconds
        /// Connection interval should be a value between 7.5ms and 4000.0ms.
        /// </summary>
        public double ConnectionIntervalMs
        {
            get
            {
                return connectionInterval;
            }
            set
            {
                if (value < ConnectionIntervalMsMin ||
                    value > ConnectionIntervalMsMax)
                {
                    throw new ArgumentException("Invalid connection interval value");
                }
                connectionInterval = value;
            }
        }

        /// <summary>
        /// Slave latency
        /// This value should be a value between 0 and 500. 
        /// </summary>
        public int SlaveLatency
        {
            get
            {
                return slaveLatency;
            }
            set
            {
                // The literals match SlaveLatencyMin and SlaveLatencyMax and must be changed with
                // them.
                if (value < 0 ||
                    value > 500)
                {
                    throw new ArgumentException("Invalid slave latency value");
                }
                slaveLatency = value;
            }
        }

        /// <summary>
        /// Connection supervision timeout
        /// Value should be a number between 100.0ms and 32000.0ms
        /// </summary>
        public double SupervisionTimeoutMs
        {
            get
            {
                return supervisionTimeout;
            }
            set
            {
                if (value < SupervisionTimeoutMsMin ||
                    value > SupervisionTimeoutMsMax)
                {
                    throw new ArgumentException("Invalid supervision timeout value");
                }
                supervisionTimeout = value;
            }
        }

        /// <summary>
        /// Scan interval in value sent to MCP BLE driver format
        /// </summary>
        internal int ScanIntervalAirFormat
        {
            get
            {
                return scanParameters.ScanIntervalAirFormat;
            }
        }

        /// <summary>
        /// Scan window in value sent to MCP BLE driver format
        /// </summary>
        internal int ScanWindowAirFormat
        {
            get
            {
                return scanParameters.ScanWindowAirFormat;
            }
        }

        /// <summary>
        /// Connection interval in driver air format.
        /// </summary>
        internal int ConnectionIntervalAirFormat
        {
            get
            {
                // Convert from ms to sd
                double connectionIntervalSpecFormatVal = (double)(connectionInterval / ConnectionIntervalConversionFactor);
                // Truncates, so 8 ms gives 6.4 and then 6.
                int connectionIntervalSpecFormat = (int)connectionIntervalSpecFormatVal;

                // Clip at min value
                if (connectionIntervalSpecFormat < ConnectionIntervalAirFormatMin)
                {
                    connectionIntervalSpecFormat = ConnectionIntervalAirFormatMin;
                }
                // Clip at max value
                else if (connectionIntervalSpecFormat > ConnectionIntervalAirformatMax)
                {
                    connectionIntervalSpecFormat = ConnectionIntervalAirformatMax;
                }

                return connectionIntervalSpecFormat;
            }
        }

        /// <summary>
        /// Slave latency in driver air format.
        /// </summary>
        internal int SlaveLatencyAirFormat
        {
            get
            {
                // Latency is a count of connection events, so no unit conversion applies.
                return slaveLatency;
            }
        }

        /// <summary>
        /// Connection supervision timeout in driver air format
        /// </summary>
        internal int SupervisionTimeoutAirFormat
        {
            get
            {
                // Convert from ms to sd
                double supervisionTimeoutSpecFormatVal = (double)(supervisionTimeout / SupervisionTimeoutConversionFactor);
                // Truncates, so 105 ms gives 10.5 and then 10.
                int supervisionTimeoutSpecFormat = (int)supervisionTimeoutSpecFormatVal;

                // Clip at min value
                if (supervisionTimeoutSpecFormat < SupervisionTimeoutAirFormatMin)
                {
                    supervisionTimeoutSpecFormat = SupervisionTimeoutAirFormatMin;
                }
                // Clip at max value
                else if (supervisionTimeoutSpecFormat > SupervisionTimeoutAirFormatMax)
                {
                    supervisionTimeoutSpecFormat = SupervisionTimeoutAirFormatMax;
                }

                return supervisionTimeoutSpecFormat;
            }
        }

        /// <summary>
        /// Constructor for class
        /// </summary>
        public BtConnectionParameters()
        {
            // Must be created before the scan properties are used, since they pass straight
            // through to it.
            scanParameters = new BtScanParameters();
            connectionInterval = ConnectionIntervalMsDefault;
            slaveLatency = SlaveLatencyDefault;
            supervisionTimeout = SupervisionTimeoutMsDefault;
        }
    }
}
