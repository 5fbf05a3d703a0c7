using System;

namespace Ulpbt
{
    /// <summary>
    /// Delegate used for notification of progress of a sent data packet.
    /// </summary>
    /// <param name="progressState">The state of the sent data packet.</param>
    public delegate void SendDataPacketProgress(SendDataPacketProgressState progressState);

    /// <summary>
    /// A packet ends in either FinishedWaitingForMutexSuccess or FinishedWaitingForMutexFailure.
    /// </summary>
    public enum SendDataPacketProgressState
    {
        Idle,                           // Initial state
        WaitingForMutex,                // The mutex is taken, so we're waiting to take it
        FinishedWaitingForMutexSuccess, // We finished waiting and sent the packet
        FinishedWaitingForMutexFailure  // We faild to get the mutex before timing out
    }
}
