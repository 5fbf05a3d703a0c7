/*
 * Wraps a decoded command status event and exposes its status, command buffer depth and opcode.
 * InstantiateAndCheck builds the wrapper and throws ArgumentException when the packet's opcode
 * differs from the expected one. This lets a caller waiting on a particular command construct and
 * validate the event in one call.
 */
using System;
using hci_coder;

namespace Ulpbt
{
    public class HciCommandStatusEvent : HciEvent
    {

        btle_ev_param_status_only_command_t currentEvent;

        private HciCommandStatusEvent(btle_event_t packet)
            : base(packet)
        {
            currentEvent = (btle_ev_param_status_only_command_t)decodedEvent;
        }

        public btle_status_codes_t GetStatus()
        {
            return currentEvent.status;
        }

        public byte GetCmdBufferDepth()
        {
            return currentEvent.cmd_buffer_depth;
        }

        public btle_cmd_opcode_t GetOpCode()
        {
            // The opcode is read from the base class's decodedEvent, not from the cast
            // currentEvent field.
            return decodedEvent.opcode;
        }

        /// <summary>
        /// Use this method for create + check code in a single step
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="opCode"></param>
        /// <returns></returns>
        public static HciCommandStatusEvent InstantiateAndCheck(btle_event_t packet, btle_cmd_opcode_t opCode)
        {
            HciCommandStatusEvent retVal = new HciCommandStatusEvent(packet);
            if (retVal.GetOpCode() != opCode)
            {
                throw new ArgumentException("Packet opcode does not match the given opcode");
            }

            return retVal;
        }

        public override string ToString()
        {
            // The placeholders are numbered out of order so that the opcode (argument 2) prints
            // before the status (argument 1).
            return string.Format("{0}, OpCode: {2}, Status: {1}",
                base.ToString(), GetStatus().ToString(), GetOpCode().ToString());
        }

        public static HciCommandStatusEvent Instantiate(btle_event_t packet)
        {
            return new HciCommandStatusEvent(packet);
        }

    }
}
