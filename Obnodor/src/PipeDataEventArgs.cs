using System;

namespace Obnodor
{
    /// <summary>
    /// Class for data pipe eventargs
    /// </summary>
    public class PipeDataEventArgs : EventArgs
    {
        /// <summary>
        /// Data pipe number
        /// </summary>
        public int PipeNumber { get; private set; }

        /// <summary>
        /// Data received on pipe
        /// </summary>
        public byte[] PipeData { get; private set; }

        /// <summary>
        /// Constructor for class
        /// </summary>
        /// <param name="pipeNumber">Pipe number</param>
        /// <param name="data">Data received on pipe</param>
        public PipeDataEventArgs(int pipeNumber, byte[] data)
        {
            // The data array is stored without a copy; no check is made for null.
            this.PipeNumber = pipeNumber;
            this.PipeData = data;
        }
    }
}
