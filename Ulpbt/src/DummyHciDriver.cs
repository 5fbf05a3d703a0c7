/*
 * Simulates an HCI controller with no device behind it, for code that uses the HciDriver API.
 * Open, Close and Reset do nothing. WriteCmd decodes each command and keeps its opcode, and the
 * next WaitForEvent encodes a successful reply for that opcode. WriteData and WriteRaw(byte,
 * byte[]) keep their payload in DataPacketReceivedByWriteCmd so it can be inspected.
 * InjectIncomingPacket hands packets straight to SendPacketToEventListeners, which parses them
 * with HciDriver.ParsePacket and raises HciEvent or HciData on the caller's thread, bypassing the
 * base class packet queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using hci_coder;

namespace Ulpbt
{
	public class DummyHciDriver : HciDriver
	{
		public override event HciEventHandler HciEvent;
		public override event HciCommandHandler HciCommand;
		public override event HciDataHandler HciData;
		public override event HciDriverException HciDriverException;

		/// <summary>
		/// Holds only the latest payload, and each write replaces it. WriteRaw(byte[]) does not
		/// touch it.
		/// </summary>
		public byte[] DataPacketReceivedByWriteCmd { get; set; }

		#region [Hci methods]
		public override void Open()
		{
		}

		public override void Open(string serialNumber)
		{
		}

		public override void Open(string portId, string transport)
		{
		}

		public override void Open(HciDevice device)
		{
		}

		public override void Close()
		{
		}

		public override List<string> GetDevicesNames()
		{
			throw new NotImplementedException();
		}

		public override List<HciDevice> GetDevices()
		{
			throw new NotImplementedException();
		}

		public override void Reset()
		{
		}

		/// <summary>
		/// Returns a new one-byte array holding zero on every call, whatever was written before.
		/// </summary>
		public override byte[] GetPacket()
		{
			var ret = new byte[] {0};
			return ret;
		}

		/// <summary>
		/// Keeps a reference to the array passed to WriteCmd rather than a copy, so later changes
		/// to that array show here.
		/// </summary>
		public byte[] command;
		private byte opcode;
		private btle_cmd_opcode_t btleOpcode;

		public override void WriteCmd(byte[] packet)
		{
			command = packet;
			// packet[0] is read before decoding, so an empty packet throws here.
			opcode = packet[0];

			var hdec = new hci_cmd_decoder();
			hdec.hci_cmd = packet;
			hdec.cmd_decode();
			// Stored so that the next WaitForEvent can fake a reply to this command. Only the most
			// recent command is answered.
			btleOpcode = hdec.btle_cmd.opcode;
		}

		public override void WriteEvent(byte[] packet)
		{
			throw new NotImplementedException();
		}

		public override void WriteData(byte[] packet)
		{
			DataPacketReceivedByWriteCmd = packet;
		}

		public override void WriteRaw(byte[] packet)
		{
		}

		public override void WriteRaw(byte command, byte[] packet)
		{
			DataPacketReceivedByWriteCmd = packet;
		}

		#endregion [Hci methods]

		/// <summary>
		/// Ignores eventId and the timeout and always returns true with a reply to the last command
		/// written.
		/// </summary>
		public override bool WaitForEvent(btle_event_code_t eventId, int millisecondsTimeout, out HciEvent _event)
		{
			var hciEv = new hci_ev_encoder();

			switch (btleOpcode)
			{
				case btle_cmd_opcode_t.LE_READ_BUFFER_SIZE:
					var readBufferSize = new btle_ev_param_le_read_buffer_size_t();
					readBufferSize.opcode = btleOpcode;
					readBufferSize.event_code = btle_event_code_t.CommandComplete;
					readBufferSize.cmd_buffer_depth = 1;
					// Reports bufferMaxNumDataPackets, which is 9, cast to byte.
					readBufferSize.packet_buffer_depth = (byte)bufferMaxNumDataPackets;
					// Each reported packet holds up to 27 bytes.
					readBufferSize.packet_length = 27;
					readBufferSize.status = btle_status_codes_t.Success;
					hciEv.btle_event = readBufferSize;
					hciEv.ev_encode();
					var leReadBufferSize = HciEventFactory.Instantiate(hciEv.hci_event);
					_event = leReadBufferSize;
					break;
				case btle_cmd_opcode_t.LE_SET_ADVERTISING_ENABLE:
				case btle_cmd_opcode_t.LE_SET_ADVERTISING_PARAMETERS:
				case btle_cmd_opcode_t.LE_SET_ADVERTISING_DATA:
				case btle_cmd_opcode_t.LE_SET_SCAN_RESPONSE_DATA:
				case btle_cmd_opcode_t.LE_START_ENCRYPTION:
				case btle_cmd_opcode_t.LE_NEW_LONG_TERM_TERM_KEY:
					var readParamSingleEventStatusOnly = new btle_ev_param_status_only_command_t();
					readParamSingleEventStatusOnly.opcode = this.btleOpcode;
					// These commands are answered with CommandStatus; all others get
					// CommandComplete.
					readParamSingleEventStatusOnly.event_code = btle_event_code_t.CommandStatus;
					readParamSingleEventStatusOnly.status = btle_status_codes_t.Success;
					hciEv.btle_event = readParamSingleEventStatusOnly;
					hciEv.ev_encode();
					var leSingleEventStatusOnly = HciEventFactory.Instantiate(hciEv.hci_event);
					_event = leSingleEventStatusOnly;
					break;
				// Any opcode not listed above gets a CommandComplete with status Success,
				// including opcodes the decoder may not recognise.
				default:
					var readDefaultParamStatusOnly = new btle_ev_param_status_only_command_t();
					readDefaultParamStatusOnly.opcode = btleOpcode;
					readDefaultParamStatusOnly.event_code = btle_event_code_t.CommandComplete;
					readDefaultParamStatusOnly.cmd_buffer_depth = 1;
					readDefaultParamStatusOnly.status = btle_status_codes_t.Success;
					hciEv.btle_event = readDefaultParamStatusOnly;
					hciEv.ev_encode();
					var leStatusOnly = HciEventFactory.Instantiate(hciEv.hci_event);
					_event = leStatusOnly;
					break;
			}
			return true;
		}

		/// <summary>
		/// This is read only when building the LE_READ_BUFFER_SIZE reply, so changing it changes
		/// the packet depth that callers see.
		/// </summary>
		int bufferMaxNumDataPackets = 9;

		/// <summary>
		/// Packets whose type byte is neither event nor data leave both parse results null, so no
		/// listener is raised.
		/// </summary>
		protected override void SendPacketToEventListeners(byte[] packet)
		{
			HciEvent eventPacket = null;
			HciDataPacket dataPacket = null;
			HciDriver.ParsePacket(packet, out eventPacket, out dataPacket);

			if (eventPacket != null)
			{
				// The base constructor subscribes its queue handler to this event, so injected
				// events also reach that handler.
				if (HciEvent != null)
				{
					HciEvent(this, true, packet, eventPacket, null);
				}
			}
			else if (dataPacket != null && HciData != null)
			{
				HciData(packet, dataPacket);
			}
		}

		/// <summary>
		/// The packet must start with its type byte, as ParsePacket expects. Listeners run
		/// synchronously before this method returns.
		/// </summary>
		public void InjectIncomingPacket(byte[] packet)
		{
			SendPacketToEventListeners(packet);
		}

		/// <summary>
		/// Encodes the event, adds the event type byte in front, and sends the result through the
		/// raw overload.
		/// </summary>
		public void InjectIncomingPacket(btle_event_t hciEvent)
		{
			var hciEventEncoder = new hci_ev_encoder();
			hciEventEncoder.btle_event = hciEvent;
			hciEventEncoder.ev_encode();

			var packet = new List<byte>();
			// The leading type byte is required because ParsePacket strips byte 0 and dispatches
			// on it.
			packet.Add((byte) HciSpiProtocolType.EventPacket);
			packet.AddRange(hciEventEncoder.hci_event);
			InjectIncomingPacket(packet.ToArray());
		}

		private void dummyCommand()
		{
			HciEvent(null, false, null, null, null);
			HciCommand(null, null, null);
			HciData(null, null);
			HciDriverException(null);
		}
	}
}
