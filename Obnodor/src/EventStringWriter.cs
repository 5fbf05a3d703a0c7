using System;
using System.IO;

namespace Obnodor
{
    /// <summary>
    /// This class is an extension of StringWriter that launches an event
    /// after Write or WriteLine has been called.
    /// </summary>
    internal class EventStringWriter : StringWriter
    {
        public event EventHandler<ValueEventArgs<string>> LogWritten;

        /// <summary>
        /// The event gets the text of each write, so a WriteLine event does not include the
        /// newline.
        /// </summary>
        private void launchEvent(string logMessage)
        {
            // Launch event. Check for null before firing, since no event
            // is assigned if user has not requested logging.
            if (LogWritten != null)
            {
                LogWritten(this, new ValueEventArgs<string>(logMessage));
            }
        }

        /// <summary>
        /// Write message to string and launch event.
        /// </summary>
        /// <param name="value">Message</param>
        public override void Write(string value)
        {
            // The text is also kept in the underlying buffer, so it grows for the writer's whole
            // lifetime.
            base.Write(value);
            launchEvent(value);
        }

        /// <summary>
        /// Write line to string and launch event.
        /// </summary>
        /// <param name="value">Message</param>
        public override void WriteLine(string value)
        {
            base.WriteLine(value);
            launchEvent(value);
        }
    }
}
