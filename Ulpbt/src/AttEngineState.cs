using System;

namespace Ulpbt
{
    /// <summary>
    /// Idle is the default value because it is the first member, which equals 0.
    /// </summary>
    public enum AttEngineState
    {
        /// <summary>
        /// The AttEngine is not in the middle of a transaction with the peer
        /// </summary>
        Idle,
        
        /// <summary>
        /// The AttEngine has sent a request to the peer, but has not received a
        /// response yet. This includes when the AttEngine is in the middle of
        /// receiving a multi-packet message that is a valid Attribute Protocol
        /// (att) response. (This state does not apply to att confirmations)
        /// </summary>
        WaitingForPeerResponse,

        /// <summary>
        /// The AttEngine received a valid request and is in the middle of getting
        /// a respons for the peer by processing the request and possibly waiting
        /// for asynchrous information.
        /// </summary>
        WaitingForAppCallback,
    }
}
