/*
 * Collects trace output and shows it in a DataGridView. Once the constructor registers it as a
 * listener, WriteLine puts each message into a size-limited queue, dropping the oldest entry when
 * full, while Write gathers text until the next WriteLine. A Windows Forms timer calls UpdateGui
 * every RefreshRateMs milliseconds, which moves the queued lines into the binding list behind the
 * grid on the UI thread and selects the last row. Access to the queue and the write buffer is
 * shared between trace threads and the UI thread through logQueueLock.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;

namespace UlpbtUtils
{
    public class LogGridView : TraceListener
    {
        public const int DefaultRefreshRateMs = 500;

        /// <summary>
        /// Keeps every line shown so far; only ClearLog empties it, so it grows without limit,
        /// while logQueue holds only lines not yet shown.
        /// </summary>
        BindingList<LogString> logBindingList = new BindingList<LogString>();

        DataGridView gridView;
        LimitedQueue<string> logQueue;
        bool loggingEnabled;
        int queueCapacity;
        object logQueueLock = new object();

        // Makes recording much faster
        StringBuilder writeBuffer = new StringBuilder();

        private System.Windows.Forms.Timer guiUpdateTimer;

        private bool isTimerEnabled;

        int refreshRate = DefaultRefreshRateMs;

        /// <summary>
        /// Setting this rebuilds the timer with the new interval, which also starts it.
        /// </summary>
        public int RefreshRateMs
        {
            get
            {
                return refreshRate;
            }
            set
            {
                refreshRate = value;
                InitTimer();
            }
        }

        public bool IsAutoRefreshEnabled
        {
            get
            {
                return isTimerEnabled;
            }
            set
            {
                isTimerEnabled = value;

                // Turning auto refresh off disposes the timer; turning it on creates and starts a
                // new one.
                if (IsAutoRefreshEnabled)
                    InitTimer();
                else 
                    DisposeTimer();
            }
        }

        public LogGridView(DataGridView gridView, int queueCapacity)
        {
            // This runs InitTimer before gridView is assigned, and InitTimer below disposes that
            // timer and starts a fresh one.
            IsAutoRefreshEnabled = true;

            this.gridView = gridView;
            this.queueCapacity = queueCapacity;
            this.gridView.DataSource = logBindingList;
            logQueue = new LimitedQueue<string>(queueCapacity);
            // Adds this object to the listener collection that Debug and Trace output goes to.
            Debug.Listeners.Add(this);

            InitTimer();
        }

        public void InitTimer()
        {
            // Disposing the previous timer first keeps only one timer ticking.
            if (guiUpdateTimer != null)
                guiUpdateTimer.Dispose();

            guiUpdateTimer = new System.Windows.Forms.Timer();
            guiUpdateTimer.Interval = RefreshRateMs;
            guiUpdateTimer.Tick += this.OnTimerTick;
            guiUpdateTimer.Start();
        }

        public void DisposeTimer()
        {
            guiUpdateTimer.Dispose();
        }

        void OnTimerTick(object sender, EventArgs e)
        {
            UpdateGui();
        }

        public void SetQueueCapacity(int newQueueCapacity)
        {
            queueCapacity = newQueueCapacity;
            // Any lines still waiting in the old queue are discarded along with it.
            logQueue = new LimitedQueue<string>(queueCapacity);
        }

        public int GetQueueCapacity()
        {
            return queueCapacity;
        }

        void UpdateGui(object data)
        {
            UpdateGui();
        }

        public void UpdateGui()
        {
	        // Trace output can come from any thread, so the grid update is posted to the thread
	        // that owns the grid.
	        if (gridView.InvokeRequired)
	        {   
                gridView.BeginInvoke((MethodInvoker)(() => UpdateGridFromList()));
	            return;
	        }
            UpdateGridFromList();
        }

        private void UpdateGridFromList()
        {
            lock (logQueueLock)
            {
                int count = logQueue.Count;
                // When nothing new is queued, the grid is left alone, including its selected row.
                if (count == 0)
                    return;

                // The data source is detached while rows are added and attached again afterwards.
                gridView.DataSource = null;

                for (int i = 0; i < count; ++i)
                {
                    string logEntry = logQueue.Dequeue();
                    logBindingList.Add(new LogString(logEntry));
                }
            }

            gridView.DataSource = logBindingList;
            gridView.Columns[0].Width = 1300;

            // Selecting the last row scrolls the grid to the newest entry.
            gridView.CurrentCell = gridView[0, (gridView.Rows.Count - 1)];
        }

        public void ClearLog()
        {
            lock (logQueueLock)
            {
                logBindingList.Clear();
                logQueue.Clear();
                GC.Collect();
            }
        }

        public void EnableLogging(bool enableLogging)
        {
            loggingEnabled = enableLogging;
        }

        /// <summary>
        /// Text from Write is joined with a space after each piece until the next WriteLine turns
        /// it into one queue entry.
        /// </summary>
        public override void Write(string message)
        {
            lock (logQueueLock)
            {
                writeBuffer.Append(message);
                writeBuffer.Append(" ");
            }
        }

        /// <summary>
        /// Must be called with logQueueLock held, as WriteLine does.
        /// </summary>
        void FlushWriteBuffer()
        {
            if (writeBuffer.Length > 0)
            {
                logQueue.Enqueue(writeBuffer.ToString());
                writeBuffer = new StringBuilder();
            }
        }

        public override void WriteLine(string message)
        {
            lock (logQueueLock)
            {
                FlushWriteBuffer();
                // The buffered Write text is queued before the new message, which keeps the two in
                // call order.
                logQueue.Enqueue(message);
            }
        }
    }


}
