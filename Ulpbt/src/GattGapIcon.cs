/*
 * Extends GattGapAttribute with a 16-bit Icon value that is carried through custom serialization
 * under the key Icon and printed as four hex digits, so 833 shows as 0341.
 */
using System;

namespace Ulpbt
{
	[Serializable]
	public class GattGapIcon : GattGapAttribute
	{
		public ushort Icon { get; set; }

		public override void GetObjectData (System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext sc)
		{
        	base.GetObjectData (si, sc);
			si.AddValue ("Icon", Icon);
		}

		public GattGapIcon ()
		{

		}

		protected GattGapIcon (System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext sc)
			: base (si, sc)
		{
			Icon = si.GetUInt16("Icon");
		}

		public override string ToString ()
		{
			return String.Format("{0}, Icon: {1:X4}",
				base.ToString (),
				Icon);
		}

	}

}
