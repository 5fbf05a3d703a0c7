using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using hci_coder;
using UlpbtUtils;

namespace Ulpbt
{
	/// <summary>
	///   Driver API for for the HCI Bus.
	///   Create the driver, Open it and start communicating by subscribing to events, packets and errors.
	/// </summary>
	public abstract class HciDriver
	{
		#region [Constants]
		public const int PacketOffset = 0;

		/// <summary>
		/// AddReadPacketToQueue blocks once 2 packets are waiting, which limits how far the reader
		/// runs ahead of the listeners.
		/// </summary>
		public const int MaxPacketQueueLength = 2;
		#endregion

		#region [Abstract methods and properties]
        public abstract event HciEventHandler HciEvent;
        public abstract event HciDataHandler HciData;
        public abstract event HciCommandHandler HciCommand;
		public abstract event HciDriverException HciDriverException;

		public abstract void Open();
        public abstract void Open(string serialNumber);
        public abstract void Open(string portId, string transport);
		public abstract void Open(HciDevice device);
		public abstract void Close();
		public abstract void Reset();

		public abstract List<string> GetDevicesNames();
		public abstract List<HciDevice> GetDevices();

		public abstract byte[] GetPacket();

		public abstract void WriteCmd(byte[] packet);
		public abstract void WriteEvent(byte[] packet);
		public abstract void WriteData(byte[] packet);
		public abstract void WriteRaw(byte[] packet);
		public abstract void WriteRaw(byte command, byte[] packet);
		
		protected abstract void SendPacketToEventListeners(byte[] packet);
		#endregion

		#region [Properties]
		/// <summary>
        /// Indicating if the driver is open.
        /// </summary>
        public bool IsOpen
        {
        	set
        	{
        		isOpen = value;
        	}
        	get
        	{
        		return isOpen;
        	}
        }
		#endregion

		#region [Non-abstract methods]
		/// <summary>
		/// Default constructor.
		/// </summary>
		public HciDriver()
        {
			hciQueueHandler = new HciQueueHandler();
			// The base subscribes through the abstract event, so each subclass's event
			// implementation receives this subscription during construction.
			this.HciEvent += hciQueueHandler.OnHciEvent;
        }

        /// <summary>
        /// Reset mutex used when waiting for events.
        /// </summary>
        public void MutexReset() 
        {
            hciQueueHandler.MutexReset();
        }

		/// <summary>
		///   Blocks until the given <paramref name="eventId"/> is received on the Hci bus or if
		///   the given <paramref name="msTimeout"/> time has expired.
		/// </summary>
		/// <param name="eventId">Event's id code to wait for.</param>
		/// <param name="msTimeout">The number of milliseconds to wait, or Timeout.Infinite (-1) to wait indefinitely.</param>
		/// <param name="_event">The event received.</param>
		/// <returns>True if event is received, false otherwise.</returns>
		public virtual bool WaitForEvent(btle_event_code_t eventId, int msTimeout, out HciEvent _event)
		{
            return hciQueueHandler.WaitForEvent(eventId, msTimeout, out _event);
		}
		
		/// <summary>
		///   Blocks until the given <paramref name="packetType"/> is received on the Hci bus or if
		///   the given <paramref name="millisecondsTimeout"/> time has expired.
		/// </summary>
		/// <param name="packetType">The packet type to wait for.</param>
		/// <param name="millisecondsTimeout">The number of milliseconds to wait, or Timeout.Infinite (-1) to wait indefinitely.</param>
		/// <param name="packet">The packet received.</param>
		/// <returns>True if packet is received, false otherwise.</returns>
		public virtual bool WaitForPacketType(byte packetType, int millisecondsTimeout, out byte[] packet)
		{
            return hciQueueHandler.WaitForPacketType(packetType, millisecondsTimeout, out packet);
		}
		#endregion

		#region [Packet parsers]
		/// <summary>
		/// Parses a full packet into its components.
		/// </summary>
		/// <param name="packet">Full event packet. One packet expected only!</param>
		/// <param name="eventPacket">Partial packet parsed as an <c>Event</c>.</param>
		/// <param name="dataPacket">Partial packet parsed as a <c>DataPacket</c>.</param>
		public static void ParsePacket(byte[] packet, out HciEvent eventPacket, out HciDataPacket dataPacket)
		{
			eventPacket = null;
			dataPacket = null;
			// Byte 0 is the packet type and the rest is the payload. An empty packet throws.
			// Unknown types leave both outputs null.
			var hciPayLoad = new byte[packet.Length - 1];
			Array.Copy(packet, 1, hciPayLoad, 0, hciPayLoad.Length);

			var packetType = (HciSpiProtocolType) packet[0];
			switch (packetType)
			{
				case HciSpiProtocolType.EventPacket:
					eventPacket = HciEventFactory.Instantiate(hciPayLoad);
					break;
				case HciSpiProtocolType.DataPacket:
					dataPacket = HciDataPacket.Instantiate(hciPayLoad);
					break;
			}
		}

        #region [Member variables]
        private ConcurrentQueue<byte[]> readPacketQueue = new ConcurrentQueue<byte[]>();
        private AutoResetEvent queueNotEmptyEvent = new AutoResetEvent(false);
        private AutoResetEvent queueNotFullEvent = new AutoResetEvent(false);
		private bool isOpen;
        #endregion

		
		
		#region [Packet queue]
        /// <summary>
        /// Read a packet from the driver, should only be used from within the driver.
        /// </summary>
        /// <param name="packet"></param>
        public virtual void AddReadPacketToQueue(byte[] packet)
        {
            const int millisecondsToWait = 1000;
            // Rechecks at least once a second, so a missed signal delays the loop but does not
            // hang it.
            while (IsPacketQueueFull())
            {
                queueNotFullEvent.WaitOne(millisecondsToWait, false);
            }

            readPacketQueue.Enqueue(packet);
            // Wakes the processing thread at once rather than letting it wait out its 1 second
            // poll.
            queueNotEmptyEvent.Set();
        }
        #endregion

        #region [Process packet queue]
        /// <summary>
        /// Is the packet queue full?
        /// </summary>
        private bool IsPacketQueueFull()
        {
            return readPacketQueue.Count >= MaxPacketQueueLength;
        }

        /// <summary>
        /// Start thread for processing the packet queue.
        /// </summary>
		protected virtual void StartProcessQueueThread()
		{
			// Replacing the queue drops any packets still waiting from an earlier run.
			readPacketQueue = new ConcurrentQueue<byte[]>();
			doProcessPacketQueue = true;
			readPacketQueueThread = new Thread(ProcessReadPacketQueue);
			readPacketQueueThread.Name = "ReadPacketQueueThread";
			readPacketQueueThread.IsBackground = true;
			readPacketQueueThread.Start();
		}

        /// <summary>
        /// Stop the thread.
        /// </summary>
        protected virtual void StopProcessQueueThread()
        {
			doProcessPacketQueue = false;
			// Wakes the thread so it can see the cleared flag without waiting out its poll.
			queueNotEmptyEvent.Set();
			const int maxMsecToWait = 1000;
			if (readPacketQueueThread != null)
			{
				// Waits at most 1 second; the thread is a background thread, so it does not keep
				// the process alive.
				readPacketQueueThread.Join(maxMsecToWait);
			}
        }

        /// <summary>
        /// Thread processing the packet queue.
        /// </summary>
        private void ProcessReadPacketQueue()
        {
            const int millisecondsToWait = 1000;
			while (doProcessPacketQueue)
            {
				if (readPacketQueue.Count > 0)
				{
					byte[] packet = null;
					var ret = readPacketQueue.TryDequeue(out packet);

					if (ret)
					{
						// Signals room before dispatching, so the producer can add more while the
						// listeners run.
						queueNotFullEvent.Set();
						try
						{
							// An exception from a listener is logged and swallowed, so one bad
							// packet does not stop the loop.
							SendPacketToEventListeners(packet);
						}
						catch (Exception ex)
						{
							Debugging.Entry(ex.ToString());
						}
					}
					else
					{
						Debugging.Entry("Could not dequeue, retrying.");
					}
				}
				else
				{
					queueNotEmptyEvent.WaitOne(millisecondsToWait, false);
				}
            }
        }
		#endregion
		#endregion


		
		// ----------------------------------------- //
		#region [Other private members]

		/// <summary>
		/// Handle functionality for waiting for events.
		/// </summary>
		protected HciQueueHandler hciQueueHandler;

		#region [Packet queue]
		private bool doProcessPacketQueue;
		private Thread readPacketQueueThread;
		#endregion
		#endregion
	}
}
