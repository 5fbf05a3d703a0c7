using System;
using System.Runtime.Serialization;

namespace Ulpbt
{
    /// <summary>
    /// The Att exception is raised if a method needs to return an error response.
    /// It provides the defined error codes. ErrorResponse is the packet sent.
    /// </summary>
    [Serializable]
    public class AttException : Exception
    {
        /// <summary>
        /// Stays at the enum's zero value when built with the default or message constructor.
        /// </summary>
        public AttErrorCode ErrorCode { get; set; }
        /// <summary>
        /// Null unless the error response constructor or deserialization set it.
        /// </summary>
        public AttErrorResponse ErrorResponse { get; set; }

        /// <summary>
        /// Default constructor. Required by serialization.
        /// </summary>
        public AttException() : base() { }

        /// <summary>
        /// Message constructor. Required by copy constructor and serialization.
        /// </summary>
        /// <param name="message">Exception info.</param>
        public AttException(string message) : base(message) { }

        /// <summary>
        /// Error code constructor.
        /// </summary>
        /// <param name="errorCode">Error code to throw as an Exception.</param>
        public AttException(AttErrorCode errorCode)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Error response constructor.
        /// </summary>
        /// <param name="errorResponse">Error response that was responsible for the exception.</param>
        public AttException(AttErrorResponse errorResponse)
        {
            this.ErrorResponse = errorResponse;
            // The code is copied so callers can read ErrorCode without first checking
            // ErrorResponse. A null errorResponse throws here.
            this.ErrorCode = errorResponse.ErrorCode;
        }

        /// <summary>
        /// Serialization constructor. Required by serializatio.
        /// </summary>
        protected AttException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Key names and the byte cast must match GetObjectData, which stores the code as a
            // byte.
            ErrorCode = (AttErrorCode)info.GetByte("ErrorCode");
            ErrorResponse = (AttErrorResponse)info.GetValue("ErrorResponse", typeof(AttErrorResponse));
        }

        /// <summary>
        /// Serializes AttException.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call stores the message and other Exception state alongside the two values
            // added below.
            base.GetObjectData(info, context);

            info.AddValue("ErrorCode", (byte)ErrorCode);
            info.AddValue("ErrorResponse", ErrorResponse);
        }
    }
}
