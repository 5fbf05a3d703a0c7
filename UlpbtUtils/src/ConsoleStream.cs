/*
 * Wraps the console as a write-only Stream: each Write turns the given bytes into text and prints
 * it as one console line, under a lock so concurrent writers don't interleave. Reading, seeking
 * and length queries all throw NotSupportedException.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;

namespace UlpbtUtils
{
    public class ConsoleStream : Stream
    {
        /// <summary>
        /// Serialises Write calls from different threads so that each one prints its whole line.
        /// </summary>
        private object streamLock = new object();

        public override bool CanRead
        {
            get
            {
                return false;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }



        /// <summary>
        /// Nothing is buffered, because each Write prints at once, so there is nothing to flush.
        /// </summary>
        public override void Flush()
        {

        }

        public override long Length
        {
            get
            {
                throw new NotSupportedException("Seek not supported");
            }
        }

        public override long Position
        {
            get
            {
                throw new NotSupportedException("Seek not supported");
            }
            set
            {
                throw new NotSupportedException("Seek not supported");
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Reed not supported");
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("Seek not supported");
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("Seek not supported");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            lock (streamLock)
            {
                // A write of only a line feed, or of two bytes starting with a carriage return, is
                // dropped, since Console.WriteLine already ends every line.
                if ((count == 1 && buffer[offset] == 0x0A) ||    // Newline char
                    (count == 2 && buffer[offset] == 0x0D))      // CR char
                    return;

                StringBuilder builder = new StringBuilder();

                for (; count > 0; count--)
                {
                    // Each byte becomes one char by its numeric value; for example 0x41 becomes
                    // 'A'.
                    char c = (char)buffer[offset];
                    builder.Append(c);
                    offset++;
                }

                // A zero-count write leaves the builder empty and prints nothing.
                if (builder.Length > 0)
                {
                    string msg = builder.ToString();
                    Console.WriteLine(msg);
                }
            }
        }
    }

}
