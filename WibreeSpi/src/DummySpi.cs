using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using UlpbtUtils;

namespace WibreeSpi
{
    /// <summary>
    /// Dummy SPI implementation backed by an in-memory register table.
    /// </summary>
    public class DummySpi : Spi
    {
        // Sometimes the MET informs us that it's current calibration interval setting is zero, and it refuses
        // to change the value using the normal commands. If we hard code a calibration interval here we can 
        // workaround that issue.
        public static byte MET_RCOSC_CAL_INTERVAL = 0x20;

        #region Private fields
        /// <summary>
        /// This hash table is used to record register writes during downloads to the adapter chip. It also is used
        /// to provide data needed by Wibree DSP or testing firmware.
        /// 
        /// You must populate a value into this table before Property modified events for a specific register should 
        /// be expected to work. For instance the PM.EBM_END_OF_CONN_EVENT_CTR_0 property cannot be properly set if
        /// you have not populated the regisster with a 24 bit value.
        /// </summary>
        Dictionary<byte, byte[]> bluRadioRegisters;

        StreamWriter writer;
        #endregion // Private fields

        #region Spi implementation
        /// <summary>
        /// Dummy interface for SPI, used during testing when we do not have SPI available.
        /// </summary>
        public DummySpi()
        {
            // Registers hold arrays of different lengths; reading an unseeded register throws
            // KeyNotFoundException.
            bluRadioRegisters = new Dictionary<byte, byte[]>();

            bluRadioRegisters[0] = new byte[] { 0x02 };
            bluRadioRegisters[1] = new byte[] { 0x00 };
            bluRadioRegisters[2] = new byte[] { 0x00 };
            bluRadioRegisters[3] = new byte[] { 0x00 };
            bluRadioRegisters[4] = new byte[] { 0x00 };
            bluRadioRegisters[5] = new byte[] { 0x78 };
            bluRadioRegisters[6] = new byte[] { 0x00, 0x08, 0x00 };
            bluRadioRegisters[7] = new byte[] { DummySpi.MET_RCOSC_CAL_INTERVAL };
            bluRadioRegisters[8] = new byte[] { 0x00, 0x00, 0x00 };
            bluRadioRegisters[9] = new byte[] { 0x00 };
            bluRadioRegisters[10] = new byte[] { 0x00 };
            bluRadioRegisters[11] = new byte[] { 0x00 };
            bluRadioRegisters[12] = new byte[] { 0x00 };
            bluRadioRegisters[13] = new byte[] { 0x03 };
            bluRadioRegisters[14] = new byte[] { 0x01 };
            bluRadioRegisters[15] = new byte[] { 0x08 };
            bluRadioRegisters[32] = new byte[] { 0x6C, 0x23 };
            bluRadioRegisters[33] = new byte[] { 0x00, 0x04 };
            bluRadioRegisters[34] = new byte[] { 0x00 };
            bluRadioRegisters[35] = new byte[] { 0x80, 0x12 };
            bluRadioRegisters[36] = new byte[] { 0x00 };
            bluRadioRegisters[37] = new byte[] { 0x00 };
            bluRadioRegisters[38] = new byte[] { 0x7D };
            bluRadioRegisters[39] = new byte[] { 0x00 };
            bluRadioRegisters[40] = new byte[] { 0x56 };
            bluRadioRegisters[41] = new byte[] { 0x00 };
            bluRadioRegisters[42] = new byte[] { 0x68 };
            bluRadioRegisters[43] = new byte[] { 0x0E };
            bluRadioRegisters[44] = new byte[] { 0x5C };
            bluRadioRegisters[45] = new byte[] { 0x88 };
            bluRadioRegisters[46] = new byte[] { 0x00 };
            bluRadioRegisters[47] = new byte[] { 0x96 };
            bluRadioRegisters[48] = new byte[] { 0x04 };
            bluRadioRegisters[49] = new byte[] { 0x02 };
            bluRadioRegisters[50] = new byte[] { 0x02 };
        }

        public DummySpi(string filename) : this()
        {
            // Appends to the file and adds it as a global Debug listener, so all Debug output goes
            // there, not only this instance's.
            writer = File.AppendText(filename);
            Debug.Listeners.Add(new TextWriterTraceListener(writer));
        }

        public void WriteRegister(byte register, byte[] data)
        {
            // Stores the caller's array itself; later changes to it show in later reads.
            bluRadioRegisters[register] = data;
            string dataStr = "";
            for (int i = 0; i < data.Length; i++)
            {
                dataStr += string.Format("0x{0:X} ", data[i]);
            }

        }

        public void ReadRegister(byte register, ref byte[] data, out uint bytesRead)
        {
            // Returns the stored array itself and ignores the caller's length; callers share that
            // array with the table.
            data = bluRadioRegisters[register];
            string dataStr = "";
            for (int i = 0; i < data.Length; i++)
            {
                dataStr += string.Format("0x{0:X} ", data[i]);
            }

            bytesRead = (uint)data.Length;
        }

        public void SetDataOutPin(bool value)
        {
        }

        public void SetControlPins(bool ce, bool pwrUp, bool txEn)
        {
        }

        public void GetControlPins(out bool ce, out bool pwrUp, out bool txEn)
        {
            ce = false;
            pwrUp = false;
            txEn = false;
        }

        /// <summary>
        /// Returns a string describing the current version of the library.
        /// </summary>
        /// <returns>String containing library version number.</returns>
        public string LibraryInformation()
        {
            return "DummySpi DLL version: 0.0";
        }

        public bool SpiEndiannessMSB { get; set; }

        public bool ResetIsActiveLow { get; set; }
        #endregion // Spi implementation
    }
}
