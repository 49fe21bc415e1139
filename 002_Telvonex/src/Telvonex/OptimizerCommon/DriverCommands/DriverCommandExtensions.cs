/*
 * Three data carriers for one driver command round trip. SendCommandEventArgs describes an
 * outgoing request, and CommandContext is posted with the command and comes back as the reply's
 * sync object. Response joins a reply's message and status with that context's camera, request
 * text and user data.
 */
using System.Security;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    class Response
    {
        /// <summary>
        /// Requires a non-null context. Its fields are read once here, so the Response no longer
        /// refers to the context.
        /// </summary>
        public Response(string message, ResponseStatus status, CommandContext context)
        {
            Message = message;
            Status = status;
            CameraId = context.CameraId;
            RequestInfo = context.RequestInfo;
            UserData = context.UserData;
        }

        public FQID CameraId { get; private set; }
        public string Message { get; private set; }
        public ResponseStatus Status { get; private set; }
        public string RequestInfo { get; private set; }
        public object UserData { get; private set; }

        /// <summary>
        /// Empty counts as not an error, so an empty device reply reaches the caller as an empty
        /// string instead of an exception.
        /// </summary>
        public bool IsError => Status != ResponseStatus.Success && Status != ResponseStatus.Empty;
    }

    class CommandContext
    {
        public CommandContext(FQID cameraId, ISendDriverCommands handler, string requestInfo, object userData)
        {
            CameraId = cameraId;
            Handler = handler;
            RequestInfo = requestInfo;
            UserData = userData;
        }

        public FQID CameraId { get; private set; }
        public ISendDriverCommands Handler { get; private set; }
        public string RequestInfo { get; private set; }
        /// <summary>
        /// The platform does not read this value. DriverCommandSender stores its AsyncRequestData
        /// here so the reply can find its waiter.
        /// </summary>
        public object UserData { get; private set; }
    }

    class SendCommandEventArgs
    {
        public SendCommandEventArgs(FQID cameraId, Verb verb, string command, string parameters, object userData = null)
        {
            CameraId = cameraId;
            Verb = verb;
            Command = command;
            Parameters = parameters;
            UserData = userData;
        }

        public FQID CameraId { get; private set; }
        public Verb Verb { get; private set; }
        public string Command { get; private set; }
        public string Parameters { get; private set; }
        public object UserData { get; private set; }
    }
}
