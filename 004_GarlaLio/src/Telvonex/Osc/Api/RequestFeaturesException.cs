/*
 * Exception carrying a device error code next to its message; when built from an Error, the
 * Message becomes the exception text and the Code is kept in ErrorCode. Serialization writes
 * ErrorCode under the "ErrorCode" key and the protected constructor reads it back, so the code
 * survives a round trip.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Telvonex.Osc.Data;

namespace Telvonex.Osc.Api
{
    [Serializable]
    [Localizable(false)]
    public class RequestFeaturesException : Exception
    {
        /// <summary>
        /// This constructor leaves ErrorCode at its enum default.
        /// </summary>
        public RequestFeaturesException()
        {
        }

        public RequestFeaturesException(Error error) : base(error.Message)
        {
            this.ErrorCode = error.Code;
        }

        public RequestFeaturesException(Error error, Exception inner) : base(error.Message, inner)
        {
            this.ErrorCode = error.Code;
        }

        protected RequestFeaturesException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.ErrorCode = (ErrorCode)info.GetValue("ErrorCode", typeof(ErrorCode));
        }

        public ErrorCode ErrorCode { get; set; }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            info.AddValue("ErrorCode", this.ErrorCode);
            base.GetObjectData(info, context);
        }
    }
}
