/*
 * Holds event argument types: one carrying a script command string, one pairing a FirmwareInfo
 * with a serial number, and one reporting data packets and bytes sent and received over a time
 * interval in milliseconds.
 */
using System;

namespace UlpbtUtils
{
    public class ScriptEventArgs : EventArgs
    {
        public string Command { get; set; }

        /// <summary>
        /// Leaves Command null until it is set.
        /// </summary>
        public ScriptEventArgs()
        {
        }

        public ScriptEventArgs(string command)
        {
            Command = command;
        }
    }

    public class FirmwareInfoEventArgs : EventArgs
    {
        public FirmwareInfo Firmware { get; set; }
        public int SerialNumber { get; set; }

        public FirmwareInfoEventArgs(FirmwareInfo firmware, int serialNumber)
        {
            Firmware = firmware;
            SerialNumber = serialNumber;
        }
    }

    public class DataThroughputEventArgs: EventArgs
    {
        public int DataPacketsSent { get; set; }
        public int DataPacketsReceived { get; set; }
        public int DataBytesSent { get; set; }
        public int DataBytesReceived { get; set; }
        public int TimeIntervalMs { get; set; }

    }
}
