// Stand-in for Prism 4's EventBase and SubscriptionToken (Microsoft.Practices.Prism.Events),
// written from their callers in this repository.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// Base of the events that <see cref="IEventAggregator"/> hands out: holds the subscriptions.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<KeyValuePair<SubscriptionToken, Delegate>> subscriptions =
            new List<KeyValuePair<SubscriptionToken, Delegate>>();

        /// <summary>
        /// Adds a subscriber and returns the token that identifies it.
        /// </summary>
        protected SubscriptionToken InternalSubscribe(Delegate subscriber)
        {
            if (subscriber == null)
                throw new ArgumentNullException("subscriber");
            SubscriptionToken token = new SubscriptionToken();
            lock (subscriptions)
                subscriptions.Add(new KeyValuePair<SubscriptionToken, Delegate>(token, subscriber));
            return token;
        }

        /// <summary>
        /// The subscribers, in subscription order, as they stand now: subscriptions made while a
        /// publish runs take effect on the next one.
        /// </summary>
        protected Delegate[] GetSubscribers()
        {
            lock (subscriptions)
                return subscriptions.ConvertAll(s => s.Value).ToArray();
        }
    }

    /// <summary>
    /// Identifies one subscription to an event.
    /// </summary>
    public class SubscriptionToken
    {
    }
}
