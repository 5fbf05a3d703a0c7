/*
 * Hands packets from the receive callback hciCom_hciEvent to waiting callers. Each arrival goes
 * into one of three single slots, for events, data packets and other raw packets. The matching
 * AutoResetEvent is then set, releasing one waiter in WaitForEvent, WaitDataPacket or
 * WaitForPacketType. A slot holds only the latest arrival, so one not read before the next arrives
 * is overwritten. MutexReset clears pending signals, so a wait begun afterwards sees only new
 * arrivals.
 */
using System;
using System.Threading;

namespace Ulpbt
{
    public class HciQueueHandlerThread
    {
        #region Members
        /// <summary>
        /// Number of mismatched events WaitForEvent tolerates before giving up.
        /// </summary>
        private const int RETRY_COUNT = 10;

        private byte[] currentData;
        private object eventLock = new object();
        private HciEvent _currentHciEvent;
        private HciDataPacket currentDataPacket;
        AutoResetEvent packetTypeMutex = new AutoResetEvent(false);
        AutoResetEvent eventTypeMutex = new AutoResetEvent(false);
        AutoResetEvent dataPacketMutex = new AutoResetEvent(false);

        #endregion

        #region Properties
        /// <summary>
        /// Locked because the callback thread writes this slot while waiting threads read and clear
        /// it.
        /// </summary>
        private HciEvent currentHciEvent {
            get {                
                lock (eventLock) {
                    return _currentHciEvent;
                }                
            }
            set {
                lock (eventLock) {
                    _currentHciEvent = value;
                }
            }
        }
        #endregion

        #region Methods
        public HciQueueHandlerThread() { 
        }

        public void MutexReset()
        {
            packetTypeMutex.Reset();
            eventTypeMutex.Reset();
            dataPacketMutex.Reset();
        }

        /// <summary>
        /// Each try waits up to millisecondsTimeout, so the total can reach ten timeouts. A timeout
        /// or an empty slot ends the wait at once with false, and ten non-matching events in a row
        /// also give false.
        /// </summary>
        public bool WaitForEvent(hci_coder.btle_event_code_t eventId, int millisecondsTimeout, out HciEvent _event)
        {            
            bool retVal = false;
            _event = null;
            int tmpMsTimeout = RETRY_COUNT;
            while (tmpMsTimeout > 0 && !retVal)
            {
                UlpbtUtils.Debugging.DebugEntry(String.Format("Waiting for any eventTypeMutex in({0}) ms", millisecondsTimeout));

                bool eventRet = eventTypeMutex.WaitOne(millisecondsTimeout, false);
                UlpbtUtils.Debugging.DebugEntry(String.Format("Finished waiting for eventTypeMutex: {0}", eventRet));
                if (eventRet && currentHciEvent != null)
                {
                    if (currentHciEvent.GetEventId() != eventId)
                    {
                        UlpbtUtils.Debugging.DebugEntry(String.Format("Wrong event code! Got event {0} wanted {1}",
                            currentHciEvent.GetEventId().ToString(), eventId.ToString()));
                    }

                    HciEvent matched = null;
                    // The event is claimed under the lock and the slot cleared, so it cannot be
                    // returned twice; a non-matching event stays in the slot, but its signal has
                    // been used up.
                    lock (eventLock)
                    {
                        HciEvent candidate = currentHciEvent;
                        if (candidate != null && candidate.GetEventId() == eventId)
                        {
                            matched = candidate;
                            currentHciEvent = null;
                        }
                    }

                    if (matched != null)
                    {
                        _event = matched;
                        retVal = true;
                    }     
                    else 
                    {
                        tmpMsTimeout--;
                        UlpbtUtils.Debugging.DebugEntry(String.Format("Did not get wanted event. Retrycount {0}", tmpMsTimeout));
                    }                                   
                }
                else
                {
                    retVal = false;
                    _event = null;
                    break;
                }
            }
            return retVal;
        }


        /// <summary>
        /// The result only reports whether the signal came. The slot is never cleared, so the out
        /// value is the latest stored packet, or null if none has arrived.
        /// </summary>
        public bool WaitDataPacket(int millisecondsTimeout, out HciDataPacket dataPacket)
        {
            bool retVal = false;
            dataPacket = null;
            UlpbtUtils.Debugging.DebugEntry(String.Format("Waiting for dataPacketMutex in({0}) ms", millisecondsTimeout));
            retVal = dataPacketMutex.WaitOne(millisecondsTimeout, false);
            UlpbtUtils.Debugging.DebugEntry(String.Format("Finished waiting for dataPacketMutex"));
            if (retVal && currentDataPacket != null)
            {
                dataPacket = currentDataPacket;
            }
            else
            {
                dataPacket = null;
            }
            return retVal;
        }

        public bool WaitForPacketType(byte packetType, int millisecondsTimeout, out byte[] packetData)
        {
            bool ret = false;
            packetData = null;

            UlpbtUtils.Debugging.DebugEntry(String.Format("Waiting for packetTypeMutex in({0}) ms", millisecondsTimeout));

            ret = packetTypeMutex.WaitOne(millisecondsTimeout, false);

            if (ret && currentData != null)
            {
                // The first byte of the raw packet is taken as its packet type; a mismatch returns
                // false and leaves the packet in the slot.
                if (packetType == currentData[0])
                {
                    packetData = currentData;
                }
                else
                {
                    ret = false;
                }
            }
                   
            return ret;
        }

        public void hciCom_hciEvent(object sender, bool interruptTriggered, byte[] packet, HciEvent hciEvent, HciDataPacket datapkt)
        {
            // Packets of two bytes or fewer, or not from an interrupt, are ignored. A parsed event
            // takes priority over a data packet, and only input that is neither is stored as raw
            // data for WaitForPacketType.
            if (interruptTriggered && packet.Length > 2)
            {
                if (hciEvent != null)
                {
                    //Store the received event in a tmp variable that can be read later
                    currentHciEvent = hciEvent;
                    eventTypeMutex.Set();
                    // Sleep(0) gives up the rest of the time slice, so a released waiter can run.
                    Thread.Sleep(0);
                    return;
                }
                else if (datapkt != null)
                {
                    //Store the received data in a tmp variable that can be read later
                    currentDataPacket = datapkt;
                    dataPacketMutex.Set();
                    Thread.Sleep(0);
                    return;
                }
                currentData = packet;
                packetTypeMutex.Set();
                Thread.Sleep(0);
            }
        }
        #endregion

    }
}
