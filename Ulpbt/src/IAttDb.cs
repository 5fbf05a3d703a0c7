using System.Collections.Generic;

namespace Ulpbt
{
    /// <summary>
    /// Attribute database access by 16-bit handle; the range methods take inclusive start and end
    /// handles and return lists of matches.
    /// </summary>
    public interface IAttDb
    {
        /// <summary>
        /// Event for when the value for an attribute has been updated.
        /// </summary>
        event ValueUpdatedHandler ValueUpdated;

        /// <summary>
        /// Writes a value to an attribute.
        /// </summary>
        /// <param name="handle">The handle of the attribute for which to write.</param>
        /// <param name="value">The value to write.</param>
        void Write(ushort handle, byte[] value);

        /// <summary>
        /// Reads the value of an attribute.
        /// </summary>
        /// <param name="handle">The handle of the attribute for which to read the value.</param>
        /// <returns>The value for the attribute.</returns>
        byte[] Read(ushort handle);

        /// <summary>
        /// Reads information about a group of attributes including attribute handle, start handle, and end handle.
        /// </summary>
        /// <param name="startingHandle">The handle from which to start looking.</param>
        /// <param name="endingHandle">The handle until which to find the type.</param>
        /// <param name="attributeType">The type for which to look.</param>
        /// <returns>A list of attribute data for the type.</returns>
        List<AttAttributeData> ReadByType(ushort startingHandle, ushort endingHandle, BtUuid attributeType);

        /// <summary>
        /// Finds information about a group of attributes of a specific type and value. Provides information about the attribute handle, the start handle, and the end handle.
        /// </summary>
        /// <param name="startingHandle">The handle from which to start looking.</param>
        /// <param name="endingHandle">The handle until which to find the type.</param>
        /// <param name="attributeType">The type of the attribute for which to look.</param>
        /// <param name="value">The value of the attribute for which to look.</param>
        /// <returns>A list of attribute handles and thir associated start and end handles.</returns>
        List<AttHandlesInformation> FindByTypeValue(ushort startingHandle, ushort endingHandle, BtUuid attributeType, byte[] value);

        /// <summary>
        /// This finds information about attributes. Provides information about the attribute handle and type.
        /// </summary>
        /// <param name="startingHandle">The handle from which to start looking.</param>
        /// <param name="endingHandle">The handle until which to find the type.</param>
        /// <returns>A list of attribute handles and types.</returns>
        List<AttHandleUuid> FindInformation(ushort startingHandle, ushort endingHandle);
    }
}
