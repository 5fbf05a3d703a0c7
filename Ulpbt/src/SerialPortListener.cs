/*
 * Polls a serial port on a background thread and raises SerialPortDataReceivedEvent with each
 * batch of bytes read. Start opens the port before launching the thread. Stop clears the loop
 * flag, sets the AutoResetEvent, waits up to a second for the thread, then unhooks the handler and
 * closes the port. When no bytes are waiting, the loop sleeps 200 ms before polling again.
 */
using System.Linq;
using System.IO.Ports;

using UlpbtUtils;
using System.Threading;

namespace Ulpbt
{
    public class SerialPortListener
    {
        public event SerialPortDataReceived SerialPortDataReceivedEvent;

        /// <summary>
        /// Loop flag. Stop clears it so the listener thread exits after its current iteration.
        /// </summary>
        private bool doListen;
        private UlpbtSerialPort serialPort;
        private Thread serialPortListenerThread;
        private AutoResetEvent serialPortMutex = new AutoResetEvent(false);
        
        public SerialPortListener(UlpbtSerialPort serialPort)
        {
            this.serialPort = serialPort;
        }

        public void Start()
        {
            serialPort.Open();
            doListen = true;
            serialPortListenerThread = new Thread(listenToSerialPort);
            // A background thread, so a listener that is never stopped does not keep the process
            // alive at exit.
            serialPortListenerThread.IsBackground = true;
            serialPortListenerThread.Name = "SerialPortListenerThread";
            serialPortListenerThread.Start();
            serialPort.UlpbtSerialDataReceived += new UlpbtSerialDataReceivedEventHandler(serialPort_UlpbtSerialDataReceived);
        }

        public void Stop()
        {
            // Stop the background listener thread
            doListen = false;
            serialPortMutex.Set();
            int joinTimeoutTime = 1000;
            // Waits at most one second. If the thread is still reading or sleeping by then, Stop
            // goes on and closes the port anyway.
            serialPortListenerThread.Join(joinTimeoutTime);

            // Close the serial port
            serialPort.UlpbtSerialDataReceived -= new UlpbtSerialDataReceivedEventHandler(serialPort_UlpbtSerialDataReceived);
            serialPort.Close();
        }

        private void listenToSerialPort()
        {
            while (doListen)
            {
                // Reads exactly the count reported as available. Each event carries whatever
                // arrived since the last poll, so one message can be split across events or
                // several can arrive together.
                int bytesAvailable = serialPort.BytesToRead();
                if (bytesAvailable > 0)
                {
                    // Read all the data and fire event
                    byte[] readBuffer = new byte[bytesAvailable];                    
                    int offset = 0;
                    int count = bytesAvailable;
                    int bytesRead = serialPort.Read(readBuffer, offset, count);
                    // Handlers run on the listener thread, and polling pauses until they return.
                    if (bytesRead > 0 && SerialPortDataReceivedEvent != null)
                    {
                        SerialPortDataReceivedEvent(readBuffer);
                    }
                }
                else
                {
                    // With nothing to read, the loop waits 200 ms, which bounds how long new data
                    // goes unnoticed.
                    int periodicCheckTime = 200;
                    Thread.Sleep(periodicCheckTime);
                }
            }
        }

        private void serialPort_UlpbtSerialDataReceived()
        {
            serialPortMutex.Set();
        }
    }
}
