namespace Ulpbt
{
    /// <summary>
    /// Interface used to allow the MainNewForm to call certain things in the implementation of the HciDataComm.
    /// </summary>
    public interface IHciDataComm
    {
        #region Events
        /// <summary>
        /// Gets notified of the progress for sending a data packet.
        /// </summary>
        event SendDataPacketProgress SendDataPacketProgressEvent;
        #endregion

        #region Methods
        /// <summary>
        /// Method to send a data packet.
        /// </summary>
        /// <param name="dataPacket">The data packet to send.</param>
        void SendDataPacket(HciDataPacket dataPacket);

        /// <summary>
        /// Method to cancel the data packet being sent.
        /// </summary>
        void CancelSendDataPacket();

        /// <summary>
        /// Called by the MainForm when it's done sending a data packet.
        /// </summary>
        void DataPacketSent();
        #endregion
    }
}
