using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// This class send an "introducer" message on the serial port to assist the
    /// firmware with identifying which type of UART communication we are doing.
    /// This is uesed when SMP over UART is implemented
    /// </summary>
    public class SmpIntroducer
    {
        /// <summary>
        /// Sent once before SMP traffic so the firmware can tell which kind of UART stream follows.
        /// The firmware depends on these exact bytes.
        /// </summary>
        private static byte[] introducerCommand = { 0xFF, 0x55 };

        public static void StartCommunication(UlpbtSerialPort serialPort)
        {
            serialPort.Write(introducerCommand, 0, introducerCommand.Length);
        }
    }
}
