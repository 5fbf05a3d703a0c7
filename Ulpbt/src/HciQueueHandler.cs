/*
 * Hands received HCI traffic from OnHciEvent to a caller blocked in one of the Wait methods.
 * Events go into a bounded queue that fills even while nobody waits. Data packets and other raw
 * packets sit in single slots that fill only while a wait is running. Each kind has its own
 * AutoResetEvent, set by OnHciEvent and waited on by the matching method. The three waits share
 * isCurrentlyWaiting, so either slot can fill while any of them waits.
 */
using System;
using System.Collections.Concurrent;
using System.Windows.Forms;
using hci_coder;
using System.Threading;
using UlpbtUtils;

namespace Ulpbt
{
    public class HciQueueHandler
    {
        /// <summary>
        /// WaitForEvent gives up after this many non-matching events that were not already queued
        /// when it started.
        /// </summary>
        private const int RETRY_COUNT = 10;
        /// <summary>
        /// Cap on queued events; past it the oldest are dropped, so the 33rd enqueue removes the
        /// first.
        /// </summary>
        private const int MAX_PENDING_EVENTS = 32;
        /// <summary>
        /// Events in arrival order, kept also while nobody waits, so a reply that comes before
        /// WaitForEvent is entered is not lost.
        /// </summary>
        private ConcurrentQueue<HciEvent> pendingEvents = new ConcurrentQueue<HciEvent>();
        /// <summary>
        /// Single slots, overwritten by each arrival; a later arrival replaces one not yet read.
        /// </summary>
        private byte[] currentData;
        private bool isCurrentlyWaiting = false;
        HciDataPacket currentDataPacket;
        /// <summary>
        /// An AutoResetEvent releases one wait per Set and then clears. A Set with no waiter stays
        /// pending until the next wait.
        /// </summary>
        AutoResetEvent packetTypeMutex = new AutoResetEvent(false);
        AutoResetEvent eventTypeMutex = new AutoResetEvent(false);
        AutoResetEvent dataPacketMutex = new AutoResetEvent(false);

        public HciQueueHandler()
        {
        }

        /// <summary>
        /// Clears pending signals left by earlier arrivals. Events already in pendingEvents and the
        /// stored slots are kept.
        /// </summary>
        public void MutexReset()
        {
            packetTypeMutex.Reset();
            eventTypeMutex.Reset();
            dataPacketMutex.Reset();
        }

        /// <summary>
        /// Dequeues until an event with eventId turns up; wrong events are discarded. On an empty
        /// queue it blocks for up to millisecondsTimeout, and each wake restarts that wait, so the
        /// timeout bounds each gap between arrivals, not the whole call. Example: with 3 unrelated
        /// events already queued, those 3 use up staleCount, and 10 more wrong events exhaust the
        /// retries, returning false.
        /// </summary>
        public bool WaitForEvent(btle_event_code_t eventId, int millisecondsTimeout, out HciEvent _event)
        {
            bool eventReceived = false;
            _event = null;
            isCurrentlyWaiting = true;
            int retryCount = RETRY_COUNT;
            // Wrong events queued before the wait count against no retry.
            int staleCount = pendingEvents.Count;
            while (retryCount > 0 && !eventReceived)
            {
                HciEvent hciEvent;
                if (!pendingEvents.TryDequeue(out hciEvent))
                {
                    Debugging.DebugEntry(string.Format("Waiting for event packet. Timeout is {0}ms",millisecondsTimeout));
                    bool packetReceived = eventTypeMutex.WaitOne(millisecondsTimeout, false);
                    Debugging.DebugEntry(string.Format("Finished waiting for event packet. PacketReceived:{0}", packetReceived));
                    if (!packetReceived)
                    {
                        eventReceived = false;
                        _event = null;
                        break;
                    }
                    continue;
                }
                if (hciEvent.GetEventId() == eventId)
                {
                    _event = hciEvent;
                    eventReceived = true;
                }
                else
                {
                    if (staleCount > 0)
                    {
                        staleCount--;
                    }
                    else
                    {
                        retryCount--;
                    }
                    Debugging.DebugEntry(string.Format("Wrong event code! Got event {0} wanted {1}",hciEvent.GetEventId().ToString(),eventId.ToString()));
                    Debugging.DebugEntry(string.Format("Did not get wanted event. Retrycount {0}", retryCount));
                }
            }
            isCurrentlyWaiting = false;
            return eventReceived;
        }

        /// <summary>
        /// Returns true whenever the signal came within the timeout, even if no data packet was
        /// stored; dataPacket is then null. The slot is not cleared after it is read.
        /// </summary>
        public bool WaitDataPacket(int millisecondsTimeout, out HciDataPacket dataPacket)
        {
            bool dataPacketReceived = false;
            dataPacket = null;

            isCurrentlyWaiting = true;
            Debugging.DebugEntry(string.Format("Waiting for dataPacketMutex in({0}) ms", millisecondsTimeout));
            dataPacketReceived = dataPacketMutex.WaitOne(millisecondsTimeout, false);
            Debugging.DebugEntry("Finished waiting for dataPacketMutex");
            if (dataPacketReceived && currentDataPacket != null)
            {
                dataPacket = currentDataPacket;
            }
            else
            {
                dataPacket = null;
            }
            isCurrentlyWaiting = false;
            return dataPacketReceived;
        }

        /// <summary>
        /// Compares the first byte of the stored raw packet with packetType. If they differ, the
        /// call returns false and the signal is already used up.
        /// </summary>
        public bool WaitForPacketType(byte packetType, int millisecondsTimeout, out byte[] packetData)
        {
            bool packetReceived = false;
            packetData = null;
            isCurrentlyWaiting = true;
            Debugging.DebugEntry(string.Format("Waiting for packetTypeMutex in({0}) ms", millisecondsTimeout));
            packetReceived = packetTypeMutex.WaitOne(millisecondsTimeout, false);
            if (packetReceived && currentData != null)
            {
                if (packetType == currentData[0])
                {
                    packetData = currentData;
                }
                else
                {
                    packetReceived = false;
                }
            }
            isCurrentlyWaiting = false;
            return packetReceived;
        }

        /// <summary>
        /// Ignores calls with interruptTriggered false and packets of 2 bytes or fewer. Parsed
        /// events are always queued. Otherwise, only while a wait is running, a data packet fills
        /// the data slot and anything else fills the raw slot. Thread.Sleep(0) gives up the rest of
        /// the time slice after each Set, so the released waiter can run.
        /// </summary>
        public void OnHciEvent(Object sender, 
                                        bool interruptTriggered, 
                                        byte[] packet,
                                        HciEvent hciEvent, 
                                        HciDataPacket datapkt)
        {
            if (!interruptTriggered)
            {
                return;
            }
            if (packet.Length <= 2)
            {
                return;
            }

            if (hciEvent!=null)
            {
                pendingEvents.Enqueue(hciEvent);
                HciEvent dropped;
                // Trims from the front, so the newest events are kept.
                while (pendingEvents.Count > MAX_PENDING_EVENTS && pendingEvents.TryDequeue(out dropped))
                {
                }
                eventTypeMutex.Set();
                Thread.Sleep(0);
            }
            else if (!isCurrentlyWaiting)
            {
                return;
            }
            else if (datapkt!=null)
            {
                currentDataPacket = datapkt;
                dataPacketMutex.Set();
                Thread.Sleep(0);
            }
            else
            {
                currentData = packet;
                packetTypeMutex.Set();
                Thread.Sleep(0);
            }

        }

    }
}
