// Stand-in for System.Windows.Interactivity (Blend SDK), which is not served: TriggerBase and
// TriggerBase<T>, with only the members that 001 calls (AssociatedObject, OnAttached,
// OnDetaching, InvokeActions), the Actions it invokes and the Attach/Detach that hands them
// the element.
using System;
using System.Collections.Specialized;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Watches its element for a condition and runs its Actions when it occurs.
    /// </summary>
    public abstract class TriggerBase : Animatable
    {
        private DependencyObject associatedObject;

        private readonly FreezableCollection<TriggerAction> actions = new FreezableCollection<TriggerAction>();

        protected TriggerBase()
        {
            ((INotifyCollectionChanged)this.actions).CollectionChanged += this.OnActionsChanged;
        }

        /// <summary>
        /// The actions run by InvokeActions; they share the trigger's element.
        /// </summary>
        public FreezableCollection<TriggerAction> Actions
        {
            get { return this.actions; }
        }

        /// <summary>
        /// The element the trigger watches; null while detached.
        /// </summary>
        protected DependencyObject AssociatedObject
        {
            get { return this.associatedObject; }
        }

        /// <summary>
        /// Attaches the trigger and its actions to an element and calls OnAttached.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            this.associatedObject = dependencyObject;
            foreach (TriggerAction action in this.actions)
            {
                action.Attach(dependencyObject);
            }
            this.OnAttached();
        }

        /// <summary>
        /// Calls OnDetaching while AssociatedObject is still set, then detaches the actions and
        /// clears it.
        /// </summary>
        public void Detach()
        {
            this.OnDetaching();
            foreach (TriggerAction action in this.actions)
            {
                action.Detach();
            }
            this.associatedObject = null;
        }

        /// <summary>
        /// Runs every action with the given parameter.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in this.actions)
            {
                action.CallInvoke(parameter);
            }
        }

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

        private void OnActionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.associatedObject == null)
            {
                return;
            }
            if (e.OldItems != null)
            {
                foreach (TriggerAction action in e.OldItems)
                {
                    action.Detach();
                }
            }
            if (e.NewItems != null)
            {
                foreach (TriggerAction action in e.NewItems)
                {
                    action.Attach(this.associatedObject);
                }
            }
        }
    }

    /// <summary>
    /// A trigger whose AssociatedObject is typed as T.
    /// </summary>
    public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
    {
        /// <summary>
        /// The element the trigger watches; null while detached.
        /// </summary>
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
