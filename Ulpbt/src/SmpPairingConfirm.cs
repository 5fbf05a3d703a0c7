/*
 * SMP packet that carries a 16-byte confirm value. Building appends the value after the opcode.
 * Parsing copies 16 bytes starting at offset 1.
 */
using System;
using UlpbtUtils;

namespace Ulpbt
{
    public class SmpPairingConfirm : SmpPacket
    {
        private const int indexConfirmValue = 1;
        private const int lengthConfirmValue = 16;

        /// <summary>
        /// Appended without a length check. ToString throws ArgumentNullException while it is null.
        /// </summary>
        public byte[] ConfirmValue { get; set; }

        public SmpPairingConfirm()
        {
            OpCode = SmpOpCode.PairingConfirm;
        }

        public SmpPairingConfirm(byte[] packet)
            : base(packet)
        {
        }

        protected override void addParameters()
        {
            addRange(ConfirmValue);
        }

        protected override void parseParameters(byte[] packet)
        {
            ConfirmValue = PackUnpack.GetRange(packet, indexConfirmValue, lengthConfirmValue);
        }

        public override string ToString()
        {
            return String.Format("{0}, ConfirmValue: {1}", base.ToString(), BitConverter.ToString(ConfirmValue));
        }

    }
}
