// Stand-in for the outside HCI coder library (namespace hci_coder): the command, event and
// enum types its callers name. The wire layouts and the coders are in Coder.cs.
namespace hci_coder
{
	/// <summary>
	/// Command opcodes (OGF << 10 | OCF). The callers name one opcode under several spellings;
	/// the aliases share its value. NRF_* are the vendor commands listed in Coder.cs.
	/// </summary>
	public enum btle_cmd_opcode_t : ushort
	{
		BTLE_CMD_OPCODE_DISCONNECT = 0x0406, HCI_CMD_DISCONNECT = 0x0406,
		BTLE_CMD_OPCODE_READ_REMOTE_VER_INFO = 0x041D, HCI_CMD_READ_REMOTE_VERSION_INFORMATION = 0x041D,
		HCI_CMD_SET_EVENT_MASK = 0x0C01,
		BTLE_CMD_OPCODE_RESET = 0x0C03, HCI_CMD_RESET = 0x0C03,
		BTLE_CMD_OPCODE_FLUSH = 0x0C08, HCI_CMD_FLUSH = 0x0C08, HCI_Flush = 0x0C08,
		HCI_CMD_READ_TRANSMIT_POWER_LEVEL = 0x0C2D, HCI_Read_Transmit_Power_Level = 0x0C2D,
		BTLE_CMD_OPCODE_HOST_BUFFER_SIZE = 0x0C33,
		BTLE_CMD_OPCODE_READ_LOCAL_VER_INFO = 0x1001, HCI_CMD_READ_LOCAL_VERSION_INFORMATION = 0x1001, HCI_Read_Local_Version_Information = 0x1001,
		HCI_Read_Local_Supported_Commands = 0x1002,
		HCI_Read_Local_Supported_Features = 0x1003,
		HCI_CMD_READ_BUFFER_SIZE = 0x1005, HCI_Read_Buffer_Size = 0x1005,
		BTLE_CMD_OPCODE_READ_BD_ADDR = 0x1009, HCI_CMD_READ_BD_ADDR = 0x1009, HCI_Read_BD_ADDR = 0x1009,
		BTLE_CMD_OPCODE_READ_RSSI = 0x1405, HCI_CMD_READ_RSSI = 0x1405, HCI_Read_RSSI = 0x1405,
		HCI_CMD_LE_SET_EVENT_MASK = 0x2001,
		BTLE_CMD_OPCODE_LE_READ_BUFFER_SIZE = 0x2002, HCI_CMD_LE_READ_BUFFER_SIZE = 0x2002, HCI_LE_Read_Buffer_Size = 0x2002, LE_READ_BUFFER_SIZE = 0x2002,
		BTLE_CMD_OPCODE_LE_SET_RANDOM_ADDRESS = 0x2005, HCI_CMD_LE_SET_RANDOM_ADDRESS = 0x2005,
		BTLE_CMD_OPCODE_LE_SET_ADVERTISING_PARAMETERS = 0x2006, HCI_CMD_LE_SET_ADVERTISING_PARAMETERS = 0x2006, LE_SET_ADVERTISING_PARAMETERS = 0x2006,
		HCI_LE_Read_Advertising_Channel_Tx_Power = 0x2007,
		BTLE_CMD_OPCODE_LE_SET_ADVERTISING_DATA = 0x2008, HCI_CMD_LE_SET_ADVERTISING_DATA = 0x2008, LE_SET_ADVERTISING_DATA = 0x2008,
		BTLE_CMD_OPCODE_LE_SET_SCAN_RESPONSE_DATA = 0x2009, HCI_CMD_LE_SET_SCAN_RESPONSE_DATA = 0x2009, LE_SET_SCAN_RESPONSE_DATA = 0x2009,
		BTLE_CMD_OPCODE_LE_SET_ADVERTISE_ENABLE = 0x200A, HCI_CMD_LE_SET_ADVERTISE_ENABLE = 0x200A, LE_SET_ADVERTISING_ENABLE = 0x200A,
		BTLE_CMD_OPCODE_LE_SET_SCAN_PARAMETERS = 0x200B, HCI_CMD_LE_SET_SCAN_PARAMETERS = 0x200B,
		BTLE_CMD_OPCODE_LE_SET_SCAN_ENABLE = 0x200C, HCI_CMD_LE_SET_SCAN_ENABLE = 0x200C,
		BTLE_CMD_OPCODE_LE_CREATE_CONNECTION = 0x200D, HCI_CMD_LE_CREATE_CONNECTION = 0x200D,
		BTLE_CMD_OPCODE_LE_CREATE_CONNECTION_CANCEL = 0x200E, HCI_CMD_LE_CREATE_CONNECTION_CANCEL = 0x200E,
		HCI_CMD_LE_READ_WHITELIST_SIZE = 0x200F, HCI_LE_Read_White_List_Size = 0x200F,
		BTLE_CMD_OPCODE_LE_CLEAR_DEVICE_WHITELIST = 0x2010, HCI_CMD_LE_CLEAR_WHITELIST = 0x2010,
		BTLE_CMD_OPCODE_LE_ADD_DEVICE_TO_WHITELIST = 0x2011, HCI_CMD_LE_ADD_DEVICE_TO_WHITELIST = 0x2011,
		HCI_CMD_LE_REMOVE_DEVICE_FROM_WHITELIST = 0x2012,
		BTLE_CMD_OPCODE_LE_CONNECTION_UPDATE = 0x2013, HCI_CMD_LE_CONNECTION_UPDATE = 0x2013,
		BTLE_CMD_OPCODE_LE_SET_HOST_CHANNEL_CLASSIFICATION = 0x2014, HCI_CMD_LE_SET_HOST_CHANNEL_CLASSIFICATION = 0x2014,
		HCI_CMD_LE_READ_CHANNEL_MAP = 0x2015, HCI_LE_Read_Channel_Map = 0x2015,
		BTLE_CMD_OPCODE_LE_READ_REMOTE_USED_FEATURES = 0x2016, HCI_CMD_LE_READ_REMOTE_USED_FEATURES = 0x2016,
		BTLE_CMD_OPCODE_LE_ENCRYPT = 0x2017, HCI_CMD_LE_ENCRYPT = 0x2017, HCI_LE_Encrypt = 0x2017,
		BTLE_CMD_OPCODE_LE_RAND = 0x2018, HCI_CMD_LE_RAND = 0x2018, HCI_LE_Rand = 0x2018,
		BTLE_CMD_OPCODE_LE_START_ENCRYPTION = 0x2019, HCI_CMD_LE_START_ENCRYPTION = 0x2019, LE_START_ENCRYPTION = 0x2019,
		BTLE_CMD_OPCODE_LE_LONG_TERM_KEY_REQUESTED_REPLY = 0x201A, HCI_CMD_LE_LONG_TERM_KEY_REQUESTED_REPLY = 0x201A, HCI_LE_Long_Term_Key_Requested_Reply = 0x201A,
		BTLE_CMD_OPCODE_LE_LONG_TERM_KEY_REQUESTED_NEGATIVE_REPLY = 0x201B, HCI_CMD_LE_LONG_TERM_KEY_REQUESTED_NEGATIVE_REPLY = 0x201B, HCI_LE_Long_Term_Key_Requested_Negative_Reply = 0x201B,
		HCI_LE_Read_Supported_States = 0x201C,
		NRF_CMD_SET_TRANSMIT_POWER_LEVEL = 0xFC01, NRF_CMD_SET_TX_POWER_LEVEL = 0xFC01,
		NRF_CMD_SET_CLOCK_PARAMETERS = 0xFC02,
		NRF_CMD_SET_BD_ADDR = 0xFC03,
		NRF_CMD_CFG_WINDOW_LIMIT = 0xFC04, NRF_CMD_CONFIG_WINDOW_LIMIT = 0xFC04,
		NRF_CMD_CFG_RSSI = 0xFC05,
		NRF_CMD_CONFIG_APPLICATION_LATENCY = 0xFC06,
		NRF_CMD_GET_VERSION_INFO = 0xFC07, NRF_Get_Version_Info = 0xFC07,
		/// <summary>Named by no command of the specification nor of the vendor table: no packet carries it.</summary>
		LE_NEW_LONG_TERM_TERM_KEY = 0xFFFF,
	}

	/// <summary>
	/// Event codes. LE Meta sub-events are 0x3E00 | sub-event code, vendor events 0xFF00 | vendor
	/// sub-event code; the others are the event code itself.
	/// </summary>
	public enum btle_event_code_t
	{
		BTLE_EVT_CODE_DISCONNECTION_COMPLETE = 0x05,
		BTLE_EVT_CODE_ENCRYPTION_CHANGE = 0x08,
		BTLE_EVT_CODE_READ_REMOTE_VERSION_INFORMATION_COMPLETE = 0x0C,
		BTLE_EVT_CODE_COMMAND_COMPLETE = 0x0E, BTLE_CMD_COMPLETE = 0x0E, CommandComplete = 0x0E,
		BTLE_EVT_CODE_COMMAND_STATUS = 0x0F, BTLE_CMD_STATUS = 0x0F, CommandStatus = 0x0F,
		BTLE_EVT_CODE_HARDWARE_ERROR = 0x10,
		BTLE_EVT_CODE_FLUSH_OCCURED = 0x11,
		BTLE_EVT_CODE_NUMBER_OF_COMPLETED_PACKETS = 0x13,
		BTLE_EVT_CODE_DATA_BUFFER_OVERFLOW = 0x1A,
		BTLE_EVT_CODE_ENCRYPTION_KEY_REFRESH_COMPLETE = 0x30,
		BTLE_EVT_CODE_LE_CONNECTION_COMPLETE = 0x3E01,
		BTLE_EVT_CODE_LE_ADVERTISING_REPORT = 0x3E02,
		BTLE_EVT_CODE_LE_CONNECTION_UPDATE_COMPLETE = 0x3E03,
		BTLE_EVT_CODE_READ_REMOTE_USED_FEATURES_COMPLETE = 0x3E04,
		BTLE_EVT_CODE_LE_LONG_TERM_KEY_REQUESTED = 0x3E05,
		BTLE_EVT_CODE_NRF_EVENT_BUFFER_OVERFLOW = 0xFF01,
		vs_evt_gap_connected = 0xFF02,
	}

	/// <summary>
	/// Only three status codes have names here, although the specification defines many more. For
	/// example, 0x08 is Connection Timeout and 0x13 is Remote User Terminated Connection. Any other
	/// code still fits in the byte but prints as a bare number rather than a name.
	/// </summary>
	public enum btle_status_codes_t : byte { BTLE_NO_ERROR = 0x00, Success = 0x00, BTLE_HCI_ERR_CONN_TERM_LOCAL_HOST = 0x16 }
	public enum btle_address_type_t : byte { PUBLIC = 0x00, RANDOM = 0x01 }
	public enum btle_report_event_type_t : byte { CONNECTABLE = 0x00, DIRECT = 0x01, DISCOVERABLE = 0x02, NON_CONNECTABLE = 0x03, SCAN_RESPONSE = 0x04 }
	public enum btle_adv_mode_t : byte { BTLE_ADVERTISING_OFF = 0x00, BTLE_ADVERTISING_ON = 0x01 }
	public enum btle_scan_mode_t : byte { BTLE_SCANNING_OFF = 0x00, BTLE_SCANNING_ON = 0x01 }
	public enum btle_scan_filter_mode_t : byte { BTLE_FILTER_DUPLICATES_DISABLED = 0x00 }
	public enum btle_scan_types_t : byte { BTLE_SCAN_TYPE_PASSIVE = 0x00, BTLE_SCAN_TYPE_ACTIVE = 0x01 }
	/// <summary>
	/// This enum and the enums that follow it have no members, so a value of any of them can only
	/// be a byte cast to the type. The specification gives named values to each of these fields;
	/// for example, advertising type 0x00 is connectable undirected advertising, and channel map
	/// 0x07 enables all three advertising channels.
	/// </summary>
	public enum btle_adv_types_t : byte { }
	public enum btle_adv_filter_policy_t : byte { }
	public enum btle_dd_channel_map_t : byte { }
	public enum btle_initiator_filter_policy_t : byte { }
	public enum btle_scan_filter_policy_t : byte { }
	public enum btle_clock_accuracy_t : byte { }
	public enum btle_connection_role_t : byte { }
	public enum btle_encryption_mode_t : byte { }
	public enum btle_link_type_t : byte { }
	public enum nrf_output_power_t : byte { }
	public enum nrf_window_limit_t : byte { }
	public enum nrf_rssi_mode_t : byte { }
	public enum nrf_active_signal_enable_mode_t : byte { }
	public enum nrf_application_latency_mode_t : byte { }

	/// <summary>
	/// A command; parameterless commands use it as it is, the others through the derived class
	/// named after the command.
	/// </summary>
	public class btle_cmd_t { public btle_cmd_opcode_t opcode; }
	public class btle_cmd_param_disconnect_t : btle_cmd_t { public ushort connection_handle; public btle_status_codes_t reason; }
	public class btle_cmd_param_read_remote_version_information_t : btle_cmd_t { public ushort connection_handle; }
	public class btle_cmd_param_set_event_mask_t : btle_cmd_t { public byte[] event_mask; }
	public class btle_cmd_param_flush_t : btle_cmd_t { public ushort connection_handle; }
	public class btle_cmd_param_read_transmit_power_level_t : btle_cmd_t { public ushort connection_handle; public byte type; }
	public class btle_cmd_param_read_rssi_t : btle_cmd_t { public ushort connection_handle; }
	public class btle_cmd_param_le_set_event_mask_t : btle_cmd_t { public byte[] event_mask; }
	public class btle_cmd_param_le_set_random_address_t : btle_cmd_t { public byte[] random_address; }
	public class btle_cmd_param_le_set_advertising_parameters_t : btle_cmd_t
	{
		public ushort interval_min, interval_max;
		public btle_adv_types_t type;
		public btle_address_type_t own_address_type, direct_address_type;
		public byte[] direct_address;
		public btle_dd_channel_map_t channel_map;
		public btle_adv_filter_policy_t filter_policy;
	}
	public class btle_cmd_param_le_set_advertising_data_t : btle_cmd_t { public byte data_length; public byte[] advertising_data; }
	public class btle_cmd_param_le_set_scan_response_data_t : btle_cmd_t { public byte data_length; public byte[] response_data; }
	public class btle_cmd_param_le_set_advertise_enable_t : btle_cmd_t { public btle_adv_mode_t enable; }
	public class btle_cmd_param_le_set_scan_parameters_t : btle_cmd_t
	{
		public btle_scan_types_t scan_type;
		public ushort scan_interval, scan_window;
		public btle_address_type_t own_address_type;
		public btle_scan_filter_policy_t scanning_filter_policy;
	}
	public class btle_cmd_param_le_set_scan_enable_t : btle_cmd_t { public btle_scan_mode_t scan_enable; public btle_scan_filter_mode_t scan_filter_duplicates; }
	public class btle_cmd_param_le_create_connection_t : btle_cmd_t
	{
		public ushort le_scan_interval, le_scan_window;
		public btle_initiator_filter_policy_t filter_policy;
		public btle_address_type_t peer_address_type, own_address_type;
		public byte[] peer_address;
		public ushort conn_interval_min, conn_interval_max, conn_latency, supervision_timeout, minimum_ce_length, maximum_ce_length;
	}
	public class btle_cmd_param_le_add_device_to_whitelist_t : btle_cmd_t { public btle_address_type_t address_type; public byte[] address; }
	public class btle_cmd_param_le_remove_device_from_whitelist_t : btle_cmd_t { public btle_address_type_t address_type; public byte[] address; }
	public class btle_cmd_param_le_connection_update_t : btle_cmd_t
	{
		public ushort connection_handle, conn_interval_min, conn_interval_max, conn_latency, supervision_timeout, minimum_ce_length, maximum_ce_length;
	}
	public class btle_cmd_param_le_set_host_channel_classification_t : btle_cmd_t { public byte[] channel_map; }
	public class btle_cmd_param_le_read_channel_map_t : btle_cmd_t { public ushort connection_handle; }
	public class btle_cmd_param_le_read_remote_used_features_t : btle_cmd_t { public ushort connection_handle; }
	public class btle_cmd_param_le_encrypt_t : btle_cmd_t { public byte[] key, plaintext_data; }
	public class btle_cmd_param_le_start_encryption_t : btle_cmd_t { public ushort connection_handle; public byte[] random_number, encrypted_diversifier, long_term_key; }
	public class btle_cmd_param_le_long_term_key_requested_reply_t : btle_cmd_t { public ushort connection_handle; public byte[] long_term_key; }
	public class btle_cmd_param_le_long_term_key_requested_negative_reply_t : btle_cmd_t { public ushort connection_handle; }
	public class nrf_cmd_param_set_transmit_power_level_t : btle_cmd_t { public nrf_output_power_t transmit_power_level; }
	public class nrf_cmd_param_set_clock_parameters_t : btle_cmd_t { public btle_clock_accuracy_t sleep_clock_accuracy; }
	public class nrf_cmd_param_set_bd_addr_t : btle_cmd_t { public byte[] address; }
	public class nrf_cmd_param_config_window_limit_t : btle_cmd_t { public nrf_window_limit_t limit; public byte auto_off_count, dropped_pkt_threshold; }
	public class nrf_cmd_param_config_rssi_t : btle_cmd_t { public ushort connection_handle; public nrf_rssi_mode_t mode; public byte skip_count, threshold_dbm; }
	public class nrf_cmd_param_config_application_latency_t : btle_cmd_t { public ushort connection_handle, latency; public nrf_application_latency_mode_t mode; }
	public class nrf_cmd_param_config_active_signal_t : btle_cmd_t { public nrf_active_signal_enable_mode_t enable_mode; public byte signal_to_tick_distance; }

	/// <summary>
	/// An event; each event, and each Command Complete with return parameters, has its derived
	/// class. opcode is the Command_Opcode of Command Complete and Command Status.
	/// </summary>
	public class btle_event_t { public btle_event_code_t event_code; public btle_cmd_opcode_t opcode; }
	public class btle_ev_param_status_only_command_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; }
	public class btle_ev_param_read_bd_addr_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; public byte[] bd_addr; }
	public class btle_ev_param_read_buffer_size_t : btle_event_t
	{
		public btle_status_codes_t status;
		public byte cmd_buffer_depth, hc_synchronous_data_packet_length;
		public ushort hc_acl_data_packet_length, hc_total_num_acl_data_packets, hc_total_num_synchronous_data_packets;
	}
	public class btle_ev_param_read_local_supported_commands_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; public byte[] supported_commands; }
	public class btle_ev_param_read_local_supported_features_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; public byte[] lmp_features; }
	public class btle_ev_param_read_local_version_information_t : btle_event_t
	{
		public btle_status_codes_t status;
		public byte cmd_buffer_depth, hci_version, lmp_version;
		public ushort hci_revision, manufacturer_name, lmp_subversion;
	}
	public class btle_ev_param_read_rssi_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth, rssi; public ushort handle; }
	public class btle_ev_param_read_transmit_power_level_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth, transmit_power_level; public ushort connection_handle; }
	public class btle_ev_param_le_read_advertising_channel_tx_power_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth, transmit_power_level; }
	public class btle_ev_param_le_read_buffer_size_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth, packet_buffer_depth; public ushort packet_length; }
	public class btle_ev_param_le_read_channel_map_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; public ushort connection_handle; public byte[] channel_map; }
	public class btle_ev_param_le_read_supported_states_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; public byte[] le_states; }
	public class btle_ev_param_le_read_whitelist_size_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth, whitelist_size; }
	public class btle_ev_param_le_long_term_key_requested_reply_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; public ushort connection_handle; }
	public class btle_ev_param_le_long_term_key_requested_negative_reply_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; public ushort connection_handle; }
	public class btle_ev_param_le_rand_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; public byte[] random_number; }
	public class btle_ev_param_le_encrypt_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; public byte[] encrypted_data; }
	public class btle_ev_param_flush_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; public ushort connection_handle; }
	public class nrf_ev_param_version_info_t : btle_event_t { public btle_status_codes_t status; public byte cmd_buffer_depth; public byte[] nrf_version_info_string; }
	public class btle_ev_param_disconnection_complete_t : btle_event_t { public btle_status_codes_t status, reason; public ushort connection_handle; }
	public class btle_ev_param_encryption_change_t : btle_event_t { public btle_status_codes_t status; public ushort connection_handle; public btle_encryption_mode_t encryption_enabled; }
	public class btle_ev_param_read_remote_version_information_complete_t : btle_event_t
	{
		public btle_status_codes_t status;
		public ushort connection_handle, manufacturer_name, lmp_subversion;
		public byte lmp_version;
	}
	public class btle_ev_param_hardware_error_t : btle_event_t { public byte hardware_code; }
	public class btle_ev_param_flush_occurred_t : btle_event_t { public ushort handle; }
	public class btle_ev_param_number_of_completed_packets_t : btle_event_t { public byte number_of_handles; public ushort[] connection_handle_array, hc_num_of_completed_packets_array; }
	public class btle_ev_param_data_buffer_overflow_t : btle_event_t { public btle_link_type_t link_type; }
	public class btle_ev_param_encryption_key_refresh_complete_t : btle_event_t { public btle_status_codes_t status; public ushort connection_handle; }
	/// <summary>LE Connection Complete, and the vendor event vs_evt_gap_connected.</summary>
	public class nrf_ev_param_connection_complete_t : btle_event_t
	{
		public btle_status_codes_t status;
		public ushort connection_handle, conn_interval, conn_latency, supervision_timeout;
		public btle_connection_role_t role;
		public btle_address_type_t peer_address_type;
		public byte[] peer_address;
		public btle_clock_accuracy_t clock_accuracy;
	}
	/// <summary>LE Advertising Report: num_reports and the first report.</summary>
	public class btle_ev_param_le_advertising_report_t : btle_event_t
	{
		public byte num_reports, length_data, rssi;
		public btle_report_event_type_t event_type;
		public btle_address_type_t address_type;
		public byte[] address, report_data;
	}
	public class btle_ev_param_le_connection_update_complete_t : btle_event_t { public btle_status_codes_t status; public ushort connection_handle, conn_interval, conn_latency, supervision_timeout; }
	public class btle_ev_param_le_read_remote_used_features_complete_t : btle_event_t { public btle_status_codes_t status; public ushort connection_handle; public byte[] le_features; }
	public class btle_ev_param_le_long_term_key_requested_t : btle_event_t { public ushort connection_handle; public byte[] random_number, encryption_diversifier; }
	public class nrf_ev_param_event_buffer_overflow_t : btle_event_t { public btle_event_code_t related_event_code; public btle_cmd_opcode_t related_op_code; }
}

/// <summary>
/// Constants of the advertising report that LEControlPanel reads through this class.
/// </summary>
public static class hci_coder_net
{
	public const hci_coder.btle_report_event_type_t scHciLeAdvRptEvntTypeConnUndirAdv = hci_coder.btle_report_event_type_t.CONNECTABLE;
	public const hci_coder.btle_report_event_type_t scHciLeAdvRptEvntTypeDirectedAdv = hci_coder.btle_report_event_type_t.DIRECT;
	public const hci_coder.btle_report_event_type_t scHciLeAdvRptEvntTypeScannableUndirAdv = hci_coder.btle_report_event_type_t.DISCOVERABLE;
	public const hci_coder.btle_report_event_type_t scHciLeAdvRptEvntTypeNonConnUndirAdv = hci_coder.btle_report_event_type_t.NON_CONNECTABLE;
	public const hci_coder.btle_report_event_type_t scHciLeAdvRptEvntTypeScanRspAdv = hci_coder.btle_report_event_type_t.SCAN_RESPONSE;
	public const hci_coder.btle_address_type_t scHciLeAdvRptAddrTypePublic = hci_coder.btle_address_type_t.PUBLIC;
	public const hci_coder.btle_address_type_t scHciLeAdvRptAddrTypeRandom = hci_coder.btle_address_type_t.RANDOM;
}
