/*
 * Turns one raw HCI event packet into a typed event object. Instantiate copies the bytes into a
 * decoder made for that call, decodes them, then switches on the decoded event code and passes the
 * decoded event to the matching type's own Instantiate. Decode failures and event codes with no
 * case both end in an exception instead of a result. The data controller relies on the connection
 * and Number of Completed Packets types built here to keep its buffer count right.
 */
using System;
using hci_coder;

namespace Ulpbt
{
    public class HciEventFactory
    {
        /// <summary>
        /// The private constructor means the class is used only through its static Instantiate.
        /// </summary>
        private HciEventFactory()
        {
        }

        /// <summary>
        /// Instantiate HciPacket depending on type
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        static public HciEvent Instantiate(byte[] packet)
        {
            // This starting null is never returned as it stands, because every case assigns the
            // variable and the default throws.
            HciEvent hciEvent = null;
            btle_event_code_t eventCode;
            btle_event_t btleEvent;

            // Each call decodes into its own decoder, so calls share no decoder state.
            hci_ev_decoder decoder = new hci_ev_decoder();
            // Throws if the packet is longer than the decoder's buffer.
            Array.Copy(packet, decoder.hci_event, packet.Length);

            try
            {
                // Only decoding and reading the result are guarded. An exception from the
                // Array.Copy above is not wrapped.
                decoder.ev_decode();

                // Both values are read inside the try. The catch always throws, so the switch
                // below sees them assigned.
                eventCode = decoder.btle_event.event_code;
                btleEvent = decoder.btle_event;
            }
            catch (Exception e)
            {
                // Any decoder failure becomes an ArgumentException, and only the inner message is
                // kept.
                throw new ArgumentException(string.Format("Could not decode event packet: {0}", e.Message));
            }

            // Each case hands over the whole decoded event, and the chosen type reads its own
            // fields from it.
            switch (eventCode)
            {
                case btle_event_code_t.BTLE_EVT_CODE_LE_ADVERTISING_REPORT:
                    hciEvent = HciAdvPacketReportEvent.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.BTLE_EVT_CODE_LE_CONNECTION_COMPLETE:
                    // The data controller sets its in-flight packet count to zero when it sees
                    // this type.
                    hciEvent = HciLLConnectionCreatedEvent.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.BTLE_EVT_CODE_DISCONNECTION_COMPLETE:
                    // The data controller cancels any send that is waiting for buffer space when
                    // it sees this type.
                    hciEvent = HciLLConnectionTerminationEvent.Instantiate(btleEvent);       
                    break;

                case btle_event_code_t.BTLE_EVT_CODE_LE_CONNECTION_UPDATE_COMPLETE:
                    hciEvent = HciConnectionParametersUpdateCompleteEvent.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.BTLE_EVT_CODE_LE_LONG_TERM_KEY_REQUESTED:
                    hciEvent = HciLongTermKeyRequestedEvent.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.BTLE_EVT_CODE_ENCRYPTION_CHANGE:
                    hciEvent = HciEncryptionChangeEvent.Instantiate(btleEvent);
                    break;

                case btle_event_code_t.BTLE_EVT_CODE_NUMBER_OF_COMPLETED_PACKETS:
                    // The data controller subtracts this event's packet count from its in-flight
                    // count and then releases a sender that is waiting for buffer space.
                    hciEvent = HciNumCompletedPacketsEvent.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.BTLE_EVT_CODE_COMMAND_COMPLETE:
                    // Command Complete events are handed to a second factory that picks the type
                    // by command.
                    hciEvent = HciCommandCompleteEventFactory.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.BTLE_EVT_CODE_COMMAND_STATUS:
                    hciEvent = HciCommandStatusEvent.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.BTLE_EVT_CODE_HARDWARE_ERROR:
                    hciEvent = HciErrorEvent.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.BTLE_EVT_CODE_DATA_BUFFER_OVERFLOW:
                    hciEvent = HciDataBufferOverflowEvent.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.BTLE_EVT_CODE_NRF_EVENT_BUFFER_OVERFLOW:
                    hciEvent = HciVsNrfEventBufferOverflowEvent.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.BTLE_EVT_CODE_ENCRYPTION_KEY_REFRESH_COMPLETE:
                    hciEvent = HciEncryptionKeyRefreshCompleteEvent.Instantiate(btleEvent);

                    break;


                case btle_event_code_t.BTLE_EVT_CODE_FLUSH_OCCURED:
                    hciEvent = HciFlushOccuredEvent.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.BTLE_EVT_CODE_READ_REMOTE_USED_FEATURES_COMPLETE:
                    hciEvent = HciReadRemoteUsedFeaturesCompleteEvent.Instantiate(btleEvent);
                    break;

                case btle_event_code_t.BTLE_EVT_CODE_READ_REMOTE_VERSION_INFORMATION_COMPLETE:
                    hciEvent = HciReadRemoteVersionInformationCompleteEvent.Instantiate(btleEvent);

                    break;

                case btle_event_code_t.vs_evt_gap_connected:
                    // The vendor connected event is relabelled as a standard LE connection
                    // complete and handled as one.
                    btleEvent.event_code = btle_event_code_t.BTLE_EVT_CODE_LE_CONNECTION_COMPLETE;
                    // The code is changed before Instantiate is called, so the created event
                    // carries the standard code and not the vendor one.
                    hciEvent = HciLLConnectionCreatedEvent.Instantiate(btleEvent);
                    break;

                default:
                    // Event codes with no case here throw instead of returning null.
                    throw new NotImplementedException(
                        string.Format("Event {0} not implemented", eventCode.ToString()));
            }

            return hciEvent;
        }
    }
}
