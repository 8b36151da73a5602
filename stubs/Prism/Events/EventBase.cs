// Stand-in for Prism 4's EventBase (Microsoft.Practices.Prism.Events), written from its callers in
// this repository.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// Base of the events that <see cref="IEventAggregator"/> hands out: holds the subscribers.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Delegate> subscribers = new List<Delegate>();

        /// <summary>
        /// Adds a subscriber.
        /// </summary>
        protected void InternalSubscribe(Delegate subscriber)
        {
            if (subscriber == null)
                throw new ArgumentNullException("subscriber");
            lock (subscribers)
                subscribers.Add(subscriber);
        }

        /// <summary>
        /// The subscribers, in subscription order, as they stand now: subscriptions made while a
        /// publish runs take effect on the next one.
        /// </summary>
        protected Delegate[] GetSubscribers()
        {
            lock (subscribers)
                return subscribers.ToArray();
        }
    }
}
