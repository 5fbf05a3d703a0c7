namespace Ulpbt
{
    /// <summary>
    /// Class of detected FT device.
    /// </summary>
    public class FtDevice
    {
        #region Properties
        /// <summary>
        /// Device serial number
        /// </summary>
        public string SerialNumber { get; private set; }
        /// <summary>
        /// USB product ID assigned by vendor.
        /// </summary>
        public int ProductId { get; private set; }
        /// <summary>
        /// USB vendor ID. Used by Windows to determine which driver is
        /// associated with this device.
        /// </summary>
        public int VendorId { get; private set; }
        /// <summary>
        /// Stored exactly as given; nothing here checks or interprets it.
        /// </summary>
        public int LocationId { get; private set; }
        /// <summary>
        /// Device description
        /// </summary>
        public string Description { get; private set; }
        #endregion
        /// <summary>
        /// The constructor to initialize the properties of 
        /// the FtDevice class.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="pid"></param>
        /// <param name="vid"></param>
        /// <param name="locationId"></param>
        /// <param name="description"></param>
        public FtDevice(string identifier, int pid, int vid, int locationId, string description)
        {
            // The constructor validates nothing; its values can never change afterwards, because
            // every setter is private.
            SerialNumber = identifier;
            ProductId = pid;
            VendorId = vid;
            LocationId = locationId;
            Description = description;
        }
    }
}
