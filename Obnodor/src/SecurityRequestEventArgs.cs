using System;

namespace Obnodor
{
    /// <summary>
    /// Class for security request eventargs
    /// </summary>
    public class SecurityRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Indicates if bonding is requested
        /// </summary>
        public bool IsBondingRequested { get; private set; }
        /// <summary>
        /// Indicates if Mitm is requested
        /// </summary>
        public bool IsMitmRequested { get; private set; }

        /// <summary>
        /// Constructor for class
        /// </summary>
        /// <param name="isBondingRequested">Is Device Bonding required</param>
        /// <param name="isMitmRequested">Is Man in the Middle protection required</param>
        public SecurityRequestEventArgs(bool isBondingRequested, bool isMitmRequested)
        {
            // Both flags describe what the peer requested; this object does not enforce either.
            this.IsBondingRequested = isBondingRequested;
            this.IsMitmRequested = isMitmRequested;
        }
    }
}
