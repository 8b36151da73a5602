using System.Windows;
using System.Windows.Controls;

namespace VALRADOR.Expression.Interactivity.Controls
{
    /// <summary>
    /// Interaction logic for NotificationMessage.xaml
    /// </summary>
    public partial class NotificationMessage : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// Message template dependency property.
        /// </summary>
        public static readonly DependencyProperty MessageTemplateProperty =
            DependencyProperty.Register("MessageTemplate", typeof(DataTemplate), typeof(NotificationMessage),
            new UIPropertyMetadata(null, OnMessageTemplateChanged));

        /// <summary>
        /// Gets or sets the message template.
        /// </summary>
        public DataTemplate MessageTemplate
        {
            get
            {
                // The template is copied to messageControl by the change callback, so it takes
                // effect only when the value changes.
                return (DataTemplate)GetValue(MessageTemplateProperty);
            }
            set
            {
                SetValue(MessageTemplateProperty, value);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Create a new instance of the 
        /// <see cref="NotificationMessage"/> class.
        /// </summary>
        public NotificationMessage()
        {
            // InitializeComponent creates messageControl, which the template callback writes to.
            InitializeComponent();
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Handle the changed message template event.
        /// </summary>
        /// <param name="o">The DependencyObject the event was raised on.</param>
        /// <param name="args">The event arguments.</param>
        private static void OnMessageTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ((NotificationMessage)o).messageControl.ContentTemplate = (DataTemplate)args.NewValue;
        }
        #endregion
    }
}
