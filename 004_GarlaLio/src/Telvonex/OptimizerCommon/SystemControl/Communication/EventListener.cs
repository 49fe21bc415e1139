using System;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// Listens to event messages from the servers (e.g. "Server.NewEventsIndication", whose data
    /// is the list of new events). Create and Release are paired per message id.
    /// </summary>
    internal class EventListener : MessageListenerBase
    {
        private static readonly Dictionary<string, EventListener> Listeners = new Dictionary<string, EventListener>();

        private EventListener(string messageId) : base(messageId)
        {
        }

        public event EventHandler<NewMessageEventArgs> OnNewEvent;

        public static EventListener Create(string messageId)
        {
            return Acquire(Listeners, messageId, id => new EventListener(id));
        }

        public static void Release(string messageId)
        {
            ReleaseOne(Listeners, messageId);
        }

        protected override void Raise(NewMessageEventArgs args)
        {
            OnNewEvent?.Invoke(this, args);
        }
    }
}
