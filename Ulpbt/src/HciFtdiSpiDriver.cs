/*
 * Runs an HCI link over an SPI device, with a background thread that polls the device's pin
 * states. Open starts the queue thread and a polling thread. When the interrupt bit is active, the
 * polling thread writes a grant, waits for the pin to leave its active state, reads a 64-byte
 * block and queues it with AddReadPacketToQueue. Packets passed to SendPacketToEventListeners are
 * parsed and raised as HciEvent and HciData, and handler exceptions go to HciDriverException.
 * Writes, resets and each poll cycle share handshakeMutex, so none of them overlaps a grant/read
 * handshake.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using UlpbtUtils;
using Tellalor;

namespace Ulpbt
{
    public class HciFtdiSpiDriver : HciDriver
    {
        public override event HciEventHandler HciEvent;
        public override event HciCommandHandler HciCommand;
        public override event HciDataHandler HciData;
        public override event HciDriverException HciDriverException;
        /// <summary>
        /// Raised by the polling thread when the assert bit changes. The thread copies this
        /// delegate in OpenSetup, so handlers added after Open are not seen by it.
        /// </summary>
        public event SpiAssertion SpiAssertionEvent = null;

        /// Internal members
        private SpiDevice spi;
        private Thread hciInterruptPinThreadInstance = null;
        private HciInterruptPinThread hciInterruptPinThread;
        /// <summary>
        /// Volatile because Close or the finalizer sets it on one thread while PollInterruptPin
        /// reads it in its loop condition on another.
        /// </summary>
        private volatile bool stopPolling = false;

        /// <summary>
        /// True between OpenSetup and Close. It stops Open from starting a second polling thread,
        /// and CheckIsOpen tests it before every raw write.
        /// </summary>
        private bool setup = false;

        /// <summary>
        /// Shared with HciInterruptPinThread. The whole poll, grant and read cycle runs under it,
        /// as do WriteRaw and Reset.
        /// </summary>
        private object handshakeMutex = new object();

        // P8x395-SiRC has 64-byte mailbox size
        public const int SpiMaxBufferSize = 64;

        /// <summary>
        /// Used as the register for GetPacket reads and as the grant write in readPacketProcedure.
        /// </summary>
        public const int SpiGrantWriteAccess = 0x80;

        /// Constructor
        public HciFtdiSpiDriver(SpiDevice spi)
        {
            this.spi = spi;
        }

        /// Destructor
        ~HciFtdiSpiDriver()
        {
            /// Stop the InterruptPinThread if it is (presumably) still alive
            if (hciInterruptPinThread != null)
            {
                stopPolling = true;
            }
        }

        public override void Open()
        {
            // An empty serial selects the parameterless spi.Open in the overload below.
            string deviceSerial = "";
            Open(deviceSerial);
        }

        public override void Open(string serialNumber)
        {
            // Serialises concurrent Open calls, so only one of them can see setup as false and
            // start the polling thread.
            lock (this)
            {
                if (!setup)
                {
                    if (serialNumber != "")
                    {
                        spi.Open(serialNumber);
                    }
                    else
                    {
                        spi.Open();
                    }

                    OpenSetup();
                    Debugging.Entry("HciFtdiSpiDriver opened (" + serialNumber + ")");
                }
            }

            // Set on every call, including when the device was already set up and nothing was
            // reopened.
            IsOpen = true;
        }

        public override void Open(string portId, string transport)
        {
            // The transport argument is ignored and portId is used as the serial number.
            Open(portId);
        }

        public override void Open(HciDevice device)
        {
            Open(device.Identifier);
        }

        private void OpenSetup()
        {
            setup = true;
            // Must be cleared before the thread starts; after an earlier Close it is still true,
            // and the new loop would exit at once.
            stopPolling = false;
            StartProcessQueueThread();

            // The ref arguments are read once. The thread keeps the delegates as they are at this
            // moment.
            hciInterruptPinThread =
                new HciInterruptPinThread(this, spi, ref HciDriverException, ref SpiAssertionEvent, handshakeMutex);

            hciInterruptPinThreadInstance = new Thread(hciInterruptPinThread.PollInterruptPin);
            hciInterruptPinThreadInstance.Name = "spiInterruptThread";
            // A background thread does not keep the process alive if Close is never called.
            hciInterruptPinThreadInstance.IsBackground = true;
            hciInterruptPinThreadInstance.Start();
        }

        /// <summary>
        /// Return the device id numbers needed to open the FT232S interface using SPI.
        /// </summary>
        public List<string> GetDeviceSerials()
        {
            List<string> devices = new List<string>();
            string[] deviceSerials = null;

            deviceSerials = spi.GetConnectedDeviceSerialNumbers();

            // A null result from the device layer gives an empty list rather than an exception.
            if (deviceSerials == null)
            {
                return devices;
            }
            
            foreach (string device in deviceSerials)
            {
                /// A null entry ends the list
                if (device == null)
                {
                    return devices;
                }
                // Whitespace is trimmed before the suffix check, so padded serials still match.
                string modifiedDevice = device.Trim();

                /// Remove the trailing A from the serial number, skip entries ending in B
                if (modifiedDevice.EndsWith("A"))
                {
                    // LastIndexOf finds the trailing A, because EndsWith just matched it. For
                    // example, "123A" becomes "123", while "123B" is skipped by the branch below.
                    modifiedDevice = modifiedDevice.Remove(modifiedDevice.LastIndexOf("A"), 1);
                }
                else if (modifiedDevice.EndsWith("B"))
                {
                    continue;
                }

                /// Trailing A removal can easily create duplicate serial entries.
                /// This next section prunes the duplicates.
                bool contains = devices.Contains(modifiedDevice);
                // Keeps the order in which each serial first appears.
                if (!contains)
                {
                    devices.Add(modifiedDevice);
                }
            }

            return devices;
        }

        public override void Close()
        {
            if (hciInterruptPinThread != null)
            {
                // The loop sees this flag only after its current sleep and poll cycle finish.
                stopPolling = true;
            }

            /// Allow the InterruptPinThread some extra time to exit nicely
            /// before the abort operation is applied if necessary.
            System.Threading.Thread.Sleep(100);
            if (hciInterruptPinThreadInstance != null)
            {
                // Runs even if the thread has already left its loop.
                hciInterruptPinThreadInstance.Abort();
            }

            /// Close the interface
            spi.Close();
            // Cleared after spi.Close, so any later WriteRaw fails in CheckIsOpen instead of
            // reaching a closed device.
            setup = false;
            StopProcessQueueThread();
            UlpbtUtils.Debugging.Entry("HciFtdiSpiDriver closed");
            IsOpen = false;
        }

        /** Returns a list of devices connected with SPI interface. */
        public override List<string> GetDevicesNames()
        {
            return GetDeviceSerials();
        }

        public override List<HciDevice> GetDevices()
        {
            List<HciDevice> hciDevices = new List<HciDevice>();
            List<FtDevice> ftdiDevices = spi.GetConnectedDevices();

            HciDevice newDevice;
            foreach (FtDevice ftDevice in ftdiDevices)
            {
                // Copies the FTDI serial, product id, vendor id and description into the
                // driver-neutral HciDevice.
                newDevice = new HciDevice(ftDevice.SerialNumber, ftDevice.ProductId, ftDevice.VendorId, ftDevice.Description);
                hciDevices.Add(newDevice);
            }

            return hciDevices;
        }

        private void CheckIsOpen()
        {
            if (!setup)
            {
                // Raised for every raw write made before Open or after Close.
                throw new System.Exception("Device is not open");
            }
        }

        public override byte[] GetPacket()
        {
            uint numRead;
            // This read does not take handshakeMutex or call CheckIsOpen. The whole 20-byte buffer
            // is returned, and numRead is not examined.
            byte[] packet = new byte[20];
            spi.ReadRegister(
                SpiGrantWriteAccess,
                ref packet,
                out numRead
            );

            return packet;
        }

        public override void WriteEvent(byte[] packet)
        {
            /// Not supported for SPI
            throw new System.NotSupportedException("Writing events is not supported for SPI");
        }

        public override void WriteCmd(byte[] packet)
        {
            // The first argument is the command byte passed to WriteRaw, which writes it as the
            // register along with the packet.
            WriteRaw(0x10,
                     packet
            );
        }

        public override void WriteData(byte[] packet)
        {
            // Debug message
            string tempString = "Sending packet"; 
            // The packet is parsed on every call, even when High verbosity logging is off and the
            // result is unused.
            HciDataPacket dataPacket = HciDataPacket.Instantiate(packet);

            /// Some messages are not parsable as sdus, catch the exception.
            if (Debugging.LogLevel == LogVerbosity.High)
            {
                string message = GetDataPktDescription(dataPacket, tempString);
                Debugging.DebugEntry(message); // Debug message
            }

            // Data packets use a different command byte from WriteCmd on the same WriteRaw path.
            WriteRaw(0x11,
                     packet
            );
        }

        public override void WriteRaw(byte command,
                                      byte[] packet
        )
        {
            // The open check comes before the lock, so a closed driver throws without waiting on a
            // poll cycle.
            CheckIsOpen();
            // Holding the handshake lock keeps this write from landing between the polling
            // thread's grant write and its read.
            lock (handshakeMutex)
            {
                spi.WriteRegister(command, packet);
            }
            // Yields the rest of the time slice, which gives the polling thread a chance to take
            // the lock.
            System.Threading.Thread.Sleep(0);
        }

        public override void WriteRaw(byte[] packet)
        {
            throw new System.NotSupportedException("Raw writes without a command are not supported for SPI");
        }

        /// Read assertion message and dump into errors.log
        public void ReadAssertionMessage()
        {
            // Only FtcSpiImpl devices can read the assert message. For any other SpiDevice the
            // call does nothing.
            if (this.spi is FtcSpiImpl)
            {
                ((FtcSpiImpl)this.spi).ReadAssertMessage();
            }
        }

        /// <summary>
        /// Resets the device over the SPI interface.
        /// </summary>
        public override void Reset()
        {
            // Resetting under the lock keeps the reset from cutting into a poll or read cycle.
            lock (handshakeMutex)
            {
                spi.Reset();
            }
        }

        private void dummyEventCommand()
        {
            HciCommand(null, null, null);
        }

        /// <summary>
        /// This is where all HciEvents that the driver receives will be sent.
        /// </summary>
        /// <param name="packet"></param>
        protected override void SendPacketToEventListeners(byte[] packet)
        {
            if (packet == null) return;
            // A packet whose first byte is zero is dropped before parsing.
            if (packet[0] == 0) return;  // not an event packet
            HciEvent e = null;
            HciDataPacket datapkt = null;

            // ParsePacket fills at most the event or the data packet, and either may be null.
            ParsePacket(packet, out e, out datapkt);

            // The event is raised first, then the data handler runs, but only if a data packet was
            // parsed.
            DispatchHciEvent(packet, e, datapkt);
            DispatchHciData(packet, datapkt);
        }

        private void DispatchHciEvent(byte[] packet, HciEvent e, HciDataPacket datapkt)
        {
            if (HciEvent == null) return;

            // Logging happens before the handlers run, so the log holds the packet even if a
            // handler throws.
            LogDescription( e, datapkt );

            try
            {
                HciEvent(this, true, packet, e, datapkt);
            }
            catch (System.Exception ex) // exceptions don't propagate up through events.
            {
                // Handler exceptions are redirected here so they do not unwind the caller of
                // SendPacketToEventListeners.
                DispatchHciException(ex);
            }
        }

        private void LogDescription(HciEvent e, HciDataPacket datapkt)
        {
            if (Debugging.LogLevel != LogVerbosity.High)
                            return;

            // An event takes priority over a data packet when choosing what to log.
            if (e != null) // Debug messages
            {
                Debugging.DebugEntry("Received packet: " +
                                            e.ToString()
                );
            }
            else if (datapkt != null)
            {
                /// Some messages are not parsable as sdus, catch the exception.
                string message = "Received packet";

                string description = GetDataPktDescription(datapkt, message);
             
                Debugging.DebugEntry(description); 
            }
        }

        private string GetDataPktDescription(HciDataPacket datapkt, string message)
        {
            // If parsing throws, the method returns this empty string and the exception text is
            // logged instead.
            string description = string.Empty;

            try
            {
                L2capSdu sdu = ParseSduPacket(datapkt.GetData());

                if (sdu != null)
                {
                    description = message + ": " + sdu.ToString();
                }
                else
                {
                    // Falls back to the raw data packet's text when the payload is not an L2CAP
                    // SDU.
                    description = message + ": " + datapkt.ToString();
                }
            }
            catch (System.Exception ex)
            {
                Debugging.DebugEntry(ex.Message); // Debug message
            }

            return description;
        }

        private L2capSdu ParseSduPacket(byte[] datapkt)
        {
            L2capSdu sdu = null;

            try
            {
                sdu = L2capSduFactory.Instantiate(datapkt);
            }
            catch (System.ArgumentException)
            { }
            catch (System.Exception ex)
            {
                Debugging.DebugEntry("Note: sdu parsing failed: " + ex.Message);
            }

            return sdu;
        }

        private void DispatchHciData(byte[] packet, HciDataPacket datapkt)
        {
            // Nothing is raised when no handler is attached or the packet had no data part.
            if (HciData == null || datapkt == null) return;

            try
            {
                HciData(packet, datapkt);
            }
            catch (System.Exception ex)
            {
                DispatchHciException(ex);
            }
        }

        private void DispatchHciException(System.Exception ex)
        {
            if (HciDriverException == null) return;

            try
            {
                HciDriverException(ex);
            }
            catch (System.Exception innerEx) // last line of defense
            {
                Debugging.DebugEntry(ex.Message + " ; " + innerEx.Message);
            }
        }

        #region HciInterruptPinThread nested class
        /// <summary>
        /// Its PollInterruptPin method is the body of the polling thread that OpenSetup creates.
        /// </summary>
        public class HciInterruptPinThread
        {
            #region member variables and properties
            public const int InterruptPinTransitionTimeoutMs = 2000;

            /// <summary>
            /// Bit mask for the interrupt pin within the byte returned by GetPinStates.
            /// </summary>
            private static readonly byte spiInterruptPin = 0x10;
            private static bool interruptIsActiveLow = false;
            /// <summary>
            /// The value the masked interrupt bit has when active: the mask itself for active-high,
            /// or 0 for active-low. This is static, so it applies to every instance.
            /// </summary>
            private static byte interruptActiveState = spiInterruptPin;
            /// <summary>
            /// Bit mask for the assert pin. For example, pinStates 0x90 has this bit set, so assert
            /// is active.
            /// </summary>
            private readonly byte spiAssertPin = 0x80;

            private readonly SpiDevice spi;
            private readonly HciDriverException hciDriverException;
            private readonly SpiAssertion spiAssertionEvent;

            private readonly HciFtdiSpiDriver hciFtdiSpiDriver;

            /// <summary>
            /// The previous poll's assert state, so the assertion event fires only on a change, not
            /// on every poll.
            /// </summary>
            private bool previousIsAssertActive = false;

            private static int interruptPinThreadSleep = 1;
            /// <summary>
            /// Static, so Stop ends the loop of every polling thread, and each new PollInterruptPin
            /// call sets it back to true.
            /// </summary>
            private static bool doRun = false;

            private readonly object handshakeMutex;

            public static int InterruptPinThreadSleep
            {
                get { return HciFtdiSpiDriver.HciInterruptPinThread.interruptPinThreadSleep; }
                set { HciFtdiSpiDriver.HciInterruptPinThread.interruptPinThreadSleep = value; }
            }

            public static bool InterruptIsActiveLow
            {
                get { return HciFtdiSpiDriver.HciInterruptPinThread.interruptIsActiveLow; }
                set {
                    // Active-low means the interrupt is active when the masked bit reads 0.
                    if(value)
                    {
                        HciFtdiSpiDriver.HciInterruptPinThread.interruptActiveState = 0;
                        HciFtdiSpiDriver.HciInterruptPinThread.interruptIsActiveLow = true; 
                    }
                    else
                    {
                        HciFtdiSpiDriver.HciInterruptPinThread.interruptActiveState = spiInterruptPin;
                        HciFtdiSpiDriver.HciInterruptPinThread.interruptIsActiveLow = false;
                    }                      
                }    
            }

            #endregion
            
            public HciInterruptPinThread(HciFtdiSpiDriver hciFtdiSpiDriver,
                                         SpiDevice spi,
                                         ref HciDriverException hciDriverException,
                                         ref SpiAssertion spiAssertion,
                                         object handshakeMutex
            )
            {
                this.spi = spi;
                // Stores the delegate values passed in. Later changes to the driver's events do
                // not reach this instance.
                this.hciDriverException = hciDriverException;
                this.spiAssertionEvent = spiAssertion;
                this.hciFtdiSpiDriver = hciFtdiSpiDriver;
                this.handshakeMutex = handshakeMutex;
            }

            private void initialPollingBackoff()
            {
                int sleepInMilliseconds = 500;
                // Delays the first poll by half a second after the thread starts.
                Thread.Sleep(sleepInMilliseconds);
            }

            public void PollInterruptPin()
            {
                doRun = true;
                initialPollingBackoff();
                byte pinStates;
                bool isPinAssertActive;
                byte[] fetchedPacket;

                while (doRun && !hciFtdiSpiDriver.stopPolling)
                {
                    // Sleeps outside the lock, so writers can take handshakeMutex between polls.
                    System.Threading.Thread.Sleep(interruptPinThreadSleep);
                    try
                    {
                        lock (handshakeMutex)
                        {
                            pinStates = spi.GetPinStates();

                            isPinAssertActive = checkAssertPinAndSendEvent(pinStates);
                            // While assert is active, no interrupt is serviced. A continue inside
                            // the lock still releases it.
                            if(isPinAssertActive)
                            {
                                continue;
                            }

                            if (!isInterruptPinInActiveState(pinStates))
                            {
                                continue;
                            }
                            Debugging.DebugEntry("Got HCI interrupt");

                            // The lock is still held here, so no write can slip between the grant
                            // and the read.
                            fetchedPacket = readPacketProcedure();
                            if (fetchedPacket == null)
                            {
                                continue;
                            }

                            hciFtdiSpiDriver.AddReadPacketToQueue(fetchedPacket);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debugging.Entry(ex.Message);
                        string error = "DEVICE_NOT_FOUND";
                        // Only a device-not-found error stops polling. Other errors, including a
                        // timeout from waitForInterruptPinTransition, are reported and the loop
                        // goes on.
                        if (ex.Message.Contains(error))
                        {
                            doRun = false;
                            Debugging.Entry("ERROR! SPI POLLING TERMINATED! Was device unplugged?",
                                LogVerbosity.None);
                        }

                        if (hciDriverException != null)
                        {
                            try
                            {
                                hciDriverException(ex);
                            }
                            catch
                            {
                                // Logs the original exception's message, not the one the handler
                                // threw.
                                Debugging.Entry("hciDriverException threw an exception: " + ex.Message);
                            }
                        }
                    }
                }
            }

            public static void Stop()
            {	/// Set the static doRun bool to false thus terminating the thread
                doRun = false;
            }

            private bool checkAssertPinAndSendEvent(byte pinStates)
            {
                bool isPinAssertActive = (pinStates & spiAssertPin) == spiAssertPin;
                bool assertHasntChanged = (isPinAssertActive == previousIsAssertActive);

                // The event is raised only on a transition. For example, false then true fires it
                // with true, and a second true fires nothing.
                if (!assertHasntChanged && (spiAssertionEvent != null))
                {
                    spiAssertionEvent(isPinAssertActive);
                }

                previousIsAssertActive = isPinAssertActive;

                return isPinAssertActive;
            }

            private byte[] readPacketProcedure()
            {
                var doNotSendAnything = new byte[1];
                // Writes one zero byte to the grant register, then waits for the device to release
                // the interrupt pin before reading.
                spi.WriteRegister(SpiGrantWriteAccess, doNotSendAnything);

                try
                {
                    waitForInterruptPinTransition();
                }
                catch (TimeoutException)
                {
                    // The timeout is rethrown unchanged, so the catch in PollInterruptPin reports
                    // it and skips this read.
                    throw;
                }

                uint numRead = 0;
                byte[] packetFromSpi = new byte[SpiMaxBufferSize];
                // Reads the full mailbox size from register 0 and returns all 64 bytes without
                // checking numRead.
                spi.ReadRegister(0, ref packetFromSpi, out numRead);

                return packetFromSpi;
            }

            private bool isInterruptPinInActiveState(byte pinStates)
            {
                // Compares only the masked bit. For example, active-high with pinStates 0x10 gives
                // 0x10 == 0x10, so the interrupt is active.
                return (pinStates & spiInterruptPin) == interruptActiveState;
            }

            private void waitForInterruptPinTransition()
            {
                byte interruptPinsState = spi.GetPinStates();
                if (!isInterruptPinInActiveState(interruptPinsState))
                {
                    // If the pin has already left its active state, the read can proceed at once.
                    return;
                }

                long startTimeInTicks = DateTime.Now.Ticks;

                // Polls without sleeping while the caller holds handshakeMutex, for up to
                // InterruptPinTransitionTimeoutMs.
                while (isInterruptPinInActiveState(interruptPinsState))
                {
                    if (isTimeoutExceeded(startTimeInTicks))
                    {
                        throw new TimeoutException("HciDriver spi readPacketProcedure timed out waiting for an interrupt pin transition");
                    }

                    interruptPinsState = spi.GetPinStates();
                }
            }

            private bool isTimeoutExceeded(long startTimeInTicks)
            {
                // For example, 25,000,000 elapsed ticks gives 2500 ms, which exceeds 2000 and
                // triggers the timeout.
                return (getElapsedTimeMs(startTimeInTicks) > InterruptPinTransitionTimeoutMs);
            }

            private long getElapsedTimeMs(long startTimeInTicks)
            {
                long nowTicks = DateTime.Now.Ticks;
                long elapsedTicks = nowTicks - startTimeInTicks;
                // One tick is 100 ns, so TicksPerMillisecond is 10,000, and integer division
                // rounds down to whole milliseconds.
                long elapsedMs = elapsedTicks / System.TimeSpan.TicksPerMillisecond;
                return elapsedMs;
            }
        }

        #endregion
    }
}
