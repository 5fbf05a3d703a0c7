/*
 * Drives one master emulator through a whole central session with a single peer and prints the
 * result of each call. The event handlers are registered before Open, and they fire while the
 * background loop keeps calling Run. DataReceived signals a ManualResetEvent, and the main thread
 * waits on it for the first notification. The pipe setup calls must all come before DiscoverPipes.
 * The loop starts after Open and is stopped and joined before Close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading;
using Obnodor;

namespace MasterEmulatorExample
{
    /// <summary>
    /// Finds the master emulators, opens the first, discovers devices, connects to one (the one named by the
    /// first argument, or else the first found), updates the connection parameters, reads the RSSI, discovers
    /// the peer's services and pipes, receives a notification, writes and reads through pipes, bonds (Just Works),
    /// disconnects, reconnects and encrypts with the bond's keys (RefreshKeys), disconnects and closes, printing
    /// each result.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Volatile so that the loop thread sees the false written near the end of Main and exits;
        /// otherwise it could keep a cached true and Join would never return.
        /// </summary>
        private static volatile bool pulsing = true;

        private static int Main(string[] args)
        {
            var emulator = new MasterEmulator();
            emulator.Connected += (sender, e) => Console.WriteLine("Connected event");
            emulator.Disconnected += (sender, e) => Console.WriteLine("Disconnected event: {0}", e.Value);
            // Manual reset: once any data arrives it stays signalled, so the later wait succeeds
            // even if the notification came before the wait began.
            var notified = new ManualResetEvent(false);
            emulator.DataReceived += (sender, e) => { Console.WriteLine("DataReceived on pipe {0}: {1}", e.PipeNumber, BitConverter.ToString(e.PipeData)); notified.Set(); };
            emulator.PipeError += (sender, e) => Console.WriteLine("PipeError on pipe {0}: {1}", e.PipeNumber, e.ErrorCode);

            Collection<string> serialNumbers = emulator.EnumerateUsb();
            Console.WriteLine("EnumerateUsb: {0}", string.Join(", ", serialNumbers));
            // With no emulator found, Main returns 1 before anything is opened or any thread is
            // started.
            if (serialNumbers.Count == 0)
            {
                return 1;
            }
            emulator.Open(serialNumbers[0]);
            Console.WriteLine("Open {0}: IsOpen {1}", serialNumbers[0], emulator.IsOpen);
            // Run is the execution pulse; callbacks such as the events above are raised from it.
            var pulse = new Thread(() => { while (pulsing) { emulator.Run(); Thread.Sleep(1); } });
            // A background thread does not keep the process alive once Main returns.
            pulse.IsBackground = true;
            pulse.Start();
            Console.WriteLine("ReadBDAddress: {0}", emulator.ReadBDAddress());

            Collection<BtDevice> devices = emulator.DiscoverDevices(2);
            Console.WriteLine("DiscoverDevices: {0} found", devices.Count);
            BtDevice peer = null;
            foreach (BtDevice device in devices)
            {
                string name;
                // TryGetValue leaves name null when no local name was advertised, so such a device
                // can be picked only when no argument is given.
                device.DeviceInfo.TryGetValue(DeviceInfoType.LocalName, out name);
                Console.WriteLine("  {0} ({1}) {2}", device.DeviceAddress, device.DeviceAddress.AddressType, name);
                // The null check keeps the first match. For example, with the argument "Tag" and
                // devices named "A", "Tag" and "Tag" in that order, the second device is chosen.
                if (peer == null && (args.Length == 0 || name == args[0]))
                {
                    peer = device;
                }
            }
            if (peer != null)
            {
                Console.WriteLine("Connect {0}: {1}", peer.DeviceAddress, emulator.Connect(peer.DeviceAddress));
                var parameters = new BtConnectionParameters();
                parameters.ConnectionIntervalMs = 50;
                parameters.SupervisionTimeoutMs = 4000;
                Console.WriteLine("UpdateConnectionParameters (50 ms, 0, 4000 ms): {0}", emulator.UpdateConnectionParameters(parameters));
                Console.WriteLine("ReadRssi: {0} dBm", emulator.ReadRssi());
                Collection<AttributeEntry> attributes = emulator.DiscoverServices();
                Console.WriteLine("DiscoverServices: {0} attributes", attributes.Count);
                foreach (AttributeEntry attribute in attributes)
                {
                    Console.WriteLine("  {0}", attribute);
                }
                // Pipes to the stand-in's Sensor: its characteristic 3E5D0002 written and read, 3E5D0003 notifying.
                const string custom = "3E5D{0}-8F2C-4B7A-9A1E-0C5A1B2C3D4E";
                // The pipe numbers are whatever SetupAssignPipe returns, in call order, and each
                // is used below under its local variable.
                emulator.SetupAddService(new BtUuid(string.Format(custom, "0001")), PipeStore.Remote);
                emulator.SetupAddCharacteristicDefinition(new BtUuid(string.Format(custom, "0002")), 20, new byte[0]);
                int written = emulator.SetupAssignPipe(PipeType.TxAck);
                int read = emulator.SetupAssignPipe(PipeType.Request);
                emulator.SetupAddCharacteristicDefinition(new BtUuid(string.Format(custom, "0003")), 20, new byte[0]);
                int received = emulator.SetupAssignPipe(PipeType.Rx);
                Console.WriteLine("DiscoverPipes: {0}", emulator.DiscoverPipes());
                // Opening the Rx pipe lets the peer's notifications arrive as DataReceived, which
                // then sets the event that the next line waits on.
                emulator.OpenRemotePipe(received);
                Console.WriteLine("OpenRemotePipe {0}", received);
                // WaitOne returns false after 10000 ms with no data, and the run continues either
                // way.
                Console.WriteLine("Notification within 10 s: {0}", notified.WaitOne(10000));
                Console.WriteLine("SendData pipe {0} \"world\": {1}", written, emulator.SendData(written, Encoding.ASCII.GetBytes("world")));
                Console.WriteLine("RequestData pipe {0}: {1}", read, Encoding.ASCII.GetString(emulator.RequestData(read)));
                Console.WriteLine("Bond: {0}", emulator.Bond());
                // Waits, polling every 10 ms with no timeout, until encryption is no longer
                // ongoing, so that the IsLinkEncrypted read shows how the bond ended.
                while (emulator.IsEncryptionOngoing)
                {
                    Thread.Sleep(10);
                }
                Console.WriteLine("IsLinkEncrypted: {0}", emulator.IsLinkEncrypted);
                Console.WriteLine("GetBondInformation: {0}", emulator.GetBondInformation());
                Console.WriteLine("Disconnect: {0}", emulator.Disconnect());
                Console.WriteLine("Connect {0}: {1}", peer.DeviceAddress, emulator.Connect(peer.DeviceAddress));
                Console.WriteLine("RefreshKeys: {0}", emulator.RefreshKeys());
                Console.WriteLine("IsLinkEncrypted: {0}", emulator.IsLinkEncrypted);
                Console.WriteLine("Disconnect: {0}", emulator.Disconnect());
            }
            // Gives the loop 100 ms more of Run calls, so events from the last disconnect can
            // still be printed.
            Thread.Sleep(100);
            pulsing = false;
            // Joining before Close ensures Run is never called on a closed emulator.
            pulse.Join();
            emulator.Close();
            Console.WriteLine("Close: IsOpen {0}", emulator.IsOpen);
            // The exit code depends only on whether a peer was chosen, not on the results printed.
            return peer != null ? 0 : 1;
        }
    }
}
