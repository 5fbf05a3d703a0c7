/*
 * Sends HCI data packets through an HciDriver while keeping to the controller's buffer limit. A
 * send writes at once when the driver's outstanding count is below its maximum. Otherwise it
 * blocks on the driver's sendDataPacketMutex until Pts3DataPacketSent signals it or
 * CancelSendDataPacket clears the send flag. A background thread can also stream packets cut from
 * a repeating data pattern through the same blocking send, pausing between packets, until
 * Pts3StopSendDatapacketVariableLength stops it. The two run flags and the streaming thread field
 * are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Ulpbt
{    
    public class BackwardComp : IHciDataComm
    {
        public event SendDataPacketProgress SendDataPacketProgressEvent;

        /// <summary>
        /// Cleared by CancelSendDataPacket to end a wait in WaitForSendBuffer. Each call to
        /// Pts3SendDatapacket sets it back to true, so a cancel only affects a send that is already
        /// in progress.
        /// </summary>
        private static bool doSendDataPacket = true;
        /// <summary>
        /// Keeps the streaming loop running; it is cleared by the stop method, by a failed send or
        /// by an exception in the streaming thread.
        /// </summary>
        private static bool pts3DoSendVariableLengthPackets = true;

        /// <summary>
        /// When set, each variable length data packet starts with a counter byte used to detect dropped packets
        /// </summary>
        public bool debugEnablePacketDropCounter { get; set; }

        /// <summary>
        /// Packet boundary flag used for the variable length data packets
        /// </summary>
        public byte pbFlag;

        private static Thread pts3SendVariableLengthPacketsThread = null;

        private Thread sendDataPacketThread;

        /// <summary>
        /// How many ms to sleep between each variable length data packet
        /// </summary>
        private int variableLengthDataBackoffTime;

        #region Properties
        /// <summary>
        /// Pause in milliseconds between streamed packets, read and written under
        /// dataBackOffTimeLock.
        /// </summary>
        public int VariableLengthDataBackoffTime
        {
            get {
                lock(dataBackOffTimeLock)
                {
                    return variableLengthDataBackoffTime;
                }                
            }
            set {
                lock(dataBackOffTimeLock)
                {
                    variableLengthDataBackoffTime = value;
                }
            }
        }

        #endregion

        #region Members
        private object dataBackOffTimeLock = new object();
        private HciDriver driver;
        #endregion

        #region Methods
        public BackwardComp(HciDriver driver)
        {
            this.driver = driver;
            this.debugEnablePacketDropCounter = false;
        }
        /// <summary>
        /// Goes through the same blocking path, so it can block until buffer space is freed; the
        /// success result is discarded.
        /// </summary>
        public void SendDataPacket(HciDataPacket packet)
        {
            Pts3SendDatapacket(packet);
        }

        /// <summary>
        /// Object-typed overload that matches the thread start signature used by
        /// StartSendDataPacketThread; the argument must be an HciDataPacket or the cast throws.
        /// </summary>
        public void Pts3SendDatapacket(object packet)
        {
            Pts3SendDatapacket((HciDataPacket)packet);
        }

        /// <summary>
        /// Returns false only when the wait for buffer space ended with the send flag cleared;
        /// every other path returns true unless the no-space exception below is thrown.
        /// </summary>
        public bool Pts3SendDatapacket(HciDataPacket dataPacket)
        {
            bool retVal = true;
            doSendDataPacket = true;

            int numPacketsSent = driver.GetNumPacketsSent();
            int dataBufferMaxNumDataPackets = driver.GetBufferMaxNumDataPackets();
            // With a maximum of 8 and 8 packets outstanding the buffer is full and the call waits;
            // with 5 outstanding it writes at once.
            bool bufferSpaceAvailable = (numPacketsSent < dataBufferMaxNumDataPackets);
            if (bufferSpaceAvailable) //Space in buffer
            {
                //Write
                WriteDataPacket(dataPacket);
            }
            else //No space, wait for event that there is room in the buffer
            {
                // Clears any earlier signal first, so a stale Set does not end the coming wait
                // immediately.
                DataPacketMutexReset();

                UlpbtUtils.Debugging.Entry(String.Format("Buffer space available before wait: {0}", (dataBufferMaxNumDataPackets - numPacketsSent)));

                //Wait
                bool ret = WaitForSendBuffer();

                // Counts are read again because the wait only shows that a completion was
                // signalled, not that a slot is now free.
                numPacketsSent = driver.GetNumPacketsSent();
                dataBufferMaxNumDataPackets = driver.GetBufferMaxNumDataPackets();
                bool bufferSpaceAvailableAfterWait = (numPacketsSent < dataBufferMaxNumDataPackets);
                UlpbtUtils.Debugging.Entry(String.Format("Buffer space available after wait: {0}", (dataBufferMaxNumDataPackets - numPacketsSent)));
                if (ret && bufferSpaceAvailableAfterWait)
                {
                    sendDataPacketProgress(SendDataPacketProgressState.FinishedWaitingForMutexSuccess);
                    //Write
                    WriteDataPacket(dataPacket);
                }
                else if (ret && !bufferSpaceAvailableAfterWait)
                {
                    // A signalled wait is expected to mean the outstanding count has dropped below
                    // the maximum; if it has not, the send throws instead of writing past the
                    // buffer limit.
                    throw new Exception("Num complete mutex has been set, but no buffer space is available!");
                }
                else //Failed, timeout
                {
                    // WaitForSendBuffer returns false only once the send flag is cleared, so this
                    // is the cancel path; the Idle branch is reached only if another call set the
                    // flag true again before this check.
                    if (!doSendDataPacket)
                    {
                        sendDataPacketProgress(SendDataPacketProgressState.FinishedWaitingForMutexFailure);
                        UlpbtUtils.Debugging.Entry("Sending of data packet aborted");
                        retVal = false;
                    }
                    else
                    {
                        sendDataPacketProgress(SendDataPacketProgressState.Idle);
                        UlpbtUtils.Debugging.Entry(String.Format("Warning: SendDataPacket exited without sending the packet! (ret={0}, bufferAvailable={1})", ret.ToString(), bufferSpaceAvailable.ToString()));
                    }
                }
            }
            return retVal;
        }

        private void sendDataPacketProgress(SendDataPacketProgressState state)
        {
            if(SendDataPacketProgressEvent != null)
            {
                SendDataPacketProgressEvent(state);
            }
        }

        /// <summary>
        /// Writes the packet and bumps both driver counters: the outstanding count that is compared
        /// against the buffer maximum, and the running total that also feeds the packet drop
        /// counter byte.
        /// </summary>
        private void WriteDataPacket(HciDataPacket dataPacket)
        {
            UlpbtUtils.Debugging.Entry(String.Format("WRITE DATA PACKET:{0}", BitConverter.ToString(dataPacket.GetData())));
            driver.WriteRaw(17, dataPacket.GetAsPacket());
            driver.IncrementNumPacketsSent();
            driver.IncrementAccNumPacketsSent();
            UlpbtUtils.Debugging.Entry(String.Format("Data buffer queue length (+1): {0} ", driver.GetNumPacketsSent()));
            UlpbtUtils.Debugging.Entry("Number of data packets sent: " + driver.GetAccNumPacketsSent());
        }
        private bool WaitForSendBuffer()
        {
            UlpbtUtils.Debugging.Entry("Waiting for HCI_Num_Completed_Packets_Event");

            // Waits in 1000 ms slices so a cancel is noticed within about a second; there is no
            // overall limit, so without a signal or a cancel this loop keeps going.
            int waitPerIt = 1000;
            int Total = waitPerIt;
            bool ret = false;
                                    
            //Repeat until hci_num_completed_event mutex  is signalled or DataPacketSent() is called.
            while (!ret && doSendDataPacket)
            {
                // The progress event is raised again on every slice, not just once per wait.
                sendDataPacketProgress(SendDataPacketProgressState.WaitingForMutex);
                ret = WaitDataPacketSent(waitPerIt);                

                Total += waitPerIt;
                if (!ret)
                {
                    UlpbtUtils.Debugging.Entry(String.Format("Waiting for HCI_Num_Completed_Packets_Event, {0} second(s) elapsed", (Total/1000).ToString()));
                }
            }
            UlpbtUtils.Debugging.Entry(String.Format("Finished waiting ret={0}", ret));

            return ret;
        }

        /// <summary>
        /// The pattern string is turned into bytes by building one HciDataPacket with the given
        /// encoding; rounds of packets are then sent until the run flag clears.
        /// </summary>
        private void Pts3StartSendDatapacketVariableLengthThread(object _arguments)
        {
            Pts3StartSendDatapacketVariableLengthArgument arguments = (Pts3StartSendDatapacketVariableLengthArgument)_arguments;
            byte[] single_packet_lengths;
            HciDataPacket dataPacket = HciDataPacket.InstantiateWithData(arguments.connId,
                        arguments.pb, arguments.bc, arguments.isUtf8, arguments.dataPattern);

            byte[] dataPattern_bytes = dataPacket.GetData();

            // With sendMult a single length is used, the whole pattern length cast to byte, so a
            // 300-byte pattern gives 44-byte packets; otherwise the fixed list of lengths is
            // cycled in order.
            if (arguments.sendMult)
            {
                //multiple packets per event (on chunk each)
                single_packet_lengths = new byte[]{(byte)dataPacket.GetData().Length};
            }
            else 
            {
                //single packet per event (all are specified in the chunk)
                single_packet_lengths = new byte[]{ 3, 6, 8, 9, 20, 2, 7, 9, 12, 11, 17, 26, 4, 10, 8, 23 };
            }

            // The pattern position survives across rounds, so consecutive packets continue the
            // pattern instead of restarting it.
            int index = 0;
            pts3DoSendVariableLengthPackets = true;
            while (pts3DoSendVariableLengthPackets)
            {
                try
                {
                    createAndSendVariableLengthPackets(dataPattern_bytes, single_packet_lengths, ref index, arguments.connId);
                }
                catch (Exception ex)
                {
                    // Any failure, such as the no-space exception, is logged and ends streaming
                    // rather than ending the thread with an unhandled exception.
                    UlpbtUtils.Debugging.Entry(ex.Message);
                    pts3DoSendVariableLengthPackets = false;
                }
            }
        }

        private void createAndSendVariableLengthPackets(byte[] dataToFillWith, byte[] packetLengths, ref int index, UInt16 connectionId)
        {
            int dataLength = dataToFillWith.Length;
            // The run flag is also checked per packet, so a stop takes effect partway through a
            // round.
            for (int packetIndex = 0; packetIndex < packetLengths.Length && pts3DoSendVariableLengthPackets; packetIndex++)
            {
                //What data to fill into a packet
                List<byte> packetData = new List<byte>();
                //Used to check for dropped datapackets
                if (debugEnablePacketDropCounter)
                {
                    // The counter byte is the running total modulo 256 (300 sent gives 44) and
                    // goes before the payload, making each packet one byte longer than its listed
                    // length.
                    packetData.Add((byte)(driver.GetAccNumPacketsSent() % 256));
                }
                //put data into packet
                fillVariableLengthDataPacket(ref packetData, dataToFillWith, ref index, packetLengths[packetIndex], dataLength);
                // Every streamed packet uses the public pbFlag and a broadcast flag of 0; the pb
                // and bc given to the start method only go into the packet used to get the pattern
                // bytes.
                HciDataPacket packet = HciDataPacket.InstantiateWithData(connectionId, pbFlag, 0, packetData.ToArray());
                //send packet
                bool ret = Pts3SendDatapacket(packet);
                if (!ret)
                {
                    //cancel/eror happened
                    pts3DoSendVariableLengthPackets = false;
                    return;
                }
                // Sleeping between packets spaces the writes; a value of 0 only yields the thread.
                Thread.Sleep(variableLengthDataBackoffTime);
            }
        }
        /// <summary>
        /// Appends packetLength bytes and wraps index to 0 at the end of the pattern. With a 5-byte
        /// pattern, index 3 and length 4, it takes bytes 3, 4, 0, 1 and leaves index at 2. An empty
        /// pattern with a nonzero length throws on the first read.
        /// </summary>
        private void fillVariableLengthDataPacket(ref List<byte> packetToFill, byte[] dataToFillWith, ref int index,
            int packetLength, int dataLength)
        {                       
            int pl_index = 0;

            //Then run fill up the datapacket with it
            while (pl_index < packetLength)
            {
                if (index >= dataLength) index = 0;

                packetToFill.Add(dataToFillWith[index++]);

                pl_index++;
            }
        }

        public void Pts3StartSendDatapacketVariableLength(UInt16 connId, byte pb, byte bc,
            string dataPattern, int dataPktsPerEvent, bool sendMult, bool isUtf8)
        {

            // Each start replaces the static thread reference, so the stop method joins only the
            // most recent thread; as a background thread it does not keep the process alive.
            pts3SendVariableLengthPacketsThread = new Thread(Pts3StartSendDatapacketVariableLengthThread);
            pts3SendVariableLengthPacketsThread.Name = "pts3SendVariableLengthPacketsThread";
            pts3SendVariableLengthPacketsThread.IsBackground = true;
            Pts3StartSendDatapacketVariableLengthArgument arguments = new Pts3StartSendDatapacketVariableLengthArgument() {
                connId = connId,
                bc = bc,
                pb = pb,
                dataPattern = dataPattern,
                dataPktsPerEvent = dataPktsPerEvent,
                sendMult = sendMult,
                isUtf8 = isUtf8
            };

            pts3SendVariableLengthPacketsThread.Start(arguments);
        }

        /// <summary>
        /// Clears the loop flag before cancelling, so a send released from its wait does not lead
        /// to another packet. It then allows up to 1000 ms for the thread to exit and throws if it
        /// has not.
        /// </summary>
        public void Pts3StopSendDatapacketVariableLength()
        {
            pts3DoSendVariableLengthPackets = false;

            //Stop waiting for sendPacket to be done
            Thread.Sleep(10);
            CancelSendDataPacket();
            if (pts3SendVariableLengthPacketsThread != null && !pts3SendVariableLengthPacketsThread.Join(1000))
            {
                throw new ApplicationException("Error trying to stop thread that sends variable length data packets");
            }
        }

        private struct Pts3StartSendDatapacketVariableLengthArgument
        {
            public UInt16 connId;
            public byte pb;
            public byte bc;
            public string dataPattern;
            public int dataPktsPerEvent;
            public bool sendMult;
            public bool isUtf8;
        }

        /// <summary>
        /// Runs a single send on its own thread; SendDataPacketThreadJoin may only be called after
        /// this, because the thread field is null until then.
        /// </summary>
        public void StartSendDataPacketThread(HciDataPacket dataPacket)
        {
            sendDataPacketThread = new Thread(Pts3SendDatapacket);
            sendDataPacketThread.Name = "SendSingleDataPacket";
            sendDataPacketThread.Start(dataPacket);
        }

        public void SendDataPacketThreadJoin()
        {
            sendDataPacketThread.Join();
        }

        public void CancelSendDataPacket()
        {
            doSendDataPacket = false;
        }

        public bool WaitDataPacketSent(int millisecondsTimeout)
        {
            // Blocks up to the timeout on the driver's handle and returns true only if it was
            // signalled.
            return driver.sendDataPacketMutex.WaitOne(millisecondsTimeout, false);
        }

        public void DataPacketMutexReset()
        {
            driver.sendDataPacketMutex.Reset();
        }

        public void Pts3DataPacketSent()
        {
            // Signalling wakes a send blocked in WaitForSendBuffer, which then rechecks the
            // driver's counts.
            driver.sendDataPacketMutex.Set();
        }

        public void DataPacketSent()
        {
            Pts3DataPacketSent();
        }

        #endregion
    }
}
