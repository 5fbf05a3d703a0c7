// Stand-in device (stubs/device): one host's controller, answering HCI commands on its pseudo-terminal as the
// Bluetooth Core specification (v4.0, Vol 2 Part E) gives them, plus the vendor commands of stubs/hci_coder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static VirtualController.Bytes;

namespace VirtualController
{
    /// <summary>
    /// The controller one host talks to over H4 (indicators 01 command, 02 ACL data, 04 event). Commands with
    /// a wrong parameter length get status 0x12, unknown opcodes 0x01. The event masks hold back masked events;
    /// both masks let every event through until the host sets them.
    /// </summary>
    public class Host
    {
        /// <summary>Parameter length of each command the controller knows.</summary>
        static readonly Dictionary<int, int> Lengths = new Dictionary<int, int>
        {
            { 0x0406, 3 }, { 0x041D, 2 }, { 0x0C01, 8 }, { 0x0C03, 0 }, { 0x0C08, 2 }, { 0x0C2D, 3 }, { 0x0C33, 7 },
            { 0x1001, 0 }, { 0x1003, 0 }, { 0x1005, 0 }, { 0x1009, 0 }, { 0x1405, 2 },
            { 0x2001, 8 }, { 0x2002, 0 }, { 0x2003, 0 }, { 0x2005, 6 }, { 0x2006, 15 }, { 0x2007, 0 }, { 0x2008, 32 },
            { 0x2009, 32 }, { 0x200A, 1 }, { 0x200B, 7 }, { 0x200C, 2 }, { 0x200D, 25 }, { 0x200E, 0 }, { 0x200F, 0 },
            { 0x2010, 0 }, { 0x2011, 7 }, { 0x2012, 7 }, { 0x2013, 14 }, { 0x2014, 5 }, { 0x2015, 2 }, { 0x2016, 2 },
            { 0x2017, 32 }, { 0x2018, 0 }, { 0x2019, 28 }, { 0x201A, 18 }, { 0x201B, 2 }, { 0x201C, 0 },
            { 0xFC01, 1 }, { 0xFC02, 1 }, { 0xFC03, 6 }, { 0xFC04, 3 }, { 0xFC05, 5 }, { 0xFC06, 5 }, { 0xFC07, 0 }, { 0xFC08, 2 },
        };

        /// <summary>Commands answered by Command Status; the rest get Command Complete.</summary>
        static readonly int[] StatusCommands = { 0x0406, 0x041D, 0x200D, 0x2013, 0x2016, 0x2019 };

        public readonly string Name;
        public readonly string Port;
        readonly World world;
        readonly Pty pty;
        readonly List<byte> rx = new List<byte>();
        byte[] publicAddress;
        byte[] randomAddress;
        ulong eventMask;
        ulong leEventMask;
        readonly List<Tuple<int, byte[]>> whiteList = new List<Tuple<int, byte[]>>();
        readonly HashSet<string> seen = new HashSet<string>();
        bool scanActive;
        bool scanDuplicates;
        int scanFilter;

        public bool Scanning;
        public bool Advertising;
        public int AdvType;
        public int AdvOwnType;
        public int AdvDirectType;
        public byte[] AdvDirect;
        public byte[] AdvData;
        public byte[] ScanData;
        public byte[] ChannelMap;
        /// <summary>Parameters of the LE Create Connection under way, or null.</summary>
        public byte[] Create;

        public Host(string name, World world, int index)
        {
            Name = name;
            this.world = world;
            publicAddress = new byte[] { (byte)(index + 1), 0x53, 0x00, 0x5E, 0x00, 0x00 };
            ResetState();
            pty = new Pty();
            Port = pty.Path;
            pty.StartReading(OnBytes);
        }

        void ResetState()
        {
            // Both masks start with every bit set, so every event and every LE subevent reaches
            // the host; a controller following the specification starts with Event_Mask
            // 0x00001FFFFFFFFFFF and LE_Event_Mask 0x1F, leaving the higher bits masked until the
            // host sets them.
            eventMask = leEventMask = ulong.MaxValue;
            randomAddress = null;
            whiteList.Clear();
            Scanning = Advertising = scanActive = scanDuplicates = false;
            scanFilter = AdvType = AdvOwnType = 0;
            AdvData = ScanData = new byte[0];
            ChannelMap = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x1F };
            Create = null;
        }

        /// <summary>The host's public or random address, by address type.</summary>
        public byte[] Own(int type)
        {
            return type == 1 ? randomAddress ?? new byte[6] : publicAddress;
        }

        public bool IsMe(int type, byte[] address)
        {
            return Same(Own(type), address);
        }

        public bool Listed(int type, byte[] address)
        {
            return whiteList.Any(w => w.Item1 == type && Same(w.Item2, address));
        }

        public int FreeHandle()
        {
            int h = 0;
            while (world.Find(this, h) != null)
            {
                h++;
            }
            return h;
        }

        /// <summary>H4 bytes from the host, in chunks of any size.</summary>
        void OnBytes(byte[] chunk)
        {
            lock (world)
            {
                rx.AddRange(chunk);
                while (rx.Count > 0)
                {
                    int type = rx[0];
                    int header = type == 1 ? 3 : type == 2 ? 4 : 0;
                    if (header == 0)
                    {
                        Console.Error.WriteLine("{0}: skipped byte 0x{1:X2} where an H4 packet indicator belongs", Name, type);
                        rx.RemoveAt(0);
                        continue;
                    }
                    if (rx.Count < 1 + header)
                    {
                        break;
                    }
                    int length = type == 1 ? rx[3] : rx[3] | rx[4] << 8;
                    if (rx.Count < 1 + header + length)
                    {
                        break;
                    }
                    byte[] packet = rx.GetRange(1, header + length).ToArray();
                    rx.RemoveRange(0, 1 + header + length);
                    World.Guard(() =>
                    {
                        if (type == 1)
                        {
                            Command(packet);
                        }
                        else
                        {
                            Data(packet);
                        }
                    });
                }
            }
        }

        public void Write(int indicator, byte[] packet)
        {
            pty.Write(new Buf().U8(indicator).B(packet).A);
        }

        /// <summary>Sends an event unless the host's event mask holds it back.</summary>
        public void Event(int code, byte[] parameters)
        {
            if (code != 0x0E && code != 0x0F && code != 0x13 && (eventMask >> (code - 1) & 1) == 0)
            {
                return;
            }
            Write(4, new Buf().U8(code).U8(parameters.Length).B(parameters).A);
        }

        public void LeMeta(int subevent, byte[] parameters)
        {
            if ((leEventMask >> (subevent - 1) & 1) != 0)
            {
                Event(0x3E, new Buf().U8(subevent).B(parameters).A);
            }
        }

        /// <summary>Reports an advertiser to this scanning host, and its scan response when scanning actively.</summary>
        public void Report(Advertiser a)
        {
            if ((scanFilter == 1 && !Listed(a.AddressType, a.Address)) || (a.Type == 1 && !IsMe(a.DirectType, a.Direct)))
            {
                return;
            }
            ReportOne(a, a.Type, a.Type == 1 ? new byte[0] : a.Data);
            if (scanActive && (a.Type == 0 || a.Type == 2))
            {
                ReportOne(a, 4, a.ScanResponse);
            }
        }

        void ReportOne(Advertiser a, int type, byte[] data)
        {
            if (scanDuplicates && !seen.Add(type + Hex(a.Address) + a.AddressType))
            {
                return;
            }
            LeMeta(0x02, new Buf().U8(1).U8(type).U8(a.AddressType).B(a.Address).U8(data.Length).B(data).U8(a.Rssi).A);
        }

        void Data(byte[] packet)
        {
            int handle = U16(packet, 0) & 0xFFF;
            Conn c = world.Find(this, handle);
            if (c == null)
            {
                Console.Error.WriteLine("{0}: ACL data for unknown handle 0x{1:X3} dropped", Name, handle);
                return;
            }
            // Each ACL packet is reported as completed at once, before it is passed on, whereas a
            // real controller sends Number of Completed Packets only after the packet has been
            // transmitted or flushed.
            Event(0x13, new Buf().U8(1).U16(handle).U16(1).A);
            world.Data(this, c, U16(packet, 0) >> 12 & 3, Sub(packet, 4, U16(packet, 2)));
        }

        void Command(byte[] packet)
        {
            int opcode = U16(packet, 0);
            byte[] p = Sub(packet, 3, packet[2]);
            int length;
            byte[] ret = !Lengths.TryGetValue(opcode, out length) ? new byte[] { 0x01 }
                       : p.Length != length ? new byte[] { 0x12 }
                       : Run(opcode, p);
            if (StatusCommands.Contains(opcode))
            {
                Event(0x0F, new Buf().U8(ret[0]).U8(1).U16(opcode).A);
            }
            else
            {
                Event(0x0E, new Buf().U8(1).U16(opcode).B(ret).A);
            }
        }

        static byte[] R(params int[] v)
        {
            return v.Select(x => (byte)x).ToArray();
        }

        static bool Bad(params bool[] checks)
        {
            return checks.Any(x => x);
        }

        /// <summary>Carries out a command; returns its return parameters (for Command Status, the status alone).</summary>
        byte[] Run(int op, byte[] p)
        {
            int h = p.Length >= 2 ? U16(p, 0) : 0;
            Conn c = p.Length >= 2 ? world.Find(this, h) : null;
            byte[] handleBytes = p.Length >= 2 ? Sub(p, 0, 2) : null;
            switch (op)
            {
                case 0x0406: // Disconnect
                    if (c == null)
                    {
                        return R(0x02);
                    }
                    // 0x16 too: the host stack of this project terminates with "connection terminated by local host".
                    if (!new[] { 0x05, 0x13, 0x14, 0x15, 0x16, 0x1A, 0x29 }.Contains(p[2]))
                    {
                        return R(0x12);
                    }
                    world.Later(5, () => world.Drop(c, this, p[2]));
                    return R(0);
                case 0x041D: // Read Remote Version Information
                    if (c == null)
                    {
                        return R(0x02);
                    }
                    world.Later(5, () => Event(0x0C, new Buf().U8(0).U16(h).U8(6).U16(0xFFFF).U16(0).A));
                    return R(0);
                case 0x0C01: // Set Event Mask
                    eventMask = BitConverter.ToUInt64(p, 0);
                    return R(0);
                case 0x0C03: // Reset
                    foreach (Conn x in world.Conns.Where(x => x.M == this || x.S == this).ToList())
                    {
                        world.Drop(x, this, 0x08, false);
                    }
                    ResetState();
                    return R(0);
                case 0x0C08: // Flush
                    return new Buf().U8(c == null ? 0x02 : 0).B(handleBytes).A;
                case 0x0C2D: // Read Transmit Power Level
                    return new Buf().U8(c == null ? 0x02 : p[2] > 1 ? 0x12 : 0).B(handleBytes).U8(0).A;
                case 0x0C33: // Host Buffer Size
                    // Host Buffer Size is accepted but its sizes are dropped; a real controller
                    // keeps them to limit what it sends to the host once controller-to-host flow
                    // control is turned on.
                    return R(0);
                case 0x1001: // Read Local Version Information
                    // The version fields are fixed here, whereas a real controller reports its own
                    // HCI and LMP versions, manufacturer and subversion.
                    return R(0, 6, 0, 0, 6, 0xFF, 0xFF, 0, 0);
                case 0x1003: // Read Local Supported Features: LE supported, BR/EDR not supported
                    return R(0, 0, 0, 0, 0, 0x60, 0, 0, 0);
                case 0x1005: // Read Buffer Size
                    return R(0, 27, 0, 0, 8, 0, 0, 0);
                case 0x1009: // Read BD_ADDR
                    return new Buf().U8(0).B(publicAddress).A;
                case 0x1405: // Read RSSI
                    return new Buf().U8(c == null ? 0x02 : 0).B(handleBytes).U8(c == null ? 0 : c.P != null ? c.P.Rssi : -60).A;
                case 0x2001: // LE Set Event Mask
                    leEventMask = BitConverter.ToUInt64(p, 0);
                    return R(0);
                case 0x2002: // LE Read Buffer Size
                    return R(0, 27, 0, 8);
                case 0x2003: // LE Read Local Supported Features: LE encryption
                    return R(0, 1, 0, 0, 0, 0, 0, 0, 0);
                case 0x2005: // LE Set Random Address
                    if (Advertising || Scanning || Create != null)
                    {
                        return R(0x0C);
                    }
                    randomAddress = p;
                    return R(0);
                case 0x2006: // LE Set Advertising Parameters
                    if (Advertising)
                    {
                        return R(0x0C);
                    }
                    if (Bad(p[4] > 3, p[5] > 1, p[6] > 1, p[13] == 0, p[13] > 7, p[14] > 3,
                            p[4] != 1 && (U16(p, 0) < (p[4] >= 2 ? 0xA0 : 0x20) || U16(p, 2) > 0x4000 || U16(p, 0) > U16(p, 2))))
                    {
                        return R(0x12);
                    }
                    AdvType = p[4];
                    AdvOwnType = p[5];
                    AdvDirectType = p[6];
                    AdvDirect = Sub(p, 7, 6);
                    return R(0);
                case 0x2007: // LE Read Advertising Channel Tx Power
                    return R(0, 0);
                case 0x2008: // LE Set Advertising Data
                case 0x2009: // LE Set Scan Response Data
                    if (p[0] > 31)
                    {
                        return R(0x12);
                    }
                    if (op == 0x2008)
                    {
                        AdvData = Sub(p, 1, p[0]);
                    }
                    else
                    {
                        ScanData = Sub(p, 1, p[0]);
                    }
                    return R(0);
                case 0x200A: // LE Set Advertise Enable
                    if (p[0] > 1)
                    {
                        return R(0x12);
                    }
                    Advertising = p[0] == 1;
                    return R(0);
                case 0x200B: // LE Set Scan Parameters
                    if (Scanning)
                    {
                        return R(0x0C);
                    }
                    if (Bad(p[0] > 1, U16(p, 1) < 4, U16(p, 1) > 0x4000, U16(p, 3) < 4, U16(p, 3) > U16(p, 1), p[5] > 1, p[6] > 1))
                    {
                        return R(0x12);
                    }
                    scanActive = p[0] == 1;
                    scanFilter = p[6];
                    return R(0);
                case 0x200C: // LE Set Scan Enable
                    if (p[0] > 1 || p[1] > 1)
                    {
                        return R(0x12);
                    }
                    Scanning = p[0] == 1;
                    scanDuplicates = p[1] == 1;
                    seen.Clear();
                    return R(0);
                case 0x200D: // LE Create Connection
                    if (Create != null)
                    {
                        return R(0x0C);
                    }
                    if (Bad(U16(p, 0) < 4, U16(p, 0) > 0x4000, U16(p, 2) < 4, U16(p, 2) > U16(p, 0), p[4] > 1, p[5] > 1, p[12] > 1)
                        || BadConnectionParameters(p, 13))
                    {
                        return R(0x12);
                    }
                    Create = p;
                    return R(0);
                case 0x200E: // LE Create Connection Cancel
                    if (Create == null)
                    {
                        return R(0x0C);
                    }
                    Create = null;
                    world.Later(1, () => LeMeta(0x01, new Buf().U8(0x02).B(new byte[17]).A));
                    return R(0);
                case 0x200F: // LE Read White List Size
                    return R(0, 8);
                case 0x2010: // LE Clear White List
                    whiteList.Clear();
                    return R(0);
                case 0x2011: // LE Add Device To White List
                case 0x2012: // LE Remove Device From White List
                    if (p[0] > 1)
                    {
                        return R(0x12);
                    }
                    whiteList.RemoveAll(w => w.Item1 == p[0] && Same(w.Item2, Sub(p, 1, 6)));
                    if (op == 0x2011)
                    {
                        if (whiteList.Count >= 8)
                        {
                            return R(0x07);
                        }
                        whiteList.Add(Tuple.Create((int)p[0], Sub(p, 1, 6)));
                    }
                    return R(0);
                case 0x2013: // LE Connection Update
                    if (c == null)
                    {
                        return R(0x02);
                    }
                    if (c.M != this)
                    {
                        return R(0x0C);
                    }
                    if (BadConnectionParameters(p, 2))
                    {
                        return R(0x12);
                    }
                    world.Later(20, () => UpdateConnection(c, U16(p, 2), U16(p, 6), U16(p, 8)));
                    return R(0);
                case 0x2014: // LE Set Host Channel Classification
                    if ((p[4] & 0xE0) != 0 || p.Sum(b => Convert.ToString(b, 2).Count(x => x == '1')) < 2)
                    {
                        return R(0x12);
                    }
                    ChannelMap = p;
                    foreach (Conn x in world.Conns.Where(x => x.M == this))
                    {
                        x.ChannelMap = p;
                    }
                    return R(0);
                case 0x2015: // LE Read Channel Map
                    return new Buf().U8(c == null ? 0x02 : 0).B(handleBytes).B(c == null ? new byte[5] : c.ChannelMap).A;
                case 0x2016: // LE Read Remote Used Features
                    if (c == null)
                    {
                        return R(0x02);
                    }
                    world.Later(5, () => LeMeta(0x04, new Buf().U8(0).U16(h).B(R(1, 0, 0, 0, 0, 0, 0, 0)).A));
                    return R(0);
                case 0x2017: // LE Encrypt
                    return new Buf().U8(0).B(E(Sub(p, 0, 16), Sub(p, 16, 16))).A;
                case 0x2018: // LE Rand
                    return new Buf().U8(0).B(Rand(8)).A;
                case 0x2019: // LE Start Encryption
                    if (c == null)
                    {
                        return R(0x02);
                    }
                    if (c.M != this)
                    {
                        return R(0x0C);
                    }
                    world.Later(5, () => world.StartEncryption(c, Sub(p, 2, 8), U16(p, 10), Sub(p, 12, 16)));
                    return R(0);
                case 0x201A: // LE Long Term Key Request Reply
                case 0x201B: // LE Long Term Key Request Negative Reply
                    if (c == null || c.S != this || c.PendingLtk == null)
                    {
                        return new Buf().U8(c == null ? 0x02 : 0x0C).B(handleBytes).A;
                    }
                    byte[] key = op == 0x201A ? Sub(p, 2, 16) : null;
                    world.Later(5, () => world.Encrypted(c, c.PendingLtk, key));
                    return new Buf().U8(0).B(handleBytes).A;
                case 0x201C: // LE Read Supported States
                    return R(0, 0xFF, 0xFF, 0xFF, 0x1F, 0, 0, 0, 0);
                case 0xFC02: // vendor: set clock parameters
                    return R(p[0] > 7 ? 0x12 : 0);
                case 0xFC03: // vendor: set BD_ADDR
                    publicAddress = p;
                    return R(0);
                case 0xFC05: // vendor: config RSSI
                case 0xFC06: // vendor: config application latency
                    return R(c == null ? 0x02 : 0);
                case 0xFC07: // vendor: get version info
                    return new Buf().U8(0).B(Encoding.ASCII.GetBytes("VirtualController 1.0")).A;
                default: // vendor: set transmit power level, config window limit, config active signal
                    return R(0);
            }
        }

        /// <summary>Interval min and max, latency, supervision timeout and CE lengths as LE Create Connection and LE Connection Update carry them.</summary>
        static bool BadConnectionParameters(byte[] p, int i)
        {
            int min = U16(p, i), max = U16(p, i + 2), latency = U16(p, i + 4), timeout = U16(p, i + 6);
            return Bad(min < 6, max > 0xC80, min > max, latency > 0x1F3, timeout < 0xA, timeout > 0xC80,
                       timeout * 4 <= (1 + latency) * max, U16(p, i + 8) > U16(p, i + 10));
        }

        void UpdateConnection(Conn c, int interval, int latency, int timeout)
        {
            if (!world.Conns.Contains(c))
            {
                return;
            }
            c.Interval = interval;
            c.Latency = latency;
            c.Timeout = timeout;
            foreach (Host x in c.Hosts)
            {
                x.LeMeta(0x03, new Buf().U8(0).U16(c.Handle(x)).U16(interval).U16(latency).U16(timeout).A);
            }
            if (c.P != null)
            {
                c.P.Say("updated {0} {1} {2}", interval, latency, timeout);
            }
        }
    }
}
