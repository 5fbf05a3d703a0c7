using System;
using Ulpbt;

namespace Obnodor
{
    /// <summary>
    /// A Bluetooth uuid, it can be 16bit or 128bit, with elementes equivalent to 
    /// Ulpbt.BtUuid
    /// </summary>
    public class BtUuid
    {
        /// <summary>
        /// Every member below delegates to this wrapped Ulpbt value.
        /// </summary>
        private Ulpbt.BtUuid _uuid;

        /// <summary>
        /// Bluetooth base UUID as 32 hex digits with no dashes.
        /// </summary>
        public const string BtBaseUuid = "0000000000001000800000805F9B34FB";


        /// <summary>
        /// Returns the Uuid of the object in 128 bit format.
        /// In case the Uuid128bit matches the Bluetooth base Uuid format the
        /// returned byte array will have the base Uuid applied and in case the Uuid
        /// is of 16bit type only the last two bytes of the returned array will have
        /// the 16bit uuid value.
        /// </summary>
        public byte[] Uuid128bit {
            get { return _uuid.Uuid128bit; }
        }

        public string Uuid128bitHexString
        {
            get { return _uuid.Uuid128bitHexString; }
        }

        public Int32 Uuid16bit
        {
            get { return _uuid.Uuid16bit; }
        }

        public byte[] UuidBase
        {
            get { return _uuid.UuidBase; }
        }

        public String UuidBaseHexString {
            get { return _uuid.UuidBaseHexString; }
        }

        /// 构造
        /// <summary>
        /// Constructor for BtUuid class, this will create an object in 128bit
        /// uuid format.
        /// </summary>
        /// <param name="uuid128bit">Array of bytes, size of array must be 16</param>
        public BtUuid(byte[] uuid128bit)
        {
            _uuid = new Ulpbt.BtUuid(uuid128bit);
        }
        public BtUuid(String uuidHexString)
        {
            _uuid = new Ulpbt.BtUuid(uuidHexString);
        }
        public BtUuid(Int32 uuid16bit)
        {
            // The cast keeps only the low 16 bits, so 0x12345 becomes 0x2345 without an error.
            _uuid = new Ulpbt.BtUuid((UInt16)uuid16bit);
        }
        public BtUuid(Int32 uuid16bitValue, byte[] uuidBase)
        {
            // Base bytes are wrapped as a 128-bit value before being combined with the 16-bit
            // value.
            Ulpbt.Uint128 ubase = new Ulpbt.Uint128(uuidBase);
            _uuid = new Ulpbt.BtUuid((UInt16)uuid16bitValue,ubase);
        }
        public BtUuid(Int32 uuid16bitValue, String uuidBaseHexString)
        {
            // The 16-bit value is truncated by the cast here as well.
            _uuid = new Ulpbt.BtUuid((UInt16)uuid16bitValue,uuidBaseHexString);
        }

        /// <summary>
        /// Test if Uuid has Bluetooth base.
        /// </summary>
        /// <returns>Boolean indicating if the Uuid matches the Bluetooth base Uuid pattern or not</returns>
        public bool HasBtBase()
        {
            return _uuid.HasBtBase();
        }

        public override string ToString()
        {
            // Prefixed with "0x" to match how addresses are printed elsewhere.
            return String.Format("0x{0}",_uuid.ToString(Ulpbt.BtUuid.UuidFormat.Uuid128NoHypens));
        }
    }
}
