using System;
using System.Windows.Forms;
using hci_coder;
using System.Threading;
using UlpbtUtils;

namespace Ulpbt
{
    public class HciQueueHandler
    {
        private const int RETRY_COUNT = 10;
        private byte[] currentData;
        private object eventLock = new object();
        private bool isCurrentlyWaiting = false;
        private HciEvent _currentHciEvent=null;
        HciDataPacket currentDataPacket;
        AutoResetEvent packetTypeMutex = new AutoResetEvent(false);
        AutoResetEvent eventTypeMutex = new AutoResetEvent(false);
        AutoResetEvent dataPacketMutex = new AutoResetEvent(false);

        private HciEvent currentHciEvent
        {
            get
            {
                return _currentHciEvent;
            }
            set
            {
                Monitor.Enter(eventLock);
                try {
                    _currentHciEvent = value;
                }
                finally
                {
                    Monitor.Exit(eventLock);
                }
            }
        }

        public HciQueueHandler()
        {
        }

        public void MutexReset()
        {
            packetTypeMutex.Reset();
            eventTypeMutex.Reset();
            dataPacketMutex.Reset();
        }

        public bool WaitForEvent(btle_event_code_t eventId, int millisecondsTimeout, out HciEvent _event)
        {
            bool eventReceived = false;
            _event = null;
            isCurrentlyWaiting = true;
            int retryCount = RETRY_COUNT;
            while (retryCount > 0 && !eventReceived)
            {
                Debugging.DebugEntry(string.Format("Waiting for event packet. Timeout is {0}ms",millisecondsTimeout));
                bool packetReceived = eventTypeMutex.WaitOne(millisecondsTimeout, false);
                Debugging.DebugEntry(string.Format("Finished waiting for event packet. PacketReceived:{0}", packetReceived));
                if (!packetReceived || currentHciEvent == null)
                {
                    eventReceived = false;
                    _event = null;
                    break;
                }
                if (currentHciEvent.GetEventId() == eventId)
                {
                    
                    Monitor.Enter(eventLock);
                    try
                    {
                        _event = currentHciEvent;
                        currentHciEvent = null;
                        eventReceived = true;
                    }
                    finally
                    {
                        Monitor.Exit(eventLock);
                    }
                    
                }
                else
                {
                    retryCount--;
                    Debugging.DebugEntry(string.Format("Wrong event code! Got event {0} wanted {1}",currentHciEvent.GetEventId().ToString(),eventId.ToString()));
                    Debugging.DebugEntry(string.Format("Did not get wanted event. Retrycount {0}", retryCount));
                }
            }
            isCurrentlyWaiting = false;
            return eventReceived;
        }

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

        public void OnHciEvent(Object sender, 
                                        bool interruptTriggered, 
                                        byte[] packet,
                                        HciEvent hciEvent, 
                                        HciDataPacket datapkt)
        {
            if (!isCurrentlyWaiting)
            {
                return;
            }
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
                currentHciEvent = hciEvent;
                eventTypeMutex.Set();
                Thread.Sleep(0);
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
