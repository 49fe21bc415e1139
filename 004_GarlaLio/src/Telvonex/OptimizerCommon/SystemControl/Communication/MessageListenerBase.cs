using System;
using System.Collections.Generic;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// One registration with the environment's message bus per message id, shared by every
    /// caller that creates a listener for that id and counted, so the last Release removes it.
    /// </summary>
    internal abstract class MessageListenerBase
    {
        private object registration;

        protected MessageListenerBase(string messageId)
        {
            MessageId = messageId;
            registration = EnvironmentManager.Instance.RegisterReceiver(Receive, new MessageIdFilter(messageId));
        }

        public string MessageId { get; }

        internal int References { get; set; }

        internal void Unregister()
        {
            if (registration != null)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(registration);
                registration = null;
            }
        }

        /// <summary>
        /// Raises the listener's event; a failing handler is logged and does not reach the bus.
        /// </summary>
        protected abstract void Raise(NewMessageEventArgs args);

        private object Receive(Message message, FQID destination, FQID sender)
        {
            try
            {
                Raise(new NewMessageEventArgs(message, destination, sender));
            }
            catch (Exception e)
            {
                Log.Error("Message handler failed for " + MessageId, e);
            }

            return null;
        }

        /// <summary>
        /// Returns the shared listener of a message id, creating it on first use.
        /// </summary>
        protected static T Acquire<T>(Dictionary<string, T> listeners, string messageId, Func<string, T> create)
            where T : MessageListenerBase
        {
            lock (listeners)
            {
                if (!listeners.TryGetValue(messageId, out T listener))
                {
                    listener = create(messageId);
                    listeners.Add(messageId, listener);
                }

                listener.References++;
                return listener;
            }
        }

        /// <summary>
        /// Drops one use of the shared listener; the last one unregisters it from the bus.
        /// </summary>
        protected static void ReleaseOne<T>(Dictionary<string, T> listeners, string messageId)
            where T : MessageListenerBase
        {
            lock (listeners)
            {
                if (listeners.TryGetValue(messageId, out T listener) && --listener.References <= 0)
                {
                    listener.Unregister();
                    listeners.Remove(messageId);
                }
            }
        }
    }
}
