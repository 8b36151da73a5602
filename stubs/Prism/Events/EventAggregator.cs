// Stand-in for Prism 4's IEventAggregator and EventAggregator (Microsoft.Practices.Prism.Events),
// written from their callers in this repository: one event object per event type.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// Hands out the single instance of each event type.
    /// </summary>
    public interface IEventAggregator
    {
        /// <summary>
        /// The instance of <typeparamref name="TEventType"/>, created on first request.
        /// </summary>
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Default <see cref="IEventAggregator"/>; the bootstrapper registers one as a singleton.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        /// <summary>
        /// The instance of <typeparamref name="TEventType"/>, created on first request.
        /// </summary>
        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    events.Add(typeof(TEventType), existing);
                }
                return (TEventType)existing;
            }
        }
    }
}
