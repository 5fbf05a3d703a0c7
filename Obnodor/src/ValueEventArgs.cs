using System;

namespace Obnodor
{
    /// <summary>
    /// Strongly typed class used for event messages
    /// </summary>
    /// <typeparam name="T">Type used by the data object</typeparam>
    public class ValueEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Strongly typed object used by the data object
        /// </summary>
        public T Value { get; private set; }

        /// <summary>
        /// Constructor for class
        /// </summary>
        /// <param name="value">Data object</param>
        public ValueEventArgs(T value)
        {
            // The value is stored as given; null is allowed.
            this.Value = value;
        }
    }
}
