namespace Obnodor
{
    /// <summary>
    /// The reason a connection ended: the HCI reason code of the Disconnection Complete event (int-based,
    /// as the engine reports it as a plain int).
    /// </summary>
    public enum DisconnectReason
    {
        AuthenticationFailure = 0x05,
        ConnectionTimeout = 0x08,
        RemoteUserTerminatedConnection = 0x13,
        RemoteDeviceTerminatedConnectionDueToLowResources = 0x14,
        RemoteDeviceTerminatedConnectionDueToPowerOff = 0x15,
        ConnectionTerminatedByLocalHost = 0x16,
        UnsupportedRemoteFeature = 0x1A,
        LinkLayerResponseTimeout = 0x22,
        PairingWithUnitKeyNotSupported = 0x29,
        UnacceptableConnectionInterval = 0x3B,
        ConnectionTerminatedDueToMicFailure = 0x3D,
        ConnectionFailedToBeEstablished = 0x3E
    }
}
