using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// Used for both the shortened and the complete local name, depending on the type byte.
    /// </summary>
    public class AdvLocalName : AdvPacketData
    {
        public AdvLocalName(byte[] data) : base(data)
        {}

        /// <summary>
        /// Function to get local name
        /// </summary>
        /// <returns></returns>
        public string GetLocalName()
        {
            string localName = GetContentAsString();
            return localName;
        }

        /// <summary>
        /// Override function to get data as a string
        /// </summary>
        /// <returns></returns>
        public override string GetContentAsString()
        {
            string localName = "";
            // An empty name returns "" without calling the converter.
            if (content.Length > 0)
            {
                localName = PackUnpack.ConvertByteArrayToAsciiString(content, false);
            }
            return localName;
        }
    }
}
