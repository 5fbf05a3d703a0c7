/*
 * Models GATT attributes as a serializable class hierarchy and renders each one as a line of
 * readable text. GattAttribute holds the shared UUID, raw value bytes and handle, and its
 * constructor picks a default UUID from the runtime type. Each subclass adds its own fields,
 * extends GetObjectData and the serialization constructor in step, and overrides ToString by
 * appending to base.ToString. Service groups own lists of characteristic groups and of other
 * attributes, and characteristic groups own their attributes, so the objects form a tree. Every
 * ToString override returns only the base text once IsUnpopulated is set, so an attribute that was
 * never read prints just its UUID name and a no-values marker.
 */
using System;

using System.Collections.Generic;

using System.Runtime.Serialization;

using System.Xml.Serialization;

using UlpbtUtils;



namespace Ulpbt {

    /// <summary>
    /// XmlSerializer resolves a derived type behind a GattAttribute-typed member through these
    /// entries, so a new subclass that must pass through XML serialization generally needs an entry
    /// added here.
    /// </summary>
    [XmlInclude(typeof(GattAttAttribute))]

    [XmlInclude(typeof(GattGapVersionInfo))]

    [XmlInclude(typeof(GattGapPrivacyFlag))]

    [XmlInclude(typeof(GattGapVendorAndProductInfo))]

    [XmlInclude(typeof(GattAggregateCharacteristic))]

    [XmlInclude(typeof(GattCharacteristicAggregateFormat))]

    [XmlInclude(typeof(GattInclude))]

    [XmlInclude(typeof(GattCharacteristicGroup))]

    [XmlInclude(typeof(GattCharacteristicExtendedProperties))]

    [XmlInclude(typeof(GattCharacteristicUserDescription))]

    [XmlInclude(typeof(GattGapDeviceName))]

    [XmlInclude(typeof(GattGapAttribute))]

    [XmlInclude(typeof(GattGapAppearance))]

    [XmlInclude(typeof(GattGapSlavePreferredSlaveConnParams))]

    [XmlInclude(typeof(GattGapReconnectionAddressCharacteristic))]

    [XmlInclude(typeof(GattPrimaryService))]

    [XmlInclude(typeof(GattCharacteristicValue))]

    [XmlInclude(typeof(GattAttHandlesChanged))]

    [XmlInclude(typeof(GattAttNumPrepareWriteCommandsSupported))]

    [XmlInclude(typeof(GattAttOpcodesSupported))]

    [XmlInclude(typeof(GattAttValueChanged))]

    [XmlInclude(typeof(GattAttVersionInformation))]

    [XmlInclude(typeof(GattClientCharacteristicConfiguration))]

    [XmlInclude(typeof(GattServerCharacteristicConfiguration))]

    [XmlInclude(typeof(GattCharacteristicFormat))]

    [Serializable()]

    public class GattAttribute : ISerializable {

        /// <summary>
        /// Identifies the attribute type; the public constructor sets it from a lookup on the
        /// runtime type, and the serialization constructor restores it from the stream.
        /// </summary>
        public BtUuid UUID { get; set; }

        /// <summary>
        /// Raw attribute bytes; may stay null, which GetValue renders as an empty string.
        /// </summary>
        public Byte[] Value { get; set; }

        public UInt16 Handle { get; set; }

        /// <summary>
        /// Chooses how GetValue renders Value: ASCII text when true, dash-separated hex bytes when
        /// false.
        /// </summary>
        public bool valueIsText { get; set; }

        /// <summary>
        /// When set, ToString leaves out the value part. GetObjectData does not write it and the
        /// serialization constructor does not read it, so a deserialized instance always has it
        /// false.
        /// </summary>
        public bool IsUnpopulated { get; set; }



        /// <summary>
        /// Writes the four shared fields under fixed key names. Subclasses call this first and then
        /// add their own keys, and each key string must match the one the serialization constructor
        /// reads, or deserialization of that field fails.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo si, StreamingContext sc) {

            si.AddValue("UUID", this.UUID);

            si.AddValue("Value", this.Value);

            si.AddValue("Handle", this.Handle);

            si.AddValue("valueIsText", this.valueIsText);

        } // End of GetObjectData



        /// <summary>
        /// Asks GattUuidName for the name tied to the runtime type and looks that name up in
        /// GattUuid.UuidByName. Because GetType reports the actual object type, a subclass gets its
        /// own UUID even though this base constructor does the lookup. When no name matches, UUID
        /// becomes a new BtUuid rather than null.
        /// </summary>
        public GattAttribute() {

            valueIsText = false;

            IsUnpopulated = false;

            string uuidName = GattUuidName.GetUuidName(this.GetType());

            if (GattUuid.UuidByName.ContainsKey(uuidName)) {

                this.UUID = GattUuid.UuidByName[uuidName];

            } else {

                this.UUID = new BtUuid();

            }

        }



        /// <summary>
        /// Restores only what GetObjectData wrote; the type-based UUID lookup of the public
        /// constructor does not run here, so UUID comes solely from the stream.
        /// </summary>
        protected GattAttribute(SerializationInfo si, StreamingContext sc) {

            this.UUID = (BtUuid) si.GetValue("UUID", typeof(BtUuid));

            this.Value = (Byte[]) si.GetValue("Value", typeof(Byte[]));

            this.Handle = si.GetUInt16("Handle");

            this.valueIsText = si.GetBoolean("valueIsText");

        } // End of overridden constructor



        /// <summary>
        /// Builds the display name in a fixed order of preference: the name tied to the runtime
        /// type, then the name found for UUID in GattUuid.UuidByNumber, then a raw "UUID: ..."
        /// form. With no UUID and no match it returns an empty string.
        /// </summary>
        public string GetUuid() {

            String thisUuidString = "";

            String thisUuidNameFromGattUuidName = GattUuidName.GetUuidName(this.GetType());

            String thisUuidNameFromGattUuid = null;



            // A 16-bit value of 0 skips both number lookups, so such a UUID can only be named
            // through the type or printed in raw form.
            if (this.UUID != null && this.UUID.Uuid16bit != 0) {

                // Get a 4 character, uppercase hex string:

                String strUuid16bit = this.UUID.Uuid16bit.ToString("X4");

                String strUuid128bit = this.UUID.Uuid128bitHexString;

                // The 16-bit key is tried before the 128-bit one; for example a Uuid16bit of
                // 0x2A00 formats with X4 as "2A00", and the 128-bit hex string is tried only if
                // that key is absent.
                if (GattUuid.UuidByNumber.ContainsKey(strUuid16bit)) {

                    thisUuidNameFromGattUuid = GattUuid.UuidByNumber[strUuid16bit];

                } else if (GattUuid.UuidByNumber.ContainsKey(strUuid128bit)) {

                    thisUuidNameFromGattUuid = GattUuid.UuidByNumber[strUuid128bit];

                }

            }



            // A non-empty type-derived name wins even when the UUID itself maps to a different
            // name in the table.
            if (thisUuidNameFromGattUuidName != "") {

                thisUuidString = thisUuidNameFromGattUuidName;

            } else if (thisUuidNameFromGattUuid != null) {

                thisUuidString = thisUuidNameFromGattUuid;

            } else if (this.UUID != null) {

                thisUuidString = String.Format("UUID: {0}", this.UUID.ToString());

            }



            return thisUuidString;

        }



        /// <summary>
        /// Returns the value part with its leading ", Value: " separator so ToString can append it
        /// directly, or an empty string when Value is null. For example bytes 0x01, 0xAB in hex
        /// mode give ", Value: 01-AB", while an empty array gives ", Value: " with nothing after
        /// it.
        /// </summary>
        public virtual string GetValue() {

            string attrValue = "";

            // Convert general value to text:

            if (this.Value != null) {

                if (valueIsText) {

                    attrValue = String.Format(", Value: {0}", PackUnpack.ConvertByteArrayToAsciiString(this.Value, false));

                }

                else {

                    attrValue = String.Format(", Value: {0}", BitConverter.ToString(this.Value));

                }

            }

            return attrValue;

        }



        /// <summary>
        /// Concatenates the UUID name with the value part; subclasses build on this text rather
        /// than replace it.
        /// </summary>
        public override String ToString() {

            if (this.IsUnpopulated) {

                return String.Format("{0}, (No values read)", this.GetUuid());

            }

            return String.Format("{0}{1}", this.GetUuid(), this.GetValue());

        }



    } // End of class GattAttribute



    [Serializable()]

    public class GattServiceGroup : GattAttribute, ISerializable {

        /// <summary>
        /// Characteristic groups under this service. readonly fixes only the reference:
        /// GetCharacteristicGroups hands out this same list, so a caller that adds to the returned
        /// list changes the group.
        /// </summary>
        public readonly List<GattCharacteristicGroup> characteristicGroups = new List<GattCharacteristicGroup>();

        /// <summary>
        /// Attributes that belong to the service itself rather than to one of its characteristic
        /// groups; GetGroupAttributes returns this same list.
        /// </summary>
        public readonly List<GattAttribute> groupAttributes = new List<GattAttribute>();



        /// <summary>
        /// The service UUID printed by GetServiceGroupUuid, kept apart from UUID, which names the
        /// attribute type.
        /// </summary>
        public BtUuid ServiceGroupUuid { get; set; }



        /// <summary>
        /// Adds the service UUID and both lists after the base keys; the lists are serialized
        /// together with their elements, so every contained attribute must itself be serializable.
        /// </summary>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc) {

            base.GetObjectData(si, sc);

            si.AddValue("ServiceGroupUuid", this.ServiceGroupUuid);

            si.AddValue("characteristicGroups", this.characteristicGroups);

            si.AddValue("groupAttributes", this.groupAttributes);

        }



        public GattServiceGroup() {

            this.ServiceGroupUuid = new BtUuid();

        }



        /// <summary>
        /// Readonly fields may still be assigned in a constructor, so the lists made by the field
        /// initializers are replaced here by the deserialized ones.
        /// </summary>
        protected GattServiceGroup(SerializationInfo si, StreamingContext sc) : base(si, sc) {

            this.ServiceGroupUuid = (BtUuid) si.GetValue("ServiceGroupUuid", typeof(BtUuid));

            this.characteristicGroups = (List<GattCharacteristicGroup>) si.GetValue("characteristicGroups", typeof(List<GattCharacteristicGroup>));

            this.groupAttributes = (List<GattAttribute>) si.GetValue("groupAttributes", typeof(List<GattAttribute>));

        }



        public void AddCharacteristicGroup(GattCharacteristicGroup characteristicGroup) {

            this.characteristicGroups.Add(characteristicGroup);

        }



        public List<GattCharacteristicGroup> GetCharacteristicGroups() {

            return this.characteristicGroups;

        }



        public void AddGroupAttribute(GattAttribute attribute) {

            this.groupAttributes.Add(attribute);

        }



        public List<GattAttribute> GetGroupAttributes() {

            return this.groupAttributes;

        }



        // Note:  This function will return a 16-bit or 128-bit UUID starting with a descriptive name and followed by

        //      the UUID in parenthesis, or simply a 128-bit (or 32 hex nibble) uuid without a descriptive name.

        public String GetServiceGroupUuid() {

            String uuidString = "";

            // Unlike GetUuid, the 16-bit lookup runs even when the 16-bit part is 0, using the key
            // "0000". A 16-bit match prints the name with the UUID in 16-bit form, a 128-bit match
            // uses the mixed 16/128-bit form, and no match prints 0x followed by the default
            // BtUuid text.
            if (this.ServiceGroupUuid != null) {

                String strUuid16bit = this.ServiceGroupUuid.Uuid16bit.ToString("X4");

                String strUuid128bit = this.ServiceGroupUuid.Uuid128bitHexString;

                String uuidNameFromNumber;

                if (GattUuid.UuidByNumber.ContainsKey(strUuid16bit)) {

                    uuidNameFromNumber = GattUuid.UuidByNumber[strUuid16bit];

                    uuidString = String.Format("{0} (0x{1})", uuidNameFromNumber, this.ServiceGroupUuid.ToString(BtUuid.UuidFormat.Uuid16bit));

                } else if (GattUuid.UuidByNumber.ContainsKey(strUuid128bit)) {

                    uuidNameFromNumber = GattUuid.UuidByNumber[strUuid128bit];

                    uuidString = String.Format("{0} (0x{1})", uuidNameFromNumber, this.ServiceGroupUuid.ToString(BtUuid.UuidFormat.UuidMixed16bit128bit));

                } else {

                    uuidString = String.Format("0x{0}", this.ServiceGroupUuid.ToString());

                }

            }

            return uuidString;

        }



        /// <summary>
        /// Appends the service UUID after the base text, separated by a comma, unless the group was
        /// never read.
        /// </summary>
        public override String ToString() {

            if (this.IsUnpopulated) {

                return base.ToString();

            }

            string attrValue = String.Format("{0}, {1}", base.ToString(), this.GetServiceGroupUuid());

            return attrValue;

        }

    } // End of class GattServiceGroup



    [Serializable()]

    public class GattPrimaryService : GattServiceGroup, ISerializable {

        /// <summary>
        /// The parameterless base constructors run in order, so UUID is looked up for
        /// GattPrimaryService itself and ServiceGroupUuid starts as a new BtUuid.
        /// </summary>
        public GattPrimaryService()  {}



        protected GattPrimaryService(SerializationInfo si, StreamingContext sc) : base(si, sc) {}

    } // End of class GattPrimaryService







    [Serializable()]

    public class GattSecondaryService : GattServiceGroup, ISerializable {

        /// <summary>
        /// Same chain as GattPrimaryService, but the type-based UUID lookup uses
        /// GattSecondaryService.
        /// </summary>
        public GattSecondaryService() { }



        protected GattSecondaryService(SerializationInfo si, StreamingContext sc) : base(si, sc) { }

    } // End of class GattSecondaryService







    [Serializable()]

    public class GattCharacteristicGroup : GattAttribute, ISerializable {

        /// <summary>
        /// Attributes owned by this characteristic; AddCharacteristic and
        /// GetCharacteristicAttributes both work on this same list.
        /// </summary>
        public List<GattAttribute> attributes = new List<GattAttribute>();

        /// <summary>
        /// Kept as the enum so AddCharacteristicProperty can OR flags into it and ToString can
        /// print it by name; CharacteristicProperties exposes it as a raw byte.
        /// </summary>
        private GattCharacteristicPropertiesEnum _characteristicProperties;



        /// <summary>
        /// Casts both ways without checking, so any byte, including bit patterns that match no enum
        /// member, passes through unchanged.
        /// </summary>
        public byte CharacteristicProperties {

            get { return (byte) _characteristicProperties; }

            set { _characteristicProperties = (GattCharacteristicPropertiesEnum) value; }

        }



        public UInt16 CharacteristicHandle { get; set; }



        public BtUuid CharacteristicUuid { get; set; }



        /// <summary>
        /// The handle and properties are stored under lower-camel keys that differ from the
        /// property names; the serialization constructor reads the same strings, and both sides
        /// must change together.
        /// </summary>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc) {

            base.GetObjectData(si, sc);

            si.AddValue("characteristicHandle", this.CharacteristicHandle);

            si.AddValue("characteristicProperties", this.CharacteristicProperties);

            si.AddValue("CharacteristicUuid", this.CharacteristicUuid);

            si.AddValue("attributes", this.attributes);

        }



        public GattCharacteristicGroup() {

            this.CharacteristicUuid = new BtUuid();

        }



        protected GattCharacteristicGroup(SerializationInfo si, StreamingContext sc) : base(si, sc) {

            this.CharacteristicHandle = si.GetUInt16("characteristicHandle");

            this.CharacteristicProperties = si.GetByte("characteristicProperties");

            this.CharacteristicUuid = (BtUuid) si.GetValue("CharacteristicUuid", typeof(BtUuid));

            this.attributes = (List<GattAttribute>) si.GetValue("attributes", typeof(List<GattAttribute>));

        }



        public void AddCharacteristic(GattAttribute characteristic) {

            this.attributes.Add(characteristic);

        }



        public List<GattAttribute> GetCharacteristicAttributes() {

            return this.attributes;

        }



        /// <summary>
        /// ORs the flag into the existing set; only the CharacteristicProperties setter and
        /// ParseCharacteristicPropertiesBitfield replace the whole set.
        /// </summary>
        public void AddCharacteristicProperty(GattCharacteristicPropertiesEnum property) {

            this._characteristicProperties |= property;

        }



        // Unpack bitfield of characteristic values:

        private void ParseCharacteristicPropertiesBitfield(byte property) {

            // Clears the previous set first, so the result reflects only the given byte.
            this._characteristicProperties = GattCharacteristicPropertiesEnum.None;

            foreach (GattCharacteristicPropertiesEnum propertyIdx in Enum.GetValues(typeof(GattCharacteristicPropertiesEnum))) {

                // A member is added when it shares any bit with the byte, so a member spanning
                // several bits is added even if only one of its bits is set.
                if ((property & (byte)propertyIdx) > 0) {

                    this.AddCharacteristicProperty(propertyIdx);

                }

            }

        }



        public override string ToString() {

            if (this.IsUnpopulated) {

                return base.ToString();

            }

            // Prints the properties through the enum's own ToString and the characteristic UUID
            // after a 0x prefix.
            return String.Format("{0}, Properties: {1}, Characteristic UUID: 0x{2}", base.ToString(), this._characteristicProperties, this.CharacteristicUuid.ToString());

        }

    } // End of class GattCharacteristicGroup





    [Serializable()]

    public class GattInclude : GattAttribute, ISerializable {

        public UInt16 IncludedServiceAttributeHandle { get; set; }

        public UInt16 EndGroupHandle { get; set; }

        /// <summary>
        /// Holds only a 16-bit service UUID, which ToString prints as 0x followed by four hex
        /// digits.
        /// </summary>
        public UInt16 ServiceUuid { get; set; }



        public override void GetObjectData(SerializationInfo si, StreamingContext sc) {

            base.GetObjectData(si, sc);

            si.AddValue("IncludedServiceAttributeHandle", this.IncludedServiceAttributeHandle);

            si.AddValue("EndGroupHandle", this.EndGroupHandle);

            si.AddValue("ServiceUuid", this.ServiceUuid);

        }



        public GattInclude() { }

        protected GattInclude(SerializationInfo si, StreamingContext sc) : base(si, sc) {

            this.IncludedServiceAttributeHandle = si.GetUInt16("IncludedServiceAttributeHandle");

            this.EndGroupHandle = si.GetUInt16("EndGroupHandle");

            this.ServiceUuid = si.GetUInt16("ServiceUuid");

        }



        public override string ToString() {

            if (this.IsUnpopulated) {

                return base.ToString();

            }

            return String.Format("{0}, IncludedServiceAttributeHandle: 0x{1:X4}, EndGroupHandle: 0x{2:X4}, ServiceUuid: 0x{3:X4}", base.ToString(),

                this.IncludedServiceAttributeHandle, this.EndGroupHandle, this.ServiceUuid);

        }



    } // End of class GattInclude





    [Serializable()]

    public class GattCharacteristicValue : GattAttribute, ISerializable {

        public GattCharacteristicValue() { }



        protected GattCharacteristicValue(SerializationInfo si, StreamingContext sc) : base(si, sc) { }



        /// <summary>
        /// Base GetValue returns an empty string only when Value is null, since an empty array
        /// still yields the ", Value: " prefix; so the placeholder marks a missing value, not an
        /// empty one.
        /// </summary>
        public override string GetValue() {

            string attrValue = base.GetValue();

            if (String.IsNullOrEmpty(attrValue)) {

                string noValue = ", Value: (no value)";

                return noValue;

            }

            return attrValue;

        }



    } // End of class GattCharacteristicValue



    [Serializable()]

    public class GattAttVersionInformation : GattAttAttribute, ISerializable {

        public byte AttributeProtocolVersion { get; set; }

        public byte GenericAttributeProfileVersion { get; set; }

        public UInt16 ManufacturerName { get; set; }



        public override void GetObjectData(SerializationInfo si, StreamingContext sc) {

            base.GetObjectData(si, sc);

            si.AddValue("AttributeProtocolVersion", this.AttributeProtocolVersion);

            si.AddValue("GenericAttributeProfileVersion", this.GenericAttributeProfileVersion);

            si.AddValue("ManufacturerName", this.ManufacturerName);

        }



        public GattAttVersionInformation() { }



        protected GattAttVersionInformation(SerializationInfo si, StreamingContext sc) : base(si, sc) {

            this.AttributeProtocolVersion = si.GetByte("AttributeProtocolVersion");

            this.GenericAttributeProfileVersion = si.GetByte("GenericAttributeProfileVersion");

            this.ManufacturerName = si.GetUInt16("ManufacturerName");

        }



        /// <summary>
        /// Each number is printed as fixed-width hex: two digits for the byte fields and four for
        /// ManufacturerName, so a protocol version of 8 appears as 0x08.
        /// </summary>
        public override string ToString() {

            if (this.IsUnpopulated) {

                return base.ToString();

            }

            return String.Format("{0}, AttrProtoVer: 0x{1:X2}, GenericAttProfVer: 0x{2:X2}, ManufacturerName: 0x{3:X4}",

                base.ToString(), this.AttributeProtocolVersion, this.GenericAttributeProfileVersion, this.ManufacturerName);

        }

    } // End of class GattAttVersionInformation





    [Serializable()]

    public class GattAttHandlesChanged : GattAttAttribute, ISerializable {

        /// <summary>
        /// A 32-bit counter, printed with X8, so a value of 1 appears as 0x00000001.
        /// </summary>
        public uint AttributeHandlesChangedCounter { get; set; }



        public override void GetObjectData(SerializationInfo si, StreamingContext sc) {

            base.GetObjectData(si, sc);

            si.AddValue("AttributeHandlesChangedCounter", this.AttributeHandlesChangedCounter);

        }



        public GattAttHandlesChanged() { }



        protected GattAttHandlesChanged(SerializationInfo si, StreamingContext sc) : base(si, sc) {

            this.AttributeHandlesChangedCounter = si.GetUInt32("AttributeHandlesChangedCounter");

        }



        public override string ToString() {

            if (this.IsUnpopulated) {

                return base.ToString();

            }

            return String.Format("{0}, AttrHandlesChanged: 0x{1:X8}", base.ToString(), this.AttributeHandlesChangedCounter);

        }

    } // End of class GattAttHandlesChanged





    [Serializable()]

    public class GattAttValueChanged : GattAttAttribute, ISerializable {

        /// <summary>
        /// Kept as the enum so ToString prints the reason by name; ReasonChanged exposes it as a
        /// raw 16-bit number, which is what gets serialized.
        /// </summary>
        private GattReasonChanged _reasonChanged;

        public UInt16 ReasonChanged {

            get { return (UInt16) this._reasonChanged; }

            set { this._reasonChanged = (GattReasonChanged) value; }

        }

        /// <summary>
        /// Serialized with the reason but not included in ToString.
        /// </summary>
        public UInt16 ServiceHandle { get; set; }



        public override void GetObjectData(SerializationInfo si, StreamingContext sc) {

            base.GetObjectData(si, sc);

            si.AddValue("ReasonChanged", this.ReasonChanged);

            si.AddValue("ServiceHandle", this.ServiceHandle);

        }



        public GattAttValueChanged() { }



        protected GattAttValueChanged(SerializationInfo si, StreamingContext sc) : base(si, sc) {

            this.ReasonChanged = si.GetUInt16("ReasonChanged");

            this.ServiceHandle = si.GetUInt16("ServiceHandle");

        }



        public override string ToString() {

            if (this.IsUnpopulated) {

                return base.ToString();

            }

            // Enum.ToString gives the member name, or the plain number when the stored value
            // matches no member.
            return String.Format("{0}, Reason: {1}", base.ToString(), this._reasonChanged.ToString());

        }

    } // End of class GattAttValueChanged





    [Serializable()]

    public class GattAttOpcodesSupported : GattAttAttribute, ISerializable {

        /// <summary>
        /// A 32-bit value that ToString prints as eight hex digits.
        /// </summary>
        public uint OpcodesSupported { get; set; }



        public override void GetObjectData(SerializationInfo si, StreamingContext sc) {

            base.GetObjectData(si, sc);

            si.AddValue("OpcodesSupported", this.OpcodesSupported);

        }



        public GattAttOpcodesSupported() { }



        protected GattAttOpcodesSupported(SerializationInfo si, StreamingContext sc) : base(si, sc) {

            this.OpcodesSupported = si.GetUInt32("OpcodesSupported");

        }



        public override string ToString() {

            if (this.IsUnpopulated) {

                return base.ToString();

            }

            return String.Format("{0}, OpcodesSupported: 0x{1:X8}", base.ToString(), this.OpcodesSupported);

        }

    } // End of class GattAttOpcodesSupported





    [Serializable()]

    public class GattAttNumPrepareWriteCommandsSupported : GattAttAttribute, ISerializable {

        public UInt16 NumberOfCommands { get; set; }



        public override void GetObjectData(SerializationInfo si, StreamingContext sc) {

            base.GetObjectData(si, sc);

            si.AddValue("NumberOfCommands", this.NumberOfCommands);

        }



        public GattAttNumPrepareWriteCommandsSupported() { }



        protected GattAttNumPrepareWriteCommandsSupported(SerializationInfo si, StreamingContext sc) : base(si, sc) {

            this.NumberOfCommands = si.GetUInt16("NumberOfCommands");

        }



        public override string ToString() {

            if (this.IsUnpopulated) {

                return base.ToString();

            }

            return String.Format("{0}, NumberOfCommands: 0x{1:X4}", base.ToString(), this.NumberOfCommands);

        }

    } // End of class GattAttNumPrepareWriteCommandsSupported







    [Serializable()]

    public class GattGapDeviceName : GattGapAttribute, ISerializable {

        /// <summary>
        /// SerializationInfo.GetString returns null when null was stored, and String.Format then
        /// prints an empty name.
        /// </summary>
        public string DeviceName { get; set; }



        public override void GetObjectData(SerializationInfo si, StreamingContext sc) {

            base.GetObjectData(si, sc);

            si.AddValue("DeviceName", this.DeviceName);

        }



        public GattGapDeviceName() { }



        protected GattGapDeviceName(SerializationInfo si, StreamingContext sc) : base(si, sc) {

            this.DeviceName = si.GetString("DeviceName");

        }



        public override string ToString() {

            if (this.IsUnpopulated) {

                return base.ToString();

            }

            return String.Format("{0}, DeviceName: {1}", base.ToString(), this.DeviceName);

        }

    } // End of class GattGapDeviceName

} // End of Namespace
