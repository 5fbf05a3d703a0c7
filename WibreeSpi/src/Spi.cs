namespace WibreeSpi
{
    /// <summary>
    /// C# wrapper for the FTCSPI API. For more information about the API function parameters, please see the FTDI AN_135 document.
    /// This class utilizes the Tellalor connection system which makes it easy to connect directly via USB to multiple FTDI chips.
    /// 
    /// This class currently only accesses the FTCSPI part of the drivers. It uses the FTD2XX drivers only to look up information
    /// about the devices and make sure they are connected.
    /// </summary>
    public interface Spi
    {
        /// <summary>
        /// Provides access to the byte order of SPI transactions with the BlueRadio. To be effective
        /// it must be set _BEFORE_ calling WriteRegister or ReadRegister.
        /// 
        /// true: MSB first
        /// false: LSB first
        /// </summary>
        bool SpiEndiannessMSB { get; set; }

        /// <summary>
        /// Controls whether our hardware uses active low resential or not
        /// </summary>
        bool ResetIsActiveLow { get; set; }

        /// <summary>
        /// Sends data starting at the given register; a longer array covers consecutive registers.
        /// </summary>
        void WriteRegister(byte register, byte[] data);

        /// <summary>
        /// Replaces data with a new array of the same length; bytesRead reports what the transport
        /// returned, which may include a leading status byte.
        /// </summary>
        void ReadRegister(byte register, ref byte[] data, out uint bytesRead);

        string LibraryInformation();
    }
}
