/*
 * SMP packet that carries a 16-byte random value. Building appends it after the opcode. Parsing
 * copies 16 bytes starting at offset 1.
 */
using System;
using UlpbtUtils;

namespace Ulpbt
{
    public class SmpPairingRandom : SmpPacket
    {
        private const int indexRandomValue = 1;
        private const int lengthRandomValue = 16;

        /// <summary>
        /// Appended without a length check. ToString throws while it is null.
        /// </summary>
        public byte[] RandomValue { get; set; }

        public SmpPairingRandom()
        {
            OpCode = SmpOpCode.PairingRandom;
        }

        public SmpPairingRandom(byte[] packet)
            : base(packet)
        {
        }

        protected override void addParameters()
        {
            addRange(RandomValue);
        }

        protected override void parseParameters(byte[] packet)
        {
            RandomValue = PackUnpack.GetRange(packet, indexRandomValue, lengthRandomValue);
        }

        public override string ToString()
        {
            return String.Format("{0}, RandomValue: {1}", base.ToString(), BitConverter.ToString(RandomValue));
        }

    }
}
