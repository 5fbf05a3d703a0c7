// Stand-in device (stubs/device): the pseudo-terminal a host opens as its serial port, reached through libc; and byte helpers.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace VirtualController
{
    /// <summary>
    /// One pseudo-terminal. The device keeps the master side; the slave side (/dev/pts/N) is the serial port
    /// of a host. The device also holds the slave open itself, in raw mode, so that a host may close and
    /// reopen the port without the master seeing a hang-up.
    /// </summary>
    public class Pty
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] static extern int poll(int[] fds, uint count, int timeout);

        const int ReadWrite = 2, NoControllingTty = 0x100, NonBlocking = 0x800, PollIn = 1, PollOut = 4;
        readonly int master;
        readonly int slave;
        bool stalled;

        /// <summary>The slave's path, the name of the serial port.</summary>
        public readonly string Path;

        public Pty()
        {
            master = posix_openpt(ReadWrite | NoControllingTty | NonBlocking);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                throw new InvalidOperationException("cannot open a pseudo-terminal, errno " + Marshal.GetLastWin32Error());
            }
            Path = Marshal.PtrToStringAnsi(ptsname(master));
            slave = open(Path, ReadWrite | NoControllingTty);
            var termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
        }

        /// <summary>Reads on a thread of its own and hands each chunk that arrives to <paramref name="received"/>.</summary>
        public void StartReading(Action<byte[]> received)
        {
            var thread = new Thread(() =>
            {
                var buffer = new byte[4096];
                while (true)
                {
                    poll(new[] { master, PollIn }, 1, 1000);
                    long n = (long)read(master, buffer, (IntPtr)buffer.Length);
                    if (n > 0)
                    {
                        var chunk = new byte[n];
                        Array.Copy(buffer, chunk, n);
                        received(chunk);
                    }
                    else if (n < 0 && Marshal.GetLastWin32Error() != 11)
                    {
                        Thread.Sleep(50);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Writes all of <paramref name="data"/>. When no host has read the port for a second the rest is dropped,
        /// as a UART drops what nobody takes, and so is what follows until the port takes bytes again.
        /// </summary>
        public void Write(byte[] data)
        {
            int done = 0;
            while (done < data.Length)
            {
                var rest = new byte[data.Length - done];
                Array.Copy(data, done, rest, 0, rest.Length);
                long n = (long)write(master, rest, (IntPtr)rest.Length);
                if (n > 0)
                {
                    done += (int)n;
                    stalled = false;
                }
                else if (poll(new[] { master, PollOut }, 1, stalled ? 0 : 1000) <= 0)
                {
                    stalled = true;
                    return;
                }
            }
        }
    }

    /// <summary>Builds packets: little-endian fields appended in order.</summary>
    public class Buf
    {
        readonly System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();

        public Buf U8(int v)
        {
            bytes.Add((byte)v);
            return this;
        }

        public Buf U16(int v)
        {
            bytes.Add((byte)v);
            bytes.Add((byte)(v >> 8));
            return this;
        }

        public Buf B(byte[] v)
        {
            bytes.AddRange(v);
            return this;
        }

        public int Count
        {
            get { return bytes.Count; }
        }

        public byte[] A
        {
            get { return bytes.ToArray(); }
        }
    }

    /// <summary>Small byte helpers, and the security function e of the Core specification.</summary>
    public static class Bytes
    {
        static readonly Random random = new Random();

        public static int U16(byte[] p, int i)
        {
            return p[i] | p[i + 1] << 8;
        }

        public static byte[] Sub(byte[] p, int i, int n)
        {
            var r = new byte[Math.Max(0, Math.Min(n, p.Length - i))];
            Array.Copy(p, Math.Min(i, p.Length), r, 0, r.Length);
            return r;
        }

        public static bool Same(byte[] a, byte[] b)
        {
            return a != null && b != null && System.Linq.Enumerable.SequenceEqual(a, b);
        }

        public static byte[] Rand(int n)
        {
            var r = new byte[n];
            lock (random)
            {
                random.NextBytes(r);
            }
            return r;
        }

        public static byte[] Rev(byte[] p)
        {
            var r = (byte[])p.Clone();
            Array.Reverse(r);
            return r;
        }

        public static byte[] Xor(byte[] a, byte[] b)
        {
            var r = new byte[a.Length];
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = (byte)(a[i] ^ b[i]);
            }
            return r;
        }

        public static string Hex(byte[] p)
        {
            return BitConverter.ToString(p).Replace("-", "");
        }

        /// <summary>Hex digits, spaces and colons allowed between them.</summary>
        public static byte[] FromHex(string s)
        {
            s = s.Replace(" ", "").Replace(":", "").Replace("-", "");
            var r = new byte[s.Length / 2];
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = Convert.ToByte(s.Substring(2 * i, 2), 16);
            }
            return r;
        }

        /// <summary>
        /// AES-128 of <paramref name="plain"/> under <paramref name="key"/>, both held least significant octet
        /// first as HCI and SMP carry them (FIPS-197 takes the most significant octet first).
        /// </summary>
        public static byte[] E(byte[] key, byte[] plain)
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Mode = System.Security.Cryptography.CipherMode.ECB;
                aes.Padding = System.Security.Cryptography.PaddingMode.None;
                aes.Key = Rev(key);
                return Rev(aes.CreateEncryptor().TransformFinalBlock(Rev(plain), 0, 16));
            }
        }
    }
}
