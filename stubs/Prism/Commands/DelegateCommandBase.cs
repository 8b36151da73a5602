// Stand-in for Prism 4's DelegateCommandBase (Microsoft.Practices.Prism.Commands), written from its
// callers in this repository: an ICommand that runs delegates, is re-queried on
// RaiseCanExecuteChanged and carries an IsActive flag that a CompositeCommand follows.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// Command that calls an execute and a can-execute delegate taking the command parameter.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand, IActiveAware
    {
        private readonly Action<object> executeMethod;
        private readonly Func<object, bool> canExecuteMethod;
        private bool isActive;

        /// <summary>
        /// Creates the command; a null can-execute delegate means the command can always run.
        /// </summary>
        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            if (executeMethod == null)
                throw new ArgumentNullException("executeMethod");
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// Raised when the result of CanExecute may have changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raised when <see cref="IsActive"/> changes.
        /// </summary>
        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Whether the command belongs to the active view; a monitoring CompositeCommand runs only
        /// active children.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    EventHandler handler = IsActiveChanged;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Tells the bound controls to query CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        /// <summary>
        /// Calls the can-execute delegate, or returns true when there is none.
        /// </summary>
        protected bool CanExecute(object parameter)
        {
            return canExecuteMethod == null || canExecuteMethod(parameter);
        }

        /// <summary>
        /// Calls the execute delegate.
        /// </summary>
        protected void Execute(object parameter)
        {
            executeMethod(parameter);
        }
    }
}
