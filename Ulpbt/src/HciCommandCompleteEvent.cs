using System;
using System.Linq;
using Ulpbt;
using hci_coder;


namespace Ulpbt
{
    /// <summary>
    /// HciCommandCompleteEvent represents the response to a normal command and carries the return status and
    /// in many cases some return data.
    /// </summary>
    public abstract class HciCommandCompleteEvent : HciEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciCommandCompleteEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciCommandCompleteEvent(btle_event_t packet):
            base(packet)
        {
            // This virtual call runs before any constructor body of the derived class.
            // ParseParameters may rely only on decodedEvent, not on state set in a subclass
            // constructor.
            ParseParameters();
        }

        /// <summary>
        /// Parses the general command complete event parameters
        /// </summary>
        protected abstract void ParseParameters();

        /// <summary>
        /// The HciCommandCompleteEvent Opcode
        /// </summary>
        /// <returns>
        /// The Opcode as a btle_cmd_opcode_t object
        /// </returns>
        public btle_cmd_opcode_t GetOpCode()
        {
            // The opcode of the command this event answers, not the event code.
            return this.decodedEvent.opcode; 
        }

        /// <summary>
        /// A property that holds the status code of the command complete event
        /// </summary>
        public btle_status_codes_t Status { get; protected set; }

        /// <summary>
        /// Retrieves the Status of the response to the command
        /// </summary>
        /// <returns>
        /// The status of the command as a btle_status_codes_t object
        /// </returns>
        public btle_status_codes_t GetStatus()
        {
            return this.Status;
        }

        /// <summary>
        /// A property that holds the number of commands that can be buffered at the device
        /// </summary>
        public byte CmdBufferDepth { get; protected set; }

        /// <summary>
        /// Retrieves the number of commands that can be buffered at the device
        /// </summary>
        /// <returns>
        /// A byte representing the number of commands that can be buffered at the device
        /// </returns>
        public byte GetCmdBufferDepth()
        {
            return CmdBufferDepth;
        }

        /// <summary>
        /// Converts the HciCommandCompleteEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciCommandCompleteEvent as a string
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}, OpCode: {1}, Status: {2}",
                        base.ToString(),
                        this.GetOpCode().ToString(),
                        GetStatus().ToString());
        }
    }


    /// <summary>
    /// This event simply contains a status byte and thus provides no additional
    /// data beyond the opcode of the command.
    /// </summary>
    public class HciCommandCompleteStatusOnlyEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciCommandCompleteStatusOnlyEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciCommandCompleteStatusOnlyEvent(btle_event_t packet) :
            base(packet)
        {
        }

        /// <summary>
        /// Used as the fallback for every opcode with no dedicated class. The cast throws
        /// InvalidCastException if the decoder produced another parameter type.
        /// </summary>
        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_status_only_command_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_status_only_command_t)this.decodedEvent).cmd_buffer_depth;
        }
    }

    /// <summary>
    /// HciReadBdAddrEvent represents the response to the command HCI_Read_BD_ADDR
    /// and carries the status and the BD_ADDR of the device.
    /// </summary>
    public class HciReadBdAddrEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciReadBdAddrEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciReadBdAddrEvent(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_read_bd_addr_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_read_bd_addr_t)this.decodedEvent).cmd_buffer_depth;
            this.BdAddress = ((btle_ev_param_read_bd_addr_t)this.decodedEvent).bd_addr;
        }

        /// <summary>
        /// A property that holds the BD_ADDR of the local device
        /// </summary>
        public byte[] BdAddress { get; private set; }

        /// <summary>
        /// Retrieves the BD_ADDR of the local device in the form of a publicDeviceAddress
        /// </summary>
        /// <returns>
        /// returns the BD_ADDR of the local device in the form of a publicDeviceAddress
        /// </returns>
        public WbDeviceAddress GetPublicDeviceAddress()
        {
            // Only the first six bytes from offset 0 are expected, read little-endian as received
            // over HCI.
            WbDeviceAddress packetAddress = null;

            try
            {
                int offset = 0;
                packetAddress = WbDeviceAddress.CreateAddressLtlEnd(this.BdAddress, offset);
            }
            catch
            {
                // Any failure, such as a null or too-short address, is rethrown as
                // ArgumentException and the original exception is lost. ToString below calls this
                // method, so it can throw too.
                throw new System.ArgumentException("Unable to parse public address from command complete packet");
            }

            return packetAddress;
        }

        /// <summary>
        /// Converts the HciReadBdAddrEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns The HciReadBdAddrEvent as a string
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}, BdAddress: 0x{1}",
                base.ToString(),
                GetPublicDeviceAddress().ToString());
        }
    }

    /// <summary>
    /// HciReadBufferSizeEvent represents the response to the command HCI_Read_Buffer_Size
    /// and carries the status, maximum acl and synchronous data packet sizes
    /// allowed by the device
    /// </summary>
    public class HciReadBufferSizeEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciReadBufferSizeEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciReadBufferSizeEvent(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_read_buffer_size_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_read_buffer_size_t)this.decodedEvent).cmd_buffer_depth;
            this.AclDataPacketLength = ((btle_ev_param_read_buffer_size_t)this.decodedEvent).hc_acl_data_packet_length;
            this.SynchDataPacketLength = ((btle_ev_param_read_buffer_size_t)this.decodedEvent).hc_synchronous_data_packet_length;
            this.TotNumAclDataPackets = ((btle_ev_param_read_buffer_size_t)this.decodedEvent).hc_total_num_acl_data_packets;
            this.TotNumSynchDataPackets = ((btle_ev_param_read_buffer_size_t)this.decodedEvent).hc_total_num_synchronous_data_packets;
        }

        /// <summary>
        /// These values are taken from the decoded event without change. Synchronous packet length
        /// is a single byte, while the others are 16-bit.
        /// </summary>
        public UInt16 AclDataPacketLength { get; private set; }
        public byte SynchDataPacketLength { get; private set; }

        public UInt16 TotNumAclDataPackets { get; private set; }
        public UInt16 TotNumSynchDataPackets { get; private set; }

        /// <summary>
        /// Converts the HciReadBufferSizeEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciReadBufferSizeEvent as a string
        /// </returns>
        public override string ToString()
        {
            return String.Format("{0}, AclDataPacketLength: {1}, SynchDataPacketLength: {2}, TotNumAclDataPackets: {3}, TotNumSynchDataPackets: {4}",
                base.ToString(),
                AclDataPacketLength,
                SynchDataPacketLength,
                TotNumAclDataPackets,
                TotNumSynchDataPackets);
        }
    }

    /// <summary>
    /// HciReadLocalSupportedCommandsEvent represents the response to the command 
    /// HCI_Read_Local_Supported_Commands and carries the status and a bit mask 
    /// of all commands support by the device.
    /// </summary>
    public class HciReadLocalSupportedCommandsEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciReadLocalSupportedCommandsEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciReadLocalSupportedCommandsEvent(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_read_local_supported_commands_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_read_local_supported_commands_t)this.decodedEvent).cmd_buffer_depth;
            this.SupportedCommands = ((btle_ev_param_read_local_supported_commands_t)this.decodedEvent).supported_commands;
        }

        /// <summary>
        /// A property that holds a bit mask indicating supported commands
        /// </summary>
        public byte[] SupportedCommands { get; private set; }

        /// <summary>
        /// Converts the HciReadLocalSupportedCommandsEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciReadLocalSupportedCommandsEvent as a string
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}, SupportedCommands: {1}",
                base.ToString(),
                BitConverter.ToString(SupportedCommands));
        }
    }

    /// <summary>
    /// HciReadLocalSupportedFeaturesEvent resresents the response to the command
    /// HCI_Read_Local_Supported_Features and carries the status and a bit mask
    /// of all Bluetooth features supported by the device
    /// </summary>
    public class HciReadLocalSupportedFeaturesEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciReadLocalSupportedFeaturesEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciReadLocalSupportedFeaturesEvent(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_read_local_supported_features_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_read_local_supported_features_t)this.decodedEvent).cmd_buffer_depth;
            // Stored in a public field, so callers can replace the array after parsing.
            this.SupportedFeatures = ((btle_ev_param_read_local_supported_features_t)this.decodedEvent).lmp_features;
        }

        /// <summary>
        /// A property that holds a bit mask indicating the supported feature
        /// </summary>
        public byte[] SupportedFeatures;

        /// <summary>
        /// Converts the HciReadLocalSupportedFeaturesEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciReadLocalSupportedFeaturesEvent as a string
        /// </returns>
        public override string ToString()
        {
            return String.Format("{0}, SupportedFeatures: {1}",
                base.ToString(),
                BitConverter.ToString(SupportedFeatures));
        }
    }

    /// <summary>
    /// HciReadLocalVersionInformationEvent represents the response to the command
    /// HCI_Read_Local_Version_Information and carries the status and local
    /// version information
    /// </summary>
    public class HciReadLocalVersionInformationEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciReadLocalVersionInformationEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciReadLocalVersionInformationEvent(btle_event_t packet):
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_read_local_version_information_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_read_local_version_information_t)this.decodedEvent).cmd_buffer_depth;
            this.HciRevision = ((btle_ev_param_read_local_version_information_t)this.decodedEvent).hci_revision;
            this.HciVersion = ((btle_ev_param_read_local_version_information_t)this.decodedEvent).hci_version;
            this.LmpSubversion = ((btle_ev_param_read_local_version_information_t)this.decodedEvent).lmp_subversion;
            this.LmpVersion = ((btle_ev_param_read_local_version_information_t)this.decodedEvent).lmp_version;
            this.ManufacturerName = ((btle_ev_param_read_local_version_information_t)this.decodedEvent).manufacturer_name;
        }

        /// <summary>
        /// A property that holds the HCI revision
        /// </summary>
        public UInt16 HciRevision { get; private set; }

        /// <summary>
        /// A property that holds the HCI version
        /// </summary>
        public byte HciVersion { get; private set; }

        /// <summary>
        /// A property that holds the LMP subversion
        /// </summary>
        public UInt16 LmpSubversion { get; private set; }

        /// <summary>
        /// A property that holds the LMP version
        /// </summary>
        public byte LmpVersion { get; private set; }

        /// <summary>
        /// A property that holds the manufacturer name
        /// </summary>
        public UInt16 ManufacturerName { get; private set; }

        /// <summary>
        /// Retrieves the HCI revision
        /// </summary>
        /// <returns>
        /// The HCI revision as a UInt16 object
        /// </returns>
        public UInt16 GetHciRevision()
        {
            return HciRevision;
        }

        /// <summary>
        /// Retrieves the HCI version
        /// </summary>
        /// <returns>
        /// The HCI version as a byte
        /// </returns>
        public byte GetHciVersion()
        {
            return this.HciVersion;
        }

        /// <summary>
        /// Retrieves the LMP subversion
        /// </summary>
        /// <returns>
        /// The LMP subversion as a UInt16 object
        /// </returns>
        public UInt16 GetLmpSubversion()
        {
            return this.LmpSubversion;
        }

        /// <summary>
        /// Retrieves the LMP version
        /// </summary>
        /// <returns>
        /// The LMP version as a byte
        /// </returns>
        public byte GetLmpVersion()
        {
            return this.LmpVersion;
        }

        /// <summary>
        /// Retrieves the manufacturer name
        /// </summary>
        /// <returns>
        /// The manufacturer name as a UInt16 object
        /// </returns>
        public UInt16 GetManufacturerName()
        {
            return this.ManufacturerName;
        }

        /// <summary>
        /// Retrieves the local version information as a string
        /// </summary>
        /// <returns>
        /// A string containing all the local version information
        /// </returns>
        public string GetLocalVersionInformation()
        {
            // Field order follows HCI version, revision, LMP version, manufacturer and subversion,
            // not the order of parsing. The hex widths match the field sizes: two digits for bytes
            // and four for 16-bit values.
            string str = String.Format(
                "HciVersion: 0x{0:X2}, " +
                "HciRevision: 0x{1:X4}, " +
                "LmpVersion: 0x{2:X2}, " +
                "ManufacturerName: 0x{3:X4}, " +
                "LmpSubversion: 0x{4:X4}",
                GetHciVersion(),
                GetHciRevision(),
                GetLmpVersion(),
                GetManufacturerName(),
                GetLmpSubversion());

            return str;
        }

        /// <summary>
        /// Converts the HciReadLocalVersionInformationEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciReadLocalVersionInformationEvent as a string
        /// </returns>
        public override string ToString()
        {
            return String.Format("{0}, {1}",
                base.ToString(),
                GetLocalVersionInformation());
        }
    }

    /// <summary>
    /// HciReadRssiEvent represents the response to the command HCI_Read_RSSI and contains
    /// the Rssi value in dBm for the last packet received over the particular device handle.
    /// </summary>
    public class HciReadRssiEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciReadRssiEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciReadRssiEvent(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_read_rssi_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_read_rssi_t)this.decodedEvent).cmd_buffer_depth;
            // The cast reinterprets the raw value as signed dBm, so values of 0x80 and above turn
            // negative. For example, 0xC4 becomes -60.
            this.Rssi = (sbyte)((btle_ev_param_read_rssi_t)this.decodedEvent).rssi;
            this.Handle = ((btle_ev_param_read_rssi_t)this.decodedEvent).handle;
        }

        /// <summary>
        /// A property that holds the Rssi value
        /// </summary>
        public sbyte Rssi { get; private set; }

        /// <summary>
        /// A property that holds the connection handle
        /// </summary>
        public UInt16 Handle { get; private set; }

        /// <summary>
        /// Converts the HciReadRssiEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciReadRssiEvent as a string
        /// </returns>
        public override string ToString()
        {
            // RSSI is printed in signed decimal, for example "-60dBm", and the handle in
            // four-digit hex.
            return string.Format("{0}, Rssi: {1}dBm, ConnectionId: 0x{2:X4}",
                base.ToString(),
                Rssi,
                Handle);
        }
    }

    /// <summary>
    /// HciReadTransmitPowerLevelEvent represents the response to the command HCI_Read_Transmit_Power_Level
    /// and contains the returned current power level from the device.
    /// </summary>
    public class HciReadTransmitPowerLevelEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciReadTransmitPowerLevelEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciReadTransmitPowerLevelEvent(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_read_transmit_power_level_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_read_transmit_power_level_t)this.decodedEvent).cmd_buffer_depth;
            this.ConnectionId = ((btle_ev_param_read_transmit_power_level_t)this.decodedEvent).connection_handle;
            this.TxPowerLevel = ((btle_ev_param_read_transmit_power_level_t)this.decodedEvent).transmit_power_level;
        }

        /// <summary>
        /// A property that holds the connection id
        /// </summary>
        public UInt16 ConnectionId { get; private set; }

        /// <summary>
        /// A property that holds the transmit power level
        /// </summary>
        public UInt16 TxPowerLevel { get; private set; }

        /// <summary>
        /// Converts the HciReadTransmitPowerLevelEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciReadTransmitPowerLevelEvent as a string
        /// </returns>
        public override string ToString()
        {
            // The power level is printed as unsigned hex, exactly as stored, with no conversion to
            // dBm.
            return string.Format("{0}, TxPowerLevel: 0x{1:X4}, ConnectionId: 0x{2:X4}",
                base.ToString(),
                TxPowerLevel,
                ConnectionId);
        }
    }

    /// <summary>
    /// HciLeReadAdvChannelTxPowerEvent represents the response to the command HCI_LE_Read_Adv_Channel_Tx_Power
    /// and contains the returned current power level from the device.
    /// </summary>
    public class HciLeReadAdvChannelTxPowerEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciLeReadAdvChannelTxPowerEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciLeReadAdvChannelTxPowerEvent(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_le_read_advertising_channel_tx_power_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_le_read_advertising_channel_tx_power_t)this.decodedEvent).cmd_buffer_depth;
            this.TxPowerLevel = ((btle_ev_param_le_read_advertising_channel_tx_power_t)this.decodedEvent).transmit_power_level;
        }

        /// <summary>
        /// A property that holds the transmit power level
        /// </summary>
        public UInt16 TxPowerLevel { get; private set; }

        /// <summary>
        /// Converts the HciLeReadAdvChannelTxPowerEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciLeReadAdvChannelTxPowerEvent as a string
        /// </returns>
        public override string ToString()
        {
            // The value is printed as unsigned hex, exactly as stored, with no conversion to dBm.
            return string.Format("{0}, TxPowerlevel: 0x{1:X4}",
                base.ToString(),
                TxPowerLevel);
        }
    }

    /// <summary>
    /// HciLeReadBufferSizeEvent represents the response to the command HCI_LE_Read_Buffer_Size
    /// and carries the status and the size of the largest data packet accepted by the device.
    /// </summary>
    public class HciLeReadBufferSizeEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciLeReadBufferSizeEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciLeReadBufferSizeEvent(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_le_read_buffer_size_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_le_read_buffer_size_t)this.decodedEvent).cmd_buffer_depth;
            this.PacketLength = ((btle_ev_param_le_read_buffer_size_t)this.decodedEvent).packet_length;
            // The decoder's packet_buffer_depth is exposed as PacketBufferSize, and
            // GetLeBufferSize returns this same value.
            this.PacketBufferSize = ((btle_ev_param_le_read_buffer_size_t)this.decodedEvent).packet_buffer_depth;
        }

        /// <summary>
        /// A property that holds the packet length
        /// </summary>
        public UInt16 PacketLength { get; private set; }

        /// <summary>
        /// A property that holds the packet buffer size
        /// </summary>
        public UInt16 PacketBufferSize { get; private set; }

        /// <summary>
        /// Retrieves the LE buffer size
        /// </summary>
        /// <returns>
        /// The LE buffer size as a UInt16 object
        /// </returns>
        public UInt16 GetLeBufferSize()
        {
            return this.PacketBufferSize;
        }

        /// <summary>
        /// Converts the HciLeReadBufferSizeEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciLeReadBufferSizeEvent as a string
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}, PacketLength: {1}, PacketBufferDepth: {2}",
                base.ToString(),
                this.PacketLength,
                this.GetLeBufferSize());
        }
    }

    /// <summary>
    /// HciLeReadChannelClassificationEvent represents the response to the 
    /// HCI_LE_Read_Channel_Classification, it contains the status, the connection id
    /// and a bit mask of all channels as interpreted by the device
    /// </summary>
    public class HciLeReadChannelClassificationEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciLeReadChannelClassificationEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciLeReadChannelClassificationEvent(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_le_read_channel_map_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_le_read_channel_map_t)this.decodedEvent).cmd_buffer_depth;
            this.ConnectionId = ((btle_ev_param_le_read_channel_map_t)this.decodedEvent).connection_handle;
            // The map bytes are kept in received order and printed that way, with dashes between
            // bytes.
            this.ChannelMap = ((btle_ev_param_le_read_channel_map_t)this.decodedEvent).channel_map;
        }

        /// <summary>
        /// A bit mask of all channels as interpreted by the device
        /// </summary>
        public byte[] ChannelMap { get; private set; }

        /// <summary>
        /// A property that holds the connection id
        /// </summary>
        public UInt16 ConnectionId { get; private set; }

        /// <summary>
        /// Converts the HciLeReadChannelClassificationEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciLeReadChannelClassificationEvent as a string
        /// </returns>
        public override string ToString()
        {
            return String.Format("{0}, ChannelMap: {1}, ConnectionId: 0x{2:X4}",
                base.ToString(),
                BitConverter.ToString(ChannelMap),
                ConnectionId);
        }
    }

    /// <summary>
    /// HciLeReadSupportedStatesEvent represents the response to the command HCI_LE_Read_Supported_States
    /// and carries the status and a bit mask specifying the device's supported states.
    /// </summary>
    public class HciLeReadSupportedStatesEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciLeReadSupportedStatesEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciLeReadSupportedStatesEvent(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_le_read_supported_states_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_le_read_supported_states_t)this.decodedEvent).cmd_buffer_depth;
            this.SupportedStates = ((btle_ev_param_le_read_supported_states_t)this.decodedEvent).le_states;
        }

        /// <summary>
        /// A bit mask indicating the supported states
        /// </summary>
        public byte[] SupportedStates { get; private set; }

        /// <summary>
        /// Converts the HciLeReadSupportedStatesEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciLeReadSupportedStatesEvent as a string
        /// </returns>
        public override string ToString()
        {
            return String.Format("{0}, SupportedStates: {1}",
                base.ToString(),
                BitConverter.ToString(SupportedStates));
        }
    }

    /// <summary>
    /// HciLeReadWhiteListSize represents the response to the command HCI_LE_Read_White_List_Size
    /// and carries the status and size of the whitelist.
    /// </summary>
    public class HciLeReadWhiteListSize : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciLeReadWhiteListSize class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciLeReadWhiteListSize(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_le_read_whitelist_size_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_le_read_whitelist_size_t)this.decodedEvent).cmd_buffer_depth;
            // A single byte, so the reported white-list size is between 0 and 255.
            this.WhiteListSize = ((btle_ev_param_le_read_whitelist_size_t)this.decodedEvent).whitelist_size;
        }

        /// <summary>
        /// A property that holds the size of the white list
        /// </summary>
        public byte WhiteListSize { get; private set; }

        /// <summary>
        /// Converts the HciLeReadWhiteListSize to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciLeReadWhiteListSize as a string
        /// </returns>
        public override string ToString()
        {
            return String.Format("{0}, WhiteListSize: {1}",
                  base.ToString(),
              WhiteListSize);
        }
    }

    /// <summary>
    /// HciLeLongTermKeyRequestedReplyEvent represents the response to the command 
    /// HCI_LE_Long_Term_Key_Requested_Reply and includes the status and 
    /// the input connection id.
    /// </summary>
    public class HciLeLongTermKeyRequestedReplyEvent : HciCommandCompleteEvent
    {
        /// <summary>
        /// Initializes a new instance of the HciLeLongTermKeyRequestedReplyEvent class
        /// </summary>
        /// <param name="packet">
        /// btle_event_t containing the decoded packet
        /// </param>
        public HciLeLongTermKeyRequestedReplyEvent(btle_event_t packet) :
            base(packet)
        {
        }

        protected override void ParseParameters()
        {
            this.Status = ((btle_ev_param_le_long_term_key_requested_reply_t)this.decodedEvent).status;
            this.CmdBufferDepth = ((btle_ev_param_le_long_term_key_requested_reply_t)this.decodedEvent).cmd_buffer_depth;
            // Echoes the handle the reply refers to, so a log reader can match it to the key
            // request it answers.
            this.ConnectionId = ((btle_ev_param_le_long_term_key_requested_reply_t)this.decodedEvent).connection_handle;
        }

        /// <summary>
        /// A property that holds the connection id
        /// </summary>
        public UInt16 ConnectionId { get; private set; }

        /// <summary>
        /// Converts the HciLeLongTermKeyRequestedReplyEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciLeLongTermKeyRequestedReplyEvent as a string
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}, ConnectionId: 0x{1:X4}",
                base.ToString(),
                ConnectionId);
        }
    }
}
