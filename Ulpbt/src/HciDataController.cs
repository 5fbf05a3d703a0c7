using System;
using System.Collections.Generic;
using UlpbtUtils;
using System.Threading;
using System.Linq;

namespace Ulpbt
{
    /// <summary>
    /// Holds the arguments handed to the sending thread as one object, because
    /// ParameterizedThreadStart passes only a single parameter.
    /// </summary>
    public struct DataPacketInfo
    {
        public UInt16 ConnId { get; set; }
        public byte Pb { get; set; }
        public byte Bc { get; set; }
        public string DataPattern { get; set; }
        public int DataPktsPerEvent { get; set; }
        public bool SendMultiple { get; set; }
        public bool IsUtf8 { get; set; }
    }

    /// <summary>
    /// Sends data packets without going past the controller's packet buffer, tracks packets in
    /// flight from Number of Completed Packets events, and reports throughput on a timer.
    /// </summary>
    public class HciDataController : IHciDataComm
    {
        //--- Public properies ---
        public const int DefaultBufferSize = 9;
        public const int DefaultBufferWaitTimeoutMs = 5000;
        public const int DefaultDataThroughputEventIntervalMs = 1000;
        public int VariableLengthDataBackoffTime { get; set; }
        public int BufferWaitTimeoutMs { get; set; }
        public bool IsPacketDropCounterEnabled { get; set; }
        public byte PbFlag { get; set; }
        public int DataThroughputEventIntervalMs { get; set; }
       
        //--- Events ---
        public event SendDataPacketProgress SendDataPacketProgressEvent;
        public event EventHandler<DataThroughputEventArgs> DataThroughputUpdated;

        // Local members
        private int bufferCurrentNumDataPackets;
        private int accNumPacketsSent;
        private int numPacketsReceived;
        /// <summary>
        /// Used until a LE Read Buffer Size event replaces it with the controller's real buffer
        /// count.
        /// </summary>
        private int bufferMaxNumDataPackets = DefaultBufferSize;

        //---Threads---
        Thread variableLengthPacketsThread = null;
        /// <summary>
        /// Created unset, so a wait blocks until a Number of Completed Packets event calls Set.
        /// </summary>
        AutoResetEvent sendDataPacketMutex = new AutoResetEvent(false);
        Thread sendDataPacketThread = null;

        private int packetsReceivedCounter = 0;
        private int packetsSentCounter = 0;
        private int bytesSentCounter = 0;
        private int bytesReceivedCounter = 0;
        private bool doSendVariableLengthPackets = true;
        private bool doSendDataPacket = true;
        private HciDriver driver = null;
        private System.Threading.Timer throughputEventTimer = null;

        public HciDataController(HciDriver driver)
        {
            this.driver = driver;
            this.RegisterEventHandlers();
            IsPacketDropCounterEnabled = false;
            VariableLengthDataBackoffTime = 0;
            BufferWaitTimeoutMs = DefaultBufferWaitTimeoutMs;
            this.PbFlag = 0;
            DataThroughputEventIntervalMs = DefaultDataThroughputEventIntervalMs;
        }

        public void RegisterEventHandlers()
        {
            if (driver == null)
                return;

            // Connect handler(s) to events; we want the to process packages
            driver.HciEvent -= OnHciEvent;
            driver.HciEvent += OnHciEvent;
        }

        public void UnregisterEventHandlers()
        {
            if (driver == null)
                return;

            // Disconnect handler(s) to events
            driver.HciEvent -= OnHciEvent;
        }

        private void OnHciEvent(
            object sender,
            bool interruptTriggered,
            byte[] packet,
            HciEvent hciEvent,
            HciDataPacket datapkt)
        {
            // A single callback can carry a data packet, an event, or both; each handler ignores
            // whatever it is not given.
            this.ProcessHciData(datapkt);
            this.ProcessHciEvent(hciEvent);
        }

        private void ProcessHciData(HciDataPacket datapkt)
        {
            if (null == datapkt)
                return;

            IncrementNumPacketsReceived();
            IncrementPacketsReceivedCounter();
            IncreaseBytesReceivedCounter(datapkt.GetDataTotalLength());
        }

        private void ProcessHciEvent(HciEvent hciEvent)
        {
            // The controller's buffer count caps how many packets may be outstanding at once.
            if (hciEvent is HciLeReadBufferSizeEvent)
            {
                // Save buffer size
                HciLeReadBufferSizeEvent hevent =
                    (HciLeReadBufferSizeEvent)hciEvent;

                this.SetBufferMaxNumDataPackets(hevent.PacketBufferSize);

                return;
            }

            if (hciEvent is HciNumCompletedPacketsEvent)
            {
                HciNumCompletedPacketsEvent hevent =
                    (HciNumCompletedPacketsEvent)hciEvent;

                ushort numberOfCompletedPackets = hevent.GetNumPackets();
                // Completed packets lower the in-flight count before the waiting sender is
                // released, so its buffer check sees the freed slots.
                this.UpdateNumPacketsSent(numberOfCompletedPackets);

                // Notify send process that packet has been sent
                this.DataPacketSent();
               
                Debugging.DebugEntry("Data buffer queue length: " + GetNumPacketsSent());

                return;
            }

            //If Connection disconnects while trying to send data packets stop sending data packets
            if (hciEvent is HciLLConnectionTerminationEvent)
            {
                // Stops any sender that is waiting for buffers once the connection is gone.
                CancelSendDataPacket();
                return;
            }

            //If connection has been established, reset the the packets sent
            if(hciEvent is HciLLConnectionCreatedEvent)
            {
                // A new connection starts with nothing outstanding in the controller buffer.
                this.SetNumPacketsSent(0);
                return;
            }
        }

        /// <summary>
        /// Enables the data throughput event. Works as as a Timer Event.
        /// Every TimeInterval ms an event is raised, and the number of received data packages, sent data packages are reported. 
        /// Reports the result by invoking the event DataThroughputUpdated with DataThroughputEventArgs as argument.
        /// </summary>
        public void EnableDataThroughputEvents()
        {
            StartThroughputTimer();
            return;
        }

        /// <summary>
        /// Disables the data throughput event.
        /// The actions described in EnableDataThroughputEvent will be disabled.
        /// </summary>
        public void DisableDataThroughputEvents()
        {
            StopThroughputTimer();
            return;
        }

        public void SendDataPacket(HciDataPacket packet)
        {
            this.SendPacket(packet);
        }
        /// <summary>
        /// Method to send variable length packet.
        /// The length of the packets to be sent is defined in the list at the top of the method.
        /// The data can defined as either a string of bytes in a hex string excluding spaces between the bytes or as
        /// a ulf8 string (see http://en.wikipedia.org/wiki/UTF-8)
        /// </summary>
        private void SendVariableLengthPackets(object arguments)
        {
            DataPacketInfo packetInfo = (DataPacketInfo)arguments;
            byte[] packetLength;

            HciDataPacket hciPacket = HciDataPacket.InstantiateWithData(packetInfo.ConnId, packetInfo.Pb, packetInfo.Bc, packetInfo.IsUtf8, packetInfo.DataPattern);
            byte[] hciData = hciPacket.GetData();

            // Send a fixed length packet both as single and multiple packts, while the other sends different lengths
            if (packetInfo.SendMultiple)
            {
                // Multiple mode sends the whole pattern in every packet. The length is cast to a
                // byte, so a pattern over 255 bytes wraps, and 300 bytes would give 44.
                packetLength = new byte[1] {(byte) hciPacket.GetData().Length};
            }
            else
            {
                // Single mode cycles through these sixteen fixed lengths.
                packetLength = new byte[] {3, 6, 8, 9, 20, 2, 7, 9, 12, 11, 17, 26, 4, 10, 8, 23};
            }

            // Carries the read position in the pattern from one pass to the next, so the bytes
            // continue across packets instead of restarting.
            int indexOfData = 0;
            doSendVariableLengthPackets = true;
            // Loops until stopped, a send fails, or an exception ends it. A failure is only
            // logged.
            while (doSendVariableLengthPackets == true)
            {
                try
                {
                    this.CreateAndSendVariableLengthPackets(hciData, packetLength, ref indexOfData, packetInfo.ConnId);
                }
                catch (Exception e)
                {
                    Debugging.Entry(e.Message);
                    doSendVariableLengthPackets = false;
                }
            }
        }

        private void CreateAndSendVariableLengthPackets(byte[] dataToFillWith, byte[] packetLengths, ref int index, ushort connectionId)
        {
            int dataLengthFillUpTo = dataToFillWith.Length;

            for (int i = 0; ((i < packetLengths.Length) && (doSendVariableLengthPackets == true)); i += 1)
            {
                List<byte> packet = new List<byte>();

                //If the drop counter(packets lost) is enabled add the accNumPacketsSent as the first byte in the packet to send.
                if (IsPacketDropCounterEnabled)
                {
                    // The first byte is the running sent count modulo 256, so the receiver can
                    // spot gaps. It adds one byte on top of the listed length.
                    packet.Add((byte)(GetAccNumPacketsSent() % 256));
                }

                FillVariableLengthPacket(ref packet, dataToFillWith, ref index, packetLengths[i], dataLengthFillUpTo);

                //Send Data Packet - with the configured PB flag and BC set to 0
                HciDataPacket dataPacket = HciDataPacket.InstantiateWithData(connectionId, this.PbFlag, 0, packet.ToArray());

                bool sendOk = this.SendPacket(dataPacket);
                if (!sendOk)
                {
                    doSendVariableLengthPackets = false;
                    return;
                }

                // This sleep is to avoid packets being only send as 2-packets 
                // but also single, 3-, 4-, up to PacketsToSend packets.
                System.Threading.Thread.Sleep(VariableLengthDataBackoffTime);
            }
        }

        /// <summary>
        /// Copies packetLength bytes from the pattern, wrapping to the start at the end. For a
        /// 5-byte pattern, index 3 and length 4, it copies bytes 3, 4, 0, 1 and leaves index at 2.
        /// An empty pattern throws.
        /// </summary>
        private void FillVariableLengthPacket(ref List<byte> packetToFill, byte[] dataToFillWith, ref int index, int packetLength, int dataLength)
        {
            for (int i = 0; i < packetLength; i += 1)
            {
                if (index >= dataLength)
                {
                    index = 0; //Start from the beginning
                }

                packetToFill.Add(dataToFillWith[index++]);
            }
        }

        /// <summary>
        /// Send multiple data packets.
        /// The data can defined as either a string of bytes in a hex string excluding spaces between the bytes or as
        /// a ulf8 string (see http://en.wikipedia.org/wiki/UTF-8)
        /// </summary>
        /// <param name="dataPattern">String with data to send, either utf8 or byte array or byte</param>
        /// <param name="dataPktsPerEvent">Fixed length of the packets to send. If sendMult is false then the length varies.</param>
        /// <param name="sendMult"></param>
        public void StartSendMultiplePackets(UInt16 connId, byte pb, byte bc, string dataPattern, int dataPktsPerEvent, bool sendMult, bool isUtf8)
        {
            // Runs as a background thread, so it does not keep the process alive after the UI
            // closes.
            variableLengthPacketsThread = new Thread(new ParameterizedThreadStart(SendVariableLengthPackets));
            variableLengthPacketsThread.Name = "pts3SendVariableLengthPacketsThread";
            variableLengthPacketsThread.IsBackground = true;
            DataPacketInfo packetInfo = new DataPacketInfo();
            packetInfo.ConnId = connId;
            packetInfo.Bc = bc;
            packetInfo.Pb = pb;
            packetInfo.DataPattern = dataPattern;
            packetInfo.DataPktsPerEvent = dataPktsPerEvent;
            packetInfo.SendMultiple = sendMult;
            packetInfo.IsUtf8 = isUtf8;
            variableLengthPacketsThread.Start(packetInfo);    
        }

        public void StopSendVariableLengthPackets()
        {
            // Clearing the flag stops the loops after their current packet. The cancel below also
            // releases a sender stuck waiting for buffers.
            doSendVariableLengthPackets = false;
            Thread.Sleep(10);  //Give chance to terminate thread safely
            CancelSendDataPacket();

            if(variableLengthPacketsThread != null) 
                if(!variableLengthPacketsThread.Join(DefaultDataThroughputEventIntervalMs))
                    throw new System.ApplicationException("Error trying to stop thread that sends variable length data packets");
            
        }

        /// <summary>
        /// Sends the data packet as a thread processes. Is implemented as a thread, as the processing can take quite long time.
        /// </summary>
        /// <param name="dataPacket"></param>
        public void StartSendDataPacketThread(HciDataPacket dataPacket)
        {
            // Not a background thread, so an unfinished send can keep the process alive.
            this.sendDataPacketThread = new Thread(new ParameterizedThreadStart(SendPacket));
            this.sendDataPacketThread.Name = "SendSingleDataPacket";
            this.sendDataPacketThread.Start(dataPacket);              
        }

        public void SendDataPacketThreadJoin()
        {
            if (null == this.sendDataPacketThread)
                return;
            int TimeOutMs = DefaultDataThroughputEventIntervalMs;
            // Gives up after one second without reporting whether the thread finished.
            this.sendDataPacketThread.Join(TimeOutMs);
        }

        /// <summary>
        /// Cancels a send data packet.
        /// The thread must however be canceled separately
        /// </summary>
        public void CancelSendDataPacket()
        {
            doSendDataPacket = false;
        }

        public bool WaitDataPacketSent(int millisecondsTimeout)
        {
            // The AutoResetEvent resets itself when a wait succeeds, so one Set releases only one
            // waiter.
            return sendDataPacketMutex.WaitOne(millisecondsTimeout, false);
        }

        // Resets mutex
        public void DataPacketMutexReset()
        {
            sendDataPacketMutex.Reset();
        }

        // Sets mutex
        public void DataPacketSent()
        {
            sendDataPacketMutex.Set();
        }

        public void SetBufferMaxNumDataPackets(int numPackets)
        {
            bufferMaxNumDataPackets = numPackets;
        }

        public virtual int GetBufferMaxNumDataPackets()
        {
            return bufferMaxNumDataPackets;
        }

        public void SetNumPacketsSent(int numPackets)
        {
            bufferCurrentNumDataPackets = numPackets;
        }

        public int GetNumPacketsSent()
        {
            return bufferCurrentNumDataPackets;
        }

        public void UpdateNumPacketsSent(int numPackets)
        {
            // Completed packets are subtracted atomically, because the event thread and the send
            // thread both change this count.
            Interlocked.Add(ref bufferCurrentNumDataPackets, -numPackets);
        }

        public void IncrementNumPacketsSent()
        {
            Interlocked.Increment(ref bufferCurrentNumDataPackets);
        } 

        public void SetNumPacketsReceived(int numPackets)
        {
            numPacketsReceived = numPackets;
        }

        public int GetNumPacketsReceived()
        {
            return numPacketsReceived;
        }

        public void IncrementNumPacketsReceived()
        {
            Interlocked.Increment(ref numPacketsReceived);
        }

        public void SetAccNumPacketsSent(int numPackets)
        {
            accNumPacketsSent = numPackets;
        }

        public int GetAccNumPacketsSent()
        {
            return accNumPacketsSent;
        }


        public void IncrementAccNumPacketsSent()
        {
            Interlocked.Increment(ref accNumPacketsSent);
        }     

        /// <summary>
        /// Method to wait for data packet buffers to be available. When it is finished the data packet will be send
        /// Supports canceling the operation by setting member to doSendDataPacket to false. Otherwise it will wait
        /// in steps of DefaultDataThroughputEventIntervalMs until BufferWaitTimeoutMs is exceeded.
        /// </summary>
        private void WaitForSendBuffer()
        {
            // Blocks a new sending of a packet
            // must be canceled with a call to DataPacketSent()
            // for the next send attemt to proceed
            this.DataPacketMutexReset();

            Debugging.DebugEntry("Waiting for HCI_Num_Completed_Packets_Event");

            // Waits in one-second steps so a cancel is noticed between steps. The total starts at
            // one step, so with a 5000 ms limit the timeout fires after the fifth failed wait.
            int timeout = DefaultDataThroughputEventIntervalMs;
            int totalWaitTimeMs = timeout;
            bool ret = false;

            // Wait for response, or time out:
            while (ret == false && doSendDataPacket == true)
            {
                this.SendProgress(SendDataPacketProgressState.WaitingForMutex);

                ret = this.WaitDataPacketSent(timeout);

                totalWaitTimeMs += timeout;

                if (ret == true)
                    break;

                // Have we waited to long?
                if (totalWaitTimeMs > this.BufferWaitTimeoutMs)
                {
                    this.SendProgress(SendDataPacketProgressState.FinishedWaitingForMutexFailure);
                    throw new System.TimeoutException("No data buffers available within timeout.");
                }

                Debugging.DebugEntry("Waiting for HCI_Num_Completed_Packets_Event, " + (totalWaitTimeMs / DefaultDataThroughputEventIntervalMs).ToString() + " second(s) elapsed");
            }

            Debugging.DebugEntry(string.Format("Finished waiting ret={0}", ret));

            // Check if any buffers became available
            bool buffersAvailable = this.CheckBuffersAvailable();

            // A cancel takes precedence over a successful wait. The InvalidOperationExceptions
            // below are turned into a false return by SendPacket.
            if (doSendDataPacket == false)
            {
                this.SendProgress(SendDataPacketProgressState.FinishedWaitingForMutexFailure);
                throw new System.InvalidOperationException("Sending of data packet was aborted");
            }

            if (ret == false)
            {
                this.SendProgress(SendDataPacketProgressState.Idle);
                throw new System.InvalidOperationException("SendDataPacket exited without sending the packet!");
            }
           
            if (buffersAvailable == false)
                throw new System.InvalidOperationException("NumComplete received, but no buffer space is available!");
        }


        private void SendPacket(object packet)
        {
            try
            {
                this.SendPacket((HciDataPacket)packet);
            }
            catch (TimeoutException e)
            {
                UlpbtUtils.Debugging.Entry(e.ToString());
            }
        }

        /// <summary>
        /// Sets the cancel flag back to true on every call, so a cancel only affects a send that is
        /// already waiting.
        /// </summary>
        private bool SendPacket(HciDataPacket dataPacket)
        {
            this.doSendDataPacket = true;

            bool buffersAvailable = this.CheckBuffersAvailable();
            if (buffersAvailable == false)
            {
                try
                {
                    // Only InvalidOperationException is caught here. The TimeoutException from the
                    // wait goes to the caller.
                    this.WaitForSendBuffer();
                }

                // Interception method for when the send is canceled
                catch (InvalidOperationException e)
                {
                    UlpbtUtils.Debugging.Entry(e.ToString());
                    return false;
                }
            }

            this.SendProgress(SendDataPacketProgressState.FinishedWaitingForMutexSuccess);

            this.WriteDataPacket(dataPacket);
            return true;
        }


        private bool CheckBuffersAvailable()
        {
            int numPacketsSent = this.GetNumPacketsSent();
            int bufferMaxSize = this.GetBufferMaxNumDataPackets();
            // Free space exists while the in-flight count is below the controller buffer count,
            // for example 8 of 9.
            bool buffersAvailable = numPacketsSent < bufferMaxSize;

            return buffersAvailable;
        }


        private void SendProgress(SendDataPacketProgressState state)
        {
            if (this.SendDataPacketProgressEvent != null)
                this.SendDataPacketProgressEvent(state);
        }

        private void WriteDataPacket(HciDataPacket dataPacket)
        {
            Debugging.DebugEntry(String.Format("WRITE DATA PACKET:{0}", BitConverter.ToString(dataPacket.GetData())));

            // The in-flight count goes up before the write, so a Number of Completed Packets event
            // that answers at once cannot take it below zero.
            Interlocked.Increment(ref bufferCurrentNumDataPackets);    // update number of packets sent

            this.driver.WriteData(dataPacket.GetAsPacket());

            this.IncrementAccNumPacketsSent();
            this.IncrementPacketsSentCounter();

            this.IncreaseBytesSentCounter(dataPacket.GetDataTotalLength());

            Debugging.DebugEntry(String.Format("Data buffer queue length (+1): {0} ", GetNumPacketsSent()));
            Debugging.DebugEntry("Number of data packets sent: " + GetAccNumPacketsSent());
        }

        private void IncreaseBytesReceivedCounter(int numberOfBytes)
        {
            Interlocked.Add(ref bytesReceivedCounter, numberOfBytes);
        }

        private void IncreaseBytesSentCounter(int numberOfBytes)
        {
            Interlocked.Add(ref bytesSentCounter, numberOfBytes);
        }

        private void IncrementPacketsReceivedCounter()
        {
            Interlocked.Increment(ref packetsReceivedCounter);
        }

        private void IncrementPacketsSentCounter()
        {
            Interlocked.Increment(ref packetsSentCounter);
        }

        /// <summary>
        /// These are plain writes, not Interlocked ones, so increments made during a clear can be
        /// lost.
        /// </summary>
        private void ClearCounters()
        {
            this.bytesReceivedCounter = 0;
            this.bytesSentCounter = 0;
            this.packetsReceivedCounter = 0;
            this.packetsSentCounter = 0;
        }

        /// <summary>
        /// Starts the data throughput event. It is a timer event.
        /// Every TimeInterval ms an event is raised, and the number of received data packages, sent data packages are reported. 
        /// Reports the result by invoking the event DataThroughputUpdated with DataThroughputEventArgs as argument.
        /// </summary>
        private void StartThroughputTimer()
        {
            // A due time of 0 makes the first tick fire straight away.
            const int timerPeriodDueTimeMs = 0;

            if (this.throughputEventTimer != null)
            {
                // Reuses the existing timer and applies the current interval instead of creating a
                // second timer.
                throughputEventTimer.Change(timerPeriodDueTimeMs, this.DataThroughputEventIntervalMs);
                return;
            }
            object timerState = null;
            this.throughputEventTimer = new
               System.Threading.Timer(this.OnThroughputEventTimerTick,
                    timerState,
                    timerPeriodDueTimeMs,       // due time
                   this.DataThroughputEventIntervalMs);
        }

        /// <summary>
        /// Stop timer event that checks status for throughput
        /// </summary>
        private void StopThroughputTimer()
        {
            if (this.throughputEventTimer == null)
                return;

            this.throughputEventTimer.Dispose();
            this.throughputEventTimer = null;
        }

        /// <summary>
        /// Upon timer tick, it checks if any events has to be raised to the application by checking if anything has been received. If not just clear counters.
        /// </summary>
        /// <param name="data"></param>
        private void OnThroughputEventTimerTick(object data)
        {
            // With no subscriber the counters are never cleared, so they keep adding up until
            // someone subscribes.
            if (this.DataThroughputUpdated == null)
                return;

            // Counters are cleared every tick, so any nonzero count means traffic in this
            // interval.
            bool isReceivedEvents = (packetsReceivedCounter != 0);
            bool isSentEvents = (packetsSentCounter != 0);

            if (isReceivedEvents == false && isSentEvents == false)
            {
                // No received, and no sent. Just discard values
                this.ClearCounters();

                return;
            }

            DataThroughputEventArgs dataThroughputEvent = new DataThroughputEventArgs();
            dataThroughputEvent.DataBytesReceived = bytesReceivedCounter;
            dataThroughputEvent.DataBytesSent = bytesSentCounter;
            dataThroughputEvent.DataPacketsReceived = packetsReceivedCounter;
            dataThroughputEvent.DataPacketsSent = packetsSentCounter;
            dataThroughputEvent.TimeIntervalMs = DataThroughputEventIntervalMs;

            // Clear counters for next time interval
            this.ClearCounters();

            this.DataThroughputUpdated(this, dataThroughputEvent);
        }
    }
}
