/*
 * Keeps one shared listener per client message id. Create returns the listener stored in
 * Listeners, making and registering it on first use, and adds a reference. Release drops a
 * reference, and the base class unregisters the listener once no references remain. Each received
 * message reaches Raise, which fires OnNewMessage.
 */
using System;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// Listens to a client message (e.g. "SmartClient.PlaybackCurrentTimeIndication"). Create and
    /// Release are paired per message id.
    /// </summary>
    internal class MessageListener : MessageListenerBase
    {
        /// <summary>
        /// This static map belongs to this class only, so an id can have a MessageListener and an
        /// EventListener at the same time.
        /// </summary>
        private static readonly Dictionary<string, MessageListener> Listeners = new Dictionary<string, MessageListener>();

        private MessageListener(string messageId) : base(messageId)
        {
        }

        public event EventHandler<NewMessageEventArgs> OnNewMessage;

        public static MessageListener Create(string messageId)
        {
            return Acquire(Listeners, messageId, id => new MessageListener(id));
        }

        public static void Release(string messageId)
        {
            ReleaseOne(Listeners, messageId);
        }

        protected override void Raise(NewMessageEventArgs args)
        {
            OnNewMessage?.Invoke(this, args);
        }
    }
}
