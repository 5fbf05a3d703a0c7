// Stand-in device (stubs/device): a simulated peripheral from the data file (peripherals.txt): it advertises,
// serves its GATT database over ATT, pairs as SMP responder (LE legacy pairing, Core v4.0 Vol 3 Part H) and,
// driven from standard input, acts as a person on the peer would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using static VirtualController.Bytes;

namespace VirtualController
{
    /// <summary>One attribute of a peripheral's database.</summary>
    public class Attribute
    {
        public int Handle;
        /// <summary>Attribute type, 2 or 16 octets, least significant first.</summary>
        public byte[] Type;
        public byte[] Value;
        public bool Read;
        public bool Write;
        /// <summary>Read and write need an encrypted link.</summary>
        public bool Encrypted;
        /// <summary>Last handle of the group (services), else the handle itself.</summary>
        public int End;
        /// <summary>For a characteristic value: its properties and its client characteristic configuration, if any.</summary>
        public int Properties;
        public Attribute Cccd;
        public string Uuid;
    }

    public class Peripheral
    {
        const int Mtu = 23;
        public readonly string Name;
        public byte[] Address;
        public int AddressType;
        public int Rssi = -50;
        public byte[] AdvData = new byte[0];
        public byte[] ScanData = new byte[0];
        public readonly List<Attribute> Db = new List<Attribute>();
        /// <summary>SMP IO capability: 0 DisplayOnly, 1 DisplayYesNo, 2 KeyboardOnly, 3 NoInputNoOutput, 4 KeyboardDisplay.</summary>
        int io = 3;
        bool mitm;
        int? passkey;
        byte[] oob;
        public Conn Conn;
        World world;

        // ATT server and client
        readonly List<Tuple<Attribute, int, byte[]>> prepared = new List<Tuple<Attribute, int, byte[]>>();
        bool indicating;
        string clientVerb;
        string clientUuid;
        byte[] clientValue;
        int signalId;

        // SMP
        byte[] preq, pres, tk, srand, mconfirm, stk;
        int? typed;
        bool confirmSent, keysSent;
        int keySize, initiatorKeys, responderKeys;
        readonly List<Tuple<int, byte[], byte[]>> bonds = new List<Tuple<int, byte[], byte[]>>();

        Peripheral(string name)
        {
            Name = name;
        }

        public void Say(string format, params object[] args)
        {
            Console.WriteLine(Name + " " + string.Format(format, args));
        }

        /// <summary>Reads the data file: one block per peripheral; the format is told at the file's top.</summary>
        public static List<Peripheral> Load(string file, World world)
        {
            var list = new List<Peripheral>();
            Peripheral p = null;
            Attribute service = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] t = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                string rest = line.Substring(t[0].Length).Trim();
                switch (t[0])
                {
                    case "peripheral":
                        list.Add(p = new Peripheral(t[1]) { world = world });
                        service = null;
                        break;
                    case "address":
                        p.Address = Rev(FromHex(t[1]));
                        p.AddressType = t.Length > 2 && t[2] == "random" ? 1 : 0;
                        break;
                    case "rssi":
                        p.Rssi = int.Parse(t[1]);
                        break;
                    case "adv":
                        p.AdvData = FromHex(rest);
                        break;
                    case "scan":
                        p.ScanData = FromHex(rest);
                        break;
                    case "io":
                        p.io = int.Parse(t[1]);
                        break;
                    case "mitm":
                        p.mitm = t[1] == "yes";
                        break;
                    case "passkey":
                        p.passkey = int.Parse(t[1]);
                        break;
                    case "oob":
                        p.oob = FromHex(rest);
                        break;
                    case "service":
                        service = p.Add(new byte[] { 0x00, 0x28 }, Uuid(t[1]), true, false);
                        break;
                    case "char":
                        string[] props = t[2].Split(' ')[0].Split(',');
                        string text = t[2].Substring(t[2].Split(' ')[0].Length).Trim();
                        byte[] value = text.StartsWith("\"") ? Encoding.ASCII.GetBytes(text.Trim('"')) : FromHex(text);
                        int bits = (props.Contains("read") ? 0x02 : 0) | (props.Contains("writenoresp") ? 0x04 : 0) | (props.Contains("write") ? 0x08 : 0)
                                 | (props.Contains("notify") ? 0x10 : 0) | (props.Contains("indicate") ? 0x20 : 0);
                        int h = p.Db.Count + 2;
                        p.Add(new byte[] { 0x03, 0x28 }, new Buf().U8(bits).U16(h).B(Uuid(t[1])).A, true, false);
                        Attribute a = p.Add(Uuid(t[1]), value, (bits & 0x02) != 0, (bits & 0x0C) != 0);
                        a.Properties = bits;
                        a.Uuid = t[1];
                        a.Encrypted = props.Contains("enc");
                        if ((bits & 0x30) != 0)
                        {
                            a.Cccd = p.Add(new byte[] { 0x02, 0x29 }, new byte[2], true, true);
                        }
                        break;
                    default:
                        throw new InvalidDataException("unknown line in " + file + ": " + line);
                }
                if (service != null)
                {
                    service.End = p.Db.Count;
                }
            }
            return list;
        }

        Attribute Add(byte[] type, byte[] value, bool read, bool write)
        {
            var a = new Attribute { Handle = Db.Count + 1, End = Db.Count + 1, Type = type, Value = value, Read = read, Write = write };
            Db.Add(a);
            return a;
        }

        /// <summary>A 16-bit UUID as 4 hex digits or a 128-bit one as 36 characters, both written most significant first.</summary>
        public static byte[] Uuid(string text)
        {
            return Rev(FromHex(text));
        }

        public void Connected(Conn c)
        {
            Conn = c;
            // Attribute values, the CCCDs among them, are kept from the last connection, so a
            // client's subscription carries over even without a bond. A GATT server under the Core
            // specification resets the CCCD to its default at each new connection of a client that
            // is not bonded.
            indicating = false;
            clientVerb = null;
            preq = stk = null;
            prepared.Clear();
            Say("connected");
        }

        public void Disconnected(int reason)
        {
            Conn = null;
            Say("disconnected 0x{0:X2}", reason);
        }

        void Send(int cid, byte[] payload)
        {
            world.SendData(Conn, Conn.M, new Buf().U16(payload.Length).U16(cid).B(payload).A);
        }

        /// <summary>An L2CAP PDU from the central: ATT on channel 4, LE signalling on 5, SMP on 6.</summary>
        public void Receive(int cid, byte[] q)
        {
            if (q.Length == 0)
            {
                return;
            }
            if (cid == 4)
            {
                Att(q);
            }
            else if (cid == 5)
            {
                Signaling(q);
            }
            else if (cid == 6)
            {
                Smp(q);
            }
        }

        #region ATT

        static byte[] Err(int op, int handle, int code)
        {
            return new Buf().U8(0x01).U8(op).U16(handle).U8(code).A;
        }

        /// <summary>Appends items while the PDU stays within the MTU.</summary>
        static byte[] Fill(Buf b, IEnumerable<byte[]> items)
        {
            foreach (byte[] item in items)
            {
                if (b.Count + item.Length > Mtu)
                {
                    break;
                }
                b.B(item);
            }
            return b.A;
        }

        /// <summary>The error response refusing a read or write of <paramref name="a"/>, or null when it is allowed.</summary>
        byte[] Denied(int op, Attribute a, int handle, bool write)
        {
            if (a == null)
            {
                return Err(op, handle, 0x01);
            }
            if (write ? !a.Write : !a.Read)
            {
                return Err(op, handle, write ? 0x03 : 0x02);
            }
            return a.Encrypted && Conn.Ltk == null ? Err(op, handle, 0x05) : null;
        }

        void Att(byte[] q)
        {
            int op = q[0];
            switch (op)
            {
                case 0x01:
                case 0x05:
                case 0x09:
                case 0x13:
                    ClientResponse(q);
                    return;
                case 0x1B:
                case 0x1D:
                    Say("{0} {1:X4} {2}", op == 0x1B ? "notification" : "indication", U16(q, 1), Hex(Sub(q, 3, q.Length)));
                    if (op == 0x1D)
                    {
                        Send(4, new byte[] { 0x1E });
                    }
                    return;
                case 0x1E:
                    indicating = false;
                    Say("confirmed");
                    return;
            }
            byte[] r = Serve(op, q);
            if (r != null && (op & 0x40) == 0)
            {
                Send(4, r);
            }
        }

        /// <summary>Answers a request of the central from the database.</summary>
        byte[] Serve(int op, byte[] q)
        {
            int s = q.Length >= 5 ? U16(q, 1) : 0, e = q.Length >= 5 ? U16(q, 3) : 0;
            if ((op == 0x04 || op == 0x06 || op == 0x08 || op == 0x10) && (q.Length < 5 || s == 0 || s > e))
            {
                return q.Length < 5 ? Err(op, 0, 0x04) : Err(op, s, 0x01);
            }
            List<Attribute> range = Db.Where(a => a.Handle >= s && a.Handle <= e).ToList();
            int handle = q.Length >= 3 ? U16(q, 1) : 0;
            Attribute at = Db.FirstOrDefault(a => a.Handle == handle);
            byte[] type = Sub(q, 5, q.Length);
            List<Attribute> ofType = range.Where(a => Same(a.Type, type)).ToList();
            byte[] refused;
            // A request of the wrong length, else one the attribute at handle does not allow; null when it is served.
            byte[] Refused(bool wellFormed, bool write)
            {
                return wellFormed ? Denied(op, at, handle, write) : Err(op, 0, 0x04);
            }
            switch (op)
            {
                case 0x02: // Exchange MTU
                    return q.Length == 3 ? new Buf().U8(0x03).U16(Mtu).A : Err(op, 0, 0x04);
                case 0x04: // Find Information
                    if (range.Count == 0)
                    {
                        return Err(op, s, 0x0A);
                    }
                    return Fill(new Buf().U8(0x05).U8(range[0].Type.Length == 2 ? 1 : 2),
                                range.TakeWhile(a => a.Type.Length == range[0].Type.Length).Select(a => new Buf().U16(a.Handle).B(a.Type).A));
                case 0x06: // Find By Type Value
                    List<Attribute> found = range.Where(a => Same(a.Type, Sub(q, 5, 2)) && Same(a.Value, Sub(q, 7, q.Length))).ToList();
                    if (q.Length < 7 || found.Count == 0)
                    {
                        return q.Length < 7 ? Err(op, 0, 0x04) : Err(op, s, 0x0A);
                    }
                    return Fill(new Buf().U8(0x07), found.Select(a => new Buf().U16(a.Handle).U16(a.End).A));
                case 0x08: // Read By Type
                case 0x10: // Read By Group Type
                    if (type.Length != 2 && type.Length != 16)
                    {
                        return Err(op, 0, 0x04);
                    }
                    if (op == 0x10 && !Same(type, new byte[] { 0x00, 0x28 }) && !Same(type, new byte[] { 0x01, 0x28 }))
                    {
                        return Err(op, s, 0x10);
                    }
                    if (ofType.Count == 0)
                    {
                        return Err(op, s, 0x0A);
                    }
                    refused = Denied(op, ofType[0], ofType[0].Handle, false);
                    if (refused != null)
                    {
                        return refused;
                    }
                    int grouped = op == 0x10 ? 2 : 0;
                    int length = Math.Min(ofType[0].Value.Length, Mtu - 4 - grouped);
                    return Fill(new Buf().U8(op + 1).U8(length + 2 + grouped),
                                ofType.TakeWhile(a => a.Value.Length == ofType[0].Value.Length && Denied(op, a, a.Handle, false) == null)
                                     .Select(a => new Buf().U16(a.Handle).B(Sub(new Buf().U16(a.End).A, 0, grouped)).B(Sub(a.Value, 0, length)).A));
                case 0x0A: // Read
                    return Refused(q.Length == 3, false) ?? new Buf().U8(0x0B).B(Sub(at.Value, 0, Mtu - 1)).A;
                case 0x0C: // Read Blob
                    return Refused(q.Length == 5, false)
                        ?? (U16(q, 3) > at.Value.Length ? Err(op, handle, 0x07) : new Buf().U8(0x0D).B(Sub(at.Value, U16(q, 3), Mtu - 1)).A);
                case 0x12: // Write
                case 0x52: // Write Command
                    refused = Refused(q.Length >= 3, true);
                    if (refused != null)
                    {
                        return refused;
                    }
                    if (at.Type.Length == 2 && U16(at.Type, 0) == 0x2902 && q.Length != 5)
                    {
                        return Err(op, handle, 0x0D);
                    }
                    at.Value = Sub(q, 3, q.Length);
                    Say("wrote {0:X4} {1}", handle, Hex(at.Value));
                    return new byte[] { 0x13 };
                case 0x16: // Prepare Write
                    refused = Refused(q.Length >= 5, true);
                    if (refused != null)
                    {
                        return refused;
                    }
                    prepared.Add(Tuple.Create(at, U16(q, 3), Sub(q, 5, q.Length)));
                    return new Buf().U8(0x17).B(Sub(q, 1, q.Length)).A;
                case 0x18: // Execute Write
                    if (q.Length != 2)
                    {
                        return Err(op, 0, 0x04);
                    }
                    return Execute(q[1] == 1);
                default:
                    return Err(op, 0, 0x06);
            }
        }

        /// <summary>Writes the prepared values in order, all or none; or drops them.</summary>
        byte[] Execute(bool write)
        {
            var values = new Dictionary<Attribute, byte[]>();
            var queue = prepared.ToList();
            prepared.Clear();
            foreach (var w in queue.Where(x => write))
            {
                byte[] v = values.ContainsKey(w.Item1) ? values[w.Item1] : w.Item1.Value;
                if (w.Item2 > v.Length)
                {
                    return Err(0x18, w.Item1.Handle, 0x07);
                }
                var n = new byte[Math.Max(v.Length, w.Item2 + w.Item3.Length)];
                Array.Copy(v, n, v.Length);
                Array.Copy(w.Item3, 0, n, w.Item2, w.Item3.Length);
                values[w.Item1] = n;
            }
            foreach (var v in values)
            {
                v.Key.Value = v.Value;
                Say("wrote {0:X4} {1}", v.Key.Handle, Hex(v.Value));
            }
            return new byte[] { 0x19 };
        }

        /// <summary>Sends the value of a notifying characteristic (the first one, or the one of <paramref name="uuid"/>) as its CCCD allows.</summary>
        public void Notify(bool indicate, string uuid, byte[] value)
        {
            Attribute a = Db.FirstOrDefault(x => x.Cccd != null && (uuid == null || Same(x.Type, Uuid(uuid))));
            if (a == null)
            {
                Say("no characteristic to notify");
                return;
            }
            a.Value = value ?? a.Value;
            if ((a.Cccd.Value[0] & (indicate ? 2 : 1)) == 0 || (indicate && indicating))
            {
                Say(indicating ? "busy" : "{0} not enabled", indicate ? "indication" : "notification");
                return;
            }
            indicating |= indicate;
            Send(4, new Buf().U8(indicate ? 0x1D : 0x1B).U16(a.Handle).B(Sub(a.Value, 0, Mtu - 3)).A);
        }

        /// <summary>GATT client: Read Using Characteristic UUID on the central's database.</summary>
        public void ClientRead(string uuid)
        {
            if (ClientStart("read", uuid))
            {
                Send(4, new Buf().U8(0x08).U16(1).U16(0xFFFF).B(Uuid(uuid)).A);
            }
        }

        /// <summary>GATT client: finds the central's attribute of <paramref name="uuid"/> by Find Information, then writes it.</summary>
        public void ClientWrite(string uuid, byte[] value)
        {
            if (ClientStart("write", uuid))
            {
                clientValue = value;
                Send(4, new Buf().U8(0x04).U16(1).U16(0xFFFF).A);
            }
        }

        /// <summary>
        /// No 30 s ATT transaction timer runs here. A request that gets no response leaves
        /// clientVerb set, and each later read or write says busy until some response comes or
        /// Connected clears it. Under the Core specification, the transaction would time out after
        /// 30 s.
        /// </summary>
        bool ClientStart(string verb, string uuid)
        {
            if (clientVerb != null)
            {
                Say("busy");
                return false;
            }
            clientVerb = verb;
            clientUuid = uuid;
            return true;
        }

        void ClientResponse(byte[] q)
        {
            string verb = clientVerb;
            clientVerb = null;
            if (verb == null)
            {
                return;
            }
            if (q[0] == 0x01)
            {
                Say("{0} {1} error 0x{2:X2}", verb, clientUuid, q.Length >= 5 ? q[4] : 0);
            }
            else if (q[0] == 0x09)
            {
                Say("read {0} {1:X4} {2}", clientUuid, U16(q, 2), Hex(Sub(q, 4, q[1] - 2)));
            }
            else if (q[0] == 0x13)
            {
                Say("write {0} ok", clientUuid);
            }
            else if (q[0] == 0x05)
            {
                int step = q[1] == 1 ? 4 : 18, last = 0xFFFF;
                for (int i = 2; i + step <= q.Length; i += step)
                {
                    last = U16(q, i);
                    if (Same(Sub(q, i + 2, step - 2), Uuid(clientUuid)))
                    {
                        clientVerb = verb;
                        Send(4, new Buf().U8(0x12).U16(last).B(clientValue).A);
                        return;
                    }
                }
                clientVerb = last < 0xFFFF ? verb : null;
                if (clientVerb == null)
                {
                    Say("write {0} error 0x0A", clientUuid);
                    return;
                }
                Send(4, new Buf().U8(0x04).U16(last + 1).U16(0xFFFF).A);
            }
        }

        #endregion

        #region L2CAP signalling

        void Signaling(byte[] q)
        {
            if (q[0] == 0x13)
            {
                Say("connparam {0}", q.Length >= 6 && U16(q, 4) == 0 ? "accepted" : "rejected");
            }
            else if (q[0] == 0x01)
            {
                Say("command rejected 0x{0:X4}", q.Length >= 6 ? U16(q, 4) : 0);
            }
            else if (q.Length >= 2)
            {
                Send(5, new Buf().U8(0x01).U8(q[1]).U16(2).U16(0).A);
            }
        }

        /// <summary>L2CAP Connection Parameter Update Request (units of 1.25 ms and 10 ms, as on the air).</summary>
        public void RequestParameters(int min, int max, int latency, int timeout)
        {
            signalId = signalId % 255 + 1;
            Send(5, new Buf().U8(0x12).U8(signalId).U16(8).U16(min).U16(max).U16(latency).U16(timeout).A);
        }

        #endregion

        #region SMP

        /// <summary>
        /// No 30 s SMP timer runs here, so a pairing that waits for a passkey or for the next PDU
        /// has no time limit. Under the Core specification, the procedure fails after 30 s without
        /// progress.
        /// </summary>
        void Smp(byte[] q)
        {
            switch (q[0])
            {
                case 0x01: // Pairing Request
                    PairingRequest(q);
                    break;
                case 0x03: // Pairing Confirm
                    if (pres == null || q.Length != 17)
                    {
                        Fail(0x08);
                        break;
                    }
                    mconfirm = Sub(q, 1, 16);
                    Confirm();
                    break;
                case 0x04: // Pairing Random
                    if (!confirmSent || q.Length != 17)
                    {
                        Fail(0x08);
                        break;
                    }
                    byte[] mrand = Sub(q, 1, 16);
                    if (!Same(C1(mrand), mconfirm))
                    {
                        Fail(0x04);
                        break;
                    }
                    Send(6, new Buf().U8(0x04).B(srand).A);
                    stk = Mask(E(tk, new Buf().B(Sub(mrand, 0, 8)).B(Sub(srand, 0, 8)).A));
                    break;
                case 0x05: // Pairing Failed
                    Say("pairing failed 0x{0:X2}", q.Length > 1 ? q[1] : 0);
                    pres = null;
                    break;
                case 0x06: // Encryption Information
                // The central's LTK and IRK are dropped unread. Only the Master Identification and
                // Identity Address Information that follow them tick off its key bits, so nothing
                // the central distributes is kept for a later link, whereas a bonding responder
                // stores these keys.
                case 0x08: // Identity Information
                    break;
                case 0x07: // Master Identification
                case 0x09: // Identity Address Information
                case 0x0A: // Signing Information
                    KeyReceived(q[0] == 0x07 ? 1 : q[0] == 0x09 ? 2 : 4);
                    break;
                default:
                    Fail(0x07);
                    break;
            }
        }

        void Fail(int reason)
        {
            Send(6, new byte[] { 0x05, (byte)reason });
            Say("pairing failed 0x{0:X2}", reason);
            pres = null;
        }

        void PairingRequest(byte[] q)
        {
            if (q.Length != 7 || q[4] < 7 || q[4] > 16)
            {
                Fail(q.Length != 7 ? 0x0A : 0x06);
                return;
            }
            int init = q[1];
            int method = q[2] == 1 && oob != null ? 3
                       : ((q[3] | (mitm ? 4 : 0)) & 4) == 0 || init == 3 || io == 3 || (init <= 1 && io <= 1) ? 0
                       : io == 2 || (io == 4 && init != 2) ? 2 : 1;
            if (mitm && method == 0)
            {
                Fail(0x03);
                return;
            }
            preq = q;
            keySize = q[4];
            initiatorKeys = q[5] & 7;
            responderKeys = q[6] & 7;
            pres = new Buf().U8(0x02).U8(io).U8(oob != null ? 1 : 0).U8(0x01 | (mitm ? 4 : 0)).U8(16).U8(initiatorKeys).U8(responderKeys).A;
            mconfirm = stk = null;
            confirmSent = keysSent = false;
            tk = method == 3 ? oob : method == 0 ? new byte[16] : method == 2 && typed != null ? Tk(typed.Value) : null;
            Send(6, pres);
            if (method == 1)
            {
                int shown = passkey ?? new Random().Next(1000000);
                tk = Tk(shown);
                Say("passkey {0:D6}", shown);
            }
            else if (tk == null)
            {
                Say("passkey?");
            }
        }

        static byte[] Tk(int passkey)
        {
            return new Buf().U16(passkey).U16(passkey >> 16).B(new byte[12]).A;
        }

        /// <summary>A passkey the person typed, used now or at the next pairing that asks for one.</summary>
        public void Type(int passkey)
        {
            typed = passkey;
            if (pres != null && tk == null)
            {
                tk = Tk(passkey);
                Confirm();
            }
        }

        /// <summary>Sends Sconfirm once the TK is known and Mconfirm has come.</summary>
        void Confirm()
        {
            if (tk == null || mconfirm == null || confirmSent)
            {
                return;
            }
            srand = Rand(16);
            confirmSent = true;
            Send(6, new Buf().U8(0x03).B(C1(srand)).A);
        }

        /// <summary>The confirm value function c1 (Vol 3 Part H 2.2.3).</summary>
        byte[] C1(byte[] r)
        {
            byte[] p1 = new Buf().U8(Conn.MType).U8(AddressType).B(preq).B(pres).A;
            byte[] p2 = new Buf().B(Address).B(Conn.MAddress).B(new byte[4]).A;
            return E(tk, Xor(E(tk, Xor(r, p1)), p2));
        }

        byte[] Mask(byte[] key)
        {
            for (int i = keySize; i < 16; i++)
            {
                key[i] = 0;
            }
            return key;
        }

        /// <summary>The key for LE Start Encryption: the STK while pairing (Rand and EDIV zero), else a bond's LTK; null if none.</summary>
        public byte[] LtkFor(byte[] rand, int ediv)
        {
            if (ediv == 0 && rand.All(b => b == 0))
            {
                return stk;
            }
            var bond = bonds.FirstOrDefault(b => b.Item1 == ediv && Same(b.Item2, rand));
            return bond == null ? null : bond.Item3;
        }

        /// <summary>After encryption with the STK, distributes the responder's keys (Vol 3 Part H 3.6.1).</summary>
        public void OnEncrypted()
        {
            if (stk == null || !Same(Conn.Ltk, stk))
            {
                Say("encrypted");
                return;
            }
            stk = null;
            if ((responderKeys & 1) != 0)
            {
                byte[] ltk = Mask(Rand(16)), rand = Rand(8);
                int ediv = U16(Rand(2), 0);
                bonds.Add(Tuple.Create(ediv, rand, ltk));
                Send(6, new Buf().U8(0x06).B(ltk).A);
                Send(6, new Buf().U8(0x07).U16(ediv).B(rand).A);
            }
            if ((responderKeys & 2) != 0)
            {
                // The IRK is fresh random bytes on each distribution and bears no relation to
                // Address. A device's real IRK stays the same and is the key its resolvable
                // private addresses are made from.
                Send(6, new Buf().U8(0x08).B(Rand(16)).A);
                Send(6, new Buf().U8(0x09).U8(AddressType).B(Address).A);
            }
            if ((responderKeys & 4) != 0)
            {
                Send(6, new Buf().U8(0x0A).B(Rand(16)).A);
            }
            typed = null;
            keysSent = true;
            KeyReceived(0);
        }

        void KeyReceived(int key)
        {
            initiatorKeys &= ~key;
            if (keysSent && initiatorKeys == 0)
            {
                keysSent = false;
                pres = null;
                Say("paired");
            }
        }

        public void SecurityRequest()
        {
            Send(6, new byte[] { 0x0B, (byte)(0x01 | (mitm ? 4 : 0)) });
        }

        #endregion
    }
}
