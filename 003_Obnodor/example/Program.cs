using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Obnodor;

namespace MasterEmulatorExample
{
    /// <summary>
    /// Finds the master emulators, opens the first, discovers devices, connects to one (the one named by the
    /// first argument, or else the first found), updates the connection parameters, reads the RSSI,
    /// disconnects and closes, printing each result.
    /// </summary>
    internal static class Program
    {
        private static volatile bool pulsing = true;

        private static int Main(string[] args)
        {
            var emulator = new MasterEmulator();
            emulator.Connected += (sender, e) => Console.WriteLine("Connected event");
            emulator.Disconnected += (sender, e) => Console.WriteLine("Disconnected event: {0}", e.Value);

            Collection<string> serialNumbers = emulator.EnumerateUsb();
            Console.WriteLine("EnumerateUsb: {0}", string.Join(", ", serialNumbers));
            if (serialNumbers.Count == 0)
            {
                return 1;
            }
            emulator.Open(serialNumbers[0]);
            Console.WriteLine("Open {0}: IsOpen {1}", serialNumbers[0], emulator.IsOpen);
            // Run is the execution pulse; callbacks such as the events above are raised from it.
            var pulse = new Thread(() => { while (pulsing) { emulator.Run(); Thread.Sleep(1); } });
            pulse.IsBackground = true;
            pulse.Start();
            Console.WriteLine("ReadBDAddress: {0}", emulator.ReadBDAddress());

            Collection<BtDevice> devices = emulator.DiscoverDevices(2);
            Console.WriteLine("DiscoverDevices: {0} found", devices.Count);
            BtDevice peer = null;
            foreach (BtDevice device in devices)
            {
                string name;
                device.DeviceInfo.TryGetValue(DeviceInfoType.LocalName, out name);
                Console.WriteLine("  {0} ({1}) {2}", device.DeviceAddress, device.DeviceAddress.AddressType, name);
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
                Console.WriteLine("Disconnect: {0}", emulator.Disconnect());
            }
            Thread.Sleep(100);
            pulsing = false;
            pulse.Join();
            emulator.Close();
            Console.WriteLine("Close: IsOpen {0}", emulator.IsOpen);
            return peer != null ? 0 : 1;
        }
    }
}
