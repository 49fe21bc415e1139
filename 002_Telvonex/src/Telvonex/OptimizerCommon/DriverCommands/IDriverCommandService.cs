namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// Start and Stop bracket the service's lifetime; senders can be added and removed around them.
    /// </summary>
    internal interface IDriverCommandService
    {
        void Start();

        void Stop();

        void AddSender(ISendDriverCommands sender);

        void RemoveSender(ISendDriverCommands sender);
    }

    internal delegate void SendCommandEventHandler(object sender, SendCommandEventArgs args);

    /// <summary>
    /// Raises a command through the event and gets the outcome back through HandleResponse.
    /// </summary>
    internal interface ISendDriverCommands
    {
        event SendCommandEventHandler OnSendDriverCommand;

        void HandleResponse(Response response);
    }

    /// <summary>
    /// Success and Empty are the non-failure outcomes; the rest name where a command failed, from
    /// device and server to transport and certificates.
    /// </summary>
    public enum ResponseStatus
    {
        /// <summary>Any successful status</summary>
        Success,

        /// <summary>No content</summary>
        Empty,

        /// <summary>Any error status</summary>
        Error,

        /// <summary>Timeout</summary>
        Timeout,

        /// <summary>Command not allowed</summary>
        NotAllowed,

        /// <summary>Not supported by device</summary>
        NotSupportedByDevice,

        /// <summary>Not supported by server</summary>
        NotSupportedByServer,

        /// <summary>Remote (device driver) server unavailable</summary>
        RemoteServerUnavailable,

        /// <summary>The channel was closed unexpectedly/maybe the remote driver is dead.</summary>
        ConnectionClosed,

        /// <summary>The driver for this device is not accessible</summary>
        ServiceUnavailable,

        /// <summary>Remote driver problem, like can't parse result</summary>
        MessageProcessingError,

        /// <summary>Error with Https/Certificate</summary>
        HttpsError,

        /// <summary>The device is not a valid target for the command</summary>
        InvalidDevice,

        /// <summary>The request was malformed</summary>
        RequestError,

        /// <summary>The device refused the credentials</summary>
        Unauthorized,
    }

    internal enum Verb
    {
        GET = 0,
        POST = 1
    }
}
