using System;

namespace Ulpbt
{
    public class HciDevice
    {
        public string Identifier { get; private set; }

        public int ProductId { get; private set; }

        public int VendorId { get; private set; }

        public string Description { get; private set; }

        public HciDevice(string identifier, int pid, int vid, string description)
        {
            Identifier = identifier;
            ProductId = pid;
            VendorId = vid;
            Description = description;
        }

        // Implementation note:
        // This is used by the UI, so we remove parts of the dongle name
        // that we don't like.  The suffix exists beacuse the driver 
        // currently doesn't support two connections to the same dongle:
        public override string ToString()
        {
            // The shown name drops every " A" and " B", even ones in the middle of the
            // description.
            return string.Format("{0} - {1}", Identifier, RemoveSuffixes(Description));
        }

        private string RemoveSuffixes(string original)
        {
            string s = original.Replace(" A", string.Empty).Replace(" B", string.Empty);
            return s;
        }
    }
}
