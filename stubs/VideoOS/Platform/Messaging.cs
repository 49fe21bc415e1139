// Stand-in for the host SDK's namespace VideoOS.Platform.Messaging: messages, message ids, filters and the
// data classes that messages carry. The bus itself is EnvironmentManager (Environment.cs).
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Messaging
{
    /// <summary>A message on the bus: an id string and any data.</summary>
    [Serializable]
    public class Message
    {
        public Message(string messageId) { MessageId = messageId; }
        public Message(string messageId, object data) { MessageId = messageId; Data = data; }
        public string MessageId { get; set; }
        public object Data { get; set; }
        public FQID RelatedFQID { get; set; }
        public string Reason { get; set; }
        public override string ToString() => MessageId;
    }

    /// <summary>A receiver: gets the message, the destination and the sender; may return an answer.</summary>
    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);

    /// <summary>Decides whether a registered receiver gets a message.</summary>
    public abstract class CommunicationIdFilter
    {
        public abstract bool Accepts(Message message, FQID destination, FQID sender);
    }

    /// <summary>Accepts messages with one id (or every message when the id is null).</summary>
    public class MessageIdFilter : CommunicationIdFilter
    {
        public MessageIdFilter(string messageId) { MessageId = messageId; }
        public string MessageId { get; }
        public override bool Accepts(Message message, FQID destination, FQID sender) =>
            MessageId == null || string.Equals(MessageId, message.MessageId, StringComparison.Ordinal);
    }

    /// <summary>Accepts messages with one id about one window's playback (or about no window).</summary>
    public class PlaybackControllerFilter : MessageIdFilter
    {
        public PlaybackControllerFilter(string messageId, VideoOS.Platform.Client.WindowInformation windowInformation) : base(messageId)
        {
            WindowInformation = windowInformation;
        }
        public VideoOS.Platform.Client.WindowInformation WindowInformation { get; }
        public override bool Accepts(Message message, FQID destination, FQID sender)
        {
            if (!base.Accepts(message, destination, sender)) return false;
            var window = WindowInformation?.Window?.FQID;
            return destination == null || window == null || destination.EqualGuids(window);
        }
    }

    /// <summary>Well-known message ids.</summary>
    public static class MessageId
    {
        public static class SmartClient
        {
            public const string SmartClientMessageCommand = "SmartClient.SmartClientMessageCommand";
            public const string ThemeChangedIndication = "SmartClient.ThemeChangedIndication";
            public const string ShownWorkSpaceChangedIndication = "SmartClient.ShownWorkSpaceChangedIndication";
            public const string WorkSpaceStateChangedIndication = "SmartClient.WorkSpaceStateChangedIndication";
            public const string SelectedViewChangedIndication = "SmartClient.SelectedViewChangedIndication";
            public const string PlaybackCurrentTimeIndication = "SmartClient.PlaybackCurrentTimeIndication";
            public const string PlaybackIndication = "SmartClient.PlaybackIndication";
            public const string PlaybackCommand = "SmartClient.PlaybackCommand";
            public const string GetCurrentPlaybackTimeRequest = "SmartClient.GetCurrentPlaybackTimeRequest";
            public const string GetCurrentWorkspaceRequest = "SmartClient.GetCurrentWorkspaceRequest";
            public const string SmartClientMessageButtonClickedIndication = "SmartClient.SmartClientMessageButtonClickedIndication";
            public const string SmartClientMessageRemovedIndication = "SmartClient.SmartClientMessageRemovedIndication";
        }

        public static class Control
        {
            public const string DriverCommand = "Control.DriverCommand";
            public const string DriverResponse = "Control.DriverResponse";
        }
    }

    public enum SmartClientMessageDataType { Information, Warning, Error, Exclamation, PopUp }
    public enum SmartClientMessageDataPriority { Low, Normal, High, Sticky }

    /// <summary>A notice in the client's message bar; a notice with only an id removes that notice.</summary>
    public class SmartClientMessageData
    {
        public object MessageId { get; set; }
        public SmartClientMessageDataType MessageType { get; set; }
        public SmartClientMessageDataPriority Priority { get; set; } = SmartClientMessageDataPriority.Normal;
        public string Message { get; set; }
        public string ButtonText { get; set; }
        public bool IsClosable { get; set; }
    }

    /// <summary>A command to the playback controller: "Goto", "PlayForward", "Stop", ...</summary>
    public class PlaybackCommandData
    {
        public string Command { get; set; }
        public DateTime DateTime { get; set; }
        public double Speed { get; set; }
    }

    /// <summary>The playback time of a device, with its next and previous recorded times.</summary>
    public class PlaybackTimeInformationData
    {
        public FQID Item { get; set; }
        public DateTime CurrentTime { get; set; }
        public DateTime NextTime { get; set; }
        public DateTime PreviousTime { get; set; }
    }

    /// <summary>A driver command ("GET:/path" or "POST:/path") for a device.</summary>
    public class DriverCommandData
    {
        public string Command { get; set; }
        public string Parameter { get; set; }
        public object SyncObject { get; set; }
    }

    /// <summary>The answer to a <see cref="DriverCommandData"/>, with the command's SyncObject.</summary>
    public class DriverResponseData
    {
        public bool Success { get; set; }
        public string Response { get; set; }
        public string ErrorText { get; set; }
        public object SyncObject { get; set; }
    }
}
