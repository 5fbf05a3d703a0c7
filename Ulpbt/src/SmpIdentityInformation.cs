/*
 * SMP packet that carries a 16-byte identity resolving key. Building appends the key after the
 * opcode. Parsing copies bytes 1 through 16, since byte 0 holds the opcode that the base class
 * reads.
 */
using System;
using UlpbtUtils;

namespace Ulpbt
{
    public class SmpIdentityInformation : SmpPacket
    {
        private const int indexIdentityInformation = 1;
        private const int lengthIdentityInformation = 16;

        /// <summary>
        /// Appended without a length check, so its length sets the packet size. ToString throws
        /// while it is null.
        /// </summary>
        public byte[] IdentityResolvingKey { get; set; }

        public SmpIdentityInformation()
        {
            OpCode = SmpOpCode.IdentityInformation;
        }

        public SmpIdentityInformation(byte[] packet)
            : base(packet)
        {
        }

        protected override void addParameters()
        {
            addRange(IdentityResolvingKey);
        }

        protected override void parseParameters(byte[] packet)
        {
            IdentityResolvingKey = PackUnpack.GetRange(packet, indexIdentityInformation, lengthIdentityInformation);
        }

        public override string ToString()
        {
            return String.Format("{0}, IdentityResolvingKey: {1}", base.ToString(), BitConverter.ToString(IdentityResolvingKey));
        }
    }
}
