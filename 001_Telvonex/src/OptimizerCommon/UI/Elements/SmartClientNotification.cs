/*
 * Shows, hides and tracks one sticky client notification identified by the messageId given at
 * construction. The constructor registers receivers for the platform's button-clicked and removed
 * indications, and each receiver compares the message data with messageId so OnButtonClicked or
 * OnClose fire only for this notification. Show and Hide both send a SmartClientMessageCommand
 * with that id, Hide with no text set, and Dispose hides the message before unregistering the
 * receivers.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    internal class SmartClientNotification : IDisposable
    {
        private readonly object messageId;
        /// <summary>
        /// Tokens returned by RegisterReceiver, kept so Dispose can unregister each receiver.
        /// </summary>
        private List<object> messageRegistrationObjects = new List<object>();

        public SmartClientNotification(object messageId)
        {
            this.messageId = messageId;

            messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(SmartClientMessageButtonClickedIndicationReceiver), new MessageIdFilter("SmartClient.SmartClientMessageButtonClickedIndication")));
            messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(SmartClientMessageRemovedIndicationReceiver), new MessageIdFilter("SmartClient.SmartClientMessageRemovedIndication")));
        }

        public event EventHandler OnClose;
        public event EventHandler OnButtonClicked;

        public void Dispose()
        {
            Hide();

            foreach (var o in messageRegistrationObjects)
                EnvironmentManager.Instance.UnRegisterReceiver(o);
            // Clearing the list means a second Dispose unregisters nothing more, though it still
            // sends the hide command.
            messageRegistrationObjects.Clear();
        }

        public void Show(string text, SmartClientMessageDataType type = SmartClientMessageDataType.Warning, string button = null)
        {
            SmartClientMessageData info = new SmartClientMessageData();
            info.MessageId = messageId;
            info.MessageType = type;
            info.Priority = SmartClientMessageDataPriority.Sticky;
            info.Message = text;
            if (!string.IsNullOrEmpty(button))
                info.ButtonText = button;
            try
            {
                SetClosableProperty(info);
            }
            catch (Exception)
            { /*Will break on Smart Clients before than 2019 R3*/
            }
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.SmartClientMessageCommand, info));
        }

        public void Hide()
        {
            SmartClientMessageData info = new SmartClientMessageData();
            info.MessageId = messageId;
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.SmartClientMessageCommand, info));
        }

        /// <summary>
        /// Kept in its own method so that a platform assembly lacking IsClosable fails when this
        /// method is compiled, at the call inside the try block in Show, instead of failing Show
        /// itself.
        /// </summary>
        private void SetClosableProperty(SmartClientMessageData data)
        {
            data.IsClosable = true;
        }

        private object SmartClientMessageButtonClickedIndicationReceiver(Message message, FQID sender, FQID related)
        {
            // This is an equality comparison on object. It matches equal ids even when the client
            // returns a different instance, including boxed value ids.
            if (Equals(message.Data, messageId))
                OnButtonClicked?.Invoke(this, EventArgs.Empty);
            // The receivers only raise events, so nothing is returned to the sender.
            return null;
        }

        private object SmartClientMessageRemovedIndicationReceiver(Message message, FQID sender, FQID related)
        {
            if (Equals(message.Data, messageId))
                OnClose?.Invoke(this, EventArgs.Empty);
            return null;
        }
    }
}
