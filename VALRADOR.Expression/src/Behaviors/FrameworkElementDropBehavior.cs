using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using VALRADOR.Expression.Behaviors;

namespace VALRADOR.Expression.Behaviors
{
    using System.Windows.Media.Animation;

    /// <summary>
    /// a FrameworkElementDropBehavior allows 
    /// a framework element to accept an drop
    /// </summary>
    public class FrameworkElementDropBehavior
        :BehaviorBase<FrameworkElement>
    {
        /// <summary>
        /// Cached from the DataContext's IDropable on the first drag enter and never reset
        /// afterwards. While it is null, drag-over and drop do nothing except mark the event
        /// handled.
        /// </summary>
        private Type dataType = null;

        /// <summary>
        /// Performs the actual initialization of the <see cref="T:Microsoft.Expression.Interactivity.Core.BehaviorBase`1"/>. This method is invoked after the Behavior has been attached to the AssociatedObject.
        /// </summary>
        ///<remarks>Code which relies upon access to the AssociatedObject or Content should be placed
        ///here instead of the constructor.</remarks>
        protected override void Initialize()
        {
            base.Initialize();

            // Without AllowDrop the element receives no drag events, so none of the handlers below
            // would fire.
            this.AssociatedObject.AllowDrop = true;
            // Preview (tunnelling) events let this behavior see and handle the drag before child
            // elements do.
            this.AssociatedObject.PreviewDragEnter += new DragEventHandler( AssociatedObject_DragEnter );
            this.AssociatedObject.PreviewDragOver += new DragEventHandler( AssociatedObject_DragOver );
            this.AssociatedObject.PreviewDragLeave += new DragEventHandler( AssociatedObject_DragLeave );
            this.AssociatedObject.PreviewDrop += new DragEventHandler( AssociatedObject_Drop );
        }


        /// <summary>
        /// Uninitializes the <see cref="T:Microsoft.Expression.Interactivity.Core.BehaviorBase`1"/>. This method is invoked when it is removed from its <see cref="P:Microsoft.Expression.Interactivity.Core.BehaviorBase`1.AssociatedObject"/>.
        /// </summary>
        protected override void Uninitialize()
        {
            base.Uninitialize();

            // Reverses Initialize so the detached element no longer accepts drops.
            this.AssociatedObject.AllowDrop = false;
            this.AssociatedObject.PreviewDragEnter -= new DragEventHandler( AssociatedObject_DragEnter );
            this.AssociatedObject.PreviewDragOver -= new DragEventHandler( AssociatedObject_DragOver );
            this.AssociatedObject.PreviewDragLeave -= new DragEventHandler( AssociatedObject_DragLeave );
            this.AssociatedObject.PreviewDrop -= new DragEventHandler( AssociatedObject_Drop );
        }

        /// <summary>
        /// Handles the Drop event of the AssociatedObject control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        void AssociatedObject_Drop( object sender, DragEventArgs e )
        {
            if ( this.dataType != null )
            {
                // allow drop if the object type is from the valid type
                if ( e.Data.GetDataPresent( this.dataType ) )
                {
                    // retrieve the associated drop model
                    IDropable model = this.AssociatedObject.DataContext as IDropable;
                    // The dragged payload itself is treated as the source model. The same payload
                    // is the object passed to Remove and Drop.
                    IDragable dragModel = e.Data.GetData( this.dataType ) as IDragable;

                    // this logic is really only good for moving within a collection
                    // might be useful for copy too, but when moving between collections
                    // not supported
                    if( !object.ReferenceEquals( model, dragModel ) )
                    {
                        // Removal from the source happens before the drop into the target. A
                        // payload that is the target model itself is skipped by the check above.
                        dragModel.Remove( e.Data.GetData( this.dataType ) );
                        // just always drop onto the end of the collection??
                        model.Drop( e.Data.GetData( this.dataType ), -1 );
                    }
                }
            }
            // Marked handled in every case, so ancestors never see this drop, even one of an
            // unaccepted type.
            e.Handled = true;
        }


        /// <summary>
        /// Handles the DragLeave event of the AssociatedObject control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        void AssociatedObject_DragLeave( object sender, DragEventArgs e )
        {
            // Handled so the drag leave does not reach ancestors.
            e.Handled = true;
        }



        /// <summary>
        /// Handles the DragOver event of the AssociatedObject control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        void AssociatedObject_DragOver( object sender, DragEventArgs e )
        {
            // Until a DragEnter has cached a type, Effects are left as WPF set them.
            if ( this.dataType != null )
            {
                // confirm the data type
                if ( e.Data.GetDataPresent( this.dataType ) )
                {
                    this.SetDragDropEffects( e );
                }
            }
            e.Handled = true;
        }



        /// <summary>
        /// determine the correct thing to drop
        /// happens during DragEnter since the dataContext is not set yet
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        void AssociatedObject_DragEnter( object sender, DragEventArgs e )
        {
            // Resolves the accepted type once. Later changes to DataContext or its DataType are
            // not picked up.
            if ( this.dataType == null && this.AssociatedObject.DataContext != null )
            {
                // determien what type the control can accept
                IDropable model = this.AssociatedObject.DataContext as IDropable;
                // A DataContext that is not IDropable leaves dataType null, so drops are still
                // ignored and the lookup repeats on the next enter.
                if ( model != null )
                {
                    this.dataType = model.DataType;
                }
            }
            e.Handled = true;
        }


        /// <summary>
        /// Sets the drag drop effects.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        private void SetDragDropEffects( DragEventArgs e )
        {
            // default is no drop
            e.Effects = DragDropEffects.None;
            // Move is the only effect offered. Any other payload leaves None, which shows the
            // no-drop cursor.
            if ( e.Data.GetDataPresent( this.dataType ) )
            {
                e.Effects = DragDropEffects.Move;
            }
        }
    }
}
