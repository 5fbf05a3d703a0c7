/*
 * Adapts an ACI link (IAciDriver) to the HciDriver interface. Outgoing HCI commands, events and
 * data get a one-byte type prefix and are written to the link. Incoming link packets are added to
 * the base class read queue and later handed to SendPacketToEventListeners, which parses them and
 * raises the HCI events. Open(string) subscribes to the link's events and starts the queue thread
 * once, and Close undoes that. IsOpen follows the link's reported state, not the Open and Close
 * calls.
 */
using System;
using System.Collections.Generic;
using Ulpbt;
using Ulpbt.Aci;
using UlpbtUtils;

namespace Ulpbt
{
	public class HciAciDriver : HciDriver
	{
		private event HciEventHandler hciEvent;
		public override event HciEventHandler HciEvent
		{
			add { hciEvent += value; }
			remove { hciEvent -= value; }
		}
		
		private event HciCommandHandler hciCommand;
		public override event HciCommandHandler HciCommand
		{
			add { hciCommand += value; }
			remove { hciCommand -= value; }
		}
		
		private event HciDataHandler hciData;
		public override event HciDataHandler HciData
		{
			add { hciData += value; }
			remove { hciData -= value; }
		}
		
		private event HciDriverException hciDriverException;
		public override event HciDriverException HciDriverException
		{
			add { hciDriverException += value; }
			remove { hciDriverException -= value; }
		}
		
		private IAciDriver aciDriver;
		private bool setupDone;

		public HciAciDriver( IAciDriver aciDriver )
		{
			this.aciDriver = aciDriver;
		}
		
		~HciAciDriver()
		{
			if (IsOpen)
			{
				aciDriver.Close();
			}
		}
		
		#region Opening, closing and resetting the HciDriver
		/// <summary>
		/// The setupDone guard keeps repeated opens from starting a second queue thread or
		/// subscribing the handlers twice, which would deliver each packet twice. Close clears the
		/// flag.
		/// </summary>
		private void openSetup()
		{
			if (setupDone)
			{
				return;
			}
			setupDone = true;

			StartProcessQueueThread();

			aciDriver.PacketReceivedEvent += HciAciDriver_PacketReceivedEvent;
			aciDriver.StateChangedEvent += HciAciDriver_StateChangedEvent;
			aciDriver.ExceptionOccuredEvent += HciAciDriver_ExceptionOccuredEvent;
		}

		public override void Open()
		{
			throw new NotImplementedException();
		}
		
		/// <summary>
		/// A second call while already open does nothing. IsOpen becomes true only when the link
		/// reports its opened state; the setup itself runs only once until the driver is closed.
		/// </summary>
		public override void Open( string serialNumber )
		{
			if (!IsOpen)
			{
				openSetup();
				
				aciDriver.Open(serialNumber);

				Debugging.Entry("HciAciDriver opened");
			}
		}
		
		public override void Open( HciDevice device )
		{
			// The device's Identifier is passed on as the serial number.
			Open(device.Identifier);
		}
		
		public override void Open( string portId, string transport )
		{
			throw new NotImplementedException();
		}
		
		/// <summary>
		/// Unsubscribing and clearing setupDone lets a later Open run the full setup again. IsOpen
		/// is not changed here; it turns false only when the link reports closedState.
		/// </summary>
		public override void Close()
		{
			aciDriver.Close();
			
			StopProcessQueueThread();
			
			aciDriver.PacketReceivedEvent -= HciAciDriver_PacketReceivedEvent;
			aciDriver.StateChangedEvent -= HciAciDriver_StateChangedEvent;
			aciDriver.ExceptionOccuredEvent -= HciAciDriver_ExceptionOccuredEvent;
			setupDone = false;

			Debugging.Entry("HciAciDriver closed");
		}
		
		public override void Reset()
		{
			aciDriver.Reset();
		}
		#endregion
		
		#region Finding devices
		public override List<string> GetDevicesNames()
		{
			return new List<string>();
		}
		
		public override List<HciDevice> GetDevices()
		{
			return new List<HciDevice>();
		}
		#endregion
		
		#region Reading and writing
		public override byte[] GetPacket()
		{
			throw new NotImplementedException();
		}
		
		public override void WriteCmd( byte[] packet )
		{
			WriteRaw(0x10, packet);
		}
		
		public override void WriteEvent( byte[] packet )
		{
			WriteRaw(0x12, packet);
		}
		
		public override void WriteData( byte[] packet )
		{
			WriteRaw(0x11, packet);
		}
		
		/// <summary>
		/// Prepends the type byte to a copy of the packet. For example, command 0x10 with packet
		/// {0xAA, 0xBB} gives {0x10, 0xAA, 0xBB}, length 3.
		/// </summary>
		public override void WriteRaw( byte command, byte[] packet )
		{
			int size = packet.Length + 1;
			byte[] writePacket = new byte[size];
			writePacket[0] = command;
			Array.Copy(packet, 0, writePacket, 1, packet.Length);

			WriteRaw(writePacket);
		}
		
		/// <summary>
		/// Logs the bytes as hyphen-separated hex, then writes them to the link unchanged.
		/// </summary>
		public override void WriteRaw( byte[] packet )
		{
			var str = BitConverter.ToString(packet);
			Debugging.Entry("ACI WRITE " + str);
			
			aciDriver.WritePacket(packet);
		}
		#endregion
		
		#region Event handlers
		private void HciAciDriver_ExceptionOccuredEvent( Exception exception )
		{
			if (hciDriverException != null)
			{
				hciDriverException(exception);
			}
		}
		
		/// <summary>
		/// Other states are ignored, so IsOpen keeps its last value.
		/// </summary>
		private void HciAciDriver_StateChangedEvent( AciDriverState newState )
		{
			switch (newState)
			{
				case AciDriverState.openedState:
					IsOpen = true;
					break;
				
				case AciDriverState.closedState:
					IsOpen = false;
					break;
					
				default:
					break;
			}
		}
		
		/// <summary>
		/// Only enqueues the packet. Parsing and dispatch happen later, when the base class takes
		/// it from the queue.
		/// </summary>
		private void HciAciDriver_PacketReceivedEvent( byte[] packet )
		{
			AddReadPacketToQueue(packet);
		}
		
		/// <summary>
		/// Runs only when someone subscribes to HciEvent and the packet is non-null. Packets that
		/// parse to neither an event nor a data packet are logged and dropped. Subscriber
		/// exceptions are routed to HciDriverException instead of propagating, and are lost if
		/// nobody subscribes.
		/// </summary>
		protected override void SendPacketToEventListeners(byte[] packet)
		{
			if (hciEvent != null && packet != null)
			{
				var str = BitConverter.ToString(packet);
				Debugging.Entry("ACI READ " + str);

				// This local shadows the hciEvent field, so the field has to be reached as
				// this.hciEvent below.
				HciEvent hciEvent = null;
				HciDataPacket hciDataPacket = null;
				ParsePacket(packet, out hciEvent, out hciDataPacket);
				
				if (hciEvent != null)
				{
					Debugging.DebugEntry(String.Format("Received packet: {0}", hciEvent.ToString()));
				}
				else if (hciDataPacket != null)
				{
					Debugging.DebugEntry(String.Format("Received packet: {0}", hciDataPacket.ToString()));
				}
				else
				{
					return;
				}
				
				try
				{
					this.hciEvent(null, true, packet, hciEvent, hciDataPacket);
					// A data packet goes to HciEvent subscribers and then again to HciData
					// subscribers.
					if (hciDataPacket != null && hciData != null)
					{
						hciData(packet, hciDataPacket);
					}
				}
				catch (Exception e)
				{
					if (hciDriverException != null)
					{
						hciDriverException(e);
					}
				}
			}
		}
		
		private void EventDummy()
		{
			hciCommand(null, null, null);
			hciData(null, null);
		}
		#endregion
	}
}
