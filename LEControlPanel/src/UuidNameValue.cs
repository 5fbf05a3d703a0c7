/*
 * Pairs a BtUuid with a name; private setters leave both as the constructor set them.
 */
using System.Windows.Forms;

using Ulpbt;

namespace LEControlPanel
{
    public class UuidNameValue
    {
        public string Name { get; private set; }
        public BtUuid Uuid { get; private set; }

        /// <summary>
        /// Stores both arguments unchecked, so null passes through.
        /// </summary>
        public UuidNameValue(BtUuid uuid, string uuidName)
        {
            Name = uuidName;
            Uuid = uuid;
        }
    }
}
