using System.ComponentModel;

namespace Telvonex.OptimizerCommon
{
    /// <summary>
    /// Ids of the messages the Optimizer plugins send each other on the client's message bus.
    /// </summary>
    [Localizable(false)]
    internal static class OptimizerMessages
    {
        /// <summary>
        /// Sent when a dewarped live view starts; its data is the camera's FQID.
        /// </summary>
        public const string DewarpLiveStarted = "Telvonex.Optimizer.DewarpLiveStarted";
    }
}
