/*
 * Defines the contract for an ACI driver that opens (optionally by id), closes, resets and writes
 * packets, and reports received packets, state changes and exceptions through events instead of
 * return values.
 */
using System;

namespace Ulpbt.Aci
{
    public enum AciDriverState
    {
        openedState,
        closedState
    }

    public enum AciHardware
    {
        Pinky,
        Sapphire
    }

    public delegate void PacketReceived( byte[] packet );
    
    public delegate void StateChanged( AciDriverState newState );

    public delegate void ExceptionOccured( Exception exception );

    public interface IAciDriver
    {
        event PacketReceived PacketReceivedEvent;
        event StateChanged StateChangedEvent;
        event ExceptionOccured ExceptionOccuredEvent;
        void Open();
        void Open( string id );
        void Close();
        void WritePacket( byte[] packet );
        void Reset();
    }
}
