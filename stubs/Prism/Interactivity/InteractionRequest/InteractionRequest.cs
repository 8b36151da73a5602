// Stand-in for Prism 4's Notification, InteractionRequest<T> and InteractionRequestedEventArgs
// (Microsoft.Practices.Prism.Interactivity.InteractionRequest), written from their callers in this
// repository: a view model asks the view for an interaction (a message) by raising a request; the
// view's handler of Raised shows it and calls the callback when the interaction is over.
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// A message for the user.
    /// </summary>
    public class Notification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    /// <summary>
    /// The request of one interaction and what to call when it is over.
    /// </summary>
    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(Notification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public Notification Context { get; private set; }

        public Action Callback { get; private set; }
    }

    /// <summary>
    /// Raises interactions of type <typeparamref name="T"/> for the view to show.
    /// </summary>
    public class InteractionRequest<T> where T : Notification
    {
        /// <summary>
        /// Raised for every interaction requested.
        /// </summary>
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        /// <summary>
        /// Requests an interaction; <paramref name="callback"/> is called with the context when the
        /// view has finished it.
        /// </summary>
        public void Raise(T context, Action<T> callback)
        {
            EventHandler<InteractionRequestedEventArgs> handler = Raised;
            if (handler != null)
                handler(this, new InteractionRequestedEventArgs(context, () => callback(context)));
        }
    }
}
