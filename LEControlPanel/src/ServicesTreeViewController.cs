using Ulpbt;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace LEControlPanel
{
    /// <summary>
    /// Collects attribute updates from any thread and applies them in batches on a UI timer tick.
    /// The changed node is highlighted for HighlightTimerIntervalMs.
    /// </summary>
    public class ServicesTreeViewController
    {
        /// <summary>
        /// Default background update timer interval.
        /// </summary>
        public const int DefaultUpdateTimerIntervalMs = 25;

        /// <summary>
        /// General purpose background update timer interval.
        /// </summary>
        public int UpdateTimerInterval { get; set; }
        /// <summary>
        /// Default highlight timer interval.
        /// </summary>
        public const int DefaultHighlightTimerIntervalMs = 250;

        /// <summary>
        /// Highlight timer interval.
        /// </summary>
        public int HighlightTimerIntervalMs { get; set; }

        /// <summary>
        /// Background update worker thread.
        /// </summary>
        private BackgroundWorker nodeHighlightWorker = new BackgroundWorker();

        /// <summary>
        /// General purpose background update timer.
        /// </summary>
        private Timer updateViewTimer = null;

        /// <summary>
        /// When new gatt attributes are received, rather than updating the entire tree or refreshing it,
        /// only the refreshed tree nodes at a given time are going to be updated.
        /// </summary>
        private Dictionary<TreeNode, GattAttribute> updatedNodeAttributePairs = new Dictionary<TreeNode, GattAttribute>();

        /// <summary>
        /// Highlight timer object.
        /// </summary>
        private Timer mainHighlightOffTimer;

        /// <summary>
        /// Highlighted tree node.
        /// </summary>
        private TreeNode currentHightlightNode = null;

        /// <summary>
        /// Tree view control instance.
        /// </summary>
        private TreeView treeView;

        /// <summary>
        ///  Default constructor.
        /// </summary>
        /// <param name="tv">Target treeview control.</param>
        public ServicesTreeViewController(TreeView tv)
        {
            treeView = tv;
            // Intervals must be set before the timers start, since StartUpdateViewTimer reads
            // UpdateTimerInterval.
            UpdateTimerInterval = DefaultUpdateTimerIntervalMs;
            HighlightTimerIntervalMs = DefaultHighlightTimerIntervalMs;
            StartUpdateViewTimer();
            InitializeMainHighligtOffTimer();

        }

        /// <summary>
        /// Clear all nodes found in treeview control.
        /// </summary>
        public void ClearNodes()
        {
            treeView.Nodes.Clear();
        }

        #region General purpose background update timer methods.

        /// <summary>
        /// Update user interface on main thread. 
        /// </summary>
        private void UpdateView()
        {
            // Swapping the batch out before processing keeps updates added during the loop for the
            // next tick.
            Dictionary<TreeNode, GattAttribute> updatedNodeAttributeSet;
            lock (updatedNodeAttributePairs)
            {
                if (updatedNodeAttributePairs.Count == 0) return;

                // Having a copy of a dictionary while the original is used to update the view may
                // minimize the risk of missing a new attribute received while we are processing the message.
                updatedNodeAttributeSet = new Dictionary<TreeNode, GattAttribute>(updatedNodeAttributePairs);

                // Clear the original dictionary.
                updatedNodeAttributePairs.Clear();
            }

            foreach(var nodeAttribute in updatedNodeAttributeSet)
            {
                var node = nodeAttribute.Key;

                UpdateSpecificAttributeNode(node, nodeAttribute.Value);

                // Only one node stays highlighted. TurnHighlightOn clears the previous one, and
                // the single off-timer restarts for the newest node.
                TurnHighlightOn(node);

                ConfigureMainHighlightOffTimer(node);


            }
        }

        /// <summary>
        /// Pass the node and the attribute. 
        /// The next time the background update timer cycles, the update is made. 
        /// </summary>
        /// <param name="handle">Node attribute handle (to identify the node).</param>
        /// <param name="attr">New attribute received from the slave device.</param>
        public void UpdateAttributeNode(String handle, GattAttribute attr)
        {
            // Searches all levels by key. Only the first match is updated.
            var nodes = treeView.Nodes.Find(handle, true);

            if (nodes == null) return;
            if (nodes.Length <1) return;

            var node = nodes[0];

            // The last attribute for a node within a tick replaces any earlier one.
            lock (updatedNodeAttributePairs)
            {
                updatedNodeAttributePairs[node] = attr;
            }

        }

        /// <summary>
        /// Update a node onto the user interface.
        /// </summary>
        /// <param name="node">This is the node you want to update.</param>
        /// <param name="attr">This is the new attribute you want to show.</param>
        public void UpdateSpecificAttributeNode(TreeNode node, GattAttribute attr)
        {

            // This runs from the timer tick on the UI thread, so the BeginInvoke branch serves
            // only calls from other threads.
            if (treeView.InvokeRequired == true)
            {
                treeView.BeginInvoke(
                    new MethodInvoker(
                        delegate()
                        {
                            GattUtils.TreeViewUpdateGattAttribute(attr, node);
                        }));
            }
            else
            {
              
                GattUtils.TreeViewUpdateGattAttribute(attr, node);
            }
        }


        private void InitializeMainHighligtOffTimer()
        {
            mainHighlightOffTimer = new Timer();
            // Removing before adding keeps the handler from being attached twice.
            mainHighlightOffTimer.Tick -= OnHighlightOffTimerTick;
            mainHighlightOffTimer.Tick += OnHighlightOffTimerTick;
        }

        private void ConfigureMainHighlightOffTimer(TreeNode node)
        {
            // Stopping first restarts the full interval, so a node that keeps updating stays
            // highlighted.
            mainHighlightOffTimer.Stop();
            mainHighlightOffTimer.Interval = HighlightTimerIntervalMs;
            mainHighlightOffTimer.Tag = node;
            mainHighlightOffTimer.Start();
        }

        private void OnHighlightOffTimerTick(Object sender, EventArgs e)
        {
            var timer = sender as Timer;
            if (timer == null) return;

            // Stopped before use, so each highlight is cleared only once.
            timer.Stop();

            var node = timer.Tag as TreeNode;
            if (node == null) return;

            TurnHighlightOff(node);
        }

        private void TurnHighlightOn(TreeNode node)
        {
            if (node == null) return;

            if (currentHightlightNode != node)
            {
                TurnHighlightOff(currentHightlightNode);
                currentHightlightNode = node;
            }

            node.BackColor = Color.LightGreen;
            currentHightlightNode = node;
        }

        private void TurnHighlightOff(TreeNode node)
        {
            if (node == null) return;

            node.BackColor = Color.White;
        }



        public void StartUpdateViewTimer()
        {
            // Any earlier timer is disposed so only one tick handler keeps firing.
            if (updateViewTimer != null)
            {
                updateViewTimer.Dispose();
            }

            updateViewTimer = new Timer();
            updateViewTimer.Interval = UpdateTimerInterval;
            updateViewTimer.Tick += OnUpdateViewTimerTick;
            updateViewTimer.Start();
        }


        public void StopUpdateViewTimer()
        {
            if (updateViewTimer == null) return;
            updateViewTimer.Dispose();
        }

        /// <summary>
        /// Applies the pending node updates on each timer tick.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void OnUpdateViewTimerTick(Object sender, EventArgs e)
        {
            try
            {
                UpdateView();
            }
            catch(InvalidOperationException ex)
            {
                UlpbtUtils.Debugging.DebugEntry(String.Format("Debug message: {0}", ex.Message));
            }
        }

        #endregion

 
    }
}
