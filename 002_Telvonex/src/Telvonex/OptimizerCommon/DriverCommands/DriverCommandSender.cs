/*
 * Sends GET and POST driver commands for one camera and awaits their replies as strings. Each
 * request holds a one-slot semaphore, so one instance handles one request at a time. The request
 * builds a fresh DriverCommandService, registers this sender with it and starts it, then raises
 * OnSendDriverCommand with an AsyncRequestData as user data. The service routes the reply back
 * through HandleResponse into that object, which completes the await. The finally block stops the
 * service and releases the lock whether the request succeeded, timed out or threw. Binary POST is
 * not implemented.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Network;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    class DriverCommandSender : IDeviceDriver, ISendDriverCommands
    {
        private readonly FQID fqid;
        /// <summary>
        /// Starts with one free slot and allows at most one, so a second request waits until the
        /// current one finishes.
        /// </summary>
        private readonly SemaphoreSlim requestLock = new SemaphoreSlim(1, 1);

        public event SendCommandEventHandler OnSendDriverCommand;

        public FQID Fqid => fqid;

        public bool LoggingEnabled { get; set; }
        /// <summary>
        /// A reply longer than this is cut before it is logged.
        /// </summary>
        public int LoggingMaxResponseLength { get; set; }

        public DeviceDriverCapability Capabilities => DeviceDriverCapability.None;

        public DriverCommandSender(FQID cameraFqid)
        {
            fqid = cameraFqid;
            LoggingEnabled = true;
            LoggingMaxResponseLength = 256;
        }

        /// <summary>
        /// Asynchronous GET request.
        /// </summary>
        public async Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default)
        {
            // A cancelled token makes WaitAsync throw before the try block, so the finally block
            // does not release a slot that was never taken.
            await requestLock.WaitAsync(ct);
            IDriverCommandService service = null;
            try
            {
                service = new DriverCommandService();
                // AddSender subscribes the service to OnSendDriverCommand. The event is raised
                // without a null check, so this call must come before the raise.
                service.AddSender(this);
                // Start registers the reply receiver before the command is posted, so the reply is
                // heard when it arrives.
                service.Start();
                if (LoggingEnabled)
                {
                    Log.Debug("Sending GET command: " + path + "?" + query);
                }

                var data = new AsyncRequestData();
                OnSendDriverCommand(this, new SendCommandEventArgs(fqid, Verb.GET, path, query, data));
                // Uses the default 30-second timeout. A DriverCommandException for an error reply
                // or a timeout propagates to the caller after the finally block runs.
                var result = await data.GetResponseAsync(ct: ct);
                LogResponse(result);
                return result;
            }
            finally
            {
                // Stop detaches this sender and unregisters the receiver. The service is null only
                // if its constructor threw.
                service?.Stop();
                requestLock.Release();
            }
        }

        /// <summary>
        /// Asynchronous POST request.
        /// </summary>
        public async Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default)
        {
            await requestLock.WaitAsync(ct);
            IDriverCommandService service = null;
            try
            {
                service = new DriverCommandService();
                service.AddSender(this);
                service.Start();
                if (LoggingEnabled)
                {
                    // Newlines become spaces so a multi-line body stays on one log line. This
                    // requires a non-null postData.
                    Log.Debug("Sending POST command: " + path + ": " + postData.Replace('\n', ' '));
                }

                var data = new AsyncRequestData();
                OnSendDriverCommand(this, new SendCommandEventArgs(fqid, Verb.POST, path, postData, data));
                var result = await data.GetResponseAsync(ct: ct);
                LogResponse(result);
                return result;
            }
            finally
            {
                service?.Stop();
                requestLock.Release();
            }
        }

        /// <summary>
        /// Asynchronous binary POST request.
        /// </summary>
        public Task<string> SendPostCommandAsync(string path, string query, byte[] postData, string contentType, CancellationToken ct = default)
        {
            throw new System.NotImplementedException("Binary POST is not supported for Driver Commands");
        }

        public void HandleResponse(Response response)
        {
            // The cast holds for every reply to requests made here, because both send methods pass
            // an AsyncRequestData as user data.
            var data = (AsyncRequestData)response.UserData;
            data.SetResponse(response);
        }

        private void LogResponse(string response)
        {
            if (!LoggingEnabled)
            {
                return;
            }
            if (string.IsNullOrEmpty(response))
            {
                response = "<empty>";
            }
            else
            {
                // For example, a 300-character reply with the default limit keeps 256 characters
                // and then has "... [truncated]" appended.
                if (response.Length > LoggingMaxResponseLength)
                {
                    response = response.Substring(0, LoggingMaxResponseLength);
                    response += "... [truncated]";
                }
                response = Regex.Replace(response, @"\s+", " "); // Convert all whitespace to space
            }
            Log.Debug("Response: {0}", response);
        }
    }
}
