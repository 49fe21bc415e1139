/*
 * Shows a closable notification in the client by wrapping the text, type and ID in
 * SmartClientMessageData and sending it through EnvironmentManager as a SmartClientMessageCommand
 * message.
 */
using System;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;


namespace PelreTro.Utility
{
    static class MessageHandler
    {
        public static void ShowMessage(Guid messageGuid, SmartClientMessageDataType messageType, string text)
        {
            SmartClientMessageData message = new SmartClientMessageData();
            message.MessageId = messageGuid;
            message.MessageType = messageType;
            message.IsClosable = true;
            message.Message = text;
            Message msg = new Message("SmartClient.SmartClientMessageCommand", message);
            EnvironmentManager.Instance.SendMessage(msg);
        }
    }
}
