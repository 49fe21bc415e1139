using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// A helper class for the SendDriverCommand methods
    /// </summary>
    /// <remarks>
    /// The info is already included in the response class
    /// So why this one? To be able to have the information at handling time NOT at sending time
    /// </remarks>
    internal class CommandContext
    {
        /// <summary>
        /// Keeps the handler with the request so the reply can be routed at handling time. Response
        /// copies every field except Handler.
        /// </summary>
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
        public object UserData { get; private set; }
    }
}
