using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Windows.Forms;
using UlpbtUtils;

namespace Ulpbt
{
    #region GAP Specific GATT Attribute Types
    /// <summary>
    /// GattGapVersionInfo encapsulates the Host version specific information that is sent to
    /// the remote master (or slave) during a discovery procedure (if a remote device sends
    /// a read attribute request for the service UUID 0x2a24)
    /// </summary>
    [Serializable()]
    public class GattGapVersionInfo : GattGapAttribute
    {
        #region Host Version Information - Property Definitions
        /// <summary>
        /// This is the HostManufacturer given in the GAP spec. Format is UInt16 as defined in
        /// the GAP spec.
        /// </summary>
        public UInt16 HostManufacturer { get; set; }
        /// <summary>
        /// This is the HostSpecification given in the GAP spec. Format is operating system, then
        /// UlpBT version.
        /// </summary>
        public Byte HostSpecification { get; set; }
        /// <summary>
        /// This is the HostRevision given in the GAP spec. Format is defined in the GAP spec.
        /// </summary>
        public UInt16 HostRevision { get; set; }
        #endregion

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);
            //                                                //  format
            si.AddValue("HostManufacturer", HostManufacturer);// UInt16
            // Each name written here must be read back in the deserialization constructor with the
            // same name and a compatible type, or stored objects will fail to load.
            si.AddValue("HostSpecification", HostSpecification);// Byte
            si.AddValue("HostRevision", HostRevision);// UInt16
        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattGapVersionInfo()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattGapVersionInfo(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            // Names and getters mirror GetObjectData. A name missing from stored data makes
            // SerializationInfo throw.
            HostManufacturer = si.GetUInt16("HostManufacturer");
            HostSpecification = si.GetByte("HostSpecification");
            HostRevision = si.GetUInt16("HostRevision");
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// Return as string
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Until a value has been read, only the base text is shown, so zero defaults are never
            // printed as if they were real data.
            if (IsUnpopulated)
                return base.ToString();
            else
                return String.Format("{0}, HostManufacturer: 0x{1:X4}, HostSpec: 0x{2:X2}, HostRevision: 0x{3:X4}",
                                 base.ToString(), HostManufacturer, HostSpecification, HostRevision);
        }
        #endregion
    }

    /// <summary>
    /// GattGapAppearance encapsulates the Appearance information that is sent to
    /// the remote master (or slave) during a discovery procedure (if a remote device sends
    /// a read attribute request for the service UUID 0x2a01)
    /// </summary>
    [Serializable()]
    public class GattGapAppearance : GattGapAttribute
    {
        #region Appearance Information - Property Definitions

        /// <summary>
        /// Appearance value per GAP specification
        /// </summary>
        public UInt16 Appearance { get; set; }
        #endregion

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);

            //                                                //  format
            si.AddValue("Appearance", Appearance);// UInt16

        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattGapAppearance()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattGapAppearance(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            // Mirrors the "Appearance" entry written in GetObjectData.
            Appearance = si.GetUInt16("Appearance");
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// Return as String
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            if (IsUnpopulated)
                return base.ToString();
            else
                return String.Format("{0}, Appearance: 0x{1:X4}",
                                     base.ToString(), Appearance);
        }
        #endregion
    }

    /// <summary>
    /// GattGapReconnectionAddressCharacteristic encapsulates the Reconnection Address Characteristic information that is sent to
    /// the remote master (or slave) during a discovery procedure (if a remote device sends
    /// a read attribute request for the service UUID 0x2a03)
    /// </summary>
    [Serializable()]
    public class GattGapReconnectionAddressCharacteristic : GattGapAttribute
    {
        /// <summary>
        /// The address is kept as a WbDeviceAddress. The public Byte[] property converts to and
        /// from bytes on every get and set, so the array returned by the getter is not the stored
        /// object.
        /// </summary>
        private WbDeviceAddress _reconnectionAddress = null;

        /// <summary>
        /// ReconnectionAddress value per GAP specification
        /// </summary>
        public Byte[] ReconnectionAddress
        {
            get
            {
                // The cast to WbAddress chooses which equality operator is used for the null
                // comparison. With a null address the getter returns null, and that null is what
                // gets serialized.
                if (_reconnectionAddress != null)
                {
                    return _reconnectionAddress.GetAddressBytes();
                }
                else
                    return null;
            }
            set
            {
                try
                {
                    // The incoming bytes are read as little-endian starting at offset 0.
                    _reconnectionAddress = WbDeviceAddress.CreateAddressLtlEnd(value, 0);
                }
                catch (Exception ex)
                {
                    // Any failure while building the address is logged, and the field is set to a
                    // fixed address built from a twelve-hex-digit string instead of throwing. As a
                    // result, a bad deserialized value never aborts deserialization.
                    Debugging.Entry("Error in GattGapReconnectionAddressCharacteristic:" + ex.Message);
                    _reconnectionAddress = WbDeviceAddress.CreateAddress("000000000000");
                }
            }
        }

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);
            //                                                //  format
            si.AddValue("ReconnectionAddress", ReconnectionAddress);// Byte[] 

        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattGapReconnectionAddressCharacteristic()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattGapReconnectionAddressCharacteristic(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            // This goes through the property setter, so the same conversion and fallback apply to
            // stored data as to live data.
            ReconnectionAddress = (Byte[])si.GetValue("ReconnectionAddress", typeof(Byte[]));
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// Return as String
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            if (IsUnpopulated)
                return base.ToString();
            else
                return String.Format("{0}, ReconnectionAddress: {1}",
                                 base.ToString(), _reconnectionAddress);
        }
        #endregion
    }

    /// <summary>
    /// GattGapVendorAndProductInfo encapsulates the Vendor and Product Information that is sent to
    /// the remote master (or slave) during a discovery procedure (if a remote device sends
    /// a read attribute request for the service UUID 0x2a29)
    /// </summary>
    [Serializable()]
    public class GattGapVendorAndProductInfo : GattGapAttribute
    {
        #region Vendor Version Information - Property Definitions
        /// <summary>
        /// This is the VendorSource given in the GAP spec..
        /// </summary>
        public UInt16 Authority { get; set; }
        /// <summary>
        /// This is the VendorId as given in the GAP spec..
        /// </summary>
        public UInt16 VendorId { get; set; }
        /// <summary>
        /// This is the ProductId as given in the GAP spec..
        /// </summary>
        public UInt16 ProductId { get; set; }
        /// <summary>
        /// This is the Revision Number as given in the GAP spec..
        /// </summary>
        public UInt16 RevisionNumber { get; set; }
        #endregion

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);
            //                                                //  format
            si.AddValue("Authority", Authority);// UInt16 
            // The four IDs are stored separately under fixed names, and the deserialization
            // constructor reads them by the same names.
            si.AddValue("VendorId", VendorId);// UInt16
            si.AddValue("ProductId", ProductId);// UInt16
            si.AddValue("RevisionNumber", RevisionNumber);// UInt16
        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattGapVendorAndProductInfo()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattGapVendorAndProductInfo(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            // Mirrors GetObjectData; the order does not matter because lookup is by name.
            Authority = si.GetUInt16("Authority");
            VendorId = si.GetUInt16("VendorId");
            ProductId = si.GetUInt16("ProductId");
            RevisionNumber = si.GetUInt16("RevisionNumber");
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// Return as String
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            if (IsUnpopulated)
                return base.ToString();
            else
                return String.Format("{0}, Authority: 0x{1:X4}, VendorID: 0x{2:X4}, ProductID: 0x{3:X4}, RevisionNumber: 0x{4:X4}",
                                 base.ToString(), Authority, VendorId, ProductId, RevisionNumber);
        }
        #endregion
    }

    /// <summary>
    /// GattGapSlavePreferredSlaveConnParams encapsulates the Slave Preferred Connection Parameters that are sent to
    /// the remote master (or slave) during a discovery procedure
    /// </summary>
    [Serializable()]
    public class GattGapSlavePreferredSlaveConnParams : GattGapAttribute
    {
        #region Slave Preferred Slave Connection Parameters - Property Definitions
        /// <summary>
        /// Minimum ConnInterval per GAP Spec
        /// </summary>
        public UInt16 MinimumConnectionInterval { get; set; }
        /// <summary>
        /// Maximum ConnInterval per GAP Spec
        /// </summary>
        public UInt16 MaximumConnectionInterval { get; set; }
        /// <summary>
        /// Slave Latency per GAP Spec
        /// </summary>
        public UInt16 SlaveLatency { get; set; }
        /// <summary>
        /// SupervisionTimeoutMultiplier per GAP Spec
        /// </summary>
        public UInt16 SupervisionTimeoutMultiplier { get; set; }
        #endregion

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);
            //                                                //  format
            si.AddValue("MinimumConnectionInterval", MinimumConnectionInterval);// UInt16
            // The values are stored as raw UInt16 with no unit conversion, exactly as received.
            si.AddValue("MaximumConnectionInterval", MaximumConnectionInterval);// UInt16 
            si.AddValue("SlaveLatency", SlaveLatency);// UInt16
            si.AddValue("SupervisionTimeoutMultiplier", SupervisionTimeoutMultiplier);// UInt16
        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattGapSlavePreferredSlaveConnParams()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattGapSlavePreferredSlaveConnParams(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            // Mirrors GetObjectData by name.
            MinimumConnectionInterval = si.GetUInt16("MinimumConnectionInterval");
            MaximumConnectionInterval = si.GetUInt16("MaximumConnectionInterval");
            SlaveLatency = si.GetUInt16("SlaveLatency");
            SupervisionTimeoutMultiplier = si.GetUInt16("SupervisionTimeoutMultiplier");
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// Return as String
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            if (IsUnpopulated)
                return base.ToString();
            else
                return String.Format("{0}, MinConnInterval: 0x{1:X4}, MaxConnInterval: 0x{2:X4}, SlaveLatency: 0x{3:X4}, SupervisionTimeoutMultiplier: 0x{4:X4}",
                                     base.ToString(), MinimumConnectionInterval, MaximumConnectionInterval,
                                     SlaveLatency, SupervisionTimeoutMultiplier);
        }
        #endregion
    }

    /// <summary>
    /// GattGapPrivacyFlag encapsulates the Privacy Flag that is sent to
    /// the remote master (or slave) during a discovery procedure
    /// </summary>
    [Serializable()]
    public class GattGapPrivacyFlag : GattGapAttribute
    {
        #region Privacy Flag Characteristic Value - Property Definitions

        /// <summary>
        /// Privacy flag per GAP Spec
        /// </summary>
        public Boolean PrivacyFlag { get; set; }
        #endregion

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);
            //                                                //  format
            si.AddValue("PrivacyFlag", PrivacyFlag);// Boolean 

        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattGapPrivacyFlag()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattGapPrivacyFlag(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            // Mirrors the Boolean written in GetObjectData.
            PrivacyFlag = si.GetBoolean("PrivacyFlag");
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// Return ToString
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            if (IsUnpopulated)
                return base.ToString();
            else
                return String.Format("{0}, PrivacyFlag: 0x{1:X2}",
                                 base.ToString(), PrivacyFlag.ToString());
        }
        #endregion
    }
    #endregion

    #region GATT Specific GATT Attribute Types
    /// <summary>
    /// GattCharacteristicExtendedProperties encapsulates the Extended Properties of a characteristic
    /// </summary>
    [Serializable()]
    public class GattCharacteristicExtendedProperties : GattAttribute
    {
        /// <summary>
        /// The UInt16 value is stored as a flags enum so that ToString can list named bits. Values
        /// with no name are kept as numbers and survive the round-trip unchanged.
        /// </summary>
        private GattCharacteristicExtendedPropertiesEnum _extendedProperties;
        /// <summary>
        /// This is the Extended Properties definition of the Characteristic.
        /// </summary>
        public UInt16 ExtendedProperties
        {
            // The cast back to UInt16 gives the exact bits that were set, so serialization loses
            // nothing even for undefined bits.
            get { return (UInt16)_extendedProperties; }
            set { _extendedProperties = (GattCharacteristicExtendedPropertiesEnum)value; }
        }

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);

            //                                                //  format
            si.AddValue("ExtendedProperties", ExtendedProperties);// UInt16

        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattCharacteristicExtendedProperties()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattCharacteristicExtendedProperties(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            // Goes through the property setter, so the value is stored back into the enum field.
            ExtendedProperties = si.GetUInt16("ExtendedProperties");
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// Return as String
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            if (IsUnpopulated)
                return base.ToString();
            else
                return String.Format("{0}, ExtendedProperties: {1}",
                                     base.ToString(), _extendedProperties.ToString());
        }
        #endregion
    }

    /// <summary>
    /// GattCharacteristicUserDescription encapsulates the user description definitions for a 
    /// characteristic
    /// </summary>
    [Serializable()]
    public class GattCharacteristicUserDescription : GattAttribute
    {
        /// <summary>
        /// This is the user descriptor definition of the Characteristic.
        /// </summary>
        public String UserDescription { get; set; }

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);

            //                                                //  format
            si.AddValue("UserDescription", UserDescription);// String

        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattCharacteristicUserDescription()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattCharacteristicUserDescription(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            // A null description is serialized and restored as null.
            UserDescription = si.GetString("UserDescription");
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// Return ToString
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            if (IsUnpopulated)
                return base.ToString();
            else
                return String.Format("{0}, UserDescription: {1}",
                                 base.ToString(), UserDescription);
        }
        #endregion
    }

    /// <summary>
    /// GattClientCharacteristicConfiguration provides the client side configuration definitions for
    /// a characteristic registration.
    /// </summary>
    [Serializable()]
    public class GattClientCharacteristicConfiguration : GattAttribute
    {
        /// <summary>
        /// Stored as an enum for readable flag names, like the extended properties type.
        /// </summary>
        private GattClientCharacteristicConfigurationBitsEnum _characteristicConfigurationBits;

        /// <summary>
        /// This is client configuration details definition of the Characteristic.
        /// </summary>
        public UInt16 CharacteristicConfigurationBits
        {
            get { return (UInt16)_characteristicConfigurationBits; }
            // Any 16-bit value is accepted; bits with no name in the enum are kept rather than
            // rejected.
            set { _characteristicConfigurationBits = (GattClientCharacteristicConfigurationBitsEnum)value; }
        }

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);
            //                                                //  format
            si.AddValue("CharacteristicConfigurationBits", CharacteristicConfigurationBits);// UInt16

        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattClientCharacteristicConfiguration()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattClientCharacteristicConfiguration(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            // Uses the setter to rebuild the enum field from the stored UInt16.
            CharacteristicConfigurationBits = si.GetUInt16("CharacteristicConfigurationBits");
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            if (IsUnpopulated)
                return base.ToString();
            else
                return String.Format("{0}, CharacteristicConfigurationBits: {1} (0x{2:X4})",
                                 base.ToString(), _characteristicConfigurationBits.ToString(), (UInt16)_characteristicConfigurationBits);
        }
        #endregion
    }

    /// <summary>
    /// GattServerCharacteristicConfiguration provides the server side configuration definitions for
    /// a characteristic registration.
    /// </summary>
    [Serializable()]
    public class GattServerCharacteristicConfiguration : GattAttribute
    {
        /// <summary>
        /// Uses a separate enum from the client configuration type, although both store the same 16
        /// bits under the same serialization name.
        /// </summary>
        private GattServerCharacteristicConfigurationBitsEnum _characteristicConfigurationBits;

        /// <summary>
        /// This is server configuration details definition of the Characteristic.
        /// </summary>
        public UInt16 CharacteristicConfigurationBits
        {
            get { return (UInt16)_characteristicConfigurationBits; }
            set { _characteristicConfigurationBits = (GattServerCharacteristicConfigurationBitsEnum)value; }
        }

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);
            //                                                //  format
            si.AddValue("CharacteristicConfigurationBits", CharacteristicConfigurationBits);// UInt16

        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattServerCharacteristicConfiguration()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattServerCharacteristicConfiguration(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            // Uses the setter to rebuild the enum field from the stored UInt16.
            CharacteristicConfigurationBits = si.GetUInt16("CharacteristicConfigurationBits");
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            if (IsUnpopulated)
                return base.ToString();
            else
                return String.Format("{0}, CharacteristicConfigurationBits: {1}",
                                 base.ToString(), _characteristicConfigurationBits.ToString());
        }
        #endregion
    }
    #endregion

    #region GATT Specific Standard Non-Client Server Configurable Definitions

    /// <summary>
    /// GattCharacteristicFormat
    /// </summary>
    [Serializable()]
    public class GattCharacteristicFormat : GattAttribute
    {
        /// <summary>
        /// Format is one byte on the wire, and the enum is used only for naming in ToString.
        /// </summary>
        private GattCharacteristicFormatEnum _format;

        /// <summary>
        /// This is the characteristic Format Definition
        /// </summary>
        public Byte Format
        {
            get { return (Byte)_format; }
            set { _format = (GattCharacteristicFormatEnum)value; }
        }
        /// <summary>
        /// This is the characteristic Exponent Definition
        /// </summary>
        public SByte Exponent { get; set; }
        /// <summary>
        /// This is the characteristic Unit Definition
        /// </summary>
        public UInt16 Unit { get; set; }
        /// <summary>
        /// This is the characteristic Name Space Definition
        /// </summary>
        public UInt16 NameSpace { get; set; }

        /// <summary>
        /// This is the characteristic Description Definition
        /// </summary>
        public UInt16 Description { get; set; }

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);
            //                                                //  format
            si.AddValue("Format", Format);// Byte
            si.AddValue("Exponent", Exponent);// SByte
            si.AddValue("Unit", Unit);// UInt16
            si.AddValue("NameSpace", NameSpace);// UInt16
            si.AddValue("Description", Description);// UInt16 
        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattCharacteristicFormat()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattCharacteristicFormat(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            Format = si.GetByte("Format");
            // The exponent is signed, so a stored value such as -2 must be read back with GetSByte
            // to keep its sign.
            Exponent = si.GetSByte("Exponent");
            Unit = si.GetUInt16("Unit");
            // The Description and Unit fields are read with the same getters they were written
            // with, because SerializationInfo converts values between types when reading.
            NameSpace = si.GetByte("NameSpace");
            Description = si.GetUInt16("Description");
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            if (IsUnpopulated)
                return base.ToString();
            else
                return String.Format("{0}, Format: {1}, Exponent: {2}, Unit: 0x{3:X4}, NameSpace: 0x{4:X2}, Description: 0x{5:X4}",
                                     base.ToString(), _format.ToString(), Exponent, Unit, NameSpace, Description);
        }
        #endregion
    }

    /// <summary>
    /// GattCharacteristicAggregateFormat
    /// </summary>
    [Serializable()]
    public class GattCharacteristicAggregateFormat : GattAttribute
    {
        #region Attribute Group Definitions
        /// <summary>
        /// The list is readonly, but the deserialization constructor may still replace it with the
        /// stored list.
        /// </summary>
        private readonly List<ushort> aggregateFormatHandles = new List<ushort>();
        #endregion

        #region Serialization/Deserialization
        /// <summary>
        /// Serialization Method
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext sc)
        {
            // Call the base class method first..
            base.GetObjectData(si, sc);

            //                                 //  format
            si.AddValue("presentationFormatHandles", aggregateFormatHandles);// List<ushort> 
        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattCharacteristicAggregateFormat()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattCharacteristicAggregateFormat(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            // The serialization name "presentationFormatHandles" must match the name used in
            // GetObjectData. Renaming one side without the other breaks loading of stored data.
            aggregateFormatHandles = (List<ushort>)si.GetValue("presentationFormatHandles",
                                                                            typeof(List<ushort>));
        }
        #endregion

        #region Misc Public Methods

        /// <summary>
        /// Add a Format Characteristic to the group
        /// </summary>
        /// <param name="handle">Format Characteristic to add</param>
        public void AddFormatHandle(ushort handle)
        {
            // Handles are appended in call order, and duplicates are kept.
            aggregateFormatHandles.Add(handle);
        }

        /// <summary>
        /// Get a list of all of the presentation format characteristics associated with the characteristic
        /// </summary>
        /// <returns></returns>
        public IList<ushort> GetFormatHandles()
        {
            // A copy is returned, so callers cannot change the internal list through it.
            return new List<ushort>(aggregateFormatHandles);
        }

        /// <summary>
        /// Get a list of all the presentation format characteristics associated with the characteristic as a string
        /// </summary>
        /// <returns></returns>
        public String GetFormatHandlesString()
        {
            List<string> handles = new List<string>();
            foreach (ushort fmt in aggregateFormatHandles)
            {
                string handle = string.Format("0x{0:X4}", fmt);
                handles.Add(handle);
            }
            // Handles are joined as comma-separated four-digit hex. For example, handles 16 and
            // 255 become "0x0010, 0x00FF", and an empty list becomes an empty string.
            string result = string.Join(", ", handles);
            return result;
        }

        /// <summary>
        /// Return ToString for Characteristic Aggregate Format
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (IsUnpopulated)
                return base.ToString();
            else
            {
                // Uses the same IsUnpopulated gate as the other types, so handles are listed only
                // after a value has been read.
                string result = String.Format("{0}, Handles: {1}", base.ToString(), GetFormatHandlesString());
                return result;
            }
        }
        #endregion
    }
    #endregion

    #region GATT Specific Custom GATT Attributes
    /// <summary>
    /// A marker class for grouping custom GATT Characteristics
    /// </summary>

    [Serializable()]
    public class GattAggregateCharacteristic : GattAttribute
    {
        #region Serialization/Deserialization

        /// <summary>
        /// Default contructor
        /// </summary>
        public GattAggregateCharacteristic()
            : base() { }

        /// <summary>
        /// Deserialization contructor
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sc"></param>
        protected GattAggregateCharacteristic(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
        }
        #endregion
    }
    #endregion
    #region Various Helpers
    /// <summary>
    /// GattUtils encapsulates a bunch of methods to aid in updating the user interface based on the
    /// changes to the underlying structure of the GATT database
    /// </summary>
    public class GattUtils
    {
        /// <summary>
        /// Process a characteristic group using a TreeView
        /// </summary>
        /// <param name="chGroup">Characteristic Group</param>
        /// <param name="serviceNode">Associated Service Node</param>
        ///
        public static void TreeViewProcessGattCharacteristicGroup(GattCharacteristicGroup chGroup, TreeNode serviceNode)
        {
            List<GattAttribute> attrArr = chGroup.GetCharacteristicAttributes();
            // The TreeNode key is the handle in decimal. UpdateAttributeValue and FindAttribute
            // parse keys back with UInt16.Parse, so changing this to hex would stop those lookups
            // from finding handles taken from node names.
            string nodeHandle = chGroup.Handle.ToString();
            // The {0:X4} format has no effect on a string argument, so the node text is simply
            // chGroup.ToString().
            string nodeText = string.Format("{0:X4}", chGroup.ToString());
            // Nodes are added only when their key is missing. Running this again on an existing
            // tree does not duplicate nodes, but it also leaves the text of existing nodes
            // unchanged; TreeViewUpdateGattAttribute refreshes that text.
            if (!serviceNode.Nodes.ContainsKey(nodeHandle))
                serviceNode.Nodes.Add(nodeHandle, nodeText);
            // Find searches recursively, with searchAllChildren set to true. If a deeper node
            // already has the same decimal key, foundNodes[0] may not be the node that was just
            // added.
            TreeNode[] foundNodes = serviceNode.Nodes.Find(nodeHandle, true);
            foreach (GattAttribute attr in attrArr)
            {
                // If the group node could not be found, the attributes are skipped rather than
                // attached to the service node.
                if (foundNodes.Length > 0)
                    TreeViewProcessGattAttribute(attr, foundNodes[0]);
            }
        }
        /// <summary>
        /// Process a single GATT Attribute using a TreeViewNode
        /// </summary>
        /// <param name="attr">Attribute to process</param>
        /// <param name="node">Associated node within the tree view</param>
        public static void TreeViewProcessGattAttribute(GattAttribute attr, TreeNode node)
        {
            // The attribute's handle is its unique key under the parent node, so two attributes
            // with the same handle under one parent produce only one child node.
            string nodeHandle = attr.Handle.ToString();
            string nodeText = attr.ToString();
            // An existing child keeps its old text here; value changes are shown only through
            // TreeViewUpdateGattAttribute.
            if (!node.Nodes.ContainsKey(nodeHandle))
                node.Nodes.Add(nodeHandle, nodeText);

        }
        /// <summary>
        /// Update the text of a TreeViewNode from a single GATT Attribute
        /// </summary>
        /// <param name="attr">Attribute to show</param>
        /// <param name="node">Associated node within the tree view</param>
        public static void TreeViewUpdateGattAttribute(GattAttribute attr, TreeNode node)
        {
            // A null node is a no-op, so callers can pass the result of a failed lookup directly.
            if (node == null)
                return;

            // Only a node whose Tag is the boxed Boolean true gets the UUID plus raw-value text. A
            // null Tag, a non-bool Tag or a false Tag all fall through to the attribute's own
            // ToString, so callers mark raw-value nodes by storing true in Tag.
            if (node.Tag != null && (node.Tag is bool) && (bool)node.Tag)
            {
                // The value bytes are shown through the byte-to-ASCII helper rather than the
                // type-specific formatting, so typed fields such as Appearance or Format do not
                // appear in this branch.
                node.Text = String.Format("{0}, Value: {1}", attr.GetUuid(), 
                                          UlpbtUtils.PackUnpack.ConvertByteArrayToAsciiString(attr.Value, true));
            }
            else
            {
                string nodeText = attr.ToString();
                node.Text = nodeText;
            }
        }
        /// <summary>
        /// Process a service group using a TreeView
        /// </summary>
        /// <param name="sGroup">Service Group to process</param>
        /// <param name="treeView">Treeview to update</param>
        public static void TreeViewProcessGattServiceGroup(GattServiceGroup sGroup, TreeView treeView)
        {
            List<GattCharacteristicGroup> chArr = sGroup.GetCharacteristicGroups();
            string nodeHandle = sGroup.Handle.ToString();
            string nodeText = String.Format("{0}", sGroup.ToString());
            // Service nodes are keyed by decimal handle at the root, matching the keys used for
            // characteristic and attribute nodes below them.
            if (!treeView.Nodes.ContainsKey(nodeHandle))
                treeView.Nodes.Add(nodeHandle, nodeText);

            // The recursive Find may return a nested node if a characteristic or attribute
            // elsewhere shares this decimal handle. Service-level attributes are attached before
            // the characteristic groups so they appear first under the service.
            TreeNode[] foundNodes = treeView.Nodes.Find(nodeHandle, true);
            if (foundNodes.Length > 0)
            {
                List<GattAttribute> attrArr = sGroup.GetGroupAttributes();
                foreach (GattAttribute attr in attrArr)
                    TreeViewProcessGattAttribute(attr, foundNodes[0]);
                foreach (GattCharacteristicGroup chGroup in chArr)
                    TreeViewProcessGattCharacteristicGroup(chGroup, foundNodes[0]);
            }
        }

        /// <summary>
        /// Process a series of GATT services in a TreeView
        /// </summary>
        /// <param name="services">List of services to iterate</param>
        /// <param name="treeView">Treeview to update</param>
        public static void TreeViewProcessGattServices(List<GattServiceGroup> services, TreeView treeView)
        {
            // The tree is cleared first, so this rebuilds it from scratch and every node text
            // reflects the current ToString values. An empty service list leaves the view empty.
            treeView.Nodes.Clear();
            foreach (GattServiceGroup service in services)
                TreeViewProcessGattServiceGroup(service, treeView);
        }

        /// <summary>
        /// Update an attribute value within the attribute collection
        /// </summary>
        /// <param name="serviceGroups"></param>
        /// <param name="keyString"></param>
        /// <param name="value"></param>
        public static void UpdateAttributeValue(List<GattServiceGroup> serviceGroups, string keyString, byte[] value)
        {
            // A null or empty payload is ignored rather than stored, so an attribute cannot be
            // changed back to empty through this method, and IsUnpopulated stays as it was.
            if (value == null || value.Length == 0)
                return;
            ushort key;

            try
            {
                // The key is parsed as a decimal UInt16, which matches the decimal
                // Handle.ToString() used as the TreeNode key elsewhere in this class. A hex string
                // such as "0x0010", a negative number or anything above 65535 makes Parse throw,
                // and the update is then dropped silently.
                key = UInt16.Parse(keyString);
            }
            catch
            {
                return;
            }
            foreach (GattServiceGroup serviceGroup in serviceGroups)
            {
                // The search is depth-first in list order: a service handle is checked before its
                // characteristic groups, and a group handle before that group's attributes. The
                // first match wins and the method returns at once, so a duplicated handle only
                // ever updates its first occurrence.
                if (serviceGroup.Handle == key)
                {
                    serviceGroup.Value = value;
                    // Clearing IsUnpopulated makes every ToString override print its typed fields
                    // instead of just the base text. Setting Value alone would leave the node text
                    // unchanged on the next refresh.
                    serviceGroup.IsUnpopulated = false;
                    return;
                }

                foreach (GattCharacteristicGroup chGroup in serviceGroup.GetCharacteristicGroups())
                {
                    if (chGroup.Handle == key)
                    {
                        chGroup.Value = value;
                        chGroup.IsUnpopulated = false;
                        return;
                    }
                    foreach (GattAttribute attr in chGroup.GetCharacteristicAttributes())
                    {
                        if (attr.Handle == key)
                        {
                            attr.Value = value;
                            attr.IsUnpopulated = false;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Find an attribute by its handle within the attribute collection
        /// </summary>
        /// <param name="serviceGroups"></param>
        /// <param name="keyString"></param>
        public static GattAttribute FindAttribute(List<GattServiceGroup> serviceGroups, string keyString)
        {
            GattAttribute result = null;
            ushort key;

            try
            {
                // This uses the same decimal parse as UpdateAttributeValue. Any unparsable or
                // out-of-range key returns null, the same result as a handle that is not found, so
                // callers cannot tell the two cases apart.
                key = UInt16.Parse(keyString);
            }
            catch
            {
                return null;
            }
            GattAttribute attributeOrCharacteristicOrService = null;
            // Services are matched before their characteristic groups, and groups before their
            // attributes, the same order UpdateAttributeValue uses.
            foreach (GattServiceGroup serviceGroup in serviceGroups)
            {
                if (serviceGroup.Handle == key)
                {
                    // The result is returned typed as GattAttribute even when a service or
                    // characteristic group matches, so callers must type-test the result before
                    // using group-specific members.
                    attributeOrCharacteristicOrService = serviceGroup;
                    break;
                }

                foreach (GattCharacteristicGroup chGroup in serviceGroup.GetCharacteristicGroups())
                {
                    if (chGroup.Handle == key)
                    {
                        attributeOrCharacteristicOrService = chGroup;
                        break;
                    }
                    foreach (GattAttribute attr in chGroup.GetCharacteristicAttributes())
                    {
                        if (attr.Handle == key)
                        {
                            attributeOrCharacteristicOrService = attr;
                            break;
                        }

                    }
                }
            }
            // The result stays null when no handle in any service, group or attribute equals the
            // key.
            result = attributeOrCharacteristicOrService;
            return result;
        }

        /// <summary>
        /// Show UUID definitions as a string (CSV) format
        /// </summary>
        /// <param name="definitions"></param>
        public static String GetUuidDefinitionsAsString(Dictionary<String, BtUuid> definitions)
        {
            string returnable = "";

            StringBuilder result = new StringBuilder();

            // The output is tab-separated with CRLF line endings and a header row, so it can be
            // pasted into a spreadsheet as columns.
            result.Append("UUID\tName\r\n");
            // Rows follow the dictionary's enumeration order, which Dictionary does not guarantee
            // to be sorted.
            foreach (KeyValuePair<String, BtUuid> kvp in definitions)
                result.AppendFormat("0x{1:X4}\t{0}\r\n", kvp.Key, kvp.Value.Uuid16bit);

            // An empty dictionary still returns the header line.
            returnable = result.ToString();
            return returnable;
        }
    }
    #endregion
}
