using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Input;
using VALRADOR.Expression.Behaviors;

namespace VALRADOR.Expression.Behaviors
{
    /// <summary>
    /// a drag and drop behavior
    /// </summary>
    public class DragSourceBehavior
        : BehaviorBase<FrameworkElement>
    {
        /// <summary>
        /// identify when the drag started
        /// </summary>
        private Point initialMousePosition;

        /// <summary>
        /// True from a left-button press on the element until its release or the start of a drag,
        /// so moves during the modal DoDragDrop loop start no second drag.
        /// </summary>
        private bool isMouseDown;

        /// <summary>
        /// Gets or sets the list of drag sources.
        /// </summary>
        /// <value>
        /// The drag sources.
        /// </value>
        public Collection<DragSourceBase> DragSources { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DragSourceBehavior"/> class.
        /// </summary>
        public DragSourceBehavior()
        {
            // add an drag source collection initialize
            this.DragSources = new Collection<DragSourceBase>();
        }


        /// <summary>
        /// Performs the actual initialization of the <see cref="T:Microsoft.Expression.Interactivity.Core.BehaviorBase`1"/>. This method is invoked after the Behavior has been attached to the AssociatedObject.
        /// </summary>
        ///<remarks>Code which relies upon access to the AssociatedObject or Content should be placed
        ///here instead of the constructor.</remarks>
        protected override void Initialize()
        {
            // Preview events record the press even when a child control, such as a button or list
            // item, handles the ordinary mouse event.
            this.AssociatedObject.PreviewMouseLeftButtonDown += new MouseButtonEventHandler( this.OnMouseLeftButtonDown );
            this.AssociatedObject.PreviewMouseMove += new MouseEventHandler( this.OnMouseMove );
            this.AssociatedObject.PreviewMouseLeftButtonUp += new MouseButtonEventHandler( this.OnMouseLeftButtonUp );
        }


        /// <summary>
        /// Uninitializes the <see cref="T:Microsoft.Expression.Interactivity.Core.BehaviorBase`1"/>. This method is invoked when it is removed from its <see cref="P:Microsoft.Expression.Interactivity.Core.BehaviorBase`1.AssociatedObject"/>.
        /// </summary>
        protected override void Uninitialize()
        {
            // Removing freshly created delegates works because delegate equality compares target
            // and method.
            this.AssociatedObject.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler( this.OnMouseLeftButtonDown );
            this.AssociatedObject.PreviewMouseMove -= new MouseEventHandler( this.OnMouseMove );
            this.AssociatedObject.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler( this.OnMouseLeftButtonUp );
        }

        /// <summary>
        /// Called when [mouse left button down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            // Measured relative to the window, so any later comparison must use the same reference
            // element. A different element would give different coordinates. The cast holds
            // because the handlers are attached to AssociatedObject.
            this.initialMousePosition = e.GetPosition( Window.GetWindow( (DependencyObject)sender ) );
            this.isMouseDown = true;
        }

        /// <summary>
        /// Occurs when [mouse move].
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void OnMouseMove( object sender, MouseEventArgs e )
        {
            if ( !this.isMouseDown || e.LeftButton != MouseButtonState.Pressed ||
                !this.IsMovementBigEnough( this.initialMousePosition, e.GetPosition( Window.GetWindow( (DependencyObject)sender ) ) ) )
            {
                return;
            }
            this.isMouseDown = false;

            // As DragSource does: each value under its own type and every interface it implements,
            // and the originating element under "DragSource".
            var dragObject = new DataObject();
            dragObject.SetData( "DragSource", sender );
            foreach ( object value in this.DragSources.Select( source => source.Value ).Where( value => value != null ) )
            {
                dragObject.SetData( value.GetType(), value );
                foreach ( Type type in value.GetType().GetInterfaces() )
                {
                    dragObject.SetData( type, value );
                }
            }
            DragDrop.DoDragDrop( (DependencyObject)sender, dragObject, DragDropEffects.Copy | DragDropEffects.Move );
        }

        /// <summary>
        /// Called when [mouse left button up].
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnMouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            this.isMouseDown = false;
        }

        /// <summary>
        /// Determines whether [is movement big enough] [the specified initial mouse position].
        /// </summary>
        /// <param name="initialMousePosition">The initial mouse position.</param>
        /// <param name="currentPosition">The current position.</param>
        /// <returns>
        /// 	<c>true</c> if [is movement big enough] [the specified initial mouse position]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsMovementBigEnough( Point initialMousePosition, Point currentPosition )
        {
            // Either axis reaching its system threshold is enough. Example: with both minimums at
            // 4, a move of (3, 4) qualifies, but (3, 3) does not.
            return Math.Abs( currentPosition.X - initialMousePosition.X ) >= SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs( currentPosition.Y - initialMousePosition.Y ) >= SystemParameters.MinimumVerticalDragDistance;
        }
    }
}
