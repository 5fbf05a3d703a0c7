// Stand-in device (stubs/device): the simulated radio world that joins the hosts and the simulated peripherals.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static VirtualController.Bytes;

namespace VirtualController
{
    /// <summary>One advertiser as a scanner sees it.</summary>
    public class Advertiser
    {
        public Host Host;
        public Peripheral Peripheral;
        public int Type;
        public int AddressType;
        public byte[] Address;
        public byte[] Data;
        public byte[] ScanResponse;
        public int Rssi;
        public int DirectType;
        public byte[] Direct;
    }

    /// <summary>An LE link. The master is always a host; the slave is a host or a simulated peripheral.</summary>
    public class Conn
    {
        public Host M;
        public int HM;
        public Host S;
        public int HS;
        public Peripheral P;
        public int MType;
        public byte[] MAddress;
        public int SType;
        public byte[] SAddress;
        public int Interval;
        public int Latency;
        public int Timeout;
        public byte[] ChannelMap;
        /// <summary>The key the link is encrypted with, null while it is plain.</summary>
        public byte[] Ltk;
        /// <summary>The master's key while the slave host is asked for its own.</summary>
        public byte[] PendingLtk;
        /// <summary>Fragments from the master to a simulated peripheral, gathered into one L2CAP PDU.</summary>
        public List<byte> Rx = new List<byte>();

        public int Handle(Host h)
        {
            return h == M ? HM : HS;
        }

        /// <summary>The hosts of the link: the master, and the slave when it is a host.</summary>
        public IEnumerable<Host> Hosts
        {
            get { return new[] { M, S }.Where(h => h != null); }
        }
    }

    /// <summary>
    /// Everything shared by the hosts of one device. All of it runs under a lock on the World object: the
    /// hosts' reader threads, the standard input, and the ticker, which runs actions put off with Later and
    /// sends advertising reports every 100 ms.
    /// </summary>
    public class World
    {
        public readonly List<Host> Hosts = new List<Host>();
        public readonly List<Peripheral> Peripherals = new List<Peripheral>();
        public readonly List<Conn> Conns = new List<Conn>();
        readonly List<Tuple<long, long, Action>> timers = new List<Tuple<long, long, Action>>();
        readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        long sequence;
        long nextAdvertising;

        /// <summary>Runs <paramref name="action"/> under the lock after <paramref name="ms"/> ms, in order of time then of call.</summary>
        public void Later(int ms, Action action)
        {
            timers.Add(Tuple.Create(clock.ElapsedMilliseconds + ms, sequence++, action));
        }

        public void Start()
        {
            var thread = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(2);
                    lock (this)
                    {
                        Tick();
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        void Tick()
        {
            long now = clock.ElapsedMilliseconds;
            foreach (var t in timers.Where(t => t.Item1 <= now).OrderBy(t => t.Item1).ThenBy(t => t.Item2).ToList())
            {
                timers.Remove(t);
                Guard(t.Item3);
            }
            foreach (Host h in Hosts.Where(h => h.Create != null).ToList())
            {
                Guard(() => TryConnect(h));
            }
            if (now >= nextAdvertising)
            {
                nextAdvertising = now + 100;
                foreach (Host h in Hosts.Where(h => h.Scanning))
                {
                    foreach (Advertiser a in Advertisers().Where(a => a.Host != h))
                    {
                        Guard(() => h.Report(a));
                    }
                }
            }
        }

        /// <summary>Runs an action; a fault in it is told on standard error and does not stop the device.</summary>
        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        public IEnumerable<Advertiser> Advertisers()
        {
            foreach (Peripheral p in Peripherals.Where(p => p.Conn == null))
            {
                yield return new Advertiser { Peripheral = p, Type = 0, AddressType = p.AddressType, Address = p.Address,
                                              Data = p.AdvData, ScanResponse = p.ScanData, Rssi = p.Rssi };
            }
            foreach (Host h in Hosts.Where(h => h.Advertising))
            {
                yield return new Advertiser { Host = h, Type = h.AdvType, AddressType = h.AdvOwnType, Address = h.Own(h.AdvOwnType),
                                              Data = h.AdvData, ScanResponse = h.ScanData, Rssi = -60,
                                              DirectType = h.AdvDirectType, Direct = h.AdvDirect };
            }
        }

        public Conn Find(Host h, int handle)
        {
            return Conns.FirstOrDefault(c => (c.M == h && c.HM == handle) || (c.S == h && c.HS == handle));
        }

        /// <summary>Connects a host that is creating a connection to the first connectable advertiser it asks for.</summary>
        void TryConnect(Host h)
        {
            byte[] p = h.Create;
            Advertiser a = Advertisers().FirstOrDefault(x => x.Host != h && (x.Type == 0 || (x.Type == 1 && h.IsMe(x.DirectType, x.Direct)))
                                                            && (p[4] == 1 ? h.Listed(x.AddressType, x.Address)
                                                                          : x.AddressType == p[5] && Same(x.Address, Sub(p, 6, 6))));
            if (a == null)
            {
                return;
            }
            h.Create = null;
            var c = new Conn { M = h, HM = h.FreeHandle(), MType = p[12], MAddress = h.Own(p[12]), SType = a.AddressType, SAddress = a.Address,
                               Interval = U16(p, 13), Latency = U16(p, 17), Timeout = U16(p, 19), ChannelMap = h.ChannelMap, S = a.Host, P = a.Peripheral };
            if (c.S != null)
            {
                c.S.Advertising = false;
                c.HS = c.S.FreeHandle();
            }
            Conns.Add(c);
            h.LeMeta(0x01, new Buf().U8(0).U16(c.HM).U8(0).U8(c.SType).B(c.SAddress).U16(c.Interval).U16(c.Latency).U16(c.Timeout).U8(0).A);
            if (c.S != null)
            {
                c.S.LeMeta(0x01, new Buf().U8(0).U16(c.HS).U8(1).U8(c.MType).B(c.MAddress).U16(c.Interval).U16(c.Latency).U16(c.Timeout).U8(0).A);
            }
            if (c.P != null)
            {
                c.P.Connected(c);
            }
        }

        /// <summary>
        /// Ends a link. The host <paramref name="by"/> that ended it hears reason 0x16 (unless it was reset and
        /// hears nothing); the other side hears <paramref name="reason"/>.
        /// </summary>
        public void Drop(Conn c, Host by, int reason, bool tellBy = true)
        {
            if (!Conns.Remove(c))
            {
                return;
            }
            foreach (Host h in c.Hosts.Where(h => h != by || tellBy))
            {
                h.Event(0x05, new Buf().U8(0).U16(c.Handle(h)).U8(h == by ? 0x16 : reason).A);
            }
            if (c.P != null)
            {
                c.P.Disconnected(reason);
            }
        }

        /// <summary>Sends ACL data to the host <paramref name="to"/> of a link, cut into fragments of 27 octets.</summary>
        public void SendData(Conn c, Host to, byte[] pdu)
        {
            for (int i = 0; i < pdu.Length || i == 0; i += 27)
            {
                byte[] part = Sub(pdu, i, 27);
                to.Write(2, new Buf().U16(c.Handle(to) | (i == 0 ? 0x2000 : 0x1000)).U16(part.Length).B(part).A);
            }
        }

        /// <summary>ACL data from a host: relayed to the host at the other end, or gathered for a simulated peripheral.</summary>
        public void Data(Host from, Conn c, int flags, byte[] data)
        {
            if (c.P == null)
            {
                Host to = from == c.M ? c.S : c.M;
                to.Write(2, new Buf().U16(c.Handle(to) | (flags == 1 ? 0x1000 : 0x2000)).U16(data.Length).B(data).A);
                return;
            }
            if (flags != 1)
            {
                c.Rx.Clear();
            }
            c.Rx.AddRange(data);
            if (c.Rx.Count >= 4 && c.Rx.Count >= 4 + (c.Rx[0] | c.Rx[1] << 8))
            {
                byte[] pdu = c.Rx.ToArray();
                c.Rx.Clear();
                c.P.Receive(U16(pdu, 2), Sub(pdu, 4, U16(pdu, 0)));
            }
        }

        /// <summary>LE Start Encryption by the master: the slave looks up its key for Rand and EDIV.</summary>
        public void StartEncryption(Conn c, byte[] rand, int ediv, byte[] ltk)
        {
            if (c.P != null)
            {
                Encrypted(c, ltk, c.P.LtkFor(rand, ediv));
                return;
            }
            c.PendingLtk = ltk;
            c.S.LeMeta(0x05, new Buf().U16(c.HS).B(rand).U16(ediv).A);
        }

        /// <summary>The slave's key (null: it has none) meets the master's: the link is encrypted, refused, or lost.</summary>
        public void Encrypted(Conn c, byte[] masterKey, byte[] slaveKey)
        {
            c.PendingLtk = null;
            if (slaveKey == null)
            {
                c.M.Event(0x08, new Buf().U8(0x06).U16(c.HM).U8(0).A);
                return;
            }
            if (!Same(masterKey, slaveKey))
            {
                Drop(c, null, 0x3D);
                return;
            }
            bool refresh = c.Ltk != null;
            c.Ltk = masterKey;
            foreach (Host h in c.Hosts)
            {
                if (refresh)
                {
                    h.Event(0x30, new Buf().U8(0).U16(c.Handle(h)).A);
                }
                else
                {
                    h.Event(0x08, new Buf().U8(0).U16(c.Handle(h)).U8(1).A);
                }
            }
            if (c.P != null)
            {
                c.P.OnEncrypted();
            }
        }
    }
}
