using System;
using System.Threading;

using UlpbtUtils;

namespace Ulpbt {
    public class SduTimer : ISduTimer {
        public const int DefaultTimerValue = 30000;

        private Timer timer;
        private SduTimedOutHandler timedOutHandler;

        public event SduTimedOutHandler TimedOutEvent {
            add {
                timedOutHandler += value;
            }
            remove {
                timedOutHandler -= value;
            }
        }

        /// <summary>
        /// The timeout value expressed in milliseconds.
        /// </summary>
        public int InitialTimerValue { get; set; }
        public byte Opcode { get; set; }
        public bool HasTimedOut { get; private set; }
        public bool IsRunning { get; private set; }

        public SduTimer() {
            init();
        }

        private void init() {
            InitialTimerValue = DefaultTimerValue;
            HasTimedOut = false;
            IsRunning = false;
        }

        /// <summary>
        /// Creates a timer that executes a thread after the <c>InitialTimerValue</c>
        /// has expired and fires the timeout event. It also triggers when <c>ProcessOpcode</c>
        /// has detected a result with a matching <c>Opcode</c>; In this case the timeout
        /// event is not triggered.
        /// </summary>
        public void StartTimer() {
            if (!IsRunning) {
                int periodPreventAutoExcecution = -1;

                // Start timer and add event handler to callback
                // timerCallback is executed after InitialTimerValue has expired
                // The next callback execution is set to Timeout.Infinite, i.e. it is not executed
                timer = new Timer(timerCallback, null, InitialTimerValue, periodPreventAutoExcecution);
                IsRunning = true;
            } else {
                throw new InvalidOperationException("Cannot start new timer. It is already running");
            }
        }

        public void StopTimer() {
            if (IsRunning) {
                timer.Dispose();
                IsRunning = false;
            } else {
                throw new InvalidOperationException("Cannot stop timer. It is not running.");
            }
        }

        public void ProcessOpcode(byte opcode) {
            // A reply that comes after the timer expired finds it stopped already.
            if (opcode == Opcode && IsRunning) {
                StopTimer();
            }
        }

        private void timerCallback(Object data) {
            // Time has expired - notify the user of the event
            if (timedOutHandler != null) {
                timedOutHandler(Opcode);
            }

            timer.Dispose();
            HasTimedOut = true;
            IsRunning = false;
        }
    }
}
