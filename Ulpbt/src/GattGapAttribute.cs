/*
 * Serializable GattCharacteristicValue subclass with no members of its own; only derived types can
 * call its protected constructors.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Ulpbt
{
    [Serializable]
    public class GattGapAttribute : GattCharacteristicValue
    {
        protected GattGapAttribute()
            : base()
        {

        }
        /// <summary>
        /// Deserialization constructor; this type stores nothing itself, so the base restores
        /// everything.
        /// </summary>
        protected GattGapAttribute(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
        }
    }
}
