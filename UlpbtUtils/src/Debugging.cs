using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

namespace UlpbtUtils
{
    // Sets the debug logging level
    /// <summary>
    /// Use this enum to set the level of logging. Levels are cumulative: lower levels include higher level logs.
    /// </summary>
    public enum LogVerbosity
    {
        /// <summary>
        /// Values are ordered; an entry is logged when its level is not above LogLevel.
        /// </summary>
        None, // No internal logging
        Medium, // Some internal logging
        High // Enable all internal logging
    }

    /// <summary>
    /// Static trace logger; every line is prefixed with a running line number, time, device id and
    /// thread name.
    /// </summary>
    public static class Debugging
    {
        private static LogVerbosity logLevel = LogVerbosity.High;

        static private string _deviceId = string.Empty;

        static private int lineno = 0; // Used to track line # returned by debug output

        static private bool debugPacketData;

        static private StringBuilder writeBuffer = new StringBuilder();

        static private object lockObject = new object();

        /// <summary>
        /// Gets or sets the log verbosity (level of internal logging enabled).
        /// </summary>
        static public LogVerbosity LogLevel
        {
            get
            {
                return logLevel;
            }
            set
            {
                logLevel = value;
            }
        }

        static public bool DebugPacketData
        {
            get
            {
                return debugPacketData;
            }
            set
            {
                debugPacketData = value;
            }
        }

        static public string DeviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                _deviceId = value;
            }
        }

        /// <summary>
        /// Used by the ULBPT Library to add an entry to the debugging log.
        /// </summary>
        /// <param name="entry">The debug log entry.</param>
        static public void Entry(string entry, LogVerbosity verbosity)
        {
            if (LogLevel < verbosity)
                return;

            // Any partial text from Write is emitted as its own line before this entry, which
            // keeps the order.
            lock (lockObject)
            {
                FlushWriteBuffer();
                FormatString(ref entry);
                Trace.WriteLine(entry);
            }
        }

        /// <summary>
        /// Used by the ULBPT Library to add an entry to the debugging log.
        /// </summary>
        /// <param name="entry">The debug log entry.</param>
        static public void Entry(string entry)
        {
            Entry(entry, LogVerbosity.Medium);
        }

        /// <summary>
        /// Packet dumps need both DebugPacketData and High verbosity.
        /// </summary>
        static public void DebugEntry(string entry)
        {
            if (!debugPacketData)
                return;

            Entry(entry, LogVerbosity.High);
        }

        /// <summary>
        /// Text is only buffered and is output by the next Entry, so it is lost if Entry is never
        /// called.
        /// </summary>
        static public void Write(string entry)
        {
            if (LogLevel != LogVerbosity.High)
                return;

            lock (lockObject)
            {
                writeBuffer.Append(entry);
            }
        }

        static void FlushWriteBuffer()
        {
            if (writeBuffer.Length <= 0)
                return;

            string dbgMsg;
            try
            {
                dbgMsg = writeBuffer.ToString();
                writeBuffer = new StringBuilder();
            }
            catch (ArgumentOutOfRangeException ex)
            {
                dbgMsg = ex.ToString();
            }

            FormatString(ref dbgMsg);

            Trace.WriteLine(dbgMsg);
        }

        static void FormatString(ref string entry)
        {
            DateTime currentTime = DateTime.Now;
            string time = currentTime.ToString("HH:mm:ss.ffff");
            string threadName = Thread.CurrentThread.Name;
            // Produces e.g. "12;14:03:07.1234 DEV1[Main] text"; the thread name is empty for
            // unnamed threads.
            string newEntry = string.Format("{3};{0} {4}[{1}] {2}", time, threadName, entry, lineno++, DeviceId);

            entry = newEntry;
        }


    
    }
}
