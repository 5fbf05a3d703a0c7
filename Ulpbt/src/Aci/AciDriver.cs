using System;
using System.Runtime.InteropServices;

namespace Ulpbt.Aci
{
    /// <summary>
    /// Class to interface with ACI
    /// </summary>
    public class AciDriver : IAciDriver
    {
        //ACI driver constants
        private const int maxPacketLength = 63; //63 bytes is the max packet length over ACI
        /// <summary>
        /// Byte 0 of every ACI frame is the payload length, and the payload follows it.
        /// </summary>
        private const int packetLengthIndex = 0;

        //object to lock on
        private object aciLock = new object(); 

        /// <summary>
        /// Event that occurs when a packet is received.
        /// </summary>
        public event PacketReceived PacketReceivedEvent;

        /// <summary>
        /// Event that occurs when the state of the ACI driver changes.
        /// </summary>
        public event StateChanged StateChangedEvent;

        /// <summary>
        /// Event that occurs when an exception occurs.
        /// </summary>
        public event ExceptionOccured ExceptionOccuredEvent;

        /// <summary>
        /// Event that occurs when the slave is ready to provide a message.
        /// </summary>
        private event SlaveReadyCallback slaveReadyCallback;

        /// <summary>
        /// Kept in step with state by ChangeState. Open, Close, WritePacket and ReadPacket all gate
        /// on this flag.
        /// </summary>
        private bool driverIsOpen = false;
        private AciDllWrapper aciDll;

        /// <summary>
        /// Changed only through ChangeState, which also raises StateChangedEvent.
        /// </summary>
        public AciDriverState state { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public AciDriver() : this(AciHardware.Pinky)
        {
            //default constructor will use pinky
        }

        /// <summary>
        ///Constructor
        /// </summary>
        /// <param name="aciHardware">Hardware to use</param>
        public AciDriver(AciHardware aciHardware)
        {
            // Picks the native library before anything else. Changing it while the link is open
            // points later calls at a library that was never initialised.
            SetHardware(aciHardware);

            // Raises StateChangedEvent. No handler can be attached yet, because the constructor is
            // still running.
            ChangeState(AciDriverState.closedState);
            // The handler is attached before Open, which passes this delegate to native code. The
            // delegate field keeps it alive as long as the driver itself lives.
            slaveReadyCallback += new SlaveReadyCallback(SlaveReadyCallbackHandler);
        }

        /// <summary>
        /// Throws ArgumentException for any enum value other than Pinky or Sapphire.
        /// </summary>
        public void SetHardware(AciHardware aciHardware)
        {
            if (aciHardware == AciHardware.Pinky)
                aciDll = new AciDllWrapperPinky();
            else if (aciHardware == AciHardware.Sapphire)
                aciDll = new AciDllWrapperSapphire();
            else
                throw new ArgumentException("Invalid aci hardware argument");
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~AciDriver()
        {
            // Removing a newly created delegate still works, because delegate equality compares
            // target and method.
            slaveReadyCallback -= new SlaveReadyCallback(SlaveReadyCallbackHandler);
        }

        /// <summary>
        /// Open ACI driver without an id is not supported
        /// </summary>
        public void Open()
        {
            // Callers must supply an id, which is passed to the native init call.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Open ACI driver with a given id
        /// </summary>
        /// <param name="id">id of ACI Driver</param>
        public void Open(string id)
        {
            if (!driverIsOpen)
            {
                try
                {
                    // The native code keeps the callback, so it can call back into ReadPacket from
                    // its own thread.
                    byte initSuccess = aciDll.acimInit(id, slaveReadyCallback);

                    if (initSuccess != 0)
                        throw new ApplicationException("Could not open ftdi connection");
                    ChangeState(AciDriverState.openedState);
                }
                catch (Exception ex)
                {
                    // Rethrowing this way resets the exception's stack trace.
                    throw ex;
                }
            }
            else
                throw new ArgumentException("ACI driver is already open");
        }

        /// <summary>
        /// Close ACI driver
        /// </summary>
        public void Close()
        {
            CheckIfOpened();

            try
            {
                // Throws if the driver is not open. The state changes to closed only after the
                // native close returns without throwing.
                aciDll.acimClose();
                ChangeState(AciDriverState.closedState);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Resets the ACI connection. This is a soft reset,
        /// not a resetting of the module status
        /// </summary>
        public void Reset()
        {
            // Not guarded by CheckIfOpened, so it goes to the native library even while the driver
            // is closed.
            aciDll.acimReset();
        }

        /// <summary>
        /// Sets the timeout (in ms) of the ACI driver
        /// </summary>
        public void SetTimeout(ushort timeoutMs)
        {
            aciDll.acimTimeout(timeoutMs);
        }

        /// <summary>
        /// Sets the timeout (in ms) of the RDY line going low after the ACI driver has detected it going high
        /// </summary>
        public void SetReadyLostTimeout(ushort timeoutMs)
        {
            aciDll.acimRdyLostTimeout(timeoutMs);
        }

        /// <summary>
        /// Write the given packet to ACI
        /// </summary>
        /// <param name="packetTx">packet to write</param>
        public void WritePacket(byte[] packetTx)
        {
            // Throws ArgumentException when the driver is closed.
            CheckIfOpened();
            byte[] receivedPacket;

            // Shares the lock with ReadPacket, so a write never interleaves with a slave-initiated
            // read. Event handlers run while the lock is held.
            lock (aciLock)
            {
                receivedPacket    = readAndWrite(packetTx);
                // Null means nothing valid was received, such as a zero length byte or a length
                // that is too large.
                if (receivedPacket != null)
                    sendPacketToEventListeners(receivedPacket);
            }
        }

        /// <summary>
        /// Read from ACI. That is, sees if the slave is trying to send us a packet.
        /// If not, nothing bad happens. (i.e., no exceptions thrown)
        /// </summary>
        private void ReadPacket()
        {
            // A slave-ready callback that arrives while the driver is closed is ignored instead of
            // throwing.
            if (driverIsOpen)
            {
                lock (aciLock)
                {
                    byte[] receivedPacket;

                    byte[] txPacket = null;
                    // A null tx packet makes prepareTxBuffer write a zero length byte, which
                    // performs a receive-only transaction.
                    receivedPacket = readAndWrite(txPacket);
                    // Unlike WritePacket, this does not check for null, so listeners can receive a
                    // null packet.
                    sendPacketToEventListeners(receivedPacket);
                }
            }
        }

        /// <summary>
        /// Callback handler for when the ACI driver is informed that a slave is ready to
        /// provide a packet of data.
        /// </summary>
        private void SlaveReadyCallbackHandler()
        {
            ReadPacket();
        }

        /// <summary>
        /// aciLock must be held while calling this function
        /// </summary>
        /// <param name="txPacket"></param>
        /// <returns></returns>
        private byte[] readAndWrite(byte[] txPacket)
        {
            // Both buffers are 63 bytes. That holds a length byte plus up to 62 payload bytes.
            IntPtr txBuffer = Marshal.AllocHGlobal(AciDriver.maxPacketLength);
            IntPtr rxBuffer = Marshal.AllocHGlobal(AciDriver.maxPacketLength);
            byte[] validRxPacket = null;

            try
            {
                prepareTxBuffer(txPacket, ref txBuffer);

                //call the unmanaged function
                bool success = aciDll.acimTxRx(txBuffer, rxBuffer);
                // A failed transaction is reported through ExceptionOccuredEvent and does not
                // throw. The rx buffer is parsed only when the transaction succeeded.
                CheckStatus(success);

                if (success)
                    validRxPacket = postProcessRxBuffer(rxBuffer);
            }
            finally
            {
                // The buffers are freed here even if prepareTxBuffer throws on an oversized
                // packet.
                if (rxBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(rxBuffer);
                if (txBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(txBuffer);
            }

            return validRxPacket;
        }

        /// <summary>
        /// Prepare the transmit buffer
        /// </summary>
        /// <param name="txPacket">packet that needs to be transmitted</param>
        /// <param name="txBuffer">transmit buffer</param>
        void prepareTxBuffer(byte[] txPacket, ref IntPtr txBuffer)
        {
            //if no packet to transmit, perform an empty read, yo!
            if (txPacket != null)
            {
                int index = 0;
                int txPacketLength = txPacket.Length;

                // The length byte takes one slot, so the payload is limited to 62 bytes. For
                // example, 62 payload bytes plus 1 length byte equals 63.
                if (txPacket.Length > maxPacketLength - 1)
                    throw new ArgumentException(String.Format("Packet payload length is {0}, max length is {1}", txPacket.Length, (maxPacketLength - 1)));

                byte[] txPacketIncludingTxLength = new byte[txPacketLength + 1];
                Array.Copy(txPacket, 0, txPacketIncludingTxLength, 1, txPacketLength);
                // Written as the prefix byte. For example, the payload {0x01,0x02} becomes
                // {0x02,0x01,0x02}.
                txPacketIncludingTxLength[packetLengthIndex] = (byte)txPacketLength;
                //write packet into unmanaged memory
                foreach (byte packetByte in txPacketIncludingTxLength)
                {
                    Marshal.WriteByte(txBuffer, index, packetByte);
                    index++;
                }
            }
            else
            {
                // Only the length byte is set. A zero length tells the native side there is
                // nothing to send.
                Marshal.WriteByte(txBuffer, 0, 0);
            }
        }

        /// <summary>
        /// Process the recieve buffer to remove any extraneous bytes
        /// </summary>
        /// <param name="receiveBuffer">buffer received from the ACI call</param>
        /// <returns>processed packet from the receive buffer</returns>
        byte[] postProcessRxBuffer(IntPtr receiveBuffer)
        {
            byte[] validReceivedPacket = null;
            // One byte larger than the 63 bytes copied from the rx buffer. Only the first 63 are
            // filled.
            byte[] receivedPacket = new byte[maxPacketLength + 1];

            int byteSize = 1;
            for (int i = 0; i < maxPacketLength; i++)
            {
                byte receivedByte = Marshal.ReadByte(receiveBuffer, i * byteSize);
                receivedPacket[i] = receivedByte;
            }

            int length = receivedPacket[packetLengthIndex];
            // A length of 63 passes this check, but only 62 payload bytes follow the length byte
            // in the 63 bytes read.
            if (length > 0 && length <= maxPacketLength)
            {
                validReceivedPacket = new byte[length];
                Array.Copy(receivedPacket, 1, validReceivedPacket, 0, length);
            }
            else if (length > maxPacketLength)
            {
                // An oversized length is reported but returns null. A zero length returns null
                // silently.
                if (ExceptionOccuredEvent != null)
                {
                    string s = "Exception in method postProcessRxBuffer: Invalid length field: length = " + length.ToString();
                    ExceptionOccuredEvent(new ApplicationException(s));
                }
            }

            return validReceivedPacket;
        }

        /// <summary>
        /// Function to send a packet to the event listeners
        /// </summary>
        void sendPacketToEventListeners(byte[] packet)
        {
            // An exception from a packet handler is passed to ExceptionOccuredEvent instead of
            // escaping. This keeps the lock holder and the native callback thread running.
            if (PacketReceivedEvent != null)
            {
                try
                {
                    PacketReceivedEvent(packet);
                }
                catch (Exception ex)
                {
                    if (ExceptionOccuredEvent != null) ExceptionOccuredEvent(ex);
                }
            }
        }

        /// <summary>
        /// Function to checkIfOpened
        /// </summary>
        void CheckIfOpened()
        {
            //check if drive is open
            if (!driverIsOpen)
                throw new ArgumentException("ACI driver is not open");
        }

        /// <summary>
        /// Function to checkStatus of return
        /// </summary>
        /// <param name="success">If true, no fail state</param>
        void CheckStatus(bool success)
        {
            //check the status
            if ((success == false) && (ExceptionOccuredEvent != null))
            {
                /* Create an exception. */
                ApplicationException exception = new ApplicationException("acim_tx_rx reported a failure!");
                // The event is raised synchronously on the caller's thread, which may be holding
                // aciLock.
                ExceptionOccuredEvent(exception);
            }
        }

        /// <summary>
        /// Function to change state of ACI driver
        /// </summary>
        /// <param name="newState">new state of ACI driver</param>
        void ChangeState(AciDriverState newState)
        {
            // Only the opened and closed states change driverIsOpen. Any other state is stored but
            // leaves the flag as it was.
            switch (newState)
            {
                case AciDriverState.openedState:
                    {
                        driverIsOpen = true;
                        break;
                    }
                case AciDriverState.closedState:
                    {
                        driverIsOpen = false;
                        break;
                    }
            }

            state = newState;
            // Raised after both the flag and the property are updated, so handlers see a
            // consistent state.
            if (StateChangedEvent != null) StateChangedEvent(newState);
        }
    }
}
