namespace Ulpbt
{
    /// <summary>
    /// An interface for the SduTimer. The SduTimer may be given a preset opcode to watch for.
    /// </summary>
    public interface ISduTimer
    {
        /// <summary>
        /// Raised when the timer expires.
        /// </summary>
        event SduTimedOutHandler TimedOutEvent;

        /// <summary>
        /// Initial value of the timer.
        /// </summary>
        int InitialTimerValue { get; set; }

        /// <summary>
        /// Optional variable for the opcode for which to watch.
        /// </summary>
        byte Opcode { get; set; }

        /// <summary>
        /// If the timer has expired, this is true, otherwise false.
        /// </summary>
        bool HasTimedOut { get; }

        /// <summary>
        /// Get whether the timer is currently running.
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Start the timer.
        /// </summary>
        void StartTimer();

        /// <summary>
        /// Stop the timer.
        /// </summary>
        void StopTimer();

        /// <summary>
        /// Function that takes an opcode and eighter stops the timer of the opcode matches or doesnt do anything if the opcode doesn't match.
        /// </summary>
        /// <param name="opcode">The opcode to process.</param>
        void ProcessOpcode(byte opcode);
    }
}
