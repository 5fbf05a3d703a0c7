/*
 * SMP packet that carries a 16-bit Ediv and a 64-bit Rand. The opcode sits at byte 0, Ediv at
 * bytes 1–2 and Rand at bytes 3–10, written in that order and read back from those offsets.
 */
using System;
using UlpbtUtils;

namespace Ulpbt
{
    public class SmpMasterIdentification : SmpPacket
    {
        private const int indexEdiv = 1;
        private const int indexRand = 3;

        public ushort Ediv { get; set; }
        public ulong Rand { get; set; }

        public SmpMasterIdentification()
        {
            OpCode = SmpOpCode.MasterIdentification;
        }

        public SmpMasterIdentification(byte[] packet)
            : base(packet)
        {
        }

        protected override void addParameters()
        {
            addUshort(Ediv);
            addUlong(Rand);
        }

        protected override void parseParameters(byte[] packet)
        {
            Ediv = PackUnpack.GetDouble(packet, indexEdiv);
            Rand = PackUnpack.GetUlong(packet, indexRand);
        }

        public override string ToString()
        {
            // Zero-padded hex: Ediv prints as 4 digits and Rand as 16, so an Ediv of 0x1A prints
            // as 0x001A.
            return String.Format("{0}, Ediv: 0x{1:X4}, Rand: 0x{2:X16}", base.ToString(), Ediv, Rand);
        }
    }
}
