/*
 * A DependencyObject carrying a single Value property of type Object with a default of null, so
 * the value can be set from XAML bindings and styles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace VALRADOR.Expression.Behaviors
{
    public class DragSourceBase : DependencyObject
    {

        #region declarations

        /// <summary>
        /// Registered with DragSourceBase as owner; the Value wrapper only forwards to GetValue and
        /// SetValue, so bound values reach callers of the wrapper.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(Object), typeof(DragSourceBase), new UIPropertyMetadata(null));

        #endregion

        #region constructor and destructor

        #endregion

        #region destructor

        #endregion

        #region properties

        public Object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        #region public methods

        #endregion

        #region private methods

        #endregion

        #region events

        #endregion
    }
}
