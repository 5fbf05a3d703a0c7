// Stand-in for the outside HCI coder library (namespace hci_coder): encoders and decoders
// between the objects of Types.cs and HCI packets as the Bluetooth Core specification v4.0
// (Vol 2 Part E) lays them out, without the transport byte:
//   command: opcode (2, little-endian), parameter length (1), parameters;
//   event:   event code (1), parameter length (1), parameters.
// Multi-octet numbers travel least-significant byte first. Addresses handed to commands are
// most-significant byte first and are reversed on the wire; event addresses are kept in wire order.
// Arrayed event parameters are interleaved per entry.
//
// Vendor commands (OGF 0x3F), each answered by Command Complete:
//   0xFC01 set transmit power level: power(1) -> status
//   0xFC02 set clock parameters: sleep_clock_accuracy(1) -> status
//   0xFC03 set BD_ADDR: address(6) -> status
//   0xFC04 config window limit: limit(1), auto_off_count(1), dropped_pkt_threshold(1) -> status
//   0xFC05 config RSSI: connection_handle(2), mode(1), skip_count(1), threshold_dbm(1) -> status
//   0xFC06 config application latency: connection_handle(2), latency(2), mode(1) -> status
//   0xFC07 get version info: no parameters -> status(1), then the version text as ASCII filling the rest
//   0xFC08 config active signal: enable_mode(1), signal_to_tick_distance(1) -> status
// Vendor events: event code 0xFF, first parameter a sub-event code:
//   0x01 event buffer overflow: related_event_code(1), related_op_code(2)
//   0x02 GAP connected: the parameters of LE Connection Complete
using System;
using System.Collections.Generic;

namespace hci_coder
{
	/// <summary>
	/// Parameter layouts: "field:n" is n octets (a number, or a byte array); "field:-n" an address
	/// reversed on the wire; "field:*" a byte array filling the rest; "field:@count" a byte array
	/// as long as the field count; "a,b:@count" arrays of 2-octet numbers interleaved.
	/// </summary>
	static class Layouts
	{
		const string Status = "status:1";
		const string ConnectionComplete = "status:1 connection_handle:2 role:1 peer_address_type:1 peer_address:6 conn_interval:2 conn_latency:2 supervision_timeout:2 clock_accuracy:1";

		public static readonly Dictionary<int, (Type type, string layout)> Commands = new Dictionary<int, (Type, string)>
		{
			[0x0406] = (typeof(btle_cmd_param_disconnect_t), "connection_handle:2 reason:1"),
			[0x041D] = (typeof(btle_cmd_param_read_remote_version_information_t), "connection_handle:2"),
			[0x0C01] = (typeof(btle_cmd_param_set_event_mask_t), "event_mask:8"),
			[0x0C03] = (typeof(btle_cmd_t), ""),
			[0x0C08] = (typeof(btle_cmd_param_flush_t), "connection_handle:2"),
			[0x0C2D] = (typeof(btle_cmd_param_read_transmit_power_level_t), "connection_handle:2 type:1"),
			[0x1001] = (typeof(btle_cmd_t), ""),
			[0x1005] = (typeof(btle_cmd_t), ""),
			[0x1009] = (typeof(btle_cmd_t), ""),
			[0x1405] = (typeof(btle_cmd_param_read_rssi_t), "connection_handle:2"),
			[0x2001] = (typeof(btle_cmd_param_le_set_event_mask_t), "event_mask:8"),
			[0x2002] = (typeof(btle_cmd_t), ""),
			[0x2005] = (typeof(btle_cmd_param_le_set_random_address_t), "random_address:-6"),
			[0x2006] = (typeof(btle_cmd_param_le_set_advertising_parameters_t), "interval_min:2 interval_max:2 type:1 own_address_type:1 direct_address_type:1 direct_address:-6 channel_map:1 filter_policy:1"),
			[0x2008] = (typeof(btle_cmd_param_le_set_advertising_data_t), "data_length:1 advertising_data:31"),
			[0x2009] = (typeof(btle_cmd_param_le_set_scan_response_data_t), "data_length:1 response_data:31"),
			[0x200A] = (typeof(btle_cmd_param_le_set_advertise_enable_t), "enable:1"),
			[0x200B] = (typeof(btle_cmd_param_le_set_scan_parameters_t), "scan_type:1 scan_interval:2 scan_window:2 own_address_type:1 scanning_filter_policy:1"),
			[0x200C] = (typeof(btle_cmd_param_le_set_scan_enable_t), "scan_enable:1 scan_filter_duplicates:1"),
			[0x200D] = (typeof(btle_cmd_param_le_create_connection_t), "le_scan_interval:2 le_scan_window:2 filter_policy:1 peer_address_type:1 peer_address:-6 own_address_type:1 conn_interval_min:2 conn_interval_max:2 conn_latency:2 supervision_timeout:2 minimum_ce_length:2 maximum_ce_length:2"),
			[0x200E] = (typeof(btle_cmd_t), ""),
			[0x200F] = (typeof(btle_cmd_t), ""),
			[0x2010] = (typeof(btle_cmd_t), ""),
			[0x2011] = (typeof(btle_cmd_param_le_add_device_to_whitelist_t), "address_type:1 address:-6"),
			[0x2012] = (typeof(btle_cmd_param_le_remove_device_from_whitelist_t), "address_type:1 address:-6"),
			[0x2013] = (typeof(btle_cmd_param_le_connection_update_t), "connection_handle:2 conn_interval_min:2 conn_interval_max:2 conn_latency:2 supervision_timeout:2 minimum_ce_length:2 maximum_ce_length:2"),
			[0x2014] = (typeof(btle_cmd_param_le_set_host_channel_classification_t), "channel_map:5"),
			[0x2015] = (typeof(btle_cmd_param_le_read_channel_map_t), "connection_handle:2"),
			[0x2016] = (typeof(btle_cmd_param_le_read_remote_used_features_t), "connection_handle:2"),
			[0x2017] = (typeof(btle_cmd_param_le_encrypt_t), "key:16 plaintext_data:16"),
			[0x2018] = (typeof(btle_cmd_t), ""),
			[0x2019] = (typeof(btle_cmd_param_le_start_encryption_t), "connection_handle:2 random_number:8 encrypted_diversifier:2 long_term_key:16"),
			[0x201A] = (typeof(btle_cmd_param_le_long_term_key_requested_reply_t), "connection_handle:2 long_term_key:16"),
			[0x201B] = (typeof(btle_cmd_param_le_long_term_key_requested_negative_reply_t), "connection_handle:2"),
			[0xFC01] = (typeof(nrf_cmd_param_set_transmit_power_level_t), "transmit_power_level:1"),
			[0xFC02] = (typeof(nrf_cmd_param_set_clock_parameters_t), "sleep_clock_accuracy:1"),
			[0xFC03] = (typeof(nrf_cmd_param_set_bd_addr_t), "address:-6"),
			[0xFC04] = (typeof(nrf_cmd_param_config_window_limit_t), "limit:1 auto_off_count:1 dropped_pkt_threshold:1"),
			[0xFC05] = (typeof(nrf_cmd_param_config_rssi_t), "connection_handle:2 mode:1 skip_count:1 threshold_dbm:1"),
			[0xFC06] = (typeof(nrf_cmd_param_config_application_latency_t), "connection_handle:2 latency:2 mode:1"),
			[0xFC07] = (typeof(btle_cmd_t), ""),
			[0xFC08] = (typeof(nrf_cmd_param_config_active_signal_t), "enable_mode:1 signal_to_tick_distance:1"),
		};

		/// <summary>Return parameters of Command Complete, by opcode; any other opcode: status only.</summary>
		public static readonly Dictionary<int, (Type type, string layout)> Returns = new Dictionary<int, (Type, string)>
		{
			[0x0C08] = (typeof(btle_ev_param_flush_t), "status:1 connection_handle:2"),
			[0x0C2D] = (typeof(btle_ev_param_read_transmit_power_level_t), "status:1 connection_handle:2 transmit_power_level:1"),
			[0x1001] = (typeof(btle_ev_param_read_local_version_information_t), "status:1 hci_version:1 hci_revision:2 lmp_version:1 manufacturer_name:2 lmp_subversion:2"),
			[0x1002] = (typeof(btle_ev_param_read_local_supported_commands_t), "status:1 supported_commands:64"),
			[0x1003] = (typeof(btle_ev_param_read_local_supported_features_t), "status:1 lmp_features:8"),
			[0x1005] = (typeof(btle_ev_param_read_buffer_size_t), "status:1 hc_acl_data_packet_length:2 hc_synchronous_data_packet_length:1 hc_total_num_acl_data_packets:2 hc_total_num_synchronous_data_packets:2"),
			[0x1009] = (typeof(btle_ev_param_read_bd_addr_t), "status:1 bd_addr:6"),
			[0x1405] = (typeof(btle_ev_param_read_rssi_t), "status:1 handle:2 rssi:1"),
			[0x2002] = (typeof(btle_ev_param_le_read_buffer_size_t), "status:1 packet_length:2 packet_buffer_depth:1"),
			[0x2007] = (typeof(btle_ev_param_le_read_advertising_channel_tx_power_t), "status:1 transmit_power_level:1"),
			[0x200F] = (typeof(btle_ev_param_le_read_whitelist_size_t), "status:1 whitelist_size:1"),
			[0x2015] = (typeof(btle_ev_param_le_read_channel_map_t), "status:1 connection_handle:2 channel_map:5"),
			[0x2017] = (typeof(btle_ev_param_le_encrypt_t), "status:1 encrypted_data:16"),
			[0x2018] = (typeof(btle_ev_param_le_rand_t), "status:1 random_number:8"),
			[0x201A] = (typeof(btle_ev_param_le_long_term_key_requested_reply_t), "status:1 connection_handle:2"),
			[0x201B] = (typeof(btle_ev_param_le_long_term_key_requested_negative_reply_t), "status:1 connection_handle:2"),
			[0x201C] = (typeof(btle_ev_param_le_read_supported_states_t), "status:1 le_states:8"),
			[0xFC07] = (typeof(nrf_ev_param_version_info_t), "status:1 nrf_version_info_string:*"),
		};

		/// <summary>Events by btle_event_code_t value; Command Complete adds the return parameters.</summary>
		public static readonly Dictionary<int, (Type type, string layout)> Events = new Dictionary<int, (Type, string)>
		{
			[0x05] = (typeof(btle_ev_param_disconnection_complete_t), "status:1 connection_handle:2 reason:1"),
			[0x08] = (typeof(btle_ev_param_encryption_change_t), "status:1 connection_handle:2 encryption_enabled:1"),
			[0x0C] = (typeof(btle_ev_param_read_remote_version_information_complete_t), "status:1 connection_handle:2 lmp_version:1 manufacturer_name:2 lmp_subversion:2"),
			[0x0E] = (typeof(btle_ev_param_status_only_command_t), "cmd_buffer_depth:1 opcode:2"),
			[0x0F] = (typeof(btle_ev_param_status_only_command_t), "status:1 cmd_buffer_depth:1 opcode:2"),
			[0x10] = (typeof(btle_ev_param_hardware_error_t), "hardware_code:1"),
			[0x11] = (typeof(btle_ev_param_flush_occurred_t), "handle:2"),
			[0x13] = (typeof(btle_ev_param_number_of_completed_packets_t), "number_of_handles:1 connection_handle_array,hc_num_of_completed_packets_array:@number_of_handles"),
			[0x1A] = (typeof(btle_ev_param_data_buffer_overflow_t), "link_type:1"),
			[0x30] = (typeof(btle_ev_param_encryption_key_refresh_complete_t), "status:1 connection_handle:2"),
			[0x3E01] = (typeof(nrf_ev_param_connection_complete_t), ConnectionComplete),
			[0x3E02] = (typeof(btle_ev_param_le_advertising_report_t), "num_reports:1 event_type:1 address_type:1 address:6 length_data:1 report_data:@length_data rssi:1"),
			[0x3E03] = (typeof(btle_ev_param_le_connection_update_complete_t), "status:1 connection_handle:2 conn_interval:2 conn_latency:2 supervision_timeout:2"),
			[0x3E04] = (typeof(btle_ev_param_le_read_remote_used_features_complete_t), "status:1 connection_handle:2 le_features:8"),
			[0x3E05] = (typeof(btle_ev_param_le_long_term_key_requested_t), "connection_handle:2 random_number:8 encryption_diversifier:2"),
			[0xFF01] = (typeof(nrf_ev_param_event_buffer_overflow_t), "related_event_code:1 related_op_code:2"),
			[0xFF02] = (typeof(nrf_ev_param_connection_complete_t), ConnectionComplete),
		};

		/// <summary>Event layout of an object about to be encoded: Command Complete by opcode.</summary>
		public static string Of(btle_event_t ev)
		{
			string layout = Events[(int)ev.event_code].layout;
			if (ev.event_code == btle_event_code_t.BTLE_EVT_CODE_COMMAND_COMPLETE)
			{
				layout += " " + (Returns.TryGetValue((int)ev.opcode, out var r) && r.type == ev.GetType() ? r.layout : Status);
			}
			return layout;
		}

		/// <summary>Appends the fields of o named by layout to packet.</summary>
		public static void Write(object o, string layout, List<byte> packet)
		{
			foreach (string item in layout.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] f = item.Split(':');
				if (f[0].Contains(","))
				{
					Array[] arrays = Array.ConvertAll(f[0].Split(','), name => (Array)o.GetType().GetField(name).GetValue(o));
					for (int i = 0; i < Count(o, f[1]); i++)
					{
						foreach (Array a in arrays)
						{
							Put(packet, Convert.ToUInt64(a.GetValue(i)), 2);
						}
					}
					continue;
				}
				object value = o.GetType().GetField(f[0]).GetValue(o);
				if (value is byte[] || value == null)
				{
					byte[] bytes = (byte[])value ?? new byte[0];
					byte[] wire = new byte[f[1] == "*" ? bytes.Length : Count(o, f[1])];
					Array.Copy(bytes, wire, Math.Min(bytes.Length, wire.Length));
					if (f[1][0] == '-')
					{
						Array.Reverse(wire);
					}
					packet.AddRange(wire);
				}
				else
				{
					Put(packet, Convert.ToUInt64(value), int.Parse(f[1]));
				}
			}
		}

		/// <summary>Sets the fields of o named by layout from packet[pos..end); octets past end read as 0.</summary>
		public static void Read(object o, string layout, byte[] packet, int pos, int end)
		{
			foreach (string item in layout.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] f = item.Split(':');
				if (f[0].Contains(","))
				{
					string[] names = f[0].Split(',');
					int count = Count(o, f[1]);
					ushort[][] arrays = Array.ConvertAll(names, name => new ushort[count]);
					for (int i = 0; i < count; i++)
					{
						foreach (ushort[] a in arrays)
						{
							a[i] = (ushort)Get(packet, ref pos, end, 2);
						}
					}
					for (int n = 0; n < names.Length; n++)
					{
						o.GetType().GetField(names[n]).SetValue(o, arrays[n]);
					}
					continue;
				}
				var field = o.GetType().GetField(f[0]);
				if (field.FieldType == typeof(byte[]))
				{
					byte[] bytes = new byte[f[1] == "*" ? Math.Max(0, end - pos) : Count(o, f[1])];
					for (int i = 0; i < bytes.Length; i++)
					{
						bytes[i] = (byte)Get(packet, ref pos, end, 1);
					}
					if (f[1][0] == '-')
					{
						Array.Reverse(bytes);
					}
					field.SetValue(o, bytes);
				}
				else
				{
					ulong value = Get(packet, ref pos, end, int.Parse(f[1]));
					field.SetValue(o, field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : Convert.ChangeType(value, field.FieldType));
				}
			}
		}

		/// <summary>The octet count of "n", "-n" or "@field".</summary>
		static int Count(object o, string size)
		{
			return size[0] == '@' ? Convert.ToInt32(o.GetType().GetField(size.Substring(1)).GetValue(o)) : Math.Abs(int.Parse(size));
		}

		static void Put(List<byte> packet, ulong value, int octets)
		{
			for (int i = 0; i < octets; i++)
			{
				packet.Add((byte)(value >> (8 * i)));
			}
		}

		static ulong Get(byte[] packet, ref int pos, int end, int octets)
		{
			ulong value = 0;
			for (int i = 0; i < octets; i++, pos++)
			{
				value |= (ulong)(pos < end ? packet[pos] : 0) << (8 * i);
			}
			return value;
		}
	}

	/// <summary>Encodes btle_cmd into the command packet hci_cmd.</summary>
	public class hci_cmd_encoder
	{
		public btle_cmd_t btle_cmd;
		public byte[] hci_cmd;

		/// <summary>Returns the packet length, or 0 when the opcode has no layout for this object.</summary>
		public int cmd_encode()
		{
			if (!Layouts.Commands.TryGetValue((int)btle_cmd.opcode, out var c) || !c.type.IsInstanceOfType(btle_cmd))
			{
				return 0;
			}
			var packet = new List<byte> { (byte)btle_cmd.opcode, (byte)((int)btle_cmd.opcode >> 8), 0 };
			Layouts.Write(btle_cmd, c.layout, packet);
			packet[2] = (byte)(packet.Count - 3);
			hci_cmd = packet.ToArray();
			return hci_cmd.Length;
		}
	}

	/// <summary>Decodes the command packet in hci_cmd into btle_cmd, of the opcode's class.</summary>
	public class hci_cmd_decoder
	{
		public byte[] hci_cmd = new byte[3 + 255];
		public btle_cmd_t btle_cmd;

		public void cmd_decode()
		{
			int opcode = hci_cmd[0] | hci_cmd[1] << 8;
			if (!Layouts.Commands.TryGetValue(opcode, out var c))
			{
				throw new NotSupportedException(string.Format("Unknown command opcode 0x{0:X4}", opcode));
			}
			btle_cmd = (btle_cmd_t)Activator.CreateInstance(c.type);
			btle_cmd.opcode = (btle_cmd_opcode_t)opcode;
			Layouts.Read(btle_cmd, c.layout, hci_cmd, 3, 3 + hci_cmd[2]);
		}
	}

	/// <summary>Encodes btle_event into the event packet hci_event.</summary>
	public class hci_ev_encoder
	{
		public btle_event_t btle_event;
		public byte[] hci_event;

		public void ev_encode()
		{
			int code = (int)btle_event.event_code;
			var packet = new List<byte> { (byte)(code > 0xFF ? code >> 8 : code), 0 };
			if (code > 0xFF)
			{
				packet.Add((byte)code);
			}
			Layouts.Write(btle_event, Layouts.Of(btle_event), packet);
			packet[1] = (byte)(packet.Count - 2);
			hci_event = packet.ToArray();
		}
	}

	/// <summary>Decodes the event packet in hci_event into btle_event, of the event's class.</summary>
	public class hci_ev_decoder
	{
		public byte[] hci_event = new byte[2 + 255];
		public btle_event_t btle_event;

		public void ev_decode()
		{
			int end = 2 + hci_event[1];
			int pos = 2;
			int code = hci_event[0];
			if (code == 0x3E || code == 0xFF)
			{
				code = code << 8 | hci_event[pos++];
			}
			if (!Layouts.Events.TryGetValue(code, out var e))
			{
				btle_event = new btle_event_t { event_code = (btle_event_code_t)code };
				return;
			}
			btle_event_t ev = (btle_event_t)Activator.CreateInstance(e.type);
			ev.event_code = (btle_event_code_t)code;
			string layout = e.layout;
			if (ev.event_code == btle_event_code_t.BTLE_EVT_CODE_COMMAND_COMPLETE)
			{
				int opcode = hci_event[3] | hci_event[4] << 8;
				if (Layouts.Returns.TryGetValue(opcode, out var r))
				{
					ev = (btle_event_t)Activator.CreateInstance(r.type);
					ev.event_code = btle_event_code_t.BTLE_EVT_CODE_COMMAND_COMPLETE;
				}
				ev.opcode = (btle_cmd_opcode_t)opcode;
				layout = Layouts.Of(ev);
			}
			Layouts.Read(ev, layout, hci_event, pos, end);
			btle_event = ev;
		}
	}
}
