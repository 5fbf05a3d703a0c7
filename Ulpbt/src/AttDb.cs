using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Ulpbt
{
    /// <summary>
    /// Implementation of the Attribute database.
    /// </summary>
    public class AttDb : IAttDb, IAttDbSetup
    {
        /// <summary>
        /// Event raised whenever an attribute value has been changed.
        /// </summary>
        public event ValueUpdatedHandler ValueUpdated;

        /// <summary>
        /// Gets or sets the value of the last opration on the link. The link can either be open or closed.
        /// </summary>
        public AttDbLinkState LinkState { get; set; }

        /// <summary>
        /// Internal table object implementing the database.
        /// </summary>
        private DataTable dbTable;

        /// <summary>
        /// Initializes a new instance of the AttDb class.
        /// </summary>
        public AttDb()
        {
            initDatabase();
        }

        /// <summary>
        /// Initializes attribute database.
        /// </summary>
        private void initDatabase()
        {
            createDatabase();
        }

        /// <summary>
        /// Creates attribute database.
        /// </summary>
        private void createDatabase()
        {
            DataColumn column;

            //Head column. Type: AttributeHead.
            column = new DataColumn();
            column.DataType = typeof(AttDbHead);
            column.ColumnName = "Head";
            column.ReadOnly = false;
            column.Unique = false;

            //Handle column. Type: ushort.
            DataColumn column2;
            column2 = new DataColumn();
            column2.DataType = typeof(ushort);
            column2.ColumnName = "Handle";
            column2.ReadOnly = false;
            column2.Unique = true;

            //UUID column. Type: BtUuid.
            DataColumn column3;
            column3 = new DataColumn();
            column3.DataType = typeof(BtUuid);
            column3.ColumnName = "UUID";
            column3.ReadOnly = false;
            column3.Unique = false;

            //Value column. Type: byte[].
            DataColumn column4;
            column4 = new DataColumn();
            column4.DataType = typeof(byte[]);
            column4.ColumnName = "Value";
            column4.ReadOnly = false;
            column4.Unique = false;

            dbTable = new DataTable();
            dbTable.Columns.Add(column);
            dbTable.Columns.Add(column2);
            dbTable.Columns.Add(column3);
            dbTable.Columns.Add(column4);

            dbTable.PrimaryKey = new DataColumn[] { column2 };
        }

        /// <summary>
        /// Adds an attribute to the database table.
        /// </summary>
        /// <param name="head">Attribute head.</param>
        /// <param name="handle">Attribute handle.</param>
        /// <param name="uuid">Attribute UUID.</param>
        /// <param name="value">Attribute value.</param>
        public void AddRow(AttDbHead head, ushort handle, BtUuid uuid, byte[] value)
        {
            DataRow row = dbTable.NewRow();

            //Place the data in the new row.
            row["Head"] = head;
            row["Handle"] = handle;
            row["UUID"] = uuid;
            row["Value"] = value;

            //Add the new row to the table.
            dbTable.Rows.Add(row);
        }

        /// <summary>
        /// Checks if a certain operation is valid according to the attribute setting and link state.
        /// </summary>
        /// <param name="attributeSetting">Attribute setting such as readable, writeable...</param>
        /// <param name="currentLinkState">The link state in which the operation will be performed</param>
        /// <returns>True if link state is valid for the attribute operation.</returns>
        private bool checkIfValidOperation(AttHeadLinkStates attributeSetting, AttDbLinkState currentLinkState)
        {
            // AttDbLinkState numbers the states 0, 1, 2; AttHeadLinkStates has one bit for each.
            bool isValid = (attributeSetting & (AttHeadLinkStates)(1 << (int)currentLinkState)) != 0;
            return isValid;
        }

        /// <summary>
        /// Writes an attribute.
        /// </summary>
        /// <param name="handle">Attribute handle.</param>
        /// <param name="value">New attribute value to write.</param>
        public void Write(ushort handle, byte[] value)
        {
            Write(handle, value, AttDbCallerRole.Att);
        }

        /// <summary>
        /// Writes an attribute; the App may also write what the attribute's write permission refuses the Att.
        /// </summary>
        public void Write(ushort handle, byte[] value, AttDbCallerRole role)
        {
            DataRow row = findRowFromHandle(handle);

            if (row == null)
            {
                throw new AttException(AttErrorCode.InvalidHandle);
            }

            AttDbHead head = (AttDbHead)row["Head"];

            if (value.Length > head.MaxLength)
            {
                throw new AttException(AttErrorCode.InvalidAttributeValueLength);
            }

            // Check if write is valid according to the attribute's write setting.
            bool writeIsValid = role == AttDbCallerRole.App || checkIfValidOperation(head.Write, LinkState);

            if (!writeIsValid)
            {
                throw new AttException(AttErrorCode.WriteNotPermitted);
            }

            row["Value"] = value;

            if (ValueUpdated != null)
            {
                ValueUpdated(handle, value);
            }
        }

        /// <summary>
        /// Sets the write permission of an attribute.
        /// </summary>
        public void SetWritePermission(ushort handle, AttHeadLinkStates write)
        {
            DataRow row = findRowFromHandle(handle);
            AttDbHead head = (AttDbHead)row["Head"];
            head.Write = write;
            row["Head"] = head;
        }

        /// <summary>
        /// Reads an attribute.
        /// </summary>
        /// <param name="handle">Attribute handle.</param>
        /// <returns>Attribute value.</returns>
        public byte[] Read(ushort handle)
        {
            byte[] value;

            DataRow row = findRowFromHandle(handle);

            if (row == null)
            {
                throw new AttException(AttErrorCode.InvalidHandle);
            }

            AttDbHead head = (AttDbHead)row["Head"];

            // Check if read is valid according to the attribute's read setting.
            bool readIsValid = checkIfValidOperation(head.Read, LinkState);

            if (!readIsValid)
            {
                throw new AttException(AttErrorCode.ReadNotPermitted);
            }

            value = (byte[])row["Value"];
            return value;
        }

        /// <summary>
        /// Finds attributes with a defined type.
        /// </summary>
        /// <param name="startingHandle">First handle to scan from.</param>
        /// <param name="endingHandle">Last attribute to scan to.</param>
        /// <param name="attributeType">Attribute type to scan for.</param>
        /// <returns>List of found attributes.</returns>
        public List<AttAttributeData> ReadByType(ushort startingHandle, ushort endingHandle, BtUuid attributeType)
        {
            List<AttAttributeData> foundList = new List<AttAttributeData>();

            for (int i = startingHandle; i <= endingHandle; i++)
            {
                DataRow row = findRowFromHandle((ushort)i);

                if (row != null && (BtUuid)row["UUID"] == attributeType)
                {
                    byte[] value = (byte[])row["Value"];

                    AttAttributeData attrData = new AttAttributeData((ushort)i, value);
                    foundList.Add(attrData);
                }
            }

            if (foundList.Count == 0)
            {
                throw new AttException(AttErrorCode.AttributeNotFound);
            }

            return foundList;
        }

        /// <summary>
        /// Finds attributes with a defined type.
        /// </summary>
        /// <param name="startingHandle">First handle to scan from.</param>
        /// <param name="endingHandle">Last attribute to scan to.</param>
        /// <param name="attributeType">Attribute type to scan for.</param>
        /// <returns>List of found attributes.</returns>
        public List<AttHandlesInformation> FindByTypeValue(ushort startingHandle, ushort endingHandle,
            BtUuid attributeType, byte[] value)
        {
            List<AttHandlesInformation> foundList = new List<AttHandlesInformation>();

            for (int i = startingHandle; i <= endingHandle; i++)
            {
                DataRow row = findRowFromHandle((ushort)i);

                if (row != null && (BtUuid)row["UUID"] == attributeType && ((byte[])row["Value"]).SequenceEqual(value))
                {
                    // The group ends before the next attribute of the same type, or at the last handle.
                    ushort groupEnd = (ushort)i;
                    foreach (DataRow next in dbTable.Select("Handle > " + i, "Handle"))
                    {
                        if ((BtUuid)next["UUID"] == attributeType)
                        {
                            break;
                        }
                        groupEnd = (ushort)next["Handle"];
                    }
                    foundList.Add(new AttHandlesInformation((ushort)i, groupEnd));
                }
            }

            if (foundList.Count == 0)
            {
                throw new AttException(AttErrorCode.AttributeNotFound);
            }

            return foundList;
        }

        /// <summary>
        /// Finds information about attributes.
        /// </summary>
        /// <param name="startingHandle">First valid handle</param>
        /// <param name="endingHandle">Last valid handle</param>
        /// <returns>List of information about found attributes.</returns>
        public List<AttHandleUuid> FindInformation(ushort startingHandle, ushort endingHandle)
        {
            List<AttHandleUuid> foundList = new List<AttHandleUuid>();

            for (int i = startingHandle; i <= endingHandle; i++)
            {
                DataRow row = findRowFromHandle((ushort)i);

                if (row != null)
                {
                    BtUuid uuid = (BtUuid)row["UUID"];

                    AttHandleUuid handleUuid = new AttHandleUuid((ushort)i, uuid);
                    foundList.Add(handleUuid);
                }
            }

            if (foundList.Count == 0)
            {
                throw new AttException(AttErrorCode.AttributeNotFound);
            }

            return foundList;
        }

        /// <summary>
        /// Finds a row from a handle.
        /// </summary>
        /// <param name="handle">Attribute handle to look for.</param>
        /// <returns>A matching row. If not found, null is returned.</returns>
        private DataRow findRowFromHandle(ushort handle)
        {
            //Attribute handle is also defined as primary key row. Look it up.
            DataRow requestedRow = dbTable.Rows.Find(handle);
            return requestedRow;
        }
    }
}
