// Stand-in for a Bluetooth LE controller dongle on a serial port (HCI H4 over UART), for running and testing the
// program without one. It speaks HCI itself, from the Bluetooth Core specification; it shares no code with the
// project or with stubs/hci_coder.
//
//   mono VirtualController.exe [--data FILE] NAME [NAME ...]
//
// Each NAME is a host: a controller on a pseudo-terminal of its own. The program prints "NAME /dev/pts/N" per host,
// then "ready". All hosts share one simulated radio with the peripherals of the data file (default: peripherals.txt
// beside the program): a scanning host sees the others' advertising and the peripherals', and a host can connect
// to a peripheral or to another host (ACL data is relayed). Standard input takes what a person would do on a
// peripheral (NAME is a peripheral's name in the data file; numbers decimal or 0x hex):
//   notify NAME [UUID [HEX]]     send a notification of a characteristic (default: the first that notifies)
//   indicate NAME [UUID [HEX]]   the same as an indication
//   connparam NAME MIN MAX LATENCY TIMEOUT   L2CAP connection parameter update request (1.25 ms, -, 10 ms units)
//   security NAME                SMP security request
//   passkey NAME NUMBER          type a passkey (now, or for the next pairing that asks)
//   read NAME UUID               read the central's attribute of UUID (Read By Type)
//   write NAME UUID HEX          write the central's attribute of UUID (Find Information, then Write Request)
//   disconnect NAME [REASON]     end the link (default reason 0x13)
//   quit
// Its output lines start with the peripheral's name: connected, disconnected 0xRR, passkey NNNNNN (shown),
// passkey? (asked), paired, pairing failed 0xRR, encrypted, wrote HHHH HEX, notification|indication HHHH HEX,
// confirmed, connparam accepted|rejected, updated INTERVAL LATENCY TIMEOUT, read UUID HHHH HEX, write UUID ok,
// read|write UUID error 0xEE. Faults go to standard error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace VirtualController
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "peripherals.txt");
            var names = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else
                {
                    names.Add(args[i]);
                }
            }
            if (names.Count == 0)
            {
                Console.Error.WriteLine("usage: mono VirtualController.exe [--data FILE] NAME [NAME ...]");
                Environment.Exit(2);
            }
            var world = new World();
            world.Peripherals.AddRange(Peripheral.Load(data, world));
            lock (world)
            {
                foreach (string name in names)
                {
                    var host = new Host(name, world, world.Hosts.Count);
                    world.Hosts.Add(host);
                    Console.WriteLine("{0} {1}", name, host.Port);
                }
                JLinkRegistry.Write(world.Hosts.Select(h => h.Port).ToList());
                Console.WriteLine("ready");
            }
            world.Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                lock (world)
                {
                    World.Guard(() => Do(world, line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)));
                }
            }
            if (line == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
        }

        static int N(string s)
        {
            return s.StartsWith("0x") ? Convert.ToInt32(s.Substring(2), 16) : int.Parse(s);
        }

        static void Do(World world, string[] t)
        {
            if (t.Length == 0)
            {
                return;
            }
            Peripheral p = world.Peripherals.FirstOrDefault(x => t.Length > 1 && x.Name == t[1]);
            if (p == null)
            {
                Console.WriteLine("error: no peripheral named in: " + string.Join(" ", t));
                return;
            }
            if (t[0] == "passkey")
            {
                p.Type(N(t[2]));
                return;
            }
            if (p.Conn == null)
            {
                Console.WriteLine("error: {0} is not connected", p.Name);
                return;
            }
            string rest = string.Join("", t.Skip(3));
            switch (t[0])
            {
                case "notify":
                case "indicate":
                    p.Notify(t[0] == "indicate", t.Length > 2 ? t[2] : null, t.Length > 3 ? Bytes.FromHex(rest) : null);
                    break;
                case "connparam":
                    p.RequestParameters(N(t[2]), N(t[3]), N(t[4]), N(t[5]));
                    break;
                case "security":
                    p.SecurityRequest();
                    break;
                case "read":
                    p.ClientRead(t[2]);
                    break;
                case "write":
                    p.ClientWrite(t[2], Bytes.FromHex(rest));
                    break;
                case "disconnect":
                    world.Drop(p.Conn, null, t.Length > 2 ? N(t[2]) : 0x13);
                    break;
                default:
                    Console.WriteLine("error: unknown command " + t[0]);
                    break;
            }
        }
    }
}
