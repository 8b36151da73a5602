// Stand-in for Prism 4's CompositePresentationEvent<TPayload> (Microsoft.Practices.Prism.Events),
// written from its callers in this repository. Publish calls the subscribers synchronously on the
// publishing thread (the File menu reads what the subscribers wrote into the payload right after
// publishing). Subscribers are held strongly; the program's subscribers are container singletons.
using System;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// An event carrying a payload of type <typeparamref name="TPayload"/>.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Subscribes <paramref name="action"/>; it is called on every publish.
        /// </summary>
        public void Subscribe(Action<TPayload> action)
        {
            InternalSubscribe(action);
        }

        /// <summary>
        /// Calls every subscriber with <paramref name="payload"/> before returning.
        /// </summary>
        public virtual void Publish(TPayload payload)
        {
            foreach (Delegate subscriber in GetSubscribers())
                ((Action<TPayload>)subscriber)(payload);
        }
    }
}
