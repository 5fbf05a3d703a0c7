/*
 * Drives an ACI link through one AciDllWrapper chosen by hardware type, and reports packets, state
 * changes and errors through events. Open hands a device id and a ready callback to the native
 * init. After that, traffic flows two ways: WritePacket sends a caller's packet, and the native
 * callback runs ReadPacket with an empty transmit buffer. Both paths go through readAndWrite under
 * one lock, so exchanges never overlap, and received packets go to PacketReceivedEvent. The
 * driverIsOpen flag is set only by ChangeState and gates writes, callback reads and Close.
 */
using System;
using System.Runtime.InteropServices;

namespace Aci
{
    public enum AciHardware
    {
        Pinky,
        Sapphire
    }

    public class AciDriver : IAciDriver
    {
        #region Constants
        /// <summary>
        /// This is the size of each unmanaged buffer, including the leading length byte, so a
        /// transmit payload may be at most 62 bytes.
        /// </summary>
        private const Int32 maxPacketLength = 63;
        private const Int32 packetLengthIndex = 0;
        #endregion

        #region Events
        public event PacketReceived PacketReceivedEvent;
        public event StateChanged StateChangedEvent;
        public event ExceptionOccured ExceptionOccuredEvent;
        /// <summary>
        /// This field holds the delegate handed to native code, which keeps it reachable for as
        /// long as the driver object is.
        /// </summary>
        event SlaveReadyCallback slaveReadyCallback;
        #endregion

        #region Private variables
        private Boolean driverIsOpen;
        private AciDllWrapper aciDll;
        #endregion

        #region Properties
        public AciDriverState state { get; private set; }
        #endregion

        /**Default AciDriver constructor. Selects Pinky hardware driver dll as default. */
        public AciDriver() : this(AciHardware.Pinky)
        {
        }

        /// <summary>
        /// Serialises WritePacket and callback-driven ReadPacket so that only one native exchange
        /// runs at a time.
        /// </summary>
        private Object aciLock = new Object();

        /**Alternative Constructor with specified driver for possible custom hardware */
        public AciDriver(AciHardware aciHardware)
        {
            // SetHardware must run first so that aciDll exists. The closed state clears
            // driverIsOpen. No StateChangedEvent handler can be attached yet, so nothing is raised
            // here.
            SetHardware(aciHardware);
            ChangeState(AciDriverState.closedState);
            slaveReadyCallback += new SlaveReadyCallback(SlaveReadyCallbackHandler);
        }

        /// <summary>
        /// Only replaces the wrapper object; it neither closes nor reopens a connection. Later
        /// calls go to the newly chosen DLL.
        /// </summary>
        public void SetHardware(AciHardware aciHardware)
        {
            if (aciHardware == AciHardware.Pinky)
            {
                aciDll = new AciDllWrapperPinky();
            }
            else if (aciHardware == AciHardware.Sapphire)
            {
                aciDll = new AciDllWrapperSapphire();
            }
            else
            {
                throw new ArgumentException("Invalid aci hardware argument");
            }
        }

        ~AciDriver()
        {
            slaveReadyCallback -= new SlaveReadyCallback(SlaveReadyCallbackHandler);
        }

        /**Opening without a device id is not supported */
        public void Open()
        {
            throw new NotSupportedException("A device id is required to open the ACI driver");
        }

        /**Open the driver connection.
         * @param id Serial number for ftdi device
         * @throws ArgumentExecption If the driver is already open
         * @throws Exception If the driver fails to open */
        public void Open(String id)
        {
            if (!driverIsOpen)
            {
                try
                {
                    // On a nonzero status the ApplicationException is rethrown by the catch below,
                    // and the state stays closed.
                    byte status = aciDll.acimInit(id, slaveReadyCallback);

                    if (status != 0)
                        throw new ApplicationException("Could not open ftdi connection");

                    ChangeState(AciDriverState.openedState);
                }
                catch (Exception exception)
                {
                    throw exception;
                }
            }
            else
            {
                throw new ArgumentException("ACI driver is already open");
            }
        }

        /** Close the driver connection
         * @throws Exception If the driver is not open */
        public void Close()
        {
            // Throws ArgumentException when the driver is closed. If acimClose throws, the state
            // stays opened.
            CheckIfOpened();
            try
            {
                aciDll.acimClose();
                ChangeState(AciDriverState.closedState);
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /** Reset FTDI device */
        public void Reset()
        {
            // Reset and the two timeout setters do not check the open state; they forward straight
            // to the native library.
            aciDll.acimReset();
        }

        /** Sets the timeout for waiting for nRF ready signal */
        public void SetTimeout(UInt16 timeoutMs)
        {
            aciDll.acimTimeout(timeoutMs);
        }

        /** Sets the timeout for nRF ready signal can't be high for unknown amount of time */
        public void SetReadyLostTimeout(UInt16 timeoutMs)
        {
            aciDll.acimRdyLostTimeout(timeoutMs);
        }

        /**Sends a packet */
        public void WritePacket(Byte[] packetTx)
        {
            // The open check runs before the lock is taken. A null reply, from a failed transfer
            // or from a zero or invalid length field, raises no packet event here.
            CheckIfOpened();

            lock (aciLock)
            {
                byte[] packetRx = readAndWrite(packetTx);

                if (packetRx != null)
                {
                    sendPacketToEventListeners(packetRx);
                }
            }
        }

        private void ReadPacket()
        {
            // This runs from the native ready callback, so a closed driver is ignored instead of
            // throwing as CheckIfOpened would.
            if (!driverIsOpen)
                return;

            lock (aciLock)
            {
                byte[] packetTx = null;

                byte[] packetRx = readAndWrite(packetTx);

                // Unlike WritePacket, this forwards even a null packet, so PacketReceived handlers
                // must accept null.
                sendPacketToEventListeners(packetRx);
            }
        }

        private void SlaveReadyCallbackHandler()
        {
            ReadPacket();
        }

        /// <summary>
        /// A failed transfer is reported through the event, not thrown, and the rx buffer is then
        /// not parsed. The frees are skipped if anything above them throws, leaking both buffers.
        /// </summary>
        private Byte[] readAndWrite(byte[] txPacket)
        {
            IntPtr txBuffer = Marshal.AllocHGlobal(maxPacketLength);
            IntPtr rxBuffer = Marshal.AllocHGlobal(maxPacketLength);
            Byte[] packetRx = null;

            // A null packet becomes a single zero length byte, so the exchange carries no payload.
            prepareTxBuffer(txPacket, ref txBuffer);

            bool status = aciDll.acimTxRx(txBuffer, rxBuffer);
            // A failure is only reported through the event. The receive buffer is then left unread
            // and null is returned.
            CheckStatus(status);

            if (status)
                packetRx = postProcessRxBuffer(rxBuffer);

            if (rxBuffer != IntPtr.Zero)
                Marshal.FreeHGlobal(rxBuffer);

            if (txBuffer != IntPtr.Zero)
                Marshal.FreeHGlobal(txBuffer);

            return packetRx;
        }

        private void prepareTxBuffer(byte[] txPacket, ref IntPtr txBuffer)
        {
            if (txPacket != null)
            {
                Int32 index = 0;
                Int32 packetLength = txPacket.Length;

                // Example: a 62-byte payload becomes 63 bytes, length byte 62 followed by the
                // payload, and fills the buffer exactly. A 63-byte payload throws before anything
                // is written.
                if (txPacket.Length > maxPacketLength - 1)
                {
                    string errorMessage = string.Format("Packet payload length is {0}, max length is {1}", txPacket.Length, maxPacketLength - 1);
                    throw new ArgumentException(errorMessage);
                }

                byte[] txBufferMessage = new Byte[packetLength + 1];
                Array.Copy(txPacket, 0, txBufferMessage, 1, packetLength);
                // The length counts payload bytes only, not the length byte itself.
                txBufferMessage[packetLengthIndex] = (Byte)packetLength;

                //Write the actual message
                foreach (Byte data in txBufferMessage)
                {
                    Marshal.WriteByte(txBuffer, index, data);
                    index++;
                }
            }
            else
            {
                Marshal.WriteByte(txBuffer, 0, 0x00);
            }
        }

        private Byte[] postProcessRxBuffer(IntPtr receiveBuffer)
        {
            Byte[] packet = null;
            // One byte larger than the native buffer, so a length field of 63 can be copied from
            // indices 1 to 63. Index 63 is never read from native memory and stays zero.
            Byte[] buffer = new byte[maxPacketLength + 1];
            Int32 byteStride = 1;

            //Copy to array for easier reading
            for (int i = 0; i < maxPacketLength; i++)
            {
                // All 63 bytes are copied whatever the length field says; only the first byte
                // decides how many are used.
                byte data = Marshal.ReadByte(receiveBuffer, i * byteStride);
                buffer[i] = data;
            }

            //Process packet
            Int32 lengthField = (Int32)buffer[packetLengthIndex];
            // Example: if buffer[0] is 5, bytes 1 to 5 become a 5-byte packet. A length of 0
            // returns null silently. A length from 64 to 255 returns null and raises the exception
            // event when it has subscribers.
            if (0 < lengthField && lengthField <= maxPacketLength)
            {
                packet = new Byte[lengthField];
                Array.Copy(buffer, 1, packet, 0, lengthField);
            }
            else if (lengthField > maxPacketLength && ExceptionOccuredEvent != null)
            {
                string text = "Exception in method postProcessRxBuffer: Invalid length field: length = " + lengthField.ToString();
                ExceptionOccuredEvent(new System.ApplicationException(text));
            }

            return packet;
        }

        private void sendPacketToEventListeners(Byte[] packet)
        {
            if (PacketReceivedEvent != null)
            {
                // An exception thrown by a packet handler is rerouted to ExceptionOccuredEvent, or
                // dropped when that event has no subscribers. Exceptions thrown by the exception
                // handlers themselves propagate to the caller.
                try
                {
                    PacketReceivedEvent(packet);
                }
                catch (Exception exception)
                {
                    if (ExceptionOccuredEvent != null)
                    {
                        ExceptionOccuredEvent(exception);
                    }
                }
            }
        }

        private void CheckIfOpened()
        {
            if (!driverIsOpen)
            {
                throw new ArgumentException("ACI driver is not open");
            }
        }

        private void CheckStatus(bool success)
        {
            if (!success && ExceptionOccuredEvent != null)
            {
                ApplicationException exception = new ApplicationException("acim_tx_rx reported a failure!");
                ExceptionOccuredEvent(exception);
            }
        }

        private void ChangeState(AciDriverState newState)
        {
	        // Only these two states exist, and each sets driverIsOpen to match. The state and the
	        // event are updated even when the new state equals the current one.
	        switch(newState)
            {
		        case AciDriverState.openedState:
			        driverIsOpen = true;
			        break;
		        case AciDriverState.closedState:
			        driverIsOpen = false;
			        break;
	        }

	        state = newState;

	        if (StateChangedEvent != null)
	        {
		        StateChangedEvent(newState);
	        }
        }
    }
}
