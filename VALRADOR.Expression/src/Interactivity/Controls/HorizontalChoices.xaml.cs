/*
 * A user control that lets callers pick the item template of its inner list through the
 * ChoiceTemplate dependency property; a static change callback copies each new value onto
 * lbChoices.ItemTemplate, so a binding or style can set it from outside.
 */
using System.Windows;
using System.Windows.Controls;
using VALRADOR.Expression.Behaviors;
using VALRADOR.Expression.Interactivity;

namespace VALRADOR.Expression.Interactivity.Controls
{
    public partial class HorizontalChoices : UserControl
    {
        /// <summary>
        /// Registered under the name ChoiceTemplate, which XAML and bindings use.
        /// </summary>
        public static readonly DependencyProperty ChoiceTemplateProperty =
            DependencyProperty.Register( "ChoiceTemplate", typeof( DataTemplate ), typeof( HorizontalChoices ),
            new UIPropertyMetadata( null, OnChoiceTemplateChanged ) );

        public DataTemplate ChoiceTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue( ChoiceTemplateProperty );
            }

            set
            {
                this.SetValue( ChoiceTemplateProperty, value );
            }
        }


        /// <summary>
        /// Runs only when the value really changes, so lbChoices keeps the ItemTemplate its XAML
        /// gives it until ChoiceTemplate gets a value other than its null default.
        /// </summary>
        private static void OnChoiceTemplateChanged( DependencyObject o, DependencyPropertyChangedEventArgs args )
        {
            HorizontalChoices c = (HorizontalChoices)o;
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
