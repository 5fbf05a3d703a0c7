/*
 * Turns WMI notifications about Win32_USBHub instances into two plain .NET events.
 * StartUsbWatchers creates and starts one watcher for creation events and one for deletion events
 * in root\CIMV2, each polling every three seconds. StopUsbWatchers unhooks, stops and disposes
 * them. Subscribers get only this object as sender and an empty EventArgs, with nothing about
 * which device changed.
 */
using System;
using System.Management;

namespace UlpbtUtils
{
    public class UsbNotifier
    {
        public event EventHandler<System.EventArgs> UsbAdded;
        public event EventHandler<System.EventArgs> UsbRemoved;

        /// <summary>
        /// These stay null if setup threw, which the stop methods check for.
        /// </summary>
        private ManagementEventWatcher removalWatcher;
        private ManagementEventWatcher insertionWatcher;

        public UsbNotifier() { }

        /// <summary>
        /// Removal is hooked before insertion; a failure in either is printed to the console and
        /// does not keep the other from being set up.
        /// </summary>
        public void StartUsbWatchers()
        {
            AddRemovalUsbHandler();
            AddInsertionUsbHandler();
        }

        public void StopUsbWatchers()
        {
            StopRemovalWatcher();
            StopInsertionWatcher();
        }

        private void AddRemovalUsbHandler()
        {
            ManagementScope scope = new ManagementScope(@"root\CIMV2");
            scope.Options.EnablePrivileges = true;
            try
            {
                WqlEventQuery query = new WqlEventQuery();
                query.EventClassName = "__InstanceDeletionEvent";
                // WithinInterval sets the polling period, so a plug or unplug can be reported up
                // to about three seconds late.
                query.WithinInterval = new TimeSpan(0, 0, 3);

                query.Condition = "TargetInstance ISA 'Win32_USBHub'";
                removalWatcher = new ManagementEventWatcher(scope, query);
                removalWatcher.EventArrived += new EventArrivedEventHandler(UsbWasRemoved);
                removalWatcher.Start();
            }
            catch (Exception e)
            {
                // Setup errors are only printed; removalWatcher may then stay null, and no removal
                // events arrive.
                Console.WriteLine(e.Message);
            }
        }

        private void AddInsertionUsbHandler()
        {
            ManagementScope scope = new ManagementScope(@"root\CIMV2");
            scope.Options.EnablePrivileges = true;
            try
            {
                WqlEventQuery query = new WqlEventQuery();
                query.EventClassName = "__InstanceCreationEvent";
                query.WithinInterval = new TimeSpan(0, 0, 3);
                query.Condition = "TargetInstance ISA 'Win32_USBHub'";
                insertionWatcher = new ManagementEventWatcher(scope, query);
                insertionWatcher.EventArrived += new EventArrivedEventHandler(UsbWasAdded);
                insertionWatcher.Start();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private void StopRemovalWatcher()
        {
            if (removalWatcher == null) { return; }
            // A new delegate built from the same instance method compares equal to the one added,
            // so this removes the earlier subscription.
            removalWatcher.EventArrived -= new EventArrivedEventHandler(UsbWasRemoved);
            removalWatcher.Stop();
            removalWatcher.Dispose();
        }

        private void StopInsertionWatcher()
        {
            if (insertionWatcher == null) { return; }
            insertionWatcher.EventArrived -= new EventArrivedEventHandler(UsbWasAdded);
            insertionWatcher.Stop();
            insertionWatcher.Dispose();
        }

        private void UsbWasAdded(object sender, System.EventArgs e)
        {
            // With no subscribers, the WMI event is dropped.
            if (UsbAdded == null) { return; }
            UsbAdded(this, new System.EventArgs());
        }

        private void UsbWasRemoved(object sender, System.EventArgs e)
        {
            if (UsbRemoved == null) { return; }
            UsbRemoved(this, new System.EventArgs());
        }
    }
}
