using System;

namespace Obnodor
{
    /// <summary>
    /// Class for defining a GATT attribute
    /// </summary>
    public class AttributeEntry
    {
        /// <summary>
        /// The GATT handle
        /// </summary>
        public int Handle { get; private set; }

        /// <summary>
        /// The attribute UUID
        /// </summary>
        public BtUuid Uuid { get; private set; }

        /// <summary>
        /// The attribute data
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Constructor for class
        /// </summary>
        /// <param name="handle">GATT handle</param>
        /// <param name="uuid">GATT UUID</param>
        /// <param name="data">GATT data</param>
        public AttributeEntry(int handle, BtUuid uuid, byte[] data)
        {
            // Checked here so ToString can use Uuid and Data without null tests.
            if (uuid == null)
            {
                throw new ArgumentException("Uuid is null");
            }
            if (data == null)
            {
                throw new ArgumentException("Data is null");
            }

            this.Handle = handle;
            this.Uuid = uuid;
            // The array is stored without a copy, so changes by the caller show through.
            this.Data = data;
        }

        /// <summary>
        /// Overriden ToString
        /// </summary>
        /// <returns>String containing description</returns>
        public override string ToString() 
        {
            // The handle is printed as four hex digits; the data as dash-separated hex bytes.
            return string.Format(
                "Handle: 0x{0:X4}, Uuid: {1}, Data: {2}", 
                Handle, Uuid.ToString(), BitConverter.ToString(Data));
        }
    }
}
