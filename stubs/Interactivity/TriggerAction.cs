// Stand-in for System.Windows.Interactivity (Blend SDK), which is not served: TriggerAction and
// TriggerAction<T>, with only the members that 001 calls (AssociatedObject, Invoke) and the
// Attach/Detach and invoke that its trigger uses.
using System;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// An action that a trigger runs, on the trigger's element.
    /// </summary>
    public abstract class TriggerAction : Animatable
    {
        private DependencyObject associatedObject;

        /// <summary>
        /// The element the action works on; null while detached.
        /// </summary>
        protected DependencyObject AssociatedObject
        {
            get { return this.associatedObject; }
        }

        /// <summary>
        /// Attaches the action to an element and calls OnAttached.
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
        /// Runs the action; called by the trigger that owns it.
        /// </summary>
        internal void CallInvoke(object parameter)
        {
            this.Invoke(parameter);
        }

        /// <summary>
        /// Does the work of the action.
        /// </summary>
        /// <param name="parameter">What the trigger passes on, e.g. the event arguments.</param>
        protected abstract void Invoke(object parameter);

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(this.GetType());
        }
    }

    /// <summary>
    /// An action whose AssociatedObject is typed as T.
    /// </summary>
    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        /// <summary>
        /// The element the action works on; null while detached.
        /// </summary>
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
