/*
 * Simulates an SPI link to a radio by keeping register contents in memory. The constructor seeds a
 * fixed set of registers, WriteRegister replaces an entry and ReadRegister hands it back, so a
 * read after a write returns what was written. The pin methods do nothing or report all pins low.
 * The file-name constructor also appends Debug output to that file.
 */
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace Ulpbt
{
    public class DummySpi : Spi
    {
        /// <summary>
        /// Maps each register address to its current bytes; addresses 0 to 15 and 32 to 50 are
        /// seeded, and any other address exists only after a WriteRegister to it.
        /// </summary>
        private Dictionary<byte, byte[]> bluRadioRegisters;

        StreamWriter writer;

        /// <summary>
        /// Enable usage of SPI in MSB mode or LSB mode
        /// MSB = true, LSB = false.
        /// </summary>
        public bool SpiEndiannessMSB { get; set; }

        /// <summary>
        /// Enable reset for the various chips in Ulpbt by common RESN signal.
        /// Low active = false, High active = true.
        /// </summary>
        public bool ResetIsActiveLow { get; set; }

        public DummySpi()
        {
            bluRadioRegisters = new Dictionary<byte, byte[]>();
            bluRadioRegisters[0] = new byte[]
            { 0x02 };

            bluRadioRegisters[1] = new byte[]
            { 0x00 };

            bluRadioRegisters[2] = new byte[]
            { 0x00 };

            bluRadioRegisters[3] = new byte[]
            { 0x00 };

            bluRadioRegisters[4] = new byte[]
            { 0x00 };

            bluRadioRegisters[5] = new byte[]
            { 0x78 };

            bluRadioRegisters[6] = new byte[]
            { 0x00, 0x08, 0x00 };

            // Copies the static field's value at construction, so changing MET_RCOSC_CAL_INTERVAL
            // later affects only instances created afterwards.
            bluRadioRegisters[7] = new byte[]
            { MET_RCOSC_CAL_INTERVAL };

            bluRadioRegisters[8] = new byte[]
            { 0x00, 0x00, 0x00 };

            bluRadioRegisters[9] = new byte[]
            { 0x00 };

            bluRadioRegisters[10] = new byte[]
            { 0x00 };

            bluRadioRegisters[11] = new byte[]
            { 0x00 };

            bluRadioRegisters[12] = new byte[]
            { 0x00 };

            bluRadioRegisters[13] = new byte[]
            { 0x03 };

            bluRadioRegisters[14] = new byte[]
            { 0x01 };

            bluRadioRegisters[15] = new byte[]
            { 0x08 };

            bluRadioRegisters[32] = new byte[]
            { 0x6C, 0x23 };

            bluRadioRegisters[33] = new byte[]
            { 0x00, 0x04 };

            bluRadioRegisters[34] = new byte[]
            { 0x00 };

            bluRadioRegisters[35] = new byte[]
            { 0x80, 0x12 };

            bluRadioRegisters[36] = new byte[]
            { 0x00 };

            bluRadioRegisters[37] = new byte[]
            { 0x00 };

            bluRadioRegisters[38] = new byte[]
            { 0x7D };

            bluRadioRegisters[39] = new byte[]
            { 0x00 };

            bluRadioRegisters[40] = new byte[]
            { 0x56 };

            bluRadioRegisters[41] = new byte[]
            { 0x00 };

            bluRadioRegisters[42] = new byte[]
            { 0x68 };

            bluRadioRegisters[43] = new byte[]
            { 0x0E };

            bluRadioRegisters[44] = new byte[]
            { 0x5C };

            bluRadioRegisters[45] = new byte[]
            { 0x88 };

            bluRadioRegisters[46] = new byte[]
            { 0x00 };

            bluRadioRegisters[47] = new byte[]
            { 0x96 };

            bluRadioRegisters[48] = new byte[]
            { 0x04 };

            bluRadioRegisters[49] = new byte[]
            { 0x02 };

            bluRadioRegisters[50] = new byte[]
            { 0x02 };
        }

        /// <summary>
        /// Runs the parameterless constructor first so the registers are seeded, then opens the
        /// file for appending and adds it as a Debug listener, keeping the writer in a field.
        /// </summary>
        public DummySpi(string filename) : this()
        {
            writer = File.AppendText(filename);
            Debug.Listeners.Add(new TextWriterTraceListener(writer));
        }

        public static byte MET_RCOSC_CAL_INTERVAL = 0x20;

        /// <summary>
        /// Stores the caller's array itself rather than a copy, so changing that array afterwards
        /// also changes what later reads of the register return.
        /// </summary>
        public void WriteRegister(byte register, byte[] data)
        {
            bluRadioRegisters[register] = data;
            string printString = "";
            for (int i = 0; i < data.Length; i++)
            {
                printString += string.Format("0x{0:X} ", data[i]);
            }
        }

        /// <summary>
        /// Replaces data with the stored array and sets bytesRead to its length, e.g. reading
        /// register 6 gives three bytes and bytesRead 3; an address that was neither seeded nor
        /// written makes the dictionary lookup throw KeyNotFoundException.
        /// </summary>
        public void ReadRegister(byte register, ref byte[] data, out uint bytesRead)
        {
            data = bluRadioRegisters[register];
            string printString = "";
            for (int i = 0; i < data.Length; i++)
            {
                printString += string.Format("0x{0:X} ", data[i]);
            }
            bytesRead = (uint)data.Length;
        }

        public void SetDataOutPin(bool value)
        {
        }

        public void SetControlPins(bool ce, bool pwrUp, bool txEn)
        {
        }

        /// <summary>
        /// Always reports all three control pins as low, whatever SetControlPins was given.
        /// </summary>
        public void GetControlPins(out bool ce, out bool pwrUp, out bool txEn)
        {
            ce = false;
            pwrUp = false;
            txEn = false;
        }

        public string LibraryInformation()
        {
            return "DummySpi DLL version: 0.0";
        }
    }
}
