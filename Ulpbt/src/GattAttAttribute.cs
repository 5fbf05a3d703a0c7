/*
 * Serializable subclass of GattCharacteristicValue that adds no members; its protected
 * constructors leave construction to derived types.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Ulpbt
{
    [Serializable]
    public class GattAttAttribute : GattCharacteristicValue
    {
        protected GattAttAttribute()
            : base()
        {

        }
        
        /// <summary>
        /// Deserialization constructor that passes all stored state straight to the base.
        /// </summary>
        protected GattAttAttribute(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
        }
    }
}
