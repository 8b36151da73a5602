/*
 * Links a docking view's print command to the shared file menu's print command. When the behavior
 * attaches, Initialize looks up IFileMenu through the service locator, copies the view's IsActive
 * onto Command and registers Command with the menu's PrintCommand. The IsActiveChanged handler
 * then keeps that flag in step as the view gains or loses activation, and Uninitialize unhooks the
 * handler and unregisters the command. Command must be set before Initialize runs to be
 * registered, since OnCommandChanged does nothing.
 */
using System;
using System.Windows.Controls;
using CommonServiceLocator;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using VALRADOR.Expression.Behaviors;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Interactivity;
using System.Windows;
using MitaLor.SpectrumPC.Infrastructure.Views;

namespace MitaLor.SpectrumPC.Infrastructure.Behaviors
{
    /// <summary>
    /// Adds the printing of a docking view to the main print button.
    /// </summary>
    public class PrintMenuCommand : BehaviorBase<DockingViewBase>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(DelegateCommand), typeof(PrintMenuCommand), new PropertyMetadata(null, OnCommandChanged));

        public DelegateCommand Command
        {
            get { return (DelegateCommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        private static void OnCommandChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        protected override void Initialize()
        {
            IFileMenu menu = ServiceLocator.Current.GetInstance<IFileMenu>();
            if (this.Command != null)
            {
                // The flag is copied once at registration so the command starts out matching the
                // view instead of waiting for the next activation change.
                this.Command.IsActive = this.AssociatedObject.IsActive;
                menu.PrintCommand.RegisterCommand(this.Command);
            }
            
            AssociatedObject.IsActiveChanged += new EventHandler(AssociatedObject_IsActiveChanged);
            
        }


        void AssociatedObject_IsActiveChanged(object sender, EventArgs e)
        {
            if (this.Command != null)
            {
                this.Command.IsActive = this.AssociatedObject.IsActive;
            }
        }

        protected override void Uninitialize()
        {
            // Removing a newly built delegate works because delegates compare equal by target and
            // method, so this detaches the handler added in Initialize.
            AssociatedObject.IsActiveChanged -= new EventHandler(AssociatedObject_IsActiveChanged);

            IFileMenu menu = ServiceLocator.Current.GetInstance<IFileMenu>();
            if (this.Command != null)
            {
                menu.PrintCommand.UnregisterCommand(this.Command);
            }
        }
    }
}
