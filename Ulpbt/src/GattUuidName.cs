/*
 * Maps GATT attribute classes to a GattUuidEnum member and returns that member's name as a string.
 * The static constructor registers 19 types once. GattUuidEnum members with no registered class,
 * such as TxPower, can never be returned. Callers pass a Type and get back the member name, or an
 * empty string when the type is not registered.
 */
using System;
using System.Collections.Generic;

namespace Ulpbt
{
    public static class GattUuidName
    {
        private static Dictionary<Type, GattUuidEnum> uuidName;

        static GattUuidName()
        {
            uuidName = new Dictionary<Type, GattUuidEnum>();
            uuidName[typeof(GattServiceGroup)] = GattUuidEnum.ServiceGroup;
            uuidName[typeof(GattPrimaryService)] = GattUuidEnum.PrimaryService;
            uuidName[typeof(GattSecondaryService)] = GattUuidEnum.SecondaryService;
            uuidName[typeof(GattInclude)] = GattUuidEnum.Include;
            uuidName[typeof(GattCharacteristicGroup)] = GattUuidEnum.CharacteristicDeclaration;
            uuidName[typeof(GattAttVersionInformation)] = GattUuidEnum.AttributeVersionInformation;
            uuidName[typeof(GattAttHandlesChanged)] = GattUuidEnum.AttributeHandlesChanged;
            // This class maps to ServiceChanged rather than a member with a matching name, so
            // search by the enum member when tracing it.
            uuidName[typeof(GattAttValueChanged)] = GattUuidEnum.ServiceChanged;
            uuidName[typeof(GattAttOpcodesSupported)] = GattUuidEnum.AttributeOpcodesSupported;
            uuidName[typeof(GattAttNumPrepareWriteCommandsSupported)] = GattUuidEnum.NumberOfPrepareWriteValuesSupported;
            uuidName[typeof(GattGapDeviceName)] = GattUuidEnum.DeviceName;
            uuidName[typeof(GattGapVersionInfo)] = GattUuidEnum.VersionInformation;
            uuidName[typeof(GattGapSlavePreferredSlaveConnParams)] = GattUuidEnum.SlavePreferredConnectionParameters;
            uuidName[typeof(GattGapAppearance)] = GattUuidEnum.Appearance;
            uuidName[typeof(GattGapVendorAndProductInfo)] = GattUuidEnum.VendorAndProductInformation;
            uuidName[typeof(GattCharacteristicFormat)] = GattUuidEnum.CharacteristicFormat;
            uuidName[typeof(GattCharacteristicAggregateFormat)] = GattUuidEnum.CharacteristicAggregateFormat;
            uuidName[typeof(GattClientCharacteristicConfiguration)] = GattUuidEnum.ClientCharacteristicConfiguration;
            uuidName[typeof(GattServerCharacteristicConfiguration)] = GattUuidEnum.ServerCharacteristicConfiguration;
        }

        /// <summary>
        /// Lookup is by exact Type, so a subclass of a registered class is not found and yields "".
        /// A null argument makes Dictionary.ContainsKey throw ArgumentNullException.
        /// </summary>
        public static string GetUuidName(Type classType)
        {
            string name = "";
            if (uuidName.ContainsKey(classType))
            {
                // Enum ToString gives the member name, e.g. typeof(GattPrimaryService) returns
                // "PrimaryService".
                name = uuidName[classType].ToString();
            }
            return name;
        }
    }
}
