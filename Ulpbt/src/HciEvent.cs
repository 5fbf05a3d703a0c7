using System;
using System.Linq;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    /// <summary>
    /// HciEvent is the base class of the hierarchy representing HCI events
    /// </summary>
    public class HciEvent
    {
        /// <summary>
        /// Decoded form of the event. GetAsPacket re-encodes it, and subclasses cast it to their
        /// own parameter types.
        /// </summary>
        protected btle_event_t decodedEvent;

        /// <summary>
        /// Initializes a new instance of the HciEvent class
        /// </summary>
        /// <param name="packet">
        /// byte[] containing the packet to be converted to an event
        /// </param>
        /// <param name="eventId">
        /// byte specifying the eventId of the event
        /// </param>
        /// <remarks>
        /// This constructor has been deprecated, the constructor that takes a decoded btle_event_t
        /// should be used instead
        /// </remarks>
        protected HciEvent(byte[] packet, byte eventId)
            //throws an exception on the constructor to indicate that this constructor is no longer valid
        {
            // Always throws, so subclasses must chain to the btle_event_t constructor instead.
            throw new NotSupportedException("This constructor has been deprecated");
        }

        /// <summary>
        /// Initializes a new instance of the HciEvent class
        /// </summary>
        /// <param name="hciEvent">
        /// btle_event_t representing the HCI packet
        /// </param>
        /// <remarks>
        /// This is the constructor that should be invoked as it takes the btle_event_t
        /// that has been returned from the frameParse method of a hci_ev_coder
        /// </remarks>
        protected HciEvent(btle_event_t hciEvent)
        {
            // The reference is stored as given. Later changes to that object show up in every
            // getter and in GetAsPacket.
            decodedEvent = hciEvent;
        }

        /// <summary>
        /// Retrieves the eventId of the underlying packet
        /// </summary>
        /// <returns>
        /// btle_event_code_t containing the event id
        /// </returns>
        public btle_event_code_t GetEventId()
        {
            return decodedEvent.event_code;
        }

        /// <summary>
        /// Retrieves the name of the event in string format
        /// </summary>
        /// <returns>
        /// Returns the name of the event as a string
        /// </returns>
        public string GetEventIdAsString()
        {
            return decodedEvent.event_code.ToString();
        }

        /// <summary>
        /// Converts the HCI event back to its original form.
        /// </summary>
        /// <returns>
        /// All the underlying bytes of the packet
        /// </returns>
        public byte[] GetAsPacket()
        {
            // Re-encodes from the decoded object, so the bytes follow the encoder's output and may
            // not match the received bytes exactly.
            hci_ev_encoder eventEncoder = new hci_ev_encoder();
            eventEncoder.btle_event = decodedEvent;
            eventEncoder.ev_encode();
            byte[] hciPacket = eventEncoder.hci_event;

            //packet structure:  event opCode (1 byte), length (1 byte), packet payload (length bytes)
            int eventCodeIndex = 0;
            // Layout: byte 0 is the event code, byte 1 the payload length, and the payload
            // follows.
            int lengthIndex = eventCodeIndex + 1;
            int headerLength = lengthIndex + 1;

            //the length value indicates the length of the packet payload
            int packetLength = hciPacket[lengthIndex];
            // The encoder buffer can be longer than the frame, so only header plus payload is
            // kept. For example, a length byte of 4 gives 2 + 4 = 6 bytes.
            int frameLength = headerLength + packetLength;

            //create an array to hold the data
            byte[] devicePacket = new byte[frameLength];

            //populate the fields
            Array.Copy(hciPacket, devicePacket, frameLength);

            return devicePacket;
        }

        /// <summary>
        /// Retrieves the underlying byte data of an event at the specified location
        /// </summary>
        /// <param name="eventBuffer">
        /// byte array containing the buffered data
        /// </param>
        /// <param name="hciPacketStartingIndex">
        /// starting index in the array
        /// </param>
        /// <returns>
        /// byte array containing the packet
        /// </returns>
        public static byte[] GetEventPacket(
            byte[] eventBuffer,
            int hciPacketStartingIndex)
        {
            // Reads the length byte that follows the event code at the starting index. The start
            // must be at least one byte before the end of the buffer, or this index is out of
            // range.
            int lengthIndex = hciPacketStartingIndex + 1;
            int headerLength = 2;   //event code (1) + length field (1)

            //the length value indicates the length of the packet payload
            int packetLength = eventBuffer[lengthIndex];
            // Worked example: start 3 and a length byte of 4 give a 6-byte frame, copied from
            // buffer indexes 3 to 8.
            int frameLength = headerLength + packetLength;

            byte[] hciPacket = new byte[frameLength];

            // The buffer must hold the whole frame. If the payload is truncated, Array.Copy throws
            // ArgumentException rather than returning a partial packet.
            Array.Copy(eventBuffer, hciPacketStartingIndex, hciPacket, 0, frameLength);
            return hciPacket;
        }

        /// <summary>
        /// Converts the HciEvent to a readable string
        /// </summary>
        /// <returns>
        /// Returns the HciEvent as a string
        /// </returns>
        public override string ToString()
        {
            return String.Format("HCI event: {1}",
                (byte)this.GetEventId(),
                this.GetEventIdAsString());
        }
    }
}
