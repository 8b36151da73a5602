// Stand-in for Prism 4's CompositeCommand (Microsoft.Practices.Prism.Commands), written from its
// callers in this repository: one command (a menu item) that runs the commands registered with it.
// Built with monitorCommandActivity = true it considers only the children that are active
// (IActiveAware.IsActive); children that are not IActiveAware always count.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// Command that forwards to a list of registered child commands.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> registeredCommands = new List<ICommand>();
        private readonly bool monitorCommandActivity;

        /// <summary>
        /// A composite that, when <paramref name="monitorCommandActivity"/> is true, considers only
        /// the active children and re-queries when a child's activity changes.
        /// </summary>
        public CompositeCommand(bool monitorCommandActivity)
        {
            this.monitorCommandActivity = monitorCommandActivity;
        }

        /// <summary>
        /// Raised when the result of CanExecute may have changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Adds a child command.
        /// </summary>
        public void RegisterCommand(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");
            if (command == this)
                throw new ArgumentException("A composite command cannot register itself.");
            if (registeredCommands.Contains(command))
                throw new InvalidOperationException("The command is already registered.");

            registeredCommands.Add(command);
            command.CanExecuteChanged += OnChildChanged;
            IActiveAware activeAware = command as IActiveAware;
            if (monitorCommandActivity && activeAware != null)
                activeAware.IsActiveChanged += OnChildChanged;
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Removes a child command; removing one that is not registered does nothing.
        /// </summary>
        public void UnregisterCommand(ICommand command)
        {
            if (!registeredCommands.Remove(command))
                return;

            command.CanExecuteChanged -= OnChildChanged;
            IActiveAware activeAware = command as IActiveAware;
            if (monitorCommandActivity && activeAware != null)
                activeAware.IsActiveChanged -= OnChildChanged;
            OnCanExecuteChanged();
        }

        /// <summary>
        /// True when at least one child is to be run and every child to be run can execute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            bool hasCommandToRun = false;
            foreach (ICommand command in registeredCommands.ToArray())
            {
                if (!ShouldExecute(command))
                    continue;
                if (!command.CanExecute(parameter))
                    return false;
                hasCommandToRun = true;
            }
            return hasCommandToRun;
        }

        /// <summary>
        /// Runs every child that is to be run.
        /// </summary>
        public void Execute(object parameter)
        {
            foreach (ICommand command in registeredCommands.ToArray())
            {
                if (ShouldExecute(command))
                    command.Execute(parameter);
            }
        }

        /// <summary>
        /// With activity monitoring, an IActiveAware child runs only while it is active.
        /// </summary>
        private bool ShouldExecute(ICommand command)
        {
            IActiveAware activeAware = command as IActiveAware;
            return !monitorCommandActivity || activeAware == null || activeAware.IsActive;
        }

        /// <summary>
        /// Raises <see cref="CanExecuteChanged"/>.
        /// </summary>
        private void OnCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void OnChildChanged(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }
    }
}
