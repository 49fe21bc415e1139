/*
 * Shows, hides and watches one Smart Client notice identified by a message id. The constructor
 * registers receivers for button-clicked and removed indications, and each raises OnButtonClicked
 * or OnClose when the indication's data equals this id. Show sends a SmartClientMessageCommand
 * with the text, type, priority and optional button text. Hide sends the same command with only
 * the id. Dispose hides the notice and unregisters both receivers.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    class SmartClientNotification : IDisposable
    {
        /// <summary>
        /// Links each command to the indications that come back for it. Incoming data is matched
        /// with Equals.
        /// </summary>
        private readonly object messageId;
        private readonly SmartClientMessageDataType defaultType;
        private readonly SmartClientMessageDataPriority priority;

        /// <summary>
        /// Tokens from RegisterReceiver, kept so that Dispose can unregister them.
        /// </summary>
        private List<object> messageRegistrationObjects = new List<object>();

        public event EventHandler OnClose;
        public event EventHandler OnButtonClicked;

        /// <param name="defaultType">The type of a notice shown without one.</param>
        /// <param name="priority">The priority of every notice (the search agents' stay until removed).</param>
        public SmartClientNotification(object messageId, SmartClientMessageDataType defaultType = SmartClientMessageDataType.Information, SmartClientMessageDataPriority priority = SmartClientMessageDataPriority.Normal)
        {
            this.messageId = messageId;
            this.defaultType = defaultType;
            this.priority = priority;
            messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(
                SmartClientMessageButtonClickedIndicationReceiver,
                new MessageIdFilter("SmartClient.SmartClientMessageButtonClickedIndication")));
            messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(
                SmartClientMessageRemovedIndicationReceiver,
                new MessageIdFilter("SmartClient.SmartClientMessageRemovedIndication")));
        }

        public void Dispose()
        {
            Hide();
            foreach (var msg in messageRegistrationObjects)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(msg);
            }
            // Clearing the list means a second Dispose unregisters nothing, although it still
            // sends a Hide command.
            messageRegistrationObjects.Clear();
        }

        public void Show(string text, SmartClientMessageDataType? type = null, string button = null)
        {
            var data = new SmartClientMessageData
            {
                MessageId = this.messageId,
                MessageType = type ?? this.defaultType,
                Priority = this.priority,
                Message = text
            };
            // Button text is set only when non-empty, so a notice without one has no button.
            if (!string.IsNullOrEmpty(button))
            {
                data.ButtonText = button;
            }
            try
            {
                // On a client whose SmartClientMessageData lacks IsClosable, the failure is
                // swallowed and the notice is still sent without the closable flag.
                SetClosableProperty(data);
            }
            catch (Exception)
            {
                // Not supported by client
            }
            EnvironmentManager.Instance.SendMessage(
                new Message("SmartClient.SmartClientMessageCommand", data));
        }

        public void Hide()
        {
            var data = new SmartClientMessageData
            {
                MessageId = this.messageId
            };
            EnvironmentManager.Instance.SendMessage(
                new Message("SmartClient.SmartClientMessageCommand", data));
        }

        /// <summary>
        /// Kept as its own method so that the assignment runs only inside Show's try block.
        /// </summary>
        void SetClosableProperty(SmartClientMessageData data)
        {
            // This will throw if IsClosable is not a member of SmartClientMessageData
            data.IsClosable = true;
        }

        private object SmartClientMessageButtonClickedIndicationReceiver(Message message, FQID sender, FQID related)
        {
            // Equality comparison, so an equal id matches even when the indication carries another
            // instance, including boxed value ids.
            if (Equals(message.Data, this.messageId))
            {
                OnButtonClicked?.Invoke(this, EventArgs.Empty);
            }
            return null;
        }

        private object SmartClientMessageRemovedIndicationReceiver(Message message, FQID sender, FQID related)
        {
            if (Equals(message.Data, this.messageId))
            {
                OnClose?.Invoke(this, EventArgs.Empty);
            }
            return null;
        }
    }
}
