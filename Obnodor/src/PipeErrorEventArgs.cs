using System;

namespace Obnodor
{
    /// <summary>
    /// Class for pipe error eventargs
    /// </summary>
    public class PipeErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The pipe number generating the error
        /// </summary>
        public int PipeNumber { get; private set; }

        /// <summary>
        /// Pipe Error code
        /// </summary>
        public PipeErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Constructor for class
        /// </summary>
        /// <param name="pipenumber">Pipe where error occured</param>
        /// <param name="errorCode">Error code</param>
        public PipeErrorEventArgs(int pipenumber, PipeErrorCode errorCode)
        {
            // The pipe number is not range-checked.
            this.PipeNumber = pipenumber;
            this.ErrorCode = errorCode;
        }
    }
}
