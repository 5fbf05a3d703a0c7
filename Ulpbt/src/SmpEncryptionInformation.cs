/*
 * SMP packet that carries a 16-byte long-term key. Building appends the key bytes after the
 * opcode. Parsing copies 16 bytes starting at offset 1, directly after the opcode byte.
 */
using System;
using UlpbtUtils;


namespace Ulpbt
{
    public class SmpEncryptionInformation : SmpPacket
    {
        private const int indexLongTermKey = 1;
        private const int lengthLongTermKey = 16;

        /// <summary>
        /// Expected to hold 16 bytes. It is appended as given, and ToString throws
        /// ArgumentNullException while it is null.
        /// </summary>
        public byte[] LongTermKey { get; set; }

        public SmpEncryptionInformation()
        {
            OpCode = SmpOpCode.EncryptionInformation;
        }

        public SmpEncryptionInformation(byte[] packet)
            : base(packet)
        {
        }

        protected override void addParameters()
        {
            addRange(LongTermKey);
        }

        protected override void parseParameters(byte[] packet)
        {
            LongTermKey = PackUnpack.GetRange(packet, indexLongTermKey, lengthLongTermKey);
        }

        public override string ToString()
        {
            return String.Format("{0}, LongTermKey: {1}", base.ToString(), BitConverter.ToString(LongTermKey));
        }
    }
}
