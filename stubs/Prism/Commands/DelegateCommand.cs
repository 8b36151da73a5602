// Stand-in for Prism 4's DelegateCommand and DelegateCommand<T> (Microsoft.Practices.Prism.Commands),
// written from their callers in this repository.
using System;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// Command without a parameter.
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        /// <summary>
        /// A command that can always run.
        /// </summary>
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, null)
        {
        }

        /// <summary>
        /// A command that can run while <paramref name="canExecuteMethod"/> returns true.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), canExecuteMethod == null ? (Func<object, bool>)null : o => canExecuteMethod())
        {
            if (executeMethod == null)
                throw new ArgumentNullException("executeMethod");
        }

        /// <summary>
        /// Runs the command.
        /// </summary>
        public void Execute()
        {
            Execute(null);
        }

        /// <summary>
        /// Whether the command can run now.
        /// </summary>
        public bool CanExecute()
        {
            return CanExecute(null);
        }
    }

    /// <summary>
    /// Command whose parameter is of type <typeparamref name="T"/>.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        /// <summary>
        /// A command that can always run.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }

        /// <summary>
        /// A command that can run while <paramref name="canExecuteMethod"/> returns true for the
        /// parameter.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(o => executeMethod(Cast(o)), canExecuteMethod == null ? (Func<object, bool>)null : o => canExecuteMethod(Cast(o)))
        {
            if (executeMethod == null)
                throw new ArgumentNullException("executeMethod");
        }

        /// <summary>
        /// Runs the command with <paramref name="parameter"/>.
        /// </summary>
        public void Execute(T parameter)
        {
            base.Execute(parameter);
        }

        /// <summary>
        /// Whether the command can run with <paramref name="parameter"/>.
        /// </summary>
        public bool CanExecute(T parameter)
        {
            return base.CanExecute(parameter);
        }

        // A binding passes null before its parameter is known.
        private static T Cast(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }
}
