/*
 * An exception that carries a numeric error code alongside its message. The code survives
 * serialization because it is written and read back under the name "ErrorCode".
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Vapix
{
    [Serializable]
    [Localizable(false)]
    public class JsonResponseException : Exception
    {

        /// <summary>
        /// This constructor leaves ErrorCode at 0.
        /// </summary>
        public JsonResponseException() : base() { }
        public JsonResponseException(string message, int errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }


        protected JsonResponseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The name here must match the one GetObjectData writes, or restoring the exception
            // fails.
            ErrorCode = (int)info.GetValue("ErrorCode", typeof(int));
        }

        public int ErrorCode { get; private set; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            info.AddValue("ErrorCode", ErrorCode);
            base.GetObjectData(info, context);
        }
    }
}
