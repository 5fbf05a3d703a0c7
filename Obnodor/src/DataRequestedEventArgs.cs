using System;

namespace Obnodor
{
    /// <summary>
    /// Class for data requested eventargs
    /// </summary>
    public class DataRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Handlers set the reply fields, and the library reads them back through the internal
        /// getters.
        /// </summary>
        private bool rejectRequest;

        /// <summary>
        /// Pipe number request received on
        /// </summary>
        public int PipeNumber { get; internal set; }

        /// <summary>
        /// Data to be transmitted
        /// </summary>
        public byte[] PipeData { get; set; }

        /// <summary>
        /// Indicates if the request is rejected
        /// </summary>
        public bool RejectDataRequest 
        {
            internal get
            {
                return rejectRequest;
            }
            set
            {
                this.rejectRequest = value;
            }
        }

        /// <summary>
        /// Write-only for handlers; the library reads it internally.
        /// </summary>
        public PipeErrorCode ErrorCode { internal get; set; }

        /// <summary>
        /// Returns pipe data received in request
        /// </summary>
        public DataRequestedEventArgs(int pipeNumber, byte[] data)
        {
            this.PipeNumber = pipeNumber;
            this.PipeData = data;
        }
    }
}
