/*
 * Models a connection parameter update response on the LE signaling channel. Its only field is a
 * 16-bit result, written after the command code and read back from offset 4 of the payload.
 */
using UlpbtUtils;

namespace Ulpbt
{
    public class L2capConnectionParameterUpdateResponse : L2capSignalingPacket
    {
        private const int resultIndex = 4;

        public L2capConnectionParameterUpdateResult Result { get; set; }

        public L2capConnectionParameterUpdateResponse()
        {
            CommandCode = L2capSignalingCommandCode.ConnectionParameterUpdateResponse;
        }

        public L2capConnectionParameterUpdateResponse(byte[] packet)
            : base(packet)
        {
        }

        protected override void addDataParameters()
        {
            addUshort((ushort)Result);
        }
        
        protected override void parseDataParameters(byte[] packet)
        {
            // The cast is not range-checked, so an unlisted code becomes an unnamed enum value,
            // and ToString prints it as a number.
            Result = (L2capConnectionParameterUpdateResult)PackUnpack.GetDouble(packet, resultIndex);
        }

        public override string ToString()
        {
            return string.Format("{0}, Result: {1}", base.ToString(), Result.ToString());
        }
    }
}
