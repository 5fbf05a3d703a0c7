/*
 * Holds a start and end attribute handle, set once at construction and read-only from outside.
 */
namespace Ulpbt
{
    public class HandleRange
    {
        public ushort StartHandle { get; private set; }
        public ushort EndHandle { get; private set; }

        /// <summary>
        /// Stores both handles as given, with no check that start is at most end.
        /// </summary>
        public HandleRange(ushort startHandle, ushort endHandle)
        {
            this.StartHandle = startHandle;
            this.EndHandle = endHandle;
        }
    }
}
