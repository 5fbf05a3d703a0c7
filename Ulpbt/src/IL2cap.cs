using System;

namespace Ulpbt
{
    /// <summary>
    /// Incoming ATT and SMP packets come through separate events; Send adds the header and channel
    /// ID before transmitting.
    /// </summary>
    public interface IL2cap
    {
        /// <summary>
        /// Raised when an Attribute Protocol packet is received.
        /// 
        /// Callers of this event can assume that the Sync Header and Channel ID
        /// have been verified and that sdu.info contains the correct Channel ID.
        /// They can retrieve the attribute data without re-verifying the Sync Header
        /// or Channel ID.
        ///
        /// If the caller calls sdu.VerifySyncHeaderAndChannelId() and expected
        /// verification to succeed, it is the caller's responsibility to catch
        /// the L2capMalformedPacket and L2capInvalidChannel exceptions.
        /// </summary>
        event L2capAttHandler AttEvent;

        /// <summary>
        /// Raised when a Security Manager Protocol packet is received.
        /// 
        /// Callers of this event can assume that the Sync Header and Channel ID
        /// have been verified and that sdu.info contains the correct Channel ID.
        /// They can retrieve the attribute data without re-verifying the Sync Header
        /// or Channel ID.
        ///
        /// If the caller calls sdu.VerifySyncHeaderAndChannelId() and expected
        /// verification to succeed, it is the caller's responsibility to catch
        /// the L2capMalformedPacket and L2capInvalidChannel exceptions.
        /// </summary>
        event L2capSmpHandler SmpEvent;
        
        /// <summary>
        /// Sets the Sync Header, Length, Channel ID in the PDU and hands it off
        /// for serial transmition to FLARE.
        /// </summary>
        /// <param name="sdu"></param>
        void Send(L2capSdu sdu);
    }

}
