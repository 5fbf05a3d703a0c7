/*
 * Replaces the real port with an in-memory byte queue for tests: Write loads the queue, Read takes
 * bytes from its front, and the open state is a plain flag. Data events fire only when a test
 * calls SignalSerialDataAvailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;

namespace Ulpbt
{
    public class DummyUlpbtSerialPort : UlpbtSerialPort
    {
        #region Members
        List<byte> serialWritePacketList = new List<byte>();
        #endregion
        #region Properties

        public byte[] SerialWritePacket
        {
            get
            {
                return serialWritePacketList.ToArray();
            }
            set
            {
                serialWritePacketList = new List<byte>(value);
            }
        }

        /// <summary>
        /// A proxy to the SerialPort property IsOpen.
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                return dummyIsOpen;
            }
            protected set
            {
                dummyIsOpen = value;
            }
        }

        private bool dummyIsOpen = false;

        /// <summary>
        /// BytesToRead reports this value, which Write does not change, so a test sets it after
        /// loading data and each Read then keeps it equal to the bytes left.
        /// </summary>
        public int SetBytesToRead
        {
            set
            {
                bytesToRead = value;
            }
        }

        private int bytesToRead;

        #endregion

        #region Constructors

        public DummyUlpbtSerialPort() { }

        #endregion

        #region Methods

        public override void Open()
        {
            IsOpen = true;
        }

        public override void Close()
        {
            IsOpen = false;
        }

        /// <summary>
        /// A proxy to the SerialPort method Read().
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Takes count bytes from the front of the queue, e.g. with five queued bytes Read(buf,
            // 0, 2) copies the first two into buf, leaves three and returns 2; asking for more
            // than are queued throws.
            Array.Copy(SerialWritePacket, 0, buffer, offset, count);
            serialWritePacketList.RemoveRange(0, count);
            bytesToRead = serialWritePacketList.Count;
            return count;
        }

        /// <summary>
        /// A proxy to the SerialPort method Write().
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Replaces the queue with the new bytes rather than appending, so only the latest
            // write can be read back.
            byte[] bytesToWrite = new byte[count];
            Array.Copy(buffer, bytesToWrite, count);
            SerialWritePacket = bytesToWrite;
        }

        /// <summary>
        /// A proxy to the SerialPort property BytesToRead.
        /// </summary>
        public override int BytesToRead()
        {
            return bytesToRead;
        }

        #endregion

        #region Events

        public override event UlpbtSerialDataReceivedEventHandler UlpbtSerialDataReceived;

        /// <summary>
        /// Invokes the event directly, so at least one handler must be subscribed first.
        /// </summary>
        public void SignalSerialDataAvailable()
        {
            UlpbtSerialDataReceived();
        }


        #endregion
    }
}
