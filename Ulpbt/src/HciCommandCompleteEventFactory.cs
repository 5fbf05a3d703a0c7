/*
 * Maps a decoded command-complete event to the event class that knows its parameter layout,
 * choosing by the opcode of the command being answered. Callers pass the btle_event_t produced by
 * the decoder, and Instantiate picks a subclass. That subclass's constructor runs the
 * HciCommandCompleteEvent constructor, which calls ParseParameters to copy the status, the command
 * buffer depth and any return fields out of the decoded object. The private constructor means the
 * class is never instantiated, so Instantiate is its only entry point.
 */
using System.Linq;
using hci_coder;

namespace Ulpbt
{
    /// <summary>
    /// provides a quick way to construct a recognized Command Complete Event from a raw HCI packet
    /// </summary>
    public class HciCommandCompleteEventFactory
    {
        /// <summary>
        /// Stops the default constructor from being invoked
        /// </summary>
        private HciCommandCompleteEventFactory() 
        { }

        /// <summary>
        /// Returns a fully parsed event and never null, because an unlisted opcode still yields a
        /// status-only event. Parsing happens inside the constructor chosen here. If the decoded
        /// object's runtime type does not match the parameter type that subclass casts to, this
        /// call raises an InvalidCastException instead of failing later.
        /// </summary>
        public static HciCommandCompleteEvent Instantiate(btle_event_t decodedEvent)
        {
            HciCommandCompleteEvent newEvent = null;
            // The opcode is that of the command this event completes, not the event's own code; a
            // null decodedEvent fails here with a NullReferenceException.
            btle_cmd_opcode_t opCode = decodedEvent.opcode;

            switch (opCode)
            {
                case (btle_cmd_opcode_t.HCI_Read_BD_ADDR):
                    newEvent = new HciReadBdAddrEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_Read_Buffer_Size):
                    newEvent = new HciReadBufferSizeEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_Read_Local_Supported_Commands):
                    newEvent = new HciReadLocalSupportedCommandsEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_Read_Local_Supported_Features):
                    newEvent = new HciReadLocalSupportedFeaturesEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_Read_Local_Version_Information):
                    newEvent = new HciReadLocalVersionInformationEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_Read_RSSI):
                    newEvent = new HciReadRssiEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_Read_Transmit_Power_Level):
                    newEvent = new HciReadTransmitPowerLevelEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_LE_Read_Advertising_Channel_Tx_Power):
                    newEvent = new HciLeReadAdvChannelTxPowerEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_LE_Read_Buffer_Size):
                    newEvent = new HciLeReadBufferSizeEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_LE_Read_Channel_Map):
                    newEvent = new HciLeReadChannelClassificationEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_LE_Read_Supported_States):
                    newEvent = new HciLeReadSupportedStatesEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_LE_Read_White_List_Size):
                    newEvent = new HciLeReadWhiteListSize(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_LE_Long_Term_Key_Requested_Reply):
                    newEvent = new HciLeLongTermKeyRequestedReplyEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_LE_Long_Term_Key_Requested_Negative_Reply):
                    newEvent = new HciLeLongTermKeyRequestedNegativeReplyEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_LE_Rand):
                    newEvent = new HciLeRandEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_LE_Encrypt):
                    newEvent = new HciLeEncryptEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.HCI_Flush):
                    newEvent = new HciFlushEvent(decodedEvent);
                    break;
                case (btle_cmd_opcode_t.NRF_Get_Version_Info):
                    newEvent = new NrfGetVersionInfoEvent(decodedEvent);
                    break;
                // Any other opcode falls back to the status-only class, which casts the decoded
                // object to btle_ev_param_status_only_command_t and reads only status and buffer
                // depth.
                default:
                    newEvent = new HciCommandCompleteStatusOnlyEvent(decodedEvent);
                    break;
            }

            return newEvent;
        }
    }
}
