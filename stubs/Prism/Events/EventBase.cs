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
        /// Removes the subscription with <paramref name="token"/>.
        /// </summary>
        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
                subscriptions.RemoveAll(s => s.Key == token);
        }

        /// <summary>
        /// Removes the first subscription made with <paramref name="subscriber"/>.
        /// </summary>
        protected void InternalUnsubscribe(Delegate subscriber)
        {
            lock (subscriptions)
            {
                int index = subscriptions.FindIndex(s => s.Value.Equals(subscriber));
                if (index >= 0)
                    subscriptions.RemoveAt(index);
            }
        }

        /// <summary>
        /// The subscribers, in subscription order, as they stand now: subscriptions made or removed
        /// while a publish runs take effect on the next one.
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
