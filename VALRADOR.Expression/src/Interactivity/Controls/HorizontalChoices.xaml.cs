using System.Windows;
using System.Windows.Controls;
using VALRADOR.Expression.Behaviors;
using VALRADOR.Expression.Interactivity;

namespace VALRADOR.Expression.Interactivity.Controls
{
    public partial class HorizontalChoices : UserControl
    {
        /// <summary>
        /// Registered under the name ChoiceTemplate, which XAML and bindings use. The field name
        /// differs, but it must stay paired with the ChoiceTemplate wrapper.
        /// </summary>
        public static readonly DependencyProperty MessageTemplateProperty =
            DependencyProperty.Register( "ChoiceTemplate", typeof( DataTemplate ), typeof( HorizontalChoices ),
            new UIPropertyMetadata( null, OnMessageTemplateChanged ) );

        public DataTemplate ChoiceTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue( MessageTemplateProperty );
            }

            set
            {
                this.SetValue( MessageTemplateProperty, value );
            }
        }


        private static void OnMessageTemplateChanged( DependencyObject o, DependencyPropertyChangedEventArgs args )
        {
            HorizontalChoices c = (HorizontalChoices)o;
            // Runs only on change, so the default null never reaches the list box. Setting null
            // later clears the item template.
            c.lbChoices.ItemTemplate = (DataTemplate)args.NewValue;
        }
        

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalChoices"/> class.
        /// </summary>
        public HorizontalChoices()
        {
            InitializeComponent();
        }
    }
}
