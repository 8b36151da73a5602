/*
 * Defines a routed Minimize command and binds it for every FrameworkElement, so any element that
 * raises it minimizes the window containing it. The binding is made in the static constructor,
 * which runs when the class is first used, such as the first read of Minimize. CanExecute always
 * reports true, and both handlers mark the event handled.
 */
using System.Windows.Input;
using System.Windows;

namespace MitaLor.SpectrumPC.Infrastructure.Controls
{
    public static class MyRaftingWindowCommands
    {
        static MyRaftingWindowCommands()
        {
            // The field initializer for minimize runs before this body, so Minimize is already set
            // when the binding is made.
            CommandManager.RegisterClassCommandBinding(
               typeof(System.Windows.FrameworkElement),
               new CommandBinding(Minimize, MinimizeCommand_Executed, MinimizeCommand_CanExecute));

        }

        static RoutedUICommand minimize = new RoutedUICommand(
            "Minimize",
            "Minimize",
            typeof(MyRaftingWindowCommands));
        public static RoutedUICommand Minimize
        {
            get
            {
                return minimize;
            }
        }

        static void MinimizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Window.GetWindow(e.Source as DependencyObject).WindowState = WindowState.Minimized;
            e.Handled = true;
        }

        static void MinimizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
    }
}
