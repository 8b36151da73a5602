// Stand-in for System.Windows.Interactivity (Blend SDK), which is not served: Behavior and
// Behavior<T>, with only the members that 001 and 007 call (AssociatedObject, OnAttached,
// OnDetaching) and the Attach/Detach that hands a behaviour its element.
using System;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A piece of reusable logic that is attached to one element. A Freezable, so that bindings
    /// on it can take the DataContext when it sits in a Freezable collection.
    /// </summary>
    public abstract class Behavior : Animatable
    {
        private DependencyObject associatedObject;

        /// <summary>
        /// The element the behaviour is attached to; null while detached.
        /// </summary>
        protected DependencyObject AssociatedObject
        {
            get { return this.associatedObject; }
        }

        /// <summary>
        /// Attaches the behaviour to an element and calls OnAttached.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            this.associatedObject = dependencyObject;
            this.OnAttached();
        }

        /// <summary>
        /// Calls OnDetaching while AssociatedObject is still set, then clears it.
        /// </summary>
        public void Detach()
        {
            this.OnDetaching();
            this.associatedObject = null;
        }

        /// <summary>
        /// Called after the behaviour is attached to AssociatedObject.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called before the behaviour is detached; AssociatedObject is still set.
        /// </summary>
        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(this.GetType());
        }
    }

    /// <summary>
    /// A behaviour whose AssociatedObject is typed as T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// The element the behaviour is attached to; null while detached.
        /// </summary>
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
