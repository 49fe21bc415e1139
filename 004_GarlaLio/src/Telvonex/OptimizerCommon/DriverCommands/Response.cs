using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// Contains the driver command response
    /// </summary>
    internal class Response
    {
        public Response(string message, ResponseStatus status, CommandContext context)
        {
            Message = message;
            Status = status;
            // context must not be null. Camera id, request info and user data are copied from it
            // so the reply carries them without the context.
            CameraId = context.CameraId;
            RequestInfo = context.RequestInfo;
            UserData = context.UserData;
        }

        /// <summary>
        /// The camera Id of the camera that was involved with the driver command
        /// </summary>
        public FQID CameraId { get; private set; }

        /// <summary>
        /// The response string from the driver
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// The status of the response
        /// </summary>
        public ResponseStatus Status { get; private set; }

        /// <summary>
        /// Copy of original request info
        /// </summary>
        public string RequestInfo { get; private set; }

        /// <summary>
        /// Copy of original user data
        /// </summary>
        public object UserData { get; private set; }

        /// <summary>
        /// Was there an error in the response?
        /// </summary>
        public bool IsError 
        { 
            get 
            {
                // Only OK and Empty count as success. Every other status, including any added
                // later, reports an error.
                if(Status == ResponseStatus.OK || Status == ResponseStatus.Empty)
                    return false;

                return true;
            }
        }
    }
}
