using System.Collections.Generic;

namespace Ulpbt
{
    /// <summary>
    /// In-memory IAttDb for tests. It records the last handle and value, returns ReturnValue on
    /// reads, and returns null from the lookups.
    /// </summary>
    public class DummyAttDb : IAttDb
    {
        #region Members
        #region Properties
        /// <summary>
        /// Event raised whenever an attribute value has been changed.
        /// </summary>
        public event ValueUpdatedHandler ValueUpdated;

        /// <summary>
        /// Gets or sets the value of the last opration on the link. The link can either be open or closed.
        /// </summary>
        public AttDbLinkState LinkState { get; set; }

        /// <summary>
        /// Contains the handle of the last operation.
        /// </summary>
        public ushort LastOperationHandle { get; set; }

        /// <summary>
        /// Contains the value last written.
        /// </summary>
        public byte[] LastOperationValue { get; set; }

        /// <summary>
        /// Tells wether the Defer exception is to be generated next operation.
        /// </summary>
        public bool GenerateDeferException { get; set; }

        /// <summary>
        /// Return value to be returned on a Read.
        /// </summary>
        public byte[] ReturnValue { get; set; }
        #endregion
        #endregion

        /// <summary>
        /// Member constructor. Gives a dummy return value for read operations.
        /// </summary>
        public DummyAttDb()
        {
            // Read returns this same array instance every time, so a caller that modifies it
            // changes what later reads return.
            ReturnValue = new byte[] { 0x44, 0x33, 0x22, 0x11 };
        }

        public void Write(ushort handle, byte[] value)
        {
            // Handle and value are recorded before the deferral check, so they are kept even when
            // the write throws.
            LastOperationHandle = handle;
            LastOperationValue = value;

            if (GenerateDeferException)
            {
                // The flag is cleared before throwing, so only the next single write fails and the
                // following one succeeds.
                GenerateDeferException = false;
                AttErrorResponse errorResponse = new AttErrorResponse();
                errorResponse.RequestHandleInError = handle;
                errorResponse.ErrorCode = AttErrorCode.DeferralRequired;
                throw new AttException(errorResponse);
            }

        }

        public byte[] Read(ushort handle)
        {
            LastOperationHandle = handle;
            return ReturnValue;
        }

        public List<AttAttributeData> ReadByType(ushort startingHandle, ushort endingHandle, BtUuid attributeType)
        {
            // Returns null rather than an empty list; callers must handle null.
            return null;
        }

        public List<AttHandlesInformation> FindByTypeValue(ushort startingHandle, ushort endingHandle,
            BtUuid attributeType, byte[] value)
        {
            return null;
        }

        public List<AttHandleUuid> FindInformation(ushort startingHandle, ushort endingHandle)
        {
            return null;
        }

        /// <summary>
        /// For testing purpose, so that we can call the value updated event..
        /// </summary>
        public void dummyEventCaller()
        {
            // At least one handler must be subscribed to ValueUpdated before calling.
            ValueUpdated(0, null);
        }
    }
}
