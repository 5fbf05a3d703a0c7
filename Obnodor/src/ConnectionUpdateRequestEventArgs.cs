using System;

namespace Obnodor
{
    /// <summary>
    /// Class for connection update request event arguments
    /// </summary>
    public class ConnectionUpdateRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Id for request (used for responding to request) 
        /// </summary>
        public int Identifier { get; private set; }

        /// <summary>
        /// Minimum value for connection interval in milliseconds
        /// </summary>
        public double ConnectionIntervalMinMs { get; private set; }

        /// <summary>
        /// Maximum value for connection interval in milliseconds
        /// </summary>
        public double ConnectionIntervalMaxMs { get; private set; }

        /// <summary>
        /// Slave latency (min 0, max 499), See Bluetooth specification for more details
        /// </summary>
        public int SlaveLatency { get; private set; }

        /// <summary>
        /// Connection supervision timeout in milliseconds
        /// </summary>
        public double ConnectionSupervisionTimeoutMs { get; private set; }

        /// <summary>
        /// Constructor for class
        /// </summary>
        /// <param name="identifier">Id for update request</param>
        /// <param name="intervalMinMs">Minimum connection interval in ms</param>
        /// <param name="intervalMaxMs">Maximum connection interval in ms</param>
        /// <param name="slaveLatency">Slave latency in ms</param>
        /// <param name="timeoutMs">Connection supervision timeout in ms</param>
        public ConnectionUpdateRequestEventArgs(int identifier, double intervalMinMs, double intervalMaxMs, int slaveLatency, double timeoutMs)
        {
            // The identifier has to be passed back when answering this request.
            this.Identifier = identifier;
            this.ConnectionIntervalMinMs = intervalMinMs;
            this.ConnectionIntervalMaxMs = intervalMaxMs;
            // Values are stored as given, without range checks, unlike BtConnectionParameters.
            this.SlaveLatency = slaveLatency;
            this.ConnectionSupervisionTimeoutMs = timeoutMs;
        }
    }
}
