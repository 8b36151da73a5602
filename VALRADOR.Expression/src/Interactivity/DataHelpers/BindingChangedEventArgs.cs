using System;
using System.Windows;
using VALRADOR.Expression.Interactivity.DataHelpers;

namespace VALRADOR.Expression.Interactivity.DataHelpers
{
    /// <summary>
    /// a pass through data object for passing the data binding 
    /// results
    /// </summary>
    public class BindingChangedEventArgs
        : EventArgs
    {
        /// <summary>
        /// Gets the standard event args.
        /// </summary>
        /// <value>The event args.</value>
        public DependencyPropertyChangedEventArgs EventArgs { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BindingChangedEventArgs"/> class.
        /// </summary>
        public BindingChangedEventArgs( DependencyPropertyChangedEventArgs e )
        {
            // Wraps the struct so dependency property changes can travel through EventHandler<T>,
            // which requires an EventArgs subclass.
            this.EventArgs = e;
        }
    }
}
