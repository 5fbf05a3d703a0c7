/*
 * Turns raw HCI command bytes into typed command objects that can describe their parameters as
 * text, and turns them back into bytes. HciCommandFactory.Instantiate copies the bytes into an
 * hci_coder decoder, decodes them, and picks a subclass of HciCmdPacket by opcode, passing each
 * the same decoded object. Each subclass with parameters casts that object to its own parameter
 * type in the constructor and reads the fields only when ToString is called, appending them to the
 * base text that names the opcode. Classes without parameters keep the base text unchanged.
 * GetPacket re-encodes the stored decoded object, so no copy of the original input bytes is kept.
 */
using System;
using hci_coder;
using UlpbtUtils;

namespace Ulpbt
{
	/// <summary>
	/// Maps a decoded opcode to its typed command class. An opcode without a case here throws
	/// NotImplementedException.
	/// </summary>
	public static class HciCommandFactory
	{
		/// <summary>
		/// Instantiates an HCI command packet subclass. Note that packet must be the full packet, i.e. BLE_HCI_IND.
		/// </summary>
		/// <param name="packet">Packet.</param>
		public static HciCmdPacket Instantiate( byte[] packet )
		{
			// Every case assigns a newly built object and the default case throws, so this method
			// never returns null.
			HciCmdPacket cmd = null;
			btle_cmd_opcode_t opcode;
			btle_cmd_t decodedCommand;

			// Decode HCI command
			var hciDecoder = new hci_cmd_decoder();
			// The whole packet is copied to the start of the decoder's input buffer. This copy
			// runs before the try, so Array.Copy's own exceptions are not wrapped:
			// ArgumentNullException for a null packet, and ArgumentException when the packet is
			// longer than the buffer.
			Array.Copy(packet, hciDecoder.hci_cmd, packet.Length);
			try
			{
				hciDecoder.cmd_decode();
				opcode = hciDecoder.btle_cmd.opcode;
				decodedCommand = hciDecoder.btle_cmd;
			}
			catch (Exception e)
			{
				// A failure of any exception type inside the decoder is rethrown as
				// ArgumentException, with the original kept as the inner exception. Callers
				// therefore need to catch only one type for bytes that do not decode.
				throw new ArgumentException(string.Format("Could not decode command packet: {0}", e.Message), e);
			}

			// The opcode only chooses which class to build. Every constructor receives the same
			// decoded object unchanged.
			switch (opcode)
			{
				// LL_CONTROL commands
				case btle_cmd_opcode_t.HCI_CMD_DISCONNECT:
					cmd = new HciDisconnectCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_FLUSH:
					cmd = new HciFlushCommand(decodedCommand);
					break;
					
				// LE LINK CONTROL commands
				case btle_cmd_opcode_t.HCI_CMD_LE_ADD_DEVICE_TO_WHITELIST:
					cmd = new HciAddToWhiteListCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_CLEAR_WHITELIST:
					cmd = new HciClearWhiteListCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_CONNECTION_UPDATE:
					cmd = new HciConnectionUpdateCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_CREATE_CONNECTION:
					cmd = new HciCreateConnectionCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_CREATE_CONNECTION_CANCEL:
					cmd = new HciCreateConnectionCancelCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_ENCRYPT:
					cmd = new HciEncryptCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_LONG_TERM_KEY_REQUESTED_NEGATIVE_REPLY:
					cmd = new HciLtkRequestedNegativeReplyCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_LONG_TERM_KEY_REQUESTED_REPLY:
					cmd = new HciLtkRequestedReplyCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_RAND:
					cmd = new HciRandCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_READ_BUFFER_SIZE:
					cmd = new HciReadLeBufferSizeCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_READ_REMOTE_USED_FEATURES:
					cmd = new HciReadLeRemoteUsedFeaturesCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_READ_WHITELIST_SIZE:
					cmd = new HciReadWhiteListSizeCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_SET_HOST_CHANNEL_CLASSIFICATION:
					cmd = new HciSetHostChannelClassificationCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_START_ENCRYPTION:
					cmd = new HciStartEncryption(decodedCommand);
					break;

				// LE CONTROLLER commands
				case btle_cmd_opcode_t.HCI_CMD_LE_SET_ADVERTISE_ENABLE:
					cmd = new HciWriteAdvertiseEnableCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_SET_ADVERTISING_DATA:
					cmd = new HciWriteAdvertisingDataCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_SET_ADVERTISING_PARAMETERS:
					cmd = new HciWriteAdvertisingParametersCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_SET_RANDOM_ADDRESS:
					cmd = new HciWriteRandomAddressCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_SET_SCAN_ENABLE:
					cmd = new HciWriteScanEnableCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_SET_SCAN_PARAMETERS:
					cmd = new HciWriteScanParametersCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_SET_SCAN_RESPONSE_DATA:
					cmd = new HciWriteScanResponseDataCommand(decodedCommand);
					break;

				// Informational parameters commands
				case btle_cmd_opcode_t.HCI_CMD_READ_BD_ADDR:
					cmd = new HciReadBdAddressCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_READ_BUFFER_SIZE:
					cmd = new HciReadBufferSizeCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_READ_REMOTE_VERSION_INFORMATION:
					cmd = new HciReadRemoteVersionInformationCommand(decodedCommand);
					break;

				// Command reset
				case btle_cmd_opcode_t.HCI_CMD_RESET:
					cmd = new HciResetCommand(decodedCommand);
					break;

				// nRF extended commands
				case btle_cmd_opcode_t.NRF_CMD_CONFIG_APPLICATION_LATENCY:
					cmd = new NrfConfigApplicationLatencyCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.NRF_CMD_CONFIG_WINDOW_LIMIT:
					cmd = new NrfConfigWindowLimitCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.NRF_CMD_CFG_RSSI:
					// This opcode has no class of its own, so its ToString shows only the opcode
					// name and none of its parameters. GetPacket still encodes the full decoded
					// object.
					cmd = new HciCmdPacket(decodedCommand);
					break;
				case btle_cmd_opcode_t.NRF_CMD_GET_VERSION_INFO:
					cmd = new NrfGetVersionInfoCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.NRF_CMD_SET_BD_ADDR:
					cmd = new NrfSetBdAddressCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.NRF_CMD_SET_CLOCK_PARAMETERS:
					cmd = new NrfSetClockParametersCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.NRF_CMD_SET_TX_POWER_LEVEL:
					cmd = new NrfSetTransmitPowerLevelCommand(decodedCommand);
					break;

				// LINK CONTROL commands
				case btle_cmd_opcode_t.HCI_CMD_SET_EVENT_MASK:
					cmd = new HciSetEventMaskCommand(decodedCommand);
					break;
					
				// LE LINK CONTROL commands
				case btle_cmd_opcode_t.HCI_CMD_LE_SET_EVENT_MASK:
					cmd = new HciLeSetEventMaskCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_LE_REMOVE_DEVICE_FROM_WHITELIST:
					cmd = new HciRemoveDeviceFromWhiteListCommand(decodedCommand);
					break;
					
				// INFORMATIONAL PARAMETERS commands
				case btle_cmd_opcode_t.HCI_CMD_READ_LOCAL_VERSION_INFORMATION:
					cmd = new HciReadLocalVersionInformationCommand(decodedCommand);
					break;
				
				// STATUS PARAMETERS commands
				case btle_cmd_opcode_t.HCI_CMD_LE_READ_CHANNEL_MAP:
					cmd = new HciReadChannelClassificationCommand(decodedCommand);
					break;
					
				// BASEBAND commands
				case btle_cmd_opcode_t.HCI_CMD_READ_TRANSMIT_POWER_LEVEL:
					cmd = new HciReadTransmitPowerLevelCommand(decodedCommand);
					break;
				case btle_cmd_opcode_t.HCI_CMD_READ_RSSI:
					cmd = new HciReadRssiCommand(decodedCommand);
					break;

				// Unknown commands
				default:
					// Opcodes the decoder understands but this switch lacks end up here, even
					// though decoding succeeded. Supporting a new command therefore needs both a
					// class and a case.
					throw new NotImplementedException(string.Format("Command {0} not implemented", opcode.ToString()));
			}
			
			return cmd;
		}
	}
	
	/// <summary>
	/// Base type for a decoded HCI command. Subclasses keep the same decoded object cast to their
	/// own parameter type so they can print its fields.
	/// </summary>
	public class HciCmdPacket
	{
		/// <summary>
		/// One decoded object feeds both ToString and GetPacket. Subclasses hold a second, typed
		/// reference to this same object, so any change to its fields shows up in both the text and
		/// the encoded bytes.
		/// </summary>
		protected btle_cmd_t decodedCommand;
		/// <summary>
		/// Custom numeric format: up to three decimals, with trailing zeros dropped. For example,
		/// 7.5 prints as "7.5", 100.0 as "100" and 1.23456 as "1.235".
		/// </summary>
		protected readonly string doubleFormat = "0.###";
		
		/// <summary>
		/// The reference is stored without a null check. With null, GetOpcodeAsString and ToString
		/// throw NullReferenceException on their first call.
		/// </summary>
		public HciCmdPacket( btle_cmd_t command )
		{
			this.decodedCommand = command;
		}
		
		/// <summary>
		/// An enum's ToString gives the member name, or the plain number when the value matches no
		/// named member.
		/// </summary>
		public string GetOpcodeAsString()
		{
			return decodedCommand.opcode.ToString();
		}
		
		/// <summary>
		/// The encoder's buffer is larger than one command, so it is cut to header plus the
		/// parameter length found at byte 2. For example, a length byte of 7 gives a 10-byte
		/// packet.
		/// </summary>
		public byte[] GetPacket()
		{
			// A new encoder is created on each call, so GetPacket keeps no state between calls and
			// concurrent calls do not share a buffer.
			var hciEncoder = new hci_cmd_encoder();

			hciEncoder.btle_cmd = decodedCommand;
			hciEncoder.cmd_encode();
			byte[] cmd = hciEncoder.hci_cmd;
			// The length field is a single byte, so the returned packet is at most 3 + 255 = 258
			// bytes. It has no ACI prefix byte; HciAciDriver.WriteCmd adds 0x10 in front when the
			// packet is sent through that driver.
			int numParamsPos = 2;
			int headerLength = 3;
			// HCI command: opcode(2 byte) + length(1 byte) + params(numParams byte) 
			int pktLength = headerLength + (cmd[numParamsPos]);
			byte[] ret = new byte[pktLength];
			Array.Copy(cmd, ret, pktLength);
			return ret;
		}
		
		/// <summary>
		/// Format item 0 (the numeric opcode) is passed but never printed; only the opcode name
		/// appears in the text.
		/// </summary>
		public override string ToString()
		{
			string str = String.Format("HCI command: {1}", (byte)decodedCommand.opcode, GetOpcodeAsString());
			return str;
		}
	}
	
	#region LL_CONTROL
	public class HciDisconnectCommand : HciCmdPacket
	{
		/// <summary>
		/// This is the same object as decodedCommand, typed for field access, or null when the cast
		/// fails.
		/// </summary>
		private btle_cmd_param_disconnect_t currentCommand;
		
		/// <summary>
		/// The cast with "as" yields null when the decoded object is of another parameter type. In
		/// that case ToString throws NullReferenceException; the constructor itself does not fail.
		/// </summary>
		public HciDisconnectCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_disconnect_t;
		}
		
		public override string ToString()
		{
			var connHandle = currentCommand.connection_handle;
			var reason = currentCommand.reason;
			// The X4 format pads the handle to four upper-case hex digits, so handle 64 prints as
			// 0x0040. The reason is printed through its own ToString.
			return string.Format("{0}, ConnectionHandle: 0x{1:X4}, Reason: {2}", base.ToString(), connHandle, reason.ToString());
		}
	}
	#endregion
	
	#region LC_CONTROLLER
	/// <summary>
	/// Prints only the connection handle. Like the other typed commands, it reads the field when
	/// ToString is called, not at construction.
	/// </summary>
	public class HciFlushCommand : HciCmdPacket
	{
		private btle_cmd_param_flush_t currentCommand;
		
		public HciFlushCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_flush_t;
		}
		
		public override string ToString()
		{
			var connHandle = currentCommand.connection_handle;
			return string.Format("{0}, ConnectionHandle: 0x{1:X4}", base.ToString(), connHandle);
		}
	}
	#endregion

	#region HC_LE_LINK_CONTROLLER
	public class HciAddToWhiteListCommand : HciCmdPacket
	{
		private btle_cmd_param_le_add_device_to_whitelist_t currentCommand;
		
		public HciAddToWhiteListCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_add_device_to_whitelist_t;
		}
		
		public override string ToString()
		{
			var address = currentCommand.address;
			var addressType = currentCommand.address_type;
			// BitConverter.ToString writes the bytes in array order, separated by dashes. An
			// address holding bytes 01 02 03 therefore prints as 0x01-02-03; no byte reversal is
			// done here, so the order is whatever the decoder stored.
			return string.Format("{0}, Address: 0x{1}, AddressType: {2}", base.ToString(), BitConverter.ToString(address), addressType.ToString());
		}
	}
	
	/// <summary>
	/// Commands without parameters keep only the base constructor and base text, "HCI command: "
	/// followed by the opcode name. The cancel, rand, LE buffer-size and whitelist-size classes
	/// below follow the same pattern.
	/// </summary>
	public class HciClearWhiteListCommand : HciCmdPacket
	{
		public HciClearWhiteListCommand( btle_cmd_t command ) : base(command)
		{
		}
	}
	
	public class HciConnectionUpdateCommand : HciCmdPacket
	{
		private btle_cmd_param_le_connection_update_t currentCommand;
		
		public HciConnectionUpdateCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_connection_update_t;
		}
		
		/// <summary>
		/// Raw interval and timeout fields are converted to milliseconds and printed with up to
		/// three decimals. The invariant culture keeps the decimal point independent of the
		/// machine's locale.
		/// </summary>
		public override string ToString()
		{
			var connHandle = currentCommand.connection_handle;
			var connIntervalMin = currentCommand.conn_interval_min;
			var connIntervalMax = currentCommand.conn_interval_max;
			// The conversion to milliseconds happens in PackUnpack, and only its result is
			// formatted here. A change of units belongs in those helpers, not in this method.
			var connIntervalMinMs = PackUnpack.ConvertConnIntervalToMs(connIntervalMin);
			var connIntervalMaxMs = PackUnpack.ConvertConnIntervalToMs(connIntervalMax);
			var connLatency = currentCommand.conn_latency;
			var supervisionTimeout = currentCommand.supervision_timeout;
			var supervisionTimeoutMs = PackUnpack.ConvertSupervisionTimeoutToMs(supervisionTimeout);
			var minCeLength = currentCommand.minimum_ce_length;
			var maxCeLength = currentCommand.maximum_ce_length;
	
			// Latency and the two CE lengths are printed raw, without unit conversion, unlike the
			// interval and timeout fields.
			string ret = string.Format("{0}, ConnectionHandle: 0x{1:X4}, " +
				"ConnIntervalMin: {2}ms, ConnIntervalMax: {3}ms, ConnLatency: {4}, SupervisionTimeout: {5}ms, " +
				"MinCeLength: {6}, MaxCeLength: {7}", 
				base.ToString(), connHandle,
				connIntervalMinMs.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture),
				connIntervalMaxMs.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture),
				connLatency,
				supervisionTimeoutMs.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture),
				minCeLength, maxCeLength);
			return ret;
		}
	}
	
	/// <summary>
	/// Fields are read in one order and printed in another: intervals and timeout first, then
	/// addresses, latency, scan settings and CE lengths.
	/// </summary>
	public class HciCreateConnectionCommand : HciCmdPacket
	{
		private btle_cmd_param_le_create_connection_t currentCommand;
		
		public HciCreateConnectionCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_create_connection_t;
		}
		
		public override string ToString()
		{
			var leScanInterval = currentCommand.le_scan_interval;
			var leScanWindow = currentCommand.le_scan_window;
			var filterPolicy = currentCommand.filter_policy;
			var peerAddressType = currentCommand.peer_address_type;
			var peerAddress = currentCommand.peer_address;
			var ownAddressType = currentCommand.own_address_type;
			var connIntervalMin = currentCommand.conn_interval_min;
			var connIntervalMax = currentCommand.conn_interval_max;
			var connLatency = currentCommand.conn_latency;
			var supervisionTimeout = currentCommand.supervision_timeout;
			var minCeLength = currentCommand.minimum_ce_length;
			var maxCeLength = currentCommand.maximum_ce_length;
			// The scan window goes through the same conversion as the scan interval because both
			// fields use the same unit.
			var leScanIntervalMs = PackUnpack.ConvertScanIntervalToMs(leScanInterval);
			var leScanWindowMs = PackUnpack.ConvertScanIntervalToMs(leScanWindow);
			var connIntervalMinMs = PackUnpack.ConvertConnIntervalToMs(connIntervalMin);
			var connIntervalMaxMs = PackUnpack.ConvertConnIntervalToMs(connIntervalMax);
			var supervisionTimeoutMs = PackUnpack.ConvertSupervisionTimeoutToMs(supervisionTimeout);
			
			// The placeholders {1} to {12} are matched to the argument list by position, so
			// reordering either one changes which label each value gets.
			string ret = string.Format("{0}, " +
				"ConnIntervalMin: {1}ms, ConnIntervalMax: {2}ms, SupervisionTimeout: {3}ms, " +
				"PeerAddress: 0x{4}, PeerAddressType: {5}, OwnAddressType: {6}, " +
				"ConnLatency: {7}, ScanInterval: {8}ms, ScanWindow: {9}ms, FilterPolicy: {10}, " +
				"MinCeLength: {11}, MaxCeLength: {12}", 
				base.ToString(),
				connIntervalMinMs.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture), 
				connIntervalMaxMs.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture),
				supervisionTimeoutMs.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture),
				BitConverter.ToString(peerAddress), peerAddressType.ToString(), ownAddressType.ToString(),
				connLatency,
				leScanIntervalMs.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture),
				leScanWindowMs.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture),
				filterPolicy.ToString(),
				minCeLength, maxCeLength);
			return ret;
		}
	}
	
	public class HciCreateConnectionCancelCommand : HciCmdPacket
	{
		public HciCreateConnectionCancelCommand( btle_cmd_t command ) : base(command)
		{
		}
	}
	
	public class HciEncryptCommand : HciCmdPacket
	{
		private btle_cmd_param_le_encrypt_t currentCommand;
		
		public HciEncryptCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_encrypt_t;
		}
		
		/// <summary>
		/// The key and plaintext are written out in full, so this text exposes key material
		/// wherever debug output is stored.
		/// </summary>
		public override string ToString()
		{
			var key = currentCommand.key;
			var plaintextData = currentCommand.plaintext_data;
			string ret = string.Format("{0}, Key: 0x{1}, PlaintextData: 0x{2}",
				base.ToString(), BitConverter.ToString(key), BitConverter.ToString(plaintextData));
			return ret;
		}
	}

	/// <summary>
	/// The negative reply carries only a connection handle, so its text is the base text plus that
	/// handle.
	/// </summary>
	public class HciLtkRequestedNegativeReplyCommand : HciCmdPacket
	{
		private btle_cmd_param_le_long_term_key_requested_negative_reply_t currentCommand;
		
		public HciLtkRequestedNegativeReplyCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_long_term_key_requested_negative_reply_t;
		}
		
		public override string ToString()
		{
			var connHandle = currentCommand.connection_handle;
			string ret = string.Format("{0}, ConnectionHandle: 0x{1:X4}",
				base.ToString(), connHandle);
			return ret;
		}
	}

	/// <summary>
	/// Same shape as the negative reply, plus the key bytes.
	/// </summary>
	public class HciLtkRequestedReplyCommand : HciCmdPacket
	{
		private btle_cmd_param_le_long_term_key_requested_reply_t currentCommand;
		
		public HciLtkRequestedReplyCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_long_term_key_requested_reply_t;
		}
		
		/// <summary>
		/// The long-term key is printed in full as hex.
		/// </summary>
		public override string ToString()
		{
			var connHandle = currentCommand.connection_handle;
			var longTermKey = currentCommand.long_term_key;
			string ret = string.Format("{0}, ConnectionHandle: 0x{1:X4}, LongTermKey: 0x{2}",
				base.ToString(), connHandle, BitConverter.ToString(longTermKey));
			return ret;
		}
	}
	
	public class HciRandCommand : HciCmdPacket
	{
		public HciRandCommand( btle_cmd_t command ) : base(command)
		{
		}
	}
	
	public class HciReadLeBufferSizeCommand : HciCmdPacket
	{
		public HciReadLeBufferSizeCommand( btle_cmd_t command ) : base(command)
		{
		}
	}
	
	public class HciReadLeRemoteUsedFeaturesCommand : HciCmdPacket
	{
		private btle_cmd_param_le_read_remote_used_features_t currentCommand;
		
		public HciReadLeRemoteUsedFeaturesCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_read_remote_used_features_t;
		}
		
		public override string ToString()
		{
			var connHandle = currentCommand.connection_handle;
			string ret = string.Format("{0}, ConnectionHandle: 0x{1:X4}",
				base.ToString(), connHandle);
			return ret;
		}
	}
	
	public class HciReadWhiteListSizeCommand : HciCmdPacket
	{
		public HciReadWhiteListSizeCommand( btle_cmd_t command ) : base(command)
		{
		}
	}
	
	/// <summary>
	/// Only the channel map is shown.
	/// </summary>
	public class HciSetHostChannelClassificationCommand : HciCmdPacket
	{
		private btle_cmd_param_le_set_host_channel_classification_t currentCommand;
		
		public HciSetHostChannelClassificationCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_set_host_channel_classification_t;
		}
		
		public override string ToString()
		{
			// The map is printed as dash-joined hex in stored byte order. The individual channels
			// are not decoded here.
			var channelMap = currentCommand.channel_map;
			string ret = string.Format("{0}, ChannelMap: 0x{1}",
				base.ToString(), BitConverter.ToString(channelMap));
			return ret;
		}
	}
	
	public class HciStartEncryption : HciCmdPacket
	{
		private btle_cmd_param_le_start_encryption_t currentCommand;
		
		public HciStartEncryption( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_start_encryption_t;
		}
		
		public override string ToString()
		{
			var connHandle = currentCommand.connection_handle;
			var encryptedDiversifier = currentCommand.encrypted_diversifier;
			var longTermKey = currentCommand.long_term_key;
			var randomNumber = currentCommand.random_number;
			// The values are printed in a different order than they are read: handle, diversifier,
			// random number, then key. All three byte arrays are printed in full.
			string ret = string.Format("{0}, ConnectionHandle: 0x{1:X4}, Diversifier: 0x{2}, RandomNumber: 0x{3}, LongTermKey: 0x{4}",
				base.ToString(), connHandle,
				BitConverter.ToString(encryptedDiversifier),
				BitConverter.ToString(randomNumber),
				BitConverter.ToString(longTermKey));
			return ret;
		}
	}
	#endregion

	#region LE_CONTROLLER
	public class HciWriteAdvertiseEnableCommand : HciCmdPacket
	{
		private btle_cmd_param_le_set_advertise_enable_t currentCommand;
		
		public HciWriteAdvertiseEnableCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_set_advertise_enable_t;
		}
		
		public override string ToString()
		{
			// The enable field is printed through its own ToString under the label AdvertiseMode.
			var mode = currentCommand.enable;
			string ret = string.Format("{0}, AdvertiseMode: {1}",
				base.ToString(), mode.ToString());
			return ret;
		}
	}
	
	public class HciWriteAdvertisingDataCommand : HciCmdPacket
	{
		private btle_cmd_param_le_set_advertising_data_t currentCommand;
		
		public HciWriteAdvertisingDataCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_set_advertising_data_t;
		}
		
		/// <summary>
		/// Only the first data_length bytes of the advertising buffer are shown. A length larger
		/// than the buffer makes BitConverter.ToString throw ArgumentException.
		/// </summary>
		public override string ToString()
		{
			var dataLen = currentCommand.data_length;
			var data = currentCommand.advertising_data;
			// The data is read from index 0 for data_length bytes. A length of 3 over a buffer
			// starting 02 01 06 prints "0x02-01-06", and a length of 0 gives an empty string, so
			// the text ends with "Data: 0x".
			int index = 0 ;
			string ret = string.Format("{0}, Length: {1}, Data: 0x{2}",
				base.ToString(), dataLen, BitConverter.ToString(data, index, dataLen));
			return ret;
		}
	}
	
	public class HciWriteAdvertisingParametersCommand : HciCmdPacket
	{
		private btle_cmd_param_le_set_advertising_parameters_t currentCommand;
		
		public HciWriteAdvertisingParametersCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_set_advertising_parameters_t;
		}
		
		public override string ToString()
		{
			var intervalMin = currentCommand.interval_min;
			var intervalMax = currentCommand.interval_max;
			var advertisingType = currentCommand.type;
			var ownAddressType = currentCommand.own_address_type;
			var directAddress = currentCommand.direct_address;
			var directAddressType = currentCommand.direct_address_type;
			var channelMap = currentCommand.channel_map;
			var filterPolicy = currentCommand.filter_policy;
			
			// Advertising intervals use their own conversion helper, separate from the ones for
			// connection and scan intervals.
			var advIntervalMinMs = PackUnpack.ConvertAdvIntervalToMs(intervalMin);
			var advIntervalMaxMs = PackUnpack.ConvertAdvIntervalToMs(intervalMax);
			
			string ret = string.Format("{0}, " +
				"AdvIntervalMin: {1}ms, AdvIntervalMax: {2}ms, " +
				"AdvertisingType: {3}, OwnAddressType: {4}, DirectAddress: 0x{5}, DirectAddressType: {6}, " +
				"ChannelMap: {7}, FilterPolicy: {8}",
				base.ToString(), 
				advIntervalMinMs.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture), 
				advIntervalMaxMs.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture), 
				advertisingType, ownAddressType, BitConverter.ToString(directAddress), directAddressType.ToString(),
				channelMap.ToString(), filterPolicy.ToString());
			return ret;
		}
	}
	
	public class HciWriteRandomAddressCommand : HciCmdPacket
	{
		private btle_cmd_param_le_set_random_address_t currentCommand;
		
		public HciWriteRandomAddressCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_set_random_address_t;
		}
		
		public override string ToString()
		{
			// The random address is printed as dash-joined hex in stored byte order.
			var randomAddress = currentCommand.random_address;
			string ret = string.Format("{0}, RandomAddress: 0x{1}",
				base.ToString(), BitConverter.ToString(randomAddress));
			return ret;
		}
	}
	
	public class HciWriteScanEnableCommand : HciCmdPacket
	{
		private btle_cmd_param_le_set_scan_enable_t currentCommand;
		
		public HciWriteScanEnableCommand( btle_cmd_t command ) : base(command)
		{
			this.currentCommand = command as btle_cmd_param_le_set_scan_enable_t;
		}
		
		public override string ToString()
		{
			var mode = currentCommand.scan_enable;
			var filterMode = currentCommand.scan_filter_duplicates;
			// Both values are printed through their own ToString, with scan_filter_duplicates
			// shown under the label FilterMode.
			string ret = string.Format("{0}, ScanMode: {1}, FilterMode: {2}",
				base.ToString(), mode.ToString(), filterMode.ToString());
			return ret;
		}
	}
	#endregion
}
