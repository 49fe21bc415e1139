using System;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// One message received by a listener, with the destination and sender it came with.
    /// </summary>
    internal class NewMessageEventArgs : EventArgs
    {
        public NewMessageEventArgs(Message message, FQID destination, FQID sender)
        {
            Message = message;
            Destination = destination;
            Sender = sender;
        }

        public Message Message { get; }

        public FQID Destination { get; }

        public FQID Sender { get; }
    }
}
