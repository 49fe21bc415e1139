/*
 * Bridges driver command requests to the VideoOS platform's messaging. A sender added with
 * AddSender has its OnSendDriverCommand routed to Sender_OnSendDriverCommand. That handler wraps
 * the request in DriverCommandData, with a CommandContext as sync object, and posts it to the
 * camera. Start registers ReceiveResponse for DriverResponse messages, and each reply's context
 * names the sender that gets the Response, provided the sender is still in the list.
 * GetResponseData turns the platform's reply or failure reason into a message and a
 * ResponseStatus. Stop detaches every sender and unregisters the receiver.
 */
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    class DriverCommandService : IDriverCommandService
    {
        /// <summary>
        /// Token returned by RegisterReceiver; Stop needs it to unregister.
        /// </summary>
        private object responseReceiver;

        /// <summary>
        /// Guards senderList and the event subscriptions against concurrent changes and against the
        /// lookup in ReceiveResponse.
        /// </summary>
        private object senderListLock = new object();
        private List<ISendDriverCommands> senderList = new List<ISendDriverCommands>();

        public DriverCommandService()
        {
        }

        public void Start()
        {
            responseReceiver = EnvironmentManager.Instance.RegisterReceiver(
                ReceiveResponse, new MessageIdFilter(MessageId.Control.DriverResponse));
        }

        public void Stop()
        {
            lock (senderListLock)
            {
                // RemoveSender changes the list, so the loop takes the first entry until none are
                // left instead of enumerating. RemoveSender takes the same lock again, which works
                // because Monitor locks are reentrant.
                while (senderList.Count > 0)
                {
                    RemoveSender(senderList.First());
                }
            }
            EnvironmentManager.Instance.UnRegisterReceiver(responseReceiver);
            responseReceiver = null;
        }

        public void AddSender(ISendDriverCommands sender)
        {
            lock (senderListLock)
            {
                senderList.Add(sender);
                sender.OnSendDriverCommand += new SendCommandEventHandler(Sender_OnSendDriverCommand);
            }
        }

        public void RemoveSender(ISendDriverCommands sender)
        {
            lock (senderListLock)
            {
                // Removing a new delegate instance works because delegates to the same method on
                // the same target compare equal.
                sender.OnSendDriverCommand -= new SendCommandEventHandler(Sender_OnSendDriverCommand);
                senderList.Remove(sender);
            }
        }

        private object ReceiveResponse(Message message, FQID destination, FQID sender)
        {
            CommandContext context = null;
            try
            {
                // A null Data or a non-DriverResponseData payload throws here, and the catch block
                // below reports it.
                var data = (DriverResponseData)message.Data;
                // Replies whose sync object is not a CommandContext are not from this code and are
                // ignored.
                if (data.SyncObject is CommandContext)
                {
                    context = (CommandContext)data.SyncObject;
                    lock (senderListLock)
                    {
                        // The sender must be found in "senderList", otherwise we're no longer listening for responses
                        var h = senderList.FirstOrDefault(s => s == context.Handler);
                        if (h != null)
                        {
                            var responseMessage = GetResponseData(message, out ResponseStatus status);
                            // HandleResponse runs while the lock is held, so Stop cannot detach
                            // the sender during delivery.
                            h.HandleResponse(new Response(responseMessage, status, context));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Context is still null if the failure happened before it was read, and then the
                // property value is null.
                var properties = new Dictionary<string, string>
                {
                    { "ResponseInfo", context?.RequestInfo }
                };
                Tracker.Instance.TrackException(ex, "DriverCommands: ReceiveResponse", properties);
            }
            // The reply payload is returned, or null when it is not DriverResponseData.
            return message.Data as DriverResponseData;
        }

        private string CreateCommand(Verb verb, string command)
        {
            switch (verb)
            {
                // For example, GET with the command "param.cgi" gives "GET:param.cgi".
                case Verb.GET: return "GET:" + command;
                case Verb.POST: return "POST:" + command;
                default: break;
            }
            throw new NotImplementedException("Unsupported verb: " + verb.ToString());
        }

        private string GetResponseData(Message message, out ResponseStatus responseStatus)
        {
            string reason;
            var response = (DriverResponseData)message.Data;
            // The cast above already succeeded for null Data, so the null case is handled here by
            // using the message's own Reason.
            if (message.Data != null)
            {
                if (response.Success)
                {
                    responseStatus = ResponseStatus.Success;
                    return response.Response;
                }
                // ErrorText is preferred, and the response body is used when ErrorText is empty.
                reason = !string.IsNullOrEmpty(response.ErrorText) ? response.ErrorText : response.Response;
            }
            else
            {
                reason = message.Reason;
            }
            // Turning null into empty keeps the Contains checks below from throwing. An empty
            // reason reaches the unknown-error branch.
            reason = reason ?? string.Empty;
            // For further information on the different reasons why the command could not be sent, see Milestone Driver Developer Guide
            if (reason.Contains("Empty response from device"))
            {
                responseStatus = ResponseStatus.Empty;
                return string.Empty;
            }
            if (reason.Contains("Send driver command not allowed"))
            {
                responseStatus = ResponseStatus.NotAllowed;
                return "Driver command not allowed";
            }
            if (reason.Contains("Unsupported by device"))
            {
                responseStatus = ResponseStatus.NotSupportedByDevice;
                return "Unsupported by device";
            }
            if (reason.Contains("503: Service Unavailable"))
            {
                responseStatus = ResponseStatus.ServiceUnavailable;
                return "Service unavailable (503)";
            }
            if (reason.Contains("SendDriverCommandWithResponse"))
            {
                responseStatus = ResponseStatus.NotSupportedByServer;
                return "Driver commands not supported by server";
            }
            if (reason.Contains("Unable to connect to the remote server") || reason.Contains("Impossibile effettuare la connessione al server remoto")) // Italian
            {
                responseStatus = ResponseStatus.RemoteServerUnavailable;
                return "Unable to connect to the remote server";
            }
            if (reason.Contains("underlying connection was closed")) // unable to connect presumably
            {
                responseStatus = ResponseStatus.ConnectionClosed;
                return "The underlying connection was closed";
            }
            if (reason.Contains("Error processing message"))
            {
                responseStatus = ResponseStatus.MessageProcessingError;
                return "Error processing message (XProtect)";
            }
            if (reason.Contains("Could not create SSL/TLS secure channel"))
            {
                responseStatus = ResponseStatus.HttpsError;
                return "Could not create SSL/TLS secure channel";
            }
            // A reason that matches nothing is reported once to tracking, and the status Error
            // makes the sender throw with this text.
            Tracker.Instance.TrackEvent("Unknown DriverCommand Error", "ErrorInfo", reason);
            responseStatus = ResponseStatus.Error;
            return "Unknown error: " + reason;
        }

        private void Sender_OnSendDriverCommand(object sender, SendCommandEventArgs args)
        {
            // RequestInfo describes the command in exception reports. The cast assumes that each
            // sender raises the event with itself as the sender argument.
            var context = new CommandContext(args.CameraId, (ISendDriverCommands)sender, $"Command: {args.Command} Parameters: {args.Parameters}", args.UserData);
            var driverCommandData = new DriverCommandData
            {
                Command = CreateCommand(args.Verb, args.Command),
                Parameter = args.Parameters,
                SyncObject = context
            };
            var message = new Message(MessageId.Control.DriverCommand, driverCommandData);
            // Posts the message to the camera's FQID. The reply returns asynchronously through
            // ReceiveResponse.
            EnvironmentManager.Instance.PostMessage(message, args.CameraId);
        }
    }
}
