using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Ulpbt
{
	/// <summary>
	/// An UUID is 128 bits. This is not very readable so normally a shorter representation is used.
	/// </summary>
    [Serializable]
	public class BtUuid
	{
		#region [Constants]
		/// <summary>
		/// Stored as a hex string; HasBtBase compares it directly against UuidBaseHexString, so the
		/// case and the absence of hyphens must match GetHexString output.
		/// </summary>
		public const string BtBaseUuid = "0000000000001000800000805F9B34FB";
		private const int length16bit = 2;
		private const int length128bit = 16;
		#endregion

		#region [Fields and constants]
		private Uint128 _uuid128bit;

		/// <summary>
		/// Bytes 12 and 13 of the 128 bit array hold the 16 bit value, low byte first. These are
		/// the bytes that the 16 bit constructors, Uuid16bit and mergeUuidValueAndBase read and
		/// write.
		/// </summary>
		private const int uuid16bitLowIndex  = 12;
		private const int uuid16bitHighIndex = 13;

		private const int indexUuidLsb = 12;
		private const int indexUuidMsb = 13;
		#endregion

		#region [Properties]
		/// <summary>
		///   Convert 128 bit UUID to 16 bit if it was created this way, otherwise it will extract the low order
		///   16 bits of the 128 bit UUID. This is the way that Bluetooth does it, simply inserting the 16 bit
		///   UUID into the 128 bit format by replacing those 16 bits.
		///   The 128 bit UUID is always in little endian format here.
		/// </summary>
		public UInt16 Uuid16bit
		{
            // Never fails for a full UUID: it returns bytes 12 and 13 whether or not the base is
            // the Bluetooth one, so the result can be ambiguous without HasBtBase.
            get { return convert128To16(_uuid128bit.GetBytes()); }
		}

		/// <summary>
		///   Returns the UUID as a 128 bit array. Little endian.
		/// </summary>
		public byte[] Uuid128bit
		{
		    get { return _uuid128bit.GetBytes(); }
		}

		/// <summary>
		/// The uuid128bit as a hex string.
		/// </summary>
		public string Uuid128bitHexString
		{
			get
			{
                return _uuid128bit.GetHexString();
			}
			set
			{
				AssignFromHexString(value);
			}
		}

		/// <summary>
		///   Returns only the base of the UUID as an array.
		/// </summary>
		public byte[] UuidBase
		{
			get
			{
				var uuidBase = extractBaseUuid();
				return uuidBase.GetBytes();
			}
		}

		/// <summary>
		///   Returns the UUID base as a hex string.
		/// </summary>
		public string UuidBaseHexString
		{
			get
			{
				var uuidBase = extractBaseUuid();
				return uuidBase.GetHexString();
			}
		}
		#endregion

		#region [Constructors]
		/// <summary>
		/// Default constructor. Initializes to zero.
		/// </summary>
		public BtUuid() : this(0)
		{
		}

        /// <summary>
        /// Constructs the UUID instance from the given <paramref name="uuid128bit"/>.
        /// </summary>
        /// <param name="uuid128bit">uuid128bit</param>
		public BtUuid(byte[] uuid128bit)
		{
		    _uuid128bit = new Uint128(uuid128bit);
		}

		/// <summary>
		/// Constructs the UUID instance from a <c>Uint128</c>.
		/// </summary>
		public BtUuid(Uint128 uuid128bit)
		{
			_uuid128bit = uuid128bit;
		}

		/// <summary>
		///   Constructs the UUID instance from the given <paramref name="uuidHexString"/>.
		///   Both the standard XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX format and the 16 bit XXXX format is accepted.
		///   <para>Any "0x" prefixes are removed.</para>
		/// </summary>
		public BtUuid(string uuidHexString)
		{
			this.AssignFromHexString(uuidHexString);
		}

	    private void AssignFromHexString(string uuidHexString)
    	{
    		// Remove any hyphens.
    		var uuidHex = cleanUuidString(uuidHexString);

    		var len = uuidHex.Length;

    		// Exactly 4 hex digits become a short UUID on the Bluetooth base and exactly 32 become
    		// a full one. Any other length, including an empty string, throws.
    		if (len == 2 * length16bit)
    		{
    			// UInt16.Parse with HexNumber throws FormatException on non-hex digits.
    			ushort uuid16bit = UInt16.Parse(uuidHex, System.Globalization.NumberStyles.HexNumber);
    			var uuid128bit = convert16bitTo128bit(uuid16bit);
    			_uuid128bit = new Uint128(uuid128bit);
    		}
    		else if (len == 2 * length128bit)
    		{
    			_uuid128bit = new Uint128(uuidHex);
    		}
    		else
    		{
    			throw new System.ArgumentException(
    				string.Format("Invalid length of uuidHexString: {0}.", uuidHex)
    			);
    		}
    	}

		/// <summary>
		///   The advanced constructor. Creates an UUID instance using the given 16 bit UUID value and 128 bit
		///   UUID Base. The given Base will be overriden in the 16 bit area by the given 16 bit UUID value.
		///   As an example the Bluetooth base 0000000000001000800000805f9b34fb and the value 0x1234 will
		///   give 00001234-0000-1000-8000-00805f9b34fb.
		///   <para>Merge them by calling <see cref="mergeUuidValueAndBase(UInt16, Uint128)"/>.</para>
		/// </summary>
		public BtUuid(UInt16 uuid16bitValue, Uint128 uuidBase)
			: this(mergeUuidValueAndBase(uuid16bitValue, uuidBase))
		{
		}

		/// <summary>
		///   The advanced constructor. Creates an UUID instance using the given 16 bit UUID value and 128 bit
		///   UUID Base. The given Base will be overriden in the 16 bit area by the given 16 bit UUID value.
		///   As an example the Bluetooth base 0000000000001000800000805f9b34fb and the value 0x1234 will
		///   give 00001234-0000-1000-8000-00805f9b34fb.
		///   The hex strings with or without hyphens.
		/// </summary>
		/// <param name="uuid16bitValue">The 16 bit UUID value.</param>
		/// <param name="uuidBaseHexString">In hex string format. May be either BtBaseUuid or UuidBaseHexString.</param>
		public BtUuid(UInt16 uuid16bitValue, string uuidBaseHexString)
			: this(mergeUuidValueAndBase(uuid16bitValue, cleanUuidString(uuidBaseHexString)))
		{
		}

        /// <summary>
        ///   Constructs the UUID instance from the given <paramref name="uuid16bit"/>.
        /// </summary>
	    public BtUuid(UInt16 uuid16bit)
		{
		    var uuid128bit = convert16bitTo128bit(uuid16bit);
		    _uuid128bit = new Uint128(uuid128bit);
		}

		/// <summary>
		/// Determines whether this instance has the Bluetooth base.
		/// <para>This is not necessarily the case if the UUID was initially constructed with an 128 bit UUID.</para>
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance has the Bluetooth base; otherwise, <c>false</c>.
		/// </returns>
		public bool HasBtBase()
		{
			var hasBase = this.UuidBaseHexString == BtBaseUuid;
			return hasBase;
		}
		#endregion

		#region [Private methods]

		private static string cleanUuidString(string uuid)
		{
			// Every "0x" is removed, not just a leading one, so a hex string that contains "0x" in
			// the middle is altered. A null argument throws here.
			return uuid.Replace("-", "").Replace("0x", "");
		}

		/// <summary>
		///   Extract the device UUID base from the given UUID by zeroing the two UUID value bytes, setting the
		///   UUID to the form XXXX0000-XXXX-XXXX-XXXX-XXXXXXXXXXXX.
		///   Many vendors let the low order byte be zero.
		/// </summary>
		/// <returns>The extracted device UUID base.</returns>        
		private Uint128 extractBaseUuid()
		{
			// Blanks hex characters 4 to 7 of GetHexString. With the Bluetooth base this
			// reproduces BtBaseUuid, which is why HasBtBase can compare strings.
			var uuidParts = splitUuid128IntoParts();
			uuidParts[0] = uuidParts[0].Substring(0, 4) + "0000";

		    var uuidBaseString = string.Join("", uuidParts);
		    var ret = new Uint128(uuidBaseString);
			return ret;
		}

		/// <summary>
		/// Merge a 16 bit UUID and a 128 bit UUID Base to form a complete 128 bit UUID. 
		/// </summary>
		private static Uint128 mergeUuidValueAndBase(UInt16 uuidValue, Uint128 uuidBase) 
		{
			var uuid128BitAsArray = new byte[length128bit];
			// The copy takes the full 16 bytes, so uuidBase must yield at least 16 bytes.
			Array.Copy(uuidBase.GetBytes(), uuid128BitAsArray, uuid128BitAsArray.Length);
			var uuidValueAsArray = UlpbtUtils.PackUnpack.GetByteArray(uuidValue);
			int offsetSrc = 0;
			int offsetDest = uuid16bitLowIndex;
			// Only bytes 12 and 13 are overwritten; the rest of the base is kept.
			Array.Copy(uuidValueAsArray, offsetSrc, uuid128BitAsArray, offsetDest, uuidValueAsArray.Length);
			var ret = new Uint128(uuid128BitAsArray);
			return ret;
		}


		private static Uint128 mergeUuidValueAndBase(UInt16 uuidValue, string uuidBaseHexString)
		{
			var uuidBase = new Uint128(uuidBaseHexString);
			var ret = mergeUuidValueAndBase(uuidValue, uuidBase);
			return ret;
		}


		private static UInt16 createUshortUuid(byte uuidLsb, byte uuidMsb)
	    {
			// Example: LSB 0x34 and MSB 0x12 give 0x1234.
			var uuid16bit = (UInt16)((uuidLsb | ((uuidMsb << 8) & 0xFF00)));
			return uuid16bit;
	    }
		#endregion

		#region [Internal factory methods]
		/// <summary>
		/// The packet holds the 16 bit value little endian at index and index + 1.
		/// </summary>
		internal static BtUuid CreateUuidFrom16bit(Byte[] packet, int index)
		{
			var uuidLsb = packet[index];
			var uuidMsb = packet[index + 1];
			var uuid16bit = createUshortUuid(uuidLsb, uuidMsb);
			return new BtUuid(uuid16bit);
		}

		internal static BtUuid CreateUuidFrom128bit(byte[] packet, int index)
		{
			var uuid128BitAsArray = new byte[length128bit];
			// Throws if fewer than 16 bytes follow index.
			Array.Copy(packet, index, uuid128BitAsArray, 0, length128bit);
			return new BtUuid(uuid128BitAsArray);
		}
		#endregion

		#region [Private methods]
		/// <summary>
		/// Converts a 128 bit UUID in Bluetooth base to 16 bit format.
		/// </summary>
		private UInt16 convert128To16(byte[] uuid128bit)
		{
			var lsb = uuid128bit[uuid16bitLowIndex];
			var msb = uuid128bit[uuid16bitHighIndex];
			var convertedUuid16bit = createUshortUuid(lsb, msb);
			return convertedUuid16bit;
		}

		private byte[] convert16bitTo128bit(UInt16 uuid16bit)
		{
			Uint128 btBaseUuid = new Uint128(BtBaseUuid);
			var uuid128bitAsArray = new byte[btBaseUuid.GetBytes().Length];
			// Works on a copy so that the value's bytes can be written without touching
			// btBaseUuid.
			Array.Copy(btBaseUuid.GetBytes(), uuid128bitAsArray, btBaseUuid.GetBytes().Length);
			var lsb = (byte)(uuid16bit & 0xFF);
			var msb = (byte)((uuid16bit & 0xFF00) >> 8);
			uuid128bitAsArray[uuid16bitLowIndex] = lsb;
			uuid128bitAsArray[uuid16bitHighIndex] = msb;
			return uuid128bitAsArray;
		}

		/// <summary>
		///   Gets the UUID with hyphens. Nothing special about this except for making the UUID more readable.
		///   Works for both Bluetooth base and other UUIDs.
		/// </summary>
		private string getUuidAsStringWithHyphens()
		{
			var uuidParts = splitUuid128IntoParts();
			var ret = string.Join("-", uuidParts);
			return ret;
		}

		
		/// <summary>
		/// The standard representation is XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX. The UUID is split into 5 parts
		/// by this function.
		/// </summary>
		private string[] splitUuid128IntoParts()
		{
			var hexString = _uuid128bit.GetHexString();

			var strings = new List<string>();
			strings.Add(hexString.Substring(0, 8));
			strings.Add(hexString.Substring(8, 4));
			strings.Add(hexString.Substring(12, 4));
			strings.Add(hexString.Substring(16, 4));
			strings.Add(hexString.Substring(20, 12));

			return strings.ToArray();
		}
		#endregion

		#region [Enums]
		/// <summary>
		/// Select the output format for UUID.
		/// </summary>
		public enum UuidFormat
		{
			/// <summary>
			/// 16 bits: XXXX
			/// </summary>
			Uuid16bit,
			/// <summary>
			/// 128 bits no hypens: XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX
			/// </summary>
			Uuid128NoHypens,
			/// <remarks>
			/// 128 bits with hypens: XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX
			/// </remarks>
			Uuid128WithHyphens,
			/// <summary>
			/// 16 bits for short UUIDs and 128 bits with hyphens for long: XXXX or
			/// XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX
			/// </summary>
			UuidMixed16bit128bit,
		}
		#endregion

		#region [Public methods]
		/// <summary>
		///   Convert UUID to a string using the given <paramref name="format"/>.
		/// </summary>
		public string ToString(UuidFormat format)
		{
			var uuid = string.Empty;

			switch (format)
			{
				case UuidFormat.Uuid16bit:
					// Always 4 upper-case hex digits, padded with zeros, e.g. 0x00AB gives "00AB".
					uuid = string.Format("{0:X4}", this.Uuid16bit);
					break;
				case UuidFormat.Uuid128NoHypens:
			        uuid = this.Uuid128bitHexString;
					break;
				case UuidFormat.Uuid128WithHyphens:
					uuid = getUuidAsStringWithHyphens();
					break;
				case UuidFormat.UuidMixed16bit128bit:
					// Short form only when the base matches, so a string printed this way parses
					// back to the same UUID through the 4 digit path.
					if (this.HasBtBase())
					{
						uuid = string.Format("{0:X4}", this.Uuid16bit);
					}
					else
					{
						uuid = getUuidAsStringWithHyphens();
					}
					break;
				default:
					throw new System.ArgumentException("Illegal format");
			}

			return string.Format("{0}", uuid);
		}

		/// <summary>
		///   Convert UUID to a string using the <c>UuidMixed16bit128bit</c> format.
		/// </summary>
		public override string ToString()
		{
			return this.ToString(UuidFormat.UuidMixed16bit128bit);
		}
		#endregion

		#region [Equality]

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns>
		/// true if the current object is equal to the other parameter; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			var other = obj as BtUuid;
			// The cast to object avoids recursing into the overloaded == operator.
			if ((object)other == null)
			{
				return false;
			}

			// Equality and GetHashCode both rest only on the 128 bit value, so UUIDs built from 16
			// bit and 128 bit input with the same bytes are equal.
			if (_uuid128bit != other._uuid128bit)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region [Overrides of base class methods]
		public override int GetHashCode()
		{
			return _uuid128bit.GetHashCode();
		}

		public static bool operator ==(BtUuid a, BtUuid b)
		{
			// If both are null, or both are same instance, return true.
			if (ReferenceEquals(a, b))
			{
				return true;
			}

			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Equals(b);
		}

		public static bool operator !=(BtUuid a, BtUuid b)
		{
			return !(a == b);
		}
		#endregion

	}
}
