/*
 * Base for behaviors that hook their element only while it is loaded. Attaching subscribes to
 * Loaded and Unloaded. Loaded sets the flag and calls Initialize, and Unloaded clears it and calls
 * Uninitialize, so subclasses put their own subscriptions in those two overrides. Detaching calls
 * Uninitialize only if the flag is still set, so an element that is already unloaded is not torn
 * down twice.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace VALRADOR.Expression.Behaviors
{
    public abstract class BehaviorBase<T>: Behavior<T> where T : FrameworkElement
    {
        #region fields

        /// <summary>
        /// True between a Loaded and the next Unloaded; OnDetaching reads it to decide whether an
        /// Uninitialize is still owed.
        /// </summary>
        private bool initiliazed;

        #endregion
        #region constructor and destructor

        #endregion

        #region properties

        #endregion

        #region public methods

        #endregion

        #region private methods

        /// <summary>
        /// Sealed, so subclasses cannot bypass this wiring; an element that loads and unloads
        /// repeatedly gets one Initialize per Loaded and one Uninitialize per Unloaded.
        /// </summary>
        protected override sealed void OnAttached()
        {
            this.AssociatedObject.Loaded += new RoutedEventHandler(this.OnAssociatedObjectLoaded);
            this.AssociatedObject.Unloaded += new RoutedEventHandler(this.OnAssociatedObjectUnloaded);
            base.OnAttached();
        }

        protected override sealed void OnDetaching()
        {
            if (this.initiliazed)
            {
                this.initiliazed = false;
                this.Uninitialize();
            }
            this.AssociatedObject.Loaded -= new RoutedEventHandler(this.OnAssociatedObjectLoaded);
            this.AssociatedObject.Unloaded -= new RoutedEventHandler(this.OnAssociatedObjectUnloaded);
            base.OnDetaching();
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void Uninitialize()
        {
        }

        #endregion

        #region events

        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            this.initiliazed = true;
            this.Initialize();
        }

        private void OnAssociatedObjectUnloaded(object sender, EventArgs e)
        {
            this.initiliazed = false;
            this.Uninitialize();
        }

        #endregion
    }
}
