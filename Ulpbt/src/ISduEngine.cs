using System;

namespace Ulpbt
{
    #region ISduEngine interface
    /// <summary>
    /// Serial Data Unit Engine interface
    /// </summary>
    public interface ISduEngine
    {
        /// <summary>
        /// Registers the callback and the caller ID for the deliver of
        /// L2CAP packages (sdu)
        /// </summary>
        /// <param name="sduResponseDelegate">Delegate that should be registered</param>
        /// <param name="opcode">Opcode corresponding to the delegate</param>
        void RegisterSduOpcodeDelegate(SduResponseDelegate sduResponseDelegate, byte opcode);

        /// <summary>
        /// Registers a callback and a handle for notifying clients when a handle
        /// has been received which is of interest. This is for Notifcations,
        /// Indications, Broadcasts, and Write Commands.
        /// </summary>
        /// <param name="sduHandleDelegate">Delegate that should be registered</param>
        /// <param name="handle">Handle corresponding to the delegate</param>
        void RegisterHandleDelegate(SduHandleDelegate sduHandleDelegate, ushort handle);

        /// <summary>
        /// Handle transmission of packet
        /// </summary>
        /// <param name="sdu">SDU to be sent</param>
        void Send(L2capSdu sdu);

        /// <summary>
        /// Process incomming packet
        /// Sync Header and Channel ID are verified up front so the delegates don't have to do anything.
        /// Just call sdu.distillPacketLengthAndPayload(); to get a the packet data.
        /// </summary>
        /// <param name="sdu">packet data incomming</param>
        void ProcessIncoming(L2capSdu sdu);
    }
    #endregion
}
